/*
 * Holds two static button callbacks, unset by default, and a location property that logs an error
 * and returns null.
 */
using UnityEngine;


public class Moga_Input
{
    public static System.Action<KeyCode> on_button_down_event = null;
    public static System.Action<KeyCode> on_button_up_event = null;

    public static LocationService location {
        get {
            SmartFoxManager.LogError("Define GPS_ENABLED to use this property");
            return null;
        }
    }
}
