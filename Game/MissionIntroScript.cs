/*
 * Runs a mission picker that persists across scenes and is drawn with immediate-mode GUI, plus a
 * briefing screen for each mission. LoadList records how many missions to show, loads their
 * thumbnails and switches OnGUI into grid mode. Picking a tile calls LoadMission, either directly
 * or, in trial mode, after an ad delay through LoadNextTempMission and tempmission. LoadMission
 * sets the weather statics, starts the matching GUIFly entry, and 3 s later AddButton clears
 * hideButton so OnGUI draws the briefing with Continue (→ LoadScene) and Back (→ DisplayMainMenu).
 * One wrap-around cursor, tabIndex, serves both modes: its range is maxMission in the grid and 2
 * in the briefing.
 */
using UnityEngine;
using DalleRix;

public class MissionIntroScript : MonoBehaviour
{

	/// <summary>
	/// Indexed by mission number minus one, so it needs an entry for every mission number passed to
	/// LoadMission, including 8.
	/// </summary>
	public GUIFly[] other;
	public GUIText loading;
	public MissionManager missionManager;
	/// <summary>
	/// Thumbnails indexed from zero. Awake sizes the array to numberOfMissions+1, and the last slot
	/// holds an extra entry that reuses the highest mission's screenshot.
	/// </summary>
	private Texture[] missionTextures;
	private Texture[] missionLargeTextures;
	/// <summary>
	/// Number of grid tiles to draw and the cursor range in grid mode. It is set only by LoadList
	/// and stays 0 until then.
	/// </summary>
	private int maxMission;
	/// <summary>
	/// True while the grid is shown; OnGUI draws the grid instead of a briefing.
	/// </summary>
	private bool loadList;
	public GUISkin myskin;
	public GUISkin bakskin;
	/// <summary>
	/// Blocks a second LoadMission until AddButton runs 3 s later.
	/// </summary>
	private bool loadingMission;
	/// <summary>
	/// One-based mission number kept across the ad delay for LoadNextTempMission.
	/// </summary>
	private int tempmission;
	/// <summary>
	/// Unhighlighted button background captured each joystick frame, so buttons drawn after a
	/// highlighted one can be restored.
	/// </summary>
	private Texture2D prev;

	
 /// <summary>
 /// Holds an already-wrapped value, but the getter wraps again, so it is still read as in range
 /// after maxTabIndex changes.
 /// </summary>
 private int tabIndexValue = 1;
	private int tabIndex {
		get {
			return mod( tabIndexValue, maxTabIndex );
		}
		
		set {
			tabIndexValue = mod( value, maxTabIndex );
		}
	}
	
	/// <summary>
	/// C# % keeps the sign of the dividend (-1 % 4 == -1), so adding m maps negatives into 0..m-1;
	/// e.g. tabIndex-- from 0 with m = 2 gives 1. m must be non-zero or % throws.
	/// </summary>
	private int mod (int x, int m) {
		int r = x%m;
		return r<0 ? r+m : r;
	}


	/// <summary>
	/// Default of 2 matches the two-button briefing layout, where Back is 0 and Continue is 1.
	/// </summary>
	private int maxTabIndexValue = 2;

	private int maxTabIndex
	{
		get
		{ return maxTabIndexValue;}
		
		set
		{
			if(maxTabIndexValue != value)
			{
				maxTabIndexValue = value;
				// Self-assignment runs the setter so the stored cursor is re-wrapped into the new
				// range, e.g. 5 with a new maximum of 3 becomes 2.
				tabIndex = tabIndex;
			}
		}
	}
	
	
	/// <summary>
	/// Scales a coordinate from a 480-wide layout to 1024 units, e.g. 100 → 213.33.
	/// </summary>
	private float CalcWidth(float width)
	{
		return width * 1024f / (480);
	}
	
	/// <summary>
	/// Scales from a 320-high layout to 768 units (factor 2.4), e.g. 10 → 24.
	/// </summary>
	private float CalcHeight(float height)
	{
		return height * 768f / (320);
	}

