using System;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection(GameFixture.Collection)]
public class VehicleTests
{
	readonly GameFixture game;
	readonly ITestOutputHelper output;
	public VehicleTests(GameFixture game, ITestOutputHelper output) { this.game = game; this.output = output; }

	// A pilot with an account, logged in on the stand-in server (online rules: ammo counts, repairs at base), in the base scene.
	MovingAirplane Fly(string name)
	{
		Console.SetOut(new System.IO.StreamWriter("/tmp/v-test.log") { AutoFlush = true });
		game.FirstRun();
		SmartFoxManager.registering = true;
		SmartFoxManager.Instance.gamePlayer = name;
		SmartFoxManager.Instance.email = name + "@test";
		SmartFoxManager.Instance.password = "pw";
		Assert.Null(SmartFoxManager.Instance.connectMe());
		int n = 0;
		for (; n < 300 && SmartFoxManager.Connection.MySelf == null; n++) { Thread.Sleep(10); PlayerLoop.Frame(); }
		output.WriteLine("login frames " + n + " t " + Time.time);
		Assert.True(SmartFoxManager.IsConnected());
		GameManager.Instance().mmanager.LoadGame();
		Game.Execute("wait 1");
		return GameObject.Find("airplane").GetComponent<MovingAirplane>();
	}

	void Log(MovingAirplane a, string what)
	{
		Transform t = a.transform;
		output.WriteLine(Time.time.ToString("F1") + " " + what + " pos " + t.position + " rot " + t.eulerAngles + " speed " + a.getSpeed() + " grounded " + a.isAirplaneGrounded() + " fires " + a.numberOfFires + " bombs " + a.numberOfBombs + " dead " + a.isDead() + " crash " + a.isRealCrash());
	}

	static string Warning() { return Game.Show(); }

	static void Run(params string[] commands) { foreach (string c in commands) Game.Execute(c); }

