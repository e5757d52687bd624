/*
 * Runs a menu screen that pairs a server or zone picker with world and squadron chat, both fed by
 * HTTP endpoints. OnEnable resets chat state, hooks the text-field delegates and adds three local
 * notices to the world list. It then starts the server refresh at once (LoadServers reschedules
 * itself every 30 seconds) and calls LoadingChat after one second. LoadingChat runs getStartID,
 * which on success starts the getMessages loop that polls every 10 seconds. Server rows fill
 * either the per-zone ServerInfo entries or the single ServerRandom entry, and ConnectTo stores
 * the chosen address before handing off to the menu. The flags ignoringClicks, gettingMessage and
 * sendingReport coordinate the report dialog drawn in OnGUI and keep chat fetches from
 * overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerList : MonoBehaviour
{
    public GameObject serversPanel;
    public GameObject randomServerPanel;
    public ServerRandom serverRandom;
    public UIButton sendBt;
    public UIButton sendClanBt;
    /// <summary>
    /// originalColor clears a tab button's tint when that tab is shown; changedColor is applied by
    /// getMessages when a message arrives for the tab that is not shown.
    /// </summary>
    public Color originalColor;
    public Color changedColor;
    public UIButton btChat;
    public UIButton btSquadronChat;
	public ProfileSearch profileSearch;
    
    /// <summary>
    /// Raw backing value; every read and write goes through tabIndex, which wraps it.
    /// </summary>
    private int tabIndexValue = 0;
    
    /// <summary>
    /// Wraps on both get and set into 0..buttons.Length-1, so stepping past the last button lands
    /// on 0. With 4 buttons, setting -1 stores 3. buttons must be non-empty, since x % 0 throws.
    /// </summary>
    private int tabIndex
    {
        get {
            return mod(tabIndexValue, buttons.Length);
        }
        set {
            tabIndexValue = mod(value, buttons.Length);
        }
    }

	
	public AutoSpriteControlBase[] buttons;
    /// <summary>
    /// Static and overwritten both by each server-list row and by the start-chat reply, so it holds
    /// whichever of them arrived last.
    /// </summary>
    public static int waitSeconds = 0;
    
    /// <summary>
    /// C# % keeps the sign of the dividend, so -1 % 4 is -1; adding m turns that into 3, giving a
    /// true modulo for negative input.
    /// </summary>
    private int mod(int x, int m) {
        int a = x%m;
        return a<0 ? a+m : a;
    }
    
    public MainMenu menu;
    public UIPanelManager panel;
    public UIScrollList scrollList;
    public UIScrollList clanScrollList;
    public GameObject globalTab;
    public GameObject squadronTab;
    
    public GameObject chatItem;
    
    public UIButton titleSquadronBt;
    
    public ServerInfo[] servers;
    
    /// <summary>
    /// Endpoint URLs are built once, at static initialization, from SmartFoxManager.parentUrl.
    /// </summary>
    private static string getStartChatURL = SmartFoxManager.parentUrl+"/management/chat/getStartChat.php";
    private static string sendURL = SmartFoxManager.parentUrl+"/management/chat/sendMessage.php";
    private static string sendReportURL = SmartFoxManager.parentUrl+"/management/chat/sendReport.php";
    private static string getURL = SmartFoxManager.parentUrl+"/management/chat/getChat.php";
    
    public GUISkin myskin;
    
    /// <summary>
    /// Each received message is added as "username&gt;message" and kept until OnDisable, so
    /// SendReport can attach the transcript of the active tab.
    /// </summary>
    private List<string> chatLines;
    private List<string> clanChatLines;
    
    private Font cinemaFont;
    public UITextField formMessage;
    public UITextField formClanMessage;
    
    /// <summary>
    /// Cursors sent back to the chat endpoint so it returns only newer messages. upTo stays null
    /// until getStartID succeeds, and getMessages does nothing while it is null. The status cursors
    /// track status messages separately from plain chat.
    /// </summary>
    private string upTo;
    private string clanChatUpTo = "0";
    private string statusUpTo;
    private string clanStatusUpTo = "0";
    /// <summary>
    /// Field that promptFinishedWithText writes the prompt result into; both prompt callbacks set
    /// it back to null.
    /// </summary>
    private UITextField focusField;
    /// <summary>
    /// Reported user taken from reportThisGuy; while it is non-null and no report is being sent,
    /// OnGUI draws the report dialog.
    /// </summary>
    private string report;
    private string reportInfo = string.Empty;
    
    /// <summary>
    /// Set when the report dialog opens and cleared only by reactivateReport. While set, the focus,
    /// commit, connect and chat-item handlers return at once.
    /// </summary>
    private bool ignoringClicks = false;
    private bool sendingReport = false;
    /// <summary>
    /// Guard between getMessages coroutines: a new fetch waits in half-second steps while another
    /// one holds it.
    /// </summary>
    private bool gettingMessage = false;
    private bool globalChat = true;
    /// <summary>
    /// Chat-item button currently revealed as "Info"; activateBt opens the profile on a second tap
    /// of the same item.
    /// </summary>
    private UIButton tempBt;
    
    void OnEnable()
    {
        // Removing the handler before adding it keeps this instance subscribed at most once, even
        // if OnEnable runs again before OnDisable.
        InputManager.OnVideoWatched -= InputManager_OnVideoWatched;
        InputManager.OnVideoWatched += InputManager_OnVideoWatched;


        serversPanel.SetActive(false);
        randomServerPanel.SetActive(false);
        // Status cursors restart at "0" on every enable; the chat cursors are reloaded by
        // getStartID.
        statusUpTo = clanStatusUpTo = "0";
        gettingMessage = false;
        ignoringClicks = false;
        chatLines = new List<string>();
        clanChatLines = new List<string>();
        formMessage.Text = LanguageScript.Instance.getLanguage("PushToChat");
        formMessage.resetUponLoading = true;
        formMessage.SetCommitDelegate(MyCommitDelegate);
        formMessage.AddFocusDelegate(MyFocusDelegate);
        formClanMessage.Text = LanguageScript.Instance.getLanguage("PushToChat");
        formClanMessage.resetUponLoading = true;
        formClanMessage.SetCommitDelegate(MyCommitDelegate);
        formClanMessage.AddFocusDelegate(MyFocusDelegate);
        btChat.Color = originalColor;
        btChat.spriteText.Color = originalColor;
        btSquadronChat.Color = originalColor;
        btSquadronChat.spriteText.Color = originalColor;

        SelectWorldChat();

        // Locally generated notices get the string "0" as Data, while fetched messages store their
        // ChatItem there.
        IUIListObject item = scrollList.CreateItem(chatItem, 0);
        item.Data = "0";
        ChatItem chat = item.gameObject.GetComponent<ChatItem>();
        chat.msg.Text = LanguageScript.Instance.getLanguage("WelcomeChat");

        item = scrollList.CreateItem(chatItem, 0);
        item.Data = "0";
        chat = item.gameObject.GetComponent<ChatItem>();
        chat.msg.Text = LanguageScript.Instance.getLanguage("PickZone");

        item = scrollList.CreateItem(chatItem, 0);
        item.Data = "0";
        chat = item.gameObject.GetComponent<ChatItem>();
        chat.msg.Text = LanguageScript.Instance.getLanguage("ChatReminder");

		// Server loading starts immediately; button highlighting follows after 0.5 s and chat
		// start after 1 s.
		LoadServers();
        Invoke("SelectButton",0.5f);
        Invoke("LoadingChat", 1f);

        // On TV builds both fields use the custom keyboard. Displaykeyboard turns it off when a
        // field gains focus and MyCommitDelegate turns it back on after a commit.
        if (SmartFoxManager.isTV)
        {
            formMessage.customKeyboard = true;
            formClanMessage.customKeyboard = true;
        }
    }
    
    /// <summary>
    /// Reverses OnEnable: unhooks the video event and the field delegates, drops both transcripts
    /// and list contents, and cancels the pending invokes so the 30-second server refresh stops
    /// rescheduling itself.
    /// </summary>
    public void OnDisable()
    {
        InputManager.OnVideoWatched -= InputManager_OnVideoWatched;
        chatLines.Clear();
        clanChatLines.Clear();
        scrollList.ClearList(true);
        clanScrollList.ClearList(true);
        formMessage.RemoveFocusDelegate(MyFocusDelegate);
        formMessage.RemoveCommitDelegate(MyCommitDelegate);
        formClanMessage.RemoveFocusDelegate(MyFocusDelegate);
        formClanMessage.RemoveCommitDelegate(MyCommitDelegate);
        CancelInvoke("LoadServers");
        CancelInvoke("LoadingChat");
    }
    
    /// <summary>
    /// Shows the world tab and clears the "new messages" tint that getMessages may have put on its
    /// button.
    /// </summary>
    public void SelectWorldChat()
    {
        globalChat = true;
        globalTab.SetActive(true);
        squadronTab.SetActive(false);
        btChat.Color = originalColor;
        btChat.spriteText.Color = originalColor;
    }
    
    public void GoToForum()
    {
        InputManager.OpenURL(SmartFoxManager.forumUrl);
    }
    
    /// <summary>
    /// A myClanId of -1 means no squadron. In that case the tab is not switched, and a notice is
    /// added to the world list instead.
    /// </summary>
    public void SelectSquadronChat()
    {
        if (SmartFoxManager.Instance.myClanId == -1)
        {
            IUIListObject item = scrollList.CreateItem(chatItem, 0);
            item.Data = "0";
            ChatItem chat = item.gameObject.GetComponent<ChatItem>();
            chat.msg.Text = LanguageScript.Instance.getLanguage("YouDontBelongToSquad");
        }
        else
        {
            globalChat = false;
            globalTab.SetActive(false);
            squadronTab.SetActive(true);
            btSquadronChat.Color = originalColor;
            btSquadronChat.spriteText.Color = originalColor;
        }
    }
    
    
    /// <summary>
    /// Returns to the Menu panel first, then starts the monthly purchase.
    /// </summary>
    public void buyMonthly()
    {
        panel.BringIn("Menu");
        SmartFoxManager.Instance.PurchaseMonthly();
    }
    
    /// <summary>
    /// upgradePurchasesCalled is a static guard: once it is set, later calls only play the click.
    /// Under the two store flags tested here the purchase starts at once; otherwise it starts 5
    /// seconds after InitPurchases.
    /// </summary>
    public void Subscribe(){
        GameManager.Instance().PlayClick();
        if (SmartFoxManager.upgradePurchasesCalled)
            return;
        SmartFoxManager.upgradePurchasesCalled = true;
        SmartFoxManager.Instance.InitPurchases();
        if (SmartFoxManager.amazon || SmartFoxManager.isSamsungApp ){
            buyMonthly();
        }else{
            Invoke("buyMonthly",5f);
        }
		
	}
    
	/// <summary>
	/// Completion is reported back through InputManager.OnVideoWatched, which OnEnable routes to
	/// InputManager_OnVideoWatched.
	/// </summary>
	public void WatchAd(){
        AdMobMyAndroidAdapter.Instance().PlayVideoAd();
	}

	/// <summary>
	/// After a watched video, reports it to the server, reloads the server list out of the
	/// 30-second cycle, and refreshes the random server's timer.
	/// </summary>
	private void InputManager_OnVideoWatched()
	{
		SmartFoxManager.LogError("on video watched");
		StartCoroutine(adWatchedRemote());
		StartCoroutine(loadServerList());
		serverRandom.updateTime();
	}

	/// <summary>
	/// Posts fixed field values plus login info to updatepoints.php. The reply or error is only
	/// logged.
	/// </summary>
	private IEnumerator adWatchedRemote()
	{
		SmartFoxManager.LogError("sending adwatched to server");
		WWWForm form = new WWWForm();
		form.AddField("version","2");
		form.AddField("months",-1);
		form.AddField("points",-1234);
        form.AddField("receipt", "none");
        SmartFoxManager.addLoginInfo(form);
        using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl + "/server/updatepoints.php", form))
		{
			yield return serverWWW;
			SmartFoxManager.LogError("purchasemanager.cs here subscription");
			if (string.IsNullOrEmpty(serverWWW.error))
			{
				SmartFoxManager.LogError("purchasemanager.cs text:" + serverWWW.text);
			}
			else
			{
				SmartFoxManager.LogError("purchasemanager.cs error:" + serverWWW.error);
			}
		}
	}
    
    /// <summary>
    /// Clears the localized "PushToChat" placeholder from whichever field gained focus, so the user
    /// starts typing into an empty field. Detection depends on the text still matching the current
    /// language lookup exactly.
    /// </summary>
    void MyFocusDelegate(UITextField field)
    {
        if (ignoringClicks)
            return;
        
        if (field == formMessage && formMessage.Text == LanguageScript.Instance.getLanguage("PushToChat"))
            formMessage.Text = string.Empty;
        if (field == formClanMessage && formClanMessage.Text == LanguageScript.Instance.getLanguage("PushToChat"))
            formClanMessage.Text = string.Empty;

        StartCoroutine(Displaykeyboard(field));
    }

    /// <summary>
    /// Checks every half second until no key or button is held, then switches the field to the
    /// normal input and gives it UI focus.
    /// </summary>
    IEnumerator Displaykeyboard(UITextField field)
    {
        while(Input.anyKey)
        {
            yield return new WaitForSeconds(0.5f);
        }
        field.customKeyboard = false;
        field.hideInput = false;
        UIManager.instance.FocusObject = field;
    }

    /// <summary>
    /// Unsubscribes both prompt events so the callbacks fire once per prompt. It then writes the
    /// text into focusField and commits it as if it had been typed.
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
    /// &amp;&amp; binds tighter than ||, so only the field belonging to the active tab can commit.
    /// Content that is empty or only whitespace is ignored. Send reads the field's Text itself, so
    /// the posted message is not trimmed.
    /// </summary>
    void MyCommitDelegate(IKeyFocusable field)
    {
        if (ignoringClicks)
            return;
        
        if (globalChat && field == formMessage || !globalChat && field == formClanMessage)
        {
            if (SmartFoxManager.isTV)
            {
                ((UITextField)field).customKeyboard = true;
            }
            string textSent = field.Content.Trim();
            if (textSent.Length > 0) {
                Send();
            } 
        }
    }
    
    /// <summary>
    /// Invoked 1 s after OnEnable; starts the getStartID chain that leads to message polling.
    /// </summary>
    public void LoadingChat()
    {
        StartCoroutine(getStartID());
    }
    
    /// <summary>
    /// With fastest set, the ip argument is ignored and the lowest serverPingSpeed wins. For pings
    /// 120, 45 and 80, index 1 is chosen. best starts at 100000, so if no ping is lower than that,
    /// index 0 is used.
    /// </summary>
    public void ConnectTo(string ip, bool fastest)
    {
        if (ignoringClicks)
            return;

        int indBest = 0;
        if (fastest)
        {
            int best = 100000;
            for (int i = 0; i < servers.Length; i++)
            {
                if (servers[i].serverPingSpeed < best)
                {
                    best = servers[i].serverPingSpeed;
                    indBest = i;
                }
            }
            ip = servers[indBest].GetIp();

            SmartFoxManager.Instance.ConnectionIP = ip;
        }
        else
        {
            SmartFoxManager.Instance.ConnectionIP = ip;
        }
        menu.doMultiplayer();
    }

	/// <summary>
	/// Cancelling before invoking leaves a single pending refresh even when this is called while
	/// one is scheduled. It keeps rescheduling itself every 30 s until OnDisable cancels it.
	/// </summary>
	public void LoadServers()
	{
		CancelInvoke("LoadServers");
		StartCoroutine(loadServerList());
		Invoke("LoadServers", 30);
	}

    /// <summary>
    /// Acts only on panels whose state differs from the target. true shows the per-zone panel and
    /// hides the random panel; false does the reverse. When the zone panel flips either way, zones
    /// never pinged get Empty speed and are marked down.
    /// </summary>
    private void EnableServers(bool allServers)
    {
        Debug.Log("allservers:"+allServers);
        if (serversPanel.activeSelf == !allServers)
        {
            serversPanel.SetActiveRecursively(allServers);
            for (int i = 0; i < servers.Length; i++)
            {
                if (!servers[i].pingedOnce)
                {
                    servers[i].speed.Capacity = CapacityScript.CapacityEnum.Empty;
                    servers[i].serverDown = true;
                }
            }
        }
        if (randomServerPanel.activeSelf == allServers)
        {
            randomServerPanel.SetActiveRecursively(!allServers);
        }
    }
    
    /// <summary>
    /// The body is newline-separated, seven lines per server: name, ip, percent, status, zone, wait
    /// seconds, expires. i &lt;= Length-7 reads only complete records, so 15 lines yield two
    /// records and the leftover line is skipped. A non-numeric value makes int.Parse throw and ends
    /// this coroutine.
    /// </summary>
    IEnumerator loadServerList()
    {
        WWWForm form = new WWWForm();
        form.AddField("version", 3);
        form.AddField("iduser", SmartFoxManager.Instance.userId);

        using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl+"/management/serverlist.php",form))
        {
            yield return serverWWW;
            if (string.IsNullOrEmpty(serverWWW.error))
            {
                string content = serverWWW.text;
                if (!string.IsNullOrEmpty(content))
                {
                    string[] list = content.Trim().Split('\n');
                    int i = 0;

                    // Address lists are emptied before repopulating, so servers missing from this
                    // reply drop out.
                    SmartFoxManager.Instance.addressList.Clear();

                    foreach (ServerInfo serv in servers)
                        serv.ClearIps();
                    serverRandom.ClearIps();

                    int expires = 0;
                    while (i <= list.Length - 7)
                    {
                        string servername = list[i++];
                        string ip = list[i++];
                        int percent = int.Parse(list[i++]);
                        int status = int.Parse(list[i++]);
                        int zone = int.Parse(list[i++]);
                        waitSeconds = int.Parse(list[i++]);
                        expires = int.Parse(list[i++]);

                        // Called per record with that record's expires. The last record therefore
                        // decides which panel stays shown and whether the random pinger starts.
                        EnableServers(expires>=0);

                        if (expires >= 0)
                        {
							for (int serveridx=0;serveridx<servers.Length;serveridx++){
								if (servers[serveridx].zone == zone)
								{
									// A status-0 row marks its zone down only if the zone has no
									// IP yet, so a down row cannot hide an earlier live server in
									// the same zone.
									if (status == 0)
									{
										if (servers[serveridx].GetIp() == null){
											servers[serveridx].capacity.Capacity = CapacityScript.CapacityEnum.Empty;
											servers[serveridx].speed.Capacity = CapacityScript.CapacityEnum.Empty;
											servers[serveridx].serverDown = true;
										}
									}
									else
									{
										SmartFoxManager.Instance.addressList.Add(ip);
										servers[serveridx].AddIp(ip);
										servers[serveridx].serverDown = false;
										// Load buckets: percent 15 gives Little, 30 gives Half, 55
										// gives Full.
										if (percent <= 20)
										{
											servers[serveridx].capacity.Capacity = CapacityScript.CapacityEnum.Little;
										}
										else if (percent <= 40)
										{
											servers[serveridx].capacity.Capacity = CapacityScript.CapacityEnum.Half;
										}
										else
										{
											servers[serveridx].capacity.Capacity = CapacityScript.CapacityEnum.Full;
										}
										servers[serveridx].InvokePinger();
										servers[serveridx].updateTime();
									}
								}
							}
                        }
                        else
                        {
                            // In random mode every live server goes into serverRandom, whatever
                            // its zone.
                            if (status != 0)
                            {
                                SmartFoxManager.Instance.addressList.Add(ip);
                                serverRandom.AddIp(ip);
                                serverRandom.serverDown = false;
                            }
                        }
                    }

                    // Final pass: a zone is down exactly when it received no IP this round,
                    // overriding the per-row flags.
                    for (int serveridx = 0; serveridx < servers.Length; serveridx++){
						if (servers[serveridx].GetIp() == null){
							servers[serveridx].serverDown = true;
						}
						else {
							servers[serveridx].serverDown = false;
						}
                    }

                    // The random pinger starts only after all addresses have been added, using the
                    // last record's expires.
                    if (expires < 0)
                    {
                        serverRandom.InvokePinger();
                        serverRandom.updateTime();
                    }
                }
            }
            else
            {
                // On an HTTP error every zone is shown down; an empty body leaves the current
                // state untouched.
                SmartFoxManager.LogError("Error getting server list:" + serverWWW.error);
                DisableAllServers();
            }
        }
    }

	public void DisableAllServers()
	{
        for (int si = 0; si < servers.Length; si++)
        {
            servers[si].capacity.Capacity = CapacityScript.CapacityEnum.Empty;
            servers[si].speed.Capacity = CapacityScript.CapacityEnum.Empty;
            servers[si].serverDown = true;
        }
	}

    /// <summary>
    /// Scales design coordinates from a 480-wide layout to 1024: 64 becomes about 136.5.
    /// </summary>
    float CalcWidth(float width)
    {
        return width * 1024f / 480f;
        
    }

    /// <summary>
    /// Same idea vertically, 320 to 768: 20 becomes 48.
    /// </summary>
    float CalcHeight(float height)
    {
        return height * 768f / 320f;
        
    }

    /// <summary>
    /// A userId of "0" goes back to Menu; any other id goes to ProfileEnter.
    /// </summary>
    public void Back()
    {
        GameManager.Instance().PlayClick();
        if (SmartFoxManager.Instance.userId != "0")
            panel.BringIn("ProfileEnter");
        else
            panel.BringIn("Menu");
    }

	/// <summary>
	/// Puts the button at tabIndex in OVER state and all other UIButtons in NORMAL. Controls that
	/// are not UIButtons are not restyled but can still receive focus.
	/// </summary>
	public void SelectButton(){
		for (int a=0;a<buttons.Length;a++){
			if (buttons[a] is UIButton)
				((UIButton)buttons[a]).SetControlState((buttons[tabIndex] == buttons[a])?UIButton.CONTROL_STATE.OVER:UIButton.CONTROL_STATE.NORMAL);
			if (buttons[tabIndex] == buttons[a])
				UIManager.instance.FocusObject = buttons[tabIndex];
		}
	}
	
	/// <summary>
	/// Runs for every GUI event. Tab navigation is skipped while either chat field has focus, so
	/// typing does not move the selection.
	/// </summary>
	public void OnGUI()
    {
		
        if (InputManager.IsOnGUIBackPressed())
        {
			Back();
		}
		
		if (!formMessage.HasFocus() && !formClanMessage.HasFocus())
		{
			if (InputManager.nextPressed())
			{
				tabIndex++;
				// Skips buttons not active in the hierarchy, wrapping through tabIndex; this
				// relies on at least one button being active.
				while (!buttons[tabIndex].gameObject.activeInHierarchy)
					tabIndex++;
				SelectButton();
			}else
			if (InputManager.prevPressed())
			{
				tabIndex--;
				while (!buttons[tabIndex].gameObject.activeInHierarchy)
					tabIndex--;
				SelectButton();
			}
		}
        // The "ReportSent" box stays until reactivateReport clears sendingReport, which
        // SendReport's branch schedules 2 s later.
        if (sendingReport)
        {
        
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            SmartFoxManager.Instance.BeginGUI();

            // The skin's font is saved before the skin is applied and put back afterwards.
            Font font = myskin.font;

            GUI.skin = myskin;
            GUILayout.BeginArea(new Rect(CalcWidth(64), CalcHeight(20), CalcWidth(346), CalcHeight(280)));
            
            GUI.Box(new Rect(0, 0, CalcWidth(346), CalcHeight(280)), LanguageScript.Instance.getLanguage("ReportSent"));
            
            GUILayout.EndArea();
            GUI.skin = null;
            myskin.font = font;
            SmartFoxManager.Instance.EndGUI();
        }
        else if (report != null)
        {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            SmartFoxManager.Instance.BeginGUI();

            Font font = myskin.font;

            GUI.skin = myskin;
            GUILayout.BeginArea(new Rect(CalcWidth(64), CalcHeight(20), CalcWidth(346), CalcHeight(280)));
            
            GUI.Box(new Rect(0, 0, CalcWidth(346), CalcHeight(280)), string.Empty);
            GUILayout.Space(CalcHeight(10));
            GUILayout.Label(LanguageScript.Instance.getLanguage("ExplainReport"));
            GUILayout.Space(CalcHeight(10));
            // The reason text is capped at 1000 characters.
            reportInfo = GUILayout.TextArea(reportInfo, 1000, GUILayout.Width(CalcWidth(340)), GUILayout.Height(CalcHeight(210)));
            
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(LanguageScript.Instance.getLanguage("Cancel"), GUILayout.Width(CalcWidth(100)), GUILayout.Height(CalcHeight(30))))
            {
                // Both buttons clear report, so the dialog closes on the next frame.
                // ignoringClicks stays set until the scheduled reactivateReport: 0.5 s after
                // cancelling, 2 s after sending.
                Invoke("reactivateReport", 0.5f);
                reportInfo = string.Empty;

				report = null;
            }
            else
            if (GUILayout.Button(LanguageScript.Instance.getLanguage("SendReport"), GUILayout.Width(CalcWidth(100)), GUILayout.Height(CalcHeight(30))))
            {
                Invoke("reactivateReport", 2);
                sendingReport = true;
                // The coroutine receives the current values before report and reportInfo are
                // cleared on the following lines.
                StartCoroutine(SendReport(report, reportInfo));
                reportInfo = string.Empty;
				report = null;
                
            }
            GUILayout.EndHorizontal();
            
            GUILayout.EndArea();
            GUI.skin = null;
            myskin.font = font;
            SmartFoxManager.Instance.EndGUI();
        }
        else if (InputManager.selectOnGUIPressed() && !formMessage.HasFocus() && !formClanMessage.HasFocus())
		{
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.isTap = true;
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			buttons[tabIndex].OnInput(ref ptr);			
		}
    }
    
    /// <summary>
    /// Reply lines by index: 0 user id, 1 world cursor, 2 squadron cursor, 3 banned, 4 chat
    /// enabled, 7 rank, 8 clan id, 9 savings, 10 clan name, 11 wait seconds. Fewer than 12 lines
    /// makes indexing throw.
    /// </summary>
    private IEnumerator getStartID()
    {
        WWWForm form = new WWWForm();
        SmartFoxManager.addLoginInfo(form);
        form.AddField("lang", LanguageScript.Instance.defaultLanguage);

        using (WWW w = new WWW(getStartChatURL, form)) {
            yield return w;
            if (string.IsNullOrEmpty(w.error)) {
                string[] values = w.text.Split(new string[] {"\n"}, StringSplitOptions.None);
                SmartFoxManager.Instance.userId = values[0];
                upTo = values[1];
                clanChatUpTo = values[2];
                string banned = values[3];
                string chatenabled = values[4];
                string gm = values[5];
                string admin = values[6];
                string rankid = values[7];
                SmartFoxManager.Instance.rankId = int.Parse(rankid);
                string clanid = values[8];
                SmartFoxManager.Instance.myClanId = int.Parse(clanid);
                string savings = values[9];
                SmartFoxManager.Instance.savings = int.Parse(savings);
                string clanname = values[10];
                SmartFoxManager.Instance.myClanName = clanname;
                ServerList.waitSeconds = int.Parse(values[11]);
                // Polling starts only when chat is enabled and the user is not banned; otherwise
                // the start request retries after 30 s.
                if (chatenabled == "1" && banned == "0")
                {
                    if (!string.IsNullOrEmpty(clanname))
                    {
                        IUIListObject item = clanScrollList.CreateItem(chatItem, 0);
                        item.Data = "0";
                        UIButton[] bts = item.gameObject.GetComponentsInChildren<UIButton>(true);
                        // Of the first two buttons, the one named "BgBt" gets the welcome text.
                        UIButton bt = bts[0].name == "BgBt" ? bts[0] : bts[1];
                        bt.Text = "Welcome to " + clanname;
                    }
                    StartCoroutine(getMessages(true));
                }
                else
                {
                    yield return new WaitForSeconds(30);
                    StartCoroutine(getStartID());
                }
            } else {
                SmartFoxManager.LogError("there was a problem getting the start ID:"+ w.error);
                // After an HTTP error the start request retries after 3 s.
                yield return new WaitForSeconds(3);
                StartCoroutine(getStartID());
            }
        }
    }
    /// <summary>
    /// True only for the user's own clan id combined with a clan rank above 3. getMessages shows
    /// squadron status messages (type 1) only when this holds.
    /// </summary>
    private bool canEditSquadron(string clanid)
    {
        return clanid == ""+SmartFoxManager.Instance.myClanId && SmartFoxManager.Instance.myClanRankId>3;
    }
    /// <summary>
    /// Records are seven lines each: message id, clan id, user id, username, text, seconds ago,
    /// type. repeat true keeps a 10-second loop going; sendMessage passes false for a single
    /// refresh.
    /// </summary>
    private IEnumerator getMessages(bool repeat)
    {
        if (upTo != null && clanChatUpTo != null)
        {
            while (gettingMessage)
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
                if (string.IsNullOrEmpty(w.error))
                {
                    string[] values = w.text.Split(new string[] { "\n" }, StringSplitOptions.None);
                    int i = 0;
                    String globprev = string.Empty;
                    String squadprev = string.Empty;
                    for (i = 0; i <= values.Length-6; )
                    {

                        // A clan id of "-1" marks a world message; any other value is treated as a
                        // squadron message.
                        if (values[i+1] != "-1")
                        {
                            bool smooth = clanScrollList.Count>1;
                            string msgid = values[i++];
                            string clanid = values[i++];
                            string userid = values[i++];
                            // Taken before i moves on: values[i] is the username and values[i + 1]
                            // the text.
                            clanChatLines.Add(values[i] + ">" + values[i + 1]);

                            string username = values[i++];
                            string msg = values[i++];
                            int secondsAgo = int.Parse(values[i++]);
                            int msgtype = int.Parse(values[i++]);
                            
                            // Type 1 advances the squadron status cursor; every other type
                            // advances the squadron chat cursor.
                            if (msgtype == 1)
                            {
                                clanStatusUpTo = msgid;
                            }
                            else
                            {
                                clanChatUpTo = msgid;
                            }
                            
                            if (msgtype != 1 || canEditSquadron(clanid))
                            {
                                // Within one reply, a type-0 message whose text repeats the
                                // previous squadron message is skipped. squadprev resets with each
                                // reply.
                                if (msg!=squadprev || msgtype!=0){
                                    squadprev = msg;
									// With world chat disabled, only messages of non-zero type are
									// shown.
									if (msgtype!=0 || SmartFoxManager.Instance.EnabledWorldChat){
		                                IUIListObject item = clanScrollList.CreateItem(chatItem, 0, smooth);
		                                    
		                                ChatItem chat = item.gameObject.GetComponent<ChatItem>();
		                                    chat.SetItem(username, userid, msg, msgtype, secondsAgo, clanid);
		                                    // Tapping a plain chat message calls activateBt, which
		                                    // reveals that item's Info button.
		                                    if (msgtype == 0)
		                                        chat.msg.AddValueChangedDelegate(activateBt);
		                                    
		                                    item.Data = chat;
									}
                                }
                            }
                            // A squadron message arriving while the world tab is shown tints the
                            // squadron button.
                            if (SmartFoxManager.Instance.EnabledWorldChat && globalChat)
                            {
                                btSquadronChat.Color = changedColor;
                                btSquadronChat.spriteText.Color = changedColor;
                            }
                        }
                        else
                        {
                            bool smooth = scrollList.Count>1;
                            upTo = values[i++];
                            string clanid = values[i++];
                            string userid = values[i++];
                            chatLines.Add(values[i] + ">" + values[i + 1]);

                            string username = values[i++];
                            string msg = values[i++];
                            int secondsAgo = int.Parse(values[i++]);
                            
                            
                            int msgtype = int.Parse(values[i++]);
                            
                            if (msgtype != 0)
                            {
                                // World messages of any non-zero type also advance the status
                                // cursor; upTo is always advanced.
                                statusUpTo = upTo;
                            }
                            
                            // Any world message repeating the previous text in this reply is
                            // skipped, whatever its type.
                            if (msg!=globprev){
                                globprev = msg;
								if (msgtype!=0 || SmartFoxManager.Instance.EnabledWorldChat){
	                                IUIListObject item = scrollList.CreateItem(chatItem, 0, smooth);
	                                    
	                                ChatItem chat = item.gameObject.GetComponent<ChatItem>();
	                                chat.SetItem(username, userid, msg, msgtype, secondsAgo);
		                            if (msgtype == 0)
		                                chat.msg.AddValueChangedDelegate(activateBt);
		                            
		                            item.Data = chat;
								}
                            }
                            
                            if (SmartFoxManager.Instance.EnabledWorldChat && !globalChat)
                            {
                                btChat.Color = changedColor;
                                btChat.spriteText.Color = changedColor;
                            }
                        }
                    }
                    
                }
                else
                {
                    SmartFoxManager.LogError("error getting messages:"+ w.error);
                }
                
            }
            // The guard is released before the 10 s wait, so a send-triggered fetch can run while
            // the loop sleeps.
            scrollList.RepositionItems();
            clanScrollList.RepositionItems();
            gettingMessage = false;
            yield return new WaitForSeconds(10);
            if (repeat)
            {
                StartCoroutine(getMessages(true));
            }
        }
    }
    
    /// <summary>
    /// Ends the "ReportSent" display, hides any revealed Info button and lets the chat handlers
    /// respond again.
    /// </summary>
    public void reactivateReport()
    {
        sendingReport = false;
        if (tempBt != null)
        {
            tempBt.gameObject.SetActive(false);
            tempBt = null;
        }
        ignoringClicks = false;
    }
    
    /// <summary>
    /// The first tap on an item reveals the button stored in its Data. A second tap on the same
    /// item opens ProfileSearch for the user id of the ChatItem in that button's Data.
    /// </summary>
    public void activateBt(IUIObject obj)
    {
        if (ignoringClicks)
            return;
        
        if (tempBt == obj.Data)
        {
            panel.BringIn("ProfileSearch");
            profileSearch.LoadPilotInfo(((ChatItem)tempBt.Data).userid);

        }else{

            if (tempBt!=null) tempBt.gameObject.SetActive(false);
            tempBt = (UIButton)obj.Data;
            tempBt.gameObject.SetActive(true);
            tempBt.Text = "Info";
        }
    }
    
   
    /// <summary>
    /// Data holds the reported user. Setting ignoringClicks pauses the chat handlers until
    /// reactivateReport runs after the dialog closes.
    /// </summary>
    public void reportThisGuy(IUIObject obj)
    {
        
            if (obj.Data != null && !ignoringClicks)
            {
                ignoringClicks = true;
                report = (string)obj.Data;
                reportInfo = string.Empty;
            }
    }
    
    public void Send()
    {
        StartCoroutine(sendMessage());
    }
    
    /// <summary>
    /// Attaches every line of the active tab received since the last enable. Failures are only
    /// logged.
    /// </summary>
    private IEnumerator SendReport(string reportedUser, string reason)
    {
        SmartFoxManager.Log("Sending report for:" + reportedUser);
        WWWForm form = new WWWForm();
        form.AddField("lang", LanguageScript.Instance.defaultLanguage);
        form.AddField("reportedUser", reportedUser);
        form.AddField("whoReported", SmartFoxManager.Instance.userId);
        form.AddField("reason", reason);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        if (globalChat)
        {
            foreach (string str in chatLines)
                sb.AppendLine(str);
        }
        else
        {
            foreach (string str in clanChatLines)
                sb.AppendLine(str);
        }
        form.AddField("chat", sb.ToString());
        
        using (WWW w = new WWW(sendReportURL, form)) {
            yield return w;
            if (!string.IsNullOrEmpty(w.error))
            {
                SmartFoxManager.LogError("error sending report:"+ w.error);
            }
        }
    }
    
    /// <summary>
    /// A userId of "0" only gets a "SelectZoneRight" notice. With world chat disabled, both tabs
    /// refuse to send. Placeholder text is never posted.
    /// </summary>
    private IEnumerator sendMessage()
    {
        if (SmartFoxManager.Instance.userId != "0")
        {
            
            if (!SmartFoxManager.Instance.EnabledWorldChat)
            {
                if (globalChat)
                {
                    IUIListObject item = scrollList.CreateItem(chatItem, 0);
                    item.Data = "0";
                    ChatItem bt = item.gameObject.GetComponent<ChatItem>();
                    bt.msg.Text = LanguageScript.Instance.getLanguage("WorldChatDisabled");
                    formMessage.Text = string.Empty;
                }
                else
                {
                    IUIListObject item = clanScrollList.CreateItem(chatItem, 0);
                    item.Data = "0";
                    ChatItem bt = item.gameObject.GetComponent<ChatItem>();
                    bt.msg.Text = LanguageScript.Instance.getLanguage("WorldChatDisabled");
                    formClanMessage.Text = string.Empty;
                }
                
            }
            else
            {
                String message = globalChat?formMessage.Text:formClanMessage.Text;
                
                if (message != LanguageScript.Instance.getLanguage("PushToChat"))
                {
                    WWWForm form = new WWWForm();
                    form.AddField("lang", LanguageScript.Instance.defaultLanguage);
                    form.AddField("nickname", SmartFoxManager.Instance.userId);
                    form.AddField("message", message);
                    
                    if (globalChat)
                    {
                        // A clan id of -1 sends to world chat; the squadron tab sends the user's
                        // own myClanId. The field is cleared before the request finishes.
                        form.AddField("clanid", -1);
                        formMessage.Text = string.Empty;
                    }
                    else
                    {
                        form.AddField("clanid", SmartFoxManager.Instance.myClanId);
                        formClanMessage.Text = string.Empty;
                    }
                
                    using (WWW w = new WWW(sendURL, form)) {
                        yield return w;
                        if (string.IsNullOrEmpty(w.error)) {
                            // On success a single fetch shows the new message without waiting for
                            // the 10-second loop.
                            StartCoroutine(getMessages(false));
                        }
                        else
                        {
                            SmartFoxManager.LogError("error sending message:"+ w.error);
                        }
                    }
                }
                else
                {
                    if (globalChat)
                        formMessage.Text = string.Empty;
                    else
                        formClanMessage.Text = string.Empty;
                }
            }
        
        }
        else
        {

            if (globalChat)
            {
                IUIListObject item = scrollList.CreateItem(chatItem, 0);
                item.Data = "0";
                ChatItem bt = item.gameObject.GetComponent<ChatItem>();
                bt.msg.Text = LanguageScript.Instance.getLanguage("SelectZoneRight");
                formMessage.Text = string.Empty;
            }
            else
            {
                IUIListObject item = clanScrollList.CreateItem(chatItem, 0);
                item.Data = "0";
                ChatItem bt = item.gameObject.GetComponent<ChatItem>();
                bt.msg.Text = LanguageScript.Instance.getLanguage("SelectZoneRight");
                formClanMessage.Text = string.Empty;
            }
        }
    }
}
