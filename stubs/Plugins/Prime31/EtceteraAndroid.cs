// Plain stand-in for Prime31's Etcetera Android plugin: an alert is recorded and the host answers it.
using System;

public static class EtceteraAndroid
{
	public class Alert { public string title, message; public string[] buttons; }

	// The alert on screen, for the start to print; null when none.
	public static Alert OpenAlert;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		OpenAlert = new Alert { title = title, message = message, buttons = new[] { positiveButton, negativeButton } };
	}

	/// <summary>
	/// Does nothing here, unlike the plugin, which resets its ask-for-review counts.
	/// </summary>
	public static void resetAskForReview() { }

	// Host: tap a button of the open alert; false when no alert is open.
	public static bool Answer(string button)
	{
		if (OpenAlert == null) return false;
		OpenAlert = null;
		if (EtceteraAndroidManager.alertButtonClickedEvent != null) EtceteraAndroidManager.alertButtonClickedEvent(button);
		return true;
	}

	// Host: dismiss the open alert without a button.
	public static bool Cancel()
	{
		if (OpenAlert == null) return false;
		OpenAlert = null;
		if (EtceteraAndroidManager.alertCancelledEvent != null) EtceteraAndroidManager.alertCancelledEvent();
		return true;
	}
}

public static class EtceteraAndroidManager
{
	public static Action<string> alertButtonClickedEvent, promptFinishedWithTextEvent;
	public static Action alertCancelledEvent, promptCancelledEvent;
}
