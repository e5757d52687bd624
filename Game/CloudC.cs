// The cloud generator ("Cloud_Generator"): clouds drift with the wind, in step with the match's clock.
using UnityEngine;

public class CloudC : MonoBehaviour {
	public Vector3 wind = new Vector3(2, 0, 0);
	private Vector3 startPosition;
	private bool loaded;

	public void LoadWeather() {
		// The start position is taken only once, so every later sync measures from the same place.
		if (!loaded) {
			loaded = true;
			startPosition = transform.position;
		}
	}

	// the server says the match began this long ago
	public void MoveTimeForward(int milliseconds) {
		LoadWeather();
		// The offset is wind times elapsed seconds: 2 u/s over 30000 ms moves the clouds 60 units.
		transform.position = startPosition + wind * (milliseconds / 1000f);
	}

	void Update() {
		// Clouds stay still until the weather is loaded.
		if (loaded) {
			transform.position += wind * Time.deltaTime;
		}
	}
}
