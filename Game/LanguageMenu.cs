/*
 * Language picker panel. Each lang method stores a language code through LanguageScript and then
 * opens "Controls" during the askForSettings setup flow, or "Menu" otherwise. Back returns to
 * "Settings", except during that flow, where it triggers a quit instead. A hardware joystick moves
 * a wrapping selection over buttons and presses the selected one with a synthetic tap.
 */
using UnityEngine;

public class LanguageMenu : MonoBehaviour
{
    private int tabIndexValue;

    /// <summary>
    /// Keeps the selection inside 0..buttons.Length-1; with 4 buttons, going past the last wraps to
    /// 0.
    /// </summary>
    private int tabIndex
    {
        get
        {
            return mod(tabIndexValue, buttons.Length);
        }
        set
        {
            tabIndexValue = mod(value, buttons.Length);
        }
    }

    public UIButton[] buttons;
    public UIPanelManager panel;
    public LanguageScript mainMenuLanguage;
    public GameObject parentAll;
    public MainMenu mainMenu;
    
    /// <summary>
    /// Non-negative modulo: -1 with m = 4 gives 3.
    /// </summary>
    int mod(int x, int m)
    {
        int r = x%m;
        return r<0 ? r+m : r;
    }

    public void OnEnable()
    {
        parentAll.SetActive(true);
        SelectButton();
    }

    void SelectButton()
    {
        foreach (UIButton b in buttons)
        {
            b.SetControlState(buttons[tabIndex] == b ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
    }

    public void OnGUI()
    {
        // Back is handled first and returns, so no navigation is processed in the same OnGUI call.
        if (InputManager.IsBackPressed())
        {
            GameManager.Instance().PlayClick();
            // During the first-run settings flow there is no earlier screen to return to, so back
            // quits.
            if (!SmartFoxManager.Instance.askForSettings)
            {
                panel.BringIn("Settings");
            }
            else
            {
                InputManager.QuitPressed();
            }
            return;
        }

        if (parentAll.activeSelf && InputManager.canHaveHardwareJoystick)
        {
            if (InputManager.nextPressed())
            {
                // Unlike the invite panel, "next" raises the index here.
                tabIndex += 1;
                SelectButton();
            }
            else if (InputManager.prevPressed())
            {
                tabIndex -= 1;
                SelectButton();
            }
            else if (InputManager.selectOnGUIPressed())
            {
                // Simulated tap release, so the button runs its configured handler.
                POINTER_INFO ptr = new POINTER_INFO();
                ptr.isTap = true;
                ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
                buttons[tabIndex].OnInput(ref ptr);
            }
        }
    }

    public void langEnglish()
    {
        // Assigning a new code persists it and drops the loaded dictionary; the next text lookup
        // then loads the new language file.
        LanguageScript.Instance.defaultLanguage = "en";
        if (SmartFoxManager.Instance.askForSettings)
        {
            // In the settings flow, language choice is followed by the controls screen.
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langSpanish()
    {
        LanguageScript.Instance.defaultLanguage = "es";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langPortugues()
    {
        LanguageScript.Instance.defaultLanguage = "pt";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langItalian()
    {
        LanguageScript.Instance.defaultLanguage = "it";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langGerman()
    {
        LanguageScript.Instance.defaultLanguage = "de";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langJapanese()
    {
        // "jp" is the same code getDefaultLanguage returns for Japanese, and it names the
        // "Language-jp" resource.
        LanguageScript.Instance.defaultLanguage = "jp";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langRussian()
    {
        LanguageScript.Instance.defaultLanguage = "ru";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langKorean()
    {
        // "kr" matches the Korean code used for the resource name.
        LanguageScript.Instance.defaultLanguage = "kr";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langChinese()
    {
        LanguageScript.Instance.defaultLanguage = "zh";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langFrench()
    {
        LanguageScript.Instance.defaultLanguage = "fr";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }

    public void langDutch()
    {
        LanguageScript.Instance.defaultLanguage = "nl";
        if (SmartFoxManager.Instance.askForSettings)
        {
            panel.BringIn("Controls");
        }
        else
        {
            panel.BringIn("Menu");
        }
    }
}
