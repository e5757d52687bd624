// The capture-the-flag flag: picked up, carried, dropped, returned and captured by touch, and moved by the network.
using UnityEngine;

public class FlagController : MonoBehaviour {
	// true for the flag of the friend airport ("takeoff", team 0), false for the enemy airport's
	public bool friendFlag;
	/// <summary>
	/// currentUser is the carrier's user id, or -1 when no one carries the flag. lastUser keeps the
	/// previous carrier for CurrentOrLastUser.
	/// </summary>
	private int currentUser = -1;
	private int lastUser = -1;
	/// <summary>
	/// True only after a reset; a pickup or drop clears it. It decides whether touching one's own
	/// flag returns it or scores.
	/// </summary>
	private bool atBase = true;
	private MovingAirplane privAirplane;
	private NetworkAirplane privNetwork;

	public int CurrentOrLastUser {
		get { return currentUser != -1 ? currentUser : lastUser; }
	}

	/// <summary>
	/// Both lookups find the object named airplane once and cache the component.
	/// </summary>
	private MovingAirplane movingAirplane {
		get {
			if (privAirplane == null) privAirplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
			return privAirplane;
		}
	}

	private NetworkAirplane network {
		get {
			if (privNetwork == null) privNetwork = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
			return privNetwork;
		}
	}

	private int myId {
		get { return SmartFoxManager.Connection.MySelf.Id; }
	}

	private bool isMyTeams {
		// The friend flag belongs to team 0. On team 1, this is true only for the enemy flag, e.g.
		// false == false.
		get { return friendFlag == (SmartFoxManager.getAirplaneTeam() == 0); }
	}

	void Start() {
		// Subscribes in Start and unsubscribes in OnDestroy, so a destroyed flag stops receiving
		// drop events.
		movingAirplane.OnDropFlag += OnDropFlag;
	}

	void OnDestroy() {
		if (privAirplane != null) privAirplane.OnDropFlag -= OnDropFlag;
	}

	public void FastTrail() {
	}

	public void SlowTrail() {
	}

	private void SetUser(int user) {
		// Only a real carrier is remembered. If carrier 7 drops the flag, lastUser becomes 7, and
		// a later SetUser(-1) keeps it at 7.
		if (currentUser != -1) lastUser = currentUser;
		currentUser = user;
	}

	// taken off a player's model before it is destroyed
	public void HideFromView() {
		transform.parent = movingAirplane.transform.parent;
		gameObject.SetActive(false);
	}

	// back to base; a user id only resets the flag that this user holds, -1 always
	public void ResetFlag(int user) {
		if (user != -1 && user != currentUser) return;
		SetUser(-1);
		atBase = true;
		gameObject.SetActive(true);
		if (friendFlag) movingAirplane.ResetFriendFlag(transform);
		else movingAirplane.ResetEnemyFlag(transform);
	}

	public void AssignToPlayer(NetworkAirplane.State player) {
		GameObject model = player.instanceAirplane;
		// The flag rides on the last vehicle form present, in this order: parachuter over soldier
		// over tank over airplane.
		if (player.instanceTank != null) model = player.instanceTank;
		if (player.instanceFPS != null) model = player.instanceFPS;
		if (player.instanceParachuter != null) model = player.instanceParachuter;
		SetUser(player.userid);
		atBase = false;
		if (model == null) {
			HideFromView();
			return;
		}
		gameObject.SetActive(true);
		transform.parent = model.transform;
		transform.localPosition = Vector3.zero;
		// The flag is shrunk to 0.35 while carried and shown at 0.7 when lying on the ground.
		transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
	}

	public void MoveTo(Vector3 pos, Quaternion rot) {
		SetUser(-1);
		atBase = false;
		gameObject.SetActive(true);
		transform.parent = movingAirplane.transform.parent;
		transform.position = pos;
		transform.rotation = rot;
		transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
	}

	// my vehicle lost the flag it carried
	private void OnDropFlag(int user, bool friendly) {
		// Acts only online and only when the local player is the one carrying this flag.
		if (currentUser == -1 || user != currentUser || !SmartFoxManager.IsConnected() || user != myId) return;
		// The flag stays where it was, upright, and that spot is sent to the others.
		MoveTo(transform.position, Quaternion.identity);
		network.SendFlagDrop(friendFlag, transform.position, transform.rotation);
	}

	// my vehicle touches the flag
	void OnTriggerEnter(Collider other) {
		// Ignored unless the local, living vehicle touches the flag online while flagBegins is not
		// -1. A carried flag can't be touched.
		if (!other.CompareTag("myself") || SmartFoxManager.flagBegins == -1 || !SmartFoxManager.IsConnected() || movingAirplane.isDead()) return;
		if (currentUser != -1) return;
		if (!isMyTeams) {
			SetUser(myId);
			atBase = false;
			movingAirplane.PickupFlag(this);
			// PickupFlag is called once with the flag and once more with the user id and side.
			movingAirplane.PickupFlag(myId, friendFlag);
			network.SendFlagPickUp(friendFlag);
		} else if (!atBase) {
			network.SendFlagReturned(friendFlag, transform.position, transform.rotation);
			ResetFlag(-1);
		} else {
			FlagController otherFlag = friendFlag ? network.enemyFlag : network.friendFlag;
			if (otherFlag != null && otherFlag.currentUser == myId) {
				network.SendFlagCaptured(otherFlag.friendFlag, otherFlag.transform.position, otherFlag.transform.rotation);
				otherFlag.ResetFlag(-1);
			}
		}
	}
}
