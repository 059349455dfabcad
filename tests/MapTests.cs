// The map, the level menu, the shop with coins, buying coins, lives and the story through the example's
// scenes and commands, then the rules they rest on: refill arithmetic, unlock and stars, menu layers, the map camera.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game through text commands on the Harness and checks both the text dump from "show"
/// and live scene objects and singletons. Most tests boot a fresh game, edit the save through the
/// User shortcut and rebuild the map with MapWith, so the map reflects the edited data. LoseLives
/// backdates the clock the life refill counts from. Several tests chain commands whose order
/// matters, such as closing one menu before tapping what lay behind it. Static state shared with
/// other tests, such as MainScene.doorLevel, is put back before a test ends.
/// </summary>
public class MapTests
{
	/// <summary>
	/// Rereads the singleton on each use, so after a new Harness.Boot it reaches the fresh save,
	/// not one held from before.
	/// </summary>
	static UserGameData User { get { return PlayerStatsManager.instance.userGameData; } }
	static float CameraY { get { return Camera.main.transform.position.y; } }
	// Screen pixels to world units: ortho size 8 over 960 pixels.
	const float unitsPerPixel = 16f / 960;

	/// <summary>
	/// Finds a level's map object by its scene name, Level1 for level 1 and so on, and takes its
	/// LevelOnMap, which holds the avatar and friend spots the asserts compare against.
	/// </summary>
	static LevelOnMap Level(int n)
	{
		return Commands.Find("Level" + n).GetComponent<LevelOnMap>();
	}

	// Boots, changes the save, then shows the map built from it.
	static void MapWith(Action<UserGameData> save)
	{
		Harness.Boot();
		save(User);
		// Stars are derived from highScores, so they are recomputed after the edit; without this
		// the map would show the stars of the unedited scores.
		User.CalculateNumberOfStars();
		// Reloading Main and pressing Play builds the map from the edited save; for example,
		// lastLevelUnlocked = 4 gives levels 1 to 4 open and 5 onward locked.
		Harness.Do("load Main", "click Play");
	}

	static void LoseLives(int n, double minutesAgo)
	{
		for (int i = 0; i < n; i++)
			PlayerStatsManager.instance.SubtractLife();
		// The date is set after the losses, so it replaces whatever SubtractLife stored and the
		// refill clock runs from exactly minutesAgo; with 0, no time toward the next life has
		// passed.
		User.firstLifeLostDate = DateTime.UtcNow.AddMinutes(-minutesAgo);
	}

	[Fact]
	public void Map_TitleToMapAndBack_LevelsStarsAvatarDoorDragHud()
	{
		// Level 1 scores one point over its second line, which gives two stars. Level 4 has no
		// score, so the door after it stays locked and gray, and the avatar stands on level 4 as
		// the newest unlocked level.
		MapWith(u => { u.lastLevelUnlocked = 4; u.highScores[0] = LevelManager.instance.GetLevelClass(1).secondStarScore + 1; });
		string map = Harness.Do("show");
		Assert.StartsWith("[Main map]", map);
		Assert.Contains("levels: 1** 2 3 4 5(locked) 6(locked)", map);
		Assert.Contains("door after level 4: locked", map);
		Assert.Equal(Level(4).UserPosition.transform.position, UsersOnMapManager.instance.playerOnMap.transform.position);
		LevelUnlockChapter door = UnityEngine.Object.FindObjectOfType<LevelUnlockChapter>();
		Assert.True(door.doorLocked.gameObject.activeSelf);
		Assert.False(door.doorOpened.gameObject.activeSelf);
		Assert.Equal(Color.gray, door.doorLocked.color);
		// The HUD pieces sit one world unit in from the left edge of the view, so the check uses
		// the camera's left edge rather than a fixed x.
		float left = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
		Assert.Equal(left + 1, Lives.instance.transform.position.x, 3);
		Assert.Equal(left + 1, CurrencyHUD.instance.transform.position.x, 3);

		// The camera starts on the avatar; a finger moving down 60 px moves the camera up 1 unit, never past the map's top.
		Assert.Equal(Level(4).transform.position.y, CameraY, 3);
		Harness.Do("aim 320 700", "shoot 320 640");
		Assert.Equal(Level(4).transform.position.y + 60 * unitsPerPixel, CameraY, 3);
		// Two drags of 700 pixels each would move the camera about 23 units (700 × 16/960 ≈ 11.7
		// each), far past the top, so it ends clamped at mapMaxPosition.
		Harness.Do("aim 320 800", "shoot 320 100", "aim 320 800", "shoot 320 100");
		float top = Camera.main.GetComponent<CameraController>().mapMaxPosition.y;
		Assert.Equal(top, CameraY, 3);

		// On the title the lives HUD is hidden and the camera sits at 0. Going to the map again
		// returns to the clamped top, so the map position is kept across the title.
		string title = Harness.Do("click Menu", "click Back", "show");
		Assert.StartsWith("[Main title]", title);
		Assert.DoesNotContain("Lives:", title);
		Assert.Equal(0, CameraY, 3);
		Assert.StartsWith("[Main map]", Harness.Do("click Play", "show"));
		Assert.Equal(top, CameraY, 3);
	}

