/*
 * Drives the single-player menu scene by clicks, touches and named buttons, and checks its
 * counters, level picker, armory, settings, button layout and Play. Each test starts the scene
 * through the host and waits two frames for the first GUI pass before clicking. Results come from
 * the LevelSelector_single component, PlayerPrefs, the static wepSlot array and the printed screen
 * text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	private static LevelSelector_single Menu() { return Host.Get<LevelSelector_single>("LevelSelector"); }

	[Fact]
	public void MenuCountsStayWithinTheirLimits()
	{
		// Clicks that go past each limit. Four at (657,200) leave botA at 0. Three at (657,422)
		// leave A's skill at 1. Seven at (1235,422) stop B's skill at 9, where 3 + 7 would be 10.
		// Seventeen at (1235,626) stop the match point at 100, where 20 + 17 × 5 would be 105.
		Host.Run("LevelSelector_single", "frames 2\n" + Host.Clicks(657, 200, 4) + Host.Clicks(657, 422, 3) + Host.Clicks(1235, 422, 7) + Host.Clicks(1235, 626, 17));
		Assert.Equal(0, Menu().botA);
		Assert.Equal(1, Menu().botSkillA);
		Assert.Equal(9, Menu().botSkillB);
		Assert.Equal(100, Menu().matchPoint);
		// Twenty clicks at (657,626) take 100 down in steps of 5 and stop at 5. Two at (914,200)
		// raise botA from 0 to 2.
		Host.More(Host.Clicks(657, 626, 20) + Host.Clicks(914, 200, 2));
		Assert.Equal(5, Menu().matchPoint);
		Assert.Equal(2, Menu().botA);
	}

	[Fact]
	public void LevelArrowsChangeThePictureAndBackgroundAndBackLoadsChoose()
	{
		string screen = Host.Run("LevelSelector_single", "frames 2\n" + Host.Clicks(447, 299, 2) + "screen");
		// Two clicks on the right arrow leave lvlNum at 1 and show the level1 picture and the bg1
		// background.
		Assert.Equal(1, Menu().lvlNum);
		Assert.Contains("Box (102, 199, 307, 200) \"[level1]\"", screen);
		Assert.Contains("GUITexture Background(Clone) (0, 0, 0, 0) [bg1]", screen);
		Host.More(Host.Clicks(63, 299, 3));
		// Three clicks on the left arrow bring lvlNum back to 0 and go no lower. Back then loads
		// scene 0.
		Assert.Equal(0, Menu().lvlNum);
		Host.More("click Back\nframes 1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ArmoryShowsFiguresFromPlayerPrefs()
	{
		Shell.Start("LevelSelector_single");
		PlayerPrefs.SetInt("privateKills_single", 25);
		PlayerPrefs.SetInt("privateDeaths_single", 10);
		PlayerPrefs.SetInt("privateWon_single", 3);
		PlayerPrefs.SetInt("privateLost_single", 2);
		string screen = Host.More("frames 2\nclick Armory\nframes 2\nscreen");
		// K/D is 25 / 10 = 2.5, W/L is 3 / 2 = 1.5 and times is 3 + 2 = 5. The lone "2" is the
		// figure the armory shows for 25 kills.
		foreach (string shown in new[] { "\"2\"", "\"K/D : 2.5\"", "\"Kills : 25\"", "\"Deaths : 10\"", "\"Win \\n3\"", "\"Lose \\n2\"", "\"W/L \\n1.5\"", "\"times \\n5\"" })
			Assert.Contains(shown, screen);
		Host.More("click Statistics\nframes 30");
		// Statistics slides the panel below -100 within 30 frames, and a second click brings it
		// back above -1.
		Assert.True(Menu().guiPos < -100);
		Host.More("click Statistics\nframes 60");
		Assert.True(Menu().guiPos > -1);
	}

	[Fact]
	public void ArmorySlotsSkipHeldWeaponsAndALockedWeaponSavesNothing()
	{
		Shell.Start("LevelSelector_single");
		PlayerPrefs.SetInt("privateKills_single", 20);
		string screen = Host.More("frames 2\nclick Armory\nframes 1\n" + Host.Clicks(232, 577, 1) + Host.Clicks(349, 577, 1) + Host.Clicks(989, 577, 1) + "screen");
		// With 20 kills, the slot clicks leave slots 3, 1 and 2. The weapon at (989,577) needs
		// rank 3, so its button reads Weapon locked and wepPri stays 0.
		Assert.Equal(new[] { 3, 1, 2 }, LevelSelector_single.wepSlot);
		Assert.Contains("\"Lock [Rank : 3]\"", screen);
		Assert.Contains("Button (873, 543, 233, 69) \"Weapon locked\"", screen);
		Assert.Equal(0, PlayerPrefs.GetInt("wepPri"));
		Host.More(Host.Clicks(232, 577, 1) + Host.Clicks(814, 577, 9) + Host.Clicks(814, 577, 1));
		// Nine clicks and then one more at (814,577) step the third slot to weapon 10.
		Assert.Equal(new[] { 0, 1, 10 }, LevelSelector_single.wepSlot);
	}

	[Fact]
	public void ArmoryBackSavesTheSlotsThatTheNextMenuReads()
	{
		Shell.Start("LevelSelector_single");
		PlayerPrefs.SetInt("privateKills_single", 30);
		Host.More("frames 2\nclick Armory\nframes 1\n" + Host.Clicks(349, 577, 1) + "click Back\nframes 1");
		// Back writes the primary slot to wepPri. After the static is cleared, the reloaded menu
		// reads 3 back into wepSlot[0].
		Assert.Equal(3, PlayerPrefs.GetInt("wepPri"));
		LevelSelector_single.wepSlot[0] = 0;
		Application.LoadLevel("LevelSelector_single");
		Host.More("frames 2");
		Assert.Equal(3, LevelSelector_single.wepSlot[0]);
	}

	[Fact]
	public void SettingsSetSensitivityVolumeAimModeAndGraphics()
	{
		// The clicks at (659,143) and (659,339) put the sensitivity and volume sliders at about
		// half. Quick sets aim mode 1.
		Host.Run("LevelSelector_single", "frames 2\nclick Settings\nframes 1\nclick 659 143\nframes 1\nclick 659 339\nframes 1\nclick Quick\nframes 1\nclick High\nframes 1");
		Assert.InRange(PlayerPrefs.GetFloat("aimSensi"), 50, 51);
		Assert.InRange(AudioListener.volume, 0.5f, 0.51f);
		Assert.Equal(1, PlayerPrefs.GetInt("aimMode"));
		Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
	}

	[Fact]
	public void LanguageSwapsToJapaneseAndReloadsTheMenu()
	{
		// The button label's line break is passed as a backslash-n escape inside the click
		// command.
		string screen = Host.Run("LevelSelector_single", "frames 2\nclick Settings\nframes 2\nclick Language\\nEN & JP\nframes 3\nscreen");
		Assert.Equal(1, PlayerPrefs.GetInt("Language"));
		// After the language swap, the menu shows プレイ and only one LevelSelector_single exists.
		Assert.Contains("\"プレイ\"", screen);
		Assert.Single(Object.FindObjectsOfType(typeof(LevelSelector_single)));
	}

	[Fact]
	public void ButtonPositionsAreDraggedSavedAndReset()
	{
		Host.Run("LevelSelector_single", "frames 2\nclick Settings\nframes 2\nclick Button\\nposition\nframes 2\ntouch 0 Began 1024 280\nframes 1\ntouch 0 Moved 1000 300\nframes 1\nclick Done\nframes 2");
		// Dragging from the fire button's centre (1024,280) to (1000,300) shifts it by (-24,+20):
		// 960 − 24 = 936 and 216 + 20 = 236 are saved.
		Assert.Equal(936, PlayerPrefs.GetInt("FireBtnX"));
		Assert.Equal(236, PlayerPrefs.GetInt("FireBtnY"));
		// After Done, no removableObj is left in the scene.
		Assert.Null(GameObject.Find("removableObj"));
		string screen = Host.More("click Settings\nframes 2\nclick Button\\nposition\nframes 2\nclick Default\nframes 2\nscreen");
		// Default clears the saved X to 0 and draws the button back at 960,216.
		Assert.Equal(0, PlayerPrefs.GetInt("FireBtnX"));
		Assert.Contains("GUITexture FireButton(Clone) (960, 216, 128, 128)", screen);
	}

	[Fact]
	public void PlayLoadsTheLevelWithTheChosenBotsAndMatchPoint()
	{
		// One click at (1235,626) raises the limit from 20 to 25. One at (914,200) gives team A
		// four bots. Two at (1235,422) give team B skill 5.
		Host.Run("LevelSelector_single", "frames 2\n" + Host.Clicks(1235, 626, 1) + Host.Clicks(914, 200, 1) + Host.Clicks(1235, 422, 2) + "click Play\nframes 3");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(25, Host.Get<ScoreBoard_single>("ScoreBoardObj").killLimit);
		Bot[] a = GameObject.FindGameObjectsWithTag("A").Select(g => g.GetComponent<Bot>()).Where(b => b != null).ToArray();
		Bot[] b = GameObject.FindGameObjectsWithTag("B").Select(g => g.GetComponent<Bot>()).ToArray();
		Assert.Equal(4, a.Length);
		Assert.Equal(4, b.Length);
		Assert.All(a, bot => Assert.Equal(3, bot.skill));
		Assert.All(b, bot => Assert.Equal(5, bot.skill));
		// Team B bots spawn between z 25 and 31, and the menu component is gone once scene 2 has
		// loaded.
		Assert.All(b, bot => Assert.InRange(bot.transform.position.z, 25, 31));
		Assert.Empty(Object.FindObjectsOfType(typeof(LevelSelector_single)));
	}
}
