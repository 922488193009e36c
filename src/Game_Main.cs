/*
 * Runs one match of a four-player board game on a tile map. Start finds the scene objects, loads
 * the stage through MapLoad, draws the field and the path squares, and starts a countdown. Update
 * is a frame-driven state machine: gamef picks the phase (countdown, dice, skipped turn, square
 * effect, roulette, goal, stepping, return to start, swap, game end) and gamec counts frames
 * inside it. Phases pass the moving player, step counts and flags to each other through turn and
 * otherc, and most of them end by handing the turn to the next unfinished player. CharaOfs and
 * MCDraw redraw the view, pieces, flags and per-player counters after every move.
 */
using UnityEngine;

public class Game_Main : MonoBehaviour
{
	/// <summary>
	/// Cumulative upper bounds for the five roulette slots, rebuilt each time the roulette opens; a
	/// roll at or above the last bound picks slot 9.
	/// </summary>
	public static float[] rults = new float[5];
	/// <summary>
	/// Current phase of the Update state machine: 0 countdown, 1 dice, 2 skipped turn, 3 square
	/// effect, 4 roulette, 5 goal, 6 stepping, 7 back to start, 8 swap, 9 waiting to leave for the
	/// result scene.
	/// </summary>
	public static int gamef;
	/// <summary>
	/// Frame counter for the current phase; each phase counts it down and acts at fixed values, and
	/// some phases hold it at one value while waiting for a stop.
	/// </summary>
	public static int gamec;
	/// <summary>
	/// While pausef or quitf is true, the state machine in Update does not advance.
	/// </summary>
	public static bool pausef;
	/// <summary>
	/// Set by the quit button; once the fade-out it starts has finished, Update loads the title
	/// scene.
	/// </summary>
	public static bool quitf;
	/// <summary>
	/// True for one frame only, when a click hits no collider or the Stop button is pressed; human
	/// players use it to stop the dice or roulette and to close the skipped-turn popup.
	/// </summary>
	public static bool clk;

	private Vector2 tp;
	private Collider2D col;

	/// <summary>
	/// Zero-based stage index; MapLoad uses stage + 1 to pick the stage files, and the same number
	/// picks the background track.
	/// </summary>
	public static int stage;
	public static int turn;
	/// <summary>
	/// Per player: true means the dice, roulette and skipped-turn popup stop on their own instead
	/// of waiting for clk.
	/// </summary>
	public static bool[] charap = new bool[4];
	/// <summary>
	/// Per player index of the current square in mapp, not a tile coordinate.
	/// </summary>
	public static int[] charam = new int[4];
	/// <summary>
	/// Per player count of turns still to skip; while it is above zero, that player's turn goes to
	/// phase 2 instead of the dice.
	/// </summary>
	public static int[] charaw = new int[4];
	/// <summary>
	/// Per player finishing place, 1 for the first to reach the goal and so on, 0 while still
	/// playing; the match ends once all four are non-zero.
	/// </summary>
	public static int[] charag = new int[4];
	/// <summary>
	/// Face index 0 to 5; the number of steps moved is dice + 1.
	/// </summary>
	public static int dice;
	/// <summary>
	/// Roulette roll in [0,1]; rultn is the slot it fell in (0 to 4, 5 to 8 for a swap with player
	/// rultn - 5, or 9) and rultp is the chosen swap partner.
	/// </summary>
	public static float rult;
	public static int rultn;
	public static int rultp;

	/// <summary>
	/// Three sprites per player: index turn * 3 is the normal sprite, + 1 after the goal, + 2 while
	/// skipping turns.
	/// </summary>
	public Sprite[] charaChr;
	public Sprite[] ciconChr;
	public Sprite[] piconChr;
	public Sprite[] diceChr;

	/// <summary>
	/// Field tile chips, row-major with fldw columns and row 0 at the bottom of the map.
	/// </summary>
	public static int[] fld = new int[16383];
	public static int fldw;
	public static int fldh;
	/// <summary>
	/// Path squares in order: column 0 is tile x, column 1 tile y, column 2 the square's value;
	/// only the first mapl rows are used.
	/// </summary>
	public static int[,] mapp = new int[512, 3];
	public static int mapl;

	private CSVReader csvCB = new CSVReader ();

	private GameObject[] charaGO = new GameObject[4];
	private GameObject[] flagGO = new GameObject[4];
	private GameObject popupwGO;
	private GameObject ciconGO;
	private GameObject piconGO;
	private GameObject siconGO;
	private GameObject diceGO;
	private GameObject pucpGO;
	private GameObject cdcpGO;
	private GameObject[] btnGO = new GameObject[3];
	private CharParent pucpCP;
	private CharParent cdcpCP;
	private CharParent[] mcntCP = new CharParent[4];
	private BGParent mainBGP;
	private SoundManager soundM;
	/// <summary>
	/// Scratch values shared between phases: otherc[0] is a frame count, the steps left (negative
	/// for backward), a swap partner or a target square, depending on the phase; otherc[1] is 1
	/// when a move comes from a square or roulette effect, so the square reached is not applied
	/// again.
	/// </summary>
	private int[] otherc = new int[5];
	
