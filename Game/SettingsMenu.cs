/*
 * A settings panel where a hardware joystick moves a highlight through the buttons in OVER state
 * and triggers the highlighted one. The back input returns to the "Menu" panel. tabIndex always
 * wraps into the range of the buttons array.
 */
using UnityEngine;



public class SettingsMenu : MonoBehaviour 
{
	int tabIndexValue;
	
	int tabIndex 
	{
		get
		{
			return mod (tabIndexValue, buttons.Length);
		}
		set
		{
			tabIndexValue = mod(value, buttons.Length);
		}
	}
	
	/// <summary>
	/// Gives a non-negative remainder, so mod(-1, 4) is 3 and stepping back from the first button
	/// reaches the last.
	/// </summary>
	int mod(int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}

	public UIButton[] buttons;
	
	public UIPanelManager panel;
	public void Save()
	{
		GameManager.Instance().PlayClick(); panel.BringIn("Controls");
	}

	
	public void OnEnable()
	{
		SelectButton();
	}
	
	
	void SelectButton()
	{
		foreach(UIButton button in buttons)
		{
			button.SetControlState(buttons[tabIndex] == button ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
		}
	}
	
	public void OnGUI()
	{
		if (InputManager.IsBackPressed())
		{
			GameManager.Instance().PlayClick();
			panel.BringIn("Menu");
		}
		else if (InputManager.canHaveHardwareJoystick)
		{
			if (InputManager.nextPressed())
			{
				tabIndex++;
				SelectButton();
			}
			else if (InputManager.prevPressed())
			{
				tabIndex--;
				SelectButton();
			}
			else if (InputManager.selectOnGUIPressed())
			{
				// A synthetic tap-release is passed to the button so it acts as if it had been
				// touched.
				var evt = new POINTER_INFO();
				evt.isTap = true;
				evt.evt =  POINTER_INFO.INPUT_EVENT.RELEASE;
				buttons[tabIndex].OnInput(ref evt);
			}
		}
	}
	
	public void Language()
	{
		GameManager.Instance ().PlayClick();
		panel.BringIn("LanguageScreen");
	}
}
