/*
 * Runs the stage-select screen, where the player picks one of eight stages and toggles four flags
 * in Game_Main.charap before leaving. Start draws the captions, keeps any BGM that is already
 * running or starts track 0, lays out the background from Stages/stagesel_field, shifts it to the
 * current Game_Main.stage and shows one icon per flag. Update moves this object diagonally in a
 * short loop and handles clicks: the arrow tags change the stage and the background offset, four
 * character tags flip a flag and its icon, and Button_OK or Button_Start set pbn. From then on pbc
 * counts down to blink the pressed button, fade out and load either the title or the game scene.
 */
using UnityEngine;

public class SSel_ButtonCtrl: MonoBehaviour
{
    //作業変数
    private    int fldw;
    private    int fldh;
    /// <summary>
    /// -1 waits for input; 0 (set by OK) leads back to the title and 1 (set by Start) leads to the
    /// game once pbc reaches 0.
    /// </summary>
    private    int pbn;
    private    int pbc;
    /// <summary>
    /// Working copies of this object's position, overwritten from the transform at the start of
    /// every Update.
    /// </summary>
    private    float scrx;
    private    float scry;
    private    Vector2 tp;
    private    Collider2D col;

    //Sprite参照用
    public     Sprite[] iconChr;

    //SpriteRenderer参照用
    private    SpriteRenderer[] charapSR = new SpriteRenderer[4];
    private    SpriteRenderer buttonSR;

    //CSVReader参照用
    private    CSVReader csvCB = new CSVReader();

    //BGParent参照用
    private    BGParent stagesBGP;

    //SoundManager参照用
    private    SoundManager soundM;

    //使用メソッドリスト
    //特になし

