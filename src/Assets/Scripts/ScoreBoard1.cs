/*
 * Host-side list of player IDs, objects, kills and deaths, mirrored to clients. The RPC carries
 * only strings, so the host joins each list with commas and clients split and parse them back.
 * OnGUI lists the IDs, and str shows RPC!! for four seconds after each update.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

public class ScoreBoard1 : MonoBehaviour {
  public bool isHost;
  public Array playerIDs = new Array ();
  public Array playerObjs = new Array ();
  public Array kills = new Array ();
  public Array deaths = new Array ();
  public string str = "not Called"; //for debug
  public float timer;

  void Awake () {
    DontDestroyOnLoad (gameObject);
  }

  IEnumerator OnPlayerDisconnected (NetworkPlayer pl) {
    yield return new WaitForSeconds (0.5f);
    Remove ();
  }

  public void SyncScoreBoard () {
    var newPlayerIDs = new string[playerIDs.length];
    for (var i=0; i<playerIDs.length; i++) newPlayerIDs [i] = (string)playerIDs [i];
    var newKills = new string[kills.length];
    // Kills and deaths hold boxed ints and are turned to text before joining: IDs a and b with
    // kills 2 and 0 send "a,b" and "2,0".
    for (var i=0; i<newKills.Length; i++) newKills [i] = kills [i].ToString ();
    var newDeaths = new string[deaths.length];
    for (var i=0; i<newDeaths.Length; i++) newDeaths [i] = deaths [i].ToString ();
    MonoBehaviour.print (newPlayerIDs.Length);
    // an RPC takes no arrays: each list goes comma-separated
    networkView.RPC ("SendScoreBoard", RPCMode.Others, string.Join (",", newPlayerIDs), string.Join (",", newKills), string.Join (",", newDeaths));
  }

  public void Add (GameObject newPlayer) {
    if (!isHost) return;
    playerObjs.Push (newPlayer);
    playerIDs.Push ((newPlayer.networkView.viewID).ToString ());
    kills.push (0);
    deaths.push (0);
    SyncScoreBoard ();
  }

  public void Remove () {
    if (!isHost) return;
    for (var i=0; i<playerObjs.length; i++) {
      // Slots are kept so indices stay aligned; a freed slot points at this object and its ID
      // reads Disconnected.
      if ((GameObject)playerObjs[i]==null) {
        playerObjs[i]=gameObject;
        playerIDs[i]="Disconnected";
      }
    }
    SyncScoreBoard ();
  }

  public void Reset () {
    playerIDs.Clear ();
    playerObjs.Clear ();
    kills.Clear ();
    deaths.Clear ();
  }

  public void OnGUI () {
    for (var i=0; i<playerIDs.length; i++) GUI.Label (new Rect (100, 10*i, 100, 100), playerIDs[i].ToString ());
    GUI.Label (new Rect (100, 100, 100, 100), str);
  }

  [RPC]
  void SendScoreBoard (string playerIDList, string killList, string deathList) {
    // Split undoes the host's Join, and int.Parse then needs every kill and death field to be a
    // whole number.
    var newPlayerIDs = playerIDList.Split (',');
    var newKills = killList.Split (',');
    var newDeaths = deathList.Split (',');
    MonoBehaviour.print ("RPC!!");
    MonoBehaviour.print (newPlayerIDs.Length);
    MonoBehaviour.print (newPlayerIDs[0]);
    str = "RPC!!";
    // The debug label stays at RPC!! until Update counts this timer below zero.
    timer = 4;
    if (playerIDs.length>0) MonoBehaviour.print (playerIDs[0]);
    // The client's lists are replaced wholesale by the host's copy.
    playerIDs.Clear ();
    for (var i=0; i<newPlayerIDs.Length; i++) {
      playerIDs.Push(newPlayerIDs[i]);
      print ("q");
    }
    kills.Clear ();
    for (var i=0; i<newKills.Length; i++) kills.Push(int.Parse (newKills[i]));
    deaths.Clear ();
    for (var i=0; i<newDeaths.Length; i++) deaths.Push(int.Parse (newDeaths[i]));
  }

  void Update () {
    timer -= Time.deltaTime;
    if (timer<0) str = "not Called";
  }
}
