// The airport state (on "airport" and "airportenemy"): counts its destroyed hangars.
using UnityEngine;

public class HangarStatus : MonoBehaviour {

	/// <summary>
	/// Registers the airport under its object name in BaseSceneManager's objectList, when a scene
	/// manager exists.
	/// </summary>
	void Start() {
		if (BaseSceneManager.Instance != null) {
			BaseSceneManager.Instance.objectList[gameObject.name] = gameObject;
		}
	}

	public int CountUnderAttack() {
		int count = 0;
		// Inactive children are included, which matters because Killed deactivates a hangar.
		foreach (HangarCollider hangar in GetComponentsInChildren<HangarCollider>(true)) {
			if (hangar.destroyed) count++;
		}
		return count;
	}

	public bool IsAirportDestroyed() {
		HangarCollider[] hangars = GetComponentsInChildren<HangarCollider>(true);
		// An airport with no hangars never counts as destroyed; with 3, all 3 must be destroyed.
		return hangars.Length > 0 && CountUnderAttack() == hangars.Length;
	}
}
