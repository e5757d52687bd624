using UnityEngine;

public class PurchaseSubscriptionMenu : MonoBehaviour
{

	private int tabIndexValue;

	/// <summary>
	/// The tab index.
	/// </summary>
	private int tabIndex {
		get {
			return mod(tabIndexValue, buttons.Length);
		}
		set {
			tabIndexValue = mod(value, buttons.Length);
		}
	}
	
	private int mod(int x, int m) {
		int r = x%m;
		return r<0 ? r+m : r;
	}

	/// <summary>
	/// Buttons to navigate.
	/// </summary>
	public UIButton[] buttons;
	/// <summary>
	/// The panel to take us back.
	/// </summary>
	public UIPanelManager panel;
	public MainMenu menu;

	// Use this for initialization
	public void OnEnable ()
	{
		SelectButton ();
	}
	
	private void SelectButton() {
		foreach (UIButton b in buttons) {
			b.SetControlState(buttons[tabIndex] == b ? UIButton.CONTROL_STATE.HIGHLIGHTED : UIButton.CONTROL_STATE.NORMAL);
		}
	}
	
	public void OnGUI() {
		if (InputManager.IsOnGUIBackPressed ()) {
			panel.BringIn ("Menu");
			return;
		}
		if (InputManager.canHaveHardwareJoystick) {
			if (InputManager.nextPressed ()) {
				tabIndex--;
				SelectButton();
			} else if (InputManager.prevPressed ()) {
				tabIndex++;
				SelectButton();
			} else if (InputManager.selectOnGUIPressed ()) {
				POINTER_INFO pinfo = new POINTER_INFO();
				pinfo.isTap = true;
				pinfo.evt = POINTER_INFO.INPUT_EVENT.TAP;
				buttons [tabIndex].OnInput (ref pinfo);
			}
		}
	}


	/// <summary>
	/// Start the purchase of the subscription.
	/// </summary>
	public void buyMonthly ()
	{
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchaseMonthly ();
	}
	public void BuyMonthly() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.upgradePurchasesCalled) {
			return;
		}
		SmartFoxManager.upgradePurchasesCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchaseMonthly ();
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buyMonthly ();
		} else {
			Invoke ("buyMonthly", 5);
		}
		#endif
	}
	
	public void Back() {
		panel.BringIn ("Menu");
	}
}
