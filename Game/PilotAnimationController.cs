/*
 * Spawns a pilot model under this object with its jump clip frozen on the first frame. Jump plays
 * the clip, and 1.7 seconds later EndJump removes the pilot and starts the parachuter setup on
 * SetScreen. CreatePilot must run before Jump, which does nothing while no pilot exists.
 */
using UnityEngine;

public class PilotAnimationController : MonoBehaviour
{
    private Animation target;
    public GameObject prePilot;
    private GameObject pilotInstance;
    public string jumpFromAirplane;
    public bool autoStart = false;

    public void OnEnable()
    {
        // Each enable with autoStart calls CreatePilot, which skips creation while a pilot already
        // exists.
        if (autoStart)
            CreatePilot();
    }

    public void CreatePilot()
    {
        if (pilotInstance == null)
        {
            pilotInstance = (GameObject)Instantiate(prePilot);
            pilotInstance.transform.parent = transform;
            pilotInstance.transform.localPosition = Vector3.zero;
            pilotInstance.transform.localRotation = Quaternion.identity;
            pilotInstance.transform.localScale = new Vector3(0.59f, 0.59f, 0.59f);
            target = pilotInstance.GetComponent<Animation>();

            // Speed 0 at time 0 holds the clip until Jump sets speed to 1; WrapMode.Once stops it
            // after one play.
            target.wrapMode = WrapMode.Once;
            target[jumpFromAirplane].time = 0;
            target[jumpFromAirplane].speed = 0;
        }
    }

    public void Jump()
    {
        if (pilotInstance != null)
        {
            // Cancelling first makes repeated Jump calls restart the 1.7 second countdown rather
            // than queue several EndJump calls.
            CancelInvoke("EndJump");
            Invoke("EndJump", 1.7f);
            target[jumpFromAirplane].speed = 1;
        }
    }

    public void EndJump()
    {
        if (pilotInstance != null)
            DestroyImmediate(pilotInstance);

        pilotInstance = null;
        // Runs even when no pilot existed.
        GameManager.Instance().getSetScreen().EndJumpInitParachuter();
    }
}
