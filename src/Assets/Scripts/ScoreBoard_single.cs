/*
 * Tracks kills and deaths per player for two teams in a single-player match, keeps a running score
 * at the top of the screen, and runs the end-of-match sequence. Add registers each player with
 * zeroed counters and hands it an index. AddScore increments counters by those indices, refreshes
 * the display and starts GameEnd once either team's total reaches killLimit. GameEnd switches to
 * the level camera, adds the player's stats to PlayerPrefs, then slides the result panels in by
 * lerping guiPos and guiPos2, which OnGUI reads. Update lowers the kill log text and handles touch
 * scrolling of the result panel through scrlPos.
 */
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

public class ScoreBoard_single : MonoBehaviour
{
	public GUISkin guiSkin;
	public float posSetInterval = 1;
	public int killLimit = 15;

	public float guiPos;
	public float guiPos2;
	public bool isEnd;
	public string winnerTeam;
	public bool myTeamIsA;
	/// <summary>
	/// The six arrays run in parallel per team: index i in playersX, killsX and deathsX all refer
	/// to the same player, the index Add handed out.
	/// </summary>
	public Array playersA = new Array();
	public Array playersB = new Array();
	public Array killsA = new Array();
	public Array killsB = new Array();
	public Array deathsA = new Array();
	public Array deathsB = new Array();
	public string scrStrA;
	public string scrStrB;
	public string teamStrA = "Ally";
	public string teamStrB = "Enemy";

	private float w;
	private float h;

	public bool showSb;

	public float stpTime;

	public bool isRankUp;
	public int newRank;
	public Texture2D rankTex;

	public Font killLogFont;

	public float scrlPos;

	public int scrL;

	public GameObject scrDspBg;
	public GUIText scrDsp;

	public float inertia;
	public bool isInertia;
	public int inertiaSign;

	private float count;

	public string phase;
	public Vector2 migLength;

	public GameObject killLogObj;
	public GUIText killLog;

	public void Awake()
	{
		// guiPos2 starts at the screen width, so OnGUI places the side panel past the right edge
		// until GameEnd moves it.
		guiPos2 = w = Screen.width;
		h = Screen.height;
	}

	public IEnumerator Start()
	{
		// Yields one frame, so the score display is built on the frame after the component starts.
		yield return null;
		GUITexture scrDspObj = ((GameObject)Instantiate(scrDspBg)).guiTexture;
		// Sizes scale with width: the background is 12% of the width wide and 6% tall, centred,
		// with its top 0.75% of the width below the screen top; with w=1000 it is 120 by 60
		// pixels.
		scrDspObj.pixelInset = new Rect(w/2-w*0.06f, h-w*0.0075f-w*0.06f, w*0.12f, w*0.06f);
		scrDsp = (GUIText)new GameObject().AddComponent(typeof(GUIText));
		scrDsp.gameObject.layer = 9;
		Vector3 pos = scrDsp.gameObject.transform.position;
		pos.z = 1;
		scrDsp.gameObject.transform.position = pos;
		scrDsp.anchor = TextAnchor.MiddleCenter;
		scrDsp.fontSize = (int)(w*0.025f);
		// The text sits at the vertical middle of that background, h - 0.0075w - 0.03w.
		scrDsp.pixelOffset = new Vector2(w/2, h-w*0.0075f-w*0.03f);
		scrDsp.text = "0 | " + killLimit + " | 0";
	}

	public void Add(GameObject player)
	{
		Bot bot;
		int ind;
		if (player.tag == "A")
		{
			// The new index is the current count, so the first team A entry gets 0; UpdateString
			// labels it "Player" and GameEnd reads killsA[0] and deathsA[0] as the player's own
			// stats.
			ind = playersA.length;
			playersA.Push(ind);
			killsA.Push(0);
			deathsA.Push(0);
			
			// Only team A entries after the first get SetMyIndex and a Bot setup; the first A
			// entry gets neither, while every B entry gets both.
			if (playersA.length > 1)
			{
				player.SendMessage("SetMyIndex", ind);
				bot = (Bot)player.GetComponent("Bot");
				bot.posSetInterval = posSetInterval;
			}
		}
		else
		{
			ind = playersB.length;
			playersB.Push(ind);
			killsB.Push(0);
			deathsB.Push(0);
			
			player.SendMessage("SetMyIndex", ind);
			bot = (Bot)player.GetComponent("Bot");
			bot.posSetInterval = posSetInterval;
		}
		UpdateString();
	}

