// Plain stand-in for iTween: a shake ends where it began, so it changes nothing.
using UnityEngine;

public static class iTween
{
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { }
}
