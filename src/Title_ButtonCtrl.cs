using UnityEngine;
using UnityEngine.UI;

public class Title_ButtonCtrl : MonoBehaviour
{
    //作業変数
    private    int pbn;
    private    int pbc;
    private    float scrx;
    private    float scry;
    private    Vector2 tp;
    private    Collider2D col;

    //SpriteRenderer参照用
    private    SpriteRenderer buttonSR;

    //SoundManager参照用
    private    SoundManager soundM;

    //使用メソッドリスト
    //特になし

    // Start is called before the first frame update
    void Start()
    {
        //"Copyright"の表示
        GameObject.Find("Copyright").GetComponent<Text>().text = "(C) Sample Studio 2018-" + System.DateTime.Now.Year.ToString();

        //SoundManagerコンポーネントの参照取得
        soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        //BGM再生(SoundTestかGOALから持ち越していく)
        if(!soundM.bgmCheck())
            soundM.bgmPlay(0,0.50f);

        //カウント関連値の初期化
        pbn  = -1;          // ボタンを押せる状態(-1/0/1:不能/決定/応答)
        pbc  = 105;         // ボタンを押した後の点滅とシーケンスの為のカウント値(10/40/45/105)

        //フェードインの開始
        FadeChange.isFadeIn = true;
    }

    // Update is called once per frame
    void Update()
    {
        //オブジェクトの座標取得
        scrx = this.transform.position.x;
        scry = this.transform.position.y;

        //オブジェクトの移動(ゆっくり斜め左上に移動)
        scrx = scrx - 0.010f;
        scry = scry + 0.010f;

        // The object loops over a 0.16 span per axis: x snaps from -1.360 back to -1.20 and y from
        // -2.000 back to -2.160.
        if(scrx <= -1.360f)
            scrx = -1.20f;
        if(scry >= -2.000f)
            scry = -2.160f;

        //オブジェクトの座標更新
        this.transform.position = new Vector3(scrx,scry,0.00f);

        //ここから、入力待ち状態の時の処理
        if(pbn == -1){
            //マウスボタンが押されたら、オブジェクト検索を開始して
            //もしオブジェクトが見つかったら、タグを見てスクリプトを切り替え。記載のないタグのオブジェクトなら処理しない
            if (Input.GetMouseButtonDown(0)){
                tp = Camera.main.ScreenToWorldPoint(Input.mousePosition); // クリックされた場所(座標)取得
                col = Physics2D.OverlapPoint(tp);   // 上記座標にオブジェクトがあるか確認

                if(col != null){
                    // Both buttons play sound effect 1 and keep the clicked renderer for blinking;
                    // pbn records which scene to load.
                    if(col.gameObject.tag == "Button_Start"){
                        buttonSR = col.gameObject.GetComponent<SpriteRenderer>();
                        soundM.sePlay(1, 0.75f);
                        pbn = 0;
                    }else if(col.gameObject.tag == "Button_STest"){
                        buttonSR = col.gameObject.GetComponent<SpriteRenderer>();
                        soundM.sePlay(1, 0.75f);
                        pbn = 1;
                    }
                }
            }
        }else{
            //カウント関連処理(カウントダウン)
            pbc--;

            if(pbc > 45){
                // Blink: grey at pbc 104, 94 … 54 and white at 99 … 49, after which 45 starts the
                // fade and 0 loads the scene.
                if((pbc - 45) % 10 == 9){
                    buttonSR.color = new Color(0.50f,0.50f,0.50f,1.00f);
                }else if((pbc - 45) % 10 == 4){
                    buttonSR.color = new Color(1.00f,1.00f,1.00f,1.00f);
                }
            }else if(pbc == 45){
                FadeChange.isFadeOut = true;
            }else if(pbc <= 0){
                DontDestroyOnLoad(GameObject.Find("SoundManager"));
                // Stage select is entered with the BGM still playing, and its own playing check
                // keeps that music going; the sound-test path stops the BGM first, and that screen
                // also stops it again in its Start.
                if(pbn == 0){
                    //ステージ選択に遷移
                    Application.LoadLevel("ssel");
                }else if(pbn == 1){
                    //サウンドテストに遷移
                    soundM.bgmStop();
                    Application.LoadLevel("stest");
                }
            }
        }
    }
}
