// The start's builder of "BaseScene", the world every match and mission is played in: "BaseGame" with the airports, the ground,
// the player's "airplane" (whose model "planeHolder" swaps between plane, parachuter, soldier and tank), the camera, the HUD and the in-game menu.
using UnityEngine;

/// <summary>
/// Builds the whole scene in code: RegisterScenes gives Create to PlayerLoop under Name, and Create
/// builds every object, links them by hand and ends with Build.Wire.
/// </summary>
public static class BaseScene
{
	public const string Name = "BaseScene";
	/// <summary>Where the runways start: the friendly airport at the origin, the enemy one 4 km north, facing it.</summary>
	public static readonly Vector3 FriendSpawn = new Vector3(0, 0.1f, 0), EnemySpawn = new Vector3(0, 0.1f, 4000);

	/// <summary>
	/// Game.Boot finds this method by reflection as a public static RegisterScenes with no
	/// parameters, so renaming it or giving it parameters takes the scene out of the registry.
	/// </summary>
	public static void RegisterScenes() { PlayerLoop.RegisterScene(Name, Create); }

	public static void Create()
	{
		Prefabs.FillGameManager();
		// One layer index is shared by the ground box, both runways and all six hangar boxes, so
		// every collider built here is on the same layer.
		int terrain = LayerMask.NameToLayer("terrain cast");

		// "BaseGame": the scene's root (MissionManager.CleanUp destroys it), BaseSceneManager with the airports in objectList
		GameObject root = Build.Obj("BaseGame");
		BaseSceneManager manager = root.AddComponent<BaseSceneManager>();
		manager.baseGame = root;
		TerrainManager world = Build.Obj<TerrainManager>("Terrain", root.transform);
		// Box returns the object it was given, so the tag goes on "Terrain". The box is centred 5
		// below zero and is 10 high, so its top face is at y = 0. Its 20000 width spans both
		// airports, at z 0 and z 4000.
		Box(world.gameObject, new Vector3(0, -5, 0), new Vector3(20000, 10, 20000), terrain).tag = "terrain";
		// The rain and snow holders start inactive.
		world.rain = Build.Obj("rain", world.transform, false);
		world.snow = Build.Obj("snow", world.transform, false);
		// Airport returns the runway transform, whose parent is the airport root; objectList and
		// holder.spawns both reach the root through parent. The enemy heading of 180 turns its
		// runway to face south, towards the friendly one.
		Transform friend = Airport(root.transform, "airport", "takeoff", FriendSpawn, 0, terrain);
		Transform enemy = Airport(root.transform, "airportenemy", "takeoffenemy", EnemySpawn, 180, terrain);
		// objectList holds the airport roots, not the runways that Airport returned.
		manager.objectList["airport"] = friend.parent.gameObject;
		manager.objectList["airportenemy"] = enemy.parent.gameObject;
		GameObject light = Build.Obj("lightSource", root.transform);
		light.AddComponent<Light>();
		light.AddComponent<CharacterShadow>().enabled = false;
		light.transform.position = new Vector3(0, 50, -30);

		// the player's vehicle: the Rigidbody the characters drive, the model holder, the camera and gun targets
		GameObject plane = Build.Obj("airplane", root.transform);
		plane.AddComponent<Rigidbody>();
		MovingAirplane moving = plane.AddComponent<MovingAirplane>();
		NetworkAirplane network = plane.AddComponent<NetworkAirplane>();
		ShowHideAirplane holder = Build.Obj<ShowHideAirplane>("planeHolder", plane.transform);
		Build.Obj("God", plane.transform);
		GameObject follow = Build.Obj("targetToFollow", plane.transform);
		follow.transform.localPosition = new Vector3(0, 0.8f, 0.5f);
		holder.targetTransform = Build.Obj("parachuterTarget", plane.transform).transform;
		holder.targetTransform.localPosition = new Vector3(0, 0.5f, 0);
		// Index 0 is the friendly spawn and index 1 the enemy spawn, the same order as the two
		// airports.
		holder.spawns = new Transform[] { friend.parent.Find("spawn"), enemy.parent.Find("spawn") };
		holder.parachuterPre = Prefabs.Parachuter();
		holder.tankplayer = new GameObject[] { Prefabs.Tank(1), Prefabs.Tank(2) };
		holder.bigBombPrefab = Prefabs.Bomb(true);
		holder.lightSource = light.transform;
		holder.airplane = plane.transform;
		moving.targetToFollow = follow;
		moving.takeoff = friend;
		moving.takeoffenemy = enemy;
		moving.bomb = Prefabs.Bomb(false);
		moving.enemyInMap = Prefabs.Icon("enemyInMap");
		moving.friendInMap = Prefabs.Icon("friendInMap");
		moving.targetArrow = Prefabs.Icon("targetArrow");
		// This needs moving and network to exist already, so it cannot move above them.
		MultiplayerScene.Modes(root.transform, moving, network); // the carriers and flags of the match modes
		// This makes two AudioSources on children named "sound0" and "sound1".
		moving.audioSource = Sounds(plane, 2);
		moving.bombCamera = Build.Obj<BombCamera>("bombCamera", root.transform);
		// The bomb camera's Camera starts disabled, so only the scene camera renders at start.
		moving.bombCamera.gameObject.AddComponent<Camera>().enabled = false;
		network.bomb = moving.bomb;
		network.parachutes = new GameObject[] { holder.parachuterPre };
		network.tanks = new GameObject[] { Prefabs.Tank(1), Prefabs.Tank(2) };
		Build.Obj<GunTrajectory>("gun", root.transform);
		Build.Obj<GunTrajectory>("fpsGun", root.transform);
		TankGunTrajectory tankGun = Build.Obj<TankGunTrajectory>("tankGun", root.transform);
		tankGun.tankBullet = Prefabs.TankShell();
		tankGun.tankFireShot = Prefabs.Effect("tankFireShot", false);
		// The tank gun uses the airplane's own Rigidbody, added at the top of this block, as its
		// tank.
		tankGun.tank = plane.rigidbody;

		// the camera: SetScreen on "cameraHolder", the scene camera, the cockpit's sight and joystick overlays
		GameObject cam = Build.Obj("cameraHolder", root.transform);
		cam.AddComponent<AudioSource>();
		SetScreen screen = cam.AddComponent<SetScreen>();
		screen.height = 3;
		GameObject sceneCamera = Build.Obj("Camera", cam.transform);
		// The MainCamera tag makes this the camera that Camera.main returns.
		sceneCamera.tag = "MainCamera";
		sceneCamera.AddComponent<Camera>();
		sceneCamera.AddComponent<AudioListener>();
		sceneCamera.AddComponent<OculusDepthBuffer>();
		screen.regularCamera = sceneCamera;
		// The Oculus camera starts inactive and the regular camera active.
		screen.oculusCamera = Build.Obj("oculusCamera", cam.transform, false);
		screen.targetGUI = Build.Obj("targetGUI", cam.transform);
		screen.targetGUI.AddComponent<Renderer>();
		screen.joystickGUI = Build.Obj("joystickGUI", cam.transform);
		screen.joystickGUI.AddComponent<Renderer>();
		// Only the rain particles get an AudioSource; the two snow emitters have none.
		screen.weatherParticles = new GameObject[] { Particles("rain", cam.transform, true) };
		screen.snowParticles = new GameObject[] { Particles("snowNear", cam.transform, false), Particles("snowFar", cam.transform, false) };
		screen.waterTerrain = Build.Obj("waterTerrain", root.transform, false);
		screen.bulletLine = Build.Obj<BulletLine>("bulletLine", sceneCamera.transform);
		screen.bulletLine2 = Build.Obj<BulletLine>("bulletLine2", sceneCamera.transform);
		screen.glassShots = new GameObject[] { Build.Obj("glassShot", cam.transform, false) };
		screen.movingAirplane = moving;
		screen.missionManager = manager;
		screen.airplayer = holder;
		screen.lightSource = light.transform;
		holder.myCamera = cam.transform;
		moving.screenManager = screen;
		ExitMenu exit = Build.Obj<ExitMenu>("ExitMenu", root.transform);
		// The exit menu starts disabled and is reached through screen.displayMenu.
		exit.enabled = false;
		exit.missionManager = manager;
		exit.setScreen = screen;
		screen.displayMenu = exit;
		Build.Obj<Camera>("guiCameraHolder", root.transform);
		HUDFPS fps = Build.Obj<GUIText>("HUDFPS", root.transform).gameObject.AddComponent<HUDFPS>();
		fps.screenManager = screen;
		// One TerrainManager instance is assigned to both fps.terrainManager and
		// network.terrainManager.
		fps.terrainManager = network.terrainManager = world;
		// The cloud generator starts inactive, and its "clouds" child is placed 400 above the
		// origin.
		fps.clouds = Build.Obj<CloudC>("Cloud_Generator", root.transform, false).gameObject;
		Build.Obj<SurroundClouds>("clouds", fps.clouds.transform).transform.position = new Vector3(0, 400, 0);
		fps.trees = Build.Obj("trees", world.transform, false);
		fps.shadows = Build.Obj("shadows", light.transform);
		fps.lights = new Light[] { light.GetComponent<Light>() };
		Build.Obj("loadingmsg", root.transform);

		// the HUD: "guiManager" switches the airplane, person and tank HUDs; the minimap, dials and texts the vehicles move
		CustomHudManager huds = Build.Obj<CustomHudManager>("guiManager", root.transform);
		screen.hudManager = huds;
		moving.guiManager = huds.transform;
		screen.hud = huds.transform;
		// Build.Button names each control after its method, and Game's press command finds
		// controls by object name, so a test presses "ChangeToPrivateChat" by that name.
		screen.globalChatBt = Build.Button(huds.transform, "ChangeToPrivateChat", screen).gameObject; // shown in world chat: turns team chat on
		screen.privChatBt = Build.Button(huds.transform, "ChangeToGlobalChat", screen).gameObject; // shown in team chat: back to world chat
		moving.hud = Build.Obj<PackedSprite>("hud", huds.transform);
		moving.hud.width = 480; moving.hud.height = 320;
		moving.map = Build.Obj<PackedSprite>("map", huds.transform);
		moving.map.width = moving.map.height = 100;
		moving.dotInMap = Build.Obj("dotInMap", moving.map.transform).transform;
		moving.bombText = Build.Obj<SpriteText>("bombText", huds.transform);
		moving.heightText = Build.Obj<PackedSprite>("heightText", huds.transform);
		moving.altimeterSmall = Build.Obj<PackedSprite>("altimeterSmall", huds.transform);
		moving.weatherFloor = Build.Obj("weatherFloor", root.transform, false).transform;
		PopupMessage popup = Build.Obj<GUIText>("popup", huds.transform, false).gameObject.AddComponent<PopupMessage>();
		moving.popup = popup;
		LevelBar level = Build.Obj<LevelBar>("Level", huds.transform);
		level.gameObject.AddComponent<AudioSource>();
		level.popup = popup;

		// The airplane HUD is built active, while the person and tank HUDs below are built
		// inactive, so the airplane HUD is the one showing at start.
		huds.airplaneHud = Build.Obj<AirplaneHudManager>("airplaneHud", huds.transform);
		Transform air = huds.airplaneHud.transform;
		huds.airplaneHud.fireText = Build.Obj<SpriteText>("fireText", air, false);
		huds.airplaneHud.speedometer = Build.Obj<PackedSprite>("speedometer", air);
		huds.airplaneHud.leftJoystick = Build.Obj<Joystick>("leftJoystick", air);
		// The speedometer and fire text are single objects shared by MovingAirplane and the
		// airplane HUD, not copies.
		moving.speedText = huds.airplaneHud.speedometer;
		moving.fireText = huds.airplaneHud.fireText;
		Bar<RepairBar>(air);
		Build.Button(air, "FireButtonPress", screen);
		Build.Button(air, "BombButtonPress", screen);
		screen.guiSpeed = Build.Obj<UISlider>("guiSpeed", air);
		screen.brakeButton = Build.Obj("brakeButton", air);
		screen.brakeText = Build.Obj<SpriteText>("brakeText", screen.brakeButton.transform);
		screen.brakeText.Text = "Brake";
		// The break-gears object starts inactive.
		screen.breakGears = Build.Obj("breakGears", air, false);

		huds.personHud = Build.Obj<PersonHudManager>("personHud", huds.transform, false);
		Transform person = huds.personHud.transform;
		huds.personHud.fireText = Build.Obj<SpriteText>("fireText", person);
		huds.personHud.map = Build.Obj<PackedSprite>("map", person);
		huds.personHud.mapEnemy = Build.Obj<PackedSprite>("mapEnemy", person);
		huds.personHud.leftJoystick = Build.Obj<Joystick>("leftJoystick", person);
		huds.personHud.rightJoystick = Build.Obj<Joystick>("rightJoystick", person);

		huds.tankHud = Build.Obj<TankHudManager>("tankHud", huds.transform, false);
		huds.tankHud.leftJoystick = Build.Obj<Joystick>("leftJoystick", huds.tankHud.transform);
		huds.tankHud.rightJoystick = Build.Obj<Joystick>("rightJoystick", huds.tankHud.transform);
		Bar<ReloadBar>(huds.tankHud.transform);

		// Wire fills only the public fields that are still unset. It matches a field by type
		// against these joins first, then looks for a child with the field's name, then creates an
		// empty object for engine types, so every field set above keeps its value.
		// GameManager.Instance() is passed in so fields of its type get that instance.
		Build.Wire(root, GameManager.Instance(), manager, screen, moving, network, holder, huds, exit);
		// what the scripts set themselves stays unset; the camera starts on the plane
		screen.target = follow.transform;
		screen.aimingTarget = null;
		screen.targetting = null;
		holder.currentPlane = null;
		network.myairplane = null;
	}

