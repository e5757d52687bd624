/*
 * Drives the player's camera, HUD mode and screen input for whatever the player currently
 * controls: an airplane, a tank, a character on foot or a parachuter. The Init* methods rewire the
 * joysticks and texts, the follow target and the HUD type, and they must run before the update
 * loops do any work. Update handles shortcut keys, the one-time scene load, crash checks,
 * StartGame and whether brakes are offered. FixedUpdate sets throttle, snow and rain emission, and
 * the follow camera. LateUpdate handles fire, bombs and touch or mouse regions. The distance,
 * distant, rotating, crashed and airplaneOnFire fields carry the shared state between them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetScreen : MonoBehaviour {
		public GameObject recordBt;
		public GameObject pauseBt;
		/// <summary>
		/// Tracks whether a brake control is currently offered. Update changes it only when the
		/// grounded state changes, so the show and hide calls run once per transition, and
		/// SetBrakes ignores input while it is false.
		/// </summary>
		private bool brakesEnabled = true;
		public GameObject privChatBt;
		public GameObject globalChatBt;
		public GameObject flagBt;
		public GameObject oculusCamera;
		public GameObject regularCamera;
		public MovingAirplane movingAirplane;
		public CustomHudManager hudManager;
		private WarningMessages warnings;
		public BaseSceneManager missionManager;
		/// <summary>
		/// Glass-crack overlays created by gotHit in cockpit view. RepairGunShots destroys them and
		/// empties the list.
		/// </summary>
		private List<GameObject> gunshots = new List<GameObject>();
		public GameObject[] glassShots;
		public Transform hud;
		public GameObject bulletPre;
		public GameObject parachuterPre;
		public GameObject brakeButton;
		public SpriteText brakeText;
		private bool rotatingCamera;
	    public GameObject[] weatherParticles;
	    public GameObject[] snowParticles;
	    public BulletLine bulletLine;
	    public BulletLine bulletLine2;
		private bool dualg;
		/// <summary>
		/// Counts shots fired in close-up. Its parity picks which of the two bullet lines draws
		/// when the dual gun is on.
		/// </summary>
		private int shotNumber;
		/// <summary>
		/// Setting this fades the target and joystick GUI to 40% alpha while the player drags the
		/// camera. Full alpha comes back on release only when closeUp is set. In the editor it
		/// edits renderer.material, which is a per-object copy; elsewhere it edits sharedMaterial,
		/// which changes the material asset for every object using it.
		/// </summary>
		private bool rotating {		
			get {
				return rotatingCamera;			
				}				
			set {
				rotatingCamera = value;
				if (value == true) {
					if (Application.isEditor) {
					    Color gc = targetGUI.renderer.material.color;
					    gc.a = 0.4f;
					    hudManager.setTransparent(true);
					    targetGUI.renderer.material.color = gc;
					    joystickGUI.renderer.material.color = gc;
					}  else {
					    Color gcc = targetGUI.renderer.sharedMaterial.color;
					    gcc.a = 0.4f;
					    hudManager.setTransparent(true);
					    targetGUI.renderer.sharedMaterial.color = gcc;
					    joystickGUI.renderer.sharedMaterial.color = gcc;
					}
					// In a simple cockpit the targeting overlay is hidden while rotating. On
					// release it is shown again only outside person view and when not on Oculus.
					if (isSimpleCockpit()) {
					    if (targetting != null)	targetting.active = false;
					}
				} else {
					// When released away from close-up, the HUD is left faded here. FixedUpdate's
					// distance check restores it when the camera next enters close-up range.
					if (movingAirplane.closeUp) {
					    if (Application.isEditor) {
					        Color gc = targetGUI.renderer.material.color;
					        gc.a = 1.0f;
					        hudManager.setTransparent(false);
					        targetGUI.renderer.material.color = gc;
					        joystickGUI.renderer.material.color = gc;
					    } else {
					        Color gcc = targetGUI.renderer.sharedMaterial.color;
					        gcc.a = 1.0f;
					        hudManager.setTransparent(false);
					        targetGUI.renderer.sharedMaterial.color = gcc;
					        joystickGUI.renderer.sharedMaterial.color = gcc;
					    }
					    if (isSimpleCockpit() && !hudManager.isPersonView()) {
					        if (targetting != null && !SmartFoxManager.isOculus) targetting.active = true;
					    }
					}
				}
			}
		}
		public Joystick rightJoystick;
		public Transform lightSource;
		public UISlider guiSpeed;
		public GameObject breakGears;
	    public Transform target;
	    public Transform aimingTarget;	
	    public GameObject targetGUI;
	    public GameObject joystickGUI;
	    public GameObject targetting;
	    /// <summary>
	    /// Camera distance from the target. Below 2.0 the camera counts as close-up and is parented
	    /// to the target. FixedUpdate keeps it between 1 and maxDistance.
	    /// </summary>
	    public float distance = 12.5f;
	    public float maxDistance = 50f;
		public ShowHideAirplane airplayer;
		private bool bombPressed;
		private bool firePressed;
	    public float height = 17.5f;
	    public float heightDamping = 2.0f;
	    public float rotationDamping = 3.0f;
	    /// <summary>
	    /// Signed zoom speed: negative moves the camera near, positive moves it far. FixedUpdate
	    /// adds distant*deltaTime*50 each step while distance is strictly between 1 and
	    /// maxDistance. With -0.3 and a 0.02 step, each step moves the camera 0.3, so going from
	    /// 12.5 to below 2 takes 35 steps.
	    /// </summary>
	    public float distant = 0.3f;
	    public float underwaterDens = 0.1f;
	    public float xSpeed = 200.0f;
		public float ySpeed = 200.0f;	    
		public int yMinLimit = -80;
		public int yMaxLimit = 80;
		public float zoomDampening = 5.0f;		
		/// <summary>
		/// Minimum seconds between shots. The dualGun accessors overwrite it: 0.15 for the dual
		/// gun, 0.2 for a single gun and 0.5 in person view. The chat toggles reuse it as their
		/// debounce through nextFire.
		/// </summary>
		private float fireRate = 0.2f;
		private float bombRate = 1f;
	    /// <summary>
	    /// Scale factors from a 480×320 reference layout to the real screen. Start sets them, and
	    /// they are static, so every instance shares them.
	    /// </summary>
	    private static float xOffset;
	    private static float yOffset;
		/// <summary>
		/// Colour of the brake text while the brakes are on.
		/// </summary>
		private Color myred = new Color(0.8039216f,0.6627451f,0.6156863f);
		private bool started;
		public ExitMenu displayMenu;
		private Transform camTr;
		public Vector3 myOffset;
		private bool crashed;
		/// <summary>
		/// Caps snow emission in FixedUpdate.
		/// </summary>
		public int maxsnow = 20;
		/// <summary>
		/// The fog settings from before entering water, saved by OnTriggerEnter and restored by
		/// OnTriggerExit.
		/// </summary>
		private bool oldFog;
		private float oldDens ;
		private Color oldColor ;
		private FogMode oldMode ;
		private Color underwaterColor = new Color(0.22f, 0.65f, 0.77f, 0.5f);
		public bool underwater;
		public GameObject waterTerrain;

		private void CheckEveryplayButtons() {
		}

		/// <summary>
		/// Switches to exponential underwater fog when entering a collider on the Water layer. The
		/// underwater flag makes the save happen only once, so a second overlapping water trigger
		/// cannot replace the saved fog with the underwater values.
		/// </summary>
		public void OnTriggerEnter (Collider other) 
		{
			if (!underwater && other.gameObject.layer == LayerMask.NameToLayer("Water")) {
				SmartFoxManager.LogError("trigger enter with:" + other.gameObject+ name);
				oldFog = RenderSettings.fog;
				oldMode = RenderSettings.fogMode;
				oldDens = RenderSettings.fogDensity;
				oldColor = RenderSettings.fogColor;
				RenderSettings.fog = true;
				RenderSettings.fogMode = FogMode.Exponential;
				RenderSettings.fogDensity = underwaterDens;
				RenderSettings.fogColor = underwaterColor;
				underwater = true;
			}
		}
		
		/// <summary>
		/// Restores the saved fog on leaving any Water-layer collider, even if another water
		/// collider still overlaps.
		/// </summary>
		public void OnTriggerExit (Collider other) 
		{
			if (underwater && other.gameObject.layer == LayerMask.NameToLayer("Water")) {
				SmartFoxManager.LogError("trigger exit with:" + other.gameObject+ name);
				RenderSettings.fog = oldFog ;
				RenderSettings.fogMode = oldMode;
				RenderSettings.fogDensity = oldDens;
				RenderSettings.fogColor =  oldColor ;
				underwater = false;
			}
		}
		
		/// <summary>
		/// Registers with the mission manager, enables the Oculus or the regular camera, resets the
		/// buttons to global chat and applies the weather. It runs before Start, so warnings is
		/// still unset at this point.
		/// </summary>
		void  Awake (){
		    missionManager.mmanager.SetScreenManagerScript(this);
			oculusCamera.SetActive(SmartFoxManager.isOculus);
			regularCamera.SetActive(!SmartFoxManager.isOculus);
			recordBt.SetActive(false);
			pauseBt.SetActive(false);
			flagBt.SetActive(false);
			privChatBt.SetActive(false);
			globalChatBt.SetActive(true);
		    SetWeather();
		}
		
		/// <summary>
		/// Shares nextFire with firing, so a chat toggle also delays the next shot and the other
		/// way round. It is ignored while rotating. The toggle reads the warnings field, which
		/// Start sets.
		/// </summary>
		public void ChangeToPrivateChat(){
			if (allowButtonPresses && !rotating && Time.time > nextFire) {	
		    	nextFire = Time.time + fireRate;
				privChatBt.SetActive(true);
				globalChatBt.SetActive(false);
				warnings.setText("Team Chat Enabled", Color.white, 2);
			}
		}
		
		/// <summary>
		/// Global chat is shown by which of the two chat buttons is active, so this reads the
		/// button state.
		/// </summary>
		public bool IsGlobalChat() 
		{
			return globalChatBt.activeSelf;
		}

		public void ChangeToGlobalChat ()
		{
			if (allowButtonPresses && !rotating && Time.time > nextFire) {	
		    	nextFire = Time.time + fireRate;
				privChatBt.SetActive(false);
				globalChatBt.SetActive(true);
				warnings.setText("World Chat Enabled", Color.white, 2);
			}
		}
		
		public void recordVideo (){
	    }
		
		public void pauseVideo (){
			}

		/// <summary>
		/// Acts only while the camera is moving far. It flips the sign and takes one step, and
		/// FixedUpdate then keeps stepping toward 1. Example: distance 12.5 with distant 0.3
		/// becomes distant -0.3, and distance drops by 0.3*deltaTime*25.
		/// </summary>
		public void MoveCameraNear() 
		{
			if (distant > 0) {
				distant = distant * -1;
			    distance = Mathf.Max(distance + distant * Time.deltaTime * 25.0f, 1.0f);
			}
		}

		/// <summary>
		/// Also acts when distance is below 2 even if distant is already positive. At exactly 1.0
		/// FixedUpdate has stopped stepping, and this step lifts the value above 1 so the loop
		/// resumes. Example: 1.0 with distant 0.3 and deltaTime 0.02 becomes 1.15.
		/// </summary>
		public void MoveCameraFar() 
		{
			if (distant < 0 || distance < 2 ) {
				distant = Mathf.Abs(distant);
			    distance = Mathf.Max(distance + distant * Time.deltaTime * 25.0f, 1.0f);
			}
		}

	    /// <summary>
	    /// Finds whether any on-screen joystick has a finger down. If one does, camera rotation is
	    /// refused, so dragging a stick does not also orbit the camera.
	    /// </summary>
	    bool isJoystickPressed() {
			if (Joystick.joysticks != null) {
			    foreach (Joystick joy in Joystick.joysticks) {
			        if (joy.IsFingerDown()) {
			            return true;
			        }
			    }
			}
	        return false;
	    }

	    /// <summary>
	    /// A tank may rotate the camera only in third person, at distance 2 or more. The airplane
	    /// cockpit and the parachuter view may always rotate unless a joystick is held.
	    /// </summary>
	    bool isRotatingAllowed() 
		{
			if (isJoystickPressed()) return false;
		    if (hudManager.isTankView() && distance >= 2.0f) return true;
			return hudManager.isAirplaneCockpit() || hudManager.isParachuterView();
		}
		
		/// <summary>
		/// Leaving the plane on foot happens only when the rotor is a PropellerManager.
		/// </summary>
		public void WalkFromPlane ()
		{
			if (movingAirplane.rotor is PropellerManager)  InitFPS();
		}
		
	    public void DropFlag () {
	        movingAirplane.DropFlag();
	    }
		
	    /// <summary>
	    /// Moves the controls to the person HUD, switches the moving character and follows that
	    /// character's targetToFollow. It sets close-up from the current distance, then calls
	    /// MoveCameraFar, which pushes the camera out of close-up.
	    /// </summary>
	    public void InitFPS (){
		    movingAirplane.leftJoystick = hudManager.personHud.leftJoystick;
		    movingAirplane.rightJoystick = hudManager.personHud.rightJoystick;
		    movingAirplane.fireText = hudManager.personHud.fireText;
		    movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.fpsHud);
			hudManager.HudType = CustomHudManager.HudTypeEnum.fpsHud;
		    targetting = hudManager.personHud.targetHud;
		    target = movingAirplane.movingCharacter.targetToFollow.transform;
		    SmartFoxManager.Log("setscreen to follow now:"+ target.name);  
			if (distance < 2.0f) hudManager.setCloseUp(true);
		    else hudManager.setCloseUp(false); 
		    MoveCameraFar();
	    }
		
		/// <summary>
		/// Needs an active object named targetToFollow, because the follow target is looked up by
		/// name. It zooms the camera near after the switch.
		/// </summary>
		public void EndJumpInitParachuter () {
		    target = GameObject.Find("targetToFollow").transform;
		    movingAirplane.leftJoystick = hudManager.personHud.leftJoystick;
		    movingAirplane.fireText = hudManager.personHud.fireText;
		    movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.parachuterHud);
			hudManager.HudType = CustomHudManager.HudTypeEnum.parachuterHud;
		    targetting = hudManager.personHud.targetHud;
			if (distance < 2.0f) hudManager.setCloseUp(true);
		    else hudManager.setCloseUp(false); 
		    MoveCameraNear();
		}
		
	    /// <summary>
	    /// Propeller aircraft start a jump first and zoom out. Every other rotor goes straight to
	    /// parachuter setup.
	    /// </summary>
	    public void InitParachuter (){
			if (movingAirplane.rotor is PropellerManager) {
			    (movingAirplane.rotor as PropellerManager).Jump();
			    MoveCameraFar();
			} else {
			    EndJumpInitParachuter();
			}
	    }
		
	    /// <summary>
	    /// Clearing targetting makes every targeting overlay branch skip while in the tank.
	    /// </summary>
	    public void InitTank (){
		    movingAirplane.leftJoystick = hudManager.tankHud.leftJoystick;
		    movingAirplane.rightJoystick = hudManager.tankHud.rightJoystick;
		    targetting = null;
		    movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.tankHud);
			hudManager.HudType = CustomHudManager.HudTypeEnum.tankHud;
			if (distance < 2.0f) hudManager.setCloseUp(true);
		    else hudManager.setCloseUp(false);
		    MoveCameraFar();
	    }
		
		/// <summary>
		/// On Oculus the follow target keeps its assigned value. Close-up state is not touched
		/// here.
		/// </summary>
		public void InitAirplane (){
			if (!SmartFoxManager.isOculus)
				target = GameObject.Find("targetToFollow").transform;
		    movingAirplane.fireText = hudManager.airplaneHud.fireText;
		    movingAirplane.speedText = hudManager.airplaneHud.speedometer;
		    movingAirplane.leftJoystick = hudManager.airplaneHud.leftJoystick;
		    targetting = hudManager.airplaneHud.targetHud;
			hudManager.HudType = CustomHudManager.HudTypeEnum.airplaneHud;
		}
		
		/// <summary>
		/// True when the simple cockpit setting is on, and also for any person or tank view.
		/// </summary>
		private bool isSimpleCockpit() {
		    if (SmartFoxManager.Instance.simpleCockpit || hudManager.isPersonView() ||
		            hudManager.isTankView()) {
		        return true;
		    }
		    return false;
		}
	    
	    /// <summary>
	    /// On rain or snow terrain it enables the water terrain and gives its BreakableRoad
	    /// children, including inactive ones, to NetworkAirplane. Rain particles start only when
	    /// the sky quality is Good, and their audio plays only when FX sound is on.
	    /// </summary>
	    public void SetWeather () {
	        if (SmartFoxManager.terrain == TerrainWeatherType.Rain || SmartFoxManager.terrain == TerrainWeatherType.Snow) {
	            waterTerrain.SetActive(true);
	            movingAirplane.gameObject.GetComponent<NetworkAirplane>().roads = waterTerrain.GetComponentsInChildren<BreakableRoad>(true);
	        }
	        if (SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
	            for (int i = 0; i < weatherParticles.Length; i++) {
	                weatherParticles[i].active = true;
	                if (SmartFoxManager.Instance.listenFX && weatherParticles[i].audio != null) {
	                    weatherParticles[i].audio.Play();
	                }
	                weatherParticles[i].particleEmitter.emit = true;
	            }
	        }
	    }

		/// <summary>
		/// Example: a 960×640 screen gives offsets of 2 and 2. If the camera starts in close-up
		/// range with the airplane model shown, the model is hidden.
		/// </summary>
		private void Start ()
		{
			xOffset = Screen.width / 480f;
		    yOffset = Screen.height / 320f;
		    warnings = missionManager.warnings;
			camTr = transform;
			if (distance < 2.0f &&  airplayer.gameObject.activeSelf) {
				airplayer.DisplayAirplane(false);
				movingAirplane.closeUp = true;
			}
		}

		/// <summary>
		/// Scales a reference-layout width to pixels and truncates it. Example: 50 on a 960-wide
		/// screen gives 100.
		/// </summary>
		public int CalcWidth(float width) {
		    return (int)(width * xOffset);
		}

		public int CalcHeight(float height) {
		    return (int)(height * yOffset);
		}

		/// <summary>
		/// Rescales a GUITexture's pixel inset from the 480×320 layout to the real screen.
		/// </summary>
		void transposeTransform (GUITexture change) {
		    change.pixelInset = new Rect(CalcWidth(change.pixelInset.x), CalcHeight(change.pixelInset.y), 
		            CalcWidth(change.pixelInset.width), CalcHeight(change.pixelInset.height));
		}
		/// <summary>
		/// Makes Update call StartGame only once.
		/// </summary>
		private bool gameStarted;
		public bool airplaneOnFire;
		/// <summary>
		/// Next time a shot or chat toggle is allowed. nextBomb does the same for bombs.
		/// </summary>
		private float nextFire;
		private float nextBomb;
		/// <summary>
		/// Resets the throttle, starts the engine, clears the crash and fire state and removes
		/// glass cracks. Setting rotating to false also runs its HUD alpha logic. Assigning dualGun
		/// sets fireRate and the bullet line offsets. If the camera is zooming far outside a tank,
		/// it turns toward near; otherwise a visible airplane model is hidden for close-up.
		/// </summary>
		public void StartGame() {
			gameStarted = true;
			InitAirplane();
			movingAirplane.setMaxSpeed(0);
			guiSpeed.Value = 0;
			movingAirplane.StartEngine();
			crashed = false;
			rotating = false;
			airplaneOnFire = false;
			RepairGunShots();
		    dualGun = movingAirplane.rotor.dualGun;
			if (distant > 0 && !hudManager.isTankView()) {
				distant = distant * -1;
			    distance = Mathf.Min(Mathf.Max(distance + distant * Time.deltaTime * 50.0f, 1.0f), maxDistance + distant * Time.deltaTime * 50.0f);
			} else if (airplayer.gameObject.activeSelf) {
				airplayer.DisplayAirplane(false);
				movingAirplane.closeUp = true;
			}	
		}
		
		/// <summary>
		/// Destroys every crack overlay immediately and clears the list.
		/// </summary>
		public void RepairGunShots() {
			for (int i=0 ; i < gunshots.Count ; i++ ) {
				DestroyImmediate(gunshots[i]);
			}
			gunshots.Clear();
		}
		
		/// <summary>
		/// crashed makes blockInput true in airplane HUD, and it stops Update early unless the
		/// airplane is on fire. The camera also zooms out.
		/// </summary>
		public void DisableMe() {
			crashed = true;
			rotating = false;
			MoveCameraFar();
		}
		
		public void MultiplayerGameOver () {
			crashed = true;
			rotating = false;
			MoveCameraFar();
			displayMenu.MultiplayerGameOver();
		}
		
		public void MultiplayerWin () {
			crashed = true;
			rotating = false;
			MoveCameraFar();
			displayMenu.MultiplayerWin();
		}

		/// <summary>
		/// Shows the menu first and then disables controls.
		/// </summary>
		public void GameOverSingle (string text) {
			displayMenu.GameOver(text);
			DisableMe();
		}

		/// <summary>
		/// Clears airplaneOnFire, so Update returns early once crashed.
		/// </summary>
		public void DisableMe (string text) {
			airplaneOnFire = false;
			displayMenu.Display(text);
			DisableMe();
		}
		
		/// <summary>
		/// Adds the parachute hint when parachuting is not enabled. It then offers Retry and Jump
		/// with a 7-second timeout.
		/// </summary>
		public void MultiplayerAirplaneFire () {
		    string msg = LanguageScript.Instance.getLanguage("AirplaneOnFire");
		    if (!SmartFoxManager.isParachuterEnabled())  {
		        msg += " (" + LanguageScript.Instance.getLanguage("NeedParachute") + ")";
		    }
			MultiplayerChoice(msg, 
			          LanguageScript.Instance.getLanguage("Retry"), LanguageScript.Instance.getLanguage("Jump"), 
					  7);
		}
		
		/// <summary>
		/// Sets airplaneOnFire before DisableMe sets crashed. Because Update stops only when
		/// crashed and not on fire, the update loop keeps running while the choice is shown. The
		/// airplane model is made visible.
		/// </summary>
		public void MultiplayerChoice(string message, string left, string right, float timeOut) {
			airplaneOnFire = true;
			MoveCameraFar();
			airplayer.DisplayAirplane(true);
			displayMenu.MultiplayerAirplaneFire(message, left, right, timeOut);
			DisableMe();
		}
		
		public void MultiplayerKilled () {
			displayMenu.Display(LanguageScript.Instance.getLanguage("YouAreDown"));
			DisableMe();
		}
		
		public void DisplayAdminMessage (string text) {
			displayMenu.DisplayAdminMessage(text);
		}

		public void DisplayNetwork () {
			displayMenu.DisplayNetwork();
			DisableMe();
		}

		/// <summary>
		/// Forwards the hit with no attacker details.
		/// </summary>
		public void gotHit (float power) {
		    gotHit(power, null, null, null);
		}

		public void GameOver()
		{
		    GameOver("Game Over");
		}

		/// <summary>
		/// Single player shows the given text. Multiplayer always shows the killed message instead.
		/// </summary>
		public void GameOver(string text) {
			if (!SmartFoxManager.IsMultiplayer) {
				GameOverSingle(text);
			} else {
				MultiplayerKilled();
			}
		}

	    /// <summary>
	    /// Ignored if the player is already dead. If this hit kills them, the crash state is set;
	    /// when connected in an airplane the fire choice is offered, and otherwise the game is
	    /// over.
	    /// </summary>
	    public void gotHit (float power, string id, string playerName, string where) {
	        if (movingAirplane.isDead()) {
	            return;
	        }
	        movingAirplane.gotHit(power, id, playerName, where);
	        if (movingAirplane.isDead()) {
	            crashed = true;
	            rotating = false;
	            MoveCameraFar();
	            if (SmartFoxManager.IsConnected()) {
	                if (hudManager.isPersonView() || hudManager.isTankView()) GameOver();
	                else MultiplayerAirplaneFire();
	            } else {
	                GameOver();
	            }
	        } else if (hudManager.isAirplaneCockpit()) {
	            // A surviving cockpit hit adds a glass crack, unless the player is connected, at a
	            // friendly airport and at speed 2 or below. The integer Random.Range excludes its
	            // maximum, so the index stays inside glassShots. x is random between -140 and 140,
	            // and y and z come from the template.
	            if (!SmartFoxManager.IsConnected() || !movingAirplane.isAtFriendAirport() || 
	                    movingAirplane.getSpeed () > 2) {
					int index = UnityEngine.Random.Range(0,glassShots.Length);
					Vector3 pos = glassShots[index].transform.localPosition;
					pos.x = UnityEngine.Random.Range(-140f,140f);
					GameObject glassShot = (GameObject) ObjectInstantiator.Instantiate(glassShots[index]);
					glassShot.transform.parent = hud;
					glassShot.transform.localPosition = pos;
	                glassShot.active = true;
					gunshots.Add(glassShot);
				}
	            if (SmartFoxManager.Instance.listenFX) audio.Play();
			} else if (hudManager.isTankView()) {
                if (SmartFoxManager.Instance.listenFX) audio.Play();
	        }
		}

		/// <summary>
		/// Ignored once crashed unless the airplane is on fire. Otherwise the bomb is final: the
		/// fire state is cleared and the game ends.
		/// </summary>
		public void gotBombed(Vector3 pos, string id) {
	        SmartFoxManager.Log("got bombed by:" + id + " actual values crashed:" + crashed + " fire:" + airplaneOnFire);
	        if (crashed && !airplaneOnFire) {
	            return;
	        }
			crashed = true;
			airplaneOnFire = false;
			movingAirplane.gotBombed(pos, id);		
			GameOver();
	    }

	    /// <summary>
	    /// Shortcuts run only with a target, unblocked input, no on-screen keyboard, a living
	    /// player and no camera drag. At most one shortcut runs per frame, checked in this order.
	    /// </summary>
	    void Update() {
			if (target != null && !blockInput() && !SmartFoxManager.displayKeyboard && !movingAirplane.isDead() && !rotating) {
			    if (InputManager.isCameraPressed()) {
			        CameraSwitch();
			    } else if (InputManager.isMenuPressed()) {
			        GoMenu();
			    } else if (InputManager.isChatDisplayPressed()) {
			        ChatSwitch();
			    }
			}
	        // After a crash without fire nothing below runs, and that includes the one-time scene
	        // load.
	        if (crashed && !airplaneOnFire) {
	            return;
	        }
			if (!started) {
			    SmartFoxManager.Log("loading missions from setscreen");
			    missionManager.mmanager.SceneLoaded();
			    started = true;
			}

	        if (movingAirplane.movingCharacter == null) {
	            return;
	        }
			// Notifies the mission manager on every frame while the real-crash check holds.
			if (movingAirplane.isRealCrash()) {
			    missionManager.Crashed();
			}   
			// Everything below applies only to the airplane HUD, and StartGame runs lazily on the
			// first such frame.
			if (hudManager.HudType != CustomHudManager.HudTypeEnum.airplaneHud) return; //no input
			if (!gameStarted) {
			    StartGame();
			}

	        if (!airplaneOnFire && hudManager.isAirplaneCockpit()) {
	            if (movingAirplane.isAirplaneGrounded()) {
	                if (!brakesEnabled) {
	                    // The brake button appears only without a hardware joystick and in a
	                    // simple cockpit. In flight the simple cockpit hides the button; otherwise
	                    // the gear indicator is turned off.
	                    if (!InputManager.usingHardwareJoystick() && isSimpleCockpit()) brakeButton.SetActiveRecursively(true);
	                    brakesEnabled = true;
	                }
	            }
	            else {
	                if (brakesEnabled) {
	                    if (isSimpleCockpit()) brakeButton.SetActiveRecursively(false);
	                    else breakGears.active = false;
	                    brakesEnabled = false;
	                }
	            }
	        }
		}
		
	    /// <summary>
	    /// Wraps the angle by at most one turn and then clamps it. Example: 400 with limits -80 and
	    /// 80 becomes 40.
	    /// </summary>
	    static float ClampAngle (float angle, float min, float max) {
	        if (angle < -360)
	            angle += 360;
	        if (angle > 360)
	            angle -= 360;
	        return Mathf.Clamp(angle, min, max);
	    }
		
		void SetSpeed () {
			movingAirplane.setMaxSpeed(guiSpeed.Value); 
	    }
		
		//Camera Switch
		public void CameraSwitch() {
			//far
		    distance = Mathf.Min(Mathf.Max(distance + distant * Time.deltaTime * 50.0f, 1.0f), maxDistance);
			// Steps with the current sign, flips the sign, then steps again, so this call barely
			// moves the camera. The flipped sign makes FixedUpdate drive the camera the other way.
			// Stepping before the flip also matters at the clamp ends: from 1.0 the flipped step
			// gives about 1.3, which is strictly inside the range, so FixedUpdate's loop starts
			// again.
			distant = distant * -1;
			//close
		    distance = Mathf.Min(Mathf.Max(distance + distant * Time.deltaTime * 50.0f, 1.0f), maxDistance);
		}

		/// <summary>
		/// Opens the exit menu.
		/// </summary>
		public void GoMenu() {
		    displayMenu.DisplayExit();
		}

		private void ChatSwitch()
		{
			// The chat window toggles only in multiplayer.
			if (SmartFoxManager.IsMultiplayer) {
				ChatWindow.Instance().ChatSwitch();
			}
		}
		
		/// <summary>
		/// Works only while the brakes are offered, that is while grounded. setBrake returns
		/// whether the brakes are now on, and that is shown as the gear indicator or as the brake
		/// text colour.
		/// </summary>
		private void SetBrakes()
		{
			if (!brakesEnabled) return;
			bool braking = movingAirplane.setBrake();
			if (!isSimpleCockpit()) breakGears.active = braking;
			else brakeText.SetColor (braking? myred:Color.white);
		}

		/// <summary>
		/// Debounce for touch taps on chat and brakes. It uses realtimeSinceStartup, so it is not
		/// affected by timeScale.
		/// </summary>
		private static float nextPress;
		private static float nextPressRate = 0.4f;
		private void FixedUpdate() {
			CheckEveryplayButtons();
	        if (movingAirplane.movingCharacter == null) {
	            return; //not initiated
	        }
		    if (hudManager.isAirplaneCockpit()) {
				// The speed input is added each step unless it is -2 or lower. The max speed is
				// reapplied from the slider either way.
				float dirj = InputManager.Instance.getSpeed(); //move speeder
				if (dirj > -2.0f) {
				    guiSpeed.Value = guiSpeed.Value + dirj*Time.deltaTime;
				}
				movingAirplane.setMaxSpeed(guiSpeed.Value);
			}
	        if (SmartFoxManager.weather == WeatherType.Snow && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
	            // Example with maxsnow 20: at speed 160 the far layer gets 160/80*25 = 50, clamped
	            // to 25. The near layer gets 64, clamped to 20, and is turned off at speeds of 70
	            // or more. At speed 30 the two layers get 9 and 12.
	            int emm =  Mathf.Clamp((int)(movingAirplane.getSpeed()/80f*25f), 1, maxsnow + 5);
	            snowParticles[1].active = true;
	            snowParticles[1].particleEmitter.minEmission =  emm;
	            snowParticles[1].particleEmitter.maxEmission =  emm;
	            int mm =  Mathf.Clamp((int)(movingAirplane.getSpeed()/50f*20f), Mathf.Min(maxsnow, 5), Mathf.Max(5, maxsnow));
	            snowParticles[0].active = movingAirplane.getSpeed() < 70;
	            snowParticles[0].particleEmitter.minEmission =  mm;
	            snowParticles[0].particleEmitter.maxEmission =  mm;
	            
	        }else if (SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
	            // Rain emission follows speed between 20 and 100. Example: speed 100 gives 40.
	            int emm =  Mathf.Clamp((int)(movingAirplane.getSpeed()/50f*20f), 20, 100);
	            weatherParticles[0].particleEmitter.minEmission =  emm;
	            weatherParticles[0].particleEmitter.maxEmission =  emm;
	        }
	        if (!rotating) {
	            // In close-up the camera snaps to the target and is parented to it only once, when
	            // the parent differs. In a tank it then aims at aimingTarget.
	            if (distance < 2.0f) {
	                if (camTr.parent != target) {
	                    camTr.position = target.position;
	                    camTr.rotation = target.rotation;
	                    camTr.parent = target;
	                }
	                if (hudManager.isTankView() && aimingTarget != null) {
	                    camTr.LookAt(aimingTarget);
	                }
	            } else {
	                if (camTr.parent != movingAirplane.transform) {
	                    // Outside close-up the camera is placed under the airplane's parent, so it
	                    // stops inheriting the target's rotation.
	                    camTr.parent = movingAirplane.transform.parent;
	                }
	                Vector3 wantedEulerAngles = target.eulerAngles;
	                float wantedRotationAngle = wantedEulerAngles.y;
	                
	                float delta = Time.deltaTime;
	                
	                // Smooth follow: it eases toward the target's yaw and to a point height above
	                // the target. Example: rotationDamping 3 with a 0.02 step closes 6% of the gap
	                // per step. Pitch and roll stay at zero.
	                float currentRotationAngle = Mathf.LerpAngle(camTr.eulerAngles.y, wantedRotationAngle, rotationDamping * delta);
	                float currentHeight = Mathf.Lerp(camTr.position.y, target.position.y + height, heightDamping * delta);
	                
	                Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
	                Vector3 newCamPos = target.position-(currentRotation * Vector3.forward*distance);
	                newCamPos.y = currentHeight;
	                camTr.position = newCamPos;
	                camTr.LookAt(target);
	            }
	            // HUD switching happens only while zoom is strictly inside the range, so the clamp
	            // ends stop it. Entering below 2 with the model shown switches to close-up, and
	            // reaching 2 or more with the model hidden shows it again. Each switch happens
	            // once, keyed on airplayer.display.
	            if (distance > 1.0f && distance < maxDistance) {
	                if (distance < 2.0f) {
	                    if (airplayer.display) {
	                        if (!SmartFoxManager.isOculus) {
	                            if (Application.isEditor) {
	                                Color gc = targetGUI.renderer.material.color;
	                                gc.a = 1.0f;
	                                hudManager.setTransparent(false);
	                                targetGUI.renderer.material.color = gc;
	                                joystickGUI.renderer.material.color = gc;
	                            } else {
	                                Color gcc = targetGUI.renderer.sharedMaterial.color;
	                                gcc.a = 1.0f;
	                                hudManager.setTransparent(false);
	                                targetGUI.renderer.sharedMaterial.color = gcc;
	                                joystickGUI.renderer.sharedMaterial.color = gcc;
	                            }
	                            if (targetting != null) {
	                                if (isSimpleCockpit() || hudManager.isPersonView())
	                                    if (!hudManager.isTankView() ) targetting.active = true;
	                            }
	                        }
	                        hudManager.setCloseUp(true);
	                        airplayer.DisplayAirplane(false);
	                        movingAirplane.closeUp = true;
	                    }
	                } else {
	                    if (!airplayer.display) {
	                        if (!SmartFoxManager.isOculus) {
	                            if (Application.isEditor) {
	                                Color gc = targetGUI.renderer.material.color;
	                                gc.a = 0.4f;
	                                hudManager.setTransparent(true);
	                                targetGUI.renderer.material.color = gc;
	                                joystickGUI.renderer.material.color = gc;
	                            } else {
	                                Color gcc = targetGUI.renderer.sharedMaterial.color;
	                                gcc.a = 0.4f;
	                                hudManager.setTransparent(true);
	                                targetGUI.renderer.sharedMaterial.color = gcc;
	                                joystickGUI.renderer.sharedMaterial.color = gcc;
	                            }
	                            if (targetting != null) {
	                                if (isSimpleCockpit() || hudManager.isPersonView())
	                                    if (!hudManager.isTankView()) targetting.active = false;
	                            }
	                        }
	                        hudManager.setCloseUp(false);
	                        airplayer.DisplayAirplane(true);
	                        movingAirplane.closeUp = false;
	                    }
	                }
	                // This is the per-step zoom that distant drives.
	                distance = Mathf.Min(Mathf.Max(distance + distant * Time.deltaTime * 50.0f, 1.0f), maxDistance);
	            }
	        }
	    }
		
	    /// <summary>
	    /// Input is blocked only after a crash in the airplane HUD.
	    /// </summary>
	    private bool blockInput() {
	        return (crashed && hudManager.HudType == CustomHudManager.HudTypeEnum.airplaneHud);
	    }

		void LateUpdate () {
	        if (target == null || movingAirplane.movingCharacter == null) {
	            return; //not initiated
	        }

            if (target != null)
            {
                // Keeps the light source at a fixed offset from the target.
                lightSource.position = target.position + myOffset;
            }
	        if (!blockInput() && !SmartFoxManager.displayKeyboard && !movingAirplane.isDead())
	        {
	            if (movingAirplane.isFireAllowed()) {
	                if (hudManager.isTankView()) {
	                    // Tanks fire directly with the shared cooldown. Other views go through
	                    // FireButtonPress, which adds ammo checks and tracers.
	                    if (InputManager.isFirePressed() && Time.time > nextFire) {
	                        nextFire = Time.time + fireRate;
	                        firePressed = true;
	                        movingAirplane.fireBullet();
	                    }
	                } else {
	                    if (InputManager.isFirePressed() && Time.time > nextFire) {
	                        FireButtonPress();
	                    }
	                }
	            }
	            // Bombs are allowed only in the airplane cockpit, at most one per bombRate
	            // seconds.
	            if (hudManager.isAirplaneCockpit() && InputManager.IsBombPressed() && Time.time > nextBomb) {
	                nextBomb = Time.time + bombRate;
	                BombButtonPress();
	            }

	            // Set only when at least one touch exists this frame. Without touches the mouse
	            // path below runs, even on touch devices.
	            bool isSupport = false;
	            if (InputManager.Instance.supportsTouchScreen()) {
	                foreach (Touch touch in Input.touches)
	                {
	                    isSupport = true;
	                    if (touch.phase == TouchPhase.Moved)
	                    {
	                        if (rotating)
	                        {
	                            // Touch drag turns the camera by 0.07*0.07*speed degrees per
	                            // pixel, so about 0.98 with the default 200. A close-up camera
	                            // stays on the target; otherwise it orbits at distance.
	                            camTr.Rotate(touch.deltaPosition.y * 0.07f * ySpeed * 0.07f, -touch.deltaPosition.x * 0.07f * xSpeed * 0.07f, 0);
	                            if (movingAirplane.closeUp)
	                            {
	                                camTr.position = target.position;
	                            }
	                            else
	                            {
	                                camTr.position = target.position - camTr.rotation * Vector3.forward * distance;
	                            }
	                        }
	                    }
	                    else if (!rotating && touch.phase == TouchPhase.Began)
	                    {
	                        // Regions are in 480×320 reference units, with y measured from the
	                        // bottom. The rotation band is y 105 to 270 (125 to 270 for tanks) and
	                        // x 50 to 430. Chat is the corner x under 30 and y under 40.
	                        // Full-cockpit brakes are x 130 to 180 and y 60 to 98. Simple-cockpit
	                        // brakes are x 1 to 100 and y 125 to 150. Earlier regions win through
	                        // handled.
	                        bool handled = false;
	                        if (isRotatingAllowed()) {
	                            if ((touch.position.y > CalcHeight(105) && !hudManager.isTankView()) ||
	                                (touch.position.y > CalcHeight(125) && hudManager.isTankView()))
	                            {
	                                if (touch.position.y < CalcHeight(270))
	                                {
	                                    if (touch.position.x > CalcWidth(50))
	                                    {
	                                        if (touch.position.x < CalcWidth(430))
	                                        {
	                                            rotating = true;
	                                            handled = true;
	                                        }
	                                    }
	                                }
	                            }
	                        }
	                        if (!handled && touch.position.y < CalcHeight(40))
	                        {
	                            if (touch.position.x < CalcWidth(30))
	                            {
	                                if (Time.realtimeSinceStartup > nextPress) {
										ChatSwitch();
										nextPress = Time.realtimeSinceStartup + nextPressRate;
									}
	                                handled = true;
	                            }
	                        }
	                        if (!handled && !isSimpleCockpit())
	                        {
	                            if (touch.position.y < CalcHeight(98))
	                            {
	                                if (touch.position.y > CalcHeight(60))
	                                {
	                                    if (touch.position.x > CalcWidth(130))
	                                    {
	                                        if (touch.position.x < CalcWidth(180))
	                                        {
												if (Time.realtimeSinceStartup > nextPress) {
													SetBrakes();
													nextPress = Time.realtimeSinceStartup + nextPressRate;
												}
	                                            handled = true;
	                                        }
	                                    }
	                                }
	                            }
	                        }
	                        if (!handled && isSimpleCockpit())
	                        {
	                            if (touch.position.y < CalcHeight(150))
	                            {
	                                if (touch.position.y > CalcHeight(125))
	                                {
	                                    if (touch.position.x > CalcWidth(1))
	                                    {
	                                        if (touch.position.x < CalcWidth(100)) {
												if (Time.realtimeSinceStartup > nextPress) {
													SetBrakes();
													nextPress = Time.realtimeSinceStartup + nextPressRate;
												}
											}
	                                    }
	                                }
	                            }
	                        }
	                    }
	                    else if (touch.phase == TouchPhase.Stationary)
	                    {
	                        if (rotating)
	                        {
	                            camTr.Rotate(touch.deltaPosition.y * 0.07f * ySpeed * 0.07f, -touch.deltaPosition.x * 0.07f * xSpeed * 0.07f, 0);
	                            if (movingAirplane.closeUp)
	                            {
	                                camTr.position = target.position;
	                            }
	                            else
	                            {
	                                camTr.position = target.position - camTr.rotation * Vector3.forward * distance;
	                            }
	                        }
	                    }
	                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
	                    {
	                        // Releasing a touch ends a drag, and in close-up the camera snaps back
	                        // to the target's pose.
	                        if (!rotating)
	                        {
	                            if (firePressed)
	                            {
	                                firePressed = false;
	                            }
	                            if (bombPressed)
	                            {
	                                bombPressed = false;
	                            }
	                        }
	                        else
	                        {
	                            rotating = false;
	                            if (distance < 2.0f)
	                            {
	                                camTr.position = target.position;
	                                camTr.rotation = target.rotation;
	                            }
	                        }
	                    }
	                }
	                // Tank throttle comes from the left joystick's vertical position, and a
	                // negative value selects reverse.
	                if (hudManager.isTankView()) {
	                    //check tank controls through joystick
	                    float dir = hudManager.tankHud.leftJoystick.position.y;
	                    //set speed to throttle up, and control direction with rotor
	                    movingAirplane.setMaxSpeed(dir);
	                    movingAirplane.setReverse(dir < 0);	                    
	                }
	            }
	            if (InputManager.isBrakePressed()) {
	                SetBrakes();
	            }
	            
	            // The mouse mirrors the touch regions with 0.02*speed degrees per axis unit. It
	            // has no nextPress debounce, since a button-down event fires once per click.
	            if (!isSupport) {
	                //do this if not at mobile
	                if (Input.GetMouseButton(0) && rotating)
	                {
	                    camTr.Rotate(Input.GetAxis("Mouse Y") * ySpeed * 0.02f, -Input.GetAxis("Mouse X") * xSpeed * 0.02f, 0);
	                    if (movingAirplane.closeUp)
	                    {
	                        camTr.position = target.position;
	                    }
	                    else
	                    {
	                        camTr.position = target.position - camTr.rotation * Vector3.forward * distance;
	                    }
	                }
	                if (!rotating && Input.GetMouseButtonDown(0))
	                {
	                    bool handled = false;
	                    if (isRotatingAllowed()) {
	                        if ((Input.mousePosition.y > CalcHeight(105) && !hudManager.isTankView()) ||
	                            (Input.mousePosition.y > CalcHeight(125) && hudManager.isTankView()))
	                        {
	                            if (Input.mousePosition.y < CalcHeight(270))
	                            {
	                                if (Input.mousePosition.x > CalcWidth(50))
	                                {
	                                    if (Input.mousePosition.x < CalcWidth(430))
	                                    {
	                                        rotating = true;
	                                        handled = true;
	                                    }
	                                }
	                            }
	                        }
	                    }
	                    if (!handled && Input.mousePosition.y < CalcHeight(40))
	                    {
	                        if (Input.mousePosition.x < CalcWidth(30))
	                        {
	                            ChatSwitch();
	                            handled = true;
	                        }
	                    }
	                    if (!handled && !isSimpleCockpit())
	                    {
	                        if (Input.mousePosition.y < CalcHeight(98))
	                        {
	                            if (Input.mousePosition.y > CalcHeight(60))
	                            {
	                                if (Input.mousePosition.x > CalcWidth(130))
	                                {
	                                    if (Input.mousePosition.x < CalcWidth(180))
	                                    {
	                                        SetBrakes();
	                                        handled = true;
	                                    }
	                                }
	                            }
	                        }
	                    }
	                    if (!handled && isSimpleCockpit())
	                    {
	                        if (Input.mousePosition.y < CalcHeight(150))
	                        {
	                            if (Input.mousePosition.y > CalcHeight(125))
	                            {
	                                if (Input.mousePosition.x > CalcWidth(1))
	                                {
	                                    if (Input.mousePosition.x < CalcWidth(100))
	                                    {
	                                        SetBrakes();
	                                    }
	                                }
	                            }
	                        }
	                    }
	                }
	                else if (Input.GetMouseButtonUp(0))
	                {
	                    if (!rotating)
	                    {
	                        if (firePressed)
	                        {
	                            firePressed = false;
	                        }
	                        if (bombPressed)
	                        {
	                            bombPressed = false;
	                        }
	                    }
	                    else
	                    {
	                        rotating = false;
	                        if (distance < 2.0f)
	                        {
	                            camTr.position = target.position;
	                            camTr.rotation = target.rotation;
	                        }
	                    }
	                }
	            }
	        }
		}

		
		/// <summary>
		/// Airplane part names such as wing, chasis, canope and preParachuter are looked up on the
		/// rigidbody's object; other names use the hit object itself. It returns the Colisionable's
		/// name, or null if there is none.
		/// </summary>
		String reactCollision(RaycastHit hit, GameObject obj, Rigidbody rigid) {
	        SmartFoxManager.Log("selected with:" + obj.name);
			Colisionable coll = null;
			if (obj.name.StartsWith("wing") || obj.name == "chasis" || obj.name == "canope" || obj.name.StartsWith("preParachuter")) {
	            coll = (Colisionable) rigid.gameObject.GetComponent(typeof (Colisionable));
	            if (coll != null) {
		            return coll.getName();
				}
			} else {
	            coll = (Colisionable) obj.GetComponent(typeof (Colisionable));
			}
			if (coll != null) {
	            SmartFoxManager.Log("react collision:" + coll.getName());
				return coll.getName();
			}
			return null;
		}

	    /// <summary>
	    /// Ignored while button presses are disabled. With no bombs left, the warning shown depends
	    /// on zepBegins being -1 or single player.
	    /// </summary>
	    public void BombButtonPress() {
	        if (!allowButtonPresses) {
	            return;
	        }
			SmartFoxManager.Log("bomb pressed");
			if (movingAirplane.numberOfBombs > 0) {
				bombPressed = true;
				movingAirplane.dropBomb();
			} else {
				if (SmartFoxManager.zepBegins == -1 || !SmartFoxManager.IsMultiplayer) {
						warnings.setText(LanguageScript.Instance.getLanguage("OutOfBombs"), Color.red, 2);
				}else {
						warnings.setText(LanguageScript.Instance.getLanguage("NoBombsWithZep"), Color.red, 2);
				}
			}
		}

	    public void FireButtonPress() {
	        // With fire not allowed and no ammo left, it only warns. The warning is skipped during
	        // the cooldown and for tanks.
	        if (!movingAirplane.isFireAllowed() && movingAirplane.numberOfFires <= 0) {
	            if (Time.time > nextFire && !(movingAirplane.movingCharacter is MovingCharacterTank)) {
	                warnings.setText(LanguageScript.Instance.getLanguage("OutOfAmmo"), Color.red, 2);
	            }
	            return;
	        }
	        if (allowButtonPresses && !rotating && Time.time > nextFire && movingAirplane.isFireAllowed()) {
	            nextFire = Time.time + fireRate;
	            firePressed = true;
	            // Tracer lines draw only in close-up with ammo. With the dual gun they alternate
	            // between the two lines by shot parity.
	            if (movingAirplane.closeUp && movingAirplane.numberOfFires > 0) {
	                if (!dualGun || shotNumber % 2 == 0) {
	                    bulletLine.DrawBulletLine();
	                } else {
	                    bulletLine2.DrawBulletLine();
	                }
	                shotNumber++;
	            }
	            movingAirplane.fireBullet();
	        }
	    }

		/// <summary>
		/// Gates the chat, fire and bomb buttons.
		/// </summary>
		public bool allowButtonPresses = true;

		/// <summary>
		/// The setter shifts the bullet line origins 0.2 apart from their start values, or shifts
		/// only the first line for a single gun, and sets fireRate. The getter also rewrites
		/// fireRate on every read. In person view it reports false with a 0.5-second rate.
		/// </summary>
		public bool dualGun {
			set {
				if (value) {
					bulletLine.origX = bulletLine.origXStarts - 0.2f;
					bulletLine2.origX = bulletLine2.origXStarts + 0.2f;
					fireRate = 0.15f;
				} else {
					bulletLine.origX = bulletLine.origXStarts + 0.2f;
					fireRate = 0.2f;
				}
				if (hudManager.isPersonView()) fireRate = 0.5f;
				dualg = value;
			}
			get {
				if (hudManager.isPersonView()) {
					fireRate = 0.5f;
					return false;
				}
				if (dualg) {
					fireRate = 0.15f;
				} else {
					fireRate = 0.2f;
				}
				return dualg;
			}
		}

}
