// The online scenes: main (the lobby) and the online levels, with the online player prefab.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] OnlineLevels = { "Factory", "Harbor" };

	private static void RegisterOnline()
	{
		Engine.AddScene("main", BuildMain);
		foreach (string level in OnlineLevels) Engine.AddScene(level, Spawners);
	}

	private static void BuildMain()
	{
		Net net = Add<Net>(Obj("Net"));
		net.guiSkin = new GUISkin();
		net.gunName = GunNames;
		net.gunTex = Texs("gun", 11);
		net.gunDmg = Figures(i => damage[i]);
		net.gunRpm = Figures(i => rpm[i]);
		net.gunRec = Figures(i => 10 - (int)(damage[i] / 5));
		net.gunAmo = Figures(i => magazine[i]);
		net.rankTex = Tex("rank");
		net.lvlTexs = Texs("level", OnlineLevels.Length);
		net.lvlStrs = OnlineLevels;
		net.pings = new string[0];
		net.box = new Vector2(0.6f, 0.15f);
		net.prefab = OnlinePlayerPrefab();
		GameObject sbObj = Obj("ScoreBoardObj");
		net.ScoreBoard = Add<ScoreBoard>(sbObj);
		net.ScoreBoard.guiSkin = new GUISkin();
		net.ScoreBoard.killLogFont = KillLogFont();
		Add<NetworkView>(sbObj).observed = net.ScoreBoard;
		GameObject loader = Obj("LevelLoader");
		Add<LevelLoader>(loader);
		Add<NetworkView>(loader);
	}

	// The online player: first-person rig and HUD for its owner, third-person body for the others.
	private static GameObject OnlinePlayerPrefab()
	{
		GameObject player = Engine.Prefab("Player_run_res");
		Player p = Add<Player>(player);
		p.guiSkin = new GUISkin();
		p.marker = Engine.Prefab("Marker");
		HudPrefabs(out p.joy, out p.joyBase, out p.fireBtn, out p.adsBtn, out p.ammoBg, out p.hpBg, out p.pauseBtn, out p.sbBtn);
		p.bld = Engine.Prefab("Blood");
		Body(player, out p.camAxis0, out p.armAxis0, out p.armAxis1, out p.armAxis2, out p.cam, out p.camTf, out p.lvlCam, out p.gunCam, out p.fp, out p.tp);
		Guns(p.armAxis2, out p.guns, out p.bolt, out p.flashPos, out p.flashPar, out p.flash);
		p.body = Obj("body", p.tp).transform;
		p.spin = Obj("spin", p.body.gameObject).transform;
		p.spin.localPosition = new Vector3(0, 1.2f, 0);
		p.legs = new[] { Obj("legL", p.body.gameObject).transform, Obj("legR", p.body.gameObject).transform };
		p.legsAng = new float[2];
		p.rA = Obj("rA", p.spin.gameObject).transform;
		p.rF = Obj("rF", p.rA.gameObject).transform;
		p.tpFlash = Obj("tpFlash", p.spin.gameObject).transform;
		p.tpFlash.active = false;
		p.bodyMeshFp = Mesh("bodyMeshFp", p.armAxis2.gameObject);
		p.bodyMeshTp = Mesh("bodyMeshTp", p.body.gameObject);
		p.texB = Tex("teamB");
		p.flashSize = Enumerable.Repeat(new Vector2(0.8f, 1.2f), 11).ToArray();
		p.boltPos = Enumerable.Repeat(-0.05f, 11).ToArray();
		p.relTime = Enumerable.Repeat(1.5f, 11).ToArray();
		p.isHG = (bool[])handgun.Clone();
		p.fireSfx = Enumerable.Range(0, 11).Select(i => new AudioClip { name = "fire" + i }).ToArray();
		p.sfxVol = Enumerable.Repeat(1f, 11).ToArray();
		p.magCap = (int[])magazine.Clone();
		p.mag = (int[])magazine.Clone();
		p.amo = Enumerable.Repeat(200, 11).ToArray();
		p.fireRate = (float[])rpm.Clone();
		p.rec = Enumerable.Repeat(1f, 11).ToArray();
		p.acu = Enumerable.Repeat(new Vector2(1, 2), 11).ToArray();
		p.dmgs = (float[])damage.Clone();
		p.adsPos = Enumerable.Repeat(new Vector3(0, 1.25f, 0.35f), 11).ToArray();
		p.tpGunsPos = Enumerable.Repeat(new Vector3(0.1f, 0, 0.4f), 11).ToArray();
		p.tpGunsScl = Enumerable.Repeat(1f, 11).ToArray();
		p.rtcl = Obj("Reticle", player);
		Add<GUITexture>(p.rtcl).texture = Tex("reticle");
		p.scrVig = Add<GUITexture>(Obj("Vignette", player));
		p.scrVig.texture = Tex("vignette");
		p.ragDoll = RagdollPrefab();
		Add<CharacterController>(player).center = new Vector3(0, 1, 0);
		Add<AudioSource>(player);
		Add<Animation>(player)["run"].length = 0.8f;
		Add<NetworkView>(player).observed = p;
		return player;
	}

	private static GameObject Mesh(string name, GameObject parent)
	{
		GameObject mesh = Obj(name, parent);
		Add<Renderer>(mesh).material = new Material { mainTexture = Tex("teamA") };
		return mesh;
	}

	// A remote player joins this server: its player object, owned by it, then OnPlayerConnected.
	public static void Peer()
	{
		GameObject net = GameObject.Find("Net");
		if (!Network.isServer || net == null)
		{
			Console.WriteLine("not a server");
			return;
		}
		NetworkPlayer peer = Network.AddPeer();
		Network.InstantiateFor(peer, net.GetComponent<Net>().prefab, Vector3.zero, Quaternion.identity);
		Console.WriteLine("peer " + peer + " joins");
		Network.Connected(peer);
	}
}
