/*
 * Drives a four-wheeled tank player on Unity physics. InitializeCharacter must run first: it takes
 * the turret, cannon, wheel transforms and weapon from the tank engine object, builds one
 * WheelCollider per wheel and tunes the rigidbody. On each physics step, FixedUpdate reads input
 * to aim the turret and cannon, sets the speed target, applies motor and brake torque, turns the
 * hull and adds anti-roll force. Each frame, Update raycasts downward to track the surface below,
 * place the map dot and rain effect, and send the turret pose to the network. Damage, bombing and
 * forced crashes share the crashed, realCrash and brake flags, which StartEngine clears again.
 */
using UnityEngine;
using System;

/// <summary>
/// Chooses which axle is marked as driven; InitializeCharacter turns it into the motor flag of each
/// WheelData, and All marks both axles.
/// </summary>
public enum JWheelDrive
{
	Front,   // front-wheel drives
	Back,    // rear-wheel drives
	All      // all wheels drive
}

public class MovingCharacterTank : MovingCharacter {
    private Transform canon;
    private Transform torret;
    private GameManager gameManager;
	

    public AudioSource engineBeginning;
    public AudioSource engineRunning;
    private bool grounded = false;
    private bool reverse = false;
    private bool displayed = false;
    private float time;
    private float tailPitchRotation;
    private float tailRudderRotation;
    private float m_fPitchVelocity = 0;
    private float m_fRollVelocity = 0;
    private float ya;

    public Transform wheelFR;
    public Transform wheelFL;
    public Transform wheelBR;
    public Transform wheelBL;	

	/// <summary>
	/// Bookkeeping for one wheel: the visible wheel transform plus the generated child GameObject
	/// carrying its WheelCollider. Destroy removes both generated objects immediately and drops the
	/// transform reference, leaving the visible wheel in the scene.
	/// </summary>
	class WheelData
	{
		public Transform transform;
		public GameObject go;
		public WheelCollider col;
		public Vector3 startPos;
		public float rotation;
		public float maxSteer;
		public bool motor;

		public WheelData()
		{
		}
		public void Destroy()
		{
			DestroyImmediate( col );
			DestroyImmediate( go );
			transform = null;
		}
	}
	
	/// <summary>
	/// Filled by InitializeCharacter in a fixed order: 0 front-right, 1 front-left, 2 back-right, 3
	/// back-left. FixedUpdate reads index 0 for rpm and indices 2 and 3 for anti-roll, so this
	/// order must be kept.
	/// </summary>
	WheelData[] wheels;
	
	
	// ##### USER SETTINGS #####	

	
	private float initHitNumber = 40;

	float weight = 2000;
	// everything is calculated using these vars:
	public float suspensionDistance = 0.1f;
	public float springs = 100;
	public float dampers = 1;
	private float wheelRadius = 0.75f;
	public float brakeTorque = 1000; // 100% balanced brakes
	public float wheelWeight = 3;

	// moving the center of mass tweaks
	Vector3 shiftCentre = new Vector3( 0.0f , -30f , 0.0f );

	// max angle Y that the wheel can steer
	public float maxSteerAngle = 20;
	
	// wheel drive
	public JWheelDrive wheelDrive = JWheelDrive.All;

	// wheel friction curves
	public float fwdStiffness = 15;
	public float swyStiffness = 5;
    private Vector3 liftVector;
    private Vector3 trustVector;
    private Vector3 dragVector;
    private Vector3 accelerationVector;
    private Vector3 airdirection;

    private bool crashed = false;
    private bool realCrash = false;
    private Rigidbody rb;
	private Transform tr;
    private ReloadBar reload;

    bool smoking = false;

    private float nextMovement;
    private float rotationY;
    private float rotationX;

    //airplane values

    private float movementRate = .2f;
    private Quaternion originalRotation = Quaternion.identity;
    private Vector3 originalCanonEuler = Vector3.zero;
	
