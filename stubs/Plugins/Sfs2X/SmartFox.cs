// Working replacement of the SmartFox 2X client, written from the game's calls: TCP to the stand-in server, one JSON
// message a line; a reader thread queues what arrives and ProcessEvents() applies and dispatches it on the caller's thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(string type, Hashtable args) { Type = type; Params = args; }
		public string Type { get; private set; }
		public Hashtable Params { get; private set; }
	}

	public class SFSEvent : BaseEvent
	{
		public SFSEvent(string type, Hashtable args) : base(type, args) { }
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string ROOM_JOIN = "roomJoin";
		public const string ROOM_JOIN_ERROR = "roomJoinError";
		public const string ROOM_CREATION_ERROR = "roomCreationError";
		public const string USER_ENTER_ROOM = "userEnterRoom";
		public const string USER_EXIT_ROOM = "userExitRoom";
		public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
		public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
		public const string PUBLIC_MESSAGE = "publicMessage";
		public const string EXTENSION_RESPONSE = "extensionResponse";
		public const string ADMIN_MESSAGE = "adminMessage";
		public const string MODERATOR_MESSAGE = "moderatorMessage";
	}
}

// The game's files name these namespaces in using lines only.
namespace Sfs2X.Util { public class ConfigData { } }
namespace Sfs2X.Logging { public enum LogLevel { } }

namespace Sfs2X
{
	public class SmartFox
	{
		readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		readonly ConcurrentQueue<KeyValuePair<int, string>> inbox = new ConcurrentQueue<KeyValuePair<int, string>>();
		readonly object sendLock = new object();
		readonly SFSUserManager userManager = new SFSUserManager();
		TcpClient socket;
		StreamWriter writer;
		volatile int generation;
		volatile bool connected;

		public SmartFox() { }
		public bool IsConnected { get { return connected; } }
		public User MySelf { get; private set; }
		public SFSUserManager UserManager { get { return userManager; } }
		/// <summary>
		/// Only one room is tracked: joining replaces it, and user and room events for any other
		/// room are dropped. The SmartFox client keeps a list of every joined room.
		/// </summary>
		public Room LastJoinedRoom { get; private set; }

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<EventListenerDelegate>();
			list.Add(listener);
		}

		public void RemoveEventListener(string type, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (listeners.TryGetValue(type, out list)) list.Remove(listener);
		}

		// Connects at once (trying each address of the host); the CONNECTION event follows on the next ProcessEvents().
		public void Connect(string host, int port)
		{
			Disconnect();
			int gen = generation;
			string error = "Connection refused";
			try
			{
				foreach (IPAddress address in Dns.GetHostAddresses(host))
				{
					var client = new TcpClient(address.AddressFamily) { NoDelay = true };
					try
					{
						if (client.ConnectAsync(address, port).Wait(3000)) { socket = client; break; }
					}
					catch (Exception e) { error = e.GetBaseException().Message; }
					client.Dispose();
				}
			}
			catch (Exception e) { error = e.Message; }
			if (socket == null)
			{
				Queue(gen, new JsonObject { ["e"] = SFSEvent.CONNECTION, ["success"] = false, ["error"] = error });
				return;
			}
			writer = new StreamWriter(socket.GetStream(), new UTF8Encoding(false)) { NewLine = "\n" };
			connected = true;
			Queue(gen, new JsonObject { ["e"] = SFSEvent.CONNECTION, ["success"] = true });
			TcpClient s = socket;
			new Thread(() => Read(s, gen)) { IsBackground = true, Name = "Sfs2X reader" }.Start();
		}

		void Queue(int gen, JsonObject message) { inbox.Enqueue(new KeyValuePair<int, string>(gen, message.ToJsonString())); }

		void Read(TcpClient s, int gen)
		{
			try
			{
				var reader = new StreamReader(s.GetStream(), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null) inbox.Enqueue(new KeyValuePair<int, string>(gen, line));
			}
			catch (Exception) { }
			if (gen == generation)
			{
				connected = false;
				// The reason is always "unknown" here, while the SmartFox client can also report
				// idle, kick and ban.
				Queue(gen, new JsonObject { ["e"] = SFSEvent.CONNECTION_LOST, ["reason"] = "unknown" });
			}
		}

		// Closes the connection quietly (no CONNECTION_LOST) and drops what was still queued.
		public void Disconnect()
		{
			generation++;
			connected = false;
			if (socket != null) socket.Dispose();
			socket = null;
			writer = null;
			MySelf = null;
			LastJoinedRoom = null;
			userManager.users.Clear();
		}

		public void Send(BaseRequest request)
		{
			if (!connected) return;
			try
			{
				string line = request.ToJson().ToJsonString();
				lock (sendLock) { writer.WriteLine(line); writer.Flush(); }
			}
			catch (Exception) { }
		}

