/*
 * Shows the end-of-level bar in one of four modes and sends the player onward from it. InitiateBar
 * hides every panel and shows the panel for the chosen mode. It also plays that mode's sounds,
 * fills its texts and sends analytics events. For the completed and failed modes it starts
 * HideMenuDelayed, which opens the matching score menu after two seconds. The give-up path marks
 * the level as given up, replays the bar's hide and show animation, and then re-enters InitiateBar
 * as a failed level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GameEndedBar: MonoBehaviour  {
	/// <summary>
	/// Holds the mode from the last InitiateBar call. HideMenuDelayed reads it after its wait, so a
	/// second call within the two seconds changes which menu opens.
	/// </summary>
	GameEndedBarType gameEndedBarType;

	public enum GameEndedBarType
	{
		LevelFailed,
		PlayOn,
		LevelCompleted,
		GiveUp
	}

	public GameObject failedLevelObj;
	public tk2dTextMesh failedReason_failedLevelObj;

	public GameObject tryAgainObj;
	public tk2dTextMesh failedReason_tryAgainObj;
	public tk2dTextMesh itemsToContinueIfBought;
	public tk2dTextMesh itemsPrice;

	public GameObject wonLevelObj;

	public GameObject giveupLevelMenuObj;
	public tk2dTextMesh giveUpLoseALifeString;

	public void InitiateBar(GameEndedBarType type)
	{
		gameEndedBarType = type;

		failedLevelObj.SetActive(false);
		tryAgainObj.SetActive(false);
		wonLevelObj.SetActive(false);
		giveupLevelMenuObj.SetActive(false);

		Debug.Log("Num of shots: " + CurrentLevelManager.Instance.totalShootedBubbles + " Score: " + CurrentLevelManager.totalScore);

		// A missed target score overrides the requested mode, so a PlayOn or LevelCompleted
		// request is shown as LevelFailed. The reason is also stored in the field that
		// SetFailedReasonAndDeal and ClickedBuyButtonDeal use.
		if(CurrentLevelManager.failedReason == CurrentLevelManager.FailedReason.TargetScoreNotReached)
		{
			failedReason = CurrentLevelManager.FailedReason.TargetScoreNotReached;
			gameEndedBarType = GameEndedBarType.LevelFailed;
		}

		if(gameEndedBarType == GameEndedBarType.LevelCompleted)
		{
			SoundManager.StopMusicImmediately();
			SoundManager.PlaySFX("MUSIC EFFECT Platform Positive 03a Slow (stereo)");

			wonLevelObj.SetActive(true);
			
			// Level numbers are zero-padded to three digits, so level 7 gives "Level:007."
			// followed by the scene name.
			GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3")
			                       + "." + LevelManager.instance.currentLevel.sceneName
			                       + ":Completed");
			
			GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3") 
			                       + "." + LevelManager.instance.currentLevel.sceneName
			                       + ":Completed:DealsBought:" + CurrentLevelManager.playOnCounter);

			StartCoroutine(HideMenuDelayed(2f));
		}

		if(gameEndedBarType == GameEndedBarType.PlayOn)
		{
			tryAgainObj.SetActive(true);

			SetFailedReasonAndDeal(CurrentLevelManager.failedReason);
		}
		
		if(gameEndedBarType == GameEndedBarType.LevelFailed)
		{
			SoundManager.StopMusicImmediately();
			SoundManager.PlaySFX("MUSIC EFFECT Solo Harp Negative 07 (stereo)");
			SoundManager.PlaySFX("MUSIC EFFECT Orchestral Brass Negative 07 (stereo)");
			SoundManager.PlaySFX("MUSIC EFFECT Solo Piano Negative 07 (stereo)");

			failedLevelObj.SetActive(true);
			failedReason_failedLevelObj.text = CurrentLevelManager.FailedReasonText();

			StartCoroutine(HideMenuDelayed(2f));
		}

		if(gameEndedBarType == GameEndedBarType.GiveUp)
		{
			giveupLevelMenuObj.SetActive(true);

			// The warning depends on whether the player has shot yet. GiveUpLevel later reads this
			// label text to decide whether to count a failure.
			if(Shooter.instance.hasShotFirstTime)
			{
				giveUpLoseALifeString.text = "You will lose a life.";
			}
			else
			{
				giveUpLoseALifeString.text = "You won't lose a life.";
			}
		}

		// Scores fall into 20000-wide bins from 0 to 500000, tested in order, and a score on a
		// boundary joins the lower bin. For 45000, the loop skips i = 0 and i = 20000, then
		// matches i = 40000 with counter 2 and tags "ScoreInterval:02.[40000,60000]". A score
		// above 500000 or below zero matches no bin and sends none of these events.
		if(gameEndedBarType == GameEndedBarType.LevelCompleted || gameEndedBarType == GameEndedBarType.LevelFailed)
		{
		int binSize = 20000;
		int counter = 0;

		for(int i = 0; i < 500000; i += binSize)
		{
			if(i <= CurrentLevelManager.totalScore && CurrentLevelManager.totalScore <= (i + binSize))
			{
				GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3")
				                       + "." + LevelManager.instance.currentLevel.sceneName
				                       + ":ScoreInterval:" + counter.ToString("D2") + ".["+i+","+(i + binSize)+"]"
				                       + ":Score", CurrentLevelManager.totalScore);

				GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3") 
				                       + "." + LevelManager.instance.currentLevel.sceneName
				                       + ":ScoreInterval:" + counter.ToString("D2") + ".["+i+","+(i + binSize)+"]"
				                       + ":BubblesShot", CurrentLevelManager.Instance.totalShootedBubbles);

				GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3") 
				                       + "." + LevelManager.instance.currentLevel.sceneName
				                       + ":ScoreInterval:" + counter.ToString("D2") + ".["+i+","+(i + binSize)+"]"
				                       + ":DealsBought:" + CurrentLevelManager.playOnCounter);

				break;
			}

			counter++;
		}
	
		}

	}

	/// <summary>
	/// Waits, then opens the end or failed score menu for whichever mode is current at that moment.
	/// Any other mode opens nothing.
	/// </summary>
	IEnumerator HideMenuDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if(gameEndedBarType == GameEndedBarType.LevelCompleted)
		{
			GUIManager.instance.ShowEndLevelScoreMenu();
		}
		else if(gameEndedBarType == GameEndedBarType.LevelFailed)
		{
			GUIManager.instance.ShowFailedLevelScoreMenu();
		}
	}

	/// <summary>
	/// Fills the play-on panel. The deal stored here is the one ClickedBuyButtonDeal charges, so
	/// this must run before any purchase.
	/// </summary>
	void SetFailedReasonAndDeal(CurrentLevelManager.FailedReason reason)
	{
		failedReason = reason;
		failedReason_tryAgainObj.text = CurrentLevelManager.FailedReasonText();

		currentDeal = InAppPurchase.instance.GetPlayOnDeal(failedReason, CurrentLevelManager.playOnCounter);

		itemsToContinueIfBought.text = "Play on with " + currentDeal["description"];
		itemsPrice.text = currentDeal["price"];
	}

	Dictionary<string, string> currentDeal;
	CurrentLevelManager.FailedReason failedReason;
	void ClickedBuyButtonDeal()
	{
		// The price text is parsed as an integer, so a price that is not a plain whole number
		// makes int.Parse throw.
		InAppPurchase.instance.BuyDeal(failedReason, CurrentLevelManager.playOnCounter, int.Parse(currentDeal["price"]));
	}
	
	/// <summary>
	/// Needs a MenuVisualAnimation on the same object. Its appear time sets how long the bar stays
	/// hidden before it returns in failed mode.
	/// </summary>
	void GiveUpAndOpenFailedLevelMenu()
	{
		failedReason = CurrentLevelManager.FailedReason.GaveUp;

		MenuVisualAnimation visualAnimationScript = base.gameObject.GetComponent<MenuVisualAnimation>();
		
		StartCoroutine(ShowLevelFailedMenu(visualAnimationScript.appearTime));
	}
	
	void DontGiveUpLevel()
	{
		GUIManager.instance.CloseActiveMenu();
	}
	
	void GiveUpLevel()
	{
		CurrentLevelManager.failedReason = CurrentLevelManager.FailedReason.GaveUp;
		
		GiveUpAndOpenFailedLevelMenu();
		
		// Compares against the exact text set by InitiateBar's give-up branch, so a failure is
		// counted only when the player had already shot.
		if(giveUpLoseALifeString.text == "You will lose a life.")
		{
			PlayerStatsManager.instance.IncrementHowManyTimesFailedLastLevel();
		}
	}

	/// <summary>
	/// Hides the bar through any HideFromScreen receiver on this object, waits, and shows it again
	/// through any ShowOnScreen receiver. It then rebuilds the bar as a failed level, which opens
	/// the failed score menu two seconds later.
	/// </summary>
	IEnumerator ShowLevelFailedMenu(float delay)
	{
		base.gameObject.SendMessage("HideFromScreen", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(delay);
		base.gameObject.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);

		InitiateBar(GameEndedBarType.LevelFailed);
	}
}
