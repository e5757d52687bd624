// The game's input: menu presses fire once per key press, game controls read keys and axes.
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputManager {
	public static readonly InputManager Instance = new InputManager();
	public static event Action OnVideoWatched;
	/// <summary>
	/// Runs on first use of InputManager, and from then on forwards the ad video callback to
	/// OnVideoWatched.
	/// </summary>
	static InputManager() { AdMobMyAndroidAdapter.Instance().videoWatched = () => { if (OnVideoWatched != null) OnVideoWatched(); }; }
	// keyboard and joystick keys stand for the TV remote and the gamepad
	public static bool canHaveHardwareJoystick = true;

	public static bool usingHardwareJoystick() { return canHaveHardwareJoystick; }
	public static bool supportsVibration() { return false; }

	// menus: a press answers true once, to the first menu that asks (a panel brought in by it doesn't see it again)
	static int frame = -1;
	/// <summary>
	/// Keys already reported this frame; the set is cleared on the first call in a new frame.
	/// </summary>
	static readonly HashSet<KeyCode> used = new HashSet<KeyCode>();
	static bool Pressed(KeyCode key)
	{
		if (Time.frameCount != frame) { frame = Time.frameCount; used.Clear(); }
		// GetKeyDown is checked first, so only keys actually pressed are marked used.
		// IsBackPressed and IsOnGUIBackPressed share Escape, so only the first of them called in a
		// frame sees it.
		return Input.GetKeyDown(key) && used.Add(key);
	}

	public static bool IsBackPressed() { return Pressed(KeyCode.Escape); }
	public static bool IsOnGUIBackPressed() { return Pressed(KeyCode.Escape); }
	public static bool selectOnGUIPressed() { return Pressed(KeyCode.Return); }
	public static bool nextPressed() { return Pressed(KeyCode.PageDown); }
	public static bool prevPressed() { return Pressed(KeyCode.PageUp); }
	public static bool leftPressed() { return Pressed(KeyCode.LeftArrow); }
	public static bool rightPressed() { return Pressed(KeyCode.RightArrow); }
	public static bool upPressed() { return Pressed(KeyCode.UpArrow); }
	public static bool downPressed() { return Pressed(KeyCode.DownArrow); }
	public static bool leftAirplaneMenuPressed() { return Pressed(KeyCode.Q); }
	public static bool rightAirplaneMenuPressed() { return Pressed(KeyCode.E); }
	// one press of the menu key opens the in-game menu (isMenuPressed, in Update) or closes it (here, in OnGUI), not both
	static int menuOpenedFrame = -1;
	/// <summary>
	/// On the frame isMenuPressed opened the menu, the M key is not checked here, and so it is not
	/// marked used either.
	/// </summary>
	public static bool isOnGUIMenuPressed() { return Time.frameCount != menuOpenedFrame && Pressed(KeyCode.M); }
	/// <summary>
	/// The vertical axis, inverted and scaled: full down (-1) scrolls by 10.
	/// </summary>
	public static float scroll() { return -Input.GetAxis("Vertical")*10f; }

	// game
	public static bool isMenuPressed() { if (!Input.GetKeyDown(KeyCode.M)) return false; menuOpenedFrame = Time.frameCount; return true; }
	public static bool isCameraPressed() { return Input.GetKeyDown(KeyCode.C); }
	public static bool isChatDisplayPressed() { return Input.GetKeyDown(KeyCode.T); }
	public static bool isBrakePressed() { return Input.GetKeyDown(KeyCode.X); }
	public static bool IsJumpPressed() { return Input.GetKeyDown(KeyCode.J); }
	/// <summary>
	/// Fire and bomb repeat while held; the other game keys act once per press.
	/// </summary>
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
