// The game's own holder of an airplane's sounds ([1] engine, [2] gun, [3] explosion), written from PropellerManager.
using UnityEngine;

public class AirplaneSound : MonoBehaviour {
	public AudioSource[] audioSource;
}
