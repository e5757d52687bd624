/*
 * Runs mission 6, an escort. The player's airplane gets two bombs and distance tracking for
 * fighters three and four. On the first frame, fighters one and two are shifted by up to 500 units
 * along x, and all four fighters get the airplane and the allied aircraft as steering targets. The
 * mission is won when the ally reports IsProtected. It is lost when the ally crashes or the
 * airplane is more than 1700 units from it.
 */
using UnityEngine;

public class M6Script : MonoBehaviour {

		WarningMessages warnings;
		BaseSceneManager missionManager;
		Transform airplane;
		
		public SeekSteer s1=null;
		public SeekSteer s2=null;
		public SeekSteer s3=null;
		public SeekSteer s4=null;
		
		public SeekProtection allied;
		
		private bool displayed=false,displayedText=false,loaded=false;

		private void Start(){
			missionManager = BaseSceneManager.Instance;
			warnings = missionManager.warnings;
			airplane=GameObject.Find("airplane").transform;
			MovingAirplane movingAirplane= (MovingAirplane)GameObject.Find("airplane").GetComponent( typeof(MovingAirplane) );
			movingAirplane.initNumberOfBombs=2;
			movingAirplane.AddDistanceObject(s3.gameObject);
			movingAirplane.AddDistanceObject(s4.gameObject);
		}

		private void Update () {
			if(!loaded){
				loaded=true;
				s1.rigidbody.position= new Vector3(s1.rigidbody.position.x+Random.Range(-500f,500f)
				   ,s1.rigidbody.position.y
				   ,s1.rigidbody.position.z);
				   
				s2.rigidbody.position= new Vector3(s2.rigidbody.position.x+Random.Range(-500f,500f)
				   ,s2.rigidbody.position.y
				   ,s2.rigidbody.position.z);
				
				SeekSteer steer= (SeekSteer)(s1.GetComponent(typeof(SeekSteer)));
				steer.targets.Add(airplane);
				steer.targets.Add(allied.transform);
				steer= (SeekSteer)(s2.GetComponent(typeof(SeekSteer)));
				steer.targets.Add(airplane);
				steer.targets.Add(allied.transform);
				steer= (SeekSteer)(s3.GetComponent(typeof(SeekSteer)));
				steer.targets.Add(airplane);
				steer.targets.Add(allied.transform);
				steer= (SeekSteer)(s4.GetComponent(typeof(SeekSteer)));
				steer.targets.Add(airplane);
				steer.targets.Add(allied.transform);
			}
			
			if(displayed){
				return;
			}
			
			if(allied.IsProtected()){
				displayed=true;
				missionManager.MissionAccomplished();
				GameManager.Instance().unlockAchievement(Achievements.MISSION6, "Mission 6 Completed",-1);
				return;
			}
			
			// 1000000 is 1000 squared, so a single warning appears past 1000 units, well before
			// the 1700-unit loss limit.
			if(!displayedText && sqrDis(airplane.position,allied.transform.position)>1000000){
				displayedText=true;
				warnings.setText(LanguageScript.Instance.getLanguage("TooFarFromCarrier"), Color.red, 2);
			}
			if(allied.crashed || sqrDis(airplane.position,allied.transform.position) >(1700*1700)){
				displayed=true;
				missionManager.GameOver();
			}
		}
		
		/// <summary>
		/// Squared distance, so it is compared against squared limits and no square root is needed.
		/// </summary>
		private float sqrDis(Vector3 a,Vector3 b){
			float dx=a.x-b.x;
			float dy=a.y-b.y;
			float dz=a.z-b.z;
			return dx*dx+dy*dy+dz*dz;
		}
}