	public void UpdateString()
	{
		// Rebuilds both strings from scratch, one "name : kills / deaths" line per player, with
		// team A index 0 shown as "Player" and the rest as "bot" plus the index.
		scrStrA = scrStrB = string.Empty;
		int i;
		string playerStr;
		for (i=0; i<playersA.length; i++)
		{
			playerStr = "bot" + i;
			if (i==0) playerStr = "Player";
			scrStrA += playerStr + " : " + killsA[i] + " / " + deathsA[i] + "\n";
		}
		for (i=0; i<playersB.length; i++) scrStrB += "bot" + i + " : " + killsB[i] + " / " + deathsB[i] + "\n";
	}

	/// <summary>
	/// kill and death are indices from Add and team names the side that died: 0 adds a death to
	/// deathsA and a kill to killsB, any other value the reverse. Does nothing after the match has
	/// ended.
	/// </summary>
	public void AddScore(int kill, int death, int team)
	{
		if (isEnd) return;
		int d;
		int k;
		if (team == 0)
		{
			d = (int)deathsA[death];
			k = (int)killsB[kill];
			deathsA[death] = d+1;
			killsB[kill] = k+1;
		}
		else
		{
			d = (int)deathsB[death];
			k = (int)killsA[kill];
			deathsB[death] = d+1;
			killsA[kill] = k+1;
		}
		// Team scores are sums of all kills on each side, e.g. killsA = [3, 2] gives scA 5.
		int scA = 0;
		int scB = 0;
		int i;
		for (i=0; i<killsA.length; i++)
		{
			k = (int)killsA[i];
			scA += k;
		}
		for (i=0; i<killsB.length; i++)
		{
			k = (int)killsB[i];
			scB += k;
		}
		scrDsp.text = scA + " | " + killLimit + " | " + scB;
		teamStrA = "Ally : "+scA;
		teamStrB = "Enemy : "+scB;
		
		// Team A is checked first, so A wins if both reach the limit. GameEnd sets isEnd before
		// its first yield, so later AddScore calls return early and it starts only once.
		if (scA >= killLimit) StartCoroutine(GameEnd(true));
		else if (scB >= killLimit) StartCoroutine(GameEnd(false));
		
		UpdateString();
	}

	public IEnumerator GameEnd(bool winA)
	{
		GameObject playerObj = GameObject.Find("Player_run_res_single");
		Player_single playerScr = (Player_single)playerObj.GetComponent("Player_single");
		playerScr.enableBtns = false;
		playerScr.showMenu = false;
		// scrL is the length of the longer team list, used by OnGUI and Update to size and clamp
		// the scrolling result panel.
		if (playersA.length < playersB.length) scrL = playersB.length;
		else scrL = playersA.length;
		GameObject player = GameObject.Find("Player_run_res_single");
		((CharacterController)player.GetComponent(typeof(CharacterController))).enabled = false;
		Vector3 pos = player.transform.position;
		pos.y = -99;
		player.transform.position = pos;
		GameObject playerCam = GameObject.Find("removableObj/Player_run_res_single/fp/GameObject/Camera");
		playerCam.camera.enabled = false;
		AudioListener al = (AudioListener)playerCam.GetComponent("AudioListener");
		al.enabled = false;
		
		GameObject lvlCam = GameObject.Find("LevelCam");
		lvlCam.camera.enabled = true;
		al = (AudioListener)lvlCam.GetComponent("AudioListener");
		al.enabled = true;
		
		isEnd = true;
		
		// Rank is total stored kills divided by 10 in integer division, e.g. 29 kills is rank 2,
		// so a rank-up is flagged when this match's kills cross a multiple of 10.
		int oldRank = PlayerPrefs.GetInt("privateKills_single")/10;
		int pKills = (int)killsA[0];
		int pDeaths = (int)deathsA[0];
		PlayerPrefs.SetInt("privateKills_single", PlayerPrefs.GetInt("privateKills_single") + pKills);
		PlayerPrefs.SetInt("privateDeaths_single", PlayerPrefs.GetInt("privateDeaths_single") + pDeaths);
		newRank = PlayerPrefs.GetInt("privateKills_single")/10;
		if (oldRank != newRank) isRankUp = true;
		if (winA)
		{
			winnerTeam = "Victory !";
			PlayerPrefs.SetInt("privateWon_single", PlayerPrefs.GetInt("privateWon_single")+1);
		}
		else
		{
			winnerTeam = "Defeat !";
			PlayerPrefs.SetInt("privateLost_single", PlayerPrefs.GetInt("privateLost_single")+1);
		}
		yield return new WaitForSeconds(5);
		// tgVal puts the left edge of the result panels (guiPos + 1.125 gap) at h*0.05; tgVal2
		// puts the side panel so its right edge ends h*0.05 from the screen's right.
		float tgVal = h*0.05f-(w*0.1f+w*0.1f*0.25f/2);
		float tgVal2 = h*0.05f*2+w-w*0.1f*2-w*0.1f*0.25f;
		// Each frame covers 4*deltaTime of the remaining distance; guiPos2 moves alongside, and
		// the loop condition checks guiPos alone.
		while (tgVal != guiPos)
		{
			guiPos = Mathf.Lerp(guiPos, tgVal, Time.deltaTime*4);
			guiPos2 = Mathf.Lerp(guiPos2, tgVal2, Time.deltaTime*4);
			yield return null;
		}
	}

