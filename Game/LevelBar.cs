/*
 * On-screen HUD for rank, experience and savings. The savings and rank properties read and write
 * SmartFoxManager.Instance and refresh their labels only when the value changes. A rank change
 * moves the badge, rebuilds the rank text with an optional clan line, and plays a sound and popup
 * when listenFX is set. Awake lays out rectangles scaled from a 480x320 reference and shifts them
 * down when a hardware joystick is used. OnGUI draws the rank badge.
 */
using UnityEngine;

public class LevelBar : MonoBehaviour
{
    NetworkAirplane network;
    MovingAirplane airplane;
    public Texture2D innerTexture;
    public Texture2D outerTexture;
    public SpriteText title;
    public SpriteText rankName;
    public SpriteText savings;
    public PopupMessage popup = null;

    /// <summary>
    /// Screen scale factors relative to 480x320, set in Awake.
    /// </summary>
    float xOffset, yOffset;

    Rect experienceRect;
    Rect badgePosition;

    /// <summary>
    /// Backing fields for current and max experience; both start at 100.
    /// </summary>
    private float ce = 100;
    private float me = 100;

    public int savingsAmount
    {
        get
        {
            return SmartFoxManager.Instance.savings;
        }
        set
        {
            // An unchanged value returns early, skipping the label refresh.
            if (SmartFoxManager.Instance.savings == value)
                return;
            SmartFoxManager.Instance.savings = value;
            // The "#,0" format groups thousands with no decimals, so 12345 shows as "12,345" under
            // a comma-grouping culture.
            savings.Text = SmartFoxManager.Instance.savings.ToString("#,0");
        }
    }

    public int rankId
    {
        get
        {
            return SmartFoxManager.Instance.rankId;
        }
        set
        {
            if (SmartFoxManager.Instance.rankId == value)
                return;
            SmartFoxManager.Instance.rankId = value;

            // The badge Y is recomputed and its X and size are kept. With yOffset 2, a vertical
            // position of 10 and no joystick, Y is (5+10)*2 = 30.
            badgePosition = new Rect(badgePosition.x, ((InputManager.usingHardwareJoystick() ? 35 : 5) + Ranks.getVerticalPos(rankId)) * yOffset, badgePosition.width, badgePosition.height);
            // The clan name line appears only when the clanid variable exists and is not -1.
            if (SmartFoxManager.Connection.MySelf.ContainsVariable("clanid") && SmartFoxManager.Connection.MySelf.GetVariable("clanid").GetIntValue() != -1)
            {
                rankName.Text = SmartFoxManager.Connection.MySelf.GetVariable("clan").GetStringValue() + "\n" + Ranks.getRankName(SmartFoxManager.Instance.rankId) + " (" + SmartFoxManager.Instance.rankId + ")";
            }
            else
            {
                rankName.Text = Ranks.getRankName(SmartFoxManager.Instance.rankId) + " (" + SmartFoxManager.Instance.rankId + ")";
            }

            if (SmartFoxManager.Instance.listenFX)
            {
                audio.Play();
                // Uses the new value directly, because this is only reached after the stored
                // rankId was updated.
                popup.setText("Level Up!\n" + Ranks.getRankName(value), 5);
            }
        }
    }

    public float currentExperience
    {
        get
        {
            // Capped at the maximum for display: ce 150 with me 100 reads as 100.
            return Mathf.Min(ce, maxExperience);
        }
        set
        {
            if (ce == value)
                return;
            ce = value;
            // The label uses the capped value, so it never shows more than the maximum.
            title.Text = currentExperience + " / " + maxExperience;
        }
    }

    public float maxExperience
    {
        get
        {
            return me;
        }
        set
        {
            if (me == value)
                return;
            me = value;
            title.Text = currentExperience + " / " + maxExperience;
        }
    }

    void Awake()
    {
        useGUILayout = false;
        // When not connected, Awake stops here, leaving labels and rectangles at their defaults.
        if (!SmartFoxManager.IsConnected())
            return;

        if (InputManager.usingHardwareJoystick())
        {
            Vector3 pos = rankName.transform.localPosition;
            pos.y = -16.51812f;
            rankName.transform.localPosition = pos;

            pos = title.transform.localPosition;
            pos.y = -16.51812f;
            title.transform.localPosition = pos;
        }
        if (SmartFoxManager.Connection.MySelf.ContainsVariable("clanid") && SmartFoxManager.Connection.MySelf.GetVariable("clanid").GetIntValue() != -1)
        {
            rankName.Text = SmartFoxManager.Connection.MySelf.GetVariable("clan").GetStringValue() + "\n" + Ranks.getRankName(SmartFoxManager.Instance.rankId) + " (" + SmartFoxManager.Instance.rankId + ")";
        }
        else
        {
            rankName.Text = Ranks.getRankName(SmartFoxManager.Instance.rankId) + " (" + SmartFoxManager.Instance.rankId + ")";
        }

        // On a 960x640 screen, both factors are 2.
        xOffset = UnityEngine.Screen.width / ((float)480);
        yOffset = UnityEngine.Screen.height / ((float)320);
        if (InputManager.usingHardwareJoystick())
        {
            experienceRect = new Rect(197 * xOffset, 30 * yOffset, 93 * xOffset, 1 * yOffset);
        }
        else
        {
            experienceRect = new Rect(197 * xOffset, 10 * yOffset, 93 * xOffset, 1 * yOffset);
        }
        network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
        airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
        savings.Text = SmartFoxManager.Instance.savings.ToString("#,0");
        title.Text = currentExperience + " / " + maxExperience;

        if (InputManager.usingHardwareJoystick())
        {
            // The joystick layout starts 30 reference units lower, matching the label shift above.
            badgePosition = new Rect(5 * xOffset, (35 + Ranks.getVerticalPos(rankId)) * yOffset, 16 * xOffset, 16 * yOffset);
        }
        else
        {
            badgePosition = new Rect(5 * xOffset, (5 + Ranks.getVerticalPos(rankId)) * yOffset, 16 * xOffset, 16 * yOffset);
        }
    }

    public void OnGUI()
    {

        // Runs on every GUI event, drawing the texture for the current rank.
        GUI.DrawTexture(badgePosition, Ranks.getRankTexture(rankId));
    }

}
