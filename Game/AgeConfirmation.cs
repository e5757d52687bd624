// The age question (panel "AgeConfirmation", brought in by MainMenu.MultiplayerButton until it is answered yes).
using UnityEngine;

/// <summary>
/// Answers the age question. The choice is kept by Yes through SmartFoxManager, not here.
/// </summary>
public class AgeConfirmation : MonoBehaviour {
	public MainMenu mainMenu;
	public UIButton[] buttons;
	int tabIndex;

	void OnEnable()
	{
		// Each opening starts with the first answer highlighted.
		tabIndex = 0;
		SelectButton();
	}

	void SelectButton()
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].SetControlState(i == tabIndex ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
	}

	// the TV remote or a gamepad: next/previous move between the answers, select answers, back is No
	void OnGUI()
	{
		if (InputManager.IsOnGUIBackPressed())
			No();
		else if (InputManager.nextPressed() || InputManager.prevPressed()) {
			// Next and previous both step forward and wrap after the last answer. With two
			// answers, either key reaches the other one.
			tabIndex = (tabIndex + 1) % buttons.Length;
			SelectButton();
		} else if (InputManager.selectOnGUIPressed()) {
			// A made-up tap makes the highlighted button fire its own handler, as a touch would.
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.isTap = true;
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			buttons[tabIndex].OnInput(ref ptr);
		}
	}

	public void Yes()
	{
		SmartFoxManager.Instance.ageChecked = true;
		mainMenu.MultiplayerButton();
	}

	public void No()
	{
		GameManager.Instance().PlayClick();
		mainMenu.panel.BringIn("Menu");
	}
}