	public void OnGUI()
	{
		// Draws nothing unless the match has ended, Tab is held, or showSb is set.
		if (!isEnd && !Input.GetKey("tab") && !showSb) return;
		
		GUI.skin = guiSkin;
		GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w/30);
		float gap = w*0.1f;
		if (isEnd)
		{
			showSb = false;
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(guiPos+gap+gap*0.25f/2, scrlPos+h*0.05f+h*0.25f, w-gap*2-gap*0.25f, h*0.1f), string.Empty);
			// The list panels grow by w/25 for each player beyond 7, e.g. 10 players adds 3*w/25.
			GUI.Box(new Rect(guiPos+gap+gap*0.25f/2, scrlPos+h*0.05f+h*0.35f, w-gap*2-gap*0.25f, Mathf.Clamp(scrL-7, 0, Mathf.Infinity)*(w/25)+h*0.8f-h*0.25f), string.Empty);
			GUI.Box(new Rect(guiPos+gap+gap*0.25f/2, scrlPos+h*0.05f, w-gap*2-gap*0.25f, h*0.25f), string.Empty);
			GUI.skin.box.fontSize = (int)(w/16);
			GUI.Box(new Rect(guiPos+gap+gap*0.25f+gap*0.25f/2, scrlPos+h*0.05f, w-gap*2-gap*0.25f-gap*0.5f, h*0.25f), winnerTeam);
			GUI.skin.box.fontSize = (int)(w/30);
			GUI.skin.box.alignment = TextAnchor.UpperRight;
			GUI.Box(new Rect(guiPos+gap*1.25f+gap*0.25f/2, scrlPos+h*0.05f+h*0.25f, w*0.4f-w*0.05f, h*0.1f), teamStrA);
			GUI.Box(new Rect(guiPos+w*0.1f+w*0.4f+w*0.025f-gap*0.25f/2, scrlPos+h*0.05f+h*0.25f, w*0.4f-w*0.05f, h*0.1f), teamStrB);
			GUI.skin.box.alignment = TextAnchor.UpperRight;
			GUI.Box(new Rect(guiPos+gap*1.25f+gap*0.25f/2, scrlPos+h*0.15f+h*0.25f, w*0.4f-w*0.05f, Mathf.Clamp(playersA.length-7, 0, Mathf.Infinity)*(w/25)+h*0.8f-h*0.25f), scrStrA);
			GUI.Box(new Rect(guiPos+w*0.1f+w*0.4f+w*0.025f-gap*0.25f/2, scrlPos+h*0.15f+h*0.25f, w*0.4f-w*0.05f, Mathf.Clamp(playersB.length-7, 0, Mathf.Infinity)*(w/25)+h*0.8f-h*0.25f), scrStrB);
			
