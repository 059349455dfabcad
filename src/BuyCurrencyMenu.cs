/*
 * Shows the player's currency and requests coin purchases; the balance text refreshes on enable
 * and after each BuyCoins call.
 */
using UnityEngine;

public class BuyCurrencyMenu : MonoBehaviour 
{
	public tk2dTextMesh currencyOwnedString;

	void OnEnable () 
	{
		ReloadCurrencyOwnedString();
	}


	private void ReloadCurrencyOwnedString() 
	{
		// "N0" groups thousands and shows no decimals, so 1250 shows as "1,250" in an English
		// culture.
		currencyOwnedString.text = PlayerStatsManager.instance.userGameData.currency.ToString ("N0");
	}

	private void Buy20gold() 
	{
		InAppPurchase.instance.BuyCoins(20);
		
		ReloadCurrencyOwnedString();
	}

	private void Buy80gold() 
	{
		InAppPurchase.instance.BuyCoins(80);
		
		ReloadCurrencyOwnedString();
	}

	private void Buy200gold() 
	{
		InAppPurchase.instance.BuyCoins(230);
		
		ReloadCurrencyOwnedString();
	}
	
	private void Buy500gold() 
	{
		InAppPurchase.instance.BuyCoins(600);
		
		ReloadCurrencyOwnedString();
	}
	
	private void Buy1000gold() 
	{
		InAppPurchase.instance.BuyCoins(1250);
		
		ReloadCurrencyOwnedString();
	}

}
