/*
 * MovingAirplane fronts the player's current vehicle. It holds one MovingCharacter component
 * (airplane, tank, parachuter or FPS), forwards most calls to it, and swaps it through
 * ChangeMovingCharacter. Start copies multiplayer room variables into SmartFoxManager statics,
 * begins the matching network mode, then calls DelayedStart, which finds the ShowHideAirplane on
 * "planeHolder", installs the airplane character and sets initialized. From then on FixedUpdate
 * places enemy, carrier and friend icons on the minimap, draws screen-edge arrows for off-view
 * enemies and toggles far objects. Flag drops reported by the character are relayed through
 * OnDropFlag, and the handler is detached and reattached whenever the character is replaced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MovingAirplane : MonoBehaviour
{
	
    /// <summary>
    /// Raised only by PickupFlag(int, bool), with the picking user's id and whether the flag is
    /// friendly.
    /// </summary>
    public event Action<int, bool> OnPickupFlag;
    /// <summary>
    /// Raised only from DropFlagDelegate(int, bool), and only in a multiplayer room where
    /// SmartFoxManager.flagBegins is not -1.
    /// </summary>
    public event Action<int, bool> OnDropFlag;
    		
	/// <summary>
	/// Centers of mass are read from the rigidbody when the first character ever installed is a
	/// tank or an airplane, that is, when movingCharacter was still null.
	/// </summary>
	private Vector3 airplaneCenterOfMass = Vector3.zero;
	private Vector3 tankCenterOfMass = Vector3.zero;
	private Vector3 parachuteCenterOfMass = Vector3.zero;
	
	/// <summary>
	/// Home poses that ResetEnemyFlag and ResetFriendFlag snap a flag back to.
	/// </summary>
	public Transform enemyFlagPosition, friendFlagPosition;
	
	public SetScreen screenManager;
	public Underwater underWater;
	public CarrierCountDown countDown;
	public Transform takeoff, takeoffenemy;

	public LoadOnEnable[] carriersLoadOnEnable;

    /// <summary>
    /// Lazily filled caches behind the carriers and spawns properties. Once set, they are returned
    /// unchanged.
    /// </summary>
    private CarrierMultiplayerMove[] privCarriers;
    private Transform[] privSpawns;

    /// <summary>
    /// On first read, both LoadOnEnable entries are loaded and activated, and the first
    /// CarrierMultiplayerMove under each is taken, inactive children included. Index 0 gets the
    /// carrier under the object named "CarrierRight" when that object is entry 0. Otherwise entry
    /// 1's carrier goes to index 0 whatever its name. For example, with entry 0 named
    /// "CarrierLeft", its carrier lands at index 1. The getter needs at least two entries and a
    /// carrier under each, or it throws.
    /// </summary>
    public CarrierMultiplayerMove[] carriers
    {
        get
        {
            if (privCarriers != null) return privCarriers;

            privCarriers = new CarrierMultiplayerMove[2];

            carriersLoadOnEnable[0].LoadImmediately();
            carriersLoadOnEnable[0].gameObject.SetActiveRecursively(true);
            carriersLoadOnEnable[1].LoadImmediately();
            carriersLoadOnEnable[1].gameObject.SetActiveRecursively(true);

            if (carriersLoadOnEnable[0].gameObject.name == "CarrierRight")
            {
                privCarriers[0] = carriersLoadOnEnable[0].GetComponentsInChildren<CarrierMultiplayerMove>(true)[0];
                privCarriers[1] = carriersLoadOnEnable[1].GetComponentsInChildren<CarrierMultiplayerMove>(true)[0];
            }
            else
            {
                privCarriers[1] = carriersLoadOnEnable[0].GetComponentsInChildren<CarrierMultiplayerMove>(true)[0];
                privCarriers[0] = carriersLoadOnEnable[1].GetComponentsInChildren<CarrierMultiplayerMove>(true)[0];
            }
            return privCarriers;
        }
    }
    /// <summary>
    /// One spawn transform per carrier, in the same order as carriers, so spawns[0] belongs to the
    /// carrier at index 0. Reading this triggers the carrier load if it has not happened yet.
    /// </summary>
    public Transform[] spawns
    {
        get
        {
            if (privSpawns != null) return privSpawns;
            privSpawns = new Transform[carriers.Length];
            for (int i = 0; i < carriers.Length; i++)
                privSpawns[i] = carriers[i].spawnPosition;
            return privSpawns;
        }
    }
	
	private MissionManager mmanager;
    public PopupMessage popup;
	public MovingCharacter movingCharacter;
	public BombCamera bombCamera;
	/// <summary>
	/// FixedUpdate pairs enemies with enemiesGO and enemiesRadar by index, and friends with
	/// friendsGO. The friend icons are updated only while connected.
	/// </summary>
	public List<GameObject> enemies = new List<GameObject>();
	public Vector3[] friends = new Vector3[0];
	public Joystick leftJoystick, rightJoystick;
	public GameObject targetToFollow;
	
	/// <summary>
	/// These pass-through properties have no null guard, so using them before DelayedStart has
	/// installed a character throws.
	/// </summary>
	public bool bombWeights
	{
		get { return movingCharacter.bombWeights; }
		set { movingCharacter.bombWeights = value; }
	}
	
	public int initNumberOfBombs
	{
		get { return movingCharacter.initNumberOfBombs; }
		set { movingCharacter.initNumberOfBombs = value; }
	}
	
	public int numberOfBombs
	{
		get { return movingCharacter.numberOfBombs; }
		set { movingCharacter.numberOfBombs = value; }
	}
	
	public int initNumberOfFires
	{
		get { return movingCharacter.initNumberOfFires; }
		set { movingCharacter.initNumberOfFires = value; }
	}
	
	public int numberOfFires
	{
		get { return movingCharacter.numberOfFires; }
		set { movingCharacter.numberOfFires = value; }
	}
	
	public EngineManager rotor
	{
		get { return movingCharacter.rotor; }
	}
	
	/// <summary>
	/// Parenting the flag to this object's parent takes it off the vehicle. It then gets its home
	/// pose and the 0.7 scale, restoring the 0.35 or 0.3 scale that PickupFlag gives a carried
	/// flag.
	/// </summary>
	public void ResetFriendFlag(Transform flag)
	{
		flag.parent = transform.parent;
        flag.position = friendFlagPosition.position;
        flag.rotation = friendFlagPosition.rotation;
        flag.localScale = new Vector3(0.7f, 0.7f, 0.7f);
	}
	
	public void ResetEnemyFlag(Transform flag)
	{
		flag.parent = transform.parent;
        flag.position = enemyFlagPosition.position;
        flag.rotation = enemyFlagPosition.rotation;
        flag.localScale = new Vector3(0.7f, 0.7f, 0.7f);
	}
	
	public void DropFlag()
	{
		movingCharacter.DropFlag();
	}
	
    /// <summary>
    /// This overload only raises OnPickupFlag. Attaching the flag model is done by the
    /// FlagController overload.
    /// </summary>
    public void PickupFlag(int id, bool friendly)
    {
        if (OnPickupFlag != null)
            OnPickupFlag(id, friendly);
    }
	
	/// <summary>
	/// The attachment is chosen by the runtime type of movingCharacter, and sc.propeller is cast to
	/// the component matching that type. sc must therefore hold the model for the same vehicle, or
	/// the cast throws. A character of any other type leaves the flag untouched.
	/// </summary>
	public void PickupFlag(FlagController fc)
	{
		Transform t = fc.transform;
		if (movingCharacter is MovingCharacterAirplane)
        {
			MonoBehaviour p = (MonoBehaviour)sc.propeller;
			
			// The flag is first parented to the propeller so that zero local position puts it on
			// the propeller pivot. Reassigning the parent afterwards keeps its world pose, so the
			// flag no longer follows the propeller's own rotation.
			t.parent = p.transform;
			
			t.localScale = new Vector3(0.35f, 0.35f, 0.35f);
			t.localPosition = Vector3.zero;
			// The flag is aimed at a point 2 units along the propeller's up axis, then its local
			// yaw is zeroed.
			t.LookAt(t.position + p.transform.up * 2);
			t.localEulerAngles = new Vector3(t.localEulerAngles.x, 0, t.localEulerAngles.z);
			
			t.parent = p.transform.parent;
			
			fc.FastTrail();
		}
		else if (movingCharacter is MovingCharacterTank)
		{
			// Parented to the turret with a fixed local pose, so the flag turns with the turret.
			TankEngineManager tf = (TankEngineManager)sc.propeller;
			
			t.parent = tf.torret;
			
			t.localScale = new Vector3(0.35f, 0.35f, 0.35f);
			t.localPosition = Vector3.zero;
			t.localEulerAngles = new Vector3(-90, 0, 0);
			
			fc.SlowTrail();
		}
		else if (movingCharacter is MovingCharacterParachuter || movingCharacter is MovingCharacterFPS)
		{
			// The parachuter and FPS characters both use the ParachuteMovement model, so they
			// share one offset. The two-argument Vector3 leaves z at 0.
			ParachuteMovement tf = (ParachuteMovement)sc.propeller;
			
			t.parent = tf.transform;
			
			t.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			t.localPosition = new Vector3(0.135f, 0.631f);
			t.localEulerAngles = new Vector3(-65.89368f, -90, 90);
			
			fc.SlowTrail();
		}
	}
	
	public void ForceCrash()
	{
		movingCharacter.ForceCrash();
	}
	
	public bool isRealCrash()
	{
		return movingCharacter.isRealCrash();
	}
	
	/// <summary>
	/// Returns false when no character exists yet, unlike the unguarded forwards around it.
	/// </summary>
	public bool isDead()
	{
		if (movingCharacter != null)
			return movingCharacter.isDead();
		
		return false;
	}
	
	public float getSpeed()
	{
		return movingCharacter.getSpeed();
	}
	
	public bool isAtEnemyAirport()
	{
		return movingCharacter.isAtEnemyAirport();
	}
	
	public bool isAtFriendAirport()
	{
		return movingCharacter.isAtFriendAirport();
	}
		
	public void gotHit(float power, string id, string playerName, string where)
	{
		movingCharacter.gotHit(power, id, playerName, where);
	}
	
	public void gotBombed(Vector3 pos, string id)
	{
		movingCharacter.gotBombed(pos, id);
	}
	
	public bool setBrake()
	{
		return movingCharacter.setBrake();
	}
	
	/// <summary>
	/// Calls made before a character exists are ignored.
	/// </summary>
	public void setMaxSpeed(float sp)
	{
		if (movingCharacter != null)
			movingCharacter.setMaxSpeed(sp);
	}
	
	public float getMaxSpeed()
	{
		return movingCharacter.getMaxSpeed();
	}
	
	public void fireBullet()
	{
		movingCharacter.fireBullet();
	}
	
	public void dropBomb()
	{
		movingCharacter.dropBomb();
	}
	
	/// <summary>
	/// The distance list is walked every FixedUpdate. Remove drops only the first match, so an
	/// object added twice stays tracked after one removal.
	/// </summary>
	public void AddDistanceObject(GameObject o)
	{
		distanceTransforms.Add(o.transform);
	}
	
	public void RemoveDistanceObject(GameObject o)
	{
		distanceTransforms.Remove(o.transform);
	}
	
	/// <summary>
	/// Scales from a 480-pixel-wide layout to the real screen. For example, 48 on a 1920-wide
	/// screen gives 48*1920/480 = 192, and the int cast truncates any fraction.
	/// </summary>
	public int CalcWidth(float width)
	{
		return (int)(width * Screen.width / 480.0f);
	}
	
	/// <summary>
	/// Same as CalcWidth against a 320-pixel-high layout. For example, 32 on a 1080-high screen
	/// gives 108.
	/// </summary>
	public int CalcHeight(float height)
	{
		return (int)(height * Screen.height / 320.0f);
	}
	
	private void transposeTransform(GUIText change)
	{
		// The offset is rescaled in place, so applying this twice to the same text scales it
		// twice.
		change.pixelOffset = new Vector2(CalcWidth(change.pixelOffset.x), CalcHeight(change.pixelOffset.y));
	}
	
    public Transform plane;
	
    public SpriteText bombText;
    public SpriteText fireText;
    public UnityEngine.GameObject[] distanceObjects;
	
    /// <summary>
    /// Both are cached in DelayedStart. tr is the reference point for the distance checks in
    /// FixedUpdate.
    /// </summary>
    private Transform tr;
    private Rigidbody rb;
	private WarningMessages warnings;
	
    /// <summary>
    /// Filled from distanceObjects in DelayedStart and changed through AddDistanceObject and
    /// RemoveDistanceObject.
    /// </summary>
    private List<Transform> distanceTransforms = new List<Transform>();

	public Transform dotInMap;
    public UnityEngine.GameObject enemyInMap, friendInMap, targetArrow, bomb;
	private bool started = false;

    public PackedSprite speedText;
    public PackedSprite heightText;
    public PackedSprite altimeterSmall;
    public PackedSprite map;
    public PackedSprite hud;
	public Transform weatherFloor;
	
	/// <summary>
	/// Found in DelayedStart. The Init methods, DestroyCurrentMovingCharacter and PickupFlag all
	/// read it, so they need DelayedStart to have run.
	/// </summary>
	private ShowHideAirplane sc;
	public NetworkAirplane network;
    /// <summary>
    /// Keeps FixedUpdate idle until DelayedStart has finished all of its setup.
    /// </summary>
    private bool initialized = false;
	public UnityEngine.Transform guiManager;
	
	/// <summary>
	/// Index-parallel mirrors of enemies and friends, kept the same length by resizeArray. Each
	/// slot stays null until its icon is first needed.
	/// </summary>
	private GameObject[] enemiesGO = new GameObject[0];
	private GameObject[] enemiesRadar = new GameObject[0];
	private GameObject[] friendsGO = new GameObject[0];
    /// <summary>
    /// Entry 0 becomes the character's engineBeginning and entry 1 its engineRunning, so at least
    /// two sources are required.
    /// </summary>
    public AudioSource[] audioSource;
	
	GameObject targetGO;

	/// <summary>
	/// Runs before Start, so mmanager is set by the time DelayedStart reads mmanager.warnings.
	/// </summary>
	private void Awake()
	{
		useGUILayout = false;
		mmanager = screenManager.missionManager.mmanager; 
	}
	
	/// <summary>
	/// Unsubscribing first matters because the tank and airplane initializers return early when the
	/// character is already that type. Re-adding at the end then leaves exactly one subscription. A
	/// hudType matching no branch keeps the current character and re-subscribes it. The gun mode is
	/// then copied from the new character's rotor.
	/// </summary>
	public void ChangeMovingCharacter(CustomHudManager.HudTypeEnum hudType)
	{
        // remove listener that may have already been added
        if (movingCharacter != null)
            movingCharacter.OnDropFlag -= DropFlagDelegate;

		if (hudType == CustomHudManager.HudTypeEnum.parachuterHud)
			InitMovingCharacterParachute();
		else if (hudType == CustomHudManager.HudTypeEnum.fpsHud)
			InitMovingCharacterFPS();
		else if (hudType == CustomHudManager.HudTypeEnum.airplaneHud)
			InitMovingCharacterAirplane();
		else if (hudType == CustomHudManager.HudTypeEnum.tankHud)
			InitMovingCharacterTank();
        // Subscribes whichever character is current after the swap.
        movingCharacter.OnDropFlag += DropFlagDelegate;
		screenManager.dualGun = rotor.dualGun;
	}

    /// <summary>
    /// The local player's own drop is forwarded with this client's user id and friendly set to
    /// true. The callee checks the same condition again.
    /// </summary>
    public void DropFlagDelegate()
    {
        if (SmartFoxManager.IsMultiplayer && SmartFoxManager.flagBegins != -1)
            DropFlagDelegate(SmartFoxManager.Connection.MySelf.Id, true);
    }

    /// <summary>
    /// Outside a multiplayer capture-flag room the drop is ignored here. Inside one it is logged
    /// and relayed to OnDropFlag listeners.
    /// </summary>
    public void DropFlagDelegate(int user, bool friendly)
    {
        if (SmartFoxManager.IsMultiplayer && SmartFoxManager.flagBegins != -1)
        {
            SmartFoxManager.LogError("dropflagdelegate user:" + user + " myuser:" + SmartFoxManager.Connection.MySelf.Id +
                " friendly:" + friendly);
            if (OnDropFlag != null)
                OnDropFlag(user, friendly);
        }
    }
	
	
	/// <summary>
	/// If the character is already a tank, only speedText is refreshed. Otherwise the old character
	/// is torn down, tank model 0 is set up, and a new component is added and wired. After
	/// initialization the network object is given the new model's transform.
	/// </summary>
	private void InitMovingCharacterTank()
	{
		bool firstTime = true;
		if (movingCharacter != null)
		{
			firstTime = false;
			
			// Assigned before the type check, so the speed text is refreshed even on the early
			// return.
			movingCharacter.speedText = speedText;
			if (movingCharacter is MovingCharacterTank)
				return;
			
			DestroyCurrentMovingCharacter();
		}
		
		sc.InitTank(0);
		
		movingCharacter = gameObject.AddComponent<MovingCharacterTank>();
		movingCharacter.underwater = underWater;
		// The tank uses a fixed hitNumber of 40, while the airplane takes
		// SmartFoxManager.hitNumber.
		movingCharacter.hitNumber = 40.0f;
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.rightJoystick = rightJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		((MovingCharacterTank)movingCharacter).engineBeginning = audioSource[0];
		((MovingCharacterTank)movingCharacter).engineRunning = audioSource[1];
		
		if (firstTime)
			tankCenterOfMass = rigidbody.centerOfMass;
		
		// Called only after every reference above has been assigned to the new component.
		movingCharacter.InitializeCharacter();
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}
	
	/// <summary>
	/// Returns early when already an airplane. Otherwise the model is picked by
	/// SmartFoxManager.airplaneIndex. Unlike the tank and FPS paths, rightJoystick is not assigned
	/// here.
	/// </summary>
	private void InitMovingCharacterAirplane()
	{
          SmartFoxManager.Log("initcharacterairplane");
		bool firstTime = true;
		if (movingCharacter != null)
		{
			firstTime = false;	

			if (movingCharacter is MovingCharacterAirplane)
				return;

			DestroyCurrentMovingCharacter();
		}
		sc.InitAirplane(SmartFoxManager.airplaneIndex);
		movingCharacter = gameObject.AddComponent<MovingCharacterAirplane>();
		movingCharacter.hitNumber = SmartFoxManager.hitNumber;
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		movingCharacter.targetToFollow = targetToFollow;
		movingCharacter.underwater = underWater;
		((MovingCharacterAirplane)movingCharacter).engineBeginning = audioSource[0];
		((MovingCharacterAirplane)movingCharacter).engineRunning = audioSource[1];
		
		if (firstTime)
			airplaneCenterOfMass = rigidbody.centerOfMass;

        // These log lines bracket InitializeCharacter with position and rotation snapshots taken
        // before and after it.
        SmartFoxManager.Log("sc:" + sc.transform.position + " airplane:" + sc.airplane.position + " us:" +
            transform.position + " usrot:" + transform.eulerAngles + " local:" + transform.localEulerAngles +
            " rigid:" + rigidbody.rotation.eulerAngles);
		movingCharacter.InitializeCharacter();
		
		// numberOfFires now reads from the new character, so the counter shows its value.
		if (SmartFoxManager.IsConnected())
		{
			fireText.gameObject.SetActive(true);
            fireText.Text = string.Empty + numberOfFires;
 		}
        SmartFoxManager.Log("sc2:" + sc.transform.position + " airplane:" + sc.airplane.position + " us:" +
            transform.position + " usrot:" + transform.eulerAngles + " local:" + transform.localEulerAngles +
            " rigid:" + rigidbody.rotation.eulerAngles);
	}
	
	/// <summary>
	/// No early return: any existing character is destroyed, even an FPS one. Whether it was a
	/// parachuter is noted first, because that decides the PopUpTank call after initialization.
	/// </summary>
	private void InitMovingCharacterFPS()
	{
		bool ejectingParachuter = false;
		if (movingCharacter != null)
		{
			if (movingCharacter is MovingCharacterParachuter)
				ejectingParachuter = true;
			
			DestroyCurrentMovingCharacter();
		}
		
		movingCharacter = gameObject.AddComponent<MovingCharacterFPS>();
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.rightJoystick = rightJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		// Raises the camera target by 0.7 along its up axis. The FPS branch of
		// DestroyCurrentMovingCharacter resets its rotation and lowers it by the same 0.7.
		targetToFollow.transform.localPosition += targetToFollow.transform.up * 0.7f;
		movingCharacter.targetToFollow = targetToFollow;
		movingCharacter.underwater = underWater;
		
		// The FPS model is a ParachuteMovement model. Its parachute object is destroyed at once,
		// and its soldier, aim and first audio source are handed to the character.
		sc.InitFPS();
		ParachuteMovement ca = sc.currentPlane.GetComponent<ParachuteMovement>();
		ca.isFPS = true;
		((MovingCharacterFPS)movingCharacter).soldier = ca.soldier;
		((MovingCharacterFPS)movingCharacter).headTarget = targetToFollow.transform;
		((MovingCharacterFPS)movingCharacter).aiming = ca.aim;
		DestroyImmediate(ca.parachute.gameObject);
		((MovingCharacterFPS)movingCharacter).gunSound = ca.audioSource[0];
		((MovingCharacterFPS)movingCharacter).target = rigidbody;
		
		// The model's AnimationController is pointed at the new character and this rigidbody, then
		// enabled.
		AnimationController c = sc.currentPlane.GetComponent<AnimationController>();
		c.controller = (MovingCharacterFPS)movingCharacter;
		((MovingCharacterFPS)movingCharacter).toppart = c.toppart;
		c.rigidbody = rigidbody;
		c.enabled = true;
	
		movingCharacter.InitializeCharacter();
		
		if (ejectingParachuter)
			((MovingCharacterFPS)movingCharacter).PopUpTank();

		if (SmartFoxManager.IsConnected())
		{
			fireText.gameObject.SetActive(true);
            fireText.Text = string.Empty + numberOfFires;
		}
		
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}

	/// <summary>
	/// The handler is unsubscribed, control is released, and the current model is re-parented under
	/// a new "…Released" object with its own Rigidbody, which is handed to the old character. For
	/// parachuter, FPS and tank, that object, with the model as its child, and the component are
	/// destroyed at once. An airplane wreck instead keeps the old mass and velocities and is
	/// destroyed after 30 seconds. Returns straight away when there is no character.
	/// </summary>
	private void DestroyCurrentMovingCharacter()
	{
        SmartFoxManager.LogError("destroycurrentmovingcharacter:" + movingCharacter);
        if (movingCharacter == null) return;

        // remove listener
        movingCharacter.OnDropFlag -= DropFlagDelegate;
		
		Transform p = BaseSceneManager.Instance.baseGame.transform;
		// screenManager is moved under baseGame before any model is detached or destroyed.
		screenManager.transform.parent = p;
		if (movingCharacter is MovingCharacterParachuter)
		{
			movingCharacter.ReleaseControl();
			// An "airplaneReleased" object is left by an earlier airplane teardown or parachute
			// ejection. While it exists, the airplane component still waiting for its delayed
			// destroy is removed from this object immediately.
			if (GameObject.Find("airplaneReleased") != null)
			{
				MovingCharacterAirplane mch = GetComponent<MovingCharacterAirplane>();
				if (mch != null)
					DestroyImmediate(mch);
			}
			
			GameObject go = new GameObject("parachuteReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = p;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterParachuter)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterParachuter)movingCharacter).SetTransform(go.transform);
			
			DestroyImmediate(go);
			DestroyImmediate(GetComponent<MovingCharacterParachuter>());
		}
		else if (movingCharacter is MovingCharacterFPS)
		{
			movingCharacter.ReleaseControl();
			if (GameObject.Find("airplaneReleased") != null)
			{
				MovingCharacterAirplane mch = GetComponent<MovingCharacterAirplane>();
				if (mch != null)
					DestroyImmediate(mch);
			}
			
			GameObject go = new GameObject("fpsReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = p;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterFPS)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterFPS)movingCharacter).SetTransform(go.transform);
			
			// The FPS character's tank object is destroyed along with the model.
			DestroyImmediate(((MovingCharacterFPS)movingCharacter).tank);
			DestroyImmediate(go);
			DestroyImmediate(GetComponent<MovingCharacterFPS>());
			targetToFollow.transform.localRotation = Quaternion.identity;
			targetToFollow.transform.localPosition -= targetToFollow.transform.up * 0.7f;
		}
		else if (movingCharacter is MovingCharacterTank)
		{
			movingCharacter.ReleaseControl();
			if (GameObject.Find("airplaneReleased") != null)
			{
				MovingCharacterAirplane mch = GetComponent<MovingCharacterAirplane>();
				if (mch != null)
					DestroyImmediate(mch);
			}
			
			GameObject go = new GameObject("tankReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = p;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterTank)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterTank)movingCharacter).SetTransform(go.transform);
			
			DestroyImmediate(go);
			DestroyImmediate(GetComponent<MovingCharacterTank>());
		}
		else if (movingCharacter is MovingCharacterAirplane)
		{
			movingCharacter.ReleaseControl();
			GameObject go = new GameObject("airplaneReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = p;
            // The source body's mass, velocity and angular velocity are copied so the wreck
            // carries on with the same motion. Continuous collision detection is set on the wreck.
            Rigidbody rgb = rigidbody;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			go.rigidbody.drag = 0.4f;
            go.rigidbody.mass = rgb.mass;
            go.rigidbody.velocity = rgb.velocity;
            go.rigidbody.angularVelocity = rgb.angularVelocity;
			go.rigidbody.centerOfMass = go.transform.localPosition;
			go.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
			((MovingCharacterAirplane)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterAirplane)movingCharacter).SetTransform(go.transform);
			
			// The wreck and the old character component stay for 30 seconds before Unity destroys
			// them.
			Destroy(go, 30.0f);
            MovingCharacter mchr = GetComponent<MovingCharacter>();
            SmartFoxManager.LogError("destroying in 30 seconds character:" + mchr);
			Destroy(mchr, 30.0f);
		}
	}
	
	/// <summary>
	/// This always leaves an "airplaneReleased" wreck built from the current model and never calls
	/// DestroyCurrentMovingCharacter. When a character exists it is cast to
	/// MovingCharacterAirplane, so it must be an airplane. The old component is unsubscribed,
	/// destroyed after 30 seconds, and replaced at once by a parachuter set up from the
	/// ParachuteMovement model.
	/// </summary>
	private void InitMovingCharacterParachute()
	{
		if (movingCharacter != null)
			movingCharacter.ReleaseControl();

        Transform p = BaseSceneManager.Instance.baseGame.transform;
		
		GameObject go = new GameObject("airplaneReleased");
		go.transform.position = sc.currentPlane.transform.position;
		go.transform.rotation = sc.currentPlane.transform.rotation;
        go.transform.parent = p;
		Rigidbody rgb = rigidbody;
		sc.currentPlane.transform.parent = go.transform;
		go.AddComponent<Rigidbody>();
		go.rigidbody.drag = 0.4f;
        go.rigidbody.mass = rgb.mass;
        go.rigidbody.velocity = rgb.velocity;
        go.rigidbody.angularVelocity = rgb.angularVelocity;
		go.rigidbody.centerOfMass = go.transform.localPosition;
		go.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		if (movingCharacter != null)
		{
			((MovingCharacterAirplane)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterAirplane)movingCharacter).SetTransform(go.transform);
		}
		
		Destroy(go, 30.0f);
        // GetComponent returns a MovingCharacter on this object, and the handler is removed from
        // it before its delayed destroy.
        MovingCharacter mch = GetComponent<MovingCharacter>();
        // remove listener
        mch.OnDropFlag -= DropFlagDelegate;
		Destroy(mch, 30.0f);
		
		movingCharacter = gameObject.AddComponent<MovingCharacterParachuter>();
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		movingCharacter.targetToFollow = targetToFollow;
		movingCharacter.underwater = underWater;
		// The parachuter model is set up after the component is added, and its parts are then
		// taken from ParachuteMovement.
		sc.InitParachuter();
		ParachuteMovement ca = sc.currentPlane.GetComponent<ParachuteMovement>();
		
		((MovingCharacterParachuter)movingCharacter).soldier = ca.soldier;
		((MovingCharacterParachuter)movingCharacter).headTarget = ca.headTarget;
		((MovingCharacterParachuter)movingCharacter).parachute = ca.parachute;
		((MovingCharacterParachuter)movingCharacter).gunSound = ca.audioSource[0];
		
		movingCharacter.InitializeCharacter();
		
		if (SmartFoxManager.IsConnected())
		{
			fireText.gameObject.SetActive(true);
            fireText.Text = string.Empty + numberOfFires;
		}
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}
	
	/// <summary>
	/// The order here matters. sc must be found before ChangeMovingCharacter, because every Init
	/// method uses it. warnings comes from the mmanager set in Awake. initialized is set last, so
	/// FixedUpdate starts only after everything else. Start calls this on every path.
	/// </summary>
	public void DelayedStart()	
	{
         SmartFoxManager.Log("MovingAirplane started");
		sc = (ShowHideAirplane)GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane));
	
		ChangeMovingCharacter(CustomHudManager.HudTypeEnum.airplaneHud);

		useGUILayout = false;

		warnings = mmanager.warnings;
		
		if (SmartFoxManager.IsConnected())
		{
			fireText.text = string.Empty + numberOfFires;
			fireText.gameObject.SetActive(true);
		}
		
		// Shows the bomb count of the airplane character that was just installed.
		bombText.Text = string.Empty + numberOfBombs;
		
		tr = transform;
        rb = rigidbody;
		
        for (int i = 0; i < distanceObjects.Length; i++)
            distanceTransforms.Add(distanceObjects[i].transform);

		initialized = true;
	}
	
	/// <summary>
	/// In multiplayer, a missing room variable counts as off or -1. Dogfight and bomb-carrier modes
	/// become bools when their value is above -1. Carrier, zeppelin and flag values are kept as
	/// ints. Branches are checked in order: the dogfight, bomb-carrier or carrier group, then
	/// zeppelin, then flag, then the default mode. For example, a room with only flagBegins=0
	/// begins capture-flag and then runs DelayedStart. Single-player only runs DelayedStart.
	/// </summary>
	private void Start()
	{
		if (SmartFoxManager.IsMultiplayer)
        {
			// allVsAll begins
            if (SmartFoxManager.room.ContainsVariable("dogfightBegins") &&
                    SmartFoxManager.room.GetVariable("dogfightBegins").GetIntValue() > -1)
            {
                SmartFoxManager.allVsAll = true;
            }
            else SmartFoxManager.allVsAll = false;

			// bombCarriers begins
            if (SmartFoxManager.room.ContainsVariable("bombCarriersBegins") &&
                    SmartFoxManager.room.GetVariable("bombCarriersBegins").GetIntValue() > -1)
            {
                SmartFoxManager.bombCarriers = true;
            }
            else SmartFoxManager.bombCarriers = false;

            // carriers begins
            if (SmartFoxManager.room.ContainsVariable("carrierBegins"))
                SmartFoxManager.carrierBegins = SmartFoxManager.room.GetVariable("carrierBegins").GetIntValue();
            else
                SmartFoxManager.carrierBegins = -1;
			
			// zepBegins
			if (SmartFoxManager.room.ContainsVariable("zepBegins"))
                SmartFoxManager.zepBegins = SmartFoxManager.room.GetVariable("zepBegins").GetIntValue();
            else
                SmartFoxManager.zepBegins = -1;

            // flagBegins
            if (SmartFoxManager.room.ContainsVariable("flagBegins"))
                SmartFoxManager.flagBegins = SmartFoxManager.room.GetVariable("flagBegins").GetIntValue();
            else
                SmartFoxManager.flagBegins = -1;

            // Reading carriers here loads and activates both carriers on first use.
            if (SmartFoxManager.allVsAll || SmartFoxManager.bombCarriers || 
                SmartFoxManager.carrierBegins != -1)
                network.carriers = carriers;
			
			// either multikill = dogfight, or no zeps (carriers/no carriers), or zeppelin
            if (SmartFoxManager.allVsAll || SmartFoxManager.bombCarriers || 
                SmartFoxManager.carrierBegins != -1)
			{
				// Network begin calls happen only when carrierBegins is set. With dogfightBegins=3
				// and no carrierBegins, allVsAll is true, but only DelayedStart runs.
				if (SmartFoxManager.carrierBegins != -1)
				{
					// if carriers in multikill match
	                if (SmartFoxManager.allVsAll)
	                    network.BeginDogfight(spawns);
	                else if (SmartFoxManager.bombCarriers)
	                    network.BeginBombCarriers(spawns);
	                else
						// carriers
                    	network.BeginCarriers();
				}
	         
	            DelayedStart();
			}
            else if (SmartFoxManager.zepBegins != -1)
            {
                DelayedStart();
            }
            else if (SmartFoxManager.flagBegins != -1)
            {
                network.BeginCaptureFlag();
                DelayedStart();
            }
            else
			{
				DelayedStart();
				mmanager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("FirstToDestroy"));
			}
			

            // These are set after DelayedStart has already created the airplane character. Each is
            // enabled only when its value is exactly 1.
            if (SmartFoxManager.room.ContainsVariable("tankEnabled") && 
                    SmartFoxManager.room.GetVariable("tankEnabled").GetIntValue() == 1)
                SmartFoxManager.tanksEnabled = true;
            else 
                SmartFoxManager.tanksEnabled = false;

            if (SmartFoxManager.room.ContainsVariable("walkEnabled") && 
                    SmartFoxManager.room.GetVariable("walkEnabled").GetIntValue() == 1)
                SmartFoxManager.walkEnabled = true;
            else 
                SmartFoxManager.walkEnabled = false;
        }
		else
			DelayedStart();
	}
	
	/// <summary>
	/// Skipping the square root lets callers compare against a squared threshold.
	/// </summary>
	private static float sqrDis(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		float dz = a.z - b.z;
		return dx * dx + dy * dy + dz * dz;
	}
	
	public bool isAirplaneGrounded()
	{
		return movingCharacter.isAirplaneGrounded();
	}
	
	public void StartEngine()
	{
        SmartFoxManager.Log("Startengine");
		if (movingCharacter != null)
			movingCharacter.StartEngine();
	}
	
	/// <summary>
	/// A message that already has a real newline is returned as is. Literal backslash-n pairs are
	/// turned into newlines. Otherwise a break is inserted every 29 characters. Each inserted
	/// newline shifts the next offset, so for 60 characters the breaks fall after original
	/// characters 29 and 57. That gives lines of 29, 28 and 3 characters. A message of exactly 29
	/// characters gets a trailing newline.
	/// </summary>
	private string CreateMultilineMessage(string message)
	{
		// 480x320 size text
		if (message.Contains("\n"))
			return message;
		if (message.Contains("\\n"))
		{
			message = message.Replace("\\n", "\n");
			return message;
		}
		int lines = message.Length / 29;
		
		for (int i=0; i<lines; i++)
		{
			message = message.Insert((i+1)*29,"\n");
		}
		
		return message;
	}
	
	public void DisplayNotification(string message)
	{
		// Notifications are dropped while the centered text is showing. This overload shows white
		// text with a time of 2.
		if (!mmanager.centeredText.gameObject.activeSelf)
			warnings.setText(CreateMultilineMessage(message), Color.white, 2);
	}
	
	public void DisplayNotification(string message, Color color, int time)
	{
		if (!mmanager.centeredText.gameObject.activeSelf)
			warnings.setText(CreateMultilineMessage(message), color, time);
	}
	
	public void RepairAirplane(string message)
	{
		movingCharacter.RepairAirplane(message);
	}
	
	public void Reload()
	{
		movingCharacter.Reload();
	}
	
	/// <summary>
	/// Runs every physics step once DelayedStart is done. Enemy icons and edge arrows are always
	/// updated. Carrier and friend icons are updated only while connected. Distance toggling comes
	/// last.
	/// </summary>
	private void FixedUpdate()
	{
		if (!initialized)
		{
			return;
		}
		
		if (!started)
		{
			started = true;
		}
		
		// update the enemies' position on map
		resizeArray(enemies, ref enemiesGO);
		for (int i=0; i<enemies.Count; i++)
		{
			Vector3 pos = FindPositionInMap(enemies[i].transform.position);
			// Vector3.zero marks a point off the map. In that case the icon is not hidden; it
			// keeps its last position.
			if (pos != Vector3.zero)
			{
				if (enemiesGO[i] == null)
				{
					enemiesGO[i] = (GameObject)Instantiate(enemyInMap, Vector3.zero, Quaternion.identity);
					enemiesGO[i].transform.parent = guiManager;
				}
				enemiesGO[i].transform.localPosition = pos;
			}
		}
		
		CheckTargets();
		
        if (SmartFoxManager.IsConnected())
        {
            // Once loaded, carriers is never null. Each icon is parented to guiManager the first
            // time it is placed.
            if (SmartFoxManager.carrierBegins != -1 && carriers != null)
            {
                for (int i=0; i<carriers.Length; i++)
                {
                    if (carriers[i].icon != null)
                    {
                        Vector3 pos = FindPositionInMap(carriers[i].transform.position);
                        if (pos != Vector3.zero)
                        {
                            if (carriers[i].icon.transform.parent == null)
                                carriers[i].icon.transform.parent = guiManager;

                            carriers[i].icon.transform.localPosition = pos;
                        }
                    }
                }
            }
		
			// same, with friends
			resizeArray(friends, ref friendsGO);
			for (int i=0; i<friends.Length; i++)
			{
				Vector3 pos = FindPositionInMap(friends[i]);
				if (pos != Vector3.zero)
				{
					if (friendsGO[i] == null)
					{
						friendsGO[i] = (GameObject)Instantiate(friendInMap, Vector3.zero, Quaternion.identity);
						friendsGO[i].transform.parent = guiManager;
					}
					friendsGO[i].transform.localPosition = pos;
				}
			}
        }
		
		// same, with the stuff at far distances
        foreach (Transform dTr in distanceTransforms)
        {
            // 6,000,000 is a squared distance, about 2449 units. Objects beyond it are
            // deactivated, and closer ones are reactivated with their children. The activeSelf
            // checks avoid redundant calls.
            if (sqrDis(dTr.position, tr.position) > 6000000.0f)
            {
                if (dTr.gameObject.activeSelf)
                    dTr.gameObject.SetActive(false);
            }
            else if (!dTr.gameObject.activeSelf) dTr.gameObject.SetActiveRecursively(true);
        }
    }

    public bool isFireAllowed()
    {
		// Returns false when no character exists.
		if (movingCharacter != null)
		return movingCharacter.isFireAllowed();
		else
			return false;
	}
	/// <summary>
	/// The getter has no null guard, while the setter ignores writes until a character exists.
	/// </summary>
	public bool closeUp
	{
		get 
		{
		
			return movingCharacter.closeUp;
		}
		set 
		{
			if (movingCharacter != null)
				movingCharacter.closeUp = value;
		}
	}
	
	public void setReverse(bool reverse)
	{
		movingCharacter.setReverse(reverse);
	}
	
	/// <summary>
	/// For each enemy, the segment from a point 1 unit in front of the camera to the enemy is
	/// clipped against the side frustum planes. If any plane clips it, the enemy is off-view and an
	/// arrow is shown at the clipped point's screen edge. Otherwise its arrow is hidden. Nothing
	/// happens without a main camera.
	/// </summary>
	private void CheckTargets()
	{
		if (Camera.main == null)
		{
			// don't have a camera
			return;
		}
		resizeArray(enemies, ref enemiesRadar);
		Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		Vector3 cameraPosition = Camera.main.transform.position + 1.0f * Camera.main.transform.forward;
		
		for (int i=0; i<enemiesRadar.Length; i++)
		{
			Vector3 p = enemies[i].transform.position;
			// CalculateFrustumPlanes returns six planes in the order left, right, bottom, top,
			// near, far. Stopping at Length-2 tests only the four side planes.
			for (int j=0; j<cameraPlanes.Length-2; j++)
			{
				Vector3 newpos = LineClip(cameraPosition, p, cameraPlanes[j]);
				if (newpos != Vector3.zero)
					p = newpos;
			}
			// A moved point means the segment crossed a side plane.
			if (p != enemies[i].transform.position)
			{
				if (enemiesRadar[i] == null)
				{
					enemiesRadar[i] = (GameObject)ObjectInstantiator.Instantiate(targetArrow, Vector3.zero, Quaternion.identity);
					enemiesRadar[i].transform.parent = guiManager;
				}
				p = Camera.main.WorldToScreenPoint(p);
				// The screen point is clamped inside a 10-pixel margin, and the arrow is rotated
				// toward the edge it hit. The y tests run after the x tests, so in a corner the
				// vertical rotation wins. For example, x=-50 becomes 10 with a 90° rotation.
				if (p.x < 10)
				{
					p.x = 10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
				}
				else if (p.x > Screen.width - 10)
				{
					p.x = Screen.width - 10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward);
				}
				if (p.y < 10)
				{
					p.y = 10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
				}
				else if (p.y > Screen.height - 10)
				{
					p.y = Screen.height - 10;
					enemiesRadar[i].transform.rotation = Quaternion.identity;
				}
				// Converts pixels to HUD-local coordinates centered on the screen. For example,
				// x=10 on an 800-wide screen with hud.width 480 gives (10-400)*480/800 = -234. A z
				// of -1 places the arrow in front of the HUD.
				enemiesRadar[i].transform.localPosition = new Vector3((p.x - Screen.width / 2f) * hud.width / Screen.width,
																		(p.y - Screen.height / 2f) * hud.height / Screen.height, -1);
				enemiesRadar[i].active = true;
			}
			else if (enemiesRadar[i] != null)
			{
				enemiesRadar[i].active = false;
			}
		}
	}
	
	/// <summary>
	/// Intersects the segment P0→P1 with the plane, where si is the fraction of the segment at the
	/// crossing. An si outside 0..1 returns Vector3.zero, meaning no hit. A segment parallel to the
	/// plane and off it gives an infinite si, so it also returns zero.
	/// </summary>
	private Vector3 LineClip(Vector3 P0, Vector3 P1, Plane Pn)
	{
		Vector3 w = P1 - P0;
		Vector3 normal = - Pn.normal;
		Vector3 v = P0 - normal * Pn.distance;
		float upperPart = Vector3.Dot(normal, w);
		float lowerPart = -Vector3.Dot(normal, v);
		float si = lowerPart / upperPart;
		if (si < 0 || si > 1) return Vector3.zero;
		return P0 + si * w;
	}
	
	/// <summary>
	/// x and z are measured from a fixed corner and scaled by mapSize into the map sprite, offset
	/// by the sprite's local position. For example, world x=1220.2 gives 1000, and 1000*200/7433.2
	/// ≈ 26.9 for a map 200 wide. A negative x or z returns Vector3.zero, meaning off the map.
	/// </summary>
	private Vector3 FindPositionInMap(Vector3 position)
	{
		Vector3 tempPos = Vector3.zero;
		float mapSize = 7433.2f;
		float x = 2220.2f - position.x;
		float z = 848.9f - position.z;
		if (x < 0 || z < 0)
			return tempPos;
		tempPos.x = x * map.width / mapSize + map.transform.localPosition.x;
		tempPos.y = z * map.height / mapSize + map.transform.localPosition.y;
		tempPos.z = -2;
		return tempPos;
	}
	
	/// <summary>
	/// Brings go to the list's length. Surplus icons are destroyed before truncating, and growth
	/// leaves the new slots null. Icons are paired by index, so removing an enemy from the middle
	/// shifts which icon follows which enemy.
	/// </summary>
	private void resizeArray(List<GameObject> array, ref GameObject[] go)
	{
		if (go.Length == array.Count)
			return;
		
		if (array.Count < go.Length)
		{
			for (int i=array.Count; i<go.Length; i++)
			{
				Destroy(go[i]);
				go[i] = null;
			}
		}
		System.Array.Resize(ref go, array.Count);
	}
	
	/// <summary>
	/// Same as the list overload, but for the friends position array.
	/// </summary>
	private void resizeArray(Vector3[] array, ref GameObject[] go)
	{
		if (go.Length == array.Length)
			return;
		
		if (array.Length < go.Length)
		{
			for (int i=array.Length; i<go.Length; i++)
			{
				Destroy(go[i]);
				go[i] = null;
			}
		}
		System.Array.Resize(ref go, array.Length);
	}
	
}
