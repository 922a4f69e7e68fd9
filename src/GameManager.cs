/*
 * Runs one round of a territory match and the screens after the last round. Start loads the saved
 * icon flags and hides the result UI, then Begin and Begin2 open play about 6.2 seconds later. The
 * public area counters feed the two bars. In dominion mode they end the round at 30; in the other
 * mode a 120-second countdown ends it. RoundEnd and Next keep static win and round counts across
 * scene loads and run the ending after the third round. Update then steps through the ranking,
 * icon panel and result screens using the flags rankingOK, iconOK and gameOverOK.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using TGS;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public SimpleHealthBar friendBar; //味方エリア
	public SimpleHealthBar enemyBar; //敵エリア
	public AudioClip friendAreaSound;
	public AudioClip enemyAreaSound;
	public GameObject friendImage;
	public GameObject enemyImage;

	public GameObject[] helmet; //自分のヘルメット
	public SpriteRenderer[] helmetParts; //自分のヘルメットのパーツ
	public GameObject[] shield;//自分のシールド
	public SpriteRenderer[] shieldParts;//自分のシールドのパーツ
	public SpriteRenderer[] weaponParts;//自分の武器のパーツ
	public GameObject[] hair;//自分の髪
	public Sprite[] helmetObjectsF;//ヘルメットの前
	public Sprite[] shieldObjectsF;//自分の盾の前
	public Sprite[] weaponObjectsF;//自分の武器の前
	public Sprite[] helmetObjectsB;//ヘルメットの後ろ
	public Sprite[] shieldObjectsB;//自分の盾の後ろ
	public Sprite[] helmetObjectsL;//自分のヘルメットのサイド

	private int currentHelmetNumber = -1;
	private int currentShieldNumber = -1;

	/// <summary>
	/// Collected flags per item, 1 once obtained. Indexes match the helmet, shield and weapon
	/// sprite arrays, so those arrays must be no longer than 41, 27 and 49. The flags are loaded
	/// from and written to PlayerPrefs keys IconA, IconB and IconC plus the index.
	/// </summary>
	private int[] iconGet1=new int[41];//アイコン取得状態A
	private int[] iconGet2=new int[27];//アイコン取得状態B
	private int[] iconGet3=new int[49];//アイコン取得状態C

	public GameObject treasureBox; //宝箱
	public AudioClip getItemSound;
	public GameObject roundObject; //ラウンド表示
	public GameObject roundText; //ラウンドテキスト
	public AudioClip beginSound;
	public GameObject bgm;
	public GameObject friendWinObject; //自分のチームが勝ったとき
	public GameObject enemyWinObject;//敵チームが勝ったとき
	public AudioClip winSound;
	public AudioClip loseSound;
	public GameObject[] winImage;//勝ったアイコン
	public GameObject[] enemyWinImage;//敵が勝ったアイコン
	public GameObject enemyMaster; //敵司令官
	public GameObject endingBGM;//敵の勝利時のエンディング
	public GameObject endingBGM2;//味方の勝利時のエンディング
	public GameObject endingCamera;
	public GameObject endingCastle;//宝箱
	public GameObject enemyTeam;
	public GameObject playerTeam;
	public AudioClip goodVoice,badVoice;
	public GameObject friendMaster; //味方司令官
	public GameObject player; //プレイヤー
	public GameObject normalUI; //通常UI
	public AudioClip buttonSound;
	public Sprite defaultSprite;
	public Image[] iconImage1;
	public Image[] iconImage2;
	public Image[] iconImage3;
	public GameObject quitText;//リトライUI
	public GameObject toTitleText;//そのままUI
	public GameObject[] iconPanel;//アイコンパネル
	public GameObject gameOverText; //勝利UI
	public GameObject rankingPanel; //ランキングパネル
	public GameObject rankingObj; //ランキングオブジェ
	public GameObject deadText; //戦意喪失
	private TresureLeaderboard2 rankB;//ランキング参照
	private int score;
	private int panelNumber;
	/// <summary>
	/// These are static, so win counts and the round number outlive the scene reload that Next does
	/// between rounds. Nothing in this class resets them.
	/// </summary>
	public static int friendWin;
	public static int enemyWin;
	private bool gameStart;
	public static int roundNumber;
	private float weaponStatus;
	private float shieldStatus;
	private float helmetStatus;
	private int currentWeaponNumber; //装備中の武器
	private AudioSource audioSource;

	private int friendAreaNumber; //自分のチームエリア数
	private int enemyAreaNumber; //敵チームエリア数
	private bool questEnd; //ラウンド終了
	private bool endingOK;//ゲームオーバー開始
	private bool voiceOK;//エンディング時ボイス
	private int endingComplete;//エンディング 2
	private bool gameOverOK;//リザルト開始
	private bool iconOK; //アイコンパネル①
	private bool rankingOK; //ランキングパネル②
	public TextMeshProUGUI countdownText;
	public float timeRemaining = 120.0f;
	private float nextBeepTime = 119f;
	public AudioClip beepEndSound;
	private bool beepEndOnce;

	/// <summary>
	/// Counts seconds from gameStart; at 50 the Title scene loads, whatever round or screen is
	/// showing.
	/// </summary>
	private float taikenbanCounter; //始めて間もない人にはすぐ終わらせるカウントアップ
	private bool buttonOnce; //ボタン制限
	private TerrainGridSystem terrainG;
	private bool dominionMode;
	/// <summary>
	/// Returns a random multiplier whose band shifts with the index. t = n/40, clamped by Lerp to
	/// 0..1, moves the lower bound from 0.9 to 0.7 and the upper from 1.05 to 1.30. For n = 20, t =
	/// 0.5 and the range is 0.8 to 1.175.
	/// </summary>
	static float GetHelmetRate(int helmetNum)
	{
		// 数字が大きくなるほど、レートの値がweakからmaxの範囲で変わるように変更する
		// ※helmetNumは0以上の値の想定
		float rate = helmetNum / 40f;
		float weakRate = Mathf.Lerp(0.9f, 0.7f, rate); // 性能的にはteakの方が大事なのでmaxを大きくする
		float maxRate = Mathf.Lerp(1.05f, 1.30f, rate);
		return Random.Range(weakRate, maxRate);
	}
	/// <summary>
	/// rankB, the icon flags and audioSource must be set here before Begin runs two seconds later.
	/// winImage and enemyWinImage share one loop, so enemyWinImage must be at least as long as
	/// winImage.
	/// </summary>
	void Start () {
		deadText.SetActive (false); //戦意喪失
		rankB = rankingObj.GetComponent<TresureLeaderboard2> ();
		for (int i = 0; i < iconGet1.Length; i++) {
			iconGet1 [i] = PlayerPrefs.GetInt ("IconA" + i);
		}
		for (int i = 0; i < iconGet2.Length; i++) {
			iconGet2 [i] = PlayerPrefs.GetInt ("IconB" + i);
		}
		for (int i = 0; i < iconGet3.Length; i++) {
			iconGet3[i] = PlayerPrefs.GetInt ("IconC" + i);
		}
		// Title3.modeSelect picks dominion mode, where 30 areas end the round and the countdown
		// stays hidden.
		dominionMode=Title3.modeSelect;
		if (dominionMode) 
		{
			countdownText.gameObject.SetActive (false);
		}
		rankingPanel.SetActive (false);
		gameOverText.SetActive (false);
		iconPanel [0].SetActive (false);
		iconPanel [1].SetActive (false);
		iconPanel [2].SetActive (false);
		endingBGM.SetActive (false);
		endingBGM2.SetActive (false);
		endingCamera.SetActive (false);
		endingCastle.SetActive (false);
		bgm.SetActive (false);
		friendWinObject.SetActive (false);
		enemyWinObject.SetActive (false);
		for (int i = 0; i < winImage.Length; i++) {
			winImage [i].SetActive (false);
			enemyWinImage[i].SetActive (false);
		}
		roundObject.SetActive (true); //ラウンド表示
		// roundNumber is zero-based, so the first round shows ROUND 1.
		roundText.GetComponent<TextMeshProUGUI> ().text = "ROUND " + (roundNumber+1); 
		friendImage.SetActive (false);
		enemyImage.SetActive (false);
		terrainG = TerrainGridSystem.instance;
		// Territory highlighting is turned off and its colour set to zero alpha.
		terrainG.highlightMode=HighlightMode.None;
		terrainG.ClearHighlights();
		terrainG.territoryHighlightColor=new Color(0f,0f,0f,0f);
		audioSource = GetComponent<AudioSource> ();
		Invoke ("Begin", 2f);
	}
	/// <summary>
	/// Returns -1 until GetItem has picked a shield.
	/// </summary>
	public int ShieldNumber(){ //盾取得
		return currentShieldNumber; 
	}

	/// <summary>
	/// Each capture raises the count, flashes friendImage and plays a sound; ImageOff hides the
	/// image 0.4 seconds later. The count is capped at 30, the bar's maximum.
	/// </summary>
	public void FriendAreaPlus(){ //味方エリア増減
		friendAreaNumber++;
		friendImage.SetActive (true);
		audioSource.PlayOneShot (friendAreaSound);
		// In dominion mode, reaching 30 ends the round; questEnd schedules RoundEnd only once.
		if (friendAreaNumber >= 30) {
			friendAreaNumber = 30;
			if (dominionMode && !questEnd) 
			{
				questEnd = true;
				Invoke ("RoundEnd", 2f);
			}
		}
		friendBar.UpdateBar (friendAreaNumber, 30);
		Invoke ("ImageOff", 0.4f);
	}
	public void TresureDrop(Vector3 pos){ //宝箱ドロップ
		// The spawned box is scheduled for destruction 10 seconds after it appears.
		Destroy (Instantiate(treasureBox,pos,transform.rotation),10f);
	}
	/// <summary>
	/// Clamped at 0. Unlike the plus side, it shows no image and plays no sound.
	/// </summary>
	public void FriendAreaMinus(){
		friendAreaNumber--;
		if (friendAreaNumber <= 0) {
			friendAreaNumber = 0;
		}
		friendBar.UpdateBar (friendAreaNumber, 30);
	}
	/// <summary>
	/// Mirrors FriendAreaPlus for the enemy count. In dominion mode, whichever side first reaches
	/// 30 schedules RoundEnd.
	/// </summary>
	public void EnemyAreaPlus(){
		enemyAreaNumber++;
		enemyImage.SetActive (true);
		audioSource.PlayOneShot (enemyAreaSound);
		if (enemyAreaNumber >= 30) {
			enemyAreaNumber = 30;
			if (dominionMode && !questEnd) 
			{
				questEnd = true;
				Invoke ("RoundEnd", 2f);
			}
		}
		enemyBar.UpdateBar (enemyAreaNumber, 30);
		Invoke ("ImageOff", 0.4f);
	}
	public void EnemyAreaMinus(){
		enemyAreaNumber--;
		if (enemyAreaNumber <= 0) {
			enemyAreaNumber = 0;
		}
		enemyBar.UpdateBar (enemyAreaNumber, 30);
	}
	void ImageOff(){
		friendImage.SetActive (false);
		enemyImage.SetActive (false);
	}
	/// <summary>
	/// Random.Range(0, 3) on ints yields 0, 1 or 2, choosing helmet, weapon or shield a third of
	/// the time each. The index is drawn from that sprite array and saved as collected, then turned
	/// into a stat: the helmet via GetHelmetRate, the weapon at 0.1 per index (5 gives 0.5), the
	/// shield at 0.01 per index (12 gives 0.12).
	/// </summary>
	public void GetItem(){ //武器を取得
		int rnd = Random.Range (0, 3);
		if (rnd == 0) {
			currentHelmetNumber = Random.Range (0, helmetObjectsF.Length);
			iconGet1 [currentHelmetNumber] = 1;
			PlayerPrefs.SetInt ("IconA" + currentHelmetNumber, 1);
			helmetStatus=GetHelmetRate (currentHelmetNumber);
		} else if (rnd == 1) {
			currentWeaponNumber = Random.Range (0, weaponObjectsF.Length);
			iconGet3 [currentWeaponNumber] = 1;
			PlayerPrefs.SetInt ("IconC" + currentWeaponNumber, 1);
			weaponStatus =0.1f* currentWeaponNumber;
		} else {
			currentShieldNumber = Random.Range (0, shieldObjectsF.Length);
			iconGet2 [currentShieldNumber] = 1;
			PlayerPrefs.SetInt ("IconB" + currentShieldNumber, 1);
			shieldStatus =0.01f* currentShieldNumber;
		}
		audioSource.PlayOneShot (getItemSound);
	}
	public float ShieldStatus(){
		return shieldStatus;
	}
	public float WeaponStatus(){
		return weaponStatus;
	}
	public float HelmetStatus(){
		return helmetStatus;
	}
	/// <summary>
	/// Score lives in this instance and GCountPlus sends it to the leaderboard. A lost round still
	/// adds 200, and LostArea is the one call that subtracts.
	/// </summary>
	public void EnemyKill(){
		score += 100;
	}
	public void GetArea(){
		score += 20;
	}
	public void LostArea(){
		score -= 10;
	}
	public void FriendAreaKill(){
		score += 50;
	}
	public void EnemyAreaKill(){
		score += 80;
	}
	public void RoundWin(){
		score += 500;
	}
	public void RoundLose(){
		score += 200;
	}
	/// <summary>
	/// The flag branches return early, so one phase runs per frame. The gameplay code at the end
	/// runs only when none of iconOK, rankingOK, gameOverOK or endingOK is set. Their order decides
	/// which phase wins if two flags are set.
	/// </summary>
	void Update () {
		if (gameStart&&taikenbanCounter<50f) {
			taikenbanCounter += Time.deltaTime;
			if (taikenbanCounter>=50f) {
				taikenbanCounter = 0;
				SceneManager.LoadScene ("Title");
			}
		}
		// Redraws every frame: it shows the panel at panelNumber (0 to 2) and resets each icon to
		// defaultSprite, then swaps in the item sprite for each collected index.
		if(iconOK){
			for (int i = 0; i < iconPanel.Length; i++) {
				iconPanel [i].SetActive (false);
			}
			iconPanel [panelNumber].SetActive (true);
			// buttonOnce, cleared by ButtonDelay after 0.4 seconds, turns a held D-pad into one
			// step per 0.4 seconds.
			if (Input.GetAxis ("D_PAD") < -0f && !buttonOnce && panelNumber > 0) { //左ボタン
				buttonOnce=true;
				panelNumber--;
				Invoke ("ButtonDelay", 0.4f);
			}
			if (Input.GetAxis ("D_PAD") > 0f && !buttonOnce && panelNumber < 2) { //右ボタン
				buttonOnce = true;
				panelNumber++;
				Invoke ("ButtonDelay", 0.4f);
			}
			for (int i = 0; i < iconImage1.Length; i++) {
				iconImage1 [i].sprite = defaultSprite;
			}
			for (int i = 0; i < iconImage1.Length; i++) {
				if (iconGet1 [i] == 1) {
					iconImage1 [i].sprite = helmetObjectsF [i];
				}
			}
			for (int i = 0; i < iconImage2.Length; i++) {
				iconImage2 [i].sprite = defaultSprite;
			}

			for (int i = 0; i < iconImage2.Length; i++) {
				if (iconGet2 [i] == 1) {
					iconImage2 [i].sprite = shieldObjectsF [i];
				}
			}
			for (int i = 0; i < iconImage3.Length; i++) {
				iconImage3 [i].sprite = defaultSprite;
			}
			for (int i = 0; i < iconImage3.Length; i++) {
				if (iconGet3 [i] == 1) {
					iconImage3 [i].sprite = weaponObjectsF [i];
				}
			}
			// Dom becomes 1 only when all three icon sets are complete and the saved End value is
			// 0; any other case stores 0. The 2.5-second lock outlasts the 2-second GameOver2
			// delay, so the press cannot repeat before the screen changes.
			if (Input.GetKeyDown (KeyCode.Joystick1Button0)&&!buttonOnce) { //Aボタン
				buttonOnce=true;
				audioSource.PlayOneShot (buttonSound);
				Invoke ("ButtonDelay", 2.5f);
				endingComplete = PlayerPrefs.GetInt ("End");
				if (IsAllCollected ()) {
					if (IsAllCollected2 ()) {
						if (IsAllCollected3 ()) {
							if (endingComplete == 0) {
								PlayerPrefs.SetInt ("Dom", 1); //完全決着
								Invoke ("GameOver2", 2f);
								return;
							}
						}
					}
				}
				PlayerPrefs.SetInt ("Dom", 0); //勝利
				Invoke ("GameOver2", 2f);
			}
			return;
		}
		// Pressing A here opens the icon panel through GameOver3 two seconds later.
		if (rankingOK) {
			if (Input.GetKeyDown (KeyCode.Joystick1Button0)&&!buttonOnce) { //Aボタン
				buttonOnce=true;
				audioSource.PlayOneShot (buttonSound);
				Invoke ("ButtonDelay", 2.5f);
				Invoke ("GameOver3", 2f);
			}
			return;
		}
		// Button 2 returns to Title and button 3 quits, each after 2 seconds while that label's
		// animator plays Select.
		if(gameOverOK){
			if (Input.GetKeyDown (KeyCode.Joystick1Button2)&&!buttonOnce) {
				buttonOnce=true;
				audioSource.PlayOneShot (buttonSound);
				toTitleText.GetComponent<Animator> ().SetBool("Select",true);
				Invoke ("ButtonDelay", 2.5f);
				Invoke ("Retry", 2f);
			}
			if (Input.GetKeyDown (KeyCode.Joystick1Button3)&&!buttonOnce) {
				buttonOnce=true;
				audioSource.PlayOneShot (buttonSound);
				quitText.GetComponent<Animator> ().SetBool("Select",true);
				Invoke ("ButtonDelay", 2.5f);
				Invoke ("GameEnd", 2f);
			}
			return;
		}
		// A voice repeats every 4 to 6 seconds, because int Random.Range excludes 7. Voice and
		// Voice2 clear voiceOK, so the next frame schedules another. A tie counts as defeat.
		if (endingOK) {
			if (friendWin > enemyWin) { 
				if (!voiceOK) {
					voiceOK = true;
					Invoke ("Voice", Random.Range (4, 7));
				}
			} else {
				if (!voiceOK) {
					voiceOK = true;
					Invoke ("Voice2", Random.Range (4, 7));
				}
			}
			return;
		}
		// Gameplay phase: with no helmet or shield (-1), their renderers are blanked.
		friendBar.UpdateBar (friendAreaNumber, 30);
		enemyBar.UpdateBar (enemyAreaNumber, 30);
		if (currentHelmetNumber == -1) {
			for (int i = 0; i < helmet.Length; i++) {
				helmet [i].GetComponent<SpriteRenderer> ().sprite = null;
			}
		}
		if (currentShieldNumber == -1) {
			for (int i = 0; i < shield.Length; i++) {
				shield [i].GetComponent<SpriteRenderer> ().sprite = null;
			}
		}
		// A helmet hides the hair, and its side sprite serves both the left and right parts.
		if (currentHelmetNumber != -1) {
			for (int i = 0; i < hair.Length; i++) {
				hair [i].SetActive (false);
			}
			helmetParts [0].sprite = helmetObjectsF [currentHelmetNumber]; //頭パーツ 前
			helmetParts [1].sprite = helmetObjectsB [currentHelmetNumber]; //頭パーツ 後
			helmetParts [2].sprite = helmetObjectsL [currentHelmetNumber]; //頭パーツ 左
			helmetParts [3].sprite = helmetObjectsL [currentHelmetNumber]; //頭パーツ 右
		}
		// currentWeaponNumber starts at 0, so weapon 0 shows until GetItem picks another.
		weaponParts [0].sprite = weaponObjectsF [currentWeaponNumber]; //武器パーツ 前
		weaponParts [1].sprite = weaponObjectsF [currentWeaponNumber]; //武器パーツ 後
		weaponParts [2].sprite = weaponObjectsF [currentWeaponNumber]; //武器パーツ 左
		weaponParts [3].sprite = weaponObjectsF [currentWeaponNumber]; //武器パーツ 右
		if (currentShieldNumber != -1) {
			shieldParts [0].sprite = shieldObjectsF [currentShieldNumber]; //盾パーツ 前
			shieldParts [1].sprite = shieldObjectsB [currentShieldNumber]; //盾パーツ 右
			shieldParts [2].sprite = shieldObjectsF [currentShieldNumber]; //盾パーツ 左
			shieldParts [3].sprite = shieldObjectsF [currentShieldNumber]; //盾パーツ 後
		}
		// The countdown runs only in timed mode, after Begin2 sets gameStart.
		if (gameStart&&!dominionMode) {
			countdownText.gameObject.SetActive (true);
			//  "timeRemaining"が残っているか
			if (timeRemaining > 0)
			{
				// 残り時間を"timeRemaining"から引く
				timeRemaining -= Time.deltaTime;
				if (timeRemaining <= nextBeepTime)
				{
					nextBeepTime--;
				}
				//残り時間の表示
				DisplayTime(timeRemaining);
			}
			else
			{
				// This branch runs every frame after time is up, so questEnd keeps the beep and
				// RoundEnd to one firing.
				if (!questEnd) {
					questEnd = true; //時間がゼロになった時
					timeRemaining = 0;
					if (!beepEndOnce) {
						beepEndOnce=true;
						bgm.SetActive (false);
						audioSource.PlayOneShot (beepEndSound);
					}
					Invoke ("RoundEnd", 2f);
				}
				Debug.Log("Time's up!");
			}
		}
	}

	void ButtonDelay(){ //ボタン制限
		buttonOnce=false;
	}

	void Ending(){
		SceneManager.LoadScene ("Ending");
	}

	/// <summary>
	/// Clearing iconOK lets Update reach the gameOverOK branch; repeat calls do nothing.
	/// </summary>
	void GameOver2(){ //リザルト開始
		if (!gameOverOK) {
			gameOverOK = true;
			iconOK = false; //アイコンパネル勝敗離脱
			normalUI.SetActive (true);
			iconPanel [0].SetActive (false);
			iconPanel [1].SetActive (false);
			iconPanel [2].SetActive (false);
			gameOverText.SetActive (true);
		}
	}
	/// <summary>
	/// Clearing rankingOK matters: once GameOver2 clears iconOK, Update would otherwise fall back
	/// into the ranking branch instead of the result screen.
	/// </summary>
	void GameOver3(){ //アイコンパネル開始
		if (!iconOK) {
			iconOK = true;
			rankingOK = false;
			rankingPanel.SetActive (false);
		}
	}
	void Retry(){ //リトライ
		SceneManager.LoadScene ("Title");
	}
	void GameEnd(){ //終了
		Application.Quit ();
	}
	/// <summary>
	/// Opens the ranking panel and sends the score once; clearing endingOK stops the ending branch
	/// in Update.
	/// </summary>
	public void GCountPlus(){ //ランキングシーンにリスタート１
		if (!rankingOK) {
			enemyMaster.SetActive (false);
			friendMaster.SetActive (false);
			deadText.SetActive (false);
			rankingOK = true;
			rankingPanel.SetActive (true);
			// The 0 matches the StartRun(0) call in Begin2.
			rankB.EndRun (0, score);
			endingOK = false;
		}
	}
	/// <summary>
	/// Returns false at the first uncollected flag; the three checks differ only in the array
	/// scanned.
	/// </summary>
	private bool IsAllCollected() //アイコン全取得
	{
		for (int i=0; i < iconGet1.Length; i++) {
			if (iconGet1[i]==0) {
				return false;
			}
		}
		return true;
	}
	private bool IsAllCollected2() //アイコン全取得ガード
	{
		for (int i = 0; i < iconGet2.Length; i++) {
			if (iconGet2 [i]==0) {
				return false;
			}
		}
		return true;
	}
	private bool IsAllCollected3() //アイコン全取得ガード
	{
		for (int i = 0; i < iconGet3.Length; i++) {
			if (iconGet3 [i]==0) {
				return false;
			}
		}
		return true;
	}

	void Voice(){
		audioSource.PlayOneShot (goodVoice);
		voiceOK = false;
	}
	void Voice2(){
		audioSource.PlayOneShot (badVoice);
		voiceOK = false;
	}
	/// <summary>
	/// Adding one second makes the clock round up. For example, 119.3 becomes 120.3 and shows
	/// 02:00, and 0.4 shows 00:01 rather than 00:00.
	/// </summary>
	void DisplayTime(float timeToDisplay)
	{
		timeToDisplay += 1;
		float minutes = Mathf.FloorToInt(timeToDisplay / 60);
		float seconds = Mathf.FloorToInt(timeToDisplay % 60);
		countdownText.text = string.Format("{0:00}:{1:00}", minutes, seconds );
	}
	/// <summary>
	/// With Start's 2-second delay, play opens about 6.2 seconds after the scene starts.
	/// </summary>
	void Begin(){ //ゲーム前準備
		audioSource.PlayOneShot (beginSound);
		Invoke ("Begin2", 4.2f);
	}
	/// <summary>
	/// Lights one icon per round each side has won, so friendWin and enemyWin must not exceed their
	/// array lengths.
	/// </summary>
	void Begin2(){
		for (int i = 0; i < friendWin; i++) {
			if (friendWin != 0) {
				winImage [i].SetActive (true);
			}
		}
		for (int i = 0; i < enemyWin; i++) {
			if (enemyWin != 0) {
				enemyWinImage [i].SetActive (true);
			}
		}
		rankB.StartRun (0);
		bgm.SetActive (true);
		gameStart = true;
		roundObject.SetActive (false);
	}
		
	/// <summary>
	/// A tie in area counts goes to the enemy. Next runs four seconds later.
	/// </summary>
	void RoundEnd(){
		if (friendAreaNumber > enemyAreaNumber) {
			audioSource.PlayOneShot (winSound);
			friendWin++;
			friendWinObject.SetActive (true);
		} else {
			audioSource.PlayOneShot (loseSound);
			enemyWin++;
			enemyWinObject.SetActive (true);
		}
		Invoke ("Next", 4f);
	}
	/// <summary>
	/// After the increment, 1 and 2 reload Main; the third call reaches 3 and starts the ending, so
	/// a match is three rounds.
	/// </summary>
	void Next(){
		roundNumber++;
		if (roundNumber < 3) {
			SceneManager.LoadScene ("Main");
		} else {
			ToEnding ();
		}
	}

	/// <summary>
	/// Chooses the ending team and music by win count, with ties going to the enemy, and the guard
	/// stops a second run.
	/// </summary>
	void ToEnding(){
		if (!endingOK) {
			endingOK = true;
			normalUI.SetActive (false);
			enemyWinObject.SetActive (false);
			friendWinObject.SetActive (false);
			endingCastle.SetActive (true);
			endingCamera.SetActive (true);
			enemyMaster.SetActive (false);
			friendMaster.SetActive (false);
			player.SetActive (false);
			if (friendWin > enemyWin) {
				playerTeam.SetActive (true);
				endingBGM2.SetActive (true);
			} else {
				enemyTeam.SetActive (true);
				endingBGM.SetActive (true);
			}
			bgm.SetActive (false);
			StartCoroutine ("ToBegin");
		}
	}
		/// <summary>
		/// After 20 seconds, GCountPlus opens the ranking and clears endingOK; then the ending
		/// props are hidden.
		/// </summary>
		IEnumerator ToBegin()
		{
			yield return new WaitForSeconds (20f); //20秒待つ
			GCountPlus ();
			endingCastle.SetActive (false);
			playerTeam.SetActive (false);
			enemyTeam.SetActive (false);
			endingOK=false;
		}

}
