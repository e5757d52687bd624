/*
 * Drives the squadron screen: it searches and lists squadrons, shows the members of one squadron,
 * and lets the player create, edit, join or leave a squadron through a set of tabs (detail,
 * confirmation, create/edit form, alert). Each server call is a coroutine that posts a WWWForm and
 * parses a newline-separated text reply, and all of them share the gettingMessage flag, so only
 * one request runs at a time. The text on joinBt ("Join", "Leave" or "Edit", from LanguageScript)
 * is set by LoadUpSquadron and later read back by the button handlers to decide which action to
 * take. It also handles keyboard and TV navigation by moving tabIndex through myButtons and
 * highlighting the current control.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SquadronEntry : MonoBehaviour 
{
	/// <summary>
	/// Built once when the class loads, from SmartFoxManager.parentUrl. The search reply is read as
	/// seven lines per squadron.
	/// </summary>
	private static string getURL = SmartFoxManager.parentUrl + "/server/listsquadrons.php";
	/// <summary>
	/// The reply is read as five lines per member, in getSquadronMemberList.
	/// </summary>
	private static string getURLmembers = SmartFoxManager.parentUrl + "/server/listsquadronmembers.php";
	/// <summary>
	/// One endpoint serves create, edit, join and leave; the posted "actiontype" field tells them
	/// apart.
	/// </summary>
	private static string joinSquadronURL = SmartFoxManager.parentUrl + "/server/joinsquadron.php";
	
	public ProfileSearch profileSearch;
	
	/// <summary>
	/// Raw backing value. Read it only through tabIndex so it always wraps into the range of
	/// myButtons.
	/// </summary>
	int tabIndexValue;
	/// <summary>
	/// Wraps on both set and get, so stepping past either end cycles round: with 5 buttons, setting
	/// -1 stores 4 and setting 5 stores 0. The getter wraps again in case myButtons has shrunk
	/// since the last set. myButtons must be non-empty, because the modulo divides by its count.
	/// </summary>
	int tabIndex
	{
		get	{ return mod( tabIndexValue, myButtons.Count ); }
		set	{ tabIndexValue = mod( value, myButtons.Count ); }
	}
	
	/// <summary>
	/// Mathematical modulo that never returns a negative result. C# % keeps the sign of x (-1 % 5
	/// is -1), so m is added back: mod(-1, 5) = 4, mod(-6, 5) = 4.
	/// </summary>
	private int mod( int x, int m )
	{
    	int r = x % m;
    	return r<0 ? r+m : r;
	}
	
	
	public UIButton newBt;

    public AutoSpriteControlBase insertionButton;
    public AutoSpriteControlBase[] buttons;        
    /// <summary>
    /// Copy of buttons rebuilt in OnEnable. This is the ordered ring that tabIndex walks.
    /// </summary>
    public List<AutoSpriteControlBase> myButtons;
    
    public UIButton createSquadronBt;
    public SpriteText lbCost;
    public UIButton joinBt;
    public UIButton leaveBt;
    public UIStateToggleBtn isOpenBt;
    public UITextField txtSquadronName;
    public UITextField txtRankLimit;
    public UITextField txtDescription;
    public SpriteText squadronMyTitle;
    
    public SpriteText lbName;
    public SpriteText lbRankName;
    public SpriteText lbSquadronName;
    public SpriteText lbSavings;
    public SpriteText lbJoinQuestion;
    public SpriteText lbAlert;
    public MainMenu menu;
    public UIPanelManager panel;
    public UIScrollList scrollList;
    public UIScrollList clanScrollList;
    public GameObject globalTab;
    public GameObject squadronTab;
    public GameObject squadronItem;
    
    public GameObject mySquadronItem;
    public GameObject joinTab;
    public GameObject alertTab;
    public GameObject createTab;
    
    public GameObject buyPoints;
    
    public GUISkin myskin;
    
    /// <summary>
    /// Squadron row the player last clicked in the search list. Null means the detail tab shows the
    /// player's own squadron, and LoadUpSquadron picks the buttons differently in that case.
    /// </summary>
    SquadronItem selectedSquadron;
    Font cinemaFont;
	public UITextField formMessage;
	string reportInfo = string.Empty;
	string report;
	bool ignoringClicks = false;
	private bool sendingReport = false;
	
	/// <summary>
	/// Busy flag shared by every request coroutine. Each one waits in 0.5 s steps until the flag is
	/// false, sets it, and clears it when done. Because coroutines run on Unity's main thread,
	/// nothing can run between that check and the set.
	/// </summary>
	private bool gettingMessage = false;
	
	/// <summary>
	/// True while the create/edit form is the screen to go back to. AlertOkPressed uses it to
	/// reopen the form after a validation or server alert.
	/// </summary>
	private bool createTabDisplayed = false;
	
	// Use this for initialization
	void OnEnable() 
	{
		selectedSquadron = null;
		gettingMessage = false;
		ignoringClicks = false;
		formMessage.Text = string.Empty;
		formMessage.SetCommitDelegate(MyCommitDelegate);
		formMessage.AddFocusDelegate(MyFocusDelegate);
		
		// Must happen before tabIndex is first used below, because the tabIndex getter and setter
		// divide by myButtons.Count.
		myButtons = new List<AutoSpriteControlBase>( buttons );
		
		
		
		lbName.Text = SmartFoxManager.Instance.gamePlayer;
		lbRankName.Text = SmartFoxManager.Instance.rankName + " (" + SmartFoxManager.Instance.rankId + ")";
		lbSavings.Text = "$" + SmartFoxManager.Instance.savings.ToString("#,0");
		
		// -1 marks "not in a squadron" everywhere in this class.
		if(SmartFoxManager.Instance.myClanId!=-1)
		{
			lbSquadronName.Text=SmartFoxManager.Instance.myClanName;
		}
		
		selectedSquadron = null;
		
		
		
		if(scrollList.Count>0)
		{
			scrollList.ClearList(true);
		}
		
		// With no squadron, the member list and detail tab stay hidden. Otherwise the player's own
		// squadron loads, while selectedSquadron is null.
		if(SmartFoxManager.Instance.myClanId==-1)
		{
			if(clanScrollList.Count>0)
			{
				clanScrollList.ClearList(true);
			}
			squadronTab.SetActive(false);
		}else{
			
			LoadUpSquadron(SmartFoxManager.Instance.myClanName, ""+SmartFoxManager.Instance.myClanId);
		}
		
		// Clan rank 5 is what createSquadron gives the creator, so the "new squadron" button is
		// hidden for a player who already owns one.
		if(SmartFoxManager.Instance.myClanRankId==5)
		{
			newBt.gameObject.SetActive(false);
		}else{
			newBt.gameObject.SetActive(true);
		}
		
		
		
		
		joinTab.SetActive(false);
		createTab.SetActive(false);
		alertTab.SetActive(false);
		
		// A placeholder "Loading..." row with null Data, so clicking it does nothing.
		// getSquadronList clears it when the reply arrives.
		IUIListObject item = scrollList.CreateItem( squadronItem );
		item.Data=null;
		
		SquadronItem[] bts=item.gameObject.GetComponentsInChildren<SquadronItem>(true);
		bts[0].squadronName.Text="Loading...";
		bts[0].rank.Text="-";
		
		
		bts[0].button.Data=null;
		
		// Starts with an empty search, since formMessage was cleared above.
		StartCoroutine(getSquadronList(formMessage.Text.Trim()));
		
		formMessage.AddCommitDelegate(commitDelegateGlobalChat);		
		
		
		tabIndex = 0;
		SelectButton();
	}
	
	
	
	/// <summary>
	/// After text is committed in the search field, moves the highlight back one slot and reapplies
	/// it after one second through Invoke by name.
	/// </summary>
	public void commitDelegateGlobalChat(IKeyFocusable control)
	{
		SmartFoxManager.LogError("commit delegate global chat");
		if(control == formMessage)
		{
			tabIndex--;
			Invoke( "SelectButton", 1f );
		}
	}
	
	/// <summary>
	/// Sets the control at tabIndex to ACTIVE and every other UIButton to NORMAL, then gives that
	/// control keyboard focus. Controls that are not UIButtons can still receive focus.
	/// </summary>
	public void SelectButton()
	{
		foreach( var but in myButtons )
		{
			if( but is UIButton )
				((UIButton)but).SetControlState( myButtons[tabIndex]==but ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL );	
			if( myButtons[tabIndex]==but ) 
				UIManager.instance.FocusObject = myButtons[tabIndex];
		}
	}	
	
	/// <summary>
	/// Removes every delegate OnEnable added, so enabling the screen again does not register
	/// handlers twice. It also destroys the list rows.
	/// </summary>
	public void OnDisable() 
	{		
		formMessage.RemoveCommitDelegate(commitDelegateGlobalChat);
		if(scrollList.Count>0)
		{
			scrollList.ClearList(true);
		}
		
		if(clanScrollList.Count>0)
		{
			clanScrollList.ClearList(true);
		}
		
		formMessage.RemoveCommitDelegate(MyCommitDelegate);
		formMessage.RemoveFocusDelegate(MyFocusDelegate);
		
	}
	
	/// <summary>
	/// On TV builds, lines tabIndex up with the text field that just got focus by stepping backward
	/// through the ring. When the previous slot is a different text field it skips two at once.
	/// Example: [A, T1, T2, B], tabIndex 3 (B), focus T1: the slot before B is T2, so tabIndex goes
	/// 3→1, which is T1.
	/// </summary>
	void MyFocusDelegate(UITextField field)
	{
		if(ignoringClicks) return;
		
		if (SmartFoxManager.isTV)
		{	
						
			while(myButtons[tabIndex]!=field)
			{	// move back until found
				if(myButtons[mod(tabIndex-1, myButtons.Count)] is UITextField && myButtons[mod(tabIndex-1, myButtons.Count)]!=field)
				{
					tabIndex-=2;	// ignore textfields
				}else{
					tabIndex--;
				}
			} 	
			
		}
	}
	
	/// <summary>
	/// Commit with a non-blank search runs a new search through Send. Blank input does nothing.
	/// </summary>
	void MyCommitDelegate(IKeyFocusable field)
	{
		if(ignoringClicks) return;
		
		if(field == formMessage)
		{
			string trimmed = field.Content.Trim();
			if (trimmed.Length > 0)
			{
				Send();								
			}
		}
	}
	
	/// <summary>
	/// Scales a width from a 480-wide layout to 1024: 240 becomes 512.
	/// </summary>
	float CalcWidth( float width )
	{
		return( width * 1024f / 480f );
	}
		
	/// <summary>
	/// Scales a height from a 320-high layout to 768: 160 becomes 384.
	/// </summary>
	float CalcHeight( float height )
	{
		return( height * 768f / 320f );
	}
	
	public void Back()
	{
		GameManager.Instance().PlayClick();	
		panel.BringIn("ProfileEnter");
	}
	
	public void Play()
	{
		GameManager.Instance().PlayClick();	
		panel.BringIn("ServersScreen");
	}

	public void BuyPoints()
	{
		GameManager.Instance().PlayClick();	
		panel.BringIn("PurchasePoints");
	}
	
	public void SquadronBt()
	{
		GameManager.Instance().PlayClick();	
		panel.BringIn("SquadronEntry");
	}
	
	
	/// <summary>
	/// Back works at any time. Tab navigation is ignored while the search field has focus, so arrow
	/// keys edit the text instead. "Next" moves to a lower index and "previous" to a higher one,
	/// skipping inactive controls.
	/// </summary>
	public void OnGUI() 
	{	
		if(InputManager.IsOnGUIBackPressed())
		{
			Back();
		}
		
		if(!formMessage.HasFocus())
		{
			if( InputManager.nextPressed() ) 
			{
				tabIndex--;
				while( ! myButtons[tabIndex].gameObject.activeSelf) tabIndex--;
				SelectButton();
			}
			else
			if( InputManager.prevPressed() ) 
			{
				tabIndex++;
				while( ! myButtons[tabIndex].gameObject.activeSelf ) tabIndex++;
				SelectButton();
			} 
		}
	}
	
	/// <summary>
	/// Posts the search text and rebuilds scrollList from the reply. If it is called while another
	/// request runs, it waits for the busy flag to clear first.
	/// </summary>
	private IEnumerator getSquadronList(string search)
    {
       	while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
        form.AddField("search", search);
		
		WWW w;
        using(w=new WWW(getURL, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
                if(scrollList.Count>0)
                {
                    scrollList.ClearList(true);
                }

                // Empty lines are dropped here, so a blank field would shift every field after it
                // into the wrong slot.
                string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
                // A first line of "none" means no match. One inert "None" row is shown.
                if(values[0].Trim()=="none")
                {

                    IUIListObject item = scrollList.CreateItem( squadronItem );
                    item.Data=null;

                    SquadronItem[] bts=item.gameObject.GetComponentsInChildren<SquadronItem>(true);
                    bts[0].squadronName.Text="None";
                    bts[0].rank.Text="-";

                    bts[0].button.Data=null;
                }else{
                    // Each squadron is seven lines: clan id, rank, name, url, open flag ("1" means
                    // open), minimum rank, description.
                    for(int i=0;i <= values.Length  -  6; )
                    {

                        string clanid=values[i++].Trim();
                        string rank=values[i++];
                        string clanname=values[i++];
                        string url=values[i++];
                        bool isopen=(values[i++]=="1");
                        int minrank=int.Parse(values[i++]);
                        string description=values[i++];

                        IUIListObject item = scrollList.CreateItem( squadronItem );
                        // Row Data keeps the clan id. The button's Data keeps the SquadronItem
                        // itself, so squadronSelectedBt can cast it back.
                        item.Data=clanid;

                        SquadronItem[] bts=item.gameObject.GetComponentsInChildren<SquadronItem>(true);
                        bts[0].clanid=clanid;
                        bts[0].squadronName.Text=clanname;
                        bts[0].url=url;
                        bts[0].rank.Text=rank;
                        bts[0].minRank=minrank;
                        bts[0].isOpen=isopen;
                        bts[0].description=description;

                        bts[0].button.AddValueChangedDelegate(squadronSelectedBt);

                        bts[0].button.Data=bts[0];
                    }
                }
                

            }else{
                if(scrollList.Count>0)
                {
                    scrollList.ClearList(true);
                }
                SmartFoxManager.LogError("error getting messages:" + w.error);
            }
		}
		
		// Runs on success and on failure, then releases the busy flag.
		scrollList.RepositionItems();
		gettingMessage=false;
		
	}
	
	/// <summary>
	/// Posts a clan id and rebuilds clanScrollList with its members. It uses the same busy-flag
	/// wait as getSquadronList.
	/// </summary>
	private IEnumerator getSquadronMemberList(string clanid)
    {
       	while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
        form.AddField("clanid", clanid);
		
		WWW w;
        using(w=new WWW(getURLmembers, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
                if(clanScrollList.Count>0)
                {
                    clanScrollList.ClearList(true);
                }

                // Unlike the squadron search, empty lines are kept, so an empty field such as a
                // blank rank name still holds its place.
                string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None);
                if(values[0].Trim()=="none")
                {

                    IUIListObject item = clanScrollList.CreateItem( mySquadronItem );
                    item.Data=null;

                    SquadronMyItem[] bts=item.gameObject.GetComponentsInChildren<SquadronMyItem>(true);
                    bts[0].playerName.Text="None";
                    bts[0].rankName.Text="";
                    bts[0].rankNumber.Text="-";

                    bts[0].button.Data=null;
                }else{
                    // Each member is five lines: user id, pilot name, rank name, rank number, clan
                    // rank id.
                    for(int i=0;i <= values.Length  -  4; )
                    {

                        string userid=values[i++].Trim();
                        string pilotName=values[i++];
                        string rankName=values[i++];
                        string rank=values[i++];
                        string clanrankid=values[i++];

                        IUIListObject item = clanScrollList.CreateItem( mySquadronItem );
                        item.Data=userid;

                        SquadronMyItem[] bts=item.gameObject.GetComponentsInChildren<SquadronMyItem>(true);
                        bts[0].userid=userid;
                        bts[0].playerName.Text=pilotName;
                        bts[0].rankName.Text=rankName;
                        bts[0].rankNumber.Text=rank;
                        bts[0].clanrankid=clanrankid;

                        bts[0].button.AddValueChangedDelegate(pilotSelectedBt);

                        bts[0].button.Data=bts[0];
                    }
                }
            }else{
                if(clanScrollList.Count>0)
                {
                    clanScrollList.ClearList(true);
                }
                SmartFoxManager.LogError("error getting messages:" + w.error);
            }
		}
		
		clanScrollList.RepositionItems();
		gettingMessage=false;
		
	}
	
	
	
    /// <summary>
    /// Re-runs the search with the current text. It does nothing while a request is running or when
    /// the text is blank. It clears the selection and reloads the player's own squadron exactly as
    /// OnEnable does.
    /// </summary>
    public void Send()
	{
		if(gettingMessage) return;
		if(formMessage.Text.Trim().Length<1) return;
		
		
		
		selectedSquadron = null;
		if(scrollList.Count>0)
		{
			scrollList.ClearList(true);
		}
		
		if(SmartFoxManager.Instance.myClanId==-1)
		{
			if(clanScrollList.Count>0)
			{
				clanScrollList.ClearList(true);
			}
			squadronTab.SetActive(false);
		}else{
			
			LoadUpSquadron(SmartFoxManager.Instance.myClanName, ""+SmartFoxManager.Instance.myClanId);
		}
		
		joinTab.SetActive(false);
		createTab.SetActive(false);
		alertTab.SetActive(false);
		
		
		IUIListObject item = scrollList.CreateItem( squadronItem );
		item.Data=null;

		SquadronItem[] bts=item.gameObject.GetComponentsInChildren<SquadronItem>(true);
		bts[0].squadronName.Text="Loading...";
		bts[0].rank.Text="-";


		bts[0].button.Data=null;
		
		StartCoroutine(getSquadronList(formMessage.Text.Trim()));
		
	}
	
	
	
	/// <summary>
	/// The click sound plays before the guards, so it is heard even when the click is ignored. The
	/// selection is stored before LoadUpSquadron because that method reads it to choose the
	/// buttons.
	/// </summary>
	public void squadronSelectedBt(IUIObject obj)
	{
		GameManager.Instance().PlayClick();
		if(ignoringClicks)return;
		if(gettingMessage) return;
		
		if(obj.Data!=null)
        {
			SquadronItem info=(SquadronItem)obj.Data;
			
			selectedSquadron=info;
			
			LoadUpSquadron(info.squadronName.Text, info.clanid);
        }
    }
	
	/// <summary>
	/// True only when the clan is the player's own and the player's clan rank is above 3, that is 4
	/// or 5.
	/// </summary>
	private bool canEditSquadron(int clanid)
	{
		if(clanid==SmartFoxManager.Instance.myClanId)
		{
			if(SmartFoxManager.Instance.myClanRankId>3)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Shows the detail tab for a clan, sets joinBt's label (its mode) and leaveBt's visibility,
	/// then loads the member list. Modes: own squadron with nothing selected gives Leave. With
	/// nothing selected and no squadron, both buttons are hidden. A selected clan the player can
	/// edit gives Edit plus leaveBt. Any other clan gives Join. The player's own clan without edit
	/// rights gives Leave.
	/// </summary>
	private void LoadUpSquadron(string squadronName, string clanid)
	{
		
		
		createTab.SetActive(false);
		
		squadronTab.SetActive(true);
		
		if(selectedSquadron==null)
		{
			if(SmartFoxManager.Instance.myClanId!=-1)
			{
				joinBt.gameObject.SetActive(true);
				leaveBt.gameObject.SetActive(false);
				joinBt.Text=LanguageScript.Instance.getLanguage("LeaveBt");
			}else{
				joinBt.gameObject.SetActive(false);
				leaveBt.gameObject.SetActive(false);
			}
		}else{

			
			// clanid comes from the server list, and int.Parse expects a plain integer there.
			int clanidint=int.Parse(clanid);
			
			if(canEditSquadron(clanidint))
			{
				joinBt.gameObject.SetActive(true);
				joinBt.Text=LanguageScript.Instance.getLanguage("EditBt");
				leaveBt.gameObject.SetActive(true);
				
			}else{
				leaveBt.gameObject.SetActive(false);
					
				if(clanidint!=SmartFoxManager.Instance.myClanId)
				{
					joinBt.gameObject.SetActive(true);
					joinBt.Text=LanguageScript.Instance.getLanguage("JoinBt");
				}else{
					joinBt.gameObject.SetActive(true);
					joinBt.Text=LanguageScript.Instance.getLanguage("LeaveBt");
				}
			}
			
		}
		
		
		
		
		squadronMyTitle.Text=squadronName;
		
		
		if(clanScrollList.Count>0)
		{
			clanScrollList.ClearList(true);
		}
		
		IUIListObject item = clanScrollList.CreateItem( mySquadronItem );
		item.Data=null;

		SquadronMyItem[] bts=item.gameObject.GetComponentsInChildren<SquadronMyItem>(true);
		bts[0].playerName.Text="Loading...";
		bts[0].rankName.Text="Loading...";
		bts[0].rankNumber.Text="-";


		bts[0].button.Data=null;
		
		// The "Loading..." row above is replaced when this reply arrives.
		StartCoroutine(getSquadronMemberList(clanid));
			
	}
	
	/// <summary>
	/// Opens the profile panel for the clicked member. Placeholder rows have null Data and are
	/// ignored.
	/// </summary>
	public void pilotSelectedBt(IUIObject obj)
	{
		GameManager.Instance().PlayClick();
		if(ignoringClicks)return;
		if(gettingMessage) return;
		
		if(obj.Data!=null)
        {
			SquadronMyItem info=(SquadronMyItem)obj.Data;
			
			panel.BringIn("ProfileSearch");
			profileSearch.LoadPilotInfo(info.userid);
        }
	}
	
	/// <summary>
	/// Only works for the player's own clan. It swaps the detail tab for the confirmation tab, and
	/// JoinSquadronYesPressed then does the leave.
	/// </summary>
	public void LeaveSquadronPressed(string clanid, string squadronname)
	{
		if(clanid==""+SmartFoxManager.Instance.myClanId)
		{
			squadronTab.SetActive(false);
			joinTab.SetActive(true);
			lbJoinQuestion.Text="You are about the leave the squadron: "+squadronname+"\nAre you sure?";
		}
	}
	
	/// <summary>
	/// Branches on the label LoadUpSquadron put on joinBt. Edit fills the form with the selected
	/// squadron's values and labels it "Save", which later makes CreateSquadronYesPressed edit
	/// instead of create. Join checks, in this order, that the player has no squadron, has at least
	/// the minimum rank, and that the squadron is open; the first failed check shows its alert.
	/// Example: no squadron, rankId 7, minRank 10 shows the rank alert.
	/// </summary>
	public void JoinSquadronPressed()
	{
		GameManager.Instance().PlayClick();
		
		if(selectedSquadron!=null)
		{
			if(joinBt.Text==LanguageScript.Instance.getLanguage("EditBt")&&canEditSquadron(int.Parse(selectedSquadron.clanid)))
			{
				squadronTab.SetActive(false);
				joinTab.SetActive(false);
				alertTab.SetActive(false);
				createTab.SetActive(true);
				
				txtSquadronName.Text=selectedSquadron.squadronName.Text;
				txtRankLimit.Text=""+selectedSquadron.minRank;
				txtDescription.Text=selectedSquadron.description;
				
				isOpenBt.SetState(selectedSquadron.isOpen?1:0);
				
				createSquadronBt.Text=LanguageScript.Instance.getLanguage("Save");
						
			
				createTabDisplayed=true;
			}else if(joinBt.Text==LanguageScript.Instance.getLanguage("JoinBt")){
				
				squadronTab.SetActive(false);
				
				if(SmartFoxManager.Instance.myClanId!=-1)
				{
					alertTab.SetActive(true);
					
					buyPoints.SetActive(false);
					lbAlert.Text="You need to leave your current squadron before joining a new one.";
					
				}else if(selectedSquadron.minRank>SmartFoxManager.Instance.rankId)
				{
					alertTab.SetActive(true);
					
					buyPoints.SetActive(false);
					lbAlert.Text="You need to be rank "+selectedSquadron.minRank+" to join this squadron.";
					
					
				}else if(!selectedSquadron.isOpen){
					alertTab.SetActive(true);
					
					buyPoints.SetActive(false);
					lbAlert.Text="This is an invitation only squadron.";
					
				}else{
					
					joinTab.SetActive(true);
					lbJoinQuestion.Text="Do you want to join the squadron: "+selectedSquadron.squadronName.Text+"?\nYou will leave your current squadron.";
				}
			}else if(joinBt.Text==LanguageScript.Instance.getLanguage("LeaveBt")){
				
				if(selectedSquadron.clanid==""+SmartFoxManager.Instance.myClanId)
				{
					LeaveSquadronPressed(selectedSquadron.clanid, selectedSquadron.squadronName.Text);
				}
			}
			
		}else{
			
			if(joinBt.Text==LanguageScript.Instance.getLanguage("LeaveBt")&&SmartFoxManager.Instance.myClanId!=-1){
				
				LeaveSquadronPressed(""+SmartFoxManager.Instance.myClanId,SmartFoxManager.Instance.myClanName);
				
			}
			
		}
	}
	
	/// <summary>
	/// Opens an empty form with rank limit 1 and the open toggle on. The "CreateSquadBt" label
	/// makes CreateSquadronYesPressed create rather than edit.
	/// </summary>
	public void CreateSquadronPressed()
	{
		GameManager.Instance().PlayClick();
		
		squadronTab.SetActive(false);
		joinTab.SetActive(false);
		alertTab.SetActive(false);
		createTab.SetActive(true);
		createSquadronBt.Text=LanguageScript.Instance.getLanguage("CreateSquadBt");
		
		txtSquadronName.Text=string.Empty;
		txtRankLimit.Text="1";
		txtDescription.Text=string.Empty;
		
		isOpenBt.SetState(1);
		
		createTabDisplayed=true;
		
	}
	
	/// <summary>
	/// Cancels both the confirmation tab and the form, and returns to the detail tab.
	/// </summary>
	public void JoinSquadronNoPressed()
	{
		GameManager.Instance().PlayClick();
		
		createTabDisplayed=false;
		
		joinTab.SetActive(false);
		createTab.SetActive(false);
		squadronTab.SetActive(true);
	}
	
	/// <summary>
	/// Confirms the pending action shown by joinBt's label. Join sends a join request for the
	/// selected squadron. Leave, or Edit with leaveBt labelled Leave, sends a leave request for the
	/// player's own clan, and only when the player has one.
	/// </summary>
	public void JoinSquadronYesPressed()
	{
		GameManager.Instance().PlayClick();
		if(ignoringClicks) return;
		if(gettingMessage) return;
		
		if(joinBt.Text==LanguageScript.Instance.getLanguage("JoinBt")){
			if(selectedSquadron==null) return;
		}
		
		joinTab.SetActive(false);
		
		if(joinBt.Text==LanguageScript.Instance.getLanguage("JoinBt")){
			StartCoroutine(joinSquadron(SmartFoxManager.Instance.userId, selectedSquadron.clanid));
		}else  if(SmartFoxManager.Instance.myClanId!=-1)
		{
			if(joinBt.Text==LanguageScript.Instance.getLanguage("LeaveBt")||(joinBt.Text==LanguageScript.Instance.getLanguage("EditBt")&&leaveBt.Text==LanguageScript.Instance.getLanguage("LeaveBt")))
			{
				StartCoroutine(leaveSquadron(SmartFoxManager.Instance.userId, ""+SmartFoxManager.Instance.myClanId));
			}
		}
		
		
	}
	
	/// <summary>
	/// Both tabs are hidden before validation. createTabDisplayed is still true, so AlertOkPressed
	/// reopens the form after an error. Checks run in order: the rank limit must parse, it must be
	/// 1–31, and the name must not be blank.
	/// </summary>
	public void CreateSquadronYesPressed()
	{
		GameManager.Instance().PlayClick();
		if(ignoringClicks) return;
		if(gettingMessage) return;
		
		squadronTab.SetActive(false);
		createTab.SetActive(false);
				
		int rankint;
		
		if(!int.TryParse(txtRankLimit.Text, out rankint))
		{
		
			alertTab.SetActive(true);
			buyPoints.SetActive(false);
			lbAlert.Text="The minimum rank must be between 1 and 31";	
			
			return;
		}
		
		if(rankint<1||rankint>31)
		{
			alertTab.SetActive(true);
			buyPoints.SetActive(false);
			lbAlert.Text="The minimum rank must be between 1 and 31";	
			
			return;
		}
		
		
		string name = txtSquadronName.Text.Trim();
		if(string.IsNullOrEmpty(name))
		{
			alertTab.SetActive(true);
			buyPoints.SetActive(false);
			lbAlert.Text="Please type a squadron name";
			return;
		}
		
		// Newlines become spaces because the list reply gives each description exactly one line; a
		// line break would shift every later record.
		string desc=txtDescription.Text.Trim().Replace("\n", " ");
		if(string.IsNullOrEmpty(desc)) desc="-";
		
		string url="-";
		
		int isopenint =isOpenBt.StateNum==1?1:0;
		
		
		// The button label chooses the request: "CreateSquadBt" creates, anything else (the "Save"
		// label) edits.
		if(createSquadronBt.Text==LanguageScript.Instance.getLanguage("CreateSquadBt")){
			StartCoroutine(createSquadron(SmartFoxManager.Instance.userId, name, isopenint, rankint, url, desc));
		}else{
			StartCoroutine(editSquadron(SmartFoxManager.Instance.userId, name, isopenint, rankint, url, desc));
		}
		
		
	}
	
	
	
	private IEnumerator createSquadron(string iduser, string sqname, int isopen, int minrank, string url, string description)
	{
		 while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
		form.AddField("iduser", iduser);
		form.AddField("actiontype", "createjoin");
		form.AddField("sqname", sqname);
		form.AddField("url", url);
		form.AddField("minrank", minrank);
		form.AddField("isopen", isopen);
		form.AddField("desc", description);
		
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		WWW w;
        using(w=new WWW(joinSquadronURL, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
				string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None);
                if(values[0].Trim()=="ok")                
				{
					joinTab.SetActive(false);
    				createTab.SetActive(false);
					createTabDisplayed=false;
					squadronTab.SetActive(false);
    				alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text="Congrats! You are now the owner of "+sqname+"! Enjoy your squadron!";
					
					SmartFoxManager.Instance.myClanId=int.Parse(values[1].Trim());
					SmartFoxManager.Instance.myClanName=sqname;
					// Marks the creator with clan rank 5, which hides newBt the next time the
					// screen is enabled.
					SmartFoxManager.Instance.myClanRankId=5;
					lbSquadronName.Text=sqname;
					
					SmartFoxManager.Instance.savings=SmartFoxManager.Instance.savings-int.Parse(values[2].Trim());
					lbSavings.Text="$" + SmartFoxManager.Instance.savings.ToString("#,0");
					
					
				}else if(values[0].Trim()=="points"){
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
					alertTab.SetActive(true);
					buyPoints.SetActive(true);
					lbAlert.Text="You need at least 100,000 points to create a squadron";
					
				}else{
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
					alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text=values[1].Trim();
				}
			}else{
				joinTab.SetActive(false);
    			squadronTab.SetActive(false);
    			alertTab.SetActive(true);
				buyPoints.SetActive(false);
				lbAlert.Text="There was a problem connecting to the server, please try again later.";
			
				SmartFoxManager.LogError("error:"+w.error);
            }
		}
		
		clanScrollList.RepositionItems();
		gettingMessage=false;
		
	}		
	
	
	/// <summary>
	/// Like createSquadron, but posts actiontype "edit" and the player's own clan id. On "ok" it
	/// goes back to the detail tab. If the selected row is the player's own clan, it updates that
	/// row's cached name, rank limit, open flag and description, so the row and a later edit form
	/// show the new values without a reload.
	/// </summary>
	private IEnumerator editSquadron(string iduser, string sqname, int isopen, int minrank, string url, string description)
	{
		 while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
		form.AddField("iduser", iduser);
		form.AddField("actiontype", "edit");
		form.AddField("sqname", sqname);
		form.AddField("url", url);
		form.AddField("minrank", minrank);
		form.AddField("isopen", isopen);
		form.AddField("desc", description);
		
		form.AddField("clanid", SmartFoxManager.Instance.myClanId);
		
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		WWW w;
        using(w=new WWW(joinSquadronURL, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
				string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None);
                if(values[0].Trim()=="ok")                
				{
					joinTab.SetActive(false);
    				createTab.SetActive(false);
					createTabDisplayed=false;
					buyPoints.SetActive(false);
					squadronTab.SetActive(true);
					
					SmartFoxManager.Instance.myClanName=sqname;
					lbSquadronName.Text=sqname;
					
					if(selectedSquadron!=null)
					{
						if(selectedSquadron.clanid==""+SmartFoxManager.Instance.myClanId)
						{
							selectedSquadron.squadronName.Text=sqname;
							selectedSquadron.minRank=minrank;
							selectedSquadron.isOpen=isopen==1;
							selectedSquadron.description=description;
						}
					}
				}else{
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
					alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text=values[1].Trim();
					
				}
				
			}else{
				joinTab.SetActive(false);
    			squadronTab.SetActive(false);
    			alertTab.SetActive(true);
				buyPoints.SetActive(false);
				lbAlert.Text="There was a problem connecting to the server, please try again later.";
			
				SmartFoxManager.LogError("error:"+w.error);
            }
		}
		
		clanScrollList.RepositionItems();
		gettingMessage=false;
		
	}		
	
	
	/// <summary>
	/// Returns from an alert to the form if it was open, otherwise to the detail tab when a
	/// squadron is selected. If neither applies, only the alert closes.
	/// </summary>
	public void AlertOkPressed()
	{
		alertTab.SetActive(false);
		
		if(createTabDisplayed)
		{
			createTab.SetActive(true);
		}else if(selectedSquadron!=null)
		{
			squadronTab.SetActive(true);
		}
	}
	
	
	/// <summary>
	/// Sends a join request. On "ok" it only reports that the request awaits approval; myClanId is
	/// left unchanged here.
	/// </summary>
	private IEnumerator joinSquadron(string iduser, string squadid)
	{
		
		while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
		form.AddField("iduser", iduser);
		form.AddField("actiontype", "join");
		form.AddField("squadid", squadid);
		
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		WWW w;
        using(w=new WWW(joinSquadronURL, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
				// The member list is cleared on any server reply, not only on "ok".
				if(clanScrollList.Count>0)
                {
                    clanScrollList.ClearList(true);
                }
				
                string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None); 
                if(values[0].Trim()=="ok")                
				{
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
    				alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text="Your request to join "+selectedSquadron.squadronName.Text+" has been sent for approval!";
				}else{
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
					alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text=values[1].Trim();
				}
			}else{
				joinTab.SetActive(false);
    			squadronTab.SetActive(false);
    			alertTab.SetActive(true);
				buyPoints.SetActive(false);
				lbAlert.Text="There was a problem connecting to the server, please try again later.";
			
				SmartFoxManager.LogError("error:"+w.error);
            }
		}
			
		gettingMessage=false;
		
	}
	
	
	/// <summary>
	/// Sends a leave request. On "ok" it hides both action buttons and resets myClanId to -1 and
	/// clan rank to 0.
	/// </summary>
	private IEnumerator leaveSquadron(string iduser, string squadid)
	{
		
		while(gettingMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
	    
		gettingMessage=true;
        WWWForm form = new WWWForm();
        form.AddField("version", 1);
		form.AddField("iduser", iduser);
		form.AddField("actiontype", "leave");
		form.AddField("squadid", squadid);
		
		form.AddField("email", SmartFoxManager.Instance.email);
		form.AddField("passwd", SmartFoxManager.Instance.password);
		form.AddField("fbid", SmartFoxManager.Instance.fbId);
		
		WWW w;
        using(w=new WWW(joinSquadronURL, form))
		{
	        yield return w;
	        if (string.IsNullOrEmpty(w.error))
            {
				if(clanScrollList.Count>0)
                {
                    clanScrollList.ClearList(true);
                }
				
                string[] values = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None); 
                if(values[0].Trim()=="ok")                
				{
    				joinTab.SetActive(false);
    				leaveBt.gameObject.SetActive(false);
    				joinBt.gameObject.SetActive(false);
    				squadronTab.SetActive(false);
    				alertTab.SetActive(true);
					buyPoints.SetActive(false);
					// The name is read before the clan state is reset below. The selected row is
					// preferred; otherwise the cached clan name is used.
					string leftName = selectedSquadron!=null ? selectedSquadron.squadronName.Text : SmartFoxManager.Instance.myClanName;
    				lbAlert.Text="You left "+leftName+" You can join another squadron now!";
					
					SmartFoxManager.Instance.myClanId=-1;
					SmartFoxManager.Instance.myClanRankId=0;
					lbSquadronName.Text="";
					
				}else{
					joinTab.SetActive(false);
					squadronTab.SetActive(false);
    				alertTab.SetActive(true);
					buyPoints.SetActive(false);
					lbAlert.Text=values[1].Trim();
				}
			}else{
				joinTab.SetActive(false);
    			squadronTab.SetActive(false);
    			alertTab.SetActive(true);
				buyPoints.SetActive(false);
				lbAlert.Text="There was a problem connecting to the server, please try again later.";
			
				SmartFoxManager.LogError("error:"+w.error);
            }
		}
			
		gettingMessage=false;
	}
}
