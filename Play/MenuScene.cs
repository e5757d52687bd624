// The start's builder of the first scene, the menu: GameManager, MissionManager, and Menus with the main menu and its EZ GUI panels.
using System;
using UnityEngine;

public static class MenuScene
{
	public const string Name = "MainMenu";

	/// <summary>
	/// Loading the scene by this name builds it in code through Create.
	/// </summary>
	public static void RegisterScenes() { PlayerLoop.RegisterScene(Name, Create); }

	// A panel of the UIPanelManager: its name (what BringIn asks for), its script (or none), whose methods its
	// buttons call (null = the panel's script), and its buttons: "Method" calls that method by name,
	// ">Panel" brings in that panel (an EZ GUI panel transition set in the inspector, no script).
	class Panel
	{
		public string name, buttons;
		public Type script, target;
		public Panel(string name, Type script, Type target, string buttons) { this.name = name; this.script = script; this.target = target; this.buttons = buttons; }
	}

	/// <summary>
	/// Panel names must be unique, since Create finds each panel by name. A target type must be a
	/// script somewhere under Menus, or Create fails on an empty result.
	/// </summary>
	static readonly Panel[] Panels = {
		new Panel("Menu", typeof(MenuScript), typeof(MainMenu), "PlayButton MultiplayerButton StoreBt SettingsButton AboutButton GameCenterBt FacebookFromMenuBt ForumButton showReplays UpgradeButton >OrcsAds"),
		new Panel("LanguageScreen", typeof(LanguageMenu), null, "langEnglish langSpanish langPortugues langItalian langGerman langJapanese langRussian langKorean langChinese langFrench langDutch"),
		new Panel("Controls", typeof(ControlsMenu), null, ""),
		new Panel("KeyboardScreen", typeof(KeyboardScreen), null, ""),
		new Panel("Movement", typeof(MovementScript), null, ""),
		new Panel("ControlsWithNoMovement", typeof(ControlsWithNoMovementScript), null, ""),
		new Panel("Joystick", null, typeof(ControlsMenu), "SaveJoystick"),
		new Panel("AmazonControl", typeof(KeyboardScreen), typeof(ControlsMenu), "SaveSimpleCockpit SaveRealisticCockpit"),
		new Panel("Settings", typeof(SettingsMenu), null, "Save Language >Graphics >Sound"),
		new Panel("Graphics", typeof(GraphicsMenu), null, "Save"),
		new Panel("Sound", typeof(SoundMenu), null, "Save"),
		new Panel("About", null, null, ""),
		new Panel("AgeConfirmation", typeof(AgeConfirmation), null, "Yes No"),
		new Panel("LoginScreen", typeof(LoginScript), null, "LoginBt ForgotBt BackBt"),
		new Panel("RegisterScreen", typeof(RegisterScript), null, "RegisterBt BackBt"),
		new Panel("FacebookRegisterScreen", null, null, ""),
		new Panel("ProfileEnter", typeof(ProfileEnter), null, "Back BuyPoints Play PilotsPressed SquadronBt EditName SaveName SelectWorldChat SelectSquadronChat Send GoToForum"),
		new Panel("ProfileSearch", typeof(ProfileSearch), null, "Back BuyPoints Play PilotsPressed SquadronBt Send Edit SaveRank CancelRank rankAspirant rankWingCommander rankGroupCaptain rankAirMarshal rankMoraf SwitchSquadronOwner CancelSwitchOwner Kick ConfirmedKick CancelKick AddFriend GoToForum"),
		new Panel("FriendList", typeof(FriendList), null, ""),
		new Panel("SquadronEntry", typeof(SquadronEntry), null, "Back Play BuyPoints Send JoinSquadronPressed JoinSquadronYesPressed JoinSquadronNoPressed CreateSquadronPressed CreateSquadronYesPressed AlertOkPressed"),
		new Panel("ServersScreen", typeof(ServerList), null, "Back Subscribe SelectWorldChat SelectSquadronChat Send GoToForum"),
		new Panel("PurchasePoints", typeof(PurchasePointsMenu), null, "Buy25k Buy125k Buy250k Buy1000k Buy5000k BuySubscription BuyOneMonth InviteFacebook"),
		new Panel("PurchaseSubscription", typeof(PurchaseSubscriptionMenu), null, "BuyMonthly Back"),
		new Panel("InviteOrPurchase", typeof(InviteOrPurchaseScript), null, "PurchaseBt FacebookBt BackBt"),
		new Panel("ChallengeInvitePoints", null, null, ">InviteOrPurchase"),
		new Panel("Achievements", null, null, ">Menu"),
		new Panel("OrcsAds", typeof(OrcsAds), null, "Download HideMe"),
		new Panel("Empty", null, null, ""),
	};

