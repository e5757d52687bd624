/*
 * A sound options panel with music, engine, effects and vibration toggles that mirror flags on
 * SmartFoxManager. Toggle state 0 means on. Start loads the flags into the toggles. Save writes
 * them back, persists them, starts or stops music, and returns to the "Settings" panel. Joystick
 * navigation wraps like the settings panel but skips inactive entries. Toggles are highlighted by
 * text colour and plain buttons by control state.
 */
using UnityEngine;


public class SoundMenu : MonoBehaviour 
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
	
	int mod(int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}

	public Color regularColor;
	public Color selectedColor;
	
	public AutoSpriteControlBase[] buttons;
	
	public UIPanelManager panel;
	
	public UIStateToggleBtn music;
	public UIStateToggleBtn engine;
	public UIStateToggleBtn sfx;
	public UIStateToggleBtn vibrate;

	void Start()
	{
		// Maps true to state 0 and false to state 1, the same mapping Save reads back.
		music.SetToggleState(SmartFoxManager.Instance.listenMusic ? 0 : 1);
		engine.SetToggleState(SmartFoxManager.Instance.listenEngine ? 0 : 1);
		sfx.SetToggleState(SmartFoxManager.Instance.listenFX ? 0 : 1);
		vibrate.SetToggleState(SmartFoxManager.Instance.vibrate ? 0 : 1);
	}

	void OnEnable()
	{
		if (!InputManager.supportsVibration())
		{
			// With no vibration support the toggle is hidden, and navigation then skips it because
			// its object is inactive.
			vibrate.gameObject.SetActiveRecursively(false);
		}
		// Each time the panel opens, the highlight goes back to the first entry.
		tabIndex = 0;
		SelectButton();
	}
	
	void SelectButton()
	{
		foreach(AutoSpriteControlBase button in buttons)
		{
			if (button is UIStateToggleBtn)
			{
				button.spriteText.SetColor(buttons[tabIndex] == button ? selectedColor : regularColor);
			}
			else if (button is UIButton)
			{
				((UIButton)button).SetControlState(buttons[tabIndex] == button ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
			}
			// The highlighted control also receives UI focus.
			if (buttons[tabIndex] == button)
			{
				UIManager.instance.FocusObject = buttons[tabIndex];
			}
		}
	}
	
	
	public void Save()
	{
		SmartFoxManager.Instance.listenMusic = music.StateNum==0;
		SmartFoxManager.Instance.listenEngine = engine.StateNum == 0;
		SmartFoxManager.Instance.listenFX = sfx.StateNum == 0;
		SmartFoxManager.Instance.vibrate = vibrate.StateNum == 0;
		// SaveSounds is called only after all four flags are set.
		SmartFoxManager.Instance.SaveSounds();

		if (SmartFoxManager.Instance.listenMusic)
		{
			GameManager.Instance().PlayMusic();
		}
		if (!SmartFoxManager.Instance.listenMusic)
		{
			GameManager.Instance().StopMusic();
		}
		
		GameManager.Instance ().PlayClick();panel.BringIn("Settings");
	}
	
	public void OnGUI()
	{
		if (InputManager.IsOnGUIBackPressed())
		{
			GameManager.Instance ().PlayClick();
     		panel.BringIn("Settings");
		}
		else if (InputManager.canHaveHardwareJoystick)
		{
			if (InputManager.nextPressed())
			{
				tabIndex++;
				// Steps past inactive entries such as the hidden vibrate toggle, and tabIndex
				// wraps around the array.
				while(!buttons[tabIndex].gameObject.activeSelf)
				{
					tabIndex++;	
				}
				SelectButton();
			}
			else if (InputManager.prevPressed())
			{
				tabIndex--;
				while(!buttons[tabIndex].gameObject.activeSelf)
				{
					tabIndex--;	
				}
				SelectButton();
			}
			else if (InputManager.selectOnGUIPressed())
			{
				var evt = new POINTER_INFO();
				evt.isTap = true;
				evt.evt =  POINTER_INFO.INPUT_EVENT.RELEASE;
				// Focus is set before the synthetic tap-release is sent.
				UIManager.instance.FocusObject = buttons[tabIndex];
				buttons[tabIndex].OnInput(ref evt);
			}
		}
	}
}
