// The soldier animation (on parachuterPre): tilts the upper body as the player looks up and down.
using UnityEngine;

public class AnimationController : MonoBehaviour {
	public MovingCharacterFPS controller;
	public Transform toppart;
	public new Rigidbody rigidbody;

	void LateUpdate() {
		if (controller != null && toppart != null) {
			// Runs after animation each frame and adds the look pitch, converted from radians to
			// degrees.
			toppart.Rotate(controller.rotationUpAmount * Mathf.Rad2Deg, 0, 0);
		}
	}
}
