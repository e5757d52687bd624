// The game's own tank HUD (child of "guiManager"), written from CustomHudManager's callers.
using UnityEngine;

public class TankHudManager : MonoBehaviour {
	public Joystick leftJoystick;
	public Joystick rightJoystick;
}
