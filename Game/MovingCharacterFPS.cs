/*
 * Runs the on-foot character. Update measures height above objects tagged "terrain" with downward
 * raycasts, moves the minimap dot and shows or hides the rain floor effect. When nothing lies
 * below, it forces a crash. Each frame it sends the position to the network, and while the
 * character is not crashed and control is not released it turns the body from look input and
 * stores the aim direction that fireBullet later reads. FixedUpdate does the ground check, jumping
 * and walking forces on the same target rigidbody. InitializeCharacter finds the camera holder,
 * gun and warnings by scene object name and snaps the body onto the ground. The crashed flag, set
 * by ForceCrash, gotBombed or a lethal gotHit and cleared by StartEngine, turns off all input
 * handling.
 */
using System;
using UnityEngine;

public class MovingCharacterFPS : MovingCharacter
{
    public Transform toppart;
    public GameObject tank;
    public Transform soldier;
    public Transform headTarget;
    int gustOfWind;
    public AudioSource gunSound;
    private GameManager gameManager;
    bool reverse;
    bool displayed;
    bool crashed;
    bool realCrash;
    public Rigidbody target;
    public bool requireLock;
    public bool controlLock;
    /// <summary>
    /// Invoked right after the jump impulse is applied in FixedUpdate.
    /// </summary>
    public JumpDelegate onJump;
    /// <summary>
    /// Invoked when a bomb or a lethal "preParachuter" hit kills the character; ForceCrash does not
    /// invoke it.
    /// </summary>
    public DeathDelegate onDeath;
    private bool grounded;
    private bool walking;
    Rigidbody rb;
    Transform tr;
    public float rotationUpAmount;
    public Transform aiming;
    bool destroyed;
    public float randomSpeed = 10f;
    public float randomTorque = 0.3f;
    float distance = 1;
    float damage = 1;
    /// <summary>
    /// If the combined forward and sidestep input vector is shorter than this, FixedUpdate zeroes
    /// horizontal velocity instead of pushing.
    /// </summary>
    public float inputThreshold = 0.01f;
    public float groundDrag = 5.0f;
    public float directionalJumpFactor = 0.7f;
    public float speed = 1.5f;
    /// <summary>
    /// Divides speed when walking is toggled on, and again when moving backward. For example, speed
    /// 1.5 while walking and backing up gives 1.5 / 2 / 2 = 0.375 before the time scaling.
    /// </summary>
    public float walkSpeedDownscale = 2f;
    public float turnSpeed = 2f;
    public float jumpSpeed = 5.0f;
    float mouseTurnSpeed = 3.5f;
    public LayerMask groundLayers = -1;
    float groundedCheckOffset = 0.2f;

    public bool showGizmos = true;

    public bool Grounded { get { return grounded; } }

    /// <summary>
    /// Aim direction captured at the end of Update and used by fireBullet. It stays zero until the
    /// first Update that gets past the crashed and controlReleased check.
    /// </summary>
    Vector3 myforward = Vector3.zero;

    // Reset is called when the user hits the Reset button in the Inspector's
    // context menu or when adding the component the first time.
    void Reset()
    {
        // Grab references with GetComponent calls here to set up the component.
        Setup();
    }

    /// <summary>
    /// Called from both Reset and Start, so the target falls back to this object's own Rigidbody
    /// whenever none was assigned.
    /// </summary>
    void Setup()
    {
        if (target == null)
        {
            target = GetComponent<Rigidbody>();
        }
    }
    public override int dropBomb()
    {
        return 0;
    }

    float parachuteHit = 7f;

    /// <summary>
    /// Ammo is counted only while connected; offline the count never drops, so firing is unlimited.
    /// With numberOfFires 1, a call fires and returns 0. The next call returns 0 without firing.
    /// </summary>
    public override int fireBullet()
    {
        if (SmartFoxManager.IsConnected())
        {
            if (numberOfFires <= 0)
                return numberOfFires;
            numberOfFires--;
        }

        Vector3 myposition = Vector3.zero;
        // In close-up view the muzzle point is 0.2 units ahead of the head in the head's local
        // space; otherwise it is the aiming transform.
        if (closeUp)
        {
            myposition = headTarget.TransformPoint (0f, 0f, 0.2f);
        }
		else
		{
			myposition = aiming.position;
		}
        bullet.FireWithNetwork (myposition, myforward, -1025, distance, damage);
        // The sound is started only if it is not already playing, so rapid fire does not restart
        // the clip.
        if (SmartFoxManager.Instance.listenFX && !gunSound.isPlaying)
            gunSound.Play();
        return numberOfFires;
    }

    public void SetRigidbody(Rigidbody rigidbody)
    {
        this.rb = rigidbody;
    }

