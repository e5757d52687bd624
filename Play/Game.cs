// The start: does the Unity player's part (scenes, frames) and runs the typed commands; Program and the tests drive it.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Program and the tests drive the game as text: Boot once, then Execute per line, each followed by
/// a fixed number of PlayerLoop frames.
/// </summary>
public static class Game
{
	/// <summary>Frames run after each command (and after Boot).</summary>
	public static int FramesPerCommand = 5;

	/// <summary>A fresh start, as a new run of the program: drops the scene and the host-side statics, re-reads the
	/// PlayerPrefs file, registers every scene builder (each static RegisterScenes() in Play), loads the menu scene, runs frames.</summary>
	public static void Boot()
	{
		PlayerLoop.Reset();
		PlayerPrefs.Reload();
		// The private static singleton is set to null, so the next access builds it again from the
		// preferences reloaded just above; this line must follow Reload.
		typeof(QualityManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); // re-read from the prefs
		EtceteraAndroid.OpenAlert = null;
		EtceteraAndroidManager.alertButtonClickedEvent = null;
		EtceteraAndroidManager.alertCancelledEvent = null;
		Joystick.joysticks.Clear();
		UIManager.instance.FocusObject = null;
		UIManager.instance.uiCameras.Clear();
		LanguageScript.lang = null;
		// The connection is only disconnected when it is open, and is always dropped afterwards.
		if (SmartFoxManager.Connection != null && SmartFoxManager.Connection.IsConnected) SmartFoxManager.Connection.Disconnect();
		SmartFoxManager.Connection = null;
		// Every type in the assembly is scanned, and GetTypes gives no set order, so no scene
		// builder may depend on another registering first.
		foreach (Type t in typeof(Game).Assembly.GetTypes())
		{
			MethodInfo m = t.GetMethod("RegisterScenes", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
			if (m != null) m.Invoke(null, null);
		}
		PlayerLoop.LoadNow(MenuScene.Name, false);
		Frames();
	}

	/// <summary>Runs one command line and returns what it printed ("" for none). Script errors are printed and kept in PlayerLoop.Exceptions.</summary>
	public static string Execute(string line)
	{
		// The line splits at the first space: "press Play 2" gives cmd "press", arg "Play 2" and
		// two ["Play", "2"]. A null line counts as empty.
		string[] p = (line ?? "").Trim().Split(new char[] { ' ' }, 2);
		string cmd = p[0].ToLowerInvariant(), arg = p.Length > 1 ? p[1].Trim() : "";
		string[] two = arg.Split(new char[] { ' ' }, 2);
		string outText = "";
		// Blank and "#" lines return before Frames, so they advance no time.
		if (cmd == "" || cmd.StartsWith("#")) return "";
		try
		{
			switch (cmd)
			{
				case "show": return Show();
				case "quit": Application.Quit(); return "";
				case "press":
					int nth;
					// The second word is used as an index only if it parses as an integer. For
					// "press Main Menu", "Menu" is not a number, so the whole "Main Menu" is
					// looked up.
					AutoSpriteControlBase c = two.Length > 1 && int.TryParse(two[1], out nth) ? Find<AutoSpriteControlBase>(two[0], nth) : Find<AutoSpriteControlBase>(arg);
					if (c == null) return "no active control " + arg;
					c.Press();
					break;
				case "type":
					UITextField field = Find<UITextField>(two[0]);
					int guiField;
					// "#3 hello" types into OnGUI field 3, but only when no UITextField is named
					// "#3".
					if (field == null && two[0].StartsWith("#") && int.TryParse(two[0].Substring(1), out guiField)) { GUI.Type(guiField, two.Length > 1 ? two[1] : ""); break; }
					if (field == null) return "no active text field " + two[0];
					field.Type(two.Length > 1 ? two[1] : "");
					break;
				case "slide":
					UISlider slider = Find<UISlider>(two[0]);
					if (slider == null) return "no active slider " + two[0];
					// A missing or malformed number throws, and the catch below reports it as an
					// error.
					slider.Value = float.Parse(two[1], CultureInfo.InvariantCulture);
					slider.Press();
					break;
				case "osk":
					OnScreenKeyboard osk = null;
					foreach (GameObject go in PlayerLoop.Objects)
						if (go.activeInHierarchy && go.GetComponent<OnScreenKeyboard>() != null && go.GetComponent<OnScreenKeyboard>().enabled) osk = go.GetComponent<OnScreenKeyboard>();
					if (osk == null) return "the on-screen keyboard is not shown (tap a text field)";
					osk.Feed(arg);
					break;
				case "click": GUI.Click(arg); break;
				case "key": Input.PressKey(arg); break;
				case "hold": Input.SetKey(arg, true); break;
				case "release": Input.SetKey(arg, false); break;
				case "mouse":
					string[] m = arg.Split(' ');
					Input.mousePosition = new Vector3(float.Parse(m[0], CultureInfo.InvariantCulture), float.Parse(m[1], CultureInfo.InvariantCulture), 0);
					// A third word of "down" holds mouse button 0; any other third word releases
					// it.
					if (m.Length > 2) Input.SetMouseButton(0, m[2] == "down");
					break;
				// The value is the last word, and everything before it is the axis name, spaces
				// included: "axis Mouse X 0.5" sets "Mouse X" to 0.5.
				case "axis": Input.SetAxis(arg.Substring(0, Math.Max(0, arg.LastIndexOf(' '))), float.Parse(arg.Substring(arg.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture)); break;
				case "alert":
					EtceteraAndroid.Alert a = EtceteraAndroid.OpenAlert;
					if (a == null) return "no alert open";
					if (arg.Equals("cancel", StringComparison.OrdinalIgnoreCase)) { EtceteraAndroid.Cancel(); break; }
					int n;
					// A number from 1 to the button count picks a button by position: with three
					// buttons, "2" gives buttons[1]. Any other input, including an out-of-range
					// number, is matched against the button texts, ignoring case.
					string button = int.TryParse(arg, out n) && n >= 1 && n <= a.buttons.Length ? a.buttons[n - 1]
						: Array.Find(a.buttons, b => string.Equals(b, arg, StringComparison.OrdinalIgnoreCase));
					if (button == null) return "the alert's buttons are: " + string.Join(", ", a.buttons) + " (by text or number from 1, or cancel)";
					EtceteraAndroid.Answer(button);
					break;
				case "wait": PlayerLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				default: return "unknown command " + cmd + " (press, type, slide, osk, click, key, hold, release, mouse, axis, alert, wait, show, quit)";
			}
		}
		catch (Exception e)
		{
			// Errors raised through reflection are unwrapped so that the script's own exception is
			// recorded.
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			PlayerLoop.Exceptions.Add(e);
			outText = "error: " + e;
		}
		// Frames run after successful commands and after errors. Returns inside the try, such as
		// show, quit, unknown commands and the "no active" messages, skip this step.
		Frames();
		return outText;
	}

	static void Frames()
	{
		// The loop stops early once a quit has been requested.
		for (int i = 0; i < FramesPerCommand && !PlayerLoop.QuitRequested; i++) PlayerLoop.Frame();
	}

	// The n-th (from 1, in the order `show` lists them) active EZ GUI control of that name (exact, else case-blind).
	static T Find<T>(string name, int n = 1) where T : AutoSpriteControlBase
	{
		T loose = null;
		int exact = 0, blind = 0;
		foreach (GameObject go in PlayerLoop.Objects)
		{
			T c = go.activeInHierarchy ? go.GetComponent<T>() : null;
			if (c == null) continue;
			// An exact match returns as soon as its count reaches n. A case-blind match is only
			// remembered, so a later exact n-th match still wins. For name "Play" and objects
			// "play" then "Play", n = 1 returns "Play".
			if (go.name == name && ++exact == n) return c;
			if (string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && ++blind == n) loose = c;
		}
		return loose;
	}

	/// <summary>The screen: the panel each panel manager shows, the visible controls (kind, name: text), labels and GUITexts, the open
	/// alert, what OnGUI drew, the player's vehicle (kind, position, speed) and the other players' planes.</summary>
	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (GameObject go in PlayerLoop.Objects)
		{
			// Each active panel manager prints the names of its children that are active
			// themselves, or "(none)".
			UIPanelManager pm = go.activeInHierarchy ? go.GetComponent<UIPanelManager>() : null;
			if (pm == null) continue;
			string shown = "";
			for (int i = 0; i < pm.transform.childCount; i++)
				if (pm.transform.GetChild(i).gameObject.activeSelf) shown += (shown == "" ? "" : ", ") + pm.transform.GetChild(i).name;
			s.AppendLine("panel: " + (shown == "" ? "(none)" : shown));
		}
		foreach (GameObject go in PlayerLoop.Objects)
		{
			if (!go.activeInHierarchy) continue;
			AutoSpriteControlBase c = go.GetComponent<AutoSpriteControlBase>();
			if (c != null)
			{
				string extra = c is UIStateToggleBtn ? " [state " + ((UIStateToggleBtn)c).StateNum + "]" : c is UISlider ? " [" + ((UISlider)c).Value + "]" : "";
				s.AppendLine("  " + c.GetType().Name + " " + go.name + ": " + OneLine(c.Text) + extra);
				continue;
			}
			SpriteText label = go.GetComponent<SpriteText>();
			Transform up = go.transform.parent;
			// A label whose parent is a control is skipped, because that control's line already
			// showed its text.
			if (label != null && label.Text != "" && (up == null || up.GetComponent<AutoSpriteControlBase>() == null))
				s.AppendLine("  label " + go.name + ": " + OneLine(label.Text));
			GUIText text = go.GetComponent<GUIText>();
			if (text != null && text.enabled && text.text != "") s.AppendLine("  GUIText " + go.name + ": " + OneLine(text.text));
		}
		EtceteraAndroid.Alert a = EtceteraAndroid.OpenAlert;
		if (a != null) s.AppendLine("alert: " + OneLine(a.title) + " | " + OneLine(a.message) + " | buttons: " + string.Join(", ", a.buttons));
		foreach (string d in GUI.Drawn) s.AppendLine("  gui " + OneLine(d));
		// "airplane" is the vehicle BaseScene builds, and its line appears only once a moving
		// character is set. A type named XMovingCharacter prints as X.
		GameObject player = GameObject.Find("airplane");
		MovingAirplane me = player == null ? null : player.GetComponent<MovingAirplane>();
		if (me != null && me.movingCharacter != null)
			s.AppendLine("vehicle: " + me.movingCharacter.GetType().Name.Replace("MovingCharacter", "") + " at " + me.transform.position + ", speed " + me.getSpeed().ToString("0.0", CultureInfo.InvariantCulture));
		foreach (GameObject go in PlayerLoop.Objects)
			if (go.activeInHierarchy && go.tag == "enemy" && go.GetComponent<PropellerManager>() != null)
				s.AppendLine("other plane: " + go.GetComponent<PropellerManager>().playerLabel.text + " at " + go.transform.position);
		// The trailing newline is trimmed, and an empty screen gives "".
		return s.ToString().TrimEnd();
	}

	/// <summary>
	/// Null prints as "", carriage returns are dropped and line feeds become a literal \n, so each
	/// entry stays on one line.
	/// </summary>
	static string OneLine(string t) { return (t ?? "").Replace("\r", "").Replace("\n", "\\n"); }
}
