/*
 * Runs the email login screen: it checks the typed email and password, starts a SmartFox
 * connection through SmartFoxManager, and reacts to the connection and login events by showing an
 * alert, moving to another panel or setting flags on MainMenu. While an alert or wait text is set,
 * the EZGUI controls under parentAll are hidden and OnGUI draws a box in their place. connectMe
 * registers this script's SmartFox listeners and schedules CheckPing 90 seconds later; each later
 * result (login, login error, connection failure or loss, logout) cancels that check and sets
 * ignorePing. On TV builds, text fields and buttons are stepped through with the next, prev and
 * select inputs, using tabIndex into buttons.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using System.Globalization;
using System.Text.RegularExpressions;

public class LoginScript : MonoBehaviour
{
	/// <summary>
	/// Raw tab position; the tabIndex property always stores it already wrapped into the range of
	/// buttons.
	/// </summary>
	private int _tabIndexValue = 0;
	public AutoSpriteControlBase[] buttons;
	
	/// <summary>
	/// Wraps on both get and set, so the value stays a valid index into buttons even if the array
	/// length changes; buttons must not be empty, since mod divides by its length.
	/// </summary>
	private int tabIndex
	{	
		get { return mod (_tabIndexValue, buttons.Length); }
		set { _tabIndexValue = mod (value, buttons.Length); }
	}
	
	/// <summary>
	/// Modulo that never returns a negative result, unlike C#'s %; for x = -1 and m = 5, r is -1
	/// and the result is 4, so stepping back from the first control lands on the last.
	/// </summary>
	private int mod (int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}
	
	public UIPanelManager panel;
	
	/// <summary>
	/// Setting a non-null text hides parentAll so OnGUI can draw the wait box alone; setting null
	/// shows the controls again.
	/// </summary>
	private string waitMessage
	{
		set{wait = value;if(value != null){parentAll.SetActive(false);}else{parentAll.SetActive(true);}}
		get{return wait;}
	}
	
	/// <summary>
	/// Setting a non-null alert also clears any wait text, so OnGUI, which checks the alert first,
	/// shows only the alert box.
	/// </summary>
	private string showAlert
	{
		set{alert = value;if(value != null){waitMessage = null;parentAll.SetActive(false);}else{parentAll.SetActive(true);}}
		get{return alert;}
	}
	
	/// <summary>
	/// Scales an x or width from a 480-wide layout to 1024; 90 becomes 192 and 300 becomes 640.
	/// </summary>
	private float CalcWidth(float width)
	{
		return (((width)/480.0f)*1024.0f);
	}
	
	/// <summary>
	/// Scales a y or height from a 320-high layout to 768; 50 becomes 120 and 240 becomes 576.
	/// </summary>
	private float CalcHeight(float height)
	{
		return (((height)/320.0f)*768.0f);
	}
	
	public UIButton loginBt;
	public UIButton backBt;
	public UIButton forgotBt;
	public GameObject rememberTxt;
	public GameObject rememberCb;
	public GUISkin myskin;
	private string email;
	private string wait;
	private string alert;
	private bool invalid;
	private bool ignorePing;
	private SmartFox smartFox;
	public GameObject parentAll;
	public MainMenu mainMenu;
	public UIStateToggleBtn rememberPassword;
	public UITextField emailTxt;
	public UITextField passwordTxt;
	
	public void OnEnable()
	{
		// Clears both mode flags each time the screen opens; ForgotBt sets forgotPassword again
		// just before it connects.
		SmartFoxManager.registering = false;
		SmartFoxManager.forgotPassword = false;
		parentAll.SetActive(true);
		
		// Toggle state 0 stands for saving the password; OnLogin reads StateNum == 0 back into
		// savePassword.
		rememberPassword.SetToggleState(SmartFoxManager.Instance.savePassword==true?0:1);
		emailTxt.Text = SmartFoxManager.Instance.email;
		email = SmartFoxManager.Instance.email;
		if(SmartFoxManager.Instance.savePassword)
		{
			passwordTxt.Text = SmartFoxManager.Instance.password;
		}
		else
		{
			passwordTxt.Text = string.Empty;
		}
		// Only TV builds use the custom keyboard and the focus and commit delegates; the tab order
		// starts on the first entry of buttons.
		if(SmartFoxManager.isTV)
		{
			emailTxt.customKeyboard = true;
			passwordTxt.customKeyboard = true;
			emailTxt.AddFocusDelegate( new UITextField.FocusDelegate( focusDelegate ) );
			passwordTxt.AddFocusDelegate( new UITextField.FocusDelegate( focusDelegate ) );
			emailTxt.AddCommitDelegate(new EZKeyboardCommitDelegate(commitDelegateEmail));
			passwordTxt.AddCommitDelegate (new EZKeyboardCommitDelegate (commitDelegatePassword));
			tabIndex = 0;
		   	SelectButton();
		}
		
	}
	
	/// <summary>
	/// Runs when the email field commits its text: on TV it turns the custom keyboard back on,
	/// moves to the next control and selects it one second later.
	/// </summary>
	public void commitDelegateEmail(IKeyFocusable control)
	{
		SmartFoxManager.LogError("commit delegate email");
		if(control == emailTxt)
		{
			if(SmartFoxManager.isTV)
			{
				((UITextField) control).customKeyboard = true;
			}
			tabIndex++;
			Invoke("SelectButton",1);
		}
	}
	
	/// <summary>
	/// Same as commitDelegateEmail but for the password field; on TV buttons are chosen by tab
	/// order only.
	/// </summary>
	public void commitDelegatePassword(IKeyFocusable control)
	{
		SmartFoxManager.LogError("commit delegate password");
		if(control == passwordTxt)
		{
			if(SmartFoxManager.isTV)
			{
				((UITextField) control).customKeyboard = true;
			}
			tabIndex++;
			Invoke("SelectButton",1);
		}
	}
	
	/// <summary>
	/// Gives every UIButton in buttons the FOCUS state if it is the current tab entry and NORMAL
	/// otherwise; the current entry gets focus, a text field through the keyboard coroutine and
	/// anything else through UIManager.
	/// </summary>
	public void SelectButton()
	{
		foreach(AutoSpriteControlBase button in buttons)
	    {
			if(button is UIButton)
			{
	        	((UIButton)button).SetControlState((buttons[tabIndex] == button)?UIButton.CONTROL_STATE.FOCUS:UIButton.CONTROL_STATE.NORMAL);
			}
			if(buttons[tabIndex] == button)
			{
				if(buttons[tabIndex] is UITextField)
				{
					focusDelegate((UITextField) buttons[tabIndex]);
				}
				else
				{
					UIManager.instance.FocusObject = buttons[tabIndex];
				}
			}
	    }
   }
	   		
	
	/// <summary>
	/// Removes the commit delegates on every platform and the focus delegates only on TV, matching
	/// where OnEnable added them.
	/// </summary>
	public void OnDisable()
	{
		emailTxt.RemoveCommitDelegate(new EZKeyboardCommitDelegate(commitDelegateEmail));
		passwordTxt.RemoveCommitDelegate (new EZKeyboardCommitDelegate (commitDelegatePassword));
		if(SmartFoxManager.isTV)
		{
			emailTxt.RemoveFocusDelegate(new UITextField.FocusDelegate( focusDelegate ));
			passwordTxt.RemoveFocusDelegate (new UITextField.FocusDelegate (focusDelegate));
		}
	}
	
	public void focusDelegate( UITextField field )
	{
		StartCoroutine( Displaykeyboard(field) );
	}
	
	/// <summary>
	/// Checks every half second and waits until no key is held, then turns off the field's custom
	/// keyboard and its resetUponLoading, and gives it UI focus.
	/// </summary>
	IEnumerator Displaykeyboard(UITextField field)
	{
		while(Input.anyKey)
		{
			yield return new WaitForSeconds(0.5f);
		}
		field.customKeyboard = false;
		field.resetUponLoading = false;
		UIManager.instance.FocusObject = field;
	}
	
	/// <summary>
	/// Draws one of three states in priority order: the alert box with an OK button, the wait box,
	/// or, when neither text is set, keyboard and pad navigation of the form.
	/// </summary>
	public void OnGUI() 
	{
		if(!string.IsNullOrEmpty(showAlert))
		{
			SmartFoxManager.Instance.BeginGUI();
			GUI.skin = myskin;
			GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(240)), "\n"+showAlert);
			mainMenu.loading.active = false;
			// The select input and a click on the button both close the alert; outside the
			// multiplayer flow the main menu background and the "Menu" panel come back.
			if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(210), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Ok")))
			{
				showAlert = null;
				if(!mainMenu.showMultiplayer)
				{
					mainMenu.mainMenuBg.active = true;
					panel.BringIn("Menu");
				}
			}
			SmartFoxManager.Instance.EndGUI();
		}
		else if(!string.IsNullOrEmpty(waitMessage))
		{
			SmartFoxManager.Instance.BeginGUI();
			GUI.skin = myskin;
			// While waiting, the back input is passed to InputManager.QuitPressed instead of
			// leaving the screen.
			if (InputManager.IsOnGUIBackPressed())
			{
				InputManager.QuitPressed();
			}
			GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), "\n"+waitMessage);
			
			SmartFoxManager.Instance.EndGUI();
		}
		else
		{
			if (InputManager.IsOnGUIBackPressed())
			{
				BackBt();
			}
			// Navigation runs only when neither text field is being edited and the form is
			// visible.
			if(!emailTxt.HasFocus() && !passwordTxt.HasFocus() && parentAll.activeSelf)
			{
				// Next advances only from a button or toggle; from a text field the commit
				// delegates advance instead.
				if(InputManager.nextPressed() && (buttons[tabIndex] is UIButton || buttons[tabIndex] is UIStateToggleBtn) )
				{
					tabIndex++;
					SelectButton();
				}
				else if (InputManager.prevPressed())
				{
					tabIndex--;
					SelectButton();
				}
				else if( InputManager.selectOnGUIPressed())
				{
					// Select builds a tap pointer event and sends it to the current control, so it
					// reacts as if touched.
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
	/// Checks run in order (email format, a non-empty password, no "%" in the email) and the first
	/// that fails sets the alert; only then does it connect. connectMe returns null on success,
	/// which shows the "Logging" wait text until a login event arrives.
	/// </summary>
	public void LoginBt()
    {
		GameManager.Instance().PlayClick();
		
		email = emailTxt.Text.Trim();
		if(!IsValidEmail(email))
		{
			showAlert = LanguageScript.Instance.getLanguage("EnterValidEmail");
		}
		else if(string.IsNullOrEmpty(passwordTxt.Text.Trim()))
		{
			showAlert = LanguageScript.Instance.getLanguage("EnterValidPassword");
		}
		else if( email.IndexOf("%") > -1 ) {
			showAlert = LanguageScript.Instance.getLanguage("InvalidChars");
		}
		else if(connectMe() == null)
		{
			SmartFoxManager.Log("Loginscript connectme passed");
			waitMessage = LanguageScript.Instance.getLanguage("Logging");
		}
		else
		{
			SmartFoxManager.LogError("Loginscript connectme failed");
			showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
			// On a failed connect the stored "serverip" preference is removed and the preferences
			// are written at once.
			if(PlayerPrefs.HasKey("serverip"))
			{
				PlayerPrefs.DeleteKey("serverip");
			}
			PlayerPrefs.Save();
		}
    }
	
	/// <summary>
	/// Uses the same checks as LoginBt but no password; forgotPassword is set before connecting so
	/// SmartFoxManager can read it during the request.
	/// </summary>
	public void ForgotBt()
    {
		GameManager.Instance().PlayClick();
		
		email = emailTxt.Text.Trim();
		if(!IsValidEmail(email))
		{
			showAlert = LanguageScript.Instance.getLanguage("EnterValidEmail");
		}
		else if(email.IndexOf("@") == -1)
		{
			showAlert = LanguageScript.Instance.getLanguage("EnterValidEmail");
		}
		else if( email.IndexOf("%") > -1 ) {
			showAlert = LanguageScript.Instance.getLanguage("InvalidChars");
		}
		else
		{
			SmartFoxManager.forgotPassword = true;
			
			if(connectMe() == null)
			{
				waitMessage = LanguageScript.Instance.getLanguage("SendingRequest");
			}
			else
			{
				showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
				if(PlayerPrefs.HasKey("serverip"))
				{
					PlayerPrefs.DeleteKey("serverip");
				}
				PlayerPrefs.Save();
			}
		}
    }

    public void BackBt()
    {
		GameManager.Instance().PlayClick();
        panel.BringIn("About");
		mainMenu.loginWithEmailAccount = false;
    }
	
	public bool IsValidEmail(string strIn)
    {
        // Return true if strIn is in valid e-mail format.
		invalid = false;
        if(string.IsNullOrEmpty(strIn))
		{
			return false;
		}		
		// Use IdnMapping class to convert Unicode domain names.
        strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,RegexOptions.None);
        if (invalid)
            return false;
		
		// Return true if strIn is in valid e-mail format.
        return Regex.IsMatch(strIn,@"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",RegexOptions.IgnoreCase);
    }
	
	/// <summary>
	/// Match evaluator for IsValidEmail: group 1 is the "@" and group 2 the rest of the string; a
	/// domain IdnMapping rejects sets invalid and is returned unchanged.
	/// </summary>
	private string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        string domainName = match.Groups[2].Value;
        try {
            domainName = idn.GetAscii(domainName);
        }
        catch (System.ArgumentException) {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
	
	/// <summary>
	/// Runs 90 seconds after connectMe unless a result set ignorePing or cancelled it; if no team
	/// has been set on mainMenu yet, it drops the connection and shows the connect error, unless an
	/// alert is already showing.
	/// </summary>
	public void CheckPing()
	{
		SmartFoxManager.Log("checking ping");
		if(ignorePing)
			return;
		
		if(mainMenu.team == null)
		{
			SmartFoxManager.Log("game hasn't began yet!, disconnecting. Smartfox:" + smartFox);
			if(smartFox != null)
			{
				smartFox.Disconnect();
				if(string.IsNullOrEmpty(showAlert))
				{
					UnregisterSFSSceneCallbacks();
			        showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
					if(PlayerPrefs.HasKey("serverip"))
					{
						PlayerPrefs.DeleteKey("serverip");
					}
					PlayerPrefs.Save();
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the login state on mainMenu and here, schedules the 90-second CheckPing, and copies
	/// the trimmed email and password into SmartFoxManager before it connects; this login always
	/// uses fbId "0".
	/// </summary>
	public string connectMe()
	{
		SmartFoxManager.Log("LoginScript.cs ConnectMe()");
		
		mainMenu.team = null;
		mainMenu.chooseAirplane = false;
		mainMenu.ignorePing = false;
		ignorePing = false;
		Invoke("CheckPing",90);
		SmartFoxManager.Instance.fbId = "0";
		SmartFoxManager.Instance.email = email.Trim();
		SmartFoxManager.Instance.password = passwordTxt.Text.Trim();
		
		string result = SmartFoxManager.Instance.connectMe();
		// A null result means the connection started, so the listeners are removed first and added
		// again, which keeps each handler registered once.
		if(result == null)
		{
			UnregisterSFSSceneCallbacks();
        	RegisterSFSSceneCallbacks();
		}
		return result;
	}
	
	/// <summary>
	/// On success it only caches the connection; on failure it shows the connect error, removes the
	/// listeners, stops the ping check, disconnects and clears the stored "serverip".
	/// </summary>
	public void OnConnection(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];
        string error = null;
        if (evt.Params.Contains("errorMessage"))
            error = (string)evt.Params["errorMessage"];


        SmartFoxManager.Log("LoginScript.cs: On Connection callback got success: " + success +	" (error : <" + error + ">)");
		
        if (success)
        {
			SmartFoxManager.Log("LoginScript Connected: Removing errors from screen");
			smartFox = SmartFoxManager.Connection;
        }
        else
        {
			showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
	       	
			UnregisterSFSSceneCallbacks();
			
			ignorePing =true;
			CancelInvoke("CheckPing");
			smartFox.Disconnect();
			
			SmartFoxManager.Log("Main Menu Connection Error: " + error);
		    
			if(PlayerPrefs.HasKey("serverip"))
			{
				PlayerPrefs.DeleteKey("serverip");
			}
			PlayerPrefs.Save();
        }
    }
	
	
	/// <summary>
	/// Keeps an alert that is already showing rather than replacing it with the generic connect
	/// error.
	/// </summary>
	void OnConnectionLost(BaseEvent evt)
    {
		SmartFoxManager.Log("LoginScript: Connection lost / no connection to server");
        CancelInvoke("CheckPing");
		ignorePing = true;
		if(string.IsNullOrEmpty(showAlert))
		{
        	showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
		}
		UnregisterSFSSceneCallbacks();
    }
	
	public void RestorePurchases()
	{
		//show request to restore purchases
		SmartFoxManager.Instance.RestorePurchases();
	}
	
	/// <summary>
	/// The login counts as successful when the event has no "success" parameter or it is true; then
	/// the login and account-creation flags on mainMenu are cleared, mainMenu starts listening to
	/// events, the remember-password choice is saved and the "About" panel opens.
	/// </summary>
	public void OnLogin(BaseEvent evt)
    {
		SmartFoxManager.registering = false;
        bool success = !evt.Params.Contains("success");
        if(success || ((bool)evt.Params["success"] == true))
        {
			SmartFoxManager.Log("Login Script Logged in.");
			//hides all the objects
			
			mainMenu.createWithEmailAccount = false; //hides the register object with email
			mainMenu.loginWithEmailAccount = false; // hides the page login object with email
			mainMenu.askUsernameWithFacebook = false; //hides the username taken object used for facebook 
			mainMenu.loginAccount = false; // hides the page login object with facebook
			mainMenu.loginWithFacebook = false; 
			mainMenu.createAccountWithFacebook = false; // hides the username taken object used for facebook 
			mainMenu.createAccount = false; // hides the register object with facebook.
			mainMenu.email = SmartFoxManager.Instance.email;
			mainMenu.beginListeningToEvents();
			mainMenu.showMultiplayer = false;
			mainMenu.loginWithEmailAccount = false;
			SmartFoxManager.Instance.savePassword = rememberPassword.StateNum == 0;
			waitMessage = null;
            panel.BringIn("About");
        }
        else
        {



            // Any other result is handled by the error code in errorMessage; after every branch
            // the ping check stops, the connection is dropped and the preferences are saved.
            string errorMessage = (string)evt.Params["errorMessage"];
            if (errorMessage == "NF") 
            {
                waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("AccountNotFound");
				
				mainMenu.createWithEmailAccount = false; //hides the register object with email
				mainMenu.loginWithFacebook = false; //hides the username taken object used for facebook 
				mainMenu.loginAccount = false; // hides the page login object with facebook
            }
			else if(errorMessage != null && errorMessage.StartsWith("SERVER"))
			{
				// Expects "SERVER" followed by a space and an address; the second token becomes
				// the connection address for the next attempt.
				string[] serverIp = errorMessage.Split(' ');
				SmartFoxManager.Instance.ConnectionIP = serverIp[1];
				waitMessage = null;
			}
			else if (errorMessage == "FULL") 
            {
                waitMessage = null;
				showAlert = null;
                
				panel.BringIn("PurchaseSubscription");
            }
			else if (errorMessage == "ACTIVATE") 
            {
                waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("We've sent you an email");
				
				mainMenu.createWithEmailAccount = false; //hides the register object with email
				mainMenu.loginWithFacebook = false; //hides the username taken object used for facebook 
				mainMenu.loginAccount = false; // hides the page login object with facebook
            }
			else if (errorMessage == "PR") 
            {
                waitMessage = null;
				showAlert = LanguageScript.Instance.getLanguage("PasswordSent");
				
				mainMenu.createWithEmailAccount = false; //hides the register object with email
            	mainMenu.loginWithEmailAccount = true; // shows the page login object with email
            }
			else if (errorMessage == "FUP") 
            {
			   mainMenu.forceUpgrade = true;
				panel.BringIn("About");
            }
			else if (errorMessage == "REG") 
            {
				//upgrade
				mainMenu.upgradeRequest = true;
				SmartFoxManager.Instance.setTrialMode(false, null);
				if(SmartFoxManager.amazon)
				{
				    // On Amazon builds the preference holds the next day's date as yyyy-MM-dd;
				    // elsewhere it holds "yes".
				    PlayerPrefs.SetString("dogfightregistration", System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
				}
				else
				{
				    PlayerPrefs.SetString("dogfightregistration", "yes");
				}
            }
			else if (errorMessage == "RESTORE") 
            {
				SmartFoxManager.Instance.InitPurchases();
				// Purchases are initialised first and the restore request follows 10 seconds
				// later.
				Invoke("RestorePurchases", 10.0f);
            }
			else if (errorMessage == "UP") 
			{
				SmartFoxManager.Log("up called");
				//upgrade
				mainMenu.upgradeRequest = true;
				panel.BringIn("About");
			}
			else if (errorMessage == "TRIAL") 
			{
				SmartFoxManager.Log("trial called");
                mainMenu.trialRanOut = true;
                SmartFoxManager.Instance.setTrialMode(true, null);
                PlayerPrefs.SetString("dogfightregistration", "no");
			}
			else
			{
            	// Unknown codes are shown to the player as they are.
            	waitMessage = null;
                showAlert = errorMessage;
			}
			CancelInvoke("CheckPing");
			ignorePing = true;
            SmartFoxManager.Log(errorMessage);
            smartFox.Disconnect();
			
			PlayerPrefs.Save();
        }
    }
	
	/// <summary>
	/// Handles the same codes as the failure path of OnLogin but does not disconnect; here the
	/// SERVER code also shows the connect error, and an unknown message that contains "banned" gets
	/// " 5 minutes" appended.
	/// </summary>
	public void OnLoginError(BaseEvent evt)
	{
		string errorMessage = (string)evt.Params["errorMessage"];
		SmartFoxManager.LogError("error here:" + errorMessage);
		if (errorMessage == "NF") 
        {
            waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("AccountNotFound");
			
			mainMenu.createWithEmailAccount = false; //hides the register object with email
			mainMenu.loginWithFacebook = false; //hides the username taken object used for facebook 
			mainMenu.loginAccount = false; // hides the page login object with facebook
        }
		else if (errorMessage == "ACTIVATE") 
        {
            waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("We've sent you an email");
			
			mainMenu.createWithEmailAccount = false; //hides the register object with email
			mainMenu.loginWithFacebook = false; //hides the username taken object used for facebook 
			mainMenu.loginAccount = false; // hides the page login object with facebook
        }
		else if (errorMessage == "PR") 
        {
            waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("PasswordSent");
			
			mainMenu.createWithEmailAccount = false; //hides the register object with email
        	mainMenu.loginWithEmailAccount = true; // shows the page login object with email
        }
		else if(errorMessage != null && errorMessage.StartsWith("SERVER"))
		{
			// The second space-separated token becomes the address for the next connection.
			string[] serverIp = errorMessage.Split(' ');
			SmartFoxManager.Instance.ConnectionIP = serverIp[1];
			waitMessage = null;
			showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
		}
		else if (errorMessage == "FUP") 
        {
			mainMenu.forceUpgrade = true;
			panel.BringIn("About");
        }
		else if (errorMessage == "REG") 
        {
			//upgrade
			mainMenu.upgradeRequest = true;
			SmartFoxManager.Instance.setTrialMode(false, null);
			if(SmartFoxManager.amazon)
			{
			    PlayerPrefs.SetString("dogfightregistration", System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
			}
			else
			{
			    PlayerPrefs.SetString("dogfightregistration", "yes");
			}
        }
		else if (errorMessage == "RESTORE") 
        {
			SmartFoxManager.Instance.InitPurchases();
			Invoke("RestorePurchases", 10.0f);
        }
		else if (errorMessage == "UP") 
		{
			SmartFoxManager.Log("up called");
			//upgrade
			mainMenu.upgradeRequest = true;
			
			panel.BringIn("About");
		}
		else if (errorMessage == "FULL") 
        {
            waitMessage = null;
			showAlert = null;
            
			panel.BringIn("PurchaseSubscription");
        }
		else if (errorMessage == "TRIAL") 
		{
			SmartFoxManager.Log("trial called");
            mainMenu.trialRanOut = true;
            SmartFoxManager.Instance.setTrialMode(true, null);
            PlayerPrefs.SetString("dogfightregistration", "no");
		}
		else
		{
        	waitMessage = null;
            showAlert = errorMessage;
			if(showAlert!=null && showAlert.Contains("banned"))
			{
				showAlert = showAlert + " 5 minutes";
			}
		}
		SmartFoxManager.Log("Main Menu Login failed: " + errorMessage);
		CancelInvoke("CheckPing");
		ignorePing = true;
    	PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A logout removes the listeners and stops the pending ping check.
	/// </summary>
	void OnLogout(BaseEvent evt)
    {
		SmartFoxManager.Log("Log out");
	       UnregisterSFSSceneCallbacks();
		
		CancelInvoke("CheckPing");
		ignorePing = true;
    }
	
	/// <summary>
	/// Reads SmartFoxManager.Connection again each time, so the cached smartFox follows the
	/// manager's current connection, and logs instead when there is none.
	/// </summary>
	private void UnregisterSFSSceneCallbacks()
    {
		SmartFoxManager.Log("LoginScript: unregistering");
		
		smartFox = SmartFoxManager.Connection;
		if(smartFox != null)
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
	/// Adds the five handlers that RegisterSFSSceneCallbacks and UnregisterSFSSceneCallbacks always
	/// manage as one set; connectMe removes them first so none is added twice.
	/// </summary>
	private void RegisterSFSSceneCallbacks()
    {
		SmartFoxManager.Log("LoginScript: registering");
		
		smartFox = SmartFoxManager.Connection;
		if(smartFox != null)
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
	
	public void OnDestroy()
	{
		//this removes the smartfoxclient listeners.
		UnregisterSFSSceneCallbacks();
	}
}
