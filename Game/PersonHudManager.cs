/*
 * Shows or hides the on-screen HUD pieces for person mode: the fire label, the two joysticks, the
 * fire button and one of two compass maps. Awake turns on the joystick HUD, shows the fire label
 * only with a connection, and caches the SetScreen found on "cameraHolder".
 * SetSingleJoystickActive and setCloseUp read that cached reference, so they need Awake to have
 * run first. Which pieces appear depends on whether the hud type is fpsHud and on the
 * displayScreenJoystickForNonAirplane flag.
 */
using UnityEngine;

public class PersonHudManager : MonoBehaviour
{
    public PackedSprite map; //pour compass
    public PackedSprite mapEnemy; //pour compass
    public Transform joystickHud;
    public SpriteText fireText;
    public GameObject targetHud;
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    private SetScreen mycamera;
    public GameObject fireButton;
    public GameObject fireButtonText;

    void Awake()
    {
        joystickHud.gameObject.SetActiveRecursively(true);

        // With a SmartFox connection the fire label is shown and moved to a fixed local position;
        // otherwise it stays hidden.
        if (SmartFoxManager.IsConnected())
        {
            fireText.gameObject.SetActiveRecursively(true);
            Vector3 pos = fireText.transform.localPosition;
            pos.y = -301.2715f;
            pos.x = 385.223f;
            fireText.transform.localPosition = pos;
        }
        else
        {
            fireText.gameObject.SetActiveRecursively(false);
        }
        
        // If nothing named "cameraHolder" exists, Find returns null and the GetComponent call
        // throws.
        if (mycamera == null)
        {
            mycamera = GameObject.Find("cameraHolder").GetComponent<SetScreen>();
        }

        // In fpsHud the fire label shows from the start, and the right joystick shows only when
        // the screen-joystick flag is also on.
        fireButtonText.active = mycamera.hudManager.HudType == CustomHudManager.HudTypeEnum.fpsHud;
        rightJoystick.gameObject.SetActiveRecursively(mycamera.hudManager.HudType == CustomHudManager.HudTypeEnum.fpsHud && SmartFoxManager.Instance.displayScreenJoystickForNonAirplane);
    }

    /// <summary>
    /// The same flag goes to SetSingleJoystickActive, so outside fpsHud, leaving close-up also
    /// hides the fire button and the left joystick.
    /// </summary>
    public void setCloseUp(bool isCloseUp)
    {
        SmartFoxManager.Log("isCloseup was:" + isCloseUp);
        targetHud.active = isCloseUp;
        SetSingleJoystickActive(isCloseUp);
    }

    public void setTransparent(bool transparent)
    {

    }

    public void initHud()
    {
        // The enemy compass shows only in multiplayer when the local user's "type" variable equals
        // "b"; every other case shows the normal map.
        if (SmartFoxManager.IsMultiplayer && SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue() == "b")
        {
            mapEnemy.gameObject.SetActiveRecursively(true);
            map.gameObject.SetActiveRecursively(false);
        }
        else
        {
            mapEnemy.gameObject.SetActiveRecursively(false);
            map.gameObject.SetActiveRecursively(true);
        }
    }

    public void SetSingleJoystickActive(bool active)
    {
        // fpsHud ignores active: both joysticks follow the flag, the fire button hides and its
        // label shows. Otherwise the right joystick always hides, and the left one shows only when
        // the flag and active are both true; with the flag on and active false it is hidden.
        if (mycamera.hudManager.HudType == CustomHudManager.HudTypeEnum.fpsHud)
        {
            leftJoystick.gameObject.SetActiveRecursively(SmartFoxManager.Instance.displayScreenJoystickForNonAirplane);
            rightJoystick.gameObject.SetActiveRecursively(SmartFoxManager.Instance.displayScreenJoystickForNonAirplane);

            fireButton.active = false;
            fireButtonText.active = true;
        }
        else
        {
            fireButton.active = active;
            fireButtonText.active = false;
            leftJoystick.gameObject.SetActiveRecursively(SmartFoxManager.Instance.displayScreenJoystickForNonAirplane ? active : false);
            rightJoystick.gameObject.SetActiveRecursively(false);
        }
    }

}
