// The gun of another player's airplane: replays its shots as tracers (the hits come by the network).
using UnityEngine;

public class AirplaneGun : MonoBehaviour {
	public string id;
	public string playerName;
	public GameObject tracer;

	/// <summary>
	/// Without a tracer prefab, shots are not shown at all.
	/// </summary>
	public void Fire(Vector3 pos, Vector3 dir) {
		if (tracer == null) {
			return;
		}
		GameObject shot = (GameObject)ObjectInstantiator.Instantiate(tracer, pos, Quaternion.LookRotation(dir));
		// The tracer is only visual and is removed after 0.3 seconds.
		Destroy(shot, 0.3f);
	}
}
