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
    var newKills = new int[kills.length];
    for (var i=0; i<newKills.Length; i++) newKills [i] = (int)kills [i];
    var newDeaths = new int[deaths.length];
    for (var i=0; i<newDeaths.Length; i++) newDeaths [i] = (int)deaths [i];
    MonoBehaviour.print (newPlayerIDs.Length);
    networkView.RPC ("SendScoreBoard", RPCMode.Others, newPlayerIDs, newKills, newDeaths);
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
  void SendScoreBoard (string[] newPlayerIDs, int[] newKills, int[] newDeaths) {
    MonoBehaviour.print ("RPC!!");
    MonoBehaviour.print (newPlayerIDs.Length);
    MonoBehaviour.print (newPlayerIDs[0]);
    str = "RPC!!";
    timer = 4;
    MonoBehaviour.print (playerIDs[0]);
    playerIDs.Clear ();
    for (var i=0; i<newPlayerIDs.Length; i++) {
      playerIDs.Push(newPlayerIDs[i]);
      print ("q");
    }
    kills.Clear ();
    for (var i=0; i<newKills.Length; i++) kills.Push(newKills[i]);
    deaths.Clear ();
    for (var i=0; i<newDeaths.Length; i++) deaths.Push(newDeaths[i]);
  }

  void Update () {
    timer -= Time.deltaTime;
    if (timer<0) str = "not Called";
  }
}
