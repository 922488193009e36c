using UnityEngine;

/// <summary>
/// A black sprite over the whole screen: isFadeIn fades it away, isFadeOut fades it in, 25 frames
/// each; the flag is set back to false when the fade ends.
/// </summary>
public class FadeChange : MonoBehaviour
{
    //フェードのフラグ
    public static bool isFadeIn;
    public static bool isFadeOut;

    //作業変数(不透明度、シーンの始まりは黒)
    private    float alpha = 1.0f;

    //SpriteRenderer参照用
    private    SpriteRenderer fadeSR;

    // Start is called before the first frame update
    void Start()
    {
        fadeSR = gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(isFadeIn){
            alpha -= 0.04f;
            if(alpha <= 0.0f){
                alpha = 0.0f;
                isFadeIn = false;
            }
        }else if(isFadeOut){
            alpha += 0.04f;
            if(alpha >= 1.0f){
                alpha = 1.0f;
                isFadeOut = false;
            }
        }
        fadeSR.color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }
}
