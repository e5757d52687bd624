/*
 * Persists across scene loads and steers play between the menus, the single-player missions and
 * multiplayer. At start it reads up to ten stored times per mission from PlayerPrefs into ten
 * lists kept in ascending order. Choosing a mission sets missionNumber and loads BaseScene
 * asynchronously. SceneLoaded then adds that mission's DM scene, or the Multiplayer scene, and
 * starts the timer. MissionAccomplished records and saves the elapsed time and raises maxMission,
 * and after 20 seconds picks the list or the next intro. CleanUp tears down the current mission's
 * objects before any return to the intro or the menus.
 */
using System.Collections;

public class MissionManager : UnityEngine.MonoBehaviour {
    public UnityEngine.GUIText loadingText;
    /// <summary>
    /// 0 means no mission is running; 1 to 7 select the DM scene and M object, and missionTimes is
    /// indexed at missionNumber - 1.
    /// </summary>
    private int missionNumber;
    private bool multiplayer;
    public SetScreen screenManager;
    public GUIFly centeredText;
    public UnityEngine.GameObject missionIntro;
    public MissionIntroScript introScript;
    public WarningMessages warnings;
    /// <summary>
    /// Set by MissionAccomplished and cleared by SceneLoaded, so a mission's time is recorded only
    /// once per load.
    /// </summary>
    private bool loading;

    public UnityEngine.GameObject introcamera;
    public UnityEngine.GameObject oculusCamera; // no se esta usando
    [System.NonSerialized]
    public System.Collections.Generic.List<System.Collections.Generic.List<int>> missionTimes = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
    /// <summary>
    /// Time.time when the mission scene finished loading; MissionAccomplished subtracts it to get
    /// whole seconds.
    /// </summary>
    private float tiempo;
    private bool singlePlayerChooseAirplane;
    /// <summary>
    /// Cleared by CleanUp and set again on entering multiplayer, so lost-connection screens show
    /// only during multiplayer.
    /// </summary>
    private bool showConnectionLost = true;
    /// <summary>
    /// Set by MultiplayerReplay and consumed once by MainMenuLoaded.
    /// </summary>
    private bool requestRoom;

