/*
 * Plays single-player matches against the bots and checks how they move, fire, score, die and
 * respawn, all driven through the host's command loop. Play starts the menu scene, seeds Random
 * and sets the saved kills before clicking Play, so each test begins inside a level whose bots are
 * already on the board. Bots gathers Bot components by team tag, and Hit delivers damage by
 * SendMessage with the same four-value array a player's shot sends. The assertions read
 * ScoreBoard_single fields and the text printed by the host's screen command.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BotTests
{
	/// <summary>
	/// Found by name on every call rather than cached, so it always reads the board of the scene
	/// that is currently loaded.
	/// </summary>
	private static ScoreBoard_single Board() { return Host.Get<ScoreBoard_single>("ScoreBoardObj"); }

	private static Bot[] Bots(string tag)
	{
		// Objects that carry the tag but have no Bot component are dropped, so the result holds
		// bots only.
		return GameObject.FindGameObjectsWithTag(tag).Select(g => g.GetComponent<Bot>()).Where(b => b != null).ToArray();
	}

	// Menu → Play with the menu clicks given, PlayerPrefs set first; the bots have joined the board.
	private static void Play(string menu = "", int kills = 0)
	{
		Shell.Start("LevelSelector_single");
		// A fixed seed makes everything drawn from UnityEngine.Random repeat from run to run,
		// which the exact positions and counts asserted below depend on.
		Random.seed = 4;
		// Written before Play is clicked. The kill-limit test passes 9 here and expects 9 + 5 = 14
		// to be saved after its five kills.
		PlayerPrefs.SetInt("privateKills_single", kills);
		// menu is a run of host commands, each ending in a newline (such as Host.Clicks output),
		// placed between the menu's first two frames and the Play click.
		Host.More("frames 2\n" + menu + "click Play\nframes 4");
	}

	private static void Hit(Bot bot, float damage)
	{
		// Matches what DamageProbe records from a real shot in MatchTests: damage first, then 0,
		// 0, -30. Only the damage is varied here.
		bot.gameObject.SendMessage("ApplyDamage", new float[] { damage, 0, 0, -30 });
	}

	[Fact]
	public void BotsOfBothTeamsWalkShootAndScore()
	{
		Play();
		Bot[] a = Bots("A"), b = Bots("B");
		Host.More("wait 1");
		// After one second, team A is past z -27 and team B is below z 27, so both teams have
		// walked out of their starting rows.
		Assert.All(a, bot => Assert.True(bot.transform.position.z > -27));
		Assert.All(b, bot => Assert.True(bot.transform.position.z < 27));
		string screen = Host.More("wait 30\npress tab\nframes 1\nscreen");
		// Sums over every board slot. Slot 0 of killsA belongs to the player, so a total above
		// that slot means team A's bots scored too.
		int scA = Enumerable.Range(0, Board().killsA.length).Sum(i => (int)Board().killsA[i]);
		int scB = Enumerable.Range(0, Board().killsB.length).Sum(i => (int)Board().killsB[i]);
		Assert.True(scA > (int)Board().killsA[0], "team A bots scored");
		Assert.True(scB > 0, "team B bots scored");
		// Each kill by team A is a death on team B, so team A's total must equal the deaths of the
		// four B bots.
		Assert.Equal(scA, Enumerable.Range(0, 4).Sum(i => (int)Board().deathsB[i]));
		// The score line reads team A kills | 20 | team B kills; 20 is the figure every match
		// started from untouched menu settings shows.
		Assert.Contains("\"" + scA + " | 20 | " + scB + "\"", screen);
		Assert.Contains("Box (176, 36, 448, 72) \"Ally : " + scA + "\"", screen);
		// The screen prints newlines inside scrStrB as the two characters \n, so the expected text
		// escapes them the same way.
		Assert.Contains("Box (656, 108, 448, 576) \"" + Board().scrStrB.Replace("\n", "\\n") + "\"", screen);
		Assert.Matches("GUIText KillLog .* Killed ", screen);
	}

	[Fact]
	public void PlayerKillsABotWhichLeavesATeamBRagdollAndRespawnsWhole()
	{
		Play();
		Bot bot = Bots("B")[2];
		// The third bot in the tag list is also the one with myIndex 2, which the bot2 line on the
		// board below relies on.
		Assert.Equal(2, bot.myIndex);
		bot.transform.position = new Vector3(10, 0, 0);
		// 100 − 60 leaves 40, and no kill is counted yet. The second 60 takes the bot below zero.
		Hit(bot, 60);
		Assert.Equal(40, bot.health);
		Assert.Equal(0, (int)Board().killsA[0]);
		Hit(bot, 60);
		// Health is already 100 again within the same call, and the position check shows the bot
		// has moved to one of the SpawnerB points.
		Assert.Equal(100, bot.health);
		Assert.Contains(bot.transform.position, GameObject.FindGameObjectsWithTag("SpawnerB").Select(s => s.transform.position));
		string screen = Host.More("press tab\nframes 1\nscreen");
		// Each board line is name : kills / deaths, so the player has 1 kill and bot2 has 1 death.
		Assert.Contains("\"Player : 1 / 0\\n", screen);
		Assert.Contains("\"bot0 : 0 / 0\\nbot1 : 0 / 0\\nbot2 : 0 / 1\\n", screen);
		Assert.Contains("\"1 | 20 | 0\"", screen);
		Assert.Contains("GUIText KillLog (640.0, 0.0) \"Player Killed bot2\"", screen);
		// The kill log colour is 0, 150/255, 1. Comparing the ToString forms means the channels
		// only have to agree to the precision ToString prints.
		Assert.Equal(new Color(0, 0.5882353f, 1).ToString(), Board().killLog.font.material.color.ToString());
		Ragdoll doll = Host.Get<Ragdoll>("BotRagdoll(Clone)");
		// The ragdoll uses team B's material, and its x velocity is positive after the bot was
		// moved to x 10.
		Assert.Equal("TeamB", doll.bodyMesh.renderer.material.name);
		Assert.True(doll.rigidbody.velocity.x > 0);
	}

	[Fact]
	public void KillLimitEndsTheMatchSavesTheFiguresAndDisconnectShowsThemInTheArmory()
	{
		// Four clicks at (1235,200) give team B 8 bots. Three clicks at (657,626) lower the kill
		// limit from 20 to 5 in steps of 5 (see MenuTests). The 9 saved kills are read when the
		// match starts.
		Play(Host.Clicks(1235, 200, 4) + Host.Clicks(657, 626, 3), 9);
		Bot[] b = Bots("B");
		Assert.Equal(8, b.Length);
		// Five 200-damage hits are five kills, which reaches the limit of 5 and ends the match.
		for (int i = 0; i < 5; i++) Hit(b[i], 200);
		string screen = Host.More("frames 1\nscreen");
		Assert.Contains("\"Victory !\"", screen);
		Assert.Contains("\"1\\nRank Up !\"", screen);
		Assert.Contains("Button (1280, ", screen);
		// Once the match ends, the player body is parked at y -99, its first-person camera is
		// switched off and LevelCam takes over.
		Assert.Equal(-99, GameObject.Find("removableObj/Player_run_res_single").transform.position.y);
		Assert.False(GameObject.Find("removableObj/Player_run_res_single/fp/GameObject/Camera").camera.enabled);
		Assert.True(GameObject.Find("LevelCam").camera.enabled);
		// Walking after Resume must not bring the player back: the body is still at y -99
		// afterwards.
		Host.More("press escape\nframes 1\nrelease escape\nclick Resume\nframes 1\naxis Vertical 1\nwait 1\naxis Vertical 0");
		Assert.Equal(-99, GameObject.Find("removableObj/Player_run_res_single").transform.position.y);
		// The saved figures are 9 + 5 = 14 kills, no deaths, one win and no losses.
		Assert.Equal(14, PlayerPrefs.GetInt("privateKills_single"));
		Assert.Equal(0, PlayerPrefs.GetInt("privateDeaths_single"));
		Assert.Equal(1, PlayerPrefs.GetInt("privateWon_single"));
		Assert.Equal(0, PlayerPrefs.GetInt("privateLost_single"));
		screen = Host.More("wait 8\nscreen");
		Assert.Contains("Button (1064, 594, 180, 90) \"Disconnect\"", screen);
		// A 40-pixel drag on the end screen scrolls the board, which comes to rest at -121.6 after
		// 20 frames.
		Host.More("touch 0 Began 640 300\nframes 1\ntouch 0 Moved 640 340\nframes 1\ntouch 0 Ended 640 340\nframes 20");
		Assert.Equal(-121.6f, Board().scrlPos, 2);
		screen = Host.More("click Disconnect\nframes 3\nclick Armory\nframes 2\nscreen");
		Assert.Contains("\"Kills : 14\"", screen);
		Assert.Contains("\"Win \\n1\"", screen);
		Assert.Contains("Box (873, 36, 233, 233) \"1\"", screen);
	}

	[Fact]
	public void OnlyTeamBHeadsForFirePosAAndOnlyWhileTheShotIsRecent()
	{
		Play();
		Transform firePos = GameObject.Find("FirePosA").transform;
		// Moving FirePosA away from its parked x of 9999 sets a shot point. Within a second every
		// B bot has it as destination and no A bot does.
		firePos.position = new Vector3(20, 0, -30);
		Host.More("wait 1");
		Assert.All(Bots("B"), bot => Assert.Equal(firePos.position, bot.destination));
		Assert.All(Bots("A"), bot => Assert.NotEqual(firePos.position, bot.destination));
		Host.More("wait 1");
		// One second later FirePosA is parked at 9999 again, and the B bots have dropped the old
		// point as their destination.
		Assert.Equal(9999, firePos.position.x);
		Assert.All(Bots("B"), bot => Assert.NotEqual(new Vector3(20, 0, -30), bot.destination));
	}

	[Fact]
	public void BotsSeeAndFireOnlyWhenTheRayReachesTheEnemyFirst()
	{
		Play();
		GameObject wall = new GameObject("Wall");
		// A 100 × 10 × 1 collider at the origin. While it stands, no bot gets an enemy or loses
		// health over three seconds.
		wall.AddComponent<BoxCollider>().size = new Vector3(100, 10, 1);
		Host.More("wait 3");
		Assert.All(Bots("A").Concat(Bots("B")), bot => { Assert.Null(bot.enemy); Assert.Equal(100, bot.health); });
		Object.Destroy(wall);
		// Two frames after the wall is destroyed, every B bot has an enemy.
		Host.More("frames 2");
		Assert.All(Bots("B"), bot => Assert.NotNull(bot.enemy));
	}
}
