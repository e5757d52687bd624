// Plain stand-in for the Unity engine: input set by the host (the start's commands or a test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>(), pulses = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouse = new bool[3], prevMouse = new bool[3], frameMouse = new bool[3];
        static Touch[] touchList = new Touch[0];
        public static Vector3 mousePosition;
        static Vector3 lastMousePosition, mouseMove;

        // ---- host side ----
        /// <summary>Holds (true) or releases (false) a key, by KeyCode or by Unity's key name ("space", "a", "left", "escape", "return"...).</summary>
        public static void SetKey(KeyCode k, bool down) { if (down) keys.Add(k); else keys.Remove(k); }
        public static void SetKey(string name, bool down) { SetKey(KeyFromName(name), down); }
        /// <summary>Presses a key for exactly one frame: down in the next frame, released after it.</summary>
        public static void PressKey(KeyCode k) { pulses.Add(k); }
        public static void PressKey(string name) { PressKey(KeyFromName(name)); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetMouseButton(int button, bool down) { mouse[button] = down; }
        internal static void Reset()
        {
            keys.Clear(); prevKeys.Clear(); frameKeys.Clear(); pulses.Clear(); axes.Clear();
            for (int i = 0; i < 3; i++) mouse[i] = prevMouse[i] = frameMouse[i] = false;
            touchList = new Touch[0]; mousePosition = lastMousePosition = mouseMove = Vector3.zero;
        }
        internal static void BeginFrame()
        {
            prevKeys.Clear(); prevKeys.UnionWith(frameKeys);
            frameKeys.Clear(); frameKeys.UnionWith(keys); frameKeys.UnionWith(pulses); pulses.Clear();
            for (int i = 0; i < 3; i++) { prevMouse[i] = frameMouse[i]; frameMouse[i] = mouse[i]; }
            mouseMove = mousePosition - lastMousePosition; lastMousePosition = mousePosition;
        }
        public static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
                case "esc": return KeyCode.Escape;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "+": return KeyCode.Plus;
                case "-": return KeyCode.Minus;
                case "\\": return KeyCode.Backslash;
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            KeyCode k;
            // Any KeyCode member name in any case, such as "UpArrow", is accepted here, and so is
            // any integer text, such as "97" for A. Unity's key names are a fixed list and would
            // reject these.
            if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- game side ----
        public static bool GetKey(KeyCode k) { return frameKeys.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return frameKeys.Contains(k) && !prevKeys.Contains(k); }
        // "Mouse X"/"Mouse Y" add the mouse's move in this frame (Unity's sensitivity 0.1) to what the host set.
        public static float GetAxis(string name)
        {
            float v;
            axes.TryGetValue(name, out v);
            // Only values set by the host and the mouse move count here. Unlike Unity's default
            // axes, "Horizontal" and "Vertical" ignore the arrow and WASD keys, and nothing is
            // smoothed.
            return v + (name == "Mouse X" ? mouseMove.x * 0.1f : name == "Mouse Y" ? mouseMove.y * 0.1f : 0f);
        }
        public static bool GetMouseButton(int b) { return frameMouse[b]; }
        public static bool GetMouseButtonDown(int b) { return frameMouse[b] && !prevMouse[b]; }
        public static bool GetMouseButtonUp(int b) { return !frameMouse[b] && prevMouse[b]; }
        public static bool anyKey { get { return frameKeys.Count > 0 || frameMouse[0] || frameMouse[1] || frameMouse[2]; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Backslash = 92,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, PageUp = 280, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl
    }
}