    public MainMenu mainMenu {
        get { return GameManager.Instance().mainMenu; }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps this component alive through the BaseScene load. Keys are 1-based,
    /// as in "m3t1" for mission 3's first stored time, and a missing key counts as 20 seconds.
    /// </summary>
    private void Start() {
        UnityEngine.Object.DontDestroyOnLoad(this);
        for (int i = 0; i < 10; i++) {
            missionTimes.Add(new System.Collections.Generic.List<int>());
            for (int j = 0; j < 10; j++) {
                if (UnityEngine.PlayerPrefs.HasKey("m" + (i + 1) + "t" + (j + 1)))
                    AddTime(missionTimes[i], UnityEngine.PlayerPrefs.GetInt("m" + (i + 1) + "t" + (j + 1)));
                else AddTime(missionTimes[i], 20);
            }
        }
    }

    /// <summary>
    /// Inserts t before the first of the first ten entries that is greater, so ties go after equal
    /// times. Example: [12,15,20] with t=15 becomes [12,15,15,20]. Nothing is trimmed, so slower
    /// times beyond ten are dropped only when SaveTime writes ten.
    /// </summary>
    private void AddTime(System.Collections.Generic.List<int> list, int t) {
        for (int i = 0; i < 10; i++) {
            if (i < list.Count && list[i] > t) {
                list.Insert(i, t);
                return;
            }
        }
        list.Add(t);
    }

    /// <summary>
    /// m is the 1-based mission number, and list needs at least ten entries, which Start provides.
    /// </summary>
    private void SaveTime(int m, System.Collections.Generic.List<int> list) {
        for (int i = 0; i < 10; i++) {
            UnityEngine.PlayerPrefs.SetInt("m" + m + "t" + (i + 1), list[i]);
        }
    }

    public void DisplayMainMenu() {
        ResetMissionNumber();
        // With no "Menus" object present the menus are loaded fresh; otherwise the existing main
        // menu is shown again.
        if (UnityEngine.GameObject.Find("Menus") == null)
            GameManager.Instance().LoadMenus();
        else {
            mainMenu.Display();
            mainMenu.panel.BringIn("Menu");
        }
    }

    public void DisplayUnlockLevelOne() {
        ResetMissionNumber();
        mainMenu.UnlockLevelOne();
    }

    public void ResetMissionNumber() {
        missionNumber = 0;
    }

    public void LoadNext(int m) {
        missionNumber = m;
        // Every mission started here resets to the AircoDH2 and paint 0.
        SmartFoxManager.airplaneIndex = AirplaneType.AircoDH2;
        SmartFoxManager.paintId = 0;
        StartCoroutine(loadBaseSceneAsync());
    }

    IEnumerator loadBaseSceneAsync() {
        SmartFoxManager.Log("Loading basescene");
        // Set to false only while a mission loads; CleanUp sets it back to true.
        SmartFoxManager.ignoreOculus = false;
        if (SmartFoxManager.isOculus) {
            SmartFoxManager.Instance.displayScreenJoystick = false;
            SmartFoxManager.Instance.simpleCockpit = true;
        }
        // The menus are destroyed before BaseScene loads.
        GameManager.Instance().DestroyMenus();
        yield return UnityEngine.Application.LoadLevelAsync("BaseScene");
        SmartFoxManager.Log("Loaded basescene");
    }

    /// <summary>
    /// Leaves missionNumber unchanged, so Retry and LoadNextIntro still know which mission to
    /// continue from.
    /// </summary>
    public void CleanUp() {
        if (SmartFoxManager.autoBot) UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("AutoBot"));

        // Only missions 1 to 7 have a root object to destroy; any other number destroys none.
        switch (missionNumber) {
            case 1:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M1"));
                break;
            case 2:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M2"));
                break;
            case 3:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M3"));
                break;
            case 4:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M4"));
                break;
            case 5:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M5"));
                break;
            case 6:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M6"));
                break;
            case 7:
                UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("M7"));
                break;
        }
        if (multiplayer && SmartFoxManager.autoBot == false) UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("Multiplayer"));

        // BaseGame exists only after a mission or a multiplayer match, so the menu state skips
        // this.
        if (missionNumber > 0 || multiplayer) {
            centeredText.gameObject.SetActive(false);
            UIManager.instance.RemoveCamera(1);
            UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("BaseGame"));
        }
        if (UnityEngine.GameObject.Find("Menus") == null)
            GameManager.Instance().LoadMenus();

        introcamera.SetActive(true);

        SmartFoxManager.ignoreOculus = true;
        multiplayer = false;
        showConnectionLost = false;
    }

    public void LoadList() {
        CleanUp();
        missionIntro.SetActiveRecursively(true);
        introScript.LoadList(SmartFoxManager.Instance.maxMission + 1);
    }

    public void LoadNextIntro() {
        CleanUp();
        missionIntro.SetActiveRecursively(true);

        // Advances one mission, capped at the intro's count; for example 7 stays 7 when
        // numberOfMissions is 7.
        missionNumber = UnityEngine.Mathf.Min(introScript.numberOfMissions, missionNumber + 1);
        // In trial mode with ads shown, the mission loads after the ad timeout; LoadNextMission
        // then hides the loading text.
        if (SmartFoxManager.trialMode && !SmartFoxManager.hideAds) {
            loadingText.active = true;
            AdMobMyAndroidAdapter.Instance().DisplayLoadingAd(loadingText);
            Invoke("LoadNextMission", AdMobMyAndroidAdapter.Instance().timeOutInSeconds);
        } else LoadNextMission();
    }

    public void LoadNextMission() {
        loadingText.active = false;
        introScript.LoadMission(missionNumber);
    }

    public void Retry() {
        // A multiplayer retry respawns the airplane in the running match without CleanUp.
        if (multiplayer) {
            MultiplayerScript multiplayerScript = (MultiplayerScript)UnityEngine.GameObject.Find("Multiplayer").GetComponent(typeof(MultiplayerScript));
            multiplayerScript.RestartAirplane();
            screenManager.StartGame();
        } else {
            CleanUp();
            missionIntro.SetActiveRecursively(true);
            if (SmartFoxManager.trialMode && !SmartFoxManager.hideAds) {
                loadingText.active = true;
                AdMobMyAndroidAdapter.Instance().DisplayLoadingAd(loadingText);
                Invoke("LoadNextMission", AdMobMyAndroidAdapter.Instance().timeOutInSeconds);
            } else LoadNextMission();
        }
    }

    public void PickAScreen() {
        // After finishing the newest mission, missionNumber equals maxMission, so the next intro
        // follows; replaying an older mission returns to the list.
        if (missionNumber < SmartFoxManager.Instance.maxMission) LoadList(); else LoadNextIntro();
    }

    /// <summary>
    /// The flags are set after CleanUp because CleanUp clears them.
    /// </summary>
    public void MultiplayerReplay() {
        requestRoom = true;
        CleanUp();
        multiplayer = true;
        showConnectionLost = true;
    }

    public void MainMenuLoaded() {
        if (requestRoom) {
            // The room request waits until the main menu has reported itself loaded.
            mainMenu.RequestRoom();
            requestRoom = false;
        }
    }

    public void Multiplayer() {
        CleanUp();
        multiplayer = true;
        showConnectionLost = true;
        StartCoroutine(loadBaseSceneAsync());
    }

    public void MultiplayerGameOver() {
        // Plays this object's AudioSource only when sound effects are on.
        if (SmartFoxManager.Instance.listenFX) audio.Play();
        screenManager.MultiplayerGameOver();
    }

    public void MultiplayerWin() {
        if (SmartFoxManager.Instance.listenFX) audio.Play();
        screenManager.MultiplayerWin();
    }

    public void TimeOut() {
        screenManager.DisableMe(LanguageScript.Instance.getLanguage("TimeOut"));
    }

    public void OnConnectionLost() {
        if (showConnectionLost) screenManager.DisplayNetwork();
    }

    public void DisplayAdminMessage(string text) {
        screenManager.DisplayAdminMessage(text);
    }

    public void MissionAccomplished() {
        if (loading) return;
        loading = true;
        if (!multiplayer) {
            // Truncated whole seconds, for example tiempo 100.2 and time 163.9 give 63;
            // missionNumber must be 1 to 10 here.
            AddTime(missionTimes[missionNumber - 1], (int)(UnityEngine.Time.time - tiempo));
            SaveTime(missionNumber, missionTimes[missionNumber - 1]);
            if (missionNumber > SmartFoxManager.Instance.maxMission) SmartFoxManager.Instance.maxMission = missionNumber;
            // The 20 second delay leaves the accomplished message on screen before PickAScreen
            // leaves the mission.
            Invoke("PickAScreen", 20f);
        } else screenManager.DisableMe(LanguageScript.Instance.getLanguage("YouWin"));
        warnings.setText(LanguageScript.Instance.getLanguage("MissionAccomplished"), UnityEngine.Color.white, 3);
    }

    public void SetScreenManagerScript(SetScreen screen) {
        screenManager = screen;
    }

    public void SceneLoaded() {
        loading = false;
        SmartFoxManager.DisplayMemoryUsage("Loaded Scene:");
        SmartFoxManager.Log("Loaded basescene now");
        UIManager.instance.AddCamera(UnityEngine.GameObject.Find("guiCameraHolder").camera);
        introcamera.SetActive(false);
        missionIntro.SetActiveRecursively(false);
        SmartFoxManager.Log("Loading multiplayer or dm1");
        // AutoBot takes precedence over both multiplayer and single-player missions.
        if (SmartFoxManager.autoBot) {
            centeredText.SetText("AutoBot!");
        } else if (multiplayer) UnityEngine.Application.LoadLevelAdditive("Multiplayer"); else {
            switch (missionNumber) {
                case 1:
                    SmartFoxManager.Log("loading dm1");
                    UnityEngine.Application.LoadLevelAdditive("DM1");
                    SmartFoxManager.Log("Loaded dm1");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionOneTitle"));
                    break;
                case 2:
                    UnityEngine.Application.LoadLevelAdditive("DM2");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionTwoTitle"));
                    break;
                case 3:
                    UnityEngine.Application.LoadLevelAdditive("DM3");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionThreeTitle"));
                    break;
                case 4:
                    UnityEngine.Application.LoadLevelAdditive("DM4");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionFourTitle"));
                    break;
                case 5:
                    UnityEngine.Application.LoadLevelAdditive("DM5");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionFiveTitle"));
                    break;
                case 6:
                    UnityEngine.Application.LoadLevelAdditive("DM6");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionSixTitle"));
                    break;
                case 7:
                    UnityEngine.Application.LoadLevelAdditive("DM7");
                    centeredText.SetText(LanguageScript.Instance.getLanguage("MissionSevenTitle"));
                    break;
            }
        }
        centeredText.gameObject.SetActive(true);
        centeredText.ManualStart();
        // The timer starts only after the additive load, so loading time is not counted.
        tiempo = UnityEngine.Time.time;
        HideMainMessage();
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void LoadGame() {
        StartCoroutine(loadBaseSceneAsync());
    }

    public void LoadSinglePlayerMissionWithSelectedPlane(bool left) {
        SmartFoxManager.Log("cleaning rotating camera");
        singlePlayerChooseAirplane = false;
        // Left selects the AircoDH2 and right the FokkerE3; the base scene loads one second later
        // through LoadGame.
        if (left) {
            SmartFoxManager.Log("left");
            SmartFoxManager.airplaneIndex = AirplaneType.AircoDH2;
        } else {
            SmartFoxManager.Log("right");
            SmartFoxManager.airplaneIndex = AirplaneType.FokkerE3;
        }
        SmartFoxManager.paintId = 0;
        Invoke("LoadGame", 1f);
    }

    public void HideMainMessage() {
        screenManager.StartGame();
    }
 
}
