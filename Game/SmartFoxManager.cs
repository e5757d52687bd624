// The game's hub (on "GameManager"): account, settings, catalogue, the SmartFox connection and the store.
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

/// <summary>
/// Much of the state is static so other scripts read it without an instance; Update pumps the
/// SmartFox event queue, which runs the connection handlers on the main thread.
/// </summary>
public class SmartFoxManager : MonoBehaviour {
	/// <summary>
	/// Read from the environment when the type initialises, falling back to a local default; the
	/// forum, purchase and elite addresses are built from it once.
	/// </summary>
	public static string parentUrl = Setting("DOGFIGHT_WEB_URL", "http://localhost:8080");
	public static string forumUrl = parentUrl+"/forum";
	public static string purchasesite = parentUrl+"/purchase";
	public static string dogfightEliteUrl = parentUrl+"/elite";
	public static string nameGame = "Dogfight";
	public static string versionNumber = "2.5";
	public static string versionString = "2.5.0";
	public const string zone = "Dogfight";

	public static bool amazon, isOuya, isSamsungApp, isAndroid, isOculus, isAmazonAFTB, isAndroidTV;
	public static bool isTV = Setting("DOGFIGHT_TV", "0") == "1"; // a TV build: the remote and the on-screen keyboard
	public static bool isForumAllowed = true, allowFacebook, allowGameCenter, allowPurchases = true;
	public static bool trialMode = true, hideAds, askDisclaimer, registering, forgotPassword;
	public static bool upgradePurchasesCalled, purchase25kCalled, autoBot, ignoreOculus = true, displayKeyboard;
	public static bool hangarsEnabled = true, allVsAll, bombCarriers, flagGame, tanksEnabled, walkEnabled;
	public static string discountInfo = string.Empty, metroProductPurchased = string.Empty;
	/// <summary>
	/// -1 means that phase hasn't begun; MovingCharacter checks carrierBegins against it.
	/// </summary>
	public static int gameBegins = -1, zepBegins = -1, carrierBegins = -1, flagBegins = -1;
	public static DateTime cloudDate = DateTime.Now;
	public static GameTypeEnum gameType = GameTypeEnum.BombHangar;
	public static WeatherType weather = WeatherType.Sun;
	public static TerrainWeatherType terrain = TerrainWeatherType.Sun;
	public static AirplaneType airplaneIndex = AirplaneType.AircoDH2;
	public static int paintId;
	public static float hitNumber = 40f;
	public static AssetBundle wwwMainAssetBundle;

	/// <summary>
	/// Parallel catalogue arrays: the index of an id in planes, tanks or pilots selects the
	/// matching price, bought, min-rank and characteristics entries.
	/// </summary>
	public static int[] pilots, tanks, tankPrices, tankBought, tankMinrank, planes, airplanePrices, airplaneBought, airplaneMinrank;
	public static ISFSArray pilotCharacteristics, tankCharacteristics, airplaneCharacteristics, airplanePaints;

	public static SmartFox Connection;
	public static Room room;

	// account
	public string userId = "0", fbId = "0", gamePlayer = string.Empty, email = string.Empty, password = string.Empty, fullName = string.Empty;
	public bool savePassword;
	public string ConnectionIP;
	public List<string> addressList = new List<string>();
	// stats and squadron
	public int rankId = 1, kills, hangars, deaths, wins, savings, boughtPoints;
	public string rankName = string.Empty, boughtMonthly, myClanName = string.Empty;
	public int myClanId = -1, myClanRankId;
	public bool isLockedLevelOne = true;
	// settings
	public bool EnabledWorldChat, EnabledPlaneChat, listenMusic, listenEngine, listenFX, vibrate;
	public bool displayScreenJoystick, displayScreenJoystickForNonAirplane, switchYCoordinate, simpleCockpit, gamePaused;
	public float LabelSizes, RealSensitivity = 1f;
	private Matrix4x4 savedMatrix;

	private static SmartFoxManager instance;
	/// <summary>
	/// Found by object name on first read if Awake hasn't bound it; with no "GameManager" object
	/// the GetComponent call throws.
	/// </summary>
	public static SmartFoxManager Instance {
		get {
			if (instance == null)
				instance = GameObject.Find("GameManager").GetComponent<SmartFoxManager>();
			return instance;
		}
	}

