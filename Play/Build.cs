// The start's scene-building helpers, shared by every scene builder: objects, EZ GUI controls, and the wiring of public fields.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Build
{
	/// <summary>A new scene object, child of parent (null = a root), active or not.</summary>
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		if (!active) go.SetActive(false);
		return go;
	}

	/// <summary>A new scene object carrying a component of type T; returns the component.</summary>
	public static T Obj<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>A prefab (outside the scene, for Instantiate and UIScrollList.CreateItem) carrying T, its fields wired.</summary>
	public static T Prefab<T>(string name) where T : Component
	{
		T c = PlayerLoop.Prefab(name).AddComponent<T>();
		Wire(c.gameObject);
		return c;
	}

	/// <summary>An EZ GUI control named name (its text too), child of parent.</summary>
	public static T Control<T>(Transform parent, string name) where T : AutoSpriteControlBase
	{
		T c = Obj<T>(name, parent);
		c.text = name;
		return c;
	}

	/// <summary>A button named after the method it calls on target by name (as the inspector sets it); its caption is translated by name (LanguageScript).</summary>
	public static UIButton Button(Transform parent, string method, MonoBehaviour target)
	{
		UIButton b = Control<UIButton>(parent, method);
		b.scriptWithMethodToInvoke = target;
		b.methodToInvoke = method;
		b.gameObject.AddComponent<LanguageScript>();
		return b;
	}

	/// <summary>
	/// Fills the public fields of the game's scripts under root (inactive ones too) that are still unset:
	/// a field whose type one of joins has gets that join; else an object below the script named like the field
	/// (case-blind) that fits; else, for an engine or EZ GUI type, a plain empty object named after the field
	/// (a child of the script's object). Unset arrays of objects become empty arrays. Builders set fixed slots and
	/// anything else first.
	/// </summary>
	public static void Wire(GameObject root, params Object[] joins)
	{
		foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type t = f.FieldType;
				if (Outside(f.DeclaringType) || f.IsInitOnly) continue;
				if (t.IsArray)
				{
					if (f.GetValue(b) == null && typeof(Object).IsAssignableFrom(t.GetElementType()))
						f.SetValue(b, Array.CreateInstance(t.GetElementType(), 0));
					continue;
				}
				if (!typeof(Object).IsAssignableFrom(t) || (Object)f.GetValue(b) != null) continue;
				Object v = null;
				if (t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component))
					v = Array.Find(joins, j => j != null && t.IsInstanceOfType(j));
				if (v == null) v = Named(b.gameObject, f.Name, t);
				if (v == null && Outside(t)) v = Empty(f.Name, t, b.transform);
				if (v != null) f.SetValue(b, v);
			}
	}

	// The engine's and the plugins' own types (EZ GUI...), as opposed to the game's.
	static bool Outside(Type t)
	{
		return t.Assembly == typeof(GameObject).Assembly || t.Assembly == typeof(UIButton).Assembly;
	}

	/// <summary>The first object below root (inactive too) named name (case-blind) as a t: the object, or its component of type t.</summary>
	public static Object Named(GameObject root, string name, Type t)
	{
		foreach (Transform x in root.GetComponentsInChildren<Transform>(true))
		{
			if (x == root.transform || !string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase)) continue;
			if (t == typeof(GameObject)) return x.gameObject;
			Component c = x.GetComponent(t);
			if (c != null) return c;
		}
		return null;
	}

	static Object Empty(string name, Type t, Transform parent)
	{
		if (t.IsAbstract) return null;
		if (t == typeof(GameObject)) return Obj(name, parent);
		if (typeof(Component).IsAssignableFrom(t)) return Obj(name, parent).AddComponent(t);
		Object o = (Object)Activator.CreateInstance(t, true);
		o.name = name;
		return o;
	}
}
