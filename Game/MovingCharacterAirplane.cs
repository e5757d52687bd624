/*
 * Flies an airplane as a Unity rigidbody with its own aerodynamics, and handles its weapons,
 * damage, airport resupply and network reporting. InitializeCharacter has to run first: it finds
 * the scene managers, reads ammo and hit points, builds the flat wing, tail and body surfaces and
 * creates four wheel colliders. Each FixedUpdate turns joystick or touch input into
 * control-surface angles, then doPhysics adds thrust, lift and drag into one local acceleration
 * and turns the body by pitch, yaw and roll. Update raycasts downward to find the height and the
 * surface below, then drives the minimap, rain floor, gauges and reload at a friendly airport, and
 * sends the position to the network. The damage paths set crashed, which cuts input and spins the
 * rotor down; ReleaseControl removes the wheels and destroys the component after five seconds.
 */
using UnityEngine;
using System;

public class MovingCharacterAirplane : MovingCharacter {
	private GameManager gameManager;
	public AudioSource engineBeginning;
	public AudioSource engineRunning;
	
	// physics related
	private bool grounded;
	/// <summary>
	/// Set through setReverse; when true, doPhysics negates the thrust.
	/// </summary>
	private bool reverse = false;
	/// <summary>
	/// Makes the "HitTheBrakes" warning show once per approach; it is cleared only when the plane
	/// slows to 2 or less at a friendly airport.
	/// </summary>
	private bool displayed;
	/// <summary>
	/// Holds Time.deltaTime as read in FixedUpdate, which is the fixed step there; the tail
	/// calculations multiply by it.
	/// </summary>
	private float time;
	/// <summary>
	/// Tail elevator angle in radians; doPhysics resets it to zero every step before reading input.
	/// </summary>
	private float tailPitchRotation;
	private float tailRudderRotation;
	/// <summary>
	/// Pitch change in radians applied in the current physics step, taken from calculateTailLift.
	/// </summary>
	private float m_fPitchVelocity = 0.0f;
	/// <summary>
	/// Roll change in radians per step, set directly from input while airborne.
	/// </summary>
	private float m_fRollVelocity = 0.0f;
	/// <summary>
	/// Yaw change in radians per step, taken from calculateTailRudder.
	/// </summary>
	private float ya;
	
	/// <summary>
	/// InitializeCharacter overwrites these four with the rotor's wheel transforms.
	/// </summary>
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelBR;
	public Transform wheelBL;
	public JWheelDrive wheelDrive;
	
	/// <summary>
	/// A flat surface in the plane's local space: a unit normal, an area of height times width (3
	/// by 6 gives 18) and a drag coefficient that stays 0 unless set afterwards.
	/// </summary>
	private struct AttachedObject {
		public Vector3 normal;
		public float area;
		public float dragCoefficient;
		public AttachedObject(float height, float width, Vector3 normal) {
			this.normal = normal;
			this.area = height * width;
			this.dragCoefficient = 0f;
		}
	}
	
	/// <summary>
	/// Pairs a visible wheel transform with the collider object generated for it.
	/// </summary>
	class WheelData {
		public Transform transform;
		public GameObject go;
		public WheelCollider col;
		public Vector3 startPos;
		public float rotation;
		public float maxSteer;
		public bool motor;
		public WheelData() {}

		/// <summary>
		/// Removes the generated collider and its GameObject at once; the visible wheel transform
		/// is only dereferenced, not destroyed.
		/// </summary>
		public void Destroy() {
			GameObject.DestroyImmediate(this.col);
			GameObject.DestroyImmediate(this.go);
			this.transform = null;
		}
	}
	
	/// <summary>
	/// Four entries in the order FR, FL, BR, BL, filled by InitializeCharacter; isGrounded,
	/// doPhysics and ReleaseControl index it without a null check.
	/// </summary>
	private WheelData[] wheels;
	
	/// <summary>
	/// Divided by 9.81 in doPhysics, which gives a divisor of about 50.97 for the summed forces.
	/// </summary>
	private float weight = 500f;
	private float distance = 1f; // for weapon trace

	private float damage = 1.0f; // for weapon damage
	/// <summary>
	/// These suspension, spring, radius and friction settings are copied into every wheel collider
	/// at initialization.
	/// </summary>
	public float suspensionDistance = 0.05f;
	public float springs = 1000f;
	public float dampers = 1f;
	public float wheelRadius = 0.5f;
	public float brakeTorque = 1000f;
	public float wheelWeight = 1f;
	/// <summary>
	/// Becomes the rigidbody's centre of mass.
	/// </summary>
	public Vector3 shiftCentre = new Vector3(0f, 0f, 0f);
	private bool wheelsenabled = true;
	/// <summary>
	/// Only the rear wheels receive this limit; a steering input of -1 gives them a steer angle of
	/// -30.
	/// </summary>
	public float maxSteerAngle = 30f;
	public float fwdStiffness = 0.8f;
	public float swyStiffness = 5f;
	
	/// <summary>
	/// Force vectors in local space: lift uses only y, thrust only z, and drag x, y and z.
	/// </summary>
	private Vector3 liftVector;
	private Vector3 trustVector;
	private Vector3 dragVector;
	private Vector3 accelerationVector;
	
	/// <summary>
	/// Unit vector opposite the velocity, refreshed each FixedUpdate; taking its dot product with a
	/// redirected surface normal gives the cosine each aerodynamic method needs.
	/// </summary>
	private Vector3 airdirection;
	
	
	// attached objects
	private AttachedObject leftBottonWing;
	/// <summary>
	/// Built by CalculateObjectsProperties; of the two wings, only the left one feeds the lift
	/// calculation.
	/// </summary>
	private AttachedObject rightBottonWing;
	private AttachedObject frontSpan;
	private AttachedObject tailSpan;
	private AttachedObject lateralSpan;
	private AttachedObject bottomSpan;
	private AttachedObject tailLateralSpan;
	
	/// <summary>
	/// crashed is set by every kind of destruction, realCrash only by ForceCrash; with realCrash
	/// set, doPhysics stops the rotor at once instead of letting it spin down.
	/// </summary>
	private bool crashed = false;
	private bool realCrash = false;

	/// <summary>
	/// Optional overrides; getRigidbody and getTransform fall back to the component's own rigidbody
	/// and transform when these are null.
	/// </summary>
	private Rigidbody rb;
	private Transform tr;

