// The aircraft carrier of the carrier modes (id 0 left, 1 right): its spawn, map icon, capture bar and life.
using UnityEngine;

public class CarrierMultiplayerMove : MonoBehaviour, Colisionable {
	public int carrierId;
	public Transform spawnPosition;
	public GameObject icon;
	public Transform captureBar;
	public float hitsLeft = 1;
	private double percentage;
	private Vector3 startPosition;
	private Quaternion startRotation;

	void Awake() {
		// Remembered so ImmediatePositionCarrier returns the carrier to where the scene placed it.
		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	// capture progress 0..1 from the room variable carrier<id>
	public double PercentageBar {
		get { return percentage; }
		set {
			percentage = value;
			if (captureBar != null) {
				Vector3 s = captureBar.localScale;
				// Only the x scale changes, so 0.5 fills half the bar.
				s.x = (float)value;
				captureBar.localScale = s;
			}
		}
	}

	// the left carrier belongs to team 0, the right one to team 1; in a dogfight every carrier is a friend
	public bool IsFriend() {
		return SmartFoxManager.allVsAll || (carrierId == 0) == (SmartFoxManager.getAirplaneTeam() == 0);
	}

	public void ImmediatePositionCarrier() {
		transform.position = startPosition;
		transform.rotation = startRotation;
	}

	public string getName() {
		return gameObject.name;
	}

	public string getId() {
		// Carriers have no network id.
		return null;
	}

	/// <summary>
	/// Bullets do nothing to a carrier; only bombs count.
	/// </summary>
	public void gotHit(float power) {
	}

	public void gotHit(float power, string where) {
	}

	public void gotBombed(string byWho, float damage) {
		// Only in the bomb-carriers mode, and the local object named airplane passes the hit on to
		// the network.
		if (SmartFoxManager.bombCarriers) {
			((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).BombCarrier(carrierId, damage);
		}
	}
}
