/*
 * Runs a soldier falling under a parachute. FixedUpdate pushes the rigidbody along world forward
 * and steers it by rotating it from joystick or input axes. Update measures height, updates the
 * minimap dot and rain floor, and sends the position to the network. It treats the character as
 * landed when the surface is found at or above the body. Landing, which can also come from a
 * collision or a water trigger, runs ReleaseParachuter once: it detaches the canopy, stands the
 * soldier on the ground, reports a safe jump and, one second later, lets RestartLevel choose
 * between a vehicle choice dialog and a mission retry. The levelRestarted flag blocks further
 * steering, canopy damage and repeated landings. Touching the enemy layer forces a crash.
 */
using System;
using UnityEngine;

public class MovingCharacterParachuter : MovingCharacter
{
    /// <summary>
    /// Found in Awake; its takeoff transforms mark each team's airport for isNearFriendAirport.
    /// </summary>
    MovingAirplane movingairplane;
    public Transform soldier;
    public Transform headTarget;
    public Transform parachute;
    public AudioSource gunSound;

    bool grounded;
    float time;
    bool crashed;
    bool realCrash;
    Rigidbody rb;
    Transform tr;

    public float randomSpeed = 10f;
    public float randomTorque = 0.3f;
    float distance = 1;
    float damage = 1;
    /// <summary>
    /// Canopy health, worn down by hits that are not "preParachuter" hits.
    /// </summary>
    float parachuteHit = 7f;

    public override int dropBomb()
    {
        return 0;
    }

    public override int fireBullet()
    {
        if (SmartFoxManager.IsConnected())
        {
            if (numberOfFires <= 0)
                return numberOfFires;
            numberOfFires--;
        }

        // Shots start 0.2 units ahead of the follow target and go along its forward direction.
        var myposition = targetToFollow.transform.TransformPoint(0f, 0f, 0.2f);
        var myforward = targetToFollow.transform.TransformDirection(Vector3.forward);
        bullet.FireWithNetwork(myposition, myforward, -1025, distance, damage);
        if (SmartFoxManager.Instance.listenFX && !gunSound.isPlaying)
            gunSound.Play();
        return numberOfFires;
    }

    public void SetRigidbody(Rigidbody rigidbody)
    {
        this.rb = rigidbody;
    }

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

    private Transform getTransform()
    {
        if (tr == null)
            return this.transform;
        else
            return tr;
    }

