// The holder of an airplane's sounds ([1] engine, [2] gun, [3] explosion).
using UnityEngine;

public class AirplaneSound : MonoBehaviour {
	/// <summary>
	/// The slots are read by index, so their order in the inspector matters.
	/// </summary>
	public AudioSource[] audioSource;
}