	public static void Create()
	{
		// "GameManager": the managers, kept across loads; the hangar template is an inactive child (copied per `team` reply).
		GameObject gm = Build.Obj("GameManager");
		GameManager manager = gm.AddComponent<GameManager>();
		LanguageScript language = gm.AddComponent<LanguageScript>();
		gm.AddComponent<SmartFoxManager>();
		gm.AddComponent<PurchaseManager>();
		GameObject hangar = Build.Obj("AirplaneSelection", gm.transform, false);
		manager.airplaneSelection = hangar.AddComponent<AirplaneSelectionMenu>();
		hangar.AddComponent<GUIBackground>();
		Hangar(manager.airplaneSelection);

		// "MissionManager": the single-player missions, their intro (inactive until Play) with one banner per mission, and the intro camera.
		GameObject mm = Build.Obj("MissionManager");
		MissionManager missions = mm.AddComponent<MissionManager>();
		mm.AddComponent<AudioSource>(); // the win/lose sound of a match
		missions.introcamera = Build.Obj("introcamera", mm.transform);
		// The tag lets Camera.main find the intro camera.
		missions.introcamera.tag = "MainCamera";
		manager.introCamera = missions.introcamera.AddComponent<Camera>();
		manager.mmanager = missions;
		missions.loadingText = Build.Obj<GUIText>("loadingText", mm.transform);
		missions.centeredText = Build.Obj<GUIFly>("centeredText", mm.transform, false);
		missions.warnings = Build.Obj<WarningMessages>("warnings", mm.transform);
		missions.missionIntro = Build.Obj("missionIntro", mm.transform, false);
		MissionIntroScript intro = missions.introScript = missions.missionIntro.AddComponent<MissionIntroScript>();
		intro.loading = missions.loadingText;
		// One banner more than numberOfMissions: with 5 missions this makes Mission1..Mission6.
		intro.other = new GUIFly[intro.numberOfMissions + 1];
		for (int i = 0; i < intro.other.Length; i++)
		{
			// Names are 1-based: other[0] is "Mission1".
			intro.other[i] = Build.Obj<GUIFly>("Mission" + (i + 1), missions.missionIntro.transform);
			intro.other[i].text = "Mission " + (i + 1);
			intro.other[i].duration = float.PositiveInfinity; // a briefing's banner stays until its Continue/Back flies it out
		}

		// "Menus": its child MainMenu holds the UIPanelManager ("Panels", MainMenu.panelGO), whose children are the panels, all hidden at first.
		GameObject menus = Build.Obj("Menus");
		MainMenu main = Build.Obj<MainMenu>("MainMenu", menus.transform);
		UIPanelManager panels = Build.Obj<UIPanelManager>("Panels", main.transform);
		main.panelGO = panels.gameObject;
		// Every panel and its script exist before the next loop, so a panel can target a script on
		// a panel listed after it.
		foreach (Panel p in Panels)
		{
			GameObject go = Build.Obj(p.name, panels.transform, false);
			if (p.script != null) go.AddComponent(p.script);
		}
		foreach (Panel p in Panels)
		{
			Transform t = panels.transform.Find(p.name);
			MonoBehaviour script = p.script == null ? null : (MonoBehaviour)t.GetComponent(p.script);
			// Inactive objects are searched too, since the panels start hidden; [0] takes the
			// first one in hierarchy order.
			MonoBehaviour target = p.target == null ? script : (MonoBehaviour)menus.GetComponentsInChildren(p.target, true)[0];
			// Empty entries are dropped, so "" gives no buttons and double spaces are ignored.
			UIButton[] made = Array.ConvertAll(p.buttons.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), s => Button(t, s, target, panels));
			// A panel without a script, like Joystick, still gets its buttons, which call the
			// target's methods.
			if (script == null || made.Length == 0) continue;
			// the tab order is the panel's buttons; a script that inserts buttons into it does so after the first
			Set(script, "buttons", made);
			Set(script, "insertionButton", made[0]);
		}
		// Controls is the only panel with ControlsMenu as its own script.
		ControlsMenu controls = menus.GetComponentsInChildren<ControlsMenu>(true)[0];
		controls.ycoordinate = Caption(Build.Control<UIStateToggleBtn>(panels.transform.Find("Joystick"), "ycoordinate"), "InvertY");
		ProfileSearch search = menus.GetComponentsInChildren<ProfileSearch>(true)[0];
		search.rankButtons = Array.ConvertAll(new string[] { "rankAspirant", "rankWingCommander", "rankGroupCaptain", "rankAirMarshal", "rankMoraf" },
			n => (AutoSpriteControlBase)Build.Named(search.gameObject, n, typeof(UIButton)));

