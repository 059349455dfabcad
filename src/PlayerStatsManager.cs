/*
 * Keeps one persistent player-progress object across scenes and routes every change to lives,
 * power-ups, level progress and currency through it. Awake sets up the static instance, the inbox
 * lists and a fresh UserGameData. Each mutator edits userGameData, passes the changed field's name
 * to SaveGameManager.SaveGameSingleVariable and refreshes whichever HUD or menu instance currently
 * exists. Lives refill through a coroutine that re-checks once a second, measuring elapsed time
 * from userGameData.firstLifeLostDate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GA.API;


public class PlayerStatsManager : MonoBehaviour
{
	/// <summary>
	/// Points at the first PlayerStatsManager to wake; later copies destroy themselves in Awake.
	/// </summary>
	public static PlayerStatsManager instance;
	public Dictionary<string,List<string>> inboxMessages = new Dictionary<string, List<string>>();
	public List<UserGameData> friends = new List<UserGameData>();
	/// <summary>
	/// Created in Awake, so every method below expects Awake to have run on the instance.
	/// </summary>
	public UserGameData userGameData;
	public Dictionary<string,int> friendsIndex = new Dictionary<string, int>();
	public List<UserGameData> friendsThatPlay = new List<UserGameData>();
	public List<UserGameData> friendsThatDontPlay = new List<UserGameData>();
	public bool hasReceivedFriendsList;


	void Awake()
	{
		// Only the first object becomes the instance and keeps its GameObject across scene loads;
		// any duplicate, for example one placed in a later scene, is destroyed.
		if (instance == null)
		{
			instance = this;
            InitializeInboxMessages();
			userGameData = new UserGameData();


			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnLevelWasLoaded()
	{
		// A duplicate can still receive this callback before it is destroyed, so only the real
		// instance restarts the lives timer.
		if (this == instance) {
			if (userGameData.numberOfLives < 5)
			{
				CheckForRestoredLives();
			}


		}
	}

	public void CheckScoreAndStars(int level, int score, int numberOfStarsAchieved)
	{
		// Level numbers are 1-based and the arrays are 0-based, so level 1 reads highScores[0] and
		// numberOfStars[0].
		int level_index = level - 1;
		// check design event
		if (level == userGameData.lastLevelUnlocked && numberOfStarsAchieved > 0 && userGameData.numberOfStars[level_index] == 0) {
			// Fires only the first time the newest unlocked level is cleared with stars, reporting
			// failures before success padded to two digits, for example 3 becomes "03"; the
			// counter is then reset.
			Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3") + "." + LevelManager.instance.currentLevel.sceneName + ":TimesFailedUntilCompletion:" + userGameData.howManyTimesFailedLastLevel.ToString("D2"));
			userGameData.howManyTimesFailedLastLevel = 0;
		}
		else if (level == userGameData.lastLevelUnlocked && numberOfStarsAchieved == 0 && userGameData.numberOfStars[level_index] == 0)
		{
			IncrementHowManyTimesFailedLastLevel ();
		}

		// This runs after the failure bookkeeping because UnlockNewLevel increments
		// lastLevelUnlocked, which would stop the level == lastLevelUnlocked checks above from
		// matching. Levels flagged needToUnlock are not opened here.
		if (userGameData.lastLevelUnlocked == level && !LevelManager.instance.currentLevel.needToUnlock && numberOfStarsAchieved > 0) {
			UnlockNewLevel ();
		}
		if (score > userGameData.highScores[level_index])
		{
			userGameData.highScores[level_index] = score;
			SaveGameManager.instance.SaveGameSingleVariable(LevelManager.instance.levelList[level_index].sceneName);
		}
		// Stars only ever rise, so replaying with fewer stars keeps the best result.
		if (numberOfStarsAchieved > userGameData.numberOfStars[level_index])
		{
			userGameData.numberOfStars[level_index] = numberOfStarsAchieved;
		}
	}

	public void CheckForRestoredLives()
	{
		// Stopping by name first leaves at most one name-started timer loop running when this is
		// called repeatedly.
		StopCoroutine("CheckTimerForRestoredLives");
		StartCoroutine("CheckTimerForRestoredLives");
	}

	public string TimeRemainingForNextLife()
	{
		TimeSpan timePassedSinceFirstLifeLost = DateTime.UtcNow - PlayerStatsManager.instance.userGameData.firstLifeLostDate.ToUniversalTime();
		// Builds an mm:ss countdown from the Minutes and Seconds parts of the elapsed time. If
		// minutesToRefillLife were 30 and 12m 20s had passed, it shows 30-1-12 = 17 and 59-20 =
		// 39, giving "17:39".
		return string.Format("{0:D2}:{1:D2}", GameManager.minutesToRefillLife-1-timePassedSinceFirstLifeLost.Minutes, 59-timePassedSinceFirstLifeLost.Seconds);
	}

	private IEnumerator CheckTimerForRestoredLives()
	{
		if (userGameData.numberOfLives < 5)
		{
			TimeSpan timePassedSinceFirstLifeLost = DateTime.UtcNow - PlayerStatsManager.instance.userGameData.firstLifeLostDate.ToUniversalTime();
			if (timePassedSinceFirstLifeLost.TotalMinutes >= GameManager.minutesToRefillLife)
			{
				// Whole refill periods elapsed are granted at once: with a 30-minute period and 75
				// minutes passed, 2 lives are added (capped at 5 by AddLife).
				int lifesToRefill = (int) (timePassedSinceFirstLifeLost.TotalMinutes / GameManager.minutesToRefillLife);
				AddLife(lifesToRefill);

				if (userGameData.numberOfLives == 5)
				{
					userGameData.firstLifeLostDate = DateTime.UtcNow;
				}
				else
				{
					// Moving the reference time forward by exactly the granted periods keeps the
					// remainder, so in the 75-minute example 15 minutes already count toward the
					// next life. At full lives the clock is simply reset to now.
					userGameData.firstLifeLostDate = userGameData.firstLifeLostDate.AddMinutes(GameManager.minutesToRefillLife*lifesToRefill);
				}
			}
			UpdateLifeString();

			if (userGameData.numberOfLives < 5)
			{
				yield return new WaitForSeconds(1);
				// Restarts itself by name after a one-second wait, so the loop ends on its own
				// once lives reach 5.
				StartCoroutine("CheckTimerForRestoredLives");
				}
		}
	}

	public void EnablePreciseAim()
	{
		if (!userGameData.isPreciseAimEnabled) {
			userGameData.isPreciseAimEnabled = true;
			userGameData.preciseAimEnabledDate = DateTime.UtcNow;
			PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.PreciseAim);
			SaveGameManager.instance.SaveGameSingleVariable ("isPreciseAimEnabled");

			if (Shooter.instance != null) {
				// The aim component is updated only while a Shooter exists, i.e. while a level
				// with a shooter is loaded.
				BubbleAim.instance.EnablePreciseAim ();
			}
	
		}
	}

	public bool IsPreciseAimEnabled()
	{
		if (!userGameData.isPreciseAimEnabled)
		{
			return false;
		}

		TimeSpan timeSinceEnabled = DateTime.UtcNow - PlayerStatsManager.instance.userGameData.preciseAimEnabledDate.ToUniversalTime();
		// Expires once a full day has passed (TimeSpan.Days counts whole days). The flag is
		// cleared in memory only; no save call is made here.
		if (timeSinceEnabled.Days >= 1)
		{
			userGameData.isPreciseAimEnabled = false;
		}
		return userGameData.isPreciseAimEnabled;
	}

	public void EnableThreeBubblesSwitch()
	{
		if (!userGameData.isThreeBubblesSwitchEnabled) {
			userGameData.isThreeBubblesSwitchEnabled = true;
			userGameData.ThreeBubblesSwitchEnabledDate = DateTime.UtcNow;
			PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.ThreeBubblesSwitch);
			SaveGameManager.instance.SaveGameSingleVariable ("isThreeBubblesSwitchEnabled");
			
			if (Shooter.instance != null) {
				Shooter.instance.EnableThreeBubblesSwitch ();
			}
	
		}
	}

	public bool IsThreeBubblesSwitchEnabled()
	{
		if (!userGameData.isThreeBubblesSwitchEnabled)
		{
			return false;
		}
		
		TimeSpan timeSinceEnabled = DateTime.UtcNow - PlayerStatsManager.instance.userGameData.ThreeBubblesSwitchEnabledDate.ToUniversalTime();
		// Same one-day expiry as precise aim, also cleared without a save call.
		if (timeSinceEnabled.Days >= 1)
		{
			userGameData.isThreeBubblesSwitchEnabled = false;
		}
		return userGameData.isThreeBubblesSwitchEnabled;
	}

	/// <summary>
	/// Adds one life up to the cap of 5; at 5 nothing changes or saves. firstLifeLostDate is left
	/// for the timer to manage.
	/// </summary>
	public void AddLife()
	{
		if (userGameData.numberOfLives < 5) {
			userGameData.numberOfLives++;
			SaveGameManager.instance.SaveGameSingleVariable("numberOfLives");
			if (LivesMenu.instance != null && LivesMenu.instance.gameObject.activeSelf)
			{
				LivesMenu.instance.ShowOnScreen();
			}
			UpdateLifeString();
		}
	}

	public void AddLife(int number)
	{
		if (userGameData.numberOfLives < 5) {
			// Clamped so a large grant still stops at 5, for example 3 lives plus 4 gives 5.
			userGameData.numberOfLives = Mathf.Min(number + userGameData.numberOfLives, 5);
			SaveGameManager.instance.SaveGameSingleVariable("numberOfLives");
			if (LivesMenu.instance != null && LivesMenu.instance.gameObject.activeSelf)
			{
				LivesMenu.instance.ShowOnScreen();
			}
			UpdateLifeString();
		}
	}

	public void RestoreLives()
	{
		// Sets full lives directly without touching firstLifeLostDate.
		userGameData.numberOfLives = 5;
		SaveGameManager.instance.SaveGameSingleVariable("numberOfLives");
		UpdateLifeString();
	}

	public void UpdateLifeString()
	{
		// Either display may be absent in the current scene, so each is refreshed only if its
		// instance exists.
		if (Lives.instance != null)
		{
			Lives.instance.ReloadLifeString();
		}
		
		if (LivesMenu.instance != null)
		{
			LivesMenu.instance.ReloadMenu(false);
		}
	}
	
	public void SubtractLife()
	{
		// The timer starts counting from the moment lives first drop below full; losing further
		// lives keeps that original timestamp.
		if (userGameData.numberOfLives == 5)
		{
			userGameData.firstLifeLostDate = DateTime.UtcNow;
		}
		userGameData.numberOfLives--;
		// Clamped so subtracting at zero lives leaves 0 rather than -1.
		userGameData.numberOfLives = Mathf.Max(userGameData.numberOfLives, 0);
		SaveGameManager.instance.SaveGameSingleVariable("numberOfLives");
		if (userGameData.numberOfLives < 5)
		{
			CheckForRestoredLives();
		}
	}

	public void UnlockNewLevel()
	{
		userGameData.lastLevelUnlocked++;
		userGameData.howManyTimesFailedLastLevel = 0;
		// Level buttons exist only in the "Main" scene, so accessibility is refreshed only there.
		if (Application.loadedLevelName == "Main")
		{
			LevelManager.instance.SetAllLevelsAccessibility();
		}
		SaveGameManager.instance.SaveGameSingleVariable("lastLevelUnlocked");
	}


    /// <summary>
    /// Each power-up pair below follows the same pattern: change the count by one, refresh the
    /// matching PowerupButton quantity, then save that count under its field name.
    /// </summary>
    public void AddRainbowBubble()
    {
        userGameData.rainbowBubblesCount++;
        PowerupButton.UpdateQuantity(Bubble.BubbleType.Rainbow);
        SaveGameManager.instance.SaveGameSingleVariable("rainbowBubblesCount");
    }

    public void SubtractRainbowBubble()
    {
        userGameData.rainbowBubblesCount--;
        PowerupButton.UpdateQuantity(Bubble.BubbleType.Rainbow);
        SaveGameManager.instance.SaveGameSingleVariable("rainbowBubblesCount");
    }

    public void AddLightningBubble()
    {
        userGameData.lightningBubblesCount++;
        PowerupButton.UpdateQuantity(Bubble.BubbleType.Lightning);
        SaveGameManager.instance.SaveGameSingleVariable("lightningBubblesCount");
    }
    
    public void SubtractLightningBubble()
    {
        userGameData.lightningBubblesCount--;
        PowerupButton.UpdateQuantity(Bubble.BubbleType.Lightning);
        SaveGameManager.instance.SaveGameSingleVariable("lightningBubblesCount");
    }

    public void AddHammer()
    {
        userGameData.hammerCount++;
        PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.Hammer);
        SaveGameManager.instance.SaveGameSingleVariable("hammerCount");
    }
    
    public void SubtractHammer()
    {
        userGameData.hammerCount--;
        PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.Hammer);
        SaveGameManager.instance.SaveGameSingleVariable("hammerCount");
    }

	public void AddFireBubble()
	{
		userGameData.fireBubblesCount++;
		PowerupButton.UpdateQuantity(Bubble.BubbleType.Fire);
		SaveGameManager.instance.SaveGameSingleVariable("fireBubblesCount");
	}
	
	public void SubtractFireBubble()
	{
		userGameData.fireBubblesCount--;
		PowerupButton.UpdateQuantity(Bubble.BubbleType.Fire);
		SaveGameManager.instance.SaveGameSingleVariable("fireBubblesCount");
	}

	public void AddAntidote()
	{
		userGameData.antidoteCount++;
		PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.Antidote);
		SaveGameManager.instance.SaveGameSingleVariable("antidoteCount");
	}
	
	public void SubtractAntidote()
	{
		userGameData.antidoteCount--;
		PowerupButton.UpdateQuantity(PowerupButton.PowerUpType.Antidote);
		SaveGameManager.instance.SaveGameSingleVariable("antidoteCount");
	}

	private void InitializeInboxMessages()
	{
		// Creates an empty list for each fixed message key so later code can look up any of these
		// five keys directly. Dictionary.Add throws on a repeated key, so this relies on being
		// called once, from the first instance's Awake.
		inboxMessages.Add("unlockChapterPass", new List<string>());
		inboxMessages.Add("unlockChapterRequest", new List<string>());
		inboxMessages.Add("lifeRequest", new List<string>());
		inboxMessages.Add("life", new List<string>());
		inboxMessages.Add("extraShots", new List<string>());
	}

	public void IncrementHowManyTimesFailedLastLevel()
	{
		// Counts failures on the newest unlocked level; CheckScoreAndStars and UnlockNewLevel
		// reset it to 0.
		userGameData.howManyTimesFailedLastLevel++;
		SaveGameManager.instance.SaveGameSingleVariable ("howManyTimesFailedLastLevel");
	}

	public void CreditCurrencyBalance(int amount)
	{
		// The amount is applied as given, then saved and shown on the HUD if one is present.
		userGameData.currency += amount;
		SaveGameManager.instance.SaveGameSingleVariable("currency");
		if (CurrencyHUD.instance != null) {
			CurrencyHUD.instance.ReloadString();
		}
	}

	public void DebitCurrencyBalance(int amount)
	{
		// Mirror of CreditCurrencyBalance with the amount subtracted.
		userGameData.currency -= amount;
		SaveGameManager.instance.SaveGameSingleVariable("currency");
		if (CurrencyHUD.instance != null) {
			CurrencyHUD.instance.ReloadString();
		}
	}
}
