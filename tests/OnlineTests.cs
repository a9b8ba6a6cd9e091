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
	private const string Create = "frames 2\nclick Create Game\nwait 5\n";
	private const string Games = "frames 2\ngame Alpha 3 8\ngame Full 16 16";
	private const string Connect = "click 1159 67\nframes 2\nwait 5\n";

	private static string Lobby(string commands)
	{
		global::Net.wepSlot = new[] { 0, 1, 2 };
		global::Net.playerName = "Player";
		return Host.Run("main", commands);
	}

	// The online scenes are registered last: main, then the levels.
	private static int Level(string name) { return Engine.SceneCount - 3 + (name == "main" ? 0 : 1 + System.Array.IndexOf(Scenes.OnlineLevels, name)); }

	private static Net Net() { return Host.Get<Net>("Net"); }
	private static ScoreBoard Board() { return Host.Get<ScoreBoard>("ScoreBoardObj"); }
	private static Player[] Players() { return ((Player[])Object.FindObjectsOfType(typeof(Player))); }
	private static Player Me() { return Players().Single(p => p.netIsMine); }

	// Net.Start waits for the master server's echo before it reads the figures and fetches the
	// games every 3 s: frames run until what it shows holds (or 10 s have passed).
	private static string Until(System.Func<string, bool> shows)
	{
		Stopwatch clock = Stopwatch.StartNew();
		string screen;
		while (!shows(screen = Host.More("frames 15\nscreen")) && clock.ElapsedMilliseconds < 10000) { }
		return screen;
	}

	private static string Listed(string commands) { Lobby(commands); return Until(s => s.Contains("Connect")); }

	[Fact]
	public void LobbyListsGamesWithPlayersAndPingScrollsGlidesAndBackLoadsChoose()
	{
		Listed("frames 2\ngame Alpha 3 8\ngame B\ngame C\ngame D\ngame E");
		string screen = Until(s => Regex.IsMatch(s, "\"Ping:\\d"));
		Assert.Contains("Label (672, 49, 432, 36) \"Alpha\"", screen);
		Assert.Contains("Label (548, 49, 156, 36) \"3 / 8\"", screen);
		Assert.Contains("Label (548, 524, 156, 36) \"1 / 16\"", screen);
		Assert.Matches("Label \\(973, 49, 143, 36\\) \"Ping:\\d+\"", screen);
		Host.More("touch 0 Began 900 300\nframes 1\ntouch 0 Moved 900 340\nframes 1");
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
		PlayerPrefs.SetInt("privateKills", 25);
		PlayerPrefs.SetInt("privateDeaths", 10);
		PlayerPrefs.SetInt("won", 3);
		PlayerPrefs.SetInt("lost", 2);
		Until(s => Net().statusTimesPlayed > 0);
		string screen = Host.More("click Armory\nframes 2\ntype 300 60 Ace\nframes 1\nscreen");
		Assert.Equal("Ace", global::Net.playerName);
		foreach (string shown in new[] { "\"2\"", "\"K/D : 2.5\"", "\"Kills : 25\"", "\"Deaths : 10\"", "\"Win : 3\"", "\"Lose : 2\"", "\"W/L : 1.5\"", "\"times played : \\n5\"" })
			Assert.Contains(shown, screen);
		Host.More("click 814 577\nframes 1\nclick 814 577\nframes 1\nclick 232 577\nframes 1\nclick 349 577\nframes 1");
		Assert.Equal(new[] { 2, 1, 4 }, global::Net.wepSlot);
		Host.More("click Statistics\nframes 40");
		Assert.InRange(Net().guiPos, -140, -120);
		Host.More("click Close\nframes 1\nframes 1");
		Assert.Contains("\"Create Game\"", Shell.Screen());
	}

	[Fact]
	public void CreateGameListsItLoadsTheLevelAndSpawnsTheOwnPlayerWithTouchControlsAndPause()
	{
		Lobby("platform Android\nframes 2\ntype 100 160 Mine\nframes 1\nclick >\nframes 1\nclick Create Game\nwait 5");
		MasterServer.RequestHostList("ValueSquadStrikeOnline");
		HostData game = MasterServer.PollHostList().Single();
		Assert.Equal("Mine", game.gameName);
		Assert.Equal(Level("Harbor"), Application.loadedLevel);
		Player me = Me();
		Assert.True(me.loadedLevel);
		Assert.Equal(("A", "Player", "AllocatedID: 1"), (me.tag, me.name, (string)Board().playerIDs[0]));
		Assert.Equal(-30, me.transform.position.z);
		Assert.Contains("GUIText New Game Object (1216.6, 703.2) \"30 / 200\"", Shell.Screen());
		Host.More("touch 1 Began 200 200\nframes 1\ntouch 1 Moved 200 280\nframes 1\ntouch 1 Stationary 200 280\nframes 2");
		Assert.True(me.transform.position.z > -30);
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
		Assert.Contains("Label (640, 360, 640, 720) \"TooManyConnectedPlayers\"", screen);
		Assert.Empty(Players());
		Host.More(Connect + "rpc LevelLoader LoadLevel Factory\nframes 2");
		Assert.Equal(Level("Factory"), Application.loadedLevel);
		Assert.True(Me().loadedLevel);
		Assert.Equal(4, MasterServer.PollHostList()[0].connectedPlayers);
	}

	[Fact]
	public void PauseWhileConnectedLeavesSavesThePrivateScoreAndTheArmoryShowsIt()
	{
		Listed(Games);
		Host.More(Connect + "rpc ScoreBoardObj SyncPrivateScore \"AllocatedID: 1\" \"AllocatedID: 1\"");
		Assert.Equal(1, Board().privateKills);
		Net().OnApplicationPause();
		Host.More("frames 2");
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
		try { taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, MasterServer.port)); }
		catch (SocketException) { }
		try
		{
			string output = Lobby(Create);
			Assert.Contains("CreateSocketOrThreadFailure\nNoError", output.Replace("Failed to initialize network interface. Is the listen port already in use?\n", ""));
			MasterServer.RequestHostList("ValueSquadStrikeOnline");
			Assert.True(MasterServer.PollHostList().Single().port > MasterServer.port);
			Assert.True(Me().loadedLevel);
		}
		finally { taken?.Dispose(); }
	}

	[Fact]
	public void PauseOrQuitOutsideAGameDoesNothingAndQuitOnAServerClearsTheBoardAndUnlists()
	{
		Lobby("frames 2");
		Net().OnApplicationQuit();
		Net().OnApplicationPause();
		Host.More("frames 2");
		Assert.Single(Object.FindObjectsOfType(typeof(Net)));
		Host.More(Create);
		Assert.Equal(1, Board().playerIDs.length);
		Net().OnApplicationQuit();
		Host.More("frames 2");
		Assert.Equal(0, Board().playerIDs.length);
		Assert.Empty(Players());
		MasterServer.RequestHostList("ValueSquadStrikeOnline");
		Assert.Empty(MasterServer.PollHostList());
		Assert.Equal(Level("main"), Application.loadedLevel);
	}
}