	/// <summary>
	/// Throws when a wheel transform is missing, so InitializeCharacter stops instead of building a
	/// partial wheel set. The collider sits on a new child of the tank placed at the wheel's world
	/// pose, on the "myself" layer and tag; startPos records its local position after parenting.
	/// </summary>
	private WheelData SetWheelParams( Transform wheel, float maxSteer, bool motor )
	{
		if( wheel == null )
			throw(new Exception("wheel not connected to script!"));
		
		WheelData wheelData = new WheelData();

        GameObject go = new GameObject("WheelCollider");
        go.transform.parent = getTransform();
        go.layer = LayerMask.NameToLayer("myself");
        go.tag = "myself";
        go.transform.position = wheel.position;
        go.transform.rotation = wheel.rotation;

        WheelCollider col = (WheelCollider)go.AddComponent(typeof(WheelCollider));
        col.motorTorque = 0;
		
		wheelData.transform	  = wheel;
		wheelData.go 		  = go;
		wheelData.col		  = col;
		wheelData.startPos	  = go.transform.localPosition;
		wheelData.maxSteer	  = maxSteer;
		wheelData.motor		  = motor;
		
		return wheelData;
	}

    /// <summary>
    /// Tanks carry no bombs, so this always reports zero remaining.
    /// </summary>
    public override int dropBomb()
    {
        return 0;
    }


	/// <summary>
	/// Returns zero without firing while crashed or reloading. When connected, each shot spends one
	/// of numberOfFires and nothing fires at zero; offline the count is not reduced. The shot
	/// starts three units ahead of the cannon along its forward axis, and rotor must be a
	/// TankEngineManager because distance, damage and reload time come from it. Returns the
	/// remaining count.
	/// </summary>
	public override int fireBullet() {
        if (crashed || (reloading != null && reloading.reloading))
            return 0;

            if (SmartFoxManager.IsConnected())
            {
                if (numberOfFires == 0) return numberOfFires;
                    numberOfFires--;
            }




            Vector3 firePosition = canon.TransformPoint(0, 0, 3);
        	Vector3 direction = canon.TransformDirection(Vector3.forward);
        	
        
        
    	    
        	bullet.FireWithNetwork(firePosition, direction, -1025, ((TankEngineManager)rotor).GetDistance(), ((TankEngineManager)rotor).GetDamage());
        rotor.FireBullet();
        
            
        	if (reloading != null) reloading.BegingReloading(((TankEngineManager)rotor).GetReload());





        return numberOfFires;
    } 

	public void SetRigidbody(Rigidbody rigidbody)
	{
		rb = rigidbody;
	}
	
	/// <summary>
	/// Falls back to the component's own rigidbody until SetRigidbody supplies another.
	/// getTransform follows the same rule, so every physics and transform access in this class can
	/// be pointed at another object.
	/// </summary>
	private Rigidbody getRigidbody()
	{
		return rb == null ? rigidbody : rb;
	}
	
	public void SetTransform(Transform transform)
	{
		tr = transform;
	}
	
	private Transform getTransform()
	{
		return tr == null ? transform : tr;
	}
		
	/// <summary>
	/// The network crash message and the flag drop happen only on the first call. Later calls still
	/// reset health, brakes and engine sound, and replay the crash effect.
	/// </summary>
	public override void ForceCrash()
	{
		if (!realCrash) 
        {
			network.Crash();
			DropFlag();
		}
		realCrash = true;
        crashed = true;
        brake = true;
        hitNumber = 0;

        stopEngineSound();

        rotor.ExplodeCrash();
	}
	
	public override float getMaxSpeed() {
		return maxspeed;
	}

    /// <summary>
    /// Cancelling the pending fadeEngineIn matters: if the tank dies within four seconds of
    /// StartEngine, the running loop would otherwise start after the crash.
    /// </summary>
    private void stopEngineSound()
    {
        CancelInvoke("fadeEngineIn");
        if (engineRunning.isPlaying)
        {
            engineRunning.Stop();
        }
    }

    /// <summary>
    /// Ignored once crashed, so a tank reports at most one explosion per life. Unlike ForceCrash it
    /// leaves realCrash false, so doPhysics winds the rotor down gradually; the impulse pushes the
    /// body away from the blast point.
    /// </summary>
    public override void gotBombed(Vector3 pos, string id) 
    {
        if (crashed)
    		   return;    
			
    	crashed = true;
        brake = true;

        stopEngineSound();
        
        hitNumber = 0;

        DropFlag();

        rotor.ExplodeCrash();

        network.TankExplode(id);

        getRigidbody().AddExplosionForce(20, pos, 10, 2, ForceMode.Impulse);
    }		
	
