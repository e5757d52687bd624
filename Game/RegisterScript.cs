/*
 * Runs an account-registration form: it checks the typed email, username and two passwords, asks
 * SmartFoxManager to connect, then reacts to SmartFox connection and login events by showing
 * alerts, switching panels and setting flags on mainMenu. The two string properties waitMessage
 * and showAlert decide what OnGUI draws. While either is non-null the form root parentAll is
 * hidden and an IMGUI box is drawn in its place, and the alert takes priority. On TV builds the
 * fields and buttons are stepped through with a wrapping tabIndex. Listeners are attached only
 * after connectMe starts a connection, and a 90-second CheckPing timer disconnects if no team has
 * been set by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Sfs2X.Entities.Data;
using UnityEngine;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Entities;
using Sfs2X.Core;

public class RegisterScript : MonoBehaviour {

    /// <summary>
    /// Backing value for tabIndex; the setter stores it already reduced into range.
    /// </summary>
    int tabIndexValue;
	public AutoSpriteControlBase[] buttons;
	public UIPanelManager panel;
	public GUISkin myskin;
	private SmartFox smartFox;
	public GameObject parentAll;
	public MainMenu mainMenu;
	public UIButton backBt;
	public UIButton registerBt;
	public UITextField usernameTxt;
	public UITextField emailTxt;
	public UITextField passwordTxt;
	public UITextField passwordTxt2;

    /// <summary>
    /// Wraps any integer into 0..buttons.Length-1, so incrementing past the last control returns to
    /// the first and decrementing from 0 lands on the last. buttons must be non-empty, because mod
    /// by zero throws.
    /// </summary>
    int tabIndex {
        get {
            return mod(tabIndexValue, buttons.Length);
        }
        set {
            this.tabIndexValue = mod(value, buttons.Length);
        }
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so -1 % 4 is -1; adding m turns that into 3.
    /// </summary>
    int mod(int x, int m) {
        int r = x % m;
        return r < 0 ? r + m : r;
    }

	/// <summary>
	/// A non-null value hides the form so that OnGUI draws only the wait box, and null shows the
	/// form again. It does not change the alert.
	/// </summary>
	string waitMessage 
	{
		get { 
			return wait; 
		}
		set {
			wait = value;
			if (value != null){
				parentAll.SetActive(false);
			} else {
				parentAll.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// A non-null alert also clears the wait message. That setter turns parentAll back on, so the
	/// form is hidden again right after it.
	/// </summary>
	string showAlert {
		get { 
			return alert; 
		}
		set {
			alert = value;
			if (value != null){
				waitMessage = null;
				parentAll.SetActive(false);
			} else {
				parentAll.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Trimmed address taken from the field in RegisterBt; connectMe copies it into
	/// SmartFoxManager.
	/// </summary>
	private string email;
	
	/// <summary>
	/// Clears the SmartFoxManager registering and forgotPassword flags and fills email and password
	/// from the values SmartFoxManager last held. Focus and commit delegates are hooked only on TV,
	/// although OnDisable removes the commit delegates in every case.
	/// </summary>
	public void OnEnable(){
		SmartFoxManager.registering = false;
		SmartFoxManager.forgotPassword = false;
		parentAll.SetActive(true);
		emailTxt.Text = SmartFoxManager.Instance.email;
		email = SmartFoxManager.Instance.email;
		passwordTxt.Text = SmartFoxManager.Instance.password;
		if (SmartFoxManager.isTV)
		{
			emailTxt.customKeyboard = true;
			passwordTxt.customKeyboard = true;
			usernameTxt.customKeyboard = true;
			passwordTxt2.customKeyboard = true;
			
			emailTxt.AddFocusDelegate(focusDelegate);
			passwordTxt.AddFocusDelegate(focusDelegate);
			usernameTxt.AddFocusDelegate(focusDelegate);
			passwordTxt2.AddFocusDelegate(focusDelegate);

			emailTxt.AddCommitDelegate(commitDelegateEmail);
			passwordTxt.AddCommitDelegate(commitDelegatePassword);
			usernameTxt.AddCommitDelegate(commitDelegateUsername);
			passwordTxt2.AddCommitDelegate(commitDelegatePassword2);
			
			// Navigation starts on the first entry of buttons.
			tabIndex = 0;
            SelectButton();
		}
	}
	
	/// <summary>
	/// Runs when a field commits its text and acts only when the sender is emailTxt. It lowers
	/// parentAll by the 60 units that focusDelegate raised it, turns the custom keyboard back on
	/// for TV, and moves to the next control one second later. Invoke finds SelectButton by its
	/// string name, so renaming that method breaks this without a compile error.
	/// </summary>
	public void commitDelegateEmail(IKeyFocusable control) {
		SmartFoxManager.LogError("commit delegate email");
		if (control == emailTxt) {
			Vector3 temp = parentAll.transform.localPosition;
			temp.y -= 60f;
			parentAll.transform.localPosition = temp;
			if (SmartFoxManager.isTV)
			{
				((UITextField)control).customKeyboard = true;
			}
			
			this.tabIndex++;
			Invoke("SelectButton", 1f);
		}
	}
	
	
	/// <summary>
	/// Same steps as commitDelegateEmail, for usernameTxt.
	/// </summary>
	public void commitDelegateUsername(IKeyFocusable control) {
		SmartFoxManager.LogError("commit delegate username");
		if (control == usernameTxt) {
			Vector3 temp = parentAll.transform.localPosition;
			temp.y-=60f;
			parentAll.transform.localPosition = temp;
			if (SmartFoxManager.isTV)
			{
				((UITextField)control).customKeyboard = true;
			}
			SmartFoxManager.LogError("was username, current tab is:"+ tabIndex);
			this.tabIndex++;
			Invoke("SelectButton", 1f);
		}
	}
	
	/// <summary>
	/// Same steps as commitDelegateEmail, for passwordTxt.
	/// </summary>
	public void commitDelegatePassword(IKeyFocusable control) {
		SmartFoxManager.LogError("commit delegate password");
		if (control == passwordTxt) {
			Vector3 temp = parentAll.transform.localPosition;
			temp.y-=60f;
			parentAll.transform.localPosition = temp;
			if (SmartFoxManager.isTV)
			{
				((UITextField)control).customKeyboard = true;
			}
			this.tabIndex++;
			Invoke("SelectButton", 1f);
		}
	}

	/// <summary>
	/// Same steps as commitDelegateEmail, for passwordTxt2.
	/// </summary>
	public void commitDelegatePassword2(IKeyFocusable control) {
		SmartFoxManager.LogError("commit delegate password2");
		if (control == passwordTxt2) {
			Vector3 temp = parentAll.transform.localPosition;
			temp.y-=60f;
			parentAll.transform.localPosition = temp;
			if (SmartFoxManager.isTV)
			{
				((UITextField)control).customKeyboard = true;
			}
			this.tabIndex++;
			Invoke("SelectButton", 1f);
		}
	}

    /// <summary>
    /// Sets the UIButton at tabIndex to OVER and every other UIButton to NORMAL, then focuses the
    /// current control. A text field goes through focusDelegate, which raises the form and opens
    /// the keyboard. Any other control gets UIManager focus directly.
    /// </summary>
    public void SelectButton()
    {
        foreach (var button in buttons)
        {
            var b = button as UIButton;
            if (b != null)
            {
                b.SetControlState(object.ReferenceEquals(buttons[tabIndex], button) ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
            }
            if (object.ReferenceEquals(buttons[tabIndex], button))
            {
                SmartFoxManager.LogError("setting tabindex " + tabIndex + " to focus. Control is:" + buttons[tabIndex].name);
                if (buttons[tabIndex] is UITextField)
                {
                    focusDelegate((UITextField)buttons[tabIndex]);
                }
                else
                {
                    UIManager.instance.FocusObject = buttons[tabIndex];
                }
            }
        }
    }

	// Use this for initialization
	void Awake () {
	
	}
	
	/// <summary>
	/// Detaches the delegates attached in OnEnable, so that a later enable does not add them a
	/// second time.
	/// </summary>
	public void OnDisable(){
		emailTxt.RemoveCommitDelegate(commitDelegateEmail);
		passwordTxt.RemoveCommitDelegate(commitDelegatePassword);
		usernameTxt.RemoveCommitDelegate(commitDelegateUsername);
		passwordTxt2.RemoveCommitDelegate(commitDelegatePassword2);
		if (SmartFoxManager.isTV)
		{
			emailTxt.RemoveFocusDelegate(focusDelegate);
			passwordTxt.RemoveFocusDelegate(focusDelegate);
			usernameTxt.RemoveFocusDelegate(focusDelegate);
			passwordTxt2.RemoveFocusDelegate(focusDelegate);
		}
	}
	
	/// <summary>
	/// Raises parentAll by 60 units, and each commit handler lowers it by the same amount. A focus
	/// without a matching commit therefore leaves the form shifted.
	/// </summary>
	public void focusDelegate(UITextField field) {
		Vector3 temp = parentAll.transform.localPosition;
		temp.y += 60f;
		parentAll.transform.localPosition = temp;
		StartCoroutine(Displaykeyboard(field));
	}

	/// <summary>
	/// Checks every half second until no key is held. Then it switches the field to the non-custom
	/// keyboard, stops it from resetting its text, and gives it UI focus.
	/// </summary>
	IEnumerator Displaykeyboard(UITextField field) {
		while (Input.anyKey) {
			yield return new WaitForSeconds(0.5f);
		}
		field.customKeyboard = false;
		field.resetUponLoading = false;
		UIManager.instance.FocusObject = field;
	}
	
	/// <summary>
	/// Scales x values from a 480-wide layout to 1024, e.g. CalcWidth(90) = 90 * 1024 / 480 = 192.
	/// </summary>
	private float CalcWidth(int width) {
		return width * 1024f/480f;
	}

	/// <summary>
	/// Scales y values from a 320-high layout to 768, e.g. CalcHeight(50) = 50 * 768 / 320 = 120.
	/// </summary>
	private float CalcHeight(int height) {
		return height * 768f/320f;
	}
	
	
    /// <summary>
    /// Draws one of three states in priority order: the alert box with an OK button, the wait box,
    /// or nothing extra while keyboard/controller navigation of the form runs.
    /// </summary>
    public void OnGUI()
    {
        if (!string.IsNullOrEmpty(showAlert))
        {
			SmartFoxManager.Instance.BeginGUI();
            GUI.skin = myskin;
            GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(240)), "\n" + showAlert);
			mainMenu.loading.active = false;
            // When the alert is dismissed outside multiplayer, the menu background and the "Menu"
            // panel come back.
            if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(210), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Ok")))
            {
                showAlert = null;
                if (!mainMenu.showMultiplayer)
                {
                    mainMenu.mainMenuBg.active = true;
                    panel.BringIn("Menu");
                }
            }
			SmartFoxManager.Instance.EndGUI();
        }
        else if (!string.IsNullOrEmpty(waitMessage))
        {
			SmartFoxManager.Instance.BeginGUI();
            GUI.skin = myskin;
            // Pressing back during the wait calls the global quit handling rather than BackBt.
            if (InputManager.IsOnGUIBackPressed()){
				InputManager.QuitPressed();
			}
            GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), "\n" + waitMessage);
			SmartFoxManager.Instance.EndGUI();
        }
        else
        {
            if (InputManager.IsOnGUIBackPressed())
                BackBt();
            // Navigation keys are read only when no field has focus and the form is visible, so
            // keys meant for a field do not move the selection.
            if (!emailTxt.HasFocus() && !passwordTxt.HasFocus() && !usernameTxt.HasFocus() && !passwordTxt2.HasFocus() && this.parentAll.activeSelf)
            {
                // Next only advances from a UIButton, while previous has no such check.
                if (InputManager.nextPressed() && buttons[tabIndex] is UIButton)
                {
                    this.tabIndex++;
                    this.SelectButton();
                }
                else if (InputManager.prevPressed())
                {
                    this.tabIndex--;
                    this.SelectButton();
                }
                else if (InputManager.selectOnGUIPressed())
                {
                    // Select builds a tap event and sends it to the current control, as if it had
                    // been touched.
                    POINTER_INFO ptr = new POINTER_INFO();
                    ptr.isTap = true;
                    ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
                    UIManager.instance.FocusObject = buttons[tabIndex];
                    buttons[tabIndex].OnInput(ref ptr);
                }
            }
        }
    }
	/// <summary>
	/// Runs the checks in order and shows the localized alert for the first one that fails: email
	/// and username present, password present, both passwords equal after trimming, email format,
	/// name characters, no '%'. Only when all pass does it connect. A null result from connectMe
	/// shows the wait box and sets SmartFoxManager.registering. Any other result shows a connection
	/// error and removes the saved serverip preference.
	/// </summary>
	public void RegisterBt()
	{
		GameManager.Instance().PlayClick();
		this.email = emailTxt.Text.Trim();
		string username = usernameTxt.Text.Trim();
		if (string.IsNullOrEmpty(this.email) || string.IsNullOrEmpty(username)) {
			showAlert = LanguageScript.Instance.getLanguage("EnterNameAndEmail");
		}
		else if (string.IsNullOrEmpty(passwordTxt.Text.Trim())) {
			showAlert = LanguageScript.Instance.getLanguage("EnterValidPassword");
		} else if (passwordTxt.Text.Trim() != passwordTxt2.Text.Trim()) {
			showAlert = LanguageScript.Instance.getLanguage("PasswordMissmatch");
		} else if (!IsValidEmail(this.email)) {
			showAlert =LanguageScript.Instance.getLanguage("EnterValidEmail");
		} else if (!isValidName(username)) {
			showAlert =LanguageScript.Instance.getLanguage("InvalidChars");
		} else if (this.email.IndexOf("%") > -1 || username.IndexOf("%") > -1) {
			showAlert = LanguageScript.Instance.getLanguage("InvalidChars");
		} else if (connectMe() == null) {
			waitMessage = LanguageScript.Instance.getLanguage("Registering");
			SmartFoxManager.registering = true;
		} else {
			showAlert =LanguageScript.Instance.getLanguage("ErrorConnecting");
			if (PlayerPrefs.HasKey("serverip")) {
				PlayerPrefs.DeleteKey("serverip");
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns to the "About" panel and clears both account-creation flags on mainMenu.
	/// </summary>
	public void BackBt()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("About");
		mainMenu.createAccount = false;
		mainMenu.createWithEmailAccount = false;
	}
	
	/// <summary>
	///  Validates a user's name
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	public bool isValidName(string s) {
		// Rejects null or empty text and any character above U+00FF. For example, "Zoë" passes
		// because ë is U+00EB, while a name in Cyrillic letters fails.
		if (string.IsNullOrEmpty(s)) {
			return false;
		}
		return !Regex.IsMatch(s, @"([^\u0000-\u00FF])+");
	}
	
	/// <summary>
	/// Validates an e-mail address
	/// </summary>
	/// <param name="strIn"></param>
	/// <returns></returns>
	public bool IsValidEmail(string strIn) {
		// Resets invalid, because DomainMapper sets it while the Replace below runs. The pattern
		// captures '@' and everything after the first '@' as the domain. The final regex, ignoring
		// case, accepts either a quoted local part or one that starts and ends with a letter or
		// digit and has no two dots in a row. It then accepts either a bracketed four-number
		// address or dot-separated labels ending in a 2 to 17 character top-level label.
		invalid = false;
		if (String.IsNullOrEmpty(strIn)) {
			return false;
		}
		// Use IdnMapping class to convert Unicode domain names.
		strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
		if (invalid) {
			return false;
		}
		// Return true if strIn is in valid e-mail format.
		return Regex.IsMatch(strIn,
			@"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
			@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
			RegexOptions.IgnoreCase);
	}
	
	/// <summary>
	/// utility method that validates an e-mail address using the system's IDNMapper to read the e-mail domain
	/// </summary>
	/// <param name="match"></param>
	/// <returns></returns>
	private string DomainMapper(Match match) {
		// Group 1 is the '@' and group 2 is the domain. GetAscii turns a Unicode domain into its
		// ASCII (punycode) form. When it throws ArgumentException, invalid is set and the domain
		// goes back unchanged, which makes IsValidEmail return false.
		IdnMapping idn = new IdnMapping();
		// IdnMapping class with default property values.
		string domainName = match.Groups[2].Value;
		try {
			domainName = idn.GetAscii(domainName);
		} catch (ArgumentException) {
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}

	/// <summary>
	/// Current wait text behind waitMessage.
	/// </summary>
	private string wait;
	/// <summary>
	/// Current alert text behind showAlert.
	/// </summary>
	private string alert;
	/// <summary>
	/// Set by DomainMapper during one IsValidEmail call.
	/// </summary>
	private bool invalid;
	/// <summary>
	/// Runs 90 seconds after connectMe. It returns early once a connection error, lost connection,
	/// logout or login result has set ignorePing. If mainMenu has no team yet, it disconnects. When
	/// no alert is already showing, it also removes the listeners, shows the error and forgets the
	/// saved serverip.
	/// </summary>
	public void CheckPing() {
		SmartFoxManager.Log("checking ping");
		if (ignorePing) {
			return;
		}
		if (mainMenu.team == null) {
			SmartFoxManager.Log ("game hasn't began yet!, disconnecting. Smartfox:"+smartFox);
			if (smartFox != null) {
				smartFox.Disconnect();
				if (string.IsNullOrEmpty(showAlert)) {
					UnregisterSFSSceneCallbacks();
					showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
					if (PlayerPrefs.HasKey("serverip")) {
						PlayerPrefs.DeleteKey("serverip");
					}
					PlayerPrefs.Save();
				}
			}
		}
	}
	
	/// <summary>
	/// Resets mainMenu match state, schedules CheckPing, copies the trimmed credentials into
	/// SmartFoxManager with fbId "0", and starts the connection. On a null result the listeners are
	/// removed before being added, so repeated attempts never leave duplicate handlers. The
	/// returned string is the error, or null.
	/// </summary>
	public string connectMe()
	{
		SmartFoxManager.Log("RegisterScript.cs ConnectMe()");
		mainMenu.team = null;
		mainMenu.chooseAirplane = false;
		mainMenu.ignorePing = false;
		ignorePing = false;
		Invoke("CheckPing",90);
		SmartFoxManager.Instance.fbId = "0";
		SmartFoxManager.Instance.gamePlayer = usernameTxt.Text.Trim();
		SmartFoxManager.Instance.email = this.email.Trim();
		SmartFoxManager.Instance.password = passwordTxt.Text.Trim();
		string errormsg = SmartFoxManager.Instance.connectMe();
		if (errormsg == null) {
			UnregisterSFSSceneCallbacks();
			RegisterSFSSceneCallbacks();
		}
		return errormsg;
	}
	/// <summary>
	/// "errorMessage" is optional in the event. On success the live connection is stored. On
	/// failure it shows the error, stops the ping check, disconnects and forgets the saved
	/// serverip.
	/// </summary>
	public void OnConnection(BaseEvent evt) {
		bool success = (bool)evt.Params["success"];
		string error = null;
		if (evt.Params.Contains("errorMessage"))
			error = (string)evt.Params["errorMessage"];
		
		SmartFoxManager.Log("RegisterScript.cs: On Connection callback got success: " + success + " (error : <" + error + ">)");
		if (success)
		{
			SmartFoxManager.Log("RegisterScript Connected: Removing errors from screen");
			smartFox = SmartFoxManager.Connection;
		}
		else
		{
			showAlert =LanguageScript.Instance.getLanguage("ErrorConnecting");
			UnregisterSFSSceneCallbacks();
			ignorePing = true;
			CancelInvoke("CheckPing");
			smartFox.Disconnect();
			SmartFoxManager.Log("Main Menu Connection Error: "+ error);
			if (PlayerPrefs.HasKey("serverip")) {
				PlayerPrefs.DeleteKey("serverip");
			}
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Set by every terminal connection or login event, so that a pending CheckPing does nothing.
	/// </summary>
	private bool ignorePing;
	/// <summary>
	/// Keeps an alert that is already showing rather than replacing it with the generic connection
	/// error.
	/// </summary>
	private void OnConnectionLost(BaseEvent evt) {
		SmartFoxManager.Log("RegisterScript: Connection lost / no connection to server");
		CancelInvoke("CheckPing");
		ignorePing = true;
		if (string.IsNullOrEmpty(showAlert)) {
			showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
		}
		UnregisterSFSSceneCallbacks();
	}
	
	public void RestorePurchases() {
		SmartFoxManager.Instance.RestorePurchases();
	}
	
	/// <summary>
	/// A missing "success" key counts as success. Success clears every account-mode flag on
	/// mainMenu, hands over the email, starts mainMenu's own listeners and returns to "About". On
	/// failure, "errorMessage" holds a server code that picks the reaction. Unknown codes are shown
	/// as the alert text itself.
	/// </summary>
	public void OnLogin(BaseEvent evt) {
		SmartFoxManager.registering = false;
		bool success = !evt.Params.Contains("success") || (bool)evt.Params["success"];
		if (success) {
			SmartFoxManager.Log("Login Script Logged in.");
			mainMenu.createWithEmailAccount = false;
			mainMenu.loginWithEmailAccount = false;
			mainMenu.askUsernameWithFacebook = false;
			mainMenu.loginAccount = false;
			mainMenu.loginWithFacebook = false;
			mainMenu.createAccountWithFacebook = false;
			mainMenu.createAccount = false;
			mainMenu.email = SmartFoxManager.Instance.email;
			mainMenu.beginListeningToEvents();
			mainMenu.showMultiplayer = false;
			mainMenu.createWithEmailAccount = false;
			waitMessage = null;
			panel.BringIn("About");
		}
		else
		{
			string error = (string)evt.Params["errorMessage"];
			if (error == "NF")
			{
				waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("AccountNotFound");
				mainMenu.createWithEmailAccount = false;
				mainMenu.loginWithFacebook = false;
				mainMenu.loginAccount = false;
			}
			else if (error != null && error.StartsWith("SERVER")) {
				// The message is "SERVER" followed by a space and a host. The second
				// space-separated token becomes SmartFoxManager's ConnectionIP.
				string[] IP = error.Split(' ');
				SmartFoxManager.Instance.ConnectionIP = IP[1];
				waitMessage = null;
			}
			else if (error == "ACTIVATE") {
				waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("We've sent you an email");
				mainMenu.createWithEmailAccount = false;
				mainMenu.loginWithEmailAccount = true;
				panel.BringIn("LoginScreen");
			}
			else if (error == "PR") {
				waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("PasswordSent");
				mainMenu.createWithEmailAccount = false;
				mainMenu.loginWithEmailAccount = true;
			}
			else if (error == "FUP") {
				mainMenu.forceUpgrade = true;
				panel.BringIn("About");
			}
			else if (error == "REG") {
				mainMenu.upgradeRequest = true;
				SmartFoxManager.Instance.setTrialMode(false, null);
				if (SmartFoxManager.amazon) {
					// On Amazon builds the registration preference holds tomorrow's date as
					// yyyy-MM-dd; elsewhere it is "yes".
					PlayerPrefs.SetString("dogfightregistration", System.DateTime.Now.AddDays(1).ToString ("yyyy-MM-dd"));
				} else {
					PlayerPrefs.SetString("dogfightregistration", "yes");
				}
			}
			else if (error == "RESTORE") {
				SmartFoxManager.Instance.InitPurchases();
				// Purchases are initialized first, and the restore runs ten seconds later by
				// method name.
				Invoke("RestorePurchases",10f);
			}
			else if (error == "FULL") {
				waitMessage = null;
				showAlert = null;
				panel.BringIn("PurchaseSubscription");
			}
			else if (error == "UP") {
				SmartFoxManager.Log("up called");
				mainMenu.upgradeRequest = true;
				panel.BringIn("About");
			}
			else if (error == "TRIAL") {
				SmartFoxManager.Log ("trial called");
				mainMenu.trialRanOut = true;
				SmartFoxManager.Instance.setTrialMode(true, null);
				PlayerPrefs.SetString("dogfightregistration","no");
			}
			else {
				waitMessage = null;
				showAlert = error;
			}
			// Every failure code ends here: the ping check stops, the connection is closed and the
			// preferences are written.
			CancelInvoke("CheckPing");
			ignorePing = true;
			SmartFoxManager.Log(error);
			smartFox.Disconnect();
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Handles the same server codes as the failure branch of OnLogin, with these differences:
	/// "SERVER" also shows a connection error, the connection is not closed here, and an unknown
	/// message containing "banned" gets " 5 minutes" appended before it is shown.
	/// </summary>
	public void OnLoginError(BaseEvent evt) {
		string msg = (string)evt.Params["errorMessage"];
		SmartFoxManager.LogError("error here:"+msg);
		if (msg == "NF")
		{
			waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("AccountNotFound");
			mainMenu.createWithEmailAccount = false;
			mainMenu.loginWithFacebook = false;
			mainMenu.loginAccount = false;
		}
		else if (msg == "PR") {
			waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("PasswordSent");
			mainMenu.createWithEmailAccount = false;
			mainMenu.loginWithEmailAccount = true;
		}
		else if (msg == "ACTIVATE"){
			waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("We've sent you an email");
			mainMenu.createWithEmailAccount = false;
			mainMenu.loginWithEmailAccount = true;
			panel.BringIn("LoginScreen");
		}
		else if (msg != null && msg.StartsWith("SERVER")) {
			string[] IP = msg.Split (' ');
			SmartFoxManager.Instance.ConnectionIP = IP[1];
			waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
		}
		else if (msg == "FUP") {
			mainMenu.forceUpgrade = true;
			panel.BringIn("About");
		}
		else if (msg == "REG") {
			mainMenu.upgradeRequest = true;
			SmartFoxManager.Instance.setTrialMode(false, null);
			if (SmartFoxManager.amazon) {
				PlayerPrefs.SetString("dogfightregistration", System.DateTime.Now.AddDays(1).ToString ("yyyy-MM-dd"));
			} else {
				PlayerPrefs.SetString("dogfightregistration", "yes");
			}
		}
		else if (msg == "RESTORE") {
			SmartFoxManager.Instance.InitPurchases();
			Invoke("RestorePurchases",10f);
		}
		else if (msg == "FULL") {
			waitMessage = null;
			showAlert = null;
			panel.BringIn("PurchaseSubscription");
		}
		else if (msg == "UP") {
			SmartFoxManager.Log("up called");
			mainMenu.upgradeRequest = true;
			panel.BringIn("About");
		}
		else if (msg == "TRIAL") {
			SmartFoxManager.Log ("trial called");
			mainMenu.trialRanOut = true;
			SmartFoxManager.Instance.setTrialMode(true, null);
			PlayerPrefs.SetString("dogfightregistration","no");
		}
		else{
			waitMessage = null;
			showAlert = msg;
			if (showAlert != null && showAlert.Contains("banned")) {
				showAlert = showAlert + " 5 minutes";
			}
		}
		SmartFoxManager.Log("Main Menu Login failed: " + msg);
		CancelInvoke("CheckPing");
		ignorePing = true;
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Detaches the listeners and stops the ping check.
	/// </summary>
	private void OnLogout(BaseEvent evt) {
		SmartFoxManager.Log("Log out");
		UnregisterSFSSceneCallbacks();
		CancelInvoke("CheckPing");
		ignorePing = true;
	}
	
	/// <summary>
	/// Unregisters this script from Smartfox callbacks
	/// </summary>
	private void UnregisterSFSSceneCallbacks() {
		SmartFoxManager.Log ("RegisterScript: unregistering");
		// Fetches the current connection again, so the listeners are removed from the connection
		// SmartFoxManager holds now.
		smartFox = SmartFoxManager.Connection;
		if (smartFox!=null)
		{
			smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
		}
		else
		{
			SmartFoxManager.LogError("loginscript smartfox was null");
		}
	}
	/// <summary>
	/// Registers this script for Smartfox callbacks
	/// </summary>
	private void RegisterSFSSceneCallbacks() {
		SmartFoxManager.Log ("RegisterScript: registering");

		// Must follow UnregisterSFSSceneCallbacks, as in connectMe, so each event reaches these
		// handlers once.
		smartFox = SmartFoxManager.Connection;
		if (smartFox!=null)
		{
			smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		}
		else
		{
			SmartFoxManager.LogError("loginscript smartfox was null");
		}
	}
	/// <summary>
	/// Detaches from the shared connection so that events do not reach a destroyed object.
	/// </summary>
	public void OnDestroy() {
		UnregisterSFSSceneCallbacks();
	}
}
