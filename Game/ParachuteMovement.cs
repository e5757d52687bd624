// The parachuter/soldier model (parachuterPre): its empty engine for the player, and the remote player's label, shots and hits.
using UnityEngine;

/// <summary>
/// As EngineManager it gives fixed values for a person; as a remote player it places a name label,
/// plays and fires its shots and reports hits on it.
/// </summary>
public class ParachuteMovement : MonoBehaviour, EngineManager, Colisionable {
	public bool isFPS;
	public Transform soldier;
	public Transform aim;
	public Transform headTarget;
	public Transform parachute;
	public Transform toppart;
	public AudioSource[] audioSource;
	public AirplaneGun gun;
	public GUIText playerLabel;

	public string playerName;
	public string id;
	private bool networkPlayer;
	private Color fontColor = Color.blue;
	private NetworkAirplane network;

	// a person has no engine
	private float rotorValue, accelerationValue;
	private bool dualGunValue;
	public float rotor { get { return rotorValue; } set { rotorValue = value; } }
	public float acceleration { get { return accelerationValue; } set { accelerationValue = value; } }
	public bool dualGun { get { return dualGunValue; } set { dualGunValue = value; } }
	public Transform wheelFRp { get { return null; } }
	public Transform wheelFLp { get { return null; } }
	public Transform wheelBRp { get { return null; } }
	public Transform wheelBLp { get { return null; } }
	public Transform oculusHeadp { get { return headTarget; } }
	public void SetRotorSpeed(float r) { rotor = r; }
	/// <summary>
	/// Zero thrust, power and wing angle, with a maneuver factor of 1.
	/// </summary>
	public float GetTrust(float airdensity, float speedSquared) { return 0; }
	public float GetMaxPower() { return 0; }
	public float GetManeuver() { return 1; }
	public float GetWingAngle() { return 0; }
	public int GunShoot() { return 0; }
	public void ExplodeSmall() { }
	public void ExplodeCrash() { }
	public void BeginSmoke() { }
	public void StopSmoke() { }
	public void StopExplode() { }

	public void FireBullet() {
		// Plays the first audio source only if effects sound is on and it isn't already playing,
		// so rapid fire doesn't restart the clip.
		if (SmartFoxManager.Instance.listenFX && audioSource != null && audioSource.Length > 0 && !audioSource[0].isPlaying) {
			audioSource[0].Play();
		}
	}

	public void FireBullet(Vector3 pos, Vector3 dir) {
		FireBullet();
		if (gun != null) {
			// The gun gets this player's id and name right before each shot.
			gun.id = id;
			gun.playerName = playerName;
			gun.Fire(pos, dir);
		}
	}

	public void DisplayAirplane(bool show) {
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = show;
		}
	}

	public void SetEnemy(bool enemy, string clan, string playerName, string myId, int textureId) {
		// Red for an enemy, blue otherwise; Update paints the label with it.
		fontColor = enemy ? Color.red : Color.blue;
		id = myId;
		this.playerName = playerName;
		if (playerLabel != null) {
			// With a clan the label reads the clan, two line breaks, then the name.
			playerLabel.text = clan == null ? playerName : clan + "\n\n" + playerName;
		}
	}

	public void ActivateNetworkPlayer() {
		// Turns on the label in Update and hit reporting in gotHit; network stays null if no
		// "airplane" object exists.
		networkPlayer = true;
		GameObject airplane = GameObject.Find("airplane");
		if (airplane != null) {
			network = (NetworkAirplane)airplane.GetComponent(typeof(NetworkAirplane));
		}
	}

	void Update() {
		if (!networkPlayer || playerLabel == null || Camera.main == null) {
			return;
		}
		// Projects a point 2 units above the model into viewport space, which GUIText uses
		// directly; z ≤ 0 means behind the camera, so the label is hidden.
		Vector3 pos = Camera.main.WorldToViewportPoint(transform.position + Vector3.up * 2);
		playerLabel.enabled = pos.z > 0;
		if (pos.z > 0) {
			playerLabel.material.color = fontColor;
			playerLabel.transform.position = new Vector2(pos.x, pos.y);
		}
	}

	public string getName() {
		return playerName;
	}

	public string getId() {
		return id;
	}

	public void gotHit(float power) {
		gotHit(power, null);
	}

	public void gotHit(float power, string where) {
		// A hit is only reported through EnemyFired with this player's id; nothing changes
		// locally, and a model not marked as remote ignores it.
		if (networkPlayer && network != null) {
			network.EnemyFired(id, power, where);
		}
	}

	// a bomb is reported by its victim
	public void gotBombed(string byWho, float damage) {
	}
}
