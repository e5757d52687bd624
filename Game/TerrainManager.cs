// The terrain manager: the weather shown over the terrain and the sky's lights.
using UnityEngine;

public class TerrainManager : MonoBehaviour {
	public GameObject rain;
	public GameObject snow;

	void Start() {
		// Applies the weather SmartFoxManager already holds when the terrain starts.
		ChangeWeather(SmartFoxManager.weather);
	}

	public void ChangeWeather(WeatherType weather) {
		// Unassigned effects are skipped; Sun hides both.
		if (rain != null) rain.SetActive(weather == WeatherType.Rain);
		if (snow != null) snow.SetActive(weather == WeatherType.Snow);
	}

	public Light[] getUniStormLights() {
		return new Light[0];
	}
}
