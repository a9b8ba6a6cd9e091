using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {

  void Awake () {
    DontDestroyOnLoad (gameObject);
  }

  // Net.CreateServer: the host loads the level, and so does every peer that joins later
  void LoadLevelCaller (string level) {
    networkView.RPC ("LoadLevel", RPCMode.AllBuffered, level);
  }

  [RPC]
  IEnumerator LoadLevel (string level) {
    Application.LoadLevel (level);
    while (Application.isLoadingLevel) yield return null;
    GameObject[] gos = (GameObject[])FindObjectsOfType (typeof (GameObject));
    for (var i=0; i<gos.Length; i++) gos[i].SendMessage ("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
  }
}
