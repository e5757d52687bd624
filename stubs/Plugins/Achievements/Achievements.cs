// Plain stand-in for the Game Center / Google Play games sign-in and achievements: sign-in always fails.
using System;

public static class Achievements
{
	public const string MISSION1 = "mission1", MISSION3 = "mission3", MISSION4 = "mission4", MISSION5 = "mission5",
		MISSION6 = "mission6", SAFELANDING = "safelanding", SAFEJUMP = "safejump", MULTIPLAYERENTRY = "multiplayerentry",
		FIRSTHANGAR = "firsthangar", FIRSTAIRPLANE = "firstairplane";

	public static event Action<string> loginSucceededEvent, loginFailedEvent;
	public static string GameCenterPlayerId = "0";
	public static bool isDisplayingAchievement;
	static bool supported, asked;

	// Set once the player has answered the sign-in question.
	public static bool IsGameCenterSupported { get { return supported; } set { supported = value; asked = true; } }
	public static bool DidWeAskPermission() { return asked; }

	public static void InitGameCenter()
	{
		if (loginFailedEvent != null) loginFailedEvent("sign-in is not available");
	}

	public static void showAchievements() { }
}