	// Use this for initialization
	void Start ()
	{
		int i, j;

		// オブジェクトをまとめて取得
		for (i = 0; i < 4; i++) {
			charaGO [i] = GameObject.Find ("Chara_" + i);
		}
		for (i = 0; i < 4; i++) {
			flagGO [i] = GameObject.Find ("Flag_" + i);
		}
		popupwGO = GameObject.Find ("PopUpW");
		ciconGO = GameObject.Find ("PopUp_CIcon");
		piconGO = GameObject.Find ("PopUp_PIcon");
		siconGO = GameObject.Find ("PopUp_SIcon");
		diceGO = GameObject.Find ("PopUp_Dice");
		pucpGO = GameObject.Find ("CharParent_PopUp");
		cdcpGO = GameObject.Find ("CharParent_CountD");
		btnGO [0] = GameObject.Find ("Button_Pause");
		btnGO [1] = GameObject.Find ("Button_Resume");
		btnGO [2] = GameObject.Find ("Button_Quit");
		pucpCP = GameObject.Find ("CharParent_PopUp").GetComponent<CharParent> ();
		cdcpCP = GameObject.Find ("CharParent_CountD").GetComponent<CharParent> ();
		for (i = 0; i < 4; i++) {
			mcntCP [i] = GameObject.Find ("CharParent_MCount_" + i).GetComponent<CharParent> ();
		}
		mainBGP = GameObject.Find ("BGParent_Main").GetComponent<BGParent> ();
		soundM = GameObject.Find ("SoundManager").GetComponent<SoundManager> ();
		// ゲーム中の表示処理
		popupwGO.SetActive (false);
		ciconGO.SetActive (false);
		siconGO.SetActive (false);
		diceGO.SetActive (false);
		btnGO [1].SetActive (false);
		btnGO [2].SetActive (false);
		// マップ読み込み
		MapLoad (stage);
		// 各種初期化
		for (i = 0; i < 4; i++) {
			charam [i] = 0;
			charaw [i] = 0;
			charag [i] = 0;
		}
		// Player 0 always moves first.
		turn = 0;
		// マップ描画
		mainBGP.ChangeScr (fldw, fldh);
		// Field rows are drawn bottom-up: fld row i goes to chip row i, using the chip number
		// stored by MapLoad.
		for (i = 0; i < fldh; i++) {
			for (j = 0; j < fldw; j++) {
				mainBGP.SetChip (j, i, fld [i * fldw + j], 1.0f, 1.0f, 1.0f);
			}
		}
		// Path squares are drawn over the field by value group: 0 uses chip 1, 1 to 10 chip 2, 11
		// to 20 chip 3, 21 to 23 chip 4 and 24 chip 5; values 25 and 26 match no branch and keep
		// the field chip.
		for (i = 0; i < mapl; i++) {
			if (mapp [i, 2] == 0) {
				mainBGP.SetChip (mapp [i, 0], mapp [i, 1], 1, 1.0f, 1.0f, 1.0f);
			} else if (1 <= mapp [i, 2] && mapp [i, 2] < 11) {
				mainBGP.SetChip (mapp [i, 0], mapp [i, 1], 2, 1.0f, 1.0f, 1.0f);
			} else if (11 <= mapp [i, 2] && mapp [i, 2] < 21) {
				mainBGP.SetChip (mapp [i, 0], mapp [i, 1], 3, 1.0f, 1.0f, 1.0f);
			} else if (21 <= mapp [i, 2] && mapp [i, 2] < 24) {
				mainBGP.SetChip (mapp [i, 0], mapp [i, 1], 4, 1.0f, 1.0f, 1.0f);
			} else if (mapp [i, 2] == 24) {
				mainBGP.SetChip (mapp [i, 0], mapp [i, 1], 5, 1.0f, 1.0f, 1.0f);
			}
		}
		mainBGP.PrioBG (180);
		// Centres the view on player 0 and places all pieces; every charam is 0 at this point.
		CharaOfs (turn);
		// Same per-player colours as MCDraw uses, so the counters look the same once players start
		// moving.
		mcntCP [0].SetText ("000ﾏｽ", 0.625f, 1.0f, 1.0f);
		mcntCP [1].SetText ("000ﾏｽ", 0.875f, 0.875f, 0.875f);
		mcntCP [2].SetText ("000ﾏｽ", 1.0f, 1.0f, 0.625f);
		mcntCP [3].SetText ("000ﾏｽ", 1.0f, 0.625f, 1.0f);
		// 音楽開始
		soundM.bgmPlay (stage + 1, 0.5f);
		gamef = 0;
		// 241 so that the first decrement lands on 240, where the countdown shows 3; the later
		// marks come 60 frames apart.
		gamec = 4 * 60 + 1;
		pausef = false;
		quitf = false;
		FadeChange.isFadeIn = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Reset every frame so that a click counts only in the frame it happens.
		clk = false;
		if (Input.GetMouseButtonDown (0)) {
			// タップした場所にスプライトがあるか調べます
			tp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			col = Physics2D.OverlapPoint (tp);
			if (col != null) {
				// The pause and resume buttons both toggle; the resume and quit buttons are shown
				// only while paused.
				if (col.gameObject == btnGO [0] || col.gameObject == btnGO [1]) {
					soundM.sePlay (3, 0.75f);
					pausef = !pausef;
					btnGO [1].SetActive (pausef);
					btnGO [2].SetActive (pausef);
				} else if (col.gameObject == btnGO [2]) {
					soundM.sePlay (2, 0.75f);
					quitf = true;
					FadeChange.isFadeOut = true;
				}
			} else {
				clk = true;
			}
		} else if (Input.GetButtonDown ("Stop")) {
			clk = true;
		} else if (Input.GetButtonDown ("Pause")) {
			soundM.sePlay (3, 0.75f);
			pausef = !pausef;
			btnGO [1].SetActive (pausef);
			btnGO [2].SetActive (pausef);
		}
		// ゲーム中
		if (!pausef && !quitf) {
			if (gamef == 0) {
				// 開始処理中
				if (!FadeChange.isFadeIn) {
					gamec--;
					if (gamec == 4 * 60) {
						soundM.sePlay (0, 0.75f);
						cdcpGO.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
						cdcpCP.SetText ("3", 0.875f, 0.875f, 0.25f);
					} else if (gamec == 3 * 60) {
						soundM.sePlay (0, 0.75f);
						cdcpGO.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
						cdcpCP.SetText ("2", 0.875f, 0.875f, 0.25f);
					} else if (gamec == 2 * 60) {
						soundM.sePlay (0, 0.75f);
						cdcpGO.transform.position = new Vector3 (0.0f, 0.0f, 0.0f);
						cdcpCP.SetText ("1", 0.875f, 0.875f, 0.25f);
					} else if (gamec == 1 * 60) {
						soundM.sePlay (1, 0.75f);
						cdcpGO.transform.position = new Vector3 (-0.4f, 0.0f, 0.0f);
						cdcpCP.SetText ("START!", 0.875f, 0.875f, 0.25f);
					} else if (gamec <= 0) {
						cdcpCP.ClrText ();
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
				}
			} else if (gamef == 1) {
				// ダイス転がし中
				if (gamec != 3 * 25 + 1) {
					gamec--;
				}
				if (gamec == 3 * 25 + 2) {
					otherc [0] = 0;
					dice = Random.Range (0, 6);
					popupwGO.SetActive (true);
					popupwGO.transform.localScale = new Vector3 (1.44f, 0.80f, 0.0f);
					ciconGO.SetActive (true);
					ciconGO.GetComponent<SpriteRenderer> ().sprite = ciconChr [turn];
					ciconGO.transform.position = new Vector3 (-0.32f, 0.0f, 0.0f);
					if (charap [turn]) {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [1];
					} else {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [0];
					}
					diceGO.SetActive (true);
					diceGO.GetComponent<SpriteRenderer> ().sprite = diceChr [dice];
					diceGO.transform.position = new Vector3 (0.32f, 0.0f, 0.0f);
					CharaOfs (turn);
				} else if (gamec == 3 * 25 + 1) {
					// とめる前
					if (otherc [0] % 4 == 0) {
						dice = Random.Range (0, 6);
						soundM.sePlay (dice + 4, 0.75f);
					}
					otherc [0]++;
					diceGO.GetComponent<SpriteRenderer> ().sprite = diceChr [dice];
					if (!charap [turn]) {
						if (clk) {
							soundM.sePlay (1, 0.75f);
							// Dropping to 75 leaves the rolled face on screen for 75 frames before
							// the move.
							gamec = 3 * 25 + 0;
						}
					} else {
						// An automatic player stops with a chance of 1 in 50 per frame, about 50
						// frames on average.
						if (Random.Range (0, 50) == 0) {
							soundM.sePlay (1, 0.75f);
							gamec = 3 * 25 + 0;
						}
					}
				} else if (gamec <= 0) {
					// The step count is the face plus one, so face index 2 moves 3 squares;
					// otherc[1] = 0 marks a dice move, so the landing square takes effect.
					gamef = 6;
					gamec = 3 * 15 + 1;
					otherc [0] = dice + 1;
					otherc [1] = 0;
					popupwGO.SetActive (false);
					ciconGO.SetActive (false);
					diceGO.SetActive (false);
				}
			} else if (gamef == 2) {
				// みおくり中
				if (gamec != 3 * 10 + 1) {
					gamec--;
				}
				if (gamec == 3 * 10 + 2) {
					otherc [0] = 0;
					popupwGO.SetActive (true);
					popupwGO.transform.localScale = new Vector3 (1.44f, 0.80f, 0.0f);
					ciconGO.SetActive (true);
					ciconGO.GetComponent<SpriteRenderer> ().sprite = ciconChr [turn];
					ciconGO.transform.position = new Vector3 (-0.32f, 0.0f, 0.0f);
					if (charap [turn]) {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [1];
					} else {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [0];
					}
					pucpCP.SetText (charaw [turn] + "ｶｲﾔｽﾐ", 1.0f, 1.0f, 1.0f);
					pucpGO.transform.position = new Vector3 (0.12f, 0.0f, 0.0f);
					CharaOfs (turn);
					soundM.sePlay (13, 0.75f);
				} else if (gamec == 3 * 10 + 1) {
					if (!charap [turn]) {
						if (clk) {
							gamec = 3 * 10 + 0;
							charaw [turn] -= 1;
							// Back to the normal sprite once no skipped turns remain.
							if (charaw [turn] == 0) {
								charaGO [turn].GetComponent<SpriteRenderer> ().sprite = charaChr [turn * 3 + 0];
							}
							popupwGO.SetActive (false);
							ciconGO.SetActive (false);
							pucpCP.ClrText ();
						}
					} else {
						otherc [0]++;
						if (otherc [0] >= 75) {
							gamec = 3 * 10 + 0;
							charaw [turn] -= 1;
							if (charaw [turn] == 0) {
								charaGO [turn].GetComponent<SpriteRenderer> ().sprite = charaChr [turn * 3 + 0];
							}
							popupwGO.SetActive (false);
							ciconGO.SetActive (false);
							pucpCP.ClrText ();
						}
					}
				} else if (gamec <= 0) {
					// Passing the turn: if all four players have finished, the match ends;
					// otherwise turn moves on to the next player whose charag is 0. The loop
					// always ends because it runs only when some charag is 0. The same block
					// recurs at the end of most phases.
					if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
						gamef = 9;
						gamec = 4 * 30 + 1;
						cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
						cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
					} else {
						while (true) {
							turn = (turn + 1) % 4;
							if (charag [turn] == 0) {
								break;
							}
						}
						// The new player skips a turn if charaw is positive, and rolls otherwise.
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
				}
			} else if (gamef == 3) {
				// マス表示中
				gamec--;
				if (gamec == 3 * 20 + 1) {
					popupwGO.SetActive (true);
					popupwGO.transform.localScale = new Vector3 (0.80f, 0.48f, 0.0f);
					if (1 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 11) {
						soundM.sePlay (10, 0.75f);
						// Two-digit values need the text shifted further left.
						if (mapp [charam [turn], 2] == 10) {
							pucpCP.SetText (mapp [charam [turn], 2] + "ﾏｽｽｽﾑ", 1.0f, 1.0f, 1.0f);
							pucpGO.transform.position = new Vector3 (-0.28f, 0.0f, 0.0f);
						} else {
							pucpCP.SetText (mapp [charam [turn], 2] + "ﾏｽｽｽﾑ", 1.0f, 1.0f, 1.0f);
							pucpGO.transform.position = new Vector3 (-0.20f, 0.0f, 0.0f);
						}
					} else if (11 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 21) {
						soundM.sePlay (11, 0.75f);
						if (mapp [charam [turn], 2] == 20) {
							pucpCP.SetText ((mapp [charam [turn], 2] - 10) + "ﾏｽﾓﾄﾞﾙ", 1.0f, 1.0f, 1.0f);
							pucpGO.transform.position = new Vector3 (-0.32f, 0.0f, 0.0f);
						} else {
							pucpCP.SetText ((mapp [charam [turn], 2] - 10) + "ﾏｽﾓﾄﾞﾙ", 1.0f, 1.0f, 1.0f);
							pucpGO.transform.position = new Vector3 (-0.24f, 0.0f, 0.0f);
						}
					} else if (21 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 24) {
						soundM.sePlay (12, 0.75f);
						pucpCP.SetText ((mapp [charam [turn], 2] - 20) + "ｶｲﾔｽﾐ", 1.0f, 1.0f, 1.0f);
						pucpGO.transform.position = new Vector3 (-0.20f, 0.0f, 0.0f);
					}
				} else if (gamec <= 0) {
					// Values 1 to 10 move forward by the value and 11 to 20 move back by value -
					// 10, so 14 moves back 4; otherc[1] = 1 keeps the square reached from being
					// applied again.
					if (1 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 11) {
						gamef = 6;
						gamec = 3 * 15 + 1;
						otherc [0] = mapp [charam [turn], 2];
						otherc [1] = 1;
					} else if (11 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 21) {
						gamef = 6;
						gamec = 3 * 15 + 1;
						otherc [0] = -(mapp [charam [turn], 2] - 10);
						otherc [1] = 1;
					} else if (21 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 24) {
						// Values 21 to 23 add value - 20 skipped turns, show the skip sprite and
						// pass the turn at once.
						charaw [turn] += mapp [charam [turn], 2] - 20;
						charaGO [turn].GetComponent<SpriteRenderer> ().sprite = charaChr [turn * 3 + 2];
						if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
							gamef = 9;
							gamec = 4 * 30 + 1;
							cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
							cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
						} else {
							while (true) {
								turn = (turn + 1) % 4;
								if (charag [turn] == 0) {
									break;
								}
							}
							if (charaw [turn] > 0) {
								gamef = 2;
								gamec = 3 * 10 + 3;
							} else {
								gamef = 1;
								gamec = 3 * 25 + 3;
							}
						}
					}
					popupwGO.SetActive (false);
					pucpCP.ClrText ();
				}
			} else if (gamef == 4) {
				// ルーレット止め中
				if (gamec != 3 * 90 + 1) {
					gamec--;
				}
				if (gamec == 3 * 90 + 2) {
					// A highest place of 3 means only the current player is still playing. Then
					// the slots split [0,1] into steps of 0.2 and the swap slot becomes a
					// 10-square move. Otherwise the bounds are 0.198, 0.396, 0.594, 0.792 and
					// 0.990, leaving about 1% for the return-to-start slot.
					if (Mathf.Max (charag [0], charag [1], charag [2], charag [3]) == 3) {
						rults [0] = 0.200f;
						rults [1] = rults [0] + 0.200f;
						rults [2] = rults [1] + 0.200f;
						rults [3] = rults [2] + 0.200f;
						rults [4] = rults [3] + 0.200f;
					} else {
						rults [0] = 0.198f;
						rults [1] = rults [0] + 0.198f;
						rults [2] = rults [1] + 0.198f;
						rults [3] = rults [2] + 0.198f;
						rults [4] = rults [3] + 0.198f;
					}
					otherc [0] = 0;
					rult = 0.0f;
					rultn = 0;
					popupwGO.SetActive (true);
					popupwGO.transform.localScale = new Vector3 (2.24f, 0.80f, 0.0f);
					ciconGO.SetActive (true);
					ciconGO.GetComponent<SpriteRenderer> ().sprite = ciconChr [turn];
					ciconGO.transform.position = new Vector3 (-0.72f, 0.0f, 0.0f);
					if (charap [turn]) {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [1];
					} else {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [0];
					}
					pucpCP.SetText ("   3ﾏｽｽｽﾑ   ", 1.0f, 1.0f, 1.0f);
					pucpGO.transform.position = new Vector3 (-0.12f, 0.0f, 0.0f);
					siconGO.SetActive (true);
					// Sprite for the swap partner, hidden unless the swap slot is showing.
					siconGO.GetComponent<SpriteRenderer> ().enabled = false;
					siconGO.transform.position = new Vector3 (-0.08f, 0.0f, 0.0f);
					soundM.bgmPlay (9, 0.5f);
				} else if (gamec == 3 * 90 + 1) {
					// とめる前
					if (otherc [0] % 4 == 0) {
						// A new value is rolled every 4 frames; the chain of bounds below maps it
						// to rultn.
						rult = Random.value;
						soundM.sePlay (6, 0.75f);
					}
					otherc [0]++;
					if (rult < rults [0]) {
						pucpCP.SetText ("   3ﾏｽｽｽﾑ   ", 1.0f, 1.0f, 1.0f);
						siconGO.GetComponent<SpriteRenderer> ().enabled = false;
						rultn = 0;
					} else if (rult < rults [1]) {
						pucpCP.SetText ("  3ﾏｽﾓﾄﾞﾙ    ", 1.0f, 1.0f, 1.0f);
						siconGO.GetComponent<SpriteRenderer> ().enabled = false;
						rultn = 1;
					} else if (rult < rults [2]) {
						pucpCP.SetText ("   1ｶｲﾔｽﾐ   ", 1.0f, 1.0f, 1.0f);
						siconGO.GetComponent<SpriteRenderer> ().enabled = false;
						rultn = 2;
					} else if (rult < rults [3]) {
						pucpCP.SetText (" ﾌﾀﾀﾋﾞ ｻｲｺﾛ ", 1.0f, 1.0f, 1.0f);
						siconGO.GetComponent<SpriteRenderer> ().enabled = false;
						rultn = 3;
					} else if (rult < rults [4]) {
						if (Mathf.Max (charag [0], charag [1], charag [2], charag [3]) == 3) {
							pucpCP.SetText ("  10ﾏｽｽｽﾑ   ", 1.0f, 1.0f, 1.0f);
							siconGO.GetComponent<SpriteRenderer> ().enabled = false;
							rultn = 4;
						} else {
							// Picks one of the three other players: Range(0,3) gives 0 to 2, and
							// values at or above turn shift up by one, so for turn 1 the picks 0,
							// 1, 2 become 0, 2, 3. It repeats until the pick has not finished; at
							// most two players have finished here, so one always remains.
							while (true) {
								rultp = Random.Range (0, 3);
								if (rultp >= turn) {
									rultp++;
								}
								if (charag [rultp] == 0) {
									break;
								}
							}
							pucpCP.SetText ("    ﾄ ｲﾚｶﾜﾙ ", 1.0f, 1.0f, 1.0f);
							siconGO.GetComponent<SpriteRenderer> ().sprite = ciconChr [rultp];
							siconGO.GetComponent<SpriteRenderer> ().enabled = true;
							rultn = rultp + 5;
						}
					} else {
						pucpCP.SetText (" ｽﾀｰﾄﾆ ﾓﾄﾞﾙ ", 0.625f, 0.625f, 0.625f);
						siconGO.GetComponent<SpriteRenderer> ().enabled = false;
						rultn = 9;
					}
					// Stopping on return-to-start waits 270 frames with a different track; every
					// other result waits 75 frames.
					if (!charap [turn]) {
						if (clk) {
							if (rultn == 9) {
								soundM.bgmPlay (11, 0.5f);
								gamec = 3 * 90 + 0;
							} else {
								soundM.bgmPlay (10, 0.5f);
								gamec = 3 * 25 + 0;
							}
						}
					} else {
						if (Random.Range (0, 50) == 0) {
							if (rultn == 9) {
								soundM.bgmPlay (11, 0.5f);
								gamec = 3 * 90 + 0;
							} else {
								soundM.bgmPlay (10, 0.5f);
								gamec = 3 * 25 + 0;
							}
						}
					}
				} else if (gamec <= 0) {
					// Slots 0, 1 and 4 move 3, -3 and 10 squares without applying the square
					// reached; 2 adds one skipped turn; 3 rolls again for the same player; 5 to 8
					// swap with player rultn - 5; 9 sends the player to square 0.
					switch (rultn) {
					case 0:
						gamef = 6;
						gamec = 3 * 15 + 1;
						otherc [0] = 3;
						otherc [1] = 1;
						break;
					case 1:
						gamef = 6;
						gamec = 3 * 15 + 1;
						otherc [0] = -3;
						otherc [1] = 1;
						break;
					case 2:
						charaw [turn] += 1;
						charaGO [turn].GetComponent<SpriteRenderer> ().sprite = charaChr [turn * 3 + 2];
						if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
							gamef = 9;
							gamec = 4 * 30 + 1;
							cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
							cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
						} else {
							while (true) {
								turn = (turn + 1) % 4;
								if (charag [turn] == 0) {
									break;
								}
							}
							if (charaw [turn] > 0) {
								gamef = 2;
								gamec = 3 * 10 + 3;
							} else {
								gamef = 1;
								gamec = 3 * 25 + 3;
							}
						}
						break;
					case 3:
						gamef = 1;
						// 108 rather than 78 gives 30 extra frames before the dice popup at 77.
						gamec = 3 * 35 + 3;
						if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
							gamef = 9;
							gamec = 4 * 30 + 1;
							cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
							cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
						}
						break;
					case 4:
						gamef = 6;
						gamec = 3 * 15 + 1;
						otherc [0] = 10;
						otherc [1] = 1;
						break;
					case 5:
					case 6:
					case 7:
					case 8:
						gamef = 8;
						gamec = 3 * 15 + 1;
						otherc [0] = rultn - 5;
						break;
					case 9:
						gamef = 7;
						gamec = 3 * 15 + 1;
						otherc [0] = 0;
						break;
					}
					popupwGO.SetActive (false);
					ciconGO.SetActive (false);
					pucpCP.ClrText ();
					siconGO.SetActive (false);
					// Restores the stage track that was replaced while the roulette ran.
					soundM.bgmPlay (stage + 1, 0.5f);
				}
			} else if (gamef == 5) {
				// ゴールした
				gamec--;
				if (gamec == 4 * 30 + 1) {
					popupwGO.SetActive (true);
					popupwGO.transform.localScale = new Vector3 (1.44f, 0.80f, 0.0f);
					ciconGO.SetActive (true);
					ciconGO.GetComponent<SpriteRenderer> ().sprite = ciconChr [turn];
					ciconGO.transform.position = new Vector3 (-0.32f, 0.0f, 0.0f);
					if (charap [turn]) {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [1];
					} else {
						piconGO.GetComponent<SpriteRenderer> ().sprite = piconChr [0];
					}
					pucpCP.SetText ("ｺﾞｰﾙ!", 1.0f, 1.0f, 1.0f);
					pucpGO.transform.position = new Vector3 (0.16f, 0.0f, 0.0f);
					MCDraw (turn);
					CharaOfs (turn);
					charaGO [turn].GetComponent<SpriteRenderer> ().sprite = charaChr [turn * 3 + 1];
					soundM.bgmPlay (10, 0.5f);
				} else if (gamec == 1 * 30 + 1) {
					popupwGO.SetActive (false);
					ciconGO.SetActive (false);
					pucpCP.ClrText ();
				} else if (gamec <= 0) {
					if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
						gamef = 9;
						gamec = 4 * 30 + 1;
						cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
						cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
					} else {
						while (true) {
							turn = (turn + 1) % 4;
							if (charag [turn] == 0) {
								break;
							}
						}
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
					soundM.bgmPlay (stage + 1, 0.5f);
				}
			} else if (gamef == 6) {
				// セマリ進んだ
				gamec--;
				if (gamec == 1 * 30 + 1) {
					soundM.sePlay (0, 0.75f);
					if (otherc [0] > 0) {
						otherc [0]--;
						charam [turn]++;
						MCDraw (turn);
						CharaOfs (turn);
					} else if (otherc [0] < 0) {
						otherc [0]++;
						charam [turn]--;
						MCDraw (turn);
						CharaOfs (turn);
					}
					if (otherc [0] != 0) {
						gamec = 3 * 15;
					}
					// The landing square applies only to a dice move that has used all its steps:
					// 1 to 23 go to the square phase and 24 opens the roulette.
					if (otherc [0] == 0 && otherc [1] == 0) {
						if (1 <= mapp [charam [turn], 2] && mapp [charam [turn], 2] < 24) {
							gamef = 3;
							gamec = 3 * 20 + 2;
						} else if (mapp [charam [turn], 2] == 24) {
							gamef = 4;
							gamec = 3 * 90 + 3;
						}
					}
					// Value 25 ends the move on that square in either direction and drops any
					// remaining steps. Value 26 is the goal, and the finishing place is one more
					// than the highest so far, so with one finisher already the player is second.
					if (mapp [charam [turn], 2] == 25) {
						gamec = 1 * 30 + 1;
						otherc [0] = 0;
					} else if (mapp [charam [turn], 2] == 26) {
						gamef = 5;
						gamec = 4 * 30 + 2;
						charag [turn] = Mathf.Max (charag [0], charag [1], charag [2], charag [3]) + 1;
					}
				}else if (gamec <= 0) {
					if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
						gamef = 9;
						gamec = 4 * 30 + 1;
						cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
						cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
					} else {
						while (true) {
							turn = (turn + 1) % 4;
							if (charag [turn] == 0) {
								break;
							}
						}
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
				}
			} else if (gamef == 7) {
				// もとにもどった
				gamec--;
				// Moves the player straight to square otherc[0], which the roulette sets to 0.
				if (gamec == 1 * 30 + 1) {
					soundM.sePlay (0, 0.75f);
					charam [turn] = otherc [0];
					MCDraw (turn);
					CharaOfs (turn);
				} else if (gamec <= 0) {
					if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
						gamef = 9;
						gamec = 4 * 30 + 1;
						cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
						cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
					} else {
						while (true) {
							turn = (turn + 1) % 4;
							if (charag [turn] == 0) {
								break;
							}
						}
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
				}
			} else if (gamef == 8) {
				// こうたいした
				gamec--;
				if (gamec == 1 * 30 + 1) {
					soundM.sePlay (0, 0.75f);
					// Swaps the square indices of the current player and the partner in otherc[0],
					// then redraws both; the view ends centred on the partner.
					int atm;
					atm = charam [turn];
					charam [turn] = charam [otherc [0]];
					charam [otherc [0]] = atm;
					MCDraw (turn);
					CharaOfs (turn);
					MCDraw (otherc [0]);
					CharaOfs (otherc [0]);
				} else if (gamec <= 0) {
					if (charag [0] > 0 && charag [1] > 0 && charag [2] > 0 && charag [3] > 0) {
						gamef = 9;
						gamec = 4 * 30 + 1;
						cdcpGO.transform.position = new Vector3 (-0.56f, 0.0f, 0.0f);
						cdcpCP.SetText ("GAME SET", 0.875f, 0.875f, 0.25f);
					} else {
						while (true) {
							turn = (turn + 1) % 4;
							if (charag [turn] == 0) {
								break;
							}
						}
						if (charaw [turn] > 0) {
							gamef = 2;
							gamec = 3 * 10 + 3;
						} else {
							gamef = 1;
							gamec = 3 * 25 + 3;
						}
					}
				}
			} else if (gamef == 9) {
				// ゲーム終了待ち
				if (!FadeChange.isFadeOut) {
					if (gamec <= 0) {
						// The SoundManager object is kept alive across the scene load.
						DontDestroyOnLoad (GameObject.Find ("SoundManager"));
						soundM.bgmStop ();
						Application.LoadLevel ("result");
					} else {
						gamec--;
						if (gamec <= 0) {
							FadeChange.isFadeOut = true;
						}
					}
				}
			}
		}
		// フェードアウト後にシーン遷移する処理
		if (quitf && !FadeChange.isFadeOut) {
			DontDestroyOnLoad (GameObject.Find ("SoundManager"));
			soundM.bgmStop ();
			Application.LoadLevel ("title");
		}
	}

	/// <summary>
	/// Fills fld from the field file and mapp from the map file for stage + 1, flipping both
	/// vertically so that row 0 is the bottom of the map.
	/// </summary>
	void MapLoad (int stage)
	{
		int i, j;
		int x = 0, y = 0;
		// フィールド読み込みと整形
		csvCB.CSVRead ("Stages/f" + (stage + 1));
		// Row 0 of the field file holds the width and height in columns 1 and 2.
		fldw = int.Parse (csvCB.csvDatas [0] [1]);
		fldh = int.Parse (csvCB.csvDatas [0] [2]);
		for (i = 0; i < fldh; i++) {
			for (j = 0; j < fldw; j++) {
				// Each cell uses three columns: the chip is column j*3+2 times 32 plus column
				// j*3+1, so 2 and 5 give 69. File row i goes to map row fldh-1-i.
				fld [(fldh - 1 - i) * fldw + j] = int.Parse (csvCB.csvDatas [i + 1] [j * 3 + 2]) * 32 + int.Parse (csvCB.csvDatas [i + 1] [j * 3 + 1]);
			}
		}
		// マップ読み込みと整形
		csvCB.CSVRead ("Stages/m" + (stage + 1));
		mapl = csvCB.csvDatas.Count;
		// The first map row gives an absolute x and a y counted from the top; later rows give
		// deltas, with y subtracted because of the flip. With fldh 30, rows (3,4), (1,0) and (0,2)
		// give squares (3,25), (4,25) and (4,23).
		for (i = 0; i < mapl; i++) {
			if (i == 0) {
				x = int.Parse (csvCB.csvDatas [i] [0]);
				y = fldh - 1 - int.Parse (csvCB.csvDatas [i] [1]);
			} else {
				x += int.Parse (csvCB.csvDatas [i] [0]);
				y -= int.Parse (csvCB.csvDatas [i] [1]);
			}
			mapp [i, 0] = x;
			mapp [i, 1] = y;
			// Column 2 is the square value that Start, Update and CharaOfs read.
			mapp [i, 2] = int.Parse (csvCB.csvDatas [i] [2]);
		}
	}

	/// <summary>
	/// Scrolls the view to player charaf's square and repositions all four pieces and the finish
	/// flags; world units are pixels times 0.01, with 16 pixels per tile.
	/// </summary>
	void CharaOfs (int charaf)
	{
		int i;
		int ox;
		int oy;
		// Puts the square near the middle of the view, clamps the result to 0..(fldw-15)*16 and
		// adds 120. For x 20 on a 40-wide map: (20-7.5)*16+8 = 208, which lies within 0..400, so
		// ox = 328. oy works the same way with a 25-tile height and +200.
		ox = Mathf.Min (Mathf.Max (0, Mathf.FloorToInt ((mapp [charam [charaf], 0] - 7.5f) * 16.0f + 8.0f)), (fldw - 15) * 16) + 120;
		oy = Mathf.Min (Mathf.Max (0, Mathf.FloorToInt ((mapp [charam [charaf], 1] - 12.5f) * 16.0f + 16.0f)), (fldh - 25) * 16) + 200;
		mainBGP.OfsBG (new Vector3 (-(ox + 1) * 0.01f, -(oy) * 0.01f, 0.0f));
		mainBGP.OfsBG (new Vector3 (-(ox) * 0.01f, -(oy) * 0.01f, 0.0f));
		for (i = 0; i < 4; i++) {
			// Square 25 lines pieces up by player index, the goal square stacks finished pieces by
			// finishing place, and other squares use a 2x2 grid, so player 3 sits 12 px right and
			// 12 px up.
			if (mapp [charam [i], 2] == 25) {
				charaGO [i].transform.position = new Vector3 (((mapp [charam [i], 0] * 16 - ox) + (i % 2 * 20 - 2)) * 0.01f, ((mapp [charam [i], 1] * 16 - oy) + (i * 16 - 28)) * 0.01f, 0.0f);
				// Sorting order falls as y rises, so pieces lower on the map draw in front.
				charaGO [i].GetComponent<SpriteRenderer> ().sortingOrder = 299 - mapp [charam [i], 1] * 2 - (i * 2 - 2);
			} else if (mapp [charam [i], 2] == 26) {
				if (charag [i] == 0) {
					charaGO [i].transform.position = new Vector3 (((mapp [charam [i], 0] * 16 - ox)) * 0.01f, ((mapp [charam [i], 1] * 16 - oy)) * 0.01f, 0.0f);
					charaGO [i].GetComponent<SpriteRenderer> ().sortingOrder = 299 - mapp [charam [i], 1] * 2;
				} else {
					charaGO [i].transform.position = new Vector3 (((mapp [charam [i], 0] * 16 - ox) + ((charag [i] - 1) % 2 * 20 - 2)) * 0.01f, ((mapp [charam [i], 1] * 16 - oy) + ((charag [i] - 1) * 16 - 28)) * 0.01f, 0.0f);
					charaGO [i].GetComponent<SpriteRenderer> ().sortingOrder = 299 - mapp [charam [i], 1] * 2 - ((charag [i] - 1) * 2 - 2);
				}
			} else {
				charaGO [i].transform.position = new Vector3 (((mapp [charam [i], 0] * 16 - ox) + (i % 2 * 8 + 4)) * 0.01f, ((mapp [charam [i], 1] * 16 - oy) + (i / 2 * 8 + 4)) * 0.01f, 0.0f);
				charaGO [i].GetComponent<SpriteRenderer> ().sortingOrder = 299 - mapp [charam [i], 1] * 2 - i / 2;
			}
		}
		for (i = 0; i < 4; i++) {
			// All flags are parked at one spot first; then each finished player gets the flag for
			// its place.
			flagGO [i].transform.position = new Vector3 (-1.28f, -2.00f, 0.0f);
		}
		for (i = 0; i < 4; i++) {
			if (charag [i] > 0) {
				flagGO [charag [i] - 1].transform.position = charaGO [i].transform.position;
				// This is one more than that piece's sorting order, so the flag draws in front of
				// it.
				flagGO [charag [i] - 1].GetComponent<SpriteRenderer> ().sortingOrder = 299 - mapp [charam [i], 1] * 2 - ((charag [i] - 1) * 2 - 3);
			}
		}
	}

	/// <summary>
	/// Redraws player charaf's counter in that player's colour: the goal label once the player has
	/// finished, otherwise the square index padded to three digits, so 7 becomes 007.
	/// </summary>
	void MCDraw (int charaf)
	{
		float r = 1.0f;
		float g = 1.0f;
		float b = 1.0f;
		switch (charaf) {
		case 0:
			r = 0.625f;
			g = 1.0f;
			b = 1.0f;
			break;
		case 1:
			r = 0.875f;
			g = 0.875f;
			b = 0.875f;
			break;
		case 2:
			r = 1.0f;
			g = 1.0f;
			b = 0.625f;
			break;
		case 3:
			r = 1.0f;
			g = 0.625f;
			b = 1.0f;
			break;
		default:
			break;
		}
		if (charag [charaf] > 0) {
			mcntCP [charaf].SetText ("ｺﾞｰﾙ!", r, g, b);
		} else {
			mcntCP [charaf].SetText (charam [charaf].ToString ("D3") + "ﾏｽ", r, g, b);
		}
	}
}
