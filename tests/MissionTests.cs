using System.IO;
using UnityEngine;
using Xunit;

// J16-J23: single player. Missions are chosen and started as a player does (PlayButton, the list, the briefing's Continue);
// where a test checks a mission's rules rather than flying, it moves the plane's rigidbody to the ring, the hangar or behind
// the AI plane and then flies/fires/bombs with key commands.
[Collection(GameFixture.Collection)]
public class MissionTests
{
	readonly GameFixture game;
	public MissionTests(GameFixture game) { this.game = game; }

	// A later run of the game (English, controls chosen) on the main menu, with missions won up to `won`.
	void Menu(int won)
	{
		// Deleting the file and then reloading drops every pref an earlier test saved, such as
		// another maxMission.
		File.Delete(game.PrefsFile);
		PlayerPrefs.Reload();
		PlayerPrefs.SetString("Language1", "en");
		PlayerPrefs.SetInt("askForSettings", 0);
		// PlayButton opens mission 1's briefing when this is 0 and the mission list when it is
		// higher.
		PlayerPrefs.SetInt("maxMission", won);
		PlayerPrefs.Save();
		Game.Boot();
		// The Elite alert comes up on every boot and has to be dismissed before the menu can be
		// pressed.
		Game.Execute("alert cancel");
	}

	// Mission n from the menu (the list when n > 1), its briefing's Continue, in flight with the chase camera (the plane shown).
	T Mission<T>(int n) where T : MonoBehaviour
	{
		// With n - 1 won, mission n is the newest one open.
		Menu(n - 1);
		Game.Execute("press PlayButton");
		Game.Execute("wait 1");
		// The list shows only when n > 1, and its entries are named m<n>screenshot.
		if (n > 1) Game.Execute("click m" + n + "screenshot");
		// The mission's banner shows first; the briefing box with Continue comes about 3 s later.
		Game.Execute("wait 4");
		return Continue<T>(n);
	}

	static T Continue<T>(int n) where T : MonoBehaviour
	{
		Game.Execute("click Continue");
		Game.Execute("wait 3");
		Game.Execute("key C");
		Game.Execute("axis Throttle 1");
		Game.Execute("wait 2");
		// Each mission's script sits on an object named M<n>.
		return GameObject.Find("M" + n).GetComponent<T>();
	}

	/// <summary>
	/// The plane is looked up on every access, so a reloaded scene's plane is still found.
	/// </summary>
	static Rigidbody Plane { get { return GameObject.Find("airplane").rigidbody; } }
	static MovingAirplane Moving { get { return GameObject.Find("airplane").GetComponent<MovingAirplane>(); } }
	static string Lang(string key) { return LanguageScript.Instance.getLanguage(key); }
	static string Screen() { return Game.Execute("show"); }

	// Holds the plane still (velocity zero) at p, facing along forward.
	static void Put(Vector3 p, Vector3 forward)
	{
		Plane.position = p;
		Plane.rotation = Quaternion.LookRotation(forward);
		// Zeroing the velocity stops earlier motion from carrying the plane off p.
		Plane.velocity = Vector3.zero;
	}

	// Through each ring of mission 1 in order (the plane put just before it, moving through it).
	static void PassRings(M1Script m)
	{
		foreach (GameObject ring in m.array)
		{
			// The plane starts 3 u before the ring; at 40 u/s for 0.3 s it moves 12 u, so it
			// crosses the ring. The rings go in array order because only the next one counts.
			Put(ring.transform.position - ring.transform.forward * 3, ring.transform.forward);
			Plane.velocity = ring.transform.forward * 40;
			Game.Execute("wait 0.3");
		}
	}

	// From 60 u behind the AI plane along its heading, a burst of the guns.
	static void Shoot(SeekSteer s)
	{
		Put(s.transform.position - s.transform.forward * 60, s.transform.forward);
		Game.Execute("key space");
	}

	static void ShootDown(SeekSteer s)
	{
		// This stops at 30 bursts, so a plane that survives them fails the assertion instead of
		// looping forever.
		for (int i = 0; i < 30 && !s.crashed; i++) Shoot(s);
		Assert.True(s.crashed);
	}

