// Plain stand-in for the game's servers: the web backend and the SmartFox game server on loopback, sharing one in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace DogfightServer
{
	class Account
	{
		public int Id, Savings, RankId, Kills, Deaths, Hangars, ClanId = -1, ClanRank;
		public string Email, Password, Name;
		public DateTime LastSeen = DateTime.Now, SubscribedUntil = DateTime.MinValue;
		public JsonArray Planes, Tanks, Pilots, Paints; // this pilot's copy of the catalogue rows, with "owned"
		public HashSet<int> Friends = new HashSet<int>();
		public int MaxMission; // the last single-player mission won, told in the `team` reply
	}

	class Clan
	{
		public int Id, MinRank;
		public string Name, Url, Description;
		public bool IsOpen;
	}

	class ChatLine
	{
		public int Id, ClanId, UserId, Type; // Type: 0 chat, 1 join request (Text = request id), 2 joined, 3 kicked
		public string UserName, Text;
		public DateTime Time = DateTime.Now;
	}

	public sealed partial class StandInServer : IDisposable
	{
		public int WebPort { get; private set; }
		public int SfsPort { get; private set; }
		// The host name the server list hands out for the SmartFox side (DOGFIGHT_SFS_HOST, default localhost).
		public string SfsHost = Environment.GetEnvironmentVariable("DOGFIGHT_SFS_HOST") ?? "localhost";

		readonly object gate = new object();
		readonly JsonObject catalogue;
		readonly List<Account> accounts = new List<Account>();
		readonly List<Clan> clans = new List<Clan>();
		readonly List<ChatLine> chat = new List<ChatLine>();
		readonly Dictionary<string, DateTime> freeWaitUntil = new Dictionary<string, DateTime>();
		readonly Dictionary<string, string> invitedBy = new Dictionary<string, string>(), joined = new Dictionary<string, string>(); // by facebook id
		readonly List<TcpListener> listeners = new List<TcpListener>();
		readonly List<TcpClient> clients = new List<TcpClient>();
		volatile bool stopped;
		int nextId = 1;

		StandInServer()
		{
			using (Stream s = typeof(StandInServer).Assembly.GetManifestResourceStream("catalogue.json"))
				catalogue = JsonNode.Parse(s).AsObject();
			lobby = new SfsRoom { Id = 1, Name = "Lobby" };
			game = new SfsRoom { Id = 2, Name = (string)catalogue["gameRoom"]["name"], Game = true };
			foreach (var kv in catalogue["gameRoom"]["vars"].AsObject()) game.Vars[kv.Key] = Typed(kv.Value);
			// a veteran pilot with the points a squadron costs (a player cannot buy points here), missions 1-5 won (6, the last, open)
			foreach (JsonNode p in catalogue["seedPilots"].AsArray()) { Account a = NewAccount((string)p["email"], (string)p["password"], (string)p["name"]); a.Savings = (int)p["savings"]; a.MaxMission = (int)p["maxMission"]; }
		}

		// Starts both sides on loopback (port 0 = a free port); the chosen ports are in WebPort and SfsPort.
		public static StandInServer Start(int webPort, int sfsPort)
		{
			var server = new StandInServer();
			server.WebPort = server.Listen(webPort, server.ServeHttp);
			server.SfsPort = server.Listen(sfsPort, server.ServeSfs);
			return server;
		}

		// Listens on 127.0.0.1 and, when it can, on [::1] at the same port, so "localhost" reaches it either way.
		int Listen(int port, Action<TcpClient> serve)
		{
			var mine = new List<TcpListener> { new TcpListener(IPAddress.Loopback, port) };
			mine[0].Start();
			port = ((IPEndPoint)mine[0].LocalEndpoint).Port;
			try { var v6 = new TcpListener(IPAddress.IPv6Loopback, port); v6.Start(); mine.Add(v6); }
			catch (SocketException) { }
			foreach (TcpListener l in mine)
			{
				listeners.Add(l);
				new Thread(() => Accept(l, serve)) { IsBackground = true }.Start();
			}
			return port;
		}

		void Accept(TcpListener listener, Action<TcpClient> serve)
		{
			while (!stopped)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				lock (clients) clients.Add(client);
				new Thread(() =>
				{
					try { serve(client); } catch (Exception) { }
					lock (clients) clients.Remove(client);
					client.Dispose();
				}) { IsBackground = true }.Start();
			}
		}

		public void Stop()
		{
			stopped = true;
			foreach (TcpListener l in listeners) l.Stop();
			lock (clients) foreach (TcpClient c in clients.ToArray()) c.Dispose();
		}

		public void Dispose() { Stop(); }

		// For the host (tests): the free wait of the waits that start from now on; the running ones end.
		public void SetFreeWait(int seconds)
		{
			lock (gate) { catalogue["freeWaitSeconds"] = seconds; freeWaitUntil.Clear(); }
		}

		// Catalogue JSON to the typed wire form [tag, value]: whole numbers are INT, others DOUBLE.
		static JsonNode Typed(JsonNode v)
		{
			switch (v.GetValueKind())
			{
				case System.Text.Json.JsonValueKind.String: return S((string)v);
				case System.Text.Json.JsonValueKind.True:
				case System.Text.Json.JsonValueKind.False: return B((bool)v);
				default:
					double d = double.Parse(v.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
					return d == Math.Floor(d) ? I((int)d) : new JsonArray("d", d);
			}
		}

		static JsonArray I(int v) { return new JsonArray("i", v); }
		static JsonArray S(string v) { return new JsonArray("s", v); }
		static JsonArray B(bool v) { return new JsonArray("b", v); }
		static JsonArray IA(IEnumerable<int> v) { return new JsonArray("ia", new JsonArray(v.Select(x => (JsonNode)x).ToArray())); }
		static JsonArray A(IEnumerable<JsonObject> rows)
		{
			return new JsonArray("a", new JsonArray(rows.Select(r => (JsonNode)new JsonArray("o", r)).ToArray()));
		}

		Account NewAccount(string email, string password, string name)
		{
			var a = new Account
			{
				Id = nextId++, Email = email, Password = password, Name = name,
				Savings = (int)catalogue["startSavings"], RankId = (int)catalogue["startRank"],
				Planes = (JsonArray)catalogue["planes"].DeepClone(), Tanks = (JsonArray)catalogue["tanks"].DeepClone(),
				Pilots = (JsonArray)catalogue["pilots"].DeepClone(), Paints = (JsonArray)catalogue["paints"].DeepClone()
			};
			foreach (JsonNode p in a.Paints) p["owned"] = (int)p["defaultpaint"] == 1;
			accounts.Add(a);
			return a;
		}

		Account FindEmail(string email)
		{
			return accounts.FirstOrDefault(a => string.Equals(a.Email, (email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
		}

		Account FindId(string id) { int n; int.TryParse(id, out n); return accounts.FirstOrDefault(a => a.Id == n); }

		string RankName(int rank)
		{
			JsonArray names = catalogue["ranks"].AsArray();
			return (string)names[Math.Clamp(rank - 1, 0, names.Count - 1)];
		}

		int Ranking(Account a) { return 1 + accounts.Count(o => o.Kills > a.Kills || (o.Kills == a.Kills && o.Id < a.Id)); }

		int ClanKills(int clanId) { return accounts.Where(a => a.ClanId == clanId).Sum(a => a.Kills); }

		int ClanRanking(int clanId)
		{
			if (clanId == -1) return 0;
			int k = ClanKills(clanId);
			return 1 + clans.Count(c => ClanKills(c.Id) > k || (ClanKills(c.Id) == k && c.Id < clanId));
		}

		Clan ClanOf(Account a) { return clans.FirstOrDefault(c => c.Id == a.ClanId); }

		ChatLine AddChat(int clanId, Account who, int type, string text)
		{
			var line = new ChatLine { Id = nextId++, ClanId = clanId, UserId = who.Id, UserName = who.Name, Type = type, Text = (text ?? "").Replace('\n', ' ').Replace('\r', ' ') };
			chat.Add(line);
			return line;
		}
	}
}
