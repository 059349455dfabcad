/*
 * Sells in-game items for gold and buys gold packs through Unibiller store purchases. One
 * persistent instance fills the static price table and subscribes to the store's complete, failed
 * and cancelled callbacks in Awake. BuyCoins raises a click block and starts a store purchase;
 * whichever callback fires clears the block, and OnPurchased credits the pack. The other buy
 * methods spend gold locally: each checks the balance, debits it, grants items through
 * PlayerStatsManager, plays a sound, logs analytics events and refreshes the currency HUD. When
 * gold is short they open the buy-currency menu instead. GetPlayOnDeal describes the continue
 * offer that BuyDeal then grants.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InAppPurchase : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake, and other classes reach this component through it.
	/// </summary>
	public static InAppPurchase instance;
	/// <summary>
	/// Keyed by item name and read with the indexer, which throws for a missing key, so every key a
	/// Buy method uses must be added in InitializePrices first. Being static, it outlives any
	/// single instance.
	/// </summary>
	public static Dictionary<string,int> itemPrices = new Dictionary<string, int>();
	private int boughtAmount;

	void Awake ()
	{
		// Only the first instance keeps itself, survives scene loads and subscribes the store
		// callbacks. Any later copy destroys its own game object, so handlers are attached once
		// and prices are added once.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			
			InitializePrices();
			
			Unibiller.onPurchaseFailed += OnPurchaseFailed;
			Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
			Unibiller.onPurchaseComplete += OnPurchased;
			
			Unibiller.Initialise(null);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Uses Add, which throws on a key already present, so this must run only once per process; the
	/// singleton check in Awake ensures that. All nine items cost 19 gold.
	/// </summary>
	void InitializePrices()
	{
		itemPrices.Add("life", 19);
		itemPrices.Add("newChapter", 19);
		itemPrices.Add("Rainbow", 19);
		itemPrices.Add("Lightning", 19);
		itemPrices.Add("Fire", 19);
		itemPrices.Add("Antidote", 19);
		itemPrices.Add("Hammer", 19);
		itemPrices.Add("PreciseAim", 19);
		itemPrices.Add("ThreeBubblesSwitch", 19);
	}

	/// <summary>
	/// Returns a dictionary that always has a description key and a price key. Both stay null
	/// unless the failure reason is OutOfBubbles. The tier comes from playOnCounter: 0 and 1 cost
	/// 19, 2 costs 39, and any value of 3 or more falls to the last tier at 59. The price is a
	/// string, so a caller passing it to BuyDeal must convert it.
	/// </summary>
	public Dictionary<string,string> GetPlayOnDeal(CurrentLevelManager.FailedReason failedReason, int playOnCounter)
	{
		Dictionary<string,string> itemDescription = new Dictionary<string, string>();
		itemDescription.Add("description",null);
		itemDescription.Add ("price",null);

		if(failedReason == CurrentLevelManager.FailedReason.OutOfBubbles && 
		   !BubbleManager.instance.IsItInfectedBubbleLevel)
		{
			if(playOnCounter == 0)
			{
				itemDescription["description"] = "10 extra bubbles, 1 Rainbow Bubbles and 5 Scarabs.";
				itemDescription["price"] = "19";
			}
			else if(playOnCounter == 1)
			{
				itemDescription["description"] = "10 extra bubbles, 2 Rainbow Bubbles, 1 Hammer and 6 Scarabs.";
				itemDescription["price"] = "19";
			}
			else if(playOnCounter == 2)
			{
				itemDescription["description"] = "15 extra bubbles, 1 Hammer, 1 Bomb Bubble, 3 Rainbow Bubbles and 7 scarabs.";
				itemDescription["price"] = "39";
			}
			else
			{
				itemDescription["description"] = "15 extra bubbles, 3 Rainbow Bubbles, 2 Bomb Bubbles, " + 
					"2 Hammers, 2 Lightning Bubbles and 10 scarabs.";
				itemDescription["price"] = "59";
			}
		}
		else if(failedReason == CurrentLevelManager.FailedReason.OutOfBubbles && 
		        BubbleManager.instance.IsItInfectedBubbleLevel)
		{
			if(playOnCounter == 0)
			{
				itemDescription["description"] = "10 extra bubbles, 1 Antidote and 5 scarabs.";
				itemDescription["price"] = "19";
			}
			else if(playOnCounter == 1)
			{
				itemDescription["description"] = "10 extra bubbles, 2 Rainbow Bubbles, 1 Antidote and 6 scarabs.";
				itemDescription["price"] = "19";
			}
			else if(playOnCounter == 2)
			{
				itemDescription["description"] = "15 extra bubbles, 1 Antidote, 1 Bomb Bubble, 3 Rainbow Bubbles and 7 scarabs.";
				itemDescription["price"] = "39";
			}
			else
			{
				itemDescription["description"] = "15 extra bubbles, 3 Rainbow Bubbles, 2 Bomb Bubbles, " + 
					"2 Antidotes, 2 Lightning Bubbles and 10 scarabs.";
				itemDescription["price"] = "59";
			}
		}
		return itemDescription;
	}

	/// <summary>
	/// Spends price gold on a continue offer when the balance covers it, and otherwise opens the
	/// buy-currency menu. The tier from playOnCounter selects which power-ups are added and how
	/// many extra bubbles PlayOnGame receives: 10 for tiers 0 and 1, 15 after that. Bouncers are
	/// spawned and the game is saved after the grants.
	/// </summary>
	public void BuyDeal(CurrentLevelManager.FailedReason failedReason, int playOnCounter, int price)
	{
		if(PlayerStatsManager.instance.userGameData.currency >= price)
		{
		// This event uses the static CurrentLevelManager.playOnCounter, while the next event uses
		// the parameter.
		GA.API.Design.NewEvent("Level:"+ LevelManager.instance.currentLevel.levelNumber.ToString("D3") + "." + 
		               LevelManager.instance.currentLevel.sceneName + ":PlayOn:" + CurrentLevelManager.playOnCounter.ToString());
		// The deal level is logged one-based, so playOnCounter 0 reports DealLevel:1. D3 pads the
		// level to three digits, for example 7 becomes 007.
		GA.API.Design.NewEvent("PowerUp:DealToPlayOn:BoughtOnLevel:" + PlayerStatsManager.instance.userGameData.lastLevelUnlocked.ToString("D3") + ":DealLevel:" + (playOnCounter+1).ToString());
		
		if(failedReason == CurrentLevelManager.FailedReason.OutOfBubbles && 
		   !BubbleManager.instance.IsItInfectedBubbleLevel)
		{
			// The debit, sound and item grants happen only inside the two OutOfBubbles branches.
			PlayerStatsManager.instance.DebitCurrencyBalance(price);
			SoundManager.PlaySFX("Success");

			if(playOnCounter == 0)
			{
				PlayerStatsManager.instance.AddRainbowBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(10);
			}
			else if(playOnCounter == 1)
			{
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(10);
			}
			else if(playOnCounter == 2)
			{
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(15);
			}
			else
			{
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddFireBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(15);
			}
		}
		else if(failedReason == CurrentLevelManager.FailedReason.OutOfBubbles && 
		        BubbleManager.instance.IsItInfectedBubbleLevel)
		{
			PlayerStatsManager.instance.DebitCurrencyBalance(price);
			SoundManager.PlaySFX("Success");
			
			if(playOnCounter == 0)
			{
				PlayerStatsManager.instance.AddAntidote();
				
				CurrentLevelManager.Instance.PlayOnGame(10);
			}
			else if(playOnCounter == 1)
			{
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(10);
			}
			else if(playOnCounter == 2)
			{
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				
				CurrentLevelManager.Instance.PlayOnGame(15);
			}
			else
			{
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddFireBubble();

				CurrentLevelManager.Instance.PlayOnGame(15);
			}
		}
		
		// The bouncer count follows the same tiers: 5, 6 and 7, then 10 for any counter of 3 or
		// more.
		if(playOnCounter == 0)
		{
			for(int i = 1 ; i <= 5 ; ++i)
			{
				BouncerSpawner.instance.spawnBouncer();
			}
		}
		else if(playOnCounter == 1)
		{
			for(int i = 1 ; i <= 6 ; ++i)
			{
				BouncerSpawner.instance.spawnBouncer();
			}
		}
		else if(playOnCounter == 2)
		{
			for(int i = 1 ; i <= 7 ; ++i)
			{
				BouncerSpawner.instance.spawnBouncer();
			}
		}
		else
		{
			for(int i = 1 ; i <= 10 ; ++i)
			{
				BouncerSpawner.instance.spawnBouncer();
			}
		}
		
		SaveGameManager.instance.SaveGame();
		
		// The HUD may not exist in the current scene, so its text is refreshed only when an
		// instance is present.
		if(CurrencyHUD.instance != null)
			{
				CurrencyHUD.instance.ReloadString();
			}
		}
		else
		{
			GUIManager.instance.ShowBuyCurrencyMenu();
		}
	}

	/// <summary>
	/// Restores lives for the "life" price, then persists only the lives count rather than the
	/// whole save.
	/// </summary>
	public void BuyFullLivesSet()
	{
		if(PlayerStatsManager.instance.userGameData.currency >= itemPrices["life"])
		{
			GA.API.Design.NewEvent("PowerUp:FullLivesSet:BoughtOnLevel:" + 
			                       PlayerStatsManager.instance.userGameData.lastLevelUnlocked.ToString("D3"));

			PlayerStatsManager.instance.RestoreLives();
			PlayerStatsManager.instance.DebitCurrencyBalance(itemPrices["life"]);
			GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.Lives,0,false);
			SoundManager.PlaySFX("Success");
			SaveGameManager.instance.SaveGameSingleVariable("numberOfLives");
			GameManager.instance.InstantiateFirworks();
			
			if(CurrencyHUD.instance != null)
			{
				CurrencyHUD.instance.ReloadString();
			}
		}
		else
		{
			GUIManager.instance.ShowBuyCurrencyMenu();
		}
	}

	/// <summary>
	/// Unlocks the next level for the "newChapter" price and shows the new-chapter thank-you
	/// screen.
	/// </summary>
	public void BuyNewChapter()
	{
		if(PlayerStatsManager.instance.userGameData.currency >= itemPrices["newChapter"])
		{
			GA.API.Design.NewEvent("PowerUp:NewChapter:OnLevel:" + PlayerStatsManager.instance.userGameData.lastLevelUnlocked.ToString("D3") + ":Bought");

			PlayerStatsManager.instance.UnlockNewLevel();
			PlayerStatsManager.instance.DebitCurrencyBalance(itemPrices["newChapter"]);
			GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.NewChapter,0,false);
			SoundManager.PlaySFX("Success");
			
			if(CurrencyHUD.instance != null)
			{
				CurrencyHUD.instance.ReloadString();
			}
		}
		else
		{
			GUIManager.instance.ShowBuyCurrencyMenu();
		}
	}
	
	/// <summary>
	/// Only lifts the click block that BuyCoins raised, so the player regains input with no change
	/// to currency.
	/// </summary>
	void OnPurchaseCancelled(PurchasableItem item)
	{
		GameManager.instance.DisableClickBlock();
	}
	
	/// <summary>
	/// Same as a cancel: clears the click block and leaves the balance untouched.
	/// </summary>
	void OnPurchaseFailed(PurchasableItem item)
	{
		GameManager.instance.DisableClickBlock();
	}
	
	/// <summary>
	/// Runs when the store confirms a purchase. The item is compared with the five gold product ids
	/// to get the gold to credit and the price in cents for business analytics. An item matching
	/// none leaves both at zero, so zero is credited and the thank-you screen shows zero.
	/// </summary>
	void OnPurchased(PurchasableItem item)
	{
		GameManager.instance.DisableClickBlock();
		
		int purchasedAmount = 0 ;
		int priceInCents = 0 ;
		if(item == Unibiller.GetPurchasableItemById("com.jalvavo.bubblenights.20gold"))
		{
			purchasedAmount = 20;
			priceInCents = 99 ;
		}
		else if(item == Unibiller.GetPurchasableItemById("com.jalvavo.bubblenights.80gold"))
		{
			purchasedAmount = 80;
			priceInCents = 399 ;
		}
		else if(item == Unibiller.GetPurchasableItemById("com.jalvavo.bubblenights.200gold"))
		{
			// For the larger packs the credited amount exceeds the number in the id; for example,
			// the 200 pack credits 230.
			purchasedAmount = 230;
			priceInCents = 999 ;
		}
		else if(item == Unibiller.GetPurchasableItemById("com.jalvavo.bubblenights.500gold"))
		{
			purchasedAmount = 600;
			priceInCents = 2499 ;
		}
		else if(item == Unibiller.GetPurchasableItemById("com.jalvavo.bubblenights.1000gold"))
		{
			purchasedAmount = 1250;
			priceInCents = 4999 ;
		}

		PlayerStatsManager.instance.CreditCurrencyBalance(purchasedAmount);
		GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.GoldBars,purchasedAmount,false);
		SoundManager.PlaySFX("Success");

		// First-purchase tracking runs once. The flag is set before logging, so later purchases
		// skip this block, and the local save stores the flag.
		if(!PlayerStatsManager.instance.userGameData.hasPurchasedSomething)
		{
			PlayerStatsManager.instance.userGameData.hasPurchasedSomething = true;
			
			// Both dates are compared in UTC. TimeSpan.Days truncates, so 2 days 23 hours logs 2.
			TimeSpan howLongToPurchase = DateTime.UtcNow - GameManager.instance.firstTimeRunningGameDate.ToUniversalTime();
			
			GA.API.Design.NewEvent("Currency:FirstPurchase:HowManyDayTo:" + howLongToPurchase.Days.ToString());
			// The same day count is sent both inside the event name and as its numeric value.
			GA.API.Design.NewEvent("Currency:FirstPurchase:HowManyDayTo", howLongToPurchase.Days);

			SaveGameManager.instance.SaveGameEC2Local();
		}
		
		// The current level number is logged only when the active scene is Gameplay.
		if(Application.loadedLevelName == "Gameplay")
		{
			GA.API.Design.NewEvent("Currency:BoughtOnLevel:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3"));
		}
		
		GA.API.Design.NewEvent("Currency:LastLevelUnlockWhenBought:" +  PlayerStatsManager.instance.userGameData.lastLevelUnlocked.ToString("D3"));
		GA.API.Design.NewEvent("Currency:QuantityBought:" + purchasedAmount.ToString());
		// The business amount is in cents, so the 20 pack reports 99 with currency USD.
		GA.API.Business.NewEvent("Currency:QuantityBought:" + purchasedAmount.ToString(),"USD",priceInCents);
		
		GameManager.instance.InstantiateFirworks();

		if(CurrencyHUD.instance != null)
		{
			CurrencyHUD.instance.ReloadString();
		}
	}

	/// <summary>
	/// Raises the click block before starting the store purchase, and one of the three store
	/// callbacks lowers it. Both the credited amount and the number in the id map to the same
	/// product, so 230 or 200 buys the 200 pack. The amounts tested are all distinct, so at most
	/// one purchase starts per call.
	/// </summary>
	public void BuyCoins(int amount)
	{
		GameManager.instance.EnableClickBlock(true);
		if(amount == 20)
		{
			Unibiller.initiatePurchase("com.jalvavo.bubblenights.20gold",string.Empty);
		}
		
		if(amount == 80)
		{
			Unibiller.initiatePurchase("com.jalvavo.bubblenights.80gold",string.Empty);
		}
		
		if(amount == 230 || amount == 200)
		{
			Unibiller.initiatePurchase("com.jalvavo.bubblenights.200gold",string.Empty);
		}
		
		if(amount == 600 || amount == 500)
		{
			Unibiller.initiatePurchase("com.jalvavo.bubblenights.500gold",string.Empty);
		}
		
		if(amount == 1250 || amount == 1000)
		{
			Unibiller.initiatePurchase("com.jalvavo.bubblenights.1000gold",string.Empty);
		}
	}

	/// <summary>
	/// Looks up the price by power-up type, then debits it and either grants three of a bubble item
	/// or calls an Enable method for PreciseAim and ThreeBubblesSwitch. A type not listed keeps
	/// priceToBuy at 0, so the balance check passes, nothing is debited and nothing is granted.
	/// </summary>
	public void BuyPowerUp(PowerupButton.PowerUpType powerUpType)
	{
		bool bought = false;
		int priceToBuy = 0;

		if(powerUpType == PowerupButton.PowerUpType.Rainbow)
		{
			priceToBuy = itemPrices["Rainbow"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.Lightning)
		{
			priceToBuy = itemPrices["Lightning"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.Fire)
		{
			priceToBuy = itemPrices["Fire"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.Hammer)
		{
			priceToBuy = itemPrices["Hammer"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.Antidote)
		{
			priceToBuy = itemPrices["Antidote"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.PreciseAim)
		{
			priceToBuy = itemPrices["PreciseAim"];
		}
		else if(powerUpType == PowerupButton.PowerUpType.ThreeBubblesSwitch)
		{
			priceToBuy = itemPrices["ThreeBubblesSwitch"];
		}

		if(PlayerStatsManager.instance.userGameData.currency >= priceToBuy)
		{
			PlayerStatsManager.instance.DebitCurrencyBalance(priceToBuy);
			// Logs the gold spent as the event's value, so each successful purchase here reports
			// 19.
			GA.API.Design.NewEvent("Currency:Spent",priceToBuy);
			bought = true;

			if(CurrencyHUD.instance != null)
			{
				CurrencyHUD.instance.ReloadString();
			}
		}
		else
		{
			GUIManager.instance.ShowBuyCurrencyMenu();
		}

		// The bought flag separates the grant from the debit, so sound, fireworks and items follow
		// only a successful debit.
		if(bought)
		{
			SoundManager.PlaySFX("Success");
			
			GameManager.instance.InstantiateFirworks();

			if(powerUpType == PowerupButton.PowerUpType.Rainbow)
			{
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();
				PlayerStatsManager.instance.AddRainbowBubble();

				GA.API.Design.NewEvent("PowerUp:Rainbow:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.RainbowBubble,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.Lightning)
			{
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddLightningBubble();
				PlayerStatsManager.instance.AddLightningBubble();

				GA.API.Design.NewEvent("PowerUp:Lightning:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.LightningBubble,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.Fire)
			{
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddFireBubble();
				PlayerStatsManager.instance.AddFireBubble();

				GA.API.Design.NewEvent("PowerUp:Fire:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.FireBubble,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.Hammer)
			{
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddHammer();
				PlayerStatsManager.instance.AddHammer();
				
				GA.API.Design.NewEvent("PowerUp:Hammer:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.Hammer,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.Antidote)
			{
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddAntidote();
				PlayerStatsManager.instance.AddAntidote();
				
				GA.API.Design.NewEvent("PowerUp:Antidote:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.Antidote,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.PreciseAim)
			{
				PlayerStatsManager.instance.EnablePreciseAim();

				GA.API.Design.NewEvent("PowerUp:PreciseAim:Bought");

				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.PreciseAim,0,false);
			}
			else if(powerUpType == PowerupButton.PowerUpType.ThreeBubblesSwitch)
			{
				PlayerStatsManager.instance.EnableThreeBubblesSwitch();

				GA.API.Design.NewEvent("PowerUp:ThreeBubblesSwitch:Bought");
				
				GUIManager.instance.ShowBoughtThankYouScreen(BuyItemMenu.ItemType.ThreeSwitchBubbles,0,false);
			}
		}
	}
}
