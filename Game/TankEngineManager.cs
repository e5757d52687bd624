/*
 * Engine-side state and effects of a tank: wheel spin, engine pitch, firing and explosion sounds,
 * smoke and explosion particles, a name label for remote players, and per-tank stats. Start moves
 * the engine collider under the turret and the aiming point under the cannon so they follow their
 * rotation. In multiplayer, Start replaces maxpower and maneuver with SmartFoxManager values for
 * tankid, and the Get* methods refresh the same way on each call. FadeEngine marks the tank as
 * networked, which shows the label and routes hits and bombs to NetworkAirplane.EnemyFired under
 * the tank's id; before that, hits are only logged.
 */
using UnityEngine;

public class TankEngineManager : MonoBehaviour, Colisionable, EngineManager {
	
	/// <summary>
	/// Zero means no per-tank stats, so Start and the Get* methods keep the inspector values.
	/// </summary>
	public int tankid;
	
    public Transform oculusHead;
    public Transform oculusHeadp {
        get {
            return oculusHead;
        }
    }
	public Transform[] wheels;
	public Transform engineCollider;
	public Transform aiming;
	public Transform canon;
	public Transform torret;
	private bool dualGunValue;
	public bool dualGun {
		get {
			return dualGunValue;
		}
		set {
			dualGunValue = value;
		}
	}
	
	public GameObject colliders;
	
	public BoxCollider[] orugas;
	/// <summary>
	/// Index 1 is the engine loop whose pitch follows speed, index 2 the firing sound and index 3
	/// the explosion sound, so at least four entries are needed.
	/// </summary>
	public AudioSource[] audioSource;
	public ParticleEmitter pe;
	public ParticleEmitter smoke;
	private float accelerationValue;
	
	public float acceleration {
		get {
			return accelerationValue;
		}
		set {
			accelerationValue = value;
		}
	}
	
	private float rotorValue;
	
	public float rotor {
		get {
			return rotorValue;
		}
		set {
			rotorValue = value;
		}
	}
	
	public Transform targetToFollow;
	
	public float maxpower = 40;
	public float maneuver = 1;
	public float damage = 1;
	public float distance = 1;
	public int fuel = 1;
	public float trust = 0;
	
	public float fansurface = 3;
    public float trustcoefficient = 0.05f;
	private float reload = 1;
	
	/// <summary>
	/// Set only by FadeEngine; it gates the label and all network damage reporting.
	/// </summary>
	private bool networkPlayer;
	
	public GUIText playerLabel;
	public string playerName;
	public string id;
	
	
	/// <summary>
	/// SetEnemy changes this to red for enemies; blue is kept otherwise.
	/// </summary>
	private Color fontColor = Color.blue;

	public TankGun gun;
	
	public string textureName;

	public Transform wheelFR;
	
    public Transform wheelFRp {
        get {
            return wheelFR;
        }
    }
	
	public Transform wheelFL;
	
    public Transform wheelFLp {
        get {
            return wheelFL;
        }
    }
	
	public Transform wheelBL;
	
    public Transform wheelBLp {
        get {
            return wheelBL;
        }
    }
	
	
	public Transform wheelBR;
	
    public Transform wheelBRp {
        get {
            return wheelBR;
        }
    }	
	
	public bool isTankFromParachuter;

	// Use this for initialization