	public int numberOfMissions = 7;
	void Awake()
	{
		// Keeps this object alive across scene loads, so the picker and its state outlive
		// LoadScene.
		DontDestroyOnLoad (this);
		// Skips the GUILayout pass; OnGUI positions everything with explicit Rects.
		useGUILayout = false;
		boxstyle = new GUIStyle();
		boxstyle.wordWrap = true;
		boxstyle.font = myskin.box.font;
		boxstyle.fontSize = myskin.box.fontSize;
		boxstyle.fontStyle = myskin.box.fontStyle;
		// Uses 10 layout units (24 after scaling) on every side. CalcHeight is also used for the
		// horizontal padding.
		boxstyle.padding = new RectOffset((int)CalcHeight(10), (int)CalcHeight(10), (int)CalcHeight(10), (int)CalcHeight(10));
		// The extra slot at index numberOfMissions is filled only when maxMission is
		// numberOfMissions+1.
		missionTextures = new Texture[numberOfMissions+1];
		missionLargeTextures = new Texture[numberOfMissions+1];
		

	}

	private Texture2D LoadMissionScreenFromCache(int number)
	{
		return LoadMissionScreenFromCache(number, false);
	}
	
	/// <summary>
	/// For large images, any number of 7 or more loads the mission 7 image, so mission 8 reuses it;
	/// small images always use their own number.
	/// </summary>
	private Texture2D LoadMissionScreenFromCache(int number,  bool big)
	{
		// special
		if(number >= 7 && big) return (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/m7screenshot" + (big ? "Big" : string.Empty));
		
		// Example: number 3, big false → "missionScreens/m3screenshot"; with big true the path
		// gains a "Big" suffix.
		return (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/m" + number + "screenshot" + (big ? "Big" : string.Empty));
	}
	
	void OnEnable()
	{
		// Puts the cursor on the last position, i.e. Continue (1) when the range is 2.
		tabIndex = (maxTabIndex-1);
		loadingMission = false;
		// Reloads thumbnails with the maxMission from an earlier LoadList; on the first enable
		// maxMission is 0 and nothing loads.
		for(int i = 0; i < numberOfMissions && i < maxMission; i++)
		{
			missionTextures[i] = LoadMissionScreenFromCache(i+1);
		}
		// The extra tile has no screenshot of its own and reuses mission numberOfMissions's image.
		if(maxMission == numberOfMissions+1)
		{
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);
		}
	}
	
	/// <summary>
	/// index is zero-based. Index 7 asks for number 8 and index 8 or more asks for 7, and both give
	/// the mission 7 large image; the texture is loaded again on every call.
	/// </summary>
	public Texture getMissionTexture(int index)
	{
		if(index >= numberOfMissions+1)
		{
			missionLargeTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions, true);
			return missionLargeTextures[numberOfMissions];
		}

		missionLargeTextures[index] = LoadMissionScreenFromCache(index+1, true);
		return missionLargeTextures[index];
	}
	
