// Working replacement of the SmartFox 2X client's data objects, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		bool GetBool(string key);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		string GetUtfString(string key);
		int[] GetIntArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
		void PutBool(string key, bool val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutFloat(string key, float val);
		void PutUtfString(string key, string val);
	}

	/// <summary>
	/// Only objects can be read by index here, while the SmartFox ISFSArray also has typed getters
	/// and adders for each value type.
	/// </summary>
	public interface ISFSArray
	{
		int Size();
		ISFSObject GetSFSObject(int index);
	}

	// Values keep their types; a getter of the wrong type or a missing key throws as the original did.
	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		object Get(string key) { object v; data.TryGetValue(key, out v); return v; }
		public bool GetBool(string key) { return (bool)Get(key); }
		public int GetInt(string key) { return (int)Get(key); }
		public long GetLong(string key) { return (long)Get(key); }
		public float GetFloat(string key) { return (float)Get(key); }
		public string GetUtfString(string key) { return (string)Get(key); }
		public int[] GetIntArray(string key) { return (int[])Get(key); }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)Get(key); }
		public ISFSArray GetSFSArray(string key) { return (ISFSArray)Get(key); }
		public void PutBool(string key, bool val) { data[key] = val; }
		public void PutInt(string key, int val) { data[key] = val; }
		public void PutLong(string key, long val) { data[key] = val; }
		public void PutFloat(string key, float val) { data[key] = val; }
		public void PutUtfString(string key, string val) { data[key] = val; }

		internal JsonObject ToJson()
		{
			var o = new JsonObject();
			foreach (var kv in data) o[kv.Key] = Wire.Encode(kv.Value);
			return o;
		}

		internal static SFSObject FromJson(JsonNode node)
		{
			var o = new SFSObject();
			if (node != null) foreach (var kv in node.AsObject()) o.data[kv.Key] = Wire.Decode(kv.Value);
			return o;
		}
	}

	/// <summary>
	/// Items are added only when a received message is decoded, since the SmartFox SFSArray's
	/// public Add methods are not offered.
	/// </summary>
	public class SFSArray : ISFSArray
	{
		internal readonly List<object> items = new List<object>();

		public int Size() { return items.Count; }
		public ISFSObject GetSFSObject(int index) { return (ISFSObject)items[index]; }
	}

	// The wire form of a typed value: [tag, value]; tags b i l f d s ia o a.
	internal static class Wire
	{
		internal static JsonNode Encode(object v)
		{
			switch (v)
			{
				case bool b: return new JsonArray("b", b);
				case int i: return new JsonArray("i", i);
				case long l: return new JsonArray("l", l);
				case float f: return new JsonArray("f", f);
				case double d: return new JsonArray("d", d);
				case string s: return new JsonArray("s", s);
				case int[] ia: { var a = new JsonArray(); foreach (int x in ia) a.Add(x); return new JsonArray("ia", a); }
				case SFSObject o: return new JsonArray("o", o.ToJson());
				case SFSArray arr: { var a = new JsonArray(); foreach (object x in arr.items) a.Add(Encode(x)); return new JsonArray("a", a); }
				default: return null;
			}
		}

		internal static object Decode(JsonNode n)
		{
			if (n == null) return null;
			JsonNode v = n[1];
			switch ((string)n[0])
			{
				case "b": return v.GetValue<bool>();
				case "i": return v.GetValue<int>();
				case "l": return v.GetValue<long>();
				case "f": return v.GetValue<float>();
				case "d": return v.GetValue<double>();
				case "s": return (string)v;
				case "ia": { var a = v.AsArray(); var r = new int[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = a[i].GetValue<int>(); return r; }
				case "o": return SFSObject.FromJson(v);
				case "a": { var r = new SFSArray(); foreach (JsonNode x in v.AsArray()) r.items.Add(Decode(x)); return r; }
				default: throw new FormatException("unknown type " + n[0]);
			}
		}
	}
}