	// An airport: its root (HangarStatus, three hangars beside the runway, named apart per airport), the runway (returned) and, a metre above its start, the spawn point.
	static Transform Airport(Transform parent, string name, string runway, Vector3 start, float heading, int layer)
	{
		GameObject airport = Build.Obj(name, parent);
		airport.AddComponent<HangarStatus>();
		// The root is placed and turned once, and every child uses local coordinates, so the whole
		// airport turns with the heading.
		airport.transform.position = start;
		airport.transform.rotation = Quaternion.Euler(0, heading, 0);
		GameObject strip = Build.Obj(runway, airport.transform);
		// The collider centre is at local z 250 and its length is 600, so the strip runs from z
		// -50 to 550. It is 40 wide (x -20 to 20), and its top is at local y 0.
		Box(strip, new Vector3(0, -0.1f, 250), new Vector3(40, 0.2f, 600), layer);
		// The runway sits exactly on the airport origin, so the returned transform's position is
		// start and its forward is the heading.
		strip.transform.localPosition = Vector3.zero;
		strip.transform.localRotation = Quaternion.identity;
		Transform spawn = Build.Obj("spawn", airport.transform).transform;
		// One metre up: the friendly spawn ends up at world (0, 1.1, 0).
		spawn.localPosition = Vector3.up;
		spawn.localRotation = Quaternion.identity;
		for (int i = 0; i < 3; i++)
		{
			// "airport" gives hangar1 to hangar3, and "airportenemy" gives hangarenemy1 to
			// hangarenemy3.
			GameObject hangar = Build.Obj(name.Replace("airport", "hangar") + (i + 1), airport.transform);
			hangar.tag = "building";
			hangar.AddComponent<HangarCollider>();
			// The hangars stand at local x 60 and z 100, 160 and 220. Each box is 20 wide (x 50 to
			// 70), so they clear the runway's edge at x 20. Each box is centred 5 up with a height
			// of 10, so it rests on y 0.
			hangar.transform.localPosition = new Vector3(60, 0, 100 + 60 * i);
			Box(hangar, new Vector3(0, 5, 0), new Vector3(20, 10, 30), layer);
		}
		return strip.transform;
	}