	[Fact]
	public void LevelMenu_UnlockedOpensPlayMenuAndLeaderboard_PlayLoadsOrOpensLives_LockedDoesNothing()
	{
		// A score of 400 on level 1 shows no stars, so it lies under the first star line. Level 2
		// stays locked, and clicking it opens no menu.
		MapWith(u => u.highScores[0] = 400);
		Harness.Do("click Level2");
		Assert.False(GUIManager.instance.IsShowingMenu());

		string menu = Harness.Do("click Level1", "show");
		Assert.Contains("LevelPlayMenu: \"Level 1\" \"400\" stars: 0", menu);
		Assert.Contains("LevelOnMapHighScore: \"You\"", menu);

		// With all five lives gone, Play opens the lives menu instead of loading Gameplay. After
		// that menu closes, lives are set back directly, and the same Play button, still open,
		// loads level 1 two seconds later.
		LoseLives(5, 0);
		Assert.Contains("LivesMenu: \"0\"", Harness.Do("click LevelPlayMenu/Play", "show"));
		Assert.Equal("Main", Application.loadedLevelName);
		Harness.Do("click LivesMenu/Close");
		User.numberOfLives = 5;
		Harness.Do("click LevelPlayMenu/Play", "wait 2");
		Assert.Equal("Gameplay", Application.loadedLevelName);
		Assert.Equal(1, LevelManager.instance.currentLevel.levelNumber);
	}

	[Fact]
	public void Shop_CoinsBuyLivesPowerUpsAndChapter_TooFewCoinsOpensBuyCoins()
	{
		// Level 4, the door level, is won with one star, so the chapter can be bought. Each
		// purchase costs 19 coins: 60 − 19 = 41 after the refill, 41 − 19 = 22 after the chapter,
		// 22 − 19 = 3 after the hammer.
		MapWith(u => { u.lastLevelUnlocked = 4; u.highScores[3] = LevelManager.instance.GetLevelClass(4).firstStarScore + 1; });
		User.currency = 60;
		LoseLives(2, 0);
		string lives = Harness.Do("click Lives", "click LivesMenu/BuyLives", "click BuyItemMenu/Buy", "show");
		Assert.Contains("\"Your lives were refilled!\"", lives);
		// After the refill, the confirmation takes the place of the price text, so the life price
		// no longer shows.
		Assert.DoesNotContain("\"" + InAppPurchase.itemPrices["life"] + "\"", lives);
		Assert.Equal(new[] { 5, 41 }, new[] { User.numberOfLives, User.currency });

		// Buying the chapter raises lastLevelUnlocked from 4 to 5; level 6 stays locked until
		// level 5 is won.
		Harness.Do("click BuyItemMenu/Done", "click LivesMenu/Close", "click Door", "click UnlockChapterMenu/BuyChapter");
		Assert.Equal(new[] { 5, 22 }, new[] { User.lastLevelUnlocked, User.currency });
		Assert.Contains("5 6(locked)", Harness.Do("click BuyItemMenu/Done", "show"));

		// The hammer is bought from inside level 5's gameplay, where the power-up buttons are; its
		// count ends at 3.
		Harness.Do("click Level5", "click LevelPlayMenu/Play", "wait 2", "click PowerupHammer", "click BuyItemMenu/Buy");
		Assert.Equal(new[] { 3, 3 }, new[] { User.hammerCount, User.currency });
		// With 3 coins left, the rainbow purchase does not go through: the coin shop opens showing
		// the balance of 3, and neither the rainbow count nor the coins change.
		string tooFew = Harness.Do("click BuyItemMenu/Done", "click PowerupRainbow", "click BuyItemMenu/Buy", "show");
		Assert.Contains("BuyCurrencyMenu: \"3\"", tooFew);
		Assert.Equal(new[] { 0, 3 }, new[] { User.rainbowBubblesCount, User.currency });
	}

