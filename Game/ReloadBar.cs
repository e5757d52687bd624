/*
 * Shows the airplane's reload progress. BegingReloading starts a count of fullRepair steps.
 * LateUpdate adds at most one step per frame, and only after repairRate seconds have passed; each
 * step scales the bar and updates "Reloading N%". At the end it hides the bar and calls
 * RepairAirplane("Ready").
 */
using UnityEngine;

public class ReloadBar : MonoBehaviour {
	NetworkAirplane network;
	MovingAirplane airplane;
	
	public Transform graphicBar;
	public SpriteText title;
	float maxbar;
	
	float currentRepair;
	public bool reloading;
	float nextRepair;
	float originalRepairTime = 150f;
	/// <summary>
	/// Recomputed on each start as originalRepairTime times reloadtime. For example, 0.5 gives 75
	/// steps, which take at least 7.5 s at 0.1 s per step.
	/// </summary>
	float fullRepair = 150f;
	public float repairRate = 0.1f ;
	
	void Awake() {
		// Full bar width, captured before StopReloading hides the bar.
		maxbar = graphicBar.localScale.x;
		network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		StopReloading();
	}
	
	public void FinishedReporting() {
		StopReloading();
		airplane.RepairAirplane("Ready");
	}
	
	public void StopReloading() {
		reloading=false;
		graphicBar.gameObject.SetActiveRecursively(false);
		title.gameObject.SetActiveRecursively(false);
	}
	
	public void BegingReloading(float reloadtime) {
		// A second call during a reload is ignored and does not restart the count.
		if (reloading) {
			return;
		}
		
		reloading = true;
		currentRepair = 0;
		fullRepair = originalRepairTime*reloadtime;
		graphicBar.gameObject.SetActiveRecursively(true);
		title.gameObject.SetActiveRecursively(true);
	}
	
	public void LateUpdate() {
		if (reloading && currentRepair < fullRepair && Time.time > nextRepair) {
			currentRepair+=1;
			nextRepair = Time.time + repairRate;
			Vector3 local = graphicBar.localScale;
			float percent = (currentRepair/fullRepair);
			local.x = maxbar*percent;
			graphicBar.localScale = local;
			title.Text = "Reloading "+(int)(percent*100)+"%";
			if (currentRepair>=fullRepair) {
				FinishedReporting();
			}
		}
	}
}
