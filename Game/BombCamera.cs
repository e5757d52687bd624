// The bomb camera: follows the last dropped bomb or shell until it explodes.
using UnityEngine;

public class BombCamera : MonoBehaviour {
	public Vector3 offset = new Vector3(0, 4, -8);
	/// <summary>
	/// The transform being followed; it is null while the camera is idle.
	/// </summary>
	private Transform target;

	public void FollowBomb(BombTrajectory bomb) {
		Follow(bomb.transform);
	}

	public void FollowBomb(TankBombTrajectory bomb) {
		Follow(bomb.transform);
	}

	public void Exploded(BombTrajectory bomb) {
		Stop(bomb.transform);
	}

	public void Exploded(TankBombTrajectory bomb) {
		Stop(bomb.transform);
	}

	private void Follow(Transform t) {
		target = t;
		if (camera != null) camera.enabled = true;
	}

	private void Stop(Transform t) {
		// Only the bomb currently followed can stop the camera. An older bomb that explodes after
		// a newer one was dropped leaves the camera on the newer one.
		if (target != t) return;
		target = null;
		if (camera != null) camera.enabled = false;
	}

	/// <summary>
	/// Runs after movement, so the camera sits at the bomb's latest position plus offset, by
	/// default (0,4,-8), and looks at it.
	/// </summary>
	void LateUpdate() {
		if (target == null) return;
		transform.position = target.position + offset;
		transform.LookAt(target);
	}
}
