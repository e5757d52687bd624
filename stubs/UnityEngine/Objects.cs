// Plain stand-in for the Unity engine: only the members this game calls (objects, game objects, components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;
        public virtual string name { get { return objName; } set { objName = value; } }
        internal int GetInstanceID() { return id; }

        // Like Unity: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj != null) PlayerLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj != null) PlayerLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string m, object v = null) { go.SendMessage(m, v); }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public AudioSource audio { get { return go.audio; } }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }
        public Animation animation { get { return go.animation; } }
        public GUIText guiText { get { return go.guiText; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && go != null && go.activeInHierarchy && mb.awoken && !destroyed)
                    PlayerLoop.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public bool useGUILayout = true;

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, asset, keep;
        public int layer;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        // An asset (a prefab) is outside the scene: never active, never found, kept across loads.
        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            asset = isAsset;
            Transform t = new Transform();
            t.go = this;
            comps.Add(t);
            if (!isAsset) PlayerLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string t) { return tagName == t; }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!selfActive || destroyed) return false;
                Transform p = transform.parent;
                return p == null ? !asset : p.gameObject.activeInHierarchy;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value) { if (selfActive != value) ChangeActive(value, false); }
        public void SetActiveRecursively(bool value) { ChangeActive(value, true); }
        void ChangeActive(bool value, bool all)
        {
            List<GameObject> sub = new List<GameObject>();
            Collect(sub);
            bool[] before = new bool[sub.Count];
            for (int i = 0; i < sub.Count; i++) before[i] = sub[i].activeInHierarchy;
            if (all) foreach (GameObject g in sub) g.selfActive = value;
            else selfActive = value;
            PlayerLoop.ActiveChanged(sub, before);
        }
        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform c in transform.children.ToArray()) c.gameObject.Collect(list);
        }

        public Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            PlayerLoop.ComponentAdded(c);
        }

        // By type (interfaces too), or by the class's name.
        public Component GetComponent(Type t)
        {
            foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { List<T> r = new List<T>(); foreach (Component c in comps) if (c is T) r.Add((T)(object)c); return r.ToArray(); }
        // This object, then its children, skipping inactive children unless asked.
        void Gather(Type t, bool includeInactive, List<Component> r, bool first)
        {
            if (!first && !includeInactive && !selfActive) return;
            foreach (Component c in comps) if (t.IsInstanceOfType(c)) r.Add(c);
            foreach (Transform ch in transform.children) ch.gameObject.Gather(t, includeInactive, r, false);
        }
        public T GetComponentInChildren<T>()
        {
            Component[] r = GetComponentsInChildren(typeof(T), false);
            return r.Length > 0 ? (T)(object)r[0] : default(T);
        }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
        {
            List<Component> r = new List<Component>();
            Gather(t, includeInactive, r, true);
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }
        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default(T);
        }

        // Calls the method on every script of this (active) object, public or private, with the argument if it takes one.
        public void SendMessage(string m, object v = null)
        {
            if (!PlayerLoop.Send(this, m, v)) Debug.LogError("SendMessage " + m + " has no receiver!");
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        // Active objects only.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in PlayerLoop.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
