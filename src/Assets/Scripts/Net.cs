/*
 * Runs the lobby for a game built on Unity's legacy networking. It polls the master server for
 * hosts, pings each one, and draws an immediate-mode menu for creating or joining a game, editing
 * a three-weapon loadout and changing settings. Awake caches the screen size and makes the first
 * host request, Start repeats that request every three seconds, and Update restarts the ping
 * coroutine whenever the previous pass ends. OnGUI draws only while neither connected nor trying
 * to connect; hosting or joining ends in CreatePlayer, which sets connected and hides the menu.
 * Session kills and deaths from ScoreBoard are added into PlayerPrefs on disconnect, and
 * UpdateStatus reads them back into the displayed status fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Net : MonoBehaviour
{
	public GUISkin guiSkin;

	/// <summary>
	/// gunName, gunTex, gunDmg, gunRpm, gunRec and gunAmo are parallel arrays indexed by the weapon
	/// ids in wepSlot, and the armory reads all six at the same index; gunName's length bounds the
	/// "&gt;" selector.
	/// </summary>
	public string[] gunName;

	public Texture2D[] gunTex;

	public string[] gunDmg;

	public string[] gunRpm;

	public string[] gunRec;

	public string[] gunAmo;

	/// <summary>
	/// Static, so the three chosen weapon ids outlive scene loads. The armory arrows skip ids
	/// already held by the other two slots.
	/// </summary>
	[NonSerialized]
	public static int[] wepSlot = new int[]{ 0, 1, 2 };

	[NonSerialized]
	public static string playerName = "Player";

	public Texture2D rankTex;

	/// <summary>
	/// lvlNum indexes both lvlTexs and lvlStrs; the arrows clamp it to lvlTexs's range, and Create
	/// Game passes lvlStrs[lvlNum].
	/// </summary>
	public Texture2D[] lvlTexs;

	public string[] lvlStrs;

	public int lvlNum;

	public GameObject lobCam;

	public ScoreBoard ScoreBoard;

	public GameObject prefab;

	public string gameName = "SquadStrikeOnline";

	public string ip = "127.0.0.1";

	/// <summary>
	/// Kept as text and parsed on each server attempt; CreateServer seeds it from the master
	/// server's port and adds one after every attempt.
	/// </summary>
	private string port = "4211";

	/// <summary>
	/// Set by CreatePlayer and cleared on disconnect; it hides the menu, pauses GetHostPings and
	/// decides whether quit or pause tears the session down.
	/// </summary>
	private bool connected;

	/// <summary>
	/// True from the Connect click until a failure or disconnect, which keeps the menu hidden while
	/// Network.Connect is pending.
	/// </summary>
	private bool tryingConnect;

	private bool showProfile;

	/// <summary>
	/// Screen width and height are captured once in Awake, and every rectangle in OnGUI is scaled
	/// from them.
	/// </summary>
	public float w;

	public float h;

	/// <summary>
	/// Vertical scroll offset of the host list, driven by touch drags and inertia and clamped each
	/// frame in OnGUI.
	/// </summary>
	public float scrPos;

	public int statusKills;

	public int statusDeaths;

	public float statusKDR;

	public int statusWon;

	public int statusLost;

	public float statusWLR;

	public int statusTimesPlayed;

	public int rank;

	/// <summary>
	/// Guards Update so that only one GetHostPings pass runs at a time.
	/// </summary>
	private bool isGettingPings;

	/// <summary>
	/// Latency text per host, in PollHostList order, with "999" when there is no reply within a
	/// second.
	/// </summary>
	public string[] pings;

	public bool showStatistics;

	public bool showOption;

	/// <summary>
	/// Horizontal offset that slides the profile panel left while the statistics panel is shown.
	/// </summary>
	public float guiPos;

	/// <summary>
	/// Last vertical drag delta; after release it keeps being added to scrPos while it decays
	/// toward zero.
	/// </summary>
	public float inertia;

	public bool isInertia;

	public int inertiaSign;

	/// <summary>
	/// Seconds since the last touch frame; the inertia decay grows with its square.
	/// </summary>
	private float count;

	public string phase;

	public Vector2 migLength;

	/// <summary>
	/// box is the host row size and btn the Connect button size, both as fractions of screen width
	/// and height.
	/// </summary>
	public Vector2 box = new Vector2(0.6f, 0.1f);

	public Vector2 btn = new Vector2(0.15f, 0.1f);

	public string connectionError;

	public virtual void LoadServerList()
	{
		// Results arrive asynchronously and are read later through PollHostList; the game type
		// matches the one CreateServer registers under.
		MasterServer.RequestHostList("ValueSquadStrikeOnline");
	}

	public virtual void Update()
	{
		if (!isGettingPings)
		{
			// The next pass starts on the frame after the last one finishes, so the ping values
			// refresh continuously.
			StartCoroutine_Auto(GetHostPings());
		}
		if (showStatistics)
		{
			// The target is minus the profile panel's left margin, plus 0.05h. For w=1920 and
			// h=1080, the panel is about 1397.9 wide, the margin about 261.0, and the target about
			// -207; Lerp eases toward it at rate 5 per second.
			guiPos = Mathf.Lerp(guiPos, -((w - h * 0.8f * 1.618f) / 2 - h * 0.05f), Time.deltaTime * 5);
		}
		else
		{
			guiPos = Mathf.Lerp(guiPos, 0, Time.deltaTime * 5);
		}
		if (Input.touchCount > 0)
		{
			// Resetting this while a finger is down makes the decay start from zero after release.
			count = 0;
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				// migLength adds up the total drag of the current touch and starts again with each
				// new touch.
				migLength = Vector2.zero;
			}
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began)
			{
				isInertia = false;
				scrPos += touch.deltaPosition.y;
				migLength += touch.deltaPosition;
			}
			if (touch.phase == TouchPhase.Moved)
			{
				// Moved turns inertia back on with this frame's delta, so the list keeps the last
				// drag speed after release; a Began touch leaves it off, which stops a fling.
				isInertia = true;
				inertia = touch.deltaPosition.y;
				inertiaSign = (int)Mathf.Sign(inertia);
			}
			if (touch.phase == TouchPhase.Began)
			{
				phase = "began";
			}
			if (touch.phase == TouchPhase.Moved)
			{
				phase = "moved";
			}
			if (touch.phase == TouchPhase.Stationary)
			{
				phase = "stationary";
			}
		}
		if (isInertia)
		{
			count += Time.deltaTime;
			scrPos += inertia;
			if (inertiaSign >= 0)
			{
				// Each frame subtracts count²·15 and clamps at zero so the sign never flips. After
				// 0.2 s, for example, 0.6 is removed that frame.
				inertia = Mathf.Clamp(inertia - count * count * 15, 0, Mathf.Infinity);
			}
			else
			{
				inertia = Mathf.Clamp(inertia + count * count * 15, (-Mathf.Infinity), 0);
			}
		}
	}

	public virtual System.Collections.IEnumerator GetHostPings()
	{
		isGettingPings = true;
		// The host list is snapshotted once, so hosts that appear during the pass are picked up by
		// the next pass.
		HostData[] hosts = MasterServer.PollHostList();
		// Sized so the copy loops cannot run past its end whether the host count grew or shrank.
		// Earlier values stay visible at the same indices, and new slots are null until pinged.
		string[] oldPings = new string[pings.Length + hosts.Length];
		for (int i = 0; pings.Length > i; i++)
		{
			oldPings[i] = pings[i];
		}
		pings = new string[hosts.Length];
		for (int i = 0; pings.Length > i; i++)
		{
			pings[i] = oldPings[i];
		}
		for (int i = 0; i < hosts.Length; i++)
		{
			Ping hostPing = new Ping(hosts[i].ip[0]);
			// Each host gets one second. While connected, the loop waits without writing, so
			// results land only after returning to the menu.
			yield return new WaitForSeconds(1);
			while (connected)
			{
				yield return null;
			}
			string result = null;
			if (hostPing.isDone)
			{
				result = hostPing.time.ToString();
			}
			else
			{
				result = "999";
			}
			pings[i] = result;
		}
		isGettingPings = false;
	}

	public virtual void Awake()
	{
		// The screen stays on, and DontDestroyOnLoad keeps this component and its state through
		// level loads.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		DontDestroyOnLoad(this);
		w = Screen.width;
		h = Screen.height;
		LoadServerList();
	}

	public virtual System.Collections.IEnumerator Start()
	{
		// Waits with no timeout for the master server ping, prints its latency, loads saved stats,
		// then re-requests the host list every three seconds forever.
		Ping ServerPing = new Ping(MasterServer.ipAddress);
		while (!ServerPing.isDone)
		{
			yield return null;
		}
		string Latency = ServerPing.time.ToString();
		print(Latency);
		UpdateStatus();
		while (true)
		{
			LoadServerList();
			yield return new WaitForSeconds(3);
		}
	}

	public virtual void CreatePlayer()
	{
		connected = true;
		// Instantiated in network group 1 at this object's pose; the earlier connected flag hides
		// the lobby immediately.
		Network.Instantiate(prefab, transform.position, transform.rotation, 1);
	}

	public virtual void OnDisconnectedFromServer()
	{
		connected = false;
		tryingConnect = false;
		// Folds this session's score into the saved totals before the next menu draw.
		SaveScore();
	}

	public virtual void SaveScore()
	{
		print("save");
		// Adds the session counts to the saved totals, then zeroes them so a later save cannot add
		// the same session twice.
		PlayerPrefs.SetInt("privateKills", PlayerPrefs.GetInt("privateKills") + ScoreBoard.privateKills);
		PlayerPrefs.SetInt("privateDeaths", PlayerPrefs.GetInt("privateDeaths") + ScoreBoard.privateDeaths);
		ScoreBoard.privateKills = 0;
		ScoreBoard.privateDeaths = 0;
		UpdateStatus();
	}

	public virtual void UpdateStatus()
	{
		print("update");
		statusKills = PlayerPrefs.GetInt("privateKills");
		statusDeaths = PlayerPrefs.GetInt("privateDeaths");
		float kills = statusKills;
		float deaths = statusDeaths;
		// Clamp(1, deaths, ∞) gives max(1, deaths), so zero deaths divides by one. For 23 kills
		// and 7 deaths, 32.857 rounds to 33, giving a KDR of 3.3.
		float kdr = (kills / Mathf.Clamp(1f, deaths, Mathf.Infinity)) * 10;
		kdr = Mathf.RoundToInt(kdr);
		statusKDR = kdr / 10;
		int won = PlayerPrefs.GetInt("won");
		int lost = PlayerPrefs.GetInt("lost");
		statusWon = won;
		statusLost = lost;
		statusTimesPlayed = won + lost;
		float w = won;
		float l = lost;
		// Zero losses count as one; 5 wins and 0 losses gives 50 and then 5.0.
		if (l == 0)
		{
			l = 1;
		}
		float wlr = (w / l) * 10;
		wlr = Mathf.RoundToInt(wlr);
		statusWLR = wlr / 10;
		// Rank is kills divided by ten and truncated; 23 kills gives rank 2.
		rank = (int)(kills / 10);
	}

	public virtual void OnPlayerDisconnected(NetworkPlayer pl)
	{
		// Clears the leaving player's buffered RPCs and network objects, so later joiners do not
		// receive them.
		Network.RemoveRPCs(pl);
		Network.DestroyPlayerObjects(pl);
	}

	public virtual void OnConnectedToServer()
	{
		print("ConmectedPlayer");
		CreatePlayer();
	}

	public virtual void OnServerInitialized()
	{
		print("InitializedServer");
		CreatePlayer();
	}

	public virtual System.Collections.IEnumerator CreateServer(string lvlStr)
	{
		// Any text other than "NoError" enters the loop. Each attempt uses up to 15 connections,
		// turns NAT on when there is no public address, registers the host and sets isHost.
		string errorStr = "foo!";
		ip = MasterServer.ipAddress;
		port = MasterServer.port.ToString();
		while (errorStr != "NoError")
		{
			NetworkConnectionError error = Network.InitializeServer(15, int.Parse(port), !Network.HavePublicAddress());
			MasterServer.RegisterHost("ValueSquadStrikeOnline", gameName, "l33t game for all");
			print(error);
			ScoreBoard.isHost = true;
			errorStr = error.ToString();
			// After a failure the next frame retries on the next port; once NoError is reached,
			// LevelLoader is told to load the chosen level.
			port = (int.Parse(port) + 1).ToString();
			yield return null;
		}
		GameObject.Find("LevelLoader").SendMessage("LoadLevelCaller", lvlStr);
	}

	public virtual void OnFailedToConnect(NetworkConnectionError error)
	{
		// Shown mid-screen on the menu until the next failure replaces it.
		connectionError = error.ToString();
		tryingConnect = false;
	}

	public virtual void OnGUI()
	{
		if (!connected && !tryingConnect)
		{
			ScoreBoard.isEnd = false;
			GUI.skin = guiSkin;
			// Font sizes follow screen width; w=1920 gives 56 for boxes, labels and buttons and 41
			// for text fields.
			GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w / 34);
			GUI.skin.textField.fontSize = (int)(w / 46);
			GUI.Label(new Rect(w / 2, h / 2, w / 2, h), connectionError);
			if (!showProfile && !showOption)
			{
				float pad = w * 0.01f;
				// The left panel takes the width fraction 1 - box.x (0.4 by default), and the host
				// rows fill the right box.x.
				Rect rect = new Rect(pad, pad, w * (1 - box.x) - pad * 2, h - pad * 2);
				GUI.Box(rect, string.Empty);
				float rowH = h * 0.125f;
				Rect btnRect = new Rect(rect.x + pad, h - pad * 2 - rowH, rect.xMax - pad * 3, rowH);
				btnRect.y -= rowH + pad;
				GUI.skin.button.fontSize = (int)(w / 44);
				GUI.skin.button.fontSize = (int)(w / 34);
				btnRect.y = pad * 2;
				btnRect.x += btnRect.width / 4;
				if (GUI.Button(new Rect(btnRect.x, btnRect.y, btnRect.width * 3 / 4, btnRect.height), "Armory"))
				{
					showProfile = true;
				}
				btnRect.x -= btnRect.width / 4;
				btnRect.width /= 4;
				if (GUI.Button(btnRect, "Back"))
				{
					Application.LoadLevel("choose");
				}
				btnRect.width *= 4;
				rect = new Rect(btnRect.x, btnRect.y + rowH + pad, btnRect.xMax - pad * 2, h - (rowH * 3 + pad * 7));
				GUI.Box(rect, string.Empty);
				Rect createRect = new Rect(pad * 3, h - (rowH * 2 + pad * 5 + rowH - pad * 2), rect.xMax - pad * 4, rowH - pad * 2);
				if (GUI.Button(createRect, "Create Game"))
				{
					StartCoroutine_Auto(CreateServer(lvlStrs[lvlNum]));
				}
				createRect.y = pad * 4 + rowH;
				createRect.height = rowH / 2;
				gameName = GUI.TextField(createRect, gameName);
				createRect = new Rect(pad * 3, pad * 5 + rowH + rowH / 2, pad * 4, h - (pad * 5 + rowH + rowH / 2) - (pad * 6 + rowH * 2 + rowH - pad * 2));
				if (GUI.Button(createRect, "<"))
				{
					lvlNum = Mathf.Clamp(lvlNum - 1, 0, lvlTexs.Length - 1);
				}
				createRect.x += rect.xMax - pad * 4 - createRect.width;
				if (GUI.Button(createRect, ">"))
				{
					lvlNum = Mathf.Clamp(lvlNum + 1, 0, lvlTexs.Length - 1);
				}
				GUI.skin.box.alignment = TextAnchor.MiddleCenter;
				GUI.Box(new Rect(pad * 3 + pad * 4 + pad, createRect.y, rect.xMax - pad * 4 - (pad * 4 + pad) * 2, createRect.height), lvlTexs[lvlNum]);
				HostData[] data = MasterServer.PollHostList();
				// The scroll range runs from -pad to (row height + pad)·(hosts − 1), so the last
				// row can be brought near the top.
				scrPos = Mathf.Clamp(scrPos, -pad, (h * box.y + pad) * data.Length - (h * box.y + pad));
				for (int i = 0; i < data.Length; i++)
				{
					// Row i sits at i·1.1·h·box.y minus scrPos.
					GUI.Box(new Rect(w * (1 - box.x), h * box.y * i + box.y * h * 0.1f * i - scrPos, w * box.x - pad, h * box.y), string.Empty);
					GUI.Label(new Rect(w * (1 - box.x) + w * 0.125f, h * box.y * i + box.y * h * 0.1f * i + h * btn.y / 2 - scrPos, w - (w * (1 - box.x) + w * btn.x * 1.75f), h * box.y - h * btn.y), data[i].gameName);
					string connectStr = data[i].connectedPlayers + " / " + data[i].playerLimit;
					GUI.Label(new Rect(w * (1 - box.x) + h * btn.y / 2, h * box.y * i + box.y * h * 0.1f * i + h * btn.y / 2 - scrPos, w * btn.x - h * btn.y / 2, h * box.y - h * btn.y), connectStr);
					if (GUI.Button(new Rect(w * (1 - btn.x), h * box.y * i + box.y * h * 0.1f * i + h * btn.y / 2 - scrPos, w * btn.x - h * btn.y / 2 - pad, h * box.y - h * btn.y), "Connect"))
					{
						// The connect is asynchronous; OnConnectedToServer or OnFailedToConnect
						// settles it.
						Network.Connect(data[i]);
						tryingConnect = true;
					}
				}
				// Ping labels share the host rows' y formula, so pings[i] is drawn on row i.
				for (int i = 0; i < pings.Length; i++)
				{
					if (pings.Length != 0)
					{
						GUI.Label(new Rect(w * (1 - btn.x * 1.6f), h * box.y * i + box.y * h * 0.1f * i + h * btn.y / 2 - scrPos, w * btn.x - h * btn.y / 2 - pad, h * box.y - h * btn.y), "Ping:" + pings[i]);
					}
				}
			}
			else if (!showOption)
			{
				// The profile panel is 0.8h tall and 1.618 times that wide, centered and shifted
				// by guiPos.
				Rect profileRect = new Rect((w - h * 0.8f * 1.618f) / 2 + guiPos, h * 0.05f, h * 0.8f * 1.618f, h * 0.8f);
				float colW = profileRect.width / 4;
				GUI.Box(profileRect, string.Empty);
				GUI.skin.textField.fontSize = (int)(w / 23);
				playerName = GUI.TextField(new Rect(profileRect.x, profileRect.y, colW * 3, profileRect.height * 0.125f), playerName);
				GUI.Box(new Rect(w - profileRect.x - colW + guiPos * 2, profileRect.y, colW, colW), new GUIContent(rank.ToString(), rankTex));
				// The first three entries are read-only boxes; index 3 toggles statistics and
				// index 4 closes the profile.
				string[] statusText = new string[]{ "K/D : " + statusKDR.ToString(), "Kills : " + statusKills.ToString(), "Deaths : " + statusDeaths.ToString(), "Statistics", "Close" };
				float cellH = (profileRect.height - colW) / 5;
				for (int i = 0; statusText.Length > i; i++)
				{
					if (i < 3)
					{
						GUI.Box(new Rect(profileRect.x + colW * 3, profileRect.y + colW + cellH * i, colW, cellH), statusText[i]);
					}
					else
					{
						if (GUI.Button(new Rect(profileRect.x + colW * 3, profileRect.y + colW + cellH * i, colW, cellH), statusText[i]))
						{
							if (i == 4)
							{
								showProfile = false;
							}
							else if (i == 3)
							{
								if (!showStatistics)
								{
									showStatistics = true;
								}
								else
								{
									showStatistics = false;
								}
							}
						}
					}
				}
				// Its x includes 2.5·(guiPos + margin − 0.05h), which becomes zero once guiPos
				// reaches its Update target. The panel then sits 0.1h right of the panel's width;
				// at guiPos 0 it is pushed off to the right.
				Rect statistics = new Rect(h * 0.8f * 1.618f + h * 0.1f + (guiPos * 2.5f + 2.5f * ((w - h * 0.8f * 1.618f) / 2 - h * 0.05f)), h * 0.05f, w - (h * 0.8f * 1.618f + h * 0.15f), h * 0.8f);
				GUI.Box(statistics, string.Empty);
				float height = statistics.height / 4f;
				GUI.Box(new Rect(statistics.x, statistics.y, statistics.width, height), "Win : " + statusWon.ToString());
				GUI.Box(new Rect(statistics.x, statistics.y + height * 1, statistics.width, height), "Lose : " + statusLost.ToString());
				GUI.Box(new Rect(statistics.x, statistics.y + height * 2, statistics.width, height), "W/L : " + statusWLR.ToString());
				GUI.Box(new Rect(statistics.x, statistics.y + height * 3, statistics.width, height), "times played : \n" + statusTimesPlayed.ToString());
				string[] slotStr = new string[]{ "Primary", "Secondary", "Tertiary" };
				float weaponButtonH = profileRect.height * 0.08f;
				GUI.Box(new Rect(profileRect.x, profileRect.y + profileRect.height * 0.125f, colW * 3, profileRect.height * 0.08f), "Weapons");
				// There is one column per slot, showing the slot label, name, texture and four
				// stats taken from the parallel arrays at wepSlot[i].
				for (int i = 0; 3 > i; i++)
				{
					float guiTopY = profileRect.y + profileRect.height * 0.125f + weaponButtonH;
					float infoAreaH = profileRect.height - (profileRect.height * 0.125f + weaponButtonH * 2 + cellH);
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY, colW, weaponButtonH), slotStr[i]);
					float weaponInfoH = infoAreaH / 7;
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH, colW, weaponInfoH), gunName[wepSlot[i]]);
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH + weaponInfoH, colW, weaponInfoH * 2), gunTex[wepSlot[i]]);
					GUI.skin.box.alignment = TextAnchor.MiddleLeft;
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH + weaponInfoH * 3, colW, weaponInfoH), "DMG : " + gunDmg[wepSlot[i]]);
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH + weaponInfoH * 4, colW, weaponInfoH), "RPM : " + gunRpm[wepSlot[i]]);
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH + weaponInfoH * 5, colW, weaponInfoH), "REC : " + gunRec[wepSlot[i]]);
					GUI.Box(new Rect(profileRect.x + colW * i, guiTopY + weaponButtonH + weaponInfoH * 6, colW, weaponInfoH), "MAG : " + gunAmo[wepSlot[i]]);
					GUI.skin.box.alignment = TextAnchor.MiddleCenter;
					int prev = wepSlot[i];
					// Starts true so whichever arrow was clicked runs the skip loop at least once.
					bool dupe = true;
					if (GUI.Button(new Rect(profileRect.x + colW * i, profileRect.y + profileRect.height - cellH, colW / 2, cellH), "<"))
					{
						// Steps down past ids held by other slots and reverts if it goes below
						// zero. With slots {0,1,2}, "<" on slot 2 goes 1, 0, -1, then back to 2.
						wepSlot[i] = wepSlot[i] - 1;
						while (dupe)
						{
							dupe = false;
							if (wepSlot[i] == wepSlot[2] && i != 2)
							{
								wepSlot[i] = wepSlot[i] - 1;
								dupe = true;
							}
							if (wepSlot[i] == wepSlot[1] && i != 1)
							{
								wepSlot[i] = wepSlot[i] - 1;
								dupe = true;
							}
							if (wepSlot[i] == wepSlot[0] && i != 0)
							{
								wepSlot[i] = wepSlot[i] - 1;
								dupe = true;
							}
						}
						if (wepSlot[i] < 0)
						{
							wepSlot[i] = prev;
						}
					}
					if (GUI.Button(new Rect(profileRect.x + colW * i + colW / 2, profileRect.y + profileRect.height - cellH, colW / 2, cellH), ">"))
					{
						// Steps up in the same way and reverts past gunName's end. With {0,1,2}
						// and five guns, ">" on slot 0 goes 1, 2, 3 and keeps 3.
						wepSlot[i] = wepSlot[i] + 1;
						while (dupe)
						{
							dupe = false;
							if (wepSlot[i] == wepSlot[2] && i != 2)
							{
								wepSlot[i] = wepSlot[i] + 1;
								dupe = true;
							}
							if (wepSlot[i] == wepSlot[1] && i != 1)
							{
								wepSlot[i] = wepSlot[i] + 1;
								dupe = true;
							}
							if (wepSlot[i] == wepSlot[0] && i != 0)
							{
								wepSlot[i] = wepSlot[i] + 1;
								dupe = true;
							}
						}
						if (wepSlot[i] > gunName.Length - 1)
						{
							wepSlot[i] = prev;
						}
					}
				}
			}
			if (showOption)
			{
				// Each option is read from and written to PlayerPrefs every frame, so changes
				// persist immediately.
				GUI.skin = guiSkin;
				Rect oRect = new Rect((w - h * 0.8f * 1.9f) / 2, h * 0.05f, h * 0.8f * 1.9f, h * 0.8f);
				float oh = oRect.height / 5;
				GUI.Box(new Rect(-10, -10, w + 20, h + 20), string.Empty);
				GUI.skin.box.alignment = TextAnchor.UpperCenter;
				GUI.Box(new Rect(oRect.x, oRect.y, oRect.width, oh * 4 * 0.8f), "PauseMenu");
				GUI.skin.box.alignment = TextAnchor.MiddleCenter;
				GUI.Box(new Rect(oRect.x, oRect.y + oh / 2, oRect.width * 0.2f, oh), "AimSensitivity");
				Rect slidar1 = new Rect(oRect.x + oRect.width * 0.2f, oRect.y + oh / 2, oRect.width * 0.8f, oh);
				GUI.Box(slidar1, string.Empty);
				GUI.skin.horizontalSlider.overflow.bottom = (int)(slidar1.height / 3);
				GUI.skin.horizontalSliderThumb.overflow.bottom = (int)(slidar1.height / 3);
				slidar1.x += oRect.width * 0.05f;
				slidar1.y += (slidar1.height / 3 * 0.8f);
				slidar1.width -= oRect.width * 0.05f * 2;
				slidar1.height /= 3;
				// Aim sensitivity ranges from 1 to 100.
				PlayerPrefs.SetFloat("aimSensi", GUI.HorizontalSlider(slidar1, PlayerPrefs.GetFloat("aimSensi"), 1, 100));
				float modeH = oh * 4 * 0.8f - oh * 2.5f;
				GUI.Box(new Rect(oRect.x, oRect.y + oh + oh / 2, oRect.width * 0.2f, modeH), "AimMode");
				float modeX = oRect.x + oRect.width * 0.2f;
				float modeY = oRect.y + oh + oh / 2;
				float modeW = oRect.width * 0.8f;
				for (int i = 0; 3 > i; i++)
				{
					string p = null;
					if (i == 0)
					{
						p = "default";
					}
					if (i == 1)
					{
						p = "smooth";
					}
					if (i == 2)
					{
						p = "virtual stick";
					}
					// The saved choice is shown in brackets.
					if (i == PlayerPrefs.GetInt("aimMode"))
					{
						p = "[ " + p + " ]";
					}
					if (GUI.Button(new Rect(modeX + modeW / 3 * i, modeY, modeW / 3, modeH), p))
					{
						PlayerPrefs.SetInt("aimMode", i);
					}
				}
				if (GUI.Button(new Rect(oRect.x, oRect.y + oh * 4 * 0.8f + oh, oRect.width, oh), "Close"))
				{
					showOption = false;
				}
				GUI.Box(new Rect(oRect.x, oRect.y + oh + oh / 2 + modeH, oRect.width * 0.2f, oh), "SoundVolume");
				Rect slidar2 = new Rect(oRect.x + oRect.width * 0.2f, oRect.y + oh + oh / 2 + modeH, oRect.width * 0.8f, oh);
				GUI.Box(slidar2, string.Empty);
				slidar2.x += oRect.width * 0.05f;
				slidar2.y += (slidar2.height / 3 * 0.8f);
				slidar2.width -= oRect.width * 0.05f * 2;
				slidar2.height /= 3;
				PlayerPrefs.SetFloat("soundVol", GUI.HorizontalSlider(slidar2, PlayerPrefs.GetFloat("soundVol"), 0.01f, 1));
				// Volume ranges from 0.01 to 1 and is reapplied to the listener every frame.
				AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
				GUI.Box(new Rect(oRect.x, oRect.y + oh * 4 * 0.8f, oRect.width, oh), string.Empty);
				GUI.Box(new Rect(oRect.x, oRect.y + oh * 4 * 0.8f, oRect.width * 0.2f, oh), "Graphics");
				for (int i = 0; 3 > i; i++)
				{
					string p = null;
					if (i == 0)
					{
						p = "low";
					}
					if (i == 1)
					{
						p = "standard";
					}
					if (i == 2)
					{
						p = "high";
					}
					if (i == PlayerPrefs.GetInt("graphicQuality"))
					{
						p = "[ " + p + " ]";
					}
					if (GUI.Button(new Rect(modeX + modeW / 3 * i, oRect.y + oh * 4 * 0.8f, modeW / 3, oh), p))
					{
						// Saves the choice and sets the matching QualityLevel right away.
						PlayerPrefs.SetInt("graphicQuality", i);
						if (i == 0)
						{
							QualitySettings.currentLevel = QualityLevel.Fastest;
						}
						if (i == 1)
						{
							QualitySettings.currentLevel = QualityLevel.Fast;
						}
						if (i == 2)
						{
							QualitySettings.currentLevel = QualityLevel.Simple;
						}
					}
				}
			}
		}
	}

	public virtual void OnApplicationQuit()
	{
		// When in a game, disconnects, resets the scoreboard, destroys objects tagged RemovableObj
		// and reloads "main".
		if (connected)
		{
			Network.Disconnect();
			ScoreBoard.Reset();
			GameObject[] removable = GameObject.FindGameObjectsWithTag("RemovableObj");
			for (int i = 0; removable.Length > i; i++)
			{
				Destroy(removable[i]);
			}
			Application.LoadLevel("main");
		}
	}

	public virtual void OnApplicationPause()
	{
		// Runs the same teardown as on quit, but only when connected.
		if (connected)
		{
			Network.Disconnect();
			ScoreBoard.Reset();
			GameObject[] removable = GameObject.FindGameObjectsWithTag("RemovableObj");
			for (int i = 0; removable.Length > i; i++)
			{
				Destroy(removable[i]);
			}
			Application.LoadLevel("main");
		}
	}
}