		// the server list: the free users' Play server with its WatchAd, and one row per zone of the zone list, each tapped on its circle
		ServerList list = menus.GetComponentsInChildren<ServerList>(true)[0];
		list.randomServerPanel = Build.Obj("randomServerPanel", list.transform);
		ServerRandom random = list.serverRandom = Build.Obj<ServerRandom>("serverRandom", list.randomServerPanel.transform);
		random.circle = Caption(Build.Button(random.transform, "SelectServer", random), "Select");
		random.watchAd = Build.Button(random.transform, "WatchAd", list);
		// DestroyImmediate removes the component now; Destroy would leave it until the end of the
		// frame, past the wiring below.
		UnityEngine.Object.DestroyImmediate(random.watchAd.GetComponent<LanguageScript>()); // its caption is ServerRandom's
		list.serversPanel = Build.Obj("serversPanel", list.transform);
		list.servers = new ServerInfo[] { Zone(list, 1), Zone(list, 2) };

		// the prefabs the panels fill their lists and dialogs with (a chat line's text is its button "BgBt")
		ChatItem chat = PlayerLoop.Prefab("chatItem").AddComponent<ChatItem>();
		chat.msg = Build.Control<UIButton>(chat.transform, "BgBt");
		Build.Wire(chat.gameObject);
		AlertScript dialog = PlayerLoop.Prefab("alertPrefab").AddComponent<AlertScript>();
		// Index 1 must stay the Cancel button, as cancelBt takes it.
		dialog.buttons = new UIButton[] { Caption(Build.Button(dialog.transform, "OkPressed", dialog), "Ok"), Caption(Build.Button(dialog.transform, "CancelPressed", dialog), "Cancel") };
		dialog.cancelBt = dialog.buttons[1].gameObject;
		Build.Wire(dialog.gameObject);
		// One dialog prefab serves both the profile search and the hangar.
		search.alertPrefab = manager.airplaneSelection.alertPrefab = dialog.gameObject;
		list.chatItem = menus.GetComponentsInChildren<ProfileEnter>(true)[0].chatItem = chat.gameObject;
		search.profileItem = Build.Prefab<ProfileInfoItem>("profileItem").gameObject;
		SquadronEntry squadrons = menus.GetComponentsInChildren<SquadronEntry>(true)[0];
		squadrons.squadronItem = Build.Prefab<SquadronItem>("squadronItem").gameObject;
		squadrons.mySquadronItem = Build.Prefab<SquadronMyItem>("mySquadronItem").gameObject;

