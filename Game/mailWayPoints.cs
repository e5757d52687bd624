/*
 * Gives every descendant transform of this object except itself to the linked SeekProtection as a
 * waypoint, in child-search order.
 */
using UnityEngine;

public class mailWayPoints : MonoBehaviour {
	public SeekProtection seekProtection;
	// Use this for initialization
	void Start () {
		Component[] objs=transform.gameObject.GetComponentsInChildren(typeof(Transform));
		foreach(Transform trans in objs){
			if(trans!=this.transform){
				seekProtection.AddTransforms(trans);
			}
		}
	}
}
