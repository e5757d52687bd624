// The game's own zeppelin rotor: smokes when it has no hits left (ZeppelinMultiplayerMove.rotorSmokes), written from its callers.
using UnityEngine;

public class RotorSmoke : MonoBehaviour {
	public float hitsLeft {
		set { if (particleEmitter != null) particleEmitter.emit = value <= 0; }
	}
}