	[Fact]
	public void BuyCoins_UnpaidCreditsNothingAndLiftsBlock_PaidCreditsAndRecordsFirstPurchase()
	{
		string data = Harness.Boot();
		PurchasableItem unpaid = null;
		// Keeps the item of the failed purchase so it can be completed afterwards; the Buy80 click
		// alone credits nothing.
		Unibiller.onPurchaseFailed += item => unpaid = item;
		Harness.Do("click Play", "click Coins", "click BuyCurrencyMenu/Buy80");
		Assert.Equal(80, User.currency);
		// The click block raised for the purchase is lowered again after the failure, so the
		// screen takes taps again.
		Assert.False(GameManager.instance.clickBlock.activeSelf);
		Assert.False(User.hasPurchasedSomething);

		// Completing the kept item adds 80 to the 80 the game starts with, making 160, and sets
		// hasPurchasedSomething; a reboot from the same data reads both back.
		Unibiller.CompletePurchaseForTest(unpaid.Id);
		Assert.Equal(160, User.currency);
		Assert.Contains("\"You received 80 Gold Bars. They will be very helpful on your journey. Good luck!\"", Harness.Do("wait 1", "show"));
		Harness.Boot(data);
		Assert.True(User.hasPurchasedSomething);
		Assert.Equal(160, User.currency);
	}

	[Fact]
	public void Lives_CountdownOnHudAndMenu_OneBackEach30Minutes_RefillNotificationOnQuit()
	{
		Harness.Boot();
		// Two lives lost 12.25 minutes ago leave 3. With 30 minutes per life, 30 − 12.25 = 17.75
		// minutes remain, so the HUD and the menu both show about 17:45, matched as 17:4.
		LoseLives(2, 12.25);
		string map = Harness.Do("click Play", "click Lives", "show");
		Assert.Contains("Lives: \"3\" \"17:4", map);
		Assert.Contains("LivesMenu: \"3\" \"17:4", map);

		// 31 minutes is one whole period plus one minute. After the next tick one life comes back
		// and the spare minute is kept, so 29 minutes remain, shown as 28:5x.
		User.firstLifeLostDate = DateTime.UtcNow.AddMinutes(-31);
		map = Harness.Do("wait 1.5", "show");
		Assert.Contains("Lives: \"4\" \"28:", map);
		Assert.Contains("LivesMenu: \"4\" \"28:", map);

		Harness.Do("quit");
		// On quit, a single notification is scheduled for the one missing life. Its delay, 28
		// minutes or up to 30 seconds less, sits about a minute before the 29 minutes left.
		UM_ScheduledNotification note = Assert.Single(SA_Singleton<UM_NotificationController>.instance.PendingNotifications);
		Assert.Equal("Your lives were restored!", note.Message);
		Assert.InRange(note.Seconds, 28 * 60 - 30, 28 * 60);
	}

