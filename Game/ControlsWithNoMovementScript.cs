/*
 * Lets a touch device without an accelerometer choose between playing without a screen joystick
 * and opening the screen joystick setup, either by tapping two scaled buttons or by moving a
 * two-item focus with a hardware joystick. Choices are forwarded to ControlsMenu, and the joystick
 * preview texture is taken from the game cache while the screen is enabled.
 */
using UnityEngine;
using System;

public class ControlsWithNoMovementScript : MonoBehaviour {

	private Texture2D joystick;
	
	public ControlsMenu controlsmenu;
	
	private Texture2D prev;
	
	/// <summary>
	/// Focus starts on the screen joystick option; tabIndex wraps within 0..1.
	/// </summary>
	private int tabIndexValue = 1;
	
	private int maxTabIndex = 2;
	
	private int tabIndex { 
		get { 
			return mod(tabIndexValue, maxTabIndex);
		}
		set	{
			tabIndexValue = mod(value,maxTabIndex);
		}
	}

	private int mod(int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}

	private void Awake () {
		useGUILayout = false;
	}
	
	private void OnEnable () {
		tabIndex = 1;
		joystick = (Texture2D)GameManager.Instance().LoadFromCache("joystickpick");
	}
	
	/// <summary>
	/// Replacing the field leaves the cached texture unreferenced here before unused assets are
	/// unloaded.
	/// </summary>
	private void OnDisable(){
		if (joystick != null) {
			joystick = new Texture2D(1,1);
		}
		Resources.UnloadUnusedAssets();
        GC.Collect();
	}
	private float CalcWidth(float width){
		return width*Screen.width/480f;
	}
	private float CalcHeight(float height){
		return height*Screen.height/320f;
	}
	
	public void OnGUI () {
		// Back is ignored during the settings request, so the player must pick an option there.
		if(InputManager.IsBackPressed() && !SmartFoxManager.Instance.askForSettings){
			controlsmenu.GoForInternalBack();
			return;
		}
		Color gcolor = GUI.backgroundColor;
		Color mycolor = GUI.backgroundColor;
		if (InputManager.canHaveHardwareJoystick) {
			if (InputManager.nextPressed ()) {
				tabIndex++;
			}
			if (InputManager.prevPressed ()) {
				tabIndex--;
			}
			// The focused option gets an opaque background and the other a transparent one; this
			// only applies when a hardware joystick is possible.
			if (tabIndex == 0){
				mycolor.a = 1f;
			} else {
				mycolor.a = 0f;
			}
			GUI.backgroundColor = mycolor;
		}
		if((tabIndex == 0 && InputManager.selectOnGUIPressed())|| GUI.Button(new Rect(CalcWidth(50),CalcHeight(100),CalcWidth(163.63622f),CalcHeight(96.96963f)), string.Empty)){
			controlsmenu.SaveWithoutScreenJoystick();
		}
		if (InputManager.canHaveHardwareJoystick) {
			if (tabIndex == 1){
				mycolor.a = 1f;
			} else {
				mycolor.a = 0f;
			}
			GUI.backgroundColor = mycolor;
		}
		if((tabIndex == 1 && InputManager.selectOnGUIPressed())|| GUI.Button(new Rect(CalcWidth(250),CalcHeight(100),CalcWidth(163.63622f),CalcHeight(96.96963f)), joystick)){
			controlsmenu.SaveWithScreenJoystick();
		}
		if (InputManager.canHaveHardwareJoystick) {
			GUI.backgroundColor = gcolor;
		}
	}
}