	/// <summary>
	/// This adds the collider, sets the layer and returns the same object, so callers can chain
	/// .tag.
	/// </summary>
	static GameObject Box(GameObject go, Vector3 center, Vector3 size, int layer)
	{
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.center = center;
		b.size = size;
		go.layer = layer;
		return go;
	}

	/// <summary>
	/// The object is built inactive with emission off. The sound flag only adds an AudioSource.
	/// </summary>
	static GameObject Particles(string name, Transform parent, bool sound)
	{
		GameObject go = Build.Obj(name, parent, false);
		go.AddComponent<ParticleEmitter>().emit = false;
		if (sound) go.AddComponent<AudioSource>();
		return go;
	}

	/// <summary>
	/// This makes n children named "sound0" up to "sound&lt;n-1&gt;", and returns their
	/// AudioSources in that order.
	/// </summary>
	static AudioSource[] Sounds(GameObject go, int n)
	{
		AudioSource[] s = new AudioSource[n];
		for (int i = 0; i < n; i++) s[i] = Build.Obj<AudioSource>("sound" + i, go.transform);
		return s;
	}

	// "Reporting": the repair bar on the airplane HUD, the reload bar on the tank HUD.
	static void Bar<T>(Transform hud) where T : MonoBehaviour
	{
		// Both bars get the same name, "Reporting", each with "graphicBar" and "title" children.
		T bar = Build.Obj<T>("Reporting", hud);
		Build.Obj("graphicBar", bar.transform);
		Build.Obj<SpriteText>("title", bar.transform);
	}
}