	[Fact]
	public void Story_FinishingNewestStoryLevelTellsIt_BookOnMapReplaysIt()
	{
		MapWith(u => u.lastLevelUnlocked = 3);
		Assert.Null(Commands.Find("Level2/Book"));
		// A BuyItemMenu is open when the level starts and is closed before the shots.
		Harness.Do("click Level3", "click LevelPlayMenu/Play", "wait 2", "click BuyItemMenu/Done");
		// Level 3 won: the purple group, then each yellow group, each shot in its colour.
		foreach (string shot in new[] { "Purple 260 766", "Yellow 140 766", "Yellow 500 766" })
		{
			string[] a = shot.Split(' ');
			// The shooter's bubble is set to each shot's colour before firing, so the colour is
			// fixed whatever bubble the shooter held.
			Shooter.instance.ChangeCurrentBubbleType((Bubble.BubbleType)Enum.Parse(typeof(Bubble.BubbleType), a[0]));
			Harness.Do("shoot " + a[1] + " " + a[2]);
		}
		// Eight seconds let the win reach the score menu. Continue after the newest story level
		// goes to the Story scene instead of the map.
		string story = Harness.Do("wait 8", "click EndLevelScoreMenu/Continue", "wait 2.5", "show");
		Assert.StartsWith("[Story]", story);
		Assert.Contains("StoryText: \"Story of level 3\"", story);

		// The story scene returns on its own after storyDuration, and 2.5 more seconds cover the
		// load. The book then sits on level 3, and its Book button in the play menu loads the
		// Story scene again.
		Assert.StartsWith("[Main map]", Harness.Do("wait " + (StoryManager.instance.storyDuration + 2.5f), "show"));
		Assert.Null(Commands.Find("Level2/Book"));
		Harness.Do("click Level3/Book", "click LevelPlayMenu/Book", "wait 2");
		Assert.Equal("Story", Application.loadedLevelName);
	}

	[Fact]
	public void LifeRefill_WholePeriodsBackLeftoverKept_CapRestartsClock_NotificationCountsMissingLives()
	{
		Harness.Boot();
		// Four lives lost 95 minutes ago: three whole 30-minute periods pass, giving 1 + 3 = 4
		// lives. The 5 leftover minutes stay on the clock, so 25 minutes remain, shown as 24:xx.
		LoseLives(4, 95);
		Harness.Do("wait 1.5");
		Assert.Equal(4, User.numberOfLives);
		Assert.InRange((DateTime.UtcNow - User.firstLifeLostDate).TotalMinutes, 4.9, 5.1);
		Assert.StartsWith("24:", PlayerStatsManager.instance.TimeRemainingForNextLife());

		User.numberOfLives = 3;
		User.firstLifeLostDate = DateTime.UtcNow.AddMinutes(-10.5);
		// With two lives missing and 10.5 minutes gone, the full refill is 2 × 30 − 10.5 = 49.5
		// minutes (2970 s). The single notification is asserted about a minute earlier, at 2905 to
		// 2910 s.
		GameManager.instance.SetLocalNotificationForLife();
		Assert.InRange(Assert.Single(SA_Singleton<UM_NotificationController>.instance.PendingNotifications).Seconds, 2905, 2910);

		// 29.9 minutes is just short of a period, so no life comes back.
		User.firstLifeLostDate = DateTime.UtcNow.AddMinutes(-29.9);
		Harness.Do("wait 1.5");
		Assert.Equal(3, User.numberOfLives);
		// 200 minutes would return six lives, but only two are missing. Lives stop at 5, and the
		// clock restarts at now instead of keeping the 140 minutes left over.
		User.firstLifeLostDate = DateTime.UtcNow.AddMinutes(-200);
		Harness.Do("wait 1.5");
		Assert.Equal(5, User.numberOfLives);
		Assert.InRange((DateTime.UtcNow - User.firstLifeLostDate).TotalMinutes, 0, 0.1);
		GameManager.instance.SetLocalNotificationForLife();
		// With all lives full, nothing is scheduled.
		Assert.Empty(SA_Singleton<UM_NotificationController>.instance.PendingNotifications);

		// One loss backdated to 7 minutes starts a clock. Five more losses take lives from 4 to 0,
		// not below, and leave that clock untouched, so later losses do not restart the timer.
		LoseLives(1, 7);
		DateTime clock = User.firstLifeLostDate;
		for (int i = 0; i < 5; i++)
			PlayerStatsManager.instance.SubtractLife();
		Assert.Equal(0, User.numberOfLives);
		Assert.Equal(clock, User.firstLifeLostDate);
	}

