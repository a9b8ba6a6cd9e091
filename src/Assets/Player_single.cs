/*
 * Drives a first-person player on PC or touch screens. Start reads saved settings, builds the HUD
 * and on-screen buttons under one persistent root object, and equips the first weapon slot. Each
 * frame, Update turns mouse or touch input into look angles and movement, fires hitscan shots
 * through Fire, and animates recoil, arm sway, bolt travel and head bob. Weapon data lives in
 * parallel arrays indexed by @using, and the coroutines Ads, Reload and ChangeGun animate the arm
 * and cameras over several frames while the flags isChanging, isReloading and canFire keep them
 * and firing from overlapping. ApplyDamage lowers health and on death reports the kill and runs
 * Respawn, and OnGUI draws the pause menu that edits the saved settings.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Player_single : MonoBehaviour
{
    public GUISkin guiSkin;
    public float currentHealth = 100.0f;
    /// <summary>
    /// Seconds left before health regeneration starts. ApplyDamage sets it to 7.5 and Update counts
    /// it down, regenerating only once it reaches zero or below.
    /// </summary>
    public float hpRegen;
    /// <summary>
    /// Touch look scheme read from PlayerPrefs "aimMode": 0, 1 or 2, which the pause menu labels
    /// smooth, quick and virtual stick.
    /// </summary>
    public int lookInputMode;
    /// <summary>
    /// Scales look speed. Update divides it by 50, so 50 gives a factor of 1. Start replaces it
    /// with the saved "aimSensi" value, storing 10 first when none exists.
    /// </summary>
    public float sensitivity = 50.0f;
    public float normalizedDeltaTime;
    public GameObject bld;
    public GameObject ragDoll;
    public Transform camAxis0;
    public Transform armAxis0;
    public Transform armAxis1;
    public Transform armAxis2;
    public AudioClip hitSfx;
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
    /// <summary>
    /// mag is the number of rounds loaded in each weapon and amo its reserve. Update spends mag,
    /// Reload moves rounds from amo into mag, and Respawn refills both.
    /// </summary>
    public int[] mag;
    public int[] amo;
    /// <summary>
    /// Update waits 60 / fireRate seconds between shots, so 600 gives 0.1 s.
    /// </summary>
    public float[] fireRate;
    /// <summary>
    /// rec is the arm kick per shot, passed through recAng. acu scales the random camera kick: x
    /// feeds the yaw kick and y the pitch kick.
    /// </summary>
    public float[] rec;
    public Vector2[] acu;
    public float[] dmgs;
    public Vector3[] adsPos;
    public Vector3[] tpGunsPos;
    public float[] tpGunsScl;
    private float recAng;
    public int slot;
    public int @using;
    /// <summary>
    /// isChanging and isReloading block firing in Update. isAiming selects the smaller sway, the
    /// damped bob and the gun camera tilt.
    /// </summary>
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
    public Texture2D rtclTex;
    public Texture2D scopeTex;
    public GameObject joy;
    public GameObject joyBase;
    /// <summary>
    /// Lerp rate factor for easing touch look deltas into smtDeltaPos.
    /// </summary>
    public float smtVal = 20.0f;
    /// <summary>
    /// Smoothed look movement, used only for weapon sway and never for the camera angles
    /// themselves.
    /// </summary>
    private Vector2 smtDeltaPos;
    private GUITexture joyGUI;
    private GUITexture joyBaseGUI;
    private Joystick stick;
    public GameObject fireBtn;
    private GUITexture fBtn;
    /// <summary>
    /// fireGun is the held-trigger state from mouse or touch. fireTimer adds dTime per shot fired
    /// to scale the camera kick, and it resets when the trigger is released or when an aim, reload
    /// or weapon change starts.
    /// </summary>
    private bool fireGun;
    private float fireTimer;
    public GameObject adsBtn;
    private GUITexture adsBtnTex;
    public GameObject ammoBg;
    private GUITexture ammoBtn;
    /// <summary>
    /// Touch areas on the ammo panel: cPrev covers its left quarter, cNext its right quarter, and
    /// reload starts one quarter in.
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
    /// <summary>
    /// While showMenu is true, OnGUI draws the pause menu. While enableBtns is false, movement,
    /// mouse firing and touch button hits are all off.
    /// </summary>
    public bool showMenu;
    public bool enableBtns = true;
    private Vector3 moveDirection;
    /// <summary>
    /// Phase in radians of the vertical bob. timer2 runs at half speed for the side bob. Both wrap
    /// at 2π and reset to zero when the player stands still.
    /// </summary>
    private float timer = 0.0f;
    public float bobbingSpeed = 0.18f;
    public float bobbingAmount = 0.2f;
    public float midpoint = 2.0f;
    public float horizontal;
    public float vertical;
    private float timer2 = 0.0f;
    public float sideBob;
    private Transform tf;
    private float w;
    private float h;
    /// <summary>
    /// Movement speed, which also scales look speed. Ads halves it while aiming and quarters it for
    /// weapons 6 and 10.
    /// </summary>
    public float spd = 10.0f;
    /// <summary>
    /// Constant downward velocity added to every move, because CharacterController.Move applies no
    /// gravity of its own.
    /// </summary>
    public float grv = -6.0f;
    public float dmg = 11.0f;
    /// <summary>
    /// Time.time before which no new shot may fire.
    /// </summary>
    private float nextFire = 0.0f;
    private CharacterController ctrl;
    private GUIText healthTxt;
    private GUIText ammoTxt;
    private ScoreBoard_single ScoreBoard;
    public bool loadedLevel;
    /// <summary>
    /// False on Android, which switches Update to touch input.
    /// </summary>
    private bool isPC = true;
    public Transform tpFlash;
    public Vector3 truePos;
    public float trueAng;
    public float trueCamAng;
    public Vector2 move;
    public Transform body;
    public Transform spin;
    public Transform[] legs;
    public float[] legsAng;
    public Transform rA;
    public Transform rF;
    public Vector2 jSPos;
    /// <summary>
    /// Target pitch (clamped to ±80) and yaw in degrees, built up from look input and written to
    /// the camera and the body each frame.
    /// </summary>
    public float toAngX;
    public float toAngY;
    /// <summary>
    /// Tag of the colliders that Fire damages. Start sets it to "B", which also picks the SpawnerA
    /// spawn points.
    /// </summary>
    public string enemTag;
    private Transform[] spawnPos;
    /// <summary>
    /// True on frames where Update fired a shot. MuzzleFlash reads it to decide whether the flash
    /// stays visible.
    /// </summary>
    private bool isFire;
    public Transform firePos;
    /// <summary>
    /// State for touch look mode 0. leap2Pos is the finger position and leapPos eases after it, and
    /// the gap between them sets the turn.
    /// </summary>
    public Vector2 leapPos;
    public Vector2 leap2Pos;
    public float dTime;
    /// <summary>
    /// Where a mode 2 touch began. The finger's offset from this point acts as a virtual stick.
    /// </summary>
    public Vector2 bgnPos;
    /// <summary>
    /// Setting this to true ends any running Ads loop. Each Ads call sets it first, so a newer call
    /// stops an older one.
    /// </summary>
    public bool doneAim;
    /// <summary>
    /// Cleared while Reload or ChangeGun runs, so neither can start during the other. Firing checks
    /// isReloading and isChanging instead.
    /// </summary>
    public bool canFire = true;

    /// <summary>
    /// Keeps the player across scene loads.
    /// </summary>
    public virtual void Awake()
    {
        Object.DontDestroyOnLoad(gameObject);
    }

    public virtual void Start()
    {
        // Mouse look needs a locked, hidden cursor. Android skips that and uses touch instead.
        if (Application.platform == RuntimePlatform.Android)
        {
            isPC = false;
        }
        else
        {
            Screen.lockCursor = true;
            Screen.showCursor = false;
        }
        tf = transform;
        w = Screen.width;
        h = Screen.height;
        // The player and every HUD object are parented to this tagged root, which is kept across
        // scene loads.
        GameObject removableObj = new GameObject("removableObj");
        removableObj.tag = "RemovableObj";
        Object.DontDestroyOnLoad(removableObj);
        tf.parent = removableObj.transform;
        // On the first run, default settings are stored, so later reads and the pause menu sliders
        // always find a value.
        if (PlayerPrefs.HasKey("aimSensi"))
        {
            sensitivity = PlayerPrefs.GetFloat("aimSensi");
        }
        else
        {
            PlayerPrefs.SetFloat("aimSensi", 10.0f);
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
        // An out-of-range saved aim mode falls back to 0. A missing key also reads as 0.
        if (PlayerPrefs.GetInt("aimMode") > 2)
        {
            PlayerPrefs.SetInt("aimMode", 0);
        }
        lookInputMode = PlayerPrefs.GetInt("aimMode");
        // First-person view: the camera and the first-person rig are enabled and the third-person
        // model is destroyed.
        cam.active = true;
        cam.tag = "PlayerCam";
        fp.active = true;
        Destroy(tp);
        // dir 0 keeps the current slot and equips its weapon through the usual lower-and-raise
        // animation.
        StartCoroutine(ChangeGun(0));
        for (int i = 0; i < guns.Length; i++)
        {
            guns[i].transform.parent = armAxis2;
        }
        rtcl.transform.parent = removableObj.transform;
        rtcl.transform.position = Vector3.zero;
        // Square reticle w/20 wide, centred on screen. At 1280x720 it is 64 px wide at (608, 328).
        rtcl.guiTexture.pixelInset = new Rect(w / 2 - w / 20 / 2, h / 2 - w / 20 / 2, w / 20, w / 20);
        Object.DontDestroyOnLoad(rtcl);
        ctrl = (CharacterController)GetComponent(typeof(CharacterController));
        GameObject joyBaseObj = (GameObject)Instantiate(joyBase);
        joyBaseObj.transform.parent = removableObj.transform;
        joyBaseGUI = joyBaseObj.guiTexture;
        // The joystick base and the stick start at the same rect. Touches in the left third move
        // both later.
        joyBaseGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
        GameObject fireBtnObj = (GameObject)Instantiate(fireBtn);
        Object.DontDestroyOnLoad(fireBtnObj);
        fireBtnObj.transform.parent = removableObj.transform;
        fBtn = fireBtnObj.guiTexture;
        fBtn.pixelInset = new Rect(w - w * 0.25f, h * 0.3f, w * 0.1f, w * 0.1f);
        // A saved position replaces the default only when it is non-zero, so a stored 0 reads the
        // same as no setting.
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
        GameObject adsBtnObj = (GameObject)Instantiate(adsBtn);
        Object.DontDestroyOnLoad(adsBtnObj);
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
        // HUD sizes follow screen width. At w = 1280, size is 76.8 px and margin is 9.6 px, so the
        // health and ammo panels are 307.2 px wide.
        float size = w * 0.06f;
        float margin = w * 0.0075f;
        GameObject hpBgObj = (GameObject)Instantiate(hpBg);
        Object.DontDestroyOnLoad(hpBgObj);
        hpBgObj.transform.parent = removableObj.transform;
        GUITexture hpBgTex = hpBgObj.guiTexture;
        hpBgTex.pixelInset = new Rect(margin, h - size - margin, size * 4, size);
        GameObject healthObj = new GameObject();
        healthObj.layer = 9;
        healthObj.transform.parent = removableObj.transform;
        Object.DontDestroyOnLoad(healthObj);
        Vector3 healthPos = healthObj.transform.position;
        healthPos.z += 1;
        healthObj.transform.position = healthPos;
        healthTxt = (GUIText)healthObj.AddComponent(typeof(GUIText));
        healthTxt.pixelOffset = new Vector2(margin + size * 0.7f, h - margin * 1.25f);
        healthTxt.fontSize = (int)(size * 0.9f);
        healthTxt.text = "+ " + currentHealth;
        GameObject ammoBgObj = (GameObject)Instantiate(ammoBg);
        Object.DontDestroyOnLoad(ammoBgObj);
        ammoBgObj.transform.parent = removableObj.transform;
        ammoBtn = ammoBgObj.guiTexture;
        ammoBtn.pixelInset = new Rect(w - size * 4 - margin, h - size - margin, size * 4, size);
        // The three touch rects split the ammo panel's 4 * size width. At w = 1280, cPrev spans
        // its first 76.8 px and cNext its last 76.8 px.
        cPrev = new Rect(w - size * 4 - margin, h - size - margin, size * 4 * 0.25f, size);
        cNext = new Rect(w - size * 4 - margin + size * 4 * 0.75f, h - size - margin, size * 4 * 0.25f, size);
        reload = new Rect(w - size * 4 - margin + size * 4 * 0.25f, h - size - margin, size * 4 * 0.75f, size);
        GameObject ammoObj = new GameObject();
        ammoObj.layer = 9;
        Object.DontDestroyOnLoad(ammoObj);
        Vector3 ammoPos = ammoObj.transform.position;
        ammoPos.z += 1;
        ammoObj.transform.position = ammoPos;
        ammoObj.transform.parent = removableObj.transform;
        ammoTxt = (GUIText)ammoObj.AddComponent(typeof(GUIText));
        ammoTxt.anchor = TextAnchor.UpperRight;
        ammoTxt.pixelOffset = new Vector2(w - margin - size * 0.7f, h - margin * 1.75f);
        ammoTxt.fontSize = (int)(size * 0.7f);
        // Ammo readout in the form "loaded / reserve", rewritten wherever mag or amo changes.
        ammoTxt.text = mag[@using] + " / " + amo[@using];
        GameObject pauseBtnObj = (GameObject)Instantiate(pauseBtn);
        Object.DontDestroyOnLoad(pauseBtnObj);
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
        GameObject sbBtnObj = (GameObject)Instantiate(sbBtn);
        Object.DontDestroyOnLoad(sbBtnObj);
        sbBtnObj.transform.parent = removableObj.transform;
        sbBtnTex = sbBtnObj.guiTexture;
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
        GameObject joyObj = (GameObject)Instantiate(joy);
        Object.DontDestroyOnLoad(joyObj);
        Vector3 joyPos = joyObj.transform.position;
        joyPos.z += 1;
        joyObj.transform.position = joyPos;
        joyObj.transform.parent = removableObj.transform;
        joyGUI = joyObj.guiTexture;
        joyGUI.pixelInset = new Rect(w * 0.1f, w * 0.1f, w * 0.125f, w * 0.125f);
        stick = (Joystick)joyObj.GetComponent(typeof(Joystick));
        scrVig.pixelInset = new Rect(0, 0, w, h);
        Color vigColor = scrVig.color;
        vigColor.a = 0;
        scrVig.color = vigColor;
        // dmg follows the equipped weapon, and ChangeGun updates it from dmgs.
        dmg = dmgs[0];
        enemTag = "B";
        // The scene must contain objects named FirePosA and ScoreBoardObj. GameObject.Find returns
        // null otherwise, and Start then stops with a null reference.
        firePos = GameObject.Find("FirePosA").transform;
        GameObject scoreBoardObj = GameObject.Find("ScoreBoardObj");
        ScoreBoard = (ScoreBoard_single)scoreBoardObj.GetComponent("ScoreBoard_single");
        ScoreBoard.Add(gameObject);
        // Spawn points come from the side opposite enemTag: with "B", the player uses the SpawnerA
        // objects.
        string spawnTag = "SpawnerB";
        if (enemTag == "B")
        {
            spawnTag = "SpawnerA";
        }
        GameObject[] spawners = GameObject.FindGameObjectsWithTag(spawnTag);
        spawnPos = new Transform[spawners.Length];
        for (int i = 0; spawnPos.Length > i; i++)
        {
            spawnPos[i] = spawners[i].transform;
        }
    }

    public virtual void Update()
    {
        // Frame order: health regeneration, look input, camera and body rotation, movement,
        // firing, recoil recovery, arm sway, bolt, head bob, gun camera, then vignette.
        dTime = Time.deltaTime;
        if (hpRegen <= 0)
        {
            // Regenerates 7.5 health per second up to 100. For example, going from 40 to 100 takes
            // 8 s.
            currentHealth += dTime * 7.5f;
            if (currentHealth >= 100)
            {
                currentHealth = 100;
            }
            string _currentHealth = Mathf.RoundToInt(currentHealth).ToString();
            healthTxt.text = "+ " + _currentHealth;
        }
        else
        {
            hpRegen -= dTime;
        }
        // The joystick output is added to the keyboard axes below, so both can move the player.
        jSPos = stick.position;
        if (isPC)
        {            
            // Mouse look scales by spd / 7.5 and sensitivity / 50. With spd 10 and sensitivity 50,
            // one mouse unit turns 1.33 degrees, and less while aiming halves spd.
            toAngY += Input.GetAxis("Mouse X") * (spd / 7.5f) * (sensitivity / 50);
            toAngX -= Input.GetAxis("Mouse Y") * (spd / 7.5f) * (sensitivity / 50);
            // Dividing by dTime turns the per-frame mouse delta into a rate, which then eases into
            // smtDeltaPos for sway.
            smtDeltaPos.x = Mathf.Lerp(smtDeltaPos.x, Input.GetAxis("Mouse X") * 10 * (1 / dTime) * 0.005f, dTime * 15);
            smtDeltaPos.y = Mathf.Lerp(smtDeltaPos.y, Input.GetAxis("Mouse Y") * 10 * (1 / dTime) * 0.005f, dTime * 15);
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
                StartCoroutine(Ads());
            }
            // Scroll switching works only while the arm rests at exactly zero x and z, the pose
            // that Reload and ChangeGun set when they finish.
            if (isChanging == false && armAxis0.localEulerAngles.x == 0 && armAxis0.localEulerAngles.z == 0)
            {
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    StartCoroutine(ChangeGun(-1));
                }
                else
                {
                    if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        StartCoroutine(ChangeGun(1));
                    }
                }
            }
            // Escape frees the cursor and opens the pause menu.
            if (Input.GetKeyDown("escape"))
            {
                Screen.lockCursor = false;
                Screen.showCursor = true;
                showMenu = true;
                enableBtns = false;
            }
            if (Input.GetKeyDown("r"))
            {
                StartCoroutine(Reload());
            }
        }
        else
        {
            // Touches are processed in order, so a later touch overwrites the shared hit flags and
            // touchPos left by an earlier one.
            Vector2 touchPos = Vector2.zero;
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
                Touch t = touches[i];
                if (t.phase == TouchPhase.Began)
                {
                    // A new touch in the left third recentres the joystick and its base on the
                    // finger.
                    if (t.position.x < w / 3)
                    {
                        joyGUI.pixelInset = joyBaseGUI.pixelInset = stick.defaultRect = new Rect(t.position.x - w * 0.125f / 2, t.position.y - w * 0.125f / 2, w * 0.125f, w * 0.125f);
                        stick.New();
                    }
                }
                // Hit tests run for every touch phase, but the buttons act only when a touch
                // begins.
                if (enableBtns)
                {
                    hitFire = fBtn.HitTest(t.position);
                    hitPause = pauseBtnTex.HitTest(t.position);
                    hitScoreBoard = sbBtnTex.HitTest(t.position);
                    hitAds = adsBtnTex.HitTest(t.position);
                    hitPrev = false;
                    hitNext = false;
                    hitReload = false;
                    if (cPrev.Contains(t.position))
                    {
                        hitPrev = true;
                    }
                    if (cNext.Contains(t.position))
                    {
                        hitNext = true;
                    }
                    if (reload.Contains(t.position))
                    {
                        hitReload = true;
                    }
                }
                if (t.phase == TouchPhase.Began)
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
                        StartCoroutine(Ads());
                    }
                    if (hitPrev)
                    {
                        StartCoroutine(ChangeGun(-1));
                    }
                    if (hitNext)
                    {
                        StartCoroutine(ChangeGun(1));
                    }
                    if (hitReload)
                    {
                        StartCoroutine(Reload());
                    }
                }
                // Lifting a finger on the right side stops firing. Lifting one on the left side
                // hides the scoreboard.
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (t.position.x > w / 3)
                    {
                        fireGun = false;
                        fireTimer = 0;
                    }
                    else
                    {
                        ScoreBoard.showSb = false;
                    }
                }
                if (t.position.x > w / 3)
                {
                    // Mode 1 turns by the finger's movement this frame.
                    if (t.phase == TouchPhase.Moved && lookInputMode == 1)
                    {
                        touchPos = t.deltaPosition * Time.smoothDeltaTime;
                    }
                    // Mode 0 only records the finger here. The easing toward it happens after the
                    // loop.
                    if (lookInputMode == 0)
                    {
                        if (t.phase == TouchPhase.Began)
                        {
                            leapPos = leap2Pos = t.position;
                        }
                        else
                        {
                            if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                            {
                                leap2Pos = t.position;
                            }
                        }
                    }
                    // Mode 2 turns by the offset from where the finger landed. A finger held 100
                    // px to the right gives touchPos.x 0.25 every frame.
                    if (lookInputMode == 2)
                    {
                        if (t.phase == TouchPhase.Began)
                        {
                            bgnPos = t.position;
                        }
                        else
                        {
                            if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                            {
                                touchPos = (t.position - bgnPos) * 0.0025f;
                            }
                        }
                    }
                }
            }
            if (lookInputMode == 0)
            {
                // leapPos closes on leap2Pos each frame, and the remaining gap times dTime is the
                // turn. A swipe therefore keeps turning briefly after the finger stops.
                leapPos = Vector2.Lerp(leapPos, leap2Pos, Time.smoothDeltaTime * 13);
                touchPos = (leap2Pos - leapPos) * dTime;
            }
            // Touch deltas are in pixels and divided by w, so the same movement as a fraction of
            // screen width gives the same turn at any resolution.
            float yawDelta = (spd / 7.5f) * (sensitivity / 50) * touchPos.x * 20000 / w;
            float pitchDelta = (spd / 7.5f) * (sensitivity / 50) * touchPos.y * 20000 / w;
            smtDeltaPos.x = Mathf.Lerp(smtDeltaPos.x, yawDelta, dTime * smtVal);
            smtDeltaPos.y = Mathf.Lerp(smtDeltaPos.y, pitchDelta, dTime * smtVal);
            toAngX -= pitchDelta;
            toAngY += yawDelta;
        }
        // Pitch is clamped to ±80 degrees and applied to the camera. Yaw is unbounded and turns
        // the whole body.
        toAngX = Mathf.Clamp(toAngX, -80, 80);
        Vector3 camAngles = camTf.localEulerAngles;
        camAngles.x = toAngX;
        camTf.localEulerAngles = camAngles;
        Vector3 bodyAngles = tf.eulerAngles;
        bodyAngles.y = toAngY;
        tf.eulerAngles = bodyAngles;
        // Keyboard axes plus joystick, turned into world space by the body's yaw, scaled by spd
        // and given the constant grv downward.
        moveDirection = new Vector3((Input.GetAxis("Horizontal") + jSPos.x), 0.0f, (Input.GetAxis("Vertical") + jSPos.y));
        moveDirection = tf.TransformDirection(moveDirection);
        moveDirection *= spd;
        moveDirection.y = moveDirection.y + grv;
        // The player does not move while the menu is open or during Respawn.
        if (enableBtns)
        {
            ctrl.Move(moveDirection * dTime);
        }
        // A shot fires only when no switch or reload is running, the trigger is held and the delay
        // since the last shot has passed.
        if (!isChanging && !isReloading && fireGun && !(Time.time <= nextFire))
        {
            // An empty magazine starts a reload instead of a shot.
            if (mag[@using] != 0)
            {
                nextFire = Time.time + 1 / (fireRate[@using] / 60);
                isFire = true;
                Fire();
                // Sideways kick = clamp(fireTimer, 0.15, 0.75) * acu.x * a random 0 to 1. The sign
                // comes from Random.Range(-1, 1), which returns -1 or 0, and Mathf.Sign gives 1
                // for 0.
                float kickY = Mathf.Clamp(fireTimer, 0.15f, 0.75f) * acu[@using].x * Random.Range(0.0f, 1.0f) * Mathf.Sign(Random.Range(-1, 1));
                Vector3 kickAngles = camAxis0.localEulerAngles;
                kickAngles.y = kickY;
                camAxis0.localEulerAngles = kickAngles;
                // The upward kick subtracts from whatever pitch has not yet recovered. With acu.y
                // 2 and fireTimer at its 0.75 cap, each shot adds 1.125 to 1.5 degrees.
                float kickX = camAxis0.localEulerAngles.x - Mathf.Clamp(fireTimer, 0.15f, 0.75f) * acu[@using].y * Random.Range(0.75f, 1.0f);
                kickAngles = camAxis0.localEulerAngles;
                kickAngles.x = kickX;
                camAxis0.localEulerAngles = kickAngles;
                recAng = rec[@using];
                // The bolt jumps to its back position on each shot and returns forward further
                // down.
                Vector3 boltPosition = bolt[@using].localPosition;
                boltPosition.y = boltPos[@using];
                bolt[@using].localPosition = boltPosition;
                mag[@using] = mag[@using] - 1;
                ammoTxt.text = mag[@using] + " / " + amo[@using];
            }
            else
            {
                StartCoroutine(Reload());
            }
        }
        else
        {
            isFire = false;
        }
        // The camera kick eases back to zero each frame, pitch faster than yaw.
        float recoverY = Mathf.LerpAngle(camAxis0.localEulerAngles.y, 0, dTime * 4);
        Vector3 recoverAngles = camAxis0.localEulerAngles;
        recoverAngles.y = recoverY;
        camAxis0.localEulerAngles = recoverAngles;
        float recoverX = Mathf.LerpAngle(camAxis0.localEulerAngles.x, 0, dTime * 6);
        recoverAngles = camAxis0.localEulerAngles;
        recoverAngles.x = recoverX;
        camAxis0.localEulerAngles = recoverAngles;
        // The arm tilts toward the smoothed look movement and the side bob, offset by recAng.
        // Handguns use x for horizontal and z for vertical, swapped from other weapons. Aiming
        // shrinks the range from ±3 to ±0.3 degrees and makes the easing ten times faster.
        if (!isHG[@using])
        {
            if (isAiming == false)
            {
                float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.x * 0.8f + sideBob * 0.5f, -3, 3), dTime * 6);
                Vector3 swayAngles = armAxis1.localEulerAngles;
                swayAngles.z = swayZ;
                armAxis1.localEulerAngles = swayAngles;
                // A larger recAng speeds the easing: recAng 3 multiplies the rate by 6.
                float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(-smtDeltaPos.y * 0.8f * 1 + recAng, -3 + recAng, 3 + recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99));
                swayAngles = armAxis1.localEulerAngles;
                swayAngles.x = swayX;
                armAxis1.localEulerAngles = swayAngles;
            }
            else
            {
                float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.x * 0.8f * 0.1f, -0.3f, 0.3f), dTime * 6 * 10);
                Vector3 swayAngles = armAxis1.localEulerAngles;
                swayAngles.z = swayZ;
                armAxis1.localEulerAngles = swayAngles;
                float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(-smtDeltaPos.y * 0.8f * 0.1f * 1 + recAng, -0.3f + recAng, 0.3f + recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99) * 10);
                swayAngles = armAxis1.localEulerAngles;
                swayAngles.x = swayX;
                armAxis1.localEulerAngles = swayAngles;
            }
        }
        else
        {
            if (isAiming == false)
            {
                float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(smtDeltaPos.x * 0.8f + sideBob * 0.5f, -3, 3), dTime * 6);
                Vector3 swayAngles = armAxis1.localEulerAngles;
                swayAngles.x = swayX;
                armAxis1.localEulerAngles = swayAngles;
                float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.y * 0.8f * 1 - recAng, -3 - recAng, 3 - recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99));
                swayAngles = armAxis1.localEulerAngles;
                swayAngles.z = swayZ;
                armAxis1.localEulerAngles = swayAngles;
            }
            else
            {
                float swayX = Mathf.LerpAngle(armAxis1.localEulerAngles.x, Mathf.Clamp(smtDeltaPos.x * 0.8f * 0.1f, -0.3f, 0.3f), dTime * 6 * 10);
                Vector3 swayAngles = armAxis1.localEulerAngles;
                swayAngles.x = swayX;
                armAxis1.localEulerAngles = swayAngles;
                float swayZ = Mathf.LerpAngle(armAxis1.localEulerAngles.z, Mathf.Clamp(smtDeltaPos.y * 0.8f * 0.1f * 1 - recAng, -0.3f - recAng, 0.3f - recAng), dTime * 6 * Mathf.Clamp(Mathf.Abs(recAng * 2), 1, 99) * 10);
                swayAngles = armAxis1.localEulerAngles;
                swayAngles.z = swayZ;
                armAxis1.localEulerAngles = swayAngles;
            }
        }
        // recAng decays after the sway step has read it, so each kick reaches the arm at least
        // once before fading.
        recAng = Mathf.Lerp(recAng, 0, dTime * 10);
        // With rounds left, the bolt moves forward at a speed proportional to fireRate and its
        // travel. An empty weapon holds it at the back position.
        if (mag[@using] != 0)
        {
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
        float _sinWave = 0.0f;
        float _sinWave2 = 0.0f;
        // Bob strength follows movement. Full forward at spd 10 targets 2, which the clamp below
        // limits to 1. While aiming, the smoothed values are multiplied by 0.1 every frame.
        float _hVal = moveDirection.z * 0.2f;
        float _vVal = moveDirection.x * 0.2f;
        horizontal = Mathf.Lerp(horizontal, _hVal, dTime * 11);
        vertical = Mathf.Lerp(vertical, _vVal, dTime * 11);
        if (isAiming)
        {
            horizontal *= 0.1f;
            vertical *= 0.1f;
        }
        float _inputModule = Mathf.Abs(horizontal) + Mathf.Abs(vertical);
        _inputModule = Mathf.Clamp(_inputModule, 0, 1);
        if (Mathf.Abs(horizontal) == 0 && Mathf.Abs(vertical) == 0)
        {
            timer = 0.0f;
            timer2 = 0.0f;
        }
        else
        {
            _sinWave = Mathf.Sin(timer);
            // At full input, timer advances bobbingSpeed * 60 radians per second (10.8 with the
            // default 0.18) and wraps past 2π.
            timer += bobbingSpeed * _inputModule * dTime * 60;
            if (timer > Mathf.PI * 2)
            {
                timer -= (Mathf.PI * 2);
            }
            _sinWave2 = Mathf.Sin(timer2);
            timer2 += bobbingSpeed * _inputModule * dTime * 60 * 0.5f;
            if (timer2 > Mathf.PI * 2)
            {
                timer2 -= (Mathf.PI * 2);
            }
        }
        // Arm height swings around midpoint by up to bobbingAmount. The defaults give a range of
        // 1.8 to 2.2.
        if (_sinWave != 0)
        {
            float _strongVal = (_sinWave * bobbingAmount);
            _strongVal = (_inputModule * _strongVal);
            float _translatedStrongVal = midpoint + _strongVal;
            Vector3 armPosition = armAxis1.localPosition;
            armPosition.y = _translatedStrongVal;
            armAxis1.localPosition = armPosition;
        }
        else
        {
            Vector3 armPosition = armAxis1.localPosition;
            armPosition.y = midpoint;
            armAxis1.localPosition = armPosition;
        }
        // The sway step reads sideBob on the next frame.
        if (_sinWave2 != 0)
        {
            sideBob = Mathf.Sin(timer2);
        }
        else
        {
            sideBob = 0;
        }
        // While aiming, the gun camera tilts with the arm's pitch.
        if (isAiming == true)
        {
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
        // The vignette, which ApplyDamage raises to 0.5, fades toward a resting alpha of 0.2.
        float _vigA = Mathf.Lerp(scrVig.color.a, 0.2f, dTime * 0.75f);
        Color vigColor = scrVig.color;
        vigColor.a = _vigA;
        scrVig.color = vigColor;
    }

    /// <summary>
    /// Toggles aiming down the sights, and does nothing during a reload or a weapon change.
    /// </summary>
    public virtual IEnumerator Ads()
    {
        if (isReloading || isChanging)
        {
            yield break;
        }
        // Setting doneAim stops any earlier Ads loop. The one-frame wait lets that loop exit
        // before this call starts its own.
        doneAim = true;
        fireTimer = 0;
        yield return null;
        float AdsSpd = 11;
        if (isAiming == false)
        {
            isAiming = true;
            doneAim = false;
            // Aiming halves spd, which also halves look speed. Weapons 6 and 10 halve it again,
            // show the reticle at alpha 0.5, and zoom to 15 degrees with the gun camera at 4.5.
            spd *= 0.5f;
            float adsFov = 40;
            float gunFov = 1;
            if (@using == 6 || @using == 10)
            {
                adsFov = 15;
                gunFov = 0.3f;
                Color rtclColor = rtcl.guiTexture.color;
                rtclColor.a = 0.5f;
                rtcl.guiTexture.color = rtclColor;
                spd *= 0.5f;
            }
            while (doneAim == false)            
            {
                lvlCam.fieldOfView = Mathf.Lerp(lvlCam.fieldOfView, adsFov, dTime * AdsSpd);
                gunCam.fieldOfView = Mathf.Lerp(gunCam.fieldOfView, adsFov * gunFov, dTime * AdsSpd);
                armAxis2.localPosition = Vector3.Lerp(armAxis2.localPosition, adsPos[@using], dTime * AdsSpd);
                // Aiming in ends once the field of view is within 0.1 of the target and the arm's
                // x and y match adsPos to within 0.00001.
                if (lvlCam.fieldOfView - adsFov <= 0.1f)
                {
                    if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.x) - Mathf.Abs(adsPos[@using].x)) <= 0.00001f)
                    {
                        if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.y) - Mathf.Abs(adsPos[@using].y)) <= 0.00001f)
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
            // Leaving aim undoes the speed changes: it doubles spd for weapons 6 and 10, then
            // doubles it again for every weapon.
            if (@using == 6 || @using == 10)
            {
                Color rtclColor = rtcl.guiTexture.color;
                rtclColor.a = 0;
                rtcl.guiTexture.color = rtclColor;
                spd *= 2;
            }
            isAiming = false;
            doneAim = false;
            spd *= 2;
            // Local arm position that the arm returns to when aiming ends.
            Vector3 defPos = new Vector3(0.008185359f, 1.328055f, 0.398308f);
            while (doneAim == false)            
            {
                lvlCam.fieldOfView = Mathf.Lerp(lvlCam.fieldOfView, 60, dTime * AdsSpd);
                gunCam.fieldOfView = Mathf.Lerp(gunCam.fieldOfView, 60, dTime * AdsSpd);
                armAxis2.localPosition = Vector3.Lerp(armAxis2.localPosition, defPos, dTime * AdsSpd);
                if (Mathf.Abs(lvlCam.fieldOfView - 60) <= 0.1f)
                {
                    if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.x) - Mathf.Abs(defPos.x)) <= 0.00001f)
                    {
                        if (Mathf.Abs(Mathf.Abs(armAxis2.localPosition.y) - Mathf.Abs(defPos.y)) <= 0.00001f)
                        {
                            doneAim = true;
                        }
                    }
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Performs one hitscan shot. Update calls it only when the fire rules pass.
    /// </summary>
    public virtual void Fire()
    {
        firePos.position = tf.position;
        FireSfx();
        StartCoroutine(MuzzleFlash());
        RaycastHit hit = new RaycastHit();
        // fireTimer grows by one frame's time per shot, so the kick grows stronger as a burst goes
        // on.
        fireTimer += dTime;
        // The ray starts at the camera and ignores layer 13. Only a collider tagged enemTag takes
        // damage.
        if (Physics.Raycast(camTf.position, camTf.forward, out hit, Mathf.Infinity, ~(1 << 13)))
        {
            var _col = hit.collider;
            if (_col.tag == enemTag)
            {
                Vector3 _point = hit.point;
                Instantiate(bld, _point, Quaternion.identity);
                // Damage message layout, shared with ApplyDamage: [damage, shooter number, x, z].
                // Damage scales with hit height: with dmg 11, a hit 1.0 above the collider's y -
                // 1.65 deals 11, and a hit 2.0 above deals 22.
                float[] _dmgArr = {dmg * (_point.y - (_col.transform.position.y - 1.65f)), 0, tf.position.x, tf.position.z};
                _col.gameObject.SendMessage("ApplyDamage", _dmgArr);
            }
        }
        Debug.DrawRay(camTf.position, camTf.forward * 100, Color.red, 1);
    }

    public virtual void FireSfx()
    {
        audio.PlayOneShot(fireSfx[@using], sfxVol[@using]);
    }

    /// <summary>
    /// Places the flash at the weapon's flashPos and gives each part a random size between
    /// flashSize.x and flashSize.y and a random tilt of up to 40 degrees. After 0.05 s it hides the
    /// flash unless Update fired again on that frame.
    /// </summary>
    public virtual IEnumerator MuzzleFlash()
    {
        flashPar.active = true;
        flashPar.position = flashPos[@using].position;
        flashPar.eulerAngles = flashPos[@using].eulerAngles;
        for (int i = 0; flash.Length > i; i++)
        {
            float _size = Random.Range(flashSize[@using].x, flashSize[@using].y);
            flash[i].localScale = new Vector3(_size, _size, _size);
            flash[i].localEulerAngles = new Vector3(-90 + Random.Range(-40, 40), Random.Range(-40, 40), Random.Range(-40, 40));
        }
        yield return new WaitForSeconds(0.05f);
        if (!isFire)
        {
            flashPar.active = false;
        }
    }

    /// <summary>
    /// Refused while a reload is running or ChangeGun holds canFire false, and also when the
    /// reserve is empty or the magazine is full.
    /// </summary>
    public virtual IEnumerator Reload()
    {
        if (isReloading || !canFire)
        {
            yield break;
        }
        if (amo[@using] == 0 || mag[@using] == magCap[@using])
        {
            yield break;
        }
        fireTimer = 0;
        // An active aim is cancelled first, and Ads runs alongside as its own coroutine.
        if (isAiming)
        {
            StartCoroutine(Ads());
        }
        isReloading = true;
        canFire = false;
        // The arm tilts down toward 23 degrees on x, or toward -23 on z for handguns, until it is
        // within 5 degrees of that angle.
        if (!isHG[@using])
        {
            while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 23) > 5)
            {
                var _angX = Mathf.Lerp(armAxis0.localEulerAngles.x, 23, dTime * 5);
                var _rot = armAxis0.localEulerAngles;
                _rot.x = _angX;
                armAxis0.localEulerAngles = _rot;
                yield return null;
            }
        }
        else
        {
            while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, -23)) > 5)
            {
                var _angZ = Mathf.LerpAngle(armAxis0.localEulerAngles.z, -23, dTime * 5);
                var _rot = armAxis0.localEulerAngles;
                _rot.z = _angZ;
                armAxis0.localEulerAngles = _rot;
                yield return null;
            }
        }
        yield return new WaitForSeconds(relTime[@using]);
        // Rounds move after the relTime wait. The magazine ends at min(mag + amo, magCap). With
        // magCap 30, mag 10 and amo 5: space is 20, amo becomes -15, mag becomes 15, then amo is
        // clamped to 0.
        int space = magCap[@using] - mag[@using];
        amo[@using] = amo[@using] - space;
        mag[@using] = Mathf.Clamp(magCap[@using] + amo[@using], 0, magCap[@using]);
        // When a fully empty magazine is refilled completely, one round goes back to the reserve.
        // For example, magCap 30, mag 0 and amo 100 ends at 29 / 71.
        if (magCap[@using] == space && magCap[@using] == mag[@using])
        {
            amo[@using] = amo[@using] + 1;
            mag[@using] = mag[@using] - 1;
        }
        if (amo[@using] <= 0)
        {
            amo[@using] = 0;
        }
        ammoTxt.text = mag[@using] + " / " + amo[@using];
        // isReloading clears once the arm is within 5 degrees of rest, so firing resumes just
        // before the raise ends. canFire comes back only at the very end, after the arm is snapped
        // to exactly zero.
        if (!isHG[@using])
        {
            while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0) < -0.1f)
            {
                var _angX = Mathf.Lerp(armAxis0.localEulerAngles.x, 0, dTime * 7);
                var _rot = armAxis0.localEulerAngles;
                _rot.x = _angX;
                armAxis0.localEulerAngles = _rot;
                if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0)) < 5)
                {
                    isReloading = false;
                }
                yield return null;
            }
            var _rest = armAxis0.localEulerAngles;
            _rest.x = 0;
            armAxis0.localEulerAngles = _rest;
        }
        else
        {
            while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) > 0.1f)
            {
                var _angZ = Mathf.LerpAngle(armAxis0.localEulerAngles.z, 0, dTime * 7);
                var _rot = armAxis0.localEulerAngles;
                _rot.z = _angZ;
                armAxis0.localEulerAngles = _rot;
                if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) < 5)
                {
                    isReloading = false;
                }
                yield return null;
            }
            var _rest = armAxis0.localEulerAngles;
            _rest.z = 0;
            armAxis0.localEulerAngles = _rest;
        }
        isReloading = false;
        canFire = true;
    }

    /// <summary>
    /// Lowers the current weapon, steps slot by dir, equips the weapon that slot maps to, then
    /// raises it. dir 0 re-equips the current slot.
    /// </summary>
    public virtual IEnumerator ChangeGun(int dir)
    {
        if (isReloading || !canFire)
        {
            yield break;
        }
        fireTimer = 0;
        if (isAiming)
        {
            StartCoroutine(Ads());
        }
        isChanging = true;
        canFire = false;
        // The arm drops toward 60 degrees on x, or toward -60 on z for handguns, before the
        // switch.
        if (!isHG[@using])
        {
            while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 60) > 5)
            {
                var _angX = Mathf.Lerp(armAxis0.localEulerAngles.x, 60, dTime * 5);
                var _rot = armAxis0.localEulerAngles;
                _rot.x = _angX;
                armAxis0.localEulerAngles = _rot;
                yield return null;
            }
        }
        else
        {
            while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, -60)) > 5)
            {
                var _angZ = Mathf.LerpAngle(armAxis0.localEulerAngles.z, -60, dTime * 5);
                var _rot = armAxis0.localEulerAngles;
                _rot.z = _angZ;
                armAxis0.localEulerAngles = _rot;
                yield return null;
            }
        }
        guns[@using].active = false;
        // slot wraps within 0 to 2: 2 + 1 gives 0 and 0 - 1 gives 2.
        slot = slot + dir;
        if (slot == 3)
        {
            slot = 0;
        }
        if (slot == -1)
        {
            slot = 2;
        }
        @using = LevelSelector_single.wepSlot[slot];
        // Weapons 6 and 10 get scopeTex as a hidden reticle, which Ads shows at alpha 0.5. All
        // other weapons show rtclTex at alpha 0.5.
        if (@using == 6 || @using == 10)
        {
            var _color = rtcl.guiTexture.color;
            _color.a = 0;
            rtcl.guiTexture.color = _color;
            rtcl.guiTexture.texture = scopeTex;
        }
        else
        {
            var _color = rtcl.guiTexture.color;
            _color.a = 0.5f;
            rtcl.guiTexture.color = _color;
            rtcl.guiTexture.texture = rtclTex;
        }
        // The new arm starts turned away (z 320 for handguns, x 60 otherwise), and the loops below
        // swing it back to zero.
        if (isHG[@using])
        {
            var _rot1 = armAxis0.localEulerAngles;
            _rot1.x = 90;
            armAxis0.localEulerAngles = _rot1;
            var _rot2 = armAxis0.localEulerAngles;
            _rot2.y = -90;
            armAxis0.localEulerAngles = _rot2;
            var _rot3 = armAxis0.localEulerAngles;
            _rot3.x = 0;
            armAxis0.localEulerAngles = _rot3;
            var _rot4 = armAxis0.localEulerAngles;
            _rot4.z = 320;
            armAxis0.localEulerAngles = _rot4;
        }
        else
        {
            var _rot1 = armAxis0.localEulerAngles;
            _rot1.y = 0;
            armAxis0.localEulerAngles = _rot1;
            var _rot2 = armAxis0.localEulerAngles;
            _rot2.z = 0;
            armAxis0.localEulerAngles = _rot2;
            var _rot3 = armAxis0.localEulerAngles;
            _rot3.x = 60;
            armAxis0.localEulerAngles = _rot3;
        }
        guns[@using].active = true;
        ammoTxt.text = mag[@using] + " / " + amo[@using];
        dmg = dmgs[@using];
        // The same raise as at the end of Reload: isChanging clears near rest and canFire only at
        // the end.
        if (!isHG[@using])
        {
            while (Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0) < -0.1f)
            {
                var _angX = Mathf.Lerp(armAxis0.localEulerAngles.x, 0, dTime * 7);
                var _rot = armAxis0.localEulerAngles;
                _rot.x = _angX;
                armAxis0.localEulerAngles = _rot;
                if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.x, 0)) < 5)
                {
                    isChanging = false;
                }
                yield return null;
            }
            var _rest = armAxis0.localEulerAngles;
            _rest.x = 0;
            armAxis0.localEulerAngles = _rest;
        }
        else
        {
            while (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) > 0.1f)
            {
                var _angZ = Mathf.LerpAngle(armAxis0.localEulerAngles.z, 0, dTime * 7);
                var _rot = armAxis0.localEulerAngles;
                _rot.z = _angZ;
                armAxis0.localEulerAngles = _rot;
                if (Mathf.Abs(Mathf.DeltaAngle(armAxis0.localEulerAngles.z, 0)) < 5)
                {
                    isChanging = false;
                }
                yield return null;
            }
            var _rest = armAxis0.localEulerAngles;
            _rest.z = 0;
            armAxis0.localEulerAngles = _rest;
        }
        isChanging = false;
        canFire = true;
    }

    /// <summary>
    /// Runs on death with the killer's position. It leaves a ragdoll, moves the player to a spawn
    /// point, and restores ammo and health once the ragdoll is gone.
    /// </summary>
    public virtual IEnumerator Respawn(Vector3 killPos)
    {
        enableBtns = false;
        fireGun = false;
        GameObject _ragDollObj = (GameObject)Instantiate(ragDoll, tf.position, tf.rotation);
        // The ragdoll continues the run animation from the same time, gets a random spin, and is
        // pushed away from killPos by an offset capped at 6 units, times 100.
        _ragDollObj.animation["run"].time = animation["run"].time;
        _ragDollObj.rigidbody.AddTorque(Vector3.up * Random.Range(-300.0f, 300.0f));
        _ragDollObj.rigidbody.AddForce(Vector3.ClampMagnitude(tf.position - killPos, 6) * 100);
        _ragDollObj.SendMessage("CameraON");
        // Picks a random entry of spawnPos, or the origin if Start found no spawn objects.
        if (spawnPos.Length != 0)
        {
            tf.position = spawnPos[Random.Range(0, spawnPos.Length)].transform.position;
        }
        else
        {
            tf.position = Vector3.zero;
        }
        // Waits until the ragdoll is destroyed, at which point the Unity object tests false.
        while (_ragDollObj)
        {
            yield return null;
        }
        // Every weapon gets a full magazine and 200 rounds in reserve.
        for (int i = 0; mag.Length > i; i++)
        {
            mag[i] = magCap[i];
            amo[i] = 200;
        }
        ammoTxt.text = mag[@using] + " / " + amo[@using];
        enableBtns = true;
        // Health is not reset until here. While it is at or below zero, ApplyDamage ignores hits.
        currentHealth = 100;
        healthTxt.text = "+ " + currentHealth;
    }

    /// <summary>
    /// Receives [damage, shooter number, x, z] through SendMessage.
    /// </summary>
    public virtual void ApplyDamage(float[] dmgInf)
    {
        // Hits are ignored while dead, so each death is counted once.
        if (currentHealth <= 0)
        {
            return;
        }
        currentHealth -= dmgInf[0];
        // Each hit restarts the 7.5 s delay before regeneration.
        hpRegen = 7.5f;
        audio.PlayOneShot(hitSfx, 0.9f);
        if (currentHealth <= 0)
        {
            // The shooter number is credited on the scoreboard and shown as a bot in the kill log.
            // The killer's position uses this player's own y.
            int _payerNum = (int)dmgInf[1];
            ScoreBoard.AddScore(_payerNum, 0, 0);
            ScoreBoard.PopUpKillLog("[ Bot" + _payerNum, "You ]", false);
            StartCoroutine(Respawn(new Vector3(dmgInf[2], tf.position.y, dmgInf[3])));
        }
        string _currentHealth = Mathf.RoundToInt(currentHealth).ToString();
        healthTxt.text = "+ " + _currentHealth;
        // Flashes the vignette to alpha 0.5, and Update fades it back to 0.2.
        Color vigColor = scrVig.color;
        vigColor.a = 0.5f;
        scrVig.color = vigColor;
    }

    /// <summary>
    /// Draws the pause menu while showMenu is set. The sliders and buttons write PlayerPrefs
    /// directly, so changes take effect at once.
    /// </summary>
    public virtual void OnGUI()
    {
        if (showMenu == true)
        {
            GUI.skin = guiSkin;
            // The menu is 0.8h tall, 1.9 times that wide, and centred. At 1280x720 it is 1094.4 by
            // 576 px, and _menuInterval is 115.2 px.
            Rect menu = new Rect((w - (h * 0.8f) * 1.9f) / 2, h * 0.1f, h * 0.8f * 1.9f, h * 0.8f);
            float _menuInterval = menu.height / 5;
            // A full-screen box, 10 px larger on each side, covers the game behind the menu.
            GUI.Box(new Rect(-10, -10, w + 20, h + 20), string.Empty);
            GUI.skin.box.alignment = TextAnchor.UpperCenter;
            GUI.Box(new Rect(menu.x, menu.y, menu.width, _menuInterval * 4 * 0.8f), "PauseMenu");
            GUI.skin.box.alignment = TextAnchor.MiddleCenter;
            GUI.Box(new Rect(menu.x, menu.y + _menuInterval / 2, menu.width * 0.2f, _menuInterval), "AimSensitivity");
            Rect se = new Rect(menu.x + menu.width * 0.2f, menu.y + _menuInterval / 2, menu.width * 0.8f, _menuInterval);
            GUI.Box(se, string.Empty);
            GUI.skin.horizontalSlider.overflow.bottom = (int)(se.height / 3);
            GUI.skin.horizontalSliderThumb.overflow.bottom = (int)(se.height / 3);
            se.x = se.x + menu.width * 0.05f;
            se.y = se.y + se.height / 3 * 0.8f;
            se.width = se.width - menu.width * 0.05f * 2;
            se.height = se.height / 3;
            // Sensitivity slider from 1 to 100, read back into sensitivity each time the menu is
            // drawn.
            PlayerPrefs.SetFloat("aimSensi", GUI.HorizontalSlider(se, PlayerPrefs.GetFloat("aimSensi"), 1, 100));
            sensitivity = PlayerPrefs.GetFloat("aimSensi");
            float _amBH = _menuInterval * 4 * 0.8f - _menuInterval * 2.5f;
            GUI.Box(new Rect(menu.x, menu.y + _menuInterval + _menuInterval / 2, menu.width * 0.2f, _amBH), "AimMode");
            float _amMenuX = menu.x + menu.width * 0.2f;
            float _amMenuY = menu.y + _menuInterval + _menuInterval / 2;
            float _amMenuW = menu.width * 0.8f;
            // One button per aim mode. The saved mode is shown in brackets, and a press changes
            // lookInputMode immediately.
            for (int _im = 0; 3 > _im; _im++)
            {
                string _butTxt = null;
                if (_im == 0)
                {
                    _butTxt = "smooth";
                }
                if (_im == 1)
                {
                    _butTxt = "quick";
                }
                if (_im == 2)
                {
                    _butTxt = "virtual stick";
                }
                if (_im == PlayerPrefs.GetInt("aimMode"))
                {
                    _butTxt = "[ " + _butTxt + " ]";
                }
                if (GUI.Button(new Rect(_amMenuX + _amMenuW / 3 * _im, _amMenuY, _amMenuW / 3, _amBH), _butTxt))
                {
                    lookInputMode = _im;
                    PlayerPrefs.SetInt("aimMode", _im);
                }
            }
            GUI.Box(new Rect(menu.x, menu.y + _menuInterval * 4 * 0.8f + _menuInterval, menu.width, _menuInterval), "If control is unstable,\nPlease change aim mode.");
            GUI.Box(new Rect(menu.x, menu.y + _menuInterval + _menuInterval / 2 + _amBH, menu.width * 0.2f, _menuInterval), "SoundVolume");
            Rect vu = new Rect(menu.x + menu.width * 0.2f, menu.y + _menuInterval + _menuInterval / 2 + _amBH, menu.width * 0.8f, _menuInterval);
            GUI.Box(vu, string.Empty);
            vu.x = vu.x + menu.width * 0.05f;
            vu.y = vu.y + vu.height / 3 * 0.8f;
            vu.width = vu.width - menu.width * 0.05f * 2;
            vu.height = vu.height / 3;
            // Volume runs from 0.01 to 1 and is applied to AudioListener immediately.
            PlayerPrefs.SetFloat("soundVol", GUI.HorizontalSlider(vu, PlayerPrefs.GetFloat("soundVol"), 0.01f, 1));
            AudioListener.volume = PlayerPrefs.GetFloat("soundVol");
            // Resume closes the menu and re-enables movement and buttons.
            if (GUI.Button(new Rect(menu.x + menu.width * 0.2f, menu.y + _menuInterval * 4 * 0.8f, menu.width * 0.8f, _menuInterval), "Resume"))
            {
                showMenu = false;
                enableBtns = true;
            }
            if (GUI.Button(new Rect(menu.x, menu.y + _menuInterval * 4 * 0.8f, menu.width * 0.2f, _menuInterval), "Disconnect"))
            {
                // Loads the LevelSelector_single scene.
                Application.LoadLevel("LevelSelector_single");
            }
        }
    }

    public virtual void Main()
    {
    }
}