	/// <summary>
	/// Creates a child object named "WheelCollider" that takes the wheel's world pose and the
	/// "myself" layer and tag, adds a WheelCollider with zero motor torque and records its local
	/// start position. A null wheel throws instead.
	/// </summary>
	private WheelData SetWheelParams(Transform wheel, float maxSteer, bool motor) {
		if (wheel == null) {
			throw new Exception ("wheel not connected to script!");
		}
		
		WheelData res = new WheelData();
		
		GameObject go = new GameObject("WheelCollider");
		go.transform.parent = this.getTransform();
		// The world pose is set after parenting, so the collider lands exactly on the wheel
		// whatever the parent's transform is.
		go.transform.position = wheel.position;
		go.transform.rotation = wheel.rotation;
		go.layer = LayerMask.NameToLayer("myself");
		go.tag = "myself";
		WheelCollider col = (WheelCollider) go.AddComponent (typeof (WheelCollider));
		col.motorTorque = 0;
			
		res.transform = wheel;
		res.go = go;
		res.col = col;
		res.startPos = go.transform.localPosition;
		res.maxSteer = maxSteer;
		res.motor = motor;
		return res;
	}

	/// <summary>
	/// Returns the remaining bomb count and does nothing when there are no bombs or the plane is
	/// grounded. Without bombWeights it spawns a bomb object and replicates it; otherwise it hands
	/// the drop to sc.
	/// </summary>
	public override int dropBomb() {
		if (numberOfBombs == 0) {
			return numberOfBombs;
		}
		if (this.isAirplaneGrounded()) {
			return numberOfBombs;
		}
		numberOfBombs--;
		if (!this.bombWeights) {
			Vector3 pos = this.getTransform().TransformPoint (0, -1f, 0);
			GameObject obj = (GameObject)ObjectInstantiator.Instantiate(this.bomb, pos, this.getTransform().rotation);
			
			obj.transform.Rotate (-90, 0, 0); // bomb looks to the ground

			BombTrajectory bt = (BombTrajectory) obj.GetComponent(typeof (BombTrajectory));
			bt.bombCamera = this.bombCamera;
			this.bombCamera.FollowBomb(bt);
			
			// The bomb starts with the plane's velocity, and the network message sends that same
			// velocity.
			bt.rigidbody.velocity = this.getRigidbody().velocity;

			// Bombs that never hit anything are removed after 120 seconds.
			UnityEngine.Object.Destroy (obj, 120f);
			this.network.Bomb(pos, obj.transform.rotation, bt.rigidbody.velocity);
		} else {
			this.sc.DropBomb(this.bombCamera, this.getRigidbody().velocity);
			// sc reloads only while bombs remain, so the last drop leaves nothing showing.
			if (numberOfBombs > 0) this.sc.Reload();
		}
		return numberOfBombs;
	}
	
	/// <summary>
	/// When connected, firing needs the plane airborne, moving faster than 0.5 and with ammo left,
	/// and each shot uses one round; offline it fires without counting. Returns the round count.
	/// </summary>
	public override int fireBullet() {
		if (SmartFoxManager.IsConnected()) {
			if (this.isAirplaneGrounded() || this.getSpeed() < 0.5f) {
				return numberOfFires;
			}
			if (numberOfFires <= 0) return numberOfFires;
			numberOfFires--;
		}
		
		// The shot starts 0.4 units ahead of targetToFollow, along its forward axis.
		Vector3 origin = this.targetToFollow.transform.TransformPoint(0, 0, 0.4f);
		Vector3 direction = this.targetToFollow.transform.TransformDirection (Vector3.forward);
		
		bullet.FireWithNetwork (origin, direction, -1025, this.distance, damage);
		this.rotor.FireBullet();
		
		return numberOfFires;
	}
	
	public void SetRigidbody(Rigidbody rigidbody) {
		this.rb = rigidbody;
	}
	
	private Rigidbody getRigidbody() {
		return this.rb == null ? this.rigidbody : this.rb;
	}
	
	public void SetTransform(Transform transform) {
		this.tr = transform;
	}
	
	private Transform getTransform() {
		return this.tr == null ? this.transform : this.tr;
	}
	
	/// <summary>
	/// DEGREE is the angle between the airflow and the wing plane: the distance of acos(cos) from
	/// pi/2. The coefficient climbs linearly to 1.2 at 0.2443 rad (about 14 degrees), stays at 1.2
	/// until 0.2793 rad, then falls as (2*0.2443 - DEGREE)*1.2/0.2443. For example, 0.1222 gives
	/// 0.6 and 0.3 gives about 0.93. Past 0.4887 rad it is negative and the method returns 0.
	/// </summary>
	private float calculateLift(float sqrMagnitude, float airdensity) {
		float cosangle = Vector3.Dot (this.airdirection, redirect(this.leftBottonWing.normal));
		float maxlift = 1.2f;
		float lift = 0.0f;
		float DEGREE = Mathf.Abs(Mathf.Acos(Mathf.Clamp(cosangle, -1f, 1f)) - 1.5707963705062866f);
		
		if (DEGREE < 0.24434609711170197f) {
			lift = DEGREE * maxlift / 0.24434609711170197f;
		} else if (DEGREE <= 0.2792526781558991f) {
			lift = maxlift;
		} else {
			lift = (DEGREE - (DEGREE-0.24434609711170197f) * 2) * maxlift / 0.24434609711170197f;
		}
		
		if (lift < 0) {
			return 0;
		}
		
		// Lift is the coefficient times air density, speed squared and the projected wing area;
		// that area carries the sign of cosangle.
		return lift * airdensity * sqrMagnitude * CalculateContactArea (cosangle, this.leftBottonWing.area);
	}
	
