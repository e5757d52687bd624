using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

// J28-J31: a match on the stand-in server; the other player is the test's own SmartFox client.
[Collection(GameFixture.Collection)]
public class MultiplayerTests
{
	readonly GameFixture game;
	public MultiplayerTests(GameFixture game) { this.game = game; }

	// The other player: registered, on team b (or a) with a Fokker E.III, in the game room; keeps what the server sends it.
	sealed class Pilot : IDisposable
	{
		/// <summary>
		/// Got keeps every command in arrival order, repeats included; Last keeps only the latest
		/// parameters for each command.
		/// </summary>
		public readonly SmartFox Sfs = new SmartFox();
		public readonly List<string> Got = new List<string>();
		public readonly Dictionary<string, ISFSObject> Last = new Dictionary<string, ISFSObject>();

		public Pilot(GameFixture game, string name, string team = "b")
		{
			// The listener is in place before any request goes out, so every extension response is
			// recorded.
			Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => { Got.Add((string)e.Params["cmd"]); Last[(string)e.Params["cmd"]] = (ISFSObject)e.Params["params"]; });
			Sfs.Connect("localhost", game.Server.SfsPort);
			ISFSObject reg = new SFSObject();
			reg.PutUtfString("mode", "register");
			reg.PutUtfString("name", name);
			// The "register" mode in the login parameters creates the account under this name.
			Sfs.Send(new LoginRequest(name + "@test", "pw", "Dogfight", reg));
			Send("team", o => o.PutUtfString("o", team));
			Send("airplane", o => { o.PutUtfString("o", "2"); o.PutUtfString("t", "0"); });
			// Until with this pilot pumps its events; without that, the pilot's room and responses
			// never update.
			Until(() => Sfs.LastJoinedRoom != null && Sfs.LastJoinedRoom.IsGame, this);
			// Clearing Got leaves only what arrives after the pilot is in the game room.
			Got.Clear();
		}

		public int Id { get { return Sfs.MySelf.Id; } }

		public void Send(string cmd, Action<ISFSObject> fill)
		{
			ISFSObject o = new SFSObject();
			fill(o);
			Sfs.Send(new ExtensionRequest(cmd, o, Sfs.LastJoinedRoom));
		}

		// Its plane (m), tank (mt), parachuter (mp) or soldier (mf) at pos, with the rotor or acceleration r.
		public void Move(string cmd, Vector3 pos, float r = 0)
		{
			Send(cmd, o =>
			{
				o.PutFloat("x", pos.x); o.PutFloat("y", pos.y); o.PutFloat("z", pos.z);
				foreach (string k in new[] { "rx", "ry", "rz", "vx", "vy", "vz", "tx", "ty", "tz" }) o.PutFloat(k, 0);
				o.PutFloat("rw", 1); o.PutFloat("tw", 1); o.PutFloat("r", r);
				// The stamp rises by one with each move, starting from the tick count, so every
				// move is newer than the last.
				o.PutLong("t", ++tick);
				o.PutInt("c", -1);
			});
		}
		long tick = Environment.TickCount;

