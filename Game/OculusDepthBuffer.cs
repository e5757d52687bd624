/*
 * On Oculus builds, the camera clears to a solid colour.
 */
using UnityEngine;

public class OculusDepthBuffer : MonoBehaviour {

	void Awake () {
		if(SmartFoxManager.isOculus)
			camera.clearFlags = CameraClearFlags.SolidColor;
	}
}
