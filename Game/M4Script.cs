/*
 * Runs mission 4's win and loss checks every frame. Once the "airport" object is registered, it
 * collects that airport's hangars, scatters the two fighters and gives both of them the hangar
 * waypoints as optional targets. The mission is won when both fighters have crashed. It is lost
 * when every hangar is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class M4Script : MonoBehaviour {

		WarningMessages warnings;
		BaseSceneManager missionManager;
		
		public SeekSteer s1=null;
		public SeekSteer s2=null;

		private bool displayed=false,loaded=false;

		public List<HangarCollider> hangars=new List<HangarCollider>();

		private void Start(){
			missionManager = BaseSceneManager.Instance;
			warnings = missionManager.warnings;
		}

		private void Update () {
			// Setup is retried every frame until the airport exists and holds at least one hangar.
			// Only then is loaded set, so the setup runs once.
			if(!loaded){
				if(!missionManager.objectList.ContainsKey("airport")){
					return;
				}
				GameObject ap=missionManager.objectList["airport"];
				// An inactive airport is switched on just for the collection, then put back into
				// its earlier state.
				bool activeAirport=ap.active;
				if(!activeAirport){
					ap.SetActiveRecursively(true);
				}
				hangars.AddRange(ap.GetComponentsInChildren<HangarCollider>(true));
				if(!activeAirport){
					ap.SetActiveRecursively(false);
				}
				if(hangars.Count==0){
					return;
				}
				loaded=true;
				
				// Each fighter moves by up to 1000 units along x and z, and its height is kept.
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
				
				// The second fighter waits disabled and only enters once the first has crashed.
				s2.gameObject.SetActiveRecursively(false);
			}
			
			if(displayed || hangars.Count==0){
				return;
			}
			
			//check if s1(leader) is down :) activate s2
			if(s1.crashed && !s2.gameObject.activeSelf){
				s2.gameObject.SetActiveRecursively(true);
			}
			
			//check if both escort fighters are down
			if(s1.crashed && s2.crashed){
				displayed=true;
				missionManager.MissionAccomplished();
				GameManager.Instance().unlockAchievement(Achievements.MISSION4, "You've been promoted to Lietenant!",-1);
				return;
			}
			
			// Destroyed hangars are gathered first and removed after the loop, because removing
			// from hangars while enumerating it would throw.
			List<HangarCollider> hangarsDestroyed=null;
			foreach(HangarCollider hangar in hangars){
				if(hangar.destroyed){
					if(hangarsDestroyed==null){
						hangarsDestroyed=new List<HangarCollider>();
					}
					hangarsDestroyed.Add(hangar);
				}
			}
			
			if(hangarsDestroyed!=null && hangarsDestroyed.Count>0){
				warnings.setText(LanguageScript.Instance.getLanguage("BaseUnderAttack"), Color.red, 3);
				foreach(HangarCollider hangar in hangarsDestroyed){
					hangars.Remove(hangar);
				}
			}
			if(hangars.Count==0){
				warnings.setText(LanguageScript.Instance.getLanguage("BaseDestroyed"), Color.red, 5);
				missionManager.GameOver();
			}
		}
}
