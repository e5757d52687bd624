/*
 * Shows two image buttons for picking joystick or realistic cockpit controls, and saves the choice
 * through controlsmenu. The images come from the cache on enable. On disable they are swapped for
 * 1x1 textures, then unused assets are unloaded. With a hardware joystick, next and prev move
 * focus between the two buttons, and the focused one is shown by background alpha.
 */
using UnityEngine;

public class MovementScript : MonoBehaviour {

	/// <summary>
	/// With maxTabIndex 2, focus alternates between 0 (joystick) and 1 (realistic) in either
	/// direction.
	/// </summary>
	int tabIndexValue = 1, maxTabIndex = 2;
	int tabIndex {
		get { 
			return mod(tabIndexValue,maxTabIndex);
		}
		set {
			tabIndexValue = mod(value,maxTabIndex);
		}
	}
	int mod(int x,int m) {
		int r = x%m;
		return r < 0 ? r+m : r;
	}

	Texture2D realistic,joystick;
	public ControlsMenu controlsmenu;
	Texture2D prev;
	void Awake() {
		useGUILayout=false;
	}

	void OnEnable() {
		tabIndex = 1;
		realistic = (Texture2D)GameManager.Instance().LoadFromCache("controlpick");
		joystick = (Texture2D)GameManager.Instance().LoadFromCache("joystickpick");
	}
	
	void OnDisable() {
		if(realistic!=null)
			realistic = new Texture2D(1,1);
		if(joystick!=null)
			joystick = new Texture2D(1,1);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

 	/// <summary>
 	/// Layout is authored for 480x320: on a 960-wide screen CalcWidth(50) gives 100.
 	/// </summary>
 	private float CalcWidth(float width)
    {
    	return width * Screen.width/480;
    }
 
    private float CalcHeight(float height)
    {
    	return height * Screen.height/320;
    }

	public void OnGUI() {
		// Back returns to the controls menu unless the settings prompt is pending.
		if(InputManager.IsBackPressed() && !SmartFoxManager.Instance.askForSettings) {
			controlsmenu.GoForInternalBack();
			return;
		}

		Color originalColor = GUI.backgroundColor;
		Color c = GUI.backgroundColor;
		if (InputManager.canHaveHardwareJoystick) {
			if (InputManager.nextPressed()) {
				tabIndex++;
			}
			if (InputManager.prevPressed()) {
				tabIndex--;
			}
			c.a = (tabIndex == 0) ?  1 : 0;
			GUI.backgroundColor = c;

		}		

		// Either a joystick select while focused or a pointer click saves the choice.
		if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(50), CalcHeight(100), CalcWidth(163.63622f), CalcHeight(96.96963f)), joystick))	{
			controlsmenu.SaveSimpleCockpit();
	    }

		if (InputManager.canHaveHardwareJoystick) {
			c.a = (tabIndex == 1) ?  1 : 0;
			GUI.backgroundColor = c;
		}		

		if ((tabIndex == 1 && InputManager.selectOnGUIPressed()) || GUI.Button(new Rect(CalcWidth(250), CalcHeight(100), CalcWidth(163.63622f), CalcHeight(96.96963f)), realistic))	{
			controlsmenu.SaveRealisticCockpit();
	    }		

		// Restoring the colour keeps the alpha change from leaking into later GUI drawing.
		if (InputManager.canHaveHardwareJoystick) {
			GUI.backgroundColor = originalColor;
		}
	}
}
