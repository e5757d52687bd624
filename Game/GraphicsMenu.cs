/*
 * Shows graphics and chat options as toggle buttons plus a label-size slider. Start loads them
 * from QualityManager and SmartFoxManager, and Save writes them back. Every toggle uses state 0
 * for "on", so shadow and water are mapped inversely when loaded. When a hardware joystick is
 * possible, OnGUI moves a wrapping tab index through buttons, highlights the current one via
 * SelectButton, and sends it a synthetic tap on select. Back returns to the Settings panel without
 * calling Save.
 */
using UnityEngine;

public class GraphicsMenu : MonoBehaviour
{
    public UISlider labelSizeSlider;

    public Color regularColor;
    public Color selectedColor;
    public GameObject allNameTags;
    public Transform labelSample;

    private int tabIndexValue = 0;

    public AutoSpriteControlBase[] buttons;

    public UIPanelManager panel;

    public UIStateToggleBtn shadow;
    public UIStateToggleBtn terrain;
    public UIStateToggleBtn plane;
    public UIStateToggleBtn clouds;
    public UIStateToggleBtn water;
    public UIStateToggleBtn worldchat;
    public UIStateToggleBtn planechat;

    /// <summary>
    /// The index wraps on both read and write, so incrementing past the last button gives 0 and
    /// decrementing from 0 gives the last; buttons must be non-empty because mod divides by its
    /// length.
    /// </summary>
    private int tabIndex { get { return mod(tabIndexValue, buttons.Length); } set { tabIndexValue = mod(value, buttons.Length); } }

    int mod(int x, int m)
    {
        // C# % keeps the dividend's sign, e.g. -1 % 5 is -1, so adding m turns it into 4.
        int r = x % m;
        return r < 0 ? r + m : r;
    }

    void Start()
    {
        // The slider's 0..1 range maps to a label scale of 0.2..1.0; e.g. a stored scale of 0.6
        // gives (0.6 - 0.2) / 0.8 = 0.5, and labelSizeChanged and Save apply the inverse.
        labelSizeSlider.Value = (SmartFoxManager.Instance.LabelSizes - 0.2f) / 0.8f;
        labelSample.localScale = Vector3.one * SmartFoxManager.Instance.LabelSizes;

        // State 0 means enabled for every toggle, matching the StateNum == 0 tests in Save;
        // shadows count as on for any type other than None.
        shadow.SetToggleState(QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.None ? 1 : 0);
        terrain.SetToggleState(QualityManager.Instance.qualityLevel.terrain == QualityManager.TerrainType.Detailed ? 0 : 1);
        plane.SetToggleState(QualityManager.Instance.qualityLevel.detailedExplosions ? 0 : 1);
        clouds.SetToggleState(QualityManager.Instance.qualityLevel.clouds ? 0 : 1);
        water.SetToggleState(QualityManager.Instance.qualityLevel.detailedWater == 0 ? 1 : 0);

        worldchat.SetToggleState(SmartFoxManager.Instance.EnabledWorldChat ? 0 : 1);
        planechat.SetToggleState(SmartFoxManager.Instance.EnabledPlaneChat ? 0 : 1);
    }

    void OnEnable()
    {
        //if amazon or android tv
        if (SmartFoxManager.isAmazonAFTB || SmartFoxManager.isAndroidTV)
        {
            // Hides the name-tag controls when either of these device flags is set.
            allNameTags.SetActive(false);
        }
        if (InputManager.canHaveHardwareJoystick)
        {
            // Focus restarts at the first button each time the menu is enabled.
            tabIndex = 0;
            SelectButton();
        }
    }
    private void SelectButton()
    {
        foreach (AutoSpriteControlBase button in buttons)
        {
            if (button is UIStateToggleBtn)
            {
                // Toggle buttons show focus by text colour, UIButtons by the OVER control state;
                // any other control type gets no highlight but still receives focus below.
                button.spriteText.SetColor(buttons[tabIndex] == button ? selectedColor : regularColor);
            }
            else if (button is UIButton)
            {
                ((UIButton)button).SetControlState(buttons[tabIndex] == button ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
            }
            if (buttons[tabIndex] == button)
            {
                UIManager.instance.FocusObject = buttons[tabIndex];
            }
        }
    }

    public void labelSizeChanged()
    {
        // Only previews the size on the sample label; nothing is stored until Save.
        labelSample.localScale = Vector3.one * (labelSizeSlider.Value * 0.8f + 0.2f);
    }

    public void Save()
    {
        GameManager.Instance().PlayClick();

        QualityManager.Instance.SetShadow(shadow.StateNum == 0);
        QualityManager.Instance.SetDetailedTerrain(terrain.StateNum == 0);
        QualityManager.Instance.SetDetailedExplosions(plane.StateNum == 0);
        QualityManager.Instance.SetClouds(clouds.StateNum == 0);
        QualityManager.Instance.SetDetailedWater(water.StateNum == 0);

        // Mathf.Max keeps the stored scale at 0.2 or above even if the slider reports a value
        // below 0.
        SmartFoxManager.Instance.LabelSizes = Mathf.Max(labelSizeSlider.Value * 0.8f + 0.2f, 0.2f);

        SmartFoxManager.Instance.EnabledWorldChat = worldchat.StateNum == 0;
        SmartFoxManager.Instance.EnabledPlaneChat = planechat.StateNum == 0;
        // Called after all values are assigned so the save includes them.
        SmartFoxManager.Instance.SaveQuality();

        panel.BringIn("Settings");
    }

    public void OnGUI()
    {
        // Leaves without calling Save, so QualityManager and SmartFoxManager keep their previous
        // values.
        if (InputManager.IsOnGUIBackPressed())
        {
            GameManager.Instance().PlayClick();
            panel.BringIn("Settings");
            return;
        }
        if (InputManager.canHaveHardwareJoystick)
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
                // Builds a tap pointer event and feeds it straight to the focused button, so
                // joystick select activates it as a touch would.
                POINTER_INFO ptr = new POINTER_INFO();
                ptr.isTap = true;
                ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
                UIManager.instance.FocusObject = buttons[tabIndex];
                buttons[tabIndex].OnInput(ref ptr);
            }
        }
    }
}
