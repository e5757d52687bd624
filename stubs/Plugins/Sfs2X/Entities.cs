// Working replacement of the SmartFox 2X client's users, rooms and variables, written from the game's calls.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities.Variables
{
	// Typed getters cast strictly: asking an INT variable for a double throws, as the original did.
	public class UserVariable
	{
		public string Name { get; internal set; }
		public object Value { get; internal set; }
		public int GetIntValue() { return (int)Value; }
		public double GetDoubleValue() { return (double)Value; }
		public bool GetBoolValue() { return (bool)Value; }
		public string GetStringValue() { return (string)Value; }
		public override string ToString() { return Name + "=" + Value; }
	}

	/// <summary>
	/// The SmartFox client's RoomVariable also has private and persistent flags; this one adds
	/// nothing to a user variable.
	/// </summary>
	public class RoomVariable : UserVariable { }
}

namespace Sfs2X.Entities
{
	public class User
	{
		internal readonly Dictionary<string, UserVariable> vars = new Dictionary<string, UserVariable>();
		public int Id { get; internal set; }
		public string Name { get; internal set; }
		public UserVariable GetVariable(string name) { UserVariable v; vars.TryGetValue(name, out v); return v; }
		public bool ContainsVariable(string name) { return vars.ContainsKey(name); }
	}

	public class Room
	{
		internal readonly Dictionary<string, RoomVariable> vars = new Dictionary<string, RoomVariable>();
		internal readonly List<User> users = new List<User>();
		public int Id { get; internal set; }
		public string Name { get; internal set; }
		public bool IsGame { get; internal set; }
		public List<User> UserList { get { return new List<User>(users); } }
		public RoomVariable GetVariable(string name) { RoomVariable v; vars.TryGetValue(name, out v); return v; }
		public bool ContainsVariable(string name) { return vars.ContainsKey(name); }
		public List<RoomVariable> GetVariables() { return new List<RoomVariable>(vars.Values); }
	}

	public class SFSUserManager
	{
		internal readonly Dictionary<int, User> users = new Dictionary<int, User>();
		public User GetUserById(int id) { User u; users.TryGetValue(id, out u); return u; }
	}

	// Reads the wire form of variables {name: [tag, value]} into the entities.
	internal static class Vars
	{
		internal static List<string> Apply<T>(Dictionary<string, T> into, JsonNode node) where T : UserVariable, new()
		{
			var changed = new List<string>();
			if (node == null) return changed;
			foreach (var kv in node.AsObject())
			{
				changed.Add(kv.Key);
				if (kv.Value == null) into.Remove(kv.Key);
				else into[kv.Key] = new T { Name = kv.Key, Value = Wire.Decode(kv.Value) };
			}
			return changed;
		}
	}
}
