// The interface of the player's guns (on "gun", "fpsGun" and "tankGun").
using UnityEngine;

public interface Weapon {
	int layermark { get; set; }
	/// <summary>
	/// Arguments in order: origin, direction, layer, distance and damage.
	/// </summary>
	void FireWithNetwork(Vector3 pos, Vector3 dir, int layer, float distance, float damage);
}
