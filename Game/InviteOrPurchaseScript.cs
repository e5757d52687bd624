/*
 * Manages a panel that unlocks level one either when enough invited friends have accepted a
 * challenge or through a purchase. Each time the panel is enabled, it posts to the challenge
 * endpoint and counts the non-empty lines in the reply as accepted invitations. Reaching toInvite
 * clears the level lock and returns to the menu; otherwise the invite label shows how many are
 * still needed. OnGUI lets a hardware joystick move a wrapping selection over buttons and press
 * the selected one. PurchaseBt starts the store, then buys at once when the amazon or isSamsungApp
 * flag is set, and five seconds later otherwise.
 */
using System.Collections;
using UnityEngine;

public class InviteOrPurchaseScript : MonoBehaviour
{
    /// <summary>
    /// Number of accepted invitations needed to unlock; shown in the invite label and compared with
    /// the server count.
    /// </summary>
    public int toInvite = 3;

    private int tabIndexValue;

    /// <summary>
    /// Wraps any stored value into 0..buttons.Length-1, so buttons must not be empty (modulo by
    /// zero throws). With 3 buttons, setting -1 stores 2.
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
    public GameObject parentAll;
    public MainMenu mainMenu;
    public UIButton backBt;
    public UIButton facebookBt;
    public UIButton purchaseBt;

    public SpriteText invitedText;

    private bool invitebtpressed = false;
    /// <summary>
    /// Built once when the class initializes, from whatever parentUrl holds at that moment.
    /// </summary>
    private static string challengeURL = SmartFoxManager.parentUrl + "/management/challenges/challengeone.php";

    /// <summary>
    /// C# % keeps the dividend's sign, so a negative remainder is shifted up: -1 % 3 is -1, which
    /// becomes 2.
    /// </summary>
    private int mod(int x, int m)
    {
        int r = x%m;
        return r<0 ? r+m : r;
    }

    public void OnEnable()
    {
        parentAll.SetActive(true);
        facebookBt.Text = LanguageScript.Instance.getLanguage("LbInvite") + " " + toInvite + " " + LanguageScript.Instance.getLanguage("LbFriends");
        // Re-checks acceptances every time the panel is shown, so the label reflects the latest
        // server state.
        StartCoroutine(checkChallenge(1));
        SelectButton();
    }

    void SelectButton()
    {
        foreach (UIButton b in buttons)
        {
            // Only the selected button is ACTIVE; all the others are reset to NORMAL.
            b.SetControlState(buttons[tabIndex] == b ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
    }

    public void OnGUI()
    {
        if (InputManager.IsBackPressed())
        {
            BackBt();
        }

        // Navigation only runs while the panel content is visible and a joystick is possible.
        if (parentAll.activeSelf && InputManager.canHaveHardwareJoystick)
        {
            if (InputManager.nextPressed())
            {
                // Here "next" lowers the index and "prev" raises it; the setter wraps both ends.
                tabIndex -= 1;
                SelectButton();
            }
            else if (InputManager.prevPressed())
            {
                tabIndex += 1;
                SelectButton();
            }
            else if (InputManager.selectOnGUIPressed())
            {
                // A synthetic tap-release pointer makes the button fire its normal handler, as if
                // it were touched.
                POINTER_INFO ptr = new POINTER_INFO();
                ptr.isTap = true;
                ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
                buttons[tabIndex].OnInput(ref ptr);
            }
        }
    }

    public void BackBt()
    {
        GameManager.Instance().PlayClick();
        invitebtpressed = false;
        panel.BringIn("Menu");
    }

    public void FacebookBt()
    {
    }

    void InviteFriends()
    {
    }
    public void facebookSucceed(string fbid, string name, string email)
    {
    }
    public void facebookFailed(string error)
    {
        
    }

    public void PurchaseLevelOne()
    {
        SmartFoxManager.Instance.PurchaseLevelOne();
    }

    public void dialogCompleted(string url)
    {
    }
    private IEnumerator checkChallenge(int challenge)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbid", SmartFoxManager.Instance.fbId);
        form.AddField("operation", "findname");

        form.AddField("challenge", challenge);

        // Create a download object
        using (WWW w = new WWW(challengeURL, form))
        {
            // Wait until the download is done
            yield return w;

            if (string.IsNullOrEmpty(w.error))
            {
                // Each non-empty line of the reply counts as one accepted invitation. For example,
                // "ann\nbob\n" trims to two lines, giving invited 2 and accepted "ann, bob, ".
                string[] list = w.text.Trim().Split('\n');
                SmartFoxManager.LogError("url response:" + w.text);
                int invited = 0;
                string accepted = string.Empty;
                foreach(string s in list)
                {
                    if(s.Length > 0)
                    {
                        invited++;
                        accepted += s + ", ";
                    }
                }

                // Shown only when at least one name was collected; Substring drops the trailing ",
                // ".
                if(accepted.Length > 1)
                {
                    invitedText.Text = LanguageScript.Instance.getLanguage("InvitationAccepted") + " " + accepted.Substring(0, accepted.Length - 2);
                }
                // With toInvite 3 and invited 1, the label reads the localized "Invite 2 Friends".
                // With 3 or more, the level is unlocked and the panel goes back to the menu.
                if(invited >= toInvite)
                {
                    SmartFoxManager.Instance.isLockedLevelOne = false;
                    BackBt();
                }
                else
                {
                    facebookBt.Text = LanguageScript.Instance.getLanguage("LbInvite") + " " + (toInvite- invited) + " " + LanguageScript.Instance.getLanguage("LbFriends");
                }
            }
            else
            {
                SmartFoxManager.LogError("error url request:" + w.error);
            }
        }
    }
    /// <summary>
    /// Posts the invited id list with operation "add" for challenge 1, then sets the sent-count
    /// label whether or not the request failed.
    /// </summary>
    private IEnumerator sendToServer(string invitedIds, int invited)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbid", SmartFoxManager.Instance.fbId);
        form.AddField("operation", "add");
        
        form.AddField("challenge", "1");
        form.AddField("friendlist",invitedIds);
        SmartFoxManager.Log("sending ids:" + invitedIds);

        // Create a download object
        using (WWW w = new WWW(challengeURL, form))
        {
            // Wait until the download is done
            yield return w;
            if (string.IsNullOrEmpty(w.error))
            {
            }
            else
            {
                SmartFoxManager.LogError("error sending fb to server:" + w.error);
            }
        }
        invitedText.Text = invited + " " + LanguageScript.Instance.getLanguage("LbInvitationSent");
    }
    public void dialogFailed(string error)
    {
    }

    public void PurchaseBt()
    {
        GameManager.Instance().PlayClick();
        // Purchases are initialized first. The non-flagged path waits five seconds before buying,
        // using Invoke by method name.
        SmartFoxManager.Instance.InitPurchases();
        if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp)
        {
            PurchaseLevelOne();
        }
        else
        {
            Invoke("PurchaseLevelOne", 5);
        }
    }

}
