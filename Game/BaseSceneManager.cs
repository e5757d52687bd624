// The manager of the base scene (missions' objects, win and loss).
using UnityEngine;
using System.Collections.Generic;

public class BaseSceneManager : MonoBehaviour {
	public static BaseSceneManager Instance;

	public GameObject baseGame;
	public Dictionary<string, GameObject> objectList = new Dictionary<string, GameObject>();
	private MissionManager manager;

	public MissionManager mmanager {
		get {
			if (manager == null) {
				// Looked up by name on first use and then cached; there must be an object named
				// MissionManager.
				manager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
			}
			return manager;
		}
	}

	public WarningMessages warnings {
		get { return mmanager.warnings; }
	}

	void Awake() {
		Instance = this;
		if (baseGame == null) {
			baseGame = GameObject.Find("BaseGame");
		}
	}

	private float lastCrashed = -10f;

	// called every frame while the player's vehicle is really crashed: game over once per crash
	public void Crashed() {
		// Calls less than a second apart count as one crash, so game over fires once. Because
		// lastCrashed starts at -10, the first call always fires.
		if (Time.time - lastCrashed > 1f) {
			mmanager.screenManager.GameOver();
		}
		lastCrashed = Time.time;
	}

	public void MissionAccomplished() {
		mmanager.MissionAccomplished();
	}

	public void GameOver() {
		mmanager.screenManager.GameOver();
	}
}
