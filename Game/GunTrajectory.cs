// The machine gun (on "enemygun", "gun" and "fpsGun"): a shot is a ray that hits the first collider in range.
using UnityEngine;

/// <summary>
/// Shots from the local player are never stopped by their own "myself" collider, but shots from
/// others can hit it, and either kind can land on a Colisionable.
/// </summary>
public class GunTrajectory : MonoBehaviour, Weapon {
	public float range = 300f;
	private int layermarkValue = -1025;
	private NetworkAirplane network;
	private SetScreen mycamara;

	public int layermark {
		get { return layermarkValue; }
		set { layermarkValue = value; }
	}

	/// <summary>
	/// Runs the local shot first, then sends the same origin and direction through the
	/// NetworkAirplane on the "airplane" object, looked up once and cached in network.
	/// </summary>
	public void FireWithNetwork(Vector3 pos, Vector3 dir, int layer, float distance, float damage) {
		Shoot(pos, dir, layer, distance, damage, true);
		if (network == null) {
			network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		}
		network.Fire(pos, dir);
	}

	/// <summary>
	/// A remote player's shot is not marked as mine, so it can land on the local player's "myself"
	/// collider.
	/// </summary>
	public void Fire(Vector3 pos, Vector3 dir, int layer, float distance, float damage) {
		Shoot(pos, dir, layer, distance, damage, false);
	}

	// the player's own shots pass through the player's own vehicle
	private void Shoot(Vector3 pos, Vector3 dir, int layer, float distance, float damage, bool mine) {
		RaycastHit hit = new RaycastHit();
		bool found = false;
		// RaycastAll gives no order, so the loop keeps the nearest acceptable hit; the reach is
		// range times distance, e.g. 300 × 0.5 = 150 units.
		foreach (RaycastHit h in Physics.RaycastAll(pos, dir, range * distance, layer)) {
			if ((!mine || !h.collider.CompareTag("myself")) && (!found || h.distance < hit.distance)) {
				hit = h;
				found = true;
			}
		}
		if (!found) {
			return;
		}
		GameObject go = hit.collider.gameObject;
		// Only a remote shot gets here with a "myself" hit; the damage goes to the SetScreen on
		// "cameraHolder", cached after the first lookup.
		if (go.CompareTag("myself")) {
			if (mycamara == null) {
				mycamara = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
			}
			mycamara.gotHit(damage);
			return;
		}
		Colisionable c = (Colisionable)go.GetComponent(typeof(Colisionable));
		// A child collider without Colisionable falls back to the one on its attached rigidbody's
		// object.
		if (c == null && hit.collider.attachedRigidbody != null) {
			c = (Colisionable)hit.collider.attachedRigidbody.gameObject.GetComponent(typeof(Colisionable));
		}
		if (c == null) {
			return;
		}
		if (SmartFoxManager.IsConnected()) {
			if (network == null) {
				network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
			}
			// Online, a hit on an id that NetworkAirplane reports as immune does nothing.
			if (network.IsImmune(c.getId())) {
				return;
			}
		}
		c.gotHit(damage, go.name);
	}
}
