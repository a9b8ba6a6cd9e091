/*
 * Drives the online lobby scene "main" and its levels through host text commands. Clicks, touches
 * and keys act as the user, while commands such as game, peer, sync, rpc, drop and pause act from
 * the network side. Lobby resets the static player name and weapon slots before starting main.
 * Until repeats 15-frame batches until the screen shows the expected text, because the game list
 * arrives in the background. Assertions read Net, ScoreBoard and Player fields, PlayerPrefs, the
 * master server's host list and the printed RPC lines.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The online lobby and match, driven through the host as a user types into it (`-- main`).
public class OnlineTests
{
	/// <summary>
	/// Create opens a game and waits for its level. Join adds one peer on top of that. Games lists
	/// two games, the second full at 16 of 16. Connect clicks the button on the first listed game's
	/// row.
	/// </summary>
	private const string Create = "frames 2\nclick Create Game\nwait 5\n";
	private const string Join = Create + "peer\nwait 5\n";
	private const string Games = "frames 2\ngame Alpha 3 8\ngame Full 16 16";
	private const string Connect = "click 1159 67\nframes 2\nwait 5\n";

	private static string Lobby(string commands)
	{
		// These statics outlive each test, so every lobby starts with the same slots and name.
		global::Net.wepSlot = new[] { 0, 1, 2 };
		global::Net.playerName = "Player";
		return Host.Run("main", commands);
	}

	// The online scenes are registered last: main, then the levels.
	private static int Level(string name) { return Engine.SceneCount - 3 + (name == "main" ? 0 : 1 + System.Array.IndexOf(Scenes.OnlineLevels, name)); }

	private static Net Net() { return Host.Get<Net>("Net"); }
	private static ScoreBoard Board() { return Host.Get<ScoreBoard>("ScoreBoardObj"); }
	private static Player[] Players() { return ((Player[])Object.FindObjectsOfType(typeof(Player))); }
	/// <summary>
	/// Single throws unless exactly one player is owned locally, so these lookups also assert the
	/// count (Remote does the same for non-owned players).
	/// </summary>
	private static Player Me() { return Players().Single(p => p.netIsMine); }
	private static Player Remote() { return Players().Single(p => !p.netIsMine); }

	// What the peer owning the named player serialized arrives: health, position, angle, move y, move x, camera angle.
	private static string Sync(string name, Vector3 position, float moveY)
	{
		// Invariant formatting keeps the decimal separator a dot in any culture. The zeros fill
		// the angle, move x and camera angle fields.
		return Host.More(System.FormattableString.Invariant($"sync {name} 100 {position.x} {position.y} {position.z} 0 {moveY} 0 0"));
	}

	// Net.Start waits for the master server's echo before it reads the figures and fetches the
	// games every 3 s: frames run until what it shows holds (or 10 s have passed).
	private static string Until(System.Func<string, bool> shows)
	{
		Stopwatch clock = Stopwatch.StartNew();
		string screen;
		// Each pass runs 15 frames and then prints the screen. The loop ends once shows is true or
		// 10 s of wall time have passed, and returns the last screen either way, so a timeout
		// surfaces as a failing assert on that text.
		while (!shows(screen = Host.More("frames 15\nscreen")) && clock.ElapsedMilliseconds < 10000) { }
		return screen;
	}

	private static string Listed(string commands) { Lobby(commands); return Until(s => s.Contains("Connect")); }

	[Fact]
	public void LobbyListsGamesWithPlayersAndPingScrollsGlidesAndBackLoadsChoose()
	{
		Listed("frames 2\ngame Alpha 3 8\ngame B\ngame C\ngame D\ngame E");
		string screen = Until(s => Regex.IsMatch(s, "\"Ping:\\d"));
		// The game named Alpha shows 3 / 8 players, and another row further down shows 1 / 16.
		Assert.Contains("Label (672, 49, 432, 36) \"Alpha\"", screen);
		Assert.Contains("Label (548, 49, 156, 36) \"3 / 8\"", screen);
		Assert.Contains("Label (548, 524, 156, 36) \"1 / 16\"", screen);
		Assert.Matches("Label \\(973, 49, 143, 36\\) \"Ping:\\d+\"", screen);
		Host.More("touch 0 Began 900 300\nframes 1\ntouch 0 Moved 900 340\nframes 1");
		// A 40-pixel drag moves scrPos to 67.2 at once. It keeps gliding over 30 frames to 483.2,
		// which brings game E up to y 28.
		Assert.Equal(67.2f, Net().scrPos, 3);
		screen = Host.More("frames 30\nscreen");
		Assert.Equal(483.2f, Net().scrPos, 3);
		Assert.Contains("Label (672, 28, 432, 36) \"E\"", screen);
		Host.More("click Back\nframes 1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ArmoryNamesThePlayerShowsFiguresSlidesStatisticsChangesSlotsAndCloses()
	{
		Lobby("");
		// Set after the lobby has started, and read once statusTimesPlayed turns positive.
		PlayerPrefs.SetInt("privateKills", 25);
		PlayerPrefs.SetInt("privateDeaths", 10);
		PlayerPrefs.SetInt("won", 3);
		PlayerPrefs.SetInt("lost", 2);
		Until(s => Net().statusTimesPlayed > 0);
		// type writes Ace into the field at (300,60), which becomes the static player name.
		string screen = Host.More("click Armory\nframes 2\ntype 300 60 Ace\nframes 1\nscreen");
		Assert.Equal("Ace", global::Net.playerName);
		foreach (string shown in new[] { "\"2\"", "\"K/D : 2.5\"", "\"Kills : 25\"", "\"Deaths : 10\"", "\"Win : 3\"", "\"Lose : 2\"", "\"W/L : 1.5\"", "\"times played : \\n5\"" })
			Assert.Contains(shown, screen);
		// Two clicks at (814,577), then one each at (232,577) and (349,577), change the slots from
		// 0, 1, 2 to 2, 1, 4.
		Host.More("click 814 577\nframes 1\nclick 814 577\nframes 1\nclick 232 577\nframes 1\nclick 349 577\nframes 1");
		Assert.Equal(new[] { 2, 1, 4 }, global::Net.wepSlot);
		// Seven more clicks at (814,577) step the third slot from 4 to 10, which is displayed as
		// SVD.
		Host.More(Host.Clicks(814, 577, 7));
		Assert.Equal(new[] { 2, 1, 10 }, global::Net.wepSlot);
		Assert.Contains("\"SVD\"", Shell.Screen());
		Host.More("click Statistics\nframes 40");
		// Statistics slides guiPos to between -140 and -120 within 40 frames. Close returns to the
		// lobby with Create Game showing.
		Assert.InRange(Net().guiPos, -140, -120);
		Host.More("click Close\nframes 1\nframes 1");
		Assert.Contains("\"Create Game\"", Shell.Screen());
	}

	[Fact]
	public void CreateGameListsItLoadsTheLevelAndSpawnsTheOwnPlayerWithTouchControlsAndPause()
	{
		// The game is named Mine and > is clicked before Create Game, and the level that the
		// others are told to load is Harbor.
		string output = Lobby("platform Android\nframes 2\ntype 100 160 Mine\nframes 1\nclick >\nframes 1\nclick Create Game\nwait 5");
		Assert.Contains("RPC LoadLevel -> Others (Harbor)", output);
		MasterServer.RequestHostList("ValueSquadStrikeOnline");
		HostData game = MasterServer.PollHostList().Single();
		Assert.Equal("Mine", game.gameName);
		Assert.Equal(Level("Harbor"), Application.loadedLevel);
		Player me = Me();
		Assert.True(me.loadedLevel);
		// The creator joins team A with the first allocated ID and spawns at z -30.
		Assert.Equal(("A", "Player", "AllocatedID: 1"), (me.tag, me.name, (string)Board().playerIDs[0]));
		Assert.Equal(-30, me.transform.position.z);
		Assert.Contains("GUIText New Game Object (1216.6, 703.2) \"30 / 200\"", Shell.Screen());
		Host.More("touch 1 Began 200 200\nframes 1\ntouch 1 Moved 200 280\nframes 1\ntouch 1 Stationary 200 280\nframes 2");
		// A touch joystick drag moves the own player forward from z -30.
		Assert.True(me.transform.position.z > -30);
		Host.More("touch 2 Began 1000 670\nwait 3");
		// The touch at (1000,670) selects slot 2, and the touch at (40,590) opens the pause menu.
		Assert.Equal(2, me.slot);
		Assert.Contains("\"PauseMenu\"", Host.More("touch 0 Began 40 590\nframes 1\nscreen"));
		Host.More("click Resume\nframes 2");
		Assert.False(me.showMenu);
		Assert.True(me.enableBtns);
	}

	[Fact]
	public void ConnectMakesThisAClientThatLoadsTheServersLevelAndAFullGameShowsTheError()
	{
		Listed(Games);
		string screen = Host.More("click 1159 186\nframes 2\nscreen");
		// Connecting to the full game shows TooManyConnectedPlayers, and no player is spawned.
		Assert.Contains("Label (640, 360, 640, 720) \"TooManyConnectedPlayers\"", screen);
		Assert.Empty(Players());
		Host.More(Connect + "rpc LevelLoader LoadLevel Factory\nframes 2");
		Assert.Equal(Level("Factory"), Application.loadedLevel);
		Assert.True(Me().loadedLevel);
		// After the server's LoadLevel call, this client has loaded Factory, and the first game
		// counts 3 + 1 = 4 players.
		Assert.Equal(4, MasterServer.PollHostList()[0].connectedPlayers);
	}

	[Fact]
	public void PauseWhileConnectedLeavesSavesThePrivateScoreAndTheArmoryShowsIt()
	{
		Listed(Games);
		// Both arguments are the same ID, so this client is counted as both killer and victim: one
		// kill and one death.
		Host.More(Connect + "rpc ScoreBoardObj SyncPrivateScore \"AllocatedID: 1\" \"AllocatedID: 1\"");
		Assert.Equal(1, Board().privateKills);
		Host.More("pause\nframes 2");
		// Pause leaves for main, removes the level's objects and players, and saves kills 1 and
		// deaths 1, which the armory then shows.
		Assert.Equal(Level("main"), Application.loadedLevel);
		Assert.Empty(GameObject.FindGameObjectsWithTag("RemovableObj"));
		Assert.Empty(Players());
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("privateKills"), PlayerPrefs.GetInt("privateDeaths")));
		string screen = Host.More("click Armory\nframes 2\nscreen");
		Assert.Contains("\"Kills : 1\"", screen);
		Assert.Contains("\"Deaths : 1\"", screen);
	}

	[Fact]
	public void CreateGameTakesTheNextPortWhenTheMasterServersPortIsTaken()
	{
		UdpClient taken = null;
		// Holds the master server's port on loopback. If binding fails because the port is already
		// in use, the test still runs with it occupied.
		try { taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, MasterServer.port)); }
		catch (SocketException) { }
		try
		{
			string output = Lobby(Create);
			// The listen-port warning is stripped before checking, so only the two error lines
			// have to sit next to each other.
			Assert.Contains("CreateSocketOrThreadFailure\nNoError", output.Replace("Failed to initialize network interface. Is the listen port already in use?\n", ""));
			MasterServer.RequestHostList("ValueSquadStrikeOnline");
			Assert.Single(MasterServer.PollHostList());
			// Even after the error the game is listed once and the own player has loaded the
			// level.
			Assert.True(Me().loadedLevel);
		}
		finally { taken?.Dispose(); }
	}

	[Fact]
	public void PauseOrQuitOutsideAGameDoesNothingAndQuitOnAServerClearsTheBoardAndUnlists()
	{
		Lobby("");
		// Host.Main runs the whole program with these commands as standard input, and it quits
		// when the input ends. Out of a game, sync and pause only report not connected, and a
		// single Net remains.
		Assert.Contains("not connected", Host.Main("main", "frames 2\nsync Player_run_res(Clone) 100 0 0 10 0 1 1 0\npause\nframes 2"));
		Assert.Single(Object.FindObjectsOfType(typeof(Net)));
		// Creating a game and then reaching the end of input quits as the server: the board has no
		// IDs left, no players remain, the game is no longer listed and main is loaded.
		Assert.Contains("RPC LoadLevel -> Others", Host.Main("main", Create));
		Host.More("frames 2");
		Assert.Equal(0, Board().playerIDs.length);
		Assert.Empty(Players());
		MasterServer.RequestHostList("ValueSquadStrikeOnline");
		Assert.Empty(MasterServer.PollHostList());
		Assert.Equal(Level("main"), Application.loadedLevel);
	}

	[Fact]
	public void ARemotePlayerJoinsInThirdPersonOnTheSmallerTeamUnderAMarkerRunsAndShowsItsGun()
	{
		Lobby(Join);
		Player me = Me(), remote = Remote();
		// With one other player, the joining peer goes to team B, the smaller team.
		Assert.Equal(("A", "B"), (me.tag, remote.tag));
		Assert.Equal("B", (string)Board().playerTeams[1]);
		// The remote player shows its third-person model and has no first-person part. Gun 0 is
		// held under spin, and only the remote player carries a Marker.
		Assert.True(remote.tp.active);
		Assert.False(remote.fp);
		Assert.Same(remote.spin, remote.guns[0].transform.parent);
		Assert.NotNull(GameObject.Find("removableObj/Player_run_res(Clone)/Marker(Clone)"));
		Assert.Null(GameObject.Find("removableObj/Player/Marker(Clone)"));
		Sync(remote.name, remote.transform.position, 1);
		Host.More("frames 3\nrpc Player SendChangeGun 2 6\nframes 1");
		// Synced move y of 1 plays run at full weight and speed 5. SendChangeGun 2 6 shows gun 6
		// and hides gun 0.
		Assert.Equal((1f, 5f), (remote.animation["run"].weight, remote.animation["run"].speed));
		Assert.True(remote.guns[6].active);
		Assert.False(remote.guns[0].active);
	}

	[Fact]
	public void RunPlaysBackwardsWhenTheRemoteBacksAndStopsWhenItStands()
	{
		Lobby(Join);
		Player remote = Remote();
		Sync(remote.name, remote.transform.position, -1);
		Host.More("frames 1");
		// Synced move y of -1 plays run at speed -5 from a time near 0.8. A move y of 0 resets
		// both weight and time to 0.
		Assert.Equal(-5, remote.animation["run"].speed);
		Assert.InRange(remote.animation["run"].time, 0.79f, 0.81f);
		Sync(remote.name, remote.transform.position, 0);
		Host.More("frames 1");
		Assert.Equal((0f, 0f), (remote.animation["run"].weight, remote.animation["run"].time));
	}

	[Fact]
	public void ShootingAnEnemyToDeathCountsTheKillTellsTheOthersAndEndsTheGameAtTheLimit()
	{
		Lobby(Join);
		// With the limit lowered to 1, a single kill ends the game. The remote player is placed 10
		// units ahead of the own player.
		Board().killLimit = 1;
		Vector3 at = Me().transform.position;
		Sync(Remote().name, new Vector3(at.x, 0, at.z + 10), 0);
		string output = Host.More("wait 2\npress mouse0\nwait 0.3\nrelease mouse0\nframes 1\nscreen");
		// 35.75 matches the single-player hit damage. Each kill sends SendDamage and
		// SyncPrivateScore as (victim ID 2, killer ID 1), followed by the kill log and GameEnd.
		Assert.Contains("35.75", output);
		Assert.Contains("RPC SendDamage -> Others (AllocatedID: 2, AllocatedID: 1, 35.75)", output);
		Assert.Contains("RPC SyncPrivateScore -> Others (AllocatedID: 2, AllocatedID: 1)", output);
		Assert.Contains("RPC PopUpKillLog -> Others (Player, Player_run_res(Clone), True)", output);
		Assert.Contains("RPC GameEnd -> Others (True)", output);
		Assert.Contains("\"Victory !\"", output);
		Assert.Contains("Box (176, 288, 448, 396) \"Player : 1 / 0\\n\"", output);
		Assert.Contains("Box (656, 288, 448, 396) \"Player_run_res(Clone) : 0 / 1\\n\"", output);
		Assert.False(Me().enableBtns);
		// After the end, a peer that joins is sent GameEnd addressed to player 2 alone, not to
		// Others.
		output = Host.More("rpc Player_run_res(Clone) SendDamage 2 1 150\nframes 1\npeer\nwait 3");
		Assert.Contains("Killed", output);
		Assert.DoesNotContain("GameEnd -> Others", output);
		Assert.Contains("RPC GameEnd -> Player 2 (True)", output);
	}

	[Fact]
	public void AnAllyInTheLineOfFireTakesNoDamageAndTiesJoinTeamA()
	{
		// A second peer joins while the teams are tied at one each, and it goes to team A.
		Lobby(Join + "peer\nwait 5");
		Player ally = Players().Single(p => !p.netIsMine && p.tag == "A");
		Vector3 at = Me().transform.position;
		ally.name = "Ally";
		Sync("Ally", new Vector3(at.x, 0, at.z + 10), 0);
		string output = Host.More("wait 2\npress mouse0\nwait 0.5\nrelease mouse0\nframes 1");
		Assert.Contains("RPC SendFireSfx", output);
		// Firing on the ally sends the fire sound only: no kill, and its health stays at 100.
		Assert.DoesNotContain("Killed", output);
		Assert.Equal(100, ally.currentHealth);
	}

	[Fact]
	public void AClientShowsTheBoardTheKillLogItsOwnScoreAndTheGameEndThenDisconnects()
	{
		Listed(Games);
		// Stands in for a server sending the board, a kill log and two score updates. Only one of
		// these updates concerns this client, which ends with 0 kills and 1 death.
		string screen = Host.More(Connect + "rpc ScoreBoardObj SendScoreBoard \"Ann : 2 / 0\" \"Bob : 0 / 2\"\nrpc ScoreBoardObj PopUpKillLog Ann Bob true\n"
			+ "rpc ScoreBoardObj SyncPrivateScore \"AllocatedID: 1\" \"AllocatedID: 7\"\nrpc ScoreBoardObj SyncPrivateScore \"AllocatedID: 8\" \"AllocatedID: 7\"\n"
			+ "press tab\nframes 1\nscreen\nrelease tab");
		Assert.Contains("Box (176, 108, 448, 576) \"Ann : 2 / 0\"", screen);
		Assert.Contains("GUIText KillLog (640.0, 720.0) \"Ann Killed Bob\"", screen);
		Assert.Equal(new Color(0, 150f / 255f, 1), Host.Get<GUIText>("KillLog").font.material.color);
		Assert.Equal((0, 1), (Board().privateKills, Board().privateDeaths));
		Host.More("wait 3.5");
		// Three and a half seconds later the kill log has slid above y 730.
		Assert.True(Host.Get<GUIText>("KillLog").pixelOffset.y > 730);
		// After GameEnd, holding fire sends no SendFireSfx. The screen shows Defeat and the
		// Disconnect button, and one loss and one death are saved.
		screen = Host.More("rpc ScoreBoardObj GameEnd true\npress mouse0\nwait 7\nrelease mouse0\nscreen");
		Assert.DoesNotContain("SendFireSfx", screen);
		Assert.False(Me().enableBtns);
		Assert.Contains("\"Defeat !\"", screen);
		Assert.Contains("Button (1064, 594, 180, 90) \"Disconnect\"", screen);
		Assert.Equal((1, 0, 1), (PlayerPrefs.GetInt("lost"), PlayerPrefs.GetInt("won"), PlayerPrefs.GetInt("privateDeaths")));
		// Once disconnected, the board no longer shows the server's lines.
		Assert.DoesNotContain("\"Ann : 2 / 0\"", Host.More("click Disconnect\nframes 2\npress tab\nframes 1\nscreen\nrelease tab"));
		screen = Host.More("click Armory\nframes 2\nscreen");
		Assert.False(Board().isEnd);
		// Leaving frees this client's place, so the first game is back to 3 players.
		Assert.Equal(3, MasterServer.PollHostList()[0].connectedPlayers);
		Assert.Contains("\"Lose : 1\"", screen);
		Assert.Contains("\"Deaths : 1\"", screen);
	}

	[Fact]
	public void ARemotePlayerLeavingIsMarkedDisconnectedAndItsObjectsGo()
	{
		string output = Lobby(Join + "drop 1\nwait 1\npress tab\nframes 1\nscreen");
		// Dropping peer 1 removes its RPCs and reports that player as disconnected. Team B's box
		// empties and only the own player is left.
		Assert.Contains("RemoveRPCs 1", output);
		Assert.Contains("Label (100, 20, 1000, 100) \"B : Player_run_res(Clone) : Disconnected\"", output);
		Assert.Contains("Box (656, 108, 448, 576) \"\"", output);
		Assert.Single(Players());
	}
}
