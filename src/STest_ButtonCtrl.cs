/*
 * Runs the sound-test screen: Start draws the captions, stops any BGM and shows two-digit BGM and
 * SE track numbers starting at 00. Update moves this object in the same short diagonal loop as the
 * other menus. While pbn is -1 it handles clicks that step either number through 0..13 with
 * wrap-around or play the selected track. Button_OK ends input and starts the pbc countdown, which
 * blinks the button, fades out, stops the BGM and loads the title with the SoundManager object
 * kept alive.
 */
using UnityEngine;

public class STest_ButtonCtrl: MonoBehaviour
{
    //作業変数
    private    int bgmtrack;
    private    int setrack;
    private    Vector2 tp;
    private    Collider2D col;

    private    int pbn;
    private    int pbc;
    private    float scrx;
    private    float scry;

    //CharParent参照用
    private    CharParent charPBGM;
    private    CharParent charPSE;

    //SpriteRenderer参照用
    private    SpriteRenderer buttonSR;

    //SoundManager参照用
    private    SoundManager soundM;

    //使用メソッドリスト
    //特になし

    // Start is called before the first frame update
    void Start()
    {
        //モード("SOUND TEST")の表示
        GameObject.Find("CharParent_STestNC").GetComponent<CharParent>().SetText("SOUND TEST", 1.0f, 1.0f, 1.0f);
        //トラック番号("BGM")の表示
        GameObject.Find("CharParent_BGMNC").GetComponent<CharParent>().SetText("BGM", 0.50f, 0.50f, 0.75f);
        //トラック番号("SE")の表示
        GameObject.Find("CharParent_SENC").GetComponent<CharParent>().SetText("SE", 0.75f, 0.50f, 0.50f);
        //トラック番号"00"の表示
        charPBGM = GameObject.Find("CharParent_BGMTrack").GetComponent<CharParent>();
        charPSE = GameObject.Find("CharParent_SETrack").GetComponent<CharParent>();

        //SoundManagerコンポーネントの参照取得
        soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        //BGM停止
        soundM.bgmStop();

        //選択されているトラック番号の初期化
        bgmtrack = 0;
        setrack = 0;

        //選択されているトラック番号の表示反映
        charPBGM.SetText(bgmtrack.ToString("D2"), 1.0f, 1.0f, 1.0f);
        // ToString("D2") pads the number to two digits, so track 7 shows as 07.
        charPSE.SetText(setrack.ToString("D2"), 1.0f, 1.0f, 1.0f);

        //カウント関連値の初期化
        pbn  = -1;          // ボタンを押せる状態(-1/0/1:不能/決定/応答)
        // The button blinks while pbc is above 45, the fade-out starts at 45 and the title loads
        // at 0.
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
                    if(col.gameObject.tag == "Button_OK"){
                        buttonSR = col.gameObject.GetComponent<SpriteRenderer>();
                        soundM.sePlay(2, 0.75f);
                        pbn = 0;
                    }else if(col.gameObject.tag == "Button_BNext"){
                        // Adding 1 or 13 modulo 14 steps forward or back through 0..13 with
                        // wrap-around: 13 goes to 0, and 0 goes to 13.
                        bgmtrack = (bgmtrack + 1) % 14;
                        charPBGM.SetText(bgmtrack.ToString("D2"), 1.0f, 1.0f, 1.0f);
                    }else if(col.gameObject.tag == "Button_BPrev"){
                        bgmtrack = (bgmtrack + 13) % 14;
                        charPBGM.SetText(bgmtrack.ToString("D2"), 1.0f, 1.0f, 1.0f);
                    }else if(col.gameObject.tag == "Button_BPlay"){
                        // BGM number 0 means silence, and numbers 1..13 map to SoundManager
                        // entries 0..12, so 13 plays entry 12.
                        if(bgmtrack == 0){
                            soundM.bgmStop();
                        }else{
                            soundM.bgmPlay(bgmtrack - 1, 0.50f);
                        }
                    }else if(col.gameObject.tag == "Button_SNext"){
                        setrack = (setrack + 1) % 14;
                        charPSE.SetText(setrack.ToString("D2"), 1.0f, 1.0f, 1.0f);
                    }else if(col.gameObject.tag == "Button_SPrev"){
                        setrack = (setrack + 13) % 14;
                        charPSE.SetText(setrack.ToString("D2"), 1.0f, 1.0f, 1.0f);
                    }else if(col.gameObject.tag == "Button_SPlay"){
                        // SE numbers 0..13 are passed through unchanged, matching the 14-entry
                        // setrack array SoundManager declares.
                        soundM.sePlay(setrack, 0.75f);
                    }
                }
            }
        }else{
            //カウント関連処理(カウントダウン)
            pbc--;

            if(pbc > 45){
                // Blink: grey at pbc 104, 94 … 54 and white at 99 … 49.
                if((pbc - 45) % 10 == 9){
                    buttonSR.color = new Color(0.50f,0.50f,0.50f,1.00f);
                }else if((pbc - 45) % 10 == 4){
                    buttonSR.color = new Color(1.00f,1.00f,1.00f,1.00f);
                }
            }else if(pbc == 45){
                FadeChange.isFadeOut = true;
            }else if(pbc <= 0){
                //タイトルに戻る
                soundM.bgmStop();
                // The BGM is stopped before the load, so the title screen finds nothing playing
                // and starts its own track.
                DontDestroyOnLoad(GameObject.Find("SoundManager"));
                Application.LoadLevel("title");
            }
        }
    }
}
