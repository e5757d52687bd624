// Plain stand-in for the Unibill billing plugin: items and prices only; every purchase fails (unpaid).
using System;
using Unibill;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id, name, localizedTitle, localizedDescription, isoCurrencySymbol = "USD", localizedPriceString;
	public decimal priceInLocalCurrency;
	public bool AvailableToPurchase = true;

	public PurchasableItem(string id, string title, decimal price)
	{
		Id = id; name = localizedTitle = localizedDescription = title;
		// Fixed price text, e.g. 3.99m gives "$3.99"; Unibill takes this text from the store, in
		// the player's currency.
		priceInLocalCurrency = price; localizedPriceString = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
	public override string ToString() { return Id; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseDeferred, onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static readonly PurchasableItem[] AllPurchasableItems = {
		new PurchasableItem("com.solmevik.dogfight.25k", "25,000 points", 0.99m),
		new PurchasableItem("com.solmevik.dogfight.125k", "125,000 points", 3.99m),
		new PurchasableItem("com.solmevik.dogfight.250k", "250,000 points", 6.99m),
		new PurchasableItem("com.solmevik.dogfight.1000k", "1,000,000 points", 19.99m),
		new PurchasableItem("com.solmevik.dogfight.5000k", "5,000,000 points", 79.99m),
		new PurchasableItem("com.solmevik.dogfight.1month", "One month", 2.99m),
		new PurchasableItem("com.solmevik.dogfight.allaccess", "All access", 4.99m),
		new PurchasableItem("lifetime", "Full game", 4.99m),
		new PurchasableItem("unlocklevelone", "Unlock level one", 0.99m) };

	/// <summary>
	/// The argument is ignored and onBillerReady fires with SUCCESS inside this call; Unibill
	/// reports readiness only after its billing service has started.
	/// </summary>
	public static void Initialise(object runtimeProducts)
	{
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return Array.Find(AllPurchasableItems, i => i.Id == id);
	}

	public static void initiatePurchase(string id, string developerPayload)
	{
		if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(id), "unpaid"));
	}

	// Nothing was ever bought here, so there is nothing to restore.
	public static void restoreTransactions()
	{
		if (onTransactionsRestored != null) onTransactionsRestored(true);
	}

	// For tests only: nothing in the game or the start calls it.
	public static void CompletePurchaseForTest(string id)
	{
		if (onPurchaseCompleteEvent == null) return;
		// only live listeners: a test boots the game many times in one process, and each boot is a fresh run
		foreach (Action<PurchaseEvent> listener in onPurchaseCompleteEvent.GetInvocationList())
			if (!(listener.Target is UnityEngine.Object) || (UnityEngine.Object)listener.Target != null)
				listener(new PurchaseEvent(GetPurchasableItemById(id), "test-receipt"));
	}
}

namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem; public string Receipt;
		public PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem; public string Reason;
		public PurchaseFailedEvent(PurchasableItem item, string reason) { PurchasedItem = item; Reason = reason; }
	}
}
