// Plain stand-in for the Unity engine: Instantiate's copy of a game object with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) return CloneAsset(original);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = Copy(src, null, map, made);
            root.name = src.name + "(Clone)";
            Transform st = src.transform, rt = root.transform;
            rt.localPosition = pos ?? st.position;
            rt.localRotation = rot ?? st.rotation;
            rt.localScale = st.localScale;
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
            root.asset = false;
            PlayerLoop.objects.AddRange(made);
            PlayerLoop.ActiveChanged(made, new bool[made.Count]);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject g = new GameObject(src.name, true);
            map[src] = g;
            made.Add(g);
            g.layer = src.layer; g.tag = src.tag; g.selfActive = src.selfActive;
            if (parent != null) { g.asset = false; g.transform.SetParent(parent, false); }
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = n;
                Behaviour b = n as Behaviour;
                if (b != null) b.enabledFlag = ((Behaviour)c).enabledFlag;
                g.Attach(n);
            }
            foreach (Transform ch in st.children.ToArray()) Copy(ch.gameObject, t, map, made);
            return g;
        }

        // Instance fields, public and private, shallow but remapped into the copy; like Unity, not delegates or [NonSerialized] ones.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            Array a = v as Array;
            if (a != null)
            {
                Array n = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) n.Add(Remap(e, map));
                return n;
            }
            // Any other reference, such as an instance of a [Serializable] class, is shared
            // between the original and the copy; Unity instead gives the copy its own instance of
            // such a field.
            return v;
        }

        // Assets (materials, textures...): a shallow copy.
        static Object CloneAsset(Object o)
        {
            Object n = (Object)Activator.CreateInstance(o.GetType(), true);
            for (Type t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(n, f.GetValue(o));
            n.name = o.name + "(Clone)";
            return n;
        }
    }
}
