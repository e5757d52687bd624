/*
 * Draws the in-game overlay dialogs with Unity's immediate-mode GUI: the pause or exit prompt, the
 * multiplayer scoreboard with a per-player profile and moderator actions, the self-destruct
 * confirmation, the post-crash choice dialog, plain messages, and the end-of-match leaderboard.
 * Public entry methods such as DisplayExit, Display or MultiplayerWin set one mode flag, clear
 * most of the others and enable the component. OnGUI then tests those flags in a fixed priority
 * order on every GUI pass and draws at most one dialog. Closing a dialog disables the component,
 * and a delayed AllowButtonPress call gives button input back to the SetScreen. Report, mute, ban,
 * kick and similar actions go to the SmartFox server as "mcmd" extension requests on the current
 * room.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Util;
using System;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Text.RegularExpressions;

public class ExitMenu : MonoBehaviour
{
	/// <summary>
	/// Gates the menu key in OnGUI. In multiplayer it stays false for half a second after
	/// DisplayExit, so menu presses in that window are not taken as "Resume".
	/// </summary>
	private bool listenQuit;
	
	public GUISkin           myskin;
	public GUISkin			 bakskin;
	private Texture2D		 prev;
	public GameManager		 gameManager;
	public BaseSceneManager  missionManager;

	/// <summary>
	/// Mode flag for the post-crash dialog with two labelled buttons and an optional countdown, set
	/// by MultiplayerAirplaneFire.
	/// </summary>
	private bool continueOrElse = false;
	private string displayText;
	/// <summary>
	/// Time.time after which the dialog buttons are drawn; until then only the text box shows.
	/// </summary>
	private float displayButtons;
	/// <summary>
	/// Time.time at which the crash dialog's countdown runs out and turns into the "YouAreDown"
	/// message, when the timeout is nonzero.
	/// </summary>
	private float displayJump;
	private bool autodestroy = false;
	/// <summary>
	/// Set in OnGUI when the menu key is pressed while the exit screen is open; the stats menu
	/// treats it like pressing No or Resume.
	/// </summary>
	private bool menuPressed;
	/// <summary>
	/// True while the exit screen (pause prompt or multiplayer scoreboard) is active. After No or
	/// Resume it is cleared half a second late through disableExitVar.
	/// </summary>
	private bool exit = false;
	private bool network = false;
	private bool admin = false;
	private bool message= false;
	private bool multiplayerGameover = false;
	private bool multiplayerWin = false;
	private GUIStyle leaderBoardTitle;
	private GUIStyle smallerleaderBoardTitle;
	private GUIStyle firstRowTitle;
	private GUIStyle playersTitle;
	private GUIStyle playerStyle;
	private GUIStyle profileTitle;
	private GUIStyle profileInfo;
	
	/// <summary>
	/// Shared box style for the scoreboard, profile and leaderboard panels; its background texture
	/// is swapped between the exit background, the admin background and a blank 1x1 texture,
	/// depending on the panel shown.
	/// </summary>
	private GUIStyle boxStyle = new GUIStyle();
	private Texture2D blankBackground;
	/// <summary>
	/// Cached, sorted scoreboard rows. They are built from the room's user list only when the list
	/// is empty, and cleared whenever the panel closes so the next opening reads fresh stats.
	/// </summary>
	private List<MyUser> list = new List<MyUser>();
	/// <summary>
	/// Text typed into the report, ban or mute reason box; cleared on Cancel, on Send and when a
	/// reason box is opened.
	/// </summary>
	private string reportText = string.Empty;
	
	public SetScreen setScreen;
	
	private Font parentFont;
	private Font cinemaFont;
	
	/// <summary>
	/// Labels of the left and right buttons of the crash dialog; Start fills them with the
	/// localized Retry and Jump texts, and MultiplayerAirplaneFire replaces them.
	/// </summary>
	private string msg1;
	private string msg2;
	
	private float timeout;
	
	/// <summary>
	/// Player whose profile is open. While it is non-null, the exit screen draws DrawUserInfo
	/// instead of the scoreboard.
	/// </summary>
	private MyUser showUser;
	/// <summary>
	/// Only one of report, ban and mute is expected to be true at a time; each switches the profile
	/// panel into its reason-entry form.
	/// </summary>
	private bool report;
	private bool ban;
	private bool mute;
	
    /// <summary>
    /// Controller focus for two-button dialogs. 1 selects the right-hand button drawn first and 0
    /// the left-hand one. It is stored already wrapped into 0..maxTabIndex-1.
    /// </summary>
    private int tabIndexValue = 1;
    private int maxTabIndex = 2;
	
    /// <summary>
    /// Reads and writes go through mod, so stepping past either end wraps around. With maxTabIndex
    /// 2, tabIndex++ from 1 gives 0 and tabIndex-- from 0 gives 1.
    /// </summary>
    private int tabIndex
    {
        get
        {
            return mod(tabIndexValue, maxTabIndex);
        }
        set
        {
            tabIndexValue = mod(value, maxTabIndex);
        }
    }
	
    /// <summary>
    /// Remainder that is never negative for positive m, unlike the C# % operator. Example: mod(-1,
    /// 2) computes -1 % 2 = -1, then adds 2 to return 1.
    /// </summary>
    private int mod(int x, int m)
    {
        int r = x % m;
        return r < 0 ? r + m : r;
    }
	
	/// <summary>
	/// Loads the default crash-dialog labels, looks up the GameManager by object name, and builds
	/// the label styles used by the scoreboard and profile panels. All of them share the parentFont
	/// field.
	/// </summary>
	private void Start()
	{	
		msg1 = LanguageScript.Instance.getLanguage("Retry");
		msg2 = LanguageScript.Instance.getLanguage("Jump");
		
		// Replaces any GameManager assigned in the inspector with the one found on the scene
		// object named "GameManager".
		gameManager = (GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager));
		// One-pixel texture put on boxStyle when a panel closes, in place of the panel background.
		blankBackground = new Texture2D(1,1);
		
		leaderBoardTitle = new GUIStyle();
		leaderBoardTitle.normal.textColor = new Color(75f/255,9f/255,3f/255);	
		leaderBoardTitle.alignment = TextAnchor.MiddleCenter;
		leaderBoardTitle.font = parentFont;		
		leaderBoardTitle.fontStyle = FontStyle.Bold;
		leaderBoardTitle.fontSize = 35;
		
		profileTitle = new GUIStyle();
		profileTitle.normal.textColor = new Color(75f/255,9f/255,3f/255);	
		profileTitle.alignment = TextAnchor.MiddleLeft;
		profileTitle.font = parentFont;		
		profileTitle.fontStyle = FontStyle.Bold;
		profileTitle.fontSize = 35;
		
		profileInfo = new GUIStyle();
		profileInfo.normal.textColor = new Color(75f/255,9f/255,3f/255);	
		profileInfo.alignment = TextAnchor.MiddleLeft;
		profileInfo.font = parentFont;		
		profileInfo.fontStyle = FontStyle.Bold;
		profileInfo.fontSize = 33;
		profileInfo.wordWrap = true;
		
		smallerleaderBoardTitle = new GUIStyle();
		smallerleaderBoardTitle.normal.textColor = new Color(75f/255,9f/255,3f/255);	
		smallerleaderBoardTitle.alignment = TextAnchor.MiddleCenter;
		smallerleaderBoardTitle.font = parentFont;		
		smallerleaderBoardTitle.fontStyle = FontStyle.Bold;
		smallerleaderBoardTitle.fontSize = 29;
		
		firstRowTitle = new GUIStyle();	
		firstRowTitle.normal.textColor = new Color(75f/255,9f/255,3f/255);	
		firstRowTitle.alignment = TextAnchor.MiddleCenter;
		firstRowTitle.font = parentFont;
		firstRowTitle.fontSize = 29;
		
		
		playersTitle = new GUIStyle();
		playersTitle.normal.textColor = new Color(1f,1f,1f);	
		playersTitle.alignment = TextAnchor.MiddleCenter;
		playersTitle.font = parentFont;
		playersTitle.fontSize = 27;
		playersTitle.wordWrap = true;
		
		playerStyle = new GUIStyle();
		playerStyle.normal.textColor = new Color(7f/255,50f/255,75f/255);	
		playerStyle.alignment = TextAnchor.MiddleCenter;
		playerStyle.font = parentFont;
		playerStyle.fontSize = 27;
		playerStyle.wordWrap = true;
				
		myskin.box.font = parentFont;
	}
	
	/// <summary>
	/// Maps a horizontal position or size from a 480-wide design layout to a 1024-wide one.
	/// Example: CalcWidth(240) = 240 * 1024 / 480 = 512.
	/// </summary>
	private float CalcWidth(float width)
	{
		return width * 1024f / 480f;
	}
		
	/// <summary>
	/// Maps a vertical value from a 320-high design layout to a 768-high one. Example:
	/// CalcHeight(120) = 120 * 768 / 320 = 288.
	/// </summary>
	private float CalcHeight(float height)
	{
		return height * 768f / 320f;
	}
	
	/// <summary>
	/// Chooses the scoreboard heading from the current multiplayer game type. Most localized texts
	/// have their line breaks turned into spaces so they fit on one line. Capture the flag uses a
	/// fixed English text. Any other type falls back to "FirstToDestroy", with line breaks removed
	/// instead of replaced.
	/// </summary>
	private string getRoomTitle()
	{
		if (SmartFoxManager.gameType == GameTypeEnum.BringDownZep)
			return LanguageScript.Instance.getLanguage("BringZepDown").Replace("\n", " ");
		else if (SmartFoxManager.gameType == GameTypeEnum.ProtectZep)
			return LanguageScript.Instance.getLanguage("ProtectZep").Replace("\n", " ");
		else if (SmartFoxManager.gameType == GameTypeEnum.AllvsAll)
			return LanguageScript.Instance.getLanguage("DogfightDesc");
		else if (SmartFoxManager.gameType == GameTypeEnum.BombCarriers)
			return LanguageScript.Instance.getLanguage("BombCarriersDesc").Replace("\n", " ");
		else if (SmartFoxManager.gameType == GameTypeEnum.CaptureCarriers)
			return LanguageScript.Instance.getLanguage("FirstCaptureCarrier").Replace("\n", " ");
		else if (SmartFoxManager.gameType == GameTypeEnum.CaptureFlag)
			return "Capture the flag";
		else
			return LanguageScript.Instance.getLanguage("FirstToDestroy").Replace("\n", string.Empty);
	}
	
	private Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Draws the profile panel for showUser inside the exit screen: name, rank icon and name,
	/// squadron, and the report and moderator buttons. If the connection is gone, it only restores
	/// the exit background and clears showUser, which sends the next pass back to the scoreboard.
	/// </summary>
	public void DrawUserInfo()
	{
		if (SmartFoxManager.IsConnected())
		{
    		MyUser user = showUser; 		
    		string uname = user.name;
			GUILayout.BeginArea(new Rect(CalcWidth(64f),
			                           	 CalcHeight(20f),
			                             CalcWidth(346f),
			                             CalcHeight(280f)
			                             ));			
			// Draws the panel background first so the layout rows below are painted on top of it.
			GUI.Box(new Rect(0,0,CalcWidth(346f),CalcHeight(280f)), string.Empty, boxStyle);
			GUILayout.Space(CalcHeight(10f));
			GUILayout.BeginHorizontal();
			GUILayout.Space(CalcWidth(10f));
			GUILayout.Label("Pilot: ", profileTitle);				
			GUILayout.Label(uname, profileInfo, GUILayout.MaxWidth(CalcWidth(260f)));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(CalcWidth(10f));
			GUILayout.Label("Rank: ", profileTitle);				
			// Rank ids below 10 get a smaller square icon, 16 by 16 design units; higher ranks get
			// 18 by 20.
			if (user.ranking<10)
				GUILayout.Label(Ranks.getRankTexture(user.ranking), profileInfo, GUILayout.Width(CalcWidth(16f)), GUILayout.Height(CalcHeight(16f)));
			else
				GUILayout.Label(Ranks.getRankTexture(user.ranking), profileInfo, GUILayout.Width(CalcWidth(18f)), GUILayout.Height(CalcHeight(20f)));
				
			GUILayout.Label(Ranks.getRankName(user.ranking)+" ("+user.ranking+")", profileInfo, GUILayout.MaxWidth(CalcWidth(260f)));
			GUILayout.EndHorizontal();
			
			// Without a squadron name, a blank gap of the same rough height is left so the buttons
			// below stay at a similar position.
			if (user.clanname != null)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(CalcWidth(10f));
				GUILayout.Label("Squadron: ", profileTitle);				
				GUILayout.Label(user.clanname, profileInfo, GUILayout.MaxWidth(260f));
				GUILayout.EndHorizontal();
			} else
			{
				GUILayout.Space(CalcHeight(30f));
			}
			
			GUILayout.Space(CalcHeight(15f));
			
			// Reason-entry forms. Cancel only leaves the form. Send builds an SFSObject with the
			// command "c", the target user id "u" and the typed "reason", sends it to the room's
			// "mcmd" handler, shows a notification on the player's airplane, and then closes the
			// whole exit screen.
			if (report)
			{
				GUILayout.Label("Reason for report (chat log will be automatically attached):");
				// The text area holds at most 1000 characters.
				reportText = GUILayout.TextArea(reportText,1000,GUILayout.Width(CalcWidth(320f)), GUILayout.Height(CalcHeight(120f)));
				GUILayout.BeginHorizontal();
				// Because of the else-if, the Send button is not laid out in the frame in which
				// Cancel is clicked. The same applies to every button chain below.
				if (GUILayout.Button("Cancel"))
				{
					reportText = string.Empty;
					report = false;					
				} else if (GUILayout.Button("Send Report"))
				{
					SmartFoxManager.Log("Sending report for:"+user.name);
					ISFSObject sfso = new SFSObject();
					sfso.PutUtfString("c", "report");
					sfso.PutInt("u", user.id);
					sfso.PutUtfString("reason", reportText);
					SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));
					((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).DisplayNotification(user.name+" has been reported.");
					reportText = string.Empty;
					// Closing sequence shared by every action that sends a command: clear the
					// profile and form state, drop exit and the component, empty the cached rows,
					// and blank the box background if one is set. Button presses come back half a
					// second later.
					showUser = null;
					report = false;
					menuPressed = false;					
					exit = false;
					this.enabled = false;
					list.Clear();
					if (boxStyle.normal.background != null)
						boxStyle.normal.background = blankBackground;	
					Invoke("AllowButtonPress", 0.5f);
				}
				GUILayout.EndHorizontal();
			} else if (ban)
			{
				GUILayout.Label("Reason for ban (chat log will be automatically attached):");
				reportText = GUILayout.TextArea(reportText,1000,GUILayout.Width(CalcWidth(320f)), GUILayout.Height(CalcHeight(120f)));
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("Cancel"))
				{
					reportText = string.Empty;
					ban = false;					
				} else if (GUILayout.Button("Send Ban"))
				{
					SmartFoxManager.Log("Sending report for:"+user.name);
					ISFSObject sfso = new SFSObject();
					sfso.PutUtfString("c", "ban");
					sfso.PutInt("u", user.id);
					sfso.PutUtfString("reason", reportText);
					SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));
					((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).DisplayNotification(user.name+" has been banned.");
					reportText = string.Empty;
					showUser = null;
					ban = false;
					menuPressed = false;					
					exit = false;
					this.enabled = false;
					list.Clear();
					if (boxStyle.normal.background != null)
						boxStyle.normal.background = blankBackground;
					Invoke("AllowButtonPress", 0.5f);
				}
				GUILayout.EndHorizontal();
			} else if (mute)
			{
				GUILayout.Label("Reason for mute (chat log will be automatically attached):");
				reportText = GUILayout.TextArea(reportText,1000,GUILayout.Width(CalcWidth(320f)), GUILayout.Height(CalcHeight(120f)));
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("Cancel"))
				{
					reportText = string.Empty;
					mute = false;					
				} else if (GUILayout.Button("Send Mute"))
				{
					SmartFoxManager.Log("Sending report for:"+user.name);
					ISFSObject sfso = new SFSObject();
					sfso.PutUtfString("c", "mute");
					sfso.PutInt("u", user.id);
					sfso.PutUtfString("reason", reportText);
					SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));
					((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).DisplayNotification(user.name+" has been muted.");
					reportText = string.Empty;
					showUser = null;
					mute = false;	
					menuPressed = false;					
					exit = false;
					this.enabled = false;
					list.Clear();
					if (boxStyle.normal.background != null)
						boxStyle.normal.background = blankBackground;	
					Invoke("AllowButtonPress", 0.5f);
				}
				GUILayout.EndHorizontal();
			} else
			{
				// Default profile view. Anyone can open the report form. The moderator buttons
				// appear only when the local user's "gm" variable equals 1.
				GUILayout.BeginHorizontal();
				GUILayout.Space(10);
				if (GUILayout.Button("Report"))
				{
					reportText = string.Empty;
					report = true;
				}
				
				// Mute and Ban open a reason form. Unmute, Kick and Pos send their command at
				// once, with no reason field, and then close the screen.
				if (SmartFoxManager.Connection.MySelf.GetVariable("gm").GetIntValue()==1)
				{
					if (GUILayout.Button("Mute"))
					{
						reportText = string.Empty;
						mute = true;
					} else if (GUILayout.Button("Unmute"))
					{
       					SmartFoxManager.Log("Sending unmute for:"+user.name);
						ISFSObject sfso = new SFSObject();
						sfso.PutUtfString("c", "umute");
						sfso.PutInt("u", user.id);
						SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));
						((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).DisplayNotification(user.name+" has been unmuted.");
						reportText = string.Empty;
						showUser = null;
						report = false;
						menuPressed = false;					
						exit = false;
						this.enabled = false;
						list.Clear();
						if (boxStyle.normal.background != null)
							boxStyle.normal.background = blankBackground;	
						Invoke("AllowButtonPress", 0.5f);
					
					} else if (GUILayout.Button("Ban"))
					{
						reportText = string.Empty;
						ban = true;
					} else if (GUILayout.Button("Kick"))
					{
						SmartFoxManager.Log("Sending kick for:"+user.name);
						ISFSObject sfso = new SFSObject();
						sfso.PutUtfString("c", "kick");
						sfso.PutInt("u", user.id);
						SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));
						((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).DisplayNotification(user.name+" has been kicked.");
						reportText = string.Empty;
						showUser = null;
						report = false;
						menuPressed = false;					
						exit = false;
						this.enabled = false;
						list.Clear();
						if (boxStyle.normal.background != null)
							boxStyle.normal.background = blankBackground;	
						Invoke("AllowButtonPress", 0.5f);
					} else if (GUILayout.Button("Pos"))
					{
						SmartFoxManager.Log("Sending Pos for:"+user.name);
						ISFSObject sfso = new SFSObject();
						sfso.PutUtfString("c", "pos");
						sfso.PutInt("u", user.id);
						// Unlike the other immediate commands, Pos shows no notification on the
						// airplane.
						SmartFoxManager.Connection.Send(new ExtensionRequest("mcmd",sfso, SmartFoxManager.room));						
						reportText = string.Empty;
						showUser = null;
						report = false;
						menuPressed = false;					
						exit = false;
						this.enabled = false;
						list.Clear();
						if (boxStyle.normal.background != null)
							boxStyle.normal.background = blankBackground;	
						Invoke("AllowButtonPress", 0.5f);
					}
				} 
				// Ok returns to the scoreboard: it puts back the exit background that the row
				// click had replaced and clears showUser.
				if (GUILayout.Button("Ok"))
				{	
					boxStyle.normal.background = LoadFromCache("missionScreens/exitbg");
					showUser = null;
				}	
				GUILayout.EndHorizontal();
			}
			GUILayout.EndArea();		
		} else
		{
			boxStyle.normal.background = LoadFromCache("missionScreens/exitbg");
			showUser = null;
		}
	}
	
	/// <summary>
	/// Draws the exit screen. In single-player it is a Yes/No "exit to menu" prompt. In a connected
	/// multiplayer game it is the room scoreboard with Resume and Autodestroy buttons. In
	/// multiplayer while disconnected, nothing is drawn.
	/// </summary>
	public void DrawStatsMenu()
	{
		if (!SmartFoxManager.IsMultiplayer)
		{
			// Controller highlight sequence, repeated for every two-button dialog. Left and right
			// move the focus. The skin's normal button background is reset from bakskin and saved
			// in prev. The button with focus is drawn with the active background and a larger bold
			// italic font, and the skin is restored before and after the other button. The skin
			// must be changed before each Button call, because immediate-mode GUI paints with the
			// style current at that moment.
			if (InputManager.canHaveHardwareJoystick)
			{
	           	maxTabIndex = 2;
				if (InputManager.rightPressed())
					tabIndex ++;
				if (InputManager.leftPressed())
					tabIndex --;
				
				myskin.button.normal.background = bakskin.button.normal.background;
				prev = myskin.button.normal.background;				
				if (tabIndex == 1)
				{
					myskin.button.normal.background = myskin.button.active.background;	
					myskin.button.fontSize = 27;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
				} else
				{
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			} 
			
			GUI.Box(new Rect(CalcWidth(120f),
			                 CalcHeight(120f),
			                 CalcWidth(240f),
			                 CalcHeight(100f)
			                 ), LanguageScript.Instance.getLanguage("ExitToMenu"));
			// Yes: unpause, open the main menu, then disconnect from the server.
			if ((tabIndex == 1 && InputManager.selectOnGUIPressed())||
				GUI.Button(new Rect(CalcWidth(250f),
			                      CalcHeight(170f),
			                      CalcWidth(80f),
			                      CalcHeight(40f)
			                      ), LanguageScript.Instance.getLanguage("Yes")))
			{
				this.enabled = false;
				exit = false;
				menuPressed = false;
				SmartFoxManager.Instance.gamePaused = false;
				gameManager.DisplayMainMenu();
				SmartFoxManager.Instance.Disconnect();
			}
			
			if (InputManager.canHaveHardwareJoystick)
			{
				if (tabIndex == 0)
				{
					myskin.button.normal.background = myskin.button.active.background;		
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
					myskin.button.fontSize = 27;
				} else
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			// No can also be triggered by the menu key through menuPressed. The component closes
			// now, but exit stays true for another half second, so DisplayExit calls during that
			// time return early.
			if ((tabIndex == 0 && InputManager.selectOnGUIPressed()) ||
				menuPressed ||
				GUI.Button(new Rect(CalcWidth(150f),
			                      CalcHeight(170f),
			                      CalcWidth(80f),
			                      CalcHeight(40f)
			                      ), LanguageScript.Instance.getLanguage("No")))
			{
				Invoke("disableExitVar",0.5f);
				this.enabled = false;
				menuPressed = false;
				SmartFoxManager.Instance.gamePaused = false;
			}
		
			if (InputManager.canHaveHardwareJoystick)
			{
				myskin.button.normal.background = prev;
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
		} else if (SmartFoxManager.IsConnected())
		{
			// Blocks the SetScreen's buttons while the scoreboard is up. AllowButtonPress gives
			// them back after it closes.
			setScreen.allowButtonPresses = false;
			string title = getRoomTitle();
			string me = SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue();
			
			// Rows are built once per opening. Each MyUser is created with the local team type, so
			// its winner flag marks teammates. Sorting puts the best kills-minus-deaths score
			// first.
			if (list.Count == 0)
			{
				Room room = SmartFoxManager.room;
				List<User> users = room.UserList;
				foreach(User u in users)	        
					list.Add(new MyUser(u,me));
							
				list.Sort();
			}
			
			GUILayout.BeginArea(new Rect(CalcWidth(71f),
			                             CalcHeight(20f),
			                             CalcWidth(333f),
			                             CalcHeight(280f)
			                             ));
			
			GUI.Box(new Rect(0,0,CalcWidth(333f),CalcHeight(280f)), string.Empty, boxStyle);
			GUILayout.Space(CalcHeight(10f));
			
			// Titles longer than 33 characters use the 29-point style instead of the 35-point one,
			// so they fit the panel width.
			if (title.Length>33)
				GUILayout.Label(title, smallerleaderBoardTitle);
			else
				GUILayout.Label(title, leaderBoardTitle);
				
			GUILayout.Space(CalcHeight(20f));
			GUILayout.BeginHorizontal();			
			GUILayout.Label(LanguageScript.Instance.getLanguage("Player"), firstRowTitle, GUILayout.Width(CalcWidth(220f)));
			GUILayout.Label(LanguageScript.Instance.getLanguage("Kills"), firstRowTitle, GUILayout.Width(CalcWidth(52f)));
			GUILayout.Label(LanguageScript.Instance.getLanguage("Fallen"), firstRowTitle, GUILayout.Width(CalcWidth(55f)));			
			GUILayout.EndHorizontal();
			GUILayout.Space(CalcHeight(8f));
			
			GUIStyle style;
			int position = 1;
			
			scrollPosition = GUILayout.BeginScrollView (scrollPosition, false, false, GUILayout.Width(CalcWidth(329f)), GUILayout.Height(CalcHeight(155))); 
			
			foreach (MyUser entry in list)
			{
				GUILayout.BeginHorizontal();
				// Highlights the row in the dark blue playerStyle when it is on the local player's
				// team. In all-versus-all games only the local player's own row is highlighted.
				// All other rows use the white style.
				if (me == entry.type && (!SmartFoxManager.allVsAll || (entry.id==SmartFoxManager.Connection.MySelf.Id)))
				{
					style = playerStyle;
				}	else
				{
					style = playersTitle;
				}
				
				GUILayout.Space(7);
				if (entry.ranking < 10)
					GUILayout.Label(Ranks.getRankTexture(entry.ranking), style, GUILayout.Width(CalcWidth(12f)), GUILayout.Height(CalcHeight(12f)));
				else
					GUILayout.Label(Ranks.getRankTexture(entry.ranking), style, GUILayout.Width(CalcWidth(14f)), GUILayout.Height(CalcHeight(16f)));
					
				string text = Ranks.getRankName(entry.ranking)+" "+entry.name;
				// Each player name is a button. Clicking it switches the panel to the admin
				// background and opens that player's profile on the next GUI pass.
				if (GUILayout.Button(text, style, GUILayout.Width(CalcWidth(190f))))
				{
					boxStyle.normal.background =  LoadFromCache("adminbg");
					showUser = entry;
				}
				
				GUILayout.Label(entry.kills, style, GUILayout.Width(CalcWidth(50f)));	
				GUILayout.Label(entry.deads, style, GUILayout.Width(CalcWidth(50f)));
				GUILayout.EndHorizontal();
				position++;
			}
			GUILayout.EndScrollView();
			if (InputManager.canHaveHardwareJoystick)
			{
	           	maxTabIndex = 2;
				if (InputManager.rightPressed())
					tabIndex ++;
				if (InputManager.leftPressed())
					tabIndex --;
				
				myskin.button.normal.background = bakskin.button.normal.background;
				prev = myskin.button.normal.background;				
				if (tabIndex == 1)
				{
					myskin.button.normal.background = myskin.button.active.background;	
					myskin.button.fontSize = 27;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
				} else
				{
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			// Resume: closes the component, empties the row cache and blanks the background. It
			// also delays both the clearing of exit and the return of button presses by half a
			// second.
			if ((tabIndex == 1 && InputManager.selectOnGUIPressed())||
				menuPressed || GUI.Button(new Rect(CalcWidth(190f),
			                      CalcHeight(240f),
			                      CalcWidth(80f),
			                      CalcHeight(30f)
			                      ), LanguageScript.Instance.getLanguage("Resume")))
			{
				menuPressed = false;
				Invoke("disableExitVar",0.5f);
				this.enabled = false;
				list.Clear();
				if (boxStyle.normal.background != null)
					boxStyle.normal.background = blankBackground;	
				Invoke("AllowButtonPress", 0.5f);
			}
			
			if (InputManager.canHaveHardwareJoystick)
			{
				if (tabIndex == 0)
				{
					myskin.button.normal.background = myskin.button.active.background;		
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
					myskin.button.fontSize = 27;
				} else
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			// Autodestroy leaves the component enabled and sets the autodestroy flag instead, so
			// the next OnGUI pass draws the self-destruct confirmation in place of the scoreboard.
			if ((tabIndex == 0 && InputManager.selectOnGUIPressed())||
				GUI.Button(new Rect(CalcWidth(70f),
			                      CalcHeight(240f),
			                      CalcWidth(80f),
			                      CalcHeight(30f)
			                      ), LanguageScript.Instance.getLanguage("Autodestroy")))
			{
				menuPressed = false;
				autodestroy = true;
				exit = false;
				list.Clear();
				if (boxStyle.normal.background != null)
					boxStyle.normal.background = blankBackground;	
				Invoke("AllowButtonPress", 0.5f);
				
			}
			
			if (InputManager.canHaveHardwareJoystick)
			{
				myskin.button.normal.background = prev;
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Draws the end-of-match leaderboard with Play Again and Quit buttons. winner is a team type
	/// string. It is passed to each MyUser so the row's winner flag is set for players of that
	/// team. Highlighting still follows the local player's own type.
	/// </summary>
	public void DrawLeaderBoard(string title, string winner)
	{
		setScreen.allowButtonPresses = false;
		string me = SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue();
		
		// As in the stats menu, rows are built only when the cache is empty and stay cached until
		// a button closes the board.
		if (list.Count == 0)
		{
			Room room = SmartFoxManager.room;
			List<User> users = room.UserList;
			
			foreach(User u in users)	        
				list.Add(new MyUser(u,winner));
			list.Sort();
		}
		
		GUILayout.BeginArea(new Rect(CalcWidth(84f),
		                             CalcHeight(20f),
		                             CalcWidth(306f),
		                             CalcHeight(280f)));
		
		GUI.Box(new Rect(0,0,CalcWidth(306f),CalcHeight(280f)), string.Empty, boxStyle);
		GUILayout.Space(CalcHeight(10f));
		
		if (title.Length>33)
			GUILayout.Label(title, smallerleaderBoardTitle);
		else
			GUILayout.Label(title, leaderBoardTitle);
		
		GUILayout.Space(CalcHeight(17f));
		GUILayout.BeginHorizontal();
		
		GUILayout.Label(LanguageScript.Instance.getLanguage("Player"), firstRowTitle, GUILayout.Width(CalcWidth(200f)));
		GUILayout.Label(LanguageScript.Instance.getLanguage("Kills"), firstRowTitle, GUILayout.Width(CalcWidth(52f)));
		GUILayout.Label(LanguageScript.Instance.getLanguage("Fallen"), firstRowTitle, GUILayout.Width(CalcWidth(55f)));
		GUILayout.EndHorizontal();
		GUILayout.Space(CalcHeight(8f));
		
		GUIStyle style;
		int position = 1;
		
		// Uses a fixed-rect scroll view inside the layout area. Its content rect is one design
		// unit shorter than the view, so no scroll bars appear.
		scrollPosition = GUI.BeginScrollView(new Rect(0, CalcHeight(0f), CalcWidth(307f), CalcHeight(302f)), scrollPosition, new Rect(0, 0, CalcWidth(306f), CalcHeight(301f)), false, false);
		
		foreach (MyUser entry in list)
		{
			GUILayout.BeginHorizontal();
			if (me == entry.type && (!SmartFoxManager.allVsAll || (entry.id==SmartFoxManager.Connection.MySelf.Id)))
			{
				style = playerStyle;
			} else
			{
				style = playersTitle;
			}
			
			GUILayout.Space(CalcWidth(7f));
			if (entry.ranking < 10)
				GUILayout.Label(Ranks.getRankTexture(entry.ranking), style, GUILayout.Width(CalcWidth(12f)), GUILayout.Height(CalcHeight(12f)));
			else
				GUILayout.Label(Ranks.getRankTexture(entry.ranking), style, GUILayout.Width(CalcWidth(14f)), GUILayout.Height(CalcHeight(16f)));
			
			string text = Ranks.getRankName(entry.ranking)+" "+entry.name;
			if (text.Length>27)
				GUILayout.Label(text, style, GUILayout.Width(CalcWidth(190f)));
			else
				GUILayout.Label(text, style, GUILayout.Width(CalcWidth(190f)));
			
			GUILayout.Label(entry.kills, style, GUILayout.Width(CalcWidth(50f)));	
			GUILayout.Label(entry.deads, style, GUILayout.Width(CalcWidth(50f)));
			GUILayout.EndHorizontal();
			position++;
		}
		GUI.EndScrollView();
		
		if (InputManager.canHaveHardwareJoystick)
		{
           	maxTabIndex = 2;
			if (InputManager.rightPressed())
				tabIndex ++;
			if (InputManager.leftPressed())
				tabIndex --;
			
			myskin.button.normal.background = bakskin.button.normal.background;
			prev = myskin.button.normal.background;				
			if (tabIndex == 1)
			{
				myskin.button.normal.background = myskin.button.active.background;	
				myskin.button.fontSize = 27;
				myskin.button.fontStyle = FontStyle.BoldAndItalic;
			} else
			{
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
		}
		// Play Again: blank the background, give buttons back at once rather than after a delay,
		// close the board and start a multiplayer replay through the mission manager.
		if ((tabIndex == 1 && InputManager.selectOnGUIPressed())||
			GUI.Button(new Rect(CalcWidth(170f),
		                      CalcHeight(240f),
		                      CalcWidth(80f),
		                      CalcHeight(30f)
		                      ), LanguageScript.Instance.getLanguage("Play Again")))
		{
			if (boxStyle.normal.background != null)
				boxStyle.normal.background = new Texture2D(1,1);	
			setScreen.allowButtonPresses = true;
			this.enabled = false;
			list.Clear();
     		missionManager.mmanager.MultiplayerReplay();                			
		}
		
		if (InputManager.canHaveHardwareJoystick)
		{
			if (tabIndex == 0)
			{
				myskin.button.normal.background = myskin.button.active.background;		
				myskin.button.fontStyle = FontStyle.BoldAndItalic;
				myskin.button.fontSize = 27;
			} else
			{
				myskin.button.normal.background = prev;
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
		}
		// Quit, also reached with the back key: return to the main menu and disconnect.
		if ((tabIndex == 0 && InputManager.selectOnGUIPressed())||
			InputManager.IsOnGUIBackPressed() ||
			GUI.Button(new Rect(CalcWidth(50f),
		                      CalcHeight(240f),
		                      CalcWidth(80f),
		                      CalcHeight(30f)
		                      ), LanguageScript.Instance.getLanguage("Quit")))
		{
			this.enabled = false;
			list.Clear();
			setScreen.allowButtonPresses = true;
			gameManager.DisplayMainMenu();
			SmartFoxManager.Instance.Disconnect();
		}		

		if (InputManager.canHaveHardwareJoystick)
		{
			myskin.button.normal.background = prev;
			myskin.button.fontSize = 25;
			myskin.button.fontStyle = FontStyle.Normal;
		}
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Target of the delayed Invoke calls. It re-enables the SetScreen's button input after a
	/// dialog has closed.
	/// </summary>
	public void AllowButtonPress()
	{
		setScreen.allowButtonPresses = true;
	}
	
	/// <summary>
	/// Runs on every GUI pass while the component is enabled. It draws the dialog of the first mode
	/// flag set, in this order: admin, network, autodestroy, exit, multiplayerGameover,
	/// multiplayerWin, continueOrElse, message. It wraps the drawing in SmartFoxManager
	/// BeginGUI/EndGUI and restores the skin and font afterwards.
	/// </summary>
	public void OnGUI()
	{
		// The menu key is read before any drawing so DrawStatsMenu sees it in the same pass.
		if (exit && listenQuit && InputManager.isOnGUIMenuPressed())
			menuPressed = true;
		
		SmartFoxManager.Instance.BeginGUI();
		
		Font savedFont = myskin.font;
		GUI.skin = myskin;
			
		// Admin message uses the default skin. Ok clears the admin flag, but it disables the
		// component only if exit, network, multiplayerGameover, message and multiplayerWin are all
		// clear, so a dialog that was underneath shows again.
		if (admin)
		{			
			GUI.skin = null;
               GUI.Box(new Rect(CalcWidth(120f),
			                       CalcHeight(120f),
			                       CalcWidth(240f),
			                       CalcHeight(100f)
			                       ), displayText);
			       if (InputManager.selectOnGUIPressed()||
				   GUI.Button(new Rect(CalcWidth(200f),
			                          CalcHeight(170f),
			                          CalcWidth(80f),
			                          CalcHeight(40f)
			                          ), LanguageScript.Instance.getLanguage("Ok")))
			                           {
				if (!exit && !network && !multiplayerGameover && !message && !multiplayerWin)
				this.enabled = false;
				admin = false;
			}	
		} else if (network)
		{
			       GUI.Box(new Rect(CalcWidth(120f),
			                       CalcHeight(120f),
			                       CalcWidth(240f),
			                       CalcHeight(100f)
			                       ), " Connection lost");
			// The "Connection lost" box is drawn with the custom skin; only the Ok button below
			// uses the default skin.
			GUI.skin = null;
			if (InputManager.selectOnGUIPressed()||
				GUI.Button(new Rect(CalcWidth(200f),
			                      CalcHeight(170f),
			                      CalcWidth(80f),
			                      CalcHeight(40f)
			                      ), LanguageScript.Instance.getLanguage("Ok")))
			{
				this.enabled = false;
				gameManager.DisplayMainMenu();
			}	
		} else if (autodestroy)
		{
			if (InputManager.canHaveHardwareJoystick)
			{
	           	maxTabIndex = 2;
				if (InputManager.rightPressed())
					tabIndex ++;
				if (InputManager.leftPressed())
					tabIndex --;
				
				myskin.button.normal.background = bakskin.button.normal.background;
				prev = myskin.button.normal.background;				
				if (tabIndex == 1)
				{
					myskin.button.normal.background = myskin.button.active.background;	
					myskin.button.fontSize = 27;
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
				} else
				{
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			setScreen.allowButtonPresses = false;
			GUI.Box(new Rect(CalcWidth(120f),
			                 CalcHeight(120f),
			                 CalcWidth(240f),
			                 CalcHeight(100f)
			                 ), string.Empty);
			if ((tabIndex == 1 && InputManager.selectOnGUIPressed())||
				GUI.Button(new Rect(CalcWidth(250f),
			                      CalcHeight(170f),
			                      CalcWidth(80f),
			                      CalcHeight(40f)
			                      ), LanguageScript.Instance.getLanguage("Autodestroy")))
			{
				autodestroy = false;
				this.enabled = false;
				Invoke("AllowButtonPress", 0.5f);
				((MovingAirplane) GameObject.Find ("airplane").GetComponent(typeof(MovingAirplane))).ForceCrash();		
			}	
		
			if (InputManager.canHaveHardwareJoystick)
			{
				if (tabIndex == 0)
				{
					myskin.button.normal.background = myskin.button.active.background;		
					myskin.button.fontStyle = FontStyle.BoldAndItalic;
					myskin.button.fontSize = 27;
				} else
				{
					myskin.button.normal.background = prev;
					myskin.button.fontSize = 25;
					myskin.button.fontStyle = FontStyle.Normal;
				}
			}
			if ((tabIndex == 0 && InputManager.selectOnGUIPressed())||
				InputManager.IsOnGUIBackPressed() ||
				GUI.Button(new Rect(CalcWidth(150f),
						 CalcHeight(170f),
			                      CalcWidth(80f),
			                      CalcHeight(40f)
			                      ), LanguageScript.Instance.getLanguage("Quit")))
			{
				this.enabled = false;
				autodestroy = false;
				setScreen.allowButtonPresses = true;
				gameManager.DisplayMainMenu();
				SmartFoxManager.Instance.Disconnect();				
			}	

			if (InputManager.canHaveHardwareJoystick)
			{
			    myskin.button.normal.background = prev;		
				myskin.button.fontSize = 25;
				myskin.button.fontStyle = FontStyle.Normal;
			}
		} else if (exit)
		{
			if (showUser == null)
				DrawStatsMenu();
			else
				DrawUserInfo();
		} else if (multiplayerGameover)
		{
			// Loser's board: the winning team is taken as the opposite of the local type, "b" when
			// the local type is "a", and "a" for any other type.
			if (SmartFoxManager.IsConnected())
				DrawLeaderBoard(LanguageScript.Instance.getLanguage("YouLose"), SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue().Equals("a")?"b":"a");
		} else if (multiplayerWin)
		{
			if (SmartFoxManager.IsConnected())
				DrawLeaderBoard(LanguageScript.Instance.getLanguage("YouWin"), SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue());
		} else if (continueOrElse)
		{
			// Once a nonzero timeout has run out, the crash dialog turns into a plain message with
			// the "YouAreDown" text. From then on the message branch shows only Retry.
			if (timeout!=0 && Time.time > displayJump)
			{
				continueOrElse = false;
				message = true;
				displayText = LanguageScript.Instance.getLanguage("YouAreDown");
			} else
			{
			setScreen.allowButtonPresses = false;
			GUI.Box(new Rect(CalcWidth(120f),
			                     	CalcHeight(120f),
			                     	CalcWidth(240f),
			                     	CalcHeight(100f)
			                     	), displayText);
			
				if (Time.time>displayButtons)
				{
					if (InputManager.canHaveHardwareJoystick)
					{
	           			maxTabIndex = 2;
						if (InputManager.rightPressed())
							tabIndex ++;
						if (InputManager.leftPressed())
							tabIndex --;
				
						myskin.button.normal.background = bakskin.button.normal.background;
						prev = myskin.button.normal.background;				
						if (tabIndex == 1)
						{
							myskin.button.normal.background = myskin.button.active.background;	
							myskin.button.fontSize = 27;
							myskin.button.fontStyle = FontStyle.BoldAndItalic;
						} else
						{
							myskin.button.fontSize = 25;
							myskin.button.fontStyle = FontStyle.Normal;
						}
					}
					// The right button shows a countdown of whole seconds left. Example: with
					// timeout 10 set at t = 100, displayJump is 110, and at t = 103.4 the label
					// ends in "(6)", because 6.6 is truncated.
					if ((tabIndex == 1 && InputManager.selectOnGUIPressed())||
						GUI.Button(new Rect(CalcWidth(250f),
					                      CalcHeight(170f),
					                      CalcWidth(80f),
					                      CalcHeight(40f)
					                      ), msg2+ (timeout!=0?" ("+(int)(displayJump-Time.time)+")":string.Empty)))
					{
						Invoke("AllowButtonPress", 0.5f);
					
						// The action is chosen by comparing the label to localized texts. Jump
						// needs the parachuter to be enabled; otherwise a red warning is shown and
						// the dialog stays open. Tank and Walk always start their mode. Any other
						// label does nothing.
						if (msg2== LanguageScript.Instance.getLanguage("Jump"))
						{
							if (SmartFoxManager.isParachuterEnabled())
							{
								this.enabled = false;
								setScreen.InitParachuter();
							} else
							{
								missionManager.warnings.setText(LanguageScript.Instance.getLanguage("NeedParachute"),Color.red, 2);
							}						
						} else if (msg2== LanguageScript.Instance.getLanguage("Tank"))
						{
							this.enabled = false;
							setScreen.InitTank();
						} else if (msg2== LanguageScript.Instance.getLanguage("Walk"))
						{
							this.enabled = false;
							setScreen.InitFPS();
						}
					}					
					
					if (InputManager.canHaveHardwareJoystick)
					{
						if (tabIndex == 0)
						{
							myskin.button.normal.background = myskin.button.active.background;		
							myskin.button.fontStyle = FontStyle.BoldAndItalic;
							myskin.button.fontSize = 27;
						} else
						{
							myskin.button.normal.background = prev;
							myskin.button.fontSize = 25;
							myskin.button.fontStyle = FontStyle.Normal;
						}
					}
					// The left button, or the back key, always closes the dialog. It retries the
					// mission only when its label is the localized Retry or Airplane text.
					if ((tabIndex == 0 && InputManager.selectOnGUIPressed())||
						InputManager.IsOnGUIBackPressed() ||
						GUI.Button(new Rect(CalcWidth(150f),
					                      CalcHeight(170f),
					                      CalcWidth(80f),
					                      CalcHeight(40f)
					                      ), msg1))
					{
						this.enabled = false;
						Invoke("AllowButtonPress", 0.5f);
						
						if (msg1==LanguageScript.Instance.getLanguage("Retry") || msg1==LanguageScript.Instance.getLanguage("Airplane"))
						{
							missionManager.mmanager.Retry();
						}
					}
					if (InputManager.canHaveHardwareJoystick)
					{
						myskin.button.normal.background = prev;
						myskin.button.fontSize = 25;
						myskin.button.fontStyle = FontStyle.Normal;
					}
				}
			}
		} else if (message)
		{
			GUI.Box(new Rect(CalcWidth(120f),
			                     	CalcHeight(120f),
			                     	CalcWidth(240f),
			                     	CalcHeight(100f)
			                     	), displayText);
			setScreen.allowButtonPresses = false;
			
			// The Retry button and its keys work only after the delay set by Display or GameOver,
			// which is two seconds.
			if (Time.time>displayButtons)
			{
				if (InputManager.selectOnGUIPressed() ||
					InputManager.IsOnGUIBackPressed() ||
					GUI.Button(new Rect(CalcWidth(200f),
					                  CalcHeight(170f),
					                  CalcWidth(80f),
					                  CalcHeight(40f)
					                  ), LanguageScript.Instance.getLanguage("Retry")))
				{
					Invoke("AllowButtonPress", 0.5f);
					this.enabled = false;
					missionManager.mmanager.Retry();
				}
			}
		}
		
		// Resets the global skin and the font changed during drawing, so other GUI scripts drawing
		// later in the frame are unaffected.
		GUI.skin = null;
		myskin.font = savedFont;
		
		SmartFoxManager.Instance.EndGUI();
	}
		
	/// <summary>
	/// Shows a server or admin text with an Ok button. It is set above every other mode, so it
	/// shows over whatever dialog is open.
	/// </summary>
	public void DisplayAdminMessage(string text)
	{
		displayText = text;
		admin = true;
		this.enabled = true;
	}	
	
	/// <summary>
	/// Opens the exit screen unless it is already open. In multiplayer it sets the exit background
	/// and enables the menu key half a second later. In single-player it pauses the game and
	/// listens for the menu key at once. It also clears every other mode except autodestroy.
	/// </summary>
	public void DisplayExit()
	{
		if (exit)
			return ;
		
		continueOrElse = false;
		if (SmartFoxManager.IsMultiplayer)
		{
			boxStyle.normal.background = LoadFromCache("missionScreens/exitbg");
			listenQuit = false;
			Invoke("activateListen", 0.5f);
		}
else
	{
		listenQuit = true;
		SmartFoxManager.Instance.gamePaused = true;
	}
		menuPressed = false;
		exit = true;
		network = false;
		admin = false;
		multiplayerGameover = false;
		message= false;
		multiplayerWin = false;
		
		this.enabled = true;
	}
	
	/// <summary>
	/// Invoked half a second after the exit screen closes with No or Resume, finally allowing
	/// DisplayExit to open it again.
	/// </summary>
	public void disableExitVar()
	{
		exit = false;
	}
	
	/// <summary>
	/// Each time a dialog opens, focus starts on the right-hand button: maxTabIndex - 1, which is 1
	/// with two buttons.
	/// </summary>
	public void OnEnable()
	{
		tabIndex = maxTabIndex -1;
	}
	
	/// <summary>
	/// Drops a pending activateListen when the component closes within half a second of opening, so
	/// listenQuit is not turned on while it is disabled.
	/// </summary>
	public void OnDisable()
	{
		CancelInvoke("activateListen");
	}


	public void activateListen()
	{
		listenQuit = true;
	}
		
	public void DisplayNetwork()
	{
		continueOrElse = false;
		exit = false;
		network = true;
		admin = false;
		multiplayerGameover = false;
		message= false;
		multiplayerWin = false;
		
		this.enabled = true;
	}
	
	/// <summary>
	/// Shows text with a Retry button after a two-second delay; the same steps as Display.
	/// </summary>
	public void GameOver(string text)
	{
		continueOrElse = false;
		displayButtons = Time.time+2;
		displayText = text;
		exit = false;
		admin = false;
		network = false;
		multiplayerGameover = false;
		message= true;
		multiplayerWin = false;
		
		this.enabled = true;
	}
	
	public void Display(string text)
	{
		continueOrElse = false;
		displayButtons = Time.time+2;
		displayText = text;
		exit = false;
		admin = false;
		network = false;
		multiplayerGameover = false;
		message= true;
		multiplayerWin = false;
		
		this.enabled = true;
	}
	
	/// <summary>
	/// Opens the post-crash choice dialog. leftbutton and rightbutton become the button labels,
	/// whose texts decide the actions in OnGUI. Buttons appear after one second. A timeout of 0
	/// disables the countdown; any other value schedules the switch to the "YouAreDown" message
	/// after that many seconds.
	/// </summary>
	public void MultiplayerAirplaneFire(string text, string leftbutton, string rightbutton, float timeout)
	{
		continueOrElse = true;
		this.timeout = timeout;
		msg1 = leftbutton;
		msg2 = rightbutton;
		displayButtons = Time.time+1;
		displayJump = Time.time+timeout;
		displayText = text;
		exit = false;
		admin = false;
		network = false;
		message= false;
		
		this.enabled = true;
	}
	
	/// <summary>
	/// Switches to the loser's leaderboard with the exit background. In OnGUI, the winning team
	/// passed to DrawLeaderBoard is derived from the local player's type.
	/// </summary>
	public void MultiplayerGameOver()
	{
		SmartFoxManager.Log("game over");
		continueOrElse = false;		
		displayButtons = Time.time+10;
		displayText = LanguageScript.Instance.getLanguage("YouLose");
		exit = false;
		admin = false;
		network = false;
		boxStyle.normal.background = LoadFromCache("missionScreens/exitbg");
		multiplayerGameover = true;
		message= false;
		multiplayerWin = false;
		
		this.enabled = true;
	}
	
	/// <summary>
	/// Switches to the winner's leaderboard with the exit background. The local player's own type
	/// is passed as the winning team.
	/// </summary>
	public void MultiplayerWin()
	{
		SmartFoxManager.Log("you win");
		continueOrElse = false;
		displayButtons = Time.time+10;
		displayText = LanguageScript.Instance.getLanguage("YouWin");
		exit = false;
		admin = false;
		network = false;
		multiplayerGameover = false;
		message= false;
		boxStyle.normal.background = LoadFromCache("missionScreens/exitbg");
		multiplayerWin = true;
		
		this.enabled = true;
	}

	/// <summary>
	/// Fetches a texture through the GameManager cache by resource path and casts it to Texture2D.
	/// </summary>
	private Texture2D LoadFromCache(string resource)
	{
		return (Texture2D) GameManager.Instance().LoadFromCache(resource);
	}
	
	/// <summary>
	/// Snapshot of one room user's scoreboard data, read from the SmartFox user variables when the
	/// row cache is built. It is ordered so that a sorted list runs from best to worst
	/// kills-minus-deaths score.
	/// </summary>
	public class MyUser : System.IComparable 
	{ 
		public string name;
		public string clanname;
		public int id;
		public bool gm = false;
		public bool admin = false;
		public bool winner = false;
		public string kills;
		public int nkills;
		public string deads;
		public int ndeads;
		public int ranking;
		public string type;
		
		/// <summary>
		/// winner is a team type; the winner field is true when this user's "type" variable equals
		/// it. The kill and death counts are read as text for display and parsed to integers for
		/// sorting. int.Parse throws a FormatException if a variable's text is not a plain integer.
		/// </summary>
		public MyUser(User u, string winner)
		{
			type = u.GetVariable("type").GetStringValue();			
			gm = u.GetVariable("gm").GetIntValue() == 1;
			admin = u.GetVariable("admin").GetIntValue()==1;
			clanname = SmartFoxManager.Instance.getClanName(u);
			this.winner = type.Equals(winner);
			id = u.Id;
			name = u.Name;
			// Outside the "jp" language setting, each character above code point 255 in the name
			// becomes "#". A name of three Cyrillic letters, for example, is shown as "###".
			if (LanguageScript.Instance.defaultLanguage!="jp")
			{
				name = Regex.Replace(name, @"[^\u0000-\u00FF]", "#");
			}
			kills = string.Empty+u.GetVariable("kills").Value;
			nkills = int.Parse(kills);
			deads = string.Empty+u.GetVariable("deads").Value;
			ndeads = int.Parse(deads);		
			ranking = u.GetVariable("rankid").GetIntValue();
		}
		
		/// <summary>
		/// Sorts in descending order of kills minus deaths. Example: a user with 5 kills and 2
		/// deaths (score 3) compared with one with 4 kills and 0 deaths (score 4) returns 1, so it
		/// is placed after. Equal scores return 0. An argument that is not a MyUser throws an
		/// InvalidCastException.
		/// </summary>
		public int CompareTo(object obj)
		{
			ExitMenu.MyUser o2 = (ExitMenu.MyUser) obj;	
			
			int o1score = nkills - ndeads;
			int o2score = o2.nkills - o2.ndeads;
			
			if (o1score < o2score) return 1;
    		if (o1score == o2score) return 0;
			return -1;
		}
	}
}