	[Fact]
	public void Stars_NeedScoreAboveEachLine_WinWithStarUnlocksNext_DoorLevelWaitsForItsChapter_DoorLightsThenOpens()
	{
		MapWith(u =>
		{
			u.lastLevelUnlocked = 3;
			// One point over the third line gives three stars. A score exactly on the second line
			// gives only one, because each line must be passed.
			u.highScores[0] = LevelManager.instance.GetLevelClass(1).thirdStarScore + 1;
			u.highScores[1] = LevelManager.instance.GetLevelClass(2).secondStarScore;
		});
		Assert.Contains("levels: 1*** 2* 3 4(locked)", Harness.Do("show"));

		LevelClass level3 = LevelManager.instance.GetLevelClass(3);
		LevelManager.instance.SetCurrentLevel(level3);
		// A score equal to level 3's first line counts as a loss: nothing unlocks and the failure
		// count goes to 1. One point over the second line then unlocks level 4 and resets the
		// count to 0.
		PlayerStatsManager.instance.CheckScoreAndStars(3, level3.firstStarScore, 0);
		Assert.Equal(new[] { 3, 1 }, new[] { User.lastLevelUnlocked, User.howManyTimesFailedLastLevel });
		PlayerStatsManager.instance.CheckScoreAndStars(3, level3.secondStarScore + 1, 2);
		Assert.Equal(new[] { 4, 0 }, new[] { User.lastLevelUnlocked, User.howManyTimesFailedLastLevel });
		Assert.Contains(" 4 5(locked)", Harness.Do("show"));

		LevelClass level4 = LevelManager.instance.GetLevelClass(4);
		LevelManager.instance.SetCurrentLevel(level4);
		// Level 4 is the door level, so winning it with a star does not unlock level 5. The
		// reloaded map lights the door white instead of the gray shown for an unwon door level.
		PlayerStatsManager.instance.CheckScoreAndStars(4, level4.firstStarScore + 1, 1);
		Assert.Equal(4, User.lastLevelUnlocked);
		Harness.Do("load Main", "wait 1");
		LevelUnlockChapter door = UnityEngine.Object.FindObjectOfType<LevelUnlockChapter>();
		Assert.Equal(Color.white, door.doorLocked.color);
		Assert.Equal(Level(4).UserPosition.transform.position, UsersOnMapManager.instance.playerOnMap.transform.position);

		// On the scene the game starts on too, which gets no OnLevelWasLoaded.
		Harness.Boot();
		User.lastLevelUnlocked = 4;
		User.highScores[3] = LevelManager.instance.GetLevelClass(4).firstStarScore + 1;
		Harness.Do("click Play", "click Door");
		// The chapter menu shows the 19-coin price. UnlockNewLevel then swaps the locked door for
		// the opened one without a reload.
		Assert.Contains("UnlockChapterMenu: \"19\" \"Unlock new levels and a story.\" [BuyChapter", Harness.Do("show"));
		PlayerStatsManager.instance.UnlockNewLevel();
		door = UnityEngine.Object.FindObjectOfType<LevelUnlockChapter>();
		Assert.False(door.doorLocked.gameObject.activeSelf);
		Assert.True(door.doorOpened.gameObject.activeSelf);

		// A door past the level list goes, and the start's check still unlocks the level after one won with a star.
		string save = Harness.Boot();
		User.lastLevelUnlocked = 2;
		User.highScores[1] = LevelManager.instance.GetLevelClass(2).firstStarScore + 1;
		// The edited save is written to disk so the next boot starts from it.
		SaveGameManager.instance.SaveGameEC2Local();
		// doorLevel is static and outlives the test, so the finally puts back 4, which the other
		// tests rely on, even if the boot throws.
		MainScene.doorLevel = 99;
		try
		{
			Harness.Boot(save);
		}
		finally
		{
			MainScene.doorLevel = 4;
		}
		Assert.Null(UnityEngine.Object.FindObjectOfType<LevelUnlockChapter>());
		// With no door in the way, the start's check moves level 2, won with a star, to level 3
		// unlocked.
		Assert.Equal(3, User.lastLevelUnlocked);
	}

	[Fact]
	public void MenuLayers_LivesOverLevelMenuClosesBackToIt_MenuStopsDragAndTapsBehindIt()
	{
		MapWith(u => u.lastLevelUnlocked = 2);
		// With no lives, Play on level 2 swaps the play menu for the lives menu. While that menu
		// is up, a tap on level 1 is reported as behind the menu, and a 60-pixel drag leaves the
		// camera where it was.
		LoseLives(5, 0);
		string lives = Harness.Do("click Level2", "click LevelPlayMenu/Play", "show");
		Assert.Contains("LivesMenu: \"0\"", lives);
		Assert.DoesNotContain("LevelPlayMenu:", lives);
		Assert.Contains("behind the menu", Harness.Do("click Level1"));
		float y = CameraY;
		Harness.Do("aim 320 700", "shoot 320 640");
		Assert.Equal(y, CameraY);

		// Closing the lives menu brings the level 2 play menu back rather than the bare map.
		string back = Harness.Do("click LivesMenu/Close", "show");
		Assert.Contains("LevelPlayMenu: \"Level 2\"", back);
		Assert.DoesNotContain("LivesMenu:", back);
	}

