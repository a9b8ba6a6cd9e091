/*
 * AI fighter for two tag teams, "A" and every other tag. Start caches components, registers with
 * the scoreboard and starts SetDestination, which re-picks the destination every posSetInterval
 * seconds. Meanwhile Update walks toward it, turns toward a visible enemy and shoots on a timer. A
 * hit is a SendMessage of ApplyDamage with a four-float array, which the victim reads to score the
 * kill, drop a ragdoll and respawn.
 */
using UnityEngine;
using System.Collections;

public class Bot : MonoBehaviour
{
	/// <summary>
	/// Drives both the delay between shots (1.5 − 0.15 × skill seconds) and the hit chance (skill
	/// in 10), so 3 gives 1.05 s and 30%.
	/// </summary>
	public int skill = 3;
	public float posSetInterval = 1;
	public int myIndex;

	public float health = 100;
	public float spd = 4;
	public float dmg = 20;
	public float eyeHeight = 1.6f;
	public float turnSpd = 8;
	public GameObject ragDoll;
	public Material teamMatA;
	public Material teamMatB;

	public string enemTag;
	public Vector3 destination;
	public GameObject enemy;

	private Transform tf;
	private CharacterController ctrl;
	private ScoreBoard_single scoreBoard;
	private Transform firePos;
	private GameObject[] spawners;
	private float aimTime;

	public void SetMyIndex(int ind)
	{
		myIndex = ind;
	}

	public void Start()
	{
		tf = transform;
		ctrl = (CharacterController)GetComponent(typeof(CharacterController));
		enemTag = "A";
		if (tag == "A") enemTag = "B";
		firePos = GameObject.Find("FirePosA").transform;
		spawners = GameObject.FindGameObjectsWithTag("Spawner" + tag);
		scoreBoard = (ScoreBoard_single)GameObject.Find("ScoreBoardObj").GetComponent("ScoreBoard_single");
		scoreBoard.Add(gameObject);
		destination = tf.position;
		StartCoroutine(SetDestination());
	}

	// Every posSetInterval seconds: the nearest enemy, or where the player last fired for team B.
	public IEnumerator SetDestination()
	{
		while (true)
		{
			float nearest = Mathf.Infinity;
			foreach (GameObject e in GameObject.FindGameObjectsWithTag(enemTag))
			{
				float dist = Vector3.Distance(e.transform.position, tf.position);
				if (dist < nearest)
				{
					nearest = dist;
					destination = e.transform.position;
				}
			}
			// For bots fighting team "A", firePos overrides the nearest enemy whenever its x is
			// not 9999.
			if (enemTag == "A" && firePos.position.x != 9999) destination = firePos.position;
			yield return new WaitForSeconds(posSetInterval);
		}
	}

	public void Update()
	{
		Vector3 eye = tf.position + Vector3.up*eyeHeight;
		float nearest = Mathf.Infinity;
		RaycastHit hit;
		enemy = null;
		foreach (GameObject e in GameObject.FindGameObjectsWithTag(enemTag))
		{
			Vector3 dir = e.transform.position + Vector3.up - eye;
			// The ray starts at eye height, aims one unit above the enemy's origin and reaches one
			// unit past it. An enemy counts as seen only if its own collider is the first thing
			// hit.
			if (dir.magnitude < nearest && Physics.Raycast(eye, dir, out hit, dir.magnitude+1) && hit.collider.gameObject == e)
			{
				nearest = dir.magnitude;
				enemy = e;
			}
		}
		
		Vector3 move = destination - tf.position;
		move.y = 0;
		if (move.magnitude > 2) ctrl.Move(move.normalized*spd*Time.deltaTime);
		Vector3 look = move;
		if (enemy) look = enemy.transform.position - tf.position;
		// Atan2(x, z) gives a yaw of 0 for +z and 90 for +x; LerpAngle moves a turnSpd × deltaTime
		// share of the way, the short way round.
		float ang = Mathf.LerpAngle(tf.eulerAngles.y, Mathf.Atan2(look.x, look.z)*Mathf.Rad2Deg, Time.deltaTime*turnSpd);
		tf.eulerAngles = new Vector3(0, ang, 0);
		
		if (!enemy)
		{
			aimTime = 0;
			return;
		}
		aimTime += Time.deltaTime;
		if (aimTime < 1.5f - skill*0.15f) return;
		aimTime = 0;
		// Random.Range with ints yields 0 to 9, so a shot lands only when that value is below
		// skill. The array is damage, shooter index, shooter x and shooter z, the layout
		// ApplyDamage reads.
		if (Random.Range(0, 10) < skill) enemy.SendMessage("ApplyDamage", new float[] {dmg, myIndex, tf.position.x, tf.position.z});
	}

	public void ApplyDamage(float[] dmgInf)
	{
		health -= dmgInf[0];
		if (health > 0) return;
		
		int killer = (int)dmgInf[1];
		string killName = "bot" + killer;
		GameObject doll = (GameObject)Instantiate(ragDoll, tf.position, tf.rotation);
		// The push points away from the shooter in the horizontal plane and is capped at 6 before
		// ×100, so its size is at most 600.
		doll.rigidbody.AddForce(Vector3.ClampMagnitude(tf.position - new Vector3(dmgInf[2], tf.position.y, dmgInf[3]), 6)*100);
		if (tag == "A")
		{
			scoreBoard.AddScore(killer, myIndex, 0);
			scoreBoard.PopUpKillLog(killName, "bot" + myIndex, false);
			doll.SendMessage("TeamA", teamMatA);
		}
		else
		{
			if (killer == 0) killName = "Player";
			scoreBoard.AddScore(killer, myIndex, 1);
			scoreBoard.PopUpKillLog(killName, "bot" + myIndex, true);
			doll.SendMessage("TeamB", teamMatB);
		}
		tf.position = spawners[Random.Range(0, spawners.Length)].transform.position;
		health = 100;
	}
}
