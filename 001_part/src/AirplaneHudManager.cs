// The game's own airplane HUD (child of "guiManager"), written from CustomHudManager's callers.
using UnityEngine;

public class AirplaneHudManager : MonoBehaviour {
	public SpriteText fireText;
	public Joystick leftJoystick;
	public PackedSprite speedometer;
	public GameObject targetHud;
}
