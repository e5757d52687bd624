// The carrier countdown; the game only holds a reference to it (MovingAirplane.countDown).
using UnityEngine;

/// <summary>
/// Has no behaviour; only the component itself is referenced.
/// </summary>
public class CarrierCountDown : MonoBehaviour {
}
