/*
 * Runs the main menu scene. At start it picks the first panel to show, then handles the menu
 * buttons and draws immediate-mode overlays in OnGUI: the license text, upgrade prompts, wait and
 * alert boxes, the about box and the multiplayer account choices. It also reacts to SmartFox
 * server events. The string fields waitMessage and showAlert and a set of boolean flags are shared
 * state: button handlers, web coroutines and server listeners set them, and OnGUI reads them every
 * frame to pick one overlay. A multiplayer attempt goes through connectMe, which starts a
 * 90-second CheckPing timer and attaches the server listeners. A team extension response then
 * clears the wait and loads airplane selection, while a login error, a lost connection or the
 * timer ends the attempt with an alert. FixedUpdate pumps the SmartFox event queue, so every
 * listener here runs inside FixedUpdate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
public class MainMenu : MonoBehaviour {
	public GameObject recordBt;
	public GameObject pauseBt;
	/// <summary>
	/// Backing store for the keyboard or gamepad focus index. It is always read and written through
	/// tabIndex, which wraps it into 0..maxTabIndex-1.
	/// </summary>
	private int tabIndexValue=0;
	public GameManager gameManager;
	public GUISkin myskin;
	public GUISkin bakskin;
	public GameObject mainMenuBg;
	public bool displayBillingError;
	public bool ignoreErrors;
	/// <summary>
	/// Number of focusable buttons on the overlay being drawn. Each OnGUI branch sets it before
	/// moving focus, and it must stay above zero because mod divides by it.
	/// </summary>
	private int maxTabIndex=1;
	public LanguageScript mainMenuLanguage;
	private bool hideButton=true;
	public UIButton multiplayerButton;
	public UIButton playButton;
	public GameObject rotationCamera;
	private bool checkTimeOut = false;
	private bool skipTimeOut =false;
	public UIPanelManager panel;
	public GUIText loading;
	public GameObject panelGO;
	/// <summary>
	/// Cached SmartFox connection. FixedUpdate adopts it once the manager reports a live connection
	/// and pumps its events each step. Register/Unregister overwrite it with
	/// SmartFoxManager.Connection, and OnConnectionLost sets it to null, which stops pumping until
	/// a new connection is cached.
	/// </summary>
	public SmartFox smartFox = null;
	public GameObject settingsMenu;
	public bool upgradeRequest;
	public bool forceUpgrade;
	public bool trialRanOut;
	private bool showAbout;
	private bool showDisclaimer;
	public bool showMultiplayer;
	public bool createWithEmailAccount;
	public bool loginWithEmailAccount;
	public bool loginWithFacebook;
	public bool createAccountWithFacebook;
	public bool askUsernameWithFacebook;
	public bool loginAccount;
	public bool createAccount;
	private bool showGraphics;
	private bool showSounds;
	public bool chooseAirplane;
	/// <summary>
	/// A non-empty waitMessage shows a box with no buttons, and a non-empty showAlert shows a box
	/// with an Ok button. team stays null until the server's team response arrives, and CheckPing
	/// treats a null team as a stalled connection attempt.
	/// </summary>
	public string showAlert,waitMessage,team;
	public AudioSource audioSource;
	static Task dt = null;
	static Task du = null;
	/// <summary>
	/// While true, OnGUI returns before drawing anything. OnApplicationPause and OnApplicationQuit
	/// set it, and OnEnable clears it.
	/// </summary>
	private bool paused = false;
	private string repassword = string.Empty;
	public string email = string.Empty;
	private bool savePassword=false;
	/// <summary>
	/// A static initializer runs once when the class is first used, so the URL keeps whatever
	/// parentUrl held at that moment.
	/// </summary>
	private static string challengeURL =	SmartFoxManager.parentUrl+"/management/challenges/challengeone.php";
	/// <summary>
	/// Shared by the license and about scroll views. Update adds scroll input to it, and it is
	/// reset to zero when the about box opens or the license is accepted.
	/// </summary>
	private Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Set by UpgradeButton. In trial mode, on stores other than Amazon and Ouya, it makes OnGUI
	/// show the upgrade warning until Buy or Cancel clears it.
	/// </summary>
	private bool upgradeButtonPressed=false;
	/// <summary>
	/// Holds the skin's unfocused button background between the per-button highlight steps in
	/// OnGUI, so each button can be put back to plain after a focused one.
	/// </summary>
	private Texture2D prev;
        /// <summary>
        /// Both the getter and the setter wrap, so tabIndex++ on the last button moves focus to 0
        /// and tabIndex-- on 0 moves it to the last. Example with maxTabIndex 3: index 2 plus 1
        /// gives 3 mod 3, which is 0.
        /// </summary>
        private int tabIndex {
		get {
			return mod(tabIndexValue, maxTabIndex);
		}
		set {
			tabIndexValue = mod(value, maxTabIndex);
		}
	}

	/// <summary>
	/// In C#, % keeps the sign of the dividend, so -1 % 3 is -1; adding m turns it into 2. This
	/// gives a true modulo for negative focus moves. If m is 0, this throws DivideByZeroException.
	/// </summary>
	int mod(int x, int m)
	{
		int r = x%m;
		return r<0 ? r+m : r;
	}
	
	/// <summary>
	/// These three shortcuts read through the GameManager singleton on every access instead of
	/// caching, so they always reflect its current objects.
	/// </summary>
	public MissionManager missionManager { get { return GameManager.Instance().mmanager; } }
	GameObject missionIntro { get { return missionManager.missionIntro; } }
	Camera introCamera { get { return GameManager.Instance().introCamera; } }

	/// <summary>
	/// Only starts the store when the manager says a purchase check is needed. The restore is
	/// delayed so it runs ten seconds after InitPurchases rather than in the same frame.
	/// </summary>
	private void checkRegistered()
	{
		SmartFoxManager.Log ("entering checkRegistered");
		if(SmartFoxManager.Instance.RequirePurchaseRequest())
		{
			SmartFoxManager.Log ("Checking if app is registered");
			SmartFoxManager.Instance.InitPurchases();
			// Invoke finds the method by its name string, so renaming RestorePurchases would make
			// this call do nothing at run time, with no compile error.
			Invoke ("RestorePurchases",10.0f);
		}
	}

	public void RestorePurchases()
	{
		SmartFoxManager.Instance.RestorePurchases ();
	}

	public bool ignorePing;
	/// <summary>
	/// Posts the player's Facebook id and full name with a fixed operation and challenge number to
	/// challengeURL. The registerChallenge pref is set only when the request succeeds, so a failed
	/// post is retried the next time Start runs.
	/// </summary>
	IEnumerator registerChallenge() {
		WWWForm form = new WWWForm();
		
		form.AddField( "fbid", SmartFoxManager.Instance.fbId );
		form.AddField( "fullname", SmartFoxManager.Instance.fullName );
		form.AddField( "operation", "update" );
		form.AddField( "challenge", "2" );
		
		// The using block disposes the WWW request after the response or error has been read.
		using ( WWW w = new WWW(challengeURL, form)){
			yield return w;
			if (string.IsNullOrEmpty(w.error)){
				PlayerPrefs.SetInt("registerChallenge",1);
				PlayerPrefs.Save();
			}else
				SmartFoxManager.LogError("error url request:"+w.error);
		}
	}
	/// <summary>
	/// Registers this menu with GameManager and borrows the mission manager's loading text. It then
	/// posts the challenge registration once for Facebook users, checks purchases, schedules music
	/// one second later, and chooses the first panel.
	/// </summary>
	void Start () {
		SmartFoxManager.Log("mainmenu start");
		GameManager.Instance().mainMenu = this;
		loading = missionManager.loadingText;
		useGUILayout = false;
		email = SmartFoxManager.Instance.email;

		// An fbId of "0" is used throughout this class to mean that no Facebook account is linked.
		if (SmartFoxManager.Instance.fbId!="0" && !PlayerPrefs.HasKey("registerChallenge"))
			StartCoroutine(registerChallenge());

		checkRegistered();
		hideButton = false;
		Invoke("PlayMusic",1.0f);
		// askDisclaimer is true unless the stored value is 4. The branch below immediately stores
		// 4 and clears the flag again, so the license overlay is never raised from here. Example
		// on a first run: GetInt returns 0, so askDisclaimer is true, 4 is stored, and
		// LanguageScreen opens if Language1 has not been saved.
		SmartFoxManager.askDisclaimer = PlayerPrefs.GetInt("disclaimer",0) == 4  ? false : true;
		if (SmartFoxManager.askDisclaimer)
		{
			PlayerPrefs.SetInt("disclaimer",4);
			SmartFoxManager.askDisclaimer = false;
			showDisclaimer = false;
			scrollPosition = Vector2.zero;
			if (!PlayerPrefs.HasKey ("Language1"))
			{
				panel.BringIn ("LanguageScreen");
			}
			else
				if (SmartFoxManager.Instance.askForSettings)
					panel.BringIn ("Controls");
			else
				panel.BringIn ("Menu");
		}
		else
			if (SmartFoxManager.Instance.askForSettings)
				panel.BringIn ("Controls");
		else
			if (!PlayerPrefs.HasKey ("Language1"))
		{
			// Reached when the disclaimer was stored before, no settings prompt is pending and no
			// language has been chosen yet.
			SmartFoxManager.Log("sin idioma");
			panel.BringIn ("LanguageScreen");
		}
		else
		{
			SmartFoxManager.Log("tengo idioma"+PlayerPrefs.GetString ("Language1"));
			panel.BringIn ("Menu");
		}	
		CheckEveryplayButtons();
	}

	void CheckEveryplayButtons(){
	}

	public void shareVideo()
	{
	}

	public void showReplays()
	{
		InputManager.OpenURL("https://everyplay.com/dogfight/videos");
	}

	public void recordVideo()
	{
	}
	
	public void pauseVideo()
	{
	}

	/// <summary>
	/// Clears any wait box and drops the server connection before showing the menu with the
	/// invite-or-purchase panel.
	/// </summary>
	public void UnlockLevelOne()
	{
		waitMessage=null;
		SmartFoxManager.Log("unlock level pressed");
		if (SmartFoxManager.IsConnected())
		{
			// The listeners are removed before disconnecting, so the disconnect does not reach
			// OnConnectionLost and raise the ErrorConnecting alert.
			UnregisterSFSSceneCallbacks();
			SmartFoxManager.Instance.Disconnect();
		}
		Display ();
		panel.BringIn("InviteOrPurchase");
	}

	/// <summary>
	/// Records the pause state so OnGUI stops drawing. In trial mode, going to the background also
	/// removes the ad banner.
	/// </summary>
	IEnumerator OnApplicationPause(bool paused)
	{
		this.paused=paused;
		if(paused && SmartFoxManager.trialMode)
		{
			AdMobMyAndroidAdapter.Instance().destroyBanner();
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Marks the menu as paused so nothing more is drawn during shutdown, and removes the ad banner
	/// in trial mode.
	/// </summary>
	public void OnApplicationQuit()
	{
		paused=true;
		if(SmartFoxManager.trialMode)
		{
			AdMobMyAndroidAdapter.Instance().destroyBanner();
		}
	}

	/// <summary>
	/// Posts the login fields to the server and builds the alert text from a fixed heading plus any
	/// text the server returns. It then attaches both alert handlers and shows a native Yes/No
	/// alert. On a request error it only logs, so no alert appears and no handler is attached.
	/// </summary>
	IEnumerator loadDisplayElite() {
		WWWForm form = new WWWForm ();
		SmartFoxManager.addLoginInfo(form);
		
		using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/dogfightEliteInfo.php",form)){
			yield return serverWWW;
			if (string.IsNullOrEmpty(serverWWW.error)){
				string content = serverWWW.text;
				string todisplay = "Upgrade to Dogfight Elite!\n";
				if(!string.IsNullOrEmpty(content)){
					todisplay+=content;
				}

				// Whichever handler fires first detaches both, so one answered alert leaves no
				// subscription behind.
				EtceteraAndroidManager.alertButtonClickedEvent += dfEliteYes;
				EtceteraAndroidManager.alertCancelledEvent += dfEliteNo;
				EtceteraAndroid.showAlert("Dogfight is discontinued.", todisplay,	LanguageScript.Instance.getLanguage ("Yes"),LanguageScript.Instance.getLanguage ("No"));
			}
			else 
				SmartFoxManager.LogError("Error getting server list:"+serverWWW.error);
		}
	
	}

	public void DisplayElite()
	{
		StartCoroutine(loadDisplayElite());
	}
	/// <summary>
	/// Runs whenever the menu object becomes active, including from Display and RequestRoom. It
	/// resets paused, shows the background, resets the review prompt once per app version, bumps
	/// the dfElite counter and shows the elite prompt every time.
	/// </summary>
	public void OnEnable() {
		paused = false;
		mainMenuBg.active=true;
		useGUILayout = false;

		// The stored version defaults to "1". On any run where it differs from the current version
		// string, the new version is saved and the review prompt is reset, so this happens once
		// per version.
		string reviewVer = PlayerPrefs.GetString ("hasReviewed", "1");
		if (reviewVer != SmartFoxManager.versionString) {
			PlayerPrefs.SetString("hasReviewed", SmartFoxManager.versionString);
			PlayerPrefs.Save();
			EtceteraAndroid.resetAskForReview();
		}
		// The counter defaults to 27, so the first enable stores 28.
		int dfTimes = PlayerPrefs.GetInt ("dfElite", 27);
		PlayerPrefs.SetInt ("dfElite", dfTimes+1);
		PlayerPrefs.Save();
		DisplayElite ();
	}

	/// <summary>
	/// The URL is opened through UnityThreadHelper's dispatcher, which runs the action on Unity's
	/// main thread instead of inside the native alert callback.
	/// </summary>
	public void dfEliteYes(string button) {
		EtceteraAndroidManager.alertButtonClickedEvent -= dfEliteYes;
		EtceteraAndroidManager.alertCancelledEvent -= dfEliteNo;
		
		UnityThreadHelper.Dispatcher.Dispatch(()=>{
			InputManager.OpenURL(SmartFoxManager.dogfightEliteUrl);});
	}
	
	/// <summary>
	/// Cancelling the alert follows the same path as a button press: it detaches both handlers and
	/// opens the same URL.
	/// </summary>
	public void dfEliteNo() {
		EtceteraAndroidManager.alertButtonClickedEvent -= dfEliteYes;
		EtceteraAndroidManager.alertCancelledEvent -= dfEliteNo;
		
		UnityThreadHelper.Dispatcher.Dispatch(()=>{
			InputManager.OpenURL(SmartFoxManager.dogfightEliteUrl);});
	}

	/// <summary>
	/// Detaches every server listener so the connection no longer calls into this component after
	/// it is destroyed.
	/// </summary>
	public void OnDestroy(){
		UnregisterSFSSceneCallbacks ();
	}
	
	/// <summary>
	/// Scales a width from a 480-unit design width to 1024 GUI units. For example, CalcWidth(240)
	/// returns 512.
	/// </summary>
	private float CalcWidth(int width)
	{
		return width*1024f/480f;
	}
	/// <summary>
	/// Scales a height from a 320-unit design height to 768 GUI units. For example, CalcHeight(160)
	/// returns 384. The vertical factor (2.4) is larger than the horizontal one (about 2.13).
	/// </summary>
	private float CalcHeight(int height)
	{
		return height*768f/320f;
	}
	
	/// <summary>
	/// Starts single-player play: it enables hangars, plays the click sound, then hides the menu
	/// and loads the mission through ActivateMission.
	/// </summary>
	public void PlayButton()
	{
		hideButton=true;
		SmartFoxManager.hangarsEnabled = true;
		GameManager.Instance().PlayClick();
		ActivateMission();
	}

	public void PlayMusic()
	{
		GameManager.Instance().PlayMusic();
	}

	/// <summary>
	/// Sets showMultiplayer so the next OnGUI frames either draw the account-choice buttons or
	/// connect right away, and also shows the elite prompt.
	/// </summary>
	public void doMultiplayer(){
		showMultiplayer = true;
		DisplayElite();
	}
	/// <summary>
	/// After the click sound, a missing button reference ends the handler. Otherwise it asks for
	/// game-service permission if that was never asked; the alert does not block, so a panel is
	/// still brought in. Unchecked age goes to AgeConfirmation, a known user id goes to
	/// ProfileEnter, and anything else goes to ServersScreen.
	/// </summary>
	public void MultiplayerButton()
	{
		GameManager.Instance().PlayClick();
		if (multiplayerButton==null)
			return;
		
		if(!Achievements.DidWeAskPermission())
		{
			askToJoinGameCenter();
		}
		if (SmartFoxManager.Instance.ageChecked)
		{
			if (SmartFoxManager.Instance.userId!="0")
				panel.BringIn ("ProfileEnter");
			else
				panel.BringIn ("ServersScreen");
		}
		else
			panel.BringIn ("AgeConfirmation");
	}

	/// <summary>
	/// Shows a native Yes/No alert. The two handlers attached here each remove both subscriptions
	/// when they fire.
	/// </summary>
	public void askToJoinFacebook()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertFacebookButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += alertFacebookCancelledEvent;
		
		EtceteraAndroid.showAlert("Facebook", LanguageScript.Instance.getLanguage("LinkFacebook"),
		                          LanguageScript.Instance.getLanguage("Yes"), LanguageScript.Instance.getLanguage("No"));
	}

	/// <summary>
	/// Same pattern as askToJoinFacebook. A Yes starts the game service, while No or cancel marks
	/// it unsupported.
	/// </summary>
	public void askToJoinGameCenter()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertGameCenterButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += alertGameCenterCancelledEvent;

		EtceteraAndroid.showAlert("Game Service", LanguageScript.Instance.getLanguage("GoogleGameServices"),
		                          LanguageScript.Instance.getLanguage("Yes"), LanguageScript.Instance.getLanguage("No"));
	}

	/// <summary>
	/// True when the stored credentials are incomplete (no saved password, or either email empty)
	/// and there is no Facebook id or a username is still being asked for. Example: savePassword
	/// true and both emails set makes the first group false, so the result is false whatever the
	/// Facebook state is.
	/// </summary>
	bool pendingUserRegistration()
	{
		return ((!SmartFoxManager.Instance.savePassword || string.IsNullOrEmpty(SmartFoxManager.Instance.email) || string.IsNullOrEmpty(email)) 
		        &&  (SmartFoxManager.Instance.fbId=="0" || askUsernameWithFacebook));
	}

	/// <summary>
	/// Attaches the result handlers before starting the game service, so a result that arrives
	/// during InitGameCenter is not missed. Both handlers detach themselves.
	/// </summary>
	void loginWithGameCenterMethod()
	{
		Achievements.loginSucceededEvent += gamecenterLoginSucceed;
		Achievements.loginFailedEvent += gamecenterLoginFailed;
		Achievements.IsGameCenterSupported=true;
		Achievements.InitGameCenter();
	}

	void loginWithFacebookMethod(){
	}

	/// <summary>
	/// ProfileEnter is brought in one second after the alert is dismissed. The Invoke is made from
	/// inside the dispatched action, so it runs on Unity's main thread.
	/// </summary>
	public void alertFacebookCancelledEvent()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertFacebookButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertFacebookCancelledEvent;
		UnityThreadHelper.Dispatcher.Dispatch(() => {
			Invoke ("displayProfileEnter",1.0f);
		});
		
	}

	public void displayProfileEnter()
	{
		panel.BringIn ("ProfileEnter");
	}

	/// <summary>
	/// The button label is compared with the localized "Yes". This only matches while the language
	/// lookup returns the same text that was used to build the alert.
	/// </summary>
	public void alertFacebookButtonClicked(string button)
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertFacebookButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertFacebookCancelledEvent;
		UnityThreadHelper.Dispatcher.Dispatch(() => {
			if(button == LanguageScript.Instance.getLanguage("Yes")){
				loginWithFacebookMethod();
			}else
				Invoke ("displayProfileEnter",1.0f);
		});
	}

	

	/// <summary>
	/// Marking the service unsupported makes GameCenterBt ask again the next time it is pressed.
	/// </summary>
	public void alertGameCenterCancelledEvent()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertGameCenterButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertGameCenterCancelledEvent;
		Achievements.IsGameCenterSupported=false;
	}
	
	public void alertGameCenterButtonClicked(string button)
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertGameCenterButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertGameCenterCancelledEvent;
		UnityThreadHelper.Dispatcher.Dispatch(() => {
			if(button == LanguageScript.Instance.getLanguage("Yes")){
				Achievements.IsGameCenterSupported=true;
				Achievements.InitGameCenter();
			}else
				Achievements.IsGameCenterSupported=false;
		});
	}

	/// <summary>
	/// In account-creation mode it asks for a username on FacebookRegisterScreen. Otherwise it asks
	/// the server whether these ids already belong to an account.
	/// </summary>
	public void gamecenterLoginSucceed(string gamecenterId)
	{
		SmartFoxManager.Log("gamecenter succeed!!!: "+gamecenterId);
		Achievements.loginSucceededEvent -= gamecenterLoginSucceed;
		Achievements.loginFailedEvent -= gamecenterLoginFailed;
		UnityThreadHelper.Dispatcher.Dispatch(() => {
			if(createAccountWithFacebook)
			{
				waitMessage=null;
				askUsernameWithFacebook = true;
				panel.BringIn ("FacebookRegisterScreen");
			}else
				StartCoroutine(verifyGameCenterAndFacebookAccount());
		});
	}

	/// <summary>
	/// Clears the wait box so the "Logging" overlay goes away. The login-flow flags are left as
	/// they were.
	/// </summary>
	public void gamecenterLoginFailed(string error)
	{
		SmartFoxManager.Log("gamecenter failed!!!: "+error);
		waitMessage=null;
		Achievements.loginSucceededEvent -= gamecenterLoginSucceed;
		Achievements.loginFailedEvent -= gamecenterLoginFailed;
	}

	public void facebookSucceed(string fbid, string name, string email){
	}

	/// <summary>
	/// Posts the Facebook id, game-service id, email and password. The reply is split into lines:
	/// the first line is a user id, where "0" means no account, and the second line is the player
	/// name. A known id clears every login flag and opens ProfileEnter. "0" switches into create
	/// mode and asks for a username.
	/// </summary>
	IEnumerator verifyGameCenterAndFacebookAccount() {
		WWWForm form = new WWWForm ();
		form.AddField( "fbId", SmartFoxManager.Instance.fbId );
		form.AddField( "gamecenterid", Achievements.GameCenterPlayerId );
		form.AddField( "email", SmartFoxManager.Instance.email);
		form.AddField("upass",SmartFoxManager.Instance.password);
		using (WWW w = new WWW(SmartFoxManager.parentUrl+"/server/getfromfb.php", form)){
			yield return w;
			if (string.IsNullOrEmpty(w.error)){
				SmartFoxManager.LogError("verify account:"+w.text);
				// StringSplitOptions.None keeps empty entries, so lines keep their positions even
				// when some are blank.
				string[] values = w.text.Split(new string[]{"\n"}, StringSplitOptions.None);
				if (values[0].Trim() != "0"){
					SmartFoxManager.Instance.userId = values[0].Trim();
					SmartFoxManager.Instance.gamePlayer = values[1].Trim();
					loginAccount=false;
					waitMessage = null;
					createWithEmailAccount=false;
					loginWithEmailAccount=false;
					askUsernameWithFacebook=false;
					loginAccount=false;
					loginWithFacebook=false;
					createAccountWithFacebook=false;
					createAccount=false;
					showMultiplayer=false;
					panel.BringIn ("ProfileEnter");

				}else{
					SmartFoxManager.LogError("account name not found, ask for one");
					loginAccount=false;
					createAccount=true;
					createAccountWithFacebook=true;
					waitMessage = null;
					askUsernameWithFacebook=true;
					panel.BringIn ("FacebookRegisterScreen");
				}
			}else
				SmartFoxManager.LogError("there was a problem getting the info:"+w.error);
			// Runs after every completed request, including errors, so the wait box never outlives
			// the request.
			waitMessage = null;
		}
	}

	
	public void facebookFailed(string error){
	}

	/// <summary>
	/// Brings in the Achievements panel first, then either asks for game-service permission or
	/// shows achievements.
	/// </summary>
	public void GameCenterBt()
	{
		SmartFoxManager.LogError("gamecenterbt pressed");
		panel.BringIn("Achievements");
		if(!Achievements.DidWeAskPermission() || !Achievements.IsGameCenterSupported)
		{
			SmartFoxManager.LogError("ask about gamecenter");
			askToJoinGameCenter();
		}
		else
			Achievements.showAchievements();
	}

	public void FacebookFromMenuBt()
	{
		panel.BringIn("ChallengeInvitePoints");
	}

	public void StoreBt()
	{
		panel.BringIn("PurchasePoints");
	}

	public void PurchaseUpgrade()
	{
		SmartFoxManager.Instance.PurchaseUpgrade();
	}

	/// <summary>
	/// The static upgradePurchasesCalled guard makes repeated taps do nothing once a purchase
	/// sequence has started, and this class never resets it. Each store gets its own timing. Amazon
	/// only opens the subscription panel and does not set the guard. Ouya restores now and
	/// purchases after 2 s, Samsung restores now and purchases after 7 s, and every other store
	/// restores at 3 s and purchases at 7 s.
	/// </summary>
	public void UpgradeButton()
	{
		GameManager.Instance().PlayClick();
		if(SmartFoxManager.upgradePurchasesCalled)
			return;
		upgradeButtonPressed=true;
		if (SmartFoxManager.amazon){
			panel.BringIn ("PurchaseSubscription");
		}else
			if (SmartFoxManager.isOuya){
			SmartFoxManager.upgradePurchasesCalled = true;
			SmartFoxManager.Instance.InitPurchases();
			RestorePurchases();
			Invoke ("PurchaseUpgrade",2.0f);
		}else
			if (SmartFoxManager.isSamsungApp){
			SmartFoxManager.upgradePurchasesCalled = true;
			SmartFoxManager.Instance.InitPurchases();
			RestorePurchases();
			Invoke ("PurchaseUpgrade",7.0f);
		}else{
			SmartFoxManager.upgradePurchasesCalled = true;
			SmartFoxManager.Instance.InitPurchases();
			Invoke ("RestorePurchases",3.0f);
			Invoke ("PurchaseUpgrade",7.0f);
		}
	}

	public void SettingsButton()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn ("Settings");
	}

	/// <summary>
	/// Resets the scroll so the about text opens at the top; showAbout then makes OnGUI draw the
	/// about box.
	/// </summary>
	public void AboutButton()
	{
		GameManager.Instance().PlayClick();
		scrollPosition = Vector2.zero;
		panel.BringIn ("About");
		showAbout=true;
	}

	public void ForumButton()
	{
    InputManager.OpenURL(SmartFoxManager.forumUrl);
	}
	/// <summary>
	/// A one-shot check: if armed, it records whether the connection is down, then disarms itself,
	/// so a second call does nothing until checkTimeOut is set again.
	/// </summary>
	public void checkTimeOutMethod()
	{
		if (this.checkTimeOut)
		{
			if(!SmartFoxManager.IsConnected()){
				this.skipTimeOut = true;
			}
			this.checkTimeOut=false;
		}
	}
	
	/// <summary>
	/// Reactivates the menu and the panel root. Activating the object triggers OnEnable, which
	/// shows the elite prompt. The current panel is reactivated if it was hidden, and Menu is
	/// brought in when there is none. Music starts one second later.
	/// </summary>
	public void Display()
	{
		introCamera.backgroundColor = Color.black;
		gameObject.SetActive(true);
		panelGO.active=true;
		if (panel.CurrentPanel!=null)
		{
			if (!panel.CurrentPanel.gameObject.activeSelf)
				panel.CurrentPanel.gameObject.SetActiveRecursively(true);
		}
		else
			panel.BringIn ("Menu");
		hideButton = false;
		Invoke("PlayMusic",1.0f);
	}
	/// <summary>
	/// Same as Display, but always ends on the Menu panel even when another panel was current.
	/// </summary>
	public void DisplayEntryMenu()
	{
		Display();
		panel.BringIn ("Menu");
	}
	/// <summary>
	/// Called by ActivateMission half a second after the menu hides. It hides the loading text,
	/// activates the mission objects and lets the mission manager pick its screen.
	/// </summary>
	public void LoadIntoMemory()
	{
		loading.active=false;
		missionManager.gameObject.SetActive(true);
		missionIntro.SetActiveRecursively(true);
		missionManager.PickAScreen();
	}
	/// <summary>
	/// Hides the whole menu hierarchy and shows the settings menu in its place.
	/// </summary>
	public void DisplayCalibration()
	{
		hideButton=true;
		gameObject.SetActiveRecursively(false);
		settingsMenu.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Hides the menu, shows the localized loading text, and runs LoadIntoMemory half a second
	/// later.
	/// </summary>
	private void ActivateMission()
	{
		hideButton = true;
		gameObject.SetActiveRecursively(false);
		loading.text = LanguageScript.Instance.getLanguage("Loading...");
		loading.active = true;
		Invoke("LoadIntoMemory",.5f);
	}

	/// <summary>
	/// Resets the team and airplane state and starts the 90-second CheckPing timer before asking
	/// the manager to connect. A null result means the connection started, so the listeners are
	/// re-attached; removing them first keeps each handler attached only once. A non-null result is
	/// returned to the caller, and the timer stays armed.
	/// </summary>
	public string connectMe()
	{
		SmartFoxManager.Log ("MainMenu.cs ConnectMe()");
		team=null;
		chooseAirplane=false;
		ignorePing = false;
		Invoke ("CheckPing",90.0f);
		string result = SmartFoxManager.Instance.connectMe();

		if(result==null)
		{
			SmartFoxManager.Log ("connectme result null");
			UnregisterSFSSceneCallbacks();
			RegisterSFSSceneCallbacks();
		}
		
		return result;
	}
	/// <summary>
	/// Adopts the connection lazily, once the manager is initialized and connected. ProcessEvents
	/// then delivers queued server events each fixed step, so all the listener methods below run
	/// here.
	/// </summary>
	private void FixedUpdate()
	{
		CheckEveryplayButtons();
		if (smartFox == null && SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected)
		{
			smartFox=SmartFoxManager.Connection;
		}
		
		if (smartFox != null){
			smartFox.ProcessEvents();
		}
	}

	/// <summary>
	/// Scroll input is only applied while one of the two scroll views is on screen.
	/// </summary>
	private void Update(){

		if (showDisclaimer || showAbout) {
			scrollPosition.y +=InputManager.scroll();
		}
	}

	/// <summary>
	/// An if-else chain in priority order: license, trial expired, upgrade warning, forced upgrade,
	/// upgrade request, wait message, alert, airplane choice, about, and multiplayer. Only the
	/// first true state is drawn each frame. The Begin/EndGUI calls wrap the whole frame.
	/// </summary>
	public void OnGUI()
	{
		if (paused)
			return;
		SmartFoxManager.Instance.BeginGUI();
		// The skin's fonts are saved here and restored at the end, so the skin leaves OnGUI with
		// the fonts it came in with.
		Font savedFont = myskin.font;
		Font savedBoxFont = myskin.box.font;
		GUI.skin = myskin;
		if (showDisclaimer)
		{
			if (InputManager.IsBackPressed())
			{
				InputManager.QuitPressed();
			}
			// The content is 801 design units tall but only 221 are visible, so the license text
			// scrolls. Update also moves scrollPosition.
			scrollPosition = GUI.BeginScrollView(new Rect (CalcWidth(70),CalcHeight(50), CalcWidth(360), CalcHeight(221)), scrollPosition,new Rect (0, 0, CalcWidth(340), CalcHeight(801)), false, false);
			myskin.label.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(0, 0, CalcWidth(300), CalcHeight(950)), "End-user license agreement:\n\nDefinition: \"Program\" means this program and any previous or consecutive updates.\n\nCarefully read the following terms and conditions before using the program. Use of the program indicates your acknowledgement that you have read this license, understand it, and agree to be bound by its terms and conditions.  If you do not agree to these terms and conditions, promptly return the program to the place of purchase.\n\nNeither the author nor anyone who has been involved in the creation, production or delivery of the program or user manuals shall be liable to you for any damages of any type, including but not limited to, any lost profits, lost savings, loss of anticipated benefits, or other incidental, or consequential damages arising out of the use or inability to use such program, whether arising out of contract, negligence, strict tort, or under any warranty, or otherwise. The author liability for damages in no event shall exceed the license fee paid for the right to use the program.\n\nNeither the author nor anyone who has been involved in the creation, production or delivery of the program does not have the resources to closely monitor the multiplayer chat. Program staff and volunteers are required by policy to pass on credible information, provided by you as a network participant, about unlawful activities or unethical behavior. You agree to the monitoring and logging of game activity while using this program. This is true whether you are talking about your own activities or those of someone else. You also agree to be disconnected, banned or limited in any manner from the multiplayer network for any reason the staff or volunteers in charge deems appropriate, including but not limited to, unlawful activities, cursing or behavior that might be bothering other players. You agree to forfeit any refund in the situation you are banned, disconnected or limited in any manner from multiplayer playing. The staff or volunteers are neither responsible nor liable for any content or opinions expressed during multiplayer sessions. You also agree to register and play multiplayer mode only if you are over 13 years of age. You agree to accept any changes made to this program in future upgrades, including those that might limit existing features. This license also prohibit you from reverse engineering or altering this program in any manner.");

			// Two focusable buttons: index 0 is Cancel and index 1 is Agree. Left and right move
			// focus and wrap around.
			maxTabIndex=2;
			if (InputManager.rightPressed())
				tabIndex++;
			if (InputManager.leftPressed())
				tabIndex--;
			// The plain background comes from the backup skin and is kept in prev. Each button's
			// highlight changes myskin.button just before its GUI.Button call, because
			// immediate-mode GUI reads the style at the moment of that call.
			myskin.button.normal.background = bakskin.button.normal.background;
			prev = myskin.button.normal.background;
			if (tabIndex == 1)
			{
				myskin.button.normal.background = myskin.button.active.background;
				myskin.button.fontSize = 27;
				myskin.button.fontStyle = FontStyle.BoldAndItalic;
			}else
			{
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
			// Agree fires on a select press while focused or on a click. It stores 4 and picks the
			// next panel by the same rules as Start.
			if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(165), CalcHeight(760), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Agree")))
			{
				PlayerPrefs.SetInt("disclaimer",4);
				SmartFoxManager.askDisclaimer = false;
				showDisclaimer = false;
				scrollPosition = Vector2.zero;
				if (!PlayerPrefs.HasKey ("Language1"))
				{
					panel.BringIn ("LanguageScreen");
				}
				else
					if (SmartFoxManager.Instance.askForSettings)
					panel.BringIn ("Controls");
				else
					panel.BringIn ("Menu");
			}
			if (tabIndex == 0)
			{
				myskin.button.normal.background = myskin.button.active.background;
				myskin.button.fontStyle = FontStyle.BoldAndItalic;
				myskin.button.fontSize = 27;
			}else
			{
				myskin.button.normal.background = prev;
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
			// Cancel quits the application, so the license cannot be skipped.
			if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(60), CalcHeight(760), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Cancel")))
			{
				InputManager.QuitPressed();
			}
			
			
			// The plain button style is restored before closing the scroll view, so the following
			// frames do not start with a highlighted style.
			myskin.button.normal.background = prev;
			myskin.button.fontSize = 25;
			myskin.button.fontStyle = FontStyle.Normal;
			GUI.EndScrollView();


		}
		else
			if (trialRanOut)
			{
				if (InputManager.IsBackPressed())
				{
					InputManager.QuitPressed();
				}
				GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), "\nSubscription expired,\nplease upgrade to continue playing.\nJoin the 200,000+ registered players!");
				// Any select press triggers this button, with no focus check, because it is the
				// only button in the box.
				if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(190), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("LoveIt")))
				{
					trialRanOut = false;
					forceUpgrade = false;
					showAlert=null;
					UpgradeButton();
				
				}
			}
			else 
				if (!SmartFoxManager.amazon && !SmartFoxManager.isOuya && upgradeButtonPressed && SmartFoxManager.trialMode)
				{
					if (InputManager.IsBackPressed())
					{
						InputManager.QuitPressed();
					}
					// Shown after UpgradeButton in trial mode on stores other than Amazon and
					// Ouya. Buy opens the purchase site, while Cancel only clears the flag.
					GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), LanguageScript.Instance.getLanguage("UpgradeWarning"));
					if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(250), CalcHeight(190), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Buy")))
					{
						upgradeButtonPressed=false;
						InputManager.OpenURL(SmartFoxManager.purchasesite);
					}
					else
						if (GUI.Button(new Rect(CalcWidth(150), CalcHeight(190), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Cancel")))
					{
						upgradeButtonPressed=false;
					}
				}
			else
				if(forceUpgrade)
				{
					if (InputManager.IsBackPressed())
					{
						InputManager.QuitPressed();
					}
					// forceUpgrade is set by an FUP login error. The only way out is the button,
					// which calls UpgradeButton, or the back key, which quits.
					GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), LanguageScript.Instance.getLanguage("TrialExpired"));
					if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(190), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("LoveIt")))
					{
						forceUpgrade = false;
						UpgradeButton();
					}
				}else
					if(upgradeRequest){
						// upgradeRequest is set by UP and REG login errors. Ok opens the purchase
						// site, and this box has no back-key handling.
						GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), LanguageScript.Instance.getLanguage("NewVersion"));
						if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(190), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Ok")))
						{
							upgradeRequest=false;
							InputManager.OpenURL(SmartFoxManager.purchasesite);
						}
					}
					else 
			if (!string.IsNullOrEmpty(waitMessage))
			{
				if (InputManager.IsBackPressed())
				{
					InputManager.QuitPressed();
				}
				// This box has no button. It goes away only when code clears waitMessage, for
				// example a server callback or CheckPing.
				GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(220)), "\n"+waitMessage);
			}
			else 
			if (!string.IsNullOrEmpty(showAlert))
			{
				// Also hides the loading text. Ok leaves the alert and returns to the main menu
				// unless a multiplayer flow is in progress.
				GUI.Box(new Rect(CalcWidth(90), CalcHeight(50), CalcWidth(300), CalcHeight(240)), "\n"+showAlert);
				loading.enabled = false;
				if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(200), CalcHeight(210), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Ok")))
				{
					showAlert = null;
					if (!showMultiplayer)
					{
						mainMenuBg.SetActive(true);
						panel.BringIn ("Menu");
					}
				}
			}
			else if (chooseAirplane){
				
			}
			else 
			if (showAbout){
				scrollPosition = GUI.BeginScrollView(new Rect (CalcWidth(70),CalcHeight(50), CalcWidth(360), CalcHeight(221)), scrollPosition,new Rect (0, 0, CalcWidth(340), CalcHeight(401)), false, false);
				GUI.Box(new Rect(0,0,CalcWidth(350),CalcHeight(400)),SmartFoxManager.nameGame+" "+SmartFoxManager.versionNumber+ (SmartFoxManager.trialMode ? " Lite" : string.Empty) +  "\nAn Solmevik Game\nhttps://www.studio.example\ninfo@studio.example\n\nProject Lead:\nAlex Marlow\n\nGraphics:\nDana Holt\nRobin Vale\n\nSoundtrack By:\nTunefield Audio\n\nTranslations\nFrench by: Claire Dumont\nDutch by: Bram Visser\nPortuguese by: Tiago Rocha\nItaliano by:Skyfox77 and Marco Ferri\ninfo@studio.example\nhttps://www.play.example");
				if(LanguageScript.Instance.defaultLanguage == "jp"){
					GUI.skin = myskin;
				}
				// Two focusable buttons: index 0 is Back and index 1 is VisitSite.
				maxTabIndex=2;
				if (InputManager.rightPressed())
					tabIndex++;
				if (InputManager.leftPressed())
					tabIndex--;
				myskin.button.normal.background = bakskin.button.normal.background;
				prev = myskin.button.normal.background;
				if (tabIndex == 1)
				{
					myskin.button.normal.background = myskin.button.active.background;
					myskin.button.fontSize = 27;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
				}else
				{
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
				if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(195), CalcHeight(359), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("VisitSite")))
				{
					showAbout=false;
					panel.BringIn ("Menu");
					InputManager.OpenURL(SmartFoxManager.forumUrl);
				}
				if (tabIndex == 0)
				{
					myskin.button.normal.background = myskin.button.active.background;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
					myskin.button.fontSize = 27;
				}else
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
				// Back closes the box on a focused select, the back key, or a click.
				if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || InputManager.IsBackPressed() || GUI.Button(new Rect(CalcWidth(90), CalcHeight(359), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Back")))
				{
					showAbout=false;
					panel.BringIn ("Menu");
				}

				myskin.button.normal.background = prev;
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
				GUI.EndScrollView();
			}
			else 
			if (showMultiplayer){
				// needsConnection stays true, and the menus are skipped, when saved credentials
				// are complete, when both a game-service id and a user id are known, or when a
				// Facebook id is known and no username is pending. Example: savePassword true with
				// both emails set fails the first test, so connectMe runs immediately.
				bool needsConnection = true;
				if (!SmartFoxManager.Instance.savePassword || string.IsNullOrEmpty(SmartFoxManager.Instance.email) || string.IsNullOrEmpty(email))
				{
					if(Achievements.GameCenterPlayerId=="0" || SmartFoxManager.Instance.userId=="0")
					{
						if(SmartFoxManager.Instance.fbId=="0" || askUsernameWithFacebook)
						{
							needsConnection = false;
							// While an email registration, Facebook username or email login screen
							// is in progress, nothing is drawn here and no connection is
							// attempted; those panels take over.
							if (!createWithEmailAccount && !askUsernameWithFacebook && !loginWithEmailAccount)
							{
								if (loginAccount)
								{	
									GUI.Box(new Rect(CalcWidth(30),CalcHeight(40), CalcWidth(390), CalcHeight(220)), string.Empty);
									// There are three focus slots when Facebook is allowed and two
									// otherwise. Back always takes the last one, maxTabIndex - 1.
									maxTabIndex=SmartFoxManager.allowFacebook ? 3 : 2;
									if (InputManager.rightPressed())
										tabIndex++;
									if (InputManager.leftPressed())
										tabIndex--;
									myskin.button.normal.background = bakskin.button.normal.background;
									prev = myskin.button.normal.background;
									if (tabIndex == 0)
									{
										myskin.button.normal.background = myskin.button.active.background;
										myskin.button.fontSize = 27;
										myskin.button.fontStyle = FontStyle.BoldAndItalic;
									}else
									{
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
									}
									// Email login copies the stored email and switches to
									// LoginScreen. From then on loginWithEmailAccount keeps this
									// overlay blank.
									if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(40), CalcHeight(100), CalcWidth(110), CalcHeight(110)), LanguageScript.Instance.getLanguage("LoginWithEmail")))
									{
										tabIndex=0;
										email = SmartFoxManager.Instance.email;
										loginWithEmailAccount = true;
										panel.BringIn ("LoginScreen");
									}
									if(SmartFoxManager.allowGameCenter)
									{
										if (tabIndex == 1)
										{
											myskin.button.normal.background = myskin.button.active.background;
											myskin.button.fontSize = 27;
											myskin.button.fontStyle = FontStyle.BoldAndItalic;
										}else
										{
											myskin.button.fontSize = 25;
											myskin.button.fontStyle = FontStyle.Normal;
										}
										// The button label depends on the platform; the same
										// action runs either way.
										string textbt="Use Game Center";
										if (SmartFoxManager.isAndroid)
											textbt="Use Google Play";
										// Clears the stored identity, shows the Logging wait box
										// and starts the game service. Success goes on through
										// gamecenterLoginSucceed to the server check.
										if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(170), CalcHeight(100), CalcWidth(110), CalcHeight(110)), textbt))
										{
											tabIndex=0;
											SmartFoxManager.registering = false;
											SmartFoxManager.forgotPassword = false;
											loginWithFacebook=true;
											SmartFoxManager.Instance.fbId = "0";
											SmartFoxManager.Instance.email = string.Empty;
											SmartFoxManager.Instance.gamePlayer = string.Empty;
											waitMessage = LanguageScript.Instance.getLanguage("Logging");
											loginWithGameCenterMethod();
										}
									}
									if (SmartFoxManager.allowFacebook){
										// The Facebook button's focus index moves from 1 to 2 when
										// the game-service button is also shown.
										int facebookIndex = 1;
										if(SmartFoxManager.allowGameCenter)
											facebookIndex=2;
										if (tabIndex == facebookIndex){
											myskin.button.normal.background = myskin.button.active.background;
											myskin.button.fontSize = 27;
											myskin.button.fontStyle = FontStyle.BoldAndItalic;
										}else
										{
											myskin.button.fontSize = 25;
											myskin.button.fontStyle = FontStyle.Normal;
										}
										if ((tabIndex == facebookIndex && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(300), CalcHeight(100), CalcWidth(110), CalcHeight(110)), LanguageScript.Instance.getLanguage("LoginWithFacebook"))){
											tabIndex=0;
											SmartFoxManager.registering = false;
											SmartFoxManager.forgotPassword = false;
											loginWithFacebook=true;
											SmartFoxManager.Instance.fbId = "0";
											SmartFoxManager.Instance.email = string.Empty;
											SmartFoxManager.Instance.gamePlayer = string.Empty;
											waitMessage = LanguageScript.Instance.getLanguage("Logging");
											loginWithFacebookMethod();
										}
									}
									int i=maxTabIndex-1;
									if (tabIndex == i)
									{
										myskin.button.normal.background = myskin.button.active.background;
										myskin.button.fontSize = 27;
										myskin.button.fontStyle = FontStyle.BoldAndItalic;
									}else
									{
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
									}
									// Back returns from the login choices to the three-button
									// chooser drawn in the final else below.
									if ((tabIndex == i && InputManager.selectOnGUIPressed()) || (InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(50), CalcHeight(270), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Back"))))
									{
										tabIndex=0;
										loginWithFacebook=false;
										loginAccount=false;
										
									}
									myskin.button.normal.background = prev;
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
								}else
									if (createAccount){
									// The create-account chooser mirrors the login chooser, but
									// its buttons also clear the stored password and set
									// createAccountWithFacebook.
									GUI.Box(new Rect(CalcWidth(30),CalcHeight(40), CalcWidth(390), CalcHeight(220)), string.Empty);
									maxTabIndex=SmartFoxManager.allowFacebook ? 3 : 2;
									if (InputManager.rightPressed())
										tabIndex++;
									if (InputManager.leftPressed())
										tabIndex--;
									myskin.button.normal.background = bakskin.button.normal.background;
									prev = myskin.button.normal.background;
										if (tabIndex == 0)
										{
											myskin.button.normal.background = myskin.button.active.background;
											myskin.button.fontSize = 27;
											myskin.button.fontStyle = FontStyle.BoldAndItalic;
										}else
										{
											myskin.button.fontSize = 25;
											myskin.button.fontStyle = FontStyle.Normal;
										}
										
										if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(40), CalcHeight(100), CalcWidth(110), CalcHeight(110)), LanguageScript.Instance.getLanguage("RegisterUsingEmail")))
										{
											createWithEmailAccount=true;
											panel.BringIn ("RegisterScreen");
											tabIndex=0;
										}
									if(SmartFoxManager.allowGameCenter)
									{
										if (tabIndex == 1)
										{
											myskin.button.normal.background = myskin.button.active.background;
											myskin.button.fontSize = 27;
											myskin.button.fontStyle = FontStyle.BoldAndItalic;
										}else
										{
											myskin.button.fontSize = 25;
											myskin.button.fontStyle = FontStyle.Normal;
										}
										string textbt="Use Game Center";
										if (SmartFoxManager.isAndroid)
											textbt="Use Google Play";
										if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(170), CalcHeight(100), CalcWidth(110), CalcHeight(110)), textbt))
										{
											createAccountWithFacebook=true;
											SmartFoxManager.Instance.fbId = "0";
											SmartFoxManager.Instance.email = string.Empty;
											SmartFoxManager.Instance.password = string.Empty;
											SmartFoxManager.Instance.gamePlayer = string.Empty;
											loginWithGameCenterMethod();
											tabIndex=0;
										}
									}
										if (SmartFoxManager.allowFacebook)
										{
										int facebookIndex=1;
											if(SmartFoxManager.allowGameCenter)	
											facebookIndex=2;
											if (tabIndex == facebookIndex)
											{
												myskin.button.normal.background = myskin.button.active.background;
												myskin.button.fontSize = 27;
												myskin.button.fontStyle = FontStyle.BoldAndItalic;
											}else
											{
												myskin.button.fontSize = 25;
												myskin.button.fontStyle = FontStyle.Normal;
											}
											if ((tabIndex == facebookIndex && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(300), CalcHeight(100), CalcWidth(110), CalcHeight(110)), LanguageScript.Instance.getLanguage("RegisterUsingFb"))){
												createAccountWithFacebook=true;
												SmartFoxManager.Instance.fbId = "0";
												SmartFoxManager.Instance.email = string.Empty;
												SmartFoxManager.Instance.password = string.Empty;
												SmartFoxManager.Instance.gamePlayer = string.Empty;
												loginWithFacebookMethod();
												tabIndex=0;
											}
										}
										int i=maxTabIndex-1;
										if (tabIndex == i)
										{
											myskin.button.normal.background = myskin.button.active.background;
											myskin.button.fontSize = 27;
											myskin.button.fontStyle = FontStyle.BoldAndItalic;
										}else
										{
											myskin.button.fontSize = 25;
											myskin.button.fontStyle = FontStyle.Normal;
										}
										if ((tabIndex == i && InputManager.selectOnGUIPressed()) || (InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(50), CalcHeight(270), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Back"))))
										{
											tabIndex=0;
											createAccount=false;
										}
									myskin.button.normal.background = prev;
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
								}else
								{
									// The default chooser always has three buttons: existing
									// account (0), create account (1) and back (2).
									GUI.Box(new Rect(CalcWidth(50),CalcHeight(40), CalcWidth(380), CalcHeight(220)), string.Empty);
									
									maxTabIndex=3;
									if (InputManager.rightPressed())
										tabIndex++;
									if (InputManager.leftPressed())
										tabIndex--;
									myskin.button.normal.background = bakskin.button.normal.background;
									prev = myskin.button.normal.background;
										if (tabIndex == 0)
									{
										myskin.button.normal.background = myskin.button.active.background;
										myskin.button.fontSize = 27;
										myskin.button.fontStyle = FontStyle.BoldAndItalic;
									}else
									{
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
									}
									if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(70), CalcHeight(100), CalcWidth(150), CalcHeight(110)), LanguageScript.Instance.getLanguage("IhaveAccount"))){
										tabIndex=0;
										loginAccount=true;
									}
									if (tabIndex == 1)
									{
										myskin.button.normal.background = myskin.button.active.background;
										myskin.button.fontSize = 27;
										myskin.button.fontStyle = FontStyle.BoldAndItalic;
									}else
									{
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
									}
									// Creating an account sets both createAccount and
									// createWithEmailAccount, so the next frame draws nothing here
									// while RegisterScreen is handled by its panel.
									if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(260), CalcHeight(100), CalcWidth(150), CalcHeight(110)), LanguageScript.Instance.getLanguage("CreateAccount"))){
										tabIndex=0;
										createAccount=true;
										createWithEmailAccount=true;
										panel.BringIn ("RegisterScreen");
										tabIndex=0;
									}
									if (tabIndex == 2)
									{
										myskin.button.normal.background = myskin.button.active.background;
										myskin.button.fontSize = 27;
										myskin.button.fontStyle = FontStyle.BoldAndItalic;
									}else
									{
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
									}
									// Back leaves the multiplayer flow completely and returns to
									// the menu.
									if ((tabIndex == 2 && InputManager.selectOnGUIPressed()) || (InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(50), CalcHeight(270), CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Back"))))
									{
										tabIndex=0;
										showMultiplayer = false;
										panel.BringIn ("Menu");
									}
									myskin.button.normal.background = prev;
										myskin.button.fontSize = 25;
										myskin.button.fontStyle = FontStyle.Normal;
								}
							}
						}
					}
				}

				// showMultiplayer is cleared after either result, so only one connection attempt
				// is made. When it starts, the Logging wait box shows. When it fails, an alert
				// shows, the saved server address is removed and the menu returns.
				if (needsConnection)
				{
					if (connectMe() == null)
					{
						waitMessage = LanguageScript.Instance.getLanguage("Logging");
					}
					else
					{
						showAlert=LanguageScript.Instance.getLanguage("ErrorConnecting");
						
						// The cached serverip pref is removed whenever a connection fails here, in
						// OnConnection or in CheckPing.
						if(PlayerPrefs.HasKey("serverip"))
							PlayerPrefs.DeleteKey("serverip");
						PlayerPrefs.Save ();

						panel.BringIn ("Menu");
					}
					showMultiplayer=false;
				}
			}
		// Clears the global skin and restores the saved fonts, so other OnGUI code does not
		// inherit this menu's styling.
		GUI.skin = null;
		myskin.font = savedFont;
		myskin.box.font = savedBoxFont;
		SmartFoxManager.Instance.EndGUI();
	}
	
	public void CleanRotatingCamera()
	{
		chooseAirplane = false;
	}
	
	/// <summary>
	/// On success it only caches the connection. On failure it clears the wait box, raises an alert
	/// unless errors are being ignored, removes the listeners, stops the CheckPing timer,
	/// disconnects and removes the saved server address.
	/// </summary>
	public void OnConnection(BaseEvent evt)
	{
		bool success = (bool) evt.Params["success"];
		string error = null;
		if (evt.Params.Contains("errorMessage"))
			error = (string) evt.Params["errorMessage"];
		SmartFoxManager.Log ("MainMenu.cs: On Connection callback got success: " + success + " (error : <" + error + ">)");
		
		if (success){
			SmartFoxManager.Log("Main Menu Connected: Removing errors from screen");
			smartFox=SmartFoxManager.Connection;
		}else{
			waitMessage=null;
			if (!ignoreErrors)
				showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
			SmartFoxManager.Log("error connecting:"+error);
			this.UnregisterSFSSceneCallbacks();
			CancelInvoke("CheckPing");
			ignorePing = true;
			smartFox.Disconnect();
			
			SmartFoxManager.Log ("Main Menu Connection Error: " + error);

			if(PlayerPrefs.HasKey("serverip"))
				PlayerPrefs.DeleteKey("serverip");
			PlayerPrefs.Save ();
		}
		
		
	}

	/// <summary>
	/// The generic ErrorConnecting alert is only set when no alert is already showing, so a more
	/// specific earlier message, such as AccountNotFound, stays on screen. It then disconnects
	/// through the manager and drops the cached connection.
	/// </summary>
	void OnConnectionLost(BaseEvent evt)
	{
		CleanRotatingCamera();
		SmartFoxManager.Log ("Connection lost / no connection to server, ignore errors?"+ignorePing + " alert:"+showAlert);
		waitMessage=null;
		CancelInvoke ("CheckPing");
		ignorePing = true;
		if(!ignoreErrors && string.IsNullOrEmpty(showAlert)){
				showAlert=LanguageScript.Instance.getLanguage("ErrorConnecting");
		}
		
		if (smartFox != null)
		{
			SmartFoxManager.Instance.Disconnect();
			smartFox = null;
		}
	}

	public void OnDebugMessage(BaseEvent evt)
	{
		string message = (string) evt.Params["message"];
		SmartFoxManager.Log ("[SFS DEBUG] " + message);
	}
	
	/// <summary>
	/// Handles the server commands team, bought, boughtPoints, reg, restore and FULL; any other
	/// command is only logged.
	/// </summary>
	public void OnExtensionResponse(BaseEvent evt)
	{
		string cmd = (string) evt.Params["cmd"];
		SmartFoxManager.Log("mainmenu extension response cmd:"+cmd);

		ISFSObject hand = (SFSObject)evt.Params ["params"];
		if (cmd == "team")
		{
			// The game date must match the format yyyyMMdd HH:mm in the invariant culture. If
			// parsing fails, TryParseExact leaves cloudDate at DateTime.MinValue.
			SmartFoxManager.gameBegins = hand.GetInt("gameBegins");
			string dateValue = hand.GetUtfString("gameDate");
			DateTime.TryParseExact(dateValue,"yyyyMMdd HH:mm",System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None,out SmartFoxManager.cloudDate);
			SmartFoxManager.LogError("mainmenu gameBegins:"+SmartFoxManager.gameBegins+" gameDate:"+dateValue+" cloudsTime:"+SmartFoxManager.cloudDate);
			// Once team is set, CheckPing no longer disconnects. The value "a" picks one side in
			// LoadAirplaneSelectionMultiplayer.
			team = hand.GetUtfString("type");
			SmartFoxManager.Log( "team:"+  team);
			SmartFoxManager.Log( "I'll be team:"+  team);
			// A free pass ends trial mode. On Amazon the registration pref gets the next day's
			// date in yyyy-MM-dd form plus a Lifetime flag; on other stores it simply gets "yes".
			if (hand.ContainsKey("freepass") && hand.GetBool ("freepass")){
				SmartFoxManager.Log ("freepass");
				SmartFoxManager.Instance.setTrialMode(false,null);
				if (SmartFoxManager.amazon){
					PlayerPrefs.SetString("dogfightregistration",DateTime.Now.AddDays(1.0f).ToString("yyyy-MM-dd"));
					PlayerPrefs.SetString("Lifetime","yes");
				}else
					PlayerPrefs.SetString("dogfightregistration","yes");
				PlayerPrefs.Save();
			}
			if (hand.ContainsKey("savings")){
				SmartFoxManager.Log ("savings");
				SmartFoxManager.Instance.savings = hand.GetInt("savings");
			}
			if (hand.ContainsKey("maxMission")){
				SmartFoxManager.Instance.maxMission = hand.GetInt("maxMission");
			}
			// The key "planes" decides whether every hangar array is read. All of them are read
			// together, so the server must send the full set whenever it sends planes.
			if (hand.ContainsKey("planes")) {
				SmartFoxManager.Log("planes");
						SmartFoxManager.pilots = hand.GetIntArray("pilots");
						SmartFoxManager.pilotCharacteristics = hand.GetSFSArray("pilotcharacteristic");
						SmartFoxManager.tanks = hand.GetIntArray("tanks");
						SmartFoxManager.tankPrices = hand.GetIntArray("tankprices");
						SmartFoxManager.tankBought = hand.GetIntArray("tankbought");
						SmartFoxManager.tankMinrank = hand.GetIntArray("tankminrank");
						SmartFoxManager.tankCharacteristics = hand.GetSFSArray("tankcharacteristic");
						SmartFoxManager.planes = hand.GetIntArray("planes");
						SmartFoxManager.airplanePrices = hand.GetIntArray("prices");
						SmartFoxManager.airplaneBought = hand.GetIntArray("bought");
						SmartFoxManager.airplaneMinrank = hand.GetIntArray("minrank");
						SmartFoxManager.airplaneCharacteristics = hand.GetSFSArray("characteristic");
						SmartFoxManager.airplanePaints = hand.GetSFSArray("airplanepaints");
				}else
					SmartFoxManager.Log ("no planes");
				// With or without plane data, the wait box is cleared, the panels are emptied and
				// airplane selection is loaded.
				waitMessage=null;
		        panel.BringIn("Empty");
				SmartFoxManager.Instance.boughtMonthly = null;
				SmartFoxManager.Log("activateteam");
				GameManager.Instance().LoadAirplaneSelectionMultiplayer(team=="a");
				SmartFoxManager.Log("out activateteam");
		}else
		if (cmd == "bought")
		{
			if (hand.ContainsKey("idaviones"))
			{
				// Deducts the bought airplane's price and marks it bought, finding the index from
				// the same id both times. Example: savings 1200 and price 500 leave 700.
				SmartFoxManager.Instance.savings = SmartFoxManager.Instance.savings - SmartFoxManager.airplanePrices[SmartFoxManager.findAirplaneIndex(hand.GetInt("idaviones"))];
				SmartFoxManager.airplaneBought[SmartFoxManager.findAirplaneIndex(hand.GetInt("idaviones"))] = 1;
			}
		}else
		if (cmd == "boughtPoints")
		{
			if (hand.ContainsKey("points"))
			{
				SmartFoxManager.Instance.boughtPoints = SmartFoxManager.Instance.boughtPoints - hand.GetInt("points");
			}
			
		}else
		if (cmd == "reg")
		{
			// A registration notice ends trial mode. If the server includes a subscription key, it
			// is stored under that name with the server's value.
			SmartFoxManager.Log ("recibi reg");
			SmartFoxManager.Instance.setTrialMode(false,null);
			if (!SmartFoxManager.amazon)
				PlayerPrefs.SetString("dogfightregistration","yes");
			if(hand.ContainsKey("subscription"))
				PlayerPrefs.SetString(hand.GetUtfString("subscription"),hand.GetUtfString("value"));
			PlayerPrefs.Save ();
		}else
			if (cmd == "restore")
		{
			// Uses the same ten-second delay between store initialization and restore as
			// checkRegistered.
			SmartFoxManager.Instance.InitPurchases();
			Invoke ("RestorePurchases",10.0f);
		}else
			if (cmd == "FULL")
		{
			// A full server disconnects and switches to the subscription panel. ignoreErrors stays
			// true from then on in this class, so later connection failures raise no
			// ErrorConnecting alert.
			smartFox.Disconnect();
			waitMessage=null;
			showAlert=null;
			ignoreErrors=true;
			CancelInvoke("CheckPing");
			ignorePing=true;
			panel.BringIn("PurchaseSubscription");
		}
		
	}
	
	/// <summary>
	/// Fires 90 s after connectMe or beginListeningToEvents. It does nothing if the attempt was
	/// already settled, if a team was assigned, or if no connection is cached. Otherwise it
	/// disconnects, clears the wait box and, unless an alert is already showing, raises
	/// ErrorConnecting and removes the saved server address.
	/// </summary>
	public void CheckPing(){
		SmartFoxManager.Log ("checking ping");
		if (ignorePing)
			return;
		if (team==null)
		{
			SmartFoxManager.Log("game hasn't began yet!, disconnecting. Smartfox:"+smartFox);
			if (smartFox!=null)
			{
				smartFox.Disconnect();
				waitMessage=null;
				SmartFoxManager.Log ("wait message clean");
				if (string.IsNullOrEmpty(showAlert))
				{
					SmartFoxManager.Log ("in showalert");
						showAlert=LanguageScript.Instance.getLanguage("ErrorConnecting");
					
					if(PlayerPrefs.HasKey("serverip"))
						PlayerPrefs.DeleteKey("serverip");
					PlayerPrefs.Save ();
					SmartFoxManager.Log ("showalert:"+showAlert);
				}
				SmartFoxManager.Log ("out showalert"+showAlert);
			}
		}
	}
	/// <summary>
	/// A LOGIN event without a success entry counts as success. Success clears every login-flow
	/// flag, while the wait box stays until the team response. Every failure code stops the
	/// CheckPing timer and disconnects.
	/// </summary>
	public void OnLogin(BaseEvent evt)
	{
		SmartFoxManager.registering = false;
        bool success = !evt.Params.Contains("success") ? true : (bool)evt.Params["success"];

		if (success)
		{
			SmartFoxManager.Log("Main Menu Logged in.");
			createWithEmailAccount=false;
			loginWithEmailAccount=false;
			askUsernameWithFacebook=false;
			loginAccount=false;
			loginWithFacebook=false;
			createAccountWithFacebook=false;
			createAccount=false;

		}else
		{
			string error = (string)evt.Params ["errorMessage"];
			if (error == "NF")
			{
				waitMessage=null;
				showAlert=LanguageScript.Instance.getLanguage("AccountNotFound");
				createWithEmailAccount = false;
				loginWithFacebook=false;
				loginAccount=false;
				
			}else
				if (error != null && error.StartsWith("SERVER"))
			{
				// An error of the form "SERVER", a space and an address redirects the connection:
				// the second space-separated token becomes the new ConnectionIP.
				string[] parts = error.Split(' ');
				SmartFoxManager.Instance.ConnectionIP = parts[1];
				waitMessage=null;
			}else
			if(error=="ACTIVATE")
			{
				waitMessage=null;
				showAlert=LanguageScript.Instance.getLanguage("We've sent you an email");
				createWithEmailAccount=false;
				loginWithEmailAccount=true;
				panel.BringIn("LoginScreen");
			}else
			if(error=="PR")
			{
				waitMessage=null;
				showAlert=LanguageScript.Instance.getLanguage("PasswordSent");
				createWithEmailAccount=false;
				loginWithEmailAccount=true;
			}else
			if(error=="FULL")
			{
				waitMessage=null;
				showAlert=null;
				ignoreErrors=true;
				panel.BringIn ("PurchaseSubscription");
			}else
			if(error=="FUP")
			{
				// FUP, REG, UP and TRIAL only set flags here. OnGUI then shows the forced-upgrade,
				// new-version or trial-expired box on the next frame.
				forceUpgrade=true;
			}else
			if(error=="REG")
			{
				upgradeRequest=true;
				SmartFoxManager.Instance.setTrialMode(false,null);
				if (SmartFoxManager.amazon){
					// On Amazon the registration pref holds the next day's date in yyyy-MM-dd form
					// instead of "yes".
					PlayerPrefs.SetString("dogfightregistration",DateTime.Now.AddDays(1.0f).ToString("yyyy-MM-dd"));
				}else
					PlayerPrefs.SetString("dogfightregistration","yes");
			}else
			if (error=="RESTORE")
			{
				SmartFoxManager.Instance.InitPurchases();
				Invoke ("RestorePurchases",10.0f);
			}else
			if(error=="UP")
			{
				SmartFoxManager.Log("up called");
				upgradeRequest=true;
			}else
			if(error=="TRIAL")
			{
				SmartFoxManager.Log("trial called");
				trialRanOut=true;
				SmartFoxManager.Instance.setTrialMode(true,null);
				PlayerPrefs.SetString("dogfightregistration","no");
			}
			else
			{
				waitMessage=null;
				showAlert=error;
			}
			CancelInvoke ("CheckPing");
			ignorePing = true;
			SmartFoxManager.Log(error);
			smartFox.Disconnect();
		}
		
	}
	
	/// <summary>
	/// Maps the same error codes as OnLogin's failure branch, but does not disconnect. For an
	/// unrecognized error containing "banned", the text gets " 5 minutes" appended, so "You are
	/// banned" becomes "You are banned 5 minutes".
	/// </summary>
	public void OnLoginError(BaseEvent evt){
		string error = (string)evt.Params ["errorMessage"];
		SmartFoxManager.LogError("error here:"+error);
		if (error == "NF")
		{
			waitMessage=null;
			showAlert=LanguageScript.Instance.getLanguage("AccountNotFound");
			createWithEmailAccount = false;
			loginWithFacebook=false;
			loginAccount=false;
		}else
		if(error=="ACTIVATE")
		{
			waitMessage=null;
			showAlert=LanguageScript.Instance.getLanguage("We've sent you an email");
			createWithEmailAccount=false;
			loginWithEmailAccount=true;
			panel.BringIn("LoginScreen");
		}else
		if(error=="PR")
		{
			waitMessage=null;
			showAlert=LanguageScript.Instance.getLanguage("PasswordSent");
			createWithEmailAccount=false;
			loginWithEmailAccount=true;
		}else
		if (error != null && error.StartsWith("SERVER"))
		{
			string[] parts = error.Split(' ');
			SmartFoxManager.Instance.ConnectionIP = parts[1];
			waitMessage=null;
		}else
		if(error=="FUP")
		{
			forceUpgrade=true;
		}else
		if(error=="REG")
		{
			upgradeRequest=true;
			SmartFoxManager.Instance.setTrialMode(false,null);
			if (SmartFoxManager.amazon){
				PlayerPrefs.SetString("dogfightregistration",DateTime.Now.AddDays(1.0f).ToString("yyyy-MM-dd"));
			}else
				PlayerPrefs.SetString("dogfightregistration","yes");
		}else
		if (error=="RESTORE")
		{
			SmartFoxManager.Instance.InitPurchases();
			Invoke ("RestorePurchases",10.0f);
		}else
		if(error=="UP")
		{
			SmartFoxManager.Log("up called");
			upgradeRequest=true;
		}else
			if(error=="FULL")
			{
				waitMessage=null;
				showAlert=null;
				ignoreErrors=true;
				panel.BringIn ("PurchaseSubscription");
			}
			else
			if(error=="TRIAL")
			{
				SmartFoxManager.Log("trial called");
				trialRanOut=true;
				SmartFoxManager.Instance.setTrialMode(true,null);
				PlayerPrefs.SetString("dogfightregistration","no");
			}
		else
		{
			waitMessage=null;
			showAlert=error;
			if (!string.IsNullOrEmpty(showAlert) && showAlert.Contains("banned"))
				showAlert+=" 5 minutes";
		}
		SmartFoxManager.LogError("Main Menu Login failed: " + error);
		CancelInvoke("CheckPing");
		ignorePing = true;
	}
	
	/// <summary>
	/// After logout no server event reaches this menu, and the stall check is turned off.
	/// </summary>
	void OnLogout(BaseEvent evt)
	{
		SmartFoxManager.Log( "Log out" );
		UnregisterSFSSceneCallbacks ();
		CancelInvoke("CheckPing");
		ignorePing = true;
	}
	
	void OnPublicMessage(BaseEvent evt)
	{
	}

	/// <summary>
	/// Re-attaches the listeners, shows the WaitingGame box and resets the per-match flags. It then
	/// sends a team extension request with o set to rnd, whose answer arrives as the team command
	/// in OnExtensionResponse. Registering first also refreshes smartFox before Send uses it.
	/// </summary>
	public void RequestRoom()
	{
		SmartFoxManager.Log("Main Menu Requesting to join room");
		UnregisterSFSSceneCallbacks();
		RegisterSFSSceneCallbacks();
		waitMessage = LanguageScript.Instance.getLanguage( "WaitingGame" );
		SmartFoxManager.zepBegins = -1;
		SmartFoxManager.carrierBegins = -1;
		SmartFoxManager.bombCarriers = false;
		SmartFoxManager.allVsAll=false;
		SmartFoxManager.hangarsEnabled=true;
		introCamera.backgroundColor = Color.black;
		// If the menu was hidden, activating it runs OnEnable again, and the About panel is
		// brought in behind the wait box.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			panel.gameObject.SetActive(true);
			panel.BringIn("About");

		}
		ISFSObject param = new SFSObject();
		param.PutUtfString("o", "rnd");
		smartFox.Send( new ExtensionRequest("team",param));
	}
	
	/// <summary>
	/// Joining a non-game room, the lobby, stores the password only when savePassword is set,
	/// clears it otherwise, and then asks for a team.
	/// </summary>
	public void OnJoinRoom(BaseEvent evt)
	{
		Room room = (Room) evt.Params["room"];
		SmartFoxManager.Log("Main Menu Joining room " + room.Name);
		if(!room.IsGame)
		{
			if(SmartFoxManager.Instance.savePassword)
				PlayerPrefs.SetString("password", SmartFoxManager.Instance.password);
			else{
				PlayerPrefs.SetString("password",string.Empty);
				SmartFoxManager.Instance.password = string.Empty;
			}
			SmartFoxManager.SetBool("savePassword",SmartFoxManager.Instance.savePassword);
			SmartFoxManager.Log("Main Menu Not game, Joining Lobby " + room.Name);
			RequestRoom();
		}
	}
	
	/// <summary>
	/// Used for both room creation and room join errors. A message containing "full" is replaced by
	/// a fixed server-full text, and any other message is shown as it is.
	/// </summary>
	public void OnCreateRoomError(BaseEvent evt)
	{
		string message = (string) evt.Params["errorMessage"];
		SmartFoxManager.Log("mRoom creation error; the following error occurred: " + message);
		waitMessage=null;
		if (message.Contains("full"))
			showAlert="Server is full. Please try in a few minutes.";
		else
			showAlert=message;
	}
	
	/// <summary>
	/// Refreshes smartFox from the manager before removing the same ten listeners that
	/// RegisterSFSSceneCallbacks adds. Callers always remove before adding, so each handler stays
	/// attached at most once.
	/// </summary>
	private void UnregisterSFSSceneCallbacks()
	{
		SmartFoxManager.Log("mainmenu: unregistering");
		smartFox=SmartFoxManager.Connection;
		if (smartFox!=null)
		{
			
			smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
			smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
			smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			smartFox.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
			smartFox.RemoveEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
			smartFox.RemoveEventListener(SFSEvent.ROOM_JOIN_ERROR, OnCreateRoomError);
		}
	}
	
	/// <summary>
	/// Attaches the ten listeners to whatever connection the manager holds now. A null connection
	/// attaches nothing.
	/// </summary>
	private void RegisterSFSSceneCallbacks()
	{
		SmartFoxManager.Log("mainmenu: registering");
		smartFox=SmartFoxManager.Connection;
		if (smartFox!=null)
		{
			smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
			smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnCreateRoomError);
			smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
		}
	}

	/// <summary>
	/// Does the same setup as connectMe without starting a connection: it re-attaches the
	/// listeners, resets the team and airplane state and starts the 90-second CheckPing timer.
	/// </summary>
	public void beginListeningToEvents(){
		SmartFoxManager.Log("beginListeningToEvents");
		UnregisterSFSSceneCallbacks();
		RegisterSFSSceneCallbacks();
		team=null;
		chooseAirplane=false;
		ignorePing = false;
		Invoke ("CheckPing",90.0f);
	}
}
