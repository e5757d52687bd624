using System;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;
using static Driver;

// J24-J27: flying, bailing out and walking, the tank, the camera and the HUD, in a match on the stand-in server (where the
// online rules hold: ammunition counts, repairs at base, jumping and vehicles); the other team's pilot is the test's own client.
[Collection(GameFixture.Collection)]
public class VehicleTests : IDisposable
{
	readonly GameFixture game;
	public VehicleTests(GameFixture game) { this.game = game; }
	/// <summary>
	/// The enemy client exists only if Hit was called.
	/// </summary>
	public void Dispose() { if (enemy != null) enemy.Disconnect(); }

	// How far apart two headings are, in degrees.
	static float Turn(float from, float to) { return Math.Abs((to - from + 540) % 360 - 180); }

	// A new pilot from the menu: registers, logs in again, buys a parachute and a tank in the hangar if asked, and joins the match.
	MovingAirplane Join(string name, bool gear = true)
	{
		game.FirstRun();
		PlayerPrefs.SetString("Language1", "en");
		PlayerPrefs.SetInt("askForSettings", 0);
		PlayerPrefs.Save();
		Game.Boot();
		Run("alert 2");
		NewPilot(name);
		if (gear)
		{
			// The three confirmations buy the parachute. The test then waits for the spend to show
			// in savings before ordering the tank.
			Run("press ShowTanks", "press BuyAirplane", "press OkPressed", "press OkPressed", "press OkPressed");
			Until(() => SmartFoxManager.Instance.savings < 20000);
			Run("press ShowTanks", "press BuyAirplane", "press OkPressed");
			// Savings below 19,000 show that the tank was bought too.
			Until(() => SmartFoxManager.Instance.savings < 19000);
			Run("press ShowAirplanes");
		}
		Run("press ContinueButtonPressed");
		// The test waits for the networked airplane to exist before dismissing the joining dialog.
		Until(() => GameObject.Find("Multiplayer") != null && GameObject.Find("airplane").GetComponent<NetworkAirplane>().myairplane != null);
		Run("click OK");
		return GameObject.Find("airplane").GetComponent<MovingAirplane>();
	}

	// The other team's pilot, straight on the game server, whose shots (`ef`) hit the player.
	SmartFox enemy;
	void Hit(float power, bool hurts = true)
	{
		// The enemy client is created once per test instance. Its name and login carry the
		// player's user id, so each run registers a new enemy.
		if (enemy == null)
		{
			enemy = new SmartFox();
			enemy.Connect("localhost", game.Server.SfsPort);
			ISFSObject reg = new SFSObject();
			reg.PutUtfString("mode", "register");
			reg.PutUtfString("name", "Baron" + SmartFoxManager.Connection.MySelf.Id);
			enemy.Send(new LoginRequest("baron" + SmartFoxManager.Connection.MySelf.Id + "@test", "pw", "Dogfight", reg));
			Send("team", o => o.PutUtfString("o", "b"));
			Send("airplane", o => { o.PutUtfString("o", "2"); o.PutUtfString("t", "0"); });
		}
		// The hit count is read before the shot so that the wait can detect a drop.
		float left = GameObject.Find("airplane").GetComponent<MovingAirplane>().movingCharacter.hitNumber;
		Send("ef", o => { o.PutInt("n", SmartFoxManager.Connection.MySelf.Id); o.PutFloat("power", power); });
		if (hurts) Until(() => GameObject.Find("airplane").GetComponent<MovingAirplane>().movingCharacter.hitNumber < left);
		else for (int i = 0; i < 20; i++) { Thread.Sleep(10); Run("wait 0.1"); }
	}

	void Send(string cmd, Action<ISFSObject> fill)
	{
		ISFSObject o = new SFSObject();
		fill(o);
		enemy.Send(new ExtensionRequest(cmd, o, enemy.LastJoinedRoom));
		// The pause lets the server's reply arrive, and ProcessEvents then dispatches the client's
		// queued events.
		Thread.Sleep(100);
		enemy.ProcessEvents();
	}

