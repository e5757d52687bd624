// The game's own zeppelin rotor: smokes when it has no hits left (ZeppelinMultiplayerMove.rotorSmokes), written from its callers.
using UnityEngine;

public class RotorSmoke : MonoBehaviour {
	private float hits = 1;

	public float hitsLeft {
		get { return hits; }
		set {
			hits = value;
			if (particleEmitter != null) particleEmitter.emit = hits <= 0;
		}
	}
}
