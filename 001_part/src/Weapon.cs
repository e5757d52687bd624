// The game's own interface of the player's guns (on "gun", "fpsGun" and "tankGun"), written from its callers.
using UnityEngine;

public interface Weapon {
	int layermark { get; set; }
	void FireWithNetwork(Vector3 pos, Vector3 dir, int layer, float distance, float damage);
}
