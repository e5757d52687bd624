// Plain stand-in for the Game Center / Google Play games sign-in and achievements: sign-in always fails.
using System;
using UnityEngine;

public static class Achievements
{
	public const string MISSION1 = "mission1", MISSION3 = "mission3", MISSION4 = "mission4", MISSION5 = "mission5",
		MISSION6 = "mission6", SAFELANDING = "safelanding", SAFEJUMP = "safejump", MULTIPLAYERENTRY = "multiplayerentry",
		FIRSTHANGAR = "firsthangar", FIRSTAIRPLANE = "firstairplane";

	public static event Action<string> loginSucceededEvent, loginFailedEvent;
	public static string GameCenterPlayerId = "0";
	public static bool isDisplayingAchievement;

	// The player's answer to the sign-in question, kept in PlayerPrefs as the real plugin keeps it (a new install asks again).
	public static bool IsGameCenterSupported { get { return PlayerPrefs.GetInt("gameServices", 0) == 1; } set { PlayerPrefs.SetInt("gameServices", value ? 1 : 0); PlayerPrefs.Save(); } }
	public static bool DidWeAskPermission() { return PlayerPrefs.HasKey("gameServices"); }

	public static void InitGameCenter()
	{
		if (loginFailedEvent != null) loginFailedEvent("sign-in is not available");
	}

	public static void showAchievements() { }
}
