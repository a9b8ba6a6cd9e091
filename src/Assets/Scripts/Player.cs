/*
 * Drives one player in a networked shooter; which copy runs which half depends on the network
 * view. On the copy that owns the network view, Update turns mouse or touch input into look
 * angles, CharacterController movement, raycast shots, and first-person recoil, sway, bobbing and
 * aiming. On every other copy, Update eases position, yaw, pitch and a third-person run animation
 * toward values that OnSerializeNetworkView receives. Start picks the role, builds the touch HUD,
 * and after two delays sets teams and calls Respawn. The coroutines Ads, Reload and ChangeGun
 * share the isAiming, isReloading, isChanging and canFire flags, and all per-weapon arrays are
 * indexed by @using. Effects on other copies travel through RPC methods that look up a network
 * view and SendMessage to ApplyDamage, FireSfx, SetMyName, SetMyTeam or NetChangeGun.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Player : MonoBehaviour
{
	public GUISkin guiSkin;
	public GameObject marker;
	public bool netIsMine;
	/// <summary>
	/// Smoothing rate for remote copies: each frame they move dTime * netSmtVal of the way toward
	/// the received pose. At 60 fps with the default 7, that is about 0.117 of the gap per frame.
	/// </summary>
	public float netSmtVal = 7;
	public int currentHealth = 100;
	public int lookInputMode;
	public float sensitivity = 50;
	public float normalizedDeltaTime;
	public GameObject bld;
	public GameObject ragDoll;
	public GameObject bodyMeshFp;
	public GameObject bodyMeshTp;
	public Texture2D texB;
	public Transform camAxis0;
	public Transform armAxis0;
	public Transform armAxis1;
	public Transform armAxis2;
	public Transform flashPar;
	public Transform[] flash;
	public GameObject[] guns;
	public Transform[] flashPos;
	public Vector2[] flashSize;
	public Transform[] bolt;
	public float[] boltPos;
	public float[] relTime;
	public bool[] isHG;
	public AudioClip[] fireSfx;
	public float[] sfxVol;
	public int[] magCap;
	public int[] mag;
	public int[] amo;
	public float[] fireRate;
	public float[] rec;
	public Vector2[] acu;
	public float[] dmgs;
	public Vector3[] adsPos;
	public Vector3[] tpGunsPos;
	public float[] tpGunsScl;
	private float recAng;
	/// <summary>
	/// Index into Net.wepSlot. ChangeGun wraps it within 0..2, so three slots are assumed.
	/// </summary>
	public int slot;
	/// <summary>
	/// Index of the active weapon into guns and every per-weapon array. It is taken from
	/// Net.wepSlot[slot].
	/// </summary>
	public int @using;
	public bool isChanging;
	public bool isReloading;
	public bool isAiming;
	public GameObject cam;
	public Transform camTf;
	public Camera lvlCam;
	public Camera gunCam;
	public GameObject fp;
	public GameObject tp;
	public GameObject rtcl;
	public GameObject joy;
	public GameObject joyBase;
	public float smtVal = 20;
	/// <summary>
	/// Look delta smoothed over frames. It feeds only the arm sway in Update, never the camera
	/// itself.
	/// </summary>
	private Vector2 smtDeltaPos;
	private GUITexture joyGUI;
	private GUITexture joyBaseGUI;
	private Joystick stick;
	public GameObject fireBtn;
	private GUITexture fBtn;
	private bool fireGun;
	private float fireTimer;
	public GameObject adsBtn;
	private GUITexture adsBtnTex;
	public GameObject ammoBg;
	private GUITexture ammoBtn;
	/// <summary>
	/// Touch areas carved out of the ammo panel: cPrev and cNext switch weapons and reload starts a
	/// reload. Update tests touches against them directly with Contains.
	/// </summary>
	private Rect cPrev;
	private Rect cNext;
	private Rect reload;
	public GameObject hpBg;
	public GameObject pauseBtn;
	private GUITexture pauseBtnTex;
	public GameObject sbBtn;
	private GUITexture sbBtnTex;
	public GUITexture scrVig;
	public bool showMenu;
	public bool enableBtns = true;
	private Vector3 moveDirection;
	/// <summary>
	/// Phase of the vertical weapon bob in radians, wrapped into 0..2π. timer2 below is the
	/// half-speed phase that drives sideBob.
	/// </summary>
	private float timer;
	public float bobbingSpeed = 0.18f;
	public float bobbingAmount = 0.2f;
	public float midpoint = 2;
	public float horizontal;
	public float vertical;
	private float timer2;
	public float sideBob;
	private Transform tf;
	private float w;
	private float h;
	public float spd = 10;
	public float grv = -6;
	public float dmg = 11;
	/// <summary>
	/// Time.time before which the next shot may not fire.
	/// </summary>
	private float nextFire;
	private CharacterController ctrl;
	private GUIText healthTxt;
	private GUIText ammoTxt;
	private ScoreBoard ScoreBoard;
	public bool loadedLevel;
	/// <summary>
	/// Cleared on Android in Start. That switches Update from mouse input to the touch-input
	/// branch.
	/// </summary>
	private bool isPC = true;
	public Transform tpFlash;
	/// <summary>
	/// truePos, trueAng, trueCamAng and move are written only by the reading side of
	/// OnSerializeNetworkView. Remote copies smooth toward them in Update.
	/// </summary>
	public Vector3 truePos;
	public float trueAng;
	public float trueCamAng;
	public Vector2 move;
	public Transform body;
	public Transform spin;
	public Transform[] legs;
	/// <summary>
	/// Rest pitch of each leg, captured in Start on remote copies. Update eases the legs back to it
	/// when the player stands still.
	/// </summary>
	public float[] legsAng;
	public Transform rA;
	public Transform rF;
	/// <summary>
	/// Virtual joystick output, read each frame. It is added to keyboard movement and is also sent
	/// to other copies as movement input.
	/// </summary>
	public Vector2 jSPos;
	/// <summary>
	/// Target pitch (toAngX) and yaw (toAngY) in degrees, built up from look input. Pitch is
	/// clamped to ±80 before use; yaw is never wrapped.
	/// </summary>
	public float toAngX;
	public float toAngY;
	public string enemTag;
	/// <summary>
	/// Touch look mode 0: leap2Pos follows the finger and leapPos chases it, so the gap between
	/// them sets the look speed.
	/// </summary>
	public Vector2 leapPos;
	public Vector2 leap2Pos;
	public float dTime;
	/// <summary>
	/// Touch look mode 2: the point where the look touch began. The finger's offset from it acts as
	/// a stick deflection.
	/// </summary>
	public Vector2 bgnPos;
	/// <summary>
	/// Loop-exit flag for Ads. Setting it to true makes any running Ads loop stop on its next
	/// frame.
	/// </summary>
	public bool doneAim;
	/// <summary>
	/// Cleared while Reload or ChangeGun runs so that neither can start during the other. Update's
	/// firing check uses isReloading and isChanging instead.
	/// </summary>
	public bool canFire = true;
	public virtual void Awake()
	{
		// Keeps the player alive across level loads. The removableObj parent made in Start is kept
		// the same way.
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}
	public virtual IEnumerator Start()
	{
		if (networkView.isMine)
		{
			netIsMine = true;
		}
		else
		{
			netIsMine = false;
		}
		// Any platform other than Android is treated as PC, with mouse and keyboard.
		if (Application.platform == RuntimePlatform.Android)
		{
			isPC = false;
		}
		// Requires an object named ScoreBoardObj in the scene; every copy registers itself with
		// its ScoreBoard.
		GameObject scoreBoardObj = GameObject.Find("ScoreBoardObj");
		ScoreBoard = (ScoreBoard)scoreBoardObj.GetComponent("ScoreBoard");
		// The view id is captured here because the name and weapon RPCs after the yields use it to
		// address this player.
		NetworkViewID viewID = networkView.viewID;
		ScoreBoard.Add(gameObject);
		tf = transform;
		// Parks the player far below the level until Respawn moves it to a spawner at the end of
		// Start.
		Vector3 position = tf.position;
		position.y = -99;
		tf.position = position;
		// Screen size is read once. All HUD rects below, the touch tests in Update and the pause
		// menu layout use these cached values.
		w = Screen.width;
		h = Screen.height;
		// A persistent container tagged RemovableObj. The player, the reticle and the HUD objects
		// are parented under it.
		GameObject removableObj = new GameObject("removableObj");
		removableObj.tag = "RemovableObj";
		UnityEngine.Object.DontDestroyOnLoad(removableObj);
		tf.parent = removableObj.transform;
		if (netIsMine)
		{
			// On first run a sensitivity of 10 is stored and then read back, so PlayerPrefs and
			// the field agree from the start.
			if (PlayerPrefs.HasKey("aimSensi"))
			{
				sensitivity = PlayerPrefs.GetFloat("aimSensi");
			}
			else
			{
				PlayerPrefs.SetFloat("aimSensi", 10);
				sensitivity = PlayerPrefs.GetFloat("aimSensi");
			}
			if (PlayerPrefs.HasKey("soundVol"))
			{
				AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
			}
			else
			{
				PlayerPrefs.SetFloat("soundVol", 0.5f);
				AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
			}
			// GetInt returns 0 for a missing key, so look mode 0 is the default. Stored values
			// above 2 are reset to 0.
			if (PlayerPrefs.GetInt("aimMode") > 2)
			{
				PlayerPrefs.SetInt("aimMode", 0);
			}
			lookInputMode = PlayerPrefs.GetInt("aimMode");
			cam.active = true;
			cam.tag = "PlayerCam";
			fp.active = true;
			// The owning copy keeps only the first-person rig.
			UnityEngine.Object.Destroy(tp);
			// With dir 0, slot stays where it is, so this selects the gun in Net.wepSlot[slot] and
			// plays the raise animation. Everything up to the first yield below runs before the
			// first Update, so stick, ctrl and the HUD textures exist before Update reads them.
			StartCoroutine_Auto(ChangeGun(0));
			for (int i = 0; i < guns.Length; i++)
			{
				guns[i].transform.parent = armAxis2;
			}
			rtcl.transform.parent = removableObj.transform;
			rtcl.transform.position = Vector3.zero;
			// Centered square reticle w/20 wide. At 1280x720 it is 64 px square at (608, 328).
			rtcl.guiTexture.pixelInset = new Rect(w / 2 - w / 20 / 2, h / 2 - w / 20 / 2, w / 20, w / 20);
			UnityEngine.Object.DontDestroyOnLoad(rtcl);
			ctrl = (CharacterController)GetComponent(typeof(CharacterController));
			GameObject joyBaseObj = (GameObject)UnityEngine.Object.Instantiate(joyBase);
			joyBaseObj.transform.parent = removableObj.transform;
			joyBaseGUI = joyBaseObj.guiTexture;
			// Resting place of the joystick base: w*0.1 from the bottom-left corner, w*0.125
			// across. A touch that begins in the left half of the screen moves it (see Update).
			joyBaseGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
			GameObject fireBtnObj = (GameObject)UnityEngine.Object.Instantiate(fireBtn);
			UnityEngine.Object.DontDestroyOnLoad(fireBtnObj);
			fireBtnObj.transform.parent = removableObj.transform;
			fBtn = fireBtnObj.guiTexture;
			// Default fire button: a w*0.1 square at 75% of the width and 30% of the height.
			fBtn.pixelInset = new Rect(w - w * 0.25f, h * 0.3f, w * 0.1f, w * 0.1f);
			// A saved coordinate replaces the default only when it is non-zero, because GetInt
			// returns 0 for a missing key. A stored 0 therefore also falls back to the default.
			// The ads, pause and scoreboard buttons below follow the same rule.
			if (PlayerPrefs.GetInt("FireBtnX") != 0)
			{
				Rect inset = fBtn.pixelInset;
				inset.x = PlayerPrefs.GetInt("FireBtnX");
				fBtn.pixelInset = inset;
			}
			if (PlayerPrefs.GetInt("FireBtnY") != 0)
			{
				Rect inset = fBtn.pixelInset;
				inset.y = PlayerPrefs.GetInt("FireBtnY");
				fBtn.pixelInset = inset;
			}
			GameObject adsBtnObj = (GameObject)UnityEngine.Object.Instantiate(adsBtn);
			UnityEngine.Object.DontDestroyOnLoad(adsBtnObj);
			adsBtnObj.transform.parent = removableObj.transform;
			adsBtnTex = adsBtnObj.guiTexture;
			adsBtnTex.pixelInset = new Rect(w - w * 0.08f - w * 0.01f, w * 0.05f, w * 0.08f, w * 0.08f);
			if (PlayerPrefs.GetInt("AdsBtnX") != 0)
			{
				Rect inset = adsBtnTex.pixelInset;
				inset.x = PlayerPrefs.GetInt("AdsBtnX");
				adsBtnTex.pixelInset = inset;
			}
			if (PlayerPrefs.GetInt("AdsBtnY") != 0)
			{
				Rect inset = adsBtnTex.pixelInset;
				inset.y = PlayerPrefs.GetInt("AdsBtnY");
				adsBtnTex.pixelInset = inset;
			}
			// Base HUD unit and gap. At w = 1280 they are 76.8 px and 9.6 px.
			float size = w * 0.06f;
			float margin = w * 0.0075f;
			GameObject hpBgObj = (GameObject)UnityEngine.Object.Instantiate(hpBg);
			UnityEngine.Object.DontDestroyOnLoad(hpBgObj);
			hpBgObj.transform.parent = removableObj.transform;
			GUITexture hpBgTex = hpBgObj.guiTexture;
			hpBgTex.pixelInset = new Rect(margin, h - size - margin, size * 4, size);
			GameObject healthObj = new GameObject();
			healthObj.layer = 9;
			healthObj.transform.parent = removableObj.transform;
			UnityEngine.Object.DontDestroyOnLoad(healthObj);
			Vector3 healthPos = healthObj.transform.position;
			// GUITexture and GUIText elements are drawn in order of z. The +1 puts the health text
			// in front of the health background; the ammo text and joystick knob below do the
			// same.
			healthPos.z += 1;
			healthObj.transform.position = healthPos;
			healthTxt = (GUIText)healthObj.AddComponent(typeof(GUIText));
			healthTxt.pixelOffset = new Vector2(margin + size * 0.7f, h - margin * 1.25f);
			healthTxt.fontSize = (int)(size * 0.9f);
			healthTxt.text = "+ " + currentHealth.ToString();
			GameObject ammoBgObj = (GameObject)UnityEngine.Object.Instantiate(ammoBg);
			ammoBgObj.layer = 9;
			UnityEngine.Object.DontDestroyOnLoad(ammoBgObj);
			ammoBgObj.transform.parent = removableObj.transform;
			ammoBtn = ammoBgObj.guiTexture;
			ammoBtn.pixelInset = new Rect(w - size * 4 - margin, h - size - margin, size * 4, size);
			// The ammo panel is 4*size wide. cPrev is its left quarter, cNext its right quarter,
			// and reload spans from the 1/4 mark to the right edge. At w = 1280 the panel starts
			// at x 963.2: cPrev runs to 1040, reload from 1040 to 1270.4, and cNext from 1193.6 to
			// 1270.4.
			cPrev = new Rect(w - size * 4 - margin, h - size - margin, size * 4 * 0.25f, size);
			cNext = new Rect(w - size * 4 - margin + size * 4 * 0.75f, h - size - margin, size * 4 * 0.25f, size);
			reload = new Rect(w - size * 4 - margin + size * 4 * 0.25f, h - size - margin, size * 4 * 0.75f, size);
			GameObject ammoObj = new GameObject();
			ammoObj.layer = 9;
			UnityEngine.Object.DontDestroyOnLoad(ammoObj);
			Vector3 ammoPos = ammoObj.transform.position;
			ammoPos.z += 1;
			ammoObj.transform.position = ammoPos;
			ammoObj.transform.parent = removableObj.transform;
			ammoTxt = (GUIText)ammoObj.AddComponent(typeof(GUIText));
			// Anchored at the upper right, so the "mag / reserve" text grows leftward from the
			// panel's right side.
			ammoTxt.anchor = TextAnchor.UpperRight;
			ammoTxt.pixelOffset = new Vector2(w - margin - size * 0.7f, h - margin * 1.75f);
			ammoTxt.fontSize = (int)(size * 0.7f);
			ammoTxt.text = mag[@using] + " / " + amo[@using].ToString();
			GameObject pauseBtnObj = (GameObject)UnityEngine.Object.Instantiate(pauseBtn);
			UnityEngine.Object.DontDestroyOnLoad(pauseBtnObj);
			pauseBtnObj.transform.parent = removableObj.transform;
			pauseBtnTex = pauseBtnObj.guiTexture;
			pauseBtnTex.pixelInset = new Rect(margin, h - size - margin * 2 - size * 0.8f, size * 0.8f, size * 0.8f);
			if (PlayerPrefs.GetInt("PauseBtnX") != 0)
			{
				Rect inset = pauseBtnTex.pixelInset;
				inset.x = PlayerPrefs.GetInt("PauseBtnX");
				pauseBtnTex.pixelInset = inset;
			}
			if (PlayerPrefs.GetInt("PauseBtnY") != 0)
			{
				Rect inset = pauseBtnTex.pixelInset;
				inset.y = PlayerPrefs.GetInt("PauseBtnY");
				pauseBtnTex.pixelInset = inset;
			}
			GameObject sbBtnObj = (GameObject)UnityEngine.Object.Instantiate(sbBtn);
			UnityEngine.Object.DontDestroyOnLoad(sbBtnObj);
			sbBtnObj.transform.parent = removableObj.transform;
			sbBtnTex = sbBtnObj.guiTexture;
			// Placed one button height above the pause button, which is itself stacked above the
			// health bar.
			sbBtnTex.pixelInset = new Rect(margin, h - size - margin * 3 - size * 0.8f * 2, size * 0.8f, size * 0.8f);
			if (PlayerPrefs.GetInt("SbBtnX") != 0)
			{
				Rect inset = sbBtnTex.pixelInset;
				inset.x = PlayerPrefs.GetInt("SbBtnX");
				sbBtnTex.pixelInset = inset;
			}
			if (PlayerPrefs.GetInt("SbBtnY") != 0)
			{
				Rect inset = sbBtnTex.pixelInset;
				inset.y = PlayerPrefs.GetInt("SbBtnY");
				sbBtnTex.pixelInset = inset;
			}
			GameObject joyObj = (GameObject)UnityEngine.Object.Instantiate(joy);
			UnityEngine.Object.DontDestroyOnLoad(joyObj);
			Vector3 joyPos = joyObj.transform.position;
			joyPos.z += 1;
			joyObj.transform.position = joyPos;
			joyObj.transform.parent = removableObj.transform;
			joyGUI = joyObj.guiTexture;
			joyGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
			stick = (Joystick)joyObj.GetComponent(typeof(Joystick));
			// Full-screen damage vignette, starting invisible. ApplyDamage sets its alpha to 0.6
			// and Update eases it toward 0.2.
			scrVig.pixelInset = new Rect(0, 0, w, h);
			Color vigColor = scrVig.color;
			vigColor.a = 0;
			scrVig.color = vigColor;
			dmg = dmgs[0];
			// After two seconds, every copy hears this player's name through SetPlayerName.
			yield return new WaitForSeconds(2);
			networkView.RPC("SetPlayerName", RPCMode.All, viewID, Net.playerName);
		}
		else
		{
			// Remote copies keep only the third-person body. The guns are moved onto its spin bone
			// and placed per weapon.
			tp.active = true;
			UnityEngine.Object.Destroy(fp);
			for (int i = 0; i < guns.Length; i++)
			{
				guns[i].transform.parent = spin;
				// Only the gun and two levels of children are moved to the Default layer; deeper
				// descendants keep their layer.
				guns[i].layer = LayerMask.NameToLayer("Default");
				foreach (Transform child in guns[i].transform)
				{
					child.gameObject.layer = LayerMask.NameToLayer("Default");
					foreach (Transform grandChild in child)
					{
						grandChild.gameObject.layer = LayerMask.NameToLayer("Default");
					}
				}
				guns[i].transform.localPosition = tpGunsPos[i];
				float scale = tpGunsScl[i];
				guns[i].transform.localScale = new Vector3(scale, scale, scale);
				// Handguns ignore tpGunsPos and tpGunsScl and use this fixed local pose instead.
				if (isHG[i])
				{
					guns[i].transform.localPosition = new Vector3(0.07099929f, 0.4554701f, 0.5689659f);
					guns[i].transform.localEulerAngles = new Vector3(280.4084f, 167.0487f, 186.3636f);
					guns[i].transform.localScale = new Vector3(0.9269647f, 0.9269647f, 0.9269647f);
				}
			}
			// Finds the local player's camera by the tag that the owning copy sets in its own
			// Start.
			cam = GameObject.FindGameObjectWithTag("PlayerCam");
			for (int i = 0; i < legs.Length; i++)
			{
				legsAng[i] = legs[i].localEulerAngles.x;
			}
		}
		// Both roles wait here, so the owning copy reaches team setup about four seconds after
		// starting.
		yield return new WaitForSeconds(2);
		// The team comes from the object's tag. Any tag other than "A" is treated as team B: it
		// gets texB on its body and "A" as its enemy tag.
		if (gameObject.tag == "A")
		{
			if (netIsMine)
			{
				ScoreBoard.myID = viewID.ToString();
				ScoreBoard.myTeamIsA = true;
				ScoreBoard.teamStrA = "Ally";
				ScoreBoard.teamStrB = "Enemy";
			}
			enemTag = "B";
		}
		else
		{
			if (netIsMine)
			{
				ScoreBoard.myID = viewID.ToString();
				ScoreBoard.myTeamIsA = false;
				ScoreBoard.teamStrA = "Enemy";
				ScoreBoard.teamStrB = "Ally";
			}
			if (bodyMeshFp)
			{
				bodyMeshFp.renderer.material.mainTexture = texB;
			}
			if (bodyMeshTp)
			{
				bodyMeshTp.renderer.material.mainTexture = texB;
			}
			enemTag = "A";
		}
		GameObject markerObj = null;
		// The marker is attached only to players whose tag is the other team from the local
		// player's, as recorded in ScoreBoard.myTeamIsA.
		if (ScoreBoard.myTeamIsA)
		{
			if (gameObject.tag == "B")
			{
				markerObj = (GameObject)UnityEngine.Object.Instantiate(marker);
				markerObj.transform.parent = tf;
				markerObj.transform.localPosition = Vector3.zero;
			}
		}
		else if (gameObject.tag == "A")
		{
			markerObj = (GameObject)UnityEngine.Object.Instantiate(marker);
			markerObj.transform.parent = tf;
			markerObj.transform.localPosition = Vector3.zero;
		}
		// First placement goes through Respawn too. That also leaves a ragdoll at the parked
		// position.
		Respawn();
		// Tells every copy which weapon is active so remote copies show the right gun.
		networkView.RPC("SendChangeGun", RPCMode.All, viewID, @using);
	}
	public virtual void OnNetworkLoadedLevel()
	{
		loadedLevel = true;
	}
	public virtual void Update()
	{
		// Cached each frame. Ads, Reload and ChangeGun read dTime for their lerps, so those
		// coroutines depend on Update running.
		dTime = Time.deltaTime;
		if (netIsMine)
		{
			jSPos = stick.position;
			if (isPC)
			{
				// Scale is (spd/7.5)*(sensitivity/50): 1.33 at the defaults of 10 and 50. Ads
				// halves spd, so aiming also halves look speed.
				toAngY += Input.GetAxis("Mouse X") * (spd / 7.5f) * (sensitivity / 50);
				toAngX -= Input.GetAxis("Mouse Y") * (spd / 7.5f) * (sensitivity / 50);
				// The mouse axis divided by dTime approximates a rate that does not depend on
				// frame time. It is smoothed at dTime*15 and used only for sway.
				smtDeltaPos.x = Mathf.Lerp(smtDeltaPos.x, Input.GetAxis("Mouse X") * 10 * (1 / dTime) * 0.005f, dTime * 15);
				smtDeltaPos.y = Mathf.Lerp(smtDeltaPos.y, Input.GetAxis("Mouse Y") * 10 * (1 / dTime) * 0.005f, dTime * 15);
				// Fire is held only while the left button is down and the pause menu is closed.
				// Releasing resets fireTimer, which sets how wide recoil grows.
				if (Input.GetMouseButton(0) && enableBtns)
				{
					fireGun = true;
				}
				else
				{
					fireGun = false;
					fireTimer = 0;
				}
				if (Input.GetMouseButtonDown(1))
				{
					StartCoroutine_Auto(Ads());
				}
				if (!isChanging)
				{
					// Weapon switching by scroll wheel is allowed only when the arm pose is
					// exactly neutral; Reload and ChangeGun end by writing exactly 0. Scrolling up
					// selects the previous slot.
					if (armAxis0.localEulerAngles.x == 0)
					{
						if (armAxis0.localEulerAngles.z == 0)
						{
							if (Input.GetAxis("Mouse ScrollWheel") > 0)
							{
								StartCoroutine_Auto(ChangeGun(-1));
							}
							else if (Input.GetAxis("Mouse ScrollWheel") < 0)
							{
								StartCoroutine_Auto(ChangeGun(1));
							}
						}
					}
				}
			}
			else
			{
				Vector2 lookDelta = default(Vector2);
				bool hitFire = false;
				bool hitPause = false;
				bool hitScoreBoard = false;
				bool hitAds = false;
				bool hitPrev = false;
				bool hitNext = false;
				bool hitReload = false;
				Touch[] touches = Input.touches;
				for (int i = 0; i < touches.Length; i++)
				{
					if (touches[i].phase == TouchPhase.Began)
					{
						// A touch that begins in the left half re-centers the joystick, base and
						// knob, on the finger, and stick.New() starts a fresh drag.
						if (touches[i].position.x < w / 2)
						{
							joyGUI.pixelInset = stick.defaultRect = joyBaseGUI.pixelInset = new Rect(touches[i].position.x - w * 0.125f / 2, touches[i].position.y - w * 0.125f / 2, w * 0.125f, w * 0.125f);
							stick.New();
						}
					}
					// Hit flags are recomputed for each touch only while buttons are enabled. With
					// the pause menu open they stay false.
					if (enableBtns)
					{
						hitFire = fBtn.HitTest(touches[i].position);
						hitPause = pauseBtnTex.HitTest(touches[i].position);
						hitScoreBoard = sbBtnTex.HitTest(touches[i].position);
						hitAds = adsBtnTex.HitTest(touches[i].position);
						hitPrev = false;
						hitNext = false;
						hitReload = false;
						if (cPrev.Contains(touches[i].position))
						{
							hitPrev = true;
						}
						if (cNext.Contains(touches[i].position))
						{
							hitNext = true;
						}
						if (reload.Contains(touches[i].position))
						{
							hitReload = true;
						}
					}
					// Button actions fire only on the Began phase, so holding a finger on a button
					// does not repeat them.
					if (touches[i].phase == TouchPhase.Began)
					{
						if (hitFire)
						{
							fireGun = true;
						}
						if (hitPause)
						{
							showMenu = true;
							enableBtns = false;
						}
						if (hitScoreBoard)
						{
							ScoreBoard.showSb = true;
						}
						if (hitAds)
						{
							StartCoroutine_Auto(Ads());
						}
						if (hitPrev)
						{
							StartCoroutine_Auto(ChangeGun(-1));
						}
						if (hitNext)
						{
							StartCoroutine_Auto(ChangeGun(1));
						}
						if (hitReload)
						{
							StartCoroutine_Auto(Reload());
						}
					}
					// Lifting a finger in the right half stops fire. Lifting one in the left half
					// hides the scoreboard.
					if (touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled)
					{
						if (touches[i].position.x > w / 2)
						{
							fireGun = false;
							fireTimer = 0;
						}
						else
						{
							ScoreBoard.showSb = false;
						}
					}
					// Only touches right of the first third of the screen steer the view. When
					// several qualify, the last one in the array sets lookDelta.
					if (touches[i].position.x > w / 3)
					{
						if (touches[i].phase == TouchPhase.Moved && lookInputMode == 1)
						{
							lookDelta = touches[i].deltaPosition * Time.smoothDeltaTime;
						}
						if (lookInputMode == 0)
						{
							if (touches[i].phase == TouchPhase.Began)
							{
								leapPos = leap2Pos = touches[i].position;
							}
							else if (touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
							{
								leap2Pos = touches[i].position;
							}
						}
						if (lookInputMode == 2)
						{
							if (touches[i].phase == TouchPhase.Began)
							{
								bgnPos = touches[i].position;
							}
							else if (touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
							{
								// Mode 2 is a virtual stick: the view keeps turning while the
								// finger is held away from its starting point. A 100 px offset
								// gives a delta of 0.25 every frame.
								lookDelta = (touches[i].position - bgnPos) * 0.0025f;
							}
						}
					}
				}
				if (lookInputMode == 0)
				{
					// Mode 0: leapPos closes 13*smoothDeltaTime of its gap to the finger each
					// frame, and 1% of the remaining gap is the look delta. Turning therefore
					// keeps easing after the finger stops. A 100 px jump at 60 fps leaves a gap of
					// about 79, which gives a delta of 0.79.
					leapPos = Vector2.Lerp(leapPos, leap2Pos, Time.smoothDeltaTime * 13);
					lookDelta = (leap2Pos - leapPos) * 0.01f;
				}
				// Delta in degrees, normalized by screen width. At w = 1280, spd 10 and
				// sensitivity 50, a delta of 0.79 gives 1.333*0.79*15.625 ≈ 16.5° in that frame.
				float yawDelta = spd / 7.5f * (sensitivity / 50) * lookDelta.x * 20000 / w;
				float pitchDelta = spd / 7.5f * (sensitivity / 50) * lookDelta.y * 20000 / w;
				smtDeltaPos.x = Mathf.Lerp(smtDeltaPos.x, yawDelta, dTime * smtVal);
				smtDeltaPos.y = Mathf.Lerp(smtDeltaPos.y, pitchDelta, dTime * smtVal);
				toAngX -= pitchDelta;
				toAngY += yawDelta;
			}
			// Pitch is applied to the camera and yaw to the whole body.
			toAngX = Mathf.Clamp(toAngX, -80, 80);
			Vector3 camAngles = camTf.localEulerAngles;
			camAngles.x = toAngX;
			camTf.localEulerAngles = camAngles;
			Vector3 bodyAngles = tf.eulerAngles;
			bodyAngles.y = toAngY;
			tf.eulerAngles = bodyAngles;
			// Keyboard and joystick inputs are added together, so their combined magnitude can
			// exceed 1. After rotating into world space, gravity is a constant downward speed
			// added each frame; it is not accumulated.
			moveDirection = new Vector3(Input.GetAxis("Horizontal") + jSPos.x, 0, Input.GetAxis("Vertical") + jSPos.y);
			moveDirection = tf.TransformDirection(moveDirection);
			moveDirection *= spd;
			moveDirection.y += grv;
			// Movement is skipped while the pause menu is open.
			if (enableBtns)
			{
				ctrl.Move(moveDirection * dTime);
			}
			// A shot needs no switch or reload in progress, the trigger held, and the cooldown
			// passed. Pulling the trigger on an empty magazine starts Reload instead.
			if (!isChanging && !isReloading && fireGun && !(Time.time <= nextFire))
			{
				if (mag[@using] != 0)
				{
					// Cooldown is 60/fireRate seconds, so a fireRate of 600 gives one shot every
					// 0.1 s.
					nextFire = Time.time + 1 / (fireRate[@using] / 60);
					Fire();
					// Horizontal kick grows with fireTimer, which Fire raises by dTime per shot,
					// and has a floor of 0.15. The integer Random.Range(-1, 1) returns -1 or 0 and
					// Mathf.Sign(0) is 1, so left and right are equally likely.
					float kickY = Mathf.Clamp(fireTimer, 0.15f, 999) * acu[@using].x * UnityEngine.Random.Range(0f, 1f) * Mathf.Sign(UnityEngine.Random.Range(-1, 1));
					Vector3 kickAngles = camAxis0.localEulerAngles;
					kickAngles.y = kickY;
					camAxis0.localEulerAngles = kickAngles;
					// Vertical kick is subtracted from pitch, which tilts the view upward, scaled
					// by 0.75 to 1 times acu.y.
					float kickX = camAxis0.localEulerAngles.x - Mathf.Clamp(fireTimer, 0.15f, 999) * acu[@using].y * UnityEngine.Random.Range(0.75f, 1f);
					kickAngles = camAxis0.localEulerAngles;
					kickAngles.x = kickX;
					camAxis0.localEulerAngles = kickAngles;
					// recAng pitches the arms for sway, and the bolt is pushed back to boltPos;
					// both return gradually below.
					recAng = rec[@using];
					Vector3 boltPosition = bolt[@using].localPosition;
					boltPosition.y = boltPos[@using];
					bolt[@using].localPosition = boltPosition;
					mag[@using] = mag[@using] - 1;
					ammoTxt.text = mag[@using] + " / " + amo[@using].ToString();
				}
				else
				{
					StartCoroutine_Auto(Reload());
				}
			}
			// The camera kick decays back to zero, yaw at rate 4 and pitch at rate 6.
			float recoverY = Mathf.LerpAngle(camAxis0.localEulerAngles.y, 0, dTime * 4);
			Vector3 recoverAngles = camAxis0.localEulerAngles;
			recoverAngles.y = recoverY;
			camAxis0.localEulerAngles = recoverAngles;
			float recoverX = Mathf.LerpAngle(camAxis0.localEulerAngles.x, 0, dTime * 6);
			recoverAngles = camAxis0.localEulerAngles;
			recoverAngles.x = recoverX;
			camAxis0.localEulerAngles = recoverAngles;
			if (!isAiming)
			{
				// Hip sway comes from smoothed look plus half the side bob, clamped to ±3° around
				// the recoil angle. A larger recAng speeds the lerp by up to 99x, so recoil lands
				// almost at once.
				float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.x * 0.8f + sideBob * 0.5f, -3f, 3f), dTime * 6);
				Vector3 swayAngles = armAxis1.localEulerAngles;
				swayAngles.z = swayZ;
				armAxis1.localEulerAngles = swayAngles;
				float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(-smtDeltaPos.y * 0.8f * 1 + recAng, -3 + recAng, 3 + recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99));
				swayAngles = armAxis1.localEulerAngles;
				swayAngles.x = swayX;
				armAxis1.localEulerAngles = swayAngles;
			}
			else
			{
				// While aiming, the sway range shrinks to a tenth and its lerp runs ten times
				// faster.
				float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.x * 0.8f * 0.1f, -0.3f, 0.3f), dTime * 6 * 10);
				Vector3 swayAngles = armAxis1.localEulerAngles;
				swayAngles.z = swayZ;
				armAxis1.localEulerAngles = swayAngles;
				float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(-smtDeltaPos.y * 0.8f * 0.1f * 1 + recAng, -0.3f + recAng, 0.3f + recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99) * 10);
				swayAngles = armAxis1.localEulerAngles;
				swayAngles.x = swayX;
				armAxis1.localEulerAngles = swayAngles;
			}
			recAng = Mathf.Lerp(recAng, 0, dTime * 10);
			if (mag[@using] != 0)
			{
				// The bolt returns at a speed proportional to fireRate and its travel. With an
				// empty magazine it stays back.
				float boltY = Mathf.MoveTowards(bolt[@using].localPosition.y, 0, dTime * fireRate[@using] * 0.01f * boltPos[@using]);
				Vector3 boltPosition = bolt[@using].localPosition;
				boltPosition.y = boltY;
				bolt[@using].localPosition = boltPosition;
			}
			else
			{
				Vector3 boltPosition = bolt[@using].localPosition;
				boltPosition.y = boltPos[@using];
				bolt[@using].localPosition = boltPosition;
			}
			float waveSlice = 0;
			float waveSlice2 = 0;
			// Bob inputs come from the world-space velocity, so they include spd and the current
			// facing. While aiming they shrink to a tenth.
			float forwardMove = moveDirection.z * 0.1f;
			float sideMove = moveDirection.x * 0.1f;
			horizontal = Mathf.Lerp(horizontal, forwardMove, dTime * 11);
			vertical = Mathf.Lerp(vertical, sideMove, dTime * 11);
			if (isAiming)
			{
				horizontal *= 0.1f;
				vertical *= 0.1f;
			}
			float totalAxes = Mathf.Abs(horizontal) + Mathf.Abs(vertical);
			totalAxes = Mathf.Clamp(totalAxes, 0f, 1f);
			if (Mathf.Abs(horizontal) == 0 && Mathf.Abs(vertical) == 0)
			{
				timer = 0;
				timer2 = 0;
			}
			else
			{
				waveSlice = Mathf.Sin(timer);
				// The phase advances bobbingSpeed*totalAxes per 60 fps frame. timer2 runs at half
				// that rate and drives sideBob for the sway above.
				timer += bobbingSpeed * totalAxes * dTime * 60;
				if (timer > 2 * Mathf.PI)
				{
					timer -= 2 * Mathf.PI;
				}
				waveSlice2 = Mathf.Sin(timer2);
				timer2 += bobbingSpeed * totalAxes * dTime * 60 * 0.5f;
				if (timer2 > 2 * Mathf.PI)
				{
					timer2 -= 2 * Mathf.PI;
				}
			}
			// The sample is taken before the phase advances, so at phase 0 the arms sit exactly at
			// midpoint.
			if (waveSlice != 0)
			{
				float translateChange = waveSlice * bobbingAmount;
				translateChange = totalAxes * translateChange;
				Vector3 armPosition = armAxis1.localPosition;
				armPosition.y = midpoint + translateChange;
				armAxis1.localPosition = armPosition;
			}
			else
			{
				Vector3 armPosition = armAxis1.localPosition;
				armPosition.y = midpoint;
				armAxis1.localPosition = armPosition;
			}
			if (waveSlice2 != 0)
			{
				sideBob = Mathf.Sin(timer2);
			}
			else
			{
				sideBob = 0;
			}
			if (isAiming)
			{
				// While aiming, the gun camera copies the arm pitch; otherwise it stays level.
				Vector3 gunCamAngles = gunCam.transform.localEulerAngles;
				gunCamAngles.x = armAxis1.localEulerAngles.x;
				gunCam.transform.localEulerAngles = gunCamAngles;
			}
			else
			{
				Vector3 gunCamAngles = gunCam.transform.localEulerAngles;
				gunCamAngles.x = 0;
				gunCam.transform.localEulerAngles = gunCamAngles;
			}
			// The vignette drifts toward alpha 0.2 at dTime*0.75, so a hit flash of 0.6 fades over
			// several seconds.
			float vigAlpha = Mathf.Lerp(scrVig.color.a, 0.2f, dTime * 0.75f);
			Color vigColor = scrVig.color;
			vigColor.a = vigAlpha;
			scrVig.color = vigColor;
		}
		else
		{
			tf.position = Vector3.Lerp(tf.position, truePos, dTime * netSmtVal);
			float yaw = Mathf.LerpAngle(tf.eulerAngles.y, trueAng, dTime * netSmtVal);
			Vector3 bodyAngles = tf.eulerAngles;
			bodyAngles.y = yaw;
			tf.eulerAngles = bodyAngles;
			// Upper-body pitch follows the sender's camera pitch plus a fixed 11.5° offset.
			float spinX = Mathf.LerpAngle(spin.localEulerAngles.x, trueCamAng + 11.5f, dTime * netSmtVal);
			Vector3 spinAngles = spin.localEulerAngles;
			spinAngles.x = spinX;
			spin.localEulerAngles = spinAngles;
			if (move.y != 0)
			{
				// Backward movement plays the run clip at negative speed. If its time is 0 it is
				// first moved to the end so it can play in reverse.
				if (Mathf.Sign(move.y) < 0 && animation["run"].time == 0)
				{
					animation["run"].time = animation["run"].length;
				}
				// Run speed is 0 to 5 by input magnitude, signed by forward or back. For example,
				// move (0.5, -0.5) gives -5.
				float runSpeed = Mathf.Clamp(Mathf.Abs(move.x) + Mathf.Abs(move.y), 0f, 1f) * 5 * Mathf.Sign(move.y);
				animation["run"].speed = runSpeed;
				animation.Blend("run", 1f, 0.2f);
				// Heading of the move vector in degrees, measured clockwise from forward. (1,1)
				// gives 45. (1,-1) gives 135, which becomes 315 because the legs face the mirrored
				// direction while the clip runs backward.
				float y = Mathf.Atan2(move.y, move.x) * 57.29578f * -1 + 90;
				if (y > 90)
				{
					y += 180;
				}
				float bodyY = Mathf.LerpAngle(body.localEulerAngles.y, y, dTime * netSmtVal);
				Vector3 localBodyAngles = body.localEulerAngles;
				localBodyAngles.y = bodyY;
				body.localEulerAngles = localBodyAngles;
				// The spin bone turns by 13 - y, which cancels the body turn so the upper body
				// stays on the fixed 13° yaw.
				float spinY = Mathf.LerpAngle(spin.localEulerAngles.y, 13 - y, dTime * netSmtVal);
				spinAngles = spin.localEulerAngles;
				spinAngles.y = spinY;
				spin.localEulerAngles = spinAngles;
			}
			else
			{
				// With move.y at 0 the animation stops, and the legs, body and spin ease back to
				// their rest angles.
				animation.Stop();
				for (int i = 0; legs.Length > i; i++)
				{
					float legX = Mathf.LerpAngle(legs[i].localEulerAngles.x, legsAng[i], dTime * 10);
					Vector3 legAngles = legs[i].localEulerAngles;
					legAngles.x = legX;
					legs[i].localEulerAngles = legAngles;
				}
				float bodyY = Mathf.LerpAngle(body.localEulerAngles.y, 0, dTime * netSmtVal);
				Vector3 localBodyAngles = body.localEulerAngles;
				localBodyAngles.y = bodyY;
				body.localEulerAngles = localBodyAngles;
				float spinY = Mathf.LerpAngle(spin.localEulerAngles.y, 13, dTime * netSmtVal);
				spinAngles = spin.localEulerAngles;
				spinAngles.y = spinY;
				spin.localEulerAngles = spinAngles;
			}
		}
	}
	public virtual IEnumerator Ads()
	{
		// No toggling during a reload or weapon switch.
		if (isReloading || isChanging)
		{
			yield break;
		}
		// Setting doneAim ends any Ads loop already running. The yield gives that loop a frame to
		// exit before this call toggles the state.
		doneAim = true;
		fireTimer = 0;
		yield return null;
		float AdsSpd = 11;
		if (!isAiming)
		{
			isAiming = true;
			doneAim = false;
			// Aiming halves spd, which halves both movement and look speed; leaving doubles it
			// back.
			spd *= 0.5f;
			float adsFov = 40;
			while (!doneAim)
			{
				lvlCam.fieldOfView = gunCam.fieldOfView = Mathf.Lerp(gunCam.fieldOfView, adsFov, dTime * AdsSpd);
				armAxis2.localPosition = Vector3.Lerp(armAxis2.localPosition, adsPos[@using], dTime * AdsSpd);
				// The loop finishes when the FOV is within 0.1 above 40 and the arm's x and y
				// magnitudes are within 1e-5 of adsPos.
				if (lvlCam.fieldOfView - adsFov <= 0.1f)
				{
					if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.x) - Mathf.Abs(adsPos[@using].x)) <= 1e-05f)
					{
						if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.y) - Mathf.Abs(adsPos[@using].y)) <= 1e-05f)
						{
							doneAim = true;
						}
					}
				}
				yield return null;
			}
		}
		else
		{
			isAiming = false;
			doneAim = false;
			spd *= 2.0f;
			// Fixed hip position for the arm, used when leaving aim.
			Vector3 defPos = new Vector3(0.008185359f, 1.328055f, 0.398308f);
			while (!doneAim)
			{
				// Both cameras return to a 60° field of view.
				lvlCam.fieldOfView = gunCam.fieldOfView = Mathf.Lerp(gunCam.fieldOfView, 60, dTime * AdsSpd);
				armAxis2.localPosition = Vector3.Lerp(armAxis2.localPosition, defPos, dTime * AdsSpd);
				if (Mathf.Abs(lvlCam.fieldOfView - 60) <= 0.1f)
				{
					if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.x) - Mathf.Abs(defPos.x)) <= 1e-05f)
					{
						if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.y) - Mathf.Abs(defPos.y)) <= 1e-05f)
						{
							doneAim = true;
						}
					}
				}
				yield return null;
			}
		}
	}
	public virtual void Fire()
	{
		// Sound and muzzle flash play locally. The other copies play only the sound, through
		// SendFireSfx.
		StartCoroutine_Auto(FireSfx());
		StartCoroutine_Auto(MuzzleFlash());
		NetworkViewID viewID = networkView.viewID;
		networkView.RPC("SendFireSfx", RPCMode.Others, viewID);
		RaycastHit hitInfo = default(RaycastHit);
		// Each shot adds a frame's time to fireTimer; this makes recoil in Update grow across a
		// held burst.
		fireTimer += dTime;
		if (Physics.Raycast(camTf.position, camTf.forward, out hitInfo, float.PositiveInfinity))
		{
			Collider collider = hitInfo.collider;
			// Only colliders tagged with the enemy team take damage.
			if (collider.tag == enemTag)
			{
				Vector3 point = hitInfo.point;
				UnityEngine.Object.Instantiate(bld, point, Quaternion.identity);
				NetworkViewID targetID = collider.networkView.viewID;
				// Damage scales with the hit's height above a point 1.65 units below the
				// collider's transform. With a transform at y 1.0, a hit at y 1.2 and dmg 11, the
				// damage is 11*1.85 = 20.35. The RPC goes to all copies, so each one applies it to
				// its copy of the target.
				networkView.RPC("SendDamage", RPCMode.All, targetID, viewID, dmg * (point.y - (collider.transform.position.y - 1.65f)));
				print(dmg * (point.y - (collider.transform.position.y - 1.65f)));
			}
		}
		Debug.DrawRay(camTf.position, camTf.forward * 100, Color.red, 1);
	}
	public virtual IEnumerator FireSfx()
	{
		audio.PlayOneShot(fireSfx[@using], sfxVol[@using]);
		if (!netIsMine)
		{
			// Remote copies also show the third-person flash for 0.1 s, placed at the first
			// weapon's flash point.
			tpFlash.position = flashPos[0].position;
			tpFlash.active = true;
			yield return new WaitForSeconds(0.1f);
			tpFlash.active = false;
		}
	}
	public virtual IEnumerator MuzzleFlash()
	{
		flashPar.active = true;
		flashPar.position = flashPos[@using].position;
		flashPar.eulerAngles = flashPos[@using].eulerAngles;
		for (int i = 0; i < flash.Length; i++)
		{
			// Each flash sprite gets a random scale between flashSize.x and flashSize.y and a
			// random tilt of up to 40° around a -90° pitch. The flash shows for 0.05 s.
			float flashScale = UnityEngine.Random.Range(flashSize[@using].x, flashSize[@using].y);
			flash[i].localScale = new Vector3(flashScale, flashScale, flashScale);
			flash[i].localEulerAngles = new Vector3(-90 + UnityEngine.Random.Range(-40, 40), UnityEngine.Random.Range(-40, 40), UnityEngine.Random.Range(-40, 40));
		}
		yield return new WaitForSeconds(0.05f);
		flashPar.active = false;
	}
	public virtual IEnumerator Reload()
	{
		if (isReloading || !canFire)
		{
			yield break;
		}
		// Nothing happens with no reserve ammo or a full magazine.
		if (amo[@using] == 0 || mag[@using] == magCap[@using])
		{
			yield break;
		}
		fireTimer = 0;
		// A reload cancels aiming; the Ads toggle runs in parallel with the reload.
		if (isAiming)
		{
			StartCoroutine_Auto(Ads());
		}
		isReloading = true;
		canFire = false;
		if (!isHG[@using])
		{
			// Lowers the arm to 23° of pitch, or to -23° of roll for handguns. The loop stops
			// within 5° of the target.
			while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 23) > 5)
			{
				float x = Mathf.Lerp(armAxis0.localEulerAngles.x, 23, dTime * 5);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.x = x;
				armAxis0.localEulerAngles = angles;
				yield return null;
			}
		}
		else
		{
			while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, -23)) > 5)
			{
				float z = Mathf.LerpAngle(armAxis0.localEulerAngles.z, -23, dTime * 5);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.z = z;
				armAxis0.localEulerAngles = angles;
				yield return null;
			}
		}
		yield return new WaitForSeconds(relTime[@using]);
		// Refill arithmetic. With a cap of 30, mag 10 and reserve 50: space 20, reserve 30, mag
		// 30. With a reserve of 5 instead: reserve -15, mag 15, and the reserve is then clamped to
		// 0.
		int space = magCap[@using] - mag[@using];
		amo[@using] = amo[@using] - space;
		mag[@using] = Mathf.Clamp(magCap[@using] + amo[@using], 0, magCap[@using]);
		// When the magazine was empty and fills completely, one round moves back to the reserve.
		// With a cap of 30, mag 0 and reserve 50, the result is 29 / 21.
		if (magCap[@using] == space && magCap[@using] == mag[@using])
		{
			amo[@using] = amo[@using] + 1;
			mag[@using] = mag[@using] - 1;
		}
		if (amo[@using] <= 0)
		{
			amo[@using] = 0;
		}
		ammoTxt.text = mag[@using] + " / " + amo[@using].ToString();
		if (!isHG[@using])
		{
			// Raises the arm back toward 0. isReloading clears once it is within 5°, so Update may
			// fire again before the motion ends; canFire stays false until the end.
			while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0) < -0.1f)
			{
				print(Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0));
				float x = Mathf.Lerp(armAxis0.localEulerAngles.x, 0, dTime * 7);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.x = x;
				armAxis0.localEulerAngles = angles;
				if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0)) < 5)
				{
					isReloading = false;
				}
				yield return null;
			}
			Vector3 reset = armAxis0.localEulerAngles;
			reset.x = 0;
			armAxis0.localEulerAngles = reset;
		}
		else
		{
			while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) > 0.1f)
			{
				float z = Mathf.LerpAngle(armAxis0.localEulerAngles.z, 0, dTime * 7);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.z = z;
				armAxis0.localEulerAngles = angles;
				if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) < 5)
				{
					isReloading = false;
				}
				yield return null;
			}
			Vector3 reset = armAxis0.localEulerAngles;
			reset.z = 0;
			armAxis0.localEulerAngles = reset;
		}
		isReloading = false;
		canFire = true;
	}
	public virtual IEnumerator ChangeGun(int dir)
	{
		if (isReloading || !canFire)
		{
			yield break;
		}
		fireTimer = 0;
		if (isAiming)
		{
			StartCoroutine_Auto(Ads());
		}
		isChanging = true;
		canFire = false;
		if (!isHG[@using])
		{
			// Lowers the current gun to 60° of pitch, or to -60° of roll for handguns, before
			// swapping.
			while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 60) > 5)
			{
				float x = Mathf.Lerp(armAxis0.localEulerAngles.x, 60, dTime * 5);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.x = x;
				armAxis0.localEulerAngles = angles;
				yield return null;
			}
		}
		else
		{
			while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, -60)) > 5)
			{
				float z = Mathf.LerpAngle(armAxis0.localEulerAngles.z, -60, dTime * 5);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.z = z;
				armAxis0.localEulerAngles = angles;
				yield return null;
			}
		}
		guns[@using].active = false;
		// Slot wraps within 0..2, so from slot 0 with dir -1 it becomes 2.
		slot += dir;
		if (slot == 3)
		{
			slot = 0;
		}
		if (slot == -1)
		{
			slot = 2;
		}
		@using = Net.wepSlot[slot];
		if (isHG[@using])
		{
			// Each angle is written through its own read-modify-write of localEulerAngles, so the
			// order of these four writes shapes the final handgun pose.
			Vector3 hgAngles = armAxis0.localEulerAngles;
			hgAngles.x = 90;
			armAxis0.localEulerAngles = hgAngles;
			hgAngles = armAxis0.localEulerAngles;
			hgAngles.y = -90;
			armAxis0.localEulerAngles = hgAngles;
			hgAngles = armAxis0.localEulerAngles;
			hgAngles.x = 0;
			armAxis0.localEulerAngles = hgAngles;
			hgAngles = armAxis0.localEulerAngles;
			hgAngles.z = 320;
			armAxis0.localEulerAngles = hgAngles;
		}
		else
		{
			// The new long gun starts lowered at 60° of pitch so it can be raised into view.
			Vector3 gunAngles = armAxis0.localEulerAngles;
			gunAngles.y = 0;
			armAxis0.localEulerAngles = gunAngles;
			gunAngles = armAxis0.localEulerAngles;
			gunAngles.z = 0;
			armAxis0.localEulerAngles = gunAngles;
			gunAngles = armAxis0.localEulerAngles;
			gunAngles.x = 60;
			armAxis0.localEulerAngles = gunAngles;
		}
		NetworkViewID senderID = networkView.viewID;
		// Other copies show the new weapon through NetChangeGun.
		networkView.RPC("SendChangeGun", RPCMode.All, senderID, @using);
		guns[@using].active = true;
		ammoTxt.text = mag[@using] + " / " + amo[@using].ToString();
		// Damage per hit follows the new weapon.
		dmg = dmgs[@using];
		if (!isHG[@using])
		{
			while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0) < -0.1f)
			{
				float x = Mathf.Lerp(armAxis0.localEulerAngles.x, 0, dTime * 7);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.x = x;
				armAxis0.localEulerAngles = angles;
				if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0)) < 5)
				{
					isChanging = false;
				}
				yield return null;
			}
			Vector3 reset = armAxis0.localEulerAngles;
			reset.x = 0;
			armAxis0.localEulerAngles = reset;
		}
		else
		{
			while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) > 0.1f)
			{
				float z = Mathf.LerpAngle(armAxis0.localEulerAngles.z, 0, dTime * 7);
				Vector3 angles = armAxis0.localEulerAngles;
				angles.z = z;
				armAxis0.localEulerAngles = angles;
				if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) < 5)
				{
					isChanging = false;
				}
				yield return null;
			}
			Vector3 reset = armAxis0.localEulerAngles;
			reset.z = 0;
			armAxis0.localEulerAngles = reset;
		}
		isChanging = false;
		canFire = true;
	}
	public virtual void NetChangeGun(int gunNum)
	{
		// The owning copy ignores this message; it already changed guns in ChangeGun.
		if (netIsMine)
		{
			return;
		}
		// Exactly the gun at gunNum is shown. The right arm bones take one of two fixed poses
		// depending on whether that gun is a handgun.
		for (int i = 0; i < guns.Length; i++)
		{
			if (i == gunNum)
			{
				guns[i].active = true;
				if (isHG[gunNum])
				{
					rA.localEulerAngles = new Vector3(314.864f, 249.8104f, 398.29f);
					rF.localEulerAngles = new Vector3(-0.7338762f, 311.6697f, -43.43044f);
				}
				else
				{
					rA.localEulerAngles = new Vector3(357.572f, 317.8249f, 358.8945f);
					rF.localEulerAngles = new Vector3(9.725047f, 249.2564f, 12.27861f);
				}
			}
			else
			{
				guns[i].active = false;
			}
		}
	}
	public virtual void Respawn()
	{
		// A ragdoll is left at the current pose, with the run clip at the same time.
		GameObject corpse = (GameObject)UnityEngine.Object.Instantiate(ragDoll, tf.position, tf.rotation);
		corpse.animation["run"].time = animation["run"].time;
		// Players spawn at their own team's spawners: enemy "A" means spawning at SpawnerB. A
		// random spawner is chosen, or the origin if none exist.
		string tag = "SpawnerA";
		if (enemTag == "A")
		{
			tag = "SpawnerB";
		}
		GameObject[] array = GameObject.FindGameObjectsWithTag(tag);
		if (array.Length != 0)
		{
			tf.position = array[UnityEngine.Random.Range(0, array.Length)].transform.position;
		}
		else
		{
			tf.position = Vector3.zero;
		}
		currentHealth = 100;
	}
	public virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Readers take the values in this order: health, position, yaw, forward input, side input,
		// camera pitch.
		if (!stream.isWriting)
		{
			int health = 0;
			stream.Serialize(ref health);
			currentHealth = health;
			Vector3 position = default(Vector3);
			stream.Serialize(ref position);
			truePos = position;
			float angle = default(float);
			stream.Serialize(ref angle);
			trueAng = angle;
			float moveY = default(float);
			stream.Serialize(ref moveY);
			move.y = moveY;
			float moveX = default(float);
			stream.Serialize(ref moveX);
			move.x = moveX;
			float camAngle = default(float);
			stream.Serialize(ref camAngle);
			trueCamAng = camAngle;
		}
		else
		{
			// The write order must match the read order above, field by field. The movement values
			// are the raw input sums, which drive the remote run animation.
			int health = currentHealth;
			stream.Serialize(ref health);
			if (tf)
			{
				Vector3 position = tf.position;
				stream.Serialize(ref position);
				float angle = tf.eulerAngles.y;
				stream.Serialize(ref angle);
			}
			float moveY = jSPos.y + Input.GetAxis("Vertical");
			stream.Serialize(ref moveY);
			float moveX = jSPos.x + Input.GetAxis("Horizontal");
			stream.Serialize(ref moveX);
			float camAngle = camTf.eulerAngles.x;
			stream.Serialize(ref camAngle);
		}
	}
	public virtual void ApplyDamage(string[] info)
	{
		// A player whose health is already negative ignores further damage until Respawn resets
		// it.
		if (currentHealth < 0)
		{
			return;
		}
		// info[0] is the damage as text and info[1] the attacker's view id. The result is
		// truncated to an int, so 100 - 20.35 gives 79.
		currentHealth = (int)(currentHealth - float.Parse(info[0]));
		if (currentHealth <= 0)
		{
			print(networkView.viewID + " Killed by " + info[1]);
			// On death the attacker is credited and Respawn resets health to 100.
			ScoreBoard.AddScore(networkView.viewID.ToString(), info[1]);
			Respawn();
		}
		// Only the owning copy updates the health text and flashes the vignette.
		if (netIsMine)
		{
			healthTxt.text = "+ " + currentHealth.ToString();
			Color vigColor = scrVig.color;
			vigColor.a = 0.6f;
			scrVig.color = vigColor;
		}
	}
	public virtual void SetMyName(string[] info)
	{
		// info[0] is the sender's view id string and info[1] the name. Every scoreboard entry with
		// a matching id takes the name, and the board is then synced.
		gameObject.name = info[1];
		for (int i = 0; ScoreBoard.playerIDs.length > i; i++)
		{
			if (Equals(ScoreBoard.playerIDs[i], info[0]))
			{
				ScoreBoard.playerNames[i] = info[1];
			}
		}
		StartCoroutine_Auto(ScoreBoard.SyncScoreBoard());
	}
	public virtual void SetMyTeam(string team)
	{
		// The string "null" makes this player broadcast its own tag to all copies; any other value
		// becomes its tag.
		if (team == "null")
		{
			NetworkViewID viewID = networkView.viewID;
			networkView.RPC("SetPlayerTeam", RPCMode.All, viewID, gameObject.tag);
		}
		else
		{
			gameObject.tag = team;
		}
	}
	[RPC]
	public virtual void SendDamage(NetworkViewID viewID, NetworkViewID senderID, float dmg)
	{
		// Each RPC resolves the target by view id and messages the GameObject of that view's
		// observed component, so the call reaches the addressed player rather than this one.
		NetworkView send = NetworkView.Find(viewID);
		GameObject target = send.observed.gameObject;
		string[] array = new string[] { dmg.ToString(), senderID.ToString() };
		target.SendMessage("ApplyDamage", array);
	}
	[RPC]
	public virtual void SendFireSfx(NetworkViewID senderID)
	{
		NetworkView send = NetworkView.Find(senderID);
		GameObject target = send.observed.gameObject;
		target.SendMessage("FireSfx");
	}
	[RPC]
	public virtual void SetPlayerName(NetworkViewID senderID, string name)
	{
		NetworkView send = NetworkView.Find(senderID);
		GameObject target = send.observed.gameObject;
		string[] array = new string[] { senderID.ToString(), name };
		target.SendMessage("SetMyName", array);
		print(array[1]);
	}
	[RPC]
	public virtual void SetPlayerTeam(NetworkViewID senderID, string team)
	{
		NetworkView send = NetworkView.Find(senderID);
		GameObject target = send.observed.gameObject;
		target.SendMessage("SetMyTeam", team);
	}
	[RPC]
	public virtual void SendChangeGun(NetworkViewID senderID, int gunNum)
	{
		NetworkView send = NetworkView.Find(senderID);
		GameObject target = send.observed.gameObject;
		target.SendMessage("NetChangeGun", gunNum);
	}
	public virtual void OnGUI()
	{
		if (!netIsMine)
		{
			return;
		}
		// The pause menu is drawn only on the owning copy while showMenu is set. Its centered
		// panel is 0.8h tall and 1.52h wide, split into rows of one fifth; at 1280x720 that is
		// 1094.4x576 at (92.8, 72).
		if (showMenu)
		{
			GUI.skin = guiSkin;
			Rect rect = new Rect((w - h * 0.8f * 1.9f) / 2, h * 0.1f, h * 0.8f * 1.9f, h * 0.8f);
			float rowHeight = rect.height / 5;
			// A full-screen box drawn behind the panel darkens the game view.
			GUI.Box(new Rect(-10, -10, w + 10, h + 10), string.Empty);
			GUI.skin.box.alignment = TextAnchor.UpperCenter;
			GUI.Box(new Rect(rect.x, rect.y, rect.width, rowHeight * 4 * 0.8f), "PauseMenu");
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			GUI.Box(new Rect(rect.x, rect.y + rowHeight / 2, rect.width * 0.2f, rowHeight), "AimSensitivity");
			Rect position = new Rect(rect.x + rect.width * 0.2f, rect.y + rowHeight / 2, rect.width * 0.8f, rowHeight);
			GUI.Box(position, string.Empty);
			// These overflow values are written into the shared skin every frame the menu is
			// drawn.
			GUI.skin.horizontalSlider.overflow.bottom = (int)(position.height / 3);
			GUI.skin.horizontalSliderThumb.overflow.bottom = (int)(position.height / 3);
			position.x += rect.width * 0.05f;
			position.y += position.height / 3 * 0.8f;
			position.width -= rect.width * 0.05f * 2;
			position.height /= 3;
			// The slider writes PlayerPrefs each frame, and sensitivity is read back so Update's
			// look scaling follows it at once.
			PlayerPrefs.SetFloat("aimSensi", GUI.HorizontalSlider(position, PlayerPrefs.GetFloat("aimSensi"), 1f, 100f));
			sensitivity = PlayerPrefs.GetFloat("aimSensi");
			float modeHeight = rowHeight * 4 * 0.8f - rowHeight * 2.5f;
			GUI.Box(new Rect(rect.x, rect.y + rowHeight + rowHeight / 2, rect.width * 0.2f, modeHeight), "AimMode");
			float modeX = rect.x + rect.width * 0.2f;
			float modeY = rect.y + rowHeight + rowHeight / 2;
			float modeWidth = rect.width * 0.8f;
			// The buttons map 0, 1 and 2 to the touch look modes in Update, and the active mode is
			// shown in brackets. A button press takes effect immediately and is saved.
			for (int i = 0; 3 > i; i++)
			{
				string text = null;
				if (i == 0)
				{
					text = "smooth";
				}
				if (i == 1)
				{
					text = "quick";
				}
				if (i == 2)
				{
					text = "virtual stick";
				}
				if (i == PlayerPrefs.GetInt("aimMode"))
				{
					text = "[ " + text + " ]";
				}
				if (GUI.Button(new Rect(modeX + modeWidth / 3 * i, modeY, modeWidth / 3, modeHeight), text))
				{
					lookInputMode = i;
					PlayerPrefs.SetInt("aimMode", i);
				}
			}
			GUI.Box(new Rect(rect.x + rect.width, rect.y, w - (rect.x + rect.width), rowHeight * 4 * 0.8f + rowHeight), "If control\nis unstable,\nPlease change\naim mode.");
			GUI.Box(new Rect(rect.x, rect.y + rowHeight + rowHeight / 2 + modeHeight, rect.width * 0.2f, rowHeight), "SoundVolume");
			Rect position2 = new Rect(rect.x + rect.width * 0.2f, rect.y + rowHeight + rowHeight / 2 + modeHeight, rect.width * 0.8f, rowHeight);
			GUI.Box(position2, string.Empty);
			position2.x += rect.width * 0.05f;
			position2.y += position2.height / 3 * 0.8f;
			position2.width -= rect.width * 0.05f * 2;
			position2.height /= 3;
			// Volume has a floor of 0.01 and is applied to the global listener at once.
			PlayerPrefs.SetFloat("soundVol", GUI.HorizontalSlider(position2, PlayerPrefs.GetFloat("soundVol"), 0.01f, 1f));
			AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
			if (GUI.Button(new Rect(rect.x + rect.width * 0.2f, rect.y + rowHeight * 4 * 0.8f, rect.width * 0.8f, rowHeight), "Resume"))
			{
				// Resuming closes the menu and re-enables the HUD buttons and movement.
				showMenu = false;
				enableBtns = true;
			}
		}
	}
}
