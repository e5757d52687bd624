// Shared by the game's tests: the stand-in server started once in-process on free ports, the game's settings pointed at it
// and at a temporary PlayerPrefs file. Tests that drive the (static) game join the "Game" collection, so they never run in parallel.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using DogfightServer;
using UnityEngine;
using Xunit;

public sealed class GameFixture : IDisposable
{
	public const string Collection = "Game";
	public readonly StandInServer Server;
	/// <summary>
	/// A new GUID per fixture gives each run its own prefs file.
	/// </summary>
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "dogfight-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	public GameFixture()
	{
		// Ports 0 and 0 let the server take free ports; they are read back through WebPort and
		// SfsPort.
		Server = StandInServer.Start(0, 0);
		Server.SetFreeWait(0); // the free pilots of the tests play at once; a test of the wait gives itself one
		// before any game class loads: SmartFoxManager.parentUrl is read once
		Environment.SetEnvironmentVariable("DOGFIGHT_WEB_URL", "http://localhost:" + Server.WebPort);
		Environment.SetEnvironmentVariable("DOGFIGHT_SFS_HOST", "localhost");
		Environment.SetEnvironmentVariable("DOGFIGHT_SFS_PORT", Server.SfsPort.ToString());
		Environment.SetEnvironmentVariable("DOGFIGHT_PREFS", PrefsFile);
		// Here() is the path of this source file when it was compiled, so Resources is looked for
		// next to the tests. A DOGFIGHT_RESOURCES value already set is kept.
		string resources = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here()), "..", "Game", "Resources"));
		if (Directory.Exists(resources) && Environment.GetEnvironmentVariable("DOGFIGHT_RESOURCES") == null)
			Environment.SetEnvironmentVariable("DOGFIGHT_RESOURCES", resources);
	}

	static string Here([CallerFilePath] string path = "") { return path; }

	/// <summary>A first run of the game: no PlayerPrefs file, then the menu scene (Game.Boot resets the player loop).</summary>
	public void FirstRun()
	{
		// File.Delete does nothing when the file is missing, so a first run works before any prefs
		// exist.
		File.Delete(PrefsFile);
		Game.Boot();
	}

	public void Dispose()
	{
		Server.Stop();
		File.Delete(PrefsFile);
	}
}

/// <summary>
/// This collection definition gives every class in "Game" one shared GameFixture, and xUnit never
/// runs those classes in parallel.
/// </summary>
[CollectionDefinition(GameFixture.Collection)]
public class GameCollection : ICollectionFixture<GameFixture> { }

// Driving the game as a player, shared by the job tests.
public static class Driver
{
	/// <summary>
	/// Output is ignored here, so a command that misses its target does not fail the test by
	/// itself.
	/// </summary>
	public static void Run(params string[] commands) { foreach (string c in commands) Game.Execute(c); }

	// Runs frames (in real time too: the servers answer on their own threads) until done holds.
	public static void Until(Func<bool> done)
	{
		// Each try sleeps 10 ms of real time for the server threads and runs 0.1 s of game time.
		// After 300 tries the last check fails the test.
		for (int i = 0; i < 300 && !done(); i++) { Thread.Sleep(10); Game.Execute("wait 0.1"); }
		Assert.True(done());
	}

	// The text of the shown label or control of that name.
	public static string Label(string name)
	{
		// The first active object with that name wins. A control's text is read before a plain
		// SpriteText's, and null is returned when none is shown.
		foreach (GameObject go in PlayerLoop.Objects)
		{
			if (!go.activeInHierarchy || go.name != name) continue;
			if (go.GetComponent<AutoSpriteControlBase>() != null) return go.GetComponent<AutoSpriteControlBase>().Text;
			if (go.GetComponent<SpriteText>() != null) return go.GetComponent<SpriteText>().Text;
		}
		return null;
	}

	// From the menu, a new pilot: registered (a server's choice offers it), then, as one who only registered has his password
	// forgotten once in the lobby, logged in again with it remembered, so that later joins log in by themselves. Each time the
	// lobby asks for a team and the reply opens the hangar; its tutorial notes are read.
	public static AirplaneSelectionMenu NewPilot(string name)
	{
		// "press Yes" answers the age question; these pilots use example.org addresses.
		Run("press MultiplayerButton", "press Yes", "press SelectServer", "click Create account", "type usernameTxt " + name,
			"type emailTxt " + name + "@example.org", "type passwordTxt secret", "type passwordTxt2 secret", "press RegisterBt");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Run("press GoBackToServerList", "press MultiplayerButton", "press Play", "press SelectServer", "click I have an account",
			"click Log in with email", "type emailTxt " + name + "@example.org", "type passwordTxt secret", "press rememberPassword", "press LoginBt");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		// Three Nexts go through the hangar tutorial notes.
		Run("click Next", "click Next", "click Next");
		return GameObject.Find("AirplaneSelection(Clone)").GetComponent<AirplaneSelectionMenu>();
	}
}
