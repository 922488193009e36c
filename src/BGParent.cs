using UnityEngine;

/// <summary>
/// A grid of tile sprites, 16 px (0.16 units) a tile, one child object a tile, counted from the
/// bottom left. The tile sheet holds 32 tiles a row: tile id = row x 32 + column.
/// </summary>
public class BGParent : MonoBehaviour
{
    //Sprite参照用(タイルシート)
    public     Sprite[] chipChr;

    //作業変数
    private    int scrw;

    //SpriteRenderer参照用
    private    SpriteRenderer[] chipSR = new SpriteRenderer[0];

    //表示する範囲の変更(w x hのタイルを並べ直す)
    public void ChangeScr(int w, int h)
    {
        int i;

        for(i = 0; i < chipSR.Length; i++)
            chipSR[i].gameObject.SetActive(false);

        scrw = w;
        chipSR = new SpriteRenderer[w * h];
        for(i = 0; i < w * h; i++){
            GameObject chipGO = new GameObject("Chip");
            chipGO.transform.parent = this.transform;
            chipGO.transform.localPosition = new Vector3((i % w) * 0.16f, (i / w) * 0.16f, 0.0f);
            chipSR[i] = chipGO.AddComponent<SpriteRenderer>();
        }
    }

    //タイルの配置
    public void SetChip(int x, int y, int chip, float r, float g, float b)
    {
        chipSR[y * scrw + x].sprite = chipChr[chip];
        chipSR[y * scrw + x].color = new Color(r, g, b, 1.0f);
    }

    //表示優先度の変更
    public void PrioBG(int order)
    {
        foreach(SpriteRenderer sr in chipSR)
            sr.sortingOrder = order;
    }

    //表示位置の変更
    public void OfsBG(Vector3 ofs)
    {
        this.transform.position = ofs;
    }
}