    // Start is called before the first frame update
    void Start()
    {
        //モード("STAGE")の表示
        GameObject.Find("CharParent_StageNC").GetComponent<CharParent>().SetText("STAGE", 1.0f, 1.0f, 1.0f);
        //モード("CHARACTER")の表示
        GameObject.Find("CharParent_CharaNC").GetComponent<CharParent>().SetText("CHARACTER", 1.0f, 1.0f, 1.0f);

        //SpriteRendererコンポーネントの参照取得
        {
            int i;

            for (i = 0; i < 4; i++)
                charapSR[i] = GameObject.Find("CharaP_" + i.ToString()).GetComponent<SpriteRenderer>();
        }

        //BGParentコンポーネントの参照取得
        stagesBGP = GameObject.Find("BGParent_StageSel").GetComponent<BGParent>();

        //SoundManagerコンポーネントの参照取得
        soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        //BGM再生(タイトル画面から持ち越していく)
        if(!soundM.bgmCheck())
            soundM.bgmPlay(0,0.50f);

        //カウント関連値の初期化
        pbn  = -1;          // ボタンを押せる状態(-1/0/1:不能/決定/応答)
        // Same timing as the other screens: the button blinks while pbc is above 45, the fade-out
        // starts at 45 and the scene loads at 0, 105 frames after the press.
        pbc  = 105;         // ボタンを押した後の点滅とシーケンスの為のカウント値(10/40/45/105)

        //ステージ情報ファイルの読み込み
        csvCB.CSVRead("Stages/stagesel_field");

        //フィールド幅とフィールド高さの取得
        fldw = int.Parse(csvCB.csvDatas[0][1]);
        // Row 0 of the CSV is a header whose columns 1 and 2 hold the field width and height.
        fldh = int.Parse(csvCB.csvDatas[0][2]);

        //ステージのデータを反映する
        //BGパーツのリサイズ(画面に表示する範囲を変更)
        stagesBGP.ChangeScr(fldw, fldh);

        //画面に表示する範囲ごとのBGパーツの配置
        {
            int i;

            for(i = 0; i < fldh; i++){
                for(int j = 0; j < fldw; j++){
                    // Maps CSV rows bottom-up: with fldh = 6, i = 0 reads row 6 and i = 5 reads
                    // row 1, since row 0 is the size header. Each cell takes three columns, and
                    // the chip value is column j*3+2 times 32 plus column j*3+1.
                    stagesBGP.SetChip(j, i, int.Parse(csvCB.csvDatas[fldh - 1 - i + 1][j*3+2])*32+int.Parse(csvCB.csvDatas[fldh - 1 - i + 1][j*3+1]), 1.00f, 1.0f, 1.0f);
                }
            }
        }

        //背景(段)の表示オフセットの変更
        stagesBGP.OfsBG(new Vector3(Game_Main.stage*-2.40f - 0.80f,0.48f,0.0f) );

        //キャラクターの状態アイコンの表示
        {
            int i;

            for(i = 0; i < 4; i++){
                // A true charap[i] shows iconChr[1] and a false one shows iconChr[0]; the click
                // handlers below apply the same rule after every toggle.
                if(Game_Main.charap[i]){
                    charapSR[i].sprite = iconChr[1];
                }else{
                    charapSR[i].sprite = iconChr[0];
                }
            }
        }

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
        // Each frame moves the object 0.010 left and up; once x reaches -1.360 it snaps back to
        // -1.20, and once y reaches -2.000 it snaps to -2.160. The object therefore loops over a
        // 0.16 span on each axis, about 16 frames, instead of drifting away, and z is always reset
        // to 0.
        scry = scry + 0.010f;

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
                // The Vector3 from ScreenToWorldPoint is narrowed to a Vector2; OverlapPoint gives
                // null when nothing is under the click.
                tp = Camera.main.ScreenToWorldPoint(Input.mousePosition); // クリックされた場所(座標)取得
                col = Physics2D.OverlapPoint(tp);   // 上記座標にオブジェクトがあるか確認

                if(col != null){
                    if(col.gameObject.tag == "Button_SPrev"){
                        soundM.sePlay(0, 0.75f);
                        // (stage+7)%8 steps back with wrap-around, so stage 0 becomes 7, and the
                        // offset formula stage*-2.40-0.80 then gives x = -17.60.
                        Game_Main.stage = (Game_Main.stage+7)%8;
                        stagesBGP.OfsBG(new Vector3(Game_Main.stage*-2.40f - 0.79f,0.48f,0.0f) );
                        // The second call leaves the offset at the value Start uses for this
                        // stage; the first call differs from it only by 0.01.
                        stagesBGP.OfsBG(new Vector3(Game_Main.stage*-2.40f - 0.80f,0.48f,0.0f) );
                    }else if(col.gameObject.tag == "Button_SNext"){
                        soundM.sePlay(0, 0.75f);
                        // (stage+1)%8 steps forward with wrap-around, so stage 7 becomes 0, which
                        // gives x = -0.80.
                        Game_Main.stage = (Game_Main.stage+1)%8;
                        stagesBGP.OfsBG(new Vector3(Game_Main.stage*-2.40f - 0.81f,0.48f,0.0f) );
                        stagesBGP.OfsBG(new Vector3(Game_Main.stage*-2.40f - 0.80f,0.48f,0.0f) );
                    }else if(col.gameObject.tag == "Button_Giko"){
                        soundM.sePlay(0, 0.75f);
                        // Each of the four character tags flips its own charap entry and swaps the
                        // matching icon; the flag is static Game_Main state, so it outlasts this
                        // scene.
                        Game_Main.charap[0] = !Game_Main.charap[0];
                        if(Game_Main.charap[0]){
                            charapSR[0].sprite = iconChr[1];
                        }else{
                            charapSR[0].sprite = iconChr[0];
                        }
                    }else if(col.gameObject.tag == "Button_Mona"){
                        soundM.sePlay(0, 0.75f);
                        Game_Main.charap[1] = !Game_Main.charap[1];
                        if(Game_Main.charap[1]){
                            charapSR[1].sprite = iconChr[1];
                        }else{
                            charapSR[1].sprite = iconChr[0];
                        }
                    }else if(col.gameObject.tag == "Button_Moraler"){
                        soundM.sePlay(0, 0.75f);
                        Game_Main.charap[2] = !Game_Main.charap[2];
                        if(Game_Main.charap[2]){
                            charapSR[2].sprite = iconChr[1];
                        }else{
                            charapSR[2].sprite = iconChr[0];
                        }
                    }else if(col.gameObject.tag == "Button_Ci"){
                        soundM.sePlay(0, 0.75f);
                        Game_Main.charap[3] = !Game_Main.charap[3];
                        if(Game_Main.charap[3]){
                            charapSR[3].sprite = iconChr[1];
                        }else{
                            charapSR[3].sprite = iconChr[0];
                        }
                    }else if(col.gameObject.tag == "Button_OK"){
                        // OK and Start both keep the clicked renderer for blinking; they differ
                        // only in the sound effect (2 or 1) and in pbn, which picks the
                        // destination scene.
                        buttonSR = col.gameObject.GetComponent<SpriteRenderer>();
                        soundM.sePlay(2, 0.75f);
                        pbn = 0;
                    }else if(col.gameObject.tag == "Button_Start"){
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
                // Blink: (pbc-45)%10 is 9 at pbc 104, 94 … 54, which turns the button grey, and 4
                // at 99 … 49, which restores white.
                if((pbc - 45) % 10 == 9){
                    buttonSR.color = new Color(0.50f,0.50f,0.50f,1.00f);
                }else if((pbc - 45) % 10 == 4){
                    buttonSR.color = new Color(1.00f,1.00f,1.00f,1.00f);
                }
            }else if(pbc == 45){
                FadeChange.isFadeOut = true;
            }else if(pbc <= 0){
                // The SoundManager object is kept across the load. On the way to the title the BGM
                // keeps playing, so the title screen's playing check skips restarting it; the game
                // path stops the BGM first.
                DontDestroyOnLoad(GameObject.Find("SoundManager"));
                //シーケンス進行(0:タイトル,1:ゲーム,2:リザルト)
                if(pbn == 0){
                    //タイトルに遷移
                    Application.LoadLevel("title");
                }else if(pbn == 1){
                    //ゲームに遷移
                    soundM.bgmStop();
                    Application.LoadLevel("game");
                }
            }
        }
    }
}
