/*
 * Orbits the object around the world origin at 20 degrees per second, about the up axis for 0 or
 * any unknown value, right for 1 and left for 2.
 */
using UnityEngine;

public class RotateAnimation : MonoBehaviour {

	int axis;

	// Update is called once per frame
	void Update () {
		switch(axis) {
		case 0:
			transform.RotateAround(Vector3.zero, Vector3.up, 20 * Time.deltaTime);
			break;
		case 1:
			transform.RotateAround(Vector3.zero, Vector3.right, 20 * Time.deltaTime);
	    	break;
		case 2:
			transform.RotateAround(Vector3.zero, Vector3.left, 20 * Time.deltaTime);
    		break;
		default:
			transform.RotateAround(Vector3.zero, Vector3.up, 20 * Time.deltaTime);
    		break;
		}
	}
}
