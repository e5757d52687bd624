// The tank HUD (child of "guiManager").
using UnityEngine;

/// <summary>
/// Only holds the two joystick references; it has no behaviour.
/// </summary>
public class TankHudManager : MonoBehaviour {
	public Joystick leftJoystick;
	public Joystick rightJoystick;
}
