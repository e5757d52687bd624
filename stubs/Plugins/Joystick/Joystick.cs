// Plain stand-in for Unity's mobile Joystick (standard assets): no finger touches it here.
using System.Collections.Generic;
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public static List<Joystick> joysticks = new List<Joystick>();
	public Vector2 position;  // -1..1 on each axis
	bool fingerDown;

	public bool IsFingerDown() { return fingerDown; }

	public void Release() { position = Vector2.zero; fingerDown = false; }

	void OnEnable() { joysticks.Add(this); }
	void OnDisable() { joysticks.Remove(this); Release(); }
}
