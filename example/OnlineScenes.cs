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
		// Each online level is built by Spawners alone, so it holds just the four spawn points.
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
		// Stability falls as damage rises, by 10 − (int)(damage / 5): the L96's 40 gives 10 − 8 =
		// 2, and the MP5's 8 gives 10 − 1 = 9.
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
		// The scoreboard gets a NetworkView observing it, so the rpc and sync commands can address
		// it by the name ScoreBoardObj.
		Add<NetworkView>(sbObj).observed = net.ScoreBoard;
		GameObject loader = Obj("LevelLoader");
		Add<LevelLoader>(loader);
		// LevelLoader sends its LoadLevel RPC through this NetworkView.
		Add<NetworkView>(loader);
	}

	// The online player: first-person rig and HUD for its owner, third-person body for the others.
	private static GameObject OnlinePlayerPrefab()
	{
		GameObject player = Engine.Prefab("Player_run_res");
		Player p = Add<Player>(player);
		Rig(p, player);
		p.marker = Engine.Prefab("Marker");
		// p.tp exists only after Rig has run, so Rig must come before any body part is hung under
		// it.
		p.body = Obj("body", p.tp).transform;
		p.spin = Obj("spin", p.body.gameObject).transform;
		p.spin.localPosition = new Vector3(0, 1.2f, 0);
		p.legs = new[] { Obj("legL", p.body.gameObject).transform, Obj("legR", p.body.gameObject).transform };
		p.legsAng = new float[2];
		p.rA = Obj("rA", p.spin.gameObject).transform;
		p.rF = Obj("rF", p.rA.gameObject).transform;
		p.tpFlash = Obj("tpFlash", p.spin.gameObject).transform;
		p.tpFlash.active = false;
		// The first-person body mesh hangs on the rig's armAxis2, and the third-person one hangs
		// on body.
		p.bodyMeshFp = Mesh("bodyMeshFp", p.armAxis2.gameObject);
		p.bodyMeshTp = Mesh("bodyMeshTp", p.body.gameObject);
		p.texB = Tex("teamB");
		p.tpGunsPos = Enumerable.Repeat(new Vector3(0.1f, 0, 0.4f), 11).ToArray();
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
		// The player object is copied from Net's prefab, so the main scene must be loaded before a
		// peer can join.
		Network.InstantiateFor(peer, net.GetComponent<Net>().prefab, Vector3.zero, Quaternion.identity);
		Console.WriteLine("peer " + peer + " joins");
		Network.Connected(peer);
	}
}
