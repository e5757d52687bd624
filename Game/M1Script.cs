/*
 * Runs a ring course: the objects in array are turned on one at a time, and each NextRing call
 * hides the current ring and shows the next. While the player is far from the current ring, an
 * arrow attached to the camera holder points at it. After the last ring the mission is completed
 * and its achievement unlocked.
 */
using UnityEngine;


public class M1Script : MonoBehaviour
{
	public GameObject[] array;
	private MissionManager missionManager;
	private Transform setScreen;
	public GameObject arrow;
	public SpriteText guitext;
	public GUIFly entryText;
	private int currentRing = 0;
	public SeekSteer s1;
	private bool displayed = false;
	// Use this for initialization
	void Start () 
	{
		missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		setScreen = ((SetScreen)GameObject.Find("cameraHolder").GetComponent(typeof(SetScreen))).transform;
		guitext.SetCamera(GameObject.Find("Camera").camera);
		s1.gameObject.SetActiveRecursively(false);
		arrow.transform.parent = setScreen;
		// The arrow is kept at a fixed spot in front of the camera holder.
		arrow.transform.localPosition = new Vector3(arrow.transform.localPosition.x,0.4f, 2.2f);
		if(!InputManager.usingHardwareJoystick())
		{
			entryText.SetTextAndBegin(LanguageScript.Instance.getLanguage("MoveUp"));
		}
		else
		{
			entryText.gameObject.SetActive(false);
			Vector3 t = guitext.transform.localPosition;
			t.y = 293.8385f;
			guitext.transform.localPosition = t;
			
		}
	}
	public void Update()
	{
		if(displayed)
			return;
		// A squared distance of 500000 is about 707 units; beyond that the arrow shows and points
		// at the ring.
		if((setScreen.position - array[currentRing].transform.position).sqrMagnitude>500000)
		{
			if(!arrow.active)
				arrow.SetActiveRecursively(true);
			arrow.transform.LookAt(array[currentRing].transform);
		}
		else
		{
			if(arrow.active)
				arrow.SetActiveRecursively(false);
		}
	}
	
	public void NextRing()
	{
		if(SmartFoxManager.Instance.listenFX)
		{
			audio.Play();
		}
		
		array[currentRing].SetActiveRecursively(false);
		if(currentRing<(array.Length-1))
		{
			currentRing++;
			array[currentRing].SetActiveRecursively(true);
			// The cheers repeat every 8 rings: "Splendid" at rings 1, 9, 17 and "Terrific" at 5,
			// 13; "Watchout" shows only at ring 6 and "AlmostThere" only at ring 15.
			switch(currentRing%8)
			{
			case 0:
				break;
			case 1:
				missionManager.warnings.setText(LanguageScript.Instance.getLanguage("Splendid"),Color.white,2);
			break;
			case 2:
				break;
			case 3:
				break;
			case 4:
				break;
			case 5:
				missionManager.warnings.setText(LanguageScript.Instance.getLanguage("Terrific"),Color.white,2);
				break;
			case 6:
				if(currentRing == 6)
				{
					missionManager.warnings.setText(LanguageScript.Instance.getLanguage("Watchout"),Color.red,2);
				}
				break;
			case 7:
				if(currentRing == 15)
				{
					missionManager.warnings.setText(LanguageScript.Instance.getLanguage("AlmostThere"),Color.white,2);
				}
				break;
			}
		}
		else
		{		
			// Stops Update from steering the arrow after the course is done.
			displayed = true;
			missionManager.MissionAccomplished();
			GameManager.Instance().unlockAchievement(Achievements.MISSION1, "Mission 1 Completed");
		}
	}
}
