// Working replacement of the SmartFox 2X client's requests, written from the game's calls: each becomes one JSON line.
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public abstract class BaseRequest
	{
		internal abstract JsonObject ToJson();
		internal static JsonNode Obj(ISFSObject o) { return o == null ? null : ((SFSObject)o).ToJson(); }
	}

	// Logs into a zone; the stand-in server reads params: register (bool) + name (utf) to create the account, forgot (bool) to reset it.
	public class LoginRequest : BaseRequest
	{
		readonly string userName, password, zoneName;
		readonly ISFSObject parameters;
		public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
		{
			this.userName = userName; this.password = password; this.zoneName = zoneName; this.parameters = parameters;
		}
		internal override JsonObject ToJson()
		{
			return new JsonObject { ["t"] = "login", ["user"] = userName, ["pass"] = password, ["zone"] = zoneName, ["params"] = Obj(parameters) };
		}
	}

	public class ExtensionRequest : BaseRequest
	{
		readonly string cmd;
		readonly ISFSObject parameters;
		readonly Room room;
		/// <summary>
		/// useUDP is ignored and every request goes over the one TCP line, whereas the SmartFox
		/// client sends over UDP when asked and UDP is set up.
		/// </summary>
		public ExtensionRequest(string cmd, ISFSObject parameters, Room room, bool useUDP) { this.cmd = cmd; this.parameters = parameters; this.room = room; }
		public ExtensionRequest(string cmd, ISFSObject parameters, Room room) : this(cmd, parameters, room, false) { }
		public ExtensionRequest(string cmd, ISFSObject parameters) : this(cmd, parameters, null, false) { }
		internal override JsonObject ToJson()
		{
			return new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["params"] = Obj(parameters), ["room"] = room == null ? -1 : room.Id };
		}
	}

	public class PublicMessageRequest : BaseRequest
	{
		readonly string message;
		readonly ISFSObject parameters;
		readonly Room room;
		/// <summary>
		/// A null room is sent as -1, while the SmartFox client falls back to the last joined room.
		/// </summary>
		public PublicMessageRequest(string message, ISFSObject parameters, Room room) { this.message = message; this.parameters = parameters; this.room = room; }
		internal override JsonObject ToJson()
		{
			return new JsonObject { ["t"] = "pub", ["msg"] = message, ["params"] = Obj(parameters), ["room"] = room == null ? -1 : room.Id };
		}
	}
}
