// The in-game chat window: the last lines of chat and game news, and a line to type (global or team chat).
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class ChatWindow : MonoBehaviour {
	/// <summary>
	/// Only the most recent lines are kept. With 6, adding a seventh line drops the first, so lines
	/// never holds more than six.
	/// </summary>
	public int visibleLines = 6;
	public Color friendColor = new Color(0.31f, 0.31f, 0.8f, 1f);
	public Color enemyColor = Color.red;
	public Color systemColor = Color.yellow;

	private struct Line { public string text; public Color color; }
	private List<Line> lines = new List<Line>();
	private bool keyboardEnabled, typing;
	private string typed = string.Empty;
	private static ChatWindow instance;

	/// <summary>
	/// Lazily creates a window on a new object under BaseGame when none exists, so messages can be
	/// posted at any time. Awake makes a window placed in the scene the instance too.
	/// </summary>
	public static ChatWindow Instance()
	{
		if (instance == null) {
			// a window of the game scene goes with it
			GameObject go = new GameObject("ChatWindow");
			GameObject baseGame = GameObject.Find("BaseGame");
			if (baseGame != null)
				go.transform.parent = baseGame.transform;
			instance = go.AddComponent<ChatWindow>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void Add(string text, Color color)
	{
		Line line = new Line();
		line.text = text;
		line.color = color;
		lines.Add(line);
		if (lines.Count > visibleLines)
			lines.RemoveAt(0);
	}

	/// <summary>
	/// Prefixes a bracketed clan tag, e.g. name "pilot" with clan "RFC" becomes "[RFC] pilot"; a
	/// null or empty clan leaves the name as it is.
	/// </summary>
	static string Who(string name, string clan)
	{
		return string.IsNullOrEmpty(clan) ? name : "["+clan+"] "+name;
	}

	Color Side(bool friend)
	{
		return friend ? friendColor : enemyColor;
	}

	public void AddSystemMessage(string text) { Add(text, systemColor); }
	public void AddPromotionMessage(string text) { Add(text, systemColor); }
	public void AddPlayerJoinMessage(string name, string clan, bool friend, string text) { Add(Who(name, clan)+" "+text, Side(friend)); }
	public void AddPlayerLeftMessage(string name, string clan, bool friend, string text) { Add(Who(name, clan)+" "+text, Side(friend)); }
	public void AddSystemIdentityMessage(string name, bool friend, string text) { Add(text+" "+name, Side(friend)); }
	public void AddChatMessage(string name, bool friend, string message) { Add(name+"> "+message, Side(friend)); }
	public void AddPrivChatMessage(string name, bool friend, string message) { Add("(team) "+name+"> "+message, Side(friend)); }

	/// <summary>
	/// The line reads victim, text, killer and suffix in that order, and it is colored by the
	/// killer's side.
	/// </summary>
	public void AddSystemDualIdentityMessage(string victim, string killer, bool victimFriend, bool killerFriend, string text, string suffix)
	{
		Add(victim+" "+text+" "+killer+suffix, Side(killerFriend));
	}

	public void AddLevelUpMessage(string name, bool friend, int rank)
	{
		Add(name+" "+LanguageScript.Instance.getLanguage("LevelUp")+" "+Ranks.getRankName(rank), Side(friend));
	}

	/// <summary>
	/// Disabling the keyboard also closes an open typing line and clears the shared keyboard flag.
	/// </summary>
	public void EnableKeyboard(bool enable)
	{
		keyboardEnabled = enable;
		if (!enable)
			ChatOff();
	}

	// opens or closes the line to type
	public void ChatSwitch()
	{
		if (typing)
			ChatOff();
		else if (keyboardEnabled) {
			typing = true;
			// Sets the shared SmartFoxManager.displayKeyboard flag, which ChatOff clears again.
			SmartFoxManager.displayKeyboard = true;
		}
	}

	void ChatOff()
	{
		typing = false;
		typed = string.Empty;
		SmartFoxManager.displayKeyboard = false;
	}

	void Send()
	{
		// Blank or whitespace-only text, or offline play, sends nothing, but the typing line is
		// closed either way.
		if (typed.Trim().Length > 0 && SmartFoxManager.IsMultiplayer) {
			ISFSObject data = null;
			// Team chat attaches a t parameter with the sender's team; global chat sends no
			// parameters.
			if (!GameManager.Instance().getSetScreen().IsGlobalChat()) {
				data = new SFSObject();
				data.PutInt("t", SmartFoxManager.getAirplaneTeam());
			}
			SmartFoxManager.Connection.Send(new PublicMessageRequest(typed.Trim(), data, SmartFoxManager.room));
		}
		ChatOff();
	}

	void OnGUI()
	{
		// Each row is a twentieth of the screen height, stacked from 10 px down. The typing field
		// sits under the last visible slot: at 1080 px high, rows are 54 px and the field starts
		// at 10+6*54 = 334.
		float h = Screen.height/20f;
		Color old = GUI.color;
		for (int i = 0; i < lines.Count; i++) {
			GUI.color = lines[i].color;
			GUI.Label(new Rect(10, 10+i*h, Screen.width/2f, h), lines[i].text);
		}
		GUI.color = old;
		if (!typing)
			return;
		typed = GUI.TextField(new Rect(10, 10+visibleLines*h, Screen.width/2f, h), typed);
		// Select on the remote or gamepad sends just like the button, and back closes the line
		// without sending.
		if (GUI.Button(new Rect(20+Screen.width/2f, 10+visibleLines*h, Screen.width/8f, h), LanguageScript.Instance.getLanguage("Send")) || InputManager.selectOnGUIPressed())
			Send();
		else if (InputManager.IsOnGUIBackPressed())
			ChatOff();
	}
}