		public void Dispose() { Sfs.Disconnect(); }
	}

	// Runs the game (and polls the pilot) until done, in real time as the network needs.
	static void Until(Func<bool> done, Pilot pilot = null)
	{
		// There are at most 300 rounds, each of 10 ms of real time plus 0.1 s of game time once
		// connected, so the network gets real time to answer.
		for (int i = 0; i < 300 && !done(); i++)
		{
			Thread.Sleep(10);
			if (SmartFoxManager.Connection != null) Game.Execute("wait 0.1");
			// ProcessEvents hands the queued responses to the listener; Got only grows here.
			if (pilot != null) pilot.Sfs.ProcessEvents();
		}
		// The check runs after the loop, so a timeout fails the test instead of passing quietly.
		Assert.True(done());
	}

	// The other player's active model carrying a T.
	static T Remote<T>() where T : Component
	{
		// The first active enemy-tagged object carrying T wins; with none, the result is null.
		foreach (GameObject go in PlayerLoop.Objects)
			if (go.activeInHierarchy && go.tag == "enemy" && go.GetComponent<T>() != null) return go.GetComponent<T>();
		return null;
	}

	static string Text(string key) { return LanguageScript.Instance.getLanguage(key); }

	static NetworkAirplane Network { get { return GameObject.Find("airplane").GetComponent<NetworkAirplane>(); } }

	// The player logs in (a new account) from the menu, takes the hangar's plane and is in the match.
	void Join(string name, Pilot pilot)
	{
		// This is a first run with English set and the settings and age screens skipped, so the
		// boot goes straight to the menu.
		game.FirstRun();
		PlayerPrefs.SetString("Language1", "en");
		PlayerPrefs.SetInt("askForSettings", 0);
		PlayerPrefs.SetInt("ageChecked", 1);
		PlayerPrefs.Save();
		Game.Boot();
		// Registering with these fields makes connectMe create a new account for this name.
		SmartFoxManager.registering = true;
		SmartFoxManager.Instance.gamePlayer = name;
		SmartFoxManager.Instance.email = name + "@test";
		SmartFoxManager.Instance.password = "pw";
		Assert.Null(SmartFoxManager.Instance.connectMe());
		// The menu has to listen before the login answer arrives, or the hangar's continue never
		// shows.
		GameObject.Find("MainMenu").GetComponent<MainMenu>().beginListeningToEvents();
		Until(() => Game.Show().Contains("ContinueButtonPressed"), pilot);
		Game.Execute("press ContinueButtonPressed");
		// The player is in the match once the Multiplayer object exists and the plane is set.
		Until(() => GameObject.Find("Multiplayer") != null && Network.myairplane != null, pilot);
	}

	[Fact]
	public void J28JoinSpawnsThePlaneWhichSendsRestartThenMovement()
	{
		using (Pilot other = new Pilot(game, "Baron", "a"))
		{
			Join("Jay", other);
			// "re" has to come first, and at least one "m" after it.
			Until(() => other.Got.Contains("re") && other.Got.LastIndexOf("m") > other.Got.IndexOf("re"), other);
			// Precision 1 compares the two z values to one decimal place.
			Assert.Equal(Network.myairplane.position.z, other.Last["m"].GetFloat("z"), 1);
			Assert.Equal(180, Network.transform.eulerAngles.y, 0); // team b, at the enemy airport, faces the fight
			Assert.Contains("gui Label: Jay joined the game.", Game.Show());
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	[Fact]
	public void J29TheOtherPlaneFliesHereAndTheFightRunsBothWays()
	{
		using (Pilot red = new Pilot(game, "Red"))
		{
			Join("Blue", red);
			red.Move("m", new Vector3(100, 200, 300), 40);
			PropellerManager plane = null;
			Until(() => (plane = Remote<PropellerManager>()) != null, red);
			Assert.True((new Vector3(100, 200, 300) - plane.transform.position).magnitude < 1);
			Assert.Equal("Red", plane.playerLabel.text);
			// its moves keep it where it flies: the model is no falling body
			for (int i = 0; i < 20; i++) { red.Move("m", new Vector3(100, 200, 300), 40); Thread.Sleep(20); Game.Execute("wait 0.1"); }
			Assert.True((new Vector3(100, 200, 300) - plane.transform.position).magnitude < 3);

			Game.Execute("axis Throttle 1");
			Game.Execute("wait 5");
			// The plane has to be flying before Red's hit counts.
			Until(() => Network.movingAirplane.getSpeed() > 2, red);
			// "ef" naming this player with power 50 brings the plane down; the game answers with
			// "e" naming Red.
			red.Send("ef", o => { o.PutInt("n", SmartFoxManager.Connection.MySelf.Id); o.PutFloat("power", 50); });
			Until(() => red.Got.Contains("e"), red);
			Assert.Equal(red.Id, red.Last["e"].GetInt("n"));
			Assert.Contains(Text("BroughtDownBy") + "Red", Game.Show());

			// Ten "e" messages naming this player credit Blue with bringing Red down and raise the
			// level bar checked below.
			for (int i = 0; i < 10; i++) red.Send("e", o => o.PutInt("n", SmartFoxManager.Connection.MySelf.Id));
			Until(() => Game.Show().Contains("Red " + Text("PilotBroughtDownBy") + " Blue"), red);
			LevelBar bar = GameObject.Find("Level").GetComponent<LevelBar>();
			Until(() => bar.rankName.Text == "Private (2)" && bar.title.Text == "0 / 2000" && bar.savings.Text == "21,000", red);
			red.Sfs.Send(new PublicMessageRequest("hello", null, red.Sfs.LastJoinedRoom));
			Until(() => Game.Show().Contains("Red> hello"), red);
		}
		// Disposing the pilot disconnected Red, so the leave notice shows and its model goes away.
		// No pilot is pumped here.
		Until(() => Game.Show().Contains("Red " + Text("Left")));
		Assert.Null(Remote<PropellerManager>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// J29 rules: the other player's tank, parachuter and soldier appear and its shots, bombs, smoke and crash show; after
	// its respawn it is immune; its team chat stays in its team, and ours (its button) goes to ours; a pong 10 s late warns of a slow link.
	[Fact]
	public void OtherPlayersVehiclesShotsAndRespawnShowHere()
	{
		using (Pilot rose = new Pilot(game, "Rose"))
		{
			Join("Sky", rose);
			// aim fills a shot aimed along +z, 100 u long.
			Action<ISFSObject> aim = o => { foreach (string k in new[] { "x", "y", "z", "dx", "dy", "vx", "vy", "vz", "dw" }) o.PutFloat(k, 0); o.PutFloat("dz", 1); o.PutFloat("dis", 100); o.PutFloat("d", 1); };
			rose.Move("m", new Vector3(100, 200, 300), 40);
			Until(() => Remote<PropellerManager>() != null, rose);
			rose.Send("f", aim);
			Until(() => GameObject.Find("tracer(Clone)") != null, rose);
			rose.Send("bs", o => { });
			// "bs" starts the smoke on the explosion object, and "ss" stops it.
			Until(() => GameObject.Find("airplaneExplosion(Clone)") != null && GameObject.Find("airplaneExplosion(Clone)").GetComponent<AirplaneExplosion>().smoke.emit, rose);
			rose.Send("ss", o => { });
			Until(() => !GameObject.Find("airplaneExplosion(Clone)").GetComponent<AirplaneExplosion>().smoke.emit, rose);
			rose.Send("reg", o => { });
			rose.Send("c", o => { });
			Until(() => Game.Show().Contains("Rose" + Text("Crashed")), rose);
			// Rose's "reg" leaves this player's registration pref empty.
			Assert.Equal("", PlayerPrefs.GetString("dogfightregistration"));
			rose.Send("b", o => { aim(o); o.PutFloat("x", 500); o.PutFloat("y", 500); });
			Until(() => GameObject.Find("bomb(Clone)") != null, rose);
			// The bomb keeps the id of the player who dropped it.
			Assert.Equal(rose.Id.ToString(), GameObject.Find("bomb(Clone)").GetComponent<BombTrajectory>().playerId);
			// its last move and its respawn come in one batch: its first move at the spawn draws it there
			Vector3 spawn = new Vector3(0, 1.1f, 4000);
			rose.Move("m", new Vector3(520, 2, 2650), 40);
			rose.Send("re", o => { });
			Thread.Sleep(200);
			Game.Execute("wait 0.1");
			rose.Move("m", spawn, 40);
			Until(() => Remote<PropellerManager>() != null && (spawn - Remote<PropellerManager>().transform.position).magnitude < 3, rose);
			// A shot at Rose right after the respawn shows Immune and sends no "ef" back.
			Network.EnemyFired(rose.Id.ToString(), 10, null);
			Game.Execute("wait 1");
			// Rose's events are pumped first, so an "ef" would already be in Got.
			rose.Sfs.ProcessEvents();
			Assert.Contains("Rose" + Text("Immune"), Game.Show());
			Assert.DoesNotContain("ef", rose.Got);

			rose.Move("mt", new Vector3(50, 1, 50), 1);
			Until(() => Remote<TankEngineManager>() != null, rose);
			rose.Send("ft", aim);
			Until(() => GameObject.Find("tankBullet(Clone)") != null, rose);
			rose.Move("mp", new Vector3(60, 100, 60));
			Until(() => Remote<ParachuteMovement>() != null && Remote<ParachuteMovement>().parachute != null, rose);
			rose.Move("mf", new Vector3(60, 1, 60));
			Until(() => Remote<ParachuteMovement>() != null && Remote<ParachuteMovement>().isFPS, rose);

			ISFSObject team = new SFSObject();
			team.PutInt("t", 1);
			// t = 1 marks a team message; it must not show here, while the open one does.
			rose.Sfs.Send(new PublicMessageRequest("ours", team, rose.Sfs.LastJoinedRoom));
			rose.Sfs.Send(new PublicMessageRequest("all", null, rose.Sfs.LastJoinedRoom));
			Until(() => Game.Show().Contains("Rose> all"), rose);
			Assert.DoesNotContain("ours", Game.Show());
			Game.Execute("press ChangeToPrivateChat");
			foreach (string c in new[] { "key T", "type #0 to my team", "click " + Text("Send") }) Game.Execute(c);
			Until(() => Game.Show().Contains("(team) Sky> to my team"), rose);

			// The pong carries a DateTime tick stamp 10 s in the past.
			game.Server.TellRoom("pong", "t", DateTime.Now.AddSeconds(-10).Ticks);
			Until(() => Game.Show().Contains("Your internet is very slow."), rose);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// J31: the menu key shows the scoreboard, best first; a pilot's card reports him; self-destruct crashes the plane
	// (the others see it); the match's end shows the winners' table, and Play Again goes back to the hangar.
	[Fact]
	public void J31InGameMenuScoreboardCardSelfDestructAndPlayAgain()
	{
		using (Pilot hawk = new Pilot(game, "Hawk"))
		{
			Join("Kit", hawk);
			// Three kills rank Hawk above Kit; the 4 s wait lets the variable arrive.
			game.Server.SetUserVariable("Hawk", "kills", 3);
			Game.Execute("wait 4");
			Game.Execute("key M");
			Until(() => Game.Show().Contains("Cadet Kit"), hawk);
			string table = Game.Show();
			Assert.True(table.IndexOf("Cadet Hawk") < table.IndexOf("Cadet Kit"));

			Game.Execute("click Cadet Hawk");
			Game.Execute("click Report");
			Game.Execute("click Send Report");
			Until(() => Game.Show().Contains("Hawk has been reported."), hawk);

			Game.Execute("key M");
			// Autodestroy is clicked twice; Hawk then receives the crash "c".
			Game.Execute("click " + Text("Autodestroy"));
			Game.Execute("click " + Text("Autodestroy"));
			Until(() => hawk.Got.Contains("c"), hawk);

			// Ending the match with team a shows the winners' table.
			game.Server.TellRoom("game", "game", "a");
			Until(() => Game.Show().Contains(Text("Play Again")), hawk);
			Game.Execute("click " + Text("Play Again"));
			Until(() => Game.Show().Contains("ContinueButtonPressed"), hawk);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// J31 rules: a pilot's card has the admin commands only for a game master, whose Kick drops that pilot; when the
	// server drops this player, "Connection lost" shows and OK goes back to the main menu.
	[Fact]
	public void AdminCommandsOnlyForGameMastersAndConnectionLost()
	{
		// Fox stays connected after Owl is kicked, so he can still drop this player afterwards.
		using (Pilot fox = new Pilot(game, "Fox"))
		using (Pilot owl = new Pilot(game, "Owl"))
		{
			Join("Lin", owl);
			Game.Execute("key M");
			Game.Execute("click Cadet Owl");
			Assert.Contains("gui Button: Report", Game.Show());
			// Without gm the card offers Report but no Kick.
			Assert.DoesNotContain("gui Button: Kick", Game.Show());
			Game.Execute("click Ok");
			Game.Execute("click " + Text("Resume"));

			game.Server.SetUserVariable("Lin", "gm", 1);
			Game.Execute("wait 4");
			Game.Execute("key M");
			Game.Execute("click Cadet Owl");
			Game.Execute("click Kick");
			Until(() => Game.Show().Contains("Owl " + Text("Left")) && Game.Show().Contains("Owl has been kicked."), owl);

			game.Server.SetUserVariable("Fox", "gm", 1);
			// Once Fox is a game master, his "mcmd" kick on this player's id makes the server drop
			// it.
			fox.Send("mcmd", o => { o.PutUtfString("c", "kick"); o.PutInt("u", SmartFoxManager.Connection.MySelf.Id); });
			Until(() => Game.Show().Contains("Connection lost"));
			Game.Execute("click " + Text("Ok"));
			Until(() => Game.Show().StartsWith("panel: Menu"));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}

	// J30: a capture-the-flag room shows both flags on their bases and, after the friends one, its description; the other player
	// picks up our flag and captures it; then the room turns on rain, the zeppelin, the carriers with their capture
	// bars, tanks and walking.
	[Fact]
	public void J30GameModesFollowTheRoomVariables()
	{
		DogfightServer.StandInServer server = game.Server;
		// The room variables live on the shared server; finally sets them back so later tests
		// start without modes or rain.
		server.SetRoomVariable("flagBegins", 0);
		try
		{
			using (Pilot red = new Pilot(game, "Vic"))
			{
				Join("Bea", red);
				NetworkAirplane net = Network;
				Assert.True(net.friendFlag.gameObject.activeInHierarchy && net.enemyFlag.gameObject.activeInHierarchy);
				Assert.Equal(net.movingAirplane.enemyFlagPosition.position, net.enemyFlag.transform.position);
				// OK closes the friends description; the flag description follows.
				Game.Execute("click OK");
				Until(() => Game.Show().Contains(Text("FlagDescription").Replace("\n", "\\n")), red);

				red.Move("m", new Vector3(100, 200, 300));
				Until(() => Remote<PropellerManager>() != null, red);
				red.Send("fpu", o => o.PutBool("f", true));
				Until(() => Game.Show().Contains("Vic picked up the flag."), red);
				// A picked-up flag is parented to the carrier's plane.
				Assert.Equal(Remote<PropellerManager>().transform, net.friendFlag.transform.parent);
				red.Send("fc", o => o.PutBool("f", true));
				Until(() => Game.Show().Contains("Vic captured the flag."), red);
				// A captured flag goes back to the friends base.
				Assert.Equal(net.movingAirplane.friendFlagPosition.position, net.friendFlag.transform.position);

				server.SetRoomVariable("weather", "Rain");
				Until(() => net.terrainManager.rain.activeSelf, red);
				server.SetRoomVariable("zepFan1", 1.5);
				server.SetRoomVariable("zepFan2", 1.5);
				server.SetRoomVariable("zepLife", 10.5);
				// zepBegins is set after the zeppelin's fans and life, so the zeppelin starts with
				// these values.
				server.SetRoomVariable("zepBegins", 0);
				Until(() => GameObject.Find("zeppelin") != null && Game.Show().Contains(Text("ProtectZep").Replace("\n", "\\n")), red);
				Assert.Equal(10.5f, GameObject.Find("zeppelin").GetComponent<ZeppelinMultiplayerMove>().hitsLeft);
				Assert.Equal(new Vector3(0, 300, 2000), GameObject.Find("zeppelin").transform.position);
				server.SetRoomVariable("carrierBegins", 0);
				server.SetRoomVariable("carrier0", 0.25);
				// The bar is read back exactly as the room's 0.25.
				Until(() => GameObject.Find("carrier0(Clone)") != null && GameObject.Find("carrier0(Clone)").GetComponent<CarrierMultiplayerMove>().PercentageBar == 0.25, red);
				Assert.NotNull(GameObject.Find("carrier1(Clone)"));
				server.SetRoomVariable("tankEnabled", 1);
				Until(() => SmartFoxManager.tanksEnabled && Game.Show().Contains("Tanks are on!"), red);
				server.SetRoomVariable("walkEnabled", 1);
				Until(() => Game.Show().Contains("Walking soldier is on!"), red);
				Assert.Empty(PlayerLoop.Exceptions);
			}
		}
		finally
		{
			foreach (string mode in new[] { "flagBegins", "zepBegins", "carrierBegins" }) server.SetRoomVariable(mode, -1);
			server.SetRoomVariable("weather", "Sun");
		}
	}

	// J30 rules: a hangar another player bombed is down on joining (the others stand, the other airport's too) and one he
	// bombs then falls, a rainy room rains, and the hangars description follows the friends one; the flags the other player drops, moves and returns go where it says.
	[Fact]
	public void HangarsFromTheRoomAndFlagsMovedByTheOthers()
	{
		DogfightServer.StandInServer server = game.Server;
		server.SetRoomVariable("weather", "Rain");
		try
		{
			using (Pilot ned = new Pilot(game, "Ned"))
			{
				// hangar2 is bombed before Ann joins, so she has to read it from the room.
				ned.Send("eo", o => { o.PutUtfString("n", "hangar2"); o.PutInt("who", ned.Id); o.PutFloat("d", 2); });
				Join("Ann", ned);
				HangarCollider[] hangars = GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
				// The airport has three hangars, and only the second is down.
				Assert.Equal(new[] { false, true, false }, Array.ConvertAll(hangars, h => h.destroyed));
				Assert.DoesNotContain(GameObject.Find("airportenemy").GetComponentsInChildren<HangarCollider>(true), h => h.destroyed);
				Assert.True(Network.terrainManager.rain.activeSelf);
				Game.Execute("click OK");
				Until(() => Game.Show().Contains(Text("HangarsDescription").Replace("\n", "\\n")), ned);
				ned.Send("eo", o => { o.PutUtfString("n", "hangar3"); o.PutInt("who", ned.Id); o.PutFloat("d", 2); });
				Until(() => hangars[2].destroyed, ned);

				server.SetRoomVariable("flagBegins", 0);
				FlagController flag = Network.enemyFlag;
				Until(() => flag.gameObject.activeInHierarchy, ned);
				// at fills a flag message with position p and the identity rotation, rw = 1.
				Action<ISFSObject, Vector3> at = (o, p) => { o.PutBool("f", false); o.PutFloat("x", p.x); o.PutFloat("y", p.y); o.PutFloat("z", p.z); o.PutFloat("rx", 0); o.PutFloat("ry", 0); o.PutFloat("rz", 0); o.PutFloat("rw", 1); };
				ned.Send("fd", o => at(o, new Vector3(10, 0, 20)));
				Until(() => Game.Show().Contains("Ned dropped the flag."), ned);
				Assert.Equal(new Vector3(10, 0, 20), flag.transform.position);
				ned.Send("fp", o => at(o, new Vector3(40, 0, 50)));
				// Unity's Vector3 == compares within a small tolerance, so the moved flag can
				// match exactly.
				Until(() => flag.transform.position == new Vector3(40, 0, 50), ned);
				ned.Send("fr", o => at(o, Vector3.zero));
				Until(() => Game.Show().Contains("Ned returned the flag to base."), ned);
				Assert.Equal(Network.movingAirplane.enemyFlagPosition.position, flag.transform.position);
				Assert.Empty(PlayerLoop.Exceptions);
			}
		}
		finally
		{
			// Both hangars are set back to "2", the value the "eo" messages sent.
			server.SetRoomVariable("hangar2", "2");
			server.SetRoomVariable("hangar3", "2");
			server.SetRoomVariable("flagBegins", -1);
			server.SetRoomVariable("weather", "Sun");
		}
	}

	// J29-J30 rules: a joiner sees the flag another player picked up before on that player's plane; two others' soldiers
	// both move here, though one's clock is behind the other's.
	[Fact]
	public void ALateJoinerSeesTheCarriedFlagAndEachSoldierMoves()
	{
		game.Server.SetRoomVariable("flagBegins", 0);
		try
		{
			using (Pilot elm = new Pilot(game, "Elm"))
			using (Pilot oak = new Pilot(game, "Oak"))
			{
				// Elm picks up the flag before Ivy joins, so the flag state has to come from the
				// server.
				elm.Send("fpu", o => o.PutBool("f", true));
				Join("Ivy", oak);
				elm.Move("m", new Vector3(100, 200, 300));
				Until(() => Remote<PropellerManager>() != null, oak);
				Assert.Equal(Remote<PropellerManager>().transform, Network.friendFlag.transform.parent);
				oak.Move("mf", new Vector3(60, 1, 60));
				elm.Move("mf", new Vector3(80, 1, 80));
				// Both soldiers count, though Oak's and Elm's move stamps start from different
				// clocks.
				Until(() => PlayerLoop.Objects.Count(go => go.activeInHierarchy && go.tag == "enemy" && go.GetComponent<ParachuteMovement>() != null && go.GetComponent<ParachuteMovement>().isFPS) == 2, oak);
				Assert.Empty(PlayerLoop.Exceptions);
			}
		}
		finally
		{
			game.Server.SetRoomVariable("flagBegins", -1);
			// fuf is set back along with the flag mode, so later joins see no carried flag.
			game.Server.SetRoomVariable("fuf", -1);
		}
	}

	// J29 rule: a player who leaves right after a move does not stop the others' planes here; a death by his shot or bomb that
	// lands after he left, or by no one's, still reaches the others.
	[Fact]
	public void ALeaverDoesNotFreezeTheOthers()
	{
		using (Pilot stay = new Pilot(game, "Stay"))
		{
			Join("Sam", stay);
			// Gone is outside the using block, so it can be disposed by hand mid-test.
			Pilot gone = new Pilot(game, "Gone");
			string goneId = gone.Id.ToString();
			Until(() => Game.Show().Contains("Gone " + Text("Joined")), stay);
			gone.Move("m", new Vector3(0, 300, 500));
			// Gone disconnects right after the move, before anything else is sent.
			gone.Dispose();
			Thread.Sleep(200);
			Until(() => Game.Show().Contains("Gone " + Text("Left")), stay);
			stay.Move("m", new Vector3(100, 200, 300));
			Until(() => Remote<PropellerManager>() != null, stay);
			// Deaths by the player who left, and by no one (-1), must still send "e", "pe" and
			// "te" to Stay.
			Network.Explode(goneId);
			Network.ParachuteExplode("-1");
			Network.TankExplode(goneId);
			Until(() => stay.Got.Contains("e") && stay.Got.Contains("pe") && stay.Got.Contains("te"), stay);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
