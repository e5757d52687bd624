/*
 * Runs a profile and chat menu screen. On enable it resets chat state, fills the pilot-stat labels
 * from values cached on SmartFoxManager and then refreshes them from the server. After a
 * one-second delay it fetches chat start ids, and from then on getMessages polls every ten
 * seconds, adding world and squadron lines to two scroll lists and keeping "name>message" history
 * for reports. Text committed in either chat field goes through sendMessage, which posts the
 * message and then runs one extra poll. Tapping a chat line reveals info and report buttons. OnGUI
 * draws the report form and moves a keyboard or joystick selection over myButtons; gettingMessage
 * keeps to one poll at a time and ignoringClicks blocks input while a report is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ProfileEnter : MonoBehaviour
{
	/// <summary>
	/// Filled from item 11 of the start-chat reply in getStartID.
	/// </summary>
	static int waitSeconds = 0;
	/// <summary>
	/// These endpoint strings are built once, from SmartFoxManager.parentUrl as it stands when the
	/// class's statics are initialized.
	/// </summary>
	static string getStartChatURL = SmartFoxManager.parentUrl + "/management/chat/getStartChat.php";
	static string sendURL = SmartFoxManager.parentUrl + "/management/chat/sendMessage.php";
	static string sendReportURL = SmartFoxManager.parentUrl + "/management/chat/sendReport.php";
	static string getURL = SmartFoxManager.parentUrl + "/management/chat/getChat.php";
	
	/// <summary>
	/// originalColor marks a chat tab as read; changedColor marks a tab that got new lines while
	/// the other tab was shown.
	/// </summary>
	public Color originalColor;
	public Color changedColor;
	public GameObject shareBt;
	public UIButton sendBt;
	public UIButton sendClanBt;
	
	public UIButton btChat;
	public UIButton btSquadronChat;
	
	public ProfileSearch profileSearch;
	
	int tabIndexValue;
	/// <summary>
	/// Both accessors wrap through mod, so the index stays in range even if myButtons shrinks after
	/// it was set: with 5 buttons, setting -1 yields 4. With an empty myButtons the modulo divides
	/// by zero and throws.
	/// </summary>
	int tabIndex
	{
		set
		{
			tabIndexValue = mod(value, myButtons.Count);
		}
		get
		{
			return mod(tabIndexValue, myButtons.Count);
		}
	}
	
	/// <summary>
	/// C# % keeps the sign of the dividend, so -1 % 5 is -1; adding m turns it into 4.
	/// </summary>
	int mod(int x, int m) 
	{
		int a = x % m;
		return a < 0 ? a + m : a;
	}
	
	public AutoSpriteControlBase insertionButton;
	public AutoSpriteControlBase[] buttons;
	public AutoSpriteControlBase[] pilotButtons;
	public AutoSpriteControlBase[] editButtons;
	
	/// <summary>
	/// Ordered navigation list for the joystick. It is rebuilt from buttons in OnEnable, and the
	/// pilot or edit button group is spliced in before insertionButton.
	/// </summary>
	public List<AutoSpriteControlBase> myButtons;

	public GameObject editPanel;
	public GameObject pilotPanel;
	public UITextField pilotName;
	public SpriteText lbEmail;
	
	public SpriteText lbName;
	public SpriteText lbRankName;
	public SpriteText lbSquadronName;
	public SpriteText lbSavings;
	public SpriteText lbRanking2;
	public SpriteText lbSquadronRanking2;
	public SpriteText lbKills2;
	public SpriteText lbHangars2;
	public SpriteText lbDeaths2;
	public SpriteText lbWon2;

	public MainMenu menu;
	public UIPanelManager panel;
	public UIScrollList scrollList;
	public UIScrollList clanScrollList;
	public GameObject globalTab;
	public GameObject squadronTab;
	
	public GameObject chatItem;
	
	/// <summary>
	/// Ids of the last squadron chat line and squadron status line seen, sent back as cursors; "0"
	/// before the start reply arrives.
	/// </summary>
	string clanChatUpTo = "0";
	string clanStatusUpTo = "0";
	
	public UIButton titleSquadronBt;
	public GUISkin myskin;
	
	/// <summary>
	/// Each entry is "username&gt;message", in arrival order; the list of the visible tab is
	/// attached to reports.
	/// </summary>
	List<string> chatLines;
	List<string> clanChatLines;
	Font cinemaFont;
	
	public UITextField formMessage;
	public UITextField formClanMessage;
	/// <summary>
	/// Stays null until getStartID succeeds, and getMessages does nothing while it is null.
	/// </summary>
	string upTo;
	string statusUpTo;
	bool globalChat = true;
	
	Texture2D videoTexture;
	
	UITextField focusField;
	
	/// <summary>
	/// Order matters here: myButtons must exist before the button groups are spliced in, and
	/// tabIndex is set only after the list is final.
	/// </summary>
	void OnEnable()
	{
		statusUpTo = clanStatusUpTo = "0";
		
		lbName.Text = SmartFoxManager.Instance.gamePlayer;
		gettingMessage = false;
		ignoringClicks = false;
		chatLines = new List<string>();
		clanChatLines = new List<string>();
		
		// Copying into a new list lets later removes and inserts change the list without touching
		// the buttons array.
		myButtons = new List<AutoSpriteControlBase>(buttons);
		formMessage.Text = LanguageScript.Instance.getLanguage("PushToChat");
		formMessage.resetUponLoading = true;
		// The same delegates are removed in OnDisable, so each enable registers them afresh.
		formMessage.SetCommitDelegate( MyCommitDelegate );
		formMessage.AddFocusDelegate( MyFocusDelegate );
		
		formClanMessage.Text = LanguageScript.Instance.getLanguage("PushToChat");
		formClanMessage.resetUponLoading = true;
		formClanMessage.SetCommitDelegate( MyCommitDelegate );
		formClanMessage.AddFocusDelegate( MyFocusDelegate );
		
		btChat.Color = originalColor;
		btChat.spriteText.Color = originalColor;
		btSquadronChat.Color = originalColor;
		btSquadronChat.spriteText.Color = originalColor;
		
		SelectWorldChat();
		
		// Data "0" marks these as local notices, unlike polled lines, whose Data is their
		// ChatItem.
		IUIListObject newObj = scrollList.CreateItem(chatItem, 0, true);
		
		newObj.Data =  "0";
		ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
		chatLine.msg.Text = LanguageScript.Instance.getLanguage("WelcomeChat");
		
		newObj = scrollList.CreateItem(chatItem, 0, true);
		
		newObj.Data =  "0";
		chatLine = newObj.gameObject.GetComponent<ChatItem>();
		chatLine.msg.Text = LanguageScript.Instance.getLanguage("PickZone");
		
		newObj = scrollList.CreateItem(chatItem, 0, true);
		newObj.Data =  "0";
		chatLine = newObj.gameObject.GetComponent<ChatItem>();
		chatLine.msg.Text = LanguageScript.Instance.getLanguage("ChatReminder");
		
		// Starts in pilot mode: edit buttons out of the navigation list, pilot buttons in before
		// insertionButton.
		RemoveButtons(editButtons);
		editPanel.SetActive(false);
		
		AddButtonsAt(insertionButton, pilotButtons);
		pilotPanel.SetActive(true);
		
		LoadServers();
		// CancelInvoke in OnDisable drops this call if the screen is left within the second.
		Invoke("LoadingChat", 1f);
		
		tabIndex = 0;
		SelectButton();
		
		if(SmartFoxManager.isTV)
		{
			formMessage.customKeyboard = true;
			formClanMessage.customKeyboard = true;
		}
		
		showShareBt();
	}
	
	void showShareBt()
	{
		shareBt.SetActive(false);
	}
	
	/// <summary>
	/// List.Remove drops the first matching entry and ignores buttons not in the list.
	/// </summary>
	void RemoveButtons(AutoSpriteControlBase[] buttons)
	{
		foreach (AutoSpriteControlBase button in buttons)
		{
			myButtons.Remove(button);
		}
	}
	
	/// <summary>
	/// Removing first keeps the group from appearing twice. If insertionButton is not in the list,
	/// IndexOf gives -1 and InsertRange throws ArgumentOutOfRangeException.
	/// </summary>
	void AddButtonsAt(AutoSpriteControlBase insertionButton, AutoSpriteControlBase[] buttons)
	{
		RemoveButtons(buttons);
		myButtons.InsertRange(myButtons.IndexOf(insertionButton), buttons);
	}
	
	/// <summary>
	/// The selected entry is shown in the OVER state and the rest NORMAL; UI focus goes to the
	/// selected control even when it is not a UIButton.
	/// </summary>
	public void SelectButton()
	{
		foreach(AutoSpriteControlBase button in myButtons)
		{
			if(button is UIButton)
			{
				((UIButton)button).SetControlState( (myButtons[tabIndex] == button) ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL );
			}
			
			if(myButtons[tabIndex] == button)
			{
				UIManager.instance.FocusObject = myButtons[tabIndex];
			}
		}
	}
	
	/// <summary>
	/// Empties both histories and both lists, unregisters the field delegates and cancels a pending
	/// LoadingChat.
	/// </summary>
	public void OnDisable()
	{
		chatLines.Clear();
		clanChatLines.Clear();
		scrollList.ClearList(true);
		clanScrollList.ClearList(true);
		
		formMessage.RemoveFocusDelegate( MyFocusDelegate );
		formMessage.RemoveCommitDelegate( MyCommitDelegate );
		formClanMessage.RemoveFocusDelegate( MyFocusDelegate );
		formClanMessage.RemoveCommitDelegate( MyCommitDelegate );
		
		CancelInvoke("LoadingChat");
	}
	
	public void SelectWorldChat()
	{
		globalChat = true;
		globalTab.SetActive(true);
		squadronTab.SetActive(false);
		
		btChat.Color = originalColor;
		btChat.spriteText.Color = originalColor;
	}
	
	/// <summary>
	/// Without a clan (id -1), a notice goes into the world list and the visible tab stays on world
	/// chat.
	/// </summary>
	public void SelectSquadronChat()
	{
		if(SmartFoxManager.Instance.myClanId == -1)
		{
			IUIListObject newObj = scrollList.CreateItem(chatItem, 0, true);
		
			newObj.Data = "0";
			ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
			chatLine.msg.Text = LanguageScript.Instance.getLanguage("YouDontBelongToSquad");
			return;
		}
		
		globalChat = false;
		globalTab.SetActive(false);
		squadronTab.SetActive(true);

		btSquadronChat.Color = originalColor;
		btSquadronChat.spriteText.Color = originalColor;
	}
	
	bool ignoringClicks;
	/// <summary>
	/// The field is cleared only while it still shows the localized placeholder, so text the user
	/// already typed is kept.
	/// </summary>
	void MyFocusDelegate( UITextField field )
	{
		if(ignoringClicks)
		{
			return;
		}
		
		if( field == formMessage )
		{
			if(formMessage.Text == LanguageScript.Instance.getLanguage("PushToChat"))
			{
				formMessage.Text = string.Empty;
			}
		}
		
		if( field == formClanMessage )
		{
			if(formClanMessage.Text == LanguageScript.Instance.getLanguage("PushToChat"))
			{
				formClanMessage.Text = string.Empty;
			}
		}
		
		StartCoroutine(Displaykeyboard(field));
	}
	
	/// <summary>
	/// Polls every half second until no key is held, then switches the field to normal input and
	/// gives it UI focus.
	/// </summary>
	IEnumerator Displaykeyboard(UITextField field)
	{
		while(Input.anyKey)
		{
			yield return new WaitForSeconds(.5f);
		}
		
		field.customKeyboard = false;
		field.hideInput = false;
		UIManager.instance.FocusObject = field;
	}
	
	/// <summary>
	/// Both prompt events are unsubscribed first, so one prompt is handled once; the entered text
	/// is then committed as if typed into focusField.
	/// </summary>
	public void promptFinishedWithText(string text)
	{
		EtceteraAndroidManager.promptFinishedWithTextEvent -= promptFinishedWithText;
		EtceteraAndroidManager.promptCancelledEvent -= promptCancelled;
		
		focusField.Text = text;
		MyCommitDelegate(focusField);
		focusField = null;
	}
	
	public void promptCancelled()
	{
		EtceteraAndroidManager.promptFinishedWithTextEvent -= promptFinishedWithText;
		EtceteraAndroidManager.promptCancelledEvent -= promptCancelled;
		
		focusField = null;
	}
	
	/// <summary>
	/// &amp;&amp; binds tighter than ||, so only a commit from the field of the visible tab is
	/// acted on. Input that is empty after trimming is ignored; Send then reads the untrimmed field
	/// text itself.
	/// </summary>
	void MyCommitDelegate( IKeyFocusable field )
	{
		if(ignoringClicks)
		{
			return;
		}
		
		if(globalChat && field == formMessage || !globalChat && field == formClanMessage)
		{
			if(SmartFoxManager.isTV)
			{
				((UITextField)field).customKeyboard = true;
			}
			
			string sendText = field.Content.Trim();
			
			if(sendText.Length > 0)
			{
				Send();
			}
		}
	}
	
	public void LoadingChat()
	{
		StartCoroutine(getStartID());
	}
	
	/// <summary>
	/// Stores the chosen server address and starts multiplayer; ignored while a report is open.
	/// </summary>
	public void ConnectTo(string ip)
	{
		if(ignoringClicks)
		{
			return;
		}
		
		SmartFoxManager.Instance.ConnectionIP = ip;
		menu.doMultiplayer();
	}
	
	/// <summary>
	/// A userId of "0" means no identified user, so the labels and server request are skipped.
	/// </summary>
	public void LoadServers()
	{
		if(SmartFoxManager.Instance.userId != "0")
		{
			lbName.Text = SmartFoxManager.Instance.gamePlayer;
			lbRankName.Text = SmartFoxManager.Instance.rankName+" ("+SmartFoxManager.Instance.rankId+")";
			// "#,0" groups thousands using the current culture's separator, for example 1234567
			// becomes "1,234,567".
			lbSavings.Text = "$"+SmartFoxManager.Instance.savings.ToString("#,0");
			lbKills2.Text = SmartFoxManager.Instance.kills.ToString("#,0");
			lbHangars2.Text = SmartFoxManager.Instance.hangars.ToString("#,0");
			lbDeaths2.Text = SmartFoxManager.Instance.deaths.ToString("#,0");
			lbWon2.Text = SmartFoxManager.Instance.wins.ToString("#,0");
			if(SmartFoxManager.Instance.myClanId != -1)
			{
				lbSquadronName.Text = SmartFoxManager.Instance.myClanName;
			}
			StartCoroutine(loadServerList());
		}
	}

	/// <summary>
	/// The reply is newline-separated in a fixed order: ranking, squadron ranking, name, rank name,
	/// rank id, kills, hangars, deaths, one ignored item, wins, clan id, savings, clan name, clan
	/// rank id. A non-numeric item makes int.Parse throw, which ends the coroutine with the
	/// remaining labels unchanged.
	/// </summary>
	IEnumerator loadServerList() {
		WWWForm form = new WWWForm();
		
		SmartFoxManager.addLoginInfo(form);

		using( WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/server/pilotInfo.php", form) ) 
		{
			yield return serverWWW;
			if(string.IsNullOrEmpty(serverWWW.error))
			{
				var content = serverWWW.text;
				if(!string.IsNullOrEmpty(content))
				{
					var list = content.Split('\n');
					var i = 0;

					 lbRanking2.Text = list[i++];
					var squadronranking = list[i++];
					// A squadron ranking of "0" is shown as "-".
					if(squadronranking != "0")
					{
						lbSquadronRanking2.Text = squadronranking;
					}
					else
					{
						lbSquadronRanking2.Text = "-";
					}
					SmartFoxManager.Instance.gamePlayer = list[i++];
					lbName.Text = SmartFoxManager.Instance.gamePlayer;
					SmartFoxManager.Instance.rankName = list[i++];
				
					SmartFoxManager.Instance.rankId = int.Parse(list[i++]);
					lbRankName.Text = SmartFoxManager.Instance.rankName+" ("+SmartFoxManager.Instance.rankId+")";
					SmartFoxManager.Instance.kills = int.Parse(list[i++]);
					lbKills2.Text = SmartFoxManager.Instance.kills.ToString("#,0");
					SmartFoxManager.Instance.hangars = int.Parse(list[i++]);
					lbHangars2.Text = SmartFoxManager.Instance.hangars.ToString("#,0");
					
					SmartFoxManager.Instance.deaths = int.Parse(list[i++]);
					lbDeaths2.Text = SmartFoxManager.Instance.deaths.ToString("#,0");
					// Skips item 8 of the reply.
					i++;
					SmartFoxManager.Instance.wins = int.Parse(list[i++]);
					lbWon2.Text = SmartFoxManager.Instance.wins.ToString("#,0");
					SmartFoxManager.Instance.myClanId = int.Parse(list[i++]);
					SmartFoxManager.Instance.savings = int.Parse(list[i++]);
					lbSavings.Text = "$"+SmartFoxManager.Instance.savings.ToString("#,0");
					var myClanName = list[i++];
					// The clan name is stored only when the player has a clan, so a -1 id keeps
					// the previous name.
					if(SmartFoxManager.Instance.myClanId != -1)
					{
						SmartFoxManager.Instance.myClanName = myClanName;
						lbSquadronName.Text = SmartFoxManager.Instance.myClanName;
					}
					SmartFoxManager.Instance.myClanRankId = int.Parse(list[i++]);
					
					i++;
				}
			} 
			else 
			{
				SmartFoxManager.LogError("Error getting server list:" + serverWWW.error);
			}
		}
	}

	/// <summary>
	/// Scales layout values, for example CalcWidth(64) = 64 * 1024 / 480 ≈ 136.5 and CalcHeight(20)
	/// = 20 * 768 / 320 = 48.
	/// </summary>
	float CalcWidth(float width)
	{
		return width * 1024.0f / 480.0f;
	}
	
	float CalcHeight(float height)
	{
		return height * 768.0f / 320.0f;
	}
	
	public void Back()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("Menu");
	}
	
	public void BuyPoints()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("PurchasePoints");
	}
	
	/// <summary>
	/// Swaps the pilot buttons for the edit buttons and prefills the name field and email label.
	/// </summary>
	public void EditName()
	{
		RemoveButtons(pilotButtons);
		AddButtonsAt(insertionButton, editButtons);
		editPanel.SetActive(true);
		pilotName.Text = lbName.Text;
		lbEmail.Text = SmartFoxManager.Instance.email;
		pilotPanel.SetActive(false);
	}
	
	/// <summary>
	/// A reply of "ok" followed by the new name stores that name. Any other first line logs the
	/// second line, and a one-line reply makes list[1] throw. The label is refreshed from
	/// gamePlayer whether or not the change worked.
	/// </summary>
	IEnumerator saveNameWWW(string newname)
	{
		SmartFoxManager.Log("trying to change name to:"+newname);
		WWWForm form = new WWWForm();
		
		form.AddField("version", "1"); 
		SmartFoxManager.addLoginInfo(form);
		form.AddField("newname", newname);

		using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl + "/server/changename.php", form)) 
		{
			yield return serverWWW;
			if(string.IsNullOrEmpty(serverWWW.error))
			{
				var content = serverWWW.text.Trim();
				if(!string.IsNullOrEmpty(content))
				{
					var list = content.Split(new char[] { '\n' });
					if(list[0] == "ok")
					{
						SmartFoxManager.Instance.gamePlayer = list[1];
					}
					else
					{
						SmartFoxManager.LogError("error was:"+list[1]);
					}
				}
			}
			else
			{
				SmartFoxManager.LogError("Error changing name:" + serverWWW.error);
			}
			
			lbName.Text = SmartFoxManager.Instance.gamePlayer;
		}
	}
	
	/// <summary>
	/// Goes back to pilot mode at once. The request runs only when the name is non-empty after
	/// trimming, but the untrimmed text is what gets sent.
	/// </summary>
	public void SaveName()
	{
		RemoveButtons(editButtons);
		AddButtonsAt(insertionButton, pilotButtons);
		editPanel.SetActive(false);
		
		if(!string.IsNullOrEmpty(pilotName.Text.Trim()))
		{
			StartCoroutine(saveNameWWW(pilotName.Text));
		}
		
		pilotPanel.SetActive(true);
		showShareBt();
	}
	
	public void Play()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("ServersScreen");
	}
	
	public void PilotsPressed()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("ProfileSearch");
	}
	
	public void SquadronBt()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("SquadronEntry");
	}
	
	public void shareVideo()
	{
		menu.shareVideo();
	}
	
	/// <summary>
	/// reportInfo holds the text typed in the report form; sendingReport shows the confirmation box
	/// until reactivateReport runs.
	/// </summary>
	string reportInfo = string.Empty;
	bool sendingReport = false;
	
	/// <summary>
	/// Back is checked first and returns at once, so nothing else is drawn on that frame.
	/// </summary>
	public void OnGUI()
	{		
		if(InputManager.IsOnGUIBackPressed())
		{
			Back();
			return;
		}
		
		if(InputManager.canHaveHardwareJoystick)
		{
			// Next moves the index down and previous moves it up, skipping buttons whose
			// GameObject is inactive; the getter wraps past either end.
			if(InputManager.nextPressed())
			{
				do
				{
					tabIndex--;
				}
				while(!myButtons[tabIndex].gameObject.activeSelf);
				
				SelectButton();
			}
			else if(InputManager.prevPressed())
			{
				do
				{
					tabIndex++;
				}
				while(!myButtons[tabIndex].gameObject.activeSelf);
				
				SelectButton();
			}
		}
		
		if(sendingReport)
		{
			// The full-screen box is drawn three times, stacking its background over the screen.
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
	
			SmartFoxManager.Instance.BeginGUI();
			var mSkinButtonFont = myskin.font;
			GUI.skin = myskin;
			GUILayout.BeginArea(new Rect(CalcWidth(64), CalcHeight(20), CalcWidth(346), CalcHeight(280)));
			GUI.Box(new Rect(0, 0, CalcWidth(346), CalcHeight(280)), LanguageScript.Instance.getLanguage("ReportSent"));
			GUILayout.EndArea();
			GUI.skin = null;
			// The skin's font is put back after drawing, and the same restore follows the report
			// form below.
			myskin.font = mSkinButtonFont;
			SmartFoxManager.Instance.EndGUI();
		}
		else if(report != null)
		{
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
	
			SmartFoxManager.Instance.BeginGUI();
			var mSkinButtonFont = myskin.font;
			GUI.skin = myskin;
			GUILayout.BeginArea(new Rect(CalcWidth(64), CalcHeight(20), CalcWidth(346), CalcHeight(280)));
			GUI.Box(new Rect(0, 0, CalcWidth(346), CalcHeight(280)), string.Empty);
			GUILayout.Space(CalcHeight(10));
			GUILayout.Label(LanguageScript.Instance.getLanguage("ExplainReport"));
			GUILayout.Space(CalcHeight(10));
			// Typed reason text is capped at 1000 characters.
			reportInfo = GUILayout.TextArea(reportInfo, 1000, GUILayout.Width(CalcWidth(340)), GUILayout.Height(CalcHeight(210)));
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(LanguageScript.Instance.getLanguage("Cancel"), GUILayout.Width(CalcWidth(100)), GUILayout.Height(CalcHeight(30))))
			{
				Invoke("reactivateReport", .5f);
				reportInfo = string.Empty;
				report = null;
			}
			else if(GUILayout.Button(LanguageScript.Instance.getLanguage("SendReport"), GUILayout.Width(CalcWidth(100)), GUILayout.Height(CalcHeight(30))))
			{
				Invoke("reactivateReport", 2f);
				sendingReport = true;
				
				StartCoroutine(SendReport(report, reportInfo));
				
				reportInfo = string.Empty;
				report = null;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			GUI.skin = null;
			myskin.font = mSkinButtonFont;
			SmartFoxManager.Instance.EndGUI();
		}
		else if(InputManager.selectOnGUIPressed())
		{
			if (formMessage.HasFocus() == false && formClanMessage.HasFocus() == false)
			{
				POINTER_INFO ptr = new POINTER_INFO();
				ptr.isTap = true;
				ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
				myButtons[tabIndex].OnInput(ref ptr); 
			}
		}
	}
	
	/// <summary>
	/// Reply items: 0 user id, 1 world cursor, 2 squadron cursor, 3 banned flag, 4 chat-enabled
	/// flag, 7 rank id, 8 clan id, 9 savings, 10 clan name, 11 waitSeconds. A user id of "0" ends
	/// the coroutine with no retry.
	/// </summary>
	IEnumerator getStartID()
	{
		WWWForm form = new WWWForm();
		SmartFoxManager.addLoginInfo(form);
		form.AddField("lang", LanguageScript.Instance.defaultLanguage);
		
		using (WWW w = new WWW(getStartChatURL, form))
		{
			yield return w;
			if(string.IsNullOrEmpty(w.error))
			{
				string[] values = w.text.Split(new string[] { "\n" }, StringSplitOptions.None);
				
				if(values[0] != "0")
				{
					// A new user id triggers LoadServers again so the stats match that account.
					if(SmartFoxManager.Instance.userId != values[0])
					{
						SmartFoxManager.Instance.userId = values[0];
						LoadServers();
					}
					
					upTo = values[1];
					clanChatUpTo = values[2];
					string banned = values[3];
					string chatenabled = values[4];
					string rankid = values[7];
					SmartFoxManager.Instance.rankId = int.Parse(rankid);
					string clanid = values[8];
					SmartFoxManager.Instance.myClanId = int.Parse(clanid);
					string savings = values[9];
					SmartFoxManager.Instance.savings = int.Parse(savings);
					string clanname = values[10];
					SmartFoxManager.Instance.myClanName = clanname;
					waitSeconds = int.Parse(values[11]);
					
					// Polling starts only when chat is enabled and the user is not banned;
					// otherwise the start request is retried after 30 seconds, and after 3 seconds
					// on a network error.
					if(chatenabled == "1" && banned == "0")
					{
						if(!string.IsNullOrEmpty(clanname))
						{
							IUIListObject newObj = clanScrollList.CreateItem(chatItem, 0, true);
							newObj.Data =  "0";
							UIButton[] bts = newObj.gameObject.GetComponentsInChildren<UIButton>(true);
							// Picks whichever of the first two child buttons is named "BgBt" to
							// carry the welcome text.
							UIButton bt = bts[0].name == "BgBt" ? bts[0] : bts[1];
							bt.Text = LanguageScript.Instance.getLanguage("LbWelcomeTo") +" "+clanname;
						}
												
						StartCoroutine(getMessages(true));
					}
					else
					{
						yield return new WaitForSeconds(30f);
						StartCoroutine(getStartID());
					}
				}
			}
			else
			{
				SmartFoxManager.LogError("there was a problem getting the start ID:" + w.error);
				yield return new WaitForSeconds(3f);
				StartCoroutine(getStartID());
			}
		}
	}
	
	public void GoToForum()
	{
		InputManager.OpenURL(SmartFoxManager.forumUrl);
	}
	
	bool canEditSquadron(string clanid)
	{
		// string.Empty + int converts the id to text, so clan 12 compares as "12"; a clan rank id
		// above 3 is also required.
		return (clanid == string.Empty + SmartFoxManager.Instance.myClanId) && (SmartFoxManager.Instance.myClanRankId > 3);
	}
	
	static float nextFire = 0.0f;
	bool gettingMessage = false;
	
	/// <summary>
	/// Waiting on gettingMessage keeps polls from overlapping, for example when a send-triggered
	/// poll meets the repeating one. The form sends all four cursors, so the server is asked only
	/// for newer lines.
	/// </summary>
	IEnumerator getMessages(bool repeat)
	{
		
		// If getStartID has not set both cursors, nothing is requested and no further poll is
		// scheduled.
		if(upTo != null && clanChatUpTo != null)
		{
			while(gettingMessage)
			{
				yield return new WaitForSeconds(0.5f);
			}
			
			gettingMessage = true;
			
			WWWForm form = new WWWForm();
			
			form.AddField("version", "3"); 
			form.AddField("upTo", upTo); 
			form.AddField("statusUpTo", statusUpTo);
			form.AddField("clanid", SmartFoxManager.Instance.myClanId); 
			form.AddField("clanUpTo", clanChatUpTo);
			form.AddField("clanStatusUpTo", clanStatusUpTo);
			form.AddField("lang", LanguageScript.Instance.defaultLanguage);
			
			using (WWW w = new WWW(getURL, form))
			{
				yield return w;
				if(string.IsNullOrEmpty(w.error))
				{
					string[] values = w.text.Split(new string[] { "\n" }, StringSplitOptions.None);
					int i = 0;
					string globprev = string.Empty;
					string squadprev = string.Empty;
					
					// Each record takes seven lines: id, clan id, user id, username, message,
					// seconds ago, type. With a trailing newline, 2 records give 15 items; the
					// test passes at 0 and 7 and fails at 14.
					while(i <= values.Length - 6)
					{
						// A clan id of "-1" marks a world line; any other value marks a squadron
						// line.
						if(values[i + 1] != "-1")
						{
							//new chat line message
							
							bool smooth = (clanScrollList.Count > 1);
							// A type 1 record advances the status cursor; every other type
							// advances the chat cursor.
							string msgid = values[i++].Trim();
							string clanid = values[i++];
							string userid = values[i++];
							// The history entry is built before the index moves past the username.
							clanChatLines.Add(values[i] + ">" + values[i + 1]);
							string username = values[i++];
							string msg = values[i++];
							
							int secondsAgo = int.Parse(values[i++]);
							int msgtype = int.Parse(values[i++]);
							if(msgtype == 1)
							{
								clanStatusUpTo = msgid;
							}
							else
							{
								clanChatUpTo = msgid;
							}
							
							// Type 1 squadron entries are shown only to members who pass
							// canEditSquadron.
							if (msgtype == 1 && !canEditSquadron(clanid))
							{
								//Not for this squadron's permissions
							}
							else
							{
								// squadprev drops a chat line repeating the previous squadron text
								// in this reply; non-chat types always pass.
								if(msg != squadprev || msgtype != 0)
								{
									squadprev = msg;
									
									// Chat lines (type 0) appear only when world chat is enabled;
									// other types appear regardless.
									if(msgtype != 0 || SmartFoxManager.Instance.EnabledWorldChat)
									{
										IUIListObject newObj = clanScrollList.CreateItem(chatItem, 0, smooth);
										ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
										chatLine.SetItem(username, userid, msg, msgtype, secondsAgo, clanid);
										
										if(msgtype == 0)
										{
											// Only chat lines get the tap handler that reveals the
											// info and report buttons.
											chatLine.msg.AddValueChangedDelegate(activateBt);
										}
										
										newObj.Data = chatLine;
									}
								}
							}
							
							// Highlights the squadron tab while world chat is shown.
							if(SmartFoxManager.Instance.EnabledWorldChat && globalChat)
							{
								btSquadronChat.Color = changedColor;
								btSquadronChat.spriteText.Color = changedColor;
							}
						}
						else
						{
							//new chat line message
							
							bool smooth = (scrollList.Count > 1);
							// The first item is the line id, which becomes the world cursor; the
							// "-1" clan id is skipped.
							upTo = values[i++];
							i++;
							string userid = values[i++];
							chatLines.Add(values[i] + ">" + values[i + 1]);
							string username = values[i++];
							
							string msg = values[i++];
							int secondsAgo = int.Parse(values[i++]);
							int msgtype = int.Parse(values[i++]);
							// Any non-chat type also moves the world status cursor to this id.
							if(msgtype != 0)
							{
								statusUpTo = upTo;
							}
							
							// Unlike the squadron branch, every type is checked against the
							// previous world text.
							if(msg != globprev)
							{
								globprev = msg;
								
								if(msgtype != 0 || SmartFoxManager.Instance.EnabledWorldChat)
								{
									IUIListObject newObj = scrollList.CreateItem(chatItem, 0, smooth);
									ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
									chatLine.SetItem(username, userid, msg, msgtype, secondsAgo);
	
									if(msgtype == 0)
									{
										chatLine.msg.AddValueChangedDelegate(activateBt);
									}
									
									newObj.Data = chatLine;
								}
							}
							
							if(SmartFoxManager.Instance.EnabledWorldChat && !globalChat)
							{
								btChat.Color = changedColor;
								btChat.spriteText.Color = changedColor;
							}
						}
					}
				}
				else
				{
					SmartFoxManager.LogError("error getting messages:" + w.error);
				}
			}
			
			// Lists are repositioned once per batch, and the busy flag is cleared before the
			// ten-second wait; only repeating polls start another poll afterwards.
			scrollList.RepositionItems();
			clanScrollList.RepositionItems();
			gettingMessage = false;
			
			yield return new WaitForSeconds(10f);
			if(repeat)
			{
				StartCoroutine(getMessages(true));
			}
		}
	}
	
	string report = null;
	/// <summary>
	/// Ends the confirmation, hides the info and report buttons of the selected line and re-enables
	/// input.
	/// </summary>
	public void reactivateReport()
	{
		sendingReport = false;
		
		if(tempBt != null)
		{
			tempBt.gameObject.SetActive(false);
			tempBt = null;
		}
		
		if(reportbt != null)
		{
			reportbt.gameObject.SetActive(false);
			reportbt = null;
		}
		ignoringClicks = false;
	}
	
	UIButton tempBt;
	UIButton reportbt;
	
	/// <summary>
	/// Expects the tapped control's Data to be a UIButton whose own Data is the line's ChatItem.
	/// The first tap on a line shows its Info and Report buttons and hides those of the previous
	/// line; a second tap opens the pilot's profile.
	/// </summary>
	public void activateBt(IUIObject obj)
	{
		if(ignoringClicks)
		{
			return;
		}
		
		if(tempBt == (UIButton)obj.Data)
		{
			panel.BringIn("ProfileSearch");
			profileSearch.LoadPilotInfo(((ChatItem)tempBt.Data).userid);
			return;
		}
		else
		{
			if(tempBt != null)
			{
				tempBt.gameObject.SetActive(false);
				reportbt.gameObject.SetActive(false);
			}
		}
		
		tempBt = (UIButton)obj.Data;
		tempBt.gameObject.SetActive(true);
		tempBt.Text = LanguageScript.Instance.getLanguage("LbInfo");
		
		reportbt = ((ChatItem)tempBt.Data).rejectBt;
		reportbt.gameObject.SetActive(true);
		reportbt.Data = tempBt.Data;
		reportbt.Text = LanguageScript.Instance.getLanguage("Report");
		// Removing before adding keeps repeated taps from registering the handler twice.
		reportbt.RemoveValueChangedDelegate(reportThisGuy);
		reportbt.AddValueChangedDelegate(reportThisGuy);
		
		tempBt.RemoveValueChangedDelegate(displayInfo);
		tempBt.AddValueChangedDelegate(displayInfo);
	}
	
	/// <summary>
	/// The profile shown is the one of the selected line in tempBt, not of obj.
	/// </summary>
	public void displayInfo(IUIObject obj)
	{
		if(ignoringClicks)
		{
			return;
		}
		
		if(obj.Data != null)
		{
			panel.BringIn("ProfileSearch");
			profileSearch.LoadPilotInfo(((ChatItem)tempBt.Data).userid);
		}
	}
	
	/// <summary>
	/// Stores the reported user and blocks other input; OnGUI then shows the report form until
	/// reactivateReport clears the flag.
	/// </summary>
	public void reportThisGuy(IUIObject obj)
	{
		if(obj.Data != null && !ignoringClicks)
		{
			ignoringClicks = true;
			report = ((ChatItem)tempBt.Data).userid;
			reportInfo = string.Empty;
		}
	}
	
	public void Send()
	{
		StartCoroutine(sendMessage());
	}

	/// <summary>
	/// Sends the reason along with the history of whichever tab is visible, one "name&gt;message"
	/// per line. A successful reply is not read; errors are logged.
	/// </summary>
	IEnumerator SendReport(string reportedUser, string reason)
	{
		SmartFoxManager.Log("Sending report for:"+reportedUser);
		WWWForm form = new WWWForm();
		SmartFoxManager.addLoginInfo(form);
		form.AddField("lang", LanguageScript.Instance.defaultLanguage);
		form.AddField("reportedUser", reportedUser);
		form.AddField("whoReported", SmartFoxManager.Instance.userId);
		form.AddField("reason", reason);
		
		StringBuilder sb = new StringBuilder();
		if(globalChat)
		{
			foreach(string chatLine in chatLines)
			{
				sb.AppendLine(chatLine);
			}
		}
		else
		{
			foreach(string chatLine in clanChatLines)
			{
				sb.AppendLine(chatLine);
			}
		}

		form.AddField("chat", sb.ToString());
		
		using (WWW w = new WWW(sendReportURL, form))
		{
			yield return w;
			if(string.IsNullOrEmpty(w.error))
			{}
			else
			{
				SmartFoxManager.LogError("error sending report:" + w.error);
			}
		}
	}
	
	/// <summary>
	/// Three outcomes: no identified user shows "SelectZoneRight"; chat disabled shows
	/// "WorldChatDisabled" in the visible tab's list; otherwise the text is posted. In every case
	/// the field is cleared.
	/// </summary>
	IEnumerator sendMessage()
	{
		if(SmartFoxManager.Instance.userId != "0")
		{
			if (!SmartFoxManager.Instance.EnabledWorldChat)
			{
				if (globalChat)
				{
					IUIListObject newObj = scrollList.CreateItem(chatItem, 0, true);
					
					newObj.Data =  "0";
					ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
					chatLine.msg.Text = LanguageScript.Instance.getLanguage("WorldChatDisabled");
					formMessage.Text = string.Empty;
				}
				else
				{
					IUIListObject newObj = clanScrollList.CreateItem(chatItem, 0, true);
					
					newObj.Data =  "0";
					ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
					chatLine.msg.Text = LanguageScript.Instance.getLanguage("WorldChatDisabled");
					formClanMessage.Text = string.Empty;
				}
			}
			else
			{
				string message = globalChat?formMessage.Text:formClanMessage.Text;
				// Text still equal to the placeholder is not sent, only cleared.
				if(message != LanguageScript.Instance.getLanguage("PushToChat"))
				{
					WWWForm form = new WWWForm();
					SmartFoxManager.addLoginInfo(form);
					form.AddField("lang", LanguageScript.Instance.defaultLanguage);
					form.AddField("nickname", SmartFoxManager.Instance.userId);
					form.AddField("message", message);
					if(globalChat)
					{
						// World messages carry clan id -1, the same marker getMessages uses to
						// tell world lines apart.
						form.AddField("clanid", -1);
						// The field is cleared before the request finishes, so the typed text is
						// not kept if sending fails.
						formMessage.Text = string.Empty;
					}
					else
					{
						form.AddField("clanid", SmartFoxManager.Instance.myClanId);
						formClanMessage.Text = string.Empty;
					}
					
					using (WWW w = new WWW(sendURL, form)) 
					{
						
						yield return w;
						if(string.IsNullOrEmpty(w.error))
						{
							// A successful send runs one poll without repeating, so the new line
							// appears without waiting for the next timed poll.
							StartCoroutine(getMessages(false));
						}
						else
						{
							SmartFoxManager.LogError("error sending message:" + w.error);
						}
					}
				}
				else
				{
					if(globalChat)
					{
						formMessage.Text = string.Empty;
					}
					else
					{
						formClanMessage.Text = string.Empty;
					}
				}
			}
		}
		else
		{
			if(globalChat)
			{
				IUIListObject newObj = scrollList.CreateItem(chatItem, 0, true);
				
				newObj.Data =  "0";
				ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
				chatLine.msg.Text = LanguageScript.Instance.getLanguage("SelectZoneRight");
				formMessage.Text = string.Empty;
			}
			else
			{
				IUIListObject newObj = clanScrollList.CreateItem(chatItem, 0, true);
				
				newObj.Data =  "0";
				ChatItem chatLine = newObj.gameObject.GetComponent<ChatItem>();
				chatLine.msg.Text = LanguageScript.Instance.getLanguage("SelectZoneRight");
				formClanMessage.Text = string.Empty;
			}
		}
	}
}
