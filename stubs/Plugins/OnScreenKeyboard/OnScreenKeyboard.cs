// Working replacement of the OnScreenKeyboard plugin: the host feeds the keys it presses.
using System.Collections.Generic;
using UnityEngine;

public enum ShiftState { Normal, Shift, CapsLock }

public class OnScreenKeyboard : MonoBehaviour
{
	readonly Queue<string> keys = new Queue<string>();
	ShiftState shift;

	// Host: press a key (a character, or Backspace, Space, Enter, Done, Caps, Shift).
	public void Feed(string key) { keys.Enqueue(key); }
	public string GetKeyPressed() { return keys.Count > 0 ? keys.Dequeue() : null; }
	public ShiftState GetShiftState() { return shift; }
	public void SetShiftState(ShiftState s) { shift = s; }
}