		// trial: the upgrade button (hidden once a purchase lifts the trial) and the house ad's two language versions (J33)
		gm.GetComponent<PurchaseManager>().upgrade = panels.transform.Find("Menu/UpgradeButton").gameObject;
		Transform orcs = panels.transform.Find("OrcsAds");
		// These texts are fixed here, not taken from the language file.
		Build.Obj<SpriteText>("english", orcs).Text = "Orcs, our next game: back it on Kickstarter!";
		Build.Obj<SpriteText>("spanish", orcs).Text = "Orcs, nuestro próximo juego: ¡apóyalo en Kickstarter!";
		// the main menu's buttons that MenuScript shows by platform (J4)
		MenuScript menu = panels.transform.Find("Menu").GetComponent<MenuScript>();
		// Same path rule as UpgradeButton above.
		menu.facebookBt = panels.transform.Find("Menu/FacebookFromMenuBt").gameObject;
		menu.forumBt = panels.transform.Find("Menu/ForumButton").gameObject;
		menu.viewReplaysBt = panels.transform.Find("Menu/showReplays").gameObject;
		UnityEngine.Object[] joins = { manager, language, missions, intro, main, panels, controls, search, list };
		Accounts(panels.transform, joins);
		Build.Wire(gm, joins);
		Build.Wire(mm, joins);
		Build.Wire(menus, joins);
		// the remote's tab order on the account forms runs through their fields first, on the chat, pilots and squadron panels
		// through their text field, and on the server list through the free users' server too (J32)
		Tabs(menus.GetComponentsInChildren<LoginScript>(true)[0], "emailTxt passwordTxt rememberPassword LoginBt ForgotBt BackBt");
		Tabs(menus.GetComponentsInChildren<RegisterScript>(true)[0], "usernameTxt emailTxt passwordTxt passwordTxt2 RegisterBt BackBt");
		Tabs(menus.GetComponentsInChildren<ProfileEnter>(true)[0], "Back BuyPoints Play PilotsPressed SquadronBt EditName SaveName SelectWorldChat SelectSquadronChat formMessage Send GoToForum");
		// Paths name each zone's own SelectServer, since plain "SelectServer" also names the free
		// users' server button.
		Tabs(list, "Back SelectServer WatchAd serversPanel/zone1/SelectServer serversPanel/zone2/SelectServer Subscribe SelectWorldChat SelectSquadronChat formMessage Send GoToForum");
		Tabs(menus.GetComponentsInChildren<ProfileSearch>(true)[0], "Back BuyPoints Play PilotsPressed SquadronBt formMessage Send Edit SaveRank CancelRank rankAspirant "
			+ "rankWingCommander rankGroupCaptain rankAirMarshal rankMoraf SwitchSquadronOwner CancelSwitchOwner Kick ConfirmedKick CancelKick AddFriend GoToForum");
		Tabs(squadrons, "Back Play BuyPoints formMessage Send JoinSquadronPressed JoinSquadronYesPressed JoinSquadronNoPressed CreateSquadronPressed CreateSquadronYesPressed AlertOkPressed");
		// the label size slider reports its moves to the Graphics panel (J3)
		GraphicsMenu graphics = menus.GetComponentsInChildren<GraphicsMenu>(true)[0];
		graphics.labelSizeSlider.scriptWithMethodToInvoke = graphics;
		// Called by name, so it must match GraphicsMenu's method exactly.
		graphics.labelSizeSlider.methodToInvoke = "labelSizeChanged";
		// the TV's on-screen keyboard opens for the text field that takes the focus, after the game's own focus delegates
		// (a chat field's clears its placeholder); its Done commits that field (J32)
		KeyboardManager keyboard = Build.Obj<KeyboardManager>("Keyboard", menus.transform);
		keyboard.osk = keyboard.gameObject.AddComponent<OnScreenKeyboard>();
		// Disabled until a field takes the focus.
		keyboard.osk.enabled = false;
		// Shared by both lambdas: Done commits whichever field last took the focus.
		UITextField typing = null;
		foreach (UITextField f in menus.GetComponentsInChildren<UITextField>(true)) f.AddFocusDelegate(x => keyboard.StartCoroutine(Open(keyboard, typing = x)));
		keyboard.OnKeyboardDone += () => { keyboard.HideKeyboard(); typing.Type(typing.Text); };
	}

	static System.Collections.IEnumerator Open(KeyboardManager keyboard, UITextField field)
	{
		// Waits one frame, so every focus delegate of this focus has run before the keyboard
		// opens.
		yield return null;
		keyboard.ShowKeyboard(field);
	}

	// A zone row: its circle, its load ("zoneNload") and ping ("zoneNping") bars. Zone 1's address (the inspector's, which the
	// row pings) is the stand-in's; the stand-in lists no server in zone 2, so that row shows down.
	static ServerInfo Zone(ServerList list, int n)
	{
		ServerInfo zone = Build.Obj<ServerInfo>("zone" + n, list.serversPanel.transform);
		// Zone numbers are 1-based and match the "zoneN" names.
		zone.zone = n;
		// Only zone 1 gets an address; DOGFIGHT_SFS_HOST overrides "localhost" when set.
		if (n == 1) zone.ip = Environment.GetEnvironmentVariable("DOGFIGHT_SFS_HOST") ?? "localhost";
		zone.circle = Caption(Build.Button(zone.transform, "SelectServer", zone), "Select");
		zone.capacity = Build.Obj<CapacityScript>(zone.name + "load", zone.transform);
		zone.capacity.bars = Bars(zone.capacity.transform, zone.name + "load", 3);
		zone.speed = Build.Obj<CapacityScript>(zone.name + "ping", zone.transform);
		zone.speed.bars = Bars(zone.speed.transform, zone.name + "ping", 3);
		return zone;
	}

	// n bars below parent, "|" labels named name1..n
	static GameObject[] Bars(Transform parent, string name, int n)
	{
		// Names are 1-based: Bars(t, "zone1load", 3) makes zone1load1, zone1load2 and zone1load3.
		GameObject[] bars = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			SpriteText bar = Build.Obj<SpriteText>(name + (i + 1), parent);
			bar.Text = "|";
			bars[i] = bar.gameObject;
		}
		return bars;
	}

	// The hangar template: side panels for planes (with the paint panel), tanks and the pilot, each characteristic a button
	// (UpgradePressed) beside its bars in a row; buttons named after the methods they call, captioned by the language
	// file's key; the models it shows are the prefabs.
	// Wire joins the rest by field name (labels, tutorials, bars).
	static void Hangar(AirplaneSelectionMenu h)
	{
		Transform t = h.transform;
		Prefabs.FillGameManager();
		for (int i = 1; i <= 3; i++) Build.Obj<TutorialScript>("tutorial" + i, t, false);
		Build.Obj<SpriteText>("lockedLabel", t).Text = "Locked";
		h.airplaneTopRightPanel = Build.Obj("airplaneTopRightPanel", t);
		h.tankTopRightPanel = Build.Obj("tankTopRightPanel", t);
		h.pilotTopRightPanel = Build.Obj("pilotTopRightPanel", t);
		GameObject paint = h.airplaneTopRightPaintPanel = Build.Obj("airplaneTopRightPaintPanel", t, false);
		foreach (string n in new string[] { "painttitle", "painttype", "paintprice", "paintyouhavelb", "paintpricelb", "paintrequires", "paintrequireslb", "paintrequireslbbg" })
			Build.Obj<SpriteText>(n, paint.transform);
		// The same left, right and buy buttons go into both the airplane and the tank lists.
		h.left = Caption(Build.Button(t, "PrevButton", h), "Previous");
		h.right = Caption(Build.Button(t, "NextButton", h), "Next");
		h.buyAirplaneButton = Build.Button(t, "BuyAirplane", h);
		h.continueButton = Caption(Build.Button(t, "ContinueButtonPressed", h), "Continue");
		h.purchaseButton = Caption(Build.Button(t, "BuyPointsButton", h), "BuyPoints");
		h.unlockGameButton = Caption(Build.Button(t, "UnlockLevelOne", h), "Unlock");
		h.leftPaint = Caption(Build.Button(paint.transform, "PrevPaintButton", h), "Previous");
		h.rightPaint = Caption(Build.Button(paint.transform, "NextPaintButton", h), "Next");
		h.buyPaintButton = Build.Button(paint.transform, "BuyPaint", h);
		h.insertionButton = Caption(Build.Button(t, "ShowPilots", h), "PilotsPressed");
		h.buttons = new AutoSpriteControlBase[] { Caption(Build.Button(t, "GoBackToServerList", h), "Back"), Caption(Build.Button(t, "ShowAirplanes", h), "Airplane"),
			Caption(Build.Button(t, "ShowTanks", h), "Tank"), h.insertionButton, h.continueButton, h.purchaseButton, h.unlockGameButton };
		// "speed speed Speed" makes row "speedRow", button "speed" (characteristic "speed",
		// caption key "Speed") and bars speed1..speed6. Five triples plus four buttons give nine
		// entries.
		h.airplaneButtons = Characteristics(h, h.airplaneTopRightPanel, "speed speed Speed arm arm Guns man man Maneuverability bomb bomb Bombs fuel fuel Fuel",
			h.left, h.right, h.buyAirplaneButton, Caption(Build.Button(h.airplaneTopRightPanel.transform, "DisplayPaint", h), "Paint"));
		h.tankButtons = Characteristics(h, h.tankTopRightPanel, "tankSpeed speed Speed tankDamage damage Damage tankMan man Maneuverability " +
			"tankDistance distance Range tankReload reload Reload tankFuel fuel Fuel", h.left, h.right, h.buyAirplaneButton);
		// The pilot panel has no leading buttons, so only the three rows.
		h.parachuterButtons = Characteristics(h, h.pilotTopRightPanel, "pilotParachute parachute Parachute pilotWeapon weapon Weapon pilotArmament arm Ammo");
		h.paintingButtons = new AutoSpriteControlBase[] { h.leftPaint, h.rightPaint, h.buyPaintButton, Caption(Build.Button(paint.transform, "CancelPaint", h), "Cancel") };
	}

	// first the given buttons, then per "field characteristic caption" triple a row holding the CharacteristicsBars button
	// named field (its caption the language file's key) and its six bars
	static AutoSpriteControlBase[] Characteristics(AirplaneSelectionMenu h, GameObject panel, string triples, params AutoSpriteControlBase[] first)
	{
		string[] p = triples.Split(' ');
		// The word count must be a multiple of three, or p[i + 2] runs past the end. Words are
		// split on single spaces, so a double space shifts every later triple.
		AutoSpriteControlBase[] made = new AutoSpriteControlBase[first.Length + p.Length / 3];
		first.CopyTo(made, 0);
		for (int i = 0; i < p.Length; i += 3)
		{
			Transform row = Build.Obj(p[i] + "Row", panel.transform).transform;
			UIButton b = Caption(Build.Control<UIButton>(row, p[i]), p[i + 2]);
			CharacteristicsBars bars = b.gameObject.AddComponent<CharacteristicsBars>();
			b.scriptWithMethodToInvoke = bars;
			b.methodToInvoke = "UpgradePressed";
			bars.menu = h;
			bars.characteristic = p[i + 1];
			bars.bars = Bars(row, p[i], 6);
			// i steps by 3, so i / 3 is the row index.
			made[first.Length + i / 3] = b;
		}
		return made;
	}

	// The account and social panels (J5-J11). Fields the scripts show, hide and relabel are the panel's buttons named after
	// the methods they call (an officer's Leave beside Edit leaves at once); list rows' buttons are named after the method
	// their tap runs; a chat line's accept/reject buttons are hidden until used. After wiring, the controls go into the
	// sub-panels and tabs the scripts toggle.
	static void Accounts(Transform panels, UnityEngine.Object[] joins)
	{
		ProfileSearch search = panels.GetComponentsInChildren<ProfileSearch>(true)[0];
		SquadronEntry squadrons = panels.GetComponentsInChildren<SquadronEntry>(true)[0];
		ProfileEnter profile = panels.GetComponentsInChildren<ProfileEnter>(true)[0];
		search.editButton = (UIButton)Build.Named(search.gameObject, "Edit", typeof(UIButton));
		search.kickButton = (UIButton)Build.Named(search.gameObject, "Kick", typeof(UIButton));
		squadrons.newBt = (UIButton)Build.Named(squadrons.gameObject, "CreateSquadronPressed", typeof(UIButton));
		squadrons.joinBt = (UIButton)Build.Named(squadrons.gameObject, "JoinSquadronPressed", typeof(UIButton));
		squadrons.createSquadronBt = (UIButton)Build.Named(squadrons.gameObject, "CreateSquadronYesPressed", typeof(UIButton));
		foreach (UIButton b in new UIButton[] { squadrons.joinBt, squadrons.createSquadronBt }) // their captions are the script's
			UnityEngine.Object.DestroyImmediate(b.GetComponent<LanguageScript>());
		// A second button calls JoinSquadronYesPressed. It is renamed so Into below can tell
		// LeaveBt apart from the join tab's button.
		squadrons.leaveBt = Build.Button(squadrons.transform, "JoinSquadronYesPressed", squadrons);
		squadrons.leaveBt.name = squadrons.leaveBt.text = "LeaveBt";
		search.profileItem.GetComponent<ProfileInfoItem>().button.name = "pilotSelectedBt";
		squadrons.squadronItem.GetComponent<SquadronItem>().button.name = "squadronSelectedBt";
		squadrons.mySquadronItem.GetComponent<SquadronMyItem>().button.name = "pilotSelectedBt";
		ChatItem chat = profile.chatItem.GetComponent<ChatItem>();
		chat.acceptBt.methodToInvoke = "acceptPressed";
		chat.rejectBt.methodToInvoke = "rejectPressed";
		foreach (UIButton b in new UIButton[] { chat.acceptBt, chat.rejectBt })
		{
			b.scriptWithMethodToInvoke = chat;
			b.gameObject.SetActive(false);
		}
		Build.Wire(panels.gameObject, joins);

		MonoBehaviour login = panels.GetComponentsInChildren<LoginScript>(true)[0], register = panels.GetComponentsInChildren<RegisterScript>(true)[0];
		// Inner groups (profileInfoTab, buttonsPanel, kickPanel, switchOwnerPanel) are filled
		// before they are moved into header and editPanel. Names are looked up under each script's
		// own object, so both editPanels are distinct.
		Into(login, "parentAll", "LoginBt ForgotBt BackBt emailTxt passwordTxt rememberPassword rememberTxt rememberCb");
		Into(register, "parentAll", "RegisterBt BackBt usernameTxt emailTxt passwordTxt passwordTxt2");
		Into(profile, "pilotPanel", "EditName");
		Into(profile, "editPanel", "pilotName lbEmail SaveName");
		Into(profile, "globalTab", "scrollList formMessage sendBt");
		Into(profile, "squadronTab", "clanScrollList formClanMessage sendClanBt");
		Into(search, "profileInfoTab", "lbRanking2 lbSquadronRanking2 lbKills2 lbHangars2 lbDeaths2 lbWon2");
		Into(search, "header", "lbName lbRankName lbSquadronName lbLastSeen AddFriend Edit profileInfoTab");
		Into(search, "buttonsPanel", "SaveRank CancelRank Kick");
		Into(search, "kickPanel", "ConfirmedKick CancelKick");
		Into(search, "switchOwnerPanel", "SwitchSquadronOwner CancelSwitchOwner");
		Into(search, "editPanel", "rankAspirant rankWingCommander rankGroupCaptain rankAirMarshal rankMoraf cbAcceptReject cbExpelMember cbModifySquadron lbRankSquadron lbName2 lbRankName2 buttonsPanel kickPanel switchOwnerPanel");
		Into(squadrons, "squadronTab", "squadronMyTitle clanScrollList JoinSquadronPressed LeaveBt");
		Into(squadrons, "joinTab", "lbJoinQuestion JoinSquadronYesPressed JoinSquadronNoPressed");
		Into(squadrons, "alertTab", "lbAlert AlertOkPressed BuyPoints");
		Into(squadrons, "createTab", "txtSquadronName txtRankLimit txtDescription isOpenBt CreateSquadronYesPressed");
	}

	// Moves the objects of those names below a panel's script into its group object (a sub-panel or tab).
	static void Into(MonoBehaviour script, string group, string names)
	{
		Transform g = ((GameObject)Build.Named(script.gameObject, group, typeof(GameObject))).transform;
		foreach (string n in names.Split(' '))
			((GameObject)Build.Named(script.gameObject, n, typeof(GameObject))).transform.parent = g;
	}

	static UIButton Button(Transform panel, string spec, MonoBehaviour target, UIPanelManager panels)
	{
		// Without ">", the spec is the name of a method on target.
		if (!spec.StartsWith(">")) return Build.Button(panel, spec, target);
		string next = spec.Substring(1);
		// No method target: the button only brings in the panel. It is named without ">"
		// (">OrcsAds" gives "OrcsAds").
		UIButton b = Build.Button(panel, next, null);
		// Captures next, the panel name without ">".
		b.AddValueChangedDelegate(o => panels.BringIn(next));
		return b;
	}

	// A control whose caption LanguageScript translates from that key of the language file (its names) instead of its object's name.
	static T Caption<T>(T control, string key) where T : AutoSpriteControlBase
	{
		LanguageScript language = control.GetComponent<LanguageScript>();
		// An existing LanguageScript is reused, so a control never gets two from here.
		if (language == null) language = control.gameObject.AddComponent<LanguageScript>();
		language.names = new string[] { key };
		return control;
	}

	static void Tabs(MonoBehaviour script, string names)
	{
		// A name with "/" is a path from the script's object; a wrong path gives null and throws
		// on GetComponent.
		Set(script, "buttons", Array.ConvertAll(names.Split(' '), n => n.Contains("/") ? script.transform.Find(n).GetComponent<AutoSpriteControlBase>()
			: (AutoSpriteControlBase)Build.Named(script.gameObject, n, typeof(AutoSpriteControlBase))));
	}

	/// <summary>
	/// Only public fields are found; a missing field, or a value of the wrong type, is skipped
	/// without error. Setting null never assigns, since IsInstanceOfType(null) is false.
	/// </summary>
	public static void Set(MonoBehaviour script, string field, object value)
	{
		System.Reflection.FieldInfo f = script.GetType().GetField(field);
		if (f == null) return;
		Array a = value as Array;
		if (a != null && f.FieldType.IsArray)
		{
			// Re-typed so an AutoSpriteControlBase[] of UIButtons fits a UIButton[] field.
			// Array.Copy throws if an element is not of the field's element type.
			Array typed = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
			Array.Copy(a, typed, a.Length);
			value = typed;
		}
		if (f.FieldType.IsInstanceOfType(value)) f.SetValue(script, value);
	}
}
