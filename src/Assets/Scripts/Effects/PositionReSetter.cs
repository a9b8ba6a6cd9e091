/*
 * Every two seconds, forever, moves this object to x 9999 while keeping its y and z.
 */
using UnityEngine;
using System.Collections;

public class PositionReSetter : MonoBehaviour {
  IEnumerator Start () {
		Transform mtf = transform;
		while (true) {
			Vector3 pos = mtf.position;
			pos.x = 9999;
			mtf.position = pos;
			yield return new WaitForSeconds (2);
		}
	}
}
