/*
 * Shows a modal message with OK and optional Cancel buttons, and reports the choice through the
 * accepted or canceled event before destroying its own GameObject. ShowAlert fills the label and
 * decides whether the cancel button is shown. On a hardware joystick, OnGUI moves a wrapping focus
 * index over the active buttons and turns the select input into a tap on the focused one.
 */
using UnityEngine;
using System;

public class AlertScript : MonoBehaviour {
	public event Action accepted;
	public event Action canceled;
	
	public AutoSpriteControlBase[] buttons;
	public bool Visible;
	public GameObject cancelBt;
	
	public SpriteText lbAlert;
	
	/// <summary>
	/// Raw focus counter; reading or writing tabIndex always wraps it into 0..buttons.Length-1, so
	/// stepping past either end cycles around.
	/// </summary>
	private int tabIndexValue = 0;
	private int tabIndex { 
		get { 
			return mod(tabIndexValue, buttons.Length);
		}
		set	{
			tabIndexValue = mod(value,buttons.Length);
		}
	}

	/// <summary>
	/// Remainder that is never negative, e.g. mod(-1, 3): -1 % 3 is -1, plus 3 gives 2, so stepping
	/// left from the first button lands on the last.
	/// </summary>
	private int mod(int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}
	
	public void ShowAlert(bool displayBoth, string alertText){
		Visible = true;
		lbAlert.Text = alertText;
		this.gameObject.SetActive (true);
		cancelBt.SetActive(displayBoth);
	}
	
	/// <summary>
	/// The static alert references are cleared before the handler runs, so a handler that opens a
	/// new alert keeps its own reference; the handler also runs before DestroyImmediate, while this
	/// object still exists.
	/// </summary>
	public void OkPressed () {
		SmartFoxManager.LogError("ok pressed");
		Visible = false;
		SmartFoxManager.LogError("accepted is null?" + accepted);
		
		AirplaneSelectionMenu.alertScript = null;
		FriendList.alertScript = null;
		ProfileSearch.alertScript = null;
		if (accepted != null){
			SmartFoxManager.LogError ("accepted not null pressed");
			accepted();
		}
		DestroyImmediate(this.gameObject);
	}
	
	/// <summary>
	/// Same sequence as OkPressed but raises canceled; the back input in OnGUI also routes here.
	/// </summary>
	public void CancelPressed () {
		SmartFoxManager.LogError("cancel pressed");
		Visible = false;
		SmartFoxManager.LogError("cancel is null?" + canceled);
		
		AirplaneSelectionMenu.alertScript = null;
		FriendList.alertScript = null;
		ProfileSearch.alertScript = null;
		if (canceled != null){
			SmartFoxManager.LogError ("cancel not null pressed");
			canceled();
		}
		DestroyImmediate(this.gameObject);
	}
	/// <summary>
	/// Puts the focused button in OVER state and every other UIButton in NORMAL, then hands UI
	/// focus to the focused control.
	/// </summary>
	private void SelectButton(){
		foreach (AutoSpriteControlBase b in buttons){
			if (b is UIButton){
				((UIButton)b).SetControlState(buttons[tabIndex] == b ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
			}
			if (buttons[tabIndex] == b){
				UIManager.instance.FocusObject = buttons[tabIndex];
			}		
		}
	}

	/// <summary>
	/// Up and left move focus back, down and right move it forward, each through the wrapping
	/// tabIndex.
	/// </summary>
	public void OnGUI() {
		if (InputManager.IsOnGUIBackPressed ()) {
			CancelPressed();
		}
		if (InputManager.canHaveHardwareJoystick) {
			if (InputManager.leftPressed ()) {
				tabIndex--;
				// Keeps stepping past buttons whose GameObject is inactive, such as a hidden
				// cancel button, so focus lands only on visible buttons.
				while (!buttons [tabIndex].gameObject.activeSelf) {
					tabIndex--;
				}
				SelectButton ();
			} else if (InputManager.rightPressed ()) {
				tabIndex++;
				while (!buttons [tabIndex].gameObject.activeSelf) {
					tabIndex++;
				}
				SelectButton ();
			} else if (InputManager.upPressed ()) {
				tabIndex--;
				while (!buttons [tabIndex].gameObject.activeSelf) {
					tabIndex--;
				}				
				SelectButton ();
			} else if (InputManager.downPressed ()) {
				tabIndex++;
				while (!buttons [tabIndex].gameObject.activeSelf) {
					tabIndex++;
				}
				SelectButton ();
			} else if (InputManager.selectOnGUIPressed ()) {
				// Builds a synthetic tap event and feeds it to the focused control, so the
				// joystick select acts like touching it.
				POINTER_INFO pi = new POINTER_INFO ();
				pi.isTap = true;
				pi.evt = POINTER_INFO.INPUT_EVENT.TAP;
				buttons [tabIndex].OnInput (ref pi);
			}
		}
	}
}