    /// <summary>
    /// Prefers the rigidbody injected through SetRigidbody and falls back to the component's own
    /// one.
    /// </summary>
    private Rigidbody getRigidbody()
    {
        if (rb == null)
            return this.rigidbody;
        else
            return rb;
    }

    public void SetTransform(Transform transform)
    {
        this.tr = transform;
    }

    /// <summary>
    /// Prefers the transform injected through SetTransform and falls back to this component's
    /// transform.
    /// </summary>
    private Transform getTransform()
    {
        if (tr == null)
            return this.transform;
        else
            return tr;
    }

    /// <summary>
    /// Sets both crash flags, so Update and FixedUpdate stop reading input until StartEngine clears
    /// them.
    /// </summary>
    public override void ForceCrash()
    {
        DropFlag();
        realCrash = true;
        crashed = true;
        hitNumber = 0;
    }

    public override float getMaxSpeed()
    {
        return 0;
    }

    /// <summary>
    /// Ignored once crashed. A bomb kills at once whatever hitNumber was, reports the death and
    /// throws the body away from the blast point.
    /// </summary>
    public override void gotBombed(Vector3 pos, string id)
    {
        if (crashed) return;
        crashed = true;
        hitNumber = 0;
        network.ParachuteExplode(id);
        getRigidbody().AddExplosionForce(5f, pos, 10f, 2f, ForceMode.Impulse);
        if (onDeath != null)
        {
            onDeath();
        }
    }

    /// <summary>
    /// Only hits whose location starts with "preParachuter" do damage. hitNumber starts at 1, so a
    /// power of 0.4 leaves 0.6, and any total of 1 or more kills. Vibration happens for every
    /// non-null location, even when no damage is done.
    /// </summary>
    public override void gotHit(float power, string id, string playerName, String where)
    {
        if (crashed) return;
        if(where != null)
        {
            if (where.StartsWith("preParachuter"))
            {

                SmartFoxManager.Log("parachuter hit and dead");
                hitNumber = Mathf.Max(0, hitNumber - power);
                if (hitNumber <= 0)
                {
                    crashed = true;
                    getRigidbody().AddRelativeTorque(0f, UnityEngine.Random.Range(-45f, 45f), 0f);
                    network.ParachuteExplode(id);
                    if (onDeath != null)
                    {
                        onDeath();
                    }
                }
            }
            if (SmartFoxManager.Instance.vibrate)
            {
                InputManager.Instance.Vibrate();
            }
        }
    }

    /// <summary>
    /// Reports the result of the most recent FixedUpdate ground ray.
    /// </summary>
    public override bool isAirplaneGrounded()
    {
        return grounded;
    }

    public override bool isRealCrash()
    {
        return realCrash;
    }

    public override void RepairAirplane(String message)
    {
                
    }

    public override void setReverse(bool reverse)
    {
    }

    /// <summary>
    /// Restores a live, full-health state after a crash.
    /// </summary>
    public override void StartEngine()
    {
        crashed = false;
        realCrash = false;
        brake = false;
        hitNumber = 1;
    }

