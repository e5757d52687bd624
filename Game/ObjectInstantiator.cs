// The instantiation helper.
using UnityEngine;

/// <summary>
/// Passes straight to Object.Instantiate, with or without a position and rotation.
/// </summary>
public static class ObjectInstantiator {
	public static Object Instantiate(Object original) {
		return Object.Instantiate(original);
	}

	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		return Object.Instantiate(original, position, rotation);
	}
}
