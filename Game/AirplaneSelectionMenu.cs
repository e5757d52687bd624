/*
 * Runs the vehicle selection screen shown before a match. The player browses airplanes and their
 * paints, a tank and a pilot on a 3D platform, reads characteristic bars, buys items or upgrades,
 * and continues into a single-player mission or a multiplayer game. In multiplayer, a "team"
 * extension response fills the catalog arrays on SmartFoxManager, and ActivateWithTeam then runs
 * DoEnable to build the info objects and SelectPlane to show the current plane. Each Select method
 * reloads the model and calls RepositionAll to refresh bars and buttons. Purchase coroutines post
 * forms, store the returned savings and redraw. Continue sends an "airplane" request, and joining
 * a game room hands control to the mission manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;

/// <summary>
/// Expects a GUIBackground component on the same GameObject, because hideMe disables it. Also
/// expects all panel, label and button references to be assigned in the inspector, since most
/// methods use them without null checks.
/// </summary>
public class AirplaneSelectionMenu : MonoBehaviour
{

    public GameObject recordBt;
    public GameObject pauseBt;
    public GameObject friendBuildings;
    public GameObject enemyBuildings;
    public GameObject alertPrefab;
	/// <summary>
	/// Static, so every instance of this menu shares one alert object. It stays null until the
	/// alert property first builds it.
	/// </summary>
	public static AlertScript alertScript = null;
	/// <summary>
	/// On first access the alert prefab is instantiated as a child of rotationCamera, 7 units in
	/// front of it at unit scale, and left inactive until ShowAlert is called. Later accesses
	/// return the cached static. rotationCamera must therefore be assigned before anything shows an
	/// alert.
	/// </summary>
	public AlertScript alert {get{
		if(alertScript == null){
			GameObject g = (GameObject) Instantiate(alertPrefab);
			g.transform.parent = rotationCamera.transform;
			g.transform.localPosition = new Vector3(0, 0, 7f);
			g.transform.localScale = Vector3.one;
			alertScript = g.GetComponent<AlertScript>();
			g.SetActive(false);
		}
		return alertScript;
	} }

/// <summary>
/// Says which category the shared panels show. RepositionAll, ShowArrows, needPointsPopup,
/// BuyAirplane and both confirm popups branch on it. The field is never given an initial value, so
/// it starts as Airplane (0).
/// </summary>
private enum DisplayType{Airplane=0,Tank,Pilot};
private DisplayType displayingType;

/// <summary>
/// Top-right panels, one per category plus the airplane paint panel. The Show methods and the paint
/// methods turn exactly one of these on at a time.
/// </summary>
public GameObject airplaneTopRightPanel, airplaneTopRightPaintPanel, tankTopRightPanel, pilotTopRightPanel;
public TutorialScript tutorial1, tutorial2, tutorial3;
public Transform friendPosition;
public Transform enemyPosition;
public SpriteText lbName;
public SpriteText lbRank;
public SpriteText lbSquadronName;

/// <summary>
/// Bar widgets fed by RepositionAll through setBars(current, max), one set per category.
/// </summary>
public CharacteristicsBars speed, arm, man, bomb,fuel;
public CharacteristicsBars tankSpeed,tankDamage,tankMan,tankDistance,tankReload,tankFuel;
public CharacteristicsBars pilotParachute, pilotWeapon, pilotArmament;
public UIButton buyAirplaneButton;
public UIButton unlockGameButton;
public UIButton buyPaintButton;
/// <summary>
/// Read-only access to the savings label. PilotInfo and TankInfo write that label directly through
/// youhavelb.
/// </summary>
public SpriteText YouHaveLb { get{return youhavelb;}}

public GameObject airportFriend;
public GameObject airportEnemy;
public GameObject terrain;

public Camera cameraSelectPlane;

/// <summary>
/// Backing store for tabIndex. It always holds a value already reduced into 0..myButtons.Count-1.
/// </summary>
private int tabIndexValue;
/// <summary>
/// Wraps on both read and write, so stepping past either end of the tab list cycles around. For
/// example, with 5 buttons, setting -1 stores mod(-1,5) = 4, and setting 5 stores 0. myButtons must
/// hold at least one element, because a count of zero makes the % operator throw
/// DivideByZeroException.
/// </summary>
private int tabIndex{ 
	get{return mod(tabIndexValue, myButtons.Count);}
	set{ tabIndexValue = mod(value, myButtons.Count);}
}

/// <summary>
/// C# % keeps the sign of the dividend, so a negative remainder is shifted up by m. For example, -7
/// % 3 is -1, which becomes -1 + 3 = 2.
/// </summary>
private int mod(int x, int m) {
	int r = x%m;
	return r<0 ? r+m : r;
}

/// <summary>
/// Anchor in the tab list. AddButtonsAt splices the current category's buttons in right after this
/// control.
/// </summary>
public AutoSpriteControlBase insertionButton;
/// <summary>
/// Fixed buttons that are always part of the tab list. DoEnable rebuilds myButtons from this array.
/// </summary>
public AutoSpriteControlBase[] buttons;
public AutoSpriteControlBase[] airplaneButtons;
public AutoSpriteControlBase[] tankButtons;
public AutoSpriteControlBase[] parachuterButtons;
public AutoSpriteControlBase[] paintingButtons;
/// <summary>
/// Ordered focus list walked by keyboard and joystick navigation in OnGUI. It holds the fixed
/// buttons plus the buttons of the category currently shown.
/// </summary>
public List<AutoSpriteControlBase> myButtons;
public Transform lightSource;
public GUISkin myskin;

/// <summary>
/// Colour for an unaffordable price label, set by RepositionAll. okColor is restored by
/// SelectPlane, SelectTank and SelectPilot, and by SelectPaint on the paint price label.
/// </summary>
public Color requiredColor;

public Color okColor;
public GameObject rotationCamera;
public GameObject lockedLabel;
/// <summary>
/// Set at the end of DoEnable and cleared in OnDisable. OnGUI ignores all input while it is false,
/// so navigation cannot touch myButtons before it has been built.
/// </summary>
private bool doneEnabled;
									
private void CheckEveryplayButtons(){
}

/// <summary>
/// True while an upgrade confirmation dialog is open. The second-stage confirm popup refuses to
/// open another one until Cancel or Accept clears it. confirmCharacteristic keeps the chosen
/// characteristic name, which the purchase coroutines send to the server.
/// </summary>
public bool confirmPurchase;
public string confirmCharacteristic;

/// <summary>
/// Turntable that holds the preview model. The Load*FromCache methods reparent it under
/// friendPosition or enemyPosition and reset it to the anchor's origin.
/// </summary>
public Transform platform;

/// <summary>
/// Re-entry guard for ContinueButtonPressed.
/// </summary>
private bool pressedContinue;

/// <summary>
/// Scales a width from a 480-unit reference to 1024 units. For example, 240 becomes 240 * 1024 /
/// 480 = 512.
/// </summary>
private float CalcWidth(float width){
	return width * 1024 / 480;
}

/// <summary>
/// Scales a height from a 320-unit reference to 768 units. For example, 160 becomes 384.
/// </summary>
private float CalcHeight(float height){
	return height * 768f / 320;
}

/// <summary>
/// Cached connection, picked up once the manager reports it is initialized and connected.
/// </summary>
Sfs2X.SmartFox smartFox = null;
	/// <summary>
	/// Polls the connection every physics step. ProcessEvents dispatches events the SmartFox client
	/// has queued, so the listeners registered below run here on the Unity main thread.
	/// </summary>
	private void FixedUpdate() {
		CheckEveryplayButtons();
		if (smartFox == null && SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected)
			smartFox = SmartFoxManager.Connection; 
		if(smartFox != null)
		smartFox.ProcessEvents();	
		
	}

	/// <summary>
	/// Turns off the GUILayout pass for OnGUI. This works because OnGUI only reads input and makes
	/// no GUILayout calls.
	/// </summary>
	void Awake() {
		useGUILayout = false;
	}

/// <summary>
/// Removes this menu's listeners before disconnecting, so events raised by the disconnect do not
/// reach these handlers. The main "Menu" panel is shown whether or not a connection existed.
/// </summary>
public void GoBackToServerList() {
	
	SmartFoxManager.Log("gobacktoserverlist");
	
	if (SmartFoxManager.IsConnected())
	{
		SmartFoxManager.Log("was connected");
		UnregisterSFSSceneCallbacks();
		SmartFoxManager.Instance.Disconnect();
	}
	GameManager.Instance().DisplayPanelInMenu("Menu");
	
}

public void recordVideo(){
}

public void pauseVideo(){
}

/// <summary>
/// Scheduled by DoEnable through Invoke, two seconds after the menu is enabled.
/// </summary>
public void hideBanner(){
	
		AdMobMyAndroidAdapter.Instance().destroyBanner();

}
/// <summary>
/// Detaches the handlers so the connection keeps no delegates that point at a destroyed component.
/// </summary>
public void OnDestroy() {UnregisterSFSSceneCallbacks(); }

/// <summary>
/// Single entry point for server extension replies. It dispatches on the "cmd" string, and the
/// payload under "params" is expected to be an SFSObject. Commands it does not recognise only
/// produce the final log line.
/// </summary>
public void OnExtensionResponse(BaseEvent evt)
{
SmartFoxManager.Log("airplaneselectionmenu extension response:");
string cmd = (string)evt.Params["cmd"];
SmartFoxManager.Log("airplaneselectionmenu extension response cmd:"+cmd);
SFSObject responseParameters = (SFSObject)evt.Params["params"];
// Reply to the "team" request that RequestRoom sends. It carries the match timing, the player's
// side, account flags and, when present, the full vehicle catalog.
if (cmd == "team")
{
SmartFoxManager.gameBegins = responseParameters.GetInt("gameBegins"); 
string gameDate = responseParameters.GetUtfString("gameDate");
// The date string is parsed with the fixed "yyyyMMdd HH:mm" pattern under the invariant culture.
// If parsing fails, TryParseExact leaves cloudDate at default(DateTime).
DateTime.TryParseExact(gameDate, "yyyyMMdd HH:mm" , CultureInfo.InvariantCulture, DateTimeStyles.None, out SmartFoxManager.cloudDate);
SmartFoxManager.LogError("airplaneselection gameBegins:"+SmartFoxManager.gameBegins+" gameDate:"+gameDate+" cloudsTime:"+SmartFoxManager.cloudDate);
string myType = responseParameters.GetUtfString("type");
SmartFoxManager.Log("team:"+myType);

SmartFoxManager.Log("I'll be team:"+myType);
// A free pass clears trial mode and records the registration in PlayerPrefs. When
// SmartFoxManager.amazon is set, it stores tomorrow's local date as yyyy-MM-dd plus a "Lifetime"
// flag. Otherwise it stores "yes".
if(responseParameters.ContainsKey("freepass") && responseParameters.GetBool("freepass")){
	SmartFoxManager.Log("freepass");
	SmartFoxManager.Instance.setTrialMode(false, null);
	if(SmartFoxManager.amazon){
		PlayerPrefs.SetString("dogfightregistration", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
		PlayerPrefs.SetString("Lifetime", "yes");
	}else{
		PlayerPrefs.SetString("dogfightregistration", "yes");
	}
	PlayerPrefs.Save();
}
// savings and maxMission are optional keys. When they are absent, the values already on
// SmartFoxManager.Instance are kept.
if(responseParameters.ContainsKey("savings")){
	SmartFoxManager.Log("savings");
	SmartFoxManager.Instance.savings = responseParameters.GetInt ("savings");
}
if (responseParameters.ContainsKey ("maxMission")) {
  SmartFoxManager.Instance.maxMission = responseParameters.GetInt ("maxMission");
}
// The "planes" key gates the whole catalog. Pilot, tank and airplane arrays are replaced together,
// and each group is read as parallel arrays indexed by the find*Index helpers. When the key is
// absent, the previously stored static arrays stay in place.
if(responseParameters.ContainsKey("planes")){
	SmartFoxManager.Log("planes");
	
	SmartFoxManager.pilots = responseParameters.GetIntArray("pilots"); 
	SmartFoxManager.pilotCharacteristics = responseParameters.GetSFSArray("pilotcharacteristic");
	
	SmartFoxManager.tanks = responseParameters.GetIntArray("tanks");
	SmartFoxManager.tankPrices = responseParameters.GetIntArray("tankprices"); 
	SmartFoxManager.tankBought = responseParameters.GetIntArray("tankbought");
	SmartFoxManager.tankMinrank = responseParameters.GetIntArray("tankminrank");
	SmartFoxManager.tankCharacteristics = responseParameters.GetSFSArray("tankcharacteristic");
	
	SmartFoxManager.planes = responseParameters.GetIntArray("planes"); 
	SmartFoxManager.airplanePrices = responseParameters.GetIntArray("prices");
    SmartFoxManager.airplaneBought = responseParameters.GetIntArray("bought");
    SmartFoxManager.airplaneMinrank = responseParameters.GetIntArray("minrank");
    SmartFoxManager.airplaneCharacteristics = responseParameters.GetSFSArray("characteristic");
    SmartFoxManager.airplanePaints = responseParameters.GetSFSArray("airplanepaints");
}else{
	SmartFoxManager.Log("no planes");
}
SmartFoxManager.Instance.boughtMonthly = null;
SmartFoxManager.Log("activateteam");

// Team "a" is the friendly side. ActivateWithTeam runs DoEnable, which builds the info objects
// from the arrays stored just above, so the catalog must be written first. SendNetworkConnection
// then immediately reports the currently selected plane and paint.
ActivateWithTeam(myType=="a");
SendNetworkConnection();
	SmartFoxManager.Log("out activateteam");
	
}else if(cmd == "bought"){
	if(responseParameters.ContainsKey("idaviones")){
		SmartFoxManager.Instance.savings = SmartFoxManager.Instance.savings - SmartFoxManager.airplanePrices[SmartFoxManager.findAirplaneIndex(responseParameters.GetInt("idaviones"))];
		SmartFoxManager.airplaneBought[SmartFoxManager.findAirplaneIndex(responseParameters.GetInt("idaviones"))] = 1;
	}
}else if(cmd == "boughtCharacteristic"){
	if(responseParameters.ContainsKey("idaviones")){
		SmartFoxManager.Instance.savings = SmartFoxManager.Instance.savings - SmartFoxManager.airplanePrices[SmartFoxManager.findAirplaneIndex(responseParameters.GetInt("idaviones"))]/3;
		SmartFoxManager.airplaneCharacteristics.GetSFSObject(SmartFoxManager.findAirplaneIndex(responseParameters.GetInt("idaviones"))).PutInt(responseParameters.GetUtfString("characteristic"),responseParameters.GetInt("value"));
		airplane.UpdateCharacteristics();
	}
}else if(cmd == "boughtPoints"){
	// Reduces the stored bought-points counter by the amount the server reports.
	if(responseParameters.ContainsKey("points")){
		SmartFoxManager.Instance.boughtPoints = SmartFoxManager.Instance.boughtPoints - responseParameters.GetInt("points");
	}
}else if(cmd == "reg"){
	SmartFoxManager.Log("recibi reg");
	SmartFoxManager.Instance.setTrialMode(false, null);
	if(!SmartFoxManager.amazon)
		PlayerPrefs.SetString("dogfightregistration", "yes");
	if(responseParameters.ContainsKey("subscription"))
		PlayerPrefs.SetString(responseParameters.GetUtfString("subscription"),responseParameters.GetUtfString("value"));
	PlayerPrefs.Save();
}
SmartFoxManager.Log("done with extension response");
	
}
#region scene callbacks
		
/// <summary>
/// Removes all five handlers that RegisterSFSSceneCallbacks adds. It does nothing when there is no
/// connection object.
/// </summary>
private void UnregisterSFSSceneCallbacks()
{
	SmartFoxManager.Log("airplaneselectionmenu: unregistering");
	// Make sure there aren't event listeners registered twice
	if(SmartFoxManager.Connection != null){
    SmartFoxManager.Connection.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    SmartFoxManager.Connection.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
    SmartFoxManager.Connection.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
    SmartFoxManager.Connection.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
    SmartFoxManager.Connection.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);	
	}
}
		
		
/// <summary>
/// Registers the scene callbacks.
/// </summary>
private void RegisterSFSSceneCallbacks()
{
	// Called from RequestRoom, connectMe and ActivateWithTeam. Removing first means each handler
	// is attached at most once, however many of those paths run.
	UnregisterSFSSceneCallbacks();
	SmartFoxManager.Log("airplaneselectionmenu: registering");
	var sfs = SmartFoxManager.Connection;
	if(sfs != null){
    sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
    sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
    sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
    sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
	}
}
		
// Event listener delegate functions
private void OnLogout(BaseEvent evt)
{
	// After a logout this menu stops reacting to any further socket events.
	SmartFoxManager.Log("Log out");
	UnregisterSFSSceneCallbacks();
}

/// <summary>
/// Success is only logged here. The flow continues when ROOM_JOIN fires, and OnJoinRoom then
/// requests a team. On failure the menu drops its listeners, disconnects, forgets the saved server
/// address so the next attempt does not reuse it, and returns to the main menu.
/// </summary>
public void OnConnection(BaseEvent evt)
{
	bool success = (bool)evt.Params["success"];
	string error = null;
	// If we have an error message then something went wrong.
	if (evt.Params.Contains("errorMessage"))
	{
		error = (string)evt.Params["errorMessage"];
	}
	SmartFoxManager.Log("airplaneselectionmenu.cs: On Connection callback got success: " + success + " (error : <" + error + ">)");

	if (success)
	{
		SmartFoxManager.Log("airplaneselectionmenu Connected");
	}
	else
	{
		SmartFoxManager.Log("airplaneselectionmenu error connecting:"+error);
		UnregisterSFSSceneCallbacks();
		SmartFoxManager.Connection.Disconnect();
		SmartFoxManager.Log("airplaneselectionmenu Connection Error: " + error);


		// Only the "serverip" key is removed. Other saved preferences such as the password are
		// left as they are.
		if (PlayerPrefs.HasKey("serverip"))
		{
			PlayerPrefs.DeleteKey("serverip");
		}
		PlayerPrefs.Save();
		GameManager.Instance().DisplayPanelInMenu("Menu");

	}
}
		
/// <summary>
/// A null terrain means hideMe has already run because the player pressed Continue. In that case
/// the loading screen and the mission flow are left alone. Otherwise the loading text is hidden and
/// the main menu is shown.
/// </summary>
private void OnConnectionLost(BaseEvent evt)
{
	UnregisterSFSSceneCallbacks();
	if(terrain == null){
		loading.active = false;
		GameManager.Instance().DisplayPanelInMenu("Menu");
	}
		
}

/// <summary>
/// Resets the match-mode flags on SmartFoxManager to their defaults before asking the server for a
/// team. The reply comes back as the "team" command in OnExtensionResponse. The "o" parameter is
/// "a" for the friendly side and "b" otherwise.
/// </summary>
public void RequestRoom()
{
	SmartFoxManager.Log("AirplaneSelectionMenu Requesting to join room");

	UnregisterSFSSceneCallbacks();
	RegisterSFSSceneCallbacks();
	SmartFoxManager.zepBegins = -1;
	SmartFoxManager.carrierBegins = -1;
	SmartFoxManager.bombCarriers = false;
	SmartFoxManager.allVsAll = false;
	SmartFoxManager.flagGame = false;
	SmartFoxManager.hangarsEnabled = true;
	SFSObject parameters = new SFSObject();

	parameters.PutUtfString("o", isFriend?"a":"b");
	SmartFoxManager.Connection.Send(new Sfs2X.Requests.ExtensionRequest("team", parameters));
}

/// <summary>
/// A game room means the match is ready, so control passes to the mission manager. Any other room
/// is treated as the lobby: the password preference is saved or wiped, and then a team is
/// requested.
/// </summary>
public void OnJoinRoom(BaseEvent evt)
{
	// If a game (aka Room) has been joined (either after creation or joining through the Lobby)
	// load the game scene
	Room room = (Room)evt.Params["room"];

	if (room.IsGame)
	{
		SmartFoxManager.Log("Joining game room " + room.Name);
		UnregisterSFSSceneCallbacks();
		ActivateMultiplayer();
	}
	else
	{
		// When the player chose not to save the password, both the stored copy and the in-memory
		// copy are cleared.
		if(SmartFoxManager.Instance.savePassword)
		{	
			PlayerPrefs.SetString("password", SmartFoxManager.Instance.password);
		}else{
			PlayerPrefs.SetString("password", string.Empty);
			SmartFoxManager.Instance.password = string.Empty;
		}
		SmartFoxManager.SetBool("savePassword", SmartFoxManager.Instance.savePassword);
		SmartFoxManager.Log("AirplaneSelectionMenu Not game, Joining Lobby " + room.Name);
		RequestRoom();
	}
}

/// <summary>
/// Drops the listeners so the mission manager alone handles socket events, stops the menu music,
/// and starts the multiplayer mission intro.
/// </summary>
private void ActivateMultiplayer(){
	
	SmartFoxManager.Log("activatemultiplayer");
	UnregisterSFSSceneCallbacks();
	GameManager.Instance().StopMusic();
	
	GameManager.Instance().mmanager.gameObject.SetActive(true);
	GameManager.Instance().mmanager.missionIntro.SetActiveRecursively(true);
	GameManager.Instance().mmanager.Multiplayer();
}

#endregion

/// <summary>
/// Remembers the current paint index so CancelPaint can restore it. It hides the vehicle arrows and
/// swaps the tab list from vehicle buttons to painting buttons before SelectPaint fills the panel.
/// </summary>
public void DisplayPaint(){
	originalPaint = resourcePaintIndex;
	GameManager.Instance().PlayClick();
	airplaneTopRightPanel.SetActive (false);
	airplaneTopRightPaintPanel.SetActive(true);

    left.gameObject.SetActive(false);
    right.gameObject.SetActive(false);
	RemoveButtons(tankButtons);
	RemoveButtons(parachuterButtons);
	RemoveButtons(airplaneButtons);
	AddButtonsAt(insertionButton, paintingButtons);
	SelectPaint();
}

/// <summary>
/// Restores and persists the paint index saved by DisplayPaint, reapplies its texture, closes the
/// paint panel and brings back the vehicle arrows. Continue is offered only when the plane is
/// owned.
/// </summary>
public void CancelPaint(){
	GameManager.Instance().PlayClick();
	resourcePaintIndex = originalPaint;
	// The key is per plane, "resourcePaintIndex" followed by the plane id. For example, plane id 7
	// uses "resourcePaintIndex7".
	PlayerPrefs.SetInt("resourcePaintIndex"+airplane.idaviones,resourcePaintIndex);
	PlayerPrefs.Save();
	paintInfo = airplane.paints[resourcePaintIndex];
	ChangeTexture(paintInfo.idPaint);
	airplaneTopRightPanel.SetActive (true);
	airplaneTopRightPaintPanel.SetActive(false);
    leftPaint.gameObject.SetActive(false);
	rightPaint.gameObject.SetActive(false);
	ShowArrows();
	if(airplane.bought)
		continueButton.gameObject.SetActive(true);
	else
		continueButton.gameObject.SetActive(false);
}

/// <summary>
/// The button is hidden while the choice is handled. For an unowned paint it starts the server
/// purchase. For an owned paint it acts as "Select": it persists the choice, applies the texture
/// and closes the paint panel the same way CancelPaint does.
/// </summary>
public void BuyPaint(){
	GameManager.Instance().PlayClick();
	buyPaintButton.gameObject.SetActive(false);
	if(!paintInfo.bought){
		StartCoroutine (serverBuyAirplanePaint());
	}else{
		PlayerPrefs.SetInt("resourcePaintIndex"+airplane.idaviones,resourcePaintIndex);
		PlayerPrefs.Save();
		paintInfo = airplane.paints[resourcePaintIndex];
		ChangeTexture(paintInfo.idPaint);
		airplaneTopRightPanel.SetActive(true);
		airplaneTopRightPaintPanel.SetActive(false);
        leftPaint.gameObject.SetActive(false);
        rightPaint.gameObject.SetActive(false);
		ShowArrows();
		if(airplane.bought)
			continueButton.gameObject.SetActive(true);
		else
			continueButton.gameObject.SetActive(false);

	}
}

/// <summary>
/// Posts the login data with the plane and paint ids. The reply is comma separated: a first field
/// that is not "error", then the paint id, the plane id and the new savings. For example, the
/// fields after the marker "12,7,4500" give paint 12, plane 7 and savings 4500.
/// </summary>
private IEnumerator serverBuyAirplanePaint(){
	
	SmartFoxManager.LogError ("buying airplane paint:"+paintInfo.idPaint);
	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idaviones", airplane.idaviones);
	form.AddField("idpaint", paintInfo.idPaint);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buyplanepaint.php", form))
	{
		yield return serverWWW;
		
		SmartFoxManager.LogError("received from server");
		
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			SmartFoxManager.LogError("content:"+content);
			if (!string.IsNullOrEmpty(content))
			{
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idpaint = int.Parse(list[j++]);
					int idaviones = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					// Every PaintInfo with the returned id is marked bought, across both the
					// friendly and the enemy plane lists.
					foreach(AirplaneInfo air in airplaneFriends){
						foreach(PaintInfo p in air.paints){
							if(p.idPaint == idpaint)
								p.bought = true;
						}
					}
					foreach(AirplaneInfo air in airplaneEnemies){
						foreach(PaintInfo p in air.paints){
							if(p.idPaint == idpaint)
								p.bought = true;
						}
					}
					// The button comes back, relabelled "Select", only if the player is still
					// looking at the paint that was bought. Otherwise it stays hidden until
					// SelectPaint recomputes it.
					if(idpaint == paintInfo.idPaint){
						buyPaintButton.gameObject.SetActive(true);
						buyPaintButton.Text = LanguageScript.Instance.getLanguage("Select");
					}
				}else{
					// An "error" reply brings the button back unchanged so the player can try
					// again.
					buyPaintButton.gameObject.SetActive(true);
				}
			}
		}else {
			// A transport error also brings the button back.
			buyPaintButton.gameObject.SetActive(true);
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}
	
}

	public bool IsSinglePlayer{ get {return singlePlayer;}}
	/// <summary>
	/// Which side the player is on. It picks between the friendly and enemy arrays, airports and
	/// platform anchors. ActivateWithTeam sets it from the team, and ActivateSinglePlayer forces it
	/// to true.
	/// </summary>
	public bool isFriend = true;
	public bool singlePlayer;
/// <summary>
/// Snapshot of one pilot row from SmartFoxManager.pilotCharacteristics. The menu reads its current
/// and maximum values to draw the pilot bars and to decide which upgrades to offer.
/// </summary>
public class PilotInfo{
	private AirplaneSelectionMenu menu;
	
	public int indexArray;
	/// <summary>
	/// Not read from the server row, so pilot upgrades are quoted and checked against this value.
	/// </summary>
	public int price = 1000;
	public ISFSObject characteristics;
	
	public string name;
	
	public int parachute, maxParachute;
	public int weapon, maxWeapon;
	public int armament, maxArmament;
	
	public int index;
	
	public bool pendingUpgrade;
	public int idpilots;
	
	/// <summary>
	/// Loads data only in multiplayer and only for a non-zero id. In single player the name stays
	/// null and every value stays 0. After loading, idpilots is replaced by the id stored in the
	/// row itself.
	/// </summary>
	public PilotInfo(AirplaneSelectionMenu menu, int indexArray, int idpilots, string name){
		this.menu = menu;
		this.indexArray = indexArray;
		this.idpilots = idpilots;
		if(!menu.singlePlayer && idpilots != 0){
			int pilotIndex = SmartFoxManager.findPilotIndex(idpilots);
		this.index = pilotIndex;
		UpdateCharacteristics();
		
		this.idpilots = characteristics.GetInt("idpilots");
		this.name = name;
		}
	}
	
	/// <summary>
	/// Re-reads the row at index, which the purchase coroutines have just overwritten. It clears
	/// pendingUpgrade so another upgrade can be requested, and refreshes the savings label. Rows
	/// are looked up by position, so index must match the current pilotCharacteristics array.
	/// </summary>
	public void UpdateCharacteristics(){
		if(!menu.singlePlayer && this.idpilots != 0){
		pendingUpgrade = false;
		this.characteristics = SmartFoxManager.pilotCharacteristics.GetSFSObject(index);
		
		this.parachute = characteristics.GetInt("parachute"); 
		this.maxParachute = characteristics.GetInt("maxparachute"); 
		this.weapon = characteristics.GetInt("weapon");
		this.maxWeapon = characteristics.GetInt("maxweapon");
		this.armament = characteristics.GetInt("arm");
		this.maxArmament = characteristics.GetInt("maxarm");
		
		menu.youhavelb.Text = SmartFoxManager.Instance.savings.ToString ("#,0");
		}
	}
	
}

/// <summary>
/// Snapshot of one tank row from SmartFoxManager.tankCharacteristics, plus its ownership state. It
/// is used the same way PilotInfo is for pilots.
/// </summary>
public class TankInfo
{
	private AirplaneSelectionMenu menu;
	public ISFSObject characteristics;

	public int indexArray;
	public int minRank;
	public string name;
	public int speed;
	
	public int maxSpeed;
	public int agilidad;
	public int maxAgilidad;
	public int damage;
	public int maxDamage;
	
	public int distance;
	public int maxDistance;
	public int reload;
	public int maxReload;
	public int fuel;
	
	public int maxFuel;
	public string type;
	public int price;
	public int index;
	
	public bool bought, pendingPurchase, pendingUpgrade;
	
	public int idtanks;

	/// <summary>
	/// As with pilots, nothing is loaded in single player or for id 0. Minimum rank and price come
	/// from the row's "minRankId" and "price" keys, and the id is replaced by the row's own value.
	/// </summary>
	public TankInfo(AirplaneSelectionMenu menu, int indexArray, int idtanks, string name, string type)
	{
		this.menu = menu;
		this.indexArray = indexArray;
		this.idtanks = idtanks;
		if(!menu.singlePlayer && this.idtanks != 0){
		int tankIndex = SmartFoxManager.findTankIndex(idtanks);
		this.index = tankIndex;
		UpdateCharacteristics();
		SmartFoxManager.Log("idtanks");
		this.idtanks = characteristics.GetInt("idtanks");
		this.minRank = characteristics.GetInt("minRankId");
		this.price = characteristics.GetInt("price");
		SmartFoxManager.Log("listo");
		this.name = name;
		this.type = type;

		}

	}
	
	/// <summary>
	/// Copies current and maximum values from the row. The row's "man" key feeds agilidad.
	/// pendingUpgrade is cleared, but pendingPurchase is not.
	/// </summary>
	public void UpdateCharacteristics(){
		if(!menu.singlePlayer && this.idtanks != 0){
		pendingUpgrade = false;
		this.characteristics = SmartFoxManager.tankCharacteristics.GetSFSObject(index);
		SmartFoxManager.Log("speed");
		this.speed = characteristics.GetInt("speed");
		this.maxSpeed = characteristics.GetInt("maxspeed");
		this.agilidad = characteristics.GetInt("man");
		this.maxAgilidad = characteristics.GetInt("maxman");
		this.damage = characteristics.GetInt("damage");
		this.maxDamage = characteristics.GetInt("maxdamage");
		this.distance = characteristics.GetInt("distance");
		this.maxDistance = characteristics.GetInt("maxdistance");
	
		this.reload = characteristics.GetInt("reload");
		this.maxReload = characteristics.GetInt("maxreload");	
		this.fuel = characteristics.GetInt("fuel");
		this.maxFuel = characteristics.GetInt("maxfuel");
		// In tankBought, -1 means not owned and any other value means owned.
		this.bought = SmartFoxManager.tankBought[index]==-1?false:true;
	SmartFoxManager.Log("termine updatechacteristics");
		menu.youhavelb.Text = SmartFoxManager.Instance.savings.ToString ("#,0");
		}
	}
	
}

/// <summary>
/// Loading text owned by the mission manager, shown while the match is prepared.
/// </summary>
private GUIText loading{get{return GameManager.Instance().mmanager.loadingText;}}
/// <summary>
/// When connected, it reports the chosen plane and paint to the server as strings under "o" and
/// "t". A paint the player does not own is replaced by paint 0, which is also saved. When not
/// connected, it starts a connection instead of sending.
/// </summary>
public void SendNetworkConnection()
{	

	if (SmartFoxManager.IsConnected() )
	{
		if(SmartFoxManager.trialMode)
			AdMobMyAndroidAdapter.Instance().destroyBanner();
		
		ISFSObject parameters = new SFSObject();
		parameters.PutUtfString("o", ""+airplane.idaviones);
		if(!paintInfo.bought){
			PlayerPrefs.SetInt ("resourcePaintIndex"+airplane.idaviones, 0);
			PlayerPrefs.Save();
			resourcePaintIndex = 0;
			paintInfo = airplane.paints[resourcePaintIndex];
		}
		parameters.PutUtfString("t", ""+paintInfo.idPaint);
		SmartFoxManager.Connection.Send(new Sfs2X.Requests.ExtensionRequest("airplane", parameters));
		SmartFoxManager.Log("sending network connection resource:"+resourceIndex+" id:"+airplane.idaviones+" texture:"+paintInfo.idPaint);
	}else{
		connectMe();
	}
}

/// <summary>
/// A null result from the manager means the connection attempt started, so the listeners are
/// attached to catch its CONNECTION event. Any other result is returned to the caller without
/// registering.
/// </summary>
public string connectMe(){
	SmartFoxManager.Log("AirplaneSelectionMenu.cs ConnectMe()");
	string connectResult = SmartFoxManager.Instance.connectMe();
	if(connectResult == null){
		SmartFoxManager.Log("connectme result null");
		UnregisterSFSSceneCallbacks();
		RegisterSFSSceneCallbacks();
	}
	
	return connectResult;
}


/// <summary>
/// In multiplayer only an owned plane may continue. The scene is torn down, the loading text is
/// shown, and the report to the server is delayed through Invoke: by the ad timeout for trial
/// players without hidden ads, or by 0.1 s otherwise. Single player goes straight to the mission.
/// </summary>
public void ContinueButtonPressed()
{
	
	if(pressedContinue) return;
	
	pressedContinue = true;
	
	if(!singlePlayer){
		if(airplane.bought){
			loading.active = true;
			hideMe();
			if(SmartFoxManager.trialMode && !SmartFoxManager.hideAds){
				AdMobMyAndroidAdapter.Instance().DisplayLoadingAd(loading);
				Invoke("SendNetworkConnection",AdMobMyAndroidAdapter.Instance().timeOutInSeconds);
			}else{
				Invoke("SendNetworkConnection",.1f);
			}
		}else{
			alert.ShowAlert(false, LanguageScript.Instance.getLanguage("NotAllowedPlane"));	
		}
	}else{
		loading.active = true;
		hideMe();
		// In single player, resourceIndex 0 is the friendly plane and 1 is the captured enemy
		// plane, so the flag tells the mission which one was picked.
		GameManager.Instance().mmanager.LoadSinglePlayerMissionWithSelectedPlane(resourceIndex == 0);
	}
	pressedContinue = false;
	SmartFoxManager.Log("saliendo continuepress");
}

/// <summary>
/// Leaves the server before opening the invite-or-purchase panel, removing the handlers first so
/// the disconnect does not reach this menu.
/// </summary>
public void UnlockLevelOne()
{
	SmartFoxManager.Log("unlock level pressed");

	if (SmartFoxManager.IsConnected())
	{
		UnregisterSFSSceneCallbacks();
		SmartFoxManager.Instance.Disconnect();
	}
	GameManager.Instance().DisplayPanelInMenu("InviteOrPurchase");
	
}

/// <summary>
/// Same teardown as UnlockLevelOne, but it opens the points purchase panel.
/// </summary>
public void BuyPointsButton()
{
	SmartFoxManager.Log("buy points pressed");

	if (SmartFoxManager.IsConnected())
	{
		UnregisterSFSSceneCallbacks();
		SmartFoxManager.Instance.Disconnect();
	}
	GameManager.Instance().DisplayPanelInMenu("PurchasePoints");
}

/// <summary>
/// Built once by DoEnable and then reused. The friendly and enemy lists are indexed by
/// resourceIndex, and the tank lists by resourceTankIndex.
/// </summary>
public AirplaneInfo[] airplaneFriends;
public AirplaneInfo[] airplaneEnemies;
public TankInfo[] tankFriends;
public TankInfo[] tankEnemies;

/// <summary>
/// resourceIndex is saved under "resourceIndex" by SelectPlane and restored by DoEnable in
/// multiplayer. Single player always starts at 0. resourceTankIndex is saved by SelectTank but
/// starts from its current value. resourcePaintIndex is saved per plane.
/// </summary>
public int resourceIndex = 0;
public int resourceTankIndex = 0;
public int resourcePaintIndex = 0;
/// <summary>
/// The paint shown for the current airplane. SelectPlane, SelectPaint and the paint methods keep it
/// pointing into airplane.paints.
/// </summary>
private PaintInfo paintInfo;
public AirplaneInfo airplane;
public TankInfo tank;
public PilotInfo pilot;

/// <summary>
/// Single player has no economy, so the price, savings and rank requirement labels are hidden after
/// DoEnable and before the first plane is shown.
/// </summary>
public void ActivateSinglePlayer()
{
    singlePlayer = true;
	isFriend = true;
	
    DoEnable();

	rotationCamera.SetActive(true);
	pricelb.gameObject.SetActive(false);
	price.gameObject.SetActive(false);

	youhavelb.gameObject.SetActive(false);

	requires.gameObject.SetActive(false);
	requireslb.gameObject.SetActive(false);
	requireslbbg.gameObject.SetActive(false);
	if(lockedLabel.active) lockedLabel.SetActive(false);
   SelectPlane();
}

public SpriteText title;
public SpriteText type;
/// <summary>
/// Vehicle panel labels filled by SelectPlane, SelectTank and SelectPilot.
/// </summary>
public SpriteText price;
public SpriteText youhavelb;
public SpriteText pricelb;
public SpriteText requires;
public SpriteText requireslb;
public SpriteText requireslbbg;


/// <summary>
/// Paint panel labels, filled by SelectPaint in the same way the vehicle labels are filled.
/// </summary>
public SpriteText painttitle;
public SpriteText painttype;
public SpriteText paintprice;
public SpriteText paintyouhavelb;
public SpriteText paintpricelb;
public SpriteText paintrequires;
public SpriteText paintrequireslb;
public SpriteText paintrequireslbbg;


/// <summary>
/// Vehicle arrows, driven by ShowArrows, and paint arrows, driven by ShowPaintArrows. DisplayPaint
/// hides the vehicle pair, and closing the paint panel hides the paint pair.
/// </summary>
public UIButton left;
public UIButton right;
public UIButton leftPaint;
public UIButton rightPaint;
public UIButton continueButton, purchaseButton;


/// <summary>
/// The click sound plays even when tanks are already shown, but the early return skips rebuilding
/// the panels and the tab list. Otherwise the tank buttons replace the other category buttons after
/// insertionButton and the current tank is loaded.
/// </summary>
public void ShowTanks(){
	
	GameManager.Instance().PlayClick();
	if(displayingType == DisplayType.Tank) return;
	displayingType = DisplayType.Tank;
	pilotTopRightPanel.SetActive(false);
	airplaneTopRightPanel.SetActive(false);
	airplaneTopRightPaintPanel.SetActive(false);
	tankTopRightPanel.SetActive(true);
	
	RemoveButtons(airplaneButtons);
	RemoveButtons(parachuterButtons);
	RemoveButtons(paintingButtons);
	AddButtonsAt(insertionButton, tankButtons);
	SelectTank();
}


/// <summary>
/// Mirrors ShowTanks for airplanes: the airplane panel and buttons come back and the current plane
/// is reloaded.
/// </summary>
public void ShowAirplanes(){
	
	GameManager.Instance().PlayClick();
	if(displayingType == DisplayType.Airplane) return;
	displayingType = DisplayType.Airplane;
	pilotTopRightPanel.SetActive(false);
	airplaneTopRightPaintPanel.SetActive(false);
	airplaneTopRightPanel.SetActive(true);
	
	tankTopRightPanel.SetActive(false);
	RemoveButtons(tankButtons);
	RemoveButtons(parachuterButtons);
	RemoveButtons(paintingButtons);
	
	AddButtonsAt(insertionButton, airplaneButtons);
	SelectPlane();
}

/// <summary>
/// Mirrors ShowTanks for the pilot: the pilot panel and buttons come back and the pilot model is
/// loaded.
/// </summary>
public void ShowPilots(){
	
	GameManager.Instance().PlayClick();
	if(displayingType == DisplayType.Pilot) return;
	displayingType = DisplayType.Pilot;
	airplaneTopRightPanel.SetActive(false);
	airplaneTopRightPaintPanel.SetActive(false);
	
	tankTopRightPanel.SetActive(false);
	pilotTopRightPanel.SetActive(true);
	RemoveButtons(tankButtons);
	RemoveButtons(airplaneButtons);
	RemoveButtons(paintingButtons);
	
	AddButtonsAt(insertionButton, parachuterButtons);
	SelectPilot();
}

/// <summary>
/// List.Remove drops the first matching element. Buttons not in the list are ignored, so this is
/// safe to call for categories that are not shown.
/// </summary>
private void RemoveButtons(AutoSpriteControlBase[] buttons){
	foreach(AutoSpriteControlBase b in buttons){
		myButtons.Remove(b);
	}
}

/// <summary>
/// Removing first keeps repeated calls from duplicating buttons. For example, with [A, ins, B],
/// adding [x, y] gives [A, ins, x, y, B]. If insertionButton is missing, IndexOf returns -1 and the
/// buttons are inserted at the front.
/// </summary>
private void AddButtonsAt(AutoSpriteControlBase insertionButton, AutoSpriteControlBase[] buttons){
	RemoveButtons(buttons);
	myButtons.InsertRange(myButtons.IndexOf(insertionButton)+1, buttons);
}

/// <summary>
/// Airplane and tank upgrades are quoted at half the price and rounded with Mathf.RoundToInt, which
/// rounds .5 to even. For example, price 1001 gives 500.5, which shows as 500. The pilot is quoted
/// at its full price.
/// </summary>
public void needPointsPopup(){
	
	if(displayingType==DisplayType.Airplane){
		alert.ShowAlert(false, LanguageScript.Instance.getLanguage("NeedMorePoints")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(airplane.price/2f));
	}else if(displayingType==DisplayType.Tank){
		alert.ShowAlert(false, LanguageScript.Instance.getLanguage("NeedMorePoints")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(tank.price/2f));
	}else if(displayingType==DisplayType.Pilot){
		alert.ShowAlert(false, LanguageScript.Instance.getLanguage("NeedMorePoints")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(pilot.price));
	}
}




/// <summary>
/// Switches to the pilot view and opens the parachute upgrade with current 0 and max 1, so it is
/// always offered as not yet maxed.
/// </summary>
public void buyParachute(){
	ShowPilots();
	confirmPurchasePopup("parachute", 0 , 1);
}

/// <summary>
/// First-stage popup: it describes the tapped characteristic and the upgrade cost. At the maximum
/// it shows only the "maxed" text with no Cancel and attaches no accept handler. Otherwise
/// accepting opens confirmPurchasePopupNow with the same arguments.
/// </summary>
public void confirmPurchasePopup(string characteristic, int current, int max){
	if(displayingType==DisplayType.Airplane){
		// An unowned plane cannot be upgraded. If the buy button is visible, the player is offered
		// the plane purchase instead. Otherwise the plane is out of reach.
		if(!airplane.bought){
			if(buyAirplaneButton.gameObject.active){
				alert.ShowAlert(true, LanguageScript.Instance.getLanguage("BuyAirplaneFirst"));
				alert.accepted += delegate { BuyAirplane();};
			}else{
				alert.ShowAlert(false, LanguageScript.Instance.getLanguage("AirplaneNoAccess"));
			}
			return;
		}
		string end = " "+LanguageScript.Instance.getLanguage("UpgradeNowQ")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(airplane.price/2f);
		bool addCancel = true;
		if(current == max){
			end = "\n"+LanguageScript.Instance.getLanguage("UpgradedToMax");
			addCancel = false;
		}
		switch(characteristic){
		case "speed":
			alert.ShowAlert (addCancel, LanguageScript.Instance.getLanguage("AirSpeedDesc")+end);
			break;
		case  "arm":
			alert.ShowAlert (addCancel, LanguageScript.Instance.getLanguage("AirBulletsDesc")+end);
			break;
		case "man":
			alert.ShowAlert (addCancel, LanguageScript.Instance.getLanguage("AirManDesc")+end);
			break;
		case "bomb":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("AirBombsDesc")+end);
			break;
		case "fuel":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("AirFuelDesc")+end);
			break;
		}
		if(current!=max){
			alert.accepted += delegate { confirmPurchasePopupNow(characteristic,current,max);};
		}
		
	}else if(displayingType==DisplayType.Tank){
		// An unowned tank requires a parachute first. buyAirplaneButton also serves as the tank
		// buy button, because RepositionAll shows it in the tank view too, so its visibility means
		// the tank can be bought.
		if(!tank.bought){
			if(pilot.parachute == 0){
				alert.ShowAlert (true, LanguageScript.Instance.getLanguage("BeforeTank"));
				alert.accepted += delegate { buyParachute(); };
			}else	if(buyAirplaneButton.gameObject.active){
				alert.ShowAlert (true, LanguageScript.Instance.getLanguage("TankFirst"));
				alert.accepted += delegate { BuyAirplane(); };
			}else{
				alert.ShowAlert(false, LanguageScript.Instance.getLanguage("TankNoAccess"));
			}return;
		}
		string end = " "+LanguageScript.Instance.getLanguage("UpgradeNowQ")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(tank.price/2f);
		bool addCancel = true;
		if(current == max){
			end = "\n"+LanguageScript.Instance.getLanguage("TankMax");
			addCancel = false;
		}
		switch(characteristic){
		case "speed":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankSpeedDesc")+end);
			break;
		case  "damage":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankDamageDesc")+end);
			break;
		case "man":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankManDesc")+end);
			break;
		case "distance":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankDistanceDesc")+end);
			break;
		case "reload":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankReloadDesc")+end);
			break;
		case "fuel":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("TankFuelDesc")+end);
			break;
		}
		if(current!=max){
			alert.accepted += delegate { confirmPurchasePopupNow(characteristic,current,max);};
		}
	}else if(displayingType==DisplayType.Pilot){

		// Pilot upgrades quote the full pilot price and do not check ownership, since the pilot
		// always exists.
		string end = " "+LanguageScript.Instance.getLanguage("GetNowQ")+"\n"+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(pilot.price); 
		bool addCancel = true;
		if(current == max){
			end = "\n"+LanguageScript.Instance.getLanguage("PilotMaxUpgraded");
			addCancel = false;
		}
		switch(characteristic){
		case "parachute":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("PilotJumpDesc")+end);
			break;
		case  "weapon":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("PilotWeaponDesc")+end);
			break;
		case "arm":
			alert.ShowAlert(addCancel, LanguageScript.Instance.getLanguage("PilotBulletsDesc")+end);
			break;
		}
		if(current!=max){
			alert.accepted += delegate { confirmPurchasePopupNow(characteristic,current,max);};
		}
	}
}


/// <summary>
/// Second-stage confirmation. It repeats the ownership and maximum checks, then opens the cost
/// dialog only when no upgrade is pending for the item and no other confirmation is open. When
/// either of those conditions fails, nothing is shown.
/// </summary>
public void confirmPurchasePopupNow(string characteristic, int current, int max){
	
	if(displayingType==DisplayType.Airplane){
		if(!airplane.bought){
			if(buyAirplaneButton.gameObject.active){
				alert.ShowAlert(true, LanguageScript.Instance.getLanguage("BuyAirplaneFirst"));
				alert.accepted += delegate { BuyAirplane();};
			}else{
				alert.ShowAlert(false, LanguageScript.Instance.getLanguage("AirplaneNoAccess"));
			}
			return;
		}
		
		if(current == max){
			alert.ShowAlert(false,LanguageScript.Instance.getLanguage("UpgradedToMax"));
			return;
		}
		if(current != max && airplane.bought && !airplane.pendingUpgrade && !confirmPurchase){
			// Affordability uses integer half price while the dialog shows the rounded float half.
			// For example, price 1001 compares 500 against savings and displays 500.
			if(airplane.price/2 <= SmartFoxManager.Instance.savings){
				confirmCharacteristic = characteristic;
				confirmPurchase = true;
				alert.ShowAlert(true, ""+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(airplane.price/2f)+LanguageScript.Instance.getLanguage("Proceed"));
				// Cancel clears the pending choice. Accept marks the item pending and clears
				// confirmPurchase but keeps confirmCharacteristic, because the coroutine reads it
				// when it builds the form.
				alert.canceled += delegate {
					confirmPurchase = false;
					confirmCharacteristic = null;
				};
				alert.accepted += delegate {
					airplane.pendingUpgrade = true;
					confirmPurchase = false;
					StartCoroutine(serverBuyAirplaneCharacteristic());
				};
			}else{
				needPointsPopup();
			}}
	}else if(displayingType==DisplayType.Tank){
		if(!tank.bought){
			if(buyAirplaneButton.gameObject.active){
				alert.ShowAlert(true, LanguageScript.Instance.getLanguage("TankFirst"));
				alert.accepted += delegate { BuyAirplane(); };
			}else{
				alert.ShowAlert(false, LanguageScript.Instance.getLanguage("TankNoAccess"));
			}
			return;
		}
		if(current == max){
			alert.ShowAlert(false, LanguageScript.Instance.getLanguage("TankMax"));
			return;
		}
		if(current != max && tank.bought && !tank.pendingUpgrade && !confirmPurchase){
			if(tank.price/2 <= SmartFoxManager.Instance.savings){
				confirmCharacteristic = characteristic;
				confirmPurchase = true;
				alert.ShowAlert(true, ""+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(tank.price/2f)+LanguageScript.Instance.getLanguage("Proceed"));
				alert.canceled += delegate {
					confirmPurchase = false;
					confirmCharacteristic = null;
				};
				alert.accepted += delegate {
					tank.pendingUpgrade = true;
					confirmPurchase = false;
					StartCoroutine(serverBuyTankCharacteristic());
				};
			}else{
				needPointsPopup();
			}
			}
	}else if(displayingType==DisplayType.Pilot){
		
		if(current == max){
			alert.ShowAlert(false, LanguageScript.Instance.getLanguage("SpecToMax"));
			return;
		}
		if(current != max && !pilot.pendingUpgrade && !confirmPurchase){
			if(pilot.price <= SmartFoxManager.Instance.savings){
				confirmCharacteristic = characteristic;
				confirmPurchase = true;
				alert.ShowAlert(true, ""+LanguageScript.Instance.getLanguage("ItWillCost")+" "+Mathf.RoundToInt(pilot.price)+LanguageScript.Instance.getLanguage("Proceed"));
				alert.canceled += delegate {
					confirmPurchase = false;
					confirmCharacteristic = null;
				};
				alert.accepted += delegate {
					pilot.pendingUpgrade = true;
					confirmPurchase = false;
					StartCoroutine(serverBuyPilotCharacteristic());
				};
			}else{
				needPointsPopup();
			}
			}
	}
}



/// <summary>
/// Posts the plane id and characteristic name. A successful reply carries a marker, the plane id,
/// the characteristic, the new value and the new savings. The value is written into the shared row,
/// and UpdateCharacteristics and RepositionAll redraw the bars. pendingUpgrade is cleared only
/// through that UpdateCharacteristics call.
/// </summary>
private IEnumerator serverBuyAirplaneCharacteristic(){
	
	SmartFoxManager.LogError ("buying airplane characteristic:"+confirmCharacteristic);
	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idaviones", airplane.idaviones);
	form.AddField("characteristic", confirmCharacteristic);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buycharacteristic.php", form))
	{
		yield return serverWWW;
		
		SmartFoxManager.LogError("received from server");
		
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			SmartFoxManager.LogError("content:"+content);
			if (!string.IsNullOrEmpty(content))
			{
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idaviones = int.Parse(list[j++]);
					string charac = list[j++];
					int newvar = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					SmartFoxManager.airplaneCharacteristics.GetSFSObject(SmartFoxManager.findAirplaneIndex(idaviones)).PutInt(charac,newvar);
					airplane.UpdateCharacteristics();
					RepositionAll();
				}
			}
		}else {
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}
	
}

/// <summary>
/// Tank version of the characteristic purchase, with the same reply layout.
/// TankInfo.UpdateCharacteristics clears pendingUpgrade and also re-reads ownership.
/// </summary>
private IEnumerator serverBuyTankCharacteristic(){
	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idtanks", tank.idtanks);
	form.AddField("characteristic", confirmCharacteristic);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buytankcharacteristic.php", form))
	{
		yield return serverWWW;
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			if (!string.IsNullOrEmpty(content))
			{
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idtanks = int.Parse(list[j++]);
					string charac = list[j++];
					int newvar = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					SmartFoxManager.tankCharacteristics.GetSFSObject(SmartFoxManager.findTankIndex(idtanks)).PutInt(charac,newvar);
					tank.UpdateCharacteristics();
					RepositionAll();
				}
			}
		}else {
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}
	
}

/// <summary>
/// Pilot version of the characteristic purchase. It identifies the pilot by idpilots and uses the
/// same five-field reply.
/// </summary>
private IEnumerator serverBuyPilotCharacteristic(){
	
	SmartFoxManager.LogError ("buy pilot characteristic:"+confirmCharacteristic);
	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idpilots", pilot.idpilots);
	form.AddField("characteristic", confirmCharacteristic);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buypilotcharacteristic.php", form))
	{
		yield return serverWWW;
		SmartFoxManager.LogError ("serverBuyPilotCharacteristic");
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			SmartFoxManager.LogError("serverBuyPilotCharacteristic:"+content);
			if (!string.IsNullOrEmpty(content))
			{
				
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idpilots = int.Parse(list[j++]);
					string charac = list[j++];
					int newvar = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					SmartFoxManager.pilotCharacteristics.GetSFSObject(SmartFoxManager.findPilotIndex(idpilots)).PutInt(charac,newvar);
					pilot.UpdateCharacteristics();
					RepositionAll();
				}
			}
		}else {
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}
	
}

/// <summary>
/// The confirmation dialog starts the purchase coroutine and marks the item pendingPurchase.
/// RepositionAll uses that flag to keep the Continue and buy buttons hidden until ownership is
/// confirmed. Tanks require a parachute upgrade first. The pilot view offers nothing to buy.
/// </summary>
public void BuyAirplane(){
	
	SmartFoxManager.LogError ("buy airplane called");
	if(displayingType==DisplayType.Airplane){
		alert.ShowAlert(true, ""+LanguageScript.Instance.getLanguage("ItWillCost")+" "+airplane.price+LanguageScript.Instance.getLanguage("Proceed"));
		alert.accepted += delegate {
		airplane.pendingPurchase = true;
		StartCoroutine(serverBuyAirplane());
		};
	}else if(displayingType==DisplayType.Tank){
		if(pilot.parachute == 0){
			alert.ShowAlert (true, LanguageScript.Instance.getLanguage("BeforeTank"));
			alert.accepted += delegate { buyParachute(); };
		}else{
		alert.ShowAlert(true, ""+LanguageScript.Instance.getLanguage("ItWillCost")+" "+tank.price+LanguageScript.Instance.getLanguage("Proceed"));
		alert.accepted += delegate {
			tank.pendingPurchase = true;
			StartCoroutine(serverBuyTank());
		};
		}
	}else if(displayingType==DisplayType.Pilot){
	}
}



/// <summary>
/// A successful reply gives a marker, the plane id and the new savings. The plane's slot in
/// airplaneBought becomes 1. RepositionAll's pendingPurchase branch then sees the slot is no longer
/// -1, flips the plane to owned and shows Continue.
/// </summary>
private IEnumerator serverBuyAirplane()
{	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idaviones", airplane.idaviones);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buyairplane.php", form))
	{
		yield return serverWWW;
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			if (!string.IsNullOrEmpty(content))
			{
				
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idaviones = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					SmartFoxManager.airplaneBought[SmartFoxManager.findAirplaneIndex(idaviones)] = 1;
					airplane.UpdateCharacteristics();
					RepositionAll();
				}
			}
		}else {
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}
}

/// <summary>
/// Same flow for tanks. Here tank.UpdateCharacteristics re-reads tankBought, so tank.bought is
/// already true when RepositionAll runs.
/// </summary>
private IEnumerator serverBuyTank()
{
	WWWForm form = new WWWForm();
	form.AddField("version", "1");
	SmartFoxManager.addLoginInfo(form);
	form.AddField("idtanks", tank.idtanks);
	
	using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/buytank.php", form))
	{
		yield return serverWWW;
		if (string.IsNullOrEmpty(serverWWW.error))
		{
			string content = serverWWW.text.Trim();
			if (!string.IsNullOrEmpty(content))
			{
				
				string[] list = content.Split(',');
				int j = 0;
				if (list[j++] != "error")
				{
					int idtanks = int.Parse(list[j++]);
					int savings = int.Parse(list[j++]);
					SmartFoxManager.Instance.savings = savings;
					SmartFoxManager.tankBought[SmartFoxManager.findTankIndex(idtanks)] = 1;
					tank.UpdateCharacteristics();
					RepositionAll();
				}
			}
		}else {
			SmartFoxManager.LogError("Error purchasing characteristic:"+serverWWW.error);
		}
	}

}



/// <summary>
/// Redraws the bars for the shown category and works out which of the Continue, buy and locked
/// controls to show. In multiplayer the checks run in this order: owned, purchase pending, rank too
/// low, affordable, unaffordable. The first one that matches decides the buttons.
/// </summary>
public void RepositionAll(){
	if(displayingType==DisplayType.Airplane){
		//airplane
		speed.setBars(airplane.speed, airplane.maxSpeed);
		man.setBars(airplane.agilidad, airplane.maxAgilidad);
		arm.setBars(airplane.armament, airplane.maxArmament);
		bomb.setBars(airplane.bomb, airplane.maxBomb);
		fuel.setBars(airplane.fuel, airplane.maxFuel);
unlockGameButton.gameObject.SetActive (false);
		buyAirplaneButton.gameObject.SetActive(false);
		// The single-player branch has no purchases. The friendly plane (index 0) can continue,
		// while the captured plane (index 1) shows the locked label and leaves Continue hidden, as
		// SelectPlane left it.
		if(!singlePlayer){
			if(SmartFoxManager.allowPurchases){
				purchaseButton.gameObject.SetActive(true);
			}
		if(airplane.bought){
			if(lockedLabel.active) lockedLabel.SetActive(false);
			continueButton.gameObject.SetActive(true);
		}else if(airplane.pendingPurchase){
			continueButton.gameObject.SetActive(false);
			buyAirplaneButton.gameObject.SetActive(false);
			// A confirmed purchase shows up as the plane's bought slot no longer being -1. That is
			// when the pending flag becomes ownership and the price label reads "in hangar".
			if(SmartFoxManager.airplaneBought[airplane.index]!=-1){
					airplane.pendingPurchase = false;
					airplane.bought = true;
					pricelb.Text = LanguageScript.Instance.getLanguage("InHangar");
				youhavelb.Text = SmartFoxManager.Instance.savings.ToString ("#,0");
				continueButton.gameObject.SetActive(true);
			}
		}else if(airplane.minRank > SmartFoxManager.Instance.rankId){
			if(!lockedLabel.active) lockedLabel.SetActive(true);
			// A locked item also turns its price red when the player cannot afford it. The colour
			// is only assigned when it differs.
			if(airplane.price > SmartFoxManager.Instance.savings && pricelb.Color != requiredColor)
				pricelb.Color = requiredColor;
		}else if(airplane.price <= SmartFoxManager.Instance.savings){
			if(lockedLabel.active) lockedLabel.SetActive(false);
			continueButton.gameObject.SetActive(false);
			buyAirplaneButton.gameObject.SetActive(true);
			buyAirplaneButton.Text = LanguageScript.Instance.getLanguage("BuyAirplane");
		}else if(airplane.price > SmartFoxManager.Instance.savings && pricelb.Color != requiredColor){pricelb.Color = requiredColor;}
		}else{
			buyAirplaneButton.gameObject.SetActive(false);
			if(resourceIndex != 1){
				if(lockedLabel.active) lockedLabel.SetActive(false);
				continueButton.gameObject.SetActive(true);
				unlockGameButton.gameObject.SetActive (false);
			}
			else if(!lockedLabel.active) lockedLabel.SetActive(true);
			
		}
	}else if(displayingType==DisplayType.Tank){
		//tanks
		tankSpeed.setBars(tank.speed, tank.maxSpeed);
		tankMan.setBars(tank.agilidad, tank.maxAgilidad);
		tankDistance.setBars(tank.distance, tank.maxDistance);
		tankDamage.setBars(tank.damage, tank.maxDamage);
		tankReload.setBars(tank.reload, tank.maxReload);
		tankFuel.setBars(tank.fuel, tank.maxFuel);
		unlockGameButton.gameObject.SetActive (false);
		buyAirplaneButton.gameObject.SetActive(false);
		if(SmartFoxManager.allowPurchases){
			purchaseButton.gameObject.SetActive(true);
		}
		if(tank.bought){
			if(lockedLabel.active) lockedLabel.SetActive(false);
			// Continue needs an owned airplane even in the tank and pilot views, because the match
			// is entered with the selected plane.
			if(airplane.bought)
				continueButton.gameObject.SetActive(true);
			else
				continueButton.gameObject.SetActive(false);
		}else if(tank.pendingPurchase){
			continueButton.gameObject.SetActive(false);
			buyAirplaneButton.gameObject.SetActive(false);
			if(SmartFoxManager.tankBought[tank.index]!=-1){
					tank.pendingPurchase = false;
					tank.bought = true;
					pricelb.Text = LanguageScript.Instance.getLanguage("InHangar");
					youhavelb.Text = SmartFoxManager.Instance.savings.ToString ("#,0");
					if(airplane.bought)
						continueButton.gameObject.SetActive(true);
					else
						continueButton.gameObject.SetActive(false);
			}
		}else if(tank.minRank > SmartFoxManager.Instance.rankId){
			if(!lockedLabel.active) lockedLabel.SetActive(true);
			if(tank.price > SmartFoxManager.Instance.savings && pricelb.Color != requiredColor)
				pricelb.Color = requiredColor;
		}else if(tank.price <= SmartFoxManager.Instance.savings){
			if(lockedLabel.active) lockedLabel.SetActive(false);
			continueButton.gameObject.SetActive(false);
			buyAirplaneButton.gameObject.SetActive(true);
			buyAirplaneButton.Text = LanguageScript.Instance.getLanguage("BuyTank");
		}else if(tank.price > SmartFoxManager.Instance.savings && pricelb.Color != requiredColor){pricelb.Color = requiredColor;}
	}else if(displayingType==DisplayType.Pilot){
		//pilot
		pilotParachute.setBars(pilot.parachute, pilot.maxParachute);
		// The pilot rows unlock in a chain: the weapon row appears only once the parachute level
		// is above 0, and the armament row only once the weapon level is above 0.
		if(pilot.parachute == 0){
			pilotWeapon.transform.parent.gameObject.SetActive(false);
			pilotArmament.transform.parent.gameObject.SetActive(false);
		}else{
			pilotWeapon.transform.parent.gameObject.SetActive(true);
			pilotWeapon.setBars(pilot.weapon, pilot.maxWeapon);
			if(pilot.weapon == 0){
				pilotArmament.transform.parent.gameObject.SetActive(false);
			}else{
				pilotArmament.transform.parent.gameObject.SetActive(true);
				pilotArmament.setBars(pilot.armament, pilot.maxArmament);
			}
		}
		unlockGameButton.gameObject.SetActive (false);
		buyAirplaneButton.gameObject.SetActive(false);
		if(SmartFoxManager.allowPurchases){
			purchaseButton.gameObject.SetActive(true);
		}
		if(lockedLabel.active) lockedLabel.SetActive(false);
		if(airplane.bought)
			continueButton.gameObject.SetActive(true);
		else
			continueButton.gameObject.SetActive(false);
		
	}
}


/// <summary>
/// Applies a paint by its id to the PropellerManager under the preview model, then rebuilds the
/// pilot figure and shows the wings. It does nothing when no model is loaded, so it must run after
/// one of the Load*FromCache methods.
/// </summary>
public void ChangeTexture(int textureId)
{
	if(displayingObject != null){
		PropellerManager pm = displayingObject.GetComponentInChildren<PropellerManager>();
		if(pm != null){
			pm.SetTexture(textureId);
			pm.CreatePilot();
			pm.ShowOffWings(true);
		}
	}
	
}


/// <summary>
/// Replaces the preview with the pilot prefab at half scale, lowered by 0.37 on the platform.
/// DestroyImmediate removes the old model at once so the platform never holds two.
/// </summary>
private void LoadPilotFromCache(bool friend){
	
	if(displayingObject != null)
		DestroyImmediate(displayingObject);
	if(friend){
		platform.parent = friendPosition;
		platform.localPosition = Vector3.zero;
		platform.localRotation = Quaternion.identity;
	
		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadPilot(), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y, 0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localScale = Vector3.one/2;
	displayingObject.transform.localPosition = new Vector3(0,-0.37f,0);
		displayingObject.transform.localRotation = Quaternion.Euler(0,0,0);
	// Removes the Rigidbody so the preview is not moved by physics.
	Destroy (displayingObject.rigidbody);
	
		ActivateShadow();
	}else{
		// On the enemy side the light source is also parented to the platform, so it follows the
		// enemy anchor.
		platform.parent = enemyPosition;
		lightSource.parent = platform;
		
		platform.localPosition = Vector3.zero;
		platform.localRotation = Quaternion.identity;

		
		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadPilot(), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y,0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localScale = Vector3.one/2;
	displayingObject.transform.localPosition = new Vector3(0,-0.37f,0);
		displayingObject.transform.localRotation = Quaternion.Euler(0, 0,0);
	Destroy (displayingObject.rigidbody);
		ActivateShadow();
	}
	
}

/// <summary>
/// Same replacement for tanks. The prefab is chosen by the tank's indexArray from GameManager.tanks
/// and halved from its own prefab scale. The friendly and enemy sides use different vertical
/// offsets.
/// </summary>
private void LoadTankFromCache(int index, bool friend){
	
	if(displayingObject != null)
		DestroyImmediate(displayingObject);
	if(friend){
		platform.parent = friendPosition;
		platform.localPosition = Vector3.zero;
		platform.localRotation = Quaternion.identity;

		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadTank(tankFriends[index].indexArray), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y, 0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localScale = displayingObject.transform.localScale/2;
		displayingObject.transform.localPosition = new Vector3(0,0.25f,0);
		displayingObject.transform.localRotation = Quaternion.Euler(0,0,0);
		Destroy (displayingObject.rigidbody);
		ActivateShadow();
	}else{
		platform.parent = enemyPosition;
		lightSource.parent = platform;
		platform.localPosition = Vector3.zero;
		platform.localRotation = Quaternion.identity;

		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadTank(tankEnemies[index].indexArray), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y, 0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localScale = displayingObject.transform.localScale/2;
		displayingObject.transform.localPosition = new Vector3(0,0.1f,0);
		displayingObject.transform.localRotation = Quaternion.Euler(0,0,0);
		Destroy (displayingObject.rigidbody);
		ActivateShadow();
	}
}

/// <summary>
/// Same replacement for airplanes. The plane prefab is looked up by its id, and the matching
/// building set is switched on. The X tilt is set again in local space after parenting, so it is
/// relative to the platform rather than to the world.
/// </summary>
private void LoadAirplaneFromCache(int index, bool friend){
	
	if(displayingObject != null)
		DestroyImmediate(displayingObject);

	if(friend){
		
        friendBuildings.SetActive(true);
		platform.parent = friendPosition;
		platform.localPosition = Vector3.zero;

		platform.localRotation = Quaternion.identity;

		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadPlane(airplaneFriends[index].idaviones), platform.position, Quaternion.Euler(344.2439f, platform.rotation.eulerAngles.y, 0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localRotation = Quaternion.Euler (344.2439f,0,0);
		Destroy (displayingObject.rigidbody);
		ActivateShadow();
	
	}else{
        // In single player the captured enemy plane is still shown at the friendly anchor with the
        // friendly buildings.
        if (singlePlayer)
        {
            friendBuildings.SetActive(true);
            platform.parent = friendPosition;
        }
        else
        {
            enemyBuildings.SetActive(true);
            platform.parent = enemyPosition;
        }
		lightSource.parent = platform;
		platform.localPosition = Vector3.zero;
		platform.localRotation = Quaternion.identity;
		displayingObject = (GameObject)ObjectInstantiator.Instantiate(LoadPlane(airplaneEnemies[index].idaviones), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y,0));
		displayingObject.transform.parent = platform;
		displayingObject.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
		Destroy (displayingObject.rigidbody);
		ActivateShadow();
	}
	
}

/// <summary>
/// The airplane prefab is looked up by plane id, the tank prefab by array position, and the pilot
/// uses one shared prefab.
/// </summary>
private GameObject LoadPlane(int idavion){
	return GameManager.Instance().fromAvionIdToGameObject(idavion);
}
private GameObject LoadTank(int index){
	return GameManager.Instance().tanks[index];
}

private GameObject LoadPilot(){
	return GameManager.Instance().pilot;
}


/// <summary>
/// Tears down the preview before the match loads: camera, platform, background component, terrain
/// and model. It expects terrain to still exist. Afterwards terrain is null, which OnConnectionLost
/// checks, and the disabled camera makes OnGUI stop handling input.
/// </summary>
void hideMe(){
	
	cameraSelectPlane.enabled = false;
	platform.gameObject.SetActive(false);
	GetComponent<GUIBackground>().enabled = false;
	cameraSelectPlane.gameObject.SetActive(false);
	terrain.SetActive(false);
	DestroyImmediate(terrain);
	terrain = null;
	DestroyImmediate (displayingObject);
	displayingObject = null;
}

/// <summary>
/// Only when the quality setting uses projector shadows does it point the CharacterShadow on the
/// light source at the new preview model.
/// </summary>
private void ActivateShadow(){
	if(QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.Projector){
		if(displayingObject == null) return;
		if(lightSource != null){
			CharacterShadow shadow = lightSource.GetComponent<CharacterShadow>();
			if(shadow != null){
				shadow.target = displayingObject;
				shadow.enabled = true;
			}
		}
	}
}

public int displayingIndex;
public GameObject displayingObject;

/// <summary>
/// Prepares the menu for either mode. The pilot is rebuilt every time so it reflects the current
/// pilot row, while the airplane and tank lists are built only on the first call and then reused.
/// The tab list is rebuilt with the airplane buttons and focus starts on its first entry.
/// </summary>
public void DoEnable() {

	tankTopRightPanel.SetActive(false);
	pilotTopRightPanel.SetActive(false);
    // Multiplayer restores the last plane the player looked at. Single player always starts on the
    // friendly plane.
    resourceIndex = singlePlayer ? 0 : PlayerPrefs.GetInt("resourceIndex", 0);
	if(lockedLabel.active) lockedLabel.SetActive(false);
	pilot = new PilotInfo(this,0,1,"Pilot");
    

		// The null check keeps the existing info objects, including their pending flags, when the
		// menu is enabled again.
		if(airplaneFriends == null){
#region airplanes
			airplaneFriends = new AirplaneInfo[7]; 
			airplaneFriends[0] = new AirplaneInfo(this,0,0,"Airco DH2","Fighter",2,3,2,1,1);
			airplaneFriends[1] = new AirplaneInfo(this,7,7,"Nieport XI","Fighter",2,2,3,1,1);
			airplaneFriends[2] = new AirplaneInfo(this,3,3,"SPAD XIII","Fighter",3,2,3,1,1);
			airplaneFriends[3] = new AirplaneInfo(this,4,4,"Nieport XVII","Fighter",2,3,4,1,1);
			airplaneFriends[4] = new AirplaneInfo(this,8,8,"SE5a","Fighter",2,3,4,1,1);
			airplaneFriends[5] = new AirplaneInfo(this,10,10,"Sopwith Tripehound","Fighter",2,3,4,1,1);
			airplaneFriends[6] = new AirplaneInfo(this,13,41,"Sopwith Camel F.1","Fighter",2,3,4,1,1);
			
			airplaneEnemies = new AirplaneInfo[7];
			airplaneEnemies[0] = new AirplaneInfo(this,1,2,"Fokker E.III","Fighter",2,3,2,1,1);
			airplaneEnemies[1] = new AirplaneInfo(this,2,1,"Albatros D.III","Fighter",3,2,3,1,1);
			airplaneEnemies[2] = new AirplaneInfo(this,5,6,"Pfalz D.III","Fighter",2,3,4,1,1);
			airplaneEnemies[3] = new AirplaneInfo(this,6,5,"Albatros D.V","Fighter",2,3,4,1,1);
			airplaneEnemies[4] = new AirplaneInfo(this,9,9,"Fokker Dr.I","Fighter",2,3,4,1,1);
			airplaneEnemies[5] = new AirplaneInfo(this,11,11,"Fokker D.VII","Fighter",2,3,4,1,1);
			airplaneEnemies[6] = new AirplaneInfo(this,12,46,"Siemens Schuckert IV","Fighter",2,3,4,1,1);
#endregion

		}
		if(tankFriends == null){
#region tanks
			tankFriends = new TankInfo[1];
			tankFriends[0] = new TankInfo(this,0,1,"Renault FT 17","Tank");
			tankEnemies = new TankInfo[1];
			tankEnemies[0] = new TankInfo(this,1,2,"Renault FT 17","Tank");
#endregion

		}
		type.Text = LanguageScript.Instance.getLanguage("Fighter", type);
        price.Text = LanguageScript.Instance.getLanguage("Price", price);
		if(!singlePlayer){
	youhavelb.Text = SmartFoxManager.Instance.savings.ToString ("#,0");
		}
	// The banner is closed two seconds later rather than immediately.
	base.Invoke("hideBanner",2);

	// Starting from the fixed buttons drops any category buttons left over from the previous view.
	myButtons = new List<AutoSpriteControlBase>(buttons);
	AddButtonsAt(insertionButton,airplaneButtons);
	tabIndex = 0;
	SelectButton();
	doneEnabled = true;
}

/// <summary>
/// Puts the focused UIButton in its OVER state and every other UIButton in NORMAL, then hands focus
/// to the focused control. Controls that are not UIButtons only receive focus, with no state
/// change.
/// </summary>
public void SelectButton(){
	foreach(AutoSpriteControlBase g in myButtons){
		if(g is UIButton){
			((UIButton)g).SetControlState((myButtons[tabIndex]==g)?UIButton.CONTROL_STATE.OVER:UIButton.CONTROL_STATE.NORMAL);
		}
		if(myButtons[tabIndex]==g){
			UIManager.instance.FocusObject = myButtons[tabIndex];
		}
	}
}

/// <summary>
/// Removes the preview model so it does not outlive the menu. Clearing doneEnabled blocks OnGUI
/// until DoEnable runs again.
/// </summary>
void OnDisable(){
	if(displayingObject != null){
		DestroyImmediate(displayingObject);
		displayingObject = null;
	}
	doneEnabled = false;
}

/// <summary>
/// Paint index in effect when the paint panel opened, restored by CancelPaint.
/// </summary>
int originalPaint;

/// <summary>
/// Refreshes the paint panel for resourcePaintIndex. The buy button appears only when the plane is
/// owned and the player's rank meets the paint's requirement. An owned paint is saved as the
/// plane's choice as soon as it is shown.
/// </summary>
private void SelectPaint(){
	AdMobMyAndroidAdapter.Instance().destroyBanner();
	continueButton.gameObject.SetActive(false);
	ShowPaintArrows();
	paintpricelb.Color = okColor;
	paintInfo = airplane.paints[resourcePaintIndex];
	painttitle.Text = ""+paintInfo.paintName+"";
// The "#,#" format renders 0 as an empty string and groups thousands, so 1500 becomes 1,500.
paintpricelb.Text = paintInfo.bought?LanguageScript.Instance.getLanguage("InHangar", pricelb):""+paintInfo.price.ToString ("#,#");
	buyPaintButton.gameObject.SetActive(airplane.bought && !(paintInfo.requiredRank > SmartFoxManager.Instance.rankId));
		
		if(paintInfo.bought){

		PlayerPrefs.SetInt ("resourcePaintIndex"+airplane.idaviones, resourcePaintIndex);
		PlayerPrefs.Save();
			buyPaintButton.Text = LanguageScript.Instance.getLanguage("Select");
			buyPaintButton.text = LanguageScript.Instance.getLanguage("Select");
		}else{
			buyPaintButton.Text = LanguageScript.Instance.getLanguage("Buy");
			buyPaintButton.text = LanguageScript.Instance.getLanguage("Buy");
		}
		
	if(paintInfo.requiredRank > SmartFoxManager.Instance.rankId){
		// A required rank of 32 or more shows the "available soon" text instead of a rank name.
		if(paintInfo.requiredRank >= 32){
			paintrequireslb.Text = LanguageScript.Instance.getLanguage("AvailableSoon");
		}else{
			paintrequireslb.Text = ""+Ranks.getRankName(paintInfo.requiredRank)+" ("+paintInfo.requiredRank+")";
		}
		paintrequireslbbg.Text = paintrequireslb.Text;
		if(!paintrequires.gameObject.activeSelf){
			paintrequires.gameObject.SetActive(true);
			paintrequireslb.gameObject.SetActive(true);
			paintrequireslbbg.gameObject.SetActive(true);
		}
	}else{
		if(paintrequires.gameObject.activeSelf){
			paintrequires.gameObject.SetActive(false);
			paintrequireslb.gameObject.SetActive(false);
			paintrequireslbbg.gameObject.SetActive(false);
		}
	}
	ChangeTexture(paintInfo.idPaint);
}


/// <summary>
/// Entry point for multiplayer once the team reply arrives. It returns before registering listeners
/// when either airport is missing. Otherwise it picks the side, fills the player, rank, savings and
/// squadron labels and shows the plane. On a first visit it chains the three tutorials, each one
/// opening the next when accepted.
/// </summary>
public void ActivateWithTeam(bool team){
	
		singlePlayer = false;
	SmartFoxManager.LogError ("activate team:"+team);
	DoEnable();
	if(airportEnemy == null || airportFriend == null) return;
	RegisterSFSSceneCallbacks();
	isFriend = team;
	rotationCamera.SetActive(true);
	if(lockedLabel.active) lockedLabel.SetActive(false);
	lbName.Text = SmartFoxManager.Instance.gamePlayer;
	lbRank.Text = ""+SmartFoxManager.Instance.rankName+" ("+SmartFoxManager.Instance.rankId+")";
	youhavelb.Text = "$"+SmartFoxManager.Instance.savings.ToString ("#,0");
	if(SmartFoxManager.Instance.myClanId != -1)
		lbSquadronName.Text = SmartFoxManager.Instance.myClanName;
	SelectPlane();
	
	if(PlayerPrefs.GetInt("tutorial1",0)==0){
		
		tutorial1.ShowTutorial(LanguageScript.Instance.getLanguage("TutorialH1"));
		tutorial1.accepted += delegate {
			tutorial2.ShowTutorial(LanguageScript.Instance.getLanguage("TutorialH2"));
			tutorial2.accepted += delegate {
				tutorial3.ShowTutorial(LanguageScript.Instance.getLanguage("TutorialH3"));
			};
		};
	}
	
}


/// <summary>
/// Shows the airplane at resourceIndex and saves the index. Single player uses fixed slots: 0 is
/// the first friendly plane and 1 is enemy plane 1 with the "captured" suffix, both with paint 0.
/// Multiplayer uses the side's list and the saved paint.
/// </summary>
private void SelectPlane(){
	AdMobMyAndroidAdapter.Instance().destroyBanner();
	
	continueButton.gameObject.SetActive(false);
	PlayerPrefs.SetInt ("resourceIndex", resourceIndex);
	PlayerPrefs.Save();
	ShowArrows();
	if(singlePlayer){
		airportFriend.SetActive(true);
		
		requires.gameObject.SetActive(false);
		requireslb.gameObject.SetActive(false);
		requireslbbg.gameObject.SetActive(false);
		if(resourceIndex == 0){
			airplane = airplaneFriends[resourceIndex];
			resourcePaintIndex = 0;
			title.Text = ""+airplane.name+"";
			pricelb.Text = ""+airplane.price.ToString ("#,#");
			LoadAirplaneFromCache(0,true);
		}else{
			airplane = airplaneEnemies[resourceIndex];
			resourcePaintIndex = 0;
			title.Text = ""+airplane.name+""+LanguageScript.Instance.getLanguage("Captured", title);
			pricelb.Text = ""+airplane.price.ToString ("#,#");
			LoadAirplaneFromCache(1,false);
		}
		paintInfo = airplane.paints[resourcePaintIndex];
		ChangeTexture(paintInfo.idPaint);
		RepositionAll();
		
		return;
		
	}
	pricelb.Color = okColor;
	if(isFriend){
		airplane = airplaneFriends[resourceIndex];
		// The saved paint index is clamped to the plane's last paint. For example, a saved 5 with
		// 3 paints becomes 2. A paint the player does not own falls back to 0 and is saved.
		resourcePaintIndex = Mathf.Min(PlayerPrefs.GetInt ("resourcePaintIndex"+airplane.idaviones, 0),airplane.paints.Count-1);
		paintInfo = airplane.paints[resourcePaintIndex];
		if(!paintInfo.bought){
		PlayerPrefs.SetInt ("resourcePaintIndex"+airplane.idaviones, 0);
		PlayerPrefs.Save();
			resourcePaintIndex = 0;
			paintInfo = airplane.paints[resourcePaintIndex];
		}
			airportFriend.SetActive(true);
	}else{
	airplane = airplaneEnemies[resourceIndex];
		resourcePaintIndex = Mathf.Min(PlayerPrefs.GetInt ("resourcePaintIndex"+airplane.idaviones, 0),airplane.paints.Count-1);
		paintInfo = airplane.paints[resourcePaintIndex];
		if(!paintInfo.bought){
		PlayerPrefs.SetInt ("resourcePaintIndex"+airplane.idaviones, 0);
		PlayerPrefs.Save();
			resourcePaintIndex = 0;
			paintInfo = airplane.paints[resourcePaintIndex];
		}
			airportEnemy.SetActive(true);
	}
	title.Text = ""+airplane.name+"";
	pricelb.Text = airplane.bought?LanguageScript.Instance.getLanguage("InHangar", pricelb):""+airplane.price.ToString ("#,#");
	// The rank requirement labels are shown only when the plane's minimum rank is above the
	// player's rank, and they are only toggled when their state actually changes.
	if(airplane.minRank > SmartFoxManager.Instance.rankId){
		if(airplane.minRank >= 32){
			requireslb.Text = LanguageScript.Instance.getLanguage("AvailableSoon");
		}else{
			requireslb.Text = ""+Ranks.getRankName(airplane.minRank)+" ("+airplane.minRank+")";
		}
		requireslbbg.Text = requireslb.Text;
		if(!requires.gameObject.activeSelf){
			requires.gameObject.SetActive(true);
			requireslb.gameObject.SetActive(true);
			requireslbbg.gameObject.SetActive(true);
		}
	}else{
		if(requires.gameObject.activeSelf){
			requires.gameObject.SetActive(false);
			requireslb.gameObject.SetActive(false);
			requireslbbg.gameObject.SetActive(false);
		}
	}
	// The model is loaded before the texture is applied, because ChangeTexture needs the new
	// displayingObject.
	LoadAirplaneFromCache(resourceIndex,isFriend);
	ChangeTexture(paintInfo.idPaint);
	RepositionAll();
}

/// <summary>
/// The left arrow shows whenever the index is above 0. The right arrow hides at the last index,
/// which is 1 in single player and the end of the side's list otherwise. The pilot view has no
/// arrows.
/// </summary>
private void ShowArrows(){
	if(displayingType==DisplayType.Airplane){
		//airplane
	if(resourceIndex > 0){
			left.gameObject.SetActive(true);
		}else{
			left.gameObject.SetActive(false);
		}
		
		if(singlePlayer){
		if(resourceIndex== 1){
			right.gameObject.SetActive(false);
		}else{
			right.gameObject.SetActive(true);
		}
		}else if(isFriend){
		if(resourceIndex== airplaneFriends.Length-1){
			right.gameObject.SetActive(false);
		}else{
			right.gameObject.SetActive(true);
		}
		}else{
			if(resourceIndex== airplaneEnemies.Length-1){
			right.gameObject.SetActive(false);
		}else{
			right.gameObject.SetActive(true);
		}
		}
	}else if(displayingType==DisplayType.Tank){

			//tanks
		if(resourceTankIndex > 0){
			left.gameObject.SetActive(true);
		}else{
			left.gameObject.SetActive(false);
		}
		if(isFriend){
		if(resourceTankIndex== tankFriends.Length-1){
			right.gameObject.SetActive(false);
		}else{
			right.gameObject.SetActive(true);
		}
		}else{
			if(resourceTankIndex== tankEnemies.Length-1){
			right.gameObject.SetActive(false);
		}else{
			right.gameObject.SetActive(true);
		}
		}
	}else if(displayingType==DisplayType.Pilot){
			left.gameObject.SetActive(false);
			right.gameObject.SetActive(false);
		}
}

/// <summary>
/// Uses &gt;= for the right arrow, so it is also hidden when the index has reached or passed the
/// last paint.
/// </summary>
private void ShowPaintArrows(){
	
		if(resourcePaintIndex > 0){
			leftPaint.gameObject.SetActive(true);
		}else{
			leftPaint.gameObject.SetActive(false);
		}

			if(resourcePaintIndex >= airplane.paints.Count-1){
			rightPaint.gameObject.SetActive(false);
		}else{
			rightPaint.gameObject.SetActive(true);
		}
	
}


/// <summary>
/// Clamped at the last paint, so pressing at the end keeps the same paint.
/// </summary>
public void NextPaintButton()
{
GameManager.Instance().PlayClick();
	resourcePaintIndex = Mathf.Min(resourcePaintIndex+1,airplane.paints.Count-1);
	SelectPaint();
}


public void PrevPaintButton()
{		
GameManager.Instance().PlayClick();
	resourcePaintIndex = Mathf.Max(0,resourcePaintIndex-1);
	SelectPaint();
		
}


/// <summary>
/// Each category clamps at its own end. For example, with 7 friendly planes index 6 stays 6, and
/// single player stops at 1. The pilot view just redraws.
/// </summary>
public void NextButton()
{
	GameManager.Instance().PlayClick();
	if(displayingType==DisplayType.Airplane){
		//airplane
		if(singlePlayer){
	resourceIndex = Mathf.Min(resourceIndex+1,1);
		}else if(isFriend){
	resourceIndex = Mathf.Min(resourceIndex+1,airplaneFriends.Length-1);
		}else{
			resourceIndex = Mathf.Min(resourceIndex+1,airplaneEnemies.Length-1);
		}
		
		SelectPlane();
	}else if(displayingType == DisplayType.Tank){
		//tanks
		if(isFriend){
	resourceTankIndex = Mathf.Min(resourceTankIndex+1,tankFriends.Length-1);
		}else{
			resourceTankIndex = Mathf.Min(resourceTankIndex+1,tankEnemies.Length-1);
		}
		SelectTank();
	}else if(displayingType == DisplayType.Pilot){
		SelectPilot();
	}
}


/// <summary>
/// Clamped at 0, like the paint version.
/// </summary>
public void PrevButton()
{		
	GameManager.Instance().PlayClick();
	if(displayingType==DisplayType.Airplane){
	resourceIndex = Mathf.Max(0,resourceIndex-1);
	SelectPlane();
	}else if(displayingType==DisplayType.Tank){
		//tanks
		resourceTankIndex = Mathf.Max(0,resourceTankIndex-1);
		SelectTank();
	}else if(displayingType == DisplayType.Pilot){
		SelectPilot();
	}
}

/// <summary>
/// The pilot view has no price or rank requirement, so the price label reads "in hangar" and the
/// requirement labels are hidden before the pilot model is loaded.
/// </summary>
private void SelectPilot(){
	
	AdMobMyAndroidAdapter.Instance().destroyBanner();
	continueButton.gameObject.SetActive(false);
	ShowArrows();
	pricelb.Color = okColor;
	if(isFriend){
		airportFriend.SetActive(true);
	}else{
		airportEnemy.SetActive(true);
	}
	title.Text = pilot.name;
	pricelb.Text = LanguageScript.Instance.getLanguage("InHangar", pricelb);
	if(requires.gameObject.activeSelf){
			requires.gameObject.SetActive(false);
			requireslb.gameObject.SetActive(false);
			requireslbbg.gameObject.SetActive(false);
	}

	LoadPilotFromCache(isFriend);
	RepositionAll();
}

/// <summary>
/// Like SelectPlane but for tanks. It saves resourceTankIndex, picks the side's tank and shows its
/// price or owned state and its rank requirement.
/// </summary>
private void SelectTank(){
	AdMobMyAndroidAdapter.Instance().destroyBanner();
	continueButton.gameObject.SetActive(false);
	PlayerPrefs.SetInt ("resourceTankIndex", resourceTankIndex);
	PlayerPrefs.Save();
	ShowArrows();
	pricelb.Color = okColor;
	if(isFriend){
		tank = tankFriends[resourceTankIndex];
			airportFriend.SetActive(true);
	}else{
		tank = tankEnemies[resourceTankIndex];
			airportEnemy.SetActive(true);
	}
	title.Text = tank.name;
	pricelb.Text = tank.bought?LanguageScript.Instance.getLanguage("InHangar", pricelb):""+tank.price.ToString ("#,#");
	if(tank.minRank > SmartFoxManager.Instance.rankId){
		if(tank.minRank >= 32){
			requireslb.Text = LanguageScript.Instance.getLanguage("AvailableSoon");
		}else{
			requireslb.Text = ""+Ranks.getRankName(tank.minRank)+" ("+tank.minRank+")";
		}
		requireslbbg.Text = requireslb.Text;
		if(!requires.gameObject.activeSelf){
			requires.gameObject.SetActive(true);
			requireslb.gameObject.SetActive(true);
			requireslbbg.gameObject.SetActive(true);
		}
	}else{
		if(requires.gameObject.activeSelf){
			requires.gameObject.SetActive(false);
			requireslb.gameObject.SetActive(false);
			requireslbbg.gameObject.SetActive(false);
		}
	}
	LoadTankFromCache(resourceTankIndex,isFriend);
	RepositionAll();
}	


/// <summary>
/// Keyboard and joystick navigation. Input is ignored until a plane is selected and DoEnable has
/// finished, after hideMe disables the camera, and while an alert is open. Back returns to the
/// server list.
/// </summary>
public void OnGUI()
{
	if(airplane == null || !doneEnabled || !cameraSelectPlane.enabled || alert.Visible) return;
	if(InputManager.IsOnGUIBackPressed()){
		GoBackToServerList();
		return;
	}
	if(InputManager.canHaveHardwareJoystick){

			// Left and right cycle paints while the paint panel is open and vehicles otherwise.
			// Left tests resourceIndex even in the tank view, and right only moves when the right
			// arrow is visible.
			if(InputManager.leftPressed()){
				if(airplaneTopRightPaintPanel.activeSelf){
					PrevPaintButton();
				}else if(resourceIndex >=1){
					PrevButton();
				}
				SelectButton();
			}else if(InputManager.rightPressed()){
				if(airplaneTopRightPaintPanel.activeSelf){
					NextPaintButton();
				}else if(right.gameObject.activeSelf){
					NextButton();	
				}
				SelectButton();
			}else if(InputManager.upPressed() || InputManager.leftAirplaneMenuPressed()){
				// Moves focus up, skipping inactive controls. The tabIndex wrap means stepping up
				// from the first entry lands on the last one.
				tabIndex--;
				while(!myButtons[tabIndex].gameObject.activeSelf){tabIndex--;}
			SelectButton();
			}else if(InputManager.downPressed() || InputManager.rightAirplaneMenuPressed()){
tabIndex++;
while(!myButtons[tabIndex].gameObject.activeSelf){tabIndex++;}
			SelectButton();
			}else if(InputManager.selectOnGUIPressed()){
	
	// An open tutorial takes the select press first, in order from the first to the third.
	if(tutorial1.gameObject.activeSelf){
		tutorial1.NextPressed();
	}else if(tutorial2.gameObject.activeSelf){
		tutorial2.NextPressed();
	}else if(tutorial3.gameObject.activeSelf){
		tutorial3.NextPressed();
	}else{
				// Builds a synthetic tap and passes it to the focused control's OnInput, so
				// selecting with a joystick acts like touching that button.
				POINTER_INFO inf;
				inf = new POINTER_INFO();
				inf.isTap = true;
				inf.evt = POINTER_INFO.INPUT_EVENT.TAP;
				myButtons[tabIndex].OnInput(ref inf);
	}
			}
	}
	
}

}
