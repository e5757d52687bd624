/*
 * Drives RobotoWP's static IAPManager and Keyboard through their events. Each test subscribes a
 * handler that acts as the on-screen window, then calls the library's own window callback to
 * finish the flow. It then checks what reached the result events.
 */
namespace RobotoWPTests;

using System;
using System.Collections.Generic;
using RobotoWP.IAP;
using RobotoWP.Input;
using Xunit;

// J34: RobotoWP's in-app purchases and keyboard, through the library's own events.
public class RobotoWPTests
{
	[Fact]
	public void InitializeRegistersOnceAndPurchaseGoesThroughTheWindow()
	{
		var reports = new List<IAPInitializedEventArgs>();
		IAPManager.IAPInitialized += (s, e) => reports.Add(e);
		var items = new List<PurchasableItem> {
			new PurchasableItem("a", "A", "first", "$1", PurchasableType.Consumable),
			new PurchasableItem("b", "B", "second", "$2", PurchasableType.Durable)
		};
		IAPManager.Initialize(items);
		// A second Initialize, even with an empty list, must raise no further report and keep the
		// first item list, as the next asserts check.
		IAPManager.Initialize(new List<PurchasableItem>());
		Assert.Single(reports);
		Assert.True(reports[0].Successful);
		Assert.Equal(new[] { "a", "b" }, IAPManager.PurchasableItems.ConvertAll(i => i.ProductID));

		PurchasableItem requested = null;
		PurchaseResultEventArgs purchased = null;
		EventHandler<RequestPurchaseWindowEventArgs> window = (s, e) => {
			requested = e.Item;
			// Completes the purchase from inside the request, as a window would, by calling the
			// manager's result callback with success and no error message.
			IAPManager.purchaseWindow_ItemPurchase(null, new PurchaseResultEventArgs(true, e.Item, string.Empty));
		};
		IAPManager.RequestWindow += window;
		IAPManager.ItemPurchased += (s, e) => purchased = e;
		IAPManager.PurchaseItem(items[1]);
		IAPManager.RequestWindow -= window;
		Assert.Same(items[1], requested);
		Assert.True(purchased.Successful);
		Assert.Same(items[1], purchased.Item);
	}

	[Fact]
	public void KeyboardOpensOneWindowAtATimeAndReturnsItsText()
	{
		var requests = new List<RequestKeyboardWindowEventArgs>();
		string closedWith = null;
		EventHandler<RequestKeyboardWindowEventArgs> window = (s, e) => requests.Add(e);
		Keyboard.RequestWindow += window;
		Keyboard.KeyboardClosed += (s, e) => closedWith = e.Text;
		Keyboard.ShowKeyboard("Name", "Your name", "pilot", true);
		// The first window is still open, so this call must raise no new request.
		Keyboard.ShowKeyboard("Again", "ignored while open");
		Assert.Single(requests);
		Assert.Equal("pilot", requests[0].DefaultText);
		Assert.True(requests[0].HideInput);

		// Closing through the library's callback delivers the typed text to KeyboardClosed and
		// frees the keyboard, so the next ShowKeyboard raises a second request.
		Keyboard.keyboardWindow_KeyboardClosed(null, new KeyboardResultEventArgs("Baron"));
		Assert.Equal("Baron", closedWith);
		Keyboard.ShowKeyboard("Next", "opens again");
		Keyboard.RequestWindow -= window;
		Assert.Equal(2, requests.Count);
	}
}
