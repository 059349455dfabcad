/*
 * Runs one level from load to result. Awake resets the static score, play-on count and failure
 * reason, and copies the level's shot count and star thresholds; Start then grants any power-up
 * first offered at this level. Each landed shot or hammer pop calls CheckEndOfLevel, which starts
 * the win coroutine when the grid is empty, or the play-on offer when no shots remain. Score goes
 * through AddScore, which raises the stars. Update watches for the failed menu, however it was
 * reached, and settles the score and lives once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The level being played: its shots, score and stars, and how it ends. Clearing the grid fires
/// the shots left for bonus and then scores the stars (none is a failure); running out of shots
/// with bubbles left offers a play-on deal.
/// </summary>
public class CurrentLevelManager : MonoBehaviour
{
	public static CurrentLevelManager Instance;

	public enum FailedReason
	{
		OutOfBubbles,
		TargetScoreNotReached,
		GaveUp
	}

	public GameObject popScoreTextPrefab;
	public static GameObject popScoreText;
	public tk2dTextMesh shotsLeftText;
	public tk2dSprite background;
	public float endShotSpeed = 9f;

	/// <summary>
	/// Static, and reset in Awake, so a reason from an earlier level never carries over.
	/// </summary>
	public static FailedReason failedReason;
	public static int playOnCounter;
	public static int totalScore;
	public static int LevelScore { get { return totalScore; } }

	public int numberOfBouncersAtStart;
	public int firstStarScore;
	public int secondStarScore;
	public int thirdStarScore;
	public int numberOfStarsAchieved { get; private set; }
	public bool hasGameEnded { get; private set; }
	public int totalShootedBubbles { get; private set; }

	/// <summary>
	/// Can grow through PlayOnGame. ShotsLeft subtracts totalShootedBubbles: with 20 allowed and 20
	/// shot, a play-on of 5 leaves 5.
	/// </summary>
	int numberOfShots;
	/// <summary>
	/// Keeps Update's failure handling to one pass, since the failed menu is still found on every
	/// later frame.
	/// </summary>
	bool hasHandledFailure;

	void Awake()
	{
		Instance = this;
		popScoreText = popScoreTextPrefab;
		totalScore = 0;
		playOnCounter = 0;
		failedReason = FailedReason.OutOfBubbles;

		LevelClass level = LevelManager.instance.currentLevel;
		numberOfShots = level.numberOfShots;
		numberOfBouncersAtStart = level.numberOfBouncersAtStart;
		firstStarScore = level.firstStarScore;
		secondStarScore = level.secondStarScore;
		thirdStarScore = level.thirdStarScore;

		if(background != null)
			background.SetSprite(LevelManager.instance.GetGameplayBackgroundSpriteName());
	}

	void Start()
	{
		UpdateShotsText();
		GiveFreePowerUpOfThisLevel();
	}

	/// <summary>
	/// At the level where a power-up becomes available the player gets one, once, with its tutorial.
	/// </summary>
	void GiveFreePowerUpOfThisLevel()
	{
		foreach(KeyValuePair<string, int> p in LevelManager.powerUpAvailableAtLevel)
		{
			// The flag is keyed by the power-up's name plus a suffix and kept in the player's
			// data, so a replay of the level skips the gift.
			string key = p.Key + "_hasReceivedFreePU";
			Dictionary<string, bool> received = PlayerStatsManager.instance.userGameData.hasReceivedFreePowerUp;
			if(p.Value != LevelManager.instance.currentLevel.levelNumber || (received.ContainsKey(key) && received[key]))
				continue;
			// Marked before the grant and saved right after it, so the gift is given only once,
			// even across a restart.
			received[key] = true;
			BuyItemMenu.ItemType item = BuyItemMenu.ItemType.ThreeSwitchBubbles;
			switch(p.Key)
			{
				case "threeBubblesSwitch": PlayerStatsManager.instance.EnableThreeBubblesSwitch(); break;
				case "preciseAim": PlayerStatsManager.instance.EnablePreciseAim(); item = BuyItemMenu.ItemType.PreciseAim; break;
				case "hammer": PlayerStatsManager.instance.AddHammer(); item = BuyItemMenu.ItemType.Hammer; break;
				case "rainbow": PlayerStatsManager.instance.AddRainbowBubble(); item = BuyItemMenu.ItemType.RainbowBubble; break;
				case "bomb": PlayerStatsManager.instance.AddFireBubble(); item = BuyItemMenu.ItemType.FireBubble; break;
				case "lightning": PlayerStatsManager.instance.AddLightningBubble(); item = BuyItemMenu.ItemType.LightningBubble; break;
				case "antidote": PlayerStatsManager.instance.AddAntidote(); item = BuyItemMenu.ItemType.Antidote; break;
			}
			SaveGameManager.instance.SaveGame();
			GUIManager.instance.ShowTutorialScreen(item);
		}
	}

	void Update()
	{
		// A failed level ends on the failed menu, whatever led there; it costs a life once the
		// player has shot, and a play-on turned down counts as a failure.
		if(!hasHandledFailure && FindObjectOfType(typeof(LevelFailedMenu)) != null)
		{
			hasHandledFailure = true;
			hasGameEnded = true;
			// Only the out-of-bubbles path records the score here, with zero stars; a cleared grid
			// records it in FinishLevel.
			if(failedReason == FailedReason.OutOfBubbles)
				PlayerStatsManager.instance.CheckScoreAndStars(LevelManager.instance.currentLevel.levelNumber, totalScore, 0);
			// Leaving a level before any shot costs no life.
			if(Shooter.instance.hasShotFirstTime)
				PlayerStatsManager.instance.SubtractLife();
		}
	}

	public void AddScore(int points)
	{
		totalScore += points;
		ScoreBar.instance.UpdateScorebar(totalScore);
		int[] starScores = { firstStarScore, secondStarScore, thirdStarScore };
		// A star needs a score strictly above its threshold, and one add can give several stars.
		// With thresholds 100, 200 and 300, going from 0 to 250 gives stars 1 and 2, and a score
		// of exactly 300 would still not earn the third.
		while(numberOfStarsAchieved < 3 && totalScore > starScores[numberOfStarsAchieved])
		{
			numberOfStarsAchieved++;
			ScoreBar.instance.AddStar(numberOfStarsAchieved);
		}
	}

	public static string FailedReasonText()
	{
		switch(failedReason)
		{
			case FailedReason.TargetScoreNotReached: return "Target score not reached!";
			case FailedReason.GaveUp: return "You gave up!";
			default: return "Out of bubbles!";
		}
	}

	public int ShotsLeft()
	{
		return numberOfShots - totalShootedBubbles;
	}

	public void CountShot()
	{
		totalShootedBubbles++;
		UpdateShotsText();
	}

	void UpdateShotsText()
	{
		if(shotsLeftText != null)
			shotsLeftText.text = ShotsLeft().ToString();
	}

	/// <summary>
	/// A bought deal: more shots, and the level goes on.
	/// </summary>
	public void PlayOnGame(int extraShots)
	{
		playOnCounter++;
		numberOfShots += extraShots;
		// Reopens CheckEndOfLevel, which returns at once while hasGameEnded is set.
		hasGameEnded = false;
		UpdateShotsText();
		GUIManager.instance.CloseAllLayersAndClearList();
		Shooter.instance.ShotLanded();
	}

	public void ShotLanded()
	{
		CheckEndOfLevel();
		Shooter.instance.ShotLanded();
	}

	public void GridChangedWithoutShot()
	{
		CheckEndOfLevel();
	}

	void CheckEndOfLevel()
	{
		if(hasGameEnded)
			return;
		// The empty grid is checked first, so clearing it with the last shot wins instead of
		// offering a play-on.
		if(BubbleManager.instance.IsGridEmpty())
		{
			hasGameEnded = true;
			StartCoroutine(FinishLevel());
		}
		else if(ShotsLeft() <= 0)
		{
			hasGameEnded = true;
			failedReason = FailedReason.OutOfBubbles;
			StartCoroutine(OfferPlayOn());
		}
	}

	IEnumerator OfferPlayOn()
	{
		yield return StartCoroutine(WaitForFallingBubbles());
		GUIManager.instance.ShowPlayOnMenu(FailedReason.OutOfBubbles);
	}

	/// <summary>
	/// The grid is clear: every shot left flies out for the bins' bonus, then the stars decide.
	/// </summary>
	IEnumerator FinishLevel()
	{
		Shooter.instance.DisableShooter();
		yield return new WaitForSeconds(0.5f);
		List<Bubble> leftovers = Shooter.instance.UnloadBubbles();
		// Taken once, because each shot below raises totalShootedBubbles and would shrink
		// ShotsLeft during the loop.
		int shotsLeft = ShotsLeft();
		for(int i = 0; i < shotsLeft; i++)
		{
			// Bubbles already loaded in the shooter fly first; the rest are new random bubbles
			// made at the shooter.
			Bubble b = i < leftovers.Count ? leftovers[i]
				: BubbleManager.instance.NewBubble(Bubble.BubbleType.RandomBubble, Shooter.instance.transform.position).GetComponent<Bubble>();
			// Mostly upward, with a random sideways tilt of up to 0.4 either way.
			Vector3 direction = new Vector3(Random.Range(-0.4f, 0.4f), 1f, 0f);
			b.ShootOnEndGame(direction, endShotSpeed);
			totalShootedBubbles++;
			UpdateShotsText();
			yield return new WaitForSeconds(0.15f);
		}
		yield return StartCoroutine(WaitForFallingBubbles());

		// With zero stars the reason becomes a missed target, though the completed bar is still
		// shown.
		if(numberOfStarsAchieved == 0)
			failedReason = FailedReason.TargetScoreNotReached;
		PlayerStatsManager.instance.CheckScoreAndStars(LevelManager.instance.currentLevel.levelNumber, totalScore, numberOfStarsAchieved);
		GUIManager.instance.ShowLevelCompletedBar();
	}

	IEnumerator WaitForFallingBubbles()
	{
		int looseLayer = LayerMask.NameToLayer("LooseBubble");
		// Polls every frame for any bubble still on the LooseBubble layer and stops after 8
		// seconds of frame time, so a bubble that never settles cannot hold up the end.
		for(float t = 0; t < 8f; t += Time.deltaTime)
		{
			bool falling = false;
			foreach(Bubble b in FindObjectsOfType(typeof(Bubble)))
			{
				if(b.gameObject.layer == looseLayer)
					falling = true;
			}
			if(!falling)
				yield break;
			yield return null;
		}
	}
}
