// Plain stand-in for the game's web backend: a small HTTP/1.1 server answering the /server and /management pages the
// game posts to (form fields, application/x-www-form-urlencoded) in the line formats its callers parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace DogfightServer
{
	public sealed partial class StandInServer
	{
		void ServeHttp(TcpClient client)
		{
			NetworkStream stream = client.GetStream();
			var head = new List<string>();
			var line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b == '\r') continue;
				if (b != '\n') { line.Append((char)b); continue; }
				if (line.Length == 0) break;
				head.Add(line.ToString());
				line.Clear();
			}
			if (head.Count == 0) return;
			string[] request = head[0].Split(' ');
			var headers = new Dictionary<string, string>();
			foreach (string[] h in head.Skip(1).Select(h => h.Split(new[] { ':' }, 2)).Where(h => h.Length == 2))
				headers[h[0].Trim().ToLowerInvariant()] = h[1].Trim();
			string length;
			int count = headers.TryGetValue("content-length", out length) ? int.Parse(length) : 0;
			var body = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(body, read, count - read)) == 0) return;
			string target = request.Length > 1 ? request[1] : "/";
			int q = target.IndexOf('?');
			var form = Form(q < 0 ? "" : target.Substring(q + 1));
			foreach (var kv in Form(Encoding.UTF8.GetString(body))) form[kv.Key] = kv.Value;
			string path = q < 0 ? target : target.Substring(0, q), answer;
			int status = 200;
			lock (gate)
			{
				answer = Page(path, form);
				// a page that changed a pilot's savings: his sessions' savings variable follows
				foreach (Session s in sessions.Where(o => Int(o.Vars, "savings") != o.Acc.Savings).ToList()) SetVar(s, "savings", I(s.Acc.Savings));
			}
			if (answer == null) { status = 404; answer = "not found"; }
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			Write(stream, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		static void Write(Stream s, string text) { byte[] b = Encoding.ASCII.GetBytes(text); s.Write(b, 0, b.Length); }

		static Dictionary<string, string> Form(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				string[] kv = pair.Split(new[] { '=' }, 2);
				form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			return form;
		}

		// One answer per page; null = unknown page (404).
		string Page(string path, Dictionary<string, string> f)
		{
			Func<string, string> F = k => { string v; return f.TryGetValue(k, out v) ? v : ""; };
			Func<string, int> N = k => { int v; return int.TryParse(F(k), out v) ? v : -1; };
			Account me = FindEmail(F("email"));
			// the game forgets the password of a pilot who did not ask to remember it and posts it empty; he logged in here
			if (me != null && me.Password != F("passwd") && me.Password != F("upass") && (F("passwd") + F("upass") != "" || !loggedIn.Contains(me))) me = null;
			switch (path)
			{
				case "/server/dogfightEliteInfo.php": return (string)catalogue["eliteInfo"];
				case "/server/achievementlist.php": return me == null ? "0\n" : Lines((int)catalogue["unclaimedAchievements"], (string)catalogue["discount"]);
				case "/management/challenges/challengeone.php":
				{
					// add: fbid invited the friendlist's ids; update: fbid (fullname) started the game; findname: who of fbid's invitees did
					string fb = F("fbid");
					if (F("operation") == "add") foreach (string id in F("friendlist").Split(',')) invitedBy[id.Trim()] = fb;
					if (F("operation") == "update") joined[fb] = F("fullname");
					if (F("operation") != "findname") return "";
					return string.Join("\n", invitedBy.Where(kv => kv.Value == fb && joined.ContainsKey(kv.Key)).Select(kv => joined[kv.Key]));
				}
				case "/server/getfromfb.php": return me == null ? "0\n" : me.Id + "\n" + me.Name;
				case "/server/pilotInfo.php":
				{
					if (F("version") == "1")
					{
						Account a = FindId(F("iduser"));
						if (a == null) return "";
						return Lines(Ranking(a), ClanRanking(a.ClanId), (int)(DateTime.Now - a.LastSeen).TotalDays, a.Name, RankName(a.RankId), a.RankId,
							a.Kills, a.Hangars, a.Deaths, 0, 0, a.ClanId, 0, ClanOf(a)?.Name ?? "", a.ClanRank, 0);
					}
					if (me == null) return "";
					return Lines(Ranking(me), ClanRanking(me.ClanId), me.Name, RankName(me.RankId), me.RankId, me.Kills, me.Hangars, me.Deaths, 0, 0,
						me.ClanId, me.Savings, ClanOf(me)?.Name ?? "", me.ClanRank, 0);
				}
				case "/server/changename.php":
				{
					string name = F("newname").Trim();
					if (me == null) return "error\nLog in first.";
					if (name.Length == 0 || name.Contains('\n')) return "error\nEnter a name.";
					if (accounts.Any(o => o != me && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))) return "error\nThat name is taken.";
					me.Name = name;
					return "ok\n" + name;
				}
				case "/management/chat/getStartChat.php":
				{
					if (me == null) return Lines(0, 0, 0, 0, 0, 0, 0, 0, -1, 0, "", 0);
					return Lines(me.Id, Cursor(-1), Cursor(me.ClanId), 0, 1, 0, 0, me.RankId, me.ClanId, me.Savings, ClanOf(me)?.Name ?? "",
						me.SubscribedUntil > DateTime.Now ? 0 : FreeWait(me.Id.ToString()));
				}
				case "/management/chat/getChat.php":
				{
					int upTo = N("upTo"), clan = N("clanid"), clanUpTo = N("clanUpTo"), clanStatusUpTo = N("clanStatusUpTo");
					var lines = chat.Where(c => c.ClanId == -1 ? c.Id > upTo : c.ClanId == clan && clan != -1 && c.Id > (c.Type == 1 ? clanStatusUpTo : clanUpTo));
					return string.Join("\n", lines.Select(c => Lines(c.Id, c.ClanId, c.UserId, c.UserName, c.Text, (int)(DateTime.Now - c.Time).TotalSeconds, c.Type)));
				}
				case "/management/chat/sendMessage.php":
				{
					Account a = me ?? FindId(F("nickname"));
					if (a == null || F("message").Trim().Length == 0) return "error";
					AddChat(N("clanid") == a.ClanId && a.ClanId != -1 ? a.ClanId : -1, a, 0, F("message"));
					return "ok";
				}
				case "/management/chat/sendReport.php": return "ok";
				case "/management/serverlist.php":
				{
					Account a = FindId(F("iduser"));
					int expires = a != null && a.SubscribedUntil > DateTime.Now ? (int)(a.SubscribedUntil - DateTime.Now).TotalDays : -1;
					int percent = Math.Min(100, sessions.Count * 100 / 32);
					return Lines("Dogfight", SfsHost, percent, 1, 1, expires >= 0 ? 0 : FreeWait(F("iduser")), expires);
				}
				case "/server/updatepoints.php":
				{
					int points = N("points"), months = N("months");
					if (me == null) return "error";
					if (months > 0) me.SubscribedUntil = (me.SubscribedUntil > DateTime.Now ? me.SubscribedUntil : DateTime.Now).AddMonths(months);
					else if (months == 0 && points > 0) me.Savings += points;
					else if (months == -1) freeWaitUntil[me.Id.ToString()] = DateTime.Now; // a video ad watched: the wait ends
					return points.ToString(CultureInfo.InvariantCulture);
				}
				case "/server/buyairplane.php": return Buy(me, me?.Planes, "idaviones", N("idaviones"));
				case "/server/buytank.php": return Buy(me, me?.Tanks, "idtanks", N("idtanks"));
				case "/server/buycharacteristic.php": return Upgrade(me, me?.Planes, "idaviones", N("idaviones"), F("characteristic"), -1);
				case "/server/buytankcharacteristic.php": return Upgrade(me, me?.Tanks, "idtanks", N("idtanks"), F("characteristic"), -1);
				case "/server/buypilotcharacteristic.php":
					return Upgrade(me, me?.Pilots, "idpilots", N("idpilots"), F("characteristic"), (int)catalogue["pilotUpgradePrice"]);
				case "/server/buyplanepaint.php":
				{
					JsonNode paint = me?.Paints.FirstOrDefault(p => (int)p["idpaint"] == N("idpaint") && (int)p["idavion"] == N("idaviones"));
					JsonNode plane = me?.Planes.FirstOrDefault(p => (int)p["idaviones"] == N("idaviones"));
					if (paint == null || plane == null || !(bool)plane["owned"] || (bool)paint["owned"]) return "error";
					if ((int)paint["minrankid"] > me.RankId || (int)paint["price"] > me.Savings) return "error";
					me.Savings -= (int)paint["price"];
					paint["owned"] = true;
					return "ok," + (int)paint["idpaint"] + "," + (int)paint["idavion"] + "," + me.Savings;
				}
				case "/server/pilotlist.php":
				{
					string search = F("search").Trim();
					var found = accounts.Where(a => a.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(Ranking).Take(50).ToList();
					if (found.Count == 0) return "none";
					return string.Join("\n", found.Select(a => Lines(Ranking(a), (int)(DateTime.Now - a.LastSeen).TotalDays, ClanRanking(a.ClanId), a.Name,
						RankName(a.RankId), a.RankId, a.Kills, a.Hangars, a.Deaths, 0, 0, a.ClanId, ClanOf(a)?.Name ?? "-", a.Id)));
				}
				case "/server/friendslist.php":
				{
					Account friend = FindId(F("friendid"));
					if (me == null || friend == null || friend == me) return "error";
					if (me.Friends.Contains(friend.Id)) return "already";
					if (me.Friends.Count >= (int)catalogue["friendsMax"]) return "full";
					me.Friends.Add(friend.Id);
					return "ok";
				}
				case "/server/listsquadrons.php":
				{
					string search = F("search").Trim();
					var found = clans.Where(c => c.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(c => ClanRanking(c.Id)).Take(50).ToList();
					if (found.Count == 0) return "none";
					return string.Join("\n", found.Select(c => Lines(c.Id, ClanRanking(c.Id), c.Name, c.Url, c.IsOpen ? 1 : 0, c.MinRank, c.Description)));
				}
				case "/server/listsquadronmembers.php":
				{
					int clan = N("clanid");
					var members = accounts.Where(a => a.ClanId == clan && clan != -1).OrderByDescending(a => a.ClanRank).ThenBy(Ranking).ToList();
					if (members.Count == 0) return "none";
					return string.Join("\n", members.Select(a => Lines(a.Id, a.Name, RankName(a.RankId), Ranking(a), a.ClanRank)));
				}
				case "/server/joinsquadron.php": return me == null ? "error\nLog in first." : Squadron(me, F, N);
			}
			return null;
		}

		// A free pilot (or guest, "0") waits freeWaitSeconds from their first look at the server list.
		int FreeWait(string user)
		{
			DateTime until;
			if (!freeWaitUntil.TryGetValue(user, out until)) freeWaitUntil[user] = until = DateTime.Now.AddSeconds((int)catalogue["freeWaitSeconds"]);
			return Math.Max(0, (int)Math.Ceiling((until - DateTime.Now).TotalSeconds));
		}

		static string Lines(params object[] values)
		{
			return string.Join("\n", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
		}

		// The chat cursor that shows the last 30 lines of a channel.
		int Cursor(int clanId)
		{
			var ids = chat.Where(c => c.ClanId == clanId).Select(c => c.Id).Reverse().Skip(30).ToList();
			return ids.Count == 0 ? 0 : ids[0];
		}

		string Buy(Account me, JsonArray rows, string idKey, int id)
		{
			JsonNode row = rows?.FirstOrDefault(r => (int)r[idKey] == id);
			if (row == null || (bool)row["owned"] || (int)row["minRankId"] > me.RankId || (int)row["price"] > me.Savings) return "error";
			me.Savings -= (int)row["price"];
			row["owned"] = true;
			return "ok," + id + "," + me.Savings;
		}

		// Raises one characteristic by one, up to its max; planes and tanks cost half their price, the pilot a fixed price.
		string Upgrade(Account me, JsonArray rows, string idKey, int id, string key, int price)
		{
			JsonNode row = rows?.FirstOrDefault(r => (int)r[idKey] == id);
			if (row == null || row[key] == null || row["max" + key] == null || key.StartsWith("max")) return "error";
			if (price < 0) price = (int)row["price"] / 2;
			int value = (int)row[key];
			if ((row["owned"] != null && !(bool)row["owned"]) || value >= (int)row["max" + key] || price > me.Savings) return "error";
			me.Savings -= price;
			row[key] = value + 1;
			return "ok," + id + "," + key + "," + (value + 1) + "," + me.Savings;
		}

		// joinsquadron.php: createjoin, edit, join, leave, joinaccepted, joinrejected, kick, rank. Always two lines or more.
		string Squadron(Account me, Func<string, string> F, Func<string, int> N)
		{
			Clan mine = ClanOf(me);
			bool officer = mine != null && me.ClanRank > 3;
			string action = F("actiontype");
			switch (action)
			{
				case "createjoin":
				case "edit":
				{
					string name = F("sqname").Trim().Replace('\n', ' ');
					Clan clan = action == "edit" ? mine : new Clan();
					if (action == "edit" ? !officer || N("clanid") != me.ClanId : mine != null) return "error\n" + (mine != null ? "You already belong to a squadron." : "Not allowed.");
					if (name.Length == 0 || clans.Any(c => c != clan && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))) return "error\nThat squadron name is taken.";
					int cost = (int)catalogue["squadronCost"];
					if (action == "createjoin" && me.Savings < cost) return "points\n";
					clan.Name = name;
					clan.Url = Dash(F("url"));
					clan.Description = Dash(F("desc"));
					clan.MinRank = Math.Max(1, N("minrank"));
					clan.IsOpen = F("isopen") == "1";
					if (action == "edit") return "ok\n";
					clan.Id = nextId++;
					clans.Add(clan);
					me.Savings -= cost;
					me.ClanId = clan.Id;
					me.ClanRank = 5;
					return "ok\n" + clan.Id + "\n" + cost;
				}
				case "join":
				{
					Clan clan = clans.FirstOrDefault(c => c.Id == N("squadid"));
					if (clan == null || mine != null) return "error\n" + (mine != null ? "Leave your squadron first." : "No such squadron.");
					if (me.RankId < clan.MinRank) return "error\nYour rank is too low for this squadron.";
					if (!clan.IsOpen) return "error\nThis squadron is by invitation only.";
					if (chat.Any(c => c.Type == 1 && c.ClanId == clan.Id && c.UserId == me.Id)) return "error\nYour request was already sent.";
					ChatLine request = AddChat(clan.Id, me, 1, "");
					request.Text = request.Id.ToString();
					return "ok\n";
				}
				case "leave":
					if (mine == null || N("squadid") != mine.Id) return "error\nYou are not in this squadron.";
					me.ClanId = -1;
					me.ClanRank = 0;
					if (!accounts.Any(a => a.ClanId == mine.Id)) clans.Remove(mine);
					return "ok\n";
				case "joinaccepted":
				case "joinrejected":
				{
					ChatLine request = chat.FirstOrDefault(c => c.Type == 1 && c.Text == F("joinrequest") && c.ClanId == N("squadid"));
					Account who = FindId(F("iduser"));
					if (request == null || who == null || !officer || request.ClanId != me.ClanId) return "error\nNot allowed.";
					chat.Remove(request);
					if (action == "joinrejected") return "ok\n";
					if (who.ClanId != -1) return "error\nThat pilot joined another squadron.";
					who.ClanId = me.ClanId;
					who.ClanRank = 1;
					AddChat(me.ClanId, who, 2, "");
					return "ok\n";
				}
				case "kick":
				case "rank":
				{
					Account who = FindId(F(action == "kick" ? "kickid" : "saveid"));
					if (who == null || who == me || !officer || who.ClanId != me.ClanId || who.ClanRank >= me.ClanRank) return "error\nNot allowed.";
					if (action == "kick")
					{
						who.ClanId = -1;
						who.ClanRank = 0;
						AddChat(me.ClanId, who, 3, "");
						return "ok\n";
					}
					int rank = Math.Clamp(N("rankid"), 1, me.ClanRank);
					who.ClanRank = rank;
					if (rank == 5) me.ClanRank = 4;
					return "ok\n";
				}
			}
			return "error\nUnknown action.";
		}

		static string Dash(string s) { s = s.Trim().Replace('\n', ' '); return s.Length == 0 ? "-" : s; }
	}
}
