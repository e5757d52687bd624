// The game's own input: menu presses fire once per key press, game controls read keys and axes, written from its callers.
using UnityEngine;
using System;

public class InputManager {
	public static readonly InputManager Instance = new InputManager();
	public static event Action OnVideoWatched;
	// keyboard and joystick keys stand for the TV remote and the gamepad
	public static bool canHaveHardwareJoystick = true;

	public static bool usingHardwareJoystick() { return canHaveHardwareJoystick; }
	public static bool supportsVibration() { return false; }

	// menus (edge-triggered)
	public static bool IsBackPressed() { return Input.GetKeyDown(KeyCode.Escape); }
	public static bool IsOnGUIBackPressed() { return Input.GetKeyDown(KeyCode.Escape); }
	public static bool selectOnGUIPressed() { return Input.GetKeyDown(KeyCode.Return); }
	public static bool nextPressed() { return Input.GetKeyDown(KeyCode.PageDown); }
	public static bool prevPressed() { return Input.GetKeyDown(KeyCode.PageUp); }
	public static bool leftPressed() { return Input.GetKeyDown(KeyCode.LeftArrow); }
	public static bool rightPressed() { return Input.GetKeyDown(KeyCode.RightArrow); }
	public static bool upPressed() { return Input.GetKeyDown(KeyCode.UpArrow); }
	public static bool downPressed() { return Input.GetKeyDown(KeyCode.DownArrow); }
	public static bool leftAirplaneMenuPressed() { return Input.GetKeyDown(KeyCode.Q); }
	public static bool rightAirplaneMenuPressed() { return Input.GetKeyDown(KeyCode.E); }
	public static bool isOnGUIMenuPressed() { return Input.GetKeyDown(KeyCode.M); }
	public static float scroll() { return -Input.GetAxis("Vertical")*10f; }

	// game
	public static bool isMenuPressed() { return Input.GetKeyDown(KeyCode.M); }
	public static bool isCameraPressed() { return Input.GetKeyDown(KeyCode.C); }
	public static bool isChatDisplayPressed() { return Input.GetKeyDown(KeyCode.T); }
	public static bool isBrakePressed() { return Input.GetKeyDown(KeyCode.X); }
	public static bool IsJumpPressed() { return Input.GetKeyDown(KeyCode.J); }
	public static bool isFirePressed() { return Input.GetKey(KeyCode.Space); }
	public static bool IsBombPressed() { return Input.GetKey(KeyCode.B); }
	public static float GetHorizontal(bool keys) { return Input.GetAxis("Horizontal"); }
	public static float GetVertical(bool keys) { return Input.GetAxis("Vertical"); }
	public static float GetHorizontalView(bool keys) { return Input.GetAxis("Mouse X"); }
	public static float GetVerticalView(bool keys) { return Input.GetAxis("Mouse Y"); }

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void QuitPressed()
	{
		Application.Quit();
	}

	public Vector3 getAxis() { return new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0f); }
	public float getSpeed() { return Input.GetAxis("Throttle"); }
	public float getSensitivity() { return 1f; }
	public bool supportsAccelerometer() { return false; }
	public bool supportsTouchScreen() { return false; }

	public void Vibrate()
	{
	}
}
