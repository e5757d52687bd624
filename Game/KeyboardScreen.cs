/*
 * Shows the keyboard screen that comes before movement settings. On select, or the on-screen OK
 * button when no buttons are assigned, it either saves the simple cockpit through ControlsMenu
 * (when isOculus or isTV is set) or brings in the Movement panel. Back returns to Settings unless
 * askForSettings is set. OnEnable copies buttons into myButtons and focuses the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyboardScreen : MonoBehaviour
{
    public UIPanelManager panel;
    private int tabIndexValue = 0;
    public AutoSpriteControlBase[] buttons;
    private List<AutoSpriteControlBase> myButtons;
    public ControlsMenu controlsmenu;

    /// <summary>
    /// mod returns 0 for an empty list, so computing the index never divides by zero.
    /// </summary>
    private int tabIndex { get { return mod(tabIndexValue, myButtons.Count); } set { tabIndexValue = mod(value, myButtons.Count); } }

    int mod(int x, int m)
    {
        if (m == 0) return 0;
        int r = x % m;
        return r < 0 ? r + m : r;
    }
    public GUISkin skin;

    private float CalcWidth(float width)
    {
        // Scales from a 480x320 reference layout; e.g. x 400 on a 960-wide screen becomes 800.
        return width * Screen.width / 480;
    }

    private float CalcHeight(float height)
    {
        return height * Screen.height / 320;
    }
    public void OnEnable()
    {
        // Rebuilt on every enable, so changes to buttons apply the next time the screen opens.
        myButtons = new List<AutoSpriteControlBase>(buttons);
        tabIndex = 0;
        SelectButton();
    }

    public void SelectButton()
    {
        foreach (AutoSpriteControlBase button in myButtons)
        {
            if (button is UIButton)
            {
                ((UIButton)button).SetControlState(myButtons[tabIndex] == button ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
            }
            if (myButtons[tabIndex] == button)
            {
                UIManager.instance.FocusObject = myButtons[tabIndex];
            }
        }
    }
    public void OnGUI()
    {
        // Back is ignored while askForSettings is set.
        if (InputManager.IsBackPressed() && !SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Settings");
            return;
        }
        GUI.skin = skin;
        if (buttons != null && buttons.Length > 0)
        {
            if (InputManager.selectOnGUIPressed())
            {
                if (SmartFoxManager.isOculus || SmartFoxManager.isTV)
                {
                    controlsmenu.SaveSimpleCockpit();
                }
                else
                {
                    panel.BringIn("Movement");
                }
            }
        }
        else
        {
            // The OK button is drawn only when no buttons are assigned.
            if (InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(400), CalcHeight(280), CalcWidth(40), CalcHeight(30)), LanguageScript.Instance.getLanguage("ok")))
            {
                if (SmartFoxManager.isOculus || SmartFoxManager.isTV)
                {
                    controlsmenu.SaveSimpleCockpit();
                }
                else
                {
                    panel.BringIn("Movement");
                }
            }
        }
    }
}
