// The airplane bomb (on the bomb prefabs): falls, explodes on contact and damages what is near.
using UnityEngine;
using System.Collections.Generic;

public class BombTrajectory : MonoBehaviour {
	public bool bombEnabled = true;
	public GameObject explosion;
	public float damage = 1;
	public float radius = 10;
	public string playerId;
	/// <summary>
	/// The tag of the dropper's objects, which this bomb never hits. It is empty for the local
	/// player's own bombs.
	/// </summary>
	public string ignoreCollision;
	public BombCamera bombCamera;

	void Awake() {
		if (string.IsNullOrEmpty(playerId) && SmartFoxManager.IsConnected()) {
			playerId = "" + SmartFoxManager.Connection.MySelf.Id;
		}
	}

	/// <summary>
	/// Online, a bomb without an owner id takes the local user's id. The bomb is reparented under
	/// BaseGame, and the bomb camera is pointed at it.
	/// </summary>
	public void ResetBomb(BombCamera bombCamera) {
		if (string.IsNullOrEmpty(playerId) && SmartFoxManager.IsConnected()) {
			playerId = "" + SmartFoxManager.Connection.MySelf.Id;
		}
		this.bombCamera = bombCamera;
		transform.parent = BaseSceneManager.Instance.baseGame.transform;
		bombCamera.FollowBomb(this);
	}

	// a bomb dropped by someone else (AI or another player) carries the dropper's tag
	private bool isForeign {
		get { return !string.IsNullOrEmpty(ignoreCollision); }
	}

	private bool ignores(Collider col) {
		GameObject go = col.gameObject;
		// Ignored colliders are the bomb itself, colliders on its own rigidbody, the dropper's
		// tag, and, for the local player's own bombs, anything tagged myself.
		return go == gameObject || (rigidbody != null && col.attachedRigidbody == rigidbody)
			|| go.tag == ignoreCollision || (!isForeign && go.tag == "myself");
	}

	void Update() {
		if (!bombEnabled || rigidbody == null || rigidbody.isKinematic) {
			return;
		}
		// Casts ahead along the velocity by one frame's travel plus 1 unit to catch surfaces a
		// fast bomb would cross between frames. For example, at 50 units/s and 0.02 s per frame it
		// checks 2 units.
		float step = rigidbody.velocity.magnitude * Time.deltaTime + 1f;
		foreach (RaycastHit hit in Physics.RaycastAll(transform.position, rigidbody.velocity, step)) {
			if (!ignores(hit.collider)) {
				Explode(hit.point);
				return;
			}
		}
	}

	void OnTriggerEnter(Collider col) {
		if (bombEnabled && !ignores(col)) {
			Explode(transform.position);
		}
	}

	void OnCollisionEnter(Collision c) {
		if (bombEnabled && !ignores(c.collider)) {
			Explode(transform.position);
		}
	}

	private void Explode(Vector3 pos) {
		// Cleared first, so the raycast, trigger and collision paths can't explode the same bomb
		// again before it is destroyed.
		bombEnabled = false;
		// online, only the dropper reports what its bomb hit; the victims report themselves
		bool mine = !SmartFoxManager.IsConnected() || playerId == "" + SmartFoxManager.Connection.MySelf.Id;
		List<Colisionable> done = new List<Colisionable>();
		bool meHit = false;
		// The blast radius scales with damage: radius 10 and damage 1.5 give a 15-unit sphere.
		foreach (Collider col in Physics.OverlapSphere(pos, radius * damage)) {
			if (ignores(col)) {
				continue;
			}
			GameObject go = col.gameObject;
			// The local player is notified only once through SetScreen.gotBombed, even when
			// several of its colliders are in range.
			if (go.tag == "myself") {
				if (!meHit) {
					meHit = true;
					GameObject.Find("cameraHolder").GetComponent<SetScreen>().gotBombed(pos, playerId);
				}
				continue;
			}
			Rigidbody rb = col.attachedRigidbody;
			Colisionable c = (Colisionable)go.GetComponent(typeof(Colisionable));
			// A collider on a child part falls back to the Colisionable on its rigidbody's object.
			// The done list keeps a target with several colliders from being damaged twice.
			if (c == null && rb != null) {
				c = (Colisionable)rb.gameObject.GetComponent(typeof(Colisionable));
			}
			if (mine && c != null && !done.Contains(c)) {
				done.Add(c);
				c.gotBombed(playerId, damage);
			}
			// Every non-enemy body in range is also pushed by the blast, whoever dropped the bomb.
			if (rb != null && go.tag != "enemy") {
				rb.AddExplosionForce(5, pos, 10, 2, ForceMode.VelocityChange);
			}
		}
		if (explosion != null) {
			GameObject ex = ObjectInstantiator.Instantiate(explosion, pos, Quaternion.identity) as GameObject;
			if (SmartFoxManager.Instance.listenFX && ex.audio != null) {
				ex.audio.Play();
			}
			Destroy(ex, 10f);
		}
		// Destroying the bomb runs OnDestroy, which releases the bomb camera.
		Destroy(gameObject);
	}

	void OnDestroy() {
		if (bombCamera != null) {
			bombCamera.Exploded(this);
		}
	}
}
