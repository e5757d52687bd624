/*
 * Drives one airplane's visible and audible state and implements the Colisionable and
 * EngineManager interfaces. Awake caches the rest angles of the control surfaces and the audio
 * sources, and Start loads per-avionid stats from SmartFoxManager in multiplayer. Each frame,
 * Update places the label and rank badge over planes that FadeEngine marked as network players. It
 * also swaps slow and fast propeller meshes and spins the propeller by the rotor value that
 * SetRotorSpeed stores. Hits, explosions and gunfire go through the network component, a lazily
 * created explosion object and the gun, and textures are resolved from material names.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class PropellerManager : MonoBehaviour, Colisionable, EngineManager
{
	/// <summary>
	/// Null until the first call to getAirplaneExplosion, so StopExplode and StopSmoke do nothing
	/// before any explosion, smoke or crash has been requested.
	/// </summary>
	AirplaneExplosion airplaneExplosion = null;	
	
	public PilotAnimationController pilotAnimation;

	public Transform oculusHeadp
	{
		get { return oculusHead;}
	}
	
	/// <summary>
	/// Picks the badge texture in OnGUI; SetEnemy replaces it with the user's "rankid" variable.
	/// </summary>
	private int rankId = 1;
	
	/// <summary>
	/// These are single-player defaults; in multiplayer, Start and the Get* accessors overwrite
	/// maxPower, maneuver, gunNumber and maxbombs with SmartFoxManager values for avionid.
	/// </summary>
	public float maxPower = 110.0f;
	public float maneuver = 1.0f;
	public int gunNumber = 450;
    public int maxbombs = 1;
	public float wingAngle = -3.95f;
	public float fansurface = 3;
	public float trustcoefficient = 0.05f;
	
	private bool dualGunValue = false;
	public bool dualGun
	{
		get { return dualGunValue; }
		set { dualGunValue = value; }
	}
	
	/// <summary>
	/// When true, ailerons and elevator deflect about x instead of y, and the rudder about y
	/// instead of x.
	/// </summary>
	public bool reversedAerons = false;
	public Transform[] leftAeron;
	public Transform[] rightAeron;
	public Transform[] tailElevator;
	public Transform[] tailRudder;
	
	public Transform wheelFRp
	{
		get { return wheelFR;}
	}
	
	public Transform wheelFLp
	{
		get { return wheelFL;}
	}

	public Transform wheelBLp
	{
		get { return wheelBL;}
	}
	
	public Transform wheelBRp
	{
		get { return wheelBR;}
	}
	
	public float GetWingAngle() 
	{
		return wingAngle;
	}
    
    public void Jump() {
        if(pilotAnimation != null) {
            pilotAnimation.Jump();
        }
    }
    
    public void CreatePilot() {
        if(pilotAnimation != null) {
            pilotAnimation.CreatePilot();
        }
    }
	
	private Color fontColor = Color.blue;
	
	private Vector3 aeronAxis = Vector3.up;
	private Vector3 rudderAxis = Vector3.forward;
	
	/// <summary>
	/// Rest local Euler angles filled by InitRotations, index-matched to the Transform arrays;
	/// every Set* target is an offset from these, so deflections never accumulate.
	/// </summary>
	private Vector3[] qLeftAeron;
	private Vector3[] qRightAeron;
	private Vector3[] qTailElevator;
	private Vector3[] qTailRudder;

	public GameObject altimeterHud;
	public GameObject speedometerHud;
	public GameObject mapHud;
	
	public GameObject preAirplaneExplosion;

	/// <summary>
	/// Resource name of the high-detail cockpit, instantiated by DisplayAirplane only in Oculus
	/// mode and only once, then kept in detailedCockpit.
	/// </summary>
	public string detailedCockpitName = null;
	private GameObject detailedCockpit = null;
	public GameObject lowDetailMesh = null;
	public Transform oculusHead = null;
	
	public int avionid = 0;
	
	/// <summary>
	/// Filled in Awake from the AirplaneSound under colliders; index 1 is used for the engine loop,
	/// 2 for gunfire and 3 for explosions, so at least four entries are needed.
	/// </summary>
	private AudioSource[] audioSource = null;
	public GameObject colliders = null;
	public GameObject[] propellerSlow = null;
	public GameObject[] propellerFast = null;
	
	public Transform wheelFR = null;
	public Transform wheelFL = null;
	public Transform wheelBL = null;
	public Transform wheelBR = null;
	
	public Transform[] propeller = null;
	
	public void DisplayAirplane(bool show) {
		if(!SmartFoxManager.isOculus) {
			// Toggles the whole hierarchy, colliders included, which is why colliders are
			// reactivated at the end.
			gameObject.SetActiveRecursively (show);
			foreach (Collider curColider in colliders.GetComponentsInChildren<Collider>(true)) {
				// includeInactive is true, so hidden colliders are reached too; every trigger not
				// on an object named "engine" becomes solid, and every collider is tagged
				// "myself".
				if (curColider.isTrigger && curColider.gameObject.name != "engine") {
					curColider.isTrigger = false;
				}
				curColider.gameObject.tag = "myself";
			}
			
			// After hiding, reactivates only the root so this component keeps updating while its
			// children stay inactive.
			if (!show) {
				gameObject.SetActive(true);
			}
			if (detailedCockpit != null) {
				detailedCockpit.SetActive(false);
			}
			
		} else {
			foreach (Collider curColider in colliders.GetComponentsInChildren<Collider>(true)) {
				if (curColider.isTrigger && curColider.gameObject.name != "engine") {
					curColider.isTrigger = false;
				}
				curColider.gameObject.tag = "myself";
			}
			// In Oculus mode the outer model stays active; the pilot and low-detail mesh follow
			// show and the cockpit takes the opposite state, so hiding the airplane puts the view
			// inside the cockpit.
			pilotAnimation.gameObject.SetActive(show);
			if(detailedCockpit != null) {
				detailedCockpit.SetActive (!show);
			} else if(detailedCockpitName != null) {
				// Built on the first such call at the low-detail mesh's pose, under the same
				// parent, and textured by the same material-name rules as the airplane.
				detailedCockpit = (GameObject)Instantiate(GameManager.Instance().LoadFromCache(detailedCockpitName),
					lowDetailMesh.transform.position,
					lowDetailMesh.transform.rotation);
				detailedCockpit.transform.parent = lowDetailMesh.transform.parent;
				detailedCockpit.SetActive(!show);
				Renderer[] rendererCockpit = detailedCockpit.GetComponentsInChildren<Renderer>();
				foreach(Renderer curRenderer in rendererCockpit) {
					LoadAirplaneTexture(curRenderer);	
				}
			}
			if(lowDetailMesh != null) {
				lowDetailMesh.SetActive(show);
			}	
		}
		// Runs in both branches, so colliders stay active even while the airplane is hidden.
		colliders.SetActiveRecursively(true);
	}

	// Use this for initialization
	void Awake ()
	{
		// Must run before any SetAeron, SetElevator or SetRudder call, since those index the
		// rest-angle arrays filled here.
		InitRotations();
		useGUILayout = false;
		audioSource = colliders.GetComponentInChildren<AirplaneSound>().audioSource;
		
	}
	
	void Start ()
	{
		// Base scale is halved and multiplied by LabelSizes; e.g. LabelSizes 2 gives (0.2, 0.25,
		// 0.2).
		playerLabel.font = (Font)Resources.Load("AmericanTypewriter", typeof(Font));
		playerLabel.transform.localScale = new Vector3(0.2f,0.25f,0.2f)*0.5f * SmartFoxManager.Instance.LabelSizes;

		badgePosition = new Rect(0, 0, 16, 16);
		
		// Without includeInactive only active colliders are checked; objects named "engine" are
		// switched off at start and turned back into solid colliders by DisplayAirplane.
		foreach (Collider curColider in colliders.GetComponentsInChildren<Collider>())
		{
			if (curColider.gameObject.name == "engine")
			{
				curColider.gameObject.SetActive(false);
			}
		}
		
		// Found by object name; if no "airplane" object exists, network stays null.
		if (GameObject.Find("airplane") != null) {
			network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		}
		
		playerLabel.enabled = false;
		
		if (SmartFoxManager.IsMultiplayer) {
			maxPower = SmartFoxManager.getMaxAirplaneSpeed(avionid);
			maneuver = SmartFoxManager.getAirplaneMaxMan(avionid);
			gunNumber = SmartFoxManager.getMaxArm(avionid);
            maxbombs = SmartFoxManager.getMaxAirplaneBomb(avionid);
		}
	}

	private float accelerationValue = 0.0f;
	private float rotorValue = 0.0f;
	public float trust = 0.0f;

	/// <summary>
	/// Set by FadeEngine; turns on the floating label in Update and the forwarding of hits in
	/// gotHit.
	/// </summary>
	private bool networkPlayer = false;

	public float acceleration
	{
		set
		{
			accelerationValue = value;
		}
		get
		{
			return accelerationValue;
		}
	}
	
	public float rotor
	{
		set 
		{
			rotorValue = value;
		}
		get
		{
			return rotorValue;
		}
	}
	
	public string getName()
	{
		return playerName;
	}
	
	public string getId()
	{
		return id;
	}

	public GUIText playerLabel;
	public string playerName;
	public string id;
	
	public AirplaneGun gun;
	
	public GameObject objMainTexture = null;
	
	public void SetEnemy(bool enemy, string clan, string playerName, string myId, int textureId)
	{
        // Enemies get a red label and allies a blue one; the colour is applied each frame in
        // Update.
        fontColor = enemy ? Color.red : Color.blue;
		this.id = myId;
		this.playerName = playerName;
		// Clan name, a blank line, then the player name; just the name when clan is null.
		string clanPlayer = (clan == null ? playerName : clan+"\n\n"+playerName);
		if(LanguageScript.Instance.defaultLanguage != "jp") {
			// Outside Japanese, each character above U+00FF becomes '#', so a name with two such
			// characters shows two '#'.
			clanPlayer = Regex.Replace(clanPlayer, @"[^\u0000-\u00FF]", "#");
		}
		playerLabel.text = clanPlayer;
		// int.Parse throws on a non-numeric id, in which case SetTexture is not reached.
		rankId = SmartFoxManager.Connection.UserManager.GetUserById(int.Parse(myId)).GetVariable("rankid").GetIntValue();
		SetTexture(textureId);
	}
	
	public void SetTexture(int textureId) {
		// Skips work when this id is already applied.
		if(this.textureId == textureId && textureloaded) {
			return;
		}
		textureloaded = true;
		this.textureId = textureId;
		
		// Reading Renderer.materials gives per-renderer material instances, so the texture change
		// stays on this airplane.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer curr in renderers) {
			for(int i=0; i<curr.materials.Length; i++) {
				if(curr.materials[i].name.StartsWith("id")) { 
					// Cleared first because LoadAirplaneTexture only fills materials whose texture
					// is null.
					curr.materials[i].mainTexture = null;
				}
			}
		}
		
		foreach(Renderer curr in renderers) {
			LoadAirplaneTexture(curr);	
		}
		
	}
	
	private Rect badgePosition;
	
	public void OnGUI() {
		if(playerLabel.enabled) {
			// Drawn at the rect Update computes, only while the label is visible.
			GUI.DrawTexture(badgePosition, Ranks.getRankTexture(rankId));
		}
	}
	
	private void InitRotations ()
	{
		qLeftAeron = new Vector3[leftAeron.Length];
		for(int i=0; i<leftAeron.Length; i++) {
			qLeftAeron[i] = leftAeron[i].localEulerAngles;
		}
		
		qRightAeron = new Vector3[rightAeron.Length];
		for(int i=0; i<rightAeron.Length; i++) {
			qRightAeron[i] = rightAeron[i].localEulerAngles;
		}
		
		qTailElevator = new Vector3[tailElevator.Length];
		for(int i=0; i<tailElevator.Length; i++) {
			qTailElevator[i] = tailElevator[i].localEulerAngles;
		}		
		
		qTailRudder = new Vector3[tailRudder.Length];
		for(int i=0; i<tailRudder.Length; i++) {
			qTailRudder[i] = tailRudder[i].localEulerAngles;
		}		
	}
	
	public void SetAeron (float rotation)
	{
		// Input is scaled to 35 degrees per unit, e.g. 0.5 targets 17.5 degrees, with opposite
		// signs for left and right. Each call moves a fraction Time.deltaTime*3 of the way toward
		// the target, so calls must repeat every frame for the surface to settle.
		float zrotation = 35.0f * rotation;
		for(int i=0; i<leftAeron.Length; i++) {
			if(!reversedAerons) {
				leftAeron[i].localRotation = Quaternion.Lerp(leftAeron[i].localRotation, 
					Quaternion.Euler(qLeftAeron[i].x, qLeftAeron[i].y - zrotation, qLeftAeron[i].z), 
					Time.deltaTime * 3);
			} else {
				leftAeron[i].localRotation = Quaternion.Lerp(leftAeron[i].localRotation, 
					Quaternion.Euler(qLeftAeron[i].x - zrotation, qLeftAeron[i].y, qLeftAeron[i].z), 
					Time.deltaTime * 3);
			}
		}
		
		for(int i=0; i<rightAeron.Length; i++) {
			if(!reversedAerons) {
				rightAeron[i].localRotation = Quaternion.Lerp(rightAeron[i].localRotation, 
					Quaternion.Euler(qRightAeron[i].x, qRightAeron[i].y + zrotation, qRightAeron[i].z), 
					Time.deltaTime * 3);
			} else {
				rightAeron[i].localRotation = Quaternion.Lerp(rightAeron[i].localRotation, 
					Quaternion.Euler(qRightAeron[i].x + zrotation, qRightAeron[i].y, qRightAeron[i].z), 
					Time.deltaTime * 3);
			}
		}
	}
	
	public void SetElevator(float rotation) {
		// Same scaling and smoothing as SetAeron, but every elevator part turns the same way.
		float zrotation = 35.0f * rotation;
		for(int i=0; i<tailElevator.Length; i++) {
			if(!reversedAerons) {
				tailElevator[i].localRotation = Quaternion.Lerp(tailElevator[i].localRotation, 
					Quaternion.Euler(qTailElevator[i].x, qTailElevator[i].y - zrotation, qTailElevator[i].z), 
					Time.deltaTime * 3);
			} else {
				tailElevator[i].localRotation = Quaternion.Lerp(tailElevator[i].localRotation, 
					Quaternion.Euler(qTailElevator[i].x - zrotation, qTailElevator[i].y, qTailElevator[i].z), 
					Time.deltaTime * 3);
			}
		}
	}
	
	public void SetRudder(float rotation) {
		// Same 35-degree scale and per-frame smoothing; reversedAerons swaps the axis, as for the
		// other surfaces.
		float zrotation = 35.0f * rotation;
		for(int i=0; i<tailRudder.Length; i++) {
			if(!reversedAerons) {
				tailRudder[i].localRotation = Quaternion.Lerp(tailRudder[i].localRotation, 
					Quaternion.Euler(qTailRudder[i].x - zrotation, qTailRudder[i].y, qTailRudder[i].z), 
					Time.deltaTime * 3);
			} else {
				tailRudder[i].localRotation = Quaternion.Lerp(tailRudder[i].localRotation, 
					Quaternion.Euler(qTailRudder[i].x, qTailRudder[i].y - zrotation, qTailRudder[i].z), 
					Time.deltaTime * 3);				
			}
		}
	}

	
	float wingAnimations = 0.0f;
	bool showOffWings = false;
	public void ShowOffWings(bool showoff) {
		showOffWings = showoff;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(SmartFoxManager.Instance.gamePaused) {
			return;
		}
		
		if(showOffWings) {
			// Grows by 0.02 per frame, so the sweep speed depends on frame rate; PingPong(t,2)-1
			// runs -1 to 1 and back, e.g. t 0.5 gives -0.5 and t 2.5 gives 0.5.
			wingAnimations += 0.02f;
			SetElevator(Mathf.PingPong(wingAnimations,2)-1);
		}
		
		if(networkPlayer)
		{
			// Projects a point 1.5 units above the plane into viewport space, where x and y run 0
			// to 1.
			Vector3 pos = Camera.main.WorldToViewportPoint(transform.position + (Vector3.up * 1.5f));
			
			// Positive z means the point is in front of the camera; behind it, the label and the
			// badge, which depends on label.enabled, are hidden.
			if (pos.z > 0)
			{
				playerLabel.material.color = fontColor;
				playerLabel.enabled = true;
				playerLabel.transform.position = new Vector2(pos.x, pos.y);
				// GUI space has its origin at the top, so y is flipped; x is shifted by 8 to
				// centre the 16-pixel badge, e.g. viewport (0.5, 0.5) on 800x600 gives (392, 268).
				badgePosition = new Rect((pos.x * Screen.width) - 8.0f, Screen.height - 32.0f - (pos.y * Screen.height), 16, 16);
			}
			else
			{
				playerLabel.enabled = false;
			}
		}
		
		if (rotor > 20.0f)
		{
			// Only element 0 is checked, so the swap happens once per crossing of 20;
			// propellerSlow and propellerFast must be the same length.
			if (propellerSlow[0].active)
			{
				for (int i = 0; i < propellerSlow.Length; ++i)
				{
					propellerSlow[i].SetActiveRecursively(false);
					propellerFast[i].SetActiveRecursively(true);
				}
			}
			for (int i = 0; i < propeller.Length; ++i)
			{
				// Above 20 the fast mesh turns at a fixed 20 degrees per second.
				propeller[i].Rotate(Vector3.forward * -20.0f * Time.deltaTime, Space.Self);
			}
		}
		else
		{
			if (propellerFast[0].active)
			{
				for (int i = 0; i < propellerFast.Length; ++i)
				{
					propellerFast[i].SetActiveRecursively(false);
					propellerSlow[i].SetActiveRecursively(true);
				}
			}
			for (int i = 0; i < propeller.Length; ++i)
			{
				// Below 20 the speed is rotor*25 degrees per second with rotor floored at 3, e.g.
				// rotor 10 gives 250 and rotor 0 still gives 75.
				propeller[i].Rotate(Vector3.forward * -Mathf.Max(rotor, 3.0f) * Time.deltaTime * 25.0f, Space.Self);
			}
		}

	}
	
	float nextAudio = 0;
	public void SetRotorSpeed(float r)
	{
		rotor = r;
		// Pitch is refreshed at most once per real-time second and only while the engine sound
		// plays: 0.5 + rotor/45 clamped to [0.5, 2], e.g. rotor 45 gives 1.5 and rotor 90 is
		// clamped to 2.
		if(Time.realtimeSinceStartup > nextAudio 
			&& SmartFoxManager.Instance.listenEngine && audioSource != null 
			&& audioSource.Length >= 2 && audioSource[1] != null && audioSource[1].isPlaying) {
			nextAudio = Time.realtimeSinceStartup + 1;
			audioSource[1].pitch = Mathf.Clamp(0.5f + (rotor/45), 0.5f, 2);
		}
	}

	public float GetTrust (float airdensity, float speedSquared)
	{
		// Grows with rotor squared minus airspeed squared and turns negative when speed exceeds
		// rotor; e.g. density 1.2, rotor 100, speedSquared 2500 with the defaults gives
		// 0.05*1.2*3*7500/2 = 675.
		return trustcoefficient * airdensity * fansurface * (rotor*rotor - speedSquared) / 2;
	}

	public void StopExplode()
	{
		if (airplaneExplosion != null) {
			airplaneExplosion.StopExplode();
		}
		// Zeroing rotor makes Update show the slow mesh, which spins at the 75-degree floor.
		acceleration = 0.0f;
		rotor = 0.0f;
	}
	
	public void StopSmoke()
	{
		if (airplaneExplosion != null) {
			airplaneExplosion.StopSmoke();
		}
	}

	AirplaneExplosion getAirplaneExplosion() {
		if(airplaneExplosion != null) { 
			return airplaneExplosion; 
		}
		GameObject newPlaneExplosion = 
			(GameObject)ObjectInstantiator.Instantiate(preAirplaneExplosion, Vector3.zero, Quaternion.identity);
		newPlaneExplosion.transform.parent = transform;
		newPlaneExplosion.transform.localScale = Vector3.one;
		newPlaneExplosion.transform.localPosition = new Vector3(-0.008194132f, 0.08852434f, 1.392532f)*2;
		newPlaneExplosion.transform.localRotation = Quaternion.Euler(-15.7561f, 179.9993f, 0.000213623f);
		
		airplaneExplosion = newPlaneExplosion.GetComponent<AirplaneExplosion>();
		return airplaneExplosion;
	}
	
	public void ExplodeSmall() {
		// Repeated calls are ignored once the explosion reports exploded; the engine loop stops
		// and the explosion sound starts if effects are on.
		if(getAirplaneExplosion().IsExploded()) {
			return;
		}
		getAirplaneExplosion().ExplodeSmall();
		if(audioSource[1].isPlaying) { audioSource[1].Stop(); }
		if(SmartFoxManager.Instance.listenFX && audioSource != null && !audioSource[3].isPlaying) { audioSource[3].Play(); }
	}
	
	public void ExplodeCrash() {
		// Crash has its own flag, so a crash can still follow a small explosion.
		if(getAirplaneExplosion().IsCrashExploded()) {
			return;
		}
		getAirplaneExplosion().ExplodeCrash();
		if(audioSource[1].isPlaying) { audioSource[1].Stop(); }
		if(SmartFoxManager.Instance.listenFX && audioSource != null && !audioSource[3].isPlaying) { audioSource[3].Play(); }
	}
	
	public void BeginSmoke() {
		getAirplaneExplosion().BeginSmoke();
	}
	

	public void FireBullet()
	{
		// Starts the gunfire clip only when it is not already playing, so rapid fire does not
		// restart it.
		if(SmartFoxManager.Instance.listenFX && audioSource != null && !audioSource[2].isPlaying) { audioSource[2].Play(); }
	}

	public void FireBullet (Vector3 pos, Vector3 dir)
	{
		FireBullet();
		// Stamps the gun with this airplane's id and name before each shot.
		gun.id = id;
		gun.playerName = playerName;
		gun.Fire(pos, dir);
	}
	
	public void FadeEngineDelayed() {
		if(SmartFoxManager.Instance.listenEngine && audioSource != null && !audioSource[1].isPlaying) { audioSource[1].Play(); } 
	}
	
	public void FadeEngine()
	{
		// Marks this as a network player and gives its Rigidbody back to physics.
		networkPlayer = true;
		rigidbody.isKinematic = false;
		if(SmartFoxManager.Instance.listenEngine) {
			if(audioSource != null && !audioSource[1].isPlaying) { 
				audioSource[1].Play(); 
			} else {
				// If the sound cannot be started now, FadeEngineDelayed tries again after 0.5
				// seconds.
				Invoke("FadeEngineDelayed", 0.5f);
			}
		}
	}
	
	private NetworkAirplane network = null;

	public int textureId = 0;
	private bool textureloaded = false;

	public void gotHit(float power)
	{
		// Only network players forward hits; the report carries this airplane's id and the power.
		if(!networkPlayer) { return;}
		network.EnemyFired(id, power, null);
	}

	public void gotHit(float power, string where)
	{
		if(!networkPlayer) { return; }
		network.EnemyFired(id, power, where);
	}
	
	public void gotBombed(string byWho, float damage)
	{
	}
	
	public float GetMaxPower() {
		// Each accessor reads SmartFoxManager on every call in multiplayer and caches the result
		// in the field.
		if (SmartFoxManager.IsMultiplayer) {
			maxPower = SmartFoxManager.getMaxAirplaneSpeed(avionid);
		}
		return maxPower;
	}
	
	public float GetManeuver() {
		if (SmartFoxManager.IsMultiplayer) {
			maneuver = SmartFoxManager.getAirplaneMaxMan(avionid);
		}
		return maneuver;
	}
	
	public int GunShoot() {
		if (SmartFoxManager.IsMultiplayer) {
			gunNumber = SmartFoxManager.getMaxArm(avionid);
		}		
		return gunNumber;
	}

	public int GetMaxBomb() {
		if (SmartFoxManager.IsMultiplayer) {
			maxbombs = SmartFoxManager.getMaxAirplaneBomb(avionid);
		}		
		return maxbombs;
	}

	private string GetDefaultTexture(string text) {
		string[] items = text.Split('-');
		// Fallback path built from avionid alone, e.g. avionid 3 and material "id7-wing" give
		// "airplanes/3/id3-wing".
		return "airplanes/" + avionid + "/" + "id" + avionid + "-" + items[1];
	}
	
	private string GetTextureName(string text)
	{
		string[] items = text.Split('-');
		// A textureId of 0 means the airplane's own texture set and is stored back as avionid.
		if(textureId == 0) { textureId = avionid; }
		// Only the part after the first '-' is kept, so names must contain '-'; e.g. avionid 3,
		// textureId 7 and "id3-wing" give "airplanes/3/id7-wing".
		string texName = "airplanes/" + avionid + "/" + "id" + textureId + "-" + items[1];
		return texName;
	}
	
	private void LoadAirplaneTexture(Renderer r) {
		for(int i=0; i<r.materials.Length; i++) {
			if(r.materials[i].mainTexture == null) {
				// Strips the suffixes that instancing and cloning append, so the name matches the
				// asset naming.
				string name = r.materials[i].name.Replace(" (Instance)", string.Empty).Replace("(Clone)", string.Empty);
				if(name.StartsWith("id")) {
					Texture2D tex = (Texture2D)GameManager.Instance().LoadFromCache(GetTextureName(name), typeof(Texture2D));
					// If the chosen texture set lacks this part, the airplane's default texture is
					// used.
					if(tex != null) {
						r.materials[i].mainTexture = tex;
					} else {
						r.materials[i].mainTexture = (Texture2D)GameManager.Instance().LoadFromCache(GetDefaultTexture(name), typeof(Texture2D));
					}
				}
			}	
		}
	}
}
