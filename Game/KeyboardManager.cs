/*
 * Connects an on-screen keyboard to an optional UITextField through a private edit buffer.
 * ShowKeyboard(field) seeds the buffer from the field's text, and Update polls one key per frame
 * and edits the buffer. While a field is bound, every key writes the buffer back to it. Enter or
 * Done raises OnKeyboardDone.
 */
using System;
using UnityEngine;

public class KeyboardManager : MonoBehaviour
{
    public OnScreenKeyboard osk;
    private UITextField tf;

    /// <summary>
    /// ShowKeyboard() with no field and HideKeyboard both keep this buffer, so earlier text carries
    /// over.
    /// </summary>
    private string editableString = string.Empty;
    public event Action OnKeyboardDone;
	
	public void KeyboardDone()
	{
		if(OnKeyboardDone != null)
			OnKeyboardDone();
	}

    public void ShowKeyboard()
    {
        osk.enabled = true;
    }

    public void ShowKeyboard(UITextField field)
    {
        tf = field;
        editableString = tf.Text;
        osk.enabled = true;

    }

    public void HideKeyboard()
    {
        tf = null;
        osk.enabled = false;
    }

    private void Update()
    {
        string key = osk.GetKeyPressed();
        if (!string.IsNullOrEmpty(key))
        {
            if (key == "Backspace" || key == "<<")
            {
                // Backspace on an empty buffer does nothing.
                if (editableString.Length > 0)
                    editableString = editableString.Substring(0, editableString.Length - 1);
            }
            else if (key == "Space")
            {
                editableString += " ";
            }
            else if (key == "Enter" || key == "Done")
            {
				KeyboardDone();
            }
            else if (key == "Caps")
            {
                // Caps toggles between CapsLock and Normal; Shift and Sym share a single Shift
                // toggle.
                osk.SetShiftState(osk.GetShiftState() == ShiftState.CapsLock ? ShiftState.Normal : ShiftState.CapsLock);
            }
            else if (key == "Shift" || key == "Sym")
            {
                osk.SetShiftState(osk.GetShiftState() == ShiftState.Shift ? ShiftState.Normal : ShiftState.Shift);
            }
            else
            {

                editableString += key;
            }
			
            // Once HideKeyboard clears tf, keys still edit the buffer, but no field is updated.
            if(tf != null)
                tf.Text = editableString;
        }
    }
}
