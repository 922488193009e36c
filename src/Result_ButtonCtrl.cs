/*
 * Runs the results screen: Start draws the "RESULT" caption, starts BGM track 12, builds the
 * podium background from the Stages/podium CSV and gives each of the four Chara_ renderers a
 * sprite chosen by Game_Main.charag. Update moves the Chara_0 object up and back down and swaps
 * pose sprites on a 60-frame cycle, while waiting for a click on the object tagged Button_OK. That
 * click sets pbn, and from then on pbc counts down one per frame: it blinks the button, raises the
 * static FadeChange fade-out flag, and finally keeps the SoundManager object across the load,
 * stops the BGM and returns to the title scene.
 */
using UnityEngine;

public class Result_ButtonCtrl: MonoBehaviour
{
    //作業変数
    private    int anit;
    private    int fldw;
    private    int fldh;
    private    int pbn;
    private    int pbc;
    private    Vector2 tp;
    private    Collider2D col;

    //Sprite参照用
    public Sprite[] charaChr;

    //Transform参照用
    private    Transform charaTR;

    //SpriteRenderer参照用
    private    SpriteRenderer[] charaSR = new SpriteRenderer[4];
    private    SpriteRenderer buttonSR;

    //CSVReader参照用
    private    CSVReader csvCB = new CSVReader();

    //BGParent参照用
    private    BGParent podiumBGP;

    //SoundManager参照用
    private    SoundManager soundM;

    //使用メソッドリスト
    //特になし

    // Start is called before the first frame update
    void Start()
    {
        //リザルト文字列の表示
        GameObject.Find("CharParent_ResultNC").GetComponent<CharParent>().SetText("RESULT", 1.0f, 1.0f, 1.0f);

        //Transformコンポーネントの参照取得
        charaTR = GameObject.Find("Chara_0").transform;

        //SpriteRendererコンポーネントの参照取得
        {
            int i;

            for (i = 0; i < 4; i++){
                charaSR[i] = GameObject.Find("Chara_" + i.ToString()).GetComponent<SpriteRenderer>();
            }
        }

        //BGParentコンポーネントの参照取得
        podiumBGP = GameObject.Find("BGParent_Podium").GetComponent<BGParent>();

        //SoundManagerコンポーネントの参照取得
        soundM = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        //BGM再生
        soundM.bgmPlay(12,0.50f);

        //カウント関連値の初期化
        anit = 0;           //25ms周期のカウント値(%60なので、1.50sec)
        // A value of -1 means the screen is waiting for a click; any other value means a choice
        // was made, so Update stops reading input and runs the countdown instead.
        pbn  = -1;          //ボタンを押せる状態(-1/0/1:不能/決定/応答)
        // Starting from 105, frames 104 to 46 blink the button, frame 45 starts the fade-out and
        // frame 0 loads the next scene, so the exit takes 105 frames after the press.
        pbc  = 105;         //ボタンを押した後の点滅とシーケンスの為のカウント値(10/40/45/105)

        //ステージ情報ファイルの読み込み
        csvCB.CSVRead("Stages/podium");

        //フィールド幅とフィールド高さの取得
        fldw = int.Parse(csvCB.csvDatas[0][1]);
        // Row 0 of the CSV is a header whose columns 1 and 2 hold the field width and height; the
        // tile rows follow from row 1 on.
        fldh = int.Parse(csvCB.csvDatas[0][2]);
 
        //ステージのデータを反映する
        //BGパーツのリサイズ(画面に表示する範囲を変更)
        podiumBGP.ChangeScr(fldw, fldh);

        //画面に表示する範囲ごとのBGパーツの配置
        {
            int i;

            for(i = 0; i < fldh; i++){
                for(int j = 0; j < fldw; j++){
                    // CSV rows are read bottom-up: with fldh = 10, chip row i = 0 takes CSV row 10
                    // and i = 9 takes row 1. Each cell spans three CSV columns, and the chip
                    // number is column j*3+2 times 32 plus column j*3+1, so values 2 and 5 give
                    // 69.
                    podiumBGP.SetChip(j, i, int.Parse(csvCB.csvDatas[fldh - 1 - i + 1][j*3+2])*32+int.Parse(csvCB.csvDatas[fldh - 1 - i + 1][j*3+1]), 1.00f, 1.0f, 1.0f);
                }
            }
        }

        {
            int i;
            // charag[i] picks which of the four renderers shows sprite group i, with three sprites
            // per group at charaChr[i*3] to charaChr[i*3+2]; the value 4 instead puts the third
            // sprite of group i on renderer 3.
            for(i = 0; i < 4; i++){
                //選択されたキャラは平常時に差し替える
                if(Game_Main.charag[i] != 4){
                    charaSR[Game_Main.charag[i] - 1].sprite = charaChr[i * 3 + 0];
                }else{
                    charaSR[3].sprite = charaChr[i * 3 + 2];
                }
            }
        }

        //フェードインの開始
        FadeChange.isFadeIn = true;
    }

