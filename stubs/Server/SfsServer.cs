// Plain stand-in for the SmartFox 2X game server: login, lobby, team, one game room, variables, public messages and the
// game's own room commands relayed to the room. One JSON message a line; typed values travel as [tag, value] (see Sfs2X Data.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace DogfightServer
{
	public sealed partial class StandInServer
	{
		class Session
		{
			public TcpClient Client;
			public StreamWriter Out;
			public Account Acc;
			public SfsRoom Room;
			public JsonObject Vars = new JsonObject();
		}

		class SfsRoom
		{
			public int Id;
			public string Name;
			public bool Game;
			public JsonObject Vars = new JsonObject();
			public List<Session> Users = new List<Session>();
			public DateTime Began = DateTime.Now;
		}

		readonly SfsRoom lobby, game;
		readonly List<Session> sessions = new List<Session>();
		readonly HashSet<Account> loggedIn = new HashSet<Account>(); // pilots who logged in here: the web pages take them with an empty password
		// the commands the game sends to the other players of its game room (the rest are the server's own or bookkeeping)
		static readonly string[] relayed = { "m", "mt", "mp", "mf", "f", "ft", "b", "c", "bs", "ss", "re", "e", "pe", "te", "ec", "eo", "fpu", "fd", "fc", "fr", "fp" };

		void ServeSfs(TcpClient client)
		{
			client.NoDelay = true;
			client.SendTimeout = 2000;
			var s = new Session { Client = client, Out = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n" } };
			var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (gate)
					{
						try { Handle(s, JsonNode.Parse(line).AsObject()); }
						catch (Exception e) { Console.Error.WriteLine("sfs: bad message " + line + ": " + e.Message); }
					}
				}
			}
			finally { lock (gate) Leave(s); }
		}

		void Handle(Session s, JsonObject m)
		{
			string t = (string)m["t"];
			if (t == "login") Login(s, (string)m["user"], (string)m["pass"], m["params"] as JsonObject);
			else if (s.Acc == null) return;
			else if (t == "pub" && s.Room != null)
				SendAll(s.Room.Users, new JsonObject { ["e"] = "publicMessage", ["sender"] = s.Acc.Id, ["msg"] = (string)m["msg"], ["params"] = m["params"]?.DeepClone() });
			else if (t == "ext") Extension(s, (string)m["cmd"], m["params"] == null ? new JsonObject() : m["params"].DeepClone().AsObject());
		}

		// params: mode ("login", "register" with name, "forgot"). Errors are the codes the menus handle: NF, PR, or a plain message.
		void Login(Session s, string email, string pass, JsonObject p)
		{
			if (s.Acc != null) return;
			string mode = Str(p, "mode") ?? "login", name = (Str(p, "name") ?? "").Trim(), error = null;
			Account a = FindEmail(email);
			if (mode == "register")
			{
				if (a != null) error = "This email is already registered.";
				else if (name.Length == 0) error = "Enter a pilot name.";
				else if (accounts.Any(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))) error = "That pilot name is taken.";
				else a = NewAccount(email.Trim(), pass ?? "", name);
			}
			else if (a == null) error = "NF";
			else if (mode == "forgot") error = "PR";
			else if (a.Password != pass) error = "Wrong password.";
			if (error != null)
			{
				Send(s, new JsonObject { ["e"] = "loginError", ["error"] = error });
				return;
			}
			foreach (Session old in sessions.Where(o => o.Acc == a).ToList()) { Leave(old); old.Client.Dispose(); }
			s.Acc = a;
			sessions.Add(s);
			loggedIn.Add(a);
			string clan = ClanOf(a)?.Name ?? "";
			s.Vars = new JsonObject
			{
				["rankid"] = I(a.RankId), ["clanid"] = I(a.ClanId), ["clan"] = S(clan), ["kills"] = I(0), ["deads"] = I(0),
				["gm"] = I(0), ["admin"] = I(0), ["speed"] = B(false), ["savings"] = I(a.Savings),
				["currentPoints"] = I(0), ["requiredPoints"] = I(a.RankId * (int)catalogue["pointsPerRank"])
			};
			var data = new JsonObject
			{
				["userid"] = S(a.Id.ToString()), ["name"] = S(a.Name), ["rankid"] = I(a.RankId), ["rankname"] = S(RankName(a.RankId)),
				["savings"] = I(a.Savings), ["clanid"] = I(a.ClanId), ["clan"] = S(clan), ["clanrankid"] = I(a.ClanRank)
			};
			Send(s, new JsonObject { ["e"] = "login", ["user"] = UserJson(s), ["data"] = data });
			Join(s, lobby, true);
		}

		void Extension(Session s, string cmd, JsonObject p)
		{
			KeepRoomState(s, cmd, p);
			switch (cmd)
			{
				case "team":
				{
					// a free pilot during his own wait: the game's FULL (it disconnects and offers the subscription)
					if (s.Acc.SubscribedUntil < DateTime.Now && freeWaitUntil.GetValueOrDefault(s.Acc.Id.ToString()) > DateTime.Now)
					{
						Send(s, Ext("FULL", new JsonObject()));
						break;
					}
					if (s.Room == game) Join(s, lobby, false);
					string team = Str(p, "o");
					if (team != "a" && team != "b")
						team = game.Users.Count(u => Str(u.Vars, "type") == "a") <= game.Users.Count(u => Str(u.Vars, "type") == "b") ? "a" : "b";
					SetVar(s, "type", S(team));
					Send(s, Ext("team", TeamReply(s.Acc, team)));
					break;
				}
				case "airplane":
					SetVar(s, "plane", S(Str(p, "o") ?? "0"));
					SetVar(s, "planetexture", S(Str(p, "t") ?? "0"));
					Join(s, game, true);
					break;
				case "ping":
					Send(s, Ext("pong", new JsonObject { ["t"] = p["t"]?.DeepClone() }));
					break;
				case "pong":
					break;
				case "mcmd":
				{
					// a game master's kick drops that user; reports and the rest are only noted
					Session target = sessions.FirstOrDefault(u => u.Acc.Id == Int(p, "u"));
					if (Str(p, "c") == "kick" && Int(s.Vars, "gm") == 1 && target != null) { Leave(target); target.Client.Dispose(); }
					break;
				}
				case "ef":
				{
					Session victim = s.Room?.Users.FirstOrDefault(u => u.Acc.Id == Int(p, "n"));
					p["id"] = I(s.Acc.Id);
					if (victim != null && victim != s) Send(victim, Ext("ef", p));
					break;
				}
				case "eo":
					s.Acc.Hangars++;
					Award(s, "hangarPoints");
					goto default;
				case "e": case "pe": case "te":
				{
					s.Acc.Deaths++;
					AddVar(s, "deads");
					Session killer = s.Room?.Users.FirstOrDefault(u => u.Acc.Id == Int(p, "n"));
					if (killer != null && killer != s) { killer.Acc.Kills++; AddVar(killer, "kills"); Award(killer, "killPoints"); }
					goto default;
				}
				default:
					if (s.Room == null || !s.Room.Game || !relayed.Contains(cmd)) break;
					p["id"] = I(s.Acc.Id);
					if (cmd == "fpu" || cmd == "fd" || cmd == "fc" || cmd == "fr" || cmd == "fp") p["u"] = I(s.Acc.Id);
					SendAll(s.Room.Users.Where(u => u != s), Ext(cmd, p));
					break;
			}
		}

		// The game room's variables a late joiner reads: who carries each flag (fuf friends', fue enemies', -1 none) as the flag
		// commands tell it, and a bombed hangar's life left (a string, from the catalogue's hangarLife) lowered by the bomb's d.
		void KeepRoomState(Session s, string cmd, JsonObject p)
		{
			if (s.Room != game) return;
			if (cmd == "fpu" || cmd == "fd" || cmd == "fc" || cmd == "fr" || cmd == "fp")
				SetRoomVariable(p["f"] is JsonArray f && (bool)f[1] ? "fuf" : "fue", cmd == "fpu" ? s.Acc.Id : -1);
			else if (cmd == "eo")
			{
				string hangar = Str(p, "n"), life = Str(game.Vars, hangar);
				SetRoomVariable(hangar, ((int)((life == null ? (int)catalogue["hangarLife"] : int.Parse(life)) - (double)p["d"][1])).ToString());
			}
		}

		// For the host (tests): a game room variable, a pilot's user variable, or the server's own message to the game room
		// (e.g. `game` at a match's end), each an int, long, double, bool or string, set and told as the server's rules would.
		public void SetRoomVariable(string name, object value)
		{
			lock (gate)
			{
				game.Vars[name] = Value(value);
				SendAll(game.Users, new JsonObject { ["e"] = "roomVariablesUpdate", ["room"] = game.Id, ["vars"] = new JsonObject { [name] = Value(value) } });
			}
		}

		public void SetUserVariable(string pilot, string name, object value)
		{
			lock (gate) foreach (Session s in sessions.Where(o => o.Acc.Name == pilot).ToList()) SetVar(s, name, Value(value));
		}

		public void TellRoom(string cmd, string key, object value)
		{
			lock (gate) SendAll(game.Users, Ext(cmd, new JsonObject { [key] = Value(value) }));
		}

		static JsonArray Value(object v) { return v is string t ? S(t) : v is double d ? new JsonArray("d", d) : v is bool b ? B(b) : v is long l ? new JsonArray("l", l) : I((int)v); }

		JsonObject TeamReply(Account a, string team)
		{
			return new JsonObject
			{
				["maxMission"] = I(a.MaxMission),
				["gameBegins"] = I((int)Math.Min(int.MaxValue, (DateTime.Now - game.Began).TotalMilliseconds)),
				["gameDate"] = S(DateTime.Now.ToString("yyyyMMdd HH:mm", CultureInfo.InvariantCulture)),
				["type"] = S(team), ["savings"] = I(a.Savings),
				["planes"] = Col(a.Planes, "idaviones"), ["prices"] = Col(a.Planes, "price"), ["minrank"] = Col(a.Planes, "minRankId"),
				["bought"] = IA(a.Planes.Select(r => (bool)r["owned"] ? 1 : -1)), ["characteristic"] = A(a.Planes.Select(Row)),
				["pilots"] = Col(a.Pilots, "idpilots"), ["pilotcharacteristic"] = A(a.Pilots.Select(Row)),
				["tanks"] = Col(a.Tanks, "idtanks"), ["tankprices"] = Col(a.Tanks, "price"), ["tankminrank"] = Col(a.Tanks, "minRankId"),
				["tankbought"] = IA(a.Tanks.Select(r => (bool)r["owned"] ? 1 : -1)), ["tankcharacteristic"] = A(a.Tanks.Select(Row)),
				["airplanepaints"] = A(a.Paints.Select(r => { JsonObject o = Row(r); o["usuario"] = I((bool)r["owned"] ? a.Id : -1); return o; }))
			};
		}

		static JsonArray Col(JsonArray rows, string key) { return IA(rows.Select(r => (int)r[key])); }

		static JsonObject Row(JsonNode row)
		{
			var o = new JsonObject();
			foreach (var kv in row.AsObject()) if (kv.Key != "owned") o[kv.Key] = Typed(kv.Value);
			return o;
		}

		void Join(Session s, SfsRoom room, bool tellUser)
		{
			LeaveRoom(s);
			s.Room = room;
			SendAll(room.Users, new JsonObject { ["e"] = "userEnterRoom", ["room"] = room.Id, ["user"] = UserJson(s) });
			room.Users.Add(s);
			if (!tellUser) return;
			var r = new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["game"] = room.Game, ["vars"] = room.Vars.DeepClone(), ["users"] = new JsonArray(room.Users.Select(u => (JsonNode)UserJson(u)).ToArray()) };
			Send(s, new JsonObject { ["e"] = "roomJoin", ["room"] = r });
		}

		void LeaveRoom(Session s)
		{
			if (s.Room == null) return;
			s.Room.Users.Remove(s);
			SendAll(s.Room.Users, new JsonObject { ["e"] = "userExitRoom", ["room"] = s.Room.Id, ["user"] = new JsonObject { ["id"] = s.Acc.Id } });
			s.Room = null;
		}

		void Leave(Session s)
		{
			if (s.Acc == null) return;
			LeaveRoom(s);
			sessions.Remove(s);
			s.Acc.LastSeen = DateTime.Now;
			s.Acc = null;
		}

		// A user variable change goes to everyone in a game room, else to the user alone.
		void SetVar(Session s, string name, JsonNode value)
		{
			s.Vars[name] = value;
			var m = new JsonObject { ["e"] = "userVariablesUpdate", ["user"] = s.Acc.Id, ["vars"] = new JsonObject { [name] = value.DeepClone() } };
			SendAll(s.Room != null && s.Room.Game ? s.Room.Users : new List<Session> { s }, m);
		}

		void AddVar(Session s, string name) { SetVar(s, name, I(Int(s.Vars, name) + 1)); }

		// A kill or a bombed hangar: the catalogue's points to the pilot's savings and toward his next rank (required as at login).
		void Award(Session s, string what)
		{
			int points = (int)catalogue[what], current = Int(s.Vars, "currentPoints") + points;
			s.Acc.Savings += points;
			if (current >= Int(s.Vars, "requiredPoints"))
			{
				current -= Int(s.Vars, "requiredPoints");
				SetVar(s, "requiredPoints", I(++s.Acc.RankId * (int)catalogue["pointsPerRank"]));
				SetVar(s, "rankid", I(s.Acc.RankId));
			}
			SetVar(s, "currentPoints", I(current));
			SetVar(s, "savings", I(s.Acc.Savings));
		}

		JsonObject UserJson(Session s) { return new JsonObject { ["id"] = s.Acc.Id, ["name"] = s.Acc.Name, ["vars"] = s.Vars.DeepClone() }; }

		static JsonObject Ext(string cmd, JsonObject p) { return new JsonObject { ["e"] = "extensionResponse", ["cmd"] = cmd, ["params"] = p }; }

		static string Str(JsonObject o, string key) { return o?[key] is JsonArray v && (string)v[0] == "s" ? (string)v[1] : null; }

		static int Int(JsonObject o, string key) { return o?[key] is JsonArray v ? (int)v[1] : -1; }

		static void Send(Session s, JsonObject m) { SendAll(new[] { s }, m); }

		static void SendAll(IEnumerable<Session> to, JsonObject m)
		{
			string line = m.ToJsonString();
			foreach (Session s in to.ToList())
			{
				try { s.Out.WriteLine(line); s.Out.Flush(); }
				catch (Exception) { s.Client.Dispose(); }
			}
		}
	}
}
