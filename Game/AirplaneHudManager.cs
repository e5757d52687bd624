// The airplane HUD (child of "guiManager").
using UnityEngine;

/// <summary>
/// Holds scene references only; the HUD behaviour is in other classes.
/// </summary>
public class AirplaneHudManager : MonoBehaviour {
	public SpriteText fireText;
	public Joystick leftJoystick;
	public PackedSprite speedometer;
	public GameObject targetHud;
}
