using UnityEngine;

public class SurroundClouds : MonoBehaviour {
	
	private GameObject theGod;
	// Use this for initialization
	void Start () {
		theGod = GameObject.Find ("God");
	}
	
	// Update is called once per frame
	void Update () {
		// Track God's x and z only, keeping this object's own height.
		transform.position = new Vector3 (theGod.transform.position.x,transform.position.y, theGod.transform.position.z);
	}
}
