// The tracer line in the cockpit view: flashes at its x offset on each shot.
using UnityEngine;

public class BulletLine : MonoBehaviour {
	public float origX;
	public float origXStarts;
	public float showTime = 0.1f;

	void Awake() {
		// DrawBulletLine puts the line back at origX, which starts at the x where it was placed.
		origXStarts = transform.localPosition.x;
		origX = origXStarts;
		if (renderer != null) renderer.enabled = false;
	}

	public void DrawBulletLine() {
		Vector3 p = transform.localPosition;
		p.x = origX;
		transform.localPosition = p;
		if (renderer != null) renderer.enabled = true;
		// Restarts the hide timer, so rapid fire keeps the line visible until showTime after the
		// last shot.
		CancelInvoke("HideBulletLine");
		Invoke("HideBulletLine", showTime);
	}

	private void HideBulletLine() {
		if (renderer != null) renderer.enabled = false;
	}
}