	/// <summary>
	/// Rotates the tail normal by the elevator angle about local right and turns the air resistance
	/// on it into a pitch angle for this step with atan(resistance/5). When the scaled resistance
	/// exceeds tan(angle)*5, it returns the airflow angle itself with the sign of the resistance,
	/// so one step never turns further than that angle.
	/// </summary>
	private float calculateTailLift(float sqrMagnitude, float airdensity) {
		
		float cosangle = Vector3.Dot (this.airdirection, redirect(Quaternion.AngleAxis(this.tailPitchRotation * Mathf.Rad2Deg, Vector3.right) * this.tailSpan.normal));
		
		float resistance = this.tailSpan.dragCoefficient * airdensity * sqrMagnitude * CalculateContactArea (cosangle, this.tailSpan.area) * 0.5f;
		
		float angle = Mathf.Acos(Mathf.Clamp(cosangle, -1f, 1f));
		float maxResistance = Mathf.Tan(angle) * 5f;
		
		// Resistance is divided by this constant and scaled by the step time before it becomes an
		// angle, so the pitch applied per step grows with the step length.
		resistance /= 5.09684f;
		resistance *= this.time;
		if (Mathf.Abs(resistance) > Mathf.Abs (maxResistance)) {
			if (resistance > 0) return angle;
			return -angle;
		}
		return Mathf.Atan(resistance / 5f);
	}
	
	/// <summary>
	/// Standard drag, 0.5 * Cd * density * v squared * area * cos. Below |cos| 0.017, when the
	/// surface is nearly edge-on to the flow, it is treated as 0. The sign follows the cosine, so
	/// the force points along or against the surface normal.
	/// </summary>
	private float GetAirResistance(AttachedObject o, float airdensity, float speedSquared) {
		
		float cosangle = Vector3.Dot(this.airdirection, redirect(o.normal));
		
		if (Mathf.Abs (cosangle) < 0.017f) {
			return 0;
		}
		return o.dragCoefficient * airdensity * speedSquared * o.area * cosangle * 0.5f;
		
	}
	
	/// <summary>
	/// Same formula for callers that already have the cosine and surface values.
	/// </summary>
	private float GetAirResistance(float cosangle, float area, float dragCoefficient, float airdensity, float speedSquared) {
		
		if (Mathf.Abs (cosangle) < 0.017f) {
			return 0;
		}
		return dragCoefficient * airdensity * speedSquared * area * cosangle * 0.5f;
		
	}
	
	/// <summary>
	/// Works like calculateTailLift but for the vertical tail rotated about local up, and both
	/// results are negated, so the value is a yaw change for this step.
	/// </summary>
	private float calculateTailRudder(float sqrMagnitude, float airdensity) {
		float cosangle = Vector3.Dot (this.airdirection, redirect(Quaternion.AngleAxis(tailRudderRotation * Mathf.Rad2Deg, Vector3.up) * this.tailLateralSpan.normal));
		float angle = Mathf.Acos(Mathf.Clamp(cosangle, -1f, 1f));
		float resistance = GetAirResistance(cosangle, this.tailLateralSpan.area, this.tailLateralSpan.dragCoefficient, airdensity, sqrMagnitude);
		
		resistance /= 5.09684f;
		resistance *= this.time;
		
		if (Mathf.Abs(resistance) > Mathf.Abs(Mathf.Tan(angle) * 5f)) {
			if (resistance > 0) {
				return -angle;
			}
			return angle;
		}
		resistance = Mathf.Atan(resistance / 5f);
		return -resistance;
	}
	
	/// <summary>
	/// Density falls linearly from 1.5 with the height above the surface below: 1500 gives 1.0, and
	/// at 4500 or more it is clamped to 0.
	/// </summary>
	private float CalculateAirDensity() {
		float dens = 1.5f;
		if (this.height > 0) {
			dens -= this.height / 3000;
			if (dens < 0) return 0;
		}
		return dens;
	}
	
	
	/// <summary>
	/// The network crash message and the flag drop happen only on the first call. Every call still
	/// zeroes hit points, stops the engine sound, plays the crash explosion and adds a random yaw
	/// torque.
	/// </summary>
	public override void ForceCrash() {
		if (!this.realCrash) {
			this.network.Crash();
			DropFlag();
		}
		this.hideMist();
		this.realCrash = true;
		this.crashed = true;
		this.hitNumber = 0;
		stopEngineSound();
		this.rotor.ExplodeCrash();
		this.getRigidbody().AddRelativeTorque(0, UnityEngine.Random.Range(-2f, 2f), 0);
		if (SmartFoxManager.Instance.vibrate) {
			InputManager.Instance.Vibrate();
		}
	}
	
	/// <summary>
	/// When bombWeights is set, carried bombs cut the top speed by 40 for two or more and by 30 for
	/// one. For example, maxspeed 150 with one bomb gives 120.
	/// </summary>
	public override float getMaxSpeed() {
		float reduce = 0;
		if (this.bombWeights && numberOfBombs > 0) {
			if (numberOfBombs > 1) {
				reduce = 40;
			} else {
				reduce = 30;
			}
		}
		return this.maxspeed - reduce;
	}
	
	public override void setMaxSpeed(float sp) {
		// The top speed is scaled by the rotor's maximum power.
		this.maxspeed = sp * rotor.GetMaxPower();
	}
	
	private void stopEngineSound() {
		// Cancels a pending fadeEngineIn, so the running loop cannot start after a crash.
		this.CancelInvoke ("fadeEngineIn");
		this.engineBeginning.Stop ();
		if (this.engineRunning.isPlaying) {
			this.engineRunning.Stop ();
		}
	}
	
	/// <summary>
	/// Ignored while already crashed or while immune. Otherwise it destroys the plane and applies
	/// an impulse explosion of force 20, radius 10 and upward modifier 2 from the bomb position.
	/// </summary>
	public override void gotBombed(Vector3 pos, string id) {
		if (this.crashed || this.sc.immuneToCrash) {
			return;
		}
		this.crashed = true;
		stopEngineSound ();
		this.hitNumber = 0;
		
		DropFlag();
		this.rotor.ExplodeCrash();
		this.network.Explode (id);
		
		this.getRigidbody().AddExplosionForce (20f, pos, 10f, 2f, ForceMode.Impulse);
		
	}
	
	/// <summary>
	/// Looked up lazily and cached; while no "Reporting" object exists, every access searches again
	/// and returns null.
	/// </summary>
	private RepairBar report;
	private RepairBar reporting {
		get {
			if (this.report == null) {
				GameObject o = GameObject.Find ("Reporting");
				if (o == null) {
					return null;
				}
				this.report = o.GetComponent<RepairBar>();
			}
			return this.report;
		}
	}
	