	// Runs frames (in real time too: the servers answer on their own threads) until done.
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++) { Thread.Sleep(5); Game.Execute("wait 0.1"); }
		Assert.True(done());
	}

	// A new pilot from the menu: registers, logs in again, buys a parachute and a tank in the hangar and joins the match.
	MovingAirplane Join(string name)
	{
		game.FirstRun();
		PlayerPrefs.SetString("Language1", "en");
		PlayerPrefs.SetInt("askForSettings", 0);
		PlayerPrefs.Save();
		Game.Boot();
		Run("alert 2", "press MultiplayerButton", "press Yes", "press SelectServer", "click Create account", "type usernameTxt " + name,
			"type emailTxt " + name + "@example.org", "type passwordTxt secret", "type passwordTxt2 secret", "press RegisterBt");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Run("press GoBackToServerList", "press MultiplayerButton", "press Play", "press SelectServer", "click I have an account",
			"click Log in with email", "type emailTxt " + name + "@example.org", "type passwordTxt secret", "press rememberPassword", "press LoginBt");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Run("click Next", "click Next", "click Next", "press ShowTanks", "press BuyAirplane", "press OkPressed", "press OkPressed", "press OkPressed");
		Until(() => SmartFoxManager.Instance.savings < 20000);
		Run("press ShowTanks", "press BuyAirplane", "press OkPressed");
		Until(() => SmartFoxManager.Instance.savings < 19000);
		Run("press ShowAirplanes", "press ContinueButtonPressed");
		Until(() => GameObject.Find("Multiplayer") != null && GameObject.Find("airplane").GetComponent<NetworkAirplane>().myairplane != null);
		Run("click OK");
		return GameObject.Find("airplane").GetComponent<MovingAirplane>();
	}

	// The other team's pilot, straight on the game server, who shoots the player down.
	void ShootDown(int victim)
	{
		SmartFox enemy = new SmartFox();
		enemy.Connect("localhost", game.Server.SfsPort);
		ISFSObject reg = new SFSObject();
		reg.PutUtfString("mode", "register");
		reg.PutUtfString("name", "Baron" + victim);
		enemy.Send(new LoginRequest("baron" + victim + "@test", "pw", "Dogfight", reg));
		Send(enemy, "team", o => o.PutUtfString("o", "b"));
		Send(enemy, "airplane", o => { o.PutUtfString("o", "2"); o.PutUtfString("t", "0"); });
		Send(enemy, "ef", o => { o.PutInt("n", victim); o.PutFloat("power", SmartFoxManager.hitNumber); });
		Until(() => GameObject.Find("airplane").GetComponent<MovingAirplane>().isDead());
		enemy.Disconnect();
	}

	static void Send(SmartFox sfs, string cmd, Action<ISFSObject> fill)
	{
		ISFSObject o = new SFSObject();
		fill(o);
		sfs.Send(new ExtensionRequest(cmd, o, sfs.LastJoinedRoom));
		Thread.Sleep(100);
		sfs.ProcessEvents();
	}

	[Fact]
	public void Scratch()
	{
		MovingAirplane a = Join("Bailer");
		Log(a, "joined");
		output.WriteLine(Game.Show());
		Run("axis Throttle 1", "wait 7", "axis Horizontal 0.5", "wait 0.5", "axis Horizontal -0.5", "wait 0.5", "axis Horizontal 0", "wait 2");
		Log(a, "flying");
		ShootDown(SmartFoxManager.Connection.MySelf.Id);
		Log(a, "shot");
		Run("wait 1.2");
		output.WriteLine(Game.Show());
		Run("key return", "wait 2");
		Log(a, "jumped");
		output.WriteLine(Game.Show());
		for (int i = 0; i < 5; i++) { Run("wait 1"); Log(a, "chute " + a.movingCharacter); }
		foreach (Collider c in a.GetComponentsInChildren<Collider>(true)) output.WriteLine("col " + c.name + " layer " + c.gameObject.layer + " en " + c.enabled + " act " + c.gameObject.activeInHierarchy + " rb " + c.attachedRigidbody + " trig " + c.isTrigger + " pos " + c.transform.position);
		for (int i = 0; i < 3; i++) { Run("wait 1"); Log(a, "landed " + a.movingCharacter); }
		output.WriteLine(Game.Show());
		Run("key return", "wait 1");
		Log(a, "soldier " + a.movingCharacter + " hud " + a.screenManager.hudManager.HudType);
		GameObject tank = ((MovingCharacterFPS)a.movingCharacter).tank;
		output.WriteLine("tank " + (tank == null ? "none" : tank.transform.position.ToString()));
		output.WriteLine(Game.Show());
		Run("axis Mouse X 1", "wait 0.5", "axis Mouse X 0");
		Log(a, "turned");
		Run("axis Vertical 1");
		for (int i = 0; i < 6; i++) { Run("wait 0.5"); Log(a, "walk v " + a.rigidbody.velocity + " " + a.movingCharacter); }
		Run("axis Vertical 0", "wait 0.5", "key j");
		for (int i = 0; i < 6; i++) { Run("wait 0.1"); Log(a, "jump v " + a.rigidbody.velocity); }
		Input.SetKey("space", true);
		Run("wait 1");
		Input.SetKey("space", false);
		Log(a, "fired");
		Run("axis Mouse X -1", "wait 0.5", "axis Mouse X 0", "axis Vertical 1");
		for (int i = 0; i < 6; i++) { Run("wait 0.5"); Log(a, "totank " + a.movingCharacter + " hud " + a.screenManager.hudManager.HudType); }
		Run("axis Vertical 1");
		for (int i = 0; i < 6; i++) { Run("wait 0.5"); Log(a, "drive " + a.movingCharacter + " v " + a.rigidbody.velocity); }
		Run("axis Vertical 0", "axis Horizontal 1", "wait 1", "axis Horizontal 0");
		Log(a, "tankturn");
		Run("axis Mouse X 1", "axis Mouse Y 1", "wait 1", "axis Mouse X 0", "axis Mouse Y 0");
		TankEngineManager te = (TankEngineManager)a.rotor;
		output.WriteLine("turret " + te.torret.localEulerAngles + " canon " + te.canon.localEulerAngles + " canon fwd " + te.canon.forward);
		Run("key space");
		for (int i = 0; i < 6; i++) { Run("wait 0.2"); output.WriteLine("shell " + (GameObject.Find("tankBullet(Clone)") == null ? "-" : GameObject.Find("tankBullet(Clone)").transform.position.ToString())); }
		output.WriteLine(Game.Show());
		output.WriteLine(Game.Show());
		output.WriteLine(Game.Show());
		foreach (Exception e in PlayerLoop.Exceptions) output.WriteLine(e.ToString());
	}

	// J24: the throttle takes the plane off; guns and bombs count down to "Out of ammo/bombs"; landing on its own runway and
	// braking stops it, the repair bar reports, then it is repaired and rearmed; the stick turns and climbs it; diving into the ground crashes it.
	[Fact]
	public void J24FlyFightLandRepairAndCrash()
	{
		MovingAirplane a = Fly("Wingnut");
		Game.Execute("axis Throttle 1");
		Game.Execute("wait 6");
		Assert.False(a.isAirplaneGrounded());
		Assert.True(a.getSpeed() > 40 && a.transform.position.y > 2);
		Game.Execute("axis Throttle 0");
		Game.Execute("slide guiSpeed 0");
		a.numberOfFires = 5;
		Input.SetKey("space", true);
		Game.Execute("wait 1.5");
		Input.SetKey("space", false);
		Assert.Equal(0, a.numberOfFires);
		Game.Execute("press FireButtonPress");
		Assert.Contains("gui Label: Out of ammo", Game.Show());
		Game.Execute("key b");
		Assert.Equal(0, a.numberOfBombs);
		Assert.NotNull(GameObject.Find("bomb(Clone)"));
		Game.Execute("press BombButtonPress");
		Assert.Contains("gui Label: Out of bombs", Game.Show());
		a.screenManager.gotHit(5);

		for (int i = 0; i < 20 && !a.isAirplaneGrounded(); i++) Game.Execute("wait 0.5");
		Game.Execute("wait 2");
		Game.Execute("key x");
		Game.Execute("wait 1.5");
		Assert.True(a.getSpeed() < 1);
		Assert.Contains("label title: Reporting", Game.Show());
		for (int i = 0; i < 40 && a.numberOfBombs == 0; i++) Game.Execute("wait 0.5");
		Assert.Contains("gui Label: Ready", Game.Show());
		Assert.Equal(new[] { 450, 1 }, new[] { a.numberOfFires, a.numberOfBombs });
		Assert.Equal(SmartFoxManager.hitNumber, a.movingCharacter.hitNumber);

		Game.Execute("key x");
		Game.Execute("axis Throttle 1");
		Game.Execute("wait 7");
		float heading = a.transform.eulerAngles.y, height = a.transform.position.y;
		Game.Execute("axis Horizontal 0.5");
		Game.Execute("wait 0.5");
		Game.Execute("axis Horizontal -0.5");
		Game.Execute("wait 0.5");
		Game.Execute("axis Horizontal 0");
		Game.Execute("axis Vertical -0.3");
		Game.Execute("wait 0.5");
		Game.Execute("axis Vertical 0");
		Game.Execute("wait 2");
		Assert.True(a.transform.eulerAngles.y - heading > 5);
		Assert.True(a.transform.position.y - height > 20);
		Game.Execute("axis Vertical 1");
		for (int i = 0; i < 20 && !a.isRealCrash(); i++) Game.Execute("wait 0.5");
		Game.Execute("axis Vertical 0");
		Game.Execute("wait 2");
		Assert.Contains("gui Box: Game Over", Game.Show());
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
