// Playing a level, its end and the power-ups, then the grid's rules, through the example's Gameplay scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Read afresh on each use, because each Boot restores the statics and replaces the stats
	/// manager and its save data.
	/// </summary>
	static UserGameData User { get { return PlayerStatsManager.instance.userGameData; } }

	// The screen point of a grid slot (row 0 at the top; odd rows shifted half a bubble right).
	static string At(int row, int col)
	{
		// Row spacing is 0.866 of a bubble (hexagonal packing) and odd rows shift half a bubble.
		// Example: row 1, col 1 gives x = -4 + 1 + 0.5 = -2.5 and y = 6.5 - 0.866 = 5.634.
		float x = -4 + col + (row % 2) * 0.5f, y = 6.5f - row * 0.866f;
		// Converts to screen pixels at 60 per world unit around (320, 480), so row 1, col 1
		// becomes "170 818.04".
		return (320 + x * 60) + " " + (480 + y * 60);
	}

	static BubbleSpace Slot(int row, int col)
	{
		// Looks the slot up by its object name, so a row or column outside the grid throws a
		// NullReferenceException here.
		return GameObject.Find("BubbleSpace" + row + "_" + col).GetComponent<BubbleSpace>();
	}

	static void Put(int row, int col, Bubble.BubbleType type)
	{
		// Places the bubble straight into the slot without a shot, so no shot is used and no shot
		// is counted.
		Slot(row, col).SetCurrentBubble(BubbleManager.instance.NewBubble(type, Slot(row, col).transform.position));
	}

	static string Shoot(Bubble.BubbleType type, int row, int col)
	{
		// The colour is forced onto the launcher first, so the slot is hit with exactly this type
		// whatever the level dealt.
		Shooter.instance.ChangeCurrentBubbleType(type);
		return Harness.Do("shoot " + At(row, col));
	}

	static int Count(Bubble.BubbleType type)
	{
		// Counts only bubbles stuck in the grid, so bubbles that are falling or still in flight
		// are left out.
		return Object.FindObjectsOfType<Bubble>().Count(b => b.bubble_type == type && b.bubbleState == Bubble.BubbleState.Static && b.gameObject.layer == LayerMask.NameToLayer("StaticBubbles"));
	}

	static void Load(int level)
	{
		Harness.Boot();
		// Unlocking the level first lets it be loaded directly. Without it, a next-level button
		// (see ClickNextLevelButton) would find the following level locked.
		User.lastLevelUnlocked = level;
		LevelManager.instance.SetCurrentLevel(LevelManager.instance.GetLevelClass(level));
		// Loads the Gameplay scene without going through the map or the level menu.
		Harness.Do("load Gameplay", "wait 1");
	}

	[Fact]
	public void PlayLevel_AimShootStickPopLoosenIntoBinScarabStarShotsSwitch()
	{
		Harness.Boot();
		string hud = Harness.Do("click Play", "click Level1", "click LevelPlayMenu/Play", "wait 2", "show");
		// Level 1 opens with eight shots and two scarabs already placed.
		Assert.StartsWith("[Gameplay]\ngrid:\nBBB...BBB\nBB....BB\nS........\nshooter: B B\nscore bar stars: 0", hud);
		Assert.Contains("ShotsLeft: \"8\"", hud);
		Assert.Equal(2, Object.FindObjectsOfType<Bouncer>().Length);

		Harness.Do("aim " + At(1, 1), "wait 0.2");
		// Aiming at row 1, col 1 draws a dotted path that climbs above y 0 and bends left of x -1.
		Assert.True(Object.FindObjectsOfType<AimDot>().Max(d => d.transform.position.y) > 0);
		Assert.True(Object.FindObjectsOfType<AimDot>().Min(d => d.transform.position.x) < -1);

		Bubble current = Shooter.instance.GetCurrentBubble();
		Harness.Do("click SwitchButton");
		Assert.NotSame(current, Shooter.instance.GetCurrentBubble());

		// One shot takes 8 to 7. It pops the group holding (0,0) and (1,1) but leaves (0,8) in
		// place, and the shot adds a third scarab.
		string after = Harness.Do("shoot " + At(1, 1), "show");
		Assert.Contains("ShotsLeft: \"7\"", after);
		Assert.Contains("Score: \"Score: 60\"", after);
		Assert.True(Slot(0, 0).isEmpty && Slot(1, 1).isEmpty && !Slot(0, 8).isEmpty);
		Assert.Equal(3, Object.FindObjectsOfType<Bouncer>().Length);

		Harness.Do("wait 2");
		// The stone at (2,0) loses its support and falls into a bin. This lifts the score to at
		// least 560, past level 1's first star line, which the stars test places between 500 and
		// 501.
		Assert.True(CurrentLevelManager.LevelScore >= 560, "the stone fell into a bin");
		Assert.True(Slot(2, 0).isEmpty);
		Assert.Equal(1, CurrentLevelManager.Instance.numberOfStarsAchieved);
		Assert.Contains("score bar stars: 1", Harness.Do("show"));
		Assert.True(Shooter.instance.canShoot);

		// Up to ten scarabs, five a side, on any of each side's six spots, the lowest (y -6.8) included.
		for (int i = 0; i < 10; i++)
			BouncerSpawner.instance.spawnBouncer();
		Harness.Do("wait 2");
		// The count is ten, not 3 + 10, so spawning stops at ten scarabs.
		Assert.Equal(10, Object.FindObjectsOfType<Bouncer>().Length);
		Assert.Contains(Object.FindObjectsOfType<Bouncer>(), b => System.Math.Abs(b.transform.position.y + 6.8f) < 0.01f);
	}

	[Fact]
	public void Win_LeftoverShotsForBonus_ScoreMenuWithStars_BestSavedNextUnlocked_BackToMap()
	{
		Harness.Boot();
		// Two shots clear level 1, so the level has ended before any waiting.
		Harness.Do("click Play", "click Level1", "click LevelPlayMenu/Play", "wait 2", "shoot " + At(1, 1), "shoot " + At(1, 6));
		Assert.True(CurrentLevelManager.Instance.hasGameEnded);
		// The eight seconds let the leftover shots fly out and the score menu open.
		string menu = Harness.Do("wait 8", "show");
		Assert.Contains("EndLevelScoreMenu: \"Level   1\" \"" + CurrentLevelManager.LevelScore.ToString("N0") + "\" stars: " + CurrentLevelManager.Instance.numberOfStarsAchieved, menu);
		// The bound is 60 + 120 + 500 + 600 = 1280: two shots of eight leave six, each worth at
		// least 100.
		Assert.True(CurrentLevelManager.LevelScore >= 60 + 120 + 500 + 6 * 100, "the six shots left flew into the bins");
		// Level 1's best score and stars sit at index 0, and winning costs no life.
		Assert.Equal(CurrentLevelManager.LevelScore, User.highScores[0]);
		Assert.Equal(CurrentLevelManager.Instance.numberOfStarsAchieved, User.numberOfStars[0]);
		Assert.Equal(2, User.lastLevelUnlocked);
		Assert.Equal(5, User.numberOfLives);

		string map = Harness.Do("click EndLevelScoreMenu/Continue", "wait 2", "show");
		Assert.StartsWith("[Main map]", map);
		Assert.Contains("levels: 1" + new string('*', User.numberOfStars[0]) + " 2 3(locked)", map);
	}

	static void ClickNextLevelButton()
	{
		// The button is built outside the scene and clicked by a direct OnClick message, which
		// skips the UI input path.
		GameObject next = new GameObject("NextLevel");
		next.AddComponent<PressButton>().pressButtonType = PressButton.PressButtonType.LoadNextLevel;
		next.SendMessage("OnClick");
		Harness.Do("wait 3");
	}

	[Fact]
	public void ANextLevelButtonPlaysTheNextLevelOnlyOnceItIsUnlocked()
	{
		Load(2);
		ClickNextLevelButton();
		// Load(2) unlocked only up to level 2, so asking for level 3 leaves level 2 playing.
		Assert.Equal(2, LevelManager.instance.currentLevel.levelNumber);
		User.lastLevelUnlocked = 3;
		ClickNextLevelButton();
		Assert.Equal(3, LevelManager.instance.currentLevel.levelNumber);
		Assert.Contains("ShotsLeft: \"" + LevelManager.instance.GetLevelClass(3).numberOfShots + "\"", Harness.Do("show"));
	}

	[Fact]
	public void OutOfShots_PlayOnDealAddsShotsAndItems_GivingUpAfterAShotCostsALifeAndCountsFailure()
	{
		Load(2);
		// Level 2 has five shots (see the retry at the end of this test), and shooting straight up
		// spends them without clearing the grid.
		for (int i = 0; i < 5; i++)
			Harness.Do("shoot 320 700");
		string bar = Harness.Do("wait 2", "show");
		Assert.Contains("\"Out of bubbles!\" \"Play on with 10 extra bubbles, 1 Rainbow Bubbles and 5 Scarabs.\" \"19\"", bar);

		string played = Harness.Do("click GameEndedBar/PlayOn/BuyDeal", "show");
		Assert.Contains("ShotsLeft: \"10\"", played);
		// Coins fall from 80 to 61 after the deal priced 19.
		Assert.Contains("Coins: \"61\"", played);
		Assert.Equal(1, User.rainbowBubblesCount);
		Assert.Equal(1, CurrentLevelManager.playOnCounter);
		Assert.True(Shooter.instance.canShoot && !CurrentLevelManager.Instance.hasGameEnded);

		// A shot has been fired, so giving up now warns that a life will be lost.
		Assert.Contains("\"You will lose a life.\"", Harness.Do("click MenuButton OpenMenuToRetryLevel", "show"));
		string failed = Harness.Do("click GameEndedBar/GiveUpMenu/ConfirmGiveUp", "wait 3", "show");
		Assert.Contains("LevelFailedMenu: \"Level 2\" \"You gave up!\"", failed);
		Assert.Equal(4, User.numberOfLives);
		Assert.Equal(1, User.howManyTimesFailedLastLevel);
		Assert.StartsWith("[Gameplay]", Harness.Do("click LevelFailedMenu/Retry", "wait 2", "show"));
		// A retry restores level 2's own five shots, not the ten from the deal.
		Assert.Equal(5, CurrentLevelManager.Instance.ShotsLeft());
	}

	[Fact]
	public void PowerUps_BuyMenuWhenNoneElseUsed_RainbowHammerPreciseAimThreeSwitch()
	{
		Load(1);
		// No rainbow bubbles are owned, so the button opens the buy menu instead of loading one.
		Assert.Contains("\"3x Rainbow Bubbles\"", Harness.Do("click PowerupRainbow", "show"));
		Harness.Do("click BuyItemMenu/Buy", "click BuyItemMenu/Done");
		Assert.Equal(3, User.rainbowBubblesCount);
		Harness.Do("click PowerupRainbow");
		Assert.Equal(Bubble.BubbleType.Rainbow, Shooter.instance.GetCurrentBubble().bubble_type);
		Harness.Do("shoot 320 700");
		// Straight up from the launcher, x is 0, which is column 4 of row 0; the rainbow sticks
		// there, since it had nothing to match.
		Assert.Equal(Bubble.BubbleType.Rainbow, Slot(0, 4).currentBubbleScript.bubble_type);
		Assert.Equal(2, User.rainbowBubblesCount);

		PlayerStatsManager.instance.AddHammer();
		Harness.Do("click PowerupHammer");
		Assert.True(HammerPowerUp.isHammerPowerUpOn && !Shooter.instance.canShoot);
		// With the hammer on, the "shoot" command hits only the bubble under the point; its
		// neighbour at (0,7) stays.
		Harness.Do("shoot " + At(0, 8));
		Assert.True(Slot(0, 8).isEmpty && !Slot(0, 7).isEmpty);
		Assert.Equal(0, User.hammerCount);
		Assert.True(Shooter.instance.canShoot);

		Harness.Do("click PowerupPreciseAim", "click BuyItemMenu/Buy", "click BuyItemMenu/Done");
		Assert.True(BubbleAim.instance.isPreciseAim);
		Harness.Do("aim " + At(1, 6), "wait 0.2");
		AimDot last = Object.FindObjectsOfType<AimDot>().OrderBy(d => d.transform.position.y).Last();
		// With precise aim, the highest aim dot ends within 0.4 to 0.7 units of the target slot.
		Assert.InRange((last.transform.position - Slot(1, 6).transform.position).magnitude, 0.4f, 0.7f);

		Harness.Do("click PowerupThreeBubblesSwitch", "click BuyItemMenu/Buy", "click BuyItemMenu/Done");
		Assert.NotNull(Shooter.instance.thirdBubblePosition.GetComponentInChildren<Bubble>());
		// Three purchases at 19 each leave 80 - 57 = 23 coins.
		Assert.Equal(80 - 3 * 19, User.currency);
	}

	[Fact]
	public void TheLauncherHoldsNoMoreOfAPowerUpThanOwned()
	{
		Load(1);
		PlayerStatsManager.instance.AddRainbowBubble();
		// Only one rainbow is owned, so after a switch, clicking again must not load a second
		// rainbow onto the launcher.
		Harness.Do("click PowerupRainbow", "click SwitchButton", "click PowerupRainbow");
		Assert.NotEqual(Bubble.BubbleType.Rainbow, Shooter.instance.GetCurrentBubble().bubble_type);
		// The rainbow waiting in the other launcher spot is fired in these two shots, which brings
		// the count to 0.
		Harness.Do("shoot 320 700", "shoot 320 700");
		Assert.Equal(0, User.rainbowBubblesCount);
		Assert.Contains("\"3x Rainbow Bubbles\"", Harness.Do("click PowerupRainbow", "show"));
	}

	[Fact]
	public void AFallingBubbleOverASeamBetweenBinsIsPaidOnce()
	{
		Load(1);
		// x 1.5 sits on the seam between two bins. The bubble is dropped with no speed, so it
		// falls straight down.
		Bubble bubble = BubbleManager.instance.NewBubble(Bubble.BubbleType.Blue, new Vector3(1.5f, -7f, 0)).GetComponent<Bubble>();
		bubble.LooseBubble();
		bubble.rigidbody.velocity = Vector3.zero;
		Harness.Do("wait 2");
		// 1000 is one bin's payment; the seam must not pay it twice.
		Assert.Equal(1000, CurrentLevelManager.LevelScore);
	}

	[Fact]
	public void FreePowerUpWithTutorial_OnceAtTheLevelWhereItBecomesAvailable()
	{
		Load(3);
		Assert.Contains("\"Switching Bubbles\"", Harness.Do("show"));
		Assert.True(User.isThreeBubblesSwitchEnabled && User.hasReceivedFreePowerUp["threeBubblesSwitch_hasReceivedFreePU"]);
		Assert.NotNull(Shooter.instance.thirdBubblePosition.GetComponentInChildren<Bubble>());
		// The free power-up is flagged as received in the save data, so reloading the same level
		// shows no tutorial.
		Assert.DoesNotContain("Switching Bubbles", Harness.Do("load Gameplay", "wait 1", "show"));
	}

	[Fact]
	public void Matching_TwoStayThreePop_RainbowMatchesAnyColorButNotStoneOrInfected_FloatingBubblesFall()
	{
		Load(1);
		PlayerStatsManager.instance.AddRainbowBubble();
		PlayerStatsManager.instance.AddRainbowBubble();
		Shoot(Bubble.BubbleType.Red, 0, 4);
		Shoot(Bubble.BubbleType.Red, 0, 4);
		// Two reds touching stay put; the third makes a group of three and pops it.
		Assert.Equal(2, Count(Bubble.BubbleType.Red));
		Assert.Equal(10, Count(Bubble.BubbleType.Blue));
		Shoot(Bubble.BubbleType.Red, 0, 4);
		Assert.Equal(0, Count(Bubble.BubbleType.Red));
		Assert.Equal(1, BubbleManager.instance.PopCombo);

		Put(0, 4, Bubble.BubbleType.Stone);
		Put(1, 3, Bubble.BubbleType.Stone);
		Put(1, 4, Bubble.BubbleType.Infected);
		// The rainbow touches only stones and an infected bubble, so it sticks without popping,
		// and the pop combo falls back to 0.
		Shoot(Bubble.BubbleType.Rainbow, 0, 4);
		Assert.Equal(1, Count(Bubble.BubbleType.Rainbow));
		Assert.Equal(0, BubbleManager.instance.PopCombo);

		Shoot(Bubble.BubbleType.Blue, 1, 1);
		// The blue pop takes the stone at (2,0) down with it, while the two placed stones stay.
		Assert.True(Slot(0, 0).isEmpty && Slot(0, 2).isEmpty && Slot(1, 0).isEmpty && Slot(2, 0).isEmpty);
		Assert.Equal(5, Count(Bubble.BubbleType.Blue));
		Assert.Equal(2, Count(Bubble.BubbleType.Stone));
		Harness.Do("wait 2");
		Assert.True(CurrentLevelManager.LevelScore >= 60 + 500, "the level's stone fell into a bin");

		Shoot(Bubble.BubbleType.Rainbow, 1, 6);
		Assert.Equal(0, Count(Bubble.BubbleType.Blue));
		Assert.True(Count(Bubble.BubbleType.Stone) == 2 && Count(Bubble.BubbleType.Infected) == 1 && Count(Bubble.BubbleType.Rainbow) == 1);
		// The combo is 2 because this pop follows the earlier blue pop. The rainbow matches the
		// remaining blues but spares the stones and the infected bubble.
		Assert.Equal(2, BubbleManager.instance.PopCombo);
		Assert.Equal(0, User.rainbowBubblesCount);
	}

	[Fact]
	public void BombPopsAround_LightningPopsItsRow_StonesToo()
	{
		Load(1);
		PlayerStatsManager.instance.AddFireBubble();
		PlayerStatsManager.instance.AddLightningBubble();
		Shoot(Bubble.BubbleType.Fire, 2, 2);
		// The bomb clears the bubbles next to where it lands, but not (1,0) or (2,0).
		Assert.True(Slot(1, 1).isEmpty && Slot(2, 2).isEmpty && !Slot(1, 0).isEmpty && !Slot(2, 0).isEmpty);
		Put(2, 7, Bubble.BubbleType.Red);
		Shoot(Bubble.BubbleType.Lightning, 2, 1);
		// Lightning clears its whole row, stones included, even at the far column 7.
		Assert.True(Slot(2, 0).isEmpty && Slot(2, 7).isEmpty, "stone and red of the row popped");
		Assert.Equal(0, User.fireBubblesCount + User.lightningBubblesCount);
	}

	[Fact]
	public void Infection_SpreadsOneBubbleAShot_AntidoteHealsAllButTheLevelsOwn()
	{
		Load(4);
		Assert.True(BubbleManager.instance.IsItInfectedBubbleLevel);
		Assert.Equal(2, Count(Bubble.BubbleType.Infected));
		Shoot(Bubble.BubbleType.Green, 2, 4);
		// Each shot that does not pop infects one more bubble: 2 becomes 3, then 4.
		Assert.Equal(3, Count(Bubble.BubbleType.Infected));
		Shoot(Bubble.BubbleType.Green, 3, 0);
		Assert.Equal(4, Count(Bubble.BubbleType.Infected));

		Assert.Contains("\"3x Antidote\"", Harness.Do("click PowerupAntidote", "show"));
		Harness.Do("click BuyItemMenu/Buy", "click BuyItemMenu/Done", "click PowerupAntidote");
		Assert.Equal(2, Count(Bubble.BubbleType.Infected));
		// The antidote heals only the bubbles infected during play; the level's own at (1,3) and
		// (1,4) remain.
		Assert.True(Slot(1, 3).currentBubbleScript.bubble_type == Bubble.BubbleType.Infected && Slot(1, 4).currentBubbleScript.bubble_type == Bubble.BubbleType.Infected);
		Assert.Equal(2, User.antidoteCount);
	}

	[Fact]
	public void Stars_FromScoreLines_NoStarAtClearIsFailure_GivingUpBeforeFirstShotCostsNoLife()
	{
		Load(1);
		CurrentLevelManager level = CurrentLevelManager.Instance;
		level.AddScore(500);
		Assert.Equal(0, level.numberOfStarsAchieved);
		level.AddScore(1);
		// 500 earns no star and 501 earns one, so level 1's first star line lies in (500, 501]; at
		// 2501 all three stars are earned.
		Assert.Equal(1, level.numberOfStarsAchieved);
		level.AddScore(2000);
		Assert.Equal(3, level.numberOfStarsAchieved);

		// No shot has been fired, so giving up costs no life and counts no failure.
		Assert.Contains("\"You won't lose a life.\"", Harness.Do("click MenuButton OpenMenuToRetryLevel", "show"));
		Harness.Do("click GameEndedBar/GiveUpMenu/ConfirmGiveUp", "wait 3");
		Assert.Equal(5, User.numberOfLives);
		Assert.Equal(0, User.howManyTimesFailedLastLevel);

		Harness.Do("click LevelFailedMenu/Retry", "wait 2");
		// Raising every star line out of reach means that clearing the grid earns no star, which
		// counts as a failure.
		CurrentLevelManager.Instance.firstStarScore = CurrentLevelManager.Instance.secondStarScore = CurrentLevelManager.Instance.thirdStarScore = 1000000;
		string failed = Harness.Do("shoot " + At(1, 1), "shoot " + At(1, 6), "wait 9", "show");
		Assert.Contains("LevelFailedMenu: \"Level 1\" \"Target score not reached!\"", failed);
		Assert.Equal(4, User.numberOfLives);
		Assert.Equal(1, User.howManyTimesFailedLastLevel);
		// The failure costs a life and leaves level 2 locked.
		Assert.Equal(1, User.lastLevelUnlocked);
	}

	[Fact]
	public void PlayOnTurnedDown_FailedMenuCostsALifeAndCountsFailure()
	{
		Load(2);
		for (int i = 0; i < 5; i++)
			Harness.Do("shoot 320 700");
		string failed = Harness.Do("wait 2", "click GameEndedBar/PlayOn/GiveUp", "wait 3", "show");
		Assert.Contains("LevelFailedMenu: \"Level 2\" \"Out of bubbles!\"", failed);
		Assert.Equal(4, User.numberOfLives);
		Assert.Equal(1, User.howManyTimesFailedLastLevel);
		// Turning the deal down leaves the 80 coins untouched but still costs a life.
		Assert.Equal(80, User.currency);
	}

	[Fact]
	public void LastPlayOnDealGivesWhatItPromises()
	{
		Load(2);
		User.currency = 100;
		// Deal index 3 is the last one, which the test reads as the last deal on offer; its "Bomb
		// Bubbles" are counted by fireBubblesCount.
		Assert.Contains("2 Bomb Bubbles", InAppPurchase.instance.GetPlayOnDeal(CurrentLevelManager.FailedReason.OutOfBubbles, 3)["description"]);
		InAppPurchase.instance.BuyDeal(CurrentLevelManager.FailedReason.OutOfBubbles, 3, 59);
		// Paying 59 from 100 leaves 41, and each item count matches what the description promised.
		Assert.Equal(new[] { 2, 2, 3, 2, 41 }, new[] { User.fireBubblesCount, User.hammerCount, User.rainbowBubblesCount, User.lightningBubblesCount, User.currency });
	}
}