    /// <summary>
    /// The network crash message and the flag drop happen only on the first real crash; later calls
    /// just reset the state again.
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
        hitNumber = 0;
    }

    public override float getMaxSpeed()
    {
        return 0;
    }

    /// <summary>
    /// A bomb kills at once and pushes the body away from the blast point, with no onDeath-style
    /// callback here.
    /// </summary>
    public override void gotBombed(Vector3 pos, string id)
    {
        if (crashed) return;
        crashed = true;
        hitNumber = 0;
        network.ParachuteExplode(id);
        getRigidbody().AddExplosionForce(5f, pos, 10f, 2f, ForceMode.Impulse);
    }

    /// <summary>
    /// "preParachuter" hits hurt the soldier, whose hitNumber starts at 1. Other hits before
    /// landing hurt the canopy. For example, three hits of power 3 take parachuteHit from 7 to 4,
    /// to 1, then to 0, which kills.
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
                }
            }
            else if(!levelRestarted)
            {
                SmartFoxManager.Log("parachute hit at canope");
                parachuteHit = Mathf.Max(0, parachuteHit - power);
                // Range(0, 3) gives 0, 1 or 2. The values 0 and 2 spin one way and 1 the other, so
                // one direction is twice as likely.
                int randomSpin = UnityEngine.Random.Range(0, 3) % 2 == 0 ? 1 : -1;
                getRigidbody().AddTorque(Vector3.up * (randomTorque * randomSpin * Time.deltaTime), ForceMode.Force);
                if (parachuteHit <= 0)
                {
                    hitNumber = 0;
                    // Drag drops from the 1.2 set at initialization so a failed canopy falls
                    // faster.
                    getRigidbody().drag = 0.4f;
                    crashed = true;
                    getRigidbody().AddRelativeTorque(0f, UnityEngine.Random.Range(-45f, 45f), 0f);
                    network.ParachuteExplode(id);
                }
            }

            if (SmartFoxManager.Instance.vibrate)
            {
                InputManager.Instance.Vibrate();
            }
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

    public override void RepairAirplane(String message)
    {
                
    }

    public override void setReverse(bool reverse)
    {
    }

    public override void StartEngine()
    {
        crashed = false;
        realCrash = false;
        brake = false;
        hitNumber = 1;
    }

    void Update()
    {
        // Unlike the on-foot version, the ray starts at the body itself and tests only layer 8.
        RaycastHit[] hits = Physics.RaycastAll (getTransform().position , -Vector3.up, Mathf.Infinity, 1 << 8);

        RaycastHit hit;
        bool weatherFloorOn = false; // quando culchia um terrain para de procurar
        if (hits.Length > 0)
        {
            float altitude = 9000000;
            currentlyObjectHit = null;
            for (int i = 0 ; i < hits.Length ; i++)
            {
                GameObject go = hits[i].collider.gameObject;
                if (go.CompareTag("terrain"))
                {
                    float _altitude = hits[i].distance;
                    altitude = Mathf.Min(Mathf.Max(_altitude, 0), altitude);
                    if (!controlReleased)
                    {
                        //Map
                        float planeSize = 7433.2f; // in meters
                        float xdis = 2220.2f - getTransform().position.x;
                        float zdis = 848.9f - getTransform().position.z;
                        dotPosition = dotInMap.localPosition;
                        dotPosition.x = xdis * map.width / planeSize + map.transform.localPosition.x;
                        dotPosition.y = zdis * map.height / planeSize + map.transform.localPosition.y;
                        dotInMap.rotation = Quaternion.AngleAxis(-(getTransform().eulerAngles.y) + 180f, Vector3.forward);
                        dotInMap.localPosition = dotPosition;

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
        else if (Physics.Raycast(getTransform().position + Vector3.up * 1000f, -Vector3.up, out hit, Mathf.Infinity, 1 << 8)) 
        {
            if(!levelRestarted)
            {
                ReleaseParachuter();
            }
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

        // Sent every frame, including after landing or a crash.
        network.SendParachuterPosition ();

    }

    void FixedUpdate()
    {
        // After landing, no forces or steering are applied.
        if (levelRestarted)
        {
            return;
        }
        //keeps going straight
        getRigidbody().AddForce(Vector3.forward * (randomSpeed * Time.deltaTime), ForceMode.Force);

        if (crashed)
            return;

        float dt = Time.deltaTime * 25f;

        if (SmartFoxManager.Instance.displayScreenJoystickForNonAirplane)
        {
            // Pitch comes from the y axis and yaw from the x axis, eased 20% of the way per step.
            // The joystick path only turns when an axis is non-zero. The input manager path always
            // eases, which with zero input leaves rotation unchanged.
            if (leftJoystick.position.y != 0 || leftJoystick.position.x != 0)
                getRigidbody().rotation = Quaternion.Slerp(getRigidbody().rotation, getRigidbody().rotation * Quaternion.Euler(leftJoystick.position.y * -250 * dt * Mathf.Deg2Rad, leftJoystick.position.x * 250 * dt * Mathf.Deg2Rad, 0), 0.2f);
        }
        else
        {
            getRigidbody().rotation = Quaternion.Slerp(getRigidbody().rotation, getRigidbody().rotation * Quaternion.Euler(InputManager.GetVertical(false) * -250 * dt * Mathf.Deg2Rad, InputManager.GetHorizontal(false) * 250 * dt * Mathf.Deg2Rad, 0), 0.2f);
        }
    }

    void Awake()
    {
        useGUILayout = false;
        movingairplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
    }

    /// <summary>
    /// Fully dynamic with free rotation, so torques from canopy hits can spin the body. The drag of
    /// 1.2 slows the fall.
    /// </summary>
    public override void InitializeCharacter()
    {
        useGUILayout = false;
        screen = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
        sc = (ShowHideAirplane)GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane));
        warnings = ((MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager))).warnings;
        bullet = (Weapon)GameObject.Find("gun").GetComponent(typeof(Weapon));
        rotor = sc.propeller;
        initNumberOfFires = SmartFoxManager.getParachuterMaxArm();
        numberOfFires = initNumberOfFires;

        bullet.layermark = -1025;

        hitNumber = 1;
        getRigidbody().isKinematic = false;
        getRigidbody().freezeRotation = false;
        getRigidbody().drag = 1.2f;
        getRigidbody().angularDrag = 0.1f;
        soldier.animation.wrapMode = WrapMode.Loop;
    }

    /// <summary>
    /// Squared distance avoids a square root. The 1.2e+07 limit used below equals a radius of about
    /// 3464 units.
    /// </summary>
    private static float sqrDis(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        float dz = a.z - b.z;
        return dx * dx + dy * dy + dz * dz;
    }

    /// <summary>
    /// Team 0 measures against takeoff and team 1 against takeoffenemy; any other team value is
    /// never near.
    /// </summary>
    private bool isNearFriendAirport()
    {
        return (SmartFoxManager.getAirplaneTeam() == 0 && sqrDis(movingairplane.takeoff.position, transform.position) <= 1.2e+07f)
                || (SmartFoxManager.getAirplaneTeam() == 1 && sqrDis(movingairplane.takeoffenemy.position, transform.position) <= 1.2e+07f);
    }

    /// <summary>
    /// Scheduled one second after landing. It does nothing when dead or already at the friendly
    /// airport. In all-vs-all, bomb-carrier or flag modes, or near the friendly airport, with tanks
    /// or walking enabled, it offers a vehicle or retries. Otherwise it warns about landing at the
    /// enemy (tank games only) and retries.
    /// </summary>
    public void RestartLevel()
    {
        if (isDead() || isAtFriendAirport())
        {
            return;
        }
        if (SmartFoxManager.allVsAll || SmartFoxManager.bombCarriers || SmartFoxManager.flagGame || isNearFriendAirport())
        {
            if (SmartFoxManager.tanksEnabled || SmartFoxManager.walkEnabled)
            {
                if (SmartFoxManager.isTankEnabled())
                {
                    // A soldier whose parent is named "carrier…" retries directly instead of
                    // choosing.
                    if (transform.parent.gameObject.name.StartsWith("carrier"))
                    {
                        GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
                    }
                    else if (SmartFoxManager.walkEnabled)
                    {
                        // The second option is walking when walking is enabled, and a tank
                        // otherwise.
                        screen.MultiplayerChoice(LanguageScript.Instance.getLanguage("ChooseVehicle"), LanguageScript.Instance.getLanguage("Airplane"), LanguageScript.Instance.getLanguage("Walk"), 20);
                    }
                    else
                    {
                        screen.MultiplayerChoice(LanguageScript.Instance.getLanguage("ChooseVehicle"), LanguageScript.Instance.getLanguage("Airplane"), LanguageScript.Instance.getLanguage("Tank"), 20);
                    }
                }
                else
                {
                    // Tanks are on in this game but not owned, so the player is told and the
                    // mission retries.
                    warnings.setText("You should buy a tank", Color.red, 2);
                    GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
                }
                return;
            }
        }
        if(SmartFoxManager.tanksEnabled)
        {
            warnings.setText(LanguageScript.Instance.getLanguage("LandedAtEnemy"), Color.white, 2);
        }
        GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
    }

    /// <summary>
    /// Set once on landing and never cleared here; it guards ReleaseParachuter, steering and canopy
    /// damage.
    /// </summary>
    bool levelRestarted;
    private void ReleaseParachuter()
    {
        if(levelRestarted)
        {
            return;
        }
        levelRestarted = true;
        screen.MoveCameraFar();
        // The canopy is handed to the parent with its own falling rigidbody and removed after 15
        // seconds.
        Invoke("RestartLevel", 1);
        parachute.parent = getTransform().parent;
        Rigidbody pararigid = parachute.gameObject.AddComponent<Rigidbody>();
        pararigid.isKinematic = false;
        pararigid.useGravity = true;
        pararigid.drag = 1.2f;
        pararigid.angularDrag = 0.1f;
        Destroy(parachute.gameObject, 15);

        // The soldier becomes kinematic, keeps yaw only, and is placed with the same
        // feet-on-ground formula as the on-foot character.
        getRigidbody().isKinematic = true;
        Quaternion originalRotation = Quaternion.Euler(0, getRigidbody().rotation.eulerAngles.y, 0);

        getRigidbody().rotation = originalRotation;
        getTransform().rotation = originalRotation;

        RaycastHit hit;
        if (Physics.Raycast(getTransform().position + Vector3.up * 2f, -Vector3.up, out hit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("myself"))))
        {
            height = Mathf.Max(hit.distance, 0);
            Vector3 target = getTransform().position + Vector3.up * (2 + (getTransform().position.y - soldier.transform.position.y) - height);
            getRigidbody().position = target;
            getTransform().position = target;
        }

        // The safe jump is reported and the achievement unlocked only if the soldier survived the
        // landing.
        if (!isDead())
        {
            network.SafeParachute();
            GameManager.Instance().unlockAchievement(Achievements.SAFEJUMP,"Safe Jump", -1);
        }
    }

    /// <summary>
    /// Ignored once crashed. Enemy-layer contact is a crash, and any other first contact counts as
    /// landing.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        if(crashed)
        {
            return;
        }
        if (collision.gameObject.layer == LayerMask.NameToLayer("enemy"))
        {
            ForceCrash();
        }
        else if(!levelRestarted)
        {
            ReleaseParachuter();
        }
    }

    /// <summary>
    /// Only enemy-layer or "Water" triggers matter; any other trigger is ignored.
    /// </summary>
    public void OnTriggerEnter(Collider collider)
    {
        if (crashed)
        {
            return;
        }
        if (collider.gameObject.layer == LayerMask.NameToLayer("enemy"))
        {
            ForceCrash();
        }
        else if (!levelRestarted && collider.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            ReleaseParachuter();
        }
    }
}
