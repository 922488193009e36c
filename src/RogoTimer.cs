using UnityEngine;

/// <summary>
/// Logo splash timed in frames: fade-in on frame 1, fade-out at 200, title scene at 240.
/// </summary>
public class RogoTimer : MonoBehaviour
{
    //作業変数
    int    rogocnt;

    //使用メソッドリスト
    //特になし

    // Start is called before the first frame update
    void Start()
    {
        rogocnt = 0;
    }

    // Update is called once per frame
    void Update()
    {
        rogocnt++;
        if(rogocnt == 1){
            FadeChange.isFadeIn = true;
        }else if(rogocnt == 200){
            FadeChange.isFadeOut = true;
        }else if(rogocnt == 240){
            Application.LoadLevel("title");
        }
    }
}
