// The start's builder of the first scene, the menu: GameManager, MissionManager, and Menus with the main menu and its EZ GUI panels.
using System;
using UnityEngine;

public static class MenuScene
{
	public const string Name = "MainMenu";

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

	static readonly Panel[] Panels = {
		new Panel("Menu", typeof(MenuScript), typeof(MainMenu), "PlayButton MultiplayerButton StoreBt SettingsButton AboutButton GameCenterBt FacebookFromMenuBt ForumButton showReplays"),
		new Panel("LanguageScreen", typeof(LanguageMenu), null, "langEnglish langSpanish langPortugues langItalian langGerman langJapanese langRussian langKorean langChinese langFrench langDutch"),
		new Panel("Controls", typeof(ControlsMenu), null, ""),
		new Panel("KeyboardScreen", typeof(KeyboardScreen), null, ""),
		new Panel("Movement", typeof(MovementScript), null, ""),
		new Panel("ControlsWithNoMovement", typeof(ControlsWithNoMovementScript), null, ""),
		new Panel("Joystick", null, typeof(ControlsMenu), "SaveJoystick"),
		new Panel("AmazonControl", null, typeof(ControlsMenu), "SaveSimpleCockpit SaveRealisticCockpit"),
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
		new Panel("ServersScreen", typeof(ServerList), null, "Back Subscribe WatchAd SelectWorldChat SelectSquadronChat Send GoToForum"),
		new Panel("PurchasePoints", typeof(PurchasePointsMenu), null, "Buy25k Buy125k Buy250k Buy1000k Buy5000k BuySubscription BuyOneMonth InviteFacebook"),
		new Panel("PurchaseSubscription", typeof(PurchaseSubscriptionMenu), null, "BuyMonthly Back"),
		new Panel("InviteOrPurchase", typeof(InviteOrPurchaseScript), null, "PurchaseBt FacebookBt BackBt"),
		new Panel("ChallengeInvitePoints", null, null, ""),
		new Panel("Achievements", null, null, ""),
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

		// "MissionManager": the single-player missions, their intro (inactive until Play) with one banner per mission, and the intro camera.
		GameObject mm = Build.Obj("MissionManager");
		MissionManager missions = mm.AddComponent<MissionManager>();
		missions.introcamera = Build.Obj("introcamera", mm.transform);
		missions.introcamera.tag = "MainCamera";
		manager.introCamera = missions.introcamera.AddComponent<Camera>();
		manager.mmanager = missions;
		missions.loadingText = Build.Obj<GUIText>("loadingText", mm.transform);
		missions.centeredText = Build.Obj<GUIFly>("centeredText", mm.transform, false);
		missions.warnings = Build.Obj<WarningMessages>("warnings", mm.transform);
		missions.missionIntro = Build.Obj("missionIntro", mm.transform, false);
		MissionIntroScript intro = missions.introScript = missions.missionIntro.AddComponent<MissionIntroScript>();
		intro.loading = missions.loadingText;
		intro.other = new GUIFly[intro.numberOfMissions + 1];
		for (int i = 0; i < intro.other.Length; i++)
		{
			intro.other[i] = Build.Obj<GUIFly>("Mission" + (i + 1), missions.missionIntro.transform);
			intro.other[i].text = "Mission " + (i + 1);
		}

		// "Menus": its child MainMenu holds the UIPanelManager ("Panels", MainMenu.panelGO), whose children are the panels, all hidden at first.
		GameObject menus = Build.Obj("Menus");
		MainMenu main = Build.Obj<MainMenu>("MainMenu", menus.transform);
		UIPanelManager panels = Build.Obj<UIPanelManager>("Panels", main.transform);
		main.panelGO = panels.gameObject;
		foreach (Panel p in Panels)
		{
			GameObject go = Build.Obj(p.name, panels.transform, false);
			if (p.script != null) go.AddComponent(p.script);
		}
		foreach (Panel p in Panels)
		{
			Transform t = panels.transform.Find(p.name);
			MonoBehaviour script = p.script == null ? null : (MonoBehaviour)t.GetComponent(p.script);
			MonoBehaviour target = p.target == null ? script : (MonoBehaviour)menus.GetComponentsInChildren(p.target, true)[0];
			UIButton[] made = Array.ConvertAll(p.buttons.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), s => Button(t, s, target, panels));
			if (script == null || made.Length == 0) continue;
			// the tab order is the panel's buttons; a script that inserts buttons into it does so after the first
			Set(script, "buttons", made);
			Set(script, "insertionButton", made[0]);
		}
		ControlsMenu controls = menus.GetComponentsInChildren<ControlsMenu>(true)[0];
		controls.ycoordinate = Build.Control<UIStateToggleBtn>(panels.transform.Find("Joystick"), "ycoordinate");
		ProfileSearch search = menus.GetComponentsInChildren<ProfileSearch>(true)[0];
		search.rankButtons = Array.ConvertAll(new string[] { "rankAspirant", "rankWingCommander", "rankGroupCaptain", "rankAirMarshal", "rankMoraf" },
			n => (AutoSpriteControlBase)Build.Named(search.gameObject, n, typeof(UIButton)));

