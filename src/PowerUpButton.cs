/*
 * Drives one power-up button's label and tap action during play. Counts live in static fields
 * shared by all buttons: the static UpdateQuantity overloads copy a count from the player's saved
 * data and raise a per-type changed flag. Each button's FixedUpdate redraws its label when the
 * flag for its own type is set, showing "+" for zero and flashing when the count rises. A tap with
 * nothing owned opens the matching purchase menu; otherwise the power-up is applied.
 */
using UnityEngine;


public class PowerupButton : MonoBehaviour {
	public enum PowerUpType {
		Rainbow,
		Fire,
		Lightning,
		PreciseAim,
		Hammer,
		Antidote,
		ThreeBubblesSwitch
	}
	
	public PowerupButton.PowerUpType powerUpType = PowerupButton.PowerUpType.Rainbow;
	public tk2dTextMesh quantityString;
	
	
	/// <summary>
	/// Cached counts written by the static update methods and read in FixedUpdate; they can lag the
	/// saved data until one of those methods runs.
	/// </summary>
	private static int rainbowQuantity;
	private static int lightningQuantity;
	private static int fireQuantity;
	private static int hammerQuantity;
	private static int antidoteQuantity;
	
	/// <summary>
	/// Dirty flags: set by the update methods, cleared by the first button of the matching type
	/// whose FixedUpdate sees them.
	/// </summary>
	private static bool changedRainbowQuantity;
	private static bool changedLightningQuantity;
	private static bool changedFireQuantity;
	private static bool changedHammerQuantity;
	private static bool changedAntidoteQuantity;
	private static bool changedPreciseAim;
	private static bool changedThreeBubblesSwitch = true;
	
	
	private void Start () {
		UpdateAllQuantities();
		CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(this.gameObject, 1);
	}
	