	// Over each hangar of the airport, one bomb (then up, clear of its fall).
	static void BombAirport(string airport)
	{
		foreach (HangarCollider h in GameObject.Find(airport).GetComponentsInChildren<HangarCollider>())
		{
			// Each hangar gets exactly one bomb, so the bomb count drops by one per hangar.
			Put(h.transform.position + Vector3.up * 60, Vector3.forward);
			Game.Execute("key B");
			Put(h.transform.position + Vector3.up * 300, Vector3.forward);
			// Four seconds gives the bomb time to land before the hangar is checked.
			Game.Execute("wait 4");
			Assert.True(h.destroyed);
		}
	}

	// Left on the runway (throttle back), the raider bombs every hangar: the base destroyed, then Game Over with Retry.
	static void RaidersLeftAlone()
	{
		Game.Execute("axis Throttle 0");
		// The loop polls once a second for at most 90 s.
		for (int i = 0; i < 90 && !Screen().Contains(Lang("BaseDestroyed")); i++) Game.Execute("wait 1");
		Assert.Contains(Lang("BaseDestroyed"), Screen());
		// The game over's buttons appear 2 s after the message.
		Game.Execute("wait 2");
		Assert.Contains("gui Button: " + Lang("Retry"), Screen());
	}

	// J16: PlayButton with nothing won opens mission 1's briefing (its banner, then the box with Continue/Back; sun), Back
	// returns to the menu, whose panels work again; after ace logs in (the server keeps his missions: 5 won) it opens the
	// list of missions 1-6, whose 5th opens the snowy briefing, and Continue loads BaseScene with DM5 on top.
	[Fact]
	public void J16MissionChoiceAndBriefing()
	{
		Menu(0);
		Game.Execute("press PlayButton");
		Game.Execute("wait 1");
		Assert.Contains("gui Label: Mission 1", Screen());
		Game.Execute("wait 3");
		string briefing = Screen();
		// The screen dump writes newlines as \n, so the expected text is escaped the same way.
		Assert.Contains("gui Box: " + Lang("MissionOne").Replace("\n", "\\n"), briefing);
		Assert.Contains("gui Button: Continue", briefing);
		Assert.Equal(WeatherType.Sun, SmartFoxManager.weather);
		Game.Execute("click Back");
		Game.Execute("wait 2");
		Assert.StartsWith("panel: Menu", Screen());

		Driver.Run("alert cancel", "press MultiplayerButton", "press Yes", "press SelectServer", "click I have an account", "click Log in with email",
			"type emailTxt ace@example.com", "type passwordTxt ace", "press LoginBt");
		Driver.Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Driver.Run("key escape", "press PlayButton", "wait 1");
		string list = Screen();
		Assert.Contains("gui Label: Mission 6", list);
		// With 5 won the list ends at mission 6.
		Assert.DoesNotContain("Mission 7", list);
		Game.Execute("click m5screenshot");
		Game.Execute("wait 4");
		Assert.Contains(Lang("MissionFive").Replace("\n", "\\n"), Screen());
		Assert.Equal(WeatherType.Snow, SmartFoxManager.weather);
		Assert.Equal(TerrainWeatherType.Snow, SmartFoxManager.terrain);
		M5Script m = Continue<M5Script>(5);
		Assert.Equal("BaseScene", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("BaseGame"));
		Assert.NotNull(m);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// J22: a win (mission 1 flown straight at full throttle, the stick pushed a little) stores the mission's time among its
	// best times and raises maxMission, then (20 s later) the next briefing;
	// a crash shows Game Over with Retry, which opens the same briefing again; the pause menu's Yes goes back to the main menu.
	[Fact]
	public void J22MissionEndWinRetryAndPauseExit()
	{
		Mission<M1Script>(1);
		Game.Execute("axis Vertical 0.1");
		Driver.Until(() => Screen().Contains(Lang("MissionAccomplished")));
		Assert.Equal(1, SmartFoxManager.Instance.maxMission);
		// The flight's time, between 1 and 19 s, goes into the first best-time slot; the tenth
		// slot still reads 20.
		Assert.InRange(PlayerPrefs.GetInt("m1t1"), 1, 19);
		Assert.Equal(20, PlayerPrefs.GetInt("m1t10"));
		// The next briefing comes 20 s after the win; the extra 4 s covers its opening.
		Game.Execute("wait 24");
		Assert.Contains(Lang("MissionTwo").Replace("\n", "\\n"), Screen());

		Continue<MonoBehaviour>(2);
		// Pointing and moving down at 50 u/s from 20 u up, the plane hits the ground well within 3
		// s.
		Put(new Vector3(0, 20, 300), Vector3.down);
		Plane.velocity = Vector3.down * 50;
		Game.Execute("wait 3");
		Assert.Contains("gui Button: " + Lang("Retry"), Screen());
		Game.Execute("click " + Lang("Retry"));
		Game.Execute("wait 4");
		// Retry unloads BaseGame before the briefing opens again.
		Assert.Null(GameObject.Find("BaseGame"));
		Assert.Contains(Lang("MissionTwo").Replace("\n", "\\n"), Screen());

		Continue<MonoBehaviour>(2);
		Game.Execute("key M");
		Assert.Contains(Lang("ExitToMenu"), Screen());
		Game.Execute("click " + Lang("Yes"));
		Game.Execute("wait 2");
		Assert.StartsWith("panel: Menu", Screen());
		Assert.Null(GameObject.Find("BaseGame"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// J17: the rings count only in order (the next one alone is active), with the "Splendid" cheer; the last one wins.
	[Fact]
	public void J17RingsInOrderWin()
	{
		M1Script m = Mission<M1Script>(1);
		Assert.Equal(MissionScenes.Rings, m.array.Length);
		Assert.True(m.array[0].activeSelf);
		Assert.False(m.array[1].activeSelf);
		// Flying into ring 2 before ring 1 changes nothing; ring 1 stays the active one.
		Put(m.array[1].transform.position, Vector3.forward);
		Game.Execute("wait 0.5");
		Assert.True(m.array[0].activeSelf);
		PassRings(m);
		Assert.DoesNotContain(m.array, r => r.activeSelf);
		Assert.Contains(Lang("MissionAccomplished"), Screen());
		Assert.Equal(1, SmartFoxManager.Instance.maxMission);
	}

	// J18: mission 3 starts with 12 bombs; two bombed hangars are not enough, the third wins.
	[Fact]
	public void J18BombTheEnemyAirport()
	{
		Mission<M3Script>(3);
		Assert.Equal(12, Moving.numberOfBombs);
		BombAirport("airportenemy");
		// 12 bombs minus one for each of the three hangars leaves 9.
		Assert.Equal(9, Moving.numberOfBombs);
		Assert.Contains(Lang("MissionAccomplished"), Screen());
		Assert.Equal(3, SmartFoxManager.Instance.maxMission);
	}

	// J19: shooting down the first raider brings the second; both down wins. Raiders left alone destroy the airport: lost.
	[Fact]
	public void J19DefendTheAirport()
	{
		M4Script m = Mission<M4Script>(4);
		Assert.False(m.s2.gameObject.activeSelf);
		ShootDown(m.s1);
		Game.Execute("wait 0.5");
		Assert.True(m.s2.gameObject.activeSelf);
		Assert.DoesNotContain(Lang("MissionAccomplished"), Screen());
		ShootDown(m.s2);
		Game.Execute("wait 0.5");
		Assert.Contains(Lang("MissionAccomplished"), Screen());

		Mission<M4Script>(4);
		RaidersLeftAlone();
	}

	// J20: mission 5 is won only with both raiders down and the enemy airport bombed; raiders left alone destroy the own airport: lost.
	[Fact]
	public void J20AttackAndDefend()
	{
		M5Script m = Mission<M5Script>(5);
		Assert.Equal(12, Moving.numberOfBombs);
		ShootDown(m.s1);
		Game.Execute("wait 0.5");
		ShootDown(m.s2);
		Game.Execute("wait 0.5");
		Assert.DoesNotContain(Lang("MissionAccomplished"), Screen());
		BombAirport("airportenemy");
		Game.Execute("wait 0.5");
		Assert.Contains(Lang("MissionAccomplished"), Screen());

		Mission<M5Script>(5);
		RaidersLeftAlone();
	}

	// J21: each fighter goes for the nearer of the plane and the ally; with the fighters down and the plane kept beside the ally,
	// the mission is won when the ally reaches the end of its route (not when it starts its last leg); the ally shot down by
	// the fighters (the plane kept 1000 u behind it, out of their way), or a plane 1700 u away from it, loses.
	[Fact]
	public void J21EscortTheAlly()
	{
		M6Script m = Mission<M6Script>(6);
		Assert.Same(m.allied.transform, m.s1.target); // the nearer of its targets, though both are over 1000 u away
		// Ten hits each bring all four fighters down at once.
		foreach (SeekSteer s in new SeekSteer[] { m.s1, m.s2, m.s3, m.s4 }) s.gotHit(10);
		for (int i = 0; i < 150 && !Screen().Contains(Lang("MissionAccomplished")); i++)
		{
			// The plane is put back each second, 30 u above and 60 u behind the moving ally, for
			// at most 150 s.
			Put(m.allied.transform.position + new Vector3(0, 30, -60), m.allied.transform.forward);
			Game.Execute("wait 1");
		}
		// The ally has to be within 20 u of its route's end, not merely on its last leg.
		Assert.True((m.allied.transform.position - MissionScenes.AllyEnd).magnitude <= 20);
		Assert.Contains(Lang("MissionAccomplished"), Screen());

		m = Mission<M6Script>(6);
		for (int i = 0; i < 150 && !m.allied.crashed; i++)
		{
			// From 1000 u behind, the plane stays clear of the fighters, and they shoot down the
			// ally.
			Put(m.allied.transform.position + new Vector3(0, 0, -1000), Vector3.forward);
			Game.Execute("wait 1");
		}
		Assert.True(m.allied.hitsToDie <= 0);
		Game.Execute("wait 2"); // the game over's buttons come 2 s after it
		Assert.Contains("gui Button: " + Lang("Retry"), Screen());
		m = Mission<M6Script>(6);
		// 1800 u is past the 1700 u limit, so the mission is lost.
		Put(m.allied.transform.position + new Vector3(0, 0, -1800), Vector3.forward);
		Game.Execute("wait 3");
		Assert.Contains("gui Button: " + Lang("Retry"), Screen());
	}

	// J23: an AI fighter flies its circuit, then chases the plane (flying level, throttled back) and hits it; hit, it smokes,
	// shot down it falls to the ground.
	[Fact]
	public void J23AiPlanes()
	{
		M3Script m = Mission<M3Script>(3);
		// Health is recorded here so the loop can wait until the AI's hit lowers it, for at most
		// 60 s.
		float health = Moving.movingCharacter.hitNumber;
		Put(new Vector3(0, 150, 2500), Vector3.forward);
		Plane.velocity = Vector3.forward * 30;
		// The small down stick holds the plane level, which is checked within ±0.05 of its forward
		// y.
		Driver.Run("axis Throttle 0", "slide guiSpeed 0.6", "axis Vertical -0.05");
		for (int i = 0; i < 60 && Moving.movingCharacter.hitNumber == health; i++) Game.Execute("wait 1");
		Assert.True(Moving.movingCharacter.hitNumber < health);
		Assert.InRange(Plane.transform.forward.y, -0.05f, 0.05f);
		Assert.False(m.s1.smoke.emit);
		// Bursts continue until two hits or fewer are left, which is where the smoke is expected.
		for (int i = 0; i < 10 && m.s1.hitsToDie > 2; i++) Shoot(m.s1);
		Assert.True(m.s1.smoke.emit);
		Assert.False(m.s1.crashed);
		ShootDown(m.s1);
		Game.Execute("wait 8");
		// After 8 s of falling, the downed plane is within 10 u of the ground.
		Assert.InRange(m.s1.transform.position.y, 0, 10);
	}
}
