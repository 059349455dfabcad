/*
 * Runs a daily ambassador loop: a player becomes ambassador for a set period, completes two daily
 * tasks (inviting friends and sending lives), and claims a gold reward at most once per reward
 * period. Ambassador status and its dates live in PlayerStatsManager's user game data, while the
 * two task flags live only in this component. InitializeAmbassadorSystem reads those dates, so it
 * needs the save data loaded first; CheckIfToShowAmbassadorMenu then decides whether to offer the
 * menu, and BecomeAmbassador and RetriveReward update the data and save it.
 */
using UnityEngine;

public class AmbassadorSystem : MonoBehaviour {

	public static AmbassadorSystem instance;

	public bool hasInvitedFriends {get; private set;}
	public bool hasSentLifeToFriends {get; private set;}

	public bool hasCompletedTodayTasks
	{
		get
		{
			return (hasInvitedFriends && hasSentLifeToFriends);
		}
	}

	private bool isAmbassador
	{
		get
		{
			return PlayerStatsManager.instance.userGameData.isAmbassador;
		}
		set
		{
			PlayerStatsManager.instance.userGameData.isAmbassador = value;
		}
	}

	private System.DateTime becameAmbassadorDate
	{
		get
		{
			return PlayerStatsManager.instance.userGameData.becameAmbassadorDate;
		}
		set
		{
			PlayerStatsManager.instance.userGameData.becameAmbassadorDate = value;
		}
	}
	
	private System.DateTime lastRewardReceivedDate
	{
		get
		{
			return PlayerStatsManager.instance.userGameData.lastRewardReceivedDate;
		}
		set
		{
			PlayerStatsManager.instance.userGameData.lastRewardReceivedDate = value;
		}
	}

	public bool hasReceivedReward
	{
		get
		{
			// Stays true until rewardFrequency days after the last claim; with a claim at 10:00
			// and a frequency of 1, it turns false at 10:00 the next day.
			if (System.DateTime.UtcNow >= lastRewardReceivedDate.AddDays(rewardFrequency).ToUniversalTime())
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	private int goldRewardAmout = 20;
	
	/// <summary>
	/// These periods are in days and are passed to AddDays.
	/// </summary>
	private float canBeAmbassadorForPeriod = 7; //7 days
	private float periodAfterAmbassadorEndingToAskAgain = 14; //14 days
	private float rewardFrequency = 1; //1 day

	System.DateTime oddsHighEndDate = new System.DateTime(2015, 1, 28);
	System.DateTime oddsMediumEndDate = new System.DateTime(2015, 2, 15);
	System.DateTime oddsLowDate = new System.DateTime(2015, 03, 10);

	void Awake()
	{
		// A second instance leaves the existing singleton and its flags unchanged.
		if (instance == null)
		{
			instance = this;

			hasInvitedFriends = false;
			hasSentLifeToFriends = false;
		}
	}

	public void InitializeAmbassadorSystem()
	{
		CheckIfAmbassadorTimeIsOver();

		//reset the daily tasks if the reward was already received within the reward period
		if (hasReceivedReward)
		{
			hasInvitedFriends = false;
			hasSentLifeToFriends = false;
		}
	}

	//7 days gameplay time
	private void CheckIfAmbassadorTimeIsOver()
	{
		// This sets the flag and saves every time the period has passed, even when the flag is
		// already false.
		if (System.DateTime.UtcNow > becameAmbassadorDate.AddDays(canBeAmbassadorForPeriod).ToUniversalTime())
		{
			isAmbassador = false;

			SaveGameManager.instance.SaveGameEC2Local();
		}
	}

	public bool CheckIfToShowAmbassadorMenu()
	{
		// A reward claimed within the period hides the menu whatever the ambassador state.
		if (hasReceivedReward)
			return false;

		//if once ambassador and not completed today tasks
		if (isAmbassador && !hasCompletedTodayTasks)
			return true;
		else if (isAmbassador == false && PlayerStatsManager.instance.userGameData.lastLevelUnlocked > 12)
		{
			// With periods of 7 and 14 days, a former ambassador is asked again only 21 days after
			// becoming one.
			if (becameAmbassadorDate.AddDays(canBeAmbassadorForPeriod + periodAfterAmbassadorEndingToAskAgain).ToUniversalTime() <= System.DateTime.UtcNow)
			{
				// Random.Range with ints excludes the maximum, so this yields 1 to 10 and rnd == 1
				// has a 1 in 10 chance.
				int rnd = Random.Range(1, 11); // 10% chance by default

				if (System.DateTime.UtcNow > oddsLowDate.ToUniversalTime())
					rnd = Random.Range(1, 501); //0.2% chance (Low Odds)
				else if (System.DateTime.UtcNow > oddsMediumEndDate.ToUniversalTime())
					rnd = Random.Range(1, 81); //1.25% chance (Medium Odds)
				else if (System.DateTime.UtcNow > oddsHighEndDate.ToUniversalTime())
					rnd = Random.Range(1, 11); //10% chance (High Odds)

				if (rnd == 1)
					return true;
				else
					return false;
			}
		}

		return false;
	}

	public void BecomeAmbassador()
	{
		becameAmbassadorDate = System.DateTime.UtcNow;
		isAmbassador = true;

		SaveGameManager.instance.SaveGameEC2Local();
	}

	public void CompletedInviteTask()
	{
		hasInvitedFriends = true;
	}

	public void RetriveReward()
	{
		// Stamping the claim time makes hasReceivedReward true, so the menu stays hidden and the
		// next InitializeAmbassadorSystem clears the task flags.
		lastRewardReceivedDate = System.DateTime.UtcNow;

		PlayerStatsManager.instance.CreditCurrencyBalance(goldRewardAmout);
		GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.GoldBars, goldRewardAmout, true);

		//play sound
		SoundManager.PlaySFX("Success", false, 0, System.Single.MaxValue, System.Single.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck, 0f, 1);

		// Track the completed ambassador task for design purposes.
		GA.API.Design.NewEvent("Ambassador:CompletedTask");

		//play firworks
		GameManager.instance.InstantiateFirworks();

		//save the game
		SaveGameManager.instance.SaveGameEC2Local();
	}

	public void CompletedSendLifeTask()
	{
		hasSentLifeToFriends = true;
	}
}