	void Start () {
		useGUILayout = false;
		playerLabel.font = (Font) Resources.Load ("AmericanTypewriter", typeof(Font));
		// A base scale of 0.05 × 0.0625 × 0.05 is multiplied by LabelSizes; LabelSizes 2 gives 0.1
		// × 0.125 × 0.1.
		playerLabel.transform.localScale = new Vector3 ( 0.05f, 0.0625f, 0.05f ) * SmartFoxManager.Instance.LabelSizes;
		
		engineCollider.parent = torret;
		aiming.parent = canon;
		
		// network stays null if no airplane object exists, yet the networked gotHit and gotBombed
		// paths call it.
		if ( GameObject.Find ("airplane") != null ) {
			network = (NetworkAirplane) GameObject.Find ("airplane").GetComponent (typeof(NetworkAirplane));
		}
		// Turning the hierarchy off and back on runs OnDisable and OnEnable on every child
		// component.
		gameObject.SetActiveRecursively ( false );
		gameObject.SetActiveRecursively ( true );

		colliders.SetActiveRecursively ( true );
		
		playerLabel.enabled = false;

		if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
			maxpower = SmartFoxManager.getTankMaxSpeed ( tankid );
			maneuver = SmartFoxManager.getTankMaxMan ( tankid );	
		} 

	}

	public void SetEnemy ( bool enemy, string clan, string playerName, string myId, int textureId ) {
		
		fontColor = enemy ? Color.red : Color.blue;
		id = myId;
		this.playerName = playerName;
		if ( clan != null ) {
			// Clan and name are separated by a blank line, so the clan sits above the name.
			playerLabel.text = clan + "\n\n" + playerName;
		} else {
			playerLabel.text = playerName;
		}
	}
	
	private float speed;
	
	void Update () {
		if ( networkPlayer ) {
			// The point 2 units above the tank is projected into the viewport. A z above 0 means
			// it is in front of the camera, and x and y (0 to 1) become the GUIText position.
			Vector3 viewportPoint = Camera.main.WorldToViewportPoint ( transform.position + Vector3.up * 2 );
			if ( viewportPoint.z > 0 ) {
				playerLabel.material.color = fontColor;
				playerLabel.enabled = true;
				playerLabel.transform.position = new Vector2 ( viewportPoint.x, viewportPoint.y );
			} else {
				playerLabel.enabled = false;
			}
		}
		for (int i = 0; i < wheels.Length; i++) {
			// Degrees per frame are speed/50, clamped to ±94 and independent of frame time; speed
			// 500 turns each wheel 10° a frame.
			wheels[i].Rotate (Vector3.right * Mathf.Clamp ( speed / 50, -94, 94), Space.Self);	
		}
	}
	
	public void SetRotorSpeed ( float r ) {
		speed = r;
		
        if ( SmartFoxManager.Instance.listenEngine && audioSource[1].isPlaying ) {
	        // Pitch is 0.5 + speed/45: speed 0 gives 0.5, speed 45 gives 1.5, and from 67.5 up it
	        // stays at the 2 cap.
	        audioSource[1].pitch = Mathf.Clamp ( .5f + speed / 45, .5f, 2);   // da poco pitch si el motor no tiene suficiente fuerza
        }
	}
	
	public float GetTrust ( float airdensity, float speedSquared ) {
		return 0;
	}
	
	public void StopExplode ( ) {
		StopSmoke();
		if ( pe != null ) {
			pe.emit = false;
			pe.ClearParticles();
		}
		acceleration = 0;
		rotor = 0;
	}
	
	public void StopSmoke() {
		if ( smoke != null ) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
	}
	
	public void ExplodeSmall() {
		ExplodeCrash();
	}
	
	public void ExplodeCrash() {
		// An emitting explosion emitter means the crash already ran, so repeat calls return early.
		if ( pe != null && pe.emit ) {
			return;
		}
		
		if ( smoke != null ) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
		if ( pe != null ) {
			pe.emit = true;
	    }
	    
		// Crashing silences the engine loop and starts the explosion sound once.
		if ( audioSource[1].isPlaying ) {
				audioSource[1].Stop();
		}
		if ( SmartFoxManager.Instance.listenFX && !audioSource[3].isPlaying ) {
				audioSource[3].Play();
		}
		
	}
	
	public void BeginSmoke() {
		if ( smoke != null && ! smoke.emit ) {
			smoke.emit = true;
		}
	}

	public void FireBullet() {
        if ( SmartFoxManager.Instance.listenFX && ! audioSource[2].isPlaying ) {
    		audioSource[2].Play ();
	    }
	}
	public void FireBullet(Vector3 pos, Vector3 dir) {
	}
	
	private NetworkAirplane network; 
	
	public void FireBullet ( Vector3 pos, Vector3 dir, string playerId, float distance, float damage ) {
		FireBullet ();
		// Only the sound is played here; TankGun spawns and launches the shell.
		gun.Fire ( pos, dir, playerId, distance, damage );
	}
	
	public void FadeEngine ( ) {
		networkPlayer = true;
		// The rigidbody becomes non-kinematic, so physics moves the tank from now on.
		rigidbody.isKinematic = false;
        if ( SmartFoxManager.Instance.listenEngine && ! audioSource[1].isPlaying ) {
	        audioSource[1].Play();
        }
	}
	
	public void EnableWheels ( ) {
		// Each track box collider gets depth 0.5 while its width and height are kept.
		for ( int i = 0; i < orugas.Length; i++ ) {
			Vector3 size = orugas[i].size;
			size.z = 0.5f;
			orugas[i].size = size;
		}
	}
	
	public void DisplayAirplane ( bool show ) {
		// Every collider is tagged and layered "myself", which TankBombTrajectory treats as the
		// local player: blasts call SetScreen.gotBombed instead of damaging these colliders.
		colliders.SetActiveRecursively ( true );
		Collider[] cs = colliders.GetComponentsInChildren<Collider> ();
		foreach ( Collider c in cs ) {
			c.tag = "myself";
			c.gameObject.layer = LayerMask.NameToLayer ( "myself" );
		}
		
	}
	
	public float GetWingAngle ( ) {
		return 0;
	}


	public MovingCharacter getMovingCharacter ()
	{
        return null;
	}

	public void gotHit ( float power ) {
		SmartFoxManager.Log ( "got hit tankengine" ) ;
		// Hits on a tank that is not yet networked, or that came from a parachuter, are only
		// logged.
		if ( ! networkPlayer || isTankFromParachuter ) {
			return;
		}
		network.EnemyFired ( id, power, null );
		
	}

	public void gotHit ( float power, string where ) {
		SmartFoxManager.Log ( "got hit tankengine in " + where ) ;
		if ( ! networkPlayer || isTankFromParachuter ) {
			return;
		}
		network.EnemyFired ( id, power, where );
	}

	public void gotBombed ( string byWho, float damage ) {
		SmartFoxManager.Log ( "got bombed tankengine by" + byWho ) ;
		if ( ! networkPlayer || isTankFromParachuter ) {
			return;
		}
		// A bomb always reports power 50; the damage argument is not passed on.
		network.EnemyFired ( id, 50, null );
	}

    public string getName ()
    {
        return playerName;
    }

    public string getId ()
    {
        return id;
    }
    
    public float GetMaxPower() {
    	// In multiplayer each call overwrites the public field too, so direct reads afterwards see
    	// the SmartFoxManager value.
    	if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
    		maxpower = SmartFoxManager.getTankMaxSpeed ( tankid );
    	}
    	return maxpower;
    }
    
    public float GetManeuver() {
    	if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
    		maneuver = SmartFoxManager.getTankMaxMan ( tankid );
    	}
    	return maneuver;
    }
    
    public float GetDistance() {
    	if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
    		distance = SmartFoxManager.getTankMaxDistance ( tankid );
    	}
    	return distance;
    }
    public float GetReload() {
    	if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
    		reload = SmartFoxManager.getTankMaxReload ( tankid );
    	}
    	return reload;
    }
    public float GetDamage() {
    	if ( tankid != 0 && SmartFoxManager.IsMultiplayer ) {
    		damage = SmartFoxManager.getTankMaxDamage ( tankid );
    	}
    	return damage;
    }
    
    public int GunShoot () {
    	return 100000;
    }
}
