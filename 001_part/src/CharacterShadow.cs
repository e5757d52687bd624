// The game's own projected shadow (on the light source): keeps pointing at the shown vehicle or pilot, written from its callers.
using UnityEngine;

public class CharacterShadow : MonoBehaviour {
	public GameObject target;

	void LateUpdate() {
		if (target != null) {
			transform.LookAt(target.transform);
		}
	}
}
