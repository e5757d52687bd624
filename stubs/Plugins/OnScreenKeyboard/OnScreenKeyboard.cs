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
	// A letter comes in capitals under Caps or Shift; Shift lasts one letter.
	public string GetKeyPressed()
	{
		if (keys.Count == 0) return null;
		string k = keys.Dequeue();
		if (k.Length != 1 || shift == ShiftState.Normal) return k;
		if (shift == ShiftState.Shift) shift = ShiftState.Normal;
		return k.ToUpperInvariant();
	}
	public ShiftState GetShiftState() { return shift; }
	public void SetShiftState(ShiftState s) { shift = s; }
}
