// The game manager (on "GameManager"): menus, music, the hangar, prefabs and cached resources.
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public MainMenu mainMenu;
	public MissionManager mmanager;
	public Camera introCamera;
	public bool ignoreInput;
	public AudioSource click;
	public AudioSource music;
	// airplane prefabs by idaviones, tank prefabs (0 friend, 1 enemy) and the pilot prefab
	public GameObject[] airplanes;
	public GameObject[] tanks;
	public GameObject pilot;
	// an inactive hangar; each team reply gets a fresh copy of it
	public AirplaneSelectionMenu airplaneSelection;

	private AirplaneSelectionMenu hangar;
	private GameObject menus;
	private Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>();
	private static GameManager instance;

	/// <summary>
	/// Returns the instance set by Awake, or finds the GameManager object by name if asked earlier.
	/// </summary>
	public static GameManager Instance()
	{
		if (instance == null)
			instance = GameObject.Find("GameManager").GetComponent<GameManager>();
		return instance;
	}

	void Awake()
	{
		instance = this;
		// Kept across scene loads, as is the Menus object found in Start.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		GameObject missions = GameObject.Find("MissionManager");
		if (mmanager == null && missions != null)
			mmanager = missions.GetComponent<MissionManager>();
		menus = GameObject.Find("Menus");
		if (menus != null)
			DontDestroyOnLoad(menus);
	}

	public void PlayClick()
	{
		// Sound effects and music follow the player's settings in SmartFoxManager. PlayMusic
		// doesn't restart a track that is already playing.
		if (SmartFoxManager.Instance.listenFX && click != null)
			click.Play();
	}

	public void PlayMusic()
	{
		if (SmartFoxManager.Instance.listenMusic && music != null && !music.isPlaying)
			music.Play();
	}

	public void StopMusic()
	{
		if (music != null)
			music.Stop();
	}

	public void LoadMenus()
	{
		if (menus != null)
			menus.SetActive(true);
		// Showing the menus also tells the mission manager the main menu is loaded, so mmanager
		// must be set by then.
		mmanager.MainMenuLoaded();
	}

	public void DestroyMenus()
	{
		if (menus != null)
			menus.SetActive(false);
	}

	public void DisplayMainMenu()
	{
		mmanager.CleanUp();
		mmanager.DisplayMainMenu();
	}

	public void DisplayPanelInMenu(string name)
	{
		// The hangar is hidden before the main menu panel is brought in.
		if (hangar != null)
			hangar.gameObject.SetActive(false);
		mainMenu.Display();
		mainMenu.panel.BringIn(name);
	}

	public void LoadAirplaneSelectionMultiplayer(bool teamA)
	{
		// The copy made by the previous call is destroyed before a new one is cloned from the
		// inactive template and activated for the team.
		if (hangar != null)
			Destroy(hangar.gameObject);
		hangar = ((GameObject)Instantiate(airplaneSelection.gameObject)).GetComponent<AirplaneSelectionMenu>();
		hangar.gameObject.SetActive(true);
		hangar.ActivateWithTeam(teamA);
	}

	public GameObject fromAvionIdToGameObject(int idaviones)
	{
		// An id out of range, or one with no prefab, falls back to airplanes[0]; e.g. -1
		// (AirplaneType.Unknown) returns the first prefab.
		if (idaviones >= 0 && idaviones < airplanes.Length && airplanes[idaviones] != null)
			return airplanes[idaviones];
		return airplanes[0];
	}

	public SetScreen getSetScreen()
	{
		// Found by name on every call; the result isn't cached.
		return GameObject.Find("cameraHolder").GetComponent<SetScreen>();
	}

	public UnityEngine.Object LoadFromCache(string name)
	{
		return LoadFromCache(name, null);
	}

	public UnityEngine.Object LoadFromCache(string name, Type type)
	{
		UnityEngine.Object o;
		// A missing entry, a cached null or a destroyed object is loaded again. A failed load is
		// stored as null and retried on the next call.
		if (!cache.TryGetValue(name, out o) || o == null) {
			o = type == null ? Resources.Load(name) : Resources.Load(name, type);
			// untyped loads are the game's pictures: missing art is a blank texture named after it
			if (o == null && type == null) o = Resources.Load(name, typeof(Texture2D));
			cache[name] = o;
		}
		return o;
	}

	public void unlockAchievement(string id, string text)
	{
		unlockAchievement(id, text, -1);
	}

	public void unlockAchievement(string id, string text, int points)
	{
		// Logs the unlock and, when the mission manager has a centered banner, shows the text on
		// it in yellow.
		SmartFoxManager.Log("achievement "+id+": "+text);
		// a banner of its own, so the warning line (e.g. "Mission accomplished") stays
		if (mmanager != null && mmanager.centeredText != null)
			mmanager.centeredText.SetTextAndBegin(text, Color.yellow);
	}
}
