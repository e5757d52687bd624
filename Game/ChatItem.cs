/*
 * One chat list entry that formats a chat line or a squad notice with colour codes and a
 * timestamp, and for squad join requests lets the player accept or reject. The answer is posted to
 * the server by the joinSquadron coroutine, and the gettingMessage flag keeps a second answer from
 * starting while one is in flight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

public class ChatItem : MonoBehaviour {
	public string username;
	public string userid;
	public string requestid;
	public string clanid;
	public UIButton acceptBt;
	public UIButton rejectBt;
	public UIButton msg;
	public int msgtype;
	
	private bool gettingMessage = false;
	
	/// <summary>
	/// Built once when the class is first used, from the manager's parent URL at that moment.
	/// </summary>
	private static string joinSquadronURL = SmartFoxManager.parentUrl + "/server/joinsquadron.php";
	private static string userColor = colorToString(new Color(79f/255f, 79f/255f, 205f/255f));
	private static string msgColor = colorToString(new Color(1, 1, 1));
	private static string statusColor  = colorToString(new Color(1, 1, 1));
	
	/// <summary>
	/// Formats a colour as an inline colour code for message text, e.g. white gives "RGBA(1.000,
	/// 1.000, 1.000, 1.000)"; invariant culture keeps a dot as the decimal separator on any locale,
	/// and alpha is fixed at 1.
	/// </summary>
	private static string colorToString(Color c){
		return "RGBA(" + c.r.ToString("F3",CultureInfo.InvariantCulture) + ", " + c.g.ToString("F3",CultureInfo.InvariantCulture) + ", " + c.b.ToString("F3",CultureInfo.InvariantCulture) + ", 1.000)";
	}

	/// <summary>
	/// Overload for messages with no squad; clanid becomes "-1".
	/// </summary>
	public void SetItem(string name, string user, string message, int msgtype, int sec){
		SetItem(name, user, message, msgtype,sec,"-1");
	}
	
	/// <summary>
	/// sec is the message age in seconds, e.g. sec 90 at 14:05:00 gives 14:03:30 and the prefix
	/// "[14:03] ". For type 1, message holds the join request id, stored trimmed. Types 4 and 5
	/// show the message unchanged after the status colour.
	/// </summary>
	public void SetItem(string name, string user, string message, int msgtype, int sec, string clanid){
		this.username = name;
		this.userid = user;
		this.clanid = clanid;
		this.msgtype = msgtype;
		// Links the message to the accept button and the accept button back to this item through
		// their Data fields.
		this.msg.Data = acceptBt;
		this.acceptBt.Data = this;
		DateTime msgTime = DateTime.Now.AddSeconds(-sec);
		if(msgtype==0){ //chat
			this.msg.Text = userColor + msgTime.ToString("[H:mm] ") + username + ">" + msgColor + message; 
		} else if(msgtype==1){ //squad join request
			// Narrowed while the accept and reject buttons are visible; a successful answer widens
			// it back to 490.
			this.msg.spriteText.maxWidth = 300f;
			this.msg.Text = statusColor + msgTime.ToString("[H:mm] ") + username + LanguageScript.Instance.getLanguage("RequestSquadJoin");
			this.acceptBt.gameObject.SetActive(true);
			this.acceptBt.Text = LanguageScript.Instance.getLanguage("AcceptBt");
			this.rejectBt.gameObject.SetActive(true);
			this.rejectBt.Text = LanguageScript.Instance.getLanguage("RejectBt");
			this.requestid = message.Trim();
		} else if(msgtype==2){ //squad join request accepted
			this.msg.Text = statusColor + username + LanguageScript.Instance.getLanguage("NowSquadMember");
		} else if(msgtype==3){ //someone has been kicked from squad
			this.msg.Text = statusColor + username + LanguageScript.Instance.getLanguage("KickFromSquad");
		} else if (msgtype==4){
			this.msg.Text = statusColor + message;
		} else if (msgtype==5){
			this.msg.Text = statusColor + message;
		}
	}
	
	/// <summary>
	/// Only squad join requests respond; buttons hide at once so the request cannot be answered
	/// twice.
	/// </summary>
	public void acceptPressed(){
		if(gettingMessage){
			return;
		}
		if(msgtype==1){
			this.acceptBt.gameObject.SetActive(false);
			this.rejectBt.gameObject.SetActive(false);
			StartCoroutine(joinSquadron(userid,clanid,"joinaccepted",requestid));			
		}
	}
	public void rejectPressed(){
		if(gettingMessage){
			return;
		}
		if(msgtype==1){
			this.acceptBt.gameObject.SetActive(false);
			this.rejectBt.gameObject.SetActive(false);
			StartCoroutine(joinSquadron(userid,clanid,"joinrejected",requestid));
		}		
	}
	public void bgPressed(){
	}

	/// <summary>
	/// Waits in half-second steps until no other request from this item is running, then posts the
	/// decision with the player's stored credentials. A first response line of "ok" replaces the
	/// text with the outcome; any other answer or a network error shows the buttons again so the
	/// player can retry. The flag is cleared at the end in every case.
	/// </summary>
	IEnumerator joinSquadron(string iduser, string squadid, string actiontype, string requestid) {
		while(gettingMessage){
			yield return new WaitForSeconds(0.5f);
		}
		gettingMessage = true;
		var form = new WWWForm();
		form.AddField("version",1);
		form.AddField("iduser",iduser);
		form.AddField("actiontype",actiontype);
		form.AddField("joinrequest",requestid);
		form.AddField("squadid",squadid);
		form.AddField("email",SmartFoxManager.Instance.email);
		form.AddField("passwd",SmartFoxManager.Instance.password);
		form.AddField("fbid",SmartFoxManager.Instance.fbId);
		using(WWW w = new WWW(joinSquadronURL, form)) {
			yield return w;				
			if (string.IsNullOrEmpty(w.error)) {
				string[] words = w.text.Split(new string[]{"\n"}, System.StringSplitOptions.None);
				if(words[0].Trim() == "ok"){
					this.msg.spriteText.maxWidth = 490f;
					if(actiontype == "joinaccepted"){
						this.msg.Text = userColor + System.DateTime.Now.ToString("[H:mm] ") + username + LanguageScript.Instance.getLanguage("RequestJoinAccepted");				
					} else {
						this.msg.Text = userColor + System.DateTime.Now.ToString("[H:mm] ") + username + LanguageScript.Instance.getLanguage("RequestJoinRejected");		
					}
				} else {
					this.acceptBt.gameObject.SetActive(true);
					this.rejectBt.gameObject.SetActive(true);
				}
			} else {
				this.acceptBt.gameObject.SetActive(true);
				this.rejectBt.gameObject.SetActive(true);
				SmartFoxManager.LogError("error:" + w.error);
			}
		}
		gettingMessage = false;
	}
	
}
