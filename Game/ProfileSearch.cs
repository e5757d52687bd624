/*
 * A profile-search screen that posts the search text to a server, fills a scroll list with one row
 * per pilot returned, and shows the chosen pilot's details in a header. Picking a row first copies
 * that row's cached stats, then requests the full pilot record. Viewers in the same squadron with
 * enough rank can open an edit panel to change a member's rank or kick them, and both actions post
 * to one squadron endpoint. Every network coroutine shares the gettingMessage flag as a
 * one-at-a-time lock, checking it again every half second until it is free. Keyboard and
 * controller navigation moves a wrapped tabIndex over myButtons, and the edit button is added to
 * or removed from that list as permissions change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfileSearch : MonoBehaviour {
	
	/// <summary>
	/// Static, so once created, every instance shares the same alert, parented under whichever
	/// instance first read the alert property.
	/// </summary>
	public static AlertScript alertScript = null;
	
	/// <summary>
	/// Created on first use from alertPrefab, placed at the parent's origin with unit scale and
	/// left hidden; later reads return the same instance.
	/// </summary>
	public AlertScript alert {
		get {
			if (alertScript == null) {
				GameObject alertObject = (GameObject) GameObject.Instantiate(alertPrefab);
				alertObject.transform.parent = this.transform;
				alertObject.transform.localPosition = new Vector3(0,0,0);
				alertObject.transform.localScale = Vector3.one;
				alertScript = alertObject.GetComponent<AlertScript>();
				alertObject.SetActive(false);
			}
			return alertScript;
		}
	}
	
	public GameObject alertPrefab;
	
	/// <summary>
	/// Backing value for tabIndex, stored already reduced modulo the button count.
	/// </summary>
	private int tabIndexValue;

	public GameObject header;
	
	public AutoSpriteControlBase insertionButton;
	
	public AutoSpriteControlBase[] buttons;
	/// <summary>
	/// Navigation order for next/prev input, rebuilt from buttons on each enable; the edit button
	/// is inserted into it or removed from it at runtime.
	/// </summary>
	public List<AutoSpriteControlBase> myButtons;

	public AutoSpriteControlBase[] rankButtons;

	public UIStateToggleBtn cbAcceptReject;
	public UIStateToggleBtn cbExpelMember;
	public UIStateToggleBtn cbModifySquadron;

	public GameObject editPanel;
	public GameObject profileInfoTab;
	public GameObject kickPanel;
	public GameObject switchOwnerPanel;
	public GameObject buttonsPanel;
	
	public SpriteText lbRankSquadron;
	public SpriteText lbName;
	public SpriteText lbName2;
	public SpriteText lbRankName;
	public SpriteText lbRankName2;
	public SpriteText lbSquadronName;
	public SpriteText lbLastSeen;
	public SpriteText lbRanking2;
	public SpriteText lbSquadronRanking2;
	public SpriteText lbKills2;
	public SpriteText lbHangars2;
	public SpriteText lbDeaths2;
	public SpriteText lbWon2;
	
	public UIButton editButton;
	public UIButton kickButton;
	public MainMenu menu;
	public UIPanelManager panel;
	/// <summary>
	/// Shared by kick and rank saving; the actiontype form field tells the two requests apart.
	/// </summary>
	private static string joinSquadronURL = SmartFoxManager.parentUrl + "/server/joinsquadron.php";

	private static string getURLfriendslist = SmartFoxManager.parentUrl + "/server/friendslist.php";

	private static string getURLProfileList = SmartFoxManager.parentUrl + "/server/pilotlist.php";
	public UIScrollList clanScrollList;
	
	public GameObject profileItem;
	public GUISkin myskin;
	private Font cinemaFont;

	private static string pilotInfoUrl = SmartFoxManager.parentUrl + "/server/pilotInfo.php";
	public UITextField formMessage;
	
	private string selectedUserId;
	/// <summary>
	/// Rank picked in the edit panel, which is what SaveRank sends; selectedRankId holds the
	/// pilot's current rank.
	/// </summary>
	private int selectedRank = 1;
	/// <summary>
	/// -1 means the selected pilot belongs to no squadron.
	/// </summary>
	private int selectedClanId = -1;
	private int selectedRankId = 1;
	private string report;
	private string reportInfo = string.Empty;
	private bool ignoringClicks;
	private bool sendingReport;
	/// <summary>
	/// Busy flag that serializes every request coroutine; Send refuses to start while it is set.
	/// </summary>
	private bool gettingMessage;
	
	/// <summary>
	/// The getter reapplies the modulo so the index stays in range if myButtons shrank after the
	/// value was stored. With 5 buttons, setting -1 stores 4.
	/// </summary>
	private int tabIndex {
		get {
			return mod(tabIndexValue, myButtons.Count);
		}
		set {
			tabIndexValue = mod(value, myButtons.Count);
		}
	}
	
	/// <summary>
	/// C# % keeps the dividend's sign, so -1 % 5 is -1; adding m turns that into 4, giving a true
	/// wrap-around.
	/// </summary>
	private int mod(int x, int m) {
	    int r = x%m;
	    return r<0 ? r+m : r;
	}
	
	void OnEnable()
	{
		header.SetActive(false);

		if (alertScript != null)
		{
			alertScript.gameObject.SetActive(false);
		}
		
		selectedUserId = null;
		selectedClanId = -1;
		selectedRankId = 1;
		gettingMessage = false;
		ignoringClicks = false;	
		// Must be rebuilt before activateEditButton and SelectButton below, which both work on
		// this list.
		myButtons = new List<AutoSpriteControlBase>(buttons);
		// Clearing the field first makes the Send below search with an empty string.
		formMessage.Text = string.Empty;
		// SetCommitDelegate installs the search handler here, and the global chat handler is added
		// to it further down, so a commit runs both.
		formMessage.SetCommitDelegate(MyCommitDelegate);
		formMessage.AddFocusDelegate(MyFocusDelegate);

		lbName.Text = string.Empty;
		lbName2.Text = string.Empty;
		lbLastSeen.Text = string.Empty;
		lbRankName.Text = string.Empty;
		lbRankName2.Text = string.Empty;
		lbSquadronName.Text = string.Empty;
		lbRanking2.Text = "-";
		lbSquadronRanking2.Text = "-";
		lbKills2.Text = "-";
		lbHangars2.Text = "-";
		lbDeaths2.Text = "-";
		lbWon2.Text = "-";
		activateEditButton(false);
		editPanel.SetActiveRecursively(false);
		Send();

		formMessage.AddCommitDelegate(commitDelegateGlobalChat);
		tabIndex = 0;
		SelectButton();
	}
	
	/// <summary>
	/// Invoke delays the reselection by one second instead of selecting at once.
	/// </summary>
	public void commitDelegateGlobalChat(IKeyFocusable control)
	{
		SmartFoxManager.LogError("commit delegate global chat");
		if (control == formMessage)
		{
			// nos movemos arriba en el tabindex, y seleccionamos el ultimo botón
			tabIndex--;
			Invoke("SelectButton", 1);
		}	
	}
	
	/// <summary>
	/// Only UIButton entries get the OVER or NORMAL visual state, but the current entry receives
	/// input focus whatever its type.
	/// </summary>
	public void SelectButton() {
		foreach (AutoSpriteControlBase button in myButtons) {
			if (button is UIButton) {
				((UIButton)button).SetControlState(myButtons[tabIndex] == button ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
			}
			if (myButtons[tabIndex]==button)
			{
				UIManager.instance.FocusObject = myButtons[tabIndex];
				
			}	
		}
	}
		
	/// <summary>
	/// Kicking is refused for yourself or when you have no squadron. Otherwise the target must be
	/// in your squadron, your rank must exceed 3 and be strictly above theirs: you at 5 and the
	/// target at 4 gives true, both at 4 gives false.
	/// </summary>
	private bool canKick(string userid, int clanid, int rankid)
	{
		if (userid == SmartFoxManager.Instance.userId || SmartFoxManager.Instance.myClanId == -1)
		{
			return false;
		}
		return (clanid == SmartFoxManager.Instance.myClanId && SmartFoxManager.Instance.myClanRankId > 3 && SmartFoxManager.Instance.myClanRankId > rankid);
	}
	
	/// <summary>
	/// Same rules as canKick except that the target's rank is not compared.
	/// </summary>
	private bool canEdit(string userid, int clanid)
	{
		if (userid == SmartFoxManager.Instance.userId || SmartFoxManager.Instance.myClanId == -1)
		{
			return false;
		}
		return (clanid == SmartFoxManager.Instance.myClanId && SmartFoxManager.Instance.myClanRankId > 3);
	}
	
	
	/// <summary>
	/// Unhooks the three delegates added in OnEnable so that enabling again does not register them
	/// twice.
	/// </summary>
	public void OnDisable()
	{
		selectedUserId = null;
		selectedClanId = -1;
		selectedRankId = 1;
		formMessage.RemoveCommitDelegate(commitDelegateGlobalChat);
		clanScrollList.ClearList(true);
		formMessage.RemoveCommitDelegate(MyCommitDelegate);
		formMessage.RemoveFocusDelegate(MyFocusDelegate);
	}
	
	/// <summary>
	/// On TV, steps tabIndex backward until it points at the focused field, jumping two at a time
	/// past a different text field just before it.
	/// </summary>
	void MyFocusDelegate(UITextField field)
	{
		if (ignoringClicks)
		{
			return;
		}
		if (SmartFoxManager.isTV)
		{
			// store previous object before clicking on textfield to switch back to it later	
			while (myButtons[tabIndex]!=field) 
			{
				if (myButtons[mod(tabIndex-1, myButtons.Count)] is UITextField && myButtons[mod(tabIndex-1, myButtons.Count)]!=field)
				{
					tabIndex -= 2;
				}
				else {
					tabIndex--;
				}
			}
		}
	}
	
	void MyCommitDelegate(IKeyFocusable field)
	{
		if (ignoringClicks)
		{
			return;
		}
		if (field == formMessage)
		{
			// if has text, execute Search
			string textMessage = field.Content.Trim();
			if (textMessage.Length > 0)
			{
				Send();
			}
		}
	}

	public void GoToForum()
	{
		GameManager.Instance().PlayClick();
		InputManager.OpenURL(SmartFoxManager.forumUrl);
	}


	/// <summary>
	/// Only opens the confirmation panel; ConfirmedKick sends the request.
	/// </summary>
	public void Kick()
	{
		GameManager.Instance().PlayClick();
		if (selectedUserId == null)
		{
			return;
		}
		kickPanel.SetActiveRecursively(true);
		buttonsPanel.SetActive(false);
	}
	
	public void CancelKick()
	{
		GameManager.Instance().PlayClick();
		kickPanel.SetActive(false);
		buttonsPanel.SetActive(true);
	}
	
	public void ConfirmedKick()
	{
		GameManager.Instance().PlayClick();
		if (selectedUserId == null)
		{
			return;
		}
		SmartFoxManager.Log("kicking from squadron pilot id:[" + selectedUserId +"]");
		StartCoroutine(kickFromSquadron(selectedUserId));
	}
		
	public void Edit()
	{
		GameManager.Instance().PlayClick();
		SmartFoxManager.LogError("edit pressed:" + selectedUserId);
		if (selectedUserId == null)
		{
			return;
		}
		SmartFoxManager.LogError("activating:" + selectedUserId);
		activateEditPanel(true);
	}
	
	/// <summary>
	/// Waits for the shared lock, then posts the kick along with the viewer's credentials. On
	/// success it clears the squadron label. Either way it closes the kick panel and restores the
	/// buttons before releasing the lock.
	/// </summary>
	IEnumerator kickFromSquadron(string kickid)
	{
		while (gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("version", 1);
		form.AddField("iduser", SmartFoxManager.Instance.userId);
		form.AddField("kickid", kickid);
		form.AddField("actiontype", "kick");
		form.AddField("squadid", SmartFoxManager.Instance.myClanId);
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		using (WWW w = new WWW(joinSquadronURL, form)) {
			yield return w;
			if (string.IsNullOrEmpty (w.error)) {
				lbSquadronName.Text = string.Empty;
			} else {
				SmartFoxManager.LogError("error:" + w.error);		
			}
			kickPanel.SetActive(false);
			buttonsPanel.SetActive(true);
		}
		gettingMessage = false;
	}

	public void LoadPilotInfo(string userid)
	{
		if (ignoringClicks)
		{
			return;
		}
		GameManager.Instance().PlayClick();
		StartCoroutine(loadPilotInfo(userid));
	}


	/// <summary>
	/// Acts only when a pilot is selected and it is not the viewer, comparing the ids as strings.
	/// The request starts only after the alert is accepted.
	/// </summary>
	public void AddFriend()
	{
		GameManager.Instance().PlayClick();
		if (selectedUserId != null && selectedUserId != (string.Empty + SmartFoxManager.Instance.userId))
		{
			alert.ShowAlert(true, "Are you sure you want to request this pilot's friendship?");
			alert.accepted += () => {
				StartCoroutine(getFriendsList("add", 1));
				return;
			};
		}
	}

	/// <summary>
	/// The first non-empty response line picks the message: full, already or ok. Any other reply
	/// shows nothing. friendid and list are sent only for the add operation.
	/// </summary>
	IEnumerator getFriendsList(string operation, int accepted)
	{
		while (gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("version", 1);
		form.AddField("operation", operation);
		form.AddField("accepted", accepted);
		if (operation == "add")
		{
			form.AddField("friendid", selectedUserId);
			form.AddField("list", 0);
		}
		
		SmartFoxManager.addLoginInfo(form);
		
		using (WWW w = new WWW(getURLfriendslist, form)) {
			yield return w;
			if (string.IsNullOrEmpty (w.error)) {
				// 2. convertir los datos a la lista
				string[] list = w.text.Split(new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);	
			
				// 4. mostrar los elementos 
				if (list[0].Trim() == "full")
				{
					alert.ShowAlert(false, "Your friend list is full. We can't add more friends.");
				}
				else if (list[0].Trim() == "already")
				{
					alert.ShowAlert(false, "You've already sent a request to this pilot.");
				}
				else if (list[0].Trim() == "ok")
				{
					alert.ShowAlert(false, "The request has been sent.");
				}

			} else {
				SmartFoxManager.LogError("error getting messages:" + w.error);		
			}
		}
		gettingMessage = false;
	}

	/// <summary>
	/// The reply is newline-separated in a fixed order: ranking, squadron ranking (0 shows "-"),
	/// days since last seen, name, rank name, rank id, kills, hangars, deaths, alive time
	/// (skipped), wins, clan id, grade (skipped), clan name, rank id, and one skipped field. An
	/// empty reply leaves the header unchanged.
	/// </summary>
	IEnumerator loadPilotInfo(string userid)
	{
		while (gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("version", 1);
		form.AddField("iduser", userid);
		
		using (WWW serverWWW = new WWW(pilotInfoUrl, form)) {
			yield return serverWWW;
			if (string.IsNullOrEmpty (serverWWW.error)) {
				string serverlistContent = serverWWW.text;
				if (!string.IsNullOrEmpty(serverlistContent))
				{
					header.SetActive(true);
					string [] list = serverlistContent.Split('\n');
					int index = 0;
					lbRanking2.Text = list[index++];
					string squadronranking = list[index++];
					if (squadronranking != "0")
					{
						lbSquadronRanking2.Text = squadronranking;
					}
					else
					{
						lbSquadronRanking2.Text = "-";
					}
					int seenDaysAgo = int.Parse(list[index++]);
					lbName.Text = list[index++];
					lbName2.Text = lbName.Text;
					string rankName = list[index++];
					int rankId = int.Parse(list[index++]);
					lbRankName.Text = rankName + " (" + rankId + ")";
					lbRankName2.Text = lbRankName.Text;

					int kills = int.Parse(list[index++]);
					// "#,0" adds group separators, so 12345 becomes 12,345 under an English
					// culture.
					lbKills2.Text = kills.ToString("#,0");
					int hangars = int.Parse(list[index++]);
					lbHangars2.Text = hangars.ToString("#,0");
					int deaths = int.Parse(list[index++]);
					lbDeaths2.Text = deaths.ToString("#,0");
					index++; //alivetime ignore
					int wins = int.Parse(list[index++]);
					lbWon2.Text = wins.ToString("#,0");
					
					int clanId = int.Parse(list[index++]);
					index++; // myclangrade
					// The selection is updated only after every earlier field parsed, so a
					// malformed reply that throws leaves the old selection in place.
					selectedUserId = userid;
					selectedClanId = clanId;
					
					string clanName = list[index++];
					// Last seen is worked out only for pilots in a squadron, and calculateLastSeen
					// further limits it to the viewer's own squadron.
					if (clanId != -1)
					{
						lbSquadronName.Text = clanName;
						lbLastSeen.Text = calculateLastSeen(clanId, seenDaysAgo);
					}
					else
					{
						lbLastSeen.Text = string.Empty;
						lbSquadronName.Text = string.Empty;
					}
					selectedRankId = int.Parse(list[index++]);
					index++; // hangareel predefinido
					// Edit rights are recomputed from the freshly loaded clan id.
					activateEditButton(canEdit(userid, clanId));					

				}
				
			} else {
				SmartFoxManager.LogError("Error getting server list:" + serverWWW.error);		
			}
		}
		gettingMessage = false;
	}
	
	/// <summary>
	/// Scales from a 480-wide to a 1024-wide layout: 240 becomes 512.
	/// </summary>
	private float CalcWidth(float width)
	{
		return width*1024/480;
	}
	
	/// <summary>
	/// Scales from a 320-high to a 768-high layout: 160 becomes 384.
	/// </summary>
	private float CalcHeight(float height)
	{
		return height*768/320;
	}
	
	public void Back()
	{
		GameManager.Instance().PlayClick();
		// While the alert is showing, Back is ignored so the alert is not left behind.
		if (alert.Visible)
			return;
		panel.BringIn("ProfileEnter");
	}
	
	public void BuyPoints()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("PurchasePoints");
	}
	
	public void Play()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("ServersScreen");
	}
	
	public void PilotsPressed()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("FriendList");
	}
	
	public void SquadronBt()
	{
		GameManager.Instance().PlayClick();
		panel.BringIn("SquadronEntry");	
	}

	public void OnGUI()
	{
		if (InputManager.IsOnGUIBackPressed())
		{
			Back();
		}
		// Navigation is skipped while the text field has focus so that typing keys are not taken
		// as moves. Next moves backward and prev moves forward through the list, and each skips
		// inactive buttons with wrap-around.
		if (!formMessage.HasFocus())
		{
			if (InputManager.nextPressed())
			{
				tabIndex--;
				
				while (!myButtons[tabIndex].gameObject.activeSelf)
				{	
					tabIndex--;
				}
				
				SelectButton();
			}
			else if (InputManager.prevPressed())
			{
				tabIndex++;
				while (!myButtons[tabIndex].gameObject.activeSelf)
				{	
					tabIndex++;
				}				
				SelectButton();
			}
		}
	}

	/// <summary>
	/// Puts in a single "Loading..." placeholder row with null data, so clicking it only hides the
	/// header, then starts the search with the trimmed text.
	/// </summary>
	public void Send()
	{
		if (ignoringClicks)
		{
			return;
		}
		if (gettingMessage)
		{
			return;
		}
		clanScrollList.ClearList(true);
		IUIListObject item = clanScrollList.CreateItem(profileItem);
		item.Data = null;			
		ProfileInfoItem[] bts = item.gameObject.GetComponentsInChildren<ProfileInfoItem>(true);
		bts[0].playerName.Text = "Loading...";
		bts[0].rankName.Text = "Loading...";
		bts[0].rankNumber.Text = "-";
		bts[0].button.Data = null;
		StartCoroutine(getProfileList(formMessage.Text.Trim()));
	}
	
	/// <summary>
	/// Empty for no squadron or for a squadron other than the viewer's. Otherwise 0 gives Today, 1
	/// gives Yesterday, and 3 gives "Last Seen: 3 days ago.".
	/// </summary>
	private string calculateLastSeen(int clanid, int days)
	{
		if (clanid == -1)
		{
			return string.Empty;
		}
		if (clanid != SmartFoxManager.Instance.myClanId)
		{
			return string.Empty;
		}
		if (days == 0)
		{
			return "Last Seen: Today";
		}
		if (days == 1)
		{
			return "Last Seen: Yesterday";
		}
		return "Last Seen: " + days + " days ago.";
	}
	
	/// <summary>
	/// Uses protocol version 2. Blank lines are removed before parsing. A first line of "none"
	/// shows a single None row. Otherwise each record is read in order as rank number, days seen,
	/// squadron ranking, name, rank name, rank id, kills, hangars, deaths, alive time, wins, clan
	/// id, clan name slot and user id, so each pass of the loop consumes 14 entries.
	/// </summary>
	IEnumerator getProfileList(string search)
	{
		while (gettingMessage) {
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("version", 2);
		form.AddField("search", search);
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);

		using (WWW w = new WWW(getURLProfileList, form)) {
			yield return w;
			if (string.IsNullOrEmpty (w.error)) {
				// Removes the Loading placeholder before the results are added.
				clanScrollList.ClearList(true);

				// 2. convertir los datos a la lista
				string[] list = w.text.Split(new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);	
			
				// 4. mostrar los elementos 
				if (list[0].Trim() == "none")
				{
				 	// no hay elementos, mostrar etiqueta
					IUIListObject item = clanScrollList.CreateItem(profileItem);
					item.Data = null;			
					ProfileInfoItem[] bts = item.gameObject.GetComponentsInChildren<ProfileInfoItem>(true);
					
					bts[0].playerName.Text = "None";
					bts[0].rankName.Text = string.Empty;
					bts[0].rankNumber.Text = "-";
					bts[0].button.Data = null;								
				
				}
				else
				{
					for (int i = 0; i <= list.Length-13; /*incremento interno*/)
					{
						IUIListObject item = clanScrollList.CreateItem(profileItem);
						ProfileInfoItem[] bts = item.gameObject.GetComponentsInChildren<ProfileInfoItem>(true);						
						bts[0].rankNumber.Text = list[i++];
						bts[0].lastSeenDaysAgo = int.Parse(list[i++]);
						
						string squadronranking = list[i++];
						if (squadronranking != "0")
						{
							// This writes the header label, not the row, so the last non-zero
							// value in the list is what stays.
							lbSquadronRanking2.Text = squadronranking;
						}						
						
						bts[0].playerName.Text = list[i++];
						string rankName = list[i++];
						int rankId = int.Parse(list[i++]);
						bts[0].rankName.Text = rankName + " (" + rankId + ")";
						int kills = int.Parse(list[i++]);
						bts[0].kills = kills.ToString("#,0");
						int hangars = int.Parse(list[i++]);
						bts[0].hangars = hangars.ToString("#,0");
						int deaths = int.Parse(list[i++]);
						bts[0].deaths = deaths.ToString("#,0");
						i++; // alive time ignore
						int wins = int.Parse(list[i++]);
						bts[0].won = wins.ToString("#,0");

						int clanId = int.Parse(list[i++]);
						bts[0].clanid = clanId;
						// A clan id of -1 still uses up the clan name slot, but the stored name is
						// empty.
						if (clanId != -1)
						{
							string clanName = list[i++];
							bts[0].clanname = clanName;

						}
						else
						{
							i++;	// avoid empty string
							bts[0].clanname = string.Empty;
						}				
									
						
						string userid = list[i++];
						item.Data = userid;						
						bts[0].userid = userid;
						// button.Data holds the row component itself so pilotSelectedBt can read
						// its cached fields back; item.Data keeps only the user id.
						bts[0].button.AddValueChangedDelegate(pilotSelectedBt);
						bts[0].button.Data = bts[0];
					}
				}
			} else {
				clanScrollList.ClearList(true);
				SmartFoxManager.LogError("error getting messages:" + w.error);		
			}
		}
		// Runs on success and on error alike, after the list changed.
		clanScrollList.RepositionItems();
		
		gettingMessage = false;
	}
	
	/// <summary>
	/// Rows with null data (the placeholders) hide the header. Otherwise the row's cached stats
	/// fill the header at once, and loadPilotInfo then overwrites them with the full record. An
	/// empty rankId falls back to rank 1.
	/// </summary>
	public void pilotSelectedBt(IUIObject obj)
	{
		GameManager.Instance().PlayClick();
		if (ignoringClicks)
		{
			return;
		}
		selectedUserId = null;
		if (obj.Data != null)
		{
			header.SetActive(true);
			ProfileInfoItem item = (ProfileInfoItem)obj.Data;
			lbRanking2.Text = item.rankNumber.Text;
			lbName.Text = item.playerName.Text;
			lbName2.Text = lbName.Text;
			lbRankName.Text = item.rankName.Text;
			lbRankName2.Text = lbRankName.Text;			
			lbKills2.Text = item.kills;
			lbHangars2.Text = item.hangars;
			lbDeaths2.Text = item.deaths;
			lbWon2.Text = item.won; 
			lbSquadronName.Text = item.clanname;
			lbLastSeen.Text = calculateLastSeen(item.clanid, item.lastSeenDaysAgo);
			selectedUserId = item.userid;
			selectedClanId = item.clanid;
			if (string.IsNullOrEmpty(item.rankId))
			{
				selectedRankId = 1;
			}
			else
			{
				selectedRankId = int.Parse(item.rankId);
			}
			activateEditButton(canEdit(selectedUserId, selectedClanId));
			StartCoroutine(loadPilotInfo(item.userid));
		}
		else
		{
			header.SetActive(false);
		}
	}

	/// <summary>
	/// Ranks 5 to 2 have their own names; 1 and any other value give Lieutenant.
	/// </summary>
	private string getRankName(int rankid)
	{
		if (rankid == 5)
		{
			return "Marshal of the Royal Air Force";
		}
		if (rankid == 4)
		{
			return "Air Marshal";
		}
		if (rankid == 3)
		{
			return "Group Captain";
		}
		if (rankid == 2)
		{
			return "Wing Commander";	
		}
		return "Lieutenant";
	}
	
	/// <summary>
	/// Resets selectedRank to the pilot's current rank, then hides the rank buttons the viewer may
	/// not assign. Below rank 4 every button is hidden. Below rank 5, indexes 3 and 4 and the
	/// viewer's own rank index are hidden, so a rank 4 viewer keeps indexes 0 to 2. rankButtons
	/// needs at least five entries. Finally the toggles are preset through the method for the
	/// current rank.
	/// </summary>
	private void activateEditPanel(bool activate)
	{
		selectedRank = selectedRankId;
		if (activate)
		{
			editPanel.SetActiveRecursively(true);
			profileInfoTab.SetActive(false);
			
			kickButton.gameObject.SetActive(canKick(selectedUserId, selectedClanId, selectedRankId));
			kickPanel.SetActive(false);	
			switchOwnerPanel.SetActive(false);
			
			if (SmartFoxManager.Instance.myClanRankId < 4)
			{
				for (int i=0; i<rankButtons.Length; i++)
				{
					rankButtons[i].gameObject.SetActiveRecursively(false);
				}
			}
			if (SmartFoxManager.Instance.myClanRankId != 5)
			{
				rankButtons[4].gameObject.SetActiveRecursively(false);
				rankButtons[SmartFoxManager.Instance.myClanRankId].gameObject.SetActiveRecursively(false);
			}
			if (SmartFoxManager.Instance.myClanRankId < 5)
			{
				rankButtons[3].gameObject.SetActiveRecursively(false);
			}
			
			
			
			
			lbName2.Text = lbName.Text;
			lbRankName2.Text = getRankName(selectedRankId);
			
			if (selectedRankId == 5)
			{
				rankMoraf();
			}
			else if (selectedRankId == 4)
			{
				rankAirMarshal();
			}
			else if (selectedRankId == 3)
			{
				rankGroupCaptain();
			}
			else if (selectedRankId == 2)
			{
				rankWingCommander();
			}
			else
			{
				rankAspirant();
			}
			
		}
		else
		{
			editPanel.SetActive(false);
			profileInfoTab.SetActive(true);
		}
	}
	
	/// <summary>
	/// Keeps the navigation list in step with the edit button's visibility.
	/// </summary>
	private void activateEditButton(bool activate)
	{
		editButton.gameObject.SetActive(activate);
		if (activate)
		{
			AddButtonsAt(insertionButton, new AutoSpriteControlBase[] {editButton});
		}
		else
		{
			RemoveButtons(new AutoSpriteControlBase[] {editButton});
		}
	}

	public void CancelRank()
	{
		activateEditPanel(false);
	}
	
	/// <summary>
	/// Across the rank methods, ranks 1 and 2 set all three toggles to 1, rank 3 sets only
	/// accept/reject to 0, and ranks 4 and 5 set all three to 0.
	/// </summary>
	public void rankAspirant()
	{
		cbAcceptReject.SetToggleState(1);
		cbExpelMember.SetToggleState(1);
		cbModifySquadron.SetToggleState(1);
		selectedRank = 1;
		lbRankSquadron.Text = getRankName(selectedRank);

	}
	public void rankWingCommander()
	{
		cbAcceptReject.SetToggleState(1);
		cbExpelMember.SetToggleState(1);
		cbModifySquadron.SetToggleState(1);
		selectedRank = 2;
		lbRankSquadron.Text = getRankName(selectedRank);
	}
	public void rankGroupCaptain()
	{
		cbAcceptReject.SetToggleState(0);
		cbExpelMember.SetToggleState(1);
		cbModifySquadron.SetToggleState(1);
		selectedRank = 3;
		lbRankSquadron.Text = getRankName(selectedRank);
	}
	public void rankAirMarshal()
	{
		cbAcceptReject.SetToggleState(0);
		cbExpelMember.SetToggleState(0);
		cbModifySquadron.SetToggleState(0);
		selectedRank = 4;
		lbRankSquadron.Text = getRankName(selectedRank);
	}
	public void rankMoraf()
	{
		cbAcceptReject.SetToggleState(0);
		cbExpelMember.SetToggleState(0);
		cbModifySquadron.SetToggleState(0);
		selectedRank = 5;
		lbRankSquadron.Text = getRankName(selectedRank);		
	}

	
	public void CancelSwitchOwner()
	{
		switchOwnerPanel.SetActive(false);
		buttonsPanel.SetActive(true);
	}
	
	/// <summary>
	/// Reached after SaveRank opened the owner-switch confirmation for rank 5; it sends the chosen
	/// rank.
	/// </summary>
	public void SwitchSquadronOwner()
	{
		if (selectedUserId == null)
		{
			return;
		}
		SmartFoxManager.Log("saving rank squadron pilot id:[" + selectedUserId +"]");
		StartCoroutine(sendSaveRank(selectedUserId, selectedRank));
	}
	
	/// <summary>
	/// Rank 5 needs confirmation through switchOwnerPanel; every other rank is sent right away.
	/// </summary>
	public void SaveRank()
	{
		if (selectedUserId == null)
		{
			return;
		}
		SmartFoxManager.Log("saving rank squadron pilot id:[" + selectedUserId +"]");
		if (selectedRank == 5)
		{
			switchOwnerPanel.SetActiveRecursively(true);
			buttonsPanel.SetActive(false);
		}
		else
		{
			StartCoroutine(sendSaveRank(selectedUserId, selectedRank));
		}
	}
	
	
	/// <summary>
	/// On success it records the new rank and closes the edit panel. Giving rank 5 to someone drops
	/// the viewer's own rank to 4 locally.
	/// </summary>
	IEnumerator sendSaveRank(string userid, int rankid)
	{
		while (gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("version", 1);
		form.AddField("iduser", SmartFoxManager.Instance.userId);
		form.AddField("saveid", userid);
		form.AddField("rankid", rankid);
		form.AddField("actiontype", "rank");
		form.AddField("squadid", SmartFoxManager.Instance.myClanId);
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		using (WWW w = new WWW(joinSquadronURL, form)) {
			yield return w;
			if (string.IsNullOrEmpty (w.error)) {
				selectedRankId = rankid;
				activateEditPanel(false);
				if (rankid == 5)
				{
					SmartFoxManager.Instance.myClanRankId = 4;
				}
			} else {
				SmartFoxManager.LogError("error:" + w.error);		
			}
		}
		gettingMessage = false;
	}
	
	/// <summary>
	/// List.Remove drops the first match and ignores buttons that are not present.
	/// </summary>
	private void RemoveButtons(AutoSpriteControlBase[] buttons)
	{
		foreach (AutoSpriteControlBase button in buttons)
		{
			myButtons.Remove(button);
		}
	}
	
	/// <summary>
	/// Removing first prevents duplicates, so the buttons end up just before insertionButton, which
	/// must already be in myButtons.
	/// </summary>
	private void AddButtonsAt(AutoSpriteControlBase insertionButton, AutoSpriteControlBase[] buttons)
	{
		RemoveButtons(buttons);
		myButtons.InsertRange(myButtons.IndexOf(insertionButton), buttons);
	}
}