	/// <summary>
	/// True only when the plane is grounded over a friendly surface: "takeoff" for team 0 or
	/// "takeoffenemy" for team 1, either one in all-versus-all play, or, in carrier mode, a
	/// carrier-tagged object whose tag matches a friendly carrier.
	/// </summary>
	public override bool isAtFriendAirport() {
		if (this.isAirplaneGrounded () && this.currentlyObjectHit != null) {
			if (this.isAirplaneGrounded () && this.currentlyObjectHit != null) {
				if ((this.currentlyObjectHit.name == "takeoff" && 
				    (SmartFoxManager.allVsAll || SmartFoxManager.getAirplaneTeam() == 0)) || 
				    (this.currentlyObjectHit.name == "takeoffenemy" && 
				     (SmartFoxManager.allVsAll || SmartFoxManager.getAirplaneTeam() == 1))) {
					return true;
				}
			}
			if (SmartFoxManager.carrierBegins != -1) {
				if (this.currentlyObjectHit.CompareTag("carrierLeft") || 
				    this.currentlyObjectHit.CompareTag("carrierRight")) {
					for (int i = 0; i < this.network.carriers.Length; i++) {
						if (this.network.carriers[i].IsFriend() && this.currentlyObjectHit.CompareTag(this.network.carriers[i].tag)) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Ignored while crashed or immune, and when connected and rolling at 2 or less at a friendly
	/// airport. Damage lowers hitNumber, which is floored at 0; reaching 0 destroys the plane, and
	/// 1 or less starts smoke.
	/// </summary>
	public override void gotHit (float power, string id, string playerName, string where) {
		if (this.crashed || this.sc.immuneToCrash) {
			return;
		}
		if (SmartFoxManager.IsConnected() && this.isAtFriendAirport()) {
			if (this.getSpeed() <= 2) {
				return;
			}
		}
		// For example, hitNumber 3 hit with power 2.5 leaves 0.5, so the smoke branch runs; power
		// 4 gives 0 and a crash.
		this.hitNumber = Mathf.Max (0, this.hitNumber - power);
		if (this.hitNumber <= 0) {
			crashed = true;
			stopEngineSound();
			if (SmartFoxManager.IsConnected()) {
				DropFlag();
				this.rotor.ExplodeCrash();
			} else {
				// Offline, the crash plays the small explosion and keeps the flag.
				this.rotor.ExplodeSmall();
			}
			this.getRigidbody().AddRelativeTorque (0, UnityEngine.Random.Range(-45f, 45f), 0);
			network.Explode (id);
		} else if (this.hitNumber <= 1.0f) {
			this.rotor.BeginSmoke();
			this.network.BeginSmoke();
		}
		if (SmartFoxManager.Instance.vibrate) {
			InputManager.Instance.Vibrate();
		}
	}
	
	public override bool isAirplaneGrounded () {
		return grounded;
	}
	
	public override bool isRealCrash () {
		return realCrash;
	}
	
	/// <summary>
	/// A relative speed squared above 380 (about 19.5) crashes the plane, and above 5 units high a
	/// lower limit of 100 (speed 10) applies. Immunity and carrier-tagged objects both prevent the
	/// crash.
	/// </summary>
	public void OnCollisionEnter(Collision c) {
		float sq = c.relativeVelocity.sqrMagnitude;
		if (sq > 380 || (this.height > 5 && sq > 100)) {
			if (!this.sc.immuneToCrash && ! c.gameObject.tag.StartsWith("carrier")) {
				this.ForceCrash();
			}
		}
	}
	
	/// <summary>
	/// Online and not crashed, it always reports to the network. Hit points are restored, smoke
	/// stopped, the message shown and the achievement unlocked only when the plane was damaged.
	/// </summary>
	public override void RepairAirplane (String message) {
		if (SmartFoxManager.IsConnected()) {
			if (!this.crashed) {
				this.network.Reporting();
				if (this.hitNumber < SmartFoxManager.hitNumber) {
					this.hitNumber = SmartFoxManager.hitNumber;
					this.rotor.StopSmoke();
					this.network.StopSmoke();
					screen.RepairGunShots();
					this.warnings.setText (message, Color.white, 2);
					GameManager.Instance().unlockAchievement(Achievements.SAFELANDING, "Safe Landing", -1);
				}
			}
		}
	}
	
	public override void setReverse(bool reverse) {
		this.reverse = reverse;
	}
	
	/// <summary>
	/// Clears the crash state and restores hit points. If engine sound is enabled, it plays the
	/// start-up clip, and after four seconds fadeEngineIn swaps it for the running loop.
	/// </summary>
	public override void StartEngine() {
		this.crashed = false;
		this.realCrash = false;
		this.hideMist();
		this.brake = false;
		this.hitNumber = SmartFoxManager.hitNumber;
		this.rotor.StopExplode();
		this.engineBeginning.pitch = .5f;
		if (SmartFoxManager.Instance.listenEngine) {
			if (!this.engineBeginning.isPlaying) {
				this.engineRunning.Stop ();
				this.engineBeginning.Play ();
			}
		}
		this.Invoke("fadeEngineIn", 4);
	}
	
	/// <summary>
	/// Does nothing if the running loop is already playing, so repeated invokes don't restart it.
	/// </summary>
	private void fadeEngineIn() {
		if (SmartFoxManager.Instance.listenEngine) {
			if (!this.engineRunning.isPlaying) {
				this.engineRunning.Play();
				this.engineBeginning.Stop ();
			}
		}
	}
	
	/// <summary>
	/// After control is released, positions are sent at most once every movementRate seconds.
	/// </summary>
	private float nextMovement;
	private float movementRate = 0.2f;
	
	/// <summary>
	/// A controlled plane sends every frame through the no-argument overload. A released plane
	/// sends its transform and velocity explicitly, with the throttle applied.
	/// </summary>
	private void SendAirplanePosition() {
		if (!this.controlReleased) {
			this.network.SendAirplanePosition ();
		} else if (Time.time > this.nextMovement) {
			this.nextMovement = Time.time + this.movementRate;
			this.network.SendAirplanePosition(this.getTransform().position, 
			                                  this.getTransform().localPosition, 
			                                  this.getTransform().rotation, 
			                                  this.getRigidbody().velocity, 
			                                  0f);
		}
	}
	
	/// <summary>
	/// Casts every downward hit on mask 272 and keeps the nearest distance among terrain, runways,
	/// carriers and water as the height. Hits of any other kind are skipped, and if none of the
	/// hits is of a known kind the height becomes the start value of dist.
	/// </summary>
	private void Update () {
		this.SendAirplanePosition ();
		
		RaycastHit hit;
		RaycastHit[] hits = Physics.RaycastAll(this.getTransform().position, -Vector3.up, Mathf.Infinity, 272);
		bool displayRainFloor = false;
		
		// compute the height above floor
		if (hits.Length > 0) {
			float dist = 9000000f;
			// The surface below is chosen again each frame from the hits, in the order RaycastAll
			// returns them.
			this.currentlyObjectHit = null;
			for (int i = 0; i < hits.Length; i++) {
				GameObject obj = hits[i].collider.gameObject;
				string hitTag = obj.tag;
				if ("terrain" == hitTag) {
					float hitDistance = hits[i].distance;
					// When a closer terrain hit follows an earlier water pick, the pick is cleared
					// so the ground counts as the surface.
					if (this.currentlyObjectHit != null && hitDistance < dist && this.currentlyObjectHit.name == "water") { // don't set it to water
						this.currentlyObjectHit = null;
					} 
					dist = Mathf.Min(Mathf.Max(hitDistance, 0f), dist);
					if (!this.controlReleased) {
						// minimap & weather computation
						float mapwidth = 7433.2f; 
						// The world x and z offsets from a fixed point are scaled linearly into
						// map pixels: x maps to (2220.2 - x) * map.width / 7433.2 plus the map's
						// local x. The dot turns with the plane's heading.
						float mx = 2220.2f - this.getTransform().position.x;
						float mz = 848.9f - this.getTransform().position.z;
						this.dotPosition = this.dotInMap.localPosition;
						this.dotPosition.x = mx * this.map.width / mapwidth + this.map.transform.localPosition.x;
						this.dotPosition.y = mz * this.map.height / mapwidth + this.map.transform.localPosition.y;
						this.dotInMap.rotation = Quaternion.AngleAxis (-this.getTransform().eulerAngles.y + 180, Vector3.forward);
						this.dotInMap.localPosition = this.dotPosition;
						
						// The rain floor appears only in rain with good sky quality and within 20
						// units; once shown this frame, later terrain hits don't move it.
						if (!displayRainFloor && SmartFoxManager.weather == WeatherType.Rain &&
						    QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
							if (dist < 20f) {
								displayRainFloor = true;
								this.weatherFloor.gameObject.SetActive(true);
								this.weatherFloor.position = hits[i].point;
								this.weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits[i].normal);
							} else {
								this.weatherFloor.gameObject.SetActive(false);
							}
						}
					}
				} else if (obj.name == "takeoff" || obj.name == "takeoffenemy") {
					if (!this.controlReleased && 
					    SmartFoxManager.weather == WeatherType.Rain && 
					    QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
						displayRainFloor = true;
						this.weatherFloor.gameObject.SetActive(true);
						this.weatherFloor.position = hits[i].point;
						this.weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits[i].normal);
					}
					dist = Mathf.Min(Mathf.Max(hits[i].distance, 0f), dist);
					// A runway always becomes the surface below, whatever its distance compared
					// with other hits.
					this.currentlyObjectHit = obj;
				} else if (hitTag.StartsWith("carrier")) {
					dist = Mathf.Min(Mathf.Max(hits[i].distance, 0f), dist);
					if (!this.controlReleased && 
					    SmartFoxManager.weather == WeatherType.Rain && 
					    QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
						displayRainFloor = true;
						this.weatherFloor.gameObject.SetActive(true);
						this.weatherFloor.position = hits[i].point;
						this.weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits[i].normal);
					}
					this.currentlyObjectHit = obj;
				} else if (obj.name == "water") {
					float heigh = hits[i].distance;
					// Water counts only when it is closer than what was found so far, and becomes
					// the surface below only if nothing else has claimed it.
					if (heigh < dist) {
						dist = Mathf.Min(Mathf.Max(heigh, 0f), dist);
						if (!this.controlReleased && 
						    this.currentlyObjectHit == null && 
						    SmartFoxManager.weather == WeatherType.Rain && 
						    QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good) {
							displayRainFloor = true;
							this.weatherFloor.gameObject.SetActive(true);
							this.weatherFloor.position = hits[i].point;
							this.weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits[i].normal);
						}
						if (this.currentlyObjectHit == null) {
							this.currentlyObjectHit = obj;
						}
					}
				}
			}
			this.height = dist;
		} else if(Physics.Raycast(this.getTransform().position + Vector3.up * 1000f, 
		                          -Vector3.up, out hit, Mathf.Infinity, 256)) {
			// No downward hit means the plane is below the surface, so this cast starts 1000 units
			// higher on mask 256. A surface 3 units above the plane gives a distance of 997 and a
			// push of 3 * 1.1 = 3.3, which leaves the plane 0.3 above it.
			this.height = Mathf.Max(hit.distance, 0f);
			this.getRigidbody().position += Vector3.up * (1000f-this.height) * 1.1f;
		} else if (!this.controlReleased && !this.sc.immuneToCrash) {
			// With no surface found either way, a controlled plane that isn't immune crashes.
			this.height = 0.0f;
			this.currentlyObjectHit = null;
			this.ForceCrash();
		}
		
		if (this.controlReleased) {
			// Remote or released planes skip the local gauges, effects and resupply.
			return;
		}
		
		if (QualityManager.Instance.qualityLevel.detailedExplosions) {
			// Mist is shown only over water below 3 units, and only with detailed explosions
			// enabled.
			if (this.currentlyObjectHit != null && this.height < 3f && this.currentlyObjectHit.name == "water") {
				this.displayMist ();
			} else {
				this.hideMist ();
			}
		}
		
		// Speed times 3.6, which converts metres per second to kilometres per hour.
		this.ea = this.getRigidbody().velocity.magnitude * 3.6f;
		
		// compute the altimeter
		this.ComputeSpeedometer ();
		this.ComputeAltimeter();
		
		
		// At a friendly airport, a plane moving faster than 2 with spent ammo gets a single brake
		// warning. Once stopped, an online plane that is damaged or not fully armed starts the
		// repair bar, and a full one reloads; an offline plane reloads at once.
		if (this.isAtFriendAirport ()) {
			
			// reload
			if (this.getSpeed() > 2f) {
				// plane is speeding say to stop
				if (this.numberOfBombs < this.initNumberOfBombs || this.numberOfFires < this.initNumberOfFires) {
					if (!this.displayed) {
						this.displayed = true;
						this.warnings.setText (LanguageScript.Instance.getLanguage("HitTheBrakes"), Color.red, 2);
					}
					if (SmartFoxManager.IsConnected()) {
						if (this.reporting != null && this.reporting.reporting) {
							this.reporting.StopReporting();
						}
					}
				}
			} else {
				this.displayed = false;
				if (SmartFoxManager.IsConnected()) {
					if (!crashed) {
						if (this.hitNumber < SmartFoxManager.hitNumber || 
						    this.numberOfBombs != this.initNumberOfBombs || 
						    this.numberOfFires != this.initNumberOfFires) {
							if (this.reporting != null) {
								this.reporting.DoReporting();
							}
						} else {
							this.Reload();
						}
					} else {
						if (this.reporting != null && this.reporting.reporting) {
							this.reporting.StopReporting();
						}
					}
				} else {
					this.Reload();
				}
			}
		} else if (SmartFoxManager.IsConnected()) {
			if (this.reporting != null && this.reporting.reporting) {
				this.reporting.StopReporting();
			}
		}
	}
	
	/// <summary>
	/// Only a flag; displayMist won't set it while crashed, and both methods return early when the
	/// flag already matches.
	/// </summary>
	private bool mistDisplayed;
	
	public void displayMist() {
		if (this.mistDisplayed || this.crashed) {
			return;
		}
		this.mistDisplayed = true;
	}
	
	public void hideMist() {
		if (this.mistDisplayed == false) {
			return;
		}
		this.mistDisplayed = false;
	}
	
	/// <summary>
	/// Restores both counts; sc reloads only if the plane carries bombs.
	/// </summary>
	public override void Reload() {
		this.numberOfBombs = this.initNumberOfBombs;
		this.numberOfFires = this.initNumberOfFires;
		if (this.numberOfBombs > 0) this.sc.Reload();
	}
	
	private ParticleSystem mist1;
	private ParticleSystem mist2;
	private float nextAudio;
	
	private void ComputeSpeedometer() {
		// One full turn of the dial per 260 km/h, so 130 points the needle at 180 degrees.
		this.speedText.transform.rotation = Quaternion.AngleAxis (-this.ea * 360 / 260, Vector3.forward);
	}
	
	private void ComputeAltimeter () {
		// The large hand turns once per 1000 units and the small one once per 10000; 2500 gives
		// 900 degrees (showing as 180) and 90 degrees.
		this.heightText.transform.rotation = Quaternion.AngleAxis (-this.height * 360 / 1000, Vector3.forward);
		this.altimeterSmall.transform.rotation = Quaternion.AngleAxis (-this.height * 360 / 10000, Vector3.forward);
	}
	
	
	/// <summary>
	/// Step time, ground contact and airflow direction are refreshed before doPhysics, because the
	/// lift and tail methods read them.
	/// </summary>
	private void FixedUpdate() {
		this.time = Time.deltaTime;
		this.grounded = this.isGrounded();
		this.airdirection = this.getRigidbody().velocity.normalized * -1;
		this.doPhysics();
		this.rotor.SetRotorSpeed (this.rotor.rotor);
		// Engine pitch is updated at most every 0.35 real seconds, as 0.5 + rotor/45 clamped to
		// 0.5 to 2; a rotor value of 45 gives 1.5.
		if (Time.realtimeSinceStartup > nextAudio && SmartFoxManager.Instance.listenEngine && engineRunning.isPlaying) {
			nextAudio = Time.realtimeSinceStartup + 0.35f;
			engineRunning.pitch = Mathf.Clamp(0.5f + this.rotor.rotor / 45f, 0.5f, 2f);
		}
	}
	
	/// <summary>
	/// True if any remaining wheel collider touches ground; after release it always reports false.
	/// </summary>
	private bool isGrounded() {
		if (this.controlReleased) {
			return false;
		}
		for (int i = 0; i < this.wheels.Length; i++) {
			if (this.wheels[i].col != null) {
				if (this.wheels[i].col.isGrounded) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Turns a local-space normal into world space with the rigidbody rotation, so it can be
	/// compared with the world-space airdirection.
	/// </summary>
	private Vector3 redirect(Vector3 vec) {
		return (this.getRigidbody().rotation * vec).normalized;
	}
	
	/// <summary>
	/// The wings are 3 by 6 surfaces tilted about local right by the rotor's wing angle and keep a
	/// drag coefficient of 0. The tail surfaces are 1 by 1, and the body spans are 4 by 4 with the
	/// front drag lower than the others.
	/// </summary>
	private void CalculateObjectsProperties() {
		this.leftBottonWing = new AttachedObject(3f, 6f, new Vector3(0, 1f, 0));
		this.rightBottonWing = new AttachedObject(3f, 6f, new Vector3(0, 1f, 0));
		Quaternion quat = Quaternion.AngleAxis(this.rotor.GetWingAngle(), Vector3.right);
		this.leftBottonWing.normal = quat * leftBottonWing.normal;
		this.rightBottonWing.normal = quat * rightBottonWing.normal;
		
		this.tailSpan = new AttachedObject (1f, 1f, new Vector3(0f, 1f, 0f));
		this.tailSpan.dragCoefficient = 0.2f;
		this.tailLateralSpan = new AttachedObject (1f, 1f, new Vector3(1f, 0f, 0f));
		this.tailLateralSpan.dragCoefficient = 0.2f;
		this.bottomSpan = new AttachedObject (4f, 4f, new Vector3(0f, 1f, 0f));
		this.bottomSpan.dragCoefficient = 0.2f;
		this.frontSpan = new AttachedObject (4f, 4f, new Vector3(0f, 0f, 1f));
		this.frontSpan.dragCoefficient = 0.05f;
		this.lateralSpan = new AttachedObject (4f, 4f, new Vector3(1f, 0f, 0f));
		this.lateralSpan.dragCoefficient = 0.2f;
	}
	
	/// <summary>
	/// Projected area, area times cosine, forced to 0 when the surface is nearly edge-on to the
	/// flow.
	/// </summary>
	private float CalculateContactArea(float cosangle, float area) {
		if (Mathf.Abs(cosangle) < 0.017f) {
			return 0;
		}
		return area * cosangle;
	}
	
	/// <summary>
	/// Converts input into control angles, sets the wheels near the ground, moves the rotor toward
	/// its target speed, then applies the summed local acceleration and the combined rotation to
	/// the rigidbody.
	/// </summary>
	private void doPhysics() {
		Vector3 groundVelocity = this.getRigidbody().velocity;
		float groundSpeedSquared = groundVelocity.sqrMagnitude;
		
		// With these reset first, a crashed or released plane gets neutral controls.
		this.tailRudderRotation = 0f;
		this.tailPitchRotation = 0f;
		this.m_fRollVelocity = 0f;
		float turnAngle = 0f;
		
		if (!this.crashed && !this.controlReleased) {
			PropellerManager propeller = (PropellerManager) this.rotor;
			if (!SmartFoxManager.Instance.displayScreenJoystick) { // using joypad or keyboard
				Vector3 axis = InputManager.Instance.getAxis();
				
				// rudder
				if (this.grounded) {
					// On the ground, steering uses the wheels at speed squared below 100. At full
					// standstill, 0, and above that limit, it uses the rudder at up to 20 degrees.
					if (groundSpeedSquared < 100 && groundSpeedSquared > 0) { // 10m/sec
						turnAngle = -axis.x; // [-1, 1]
					} else {
						this.tailRudderRotation = -axis.x * 20f * Mathf.Deg2Rad;
					}
				} else {
					// In the air, the side axis rolls the plane by up to 3 degrees per step, times
					// sensitivity and the rotor's maneuver factor.
					this.m_fRollVelocity = -axis.x * 3f * SmartFoxManager.Instance.RealSensitivity * rotor.GetManeuver() * Mathf.Deg2Rad;
				}
				// The vertical axis sets the elevator, up to 10 degrees times sensitivity and
				// maneuver.
				this.tailPitchRotation = -axis.y * 10f * SmartFoxManager.Instance.RealSensitivity * rotor.GetManeuver() * Mathf.Deg2Rad;
				
				propeller.SetAeron(axis.x);
				propeller.SetElevator(axis.y);
				
			} else { // using the touchpad
				if (this.grounded) {
					if (groundSpeedSquared < 100 && groundSpeedSquared > 0) { // 10m/sec
						turnAngle = -leftJoystick.position.x; // [-1, 1]
					} else {
						
						this.tailRudderRotation = -leftJoystick.position.x * 60 * 
							InputManager.Instance.getSensitivity() * 
							SmartFoxManager.Instance.RealSensitivity * Mathf.Deg2Rad;
					}
				} else {
					this.m_fRollVelocity = -leftJoystick.position.x * 
						InputManager.Instance.getSensitivity() * 
						SmartFoxManager.Instance.RealSensitivity * 6f * 1.5f * rotor.GetManeuver() * Mathf.Deg2Rad;				
				}
				// On touch, the elevator reaches 28 degrees times both sensitivities and maneuver,
				// and switchYCoordinate inverts it.
				this.tailPitchRotation = -leftJoystick.position.y * 8f * 3.5f * 
					InputManager.Instance.getSensitivity() * 
					SmartFoxManager.Instance.RealSensitivity * rotor.GetManeuver() * Mathf.Deg2Rad * 
					(SmartFoxManager.Instance.switchYCoordinate ? -1f : 1f);
				
				propeller.SetAeron(leftJoystick.position.x);
				propeller.SetElevator(leftJoystick.position.y);
			}
		}
		
		if (!this.controlReleased) {
			// Wheel brakes and steering are written only below 5 units; higher up, the colliders
			// keep their last values.
			if (this.height < 5f) {
				for (int i = 0; i < this.wheels.Length; i++) {
					WheelCollider col = this.wheels[i].col;
					col.brakeTorque = this.brake ? this.brakeTorque : 0f;
					col.steerAngle = turnAngle * this.wheels[i].maxSteer;
				}
				this.wheelsenabled = true;
			} else if (this.wheelsenabled == true) {
				this.wheelsenabled = false;
			}
		}
			
		// The rotor accelerates toward getMaxSpeed at this rate and idles at no less than 0.5.
		// When crashed or released it spins down with the brake on, and it stops at 0 after a real
		// crash, on release or once below 0.5.
		float acceleration = 11.88888f;
		
		if (this.crashed == false && !this.controlReleased) {
			
			if (this.rotor.rotor > this.getMaxSpeed()) {
				this.rotor.acceleration = -acceleration;
			} else if (this.rotor.rotor < this.getMaxSpeed()) {
				this.rotor.acceleration = acceleration;
			} else {
				this.rotor.acceleration = 0;
			}
			
			if (this.rotor.rotor < 0.5f) {
				this.rotor.acceleration = 0f;
				this.rotor.rotor = 0.5f;
			}
		} else {
			this.rotor.acceleration = -acceleration;
			this.brake = true;
			if (this.realCrash || this.rotor.rotor < 0.5f || this.controlReleased) {
				this.rotor.acceleration = 0f;
				this.rotor.rotor = 0.0f;
			}
		}
		
		float airdensity = this.CalculateAirDensity();
		
		// At zero speed airdirection is zero, so lift and all rotation are set to 0 instead of
		// being calculated.
		if (groundSpeedSquared == 0) {
			this.liftVector.y = 0f;
			this.m_fPitchVelocity = 0f;
			this.ya = 0f;
		} else {
			this.liftVector.y = this.calculateLift(groundSpeedSquared, airdensity);
			this.m_fPitchVelocity = this.calculateTailLift(groundSpeedSquared, airdensity);
			this.ya = this.calculateTailRudder(groundSpeedSquared, airdensity);
		}
		
		this.dragVector.z = this.GetAirResistance (this.frontSpan, airdensity, groundSpeedSquared);
		this.dragVector.x = this.GetAirResistance (this.lateralSpan, airdensity, groundSpeedSquared);
		this.dragVector.y = this.GetAirResistance (this.bottomSpan, airdensity, groundSpeedSquared);
		// Thrust acts along local forward and is negated in reverse.
		this.trustVector.z = this.reverse ? -this.rotor.GetTrust(airdensity, groundSpeedSquared) : 
			this.rotor.GetTrust(airdensity, groundSpeedSquared);
		
		// The rotor value is integrated after thrust is read, so thrust uses the value from before
		// this step.
		this.rotor.rotor = this.rotor.rotor + this.rotor.acceleration * this.time;
		
		// Dividing by about 50.97 turns the force sum into an acceleration; a lift of 509.7 adds
		// 10 units/s² upward in local space. Gravity comes separately from the rigidbody.
		this.accelerationVector = (this.trustVector + this.liftVector + dragVector) / (weight/9.81f);
		
		this.getRigidbody().AddRelativeForce(this.accelerationVector, ForceMode.Acceleration);
		// The angles are in radians and converted to degrees, then applied in local space on top
		// of the current rotation.
		this.getRigidbody().rotation *= (Quaternion.Euler(this.m_fPitchVelocity * Mathf.Rad2Deg, this.ya * Mathf.Rad2Deg, this.m_fRollVelocity * Mathf.Rad2Deg));
	}
	
	private void Awake () {
		useGUILayout = false;
	}
	
	/// <summary>
	/// Firing needs the plane airborne with rounds left; this check doesn't look at the connection.
	/// </summary>
	public override bool isFireAllowed()  { 
		return !this.isAirplaneGrounded () && numberOfFires > 0;
	}
	
	/// <summary>
	/// Must run before the first Update or FixedUpdate, since both use the rotor and wheels set
	/// here. It looks up the managers by object name and casts the results.
	/// </summary>
	public override void InitializeCharacter () {
		SmartFoxManager.Log ("initializing airplane character");
		this.gameManager = (GameManager) GameObject.Find("GameManager").GetComponent (typeof (GameManager));
		this.screen = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
		this.sc = (ShowHideAirplane) GameObject.Find ("planeHolder").GetComponent (typeof (ShowHideAirplane));
		this.warnings = ((MissionManager) GameObject.Find ("MissionManager").GetComponent (typeof (MissionManager))).warnings;
		this.bullet = (Weapon) GameObject.Find ("gun").GetComponent (typeof (Weapon));
		this.initNumberOfFires = this.sc.propeller.GunShoot();
		this.numberOfFires = this.sc.propeller.GunShoot();
		// When zepBegins is not -1 the plane carries no bombs; otherwise it gets the propeller's
		// maximum.
		if (SmartFoxManager.zepBegins == -1) {
			this.initNumberOfBombs = ((PropellerManager) this.sc.propeller).GetMaxBomb();
			this.numberOfBombs = ((PropellerManager) this.sc.propeller).GetMaxBomb();
		} else {
			this.initNumberOfBombs = 0;
			this.numberOfBombs = 0;
		}
		this.bullet.layermark = -1025;
		this.hitNumber = SmartFoxManager.hitNumber;
		this.rotor = this.sc.propeller;
		this.wheelFR = this.rotor.wheelFRp;
		this.wheelBR = this.rotor.wheelBRp;
		this.wheelFL = this.rotor.wheelFLp;
		this.wheelBL = this.rotor.wheelBLp;
		
		this.liftVector = Vector3.zero;
		this.trustVector = Vector3.zero;
		this.dragVector = Vector3.zero;
		
		this.CalculateObjectsProperties();
		
		wheels = new WheelData[4];
		
		bool frontmotor = this.wheelDrive == JWheelDrive.All || this.wheelDrive == JWheelDrive.Front;
		bool backmotor = this.wheelDrive == JWheelDrive.All || this.wheelDrive == JWheelDrive.Back;
		
		// The front wheels get a steer limit of 0, so only the rear pair steers.
		this.wheels[0] = SetWheelParams (this.wheelFR, 0, frontmotor);
		this.wheels[1] = SetWheelParams (this.wheelFL, 0, frontmotor);
		this.wheels[2] = SetWheelParams (this.wheelBR, this.maxSteerAngle, backmotor);
		this.wheels[3] = SetWheelParams (this.wheelBL, this.maxSteerAngle, backmotor);
		
		// The same suspension and friction settings go to all four colliders; each struct is
		// copied, changed and assigned back.
		for (int i = 0; i < this.wheels.Length; i++) {
			WheelCollider col = this.wheels [i].col;
			col.suspensionDistance = this.suspensionDistance;
			JointSpring js = col.suspensionSpring;
			js.spring = this.springs;
			js.damper = this.dampers;
			col.suspensionSpring = js;
			col.radius = this.wheelRadius;
			col.mass = this.wheelWeight;
			WheelFrictionCurve fc = col.forwardFriction;
			fc.asymptoteValue = 5000f;
			fc.extremumSlip = 2f;
			fc.asymptoteSlip = 20f;
			fc.stiffness = this.fwdStiffness;
			col.forwardFriction = fc;
			fc = col.sidewaysFriction;
			fc.asymptoteValue = 7500f;
			fc.asymptoteSlip = 2f;
			fc.stiffness = this.swyStiffness;
			col.sidewaysFriction = fc;
		}
		
		this.getRigidbody().centerOfMass = this.shiftCentre;
		this.getRigidbody().mass = 10f;
		this.getRigidbody().freezeRotation = false;
		// Rigidbody drag is 0 because doPhysics computes its own air resistance.
		this.getRigidbody().drag = 0f;
		this.getRigidbody().angularDrag = 0.5f;
		this.getRigidbody().isKinematic = false;
		this.getRigidbody().useGravity = true;
	}
	
	/// <summary>
	/// Destroys only this component, not its GameObject.
	/// </summary>
	private void DestroyMyself() {
		GameObject.DestroyImmediate(this);
	}
	
	/// <summary>
	/// Marks control released, destroys the wheel colliders and schedules the component's removal
	/// in 5 seconds. isGrounded and doPhysics check the flag, so they no longer touch the destroyed
	/// colliders.
	/// </summary>
	public override void ReleaseControl() {
		this.controlReleased = true;
		this.wheelsenabled = false;
		for (int i = 0; i < this.wheels.Length; i++) {
			this.wheels[i].Destroy ();
		}
		this.Invoke ("DestroyMyself", 5f);
	}
}
