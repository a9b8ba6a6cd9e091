/*
 * Checks one single-player match from the player's side: the HUD, looking and walking, firing and
 * reloading, weapon slots, the pause menu, touch controls, damage and respawn, the kill log,
 * FirePosA and rigidtest. Level sets three weapon slots, starts the first level directly and waits
 * 2.5 s, so each test's own commands run on a player whose starting weapon change is done. Shoot
 * puts a tagged box carrying a DamageProbe in front of the player and fires one shot. Results come
 * from Player_single and ScoreBoard_single fields, found by name through Player and Board, and
 * from the host's screen text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Receives what Player_single.Fire sends to an enemy it hits.
public class DamageProbe : MonoBehaviour
{
	/// <summary>
	/// Stays null until a message arrives, so a shot that sends nothing leaves it null.
	/// </summary>
	public float[] got;

	/// <summary>
	/// Called by SendMessage, which finds the method by name even though it is private.
	/// </summary>
	void ApplyDamage(float[] dmgInf) { got = dmgInf; }
}

public class MatchTests
{
	private const string PlayerPath = "removableObj/Player_run_res_single";

	private static Player_single Player() { return GameObject.Find(PlayerPath).GetComponent<Player_single>(); }

	private static ScoreBoard_single Board() { return Host.Get<ScoreBoard_single>("ScoreBoardObj"); }

	// The first level straight away, without bots, the weapon change of the start done.
	private static string Level(string then = "")
	{
		// The field is static and is set before the scene starts, so the level reads slots 0, 1
		// and 6. Scrolling up once later selects 6.
		LevelSelector_single.wepSlot = new[] { 0, 1, 6 };
		Shell.Start(Scenes.Levels[0]);
		// then is appended, so the returned text also covers the commands the test passes in.
		return Host.More("wait 2.5\n" + then);
	}

	private static float[] Shoot(float z, string tag)
	{
		GameObject target = new GameObject("Target") { tag = tag };
		target.transform.position = new Vector3(0, 0, z);
		// A 1 × 2 × 1 box raised by 1 at x 0 and the given z. Its tag decides whether the hit
		// counts as one on an enemy.
		target.AddComponent<BoxCollider>().center = new Vector3(0, 1, 0);
		target.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		DamageProbe probe = target.AddComponent<DamageProbe>();
		// One press and one release, with a frame each, fire a single shot, so the magazine goes
		// from 30 to 29.
		Host.More("press mouse0\nframes 1\nrelease mouse0\nframes 1");
		return probe.got;
	}

	[Fact]
	public void MatchStartShowsTheHudAndRegistersThePlayer()
	{
		Shell.Start("LevelSelector_single");
		// Saved before the menu runs, so the fire button is drawn at x 700 instead of the default
		// 960 seen in MenuTests.
		PlayerPrefs.SetInt("FireBtnX", 700);
		string screen = Host.More("frames 2\nclick Play\nframes 4\nscreen");
		// Full health, 30 rounds in the magazine with 200 in reserve, and a score of 0 | 20 | 0.
		Assert.Contains("\"+ 100\"", screen);
		Assert.Contains("\"30 / 200\"", screen);
		Assert.Contains("\"0 | 20 | 0\"", screen);
		foreach (string shown in new[] { "FireButton(Clone) (700, 216, 128, 128)", "AimButton(Clone) (1165, 64, 102, 102)", "PauseButton(Clone) (10, 563, 61, 61)",
			"ScoreBoardButton(Clone) (10, 492, 61, 61)", "Joystick(Clone) (128, 128, 160, 160)", "Reticle (608, 328, 64, 64) [reticle]" })
			Assert.Contains("GUITexture " + shown, screen);
		Assert.StartsWith("Player : 0 / 0\n", Board().scrStrA);
		// The player occupies slot 0 of team A.
		Assert.Equal(0, Board().playersA[0]);
	}

	[Fact]
	public void MouseTurnsTheViewWithinEightyDegreesAndAxesWalk()
	{
		// One frame of Mouse X 30 and Mouse Y 500 leaves a yaw of 8° and a pitch that stops at
		// 280, 80° from level. Walking for a second at 8° covers about 10 units: x ≈ 10·sin 8° ≈
		// 1.39 and z goes from -30 to about -20.
		Level("axis Mouse X 30\naxis Mouse Y 500\nframes 1\naxis Mouse X 0\naxis Mouse Y 0\naxis Vertical 1\nwait 1\naxis Vertical 0");
		Transform player = GameObject.Find(PlayerPath).transform;
		Assert.Equal(8, player.eulerAngles.y, 2);
		Assert.Equal(280, GameObject.Find(PlayerPath + "/fp/GameObject/Camera").transform.localEulerAngles.x, 2);
		Assert.InRange(player.position.z, -21, -19);
		Assert.InRange(player.position.x, 1, 2);
	}

	[Fact]
	public void AShotThatHitsAnEnemyLeavesBloodAndSendsDamageByHitHeight()
	{
		Level();
		float[] got = Shoot(-20, "B");
		// Values are rounded to two places before comparing. The first expected value is 35.75 (11
		// × 3.25), the same damage the online test sends; the rest are 0, 0, -30.
		Assert.Equal(new[] { 11 * 3.25f, 0, 0, -30 }, got.Select(v => (float)System.Math.Round(v, 2)).ToArray());
		Assert.NotNull(GameObject.Find("Blood(Clone)"));
		// One round is spent, and FirePosA moves to (0,0,-30), the point the BotTests show team B
		// heading for.
		Assert.Equal(29, Player().mag[0]);
		Assert.Equal(new Vector3(0, 0, -30), GameObject.Find("FirePosA").transform.position);
		// A box tagged A receives nothing from the shot, so its probe stays null.
		Assert.Null(Shoot(-15, "A"));
	}

	[Fact]
	public void FiringFollowsTheRateAndAnEmptyMagazineReloads()
	{
		Level("press mouse0\nwait 1");
		// Holding fire for one second spends 10 rounds.
		Assert.Equal(30 - 10, Player().mag[0]);
		Host.More("wait 2.5\nrelease mouse0\nwait 4");
		// 29 + 171 = 200 rounds remain of the starting 30 + 200, so 30 were fired in all before
		// the reload finished.
		Assert.Equal(29, Player().mag[0]);
		Assert.Equal(171, Player().amo[0]);
	}

	[Fact]
	public void ReloadMovesOnlyWhatTheMagazineLacksAndWhatIsLeft()
	{
		Level();
		Player().mag[0] = 25;
		Host.More("press r\nframes 1\nrelease r\nwait 4");
		// The reload moves only the 30 − 25 = 5 rounds that are missing, leaving 200 − 5 = 195 in
		// reserve.
		Assert.Equal(30, Player().mag[0]);
		Assert.Equal(195, Player().amo[0]);
		Player().mag[0] = 25;
		Player().amo[0] = 3;
		string screen = Host.More("press r\nframes 1\nrelease r\nwait 4\nscreen");
		// With only 3 in reserve, all 3 move: 25 + 3 = 28 in the magazine and 0 left, which the
		// HUD shows as 28 / 0.
		Assert.Equal(28, Player().mag[0]);
		Assert.Equal(0, Player().amo[0]);
		Assert.Contains("\"28 / 0\"", screen);
	}

	[Fact]
	public void ScrollWheelGoesRoundTheThreeSlotsAndAimingNarrowsTheView()
	{
		Level("axis Mouse ScrollWheel 1\nframes 1\naxis Mouse ScrollWheel 0\nwait 2");
		// Scrolling up from slot 0 wraps to the third slot, weapon 6, which uses the scope
		// reticle.
		Assert.Equal(6, Player().@using);
		Assert.Equal("scope", Player().rtcl.guiTexture.texture.name);
		Host.More("press mouse1\nframes 1\nrelease mouse1\nwait 2");
		// Aiming with weapon 6 narrows the field of view to 15. Turning aim off and scrolling down
		// brings back weapon 0 at 60, and aiming it gives 40.
		Assert.Equal(15, Player().lvlCam.fieldOfView, 1);
		Host.More("press mouse1\nframes 1\nrelease mouse1\nwait 2\naxis Mouse ScrollWheel -1\nframes 1\naxis Mouse ScrollWheel 0\nwait 2");
		Assert.Equal(60, Player().lvlCam.fieldOfView, 1);
		Assert.Equal(0, Player().@using);
		Host.More("press mouse1\nframes 1\nrelease mouse1\nwait 2");
		Assert.Equal(40, Player().lvlCam.fieldOfView, 1);
		Assert.Equal("reticle", Player().rtcl.guiTexture.texture.name);
	}

	[Fact]
	public void PauseMenuSetsSensitivityVolumeAimModeAndResumes()
	{
		// The clicks at (749,179) and (749,375) put the sensitivity and volume sliders at about
		// half, and quick sets aim mode 1.
		string screen = Level("press escape\nframes 1\nrelease escape\nframes 1\nscreen\nclick 749 179\nframes 1\nclick 749 375\nframes 1\nclick quick\nframes 1");
		Assert.Contains("Button (312, 441, 876, 115) \"Resume\"", screen);
		Assert.InRange(Player().sensitivity, 50, 51);
		Assert.InRange(AudioListener.volume, 0.5f, 0.51f);
		Assert.Equal(1, Player().lookInputMode);
		Vector3 at = Player().transform.position;
		Host.More("press mouse0\naxis Vertical 1\nframes 5\nrelease mouse0\naxis Vertical 0");
		// While the menu is open, firing and walking do nothing: the position and the magazine are
		// unchanged.
		Assert.Equal((at, 30), (Player().transform.position, Player().mag[Player().@using]));
		Host.More("click Resume\nframes 1");
		Assert.False(Player().showMenu);
		Assert.True(Player().enableBtns);
		Host.More("press escape\nframes 2\nclick Disconnect\nframes 2");
		// Disconnect in the pause menu loads scene 1.
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void TouchWalksWithTheJoystickAndTurnsTheViewInEachAimMode()
	{
		Shell.Start(Scenes.Levels[0]);
		// The platform is switched to Android after the level has started, and touch input takes
		// over from then on.
		Application.platform = RuntimePlatform.Android;
		Host.More("wait 2\ntouch 1 Began 200 200\nframes 1\ntouch 1 Moved 200 280\nwait 1");
		Transform player = GameObject.Find(PlayerPath).transform;
		// The finger at (200,200) centres the 160-pixel joystick base there: 200 − 80 = 120.
		// Dragging 80 pixels up walks the player for a second.
		Assert.Equal(new Rect(120, 120, 160, 160), GameObject.Find("removableObj/JoystickBase(Clone)").guiTexture.pixelInset);
		Assert.InRange(player.position.z, -21, -19);
		Host.More("touch 3 Began 300 500\nframes 1");
		// A second finger at (300,500) gives the Joystick texture a 160-pixel rect centred on it:
		// (220,420).
		Assert.Equal(new Rect(220, 420, 160, 160), GameObject.Find("removableObj/Joystick(Clone)").guiTexture.pixelInset);
		Host.More("touch 1 Ended 200 280\ntouch 3 Ended 300 500\nframes 1");
		float z = player.position.z;
		Host.More("frames 10");
		// Once both fingers lift, the player stops, and z no longer changes over ten frames.
		Assert.Equal(z, player.position.z);
		foreach (int mode in new[] { 0, 1, 2 })
		{
			Player().lookInputMode = mode;
			float yaw = Player().toAngY;
			// A 100-pixel horizontal swipe on the right half raises the yaw target by more than 1°
			// in each of aim modes 0, 1 and 2.
			Host.More("touch 2 Began 800 400\nframes 1\ntouch 2 Moved 900 400\nframes 1\ntouch 2 Ended 900 400\nframes 10");
			Assert.True(Player().toAngY > yaw + 1, "aim mode " + mode);
		}
		Host.More("touch 2 Began 800 400\nframes 1\ntouch 2 Moved 900 400\nframes 1");
		float held = Player().toAngY;
		Host.More("frames 10");
		// After the loop the mode is still 2, where a finger held still after moving keeps turning
		// the view.
		Assert.True(Player().toAngY > held + 1, "aim mode 2: a finger held away from where it came down keeps turning");
	}

	[Fact]
	public void TouchButtonsFireAimPauseShowTheBoardAndUseTheAmmoBox()
	{
		Shell.Start(Scenes.Levels[0]);
		Application.platform = RuntimePlatform.Android;
		// (1024,280) is the centre of the fire button's default rect (960,216,128,128). Holding it
		// for a second spends 10 rounds.
		Host.More("wait 2\ntouch 1 Began 1024 280\nwait 1\ntouch 1 Ended 1024 280\nframes 1");
		Assert.Equal(30 - 10, Player().mag[0]);
		// (1216,115) is the centre of the aim button's rect (1165,64,102,102).
		Host.More("touch 1 Began 1216 115\nwait 2");
		Assert.Equal(40, Player().lvlCam.fieldOfView, 1);
		// A second touch on the aim button turns aiming off. The touch at (1000,670) selects slot
		// 2, (1230,670) slot 0, and (1100,670) the ammo box that refills the magazine from 20 to
		// 30.
		Host.More("touch 1 Began 1216 115\nwait 2\ntouch 1 Began 1000 670\nwait 3");
		Assert.Equal(2, Player().slot);
		Host.More("touch 1 Began 1230 670\nwait 3");
		Assert.Equal(0, Player().slot);
		Host.More("touch 1 Began 1100 670\nwait 4");
		Assert.Equal(30, Player().mag[0]);
		// (40,520) lies inside the board button's rect and shows the board. (40,590) lies inside
		// the pause button's rect, which hides the board and opens the menu.
		Host.More("touch 1 Began 40 520\nframes 1");
		Assert.True(Board().showSb);
		Host.More("touch 1 Ended 40 520\nframes 1\ntouch 1 Began 40 590\nframes 1");
		Assert.False(Board().showSb);
		Assert.True(Player().showMenu);
	}

	[Fact]
	public void DamageLowersHealthWhichRegrowsAndDeathRespawnsAfterTheRagdoll()
	{
		Level();
		// The second damage value, 2, is credited below as bot2's kill, so team B needs board
		// entries up to index 2.
		for (int i = 0; i < 3; i++) { Board().playersB.Push(i); Board().killsB.Push(0); Board().deathsB.Push(0); }
		GameObject player = GameObject.Find(PlayerPath);
		player.SendMessage("ApplyDamage", new float[] { 30, 2, 0, 0 });
		string screen = Host.More("frames 1\nscreen");
		// 30 damage shows + 70 and sets the vignette's alpha to 0.5.
		Assert.Contains("\"+ 70\"", screen);
		Assert.Equal(0.5f, Player().scrVig.color.a, 1);
		Host.More("wait 7");
		// Health stays at 70 for seven seconds, then regrows to 80–82 within two more seconds.
		Assert.Equal(70, Player().currentHealth);
		Host.More("wait 2");
		Assert.InRange(Player().currentHealth, 80, 82);
		// 90 damage on about 81 health kills the player.
		player.SendMessage("ApplyDamage", new float[] { 90, 2, 0, 0 });
		Host.More("frames 1\npress tab\nframes 1\nrelease tab");
		// The death is logged as bot2's kill and the player's death, the ragdoll camera is active,
		// and the player is already at the z -30 spawn.
		Assert.Equal("[ Bot2 Killed You ]", Board().killLog.text);
		Assert.Equal("bot2 : 1 / 0\n", Board().scrStrB.Split('\n')[2] + "\n");
		Assert.Equal(1, Board().deathsA[0]);
		Assert.True(GameObject.Find("Ragdoll(Clone)/RagdollCamera").active);
		Assert.Equal(-30, player.transform.position.z);
		Host.More("wait 6");
		// Six seconds later the ragdoll and vignette are gone, and the player is back at full
		// health with the buttons enabled.
		Assert.Null(GameObject.Find("Ragdoll(Clone)"));
		Assert.Null(GameObject.Find("RagdollVignette"));
		Assert.Equal(100, Player().currentHealth);
		Assert.True(Player().enableBtns);
	}

	[Fact]
	public void TabShowsTheListsAndTheKillLogSlidesAwayAfterThreeSeconds()
	{
		string screen = Level("press tab\nframes 1\nscreen\nrelease tab");
		Assert.Contains("\"Player : 0 / 0\\n\"", screen);
		Assert.Contains("\"Ally\"", screen);
		Board().PopUpKillLog("bot1", "bot2", true);
		Host.More("wait 2.9");
		// The kill log stays in place until three seconds have passed, then slides down past -80
		// and keeps its text.
		Assert.Equal(0, Board().killLog.pixelOffset.y);
		Host.More("wait 1");
		Assert.True(Board().killLog.pixelOffset.y < -80);
		Assert.Equal("bot1 Killed bot2", Board().killLog.text);
	}

	[Fact]
	public void FirePosAIsSentAwayEveryTwoSeconds()
	{
		Level();
		Transform firePos = GameObject.Find("FirePosA").transform;
		// FirePosA starts parked at x 9999. Moved to 0, it is still there at 1.4 s and parked
		// again by 2.4 s.
		Assert.Equal(9999, firePos.position.x);
		firePos.position = Vector3.zero;
		Host.More("wait 1.4");
		Assert.Equal(0, firePos.position.x);
		Host.More("wait 1");
		Assert.Equal(9999, firePos.position.x);
	}

	[Fact]
	public void RigidtestPushesItsBodyBackwards()
	{
		Shell.Start("choose");
		GameObject body = new GameObject("Body");
		body.AddComponent<Rigidbody>();
		body.AddComponent<rigidtest>();
		Host.More("frames 3");
		// rigidtest pushes a fresh Rigidbody past z -5 within three frames.
		Assert.True(body.transform.position.z < -5);
	}
}
