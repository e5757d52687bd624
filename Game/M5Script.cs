/*
 * Runs mission 5. Start gives the player's airplane 12 bombs and distance tracking for fighters
 * three and four. Each frame then looks for the enemy airport's HangarStatus and, once the
 * player's "airport" HangarStatus exists, does a one-time setup that scatters the first two
 * fighters and gives them the hangar waypoints. The mission is won when both of those fighters are
 * down and the enemy airport is destroyed. It is lost when the player's airport is destroyed.
 */
using UnityEngine;

public class M5Script : MonoBehaviour {

		WarningMessages warnings;
		BaseSceneManager missionManager;
		
		public SeekSteer s1=null;
		public SeekSteer s2=null;
		public SeekSteer s3=null;
		public SeekSteer s4=null;
		
		public HangarStatus myHangars;
		public HangarStatus hangars;
		
		private bool displayed=false,loaded=false;
		
		private int underAttack=0;

		private void Start(){
			missionManager = BaseSceneManager.Instance;
			warnings = missionManager.warnings;
			MovingAirplane airplane= (MovingAirplane)GameObject.Find("airplane").GetComponent( typeof(MovingAirplane) );
			airplane.initNumberOfBombs=12;
			airplane.numberOfBombs=12;
			airplane.AddDistanceObject(s3.gameObject);
			airplane.AddDistanceObject(s4.gameObject);
		}

		private void Update () {
			// This lookup runs every frame, apart from setup. While hangars is null, the win check
			// below stays off.
			if(hangars==null && BaseSceneManager.Instance.objectList.ContainsKey("airportenemy")){
				hangars=BaseSceneManager.Instance.objectList["airportenemy"].GetComponent<HangarStatus>();
			}
			
			if(!loaded){
				if(!missionManager.objectList.ContainsKey("airport")){
					return;
				}
				myHangars=BaseSceneManager.Instance.objectList["airport"].GetComponent<HangarStatus>();
				
				if(myHangars==null){
					return;
				}
				loaded=true;
				
				s1.rigidbody.position= new Vector3(s1.rigidbody.position.x+Random.Range(-1000f,1000f)
				   ,s1.rigidbody.position.y
				   ,s1.rigidbody.position.z+Random.Range(-1000f,1000f));
				   
				s2.rigidbody.position= new Vector3(s2.rigidbody.position.x+Random.Range(-1000f,1000f)
				   ,s2.rigidbody.position.y
				   ,s2.rigidbody.position.z+Random.Range(-1000f,1000f));
				
				GameObject hangarPoint=GameObject.Find("hangarsWaypoint");
				foreach(Transform transform in hangarPoint.transform){
					s1.AddOptional(transform);
					s2.AddOptional(transform);
				}
				
				// The second fighter stays disabled until the first one crashes.
				s2.gameObject.SetActiveRecursively(false);
			}
			
			if(displayed){
				return;
			}
			
			//check if s1(leader) is down :) activate s2
			if(s1.crashed && !s2.gameObject.activeSelf){
				s2.gameObject.SetActiveRecursively(true);
			}
			
			//check if both escort fighters are down
			if(hangars!=null && s1.crashed && s2.crashed && hangars.IsAirportDestroyed()){
				displayed=true;
				missionManager.MissionAccomplished();
				GameManager.Instance().unlockAchievement(Achievements.MISSION5, "Mission 5 Completed",-1);
				return;
			}
			
			int numAttack=myHangars.CountUnderAttack();
			// The warning shows only when the count changes to a new nonzero value. For example,
			// counts 1, 1, 2, 0, 2 warn on the first 1 and the first 2 only, because a zero count
			// leaves underAttack unchanged.
			if(numAttack!=0 && numAttack!=underAttack){
				underAttack=numAttack;
				warnings.setText(LanguageScript.Instance.getLanguage("BaseUnderAttack"), Color.red, 3);
			}
			if(myHangars.IsAirportDestroyed()){
				// Setting displayed also stops every later check after a loss.
				displayed=true;
				warnings.setText(LanguageScript.Instance.getLanguage("BaseDestroyed"), Color.red, 5);
				missionManager.GameOver();
			}
		}
}
