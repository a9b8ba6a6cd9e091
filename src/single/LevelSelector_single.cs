/*
 * Runs the single-player pre-match menu: it sets team bot counts and skills, the match point, the
 * level, three weapon slots and options, and lets the player drag the touch buttons of a preview
 * HUD to new positions. Settings and stats persist through PlayerPrefs. OnGUI draws one page at a
 * time, chosen by guiStatus, and Update moves state that OnGUI reads: it slides the statistics
 * panel and drags preview buttons. ShowHUD must run before Update or SaveBtnPos touch the preview
 * buttons. CreateGame keeps this object alive through the level load, spawns the bots and then
 * destroys it.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class LevelSelector_single : MonoBehaviour
{
	public GUISkin guiSkin;
	/// <summary>
	/// Labels indexed by position. Start overwrites entries 0 to 29 when Language is 1, and OnGUI
	/// reads indices up to 29, so the array needs at least 30 entries.
	/// </summary>
	public string[] strings;
	/// <summary>
	/// Instantiated once in Start. The level arrows swap its texture from bgTexs by lvlNum, so
	/// bgTexs must be at least as long as lvlTexs.
	/// </summary>
	public GameObject bgTexPrefab;
	private GUITexture bgGuiTex;
	public Texture2D[] bgTexs;
	/// <summary>
	/// CreateGame looks up a Bot component on each spawned copy, so the prefab must carry one.
	/// </summary>
	public GameObject botPrefab;
	/// <summary>
	/// Kill limit handed to ScoreBoard_single. The menu moves it in steps of 5 and clamps it to
	/// 5..100.
	/// </summary>
	public int matchPoint = 20;
	/// <summary>
	/// Bot count for team A. The plus and minus buttons keep it within 0..32.
	/// </summary>
	public int botA = 3;
	public int botB = 4;
	/// <summary>
	/// Team skills, kept within 1..9 by the menu buttons and copied into each spawned Bot.
	/// </summary>
	public int botSkillA = 3;
	public int botSkillB = 3;
	/// <summary>
	/// Rank needed to use each weapon id, indexed like gunName, gunTex and the stat arrays. For
	/// example, id 4 needs rank 7, which is 70 kills because rank is kills / 10. It is static, so
	/// all instances share it.
	/// </summary>
	[System.NonSerialized]
	public static int[] gunRank = new int[] {
		0,
		0,
		0,
		3,
		7,
		10,
		15,
		20,
		25,
		1,
		5
	};
	/// <summary>
	/// Per-weapon display data indexed by weapon id. Each array must cover ids 0 to 10, the highest
	/// id the slot arrows allow.
	/// </summary>
	public string[] gunName;
	public Texture2D[] gunTex;
	public string[] gunDmg;
	public string[] gunRpm;
	public string[] gunRec;
	public string[] gunAmo;
	public Texture2D rankTex;
	/// <summary>
	/// Weapon ids of the three slots. Start loads them from PlayerPrefs and the weapon page edits
	/// them. They are written back only when the back button is pressed with no locked weapon.
	/// </summary>
	[System.NonSerialized]
	public static int[] wepSlot = new int[] {
		0,
		1,
		2
	};
	/// <summary>
	/// Preview images and scene names for the level picker. Both are indexed by lvlNum, which the
	/// arrows clamp to lvlTexs' range.
	/// </summary>
	public Texture2D[] lvlTexs;
	public string[] lvlStrs;
	public int lvlNum;
	/// <summary>
	/// Page selector for OnGUI: 0 is match setup, 1 is weapons, 2 is options, 3 is button layout
	/// editing. -1 draws nothing while CreateGame loads the level.
	/// </summary>
	private int guiStatus;
	/// <summary>
	/// Screen size captured once in Awake. All layout math and font sizes derive from these values.
	/// </summary>
	public float w;
	public float h;
	/// <summary>
	/// Only clamped to be no lower than minus the padding each setup frame. Nothing else here
	/// changes it.
	/// </summary>
	public float scrPos;
	public int statusKills;
	public int statusDeaths;
	public float statusKDR;
	public int statusWon;
	public int statusLost;
	public float statusWLR;
	public int statusTimesPlayed;
	/// <summary>
	/// kills / 10 truncated, set by UpdateStatus and compared against gunRank.
	/// </summary>
	public int rank;
	/// <summary>
	/// Set during the weapon page's gun loop when any slot holds a weapon above the player's rank.
	/// While set, the back button neither saves nor leaves.
	/// </summary>
	public bool isLocked;
	public bool showStatistics;
	/// <summary>
	/// Horizontal offset of the weapon window, eased by Update between 0 and a negative target when
	/// statistics are shown.
	/// </summary>
	public float guiPos;
	/// <summary>
	/// box.x is the fraction of screen width used by the right-hand bot panel. Its left edge sits
	/// at w * (1 - box.x), which is 512 px for w 1280 and box.x 0.6.
	/// </summary>
	public Vector2 box = new Vector2(0.6f, 0.1f);
	public Vector2 btn = new Vector2(0.15f, 0.1f);
	public string connectionError;
	/// <summary>
	/// Prefabs instantiated by ShowHUD to build the layout preview. Each is read through its
	/// GUITexture, and joy also through a Joystick component.
	/// </summary>
	public GameObject rtcl;
	public Texture2D rtclTex;
	public Texture2D scopeTex;
	public GameObject joy;
	public GameObject joyBase;
	public GameObject fireBtn;
	public GameObject adsBtn;
	public GameObject ammoBg;
	public GameObject hpBg;
	public GameObject pauseBtn;
	public GameObject sbBtn;
	/// <summary>
	/// Handles into the preview HUD, assigned by ShowHUD. They stay null until then, which is why
	/// Update touches them only while guiStatus is 3, a page entered together with a ShowHUD call.
	/// </summary>
	private GUITexture fBtn;
	private GUITexture joyBaseGUI;
	private GUITexture adsBtnTex;
	private GUITexture ammoBtn;
	private GUIText healthTxt;
	private GUIText ammoTxt;
	/// <summary>
	/// Split of the ammo background into a left quarter, a right quarter and a three-quarter span
	/// starting at the quarter mark.
	/// </summary>
	private Rect cPrev;
	private Rect cNext;
	private Rect reload;
	private GUITexture pauseBtnTex;
	private GUITexture sbBtnTex;
	private GUITexture joyGUI;
	private Joystick stick;
	/// <summary>
	/// Base HUD unit, w * 0.06 (76.8 px at w 1280). Update sets it each frame, and ShowHUD sizes
	/// the HP, ammo, pause and scoreboard elements from it.
	/// </summary>
	private float size;
	public virtual new void Awake ()
	{
		// Keeps this object, and so the CreateGame coroutine, alive across Application.LoadLevel.
		// Without it, bot spawning after the load would never run.
		DontDestroyOnLoad(gameObject);
		// Stops the device screen from dimming while the menu is shown.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		w = Screen.width;
		h = Screen.height;
	}
	public virtual new void Start ()
	{
		GameObject[] objs = (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; objs.Length > i; i++) {
			// Clears the scene of every GameObject except this one and five objects matched by
			// exact name.
			if (objs[i] != gameObject && objs[i].name != "AdBanner" && objs[i].name != "AdCaller" && objs[i].name != "_AdBannerObserver" && objs[i].name != "AdmobMIRETRAInterstitialObject" && objs[i].name != "AdmobMIRETRAObject") {
				UnityEngine.Object.Destroy(objs[i]);
			}
		}
		bgGuiTex = (UnityEngine.Object.Instantiate(bgTexPrefab) as GameObject).guiTexture;
		// First run is detected by wepPri alone. When it is missing, all three slots get ids 0, 1
		// and 2.
		if (!PlayerPrefs.HasKey("wepPri")) {
			PlayerPrefs.SetInt("wepPri", 0);
			PlayerPrefs.SetInt("wepSec", 1);
			PlayerPrefs.SetInt("wepTer", 2);
		}
		wepSlot[0] = PlayerPrefs.GetInt("wepPri");
		wepSlot[1] = PlayerPrefs.GetInt("wepSec");
		wepSlot[2] = PlayerPrefs.GetInt("wepTer");
		// Loads the kill, death, win and loss stats so rank is known before the weapon page checks
		// locks.
		UpdateStatus();
		// Language 1 replaces the inspector labels with Japanese text. Any other value keeps the
		// inspector strings.
		if (PlayerPrefs.GetInt("Language") == 1) {
			strings[0] = "ボット";
			strings[1] = "数";
			strings[2] = "強さ";
			strings[3] = "敵";
			strings[4] = "マッチ\nポイント";
			strings[5] = "装備";
			strings[6] = "戻る";
			strings[7] = "プレイ";
			strings[8] = "設定";
			strings[9] = "味方";
			strings[10] = "武器";
			strings[11] = "スロット１";
			strings[12] = "スロット２";
			strings[13] = "スロット３";
			strings[14] = "ダメージ";
			strings[15] = "連射速度";
			strings[16] = "安定性　";
			strings[17] = "マガジン";
			strings[18] = "エイム感度";
			strings[19] = "エイムモード";
			strings[20] = "音量";
			strings[21] = "グラフィック";
			strings[22] = "武器使用不可";
			strings[23] = "ボタン\n位置";
			strings[24] = "高";
			strings[25] = "中";
			strings[26] = "低";
			strings[27] = "スムーズ";
			strings[28] = "クイック";
			strings[29] = "スティック";
		}
	}
	/// <summary>
	/// Coroutine started by the Play button. It loads the chosen scene, waits until loading ends,
	/// sets the kill limit, spawns both teams and then destroys this menu object.
	/// </summary>
	public virtual new IEnumerator CreateGame ()
	{
		// Hides every menu page so no buttons can be clicked during the load.
		guiStatus = -1;
		Application.LoadLevel(lvlStrs[lvlNum]);
		// Yields one frame at a time until loading finishes, so the Find calls below see the new
		// scene's objects.
		for (; Application.isLoadingLevel; ) {
			yield return null;
		}
		// The loaded scene must contain an object named ScoreBoardObj with a ScoreBoard_single
		// component.
		ScoreBoard_single sb = (GameObject.Find("ScoreBoardObj").GetComponent("ScoreBoard_single") as ScoreBoard_single);
		sb.killLimit = matchPoint;
		GameObject createB;
		Bot bot;
		// Each bot spawns at a random object tagged SpawnerA, or SpawnerB for team B. The integer
		// Random.Range excludes its upper bound, so the index stays within the array. A level
		// needs such spawners whenever that team's count is above zero.
		GameObject[] sA = GameObject.FindGameObjectsWithTag("SpawnerA");
		for (int i = 0; botA > i; i++) {
			createB = (Instantiate(botPrefab, sA[UnityEngine.Random.Range(0, sA.Length)].transform.position, Quaternion.identity) as GameObject);
			createB.tag = "A";
			bot = (createB.GetComponent("Bot") as Bot);
			bot.skill = botSkillA;
		}
		GameObject[] sB = GameObject.FindGameObjectsWithTag("SpawnerB");
		for (int i = 0; botB > i; i++) {
			createB = (Instantiate(botPrefab, sB[UnityEngine.Random.Range(0, sB.Length)].transform.position, Quaternion.identity) as GameObject);
			createB.tag = "B";
			bot = (createB.GetComponent("Bot") as Bot);
			bot.skill = botSkillB;
		}
		// The menu's work ends once the bots exist. Destroying it removes its OnGUI and the object
		// kept by DontDestroyOnLoad.
		UnityEngine.Object.Destroy(gameObject);
		yield return null;
	}
	/// <summary>
	/// Writes nothing. It only logs and re-reads the stored stats through UpdateStatus.
	/// </summary>
	public virtual new void SaveScore ()
	{
		print("save");
		UpdateStatus();
	}
	/// <summary>
	/// Rebuilds the displayed stats from PlayerPrefs keys that end in _single.
	/// </summary>
	public virtual new void UpdateStatus ()
	{
		print("update");
		statusKills = PlayerPrefs.GetInt("privateKills_single");
		statusDeaths = PlayerPrefs.GetInt("privateDeaths_single");
		float kills = statusKills;
		float deaths = statusDeaths;
		// The divisor is deaths, or 1 when deaths is below 1. Ratios are rounded to one decimal by
		// scaling by 10 and rounding: 25 kills and 8 deaths give 31.25, then 31, then 3.1.
		float kdr = kills / Mathf.Clamp(1, deaths, Mathf.Infinity) * 10;
		kdr = Mathf.RoundToInt(kdr);
		statusKDR = kdr / 10;
		int won = PlayerPrefs.GetInt("privateWon_single");
		int lost = PlayerPrefs.GetInt("privateLost_single");
		statusWon = won;
		statusLost = lost;
		statusTimesPlayed = won + lost;
		float w = won;
		float l = lost;
		// With no losses the divisor becomes 1, so W/L equals wins. For 7 wins and 3 losses, 23.33
		// rounds to 23 and shows 2.3.
		if (l == 0) l = 1;
		float wlr = w / l * 10;
		wlr = Mathf.RoundToInt(wlr);
		statusWLR = wlr / 10;
		// The cast truncates, so 25 kills give rank 2.
		rank = (int)(kills / 10);
	}
	/// <summary>
	/// Redrawn each GUI event. It applies the skin and width-scaled font sizes, then draws the page
	/// for guiStatus. Button clicks change fields directly here.
	/// </summary>
	public virtual new void OnGUI ()
	{
		GUI.skin = guiSkin;
		// One shared font size of w / 26 (49 at w 1280). Later sections override it per element
		// and restore it.
		GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w / 26);
		if (PlayerPrefs.GetInt("Language") == 1) GUI.skin.box.fontSize = (int)(w / 36);
		GUI.skin.textField.fontSize = (int)(w / 46);
		// connectionError is drawn on every page. Nothing in this class assigns it.
		GUI.Label(new Rect(w / 2, h / 2, w / 2, h), connectionError);
		if (guiStatus == 0) {
			float paddingWidth = w * 0.01f;
			// For w 1280 and box.x 0.6, padding is 12.8 and the panel spans 755.2 px. The label
			// column takes 15% (113.28), and otherW = (755.2 - 113.28) / 2 = 320.96 for each team
			// column.
			float routeWidth = w - (w * (1 - box.x) + paddingWidth);
			float routeHeight = (h - paddingWidth * 2) * 0.75f;
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth, routeWidth, routeHeight), string.Empty);
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth, routeWidth * 0.15f, routeHeight * 0.15f), strings[0]);
			float otherW = (routeWidth - routeWidth * 0.15f) / 2;
			float otherH = (routeHeight - routeHeight * 0.15f) / 2;
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth + routeHeight * 0.15f, routeWidth * 0.15f, otherH), strings[1]);
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth + routeHeight * 0.15f + (routeHeight - routeHeight * 0.15f) / 2, routeWidth * 0.15f, otherH), strings[2]);
			GUI.Box(new Rect(w * (1 - box.x) + routeWidth * 0.15f, paddingWidth, otherW, routeHeight * 0.15f), strings[9]);
			GUI.Box(new Rect(w * (1 - box.x) + routeWidth * 0.15f + (routeWidth - routeWidth * 0.15f) / 2, paddingWidth, otherW, routeHeight * 0.15f), strings[3]);
			// ボット選択
			float by = (w * (1 - box.x) + routeWidth * 0.15f);
			// Each team cell splits into a 20% minus button, a 60% value box and a 20% plus
			// button. Rows are count, then skill.
			float by2 = paddingWidth + routeHeight * 0.15f;
			GUI.skin.box.fontSize = (int)(w / 10);
			if (GUI.Button(new Rect(by, by2, otherW * 0.2f, otherH), "-")) botA = Mathf.Clamp(botA - 1, 0, 32);
			GUI.Box(new Rect(by + otherW * 0.2f, by2, otherW * 0.6f, otherH), botA.ToString());
			if (GUI.Button(new Rect(by + otherW * 0.8f, by2, otherW * 0.2f, otherH), "+")) botA = Mathf.Clamp(botA + 1, 0, 32);
			if (GUI.Button(new Rect(by, by2 + otherH, otherW * 0.2f, otherH), "-")) botSkillA = Mathf.Clamp(botSkillA - 1, 1, 9);
			GUI.Box(new Rect(by + otherW * 0.2f, by2 + otherH, otherW * 0.6f, otherH), botSkillA.ToString());
			if (GUI.Button(new Rect(by + otherW * 0.8f, by2 + otherH, otherW * 0.2f, otherH), "+")) botSkillA = Mathf.Clamp(botSkillA + 1, 1, 9);
			if (GUI.Button(new Rect(otherW + by, by2, otherW * 0.2f, otherH), "-")) botB = Mathf.Clamp(botB - 1, 0, 64);
			GUI.Box(new Rect(otherW + by + otherW * 0.2f, by2, otherW * 0.6f, otherH), botB.ToString());
			if (GUI.Button(new Rect(otherW + by + otherW * 0.8f, by2, otherW * 0.2f, otherH), "+")) botB = Mathf.Clamp(botB + 1, 0, 32);
			if (GUI.Button(new Rect(otherW + by, by2 + otherH, otherW * 0.2f, otherH), "-")) botSkillB = Mathf.Clamp(botSkillB - 1, 1, 9);
			GUI.Box(new Rect(otherW + by + otherW * 0.2f, by2 + otherH, otherW * 0.6f, otherH), botSkillB.ToString());
			if (GUI.Button(new Rect(otherW + by + otherW * 0.8f, by2 + otherH, otherW * 0.2f, otherH), "+")) botSkillB = Mathf.Clamp(botSkillB + 1, 1, 9);
			// ポイント
			GUI.skin.box.fontSize = (int)(w / 26);
			// Uses the device system language here, while other sizing branches read the stored
			// Language preference.
			if (Application.systemLanguage.ToString() == "Japanese") GUI.skin.box.fontSize = (int)(w / 40);
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth * 2 + routeHeight, routeWidth, (h - paddingWidth * 2) * 0.25f - paddingWidth), string.Empty);
			GUI.Box(new Rect(w * (1 - box.x), paddingWidth * 2 + routeHeight, routeWidth * 0.15f, (h - paddingWidth * 2) * 0.25f - paddingWidth), strings[4]);
			// The match point row spans both team columns: 2 * otherW minus the two 20% buttons.
			if (GUI.Button(new Rect(w * (1 - box.x) + routeWidth * 0.15f, paddingWidth * 2 + routeHeight, otherW * 0.2f, (h - paddingWidth * 2) * 0.25f - paddingWidth), "-")) matchPoint = Mathf.Clamp(matchPoint - 5, 5, 100);
			GUI.skin.box.fontSize = (int)(w / 10);
			GUI.Box(new Rect(w * (1 - box.x) + routeWidth * 0.15f + otherW * 0.2f, paddingWidth * 2 + routeHeight, otherW * 2 - otherW * 0.4f, (h - paddingWidth * 2) * 0.25f - paddingWidth), matchPoint.ToString());
			GUI.skin.box.fontSize = (int)(w / 26);
			if (GUI.Button(new Rect(w * (1 - box.x) + routeWidth * 0.15f + (otherW * 2 - otherW * 0.2f), paddingWidth * 2 + routeHeight, otherW * 0.2f, (h - paddingWidth * 2) * 0.25f - paddingWidth), "+")) matchPoint = Mathf.Clamp(matchPoint + 5, 5, 100);
			GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w / 34);
			// Lower bound only, so scrPos can never go below minus the padding.
			scrPos = Mathf.Clamp(scrPos, -paddingWidth, 9999);
			// Left column frame, covering the width left of the bot panel.
			Rect table = new Rect(paddingWidth, paddingWidth, w * (1 - box.x) - paddingWidth * 2, h - paddingWidth * 2);
			GUI.Box(table, string.Empty);
			float btnY = h * 0.125f;
			table = new Rect(table.x + paddingWidth, h - paddingWidth * 2 - btnY, table.xMax - paddingWidth * 3, btnY);
			table.y -= btnY + paddingWidth;
			// The top row is overridden to sit at the padding line. The back button takes the left
			// quarter and the equipment button the remaining three quarters. The width is restored
			// afterwards.
			table.y = paddingWidth * 2;
			table.x += table.width / 4;
			if (GUI.Button(new Rect(table.x, table.y, table.width * 3 / 4, table.height), strings[5])) guiStatus = 1;
			table.x -= table.width / 4;
			table.width = table.width / 4;
			if (GUI.Button(table, strings[6])) Application.LoadLevel("choose");
			table.width *= 4;
			// Middle frame holding the level picker, below the top row and above the play and
			// settings buttons.
			table = new Rect(table.x, table.y + btnY + paddingWidth, table.xMax - paddingWidth * 2, h - (btnY * 3 + paddingWidth * 7));
			GUI.Box(table, string.Empty);
			Rect play = new Rect(paddingWidth * 3, h - (btnY * 2 + paddingWidth * 5 + btnY - paddingWidth * 2), table.xMax - paddingWidth * 4, btnY - paddingWidth * 2);
			// Starting the coroutine only sets guiStatus to -1. The level change happens inside
			// CreateGame.
			if (GUI.Button(play, strings[7])) StartCoroutine(CreateGame());
			play.y = paddingWidth * 4 + btnY;
			play.height = btnY / 2;
			GUI.Box(play, "offline");
			play.y = paddingWidth * 4 + btnY;
			play.height = btnY / 2;
			// Narrow arrow button, four paddings wide, filling the gap between the offline label
			// and the play area.
			Rect prev = new Rect(paddingWidth * 3, paddingWidth * 5 + btnY + btnY / 2, paddingWidth * 4, h - (paddingWidth * 5 + btnY + btnY / 2) - (paddingWidth * 6 + btnY * 2 + btnY - paddingWidth * 2));
			if (GUI.Button(prev, "<")) {
				// Clamping means the arrows stop at the first and last level instead of wrapping.
				lvlNum = Mathf.Clamp(lvlNum - 1, 0, lvlTexs.Length - 1);
				bgGuiTex.texture = bgTexs[lvlNum];
				Color bgColor = bgGuiTex.color;
				// The background texture is swapped and its alpha reset to 0 on each level change.
				bgColor.a = 0;
				bgGuiTex.color = bgColor;
			}
			// Moves the same rect to the right edge of the middle frame for the next arrow.
			prev.x += (table.xMax - paddingWidth * 4 - prev.width);
			if (GUI.Button(prev, ">")) {
				lvlNum = Mathf.Clamp(lvlNum + 1, 0, lvlTexs.Length - 1);
				bgGuiTex.texture = bgTexs[lvlNum];
				Color bgColor = bgGuiTex.color;
				bgColor.a = 0;
				bgGuiTex.color = bgColor;
			}
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			// The preview sits between the two arrows, leaving five paddings on each side.
			GUI.Box(new Rect(paddingWidth * 3 + paddingWidth * 4 + paddingWidth, prev.y, table.xMax - paddingWidth * 4 - (paddingWidth * 4 + paddingWidth) * 2, prev.height), lvlTexs[lvlNum]);
			table = new Rect(table.x, h - paddingWidth * 2 - btnY, table.xMax - paddingWidth * 2, btnY);
			table.y -= btnY + paddingWidth;
			if (GUI.Button(table, strings[8])) guiStatus = 2;
		} else if (guiStatus == 1) {
			// Weapon page: a window of height h * 0.8 in the 1.618 width ratio, with three slot
			// columns and a stats column, each a quarter of the window width.
			GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w / 34);
			// Centered horizontally, then shifted by guiPos. For w 1280 and h 720 the width is
			// 931.968, the resting x is 174.016, and with stats shown guiPos reaches -138.016, so
			// x becomes 36.
			Rect weponWindow = new Rect((w - h * 0.8f * 1.618f) / 2 + guiPos, h * 0.05f, h * 0.8f * 1.618f, h * 0.8f);
			float guiBoxW = weponWindow.width / 4;
			GUI.Box(weponWindow, string.Empty);
			GUI.skin.textField.fontSize = (int)(w / 23);
			GUI.Box(new Rect(weponWindow.x, weponWindow.y, guiBoxW * 3, weponWindow.height * 0.125f), strings[5]);
			float rgX = weponWindow.x + weponWindow.width * 0.7f;
			// The x includes guiPos * 2 because the window's own x already moves by guiPos. The
			// box therefore slides by the net guiPos and stays aligned with the window's right
			// edge.
			GUI.Box(new Rect(w - weponWindow.x - guiBoxW + guiPos * 2, weponWindow.y, guiBoxW, guiBoxW), new GUIContent(rank.ToString(), rankTex));
			// Statistics
			string sBtn = null;
			// This label uses isLocked from the previous pass, because the gun loop below
			// recomputes it after the buttons are drawn.
			if (isLocked)
				sBtn = strings[22];
			else
				sBtn = strings[6];
			string[] statusText = new string[] {
				"K/D : " + statusKDR.ToString(),
				"Kills : " + statusKills.ToString(),
				"Deaths : " + statusDeaths.ToString(),
				"Statistics",
				sBtn
			};
			// Rows below the rank box share the height left over, split into five equal parts.
			float staY = (weponWindow.height - guiBoxW) / 5;
			for (int i = 0; statusText.Length > i; i++) {
				// Indices 0 to 2 are static stat boxes. Index 3 toggles the statistics panel and
				// index 4 is the back button.
				if (i < 3) GUI.Box(new Rect(weponWindow.x + guiBoxW * 3, weponWindow.y + guiBoxW + staY * i, guiBoxW, staY), statusText[i]);
				else {
					if (i == 4) GUI.skin.button.fontSize = (int)(w / 38);
					if (GUI.Button(new Rect(weponWindow.x + guiBoxW * 3, weponWindow.y + guiBoxW + staY * i, guiBoxW, staY), statusText[i])) {
						// Saving and returning to setup happen only while no slot is locked. When
						// locked, the click does nothing.
						if (i == 4 && !isLocked) {
							PlayerPrefs.SetInt("wepPri", wepSlot[0]);
							PlayerPrefs.SetInt("wepSec", wepSlot[1]);
							PlayerPrefs.SetInt("wepTer", wepSlot[2]);
							guiStatus = 0;
						} else if (i == 3) {
							if (!showStatistics) showStatistics = true;
							else showStatistics = false;
						}
					}
					if (i == 4) GUI.skin.button.fontSize = (int)(w / 34);
				}
			}
			// Slides with guiPos at 2.5 times its rate. At the shown target the guiPos term
			// cancels, so x is the window width plus h * 0.1, just right of the window: 1003.968
			// for 1280x720. At guiPos 0 it moves right by 345.04, to about 1349, past the screen
			// edge.
			Rect statistics = new Rect(h * 0.8f * 1.618f + h * 0.1f + (guiPos * 2.5f + 2.5f * ((w - h * 0.8f * 1.618f) / 2 - h * 0.05f)), h * 0.05f, w - (h * 0.8f * 1.618f + h * 0.15f), h * 0.8f);
			GUI.Box(statistics, string.Empty);
			float sH = statistics.height / 4;
			GUI.skin.box.fontSize = (int)(w / 34);
			GUI.Box(new Rect(statistics.x, statistics.y, statistics.width, sH), "Win \n" + statusWon.ToString());
			GUI.Box(new Rect(statistics.x, statistics.y + sH * 1, statistics.width, sH), "Lose \n" + statusLost.ToString());
			GUI.Box(new Rect(statistics.x, statistics.y + sH * 2, statistics.width, sH), "W/L \n" + statusWLR.ToString());
			GUI.Box(new Rect(statistics.x, statistics.y + sH * 3, statistics.width, sH), "times \n" + statusTimesPlayed.ToString());
			GUI.skin.box.fontSize = (int)(w / 34);
			// Guns
			string[] gunsSt = new string[] {
				strings[11],
				strings[12],
				strings[13]
			};
			float uH = weponWindow.height * 0.08f;
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + weponWindow.height * 0.125f, guiBoxW * 3, weponWindow.height * 0.08f), strings[10]);
			// Recomputed from scratch each pass: cleared here, then set by any locked slot below.
			isLocked = false;
			for (int i = 0; 3 > i; i++) {
				float pY = weponWindow.y + weponWindow.height * 0.125f + uH;
				float iH = weponWindow.height - (weponWindow.height * 0.125f + uH * 2 + staY);
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY, guiBoxW, uH), gunsSt[i]);
				float iiH = iH / 7;
				string n = gunName[wepSlot[i]];
				// A weapon whose required rank exceeds the player's shows a lock text with that
				// rank instead of its name.
				if (gunRank[wepSlot[i]] > rank) {
					n = "Lock [Rank : " + gunRank[wepSlot[i]] + "]";
					isLocked = true;
				}
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH, guiBoxW, iiH), n);
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH + iiH, guiBoxW, iiH * 2), gunTex[wepSlot[i]]);
				GUI.skin.box.alignment = TextAnchor.MiddleLeft;
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH + iiH * 3, guiBoxW, iiH), strings[14] + " : " + gunDmg[wepSlot[i]]);
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH + iiH * 4, guiBoxW, iiH), strings[15] + " : " + gunRpm[wepSlot[i]]);
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH + iiH * 5, guiBoxW, iiH), strings[16] + " : " + gunRec[wepSlot[i]]);
				GUI.Box(new Rect(weponWindow.x + guiBoxW * i, pY + uH + iiH * 6, guiBoxW, iiH), strings[17] + " : " + gunAmo[wepSlot[i]]);
				GUI.skin.box.alignment = TextAnchor.MiddleCenter;
				// Original id, restored if stepping runs past the valid range.
				int WPTemp = wepSlot[i];
				bool repeat = true;
				// The left arrow steps the id down. The loop keeps stepping while the id equals
				// another slot's id, so no two slots hold the same weapon.
				if (GUI.Button(new Rect(weponWindow.x + guiBoxW * i, weponWindow.y + weponWindow.height - staY, guiBoxW / 2, staY), "<")) {
					wepSlot[i]--;
					for (; repeat; ) {
						repeat = false;
						if (wepSlot[i] == wepSlot[2] && i != 2) {
							wepSlot[i]--;
							repeat = true;
						}
						if (wepSlot[i] == wepSlot[1] && i != 1) {
							wepSlot[i]--;
							repeat = true;
						}
						if (wepSlot[i] == wepSlot[0] && i != 0) {
							wepSlot[i]--;
							repeat = true;
						}
					}
					// Running below 0 cancels the change and keeps the old id.
					if (wepSlot[i] < 0) wepSlot[i] = WPTemp;
				}
				if (GUI.Button(new Rect(weponWindow.x + guiBoxW * i + guiBoxW / 2, weponWindow.y + weponWindow.height - staY, guiBoxW / 2, staY), ">")) {
					// With slots 0, 1 and 2, pressing right on slot 0 gives 1, which clashes with
					// slot 1, then 2, which clashes with slot 2, then 3, so slot 0 becomes 3.
					wepSlot[i]++;
					for (; repeat; ) {
						repeat = false;
						if (wepSlot[i] == wepSlot[2] && i != 2) {
							wepSlot[i]++;
							repeat = true;
						}
						if (wepSlot[i] == wepSlot[1] && i != 1) {
							wepSlot[i]++;
							repeat = true;
						}
						if (wepSlot[i] == wepSlot[0] && i != 0) {
							wepSlot[i]++;
							repeat = true;
						}
					}
					// wepSlot.Length + 7 is 10, so ids above 10 revert. This matches the 11
					// entries in gunRank.
					if (wepSlot[i] > wepSlot.Length + 7) wepSlot[i] = WPTemp;
				}
			}
		} else if (guiStatus == 2) {
			// Option
			GUI.skin = guiSkin;
			// Options page. The window width scales with the screen aspect: h * 0.8 * 1.75 * (w /
			// h) * 0.6.
			Rect weponWindow = new Rect(h * 0.02f, h * 0.05f, h * 0.8f * 1.75f * (w / h * 1.0f) * 0.6f, h * 0.8f);
			float mSH = weponWindow.height / 5;
			// An oversized box covers the whole screen behind the options.
			GUI.Box(new Rect(-10, -10, w + 20, h + 20), string.Empty);
			GUI.skin.box.alignment = TextAnchor.UpperCenter;
			GUI.Box(new Rect(weponWindow.x, weponWindow.y, weponWindow.width, mSH * 4 * 0.8f), strings[8]);
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + mSH / 2, weponWindow.width * 0.2f, mSH), strings[18]);
			Rect sensiRect = new Rect(weponWindow.x + weponWindow.width * 0.2f, weponWindow.y + mSH / 2, weponWindow.width * 0.8f, mSH);
			GUI.Box(sensiRect, string.Empty);
			// Slider and thumb overflow are set from the row height so the touch area grows with
			// screen size.
			GUI.skin.horizontalSlider.overflow.bottom = (int)(sensiRect.height / 3);
			GUI.skin.horizontalSliderThumb.overflow.bottom = (int)(sensiRect.height / 3);
			sensiRect.x += weponWindow.width * 0.05f;
			sensiRect.y += sensiRect.height / 3 * 0.8f;
			sensiRect.width -= weponWindow.width * 0.05f * 2;
			sensiRect.height = sensiRect.height / 3;
			// PlayerPrefs is read and written on every pass, so the stored sensitivity always
			// matches the slider, within 1..100.
			PlayerPrefs.SetFloat("aimSensi", GUI.HorizontalSlider(sensiRect, PlayerPrefs.GetFloat("aimSensi"), 1, 100));
			float hY = mSH * 4 * 0.8f - mSH * 2.5f;
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + mSH + mSH / 2, weponWindow.width * 0.2f, hY), strings[19]);
			float hhX = weponWindow.x + weponWindow.width * 0.2f;
			float hhY = weponWindow.y + mSH + mSH / 2;
			float hhW = weponWindow.width * 0.8f;
			for (int i = 0; 3 > i; i++) {
				string label = null;
				if (i == 0) label = strings[27];
				if (i == 1) label = strings[28];
				if (i == 2) label = strings[29];
				// The stored mode, 0 to 2, is shown in brackets. Clicking a mode stores its index.
				if (i == PlayerPrefs.GetInt("aimMode")) label = "[ " + label + " ]";
				if (GUI.Button(new Rect(hhX + hhW / 3 * i, hhY, hhW / 3, hY), label)) PlayerPrefs.SetInt("aimMode", i);
			}
			if (GUI.Button(new Rect(weponWindow.x, weponWindow.y + mSH * 4 * 0.8f + mSH, weponWindow.width, mSH), strings[6])) guiStatus = 0;
			// Volume
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + mSH + mSH / 2 + hY, weponWindow.width * 0.2f, mSH), strings[20]);
			Rect volRect = new Rect(weponWindow.x + weponWindow.width * 0.2f, weponWindow.y + mSH + mSH / 2 + hY, weponWindow.width * 0.8f, mSH);
			GUI.Box(volRect, string.Empty);
			volRect.x += weponWindow.width * 0.05f;
			volRect.y += volRect.height / 3 * 0.8f;
			volRect.width -= weponWindow.width * 0.05f * 2;
			volRect.height = volRect.height / 3;
			// Volume stays within 0.01..1 and is applied to the AudioListener every pass.
			PlayerPrefs.SetFloat("soundVol", GUI.HorizontalSlider(volRect, PlayerPrefs.GetFloat("soundVol"), 0.01f, 1));
			AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
			// Graphics
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + mSH * 4 * 0.8f, weponWindow.width, mSH), string.Empty);
			GUI.Box(new Rect(weponWindow.x, weponWindow.y + mSH * 4 * 0.8f, weponWindow.width * 0.2f, mSH), strings[21]);
			// Index 0 shows the low label, 1 the mid label and 2 the high label.
			for (int i = 0; 3 > i; i++) {
				string label = null;
				if (i == 0) label = strings[26];
				if (i == 1) label = strings[25];
				if (i == 2) label = strings[24];
				if (i == PlayerPrefs.GetInt("graphicQuality")) label = "[ " + label + " ]";
				if (GUI.Button(new Rect(hhX + hhW / 3 * i, weponWindow.y + mSH * 4 * 0.8f, hhW / 3, mSH), label)) {
					PlayerPrefs.SetInt("graphicQuality", i);
					// The stored index maps to quality levels Fastest, Fast and Simple.
					if (i == 0) QualitySettings.currentLevel = QualityLevel.Fastest;
					if (i == 1) QualitySettings.currentLevel = QualityLevel.Fast;
					if (i == 2) QualitySettings.currentLevel = QualityLevel.Simple;
				}
			}
			// Enters layout editing. ShowHUD builds the preview buttons that Update then lets the
			// player drag.
			if (GUI.Button(new Rect(h * 0.02f + h * 0.8f * 1.75f * (w / h * 1.0f) * 0.6f, h * 0.05f + weponWindow.y * 2, w - (h * 0.02f + h * 0.8f * 1.75f) * (w / h * 1.0f) * 0.6f, h * 0.8f / 4), strings[23])) {
				guiStatus = 3;
				ShowHUD();
			}
			// Toggles Language between 0 and 1 and reloads the current level. Labels are not
			// swapped in place here, because the Japanese strings are assigned only in Start.
			if (GUI.Button(new Rect(h * 0.02f + h * 0.8f * 1.75f * (w / h * 1.0f) * 0.6f, h * 0.05f + weponWindow.y * 2 + h * 0.8f / 4, w - (h * 0.02f + h * 0.8f * 1.75f) * (w / h * 1.0f) * 0.6f, h * 0.8f / 4), "Language\nEN & JP")) {
				if (PlayerPrefs.GetInt("Language") == 0) PlayerPrefs.SetInt("Language", 1);
				else PlayerPrefs.SetInt("Language", 0);
				Application.LoadLevel(Application.loadedLevel);
			}
		} else if (guiStatus == 3) {
			// Saves the dragged positions, removes the preview HUD and returns to options.
			if (GUI.Button(new Rect(w / 2 - w * 0.2f / 2, h / 2 - h * 0.2f / 2, w * 0.2f, h * 0.2f), "Done")) {
				guiStatus = 2;
				SaveBtnPos();
				UnityEngine.Object.Destroy(GameObject.Find("removableObj"));
			}
			// Clears the saved positions and rebuilds the preview at default places.
			if (GUI.Button(new Rect(w / 2 - w * 0.2f / 2, h / 2 - h * 0.2f / 2 + h * 0.3f, w * 0.2f, h * 0.2f), "Default")) ResetBtnPos();
		}
	}
	/// <summary>
	/// Runs every frame. It eases the weapon window offset, refreshes size and handles dragging
	/// while the layout editor is open.
	/// </summary>
	public virtual new void Update ()
	{
		// Lerp with Time.deltaTime * 5 closes a fixed fraction of the gap each frame, easing
		// toward the target. The target puts the weapon window's left edge at h * 0.05.
		if (showStatistics) guiPos = Mathf.Lerp(guiPos, -((w - h * 0.8f * 1.618f) / 2 - h * 0.05f), Time.deltaTime * 5);
		else guiPos = Mathf.Lerp(guiPos, 0, Time.deltaTime * 5);
		size = w * 0.06f;
		// Only the first touch is used, and only while guiStatus is 3.
		if (Input.touchCount > 0 && guiStatus == 3) {
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) {
				// The first button in the order fire, aim, pause, scoreboard that contains the
				// touch is recentred on it. Only one moves per frame, keeping its size.
				if (fBtn.HitTest(t.position)) fBtn.pixelInset = new Rect(t.position.x - w * 0.1f / 2, t.position.y - w * 0.1f / 2, w * 0.1f, w * 0.1f); else if (adsBtnTex.HitTest(t.position)) adsBtnTex.pixelInset = new Rect(t.position.x - w * 0.08f / 2, t.position.y - w * 0.08f / 2, w * 0.08f, w * 0.08f); else if (pauseBtnTex.HitTest(t.position)) pauseBtnTex.pixelInset = new Rect(t.position.x - size * 0.8f / 2, t.position.y - size * 0.8f / 2, size * 0.8f, size * 0.8f); else if (sbBtnTex.HitTest(t.position)) sbBtnTex.pixelInset = new Rect(t.position.x - size * 0.8f / 2, t.position.y - size * 0.8f / 2, size * 0.8f, size * 0.8f);
			}
		}
	}
	/// <summary>
	/// Stores pixel insets truncated to int. ShowHUD later restores each coordinate only when it is
	/// non-zero.
	/// </summary>
	public virtual new void SaveBtnPos ()
	{
		PlayerPrefs.SetInt("FireBtnX", (int)fBtn.pixelInset.x);
		PlayerPrefs.SetInt("FireBtnY", (int)fBtn.pixelInset.y);
		PlayerPrefs.SetInt("AdsBtnX", (int)adsBtnTex.pixelInset.x);
		PlayerPrefs.SetInt("AdsBtnY", (int)adsBtnTex.pixelInset.y);
		PlayerPrefs.SetInt("PauseBtnX", (int)pauseBtnTex.pixelInset.x);
		PlayerPrefs.SetInt("PauseBtnY", (int)pauseBtnTex.pixelInset.y);
		PlayerPrefs.SetInt("SbBtnX", (int)sbBtnTex.pixelInset.x);
		PlayerPrefs.SetInt("SbBtnY", (int)sbBtnTex.pixelInset.y);
	}
	/// <summary>
	/// Zero marks a coordinate as unset for ShowHUD, so writing zeros restores the defaults when
	/// the preview is rebuilt.
	/// </summary>
	public virtual new void ResetBtnPos ()
	{
		PlayerPrefs.SetInt("FireBtnX", 0);
		PlayerPrefs.SetInt("FireBtnY", 0);
		PlayerPrefs.SetInt("AdsBtnX", 0);
		PlayerPrefs.SetInt("AdsBtnY", 0);
		PlayerPrefs.SetInt("PauseBtnX", 0);
		PlayerPrefs.SetInt("PauseBtnY", 0);
		PlayerPrefs.SetInt("SbBtnX", 0);
		PlayerPrefs.SetInt("SbBtnY", 0);
		UnityEngine.Object.Destroy(GameObject.Find("removableObj"));
		ShowHUD();
	}
	/// <summary>
	/// Builds the preview HUD under one parent named removableObj, so Done and Default can destroy
	/// it all with a single Find and Destroy.
	/// </summary>
	public virtual new void ShowHUD ()
	{
		// The parent's name must stay unique, because removal finds it by name.
		GameObject removable = new GameObject("removableObj");
		GameObject joyBaseObj = (UnityEngine.Object.Instantiate(joyBase) as GameObject);
		joyBaseObj.transform.parent = removable.transform;
		joyBaseGUI = joyBaseObj.guiTexture;
		// Joystick base at w * 0.1 from the bottom-left, w * 0.125 square.
		joyBaseGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
		GameObject fireBtnObj = (GameObject)UnityEngine.Object.Instantiate(fireBtn);
		DontDestroyOnLoad(fireBtnObj);
		fireBtnObj.transform.parent = removable.transform;
		fBtn = fireBtnObj.guiTexture;
		fBtn.pixelInset = new Rect(w - w * 0.25f, h * 0.3f, w * 0.1f, w * 0.1f);
		// Each axis is restored separately, and a stored 0 means unset. A button saved exactly at
		// x 0 or y 0 therefore gets its default on that axis.
		if (PlayerPrefs.GetInt("FireBtnX") != 0) {
			Rect inset = fBtn.pixelInset;
			inset.x = PlayerPrefs.GetInt("FireBtnX");
			fBtn.pixelInset = inset;
		}
		if (PlayerPrefs.GetInt("FireBtnY") != 0) {
			Rect inset = fBtn.pixelInset;
			inset.y = PlayerPrefs.GetInt("FireBtnY");
			fBtn.pixelInset = inset;
		}
		GameObject adsBtnObj = (GameObject)UnityEngine.Object.Instantiate(adsBtn);
		DontDestroyOnLoad(adsBtnObj);
		adsBtnObj.transform.parent = removable.transform;
		adsBtnTex = adsBtnObj.guiTexture;
		adsBtnTex.pixelInset = new Rect(w - w * 0.08f - w * 0.01f, w * 0.05f, w * 0.08f, w * 0.08f);
		if (PlayerPrefs.GetInt("AdsBtnX") != 0) {
			Rect inset = adsBtnTex.pixelInset;
			inset.x = PlayerPrefs.GetInt("AdsBtnX");
			adsBtnTex.pixelInset = inset;
		}
		if (PlayerPrefs.GetInt("AdsBtnY") != 0) {
			Rect inset = adsBtnTex.pixelInset;
			inset.y = PlayerPrefs.GetInt("AdsBtnY");
			adsBtnTex.pixelInset = inset;
		}
		// For w 1280: padding 9.6 and size 76.8. GUITexture y counts up from the bottom, so at h
		// 720 the HP bar sits at y 633.6, along the top edge.
		float padding = w * 0.0075f;
		GameObject hpBgObj = (GameObject)UnityEngine.Object.Instantiate(hpBg);
		DontDestroyOnLoad(hpBgObj);
		hpBgObj.transform.parent = removable.transform;
		GUITexture hpBgTex = hpBgObj.guiTexture;
		hpBgTex.pixelInset = new Rect(padding, h - size - padding, size * 4, size);
		GameObject healthObj = new GameObject();
		// Text objects go on layer 9 and are raised by 1 in z, so they are ordered in front of GUI
		// elements with lower z.
		healthObj.layer = 9;
		healthObj.transform.parent = removable.transform;
		DontDestroyOnLoad(healthObj);
		Vector3 healthPos = healthObj.transform.position;
		healthPos.z += 1;
		healthObj.transform.position = healthPos;
		healthTxt = (healthObj.AddComponent(typeof(GUIText)) as GUIText);
		healthTxt.pixelOffset = new Vector2(padding + size * 0.7f, h - padding * 1.25f);
		healthTxt.fontSize = (int)(size * 0.9f);
		healthTxt.text = "+ 100";
		GameObject ammoBgObj = (GameObject)UnityEngine.Object.Instantiate(ammoBg);
		DontDestroyOnLoad(ammoBgObj);
		ammoBgObj.transform.parent = removable.transform;
		ammoBtn = ammoBgObj.guiTexture;
		ammoBtn.pixelInset = new Rect(w - size * 4 - padding, h - size - padding, size * 4, size);
		// These rects are computed here but not read anywhere else in this class.
		cPrev = new Rect(w - size * 4 - padding, h - size - padding, size * 4 * 0.25f, size);
		cNext = new Rect(w - size * 4 - padding + size * 4 * 0.75f, h - size - padding, size * 4 * 0.25f, size);
		reload = new Rect(w - size * 4 - padding + size * 4 * 0.25f, h - size - padding, size * 4 * 0.75f, size);
		GameObject ammoObj = new GameObject();
		ammoObj.layer = 9;
		DontDestroyOnLoad(ammoObj);
		Vector3 ammoPos = ammoObj.transform.position;
		ammoPos.z += 1;
		ammoObj.transform.position = ammoPos;
		ammoObj.transform.parent = removable.transform;
		ammoTxt = (ammoObj.AddComponent(typeof(GUIText)) as GUIText);
		ammoTxt.anchor = TextAnchor.UpperRight;
		ammoTxt.pixelOffset = new Vector2(w - padding - size * 0.7f, h - padding * 1.75f);
		ammoTxt.fontSize = (int)(size * 0.7f);
		// Sample values for the preview only.
		ammoTxt.text = "31 / 200";
		GameObject pauseBtnObj = (GameObject)UnityEngine.Object.Instantiate(pauseBtn);
		DontDestroyOnLoad(pauseBtnObj);
		pauseBtnObj.transform.parent = removable.transform;
		pauseBtnTex = pauseBtnObj.guiTexture;
		pauseBtnTex.pixelInset = new Rect(padding, h - size - padding * 2 - size * 0.8f, size * 0.8f, size * 0.8f);
		if (PlayerPrefs.GetInt("PauseBtnX") != 0) {
			Rect inset = pauseBtnTex.pixelInset;
			inset.x = PlayerPrefs.GetInt("PauseBtnX");
			pauseBtnTex.pixelInset = inset;
		}
		if (PlayerPrefs.GetInt("PauseBtnY") != 0) {
			Rect inset = pauseBtnTex.pixelInset;
			inset.y = PlayerPrefs.GetInt("PauseBtnY");
			pauseBtnTex.pixelInset = inset;
		}
		GameObject sbBtnObj = (GameObject)UnityEngine.Object.Instantiate(sbBtn);
		DontDestroyOnLoad(sbBtnObj);
		sbBtnObj.transform.parent = removable.transform;
		sbBtnTex = sbBtnObj.guiTexture;
		// Stacked above the pause button by one more button height and padding.
		sbBtnTex.pixelInset = new Rect(padding, h - size - padding * 3 - size * 0.8f * 2, size * 0.8f, size * 0.8f);
		if (PlayerPrefs.GetInt("SbBtnX") != 0) {
			Rect inset = sbBtnTex.pixelInset;
			inset.x = PlayerPrefs.GetInt("SbBtnX");
			sbBtnTex.pixelInset = inset;
		}
		if (PlayerPrefs.GetInt("SbBtnY") != 0) {
			Rect inset = sbBtnTex.pixelInset;
			inset.y = PlayerPrefs.GetInt("SbBtnY");
			sbBtnTex.pixelInset = inset;
		}
		GameObject joyObj = (GameObject)UnityEngine.Object.Instantiate(joy);
		DontDestroyOnLoad(joyObj);
		Vector3 joyPos = joyObj.transform.position;
		joyPos.z += 1;
		joyObj.transform.position = joyPos;
		joyObj.transform.parent = removable.transform;
		joyGUI = joyObj.guiTexture;
		joyGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
		// Kept with the other preview handles. Nothing else in this class reads stick.
		stick = (joyObj.GetComponent(typeof(Joystick)) as Joystick);
	}
}