	public void LoadList(int maxmission)
	{		
		// Must run before the grid can show anything, since maxMission bounds both the thumbnail
		// loop and the tile loop in OnGUI.
		maxMission = maxmission;
		for(int i = 0; i < numberOfMissions && i < maxMission; i++)
		{
			missionTextures[i] = LoadMissionScreenFromCache(i+1);
		}
		if(maxMission == numberOfMissions+1)
		{
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);
		}
		loading.active = false;
		// OnGUI switches to grid mode on its next pass.
		loadList = true;
	}
	
	/// <summary>
	/// missionNumber is one-based. Numbers outside 1..8 skip the switch but still set mission and
	/// schedule AddButton.
	/// </summary>
	public void LoadMission(int missionNumber)
	{
		if(loadingMission) return;
		loadingMission = true;
		// The briefing starts with Continue focused.
		tabIndex = 1;
		if(SmartFoxManager.trialMode)
		{
			AdMobMyAndroidAdapter.Instance().destroyBanner();
		}

		// The extra mission shares the thumbnail slot and image of mission numberOfMissions.
		if(missionNumber == numberOfMissions+1)
		{
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);	
		}
		else
		{
			missionTextures[missionNumber-1] = LoadMissionScreenFromCache(missionNumber);
		}
		// Leaves grid mode; with hideButton still true, OnGUI draws nothing until AddButton runs.
		loadList = false;
		loading.active = false;
		mission = missionNumber;
		// Each case sets the static weather and terrain for the next scene and starts
		// other[missionNumber-1]. Cases 3 and 5–8 also give boxstyle a background, which the
		// briefing buttons clear again.
		switch(missionNumber)
		{
		case 1:
			other[missionNumber-1].ManualStart();
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Sun;
			break;
		case 2:
			SmartFoxManager.weather = WeatherType.Rain;
			SmartFoxManager.terrain = TerrainWeatherType.Sun;
			other[missionNumber-1].ManualStart();
			break;
		case 3:
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Rain;	
			other[missionNumber-1].ManualStart();
			boxstyle.normal.background = (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/azul");
			break;
		case 4:
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Sun;			
			other[missionNumber-1].ManualStart();
			break;
		case 5:
			other[missionNumber-1].ManualStart();
			SmartFoxManager.weather = WeatherType.Snow;
			SmartFoxManager.terrain = TerrainWeatherType.Snow;
			boxstyle.normal.background = (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/azul");
			break;
		case 6:
			other[missionNumber-1].ManualStart();
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Snow;
			boxstyle.normal.background = (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/azul");
			Invoke("AddButton",3f);
			break;
		case 7:
			other[missionNumber-1].ManualStart();
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Rain;
			boxstyle.normal.background = (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/azul");
			break;
		case 8:
			other[missionNumber-1].ManualStart();
			SmartFoxManager.weather = WeatherType.Sun;
			SmartFoxManager.terrain = TerrainWeatherType.Sun;
			boxstyle.normal.background = (Texture2D)GameManager.Instance().LoadFromCache("missionScreens/azul");
			break;
		}
		// Once AddButton fires, the briefing appears and LoadMission is accepted again.
		Invoke("AddButton",3f);
	}
	
	public void AddButton()
	{
		loadingMission = false;
		hideButton = false;
	}

	public void LoadScene()
	{
		GameManager.Instance().StopMusic();
		missionManager.LoadNext(mission);
	}
	
	/// <summary>
	/// Reactivates the object, which runs OnEnable (thumbnail reload and cursor reset) before the
	/// stored mission loads.
	/// </summary>
	public void LoadNextTempMission()
	{
		loading.active = false;
		gameObject.SetActive(true);
		LoadMission(tempmission);
	}


	/// <summary>
	/// Starts true, so nothing is drawn until LoadList or AddButton.
	/// </summary>
	bool hideButton = true;
	private int mission = 1;
	private GUIStyle boxstyle = new GUIStyle();
	
	public void OnGUI()
	{
		
		// Neither grid nor briefing is active, so nothing is drawn this frame.
		if(hideButton && !loadList)
		{
			return;
		}
		SmartFoxManager.Instance.BeginGUI();
		// Saved here and restored at the end, because the skin's fonts must be the same after the
		// frame as before it.
		Font old = myskin.font;
		Font oldbox = myskin.box.font;
		GUI.skin = myskin;
		if(loadList)
		{
			int x = 20;
			// Starts one row above the top: the first tile (i = 0) adds 100, putting row one at y
			// 20.
			int y = -80;
			// The cursor wraps over the visible tiles. maxMission must be non-zero here, or mod
			// divides by zero.
			maxTabIndex = maxMission;
			if(InputManager.nextPressed())
			{
				tabIndex ++;
			}
			
			if(InputManager.prevPressed())
			{
				tabIndex --;
			}
			for(int i = 0; i < missionTextures.Length && i < maxMission; i++)
			{
				// Four tiles per row, 115 units apart. Example i = 5: i = 4 starts row two at
				// (20,120), so tile 5 sits at (135,120), which scales to about (288,288).
				if(i%4 == 0)
				{
					x = 20;
					y+=100;
				}
				else
				{
					x+=115;
				}
				Color back = GUI.backgroundColor;
				Color aux = GUI.backgroundColor;
				// Only the focused tile keeps an opaque button background, which makes it the
				// visible cursor.
				if(tabIndex == i)
				{
					aux.a = 1.0f;
				}
				else
				{
					aux.a = 0.0f;
				}
				GUI.backgroundColor = aux;
				// || short-circuits, so a select press on the focused tile skips drawing that
				// GUI.Button for this frame.
				if((tabIndex == i && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(x),CalcHeight(y),CalcWidth(100), CalcHeight(80)), missionTextures[i]))
				{
					// Trial without hideAds: the picker is hidden, an ad shows with the loading
					// label, and the mission loads after the ad timeout.
					if(SmartFoxManager.trialMode && !SmartFoxManager.hideAds)
					{
						gameObject.SetActive(false);
						loading.active = true;
						tempmission = i+1;
						AdMobMyAndroidAdapter.Instance().DisplayLoadingAd(loading);
						Invoke("LoadNextTempMission", AdMobMyAndroidAdapter.Instance().timeOutInSeconds);
					}
					else
					{
						LoadMission(i+1);
					}
				}
				// Restored before the label so the caption keeps the normal colour.
				GUI.backgroundColor = back;
				GUI.Label(new Rect(CalcWidth(x + 10), CalcHeight(y + 10),CalcWidth(100), CalcHeight(80)), LanguageScript.Instance.getLanguage("Mission")+" "+(i+1));
			}
			// Any of the hardware back press or the Back button leaves grid mode and returns to
			// the main menu.
			if(InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(20),CalcHeight(280),CalcWidth(80), CalcHeight(30)), LanguageScript.Instance.getLanguage("Back")))
			{
				GameManager.Instance().PlayClick();
				loadList = false;
				missionManager.DisplayMainMenu();
			}
		}
		else if(!hideButton)
		{
			// Joystick navigation moves between the two briefing buttons; left and right wrap
			// between 0 and 1.
			if(InputManager.canHaveHardwareJoystick)
			{
				maxTabIndex = 2;
				if(InputManager.rightPressed())
				{
					tabIndex ++;
				}
				
				if(InputManager.leftPressed())
				{
					tabIndex --;
				}
				// Resets the background from bakskin each frame, undoing the previous frame's
				// highlight, then keeps it in prev.
				myskin.button.normal.background = bakskin.button.normal.background;
				prev = myskin.button.normal.background;
				// Styles the Continue button, which each branch draws first; the style is switched
				// before Back and restored after it.
				if(tabIndex == 1)
				{
					myskin.button.normal.background = myskin.button.active.background;
					myskin.button.fontSize = 27;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
				}
				else
				{
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			// Missions 1, 2 and 4 draw only their box here; their buttons come from the shared
			// block further down.
			if(mission == 1)
			{
				GUI.Box(new Rect(CalcWidth(40), CalcHeight(20), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionOne"));
			}
			else if(mission == 2)
			{
				GUI.Box(new Rect(CalcWidth(50), CalcHeight(20), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionTwo"));
			}
			else if(mission == 4)
			{
				GUI.Box(new Rect(CalcWidth(40), CalcHeight(20), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionFour"));
			}
			else if(mission == 3)
			{
				// Mission 3's box is taller (284) and its buttons sit lower (y 260) than in
				// missions 5–7.
				GUI.Box(new Rect(CalcWidth(50), CalcHeight(20), CalcWidth(370), CalcHeight(284)), LanguageScript.Instance.getLanguage("MissionThree"), boxstyle);
				if((tabIndex == 1 && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(260), CalcHeight(260), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Continue")))
				{
					GameManager.Instance().PlayClick();
					// Drops the background that LoadMission set for this mission, so the style
					// carries none until LoadMission sets it again.
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					// The panel is told to fly out first, and the scene loads 1 s later.
					Invoke("LoadScene",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					if(tabIndex == 0)
					{
						myskin.button.normal.background = myskin.button.active.background;
						myskin.button.fontStyle = FontStyle.BoldAndItalic;
						myskin.button.fontSize = 27;
					}
					else
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
				// Back fires on select with the cursor on 0, on hardware back, or on a click.
				if((tabIndex == 0 && InputManager.selectOnGUIPressed())||InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(100), CalcHeight(260), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Back")))
				{
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			else if(mission == 5)
			{
				GUI.Box(new Rect(CalcWidth(60), CalcHeight(30), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionFive"), boxstyle);
				if((tabIndex == 1 && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(290), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Continue")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("LoadScene",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					if(tabIndex == 0)
					{
						myskin.button.normal.background = myskin.button.active.background;
						myskin.button.fontStyle = FontStyle.BoldAndItalic;
						myskin.button.fontSize = 27;
					}
					else
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
				if((tabIndex == 0 && InputManager.selectOnGUIPressed()) ||InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(90), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Back")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			else if(mission == 6)
			{
				GUI.Box(new Rect(CalcWidth(60), CalcHeight(30), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionSix"), boxstyle);
				if((tabIndex == 1 && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(290), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Continue")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("LoadScene",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					if(tabIndex == 0)
					{
						myskin.button.normal.background = myskin.button.active.background;
						myskin.button.fontStyle = FontStyle.BoldAndItalic;
						myskin.button.fontSize = 27;
					}
					else
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
				if((tabIndex == 0 && InputManager.selectOnGUIPressed()) ||InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(90), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Back")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			else if(mission == 7)
			{
				GUI.Box(new Rect(CalcWidth(60), CalcHeight(30), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("MissionSeven"), boxstyle);
				if((tabIndex == 1 && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(290), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Continue")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("LoadScene",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					if(tabIndex == 0)
					{
						myskin.button.normal.background = myskin.button.active.background;
						myskin.button.fontStyle = FontStyle.BoldAndItalic;
						myskin.button.fontSize = 27;
					}
					else
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
				if((tabIndex == 0 && InputManager.selectOnGUIPressed()) ||InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(90), CalcHeight(200), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Back")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			else if(mission == 8)
			{
				// No cursor check here: any select press confirms, since Ok is the only button.
				GUI.Box(new Rect(CalcWidth(60), CalcHeight(30), CalcWidth(370), CalcHeight(214)), LanguageScript.Instance.getLanguage("GoalAchieved"));
				if(InputManager.selectOnGUIPressed() || GUI.Button(new Rect(CalcWidth(190), CalcHeight(200), CalcWidth(110), CalcHeight(40)), "Ok"))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
			}
			// Covers missions 1, 2 and 4. Mission 2 places both buttons at y 250 with Back at x
			// 60; the others use y 240 and x 40. Continue stays at x 300 in both.
			if(mission != 3 && mission < 5)
			{
				int x = mission == 2 ? 60 : 40;
				int y = mission == 2 ? 250 : 240;
				if((tabIndex == 1 && InputManager.selectOnGUIPressed())||GUI.Button(new Rect(CalcWidth(300), CalcHeight(y), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Continue")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("LoadScene",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					if(tabIndex == 0)
					{
						myskin.button.normal.background = myskin.button.active.background;
						myskin.button.fontStyle = FontStyle.BoldAndItalic;
						myskin.button.fontSize = 27;
					}
					else
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
				if((tabIndex == 0 && InputManager.selectOnGUIPressed()) ||InputManager.IsOnGUIBackPressed() || GUI.Button(new Rect(CalcWidth(x), CalcHeight(y), CalcWidth(110), CalcHeight(40)), LanguageScript.Instance.getLanguage("Back")))
				{
					GameManager.Instance().PlayClick();
					if(boxstyle.normal.background != null)
					{
						boxstyle.normal.background = null;
					}
					hideButton = true;
					other[mission-1].SendMessage("Fly", false);
					Invoke("DisplayMainMenu",1);
				}
				if(InputManager.canHaveHardwareJoystick)
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
		}
		// Setting null returns GUI.skin to Unity's default skin for other OnGUI code.
		GUI.skin = null;
		myskin.font = old;
		myskin.box.font = oldbox;
		SmartFoxManager.Instance.EndGUI();
	}
	
	void OnDisable()
	{
		// Both arrays have the same length from Awake. Clearing the references forces OnEnable and
		// LoadList to reload from the cache.
		for(int i = 0; i < missionTextures.Length; i++)
		{
			missionTextures[i] = null;
			missionLargeTextures[i] = null;
		}
	}

	/// <summary>
	/// Called by name through Invoke from the briefing Back buttons.
	/// </summary>
	public void DisplayMainMenu()
	{
		missionManager.DisplayMainMenu();
	}

}
