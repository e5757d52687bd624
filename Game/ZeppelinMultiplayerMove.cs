// The zeppelin of the zeppelin modes: its life and its two rotors, set from the room variables.
using UnityEngine;

public class ZeppelinMultiplayerMove : MonoBehaviour {
	public RotorSmoke[] rotorSmokes;
	/// <summary>
	/// Starts at 1 until the room variables give the zeppelin's life.
	/// </summary>
	public float hitsLeft = 1;
}
