// What the scenes and prefabs of the Unity project would hold, built with plain values:
// only the objects the scripts look up or hold in their inspector fields. Art is blank.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Single-player level names; the menu's level and background texture arrays take their length
	/// from this list.
	/// </summary>
	public static readonly string[] Levels = { "Factory_single", "Harbor_single" };

	public static readonly string[] Strings = {
		"Bot", "Number", "Skill", "Enemy", "Match\nPoint", "Armory", "Back", "Play", "Settings", "Ally",
		"Weapons", "Slot 1", "Slot 2", "Slot 3", "Damage", "Rate of fire", "Stability", "Magazine", "Aim sensitivity", "Aim mode",
		"Volume", "Graphics", "Weapon locked", "Button\nposition", "High", "Medium", "Low", "Smooth", "Quick", "Stick" };

	public static readonly string[] GunNames = { "M4", "AK-47", "USP", "MP5", "SCAR", "M249", "L96", "FAMAS", "AUG", "Desert Eagle", "SVD" };
	/// <summary>
	/// This array and the three below run parallel to GunNames, index for index. They must stay 11
	/// long, because Figures, Guns and Rig all assume 11 guns.
	/// </summary>
	private static readonly bool[] handgun = { false, false, true, false, false, false, false, false, false, true, false };
	private static readonly int[] magazine = { 30, 30, 12, 30, 20, 100, 5, 25, 30, 7, 10 };
	private static readonly float[] rpm = { 750, 600, 300, 800, 600, 850, 40, 900, 680, 200, 120 };
	private static readonly float[] damage = { 11, 13, 9, 8, 14, 10, 40, 10, 12, 20, 30 };

	public static void Register()
	{
		// The registration order fixes the scene indices used by Application.LoadLevel(int):
		// choose is 0, LevelSelector_single 1, Factory_single 2, Harbor_single 3, main 4, Factory
		// 5 and Harbor 6.
		Engine.AddScene("choose", () => { });
		Engine.AddScene("LevelSelector_single", BuildMenu);
		foreach (string level in Levels) Engine.AddScene(level, BuildLevel);
		RegisterOnline();
	}

	internal static GameObject Obj(string name, GameObject parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// A child starts at its parent's origin; a root object keeps the position it was
			// created with.
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		// The tag is set only when one is given, which is how spawners and the player get the tags
		// they are found by.
		if (tag != null) go.tag = tag;
		return go;
	}

	internal static T Add<T>(GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }

	internal static Texture2D Tex(string name) { return new Texture2D(4, 4) { name = name }; }

	/// <summary>
	/// Textures are numbered from zero, so Texs("gun", 11) gives gun0 to gun10.
	/// </summary>
	internal static Texture2D[] Texs(string name, int n) { return Enumerable.Range(0, n).Select(i => Tex(name + i)).ToArray(); }

	// A prefab holding one GUITexture with a blank texture.
	internal static GameObject GuiPrefab(string name)
	{
		GameObject go = Engine.Prefab(name);
		Add<GUITexture>(go).texture = Tex(name);
		return go;
	}

	internal static Font KillLogFont() { return new Font { name = "KillLogFont", material = new Material() }; }

	/// <summary>
	/// Always 11 strings, one per gun, made from f(0) to f(10) by ToString; for example, an rpm of
	/// 750 gives "750".
	/// </summary>
	internal static string[] Figures(System.Func<int, object> f) { return Enumerable.Range(0, 11).Select(i => f(i).ToString()).ToArray(); }

	private static void BuildMenu()
	{
		LevelSelector_single ls = Add<LevelSelector_single>(Obj("LevelSelector"));
		ls.guiSkin = new GUISkin();
		// The menu gets its own copy, so changes it makes leave the shared list intact.
		ls.strings = (string[])Strings.Clone();
		ls.bgTexPrefab = GuiPrefab("Background");
		ls.bgTexs = Texs("bg", Levels.Length);
		ls.lvlTexs = Texs("level", Levels.Length);
		ls.lvlStrs = Levels;
		ls.botPrefab = BotPrefab();
		ls.gunName = GunNames;
		ls.gunTex = Texs("gun", 11);
		ls.gunDmg = Figures(i => damage[i]);
		ls.gunRpm = Figures(i => rpm[i]);
		ls.gunRec = Figures(i => 10 - (int)(damage[i] / 5));
		ls.gunAmo = Figures(i => magazine[i]);
		ls.rankTex = Tex("rank");
		ls.rtclTex = Tex("reticle");
		ls.scopeTex = Tex("scope");
		// The out arguments fill the menu's HUD fields directly.
		HudPrefabs(out ls.joy, out ls.joyBase, out ls.fireBtn, out ls.adsBtn, out ls.ammoBg, out ls.hpBg, out ls.pauseBtn, out ls.sbBtn);
	}

	internal static void HudPrefabs(out GameObject joy, out GameObject joyBase, out GameObject fireBtn, out GameObject adsBtn,
		out GameObject ammoBg, out GameObject hpBg, out GameObject pauseBtn, out GameObject sbBtn)
	{
		joy = GuiPrefab("Joystick");
		// Only the joystick prefab carries the Joystick script; the other HUD prefabs are bare
		// GUITextures.
		Add<Joystick>(joy);
		joyBase = GuiPrefab("JoystickBase");
		fireBtn = GuiPrefab("FireButton");
		adsBtn = GuiPrefab("AimButton");
		ammoBg = GuiPrefab("AmmoBox");
		hpBg = GuiPrefab("HealthBox");
		pauseBtn = GuiPrefab("PauseButton");
		sbBtn = GuiPrefab("ScoreBoardButton");
	}

	internal static GameObject BotPrefab()
	{
		GameObject bot = Engine.Prefab("Bot");
		Bot b = Add<Bot>(bot);
		Add<CharacterController>(bot).center = new Vector3(0, 1, 0);
		b.ragDoll = BotRagdollPrefab();
		// The team colours differ only in red and blue: A is (0, 0.588, 1) and B is (1, 0.588, 0).
		b.teamMatA = new Material { name = "TeamA", color = new Color(0, 0.5882353f, 1) };
		b.teamMatB = new Material { name = "TeamB", color = new Color(1, 0.5882353f, 0) };
		return bot;
	}

	// A bot's ragdoll: its body takes the team material; no camera or vignette shows.
	private static GameObject BotRagdollPrefab()
	{
		GameObject doll = Engine.Prefab("BotRagdoll");
		Ragdoll r = Add<Ragdoll>(doll);
		r.bodyMesh = Obj("body", doll);
		// The ragdoll body gets a Renderer but no material, unlike the online meshes built by
		// Mesh.
		Add<Renderer>(r.bodyMesh);
		r.vig = Obj("vig", doll).transform;
		Add<Rigidbody>(doll);
		return doll;
	}

	// Spawners facing each other across the origin.
	internal static void Spawners()
	{
		// Two passes place spawners at x = −4 and x = 4. Team A's pair sits at z = −30, and team
		// B's pair sits at z = 30, turned 180 degrees.
		for (int i = 0; i < 2; i++)
		{
			Obj("SpawnerA", null, "SpawnerA").transform.position = new Vector3(-4 + 8 * i, 0, -30);
			GameObject b = Obj("SpawnerB", null, "SpawnerB");
			b.transform.position = new Vector3(-4 + 8 * i, 0, 30);
			b.transform.eulerAngles = new Vector3(0, 180, 0);
		}
	}

	private static void BuildLevel()
	{
		ScoreBoard_single sb = Add<ScoreBoard_single>(Obj("ScoreBoardObj"));
		sb.guiSkin = new GUISkin();
		sb.scrDspBg = GuiPrefab("ScoreBack");
		sb.killLogFont = KillLogFont();
		sb.rankTex = Tex("rank");
		Add<PositionReSetter>(Obj("FirePosA"));
		GameObject lvlCam = Obj("LevelCam");
		// The level camera and its listener start disabled.
		Add<Camera>(lvlCam).enabled = false;
		Add<AudioListener>(lvlCam).enabled = false;
		Spawners();
		// The player is tagged "A" and placed at z = −30, midway between the two A spawners.
		GameObject player = Obj("Player_run_res_single", null, "A");
		player.transform.position = new Vector3(0, 0, -30);
		Player_single p = Add<Player_single>(player);
		Rig(p, player);
		// The reticle texture is read back from the object Rig created, so this line must follow
		// Rig.
		p.rtclTex = p.rtcl.guiTexture.texture as Texture2D;
		p.scopeTex = Tex("scope");
		p.hitSfx = new AudioClip { name = "hit" };
		// Every gun's third-person position starts at zero.
		p.tpGunsPos = new Vector3[11];
	}

	// What the offline and the online player share (fields of the same names): the HUD prefabs,
	// the first-person rig, the guns and their figures, reticle, vignette, ragdoll and body.
	internal static void Rig(MonoBehaviour p, GameObject player)
	{
		// GetField finds only public fields, so each name below must be a public field of p's
		// class; otherwise GetField gives null and the call throws.
		System.Action<string, object> set = (field, value) => p.GetType().GetField(field).SetValue(p, value);
		GameObject joy, joyBase, fireBtn, adsBtn, ammoBg, hpBg, pauseBtn, sbBtn;
		HudPrefabs(out joy, out joyBase, out fireBtn, out adsBtn, out ammoBg, out hpBg, out pauseBtn, out sbBtn);
		Transform camAxis0, armAxis0, armAxis1, armAxis2, camTf, flashPar;
		GameObject cam, fp, tp;
		Camera lvlCam, gunCam;
		Body(player, out camAxis0, out armAxis0, out armAxis1, out armAxis2, out cam, out camTf, out lvlCam, out gunCam, out fp, out tp);
		GameObject[] guns;
		Transform[] bolt, flashPos, flash;
		Guns(armAxis2, out guns, out bolt, out flashPos, out flashPar, out flash);
		GameObject rtcl = Obj("Reticle", player);
		Add<GUITexture>(rtcl).texture = Tex("reticle");
		GUITexture scrVig = Add<GUITexture>(Obj("Vignette", player));
		scrVig.texture = Tex("vignette");
		// Each value pairs with the field name at the same index in the array below; both hold 43
		// entries, and a new entry must go in at the same position in both. mag and magCap come
		// from separate clones of magazine, so emptying a magazine leaves its capacity intact.
		object[] values = { new GUISkin(), joy, joyBase, fireBtn, adsBtn, ammoBg, hpBg, pauseBtn, sbBtn, Engine.Prefab("Blood"),
			camAxis0, armAxis0, armAxis1, armAxis2, cam, camTf, lvlCam, gunCam, fp, tp, guns, bolt, flashPos, flashPar, flash,
			Enumerable.Repeat(new Vector2(0.8f, 1.2f), 11).ToArray(), Enumerable.Repeat(-0.05f, 11).ToArray(), Enumerable.Repeat(1.5f, 11).ToArray(),
			(bool[])handgun.Clone(), Enumerable.Range(0, 11).Select(i => new AudioClip { name = "fire" + i }).ToArray(), Enumerable.Repeat(1f, 11).ToArray(),
			(int[])magazine.Clone(), (int[])magazine.Clone(), Enumerable.Repeat(200, 11).ToArray(), (float[])rpm.Clone(), Enumerable.Repeat(1f, 11).ToArray(),
			Enumerable.Repeat(new Vector2(1, 2), 11).ToArray(), (float[])damage.Clone(), Enumerable.Repeat(new Vector3(0, 1.25f, 0.35f), 11).ToArray(),
			Enumerable.Repeat(1f, 11).ToArray(), rtcl, scrVig, RagdollPrefab() };
		string[] fields = { "guiSkin", "joy", "joyBase", "fireBtn", "adsBtn", "ammoBg", "hpBg", "pauseBtn", "sbBtn", "bld",
			"camAxis0", "armAxis0", "armAxis1", "armAxis2", "cam", "camTf", "lvlCam", "gunCam", "fp", "tp", "guns", "bolt", "flashPos", "flashPar", "flash",
			"flashSize", "boltPos", "relTime", "isHG", "fireSfx", "sfxVol", "magCap", "mag", "amo", "fireRate", "rec", "acu", "dmgs", "adsPos",
			"tpGunsScl", "rtcl", "scrVig", "ragDoll" };
		// The loop runs over the names, so an extra value would be silently ignored, while a
		// missing one throws.
		for (int i = 0; i < fields.Length; i++) set(fields[i], values[i]);
		Add<CharacterController>(player).center = new Vector3(0, 1, 0);
		Add<AudioSource>(player);
		// The indexer creates the "run" state, which is then given a length of 0.8 s.
		Add<Animation>(player)["run"].length = 0.8f;
	}

	// The first-person rig: fp/GameObject/Camera holds the view; tp is the third-person body.
	internal static void Body(GameObject player, out Transform camAxis0, out Transform armAxis0, out Transform armAxis1, out Transform armAxis2,
		out GameObject cam, out Transform camTf, out Camera lvlCam, out Camera gunCam, out GameObject fp, out GameObject tp)
	{
		fp = Obj("fp", player);
		// The first-person rig is built inactive, like tp below.
		fp.active = false;
		GameObject axis = Obj("GameObject", fp);
		// The camera axis sits 1.6 units above the player's feet.
		axis.transform.localPosition = new Vector3(0, 1.6f, 0);
		camAxis0 = axis.transform;
		cam = Obj("Camera", axis);
		camTf = cam.transform;
		// The view camera is the one handed to the lvlCam field; GunCamera is a second camera
		// beneath it.
		lvlCam = Add<Camera>(cam);
		Add<AudioListener>(cam);
		gunCam = Add<Camera>(Obj("GunCamera", cam));
		armAxis0 = Obj("armAxis0", cam).transform;
		armAxis1 = Obj("armAxis1", armAxis0.gameObject).transform;
		armAxis2 = Obj("armAxis2", armAxis1.gameObject).transform;
		armAxis2.localPosition = new Vector3(0.008185359f, 1.328055f, 0.398308f);
		tp = Obj("tp", player);
		tp.active = false;
	}

	internal static void Guns(Transform holder, out GameObject[] guns, out Transform[] bolt, out Transform[] flashPos, out Transform flashPar, out Transform[] flash)
	{
		guns = new GameObject[11];
		bolt = new Transform[11];
		flashPos = new Transform[11];
		for (int i = 0; i < 11; i++)
		{
			guns[i] = Obj("gun" + i, holder.gameObject);
			// Every gun starts hidden, and each one has its own bolt and flashPos.
			guns[i].active = false;
			bolt[i] = Obj("bolt", guns[i]).transform;
			flashPos[i] = Obj("flashPos", guns[i]).transform;
		}
		GameObject par = Obj("MuzzleFlash", holder.gameObject);
		flashPar = par.transform;
		// The three flashes are shared by all guns, under one MuzzleFlash parent.
		flash = Enumerable.Range(0, 3).Select(i => Obj("flash" + i, par).transform).ToArray();
	}

	internal static GameObject RagdollPrefab()
	{
		GameObject doll = Engine.Prefab("Ragdoll");
		Ragdoll r = Add<Ragdoll>(doll);
		r.bodyMesh = Obj("body", doll);
		r.bodyMesh.AddComponent(typeof(Renderer));
		r.teamTexB = Tex("teamB");
		r.cam = Obj("RagdollCamera", doll);
		Add<Camera>(r.cam);
		// The ragdoll camera is inactive in the prefab.
		r.cam.active = false;
		GameObject vig = Obj("RagdollVignette", doll);
		Add<GUITexture>(vig).texture = Tex("vignette");
		r.vig = vig.transform;
		Add<Rigidbody>(doll);
		// Like the player, the ragdoll's "run" state is given a length of 0.8 s.
		Add<Animation>(doll)["run"].length = 0.8f;
		return doll;
	}
}
