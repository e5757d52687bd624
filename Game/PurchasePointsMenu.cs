using UnityEngine;

/// <summary>
/// This class functions takes the parameters of the purchase points
/// menu and ties in the in-app billing to that.
/// </summary>
public class PurchasePointsMenu : MonoBehaviour {
	/// <summary>
	/// Title of the menu.
	/// </summary>
	public SpriteText lbTitle;
	/// <summary>
	/// The cost of 25000 points.
	/// </summary>
	public SpriteText lb25000;
	/// <summary>
	/// The 125000 points.
	/// </summary>
	public SpriteText lb125000;
	/// <summary>
	/// The 250000 points.
	/// </summary>
	public SpriteText lb250000;
	/// <summary>
	/// The cost of one million
	/// </summary>
	public SpriteText lb1000000;
	/// <summary>
	/// The cost of 5 million 
	/// </summary>
	public SpriteText lb5000000;
	/// <summary>
	/// The cost of purchasing by the month.
	/// </summary>
	public SpriteText lbOneMonth;
	/// <summary>
	/// The subscription.
	/// </summary>
	public SpriteText lbSubscription;
	/// <summary>
	/// The bt one month.
	/// </summary>
	public UIButton btOneMonth;
	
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

	/// <summary>
	/// Sets the currency.
	/// </summary>
	/// <param name="stext">Spritetext that we draw on screen</param>
	/// <param name="itemid">The ID of the SKU product item</param>
	/// <param name="additional">The text that we append the price with.</param>
	private void setCurrency(SpriteText stext, string itemid, string additional) {
		PurchasableItem item = Unibiller.GetPurchasableItemById (itemid);
		if (item != null) {
			stext.Text = "RGBA(0.243, 0.105, 0.066, 1.000)" + item.localizedPriceString + additional;
		}
	}
	// Use this for initialization
	public void OnEnable () {
		lbTitle.Text = SmartFoxManager.discountInfo;
		setCurrency (lb25000, "com.solmevik.dogfight.25k", ", the basics");
		setCurrency (lb125000, "com.solmevik.dogfight.125k", ", a 25,000 discount!");
		setCurrency (lb250000, "com.solmevik.dogfight.250k", ", a 50,000 discount!");
		setCurrency (lb1000000, "com.solmevik.dogfight.1000k", ", a 200,000 discount!");
		setCurrency (lb5000000, "com.solmevik.dogfight.5000k", ", a 2,500,000 discount!");
		setCurrency (lbOneMonth, "com.solmevik.dogfight.1month", " for one month");
		setCurrency (lbSubscription, "com.solmevik.dogfight.allaccess", " a month!");
		SelectButton ();
	}

	public void OnGUI() {
		if (InputManager.IsOnGUIBackPressed ()) {
			panel.BringIn ("Menu");
			return;
		}
		if (InputManager.canHaveHardwareJoystick) {
			if (InputManager.nextPressed ()) {
				tabIndex++;
				SelectButton();
			} else if (InputManager.prevPressed ()) {
				tabIndex--;
				SelectButton();
			} else if (InputManager.selectOnGUIPressed ()) {
				POINTER_INFO pinfo = new POINTER_INFO();
				pinfo.isTap = true;
				pinfo.evt = POINTER_INFO.INPUT_EVENT.TAP;
				buttons [tabIndex].OnInput (ref pinfo);
			}
		}
	}
	
	private void SelectButton() {
		foreach (UIButton b in buttons) {
			b.SetControlState(buttons[tabIndex] == b ? UIButton.CONTROL_STATE.HIGHLIGHTED : UIButton.CONTROL_STATE.NORMAL);
		}
	}


	/// <summary>
	/// Start off the purchase of 25k points.
	/// </summary>
	public void buy25kpoints() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchasePoints (25000);
	}

	/// <summary>
	/// Buy 125k points.
	/// </summary>
	public void buy125kpoints() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchasePoints (125000);
	}
	
	/// <summary>
	/// Buy 250k points.
	/// </summary>
	public void buy250kpoints() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchasePoints (250000);
	}
	
	/// <summary>
	/// Buy 1000k points.
	/// </summary>
	public void buy1000kpoints() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchasePoints (1000000);
	}
	
	/// <summary>
	/// Buy 5000k points.
	/// </summary>
	public void buy5000kpoints() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchasePoints (5000000);
	}
	
	/// <summary>
	/// Start the purchase of the subscription.
	/// </summary>
	public void buySubscription() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchaseMonthly ();
	}
	
	/// <summary>
	/// Purchase the one month item.
	/// </summary>
	public void buyOneMonth() {
		panel.BringIn ("Menu");
		SmartFoxManager.Instance.PurchaseOneMonth ();
	}

	public void InviteFacebook() {
		GameManager.Instance().PlayClick();
			panel.BringIn ("ChallengeInvitePoints");
	}

	public void Buy25k() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.purchase25kCalled) {
			return;
		}
		SmartFoxManager.purchase25kCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchasePoints (25000);
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buy25kpoints ();
		} else {
			Invoke ("buy25kpoints", 5);
		}
		#endif
	}

	public void Buy125k() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.purchase25kCalled) {
			return;
		}
		SmartFoxManager.purchase25kCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchasePoints (125000);
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buy125kpoints ();
		} else {
			Invoke ("buy125kpoints", 5);
		}
		#endif
	}
	
	public void Buy250k() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.purchase25kCalled) {
			return;
		}
		SmartFoxManager.purchase25kCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchasePoints (250000);
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buy250kpoints ();
		} else {
			Invoke ("buy250kpoints", 5);
		}
		#endif
	}
	
	public void Buy1000k() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.purchase25kCalled) {
			return;
		}
		SmartFoxManager.purchase25kCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchasePoints (1000000);
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buy1000kpoints ();
		} else {
			Invoke ("buy1000kpoints", 5);
		}
		#endif
	}
	
	public void Buy5000k() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.purchase25kCalled) {
			return;
		}
		SmartFoxManager.purchase25kCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchasePoints (5000000);
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buy5000kpoints ();
		} else {
			Invoke ("buy5000kpoints", 5);
		}
		#endif
	}
	
	public void BuySubscription() {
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
			buySubscription ();
		} else {
			Invoke ("buySubscription", 5);
		}
		#endif
	}
	
	public void BuyOneMonth() {
		GameManager.Instance ().PlayClick ();
		if (SmartFoxManager.upgradePurchasesCalled) {
			return;
		}
		SmartFoxManager.upgradePurchasesCalled = true;
		SmartFoxManager.Instance.InitPurchases ();
		#if UNITY_WP8 || UNITY_WSA 
		WP8Wrapper.PurchaseOneMonth ();
		#else
		if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp) {
			buyOneMonth ();
		} else {
			Invoke ("buyOneMonth", 5);
		}
		#endif
	}
}