	private void InstantiateFlash (tk2dTextMesh quantityString, int powerUpQuantity, bool puEnabled=false) {
		// Compares the label before it is overwritten with the new count: going from "+" to any
		// nonzero count flashes, and a numeric label flashes only on a rise, e.g. "2" to 3 flashes
		// but "3" to 2 does not.
		if (quantityString.text == "+" && powerUpQuantity != 0 && !puEnabled) {
			GameObject flashFX = PoolingSystem.Instance.InstantiateAPS("CFXM_Flash");
			flashFX.transform.position = quantityString.transform.position + new Vector3(0, 0, -1);
		} else if ((quantityString.text != "+" && int.Parse(quantityString.text) < powerUpQuantity) || puEnabled) {
			GameObject flashFX = PoolingSystem.Instance.InstantiateAPS("CFXM_Flash");
			flashFX.transform.position = quantityString.transform.position + new Vector3(0, 0, -1);
		}
	}
	
	
	private void FixedUpdate () {
		if (changedRainbowQuantity && powerUpType == PowerUpType.Rainbow) {
			
			// Zero shows "+" and skips the flash.
			if (rainbowQuantity == 0) {
				quantityString.text = "+";
			} else {
				InstantiateFlash(quantityString, rainbowQuantity);
				quantityString.text = rainbowQuantity.ToString();
			}
			
			changedRainbowQuantity = false;
		}
		
		if (changedLightningQuantity && powerUpType == PowerUpType.Lightning) {
			if (lightningQuantity == 0) {
				quantityString.text = "+";
			} else {
				InstantiateFlash(quantityString, lightningQuantity);
				quantityString.text = lightningQuantity.ToString();
			}
			
			changedLightningQuantity = false;
		}
		
		if (changedFireQuantity && powerUpType == PowerUpType.Fire) {
			if (fireQuantity == 0) {
				quantityString.text = "+";
			} else {
				InstantiateFlash(quantityString, fireQuantity);
				quantityString.text = fireQuantity.ToString();
			}
			
			changedFireQuantity = false;
		}
		
		
		
		if (changedHammerQuantity && powerUpType == PowerUpType.Hammer) {
			if (hammerQuantity == 0) {
				quantityString.text = "+";
			} else {
				InstantiateFlash(quantityString, hammerQuantity);
				quantityString.text = hammerQuantity.ToString();
			}
			
			changedHammerQuantity = false;
		}
			
			
		if (changedPreciseAim && powerUpType == PowerUpType.PreciseAim) {
			// Precise aim has no count: the label is "1" while enabled and "+" otherwise.
			if (PlayerStatsManager.instance.IsPreciseAimEnabled()) {
				quantityString.text = "1";
			} else {
				quantityString.text = "+";
			}
			
			changedPreciseAim = false;
		}
		
		
		if (changedThreeBubblesSwitch && powerUpType == PowerUpType.ThreeBubblesSwitch) {
			if (PlayerStatsManager.instance.IsThreeBubblesSwitchEnabled()) {
				quantityString.text = "1";
			} else {
				quantityString.text = "+";
			}
			changedThreeBubblesSwitch = true;
		}
		
		
		
		if (changedAntidoteQuantity && powerUpType == PowerUpType.Antidote) {
			if (antidoteQuantity == 0) {
				quantityString.text = "+";
			} else {
				InstantiateFlash(quantityString, antidoteQuantity);
				quantityString.text = antidoteQuantity.ToString();
			}
			
			changedAntidoteQuantity = false;
		}
	
	}
	
	
	/// <summary>
	/// Decides from the saved data rather than the cached counts; zero owned opens the purchase
	/// menu for that item, otherwise the power-up is handed to the shooter or bubble manager.
	/// </summary>
	private void BuyOrUsePowerUp () {
		if (powerUpType == PowerUpType.Rainbow) {
			if (PlayerStatsManager.instance.userGameData.rainbowBubblesCount == 0) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.RainbowBubble);
			} else {
				Shooter.instance.ChangeCurrentBubbleType(Bubble.BubbleType.Rainbow);
			}
		} else if (powerUpType == PowerUpType.Lightning) {
			if (PlayerStatsManager.instance.userGameData.lightningBubblesCount == 0) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.LightningBubble);
			} else {
				Shooter.instance.ChangeCurrentBubbleType(Bubble.BubbleType.Lightning);
			}
		} else if (powerUpType == PowerUpType.Fire) {
			if (PlayerStatsManager.instance.userGameData.fireBubblesCount == 0) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.FireBubble);
			} else {
				Shooter.instance.ChangeCurrentBubbleType(Bubble.BubbleType.Fire);
			}
		} else if (powerUpType == PowerUpType.Hammer) {
			if (PlayerStatsManager.instance.userGameData.hammerCount == 0) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.Hammer);
			} else {
				// Hammer use goes out as a message to components on this same object; with
				// DontRequireReceiver nothing fails if none handles it.
				gameObject.SendMessage("SetHammerPowerUpOnOff", SendMessageOptions.DontRequireReceiver);
			}
		} else if (powerUpType == PowerUpType.PreciseAim) {
			// Precise aim and the three-bubble switch only offer a purchase when disabled; when
			// enabled a tap does nothing here.
			if (!PlayerStatsManager.instance.userGameData.isPreciseAimEnabled) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.PreciseAim);
			}
		} else if (powerUpType == PowerUpType.ThreeBubblesSwitch) {
			if (!PlayerStatsManager.instance.userGameData.isThreeBubblesSwitchEnabled) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.ThreeSwitchBubbles);
			}
		} else if (powerUpType == PowerUpType.Antidote) {
			if (PlayerStatsManager.instance.userGameData.antidoteCount == 0) {
				GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.Antidote);	
			} else {
				BubbleManager.instance.ApplyAntidote();
			}
		}
	}
	
	
	/// <summary>
	/// Refreshes only the cached rainbow count and raises no flag, so the label doesn't change
	/// until a flag is set.
	/// </summary>
	public static void UpdatePowerUpQuantities () {
		rainbowQuantity = PlayerStatsManager.instance.userGameData.rainbowBubblesCount;
	}
	
	/// <summary>
	/// Covers only the rainbow, lightning and fire bubble types; any other bubble type changes
	/// nothing. Hammer, antidote and the toggles use the PowerUpType overload.
	/// </summary>
	public static void UpdateQuantity (Bubble.BubbleType bubbleType) {
		if (bubbleType == Bubble.BubbleType.Rainbow) {
			rainbowQuantity = PlayerStatsManager.instance.userGameData.rainbowBubblesCount;
			changedRainbowQuantity = true;
		} else if (bubbleType == Bubble.BubbleType.Lightning) {
			lightningQuantity = PlayerStatsManager.instance.userGameData.lightningBubblesCount;
			changedLightningQuantity = true;
		} else if (bubbleType == Bubble.BubbleType.Fire) {
			fireQuantity = PlayerStatsManager.instance.userGameData.fireBubblesCount;
			changedFireQuantity = true;
		}
	}
	
	
	/// <summary>
	/// Marks every type changed, so each button redraws on its next FixedUpdate whatever its type.
	/// </summary>
	private void UpdateAllQuantities () {
		rainbowQuantity = PlayerStatsManager.instance.userGameData.rainbowBubblesCount;
		changedRainbowQuantity = true;
		
		lightningQuantity = PlayerStatsManager.instance.userGameData.lightningBubblesCount;
		changedLightningQuantity = true;
		
		fireQuantity = PlayerStatsManager.instance.userGameData.fireBubblesCount;
		changedFireQuantity = true;
		
		hammerQuantity = PlayerStatsManager.instance.userGameData.hammerCount;
		changedHammerQuantity = true;
		
		antidoteQuantity = PlayerStatsManager.instance.userGameData.antidoteCount;
		changedAntidoteQuantity = true;
		
		changedPreciseAim = true;
		changedThreeBubblesSwitch = true;
	}
	
	
	/// <summary>
	/// For the toggles only the flag is raised, since FixedUpdate reads their state straight from
	/// PlayerStatsManager.
	/// </summary>
	public static void UpdateQuantity (PowerUpType ptype) {
		if (ptype == PowerUpType.Hammer) {
			hammerQuantity = PlayerStatsManager.instance.userGameData.hammerCount;
			changedHammerQuantity = true;
		} else if (ptype == PowerUpType.Antidote) {
			antidoteQuantity = PlayerStatsManager.instance.userGameData.antidoteCount;
			changedAntidoteQuantity = true;
		} else if (ptype == PowerUpType.PreciseAim) {
			changedPreciseAim = true;
		} else if (ptype == PowerUpType.ThreeBubblesSwitch) {
			changedThreeBubblesSwitch = true;
		}
	}
	
}
