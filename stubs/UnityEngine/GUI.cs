// Plain stand-in for the Unity engine: immediate-mode GUI that draws nothing and records what each OnGUI shows.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public RectOffset padding = new RectOffset();
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
    }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public static class GUI
    {
        static GUISkin skinValue;
        public static GUISkin skin { get { return skinValue ?? (skinValue = new GUISkin { name = "Default" }); } set { skinValue = value; } }
        public static Color color = Color.white, backgroundColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        // ---- records and host input ----
        /// <summary>What the OnGUI calls of the last frame showed, in drawing order, as "Kind: text" (Box, Label, Button, TextField, TextArea); an image shows its name.</summary>
        public static List<string> Drawn = new List<string>();
        static List<string> drawing = new List<string>();
        static List<string> clicks = new List<string>(), liveClicks = new List<string>();
        static List<KeyValuePair<object, string>> typing = new List<KeyValuePair<object, string>>(), liveTyping = new List<KeyValuePair<object, string>>();
        static int fieldIndex;
        /// <summary>In the next frame's OnGUI, the first Button (GUI or GUILayout) with this caption (exact, else trimmed and case-blind; an image button's caption is the image's name) answers true, once.</summary>
        public static void Click(string caption) { clicks.Add(caption); }
        /// <summary>In the next frame's OnGUI, the text field (TextField or TextArea) numbered index in drawing order, from 0, returns text.</summary>
        public static void Type(int index, string text) { typing.Add(new KeyValuePair<object, string>(index, text)); }
        internal static void BeginFrame()
        {
            drawing = new List<string>(); fieldIndex = 0;
            // Clicks and typing queued before this frame are live only during it. EndFrame drops
            // any that matched no control, so they never carry over to a later frame.
            liveClicks = clicks; clicks = new List<string>();
            liveTyping = typing; typing = new List<KeyValuePair<object, string>>();
        }
        internal static void EndFrame() { Drawn = drawing; liveClicks.Clear(); liveTyping.Clear(); }
        internal static void Reset()
        {
            Drawn = new List<string>(); drawing = new List<string>(); clicks.Clear(); liveClicks.Clear(); typing.Clear(); liveTyping.Clear();
            skinValue = null; color = backgroundColor = Color.white; matrix = Matrix4x4.identity;
        }
        internal static void Record(string kind, string text) { drawing.Add(kind + ": " + text); }
        static string Name(Texture t) { return t == null ? "" : t.name; }
        // case-blind, line breaks (also as typed from `show`, "\\n") and runs of spaces as one space
        static string Norm(string s) { return string.Join(" ", (s ?? "").Replace("\\n", " ").Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant(); }
        internal static bool Clicked(string caption)
        {
            Record("Button", caption);
            int i = liveClicks.FindIndex(c => c == caption);
            if (i < 0) i = liveClicks.FindIndex(c => Norm(c) == Norm(caption));
            if (i < 0) return false;
            liveClicks.RemoveAt(i);
            return true;
        }
        internal static string Field(string kind, string text)
        {
            text = text ?? "";
            Record(kind, text);
            int idx = fieldIndex++;
            // Typed text is matched by the field's place in this frame's drawing order, not by a
            // control ID. Adding a field before it shifts which field a queued Type reaches.
            int i = liveTyping.FindIndex(p => p.Key is int && (int)p.Key == idx);
            if (i < 0) return text;
            string r = liveTyping[i].Value;
            liveTyping.RemoveAt(i);
            return r;
        }

        // ---- drawing calls ----
        public static void Label(Rect r, string text) { Record("Label", text); }
        public static void Box(Rect r, string text) { Record("Box", text); }
        public static void Box(Rect r, string text, GUIStyle s) { Record("Box", text); }
        /// <summary>
        /// Answers true only for a caption queued by Click, and reads no mouse; Unity's button
        /// answers a click inside its rectangle.
        /// </summary>
        public static bool Button(Rect r, string text) { return Clicked(text); }
        public static bool Button(Rect r, Texture image) { return Clicked(Name(image)); }
        public static string TextField(Rect r, string text) { return Field("TextField", text); }
        internal static string Cut(string s, int max) { return max > 0 && s.Length > max ? s.Substring(0, max) : s; }
        /// <summary>
        /// Draws nothing and records nothing, so a texture never appears in Drawn.
        /// </summary>
        public static void DrawTexture(Rect r, Texture t) { }
        public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view, bool alwaysH, bool alwaysV) { return scroll; }
        public static void EndScrollView() { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] o) { GUI.Record("Label", text); }
        public static void Label(string text, GUIStyle s, params GUILayoutOption[] o) { GUI.Record("Label", text); }
        public static void Label(Texture image, GUIStyle s, params GUILayoutOption[] o) { GUI.Record("Label", image == null ? "" : image.name); }
        public static bool Button(string text, params GUILayoutOption[] o) { return GUI.Clicked(text); }
        public static bool Button(string text, GUIStyle s, params GUILayoutOption[] o) { return GUI.Clicked(text); }
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] o) { return GUI.Cut(GUI.Field("TextArea", text), maxLength); }
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scroll, bool alwaysH, bool alwaysV, params GUILayoutOption[] o) { return scroll; }
        public static void EndScrollView() { }
    }
}
