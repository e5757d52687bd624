/*
 * Completes the mission once the enemy airport reports itself destroyed; the plane starts with 12
 * bombs.
 */
using UnityEngine;

public class M3Script : MonoBehaviour
{
	private WarningMessages warnings;
	private MissionManager missionManager;
	public HangarStatus hangars;
	private bool missionAccomplished;
	public SeekSteer s1;
	// Use this for initialization
	void Start () 
	{
		missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		warnings = missionManager.warnings;
		MovingAirplane m = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		m.initNumberOfBombs = 12;
		m.numberOfBombs = m.initNumberOfBombs;
		m.AddDistanceObject(this.s1.gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(missionAccomplished)
			return;
		
		// The hangar status is looked up lazily under "airportenemy", since the object may be
		// added after Start.
		if(hangars == null && BaseSceneManager.Instance.objectList.ContainsKey("airportenemy"))
		{
			hangars = BaseSceneManager.Instance.objectList["airportenemy"].GetComponent<HangarStatus>();
		}
		if(hangars != null)
		{
			if(hangars.IsAirportDestroyed())
			{
				// Set first so completion and the achievement happen only once.
				missionAccomplished = true;
				SmartFoxManager.LogError("mission completed");
				missionManager.MissionAccomplished();
					GameManager.Instance().unlockAchievement(Achievements.MISSION3, "Mission 3 Completed");
			}
		}
	}
}