    void Update()
    {
        // The ray starts half a unit above the body so ground right at the feet is still hit. It
        // only tests physics layer 8. RaycastAll returns hits in no set order, so the loop keeps
        // the smallest distance.
        RaycastHit[] hits = Physics.RaycastAll (getTransform ().position + 0.5f * Vector3.up, -Vector3.up, Mathf.Infinity, 1 << 8);

        RaycastHit hit;
        bool weatherFloorOn = false; // quando culchia um terrain para de procurar
        if (hits.Length > 0)
        {
            // Starts high so the first terrain hit replaces it. If hits exist but none is tagged
            // "terrain", height becomes this value.
            float altitude = 9000000;
            currentlyObjectHit = null;
            for (int i = 0 ; i < hits.Length ; i++)
            {
                GameObject go = hits[i].collider.gameObject;
                if (go.CompareTag("terrain"))
                {
                    float _altitude = hits[i].distance;
                    if (currentlyObjectHit != null && _altitude < altitude && currentlyObjectHit.name == "water")
                    {
                        currentlyObjectHit = null;
                    }
                    altitude = Mathf.Min(Mathf.Max(_altitude, 0), altitude);
                    if (!controlReleased)
                    {
                        //Map
                        float planeSize = 7433.2f; // in meters
                        // Converts world position into the minimap's local space. At x = 2220.2
                        // the dot sits at the map's own local x, and each 7433.2 meters moves it
                        // one full map width. The dot moves opposite to world x and z.
                        float xdis = 2220.2f - getTransform().position.x;
                        float zdis = 848.9f - getTransform().position.z;
                        dotPosition = dotInMap.localPosition;
                        dotPosition.x = xdis * map.width / planeSize + map.transform.localPosition.x;
                        dotPosition.y = zdis * map.height / planeSize + map.transform.localPosition.y;
                        // Turns the dot against the body's yaw, offset by 180 degrees, so it
                        // points the way the character faces on the map.
                        dotInMap.rotation = Quaternion.AngleAxis(-(getTransform().eulerAngles.y) + 180f, Vector3.forward);
                        dotInMap.localPosition = dotPosition;

                        // The rain floor is placed at the first qualifying terrain hit only. It
                        // uses height from the previous frame, since height is assigned after the
                        // loop. At 20 or more it is hidden.
                        if (!weatherFloorOn && SmartFoxManager.weather == WeatherType.Rain && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good)
                        {
                            if (height < 20)
                            {
                                weatherFloorOn = true;
                                weatherFloor.gameObject.SetActive(true);
                                weatherFloor.position = hits[i].point;
                                weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
                            }
                            else
                            {
                                weatherFloor.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
            height = altitude;
        } 
        else if (Physics.Raycast(getTransform().position + Vector3.up * 1000f, -Vector3.up, out hit, Mathf.Infinity, 1 << 8 | 1 << 4)) 
        {
            height = Mathf.Max(hit.distance, 0);
        }
        else
        {
            //on the air
            if (!controlReleased)
            {
                height = 0;
                currentlyObjectHit = null;
                ForceCrash();
            }
        }

        // Sent before the crash and control check, so remote copies keep updating while crashed.
        network.SendFPSPosition (toppart);

        if (controlReleased || crashed)
            return;

        float rotationLeftRight;
        float dt = Time.deltaTime;
        float multiplier = 1;
        // Close-up view halves turning speed for finer aim.
        if (closeUp)
        {
            multiplier = 0.5f;
        }
        // The on-screen joystick wins, and the input manager is read only when both joystick axes
        // are exactly zero.
        if (SmartFoxManager.Instance.displayScreenJoystickForNonAirplane)
        {
            rotationLeftRight = rightJoystick.position.x * turnSpeed * dt * multiplier;
            rotationUpAmount = -rightJoystick.position.y * turnSpeed * dt * multiplier;
            if (rotationLeftRight == 0 && rotationUpAmount == 0)
            {
                rotationLeftRight = InputManager.GetHorizontalView(true) * 2f * dt * multiplier;
                rotationUpAmount = InputManager.GetVerticalView(true) * -2f * dt * multiplier;
            }
        }
        else
        {
            rotationLeftRight = InputManager.GetHorizontalView(false) * 2f * dt * multiplier;
            rotationUpAmount = InputManager.GetVerticalView(false) * -2f * dt * multiplier;
        }

        // Only yaw is applied to the body. The vertical amount is just kept in the public
        // rotationUpAmount field.
        target.transform.RotateAround(target.transform.up, rotationLeftRight);

        // GetKeyDown fires once per press, so holding the key does not flicker the walking state.
        if (Input.GetKeyDown(KeyCode.Backslash) || Input.GetKeyDown(KeyCode.Plus))
        {

            walking = !walking;
        }

        if (closeUp)
            myforward = headTarget.forward;
        else
            myforward = aiming.forward;
    }

    float SidestepAxisInput
    {
        get
        {
            float ax=0;
            if (SmartFoxManager.Instance.displayScreenJoystickForNonAirplane)
            {
                ax = leftJoystick.position.x;
                if (ax == 0) ax = InputManager.GetHorizontal(true);
            }
            else
            {
                ax = InputManager.GetHorizontal(true);
            }
            return ax;
        }
    }

    void FixedUpdate()
    {
        if (controlReleased || crashed)
            return;

        // The ray starts 0.4 units up and reaches 1 unit down, so ground up to 0.6 below the
        // origin counts. It ignores layer 4 and uses this object's transform, not getTransform.
        grounded = Physics.Raycast(transform.position + transform.up * .4f, transform.up * -1f, 1f, ~(1 << 4));

        if (grounded)
        {
            // High drag on the ground caps the speed built up by repeated VelocityChange pushes.
            target.drag = groundDrag;

            if (InputManager.IsJumpPressed())
            {
                // VelocityChange ignores mass. The impulse is jumpSpeed upward plus the current
                // movement direction times directionalJumpFactor. At rest, velocity.normalized is
                // zero, so the jump goes straight up.
                target.AddForce(jumpSpeed * target.transform.up + target.velocity.normalized * directionalJumpFactor, ForceMode.VelocityChange);
                if (onJump != null)
                {
                    onJump();
                }
            }
            else
            {
                float verticalAxis = 0;

                if (SmartFoxManager.Instance.displayScreenJoystickForNonAirplane)
                {
                    verticalAxis = leftJoystick.position.y;
                    if (verticalAxis == 0) verticalAxis = InputManager.GetVertical(true);

                }
                else
                {
                    verticalAxis = InputManager.GetVertical(true);
                }

                float dt = Time.deltaTime * 25f;

                // Forward input runs along the body's forward and sidestep along its right, so
                // movement follows the yaw set in Update.
                Vector3 dir = verticalAxis * target.transform.forward + SidestepAxisInput	* target.transform.right;

                float newTSpeed = (walking ? speed / walkSpeedDownscale : speed);
                newTSpeed *= dt;
                // Backing up applies the downscale a second time, on top of any walking reduction.
                if (verticalAxis < 0) newTSpeed /= walkSpeedDownscale;

                if (dir.magnitude > inputThreshold)
                {
                    target.AddForce(dir.normalized * newTSpeed, ForceMode.VelocityChange);
                }
                else
                {
                    // With no input, horizontal velocity is removed at once for a hard stop, while
                    // vertical velocity is kept so falling continues.
                    target.velocity = new Vector3(0, target.velocity.y, 0);
                }
            }
        }
        else
        {
            // Zero drag in the air so falls and jumps are not slowed.
            target.drag = 0f;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Without a rigidbody nothing can move, so the component disables itself.
        Setup();
        if (target == null)
        {
            SmartFoxManager.LogError("No target assigned. Please correct and restart.");
            this.enabled = false;
            return;
        }

        target.isKinematic = false;
        // Physics may not tip the body; all turning comes from the yaw rotation in Update.
        target.freezeRotation = true;

        walking = false;
    }

    void Awake()
    {
        useGUILayout = false;
    }

    public override void InitializeCharacter()
    {
        useGUILayout = false;
        gameManager = (GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager));
        screen = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
        sc = (ShowHideAirplane)GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane));
        warnings = ((MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager))).warnings;
        bullet = (Weapon)GameObject.Find("fpsGun").GetComponent(typeof(Weapon));
        // The camera holder follows the character's follow target and aims through the aiming
        // transform.
        screen.target = targetToFollow.transform;
        screen.aimingTarget = aiming;
        SmartFoxManager.Log("initialized fps target to follow:" + screen.target.name);
        rotor = sc.propeller;

        // The on-foot ammo comes from the same limit as the parachuter's.
        initNumberOfFires = SmartFoxManager.getParachuterMaxArm();
        numberOfFires = initNumberOfFires;

        bullet.layermark = -1025;

        hitNumber = 1;
        getRigidbody().isKinematic = true;
        // Rotation is reduced to yaw alone so the character stands upright.
        Quaternion rot = Quaternion.Euler(0, getRigidbody().rotation.eulerAngles.y , 0);

        getRigidbody().rotation = rot;
        getTransform().rotation = rot;
        soldier.animation.wrapMode = WrapMode.Loop;

        RaycastHit hit;
        if (Physics.Raycast(getTransform().position + Vector3.up * 2f, -Vector3.up, out  hit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("myself"))))
        {
            height = Mathf.Max(hit.distance, 0);
            SmartFoxManager.Log("fps pushing me up distance:" + height);
            // Drops the soldier's feet onto the ground. For example, ground 1.5 below the origin
            // gives height 3.5, since the ray starts 2 up. A soldier 1 below the origin gives 2 +
            // 1 - 3.5 = -0.5, so the soldier moves down to exactly ground level.
            Vector3 pos = getTransform().position + Vector3.up * (2 + (getTransform().position.y - soldier.transform.position.y) - height);
            getRigidbody().position = pos;
            getTransform().position = pos;
        }
    }

    /// <summary>
    /// Casts from 10 units along world z and 100 up onto the "terrain cast" layer. It spawns a
    /// static tank 1.3 above the hit, parented under the base game and tilted to the surface
    /// normal. Nothing spawns on a miss.
    /// </summary>
    public void PopUpTank()
    {
        RaycastHit hit;
        if (Physics.Raycast (getTransform().position + Vector3.forward * 10 + Vector3.up * 100, Vector3.down, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("terrain cast"))) 
        {
            tank = network.InstantiateStaticTank (hit.point + Vector3.up * 1.3f, Quaternion.identity);
            tank.transform.parent = BaseSceneManager.Instance.baseGame.transform;
            //fix pivot vertical rotation
            tank.transform.rotation = Quaternion.FromToRotation (Vector3.up, hit.normal);
        }
    }

    public void SwitchToTank()
    {
        screen.InitTank ();
    }
    
    /// <summary>
    /// The first touch with the spawned tank sets destroyed and hands the camera to the tank 0.1
    /// seconds later. All later collisions are ignored.
    /// </summary>
    public void OnCollisionEnter (Collision collision)
    {
        SmartFoxManager.Log("collision enter by fps:" + collision.gameObject.name);
        if (destroyed)
            return;
        
        if (collision.gameObject == tank)
        {
            destroyed = true;
            Invoke ("SwitchToTank", 0.1f);
        }
    }
}
