// Stand-in for Unibill: there is no store, so every purchase answers unpaid (onPurchaseFailed); only a test's own call to CompletePurchaseForTest makes one pay.
using System;
using System.Collections.Generic;

public class PurchasableItem
{
	public readonly string Id;

	public PurchasableItem(string id)
	{
		Id = id;
	}
}

public static class Unibiller
{
	static Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;
#pragma warning disable CS0067 // never raised: no store here to cancel in
	public static event Action<PurchasableItem> onPurchaseCancelled;
#pragma warning restore CS0067

	public static void Initialise(object runtimeProducts = null)
	{
	}

	// One item per id, the same instance every time.
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		if (!items.TryGetValue(id, out PurchasableItem item))
			items[id] = item = new PurchasableItem(id);
		return item;
	}

	public static void initiatePurchase(string id, string developerPayload)
	{
		UnityEngine.Debug.Log("Unibill: no store on this device, purchase of " + id + " not paid");
		onPurchaseFailed?.Invoke(GetPurchasableItemById(id));
	}

	// Host side, for tests only: the store confirms a payment for this item.
	public static void CompletePurchaseForTest(string id)
	{
		onPurchaseComplete?.Invoke(GetPurchasableItemById(id));
	}
}