	/// <summary>
	/// A missing or empty environment variable returns def.
	/// </summary>
	static string Setting(string name, string def)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? def : v;
	}

	/// <summary>
	/// Binds Instance and loads saved settings before the scene's scripts run Start.
	/// </summary>
	void Awake()
	{
		instance = this;
		email = PlayerPrefs.GetString("email", string.Empty);
		password = PlayerPrefs.GetString("password", string.Empty);
		savePassword = GetBool("savePassword", false);
		EnabledWorldChat = GetBool("EnabledWorldChat", true);
		EnabledPlaneChat = GetBool("EnabledPlaneChat", true);
		LabelSizes = PlayerPrefs.GetFloat("LabelSizes", 0.6f);
		listenMusic = GetBool("listenMusic", true);
		listenEngine = GetBool("listenEngine", true);
		listenFX = GetBool("listenFX", true);
		vibrate = GetBool("vibrate", true);
		displayScreenJoystick = GetBool("displayScreenJoystick", false);
		switchYCoordinate = GetBool("switchYCoordinate", false);
		simpleCockpit = GetBool("simpleCockpit", true);
	}

	void Update()
	{
		// Without this the SmartFox client never delivers queued events, so no On… handler runs.
		if (Connection != null)
			Connection.ProcessEvents();
	}

	/// <summary>
	/// These settings go straight to PlayerPrefs on every read and write, and each write is saved
	/// at once.
	/// </summary>
	public bool askForSettings {
		get { return GetBool("askForSettings", true); }
		set { SetBool("askForSettings", value); PlayerPrefs.Save(); }
	}

	public bool ageChecked {
		get { return GetBool("ageChecked", false); }
		set { SetBool("ageChecked", value); PlayerPrefs.Save(); }
	}

	public int maxMission {
		get { return PlayerPrefs.GetInt("maxMission", 0); }
		set { PlayerPrefs.SetInt("maxMission", value); PlayerPrefs.Save(); }
	}

	public static void Log(string message)
	{
		Console.WriteLine(message);
	}

	public static void LogError(string message)
	{
		Console.WriteLine("Error: "+message);
	}

	public static void DisplayMemoryUsage(string message)
	{
		Log(message+" memory:"+GC.GetTotalMemory(false));
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	static bool GetBool(string key, bool def)
	{
		// Booleans are stored as ints; only 1 reads as true, so a stored 2 is false.
		return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
	}

	/// <summary>
	/// Ends with QualityManager's SaveQuality, whose PlayerPrefs.Save flushes these values too.
	/// </summary>
	public void SaveQuality()
	{
		PlayerPrefs.SetFloat("LabelSizes", LabelSizes);
		SetBool("EnabledWorldChat", EnabledWorldChat);
		SetBool("EnabledPlaneChat", EnabledPlaneChat);
		SetBool("displayScreenJoystick", displayScreenJoystick);
		SetBool("switchYCoordinate", switchYCoordinate);
		SetBool("simpleCockpit", simpleCockpit);
		QualityManager.Instance.SaveQuality();
	}

	public void SaveSounds()
	{
		SetBool("listenMusic", listenMusic);
		SetBool("listenEngine", listenEngine);
		SetBool("listenFX", listenFX);
		SetBool("vibrate", vibrate);
		PlayerPrefs.Save();
	}

	public static void addLoginInfo(WWWForm form)
	{
		form.AddField("email", Instance.email);
		form.AddField("passwd", Instance.password);
		form.AddField("fbid", Instance.fbId);
	}

	public void BeginGUI()
	{
		savedMatrix = GUI.matrix;
		// Scales IMGUI so layouts written for 1024×768 fill the screen, e.g. 1.875 by 1.40625 at
		// 1920×1080; EndGUI restores the saved matrix, so pair the two.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width/1024f, Screen.height/768f, 1f));
	}

	public void EndGUI()
	{
		GUI.matrix = savedMatrix;
	}

	#region connection
	public static bool IsInitialized()
	{
		return Connection != null;
	}

	public static bool IsConnected()
	{
		return Connection != null && Connection.IsConnected;
	}

	/// <summary>
	/// True only while in a game room on a live connection; OnJoinRoom, Disconnect and
	/// OnConnectionLost update room.
	/// </summary>
	public static bool IsMultiplayer {
		get { return room != null && IsConnected(); }
	}

	// null when the connection is under way, else the error
	public string connectMe()
	{
		// An empty ConnectionIP or "1" falls back to the host from the environment, or localhost.
		string host = string.IsNullOrEmpty(ConnectionIP) || ConnectionIP == "1" ? Setting("DOGFIGHT_SFS_HOST", "localhost") : ConnectionIP;
		int port;
		// A non-numeric port setting returns "bad port" before any client is made.
		if (!int.TryParse(Setting("DOGFIGHT_SFS_PORT", "9933"), out port))
			return "bad port";
		try {
			// The client and its listeners are made once and reused on reconnects, so handlers
			// aren't registered twice.
			if (Connection == null) {
				Connection = new SmartFox();
				Connection.AddEventListener(SFSEvent.CONNECTION, OnConnection);
				Connection.AddEventListener(SFSEvent.LOGIN, OnLogin);
				Connection.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
				Connection.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
				Connection.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			}
			// Cleared so IsMultiplayer stays false until a game room is joined on this connection.
			room = null;
			Log("connecting to "+host+":"+port);
			// Connect only starts the attempt; the result arrives later as a CONNECTION event to
			// OnConnection through ProcessEvents.
			Connection.Connect(host, port);
		} catch (Exception e) {
			LogError("connectMe: "+e.Message);
			return e.Message;
		}
		return null;
	}

	public void Disconnect()
	{
		room = null;
		if (Connection != null && Connection.IsConnected)
			Connection.Disconnect();
	}

	void OnConnection(BaseEvent evt)
	{
		// A failed connection is dropped; on success the login goes out at once, its mode checked
		// in the order register, forgot, then login.
		if (!(bool)evt.Params["success"])
			return;
		ISFSObject data = new SFSObject();
		data.PutUtfString("mode", registering ? "register" : forgotPassword ? "forgot" : "login");
		data.PutUtfString("name", gamePlayer);
		data.PutUtfString("fbid", fbId);
		Connection.Send(new LoginRequest(email, password, zone, data));
	}

	void OnLogin(BaseEvent evt)
	{
		// Stops only on an explicit false; a reply without a success key carries on.
		if (evt.Params.Contains("success") && !(bool)evt.Params["success"])
			return;
		PlayerPrefs.SetString("email", email);
		ISFSObject data = evt.Params.Contains("data") ? (ISFSObject)evt.Params["data"] : null;
		if (data == null)
			return;
		// Each field is copied only when the reply carries it, so missing keys keep earlier
		// values.
		if (data.ContainsKey("userid")) userId = data.GetUtfString("userid");
		if (data.ContainsKey("name")) gamePlayer = data.GetUtfString("name");
		if (data.ContainsKey("rankid")) rankId = data.GetInt("rankid");
		if (data.ContainsKey("rankname")) rankName = data.GetUtfString("rankname");
		if (data.ContainsKey("savings")) savings = data.GetInt("savings");
		if (data.ContainsKey("clanid")) myClanId = data.GetInt("clanid");
		if (data.ContainsKey("clan")) myClanName = data.GetUtfString("clan");
		if (data.ContainsKey("clanrankid")) myClanRankId = data.GetInt("clanrankid");
	}

	void OnJoinRoom(BaseEvent evt)
	{
		Room joined = (Room)evt.Params["room"];
		// Only a game room is kept; any other room leaves room null and skips the variable reads.
		room = joined.IsGame ? joined : null;
		if (room == null)
			return;
		User me = Connection.MySelf;
		if (me.ContainsVariable("plane"))
			airplaneIndex = (AirplaneType)int.Parse(me.GetVariable("plane").GetStringValue());
		if (me.ContainsVariable("planetexture"))
			paintId = int.Parse(me.GetVariable("planetexture").GetStringValue());
		if (room.ContainsVariable("weather"))
			weather = (WeatherType)Enum.Parse(typeof(WeatherType), room.GetVariable("weather").GetStringValue());
	}

	// a hangar bombed during the match: its room variable tells every player (as at join)
	void OnRoomVariablesUpdate(BaseEvent evt)
	{
		Room changed = (Room)evt.Params["room"];
		// Only names starting with "h" and not ending in "Time" count as hangars, e.g. "h3" but
		// not "h3Time"; the value is parsed as life left.
		foreach (string name in (System.Collections.IList)evt.Params["changedVars"])
			if (!name.EndsWith("Time") && name.StartsWith("h"))
				DecideHangar(changed, name, int.Parse(changed.GetVariable(name).GetStringValue()));
	}

	void OnConnectionLost(BaseEvent evt)
	{
		room = null;
	}
	#endregion

	#region game
	public static int getAirplaneTeam(AirplaneType plane)
	{
		// The listed types and raw value 46 are team 1; every other type is team 0.
		switch ((int)plane) {
			case (int)AirplaneType.AlbatrosD3: case (int)AirplaneType.FokkerE3: case (int)AirplaneType.AlbatrosD5:
			case (int)AirplaneType.PfalzD3: case (int)AirplaneType.FokkerDR1: case (int)AirplaneType.FokkerDVII:
			case (int)AirplaneType.FokkerD8: case 46:
				return 1;
		}
		return 0;
	}

	public static int getAirplaneTeam()
	{
		// Online, my "type" user variable decides: "a" is team 0, any other value team 1;
		// otherwise the chosen plane decides.
		if (IsConnected() && Connection.MySelf != null && Connection.MySelf.ContainsVariable("type"))
			return Connection.MySelf.GetVariable("type").GetStringValue() == "a" ? 0 : 1;
		return getAirplaneTeam(airplaneIndex);
	}

	public string getClanName(User user)
	{
		// A missing clanid or a clanid of -1 gives null.
		if (user.ContainsVariable("clanid") && user.GetVariable("clanid").GetIntValue() != -1)
			return user.GetVariable("clan").GetStringValue();
		return null;
	}

	// a hangar's room variable holds its life left; none left means destroyed
	public void DecideHangar(Room gameRoom, string name, int life)
	{
		// Positive life leaves the hangar standing; otherwise every hangar with that name under
		// either airport is killed, inactive ones included.
		if (life > 0)
			return;
		foreach (string airport in new string[] {"airport", "airportenemy"}) {
			GameObject go = GameObject.Find(airport);
			if (go == null)
				continue;
			foreach (HangarCollider hangar in go.GetComponentsInChildren<HangarCollider>(true))
				if (hangar.gameObject.name == name)
					hangar.Killed();
		}
	}

	public int getFriendsHangarCount()
	{
		GameObject go = GameObject.Find("airport");
		int count = 0;
		if (go != null)
			foreach (HangarCollider hangar in go.GetComponentsInChildren<HangarCollider>(true))
				if (!hangar.destroyed)
					count++;
		// Counts standing hangars under "airport", capped at 9, e.g. 12 standing gives 9.
		return Mathf.Min(count, 9);
	}
	#endregion

	#region catalogue
	static int indexOf(int[] list, int id)
	{
		// -1 when the list isn't loaded or the id is absent.
		return list == null ? -1 : Array.IndexOf(list, id);
	}

	public static int findAirplaneIndex(int idaviones) { return indexOf(planes, idaviones); }
	public static int findTankIndex(int idtanks) { return indexOf(tanks, idtanks); }
	public static int findPilotIndex(int idpilots) { return indexOf(pilots, idpilots); }

	// a level of a characteristic from the `team` reply, or -1 without one
	static int level(ISFSArray list, int index, string key)
	{
		// Out-of-range indexes, including -1 from a failed lookup, and missing keys all give -1.
		if (list == null || index < 0 || index >= list.Size())
			return -1;
		ISFSObject row = list.GetSFSObject(index);
		return row.ContainsKey(key) ? row.GetInt(key) : -1;
	}

	static int airplaneLevel(int avionid, string key) { return level(airplaneCharacteristics, findAirplaneIndex(avionid), key); }
	static int tankLevel(int tankid, string key) { return level(tankCharacteristics, findTankIndex(tankid), key); }
	/// <summary>
	/// Pilot characteristics are always read for pilot id 1.
	/// </summary>
	static int pilotLevel(string key) { return level(pilotCharacteristics, findPilotIndex(1), key); }

	/// <summary>
	/// Levels below 1, including -1 for no data, count as 1; e.g. speed level 3 gives 100 + 10 × 3
	/// = 130, and no data gives 110.
	/// </summary>
	public static float getMaxAirplaneSpeed(int avionid) { return 100f+10f*Mathf.Max(1, airplaneLevel(avionid, "speed")); }
	public static float getAirplaneMaxMan(int avionid) { return 0.8f+0.2f*Mathf.Max(1, airplaneLevel(avionid, "man")); }
	/// <summary>
	/// Arm level 2 gives 300 + 150 × 2 = 600.
	/// </summary>
	public static int getMaxArm(int avionid) { return 300+150*Mathf.Max(1, airplaneLevel(avionid, "arm")); }
	public static int getMaxAirplaneBomb(int avionid) { return Mathf.Max(1, airplaneLevel(avionid, "bomb")); }
	public static float getTankMaxSpeed(int tankid) { return 30f+10f*Mathf.Max(1, tankLevel(tankid, "speed")); }
	/// <summary>
	/// The tank factors are 1.0 at level 1 and rise 0.2 per level, e.g. level 4 gives 1.6.
	/// </summary>
	public static float getTankMaxMan(int tankid) { return 0.8f+0.2f*Mathf.Max(1, tankLevel(tankid, "man")); }
	public static float getTankMaxDistance(int tankid) { return 0.8f+0.2f*Mathf.Max(1, tankLevel(tankid, "distance")); }
	public static float getTankMaxReload(int tankid) { return 0.8f+0.2f*Mathf.Max(1, tankLevel(tankid, "reload")); }
	public static float getTankMaxDamage(int tankid) { return 0.8f+0.2f*Mathf.Max(1, tankLevel(tankid, "damage")); }
	public static int getParachuterMaxArm() { return 50+50*Mathf.Max(1, pilotLevel("arm")); }

	public static bool isParachuterEnabled()
	{
		// Without pilot data the parachute is allowed; with it, a "parachute" level above 0 is
		// needed.
		return pilotCharacteristics == null || pilotLevel("parachute") > 0;
	}

	public static bool isTankEnabled()
	{
		// Tank id 1 for team 0 and 2 for team 1; without bought data any enabled tank passes, else
		// its bought entry must not be -1.
		int index = findTankIndex(getAirplaneTeam() == 0 ? 1 : 2);
		return tanksEnabled && (tankBought == null || (index >= 0 && tankBought[index] != -1));
	}
	#endregion

	#region store
	// the trial stays until the server's REG/reg/freepass or a real purchase lifts it
	public void setTrialMode(bool trial, GameObject upgrade)
	{
		// The upgrade object shows only in trial mode.
		trialMode = trial;
		if (upgrade != null)
			upgrade.SetActive(trial);
	}

	public bool RequirePurchaseRequest()
	{
		return trialMode;
	}

	public void InitPurchases()
	{
		Log("init purchases");
	}

	public void RestorePurchases()
	{
		Log("restore purchases");
		Unibiller.restoreTransactions();
	}

	public void PurchasePoints(int points)
	{
		// The product id counts in thousands, e.g. 25000 points gives "25k"; integer division
		// drops the rest, so 2500 gives "2k".
		PurchaseManager.Purchase("com.solmevik.dogfight."+(points/1000)+"k");
	}

	public void PurchaseMonthly()
	{
		PurchaseManager.Purchase("com.solmevik.dogfight.allaccess");
	}

	public void PurchaseOneMonth()
	{
		PurchaseManager.Purchase("com.solmevik.dogfight.1month");
	}

	public void PurchaseUpgrade()
	{
		PurchaseManager.Purchase("lifetime");
	}

	public void PurchaseLevelOne()
	{
		PurchaseManager.Purchase("unlocklevelone");
	}
	#endregion
}
