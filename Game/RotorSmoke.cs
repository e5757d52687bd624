// The zeppelin rotor: smokes when it has no hits left (ZeppelinMultiplayerMove.rotorSmokes).
using UnityEngine;

public class RotorSmoke : MonoBehaviour {
	public float hitsLeft {
		// Smokes at zero or fewer hits left; without an emitter, nothing happens.
		set { if (particleEmitter != null) particleEmitter.emit = value <= 0; }
	}
}
