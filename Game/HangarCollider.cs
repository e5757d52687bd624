// The hangar: a bomb destroys it (online the server decides).
using UnityEngine;

public class HangarCollider : MonoBehaviour, Colisionable {
	public bool destroyed;

	public string getName() {
		return gameObject.name;
	}

	public string getId() {
		return null;
	}

	/// <summary>
	/// Gunfire does not harm a hangar.
	/// </summary>
	public void gotHit(float power) {
	}

	public void gotHit(float power, string where) {
	}

	/// <summary>
	/// Repeat bombs on a destroyed hangar are ignored; in a live game room the hangar falls only
	/// when SmartFoxManager.DecideHangar later calls Killed.
	/// </summary>
	public void gotBombed(string byWho, float damage) {
		if (destroyed) {
			return;
		}
		if (SmartFoxManager.IsMultiplayer) {
			((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).GotBombed(gameObject.name, byWho, damage);
		} else {
			Killed();
		}
	}

	public void Killed() {
		destroyed = true;
		gameObject.SetActive(false);
	}
}
