using UnityEngine;

public class RingRotate : MonoBehaviour {

	public M1Script myScript;
	bool gone;
	public float rotateSpeed = -15.0f;

	// Use this for initialization
	void Start () {
		myScript = (M1Script)GameObject.Find("M1").GetComponent(typeof(M1Script));	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(0,0, rotateSpeed * Time.deltaTime);
	}
	
	void OnTriggerEnter(Collider c) {
		SmartFoxManager.LogError("trigger enter");
		// Only the first trigger counts, so several colliders entering still call NextRing just
		// once.
		if (gone) {
			return;
		}
		this.gone=true;
		myScript.NextRing();
	}
}
