// The base of the player's vehicles (airplane, tank, parachuter, soldier).
using UnityEngine;
using System;

/// <summary>
/// Abstract members hold each vehicle's behaviour, while the shared code here keeps ammo counts
/// tied to HUD labels and works out whether the vehicle stands at an airport.
/// </summary>
public abstract class MovingCharacter : MonoBehaviour {
	public event Action OnDropFlag;

	// set by MovingAirplane
	public float hitNumber;
	public bool bombWeights;
	public bool closeUp;
	public PackedSprite speedText, heightText, altimeterSmall;
	public SpriteText bombText, fireText;
	public Transform dotInMap, weatherFloor;
	public GameObject bomb;
	public BombCamera bombCamera;
	public NetworkAirplane network;
	public GameObject targetToFollow;
	public Underwater underwater;
	public Joystick leftJoystick, rightJoystick;

	// set by the subclass
	public int initNumberOfBombs, initNumberOfFires;
	private int bombs, fires;
	// the HUD labels handed over show the counts
	public int numberOfBombs {
		get { return bombs; }
		// Assign through the property, not the backing field, or the HUD label falls out of step;
		// a null label is skipped.
		set { bombs = value; if (bombText != null) bombText.Text = string.Empty + value; }
	}
	public int numberOfFires {
		get { return fires; }
		set { fires = value; if (fireText != null) fireText.Text = string.Empty + value; }
	}
	public EngineManager rotor;
	protected ShowHideAirplane sc;
	protected SetScreen screen;
	protected WarningMessages warnings;
	protected Weapon bullet;
	protected float height, ea, maxspeed;
	protected bool brake, controlReleased;
	protected GameObject currentlyObjectHit;
	protected Vector3 dotPosition;

	private PackedSprite privMap;
	// the minimap lives on MovingAirplane, on the same object
	public PackedSprite map {
		// Retried on every read while no MovingAirplane is found, then cached.
		get {
			if (privMap == null) {
				MovingAirplane ma = GetComponent<MovingAirplane>();
				if (ma != null) privMap = ma.map;
			}
			return privMap;
		}
	}

	public abstract int dropBomb();
	public abstract int fireBullet();
	public abstract void ForceCrash();
	public abstract float getMaxSpeed();
	public abstract void gotBombed(Vector3 pos, string id);
	public abstract void gotHit(float power, string id, string playerName, string where);
	public abstract bool isAirplaneGrounded();
	public abstract bool isRealCrash();
	public abstract void RepairAirplane(string message);
	public abstract void setReverse(bool reverse);
	public abstract void StartEngine();
	public abstract void InitializeCharacter();

	public virtual void setMaxSpeed(float sp) {
		maxspeed = sp;
	}

	public virtual bool isAtFriendAirport() {
		return isAtAirport(0);
	}

	public bool isAtEnemyAirport() {
		return isAtAirport(1);
	}

	// grounded on the runway or carrier of my team (0) or of the other team (1)
	private bool isAtAirport(int side) {
		// Only a grounded vehicle that is touching something can be at an airport.
		if (!isAirplaneGrounded() || currentlyObjectHit == null) {
			return false;
		}
		int team = SmartFoxManager.getAirplaneTeam();
		if (currentlyObjectHit.name == "takeoff" || currentlyObjectHit.name == "takeoffenemy") {
			int runwayTeam = currentlyObjectHit.name == "takeoff" ? 0 : 1;
			// "takeoff" is team 0's runway and "takeoffenemy" team 1's; in all-vs-all every runway
			// is friendly and none is enemy, otherwise e.g. a team 1 vehicle on "takeoff" is at
			// the enemy airport.
			return side == 0 ? (SmartFoxManager.allVsAll || runwayTeam == team) : (!SmartFoxManager.allVsAll && runwayTeam != team);
		}
		// Carriers count only once carrierBegins is not -1; the first carrier whose tag matches
		// decides through IsFriend.
		if (SmartFoxManager.carrierBegins != -1 && network != null && network.carriers != null) {
			for (int i = 0; i < network.carriers.Length; i++) {
				if (currentlyObjectHit.CompareTag(network.carriers[i].tag)) {
					return network.carriers[i].IsFriend() == (side == 0);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the properties, so both HUD labels refresh along with the counts.
	/// </summary>
	public virtual void Reload() {
		numberOfBombs = initNumberOfBombs;
		numberOfFires = initNumberOfFires;
	}

	public virtual bool isFireAllowed() {
		return true;
	}

	public virtual void ReleaseControl() {
		controlReleased = true;
	}

	public void DropFlag() {
		if (OnDropFlag != null) {
			OnDropFlag();
		}
	}

	public float getSpeed() {
		return ea;
	}

	public bool isDead() {
		// Dead once hitNumber is zero or below.
		return hitNumber <= 0;
	}

	public bool setBrake() {
		// Toggles the brake and returns its new state.
		brake = !brake;
		return brake;
	}
}