		public void ProcessEvents()
		{
			KeyValuePair<int, string> item;
			while (inbox.TryDequeue(out item))
			{
				if (item.Key != generation) continue;
				JsonObject m = JsonNode.Parse(item.Value).AsObject();
				string type = (string)m["e"];
				Hashtable p = Apply(type, m);
				List<EventListenerDelegate> list;
				if (p == null || !listeners.TryGetValue(type, out list)) continue;
				var evt = new SFSEvent(type, p);
				foreach (EventListenerDelegate listener in list.ToArray()) listener(evt);
			}
		}

		// Updates users and rooms from one server message and returns the event's Params.
		Hashtable Apply(string type, JsonObject m)
		{
			var p = new Hashtable();
			switch (type)
			{
				case SFSEvent.CONNECTION:
					p["success"] = (bool)m["success"];
					if (m["error"] != null) p["errorMessage"] = (string)m["error"];
					break;
				case SFSEvent.CONNECTION_LOST:
				case SFSEvent.LOGOUT:
					if (type == SFSEvent.LOGOUT) { MySelf = null; LastJoinedRoom = null; userManager.users.Clear(); }
					p["reason"] = (string)m["reason"];
					break;
				case SFSEvent.LOGIN:
					userManager.users.Clear();
					MySelf = ReadUser(m["user"]);
					p["user"] = MySelf;
					p["zone"] = (string)m["zone"];
					p["data"] = SFSObject.FromJson(m["data"]);
					break;
				case SFSEvent.LOGIN_ERROR:
				case SFSEvent.ROOM_JOIN_ERROR:
				case SFSEvent.ROOM_CREATION_ERROR:
					p["errorMessage"] = (string)m["error"];
					break;
				case SFSEvent.ROOM_JOIN:
				{
					JsonNode r = m["room"];
					var room = new Room { Id = (int)r["id"], Name = (string)r["name"], IsGame = (bool)r["game"] };
					Vars.Apply(room.vars, r["vars"]);
					userManager.users.Clear();
					if (MySelf != null) userManager.users[MySelf.Id] = MySelf;
					foreach (JsonNode u in r["users"].AsArray()) room.users.Add(ReadUser(u));
					LastJoinedRoom = room;
					p["room"] = room;
					break;
				}
				case SFSEvent.USER_ENTER_ROOM:
				case SFSEvent.USER_EXIT_ROOM:
				{
					if (LastJoinedRoom == null || LastJoinedRoom.Id != (int)m["room"]) return null;
					User user = ReadUser(m["user"]);
					LastJoinedRoom.users.Remove(user);
					if (type == SFSEvent.USER_ENTER_ROOM) LastJoinedRoom.users.Add(user);
					else if (user != MySelf) userManager.users.Remove(user.Id);
					p["user"] = user;
					p["room"] = LastJoinedRoom;
					break;
				}
				case SFSEvent.USER_VARIABLES_UPDATE:
				{
					User user = userManager.GetUserById((int)m["user"]);
					if (user == null) return null;
					p["user"] = user;
					p["changedVars"] = Vars.Apply(user.vars, m["vars"]);
					break;
				}
				case SFSEvent.ROOM_VARIABLES_UPDATE:
					if (LastJoinedRoom == null || LastJoinedRoom.Id != (int)m["room"]) return null;
					p["room"] = LastJoinedRoom;
					p["changedVars"] = Vars.Apply(LastJoinedRoom.vars, m["vars"]);
					break;
				case SFSEvent.PUBLIC_MESSAGE:
					p["sender"] = userManager.GetUserById((int)m["sender"]);
					p["message"] = (string)m["msg"];
					p["room"] = LastJoinedRoom;
					p["data"] = m["params"] == null ? null : SFSObject.FromJson(m["params"]);
					break;
				case SFSEvent.EXTENSION_RESPONSE:
					p["cmd"] = (string)m["cmd"];
					p["params"] = SFSObject.FromJson(m["params"]);
					break;
				case SFSEvent.ADMIN_MESSAGE:
				case SFSEvent.MODERATOR_MESSAGE:
					p["message"] = (string)m["msg"];
					break;
				default:
					return null;
			}
			return p;
		}

		// A user as sent by the server ({id, name, vars}); a known user is updated in place, so MySelf stays one object.
		User ReadUser(JsonNode node)
		{
			int id = (int)node["id"];
			User user = userManager.GetUserById(id);
			if (user == null && MySelf != null && MySelf.Id == id) user = MySelf;
			if (user == null) user = new User { Id = id };
			if (node["name"] != null) user.Name = (string)node["name"];
			Vars.Apply(user.vars, node["vars"]);
			userManager.users[id] = user;
			return user;
		}
	}
}
