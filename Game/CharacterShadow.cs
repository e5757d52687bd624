// The projected shadow (on the light source): keeps pointing at the shown vehicle or pilot.
using UnityEngine;

public class CharacterShadow : MonoBehaviour {
	public GameObject target;

	void LateUpdate() {
		if (target != null) {
			// Done in LateUpdate so it aims at where the target ends up this frame.
			transform.LookAt(target.transform);
		}
	}
}
