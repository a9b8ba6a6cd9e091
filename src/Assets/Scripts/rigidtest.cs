/*
 * Pushes its rigidbody backward with one large force at start.
 */
using UnityEngine;

public class rigidtest : MonoBehaviour
{
	public void Start ()
	{
		rigidbody.AddForce(-transform.forward*5000);
	}

	public void Update ()
	{

	}
}