			// side equals w - tgVal2 - h*0.05, so once guiPos2 reaches tgVal2 the panel's right
			// edge is h*0.05 from the screen's right.
			float side = w-(h*0.05f*2+w-w*0.1f*2-w*0.1f*0.25f)-h*0.05f;
			GUI.Box(new Rect(guiPos2, h*0.05f, side, h*0.9f), string.Empty);
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			if (isRankUp) GUI.Box(new Rect(guiPos2, h*0.05f, side, side*1.5f), new GUIContent(newRank+"\nRank Up !", rankTex));
			if (GUI.Button(new Rect(guiPos2, h*0.05f+h*0.9f-side*0.5f, side, side*0.5f), "Disconnect")) Application.LoadLevel("LevelSelector_single");
		}
		else if (Input.GetKey("tab") || showSb)
		{
			// The Tab view uses fixed positions, ignoring guiPos and scrlPos.
			GUI.Box(new Rect(gap+gap*0.25f/2, h*0.05f, w-gap*2-gap*0.25f, h*0.9f), string.Empty);
			GUI.Box(new Rect(gap+gap*0.25f/2, h*0.05f, w-gap*2-gap*0.25f, h*0.1f), string.Empty);
			GUI.Box(new Rect(gap+gap*0.25f/2, h*0.05f+h*0.1f, w-gap*2-gap*0.25f, h*0.8f), string.Empty);
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(gap*1.25f+gap*0.25f/2, h*0.05f, w*0.4f-w*0.05f, h*0.1f), teamStrA);
			GUI.Box(new Rect(w*0.1f+w*0.4f+w*0.025f-gap*0.25f/2, h*0.05f, w*0.4f-w*0.05f, h*0.1f), teamStrB);
			GUI.skin.box.alignment = TextAnchor.UpperRight;
			GUI.Box(new Rect(gap*1.25f+gap*0.25f/2, h*0.15f, w*0.4f-w*0.05f, h*0.8f), scrStrA);
			GUI.Box(new Rect(w*0.1f+w*0.4f+w*0.025f-gap*0.25f/2, h*0.15f, w*0.4f-w*0.05f, h*0.8f), scrStrB);
		}
	}

	public void Update()
	{
		if (killLogObj)
		{
			// stpTime counts down from the 3 set by PopUpKillLog; once it goes negative the log
			// text moves down 90 pixels per second.
			stpTime -= Time.deltaTime;
			if (stpTime < 0)
			{
				Vector2 offset = killLog.pixelOffset;
				offset.y = killLog.pixelOffset.y - Time.deltaTime*90;
				killLog.pixelOffset = offset;
			}
		}
		if (isEnd)
		{
			// Only the first touch is read. Began clears migLength and scrolls; Moved also scrolls
			// and keeps that frame's delta as inertia for flick scrolling.
			if (Input.touchCount != 0)
			{
				count = 0;
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Began) migLength = Vector2.zero;
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began)
				{
					isInertia = false;
					scrlPos -= touch.deltaPosition.y;
					
					migLength += touch.deltaPosition;
				}
				if (touch.phase == TouchPhase.Moved)
				{
					isInertia = true;
					inertia = touch.deltaPosition.y;
					inertiaSign = (int)Mathf.Sign(inertia);
				}
			}
			if (isInertia)
			{
				// count is the time since the last touch frame; inertia shrinks by 15*count² each
				// frame toward zero without crossing it, so a flick slows faster over time.
				count += Time.deltaTime;
				scrlPos -= inertia;
				if (inertiaSign >= 0) inertia = Mathf.Clamp(inertia-count*count*15, 0, Mathf.Infinity);
				else inertia = Mathf.Clamp(inertia+count*count*15, Mathf.NegativeInfinity, 0);
			}
			// scrlPos stays between 0 and -(scrL*w/25) + 0.4h, that bound itself capped at 0; with
			// w=1000, h=600 and scrL=20 the minimum is -800+240 = -560.
			scrlPos = Mathf.Clamp(scrlPos, Mathf.Clamp(-scrL*(w/25)+h*0.15f+h*0.25f, -99999999, 0), 0);
		}
	}

	public void PopUpKillLog(string killName, string deathName, bool teamA)
	{
		// The kill log object is created on first use and reused afterwards.
		if (!killLogObj)
		{
			killLogObj = new GameObject("KillLog");
			killLogObj.layer = 9;
			killLog = (GUIText)killLogObj.AddComponent(typeof(GUIText));
			killLog.font = killLogFont;
			killLog = killLogObj.guiText;
			killLog.anchor = TextAnchor.LowerCenter;
			killLog.fontSize = (int)(w/35);
		}
		// Team A kills show in blue, others in orange, set through the font's material.
		if (teamA) killLog.font.material.color = new Color(0, 0.5882353f, 1);
		else killLog.font.material.color = new Color(1, 0.5882353f, 0);
		killLog.text = killName + " Killed " + deathName;
		// Each call restarts the log at the bottom centre with a three-second hold before it
		// moves.
		killLog.pixelOffset = new Vector2(w/2, 0);
		stpTime = 3;
		
		// Before the match ends, each kill also resets guiPos and guiPos2 to their starting
		// values.
		if (isEnd) return;
		guiPos = 0;
		guiPos2 = w;
	}
}