		// the server list: the free users' Play server and one row per zone of the zone list, each tapped on its circle
		ServerList list = menus.GetComponentsInChildren<ServerList>(true)[0];
		list.randomServerPanel = Build.Obj("randomServerPanel", list.transform);
		ServerRandom random = list.serverRandom = Build.Obj<ServerRandom>("serverRandom", list.randomServerPanel.transform);
		random.circle = Build.Button(random.transform, "SelectServer", random);
		random.watchAd = (UIButton)Build.Named(list.gameObject, "WatchAd", typeof(UIButton));
		list.serversPanel = Build.Obj("serversPanel", list.transform);
		ServerInfo zone = Build.Obj<ServerInfo>("zone1", list.serversPanel.transform);
		zone.zone = 1;
		zone.circle = Build.Button(zone.transform, "SelectServer", zone);
		zone.capacity = Build.Obj<CapacityScript>("capacity", zone.transform);
		zone.speed = Build.Obj<CapacityScript>("speed", zone.transform);
		list.servers = new ServerInfo[] { zone };

		// the prefabs the panels fill their lists and dialogs with (a chat line's text is its button "BgBt")
		ChatItem chat = PlayerLoop.Prefab("chatItem").AddComponent<ChatItem>();
		chat.msg = Build.Control<UIButton>(chat.transform, "BgBt");
		Build.Wire(chat.gameObject);
		AlertScript dialog = PlayerLoop.Prefab("alertPrefab").AddComponent<AlertScript>();
		dialog.buttons = new UIButton[] { Build.Button(dialog.transform, "OkPressed", dialog), Build.Button(dialog.transform, "CancelPressed", dialog) };
		dialog.cancelBt = dialog.buttons[1].gameObject;
		Build.Wire(dialog.gameObject);
		search.alertPrefab = manager.airplaneSelection.alertPrefab = dialog.gameObject;
		list.chatItem = menus.GetComponentsInChildren<ProfileEnter>(true)[0].chatItem = chat.gameObject;
		search.profileItem = Build.Prefab<ProfileInfoItem>("profileItem").gameObject;
		SquadronEntry squadrons = menus.GetComponentsInChildren<SquadronEntry>(true)[0];
		squadrons.squadronItem = Build.Prefab<SquadronItem>("squadronItem").gameObject;
		squadrons.mySquadronItem = Build.Prefab<SquadronMyItem>("mySquadronItem").gameObject;

		UnityEngine.Object[] joins = { manager, language, missions, intro, main, panels, controls, search, list };
		Build.Wire(gm, joins);
		Build.Wire(mm, joins);
		Build.Wire(menus, joins);
	}

	static UIButton Button(Transform panel, string spec, MonoBehaviour target, UIPanelManager panels)
	{
		if (!spec.StartsWith(">")) return Build.Button(panel, spec, target);
		string next = spec.Substring(1);
		UIButton b = Build.Button(panel, next, null);
		b.AddValueChangedDelegate(o => panels.BringIn(next));
		return b;
	}

	static void Set(MonoBehaviour script, string field, object value)
	{
		System.Reflection.FieldInfo f = script.GetType().GetField(field);
		if (f == null) return;
		Array a = value as Array;
		if (a != null && f.FieldType.IsArray)
		{
			Array typed = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
			Array.Copy(a, typed, a.Length);
			value = typed;
		}
		if (f.FieldType.IsInstanceOfType(value)) f.SetValue(script, value);
	}
}
