/*
 * Shows a "Reporting" progress bar of 100 steps, one per repairRate seconds and at most one per
 * frame. It rescales the bar as it goes, and when it finishes it hides the bar, then calls Reload
 * and RepairAirplane("Ready").
 */
using UnityEngine;

public class RepairBar : MonoBehaviour
{
	MovingAirplane airplane;

	public Transform graphicBar;
	public SpriteText title;
	float maxbar;

	float currentRepair;
	public bool reporting;
	float nextRepair;
	float fullRepair = 100f;
	float repairRatePerHangar = 0.025f;
	public float repairRate = 0.02f;
	
	void Awake() {
		maxbar = graphicBar.localScale.x;
		airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		StopReporting();
	}

	public void FinishedReporting() {
		StopReporting();
		airplane.Reload();
		airplane.RepairAirplane("Ready");
	}
	
	public void StopReporting() {
		reporting=false;
		graphicBar.gameObject.SetActiveRecursively(false);
		title.gameObject.SetActiveRecursively(false);
	}
	
	public void DoReporting() {
		if (!reporting) {
			reporting = true;
			currentRepair = 0;
			int hangarCount = SmartFoxManager.Instance.getFriendsHangarCount();
			// Step delay falls as hangar count rises. With 3 hangars it is 0.025 * (9 - 3) = 0.15
			// s, so 100 steps take at least 15 s. With 9 or more hangars it is 0 or less, and a
			// step happens every frame.
			repairRate = repairRatePerHangar * (9f - hangarCount);
			// The first step waits one full delay after the start.
			nextRepair = Time.time+repairRate;
			graphicBar.gameObject.SetActiveRecursively(true);
			title.gameObject.SetActiveRecursively(true);
		}
	}

	public void LateUpdate() {
		if (reporting && currentRepair < fullRepair && Time.time > nextRepair) {
			nextRepair = Time.time + repairRate;
			currentRepair+=1;
			Vector3 local = graphicBar.localScale;
			float percent = (currentRepair/fullRepair);
			local.x = maxbar*percent;
			graphicBar.localScale = local;
			title.Text = "Reporting "+(int)(percent*100)+"%";
			if (currentRepair>=fullRepair) {
				SmartFoxManager.Log("should finish reporting");
				FinishedReporting();
			}
		}
	}
}