	// J24: the throttle takes the plane off; guns and bombs count down on the HUD to "Out of ammo/bombs"; landing on its own runway and
	// braking stops it, the repair bar reports, then it is repaired and rearmed; the stick turns and climbs it; diving into the ground crashes it.
	[Fact]
	public void J24FlyFightLandRepairAndCrash()
	{
		MovingAirplane a = Join("Wingnut", false);
		Run("axis Throttle 1", "wait 6");
		Assert.False(a.isAirplaneGrounded());
		Assert.True(a.getSpeed() > 40 && a.transform.position.y > 2);
		Run("axis Throttle 0", "slide guiSpeed 0");
		// With five rounds, a 1.5 s hold empties the guns.
		a.numberOfFires = 5;
		Run("hold space", "wait 1.5", "release space");
		Assert.Equal(0, a.numberOfFires);
		Assert.Contains("label fireText: 0", Game.Show());
		Run("press FireButtonPress");
		Assert.Contains("gui Label: Out of ammo", Game.Show());
		Run("key b");
		Assert.Equal(0, a.numberOfBombs);
		Assert.Contains("label bombText: 0", Game.Show());
		Assert.True(GameObject.Find("bigBomb(Clone)").GetComponent<BombTrajectory>().bombEnabled);
		Run("press BombButtonPress");
		Assert.Contains("gui Label: Out of bombs", Game.Show());
		// This hit leaves damage that the repair at base must restore.
		Hit(5);

		// Grounding is given at most 10 s. The x key then brakes the plane to a stop.
		for (int i = 0; i < 20 && !a.isAirplaneGrounded(); i++) Run("wait 0.5");
		Run("wait 2", "key x", "wait 1.5");
		Assert.True(a.getSpeed() < 1);
		Assert.Contains("label title: Reporting", Game.Show());
		for (int i = 0; i < 40 && a.numberOfBombs == 0; i++) Run("wait 0.5");
		Assert.Contains("gui Label: Ready", Game.Show());
		Assert.Equal(new[] { a.initNumberOfFires, 1 }, new[] { a.numberOfFires, a.numberOfBombs });
		Assert.Equal(SmartFoxManager.hitNumber, a.movingCharacter.hitNumber);

		// The x key releases the brake before takeoff.
		Run("key x", "axis Throttle 1", "wait 7");
		float heading = a.transform.eulerAngles.y, height = a.transform.position.y;
		Run("axis Horizontal 0.5", "wait 0.5", "axis Horizontal -0.5", "wait 0.5", "axis Horizontal 0", "axis Vertical -0.3", "wait 0.5", "axis Vertical 0", "wait 2");
		Assert.True(a.transform.eulerAngles.y - heading > 5);
		Assert.True(a.transform.position.y - height > 20);
		Run("axis Vertical 1");
		// Full forward stick dives the plane, given up to 10 s to crash.
		for (int i = 0; i < 20 && !a.isRealCrash(); i++) Run("wait 0.5");
		Run("axis Vertical 0", "wait 2");
		Assert.Contains("gui Box: You've been shot down!", Game.Show());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// In the match, a new pilot takes off and turns off the runway, is shot down, jumps ("Jump" is the dialog's chosen button),
	// comes down on the parachute beside his airfield and, offered a vehicle, walks.
	MovingAirplane BailOut(string name)
	{
		MovingAirplane a = Join(name);
		Run("axis Throttle 1", "wait 7", "axis Horizontal 0.5", "wait 0.5", "axis Horizontal -0.5", "wait 0.5", "axis Horizontal 0", "wait 2");
		// A hit of the full hit count sets the plane on fire.
		Hit(SmartFoxManager.hitNumber);
		Run("wait 1.2");
		Assert.Contains("gui Box: Your airplane is on fire!", Game.Show());
		Run("key return", "wait 2");
		Assert.IsType<MovingCharacterParachuter>(a.movingCharacter);
		Assert.NotNull(GameObject.Find("airplaneReleased"));
		float high = a.transform.position.y;
		Until(() => Game.Show().Contains("gui Button: Walk"));
		// The height above 10 shows the jump was made in the air. A height within 0.2 of zero
		// shows the parachute has landed.
		Assert.True(high > 10 && Math.Abs(a.transform.position.y) < 0.2f);
		Run("key return", "wait 1");
		return a;
	}

	// J25: the pilot bails out of his burning plane, parachutes down and lands; the soldier fires, jumps, turns and walks.
	[Fact]
	public void J25BailOutParachuteAndWalk()
	{
		MovingAirplane a = BailOut("Bailer");
		Assert.IsType<MovingCharacterFPS>(a.movingCharacter);
		Assert.True(a.screenManager.hudManager.isPersonView());
		int rounds = a.numberOfFires;
		Input.SetKey("space", true);
		Run("wait 1");
		Input.SetKey("space", false);
		Assert.True(a.numberOfFires < rounds);
		float ground = a.transform.position.y;
		Run("key j", "wait 0.2");
		Assert.True(a.transform.position.y > ground + 0.3f);
		Run("wait 1");
		float heading = a.transform.eulerAngles.y;
		Run("axis Mouse X 1", "wait 0.5", "axis Mouse X 0");
		Assert.True(a.transform.eulerAngles.y - heading > 10);
		Vector3 at = a.transform.position;
		Run("axis Vertical 1", "wait 1", "axis Vertical 0");
		Assert.True((at - a.transform.position).magnitude > 3);
		Assert.IsType<MovingCharacterFPS>(a.movingCharacter);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// J26: the soldier walks into the tank waiting beside him and drives it off the way he faced; the turret and cannon turn, a shell
	// flies along the cannon and explodes, the reload bar runs; enemy hits make the tank smoke, then blow it up.
	[Fact]
	public void J26TankDriveAimFireReloadAndHits()
	{
		MovingAirplane a = BailOut("Tanker");
		float facing = a.transform.eulerAngles.y;
		Run("axis Vertical 1");
		Until(() => a.movingCharacter is MovingCharacterTank);
		Run("axis Vertical 0", "wait 1");
		Assert.True(a.screenManager.hudManager.isTankView());
		// Turn handles the wrap at 360, so a facing of 359° against 1° counts as 2°.
		Assert.True(Turn(facing, a.transform.eulerAngles.y) < 2);
		TankEngineManager tank = (TankEngineManager)a.rotor;
		Vector3 at = a.transform.position;
		Run("axis Vertical 1", "wait 5", "axis Vertical 0");
		Assert.True((at - a.transform.position).magnitude > 2);
		float heading = a.transform.eulerAngles.y, turret = tank.torret.localEulerAngles.y, pitch = tank.canon.localEulerAngles.x;
		Run("axis Horizontal 1", "axis Mouse X 1", "axis Mouse Y 0.5", "wait 1", "axis Horizontal 0", "axis Mouse X 0", "axis Mouse Y 0");
		Assert.True(Turn(heading, a.transform.eulerAngles.y) > 10);
		Assert.True(Turn(turret, tank.torret.localEulerAngles.y) > 10);
		Assert.True(Turn(pitch, tank.canon.localEulerAngles.x) > 5);
		Run("key space", "wait 0.2");
		GameObject shell = GameObject.Find("tankBullet(Clone)");
		// A dot product above 0.98 keeps the shell within about 11° of the cannon.
		Assert.True(Vector3.Dot(shell.rigidbody.velocity.normalized, tank.canon.forward) > 0.98f);
		Assert.Contains("label title: Reloading", Game.Show());
		Until(() => GameObject.Find("tankExplosion(Clone)") != null);
		Run("key space", "wait 0.2");
		// The first shell is gone after its explosion, and a shot while reloading fires no new
		// one.
		Assert.Null(GameObject.Find("tankBullet(Clone)"));
		// 25 points of damage make the tank smoke. A further 20 destroy it.
		Hit(25);
		Assert.True(tank.smoke.emit);
		Hit(20);
		Run("wait 2.5");
		Assert.True(a.isDead() && tank.pe.emit);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// J27: the camera starts in the cockpit (the plane hidden), C switches to the chase view behind the plane and back, a drag
	// orbits the cockpit view; the dials follow speed and height; the FPS counter colours the frame rate and steps the quality
	// down while frames are slow and up again; the level bar shows experience, savings and rank, and pops "Level Up!".
	[Fact]
	public void J27CameraAndHud()
	{
		MovingAirplane a = Join("Watcher", false);
		SetScreen screen = a.screenManager;
		Transform cam = screen.transform, body = ((PropellerManager)a.rotor).transform.Find("body");
		Run("wait 1");
		Assert.True(a.closeUp && !body.gameObject.activeInHierarchy && cam.parent == a.targetToFollow.transform);
		Run("key c", "wait 2");
		Assert.True(!a.closeUp && body.gameObject.activeInHierarchy);
		Assert.True(a.transform.InverseTransformPoint(cam.position).z < -5);
		Run("key c", "wait 2");
		Assert.True(a.closeUp && !body.gameObject.activeInHierarchy);
		Run("mouse 640 360 down", "mouse 740 400");
		Assert.True(Vector3.Dot(cam.forward, a.targetToFollow.transform.forward) < 0.95f);
		Run("mouse 740 400 up", "wait 0.2");
		Assert.True(Vector3.Dot(cam.forward, a.targetToFollow.transform.forward) > 0.999f);

		Run("axis Throttle 1", "wait 8");
		PackedSprite speed = screen.hudManager.airplaneHud.speedometer, height = a.heightText;
		// The needle turns 360 - speed × 360 / 260 degrees, so 130 reads 180° and 260 a full turn.
		Assert.True(Turn(360 - a.getSpeed() * 360 / 260, speed.transform.eulerAngles.z) < 5 && height.transform.eulerAngles.z < 359);
		// The clouds follow the plane at a fixed height of 400.
		Assert.Equal(new Vector3(a.transform.position.x, 400, a.transform.position.z), GameObject.Find("clouds").transform.position);

		GUIText fps = GameObject.Find("HUDFPS").guiText;
		// The default frame step of 1/30 s shows as 30.00 FPS.
		Assert.Contains("GUIText HUDFPS: 30.00 FPS", Game.Show());
		Assert.Matches("vehicle: Airplane at .+, speed [1-9]", Game.Show());
		Assert.NotEqual(Color.red, fps.material.color);
		// A frame step of 0.125 s is 8 FPS. The finally restores 1/30 so that later runs are not
		// slowed.
		PlayerLoop.FrameStep = 0.125f;
		try { Run("wait 10.5"); }
		finally { PlayerLoop.FrameStep = 1f / 30; }
		Assert.StartsWith("8.00 FPS", fps.text);
		Assert.Equal(Color.red, fps.material.color);
		Assert.False(QualityManager.Instance.qualityLevel.highQualityParticles);
		Assert.False(GameObject.Find("HUDFPS").GetComponent<HUDFPS>().shadows.activeSelf);
		// After frames speed up again, quality is given up to 20 s to come back.
		for (int i = 0; i < 40 && !QualityManager.Instance.qualityLevel.highQualityParticles; i++) Run("wait 0.5");
		Assert.True(QualityManager.Instance.qualityLevel.highQualityParticles);

		game.Server.SetUserVariable("Watcher", "currentPoints", 60);
		Until(() => Game.Show().Contains("label title: 60 / "));
		game.Server.SetUserVariable("Watcher", "savings", 25000);
		game.Server.SetUserVariable("Watcher", "rankid", 2);
		Until(() => SmartFoxManager.Instance.rankId == 2);
		Assert.Contains("label savings: 25,000", Game.Show());
		Assert.Contains("label rankName: " + Ranks.getRankName(2) + " (2)", Game.Show());
		Assert.Equal("Level Up!\n" + Ranks.getRankName(2), GameObject.Find("popup").guiText.text);
		Run("wait 6");
		Assert.Null(GameObject.Find("popup"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// Rules: parked on its own runway the plane neither fires nor takes hits; a pilot who has not bought a parachute cannot jump.
	[Fact]
	public void RunwayIsSafeAndJumpingNeedsAParachute()
	{
		MovingAirplane a = Join("Rookie", false);
		Run("wait 2");
		int rounds = a.numberOfFires;
		Input.SetKey("space", true);
		Run("wait 1");
		Input.SetKey("space", false);
		// Parked on the runway, the hit must not land, so the test waits out the shot instead of
		// waiting for damage.
		Hit(10, false);
		Assert.Equal(rounds, a.numberOfFires);
		Assert.Equal(SmartFoxManager.hitNumber, a.movingCharacter.hitNumber);
		Run("axis Throttle 1", "wait 8");
		// After takeoff the plane is no longer protected, and a full hit sets it on fire.
		Hit(SmartFoxManager.hitNumber);
		Run("wait 1.2");
		Assert.Contains("gui Box: Your airplane is on fire! (You need a parachute)", Game.Show());
		Run("key return", "wait 0.5");
		Assert.Contains("gui Label: You need a parachute", Game.Show());
		Run("wait 2");
		Assert.IsType<MovingCharacterAirplane>(a.movingCharacter);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
