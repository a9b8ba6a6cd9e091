using UnityEngine;
using System.Collections;

public class Bot : MonoBehaviour
{
	public int skill = 3;
	public float posSetInterval = 1;
	public int myIndex;

	public void SetMyIndex(int ind)
	{
		myIndex = ind;
	}

	public void ApplyDamage(float[] dmgInf)
	{
	}
}