	[Fact]
	public void MapCamera_TitleIgnoresDrag_MapPositionKeptAcrossALevel_EscapeQuitsOnlyOnTitle()
	{
		Harness.Boot();
		// On the title, a 400-pixel drag leaves the camera at 0.
		Harness.Do("aim 320 300", "shoot 320 700");
		Assert.Equal(0, CameraY);
		Harness.Do("click Play", "aim 320 700", "shoot 320 640");
		float y = CameraY;
		// On the map, a new save starts at mapMinPosition, and the 60-pixel drag lifts it by 60 ×
		// 16/960 = 1 unit.
		Assert.Equal(Camera.main.GetComponent<CameraController>().mapMinPosition.y + 60 * unitsPerPixel, y, 3);

		// After level 1 is played and Main is reloaded, the map's camera is back at the height it
		// had before the level.
		Harness.Do("click Level1", "click LevelPlayMenu/Play", "wait 2", "load Main");
		Assert.StartsWith("[Main map]", Harness.Do("show"));
		Assert.Equal(y, CameraY, 3);
		// Escape on the map does not request a quit; it does so only after going back to the
		// title.
		Harness.Do("key escape");
		Assert.False(Host.quitRequested);
		Harness.Do("click Menu", "click Back", "key escape");
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void Avatars_FriendsBesideTheirLevel_SideBySide_MovedByANewerSave_PlacedAgainOnReload_AmbassadorOfferedEveryOtherShowing()
	{
		MapWith(u => u.lastLevelUnlocked = 3);
		// Only the first friend has isOnlineDataLoaded set. Both friends start on level 2 and
		// share its friend spot, the second shifted right by friendsSpacing; with the player's own
		// avatar that makes three.
		UserGameData ana = new UserGameData { facebookID = "1002", lastLevelUnlocked = 2, isOnlineDataLoaded = true };
		UserGameData bruno = new UserGameData { facebookID = "1003", lastLevelUnlocked = 2 };
		UsersOnMapManager.instance.ReceivedFriendGameData(ana);
		UsersOnMapManager.instance.ReceivedFriendGameData(bruno);
		Vector3 spot = Level(2).FriendPosition.transform.position;
		UserOnMap[] avatars = UnityEngine.Object.FindObjectsOfType<UserOnMap>();
		Assert.Equal(3, avatars.Length);
		Assert.Contains(avatars, a => a.transform.position == spot);
		Assert.Contains(avatars, a => a.transform.position == spot + new Vector3(UsersOnMapManager.instance.friendsSpacing, 0, 0));

		ana.lastLevelUnlocked = 3;
		// A newer save for the same friend moves the existing avatar from level 2 to level 3
		// instead of adding a fourth, and each level then holds one friend.
		UsersOnMapManager.instance.ReceivedFriendGameData(ana);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UserOnMap>().Length);
		Assert.Equal(new[] { 1, 1 }, new[] { Level(2).numberOfFriendsHolding, Level(3).numberOfFriendsHolding });

		PlayerStatsManager.instance.friendsThatPlay.Add(ana);
		PlayerStatsManager.instance.friendsThatPlay.Add(bruno);
		User.isAmbassador = true;
		// The reload places avatars again from friendsThatPlay. Two remain: the player's and the
		// friend on level 3, the one with isOnlineDataLoaded.
		Harness.Do("load Main", "wait 1");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UserOnMap>().Length);
		Assert.Equal(1, Level(3).numberOfFriendsHolding);

		// The map's showings alternate: the reload above was one, so the next one offers the ambassador's reminder.
		Assert.DoesNotContain("MenuAmbassador:", Harness.Do("show"));
		Assert.Contains("MenuAmbassador:", Harness.Do("click Menu", "click Back", "click Play", "show"));
	}
}
