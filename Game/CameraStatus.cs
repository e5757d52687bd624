/*
 * Snapshot of a camera object's active flag and, when it has an AudioListener, that listener's
 * enabled state; audioActive stays false if there is none.
 */
using UnityEngine;

public class CameraStatus {
	
	public GameObject go;
	public bool active;
	public bool audioActive;
	
	
	public CameraStatus (GameObject camera){
		go = camera;
		active = camera.active;
		AudioListener audioListener = go.GetComponent<AudioListener> ();
		if (audioListener != null) {
			audioActive = audioListener.enabled;
		}
	}
	
}
