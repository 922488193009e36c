using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of text drawn with a font's sprites, one child object a character, 16 px (0.16 units)
/// apart from the object's position.
/// </summary>
public class CharParent : MonoBehaviour
{
    //フォントの並び(fontChrの順番)
    public const string fontList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ !｡｢｣､･ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝﾞﾟ";

    //Sprite参照用(フォント)
    public     Sprite[] fontChr;

    //SpriteRenderer参照用
    private    List<SpriteRenderer> charSR = new List<SpriteRenderer>();

    //文字列の表示(前の文字列と置き換える)
    public void SetText(string text, float r, float g, float b)
    {
        int i;

        ClrText();
        for(i = 0; i < text.Length; i++){
            if(i == charSR.Count){
                GameObject charGO = new GameObject("Char");
                charGO.transform.parent = this.transform;
                charGO.transform.localPosition = new Vector3(i * 0.16f, 0.0f, 0.0f);
                charSR.Add(charGO.AddComponent<SpriteRenderer>());
            }
            charSR[i].sprite = fontChr[fontList.IndexOf(text[i])];
            charSR[i].color = new Color(r, g, b, 1.0f);
            charSR[i].enabled = true;
        }
    }

    //文字列の消去
    public void ClrText()
    {
        foreach(SpriteRenderer sr in charSR)
            sr.enabled = false;
    }
}
