// Plain stand-in for the Unity engine: plain holders for cameras, renderers, audio, lights, animation, particles and assets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum LightShadows { None, Hard, Soft }
    public enum WrapMode { Once = 1, Loop = 2 }
    public enum FontStyle { Normal, Bold, BoldAndItalic }
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }
    public enum SystemLanguage
    {
        Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown = 42
    }

    public class Texture : Object { public int width = 64, height = 64; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int w, int h) { width = w; height = h; }
    }
    public class Font : Object { }
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material m) { color = m.color; mainTexture = m.mainTexture; name = m.name; }
    }
    public class AssetBundle : Object
    {
        /// <summary>
        /// Both overloads always give null here; Unity returns the named asset from the bundle.
        /// </summary>
        public Object Load(string n) { return null; }
        public Object Load(string n, System.Type t) { return null; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject g in PlayerLoop.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy) { Camera c = g.camera; if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public Color backgroundColor = Color.blue;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }

        // Perspective projection along the camera's forward; screen origin at the bottom left, z = depth.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = Mathf.Max(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Abs(l.z), 1e-6f);
            return new Vector3((l.x / (h * pixelWidth / pixelHeight) + 1) * 0.5f, (l.y / h + 1) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
    }

    public class Renderer : Component
    {
        Material mat;
        Material[] mats;
        bool instanced;
        public bool enabled = true;
        /// <summary>
        /// With nothing assigned, this makes and keeps a Material named after the renderer; Unity
        /// gives null.
        /// </summary>
        public Material sharedMaterial { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; instanced = false; } }
        // Like Unity: the first read makes this renderer's own copy.
        public Material material
        {
            get { if (!instanced) { mat = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; } return mat; }
            set { mat = value; instanced = true; }
        }
        public Material[] sharedMaterials { get { return mats ?? (mats = new Material[] { sharedMaterial }); } set { mats = value; } }
        /// <summary>
        /// Gives the shared array itself, so a change through it reaches every renderer that shares
        /// those materials; Unity's materials getter returns copies owned by this renderer.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { mats = value; } }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        bool playing;
        public bool isPlaying { get { return playing && isActiveAndEnabled; } }
        /// <summary>
        /// No clip is needed and playback never ends by itself, so isPlaying stays true until Stop,
        /// except while the source is disabled or inactive; Unity stops when the clip runs out.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
    public class AudioListener : Behaviour { }
    public class Light : Behaviour { public LightShadows shadows; }
    public class AnimationState { public float time, speed = 1f; }
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public WrapMode wrapMode;
        /// <summary>
        /// An unknown name makes and keeps a new state; Unity gives null for a name with no clip.
        /// </summary>
        public AnimationState this[string n] { get { AnimationState s; if (!states.TryGetValue(n, out s)) states[n] = s = new AnimationState(); return s; } }
    }
    public class ParticleEmitter : Component
    {
        public bool emit = true, enabled = true;
        public float minEmission = 10, maxEmission = 10;
        public void ClearParticles() { }
    }
    public class ParticleSystem : Component { }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Font font;
        public Material material = new Material();
        public Vector2 pixelOffset;
        public bool active { get { return gameObject.active; } set { gameObject.active = value; } }
    }
    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
        public static FogMode fogMode = FogMode.ExponentialSquared;
    }
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point inward.
        public static Plane[] CalculateFrustumPlanes(Camera c)
        {
            Transform t = c.transform;
            Vector3 p = t.position, f = t.forward;
            float v = c.fieldOfView * 0.5f * Mathf.Deg2Rad, h = Mathf.Atan(Mathf.Tan(v) * c.pixelWidth / c.pixelHeight);
            return new Plane[]
            {
                new Plane(t.TransformDirection(new Vector3(Mathf.Cos(h), 0, Mathf.Sin(h))), p),
                new Plane(t.TransformDirection(new Vector3(-Mathf.Cos(h), 0, Mathf.Sin(h))), p),
                new Plane(t.TransformDirection(new Vector3(0, Mathf.Cos(v), Mathf.Sin(v))), p),
                new Plane(t.TransformDirection(new Vector3(0, -Mathf.Cos(v), Mathf.Sin(v))), p),
                new Plane(f, p + f * c.nearClipPlane),
                new Plane(-f, p + f * c.farClipPlane),
            };
        }
    }
    public class LocationService { }
}