	/// <summary>
	/// Finds the ReloadBar on the "Reporting" object on first use and caches it. While that object
	/// is absent, it returns null and searches again on every access. fireBullet treats null as not
	/// reloading, but isFireAllowed treats it as fire not allowed.
	/// </summary>
	private ReloadBar reloading
	{
		get {
			if (reload == null) {
				GameObject go = GameObject.Find("Reporting");
				if (go != null) {
					reload = go.GetComponent<ReloadBar>();
				}
			}
			return reload;
		}

	}

    bool displayChoice = false;
	/// <summary>
	/// Health never drops below zero. Example: with 40 health, a hit of 25 leaves 15, which is at
	/// most 20, so smoke starts once both locally and over the network; a further hit of 15 reaches
	/// 0 and explodes the tank. Vibration runs for every accepted hit when it is enabled.
	/// </summary>
	public override void gotHit(float power, string id, string playerName, string where) 
	{       
        if (crashed)
    		return;

        hitNumber = Mathf.Max(0, hitNumber - power);      

        if (hitNumber <= 0)
        {
            crashed = true;
            brake = true;

            DropFlag();

            stopEngineSound();
                
            rotor.ExplodeCrash();

            network.TankExplode(id);
        } else if (!smoking && hitNumber <= initHitNumber/2)
        {
            smoking = true;
            rotor.BeginSmoke();
            network.BeginSmoke();
        }

        if (SmartFoxManager.Instance.vibrate)
        {
            InputManager.Instance.Vibrate();
        }
    }

    public override bool isAirplaneGrounded()
    {
        return grounded;
    }

    public override bool isRealCrash()
    {
        return realCrash;
    }

    public override void RepairAirplane(string message)
    {        
        
    }

    public override void setReverse(bool reverse)
    {
        this.reverse = reverse;
    }

    /// <summary>
    /// Restores full health and clears every crash flag. It then plays the start sound at half
    /// pitch and schedules the running loop four seconds later; stopEngineSound cancels that
    /// schedule.
    /// </summary>
    public override void StartEngine()
    {
        crashed = false;
        realCrash = false;
        brake = false;
        hitNumber = initHitNumber;

        rotor.StopExplode();
        
        engineBeginning.pitch = 0.5f;
        
        if (SmartFoxManager.Instance.listenEngine && !engineBeginning.isPlaying)
        {
            engineBeginning.Play();
            
        }
        Invoke("fadeEngineIn", 4);
        
    }

    private void fadeEngineIn()
    {
        if (SmartFoxManager.Instance.listenEngine && !engineRunning.isPlaying)
        {            
            engineRunning.Play();
        }
    }

    /// <summary>
    /// Sends the turret's local yaw and pitch in degrees together with the speed value ea. Update
    /// calls it every frame, before the released-control check.
    /// </summary>
    private void SendTankPosition()
    {
        Vector3 srot = torret.localRotation.eulerAngles;
        network.SendTankPosition(srot.y, srot.x, ea);
    }