    // Update is called once per frame
    void Update()
    {
        //ここから、スプライトのアニメーション関連の処理
        {
            // anit cycles through 0..59; in frames 30..44 Chara_0 rises 0.030 per frame and in
            // 45..59 it falls by the same amount, 15 steps each, so it is back at its starting
            // height (0.45 up, 0.45 down) at the end of every cycle.
            anit = (anit + 1) % 60;

            if((30 <= anit) && (anit < 45)){
                charaTR.position = new Vector3(charaTR.position.x, charaTR.position.y + 0.030f, charaTR.position.z);
            }else if(45 <= anit){
                charaTR.position = new Vector3(charaTR.position.x, charaTR.position.y - 0.030f, charaTR.position.z);
            }

            //スプライトの切り替え
            if(anit == 0){
                int i;

                //スプライトの切り替え
                for(i = 0; i < 4; i++){
                    // At anit 0 every renderer whose charag value is below 4 gets sprite 0 of its
                    // group, and at 30 it gets sprite 1; the renderer given the third sprite in
                    // Start for value 4 is left alone.
                    if(Game_Main.charag[i] < 4){
                        charaSR[Game_Main.charag[i] - 1].sprite = charaChr[i * 3 + 0];
                    }
                }
            }else if(anit == 30){
                int i;

                //スプライトの切り替え
                for(i = 0; i < 4; i++){
                    if(Game_Main.charag[i] < 4){
                        charaSR[Game_Main.charag[i] - 1].sprite = charaChr[i * 3 + 1];
                    }
                }
            }
        }

        //ここから、入力待ち状態の時の処理
        if(pbn == -1){
            //マウスボタンが押されたら、オブジェクト検索を開始して
            //もしオブジェクトが見つかったら、タグを見てスクリプトを切り替え。記載のないタグのオブジェクトなら処理しない
            if (Input.GetMouseButtonDown(0)){
                // The Vector3 from ScreenToWorldPoint is narrowed to a Vector2, dropping z;
                // OverlapPoint returns null when no 2D collider covers that point.
                tp = Camera.main.ScreenToWorldPoint(Input.mousePosition); // クリックされた場所(座標)取得
                col = Physics2D.OverlapPoint(tp);   // 上記座標にオブジェクトがあるか確認

                if(col != null){
                    // Only the Button_OK tag reacts here; its renderer is kept so the countdown
                    // can tint that same object.
                    if(col.gameObject.tag == "Button_OK"){
                        buttonSR = col.gameObject.GetComponent<SpriteRenderer>();
                        soundM.sePlay(2, 0.75f);
                        pbn = 0;
                    }
                }
            }
        }else{
            //カウント関連処理(カウントダウン)
            pbc--;

            if(pbc > 45){
                // Blink trace: pbc 104, 94 … 54 give (pbc-45)%10 = 9 and turn the button grey; 99,
                // 89 … 49 give 4 and restore white, so the button ends white before the fade.
                if((pbc - 45) % 10 == 9){
                    buttonSR.color = new Color(0.50f,0.50f,0.50f,1.00f);
                }else if((pbc - 45) % 10 == 4){
                    buttonSR.color = new Color(1.00f,1.00f,1.00f,1.00f);
                }
            }else if(pbc == 45){
                FadeChange.isFadeOut = true;
            }else if(pbc <= 0){
                // Marking the SoundManager object to survive the load keeps the same instance that
                // the next scene finds by name; the BGM is stopped first so that the title
                // screen's playing check starts its own track.
                DontDestroyOnLoad(GameObject.Find("SoundManager"));
                //タイトルに遷移
                soundM.bgmStop();
                Application.LoadLevel("title");
            }
        }
    }
}
