// The underwater effect; the game only holds references to it (MovingAirplane.underWater, MovingCharacter.underwater).
using UnityEngine;

/// <summary>
/// Empty: it adds no behaviour to its object.
/// </summary>
public class Underwater : MonoBehaviour {
}