    /// <summary>
    /// Runs every frame: first the network update, then ground probing, and only while control is
    /// held the speed reading and the airport stop check.
    /// </summary>
    void Update()
    {  
		SendTankPosition();
		
		//raycast to see if the plane os bellow a runway, a carrier or map
    	RaycastHit[] hits = Physics.RaycastAll(getTransform().position, -Vector3.up, float.PositiveInfinity, 272); // 256 + 16
        // Lets only the first qualifying terrain hit place the rain effect; runway, carrier and
        // water hits also set it.
        bool rainGroundDrawn = false;
        if (hits.Length > 0)
        {                  
            // RaycastAll returns hits in no particular order, so the nearest distance is tracked
            // by comparison. The large start value means any real hit replaces it.
            float nearestTerrainCollisionDistance = 9000000f;

            // Rebuilt from scratch each frame. Runway and carrier hits overwrite it, water claims
            // it only when nothing else has, and a terrain hit closer than the nearest recorded
            // one releases a water claim.
            currentlyObjectHit = null;
            for (int i = 0; i < hits.Length; i++)
            {
            	GameObject go = hits[i].collider.gameObject;
                string goTag = go.tag;
            	if (go.CompareTag("terrain"))
                {  
                    
                    //If hit was not water - it is visible, else depends.
                    float distance = hits[i].distance;
                    if (currentlyObjectHit != null && distance < nearestTerrainCollisionDistance && currentlyObjectHit.name=="water") {
                        currentlyObjectHit = null;
                    }
                    nearestTerrainCollisionDistance = Mathf.Min(Mathf.Max(distance, 0.0f), nearestTerrainCollisionDistance);


                    if (!controlReleased)
                    {                        
                        //red dot at the map code starts
                        float mapSize = 7433.2f;
                        float dotx = 2220.2f - getTransform().position.x;
                        float doty = 848.9f - getTransform().position.z;
                        dotPosition = dotInMap.localPosition;
                        // The map dot is the tank's offset from the fixed point in dotx and doty,
                        // scaled by map width or height over mapSize and shifted by the map's own
                        // local position. Its rotation follows the hull heading, turned by 180
                        // degrees.
                        dotPosition.x = ((dotx * map.width) / mapSize) + map.transform.localPosition.x;
                        dotPosition.y = ((doty * map.height) / mapSize) + map.transform.localPosition.y;
                        dotInMap.rotation = Quaternion.AngleAxis(-getTransform().eulerAngles.y + 180, Vector3.forward);
                        dotInMap.localPosition = dotPosition;
                        //red dot at the map code ends

                        //raindrops at the ground code starts
                        if (!rainGroundDrawn && SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good)
                        {                                                        
                            // The rain effect on the ground is shown only while height is under 20
                            // and is hidden otherwise.
                            if (height < 20)
                            {
                                rainGroundDrawn = true;
                                weatherFloor.gameObject.SetActive(true);
                                weatherFloor.position = hits[i].point;
                                weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);                                
                            } else
                                weatherFloor.gameObject.SetActive(false);                                                                              
                        }
                        //raindrops at the ground code ends
                        
                    }
                }
                else if (go.name == "takeoff" || go.name == "takeoffenemy")
    			{ 
            		// raindrops at the runway, code starts
                    if (!controlReleased && SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good)
                    {                                                
                        // Runway hits show the rain effect regardless of height or earlier hits,
                        // and always become currentlyObjectHit.
                        rainGroundDrawn = true;
                        weatherFloor.gameObject.SetActive(true);
                        weatherFloor.position = hits[i].point;
                        weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);                                               
                    }
    				currentlyObjectHit = go;
					// raindrops at the runway, code ends
    			}
            	else if (goTag.StartsWith("carrier"))
                {
                    // Carrier hits count toward the nearest distance like terrain does, and take
                    // over currentlyObjectHit.
                    nearestTerrainCollisionDistance = Mathf.Min(Mathf.Max(hits[i].distance, 0.0f), nearestTerrainCollisionDistance);                       

                    if (!controlReleased && SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good)
                    {                                                
                        rainGroundDrawn = true;
                        weatherFloor.gameObject.SetActive(true);
                        weatherFloor.position = hits[i].point;
                        weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);                                               
                    }
                    currentlyObjectHit = go;
                }
           		else if (go.name == "water")
                {   
            		float distance = hits[i].distance;
            		
                    // Water farther away than the nearest recorded hit is ignored. Closer water
                    // shows rain and becomes currentlyObjectHit only when no other object has been
                    // claimed.
                    if (distance < nearestTerrainCollisionDistance)
                    {
                        nearestTerrainCollisionDistance = Mathf.Min(Mathf.Max(distance, 0.0f), nearestTerrainCollisionDistance);
                        if (!controlReleased) {
                            // raindrops at the water, code starts
                            if (currentlyObjectHit == null && SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good)
                            {
                                rainGroundDrawn = true;
                                weatherFloor.gameObject.SetActive(true);
                                weatherFloor.position = hits[i].point;
                                weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
                            }
                        }
                        if (currentlyObjectHit == null) {
                            currentlyObjectHit = go;
                       }
                       // raindrops at the water, code ends
                    }
                }
            }
        }
            else
            {
                //If it did not hit anything - measure distance from the ground
                RaycastHit hit;
                // Reached only when the first raycast found nothing beneath the tank. The probe
                // restarts 1000 units higher and uses the 256 mask, and a hit lifts the body back
                // up. Example: with the surface 2 units above the tank, the hit distance and
                // height are 998, so the body rises by (1000 − 998) × 1.05 = 2.1 units.
                if (Physics.Raycast(getTransform().position + Vector3.up * 1000.0f, -Vector3.up, out hit, float.PositiveInfinity, 256))
                {
                    height = Mathf.Max(hit.distance, 0.0f);
                    getRigidbody().position = getRigidbody().position + Vector3.up * (1000.0f - height) * 1.05f;
                } else if (!controlReleased)
                {
                    // With no surface found even from above, the tank is forced to crash, unless
                    // control has been released.
                    height = 0;
                    currentlyObjectHit = null;
                    ForceCrash();
                }
            }

        if (controlReleased)
        {
            return;
        }
		
        // Speed in km/h from the rigidbody velocity in m/s (×3.6). doPhysics, the engine pitch,
        // the speedometer and SendTankPosition all read this value.
        ea = getRigidbody().velocity.magnitude * 3.6f;
        
        // At a friendly airport, moving faster than 4 shows a warning once. After stopping,
        // MissionManager.Retry runs once, and displayChoice re-arms it after the tank moves again.
        if (isAtFriendAirport())
        {
            if (getSpeed() > 4)
            {
				displayChoice = false;
                if (!displayed)
                {
                    displayed = true;
                    warnings.setText(LanguageScript.Instance.getLanguage("StopToSwitch"), Color.red,2);
                }
            }
            else
            {
				if (!displayChoice) {
					displayChoice = true;
                	GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
				}
            }
        }
    }
	

    private void ComputeSpeedometer()
    {
        // Maps speed to a needle angle of 360 degrees per 260 units; for example, ea = 130 gives
        // −180 degrees.
        speedText.transform.rotation = Quaternion.AngleAxis(-(ea * 360f/ 260), Vector3.forward);  
    }
	
    // This is called once every physics step
    void FixedUpdate()
    {
        // grounded is refreshed before doPhysics so that isAirplaneGrounded reflects the current
        // step. The rotor visual then follows the front-right wheel's rpm.
        grounded = isGrounded();        
        doPhysics();
        rotor.SetRotorSpeed(wheels[0].col.rpm);
        if (SmartFoxManager.Instance.listenEngine && engineRunning.isPlaying)
        {
            // Pitch rises linearly with speed from 0.5: ea = 45 gives 1.5, and it is capped at 2
            // from ea = 67.5 upward.
            engineRunning.pitch = Mathf.Clamp(0.5f + ea / 45, 0.5f, 2);
        }
    }

    private bool isGrounded()
    {
        // A single wheel on the ground is enough, and a released tank is never grounded. The null
        // check skips wheels whose collider is gone.
        if (controlReleased) return false;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].col != null && wheels[i].col.isGrounded) return true;
        }
        return false;
    }
	
	/// <summary>
	/// Rotates a local-space direction into world space by the body rotation and normalizes it; a
	/// zero vector stays zero.
	/// </summary>
	Vector3 redirect(Vector3 vec)
	{		
		return (getRigidbody().rotation*vec).normalized;
	}
	
	/// <summary>
	/// Unwraps only one turn: −400 becomes −40 before clamping, but −800 becomes −440 and is then
	/// clamped to min.
	/// </summary>
	private float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;			
		return Mathf.Clamp (angle, min, max);
	}
	
    private void doPhysics()
    {
        // Called from FixedUpdate, where Time.deltaTime equals the fixed step. The factor 25
        // scales every per-step input increment below.
        float delta = Time.deltaTime * 25;

		tailRudderRotation = 0f;
		tailPitchRotation = 0f;

        m_fRollVelocity = 0f;
        float rollValue = 0f;

        if (!crashed && !controlReleased)
        {
            // All three input sources share one shape. Turret yaw moves 30% of the way toward the
            // target each step, and cannon pitch accumulates in rotationX, clamped between 89
            // degrees below and 10 degrees above the starting x angle. The vertical axis sets the
            // speed target and reverse, and the horizontal axis feeds rollValue.
            if (InputManager.usingHardwareJoystick())
            {
                // The cannon's rest rotation is captured on the first input step and used as the
                // base for every later pitch.
                if (originalRotation == Quaternion.identity) originalRotation = canon.localRotation;

                    Vector3 euler = torret.localEulerAngles;
                    euler.y += InputManager.GetHorizontalView(false) * 3 * delta;
                    torret.localRotation = Quaternion.Lerp(torret.localRotation, Quaternion.Euler(euler), .3f);
                    rotationX += InputManager.GetVerticalView(false) * -delta;
                    rotationX = ClampAngle(rotationX, originalCanonEuler.x - 89f, originalCanonEuler.x + 10f);
                    canon.localRotation = originalRotation * Quaternion.AngleAxis(rotationX, Vector3.right);   

                float vertical = InputManager.GetVertical(true) * delta;
                setMaxSpeed(vertical);
                setReverse (vertical < 0);
                    rollValue = -InputManager.GetHorizontal(true) * delta;
            }
            else 
            {
            	// The on-screen joystick values drive speed and steering without the delta factor,
            	// while the turret and cannon still scale by delta.
            	if (SmartFoxManager.Instance.displayScreenJoystickForNonAirplane) {
            		if (originalRotation == Quaternion.identity) originalRotation = canon.localRotation;

                    Vector3 euler = torret.localEulerAngles;
                    euler.y += rightJoystick.position.x * 3 * delta;
                    torret.localRotation = Quaternion.Lerp(torret.localRotation, Quaternion.Euler(euler), .3f);
                    rotationX -= rightJoystick.position.y/2 * delta;
                    rotationX = ClampAngle(rotationX, originalCanonEuler.x - 89f, originalCanonEuler.x + 10f);
                    canon.localRotation = originalRotation * Quaternion.AngleAxis(rotationX, Vector3.right);                   

                	float vertical = leftJoystick.position.y;
                	setMaxSpeed(vertical);
                	setReverse (vertical < 0);
                	rollValue = -leftJoystick.position.x;
            		
            	} else {
            		//keyboard code
                
            		if (originalRotation == Quaternion.identity) originalRotation = canon.localRotation;

                	Vector3 euler = torret.localEulerAngles;
                	euler.y += InputManager.GetHorizontalView(false) * 3 * delta;
                	torret.localRotation = Quaternion.Lerp(torret.localRotation, Quaternion.Euler(euler), .3f);
                	rotationX += InputManager.GetVerticalView(false) * -delta;
                    rotationX = ClampAngle (rotationX, originalCanonEuler.x - 89f, originalCanonEuler.x + 10f);
                    canon.localRotation = originalRotation * Quaternion.AngleAxis(rotationX, Vector3.right);                   

                	float vertical = InputManager.GetVertical(true) * delta;
                	setMaxSpeed(vertical);
                	setReverse (vertical < 0);
                	rollValue = -InputManager.GetHorizontal(true)*delta;
                }
            }
        }
        
		if (!controlReleased)
		{
			//engine power
			float torque = 0;
            // This value goes to brakeTorque, not motorTorque. closeUp holds the wheels with 1000,
            // and while a speed target is set, 200 resists rolling against the chosen direction,
            // e.g. positive front-right rpm while reverse is requested.
            if (closeUp)
            {
                torque = 1000;
            } else if (getMaxSpeed() != 0)
            {
                WheelCollider wc = wheels[0].col;
                if (wc.rpm > 0 && reverse) torque = 200; //maintaining the speed. Is it a fake? A little, but it simulates the minimal effort of engine to mantain constant speed
                else if (wc.rpm < 0 && !reverse) torque = 200;
            }


            foreach (WheelData data in wheels)
            {
                WheelCollider wc = data.col;
                // When brake is set, every wheel gets the full brakeTorque and no motor torque.
                // Motor torque is also cut once ea exceeds rotor.GetMaxPower(); otherwise it is
                // getMaxSpeed() scaled by that power.
                wc.brakeTorque = brake ? brakeTorque : torque;
                wc.motorTorque = brake || closeUp || ea > rotor.GetMaxPower() ? 
					0 : getMaxSpeed() * rotor.GetMaxPower();
            }

            
			//steering
			if (!crashed)
			{
				// Turns the hull directly on the transform. With a horizontal input of 1 and a
				// 0.02 s step, rollValue is −0.5 and the hull yaws −0.5 × −40 × 0.02 = 0.4
				// degrees.
				getTransform().Rotate(0, rollValue * -40 * Time.deltaTime, 0);
			}
			
			///////////////////////////
			//anti-roll
			///////////////////////////
			
			WheelHit hit;
			float antiRollFront=1.0f;
			float antiRollRear=1.0f;
			
			// Each term is the suspension extension as a fraction of suspensionDistance, and it
			// stays 1 for a wheel off the ground. The back-left (3) and back-right (2) terms are
			// compared: the more extended side is pushed down and the other up by the difference
			// times 5000, each only while that wheel is grounded.
			bool groundedAntiRollFront = wheels[3].col.GetGroundHit(out hit);    
			if(groundedAntiRollFront)
				antiRollFront=(-wheels[3].col.transform.InverseTransformPoint(hit.point).y-wheels[3].col.radius)/wheels[3].col.suspensionDistance;
       		
       		bool groundedAntiRollRear  = wheels[2].col.GetGroundHit(out hit);       		
       		if(groundedAntiRollRear)
           		antiRollRear =(-wheels[2].col.transform.InverseTransformPoint(hit.point).y-wheels[2].col.radius)/wheels[2].col.suspensionDistance;
			
			float	antiRollForce=5000.0f;				
			float	antiRoll = (antiRollFront-antiRollRear)*antiRollForce;			
			if(groundedAntiRollFront)
        	    rigidbody.AddForceAtPosition(wheels[3].col.transform.up * -antiRoll,  wheels[3].col.transform.position);
			if(groundedAntiRollRear)
				rigidbody.AddForceAtPosition(wheels[2].col.transform.up *  antiRoll,  wheels[2].col.transform.position);       
		}

        // rotor.acceleration is set to ±25 toward the speed target, and the rotor never drops
        // below 0.5 while the tank is alive and controlled.
        float acceleration = 25;
        if (!crashed && !controlReleased) {
            if (rotor.rotor > getMaxSpeed()) {
                rotor.acceleration = -acceleration;
            }
            else if (rotor.rotor < getMaxSpeed())
            {
                rotor.acceleration = acceleration;
            }
            else
            {
                rotor.acceleration = 0;
            }

            if (rotor.rotor < 0.5f) {
                rotor.acceleration = 0;
                rotor.rotor = 0.5f;
            }

        } else {
            // After a crash or release, brakes are forced on and the rotor winds down. It stops at
            // once on a real crash, on release, or once it is below 0.5.
            rotor.acceleration = -acceleration;
            brake = true;

            if (realCrash || rotor.rotor < 0.5f || controlReleased)
            {
                rotor.acceleration = 0;
                rotor.rotor = 0;       
            }
        }

        liftVector.y = 0;        
        m_fPitchVelocity = 0;        
        ya = 0;
    }

    void Awake()
    {
        // Turns off the OnGUI layout pass for this component.
        useGUILayout = false;
    }

    /*********************************************************/
    //getters and setters

    public override bool isFireAllowed()
    {
        // Needs ammo left, no crash, and a ReloadBar that exists and is not reloading, so a
        // missing "Reporting" object makes this return false.
        return numberOfFires > 0 && !crashed && (reloading != null && !reloading.reloading);
    }
    
    /// <summary>
    /// Depends on scene objects named GameManager, planeHolder, cameraHolder, MissionManager and
    /// tankGun; a missing one makes GetComponent throw. rotor must be assigned before the
    /// TankEngineManager cast and before the wheel transforms are copied from it.
    /// </summary>
    public override void InitializeCharacter()
    {      
        gameManager = (GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager));
        
        sc = (ShowHideAirplane)(GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane)));
        screen = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
        warnings = ((MissionManager)(GameObject.Find("MissionManager").GetComponent(typeof(MissionManager)))).warnings;

        bullet = (Weapon)(GameObject.Find("tankGun").GetComponent(typeof(Weapon)));

        // Ammo capacity and current count both come from the propeller's GunShoot, which is called
        // twice.
        initNumberOfFires = sc.propeller.GunShoot();
        numberOfFires = sc.propeller.GunShoot();

        bullet.layermark = -1025;

        hitNumber = initHitNumber;
        
        rotor = sc.propeller;

        TankEngineManager tankEngine = (TankEngineManager)rotor;
        tankEngine.EnableWheels();
        targetToFollow = tankEngine.targetToFollow.gameObject;

        canon = tankEngine.canon;
        // rotationX starts at the cannon's initial x angle, and doPhysics measures its clamp range
        // from that same value.
        originalCanonEuler = canon.localEulerAngles;
        rotationX = originalCanonEuler.x;
        torret = tankEngine.torret;
        screen.target = tankEngine.targetToFollow;
        screen.aimingTarget = tankEngine.aiming;
        wheelFR = rotor.wheelFRp;
        wheelBR = rotor.wheelBRp;
        wheelFL = rotor.wheelFLp;
        wheelBL = rotor.wheelBLp;
        
        liftVector = new Vector3(0, 0, 0);
        trustVector = new Vector3(0, 0, 0);
        dragVector = new Vector3(0, 0, 0);
        
        		
		// Front wheels get no steering angle and back wheels get maxSteerAngle; the motor flags
		// follow wheelDrive.
		wheels = new WheelData[4];
		bool motorFront = (wheelDrive == JWheelDrive.All) || (wheelDrive == JWheelDrive.Front);
		bool motorBack  = (wheelDrive == JWheelDrive.Back)  || (wheelDrive == JWheelDrive.All);
		wheels[0] = SetWheelParams(wheelFR, 0, motorFront);
		wheels[1] = SetWheelParams(wheelFL, 0, motorFront);
		wheels[2] = SetWheelParams(wheelBR, maxSteerAngle, motorBack);
		wheels[3] = SetWheelParams(wheelBL, maxSteerAngle, motorBack);
		
		// Applies the same suspension and friction to every wheel. The forward and sideways curves
		// have the same shape and differ only in stiffness.
		foreach(WheelData data in wheels)
		{
			WheelCollider wheelCollider = data.col;
			
			wheelCollider.suspensionDistance = suspensionDistance;
			JointSpring suspensionSpring = wheelCollider.suspensionSpring;
			suspensionSpring.spring = springs;
			suspensionSpring.damper = dampers;
			wheelCollider.suspensionSpring = suspensionSpring;			
			wheelCollider.radius = wheelRadius;
			wheelCollider.mass = wheelWeight;
			WheelFrictionCurve ffc = wheelCollider.forwardFriction;
			ffc.asymptoteValue = 10000.0f;
			ffc.extremumSlip = 1.0f;
			ffc.extremumValue = 20000.0f;
			ffc.asymptoteSlip = 2.0f;
			ffc.stiffness = fwdStiffness;
			wheelCollider.forwardFriction = ffc;		
			ffc = wheelCollider.sidewaysFriction;
			ffc.extremumSlip = 1.0f;
			ffc.extremumValue = 20000.0f;
			ffc.asymptoteValue = 10000.0f;
			ffc.asymptoteSlip = 2.0f;
			ffc.stiffness = swyStiffness;
			wheelCollider.sidewaysFriction = ffc;	
		}		
		
		getRigidbody().centerOfMass = shiftCentre;
		
		// Mass 500 and the drag values replace whatever the rigidbody had before.
		getRigidbody().mass = 500;
    	getRigidbody().freezeRotation = false;
        getRigidbody().isKinematic = false;
        
        getRigidbody().drag = .2f;
        getRigidbody().angularDrag = .5f;
	}	
	
	void DestroyMyself() {
		DestroyImmediate(this);
	}
	
	/// <summary>
	/// Colliders are destroyed at once; the component itself is removed five seconds later through
	/// DestroyMyself.
	/// </summary>
	public override void ReleaseControl()
	{
		controlReleased = true;
		
		foreach(WheelData data in wheels)
		{
			data.Destroy();
		}
		
		Invoke("DestroyMyself", 5);
	}
}
