/*
 * Drives the controls settings screens: choosing a cockpit style, screen joystick or movement
 * control, and a Y-axis inversion toggle, saving each choice in the manager and then switching
 * panels. Each save returns to "Menu" and clears askForSettings when the settings request flag is
 * set, otherwise to "Settings". Devices without an accelerometer are sent straight to a TV or
 * keyboard screen when enabled.
 */
using UnityEngine;

public class ControlsMenu : MonoBehaviour {
	
	public UIPanelManager panel;

	public GameObject mypanel;
	public GameObject myjoystickpanel;
	
	public MainMenu mainMenu;
	
	public UIStateToggleBtn ycoordinate;
	
	/// <summary>
	/// Cleared by SaveRealisticCockpit on devices without an accelerometer, so a later SaveJoystick
	/// leaves displayScreenJoystick as saved there.
	/// </summary>
	private bool modifyScreenJoystick = true;
	
	private void Awake () {
		useGUILayout = false;
	}
	
	private void OnEnable(){
		// Toggle state 0 means the Y axis is switched; SaveJoystick stores the reverse mapping.
		ycoordinate.SetToggleState(SmartFoxManager.Instance.switchYCoordinate ? 0 : 1);
		if (!InputManager.Instance.supportsAccelerometer()){
			if(SmartFoxManager.isTV){
				panel.BringIn("AmazonControl");
			} else {
				panel.BringIn("KeyboardScreen");
			}
		}
	}
	
	private void OnDisable(){
	}
		
	public void SaveJoystick(){
		GameManager.Instance().PlayClick ();
		if (modifyScreenJoystick) {
			SmartFoxManager.Instance.displayScreenJoystick = true;
		}
		SmartFoxManager.Instance.switchYCoordinate = ycoordinate.StateNum==0;
		SmartFoxManager.Instance.SaveQuality ();
		if (SmartFoxManager.Instance.askForSettings) {
			SmartFoxManager.Instance.askForSettings = false;
			panel.BringIn("Menu");
		} else {
			panel.BringIn("Settings");
		}
	}
	
	public void SaveWithScreenJoystick(){
		SetJoystick ();
	}
	
	public void SaveWithoutScreenJoystick(){
		if (SmartFoxManager.Instance.askForSettings) {
			SmartFoxManager.Instance.askForSettings = false;
			panel.BringIn("Menu");
		} else {
			panel.BringIn("Settings");
		}
	}
	
	
	/// <summary>
	/// Touch devices without an accelerometer must choose a joystick option first; others return
	/// and, since displayScreenJoystick was just set false, open calibration when the device has an
	/// accelerometer.
	/// </summary>
	public void SaveSimpleCockpit(){
		GameManager.Instance().PlayClick ();
		SmartFoxManager.Instance.displayScreenJoystick = false;
		SmartFoxManager.Instance.simpleCockpit = true;
		SmartFoxManager.Instance.SaveQuality ();
		if (InputManager.Instance.supportsTouchScreen() && !InputManager.Instance.supportsAccelerometer()){
			panel.BringIn("ControlsWithNoMovement");
		} else {
			if (SmartFoxManager.Instance.askForSettings) {
				SmartFoxManager.Instance.askForSettings = false;
				panel.BringIn("Menu");
			} else {
				panel.BringIn("Settings");
			}

			if (!SmartFoxManager.Instance.displayScreenJoystick && InputManager.Instance.supportsAccelerometer()){
				mainMenu.DisplayCalibration ();
			}
		}
	}
	
	/// <summary>
	/// Without an accelerometer the player goes to the Joystick screen; in the other branch the
	/// accelerometer is present and displayScreenJoystick was just set false, so calibration opens
	/// after returning.
	/// </summary>
	public void SaveRealisticCockpit(){
		GameManager.Instance().PlayClick ();
		SmartFoxManager.Instance.displayScreenJoystick = false;
		SmartFoxManager.Instance.simpleCockpit = false;
		SmartFoxManager.Instance.SaveQuality ();
		if (!InputManager.Instance.supportsAccelerometer()){
			modifyScreenJoystick = false;
			panel.BringIn("Joystick");
		} else {			
			if (SmartFoxManager.Instance.askForSettings) {
				SmartFoxManager.Instance.askForSettings = false;
				panel.BringIn("Menu");
			} else {
				panel.BringIn("Settings");
			}
			if (!SmartFoxManager.Instance.displayScreenJoystick && InputManager.Instance.supportsAccelerometer()){
				mainMenu.DisplayCalibration ();
			}
		}
	}
	
	public void GoForInternalBack(){
		GameManager.Instance().PlayClick ();
		SmartFoxManager.Instance.displayScreenJoystick = true;
		panel.BringIn("Controls");
	}
	
	public void SetJoystick(){
		GameManager.Instance().PlayClick ();
		SmartFoxManager.Instance.displayScreenJoystick = true;
		panel.BringIn("Joystick");
	}
	
	public void SetMovement(){
		GameManager.Instance().PlayClick ();
		panel.BringIn("Movement");
	}
	
	/// <summary>
	/// Scales from a 480 by 320 reference layout, e.g. CalcWidth(15) on a 960-pixel-wide screen
	/// gives 30.
	/// </summary>
	private float CalcWidth(float width){
		return width*Screen.width/480f;
	}
	private float CalcHeight(float height){
		return height*Screen.height/320f;
	}
	
	
	/// <summary>
	/// Two empty buttons drawn at 30% background alpha over the joystick and movement areas; the
	/// previous background colour is restored so later GUI drawing is unaffected.
	/// </summary>
	public void OnGUI(){
		Color gcolor = GUI.backgroundColor;
		Color mycolor = GUI.backgroundColor;
		mycolor.a = 0.3f;
		GUI.backgroundColor = mycolor;
		if(GUI.Button(new Rect(CalcWidth(15), CalcHeight(60), CalcWidth(225), CalcHeight(145)), string.Empty)){
			SetJoystick();
		} else if(GUI.Button(new Rect(CalcWidth(245), CalcHeight(60), CalcWidth(220), CalcHeight(145)), string.Empty)){
			SetMovement();
		}
		GUI.backgroundColor = gcolor;
		if(InputManager.IsBackPressed()){
			GameManager.Instance().PlayClick();
			panel.BringIn("Settings");
		}
	}
	
}
