// Shared by the game's tests: the stand-in server started once in-process on free ports, the game's settings pointed at it
// and at a temporary PlayerPrefs file. Tests that drive the (static) game join the "Game" collection, so they never run in parallel.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using DogfightServer;
using Xunit;

public sealed class GameFixture : IDisposable
{
	public const string Collection = "Game";
	public readonly StandInServer Server;
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "dogfight-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	public GameFixture()
	{
		Server = StandInServer.Start(0, 0);
		// before any game class loads: SmartFoxManager.parentUrl is read once
		Environment.SetEnvironmentVariable("DOGFIGHT_WEB_URL", "http://localhost:" + Server.WebPort);
		Environment.SetEnvironmentVariable("DOGFIGHT_SFS_HOST", "localhost");
		Environment.SetEnvironmentVariable("DOGFIGHT_SFS_PORT", Server.SfsPort.ToString());
		Environment.SetEnvironmentVariable("DOGFIGHT_PREFS", PrefsFile);
		string resources = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here()), "..", "001_part", "Resources"));
		if (Directory.Exists(resources) && Environment.GetEnvironmentVariable("DOGFIGHT_RESOURCES") == null)
			Environment.SetEnvironmentVariable("DOGFIGHT_RESOURCES", resources);
	}

	static string Here([CallerFilePath] string path = "") { return path; }

	/// <summary>A first run of the game: no PlayerPrefs file, then the menu scene (Game.Boot resets the player loop).</summary>
	public void FirstRun()
	{
		File.Delete(PrefsFile);
		Game.Boot();
	}

	public void Dispose()
	{
		Server.Stop();
		File.Delete(PrefsFile);
	}
}

[CollectionDefinition(GameFixture.Collection)]
public class GameCollection : ICollectionFixture<GameFixture> { }
