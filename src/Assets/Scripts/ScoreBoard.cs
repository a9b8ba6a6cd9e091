/*
 * Keeps a team scoreboard for a networked match on the host and mirrors it to clients as text over
 * RPCs. The host fills parallel lists in Add, marks leavers in Remove and counts frags in
 * AddScore. Each of these rebuilds per-team strings in SyncScoreBoard and sends them to the other
 * peers. When a team reaches killLimit, AddScore calls GameEnd on every peer, which banks the
 * player's stats and slides the end screen into place. OnGUI draws the end screen, or the in-game
 * board while Tab is held or showSb is set.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

public class ScoreBoard : MonoBehaviour {
  public GUISkin guiSkin;
  public bool isHost;
  public int killLimit = 15;
  public string myID;
  public int privateKills;
  public int privateDeaths; 
  /// <summary>
  /// Horizontal offsets of the end screen's main panels and side panel; GameEnd eases them toward
  /// their targets and PopUpKillLog puts them back at 0 and the screen width.
  /// </summary>
  public float guiPos;
  public float guiPos2;
  public bool isEnd;
  public string winnerTeam;
  public bool myTeamIsA;
  /// <summary>
  /// Parallel lists: index i in each of them describes the same player, so Add appends to all of
  /// them together and Remove marks a slot instead of deleting it.
  /// </summary>
  public Array playerIDs = new Array ();
  public Array playerTeams = new Array ();
  public Array playerNames = new Array ();
  public Array playerObjs = new Array ();
  public Array kills = new Array ();
  public Array deaths = new Array ();
  public string scrStrA;
  public string scrStrB;
  public string teamStrA;
  public string teamStrB;
  float w;
  float h;
  public bool showSb;
  /// <summary>
  /// Seconds the kill log stays still before Update starts scrolling it.
  /// </summary>
  public float stpTime;
  public Font killLogFont;
  public GameObject killLogObj;
  public GUIText killLog;

  void Awake () {
    DontDestroyOnLoad (gameObject);
    // Screen size is read only once, here; all layout uses these cached values, and guiPos2 starts
    // at the right edge of the screen.
    w = guiPos2 = Screen.width;
    h = Screen.height;
  }
	
  IEnumerator OnPlayerDisconnected (NetworkPlayer pl) {
    // Remove finds leavers only by a null entry in playerObjs, so the half-second wait gives the
    // departed player's objects time to be destroyed first.
    yield return new WaitForSeconds (0.5f);
    Remove ();
  }

  public IEnumerator SyncScoreBoard () {
    while (playerNames.length==0) yield return null;
    scrStrA=scrStrB=string.Empty;
    // Rows marked Disconnected are skipped; every other row goes to team A's text when its team is
    // "A" and to B's otherwise.
    for (var i=0; i<playerIDs.length; i++) {
      if (!Equals(playerIDs[i], "Disconnected")) {
        // A row reads name, kills and deaths, e.g. "Bob : 3 / 1" and a newline for 3 kills and 1
        // death.
        if (Equals(playerTeams[i], "A")) scrStrA+=playerNames[i]+" : "+kills[i]+" / "+deaths[i]+"\n";
        else scrStrB+=playerNames[i]+" : "+kills[i]+" / "+deaths[i]+"\n";
      }
    }
    // Goes only to the others; the host keeps its own copy in scrStrA and scrStrB.
    networkView.RPC ("SendScoreBoard", RPCMode.Others, scrStrA,scrStrB);
  }

  public void Add (GameObject newPlayer) {
    if (!isHost) return;
    // Late joiners to a finished match learn the result: the host's Victory on team A gives true
    // (A won), and its Victory on team B gives false.
    if (isEnd) networkView.RPC ("GameEnd", newPlayer.networkView.owner, (winnerTeam=="Victory !")==myTeamIsA);
    playerObjs.Push (newPlayer);
    var gosA = GameObject.FindGameObjectsWithTag ("A");
    var gosB = GameObject.FindGameObjectsWithTag ("B");
    // Ties go to A: 2 A against 2 B puts the newcomer on A, 3 A against 2 B puts it on B.
    if (gosA.Length<=gosB.Length) newPlayer.tag = "A";
    else newPlayer.tag = "B";
    playerTeams.Push (newPlayer.tag);
    for (var i=0; i<playerObjs.length; i++) {
      GameObject tgGo = (GameObject)playerObjs[i];
      tgGo.SendMessage("SetMyTeam","null");
    }
    // This view ID string is the key AddScore matches the death and kill IDs against.
    playerIDs.Push ((newPlayer.networkView.viewID).ToString ());
    playerNames.Push (newPlayer.name);
    kills.push (0);
    deaths.push (0);
    StartCoroutine(SyncScoreBoard());
  }

  public void Remove () {
    if (!isHost) return;
    for (var i=0; i<playerObjs.length; i++) {
      // A freed slot points at this board's object, so it is not null on later passes, and its ID
      // becomes Disconnected so SyncScoreBoard leaves it out of the text.
      if ((GameObject)playerObjs[i]==null) {
        playerObjs[i]=gameObject;
        playerIDs[i]="Disconnected";
      }
    }
    StartCoroutine(SyncScoreBoard());
  }

  public void AddScore (string death, string kill) {
    if (!isHost) return;
    // Clients get the raw IDs so each can update its own private counters.
    networkView.RPC ("SyncPrivateScore", RPCMode.Others, death, kill);
    var killerIsTeamA = false;
    string tgDeathname = null;
    string tgKilname = null;
    // One pass finds both victim and killer; an ID that is both gains a kill and a death, and an
    // unlisted ID leaves its name null.
    for (var i=0; i<playerIDs.length; i++) {
      if (Equals(playerIDs[i], death)) {
        int tgDeath = (int)deaths[i];
        deaths[i] = tgDeath+1;
        tgDeathname = (string)playerNames[i];
      }
      if (Equals(playerIDs[i], kill)) {
        int tgKills = (int)kills[i];
        kills[i] = tgKills+1;
        tgKilname = (string)playerNames[i];
        if (Equals(playerTeams[i], "A")) killerIsTeamA = true;
      }
    }
    var scoreA = 0;
    var scoreB = 0;
    // Team totals include kills of disconnected players; with killLimit 15, A rows of 9 and 6 end
    // the match.
    for (var i=0; i<playerTeams.length; i++) {
      int tgKill2 = (int)kills[i];
      if (Equals(playerTeams[i], "A")) scoreA+=tgKill2;
      else scoreB+=tgKill2;
    }
    // isEnd stops a second GameEnd; RPCMode.All runs it on the host too, which sets isEnd there.
    if (!isEnd && scoreA>=killLimit) {
      print ("A team win");
      networkView.RPC ("GameEnd", RPCMode.All,true);
    } else if (!isEnd && scoreB>=killLimit) {
      print ("B team win");
      networkView.RPC ("GameEnd", RPCMode.All,false);
    }
    StartCoroutine(SyncScoreBoard());
    networkView.RPC ("PopUpKillLog", RPCMode.Others, tgKilname, tgDeathname, killerIsTeamA);
  }

  [RPC]
  IEnumerator GameEnd (bool winA) {
    foreach (Player playerScr in FindObjectsOfType (typeof (Player))) {
      playerScr.enableBtns = false;
      playerScr.showMenu = false;
    }
    isEnd = true;
    PlayerPrefs.SetInt ("privateKills", PlayerPrefs.GetInt ("privateKills")+privateKills);
    PlayerPrefs.SetInt("privateDeaths", PlayerPrefs.GetInt ("privateDeaths")+privateDeaths);
    privateKills = 0;
    privateDeaths = 0;
    // The result is relative to the local team: if winA matches myTeamIsA it is Victory and won
    // grows; otherwise it is Defeat and lost grows.
    if (winA) {
      if (myTeamIsA) {
        winnerTeam = "Victory !";
        PlayerPrefs.SetInt("won", PlayerPrefs.GetInt ("won")+1);
      } 
      else {
        winnerTeam = "Defeat !";
        PlayerPrefs.SetInt("lost", PlayerPrefs.GetInt ("lost")+1);
      }
    }
    else {
      if (myTeamIsA) {
        winnerTeam = "Defeat !";
        PlayerPrefs.SetInt("lost", PlayerPrefs.GetInt ("lost")+1);
      }
      else {
        winnerTeam = "Victory !";
        PlayerPrefs.SetInt("won", PlayerPrefs.GetInt ("won")+1);
      }
    }
    yield return new WaitForSeconds(5);
    // After five seconds the panels ease toward these targets, closing a share of the gap of four
    // times the frame time each frame; with w 800, h 600, tgVal is 30-90=-60 and tgVal2 is
    // 60+800-160-20=680.
    var tgVal = h*0.05f-(w*0.1f+w*0.1f*0.25f/2);
    var tgVal2 = h*0.05f*2+w-w*0.1f*2-w*0.1f*0.25f;
    while (tgVal!=guiPos) {
      guiPos = Mathf.Lerp(guiPos,tgVal,Time.deltaTime*4);
      guiPos2 = Mathf.Lerp(guiPos2,tgVal2,Time.deltaTime*4);
      yield return null;
    }
  }

  /// <summary>
  /// Clears every list and the end state, readying the board for a new match; OnGUI calls it after
  /// Disconnect.
  /// </summary>
  public void Reset () {
    playerIDs.Clear ();
    playerTeams.Clear ();
    playerNames.Clear ();
    playerObjs.Clear ();
    kills.Clear ();
    deaths.Clear ();
    isEnd = false;
    winnerTeam = scrStrA = scrStrB = string.Empty;
  }

  public void OnGUI () {
    // Draws nothing unless the match has ended, Tab is held or showSb is set.
    if (!isEnd && !Input.GetKey("tab") && !showSb) return;
    GUI.skin = guiSkin;
    // Text scales with the cached width: w 800 gives 26-pixel text.
    GUI.skin.box.fontSize = GUI.skin.label.fontSize = GUI.skin.button.fontSize = (int)(w/30);
    var sidePadding = w*0.1f;
    if (isEnd) {
      // The end screen takes over, so the forced in-game board is turned off.
      showSb = false;
      GUI.skin.box.alignment = TextAnchor.MiddleCenter;
      // Each main panel is the width minus twice sidePadding and a quarter of it, shifted right by
      // an eighth of sidePadding; guiPos moves them all together.
      GUI.Box(new Rect(guiPos+sidePadding+sidePadding*0.25f/2,h*0.05f+h*0.25f,w-sidePadding*2-sidePadding*0.25f,h*0.1f), string.Empty);
      GUI.Box(new Rect(guiPos+sidePadding+sidePadding*0.25f/2,h*0.05f+h*0.35f,w-sidePadding*2-sidePadding*0.25f,h*0.8f-h*0.25f), string.Empty);
      GUI.Box(new Rect(guiPos+sidePadding+sidePadding*0.25f/2,h*0.05f,w-sidePadding*2-sidePadding*0.25f,h*0.25f), string.Empty);
      GUI.skin.box.fontSize = (int)(w/16);
      // The result line uses a larger font, then the size goes back to w/30.
      GUI.Box(new Rect(guiPos+sidePadding+sidePadding*0.25f+sidePadding*0.25f/2,h*0.05f,w-sidePadding*2-sidePadding*0.25f-sidePadding*0.5f,h*0.25f), winnerTeam);
      GUI.skin.box.fontSize = (int)(w/30);

      GUI.skin.box.alignment = TextAnchor.UpperRight;
      GUI.Box(new Rect(guiPos+sidePadding*1.25f+sidePadding*0.25f/2,h*0.05f+h*0.25f,w*0.4f-w*0.05f,h*0.1f), teamStrA);
      GUI.Box(new Rect(guiPos+w*0.1f+w*0.4f+w*0.025f-sidePadding*0.25f/2,h*0.05f+h*0.25f,w*0.4f-w*0.05f,h*0.1f), teamStrB);

      GUI.skin.box.alignment = TextAnchor.UpperRight;
      GUI.Box(new Rect(guiPos+sidePadding*1.25f+sidePadding*0.25f/2,h*0.15f+h*0.25f,w*0.4f-w*0.05f,h*0.8f-h*0.25f), scrStrA);
      GUI.Box(new Rect(guiPos+w*0.1f+w*0.4f+w*0.025f-sidePadding*0.25f/2,h*0.15f+h*0.25f,w*0.4f-w*0.05f,h*0.8f-h*0.25f), scrStrB);
      
      // The side panel fills what is left right of tgVal2 less an h*0.05 margin: 800-680-30=90 for
      // w 800 and h 600.
      var btnWH = w-(h*0.05f*2+w-w*0.1f*2-w*0.1f*0.25f)-h*0.05f;
      GUI.Box(new Rect(guiPos2,h*0.05f,btnWH,h*0.9f), string.Empty);
      GUI.skin.box.alignment = TextAnchor.MiddleCenter;
      GUI.skin.box.fontSize = (int)(w/40);
      GUI.Box(new Rect(guiPos2,h*0.05f,btnWH,btnWH*0.4f), string.Empty);
      GUI.skin.box.fontSize = (int)(w/30);
      if (GUI.Button(new Rect(guiPos2,h*0.05f+h*0.9f-btnWH*0.5f,btnWH,btnWH*0.5f),"Disconnect")) {
        Network.Disconnect ();
        Reset ();
      }
    } else if (Input.GetKey ("tab") || showSb) {
      // Label list of team, name and ID for every row, at x 100 and 20 pixels apart.
      for (var i=0; i<playerIDs.length; i++) GUI.Label (new Rect (100, 20*i, 1000, 100), playerTeams[i]+" : "+playerNames[i]+" : "+playerIDs[i]);
      // Same panel geometry as the end screen, but with no guiPos offset and the team headers at
      // the top.
      GUI.Box (new Rect (sidePadding+sidePadding*0.25f/2,h*0.05f,w-sidePadding*2-sidePadding*0.25f,h*0.9f), string.Empty);
      GUI.Box (new Rect (sidePadding+sidePadding*0.25f/2,h*0.05f,w-sidePadding*2-sidePadding*0.25f,h*0.1f), string.Empty);
      GUI.Box (new Rect (sidePadding+sidePadding*0.25f/2,h*0.05f+h*0.1f,w-sidePadding*2-sidePadding*0.25f,h*0.8f), string.Empty);
      GUI.skin.box.alignment = TextAnchor.MiddleCenter;
      GUI.Box (new Rect (sidePadding*1.25f+sidePadding*0.25f/2,h*0.05f,w*0.4f-w*0.05f,h*0.1f), teamStrA);
      GUI.Box (new Rect (w*0.1f+w*0.4f+w*0.025f-sidePadding*0.25f/2,h*0.05f,w*0.4f-w*0.05f,h*0.1f), teamStrB);
      GUI.skin.box.alignment = TextAnchor.UpperRight;
      GUI.Box (new Rect (sidePadding*1.25f+sidePadding*0.25f/2,h*0.15f,w*0.4f-w*0.05f,h*0.8f), scrStrA);
      GUI.Box (new Rect (w*0.1f+w*0.4f+w*0.025f-sidePadding*0.25f/2,h*0.15f,w*0.4f-w*0.05f,h*0.8f), scrStrB);
      
    }
  }

  [RPC]
  void SendScoreBoard (string newScrStrA, string newScrStrB) {
    MonoBehaviour.print ("sync score board");
    // Clients replace only the display strings built by the host's SyncScoreBoard.
    scrStrA = newScrStrA;
    scrStrB = newScrStrB;
  }

  [RPC]
  void SyncPrivateScore (string death, string kill) {
    // Both checks run, so a kill and a death by the same ID count both when it is myID.
    if (myID==kill) privateKills++;
    if (myID==death) privateDeaths++;
  }

  void Update () {
    // Once the kill log exists, it waits stpTime seconds, then rises 90 pixels per second.
    if (killLogObj) {
      stpTime-=Time.deltaTime;
      if (stpTime<0) {
        Vector2 offset = killLog.pixelOffset;
        offset.y += Time.deltaTime*90;
        killLog.pixelOffset = offset;
      }
    }
  }
  
  [RPC]
  void PopUpKillLog (string killName, string deathName, bool teamA) {
    // The log object is built on the first kill and reused afterwards.
    if (!killLogObj) {
      killLogObj = new GameObject("KillLog");
      killLog = (GUIText)killLogObj.AddComponent(typeof(GUIText));
      killLog.font = killLogFont;
      killLog = killLogObj.guiText;
      killLog.anchor = TextAnchor.UpperCenter;
      killLog.fontSize = (int)(w/35);
    }
    // The colour follows the killer's team: blue for A, orange for B.
    if (teamA) killLog.font.material.color = new Color(0,150f/255f,1);
    else killLog.font.material.color = new Color(1,150f/255f,0);
    killLog.text = killName+" Killed "+deathName;
    // Each kill restarts the log at the top centre with a three-second pause and puts the
    // end-screen panels back at their start positions.
    killLog.pixelOffset = new Vector2(w/2,h);
    stpTime = 3;
    guiPos = 0;
    guiPos2 = w;
  }
}
