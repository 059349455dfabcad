// The screenshot, the start, the local save and the menus, through the example's scenes and commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game through the Harness and checks the screenshot writer, the fresh start,
/// persistence of the local save and sound settings, and the menus reached from the title and the
/// map. The screenshot check reads the PNG header with BigEndian; the other tests read the "show"
/// dump and live singletons.
/// </summary>
public class StartTests
{
	static int BigEndian(byte[] b, int at)
	{
		// Joins four bytes, most significant first; in a PNG header, the width sits at offset 16
		// and the height at 20.
		return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
	}

	[Fact]
	public void ScreenshotWritesPngOfAskedSize_NoCameraLogsErrorAndReturnsEmpty()
	{
		string data = Harness.Boot();
		string path = Harness.Do("screenshot shot.png 320 200");
		// The returned path points into the boot's data folder.
		Assert.Equal(Path.Combine(data, "shot.png"), path);
		byte[] png = File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
		Assert.Equal(320, BigEndian(png, 16));
		Assert.Equal(200, BigEndian(png, 20));

		Camera.main.enabled = false;
		TextWriter stderr = Console.Error;
		StringWriter log = new StringWriter();
		// Standard error is swapped for a writer to capture the logged error, and the finally
		// restores it even if the assert throws.
		Console.SetError(log);
		try
		{
			Assert.Equal("", UnityEngine.Object.FindObjectOfType<DranoNex.ScreenshotCreator.ScreenshotManager>().TakeScreenshot("none.png"));
		}
		finally
		{
			Console.SetError(stderr);
		}
		Assert.Contains("No current camera to take screenshot: none.png", log.ToString());
		Assert.False(File.Exists(Path.Combine(data, "none.png")));
	}

	[Fact]
	public void StartShowsTitle_PlayShowsMapWithHud_ReloadKeepsOneSetOfManagers()
	{
		Harness.Boot();
		// A fresh start has 13 levels, each with its third star line above its first, plus 5 full
		// lives, 80 coins and only level 1 open.
		Assert.Equal(13, LevelManager.instance.levelList.Count);
		Assert.All(LevelManager.instance.levelList, level => Assert.True(level.thirdStarScore > level.firstStarScore));
		string title = Harness.Do("show");
		Assert.StartsWith("[Main title]", title);
		Assert.Contains("Play", title);
		Assert.DoesNotContain("levels:", title);

		string map = Harness.Do("click Play", "show");
		Assert.StartsWith("[Main map]", map);
		Assert.Contains("Lives: \"5\" \"Full\"", map);
		Assert.Contains("Coins: \"80\"", map);
		Assert.Contains("levels: 1 2(locked)", map);

		GameManager first = GameManager.instance;
		Harness.Do("load Main", "wait 1");
		// Reloading Main keeps the first GameManager and leaves one of each manager, with no
		// second copy from the scene.
		Assert.Same(first, GameManager.instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameManager)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GUIManager)));
	}

	[Fact]
	public void LocalSaveSurvivesRestart_WithSoundAndMusicMute()
	{
		string data = Harness.Boot();
		UserGameData user = PlayerStatsManager.instance.userGameData;
		user.currency = 57;
		user.lastLevelUnlocked = 3;
		user.highScores[0] = 1500;
		user.hammerCount = 2;
		user.numberOfLives = 4;
		// The first load after the start saves nothing (LevelManager: still initializing), the next one saves.
		Harness.Do("click Menu", "click Sound", "click Music", "load Main", "load Main");

		Harness.Boot(data);
		user = PlayerStatsManager.instance.userGameData;
		Assert.Equal(new[] { 57, 3, 1500, 2 }, new[] { user.currency, user.lastLevelUnlocked, user.highScores[0], user.hammerCount });
		// Lives may have grown from 4 to 5 across the restart, so either value is accepted.
		Assert.InRange(user.numberOfLives, 4, 5);
		Assert.True(SoundManager.IsSFXMuted());
		Assert.True(SoundManager.IsMusicMuted());
		Assert.Contains("Coins: \"57\"", Harness.Do("click Play", "show"));
	}

	[Fact]
	public void MenusOpenAndClose_AMenuTakesTheTapsBehindIt()
	{
		Harness.Boot();
		string settings = Harness.Do("click Menu", "click Settings", "show");
		Assert.Contains("MenuSettings: \"Connect\"", settings);
		// A menu takes the taps behind it.
		Assert.Contains("behind the menu", Harness.Do("click Sound"));
		Harness.Do("click MenuSettings/Close", "click Sound");
		Assert.True(SoundManager.IsSFXMuted());
		Assert.True(Commands.Find("SoundOff") != null);
		Harness.Do("click Sound");
		Assert.False(SoundManager.IsSFXMuted());

		string howTo = Harness.Do("click HowToPlay", "show");
		Assert.Contains("\"How to play\"", howTo);
		Assert.Contains("\"Aim and shoot to match 3 bubbles of the same color.\"", howTo);
		Assert.Contains("A scarab appears", Harness.Do("click Next", "show"));
		Assert.Contains("behind the menu", Harness.Do("click Settings"));
		// BuyItemMenu/Close ends the how-to-play pages before the title's menu is used again.
		Harness.Do("click BuyItemMenu/Close", "click Menu", "click Play");

		string card = Harness.Do("click PlayerOnMap", "show");
		Assert.Contains("MenuUserInfo: \"You\"", card);
		// A new save shows level 1 and rank 1.
		Assert.Contains("\"On level: 1\"", card);
		Assert.Contains("\"Rank 1: Beginner\"", card);

		Harness.Do("click MenuUserInfo/Close");
		Assert.Contains("TitlesMenu: \"Titles\"", Harness.Do("click Titles", "show"));
		Harness.Do("click TitlesMenu/Close");
		Assert.False(GUIManager.instance.IsShowingMenu());
	}
}
