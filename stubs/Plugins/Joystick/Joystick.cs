// Working replacement of Unity's mobile Joystick (standard assets): the host holds and releases it.
using System.Collections.Generic;
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public static List<Joystick> joysticks = new List<Joystick>();
	public Vector2 position;  // -1..1 on each axis
	bool fingerDown;

	public bool IsFingerDown() { return fingerDown; }

	// Host: a finger on the joystick at this position, or lifted.
	public void Hold(Vector2 pos) { position = pos; fingerDown = true; }
	public void Release() { position = Vector2.zero; fingerDown = false; }

	void OnEnable() { joysticks.Add(this); }
	void OnDisable() { joysticks.Remove(this); Release(); }
}
