/*
 * Runs a single panel that shows a purchase offer, a thank-you after buying, or a tutorial page
 * for an item type. It fills the same title, description, price and sprite slots each time and
 * switches which buttons and icons are visible. Each Show call except the how-to-play sequence
 * pushes a screen code and item onto two parallel history lists, so RestoreLastMenuState can show
 * the previous screen again. The buy handler maps the shown item to an InAppPurchase call, and the
 * how-to-play Next handler walks a fixed page order before closing through GUIManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyItemMenu : MonoBehaviour 
{
	
	/// <summary>
	/// Item types also serve as tutorial page keys; GoldBars, TutorialBubbles and
	/// TutorialScarabBouncers have no branch on the buy page.
	/// </summary>
	public enum ItemType 
	{
		Lives,
		RainbowBubble,
		FireBubble,
		LightningBubble,
		Hammer,
		NewChapter,
		Antidote,
		PreciseAim,
		ThreeSwitchBubbles,
		GoldBars,
		TutorialBubbles,
		TutorialScarabBouncers,
	}
	
	/// <summary>
	/// Pushes screen code 0 with the item, hides any tutorial art and resets every shared widget to
	/// the buy layout before the item branch fills title, description and price. Types without a
	/// branch keep whatever texts were shown before.
	/// </summary>
	public void ShowBuyItemOnScreen(ItemType itype) 
	{
		menuType.Add(0);
		menuItemType.Add(itype);
		
		DisableTutorialObjects();
		
		isThankYouScreen = false;
		
		itemType = itype;
		
		isShowing = true;
		
		
		buttonNext.SetActive(false);
		buttonDone.SetActive(false);
		buyButton.SetActive(true);
		itemSprite.gameObject.SetActive(true);
		currencyBoughtThankYouItems.SetActive(false);
		threeBubblesSwitchIcon.SetActive(false);
		// Reset to full size here because the Lives branch shrinks the shared sprite to a quarter,
		// and that scale would otherwise carry over to the next item.
		itemSprite.scale = new Vector3(1f, 1f, 1f);
		
		if (itemType == ItemType.Lives) {
			itemSprite.scale = new Vector3(0.25f, 0.25f, 0.25f);
			itemSprite.SetSprite("heart");
			titleString.text = "Reffil all you lives!";
			desciptionString.text = "All your 5 lives will be refilled so you can play right away.";
			// Prices come from InAppPurchase.itemPrices by a string key per item, and the keys do
			// not always match the enum names; FireBubble, for example, uses "Fire".
			priceString.text = InAppPurchase.itemPrices["life"].ToString();
		}
		else if (itemType == ItemType.NewChapter) {
			
			titleString.text = "Unlock new levels.";
			desciptionString.text = "New levels will be unlocked instantly so you can continue playing right now.";
			priceString.text = InAppPurchase.itemPrices["newChapter"].ToString();
		}
		else if (itemType == ItemType.RainbowBubble) {
			
			itemSprite.SetSprite("rainbow");
			itemSprite.scale = new Vector3(1f, 1f, 1f);
			titleString.text = "3x Rainbow Bubbles";
			desciptionString.text = "The Rainbow Bubble matches any color. It will even match and pop multiple colors at the same time.";
			priceString.text = InAppPurchase.itemPrices["Rainbow"].ToString();
		}
		else if (itemType == ItemType.LightningBubble) {
			itemSprite.scale = new Vector3(1f, 1f, 1f);
			itemSprite.SetSprite("bubbleLightining");
			titleString.text = "3x Lightning Bubbles";
			desciptionString.text = "The Lightning Bubble creates a lightning in the bubble it hits, popping up to 8 bubbles in an horizontal line.";
			priceString.text = InAppPurchase.itemPrices["Lightning"].ToString();
		}
		else if (itemType == ItemType.FireBubble) {
			itemSprite.scale = new Vector3(1f, 1f, 1f);
			itemSprite.SetSprite("bombbubble");
			titleString.text = "3x Bomb bubbles";
			desciptionString.text = "The Bomb Bubble creates a big explosion that pops nearby bubbles.";
			priceString.text = InAppPurchase.itemPrices["Fire"].ToString();
		}
		else if (itemType == ItemType.Hammer) {
			itemSprite.SetSprite("hammer");
			titleString.text = "3x Hammers";
			desciptionString.text = "The Hammer pops a bubble anywhere it can reach. It's great for those hard to reach places.";
			priceString.text = InAppPurchase.itemPrices["Hammer"].ToString();
		}
		else if (itemType == ItemType.Antidote) {
			itemSprite.SetSprite("Antidote");
			titleString.text = "3x Antidote";
			desciptionString.text = "The antidote will heal all the infected bubbles, except the original infected bubbles.";
			priceString.text = InAppPurchase.itemPrices["Antidote"].ToString();
		}
		else if (itemType == ItemType.PreciseAim) {
			itemSprite.SetSprite("preciseAim");
			titleString.text = "Precise Aiming";
			desciptionString.text = "You will be able to see exactly where the bubbles will be shot at, even when if bouncing on the wall. Works for the next 24 hours.";
			priceString.text = InAppPurchase.itemPrices["PreciseAim"].ToString();
		}
		else if (itemType == ItemType.ThreeSwitchBubbles) {
			// This item uses its own icon object instead of the shared sprite, so the sprite is
			// hidden and the icon shown.
			itemSprite.gameObject.SetActive(false);
			threeBubblesSwitchIcon.SetActive(true);
			titleString.text = "3 Bubbles Switch";
			desciptionString.text = "With this power up, you'll be able to see and switch between three bubbles instead of only two. Works for the next 24 hours.";
			priceString.text = InAppPurchase.itemPrices["ThreeBubblesSwitch"].ToString();
		}
	}
	
	public tk2dTextMesh desciptionString;
	
	public tk2dTextMesh titleString;
	
	public tk2dTextMesh priceString;
	
	public tk2dSprite itemSprite;
	
	public GameObject buyButton;
	public GameObject currencyBoughtThankYouItems;
	
	public GameObject threeBubblesSwitchIcon;
	
	public GameObject buttonDone;
	public GameObject buttonNext;
	
	public List<GameObject> tutorialObjects;
	
	/// <summary>
	/// The item on display; buyItemCallback reads it to choose what to purchase, so every Show and
	/// tutorial call sets it.
	/// </summary>
	ItemType itemType;
	
	/// <summary>
	/// Public flags for other code to read; HideFromScreen clears both but deactivates nothing
	/// itself.
	/// </summary>
	public bool isShowing;
	public bool isThankYouScreen;
	
	/// <summary>
	/// Parallel history lists where index i of each describes one shown screen, with codes 0 for
	/// buy, 1 for thank-you and 2 for tutorial. They grow and shrink together.
	/// </summary>
	List<int> menuType = new List<int>();
	List<ItemType> menuItemType = new List<ItemType>();
	
	public void HideFromScreen() 
	{
		isShowing = false;
		isThankYouScreen = false;
	}
	
	/// <summary>
	/// History is cleared on every scene load, so a new scene never restores a screen from the old
	/// one.
	/// </summary>
	void OnLevelWasLoaded(int i) 
	{
		menuType.Clear();
		menuItemType.Clear();
	}
	
	/// <summary>
	/// Drops the newest history entry without showing anything; it does nothing when the history is
	/// empty.
	/// </summary>
	public void ClearLastMenuState() 
	{
		if (menuType.Count >= 1) {
			menuType.RemoveAt(menuType.Count - 1);
			menuItemType.RemoveAt(menuItemType.Count - 1);
		} 
		
	}
		
	/// <summary>
	/// Needs at least one entry: with empty lists the index Count - 1 is -1 and the list indexer
	/// throws. The entry is popped first because the Show call below pushes it again. History
	/// [0:Hammer, 1:Hammer] becomes [0:Hammer] and then [0:Hammer, 1:Hammer] again, so the top is
	/// unchanged. A code above 2 is dropped without showing anything.
	/// </summary>
	public void RestoreLastMenuState() 
	{
		
		int lastMenuType = menuType[menuType.Count - 1];
		ItemType lastItemType = menuItemType[menuItemType.Count - 1];
		
		menuType.RemoveAt(menuType.Count - 1);
		menuItemType.RemoveAt(menuItemType.Count - 1);
		
		if (lastMenuType == 0) {
			ShowBuyItemOnScreen(lastItemType);
		}
		else if (lastMenuType == 1) {
			ShowThankYouOnScreen(lastItemType);
		}
		else if (lastMenuType == 2) {
			ShowTutorialOnScreen(lastItemType);
		}
		
	}
	
	/// <summary>
	/// Maps the displayed itemType to the matching InAppPurchase call; GoldBars and both tutorial
	/// types make no purchase.
	/// </summary>
	private void buyItemCallback() 
	{
		if (itemType == ItemType.Lives) {
			InAppPurchase.instance.BuyFullLivesSet();
		}
		else if (itemType == ItemType.NewChapter) {
			InAppPurchase.instance.BuyNewChapter();
		}
		else if (itemType == ItemType.RainbowBubble) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.Rainbow);
		}
		else if (itemType == ItemType.LightningBubble) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.Lightning);
		}
		else if (itemType == ItemType.FireBubble) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.Fire);
		}
		else if (itemType == ItemType.Hammer) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.Hammer);
		}		
		else if (itemType == ItemType.Antidote) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.Antidote);
		}
		else if (itemType == ItemType.PreciseAim) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.PreciseAim);
		}
		else if (itemType == ItemType.ThreeSwitchBubbles) {
			InAppPurchase.instance.BuyPowerUp(PowerupButton.PowerUpType.ThreeBubblesSwitch);
		}
	}
	
	
	/// <summary>
	/// Pushes code 1 and switches to the thank-you layout with the Done button. Lives, NewChapter,
	/// PreciseAim and ThreeSwitchBubbles get their own text. Any other type except GoldBars gets
	/// the generic power-up text, and GoldBars leaves the texts for
	/// SetThankYouScreenForBoughtGoldBars to fill.
	/// </summary>
	public void ShowThankYouOnScreen(ItemType itype) 
	{
		menuType.Add(1);
		menuItemType.Add(itype);
		
		DisableTutorialObjects();
		
		isShowing = true;
		isThankYouScreen = true;
		
		itemType = itype;
		
		buyButton.SetActive(false);
		buttonDone.SetActive(true);
		buttonNext.SetActive(false);
		itemSprite.gameObject.SetActive(true);
		currencyBoughtThankYouItems.SetActive(false);
		threeBubblesSwitchIcon.SetActive(false);
				
		if (itemType == ItemType.Lives) {
			titleString.text = "Your lives were refilled!";
			desciptionString.text = "Congratulations, you got 5 lives! You can now go back and keep playing.";
		}
		else if (itemType == ItemType.NewChapter) {
			itemSprite.gameObject.SetActive(false);
			titleString.text = "A new level was unlocked!";
			desciptionString.text = "Congratulations, you unlocked New Levels and a New Story! You can now go back and continue your journey.";
		}
		else if (itemType == ItemType.PreciseAim) {
			titleString.text = "You got Precise Aim!";
			desciptionString.text = "Congratulations, you now have the precise aiming ability for the next 24 hours.";
		}
		else if (itemType == ItemType.ThreeSwitchBubbles) {
			itemSprite.gameObject.SetActive(false);
			threeBubblesSwitchIcon.SetActive(true);
			
			titleString.text = "3 Bubbles Switch!";
			desciptionString.text = "Congratulations, you now have the ability to change between three bubbles for the next 24 hours.";
		}
		else if (itemType != ItemType.GoldBars) {
			titleString.text = "You got a power up!";
			desciptionString.text = "Congratulations, you just got more power ups to use. They will help you a lot in your journey.";
		}
		
	}
	
	
	/// <summary>
	/// Pushes no history and changes no buttons. It only swaps the item sprite for the currency
	/// icon group and writes the amount, so 600 gives "You received 600 Gold Bars...".
	/// </summary>
	public void SetThankYouScreenForBoughtGoldBars(int currencyAmount) 
	{
		itemSprite.gameObject.SetActive(false);
		currencyBoughtThankYouItems.SetActive(true);
		
		titleString.text = "Congratulations!";
		desciptionString.text = "You received " + currencyAmount.ToString() + " Gold Bars. They will be very helpful on your journey. Good luck!";
	}
	
	
	/// <summary>
	/// Pushes code 2 and shows one tutorial page with a Done button; the item sprite stays hidden
	/// because the page art comes from tutorialObjects.
	/// </summary>
	public void ShowTutorialOnScreen(ItemType itype) 
	{
		menuType.Add(2);
		menuItemType.Add(itype);
		
		DisableTutorialObjects();
		
		isShowing = true;
		isThankYouScreen = false;
		
		itemType = itype;
		
		buyButton.SetActive(false);
		buttonDone.SetActive(true);
		buttonNext.SetActive(false);
		itemSprite.gameObject.SetActive(false);
		currencyBoughtThankYouItems.SetActive(false);
		threeBubblesSwitchIcon.SetActive(false);
		
		SetTutorialMenu(itype);
	}
	
	/// <summary>
	/// Starts the multi-page tutorial with the Next button. It pushes no history entry, so
	/// RestoreLastMenuState cannot return to this sequence.
	/// </summary>
	public void ShowHowToPlayMenu() 
	{
		DisableTutorialObjects();
		
		isShowing = true;
		isThankYouScreen = false;	
		
		buyButton.SetActive(false);
		buttonDone.SetActive(false);
		buttonNext.SetActive(true);
		itemSprite.gameObject.SetActive(false);
		currencyBoughtThankYouItems.SetActive(false);
		threeBubblesSwitchIcon.SetActive(false);
		
		howToPlayMenuScreenCounter = 0;
		
		SetTutorialMenu(ItemType.TutorialBubbles);

	}
	
	/// <summary>
	/// Index of the current how-to-play page; ShowHowToPlayMenu resets it to 0.
	/// </summary>
	private int howToPlayMenuScreenCounter = 0;
	
	/// <summary>
	/// The counter goes up before the page is chosen, so pressing Next on page 0 shows page 1
	/// (scarabs). Counters 1 to 8 follow the order below, and the ninth press, at counter 9, closes
	/// the menu.
	/// </summary>
	private void NextButtonOnHowToPlayMenu() 
	{
		howToPlayMenuScreenCounter++;
		
		if (howToPlayMenuScreenCounter == 0) {
			SetTutorialMenu(ItemType.TutorialBubbles);
		}
		else if (howToPlayMenuScreenCounter == 1) {
			SetTutorialMenu(ItemType.TutorialScarabBouncers);
		}
		else if (howToPlayMenuScreenCounter == 2) {
			SetTutorialMenu(ItemType.ThreeSwitchBubbles);
		}
		else if (howToPlayMenuScreenCounter == 3) {
			SetTutorialMenu(ItemType.PreciseAim);
		}
		else if (howToPlayMenuScreenCounter == 4) {
			SetTutorialMenu(ItemType.RainbowBubble);
		}
		else if (howToPlayMenuScreenCounter == 5) {
			SetTutorialMenu(ItemType.Hammer);
		}
		else if (howToPlayMenuScreenCounter == 6) {
			SetTutorialMenu(ItemType.FireBubble);
		}
		else if (howToPlayMenuScreenCounter == 7) {
			SetTutorialMenu(ItemType.LightningBubble);
		}
		else if (howToPlayMenuScreenCounter == 8) {
			SetTutorialMenu(ItemType.Antidote);
		}
		else {
			CloseMenu();
		}
	}
	
	/// <summary>
	/// Hides all page art, records the type, then turns on one tutorialObjects entry by a fixed
	/// index: 0 bubbles, 1 precise aim, 2 switch, 3 hammer, 4 rainbow, 5 bomb, 6 lightning, 7
	/// antidote, 8 scarabs. The list therefore needs at least nine entries. Types without a page
	/// only clear the art.
	/// </summary>
	private void SetTutorialMenu(ItemType itype) 
	{
		DisableTutorialObjects();
		
		itemType = itype;
		
		// This check stands apart from the else-if chain below; since the types are distinct, at
		// most one branch runs.
		if (itemType == ItemType.TutorialBubbles) {
			titleString.text = "How to play";
			desciptionString.text = "Aim and shoot to match 3 bubbles of the same color.";
			tutorialObjects[0].SetActive(true);
		}
		
		if (itemType == ItemType.TutorialScarabBouncers) {
			titleString.text = "How to play";
			desciptionString.text = "A scarab appears each time bubbles pop, they are the key to high scores. Bubbles that bounce on scarabs greatly increase your score.";
			tutorialObjects[8].SetActive(true);
		}
		else if (itemType == ItemType.RainbowBubble) {
			titleString.text = "Rainbow Bubble";
			desciptionString.text = "The Rainbow Bubble can match bubbles of any color, even multiple colors at once!";
			tutorialObjects[4].SetActive(true);
		}
		else if (itemType == ItemType.LightningBubble) {
			titleString.text = "Lightning Bubble";
			desciptionString.text = "The Lightning Bubble uses electricity to pop up to 7 bubbles in an horizontal line to the bubble it hit.";
			tutorialObjects[6].SetActive(true);
		}
		else if (itemType == ItemType.FireBubble) {
			titleString.text = "Bomb Bubble";
			desciptionString.text = "The Bomb Bubble creates a big explosion that pops nearby bubbles.";
			tutorialObjects[5].SetActive(true);
		}
		else if (itemType == ItemType.Hammer) {
			titleString.text = "Hammer";
			desciptionString.text = "You can use the Hammer to pop any bubble on the screen, even those hard to reach ones!";
			tutorialObjects[3].SetActive(true);
		}
		else if (itemType == ItemType.Antidote) {
			titleString.text = "Infected Bubbles";
			desciptionString.text = "Infected bubbles will infect nearby bubbles every time you shoot. Use the Antidote to heal all infected bubbles, except the infection sources.";
			tutorialObjects[7].SetActive(true);
		}
		else if (itemType == ItemType.PreciseAim) {
			titleString.text = "Wall Bounce!";
			desciptionString.text = "Use the walls to reach higher places. The Precise Aim power-up shows you exactly where the Bubble will hit and It works for 24 hours!";
			tutorialObjects[1].SetActive(true);
		}
		else if (itemType == ItemType.ThreeSwitchBubbles) {
			titleString.text = "Switching Bubbles";
			desciptionString.text = "Tap the Switch Button to switch between bubbles. The 3 Bubbles Switch power-up lets you switch between three bubbles, and it works for 24 hours!";
			tutorialObjects[2].SetActive(true);
		}
		
		
	}
	
	
	/// <summary>
	/// Turns off every tutorial page, so only the one a caller turns on afterwards is visible.
	/// </summary>
	private void DisableTutorialObjects() 
	{
		
		foreach(GameObject tutorialObj in tutorialObjects) {
			tutorialObj.SetActive(false);
		}
	
	}
	
	
	/// <summary>
	/// Closes through GUIManager's active-menu path rather than hiding this panel directly.
	/// </summary>
	private void CloseMenu() 
	{
		GUIManager.instance.CloseActiveMenu();
	}
	
}
