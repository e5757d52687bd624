using System;
using System.Collections.Generic;
using RobotoWP.IAP;
using RobotoWP.Input;
using RobotoWP.Tasks;

// A caller's short use of RobotoWP: set up in-app purchases, ask for a purchase and the keyboard, open a task.
class Program
{
	static void Main()
	{
		// Subscribed before Initialize, so a result raised while it runs is not missed.
		IAPManager.IAPInitialized += (s, e) => Console.WriteLine("IAPInitialized: Successful=" + e.Successful);
		IAPManager.Initialize(new List<PurchasableItem> {
			new PurchasableItem("points25k", "25000 points", "A pack of points", "$0.99", PurchasableType.Consumable),
			new PurchasableItem("lifetime", "Lifetime", "Play without limits", "$9.99", PurchasableType.Durable)
		});
		foreach (PurchasableItem item in IAPManager.PurchasableItems)
			Console.WriteLine("item " + item.ProductID + ": " + item.Name + " " + item.FormattedPrice + " (" + item.PurchasableType + ")");

		// the phone's purchase and keyboard windows: here they answer at once, through the library's window handlers (no store
		// here: the purchase is not paid)
		IAPManager.RequestWindow += (s, e) => IAPManager.purchaseWindow_ItemPurchase(null, new PurchaseResultEventArgs(false, e.Item, string.Empty));
		Keyboard.RequestWindow += (s, e) => Keyboard.keyboardWindow_KeyboardClosed(null, new KeyboardResultEventArgs(e.DefaultText));
		IAPManager.ItemPurchased += (s, e) => Console.WriteLine("ItemPurchased: " + e.Item.ProductID + " Successful=" + e.Successful);
		Keyboard.KeyboardClosed += (s, e) => Console.WriteLine("KeyboardClosed: " + e.Text);
		IAPManager.PurchaseItem(IAPManager.PurchasableItems[0]);
		Keyboard.ShowKeyboard("Pilot name", "Enter your pilot name", "Red Baron");
		WebBrowser.Show("http://localhost/");
		Console.WriteLine("WebBrowser.Show done (does nothing on this platform)");
	}
}
