/*
 * Drives the main menu screen. On enable it shows or hides buttons according to platform flags.
 * For a logged-in user it asks the server for unclaimed achievements and discount info, and marks
 * the achievement and store buttons with "!". OnGUI lets a hardware joystick move focus among the
 * active buttons and tap the focused one. A back press quits the app, but only once a short delay
 * has passed.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Entities.Data;

public class MenuScript : MonoBehaviour {
		public GameObject facebookBt;
		public UIButton gameCenterBt;
		public UIButton storeBt;
		public GameObject forumBt,viewReplaysBt,shareViewBt;
		private int tabIndexValue = 0;
		/// <summary>
		/// The index wraps on both read and write into 0..buttons.Length-1, so stepping past the
		/// last button lands on the first; buttons must be non-empty, since mod divides by its
		/// length.
		/// </summary>
		int tabIndex { 
				get {
						return mod (tabIndexValue, buttons.Length);
				}
				set {
						tabIndexValue = mod (value, buttons.Length);
				}
		}
		public UIButton[] buttons;
		private bool listenQuit;
		static string achievementListURL = SmartFoxManager.parentUrl + "/server/achievementlist.php";
		private Texture2D videoTexture;

		/// <summary>
		/// C# % keeps the sign of x, so this adds m back for negatives: mod(-1, 4) gives -1 + 4 = 3
		/// rather than -1.
		/// </summary>
		int mod (int x, int m)
		{
				int r = x % m;
				return r < 0 ? r + m : r;
		}

		public void OnEnable ()
		{
						listenQuit = false;
						if (InputManager.usingHardwareJoystick ()) {
								SelectButton ();
						}
						// listenQuit stays false for half a second, so a back press carried over
						// from the previous screen does not quit at once.
						Invoke ("activateListen", 0.5f);
						facebookBt.SetActive (SmartFoxManager.allowFacebook);
						gameCenterBt.gameObject.SetActive (true);
						gameCenterBt.Text = string.Empty;
						viewReplaysBt.SetActive (!SmartFoxManager.isTV);
						forumBt.SetActive (SmartFoxManager.isForumAllowed);
						shareViewBt.SetActive (false);
						if (SmartFoxManager.Instance.userId != "0")
							StartCoroutine (getPendingAchievements ());
					
		}

		IEnumerator getPendingAchievements ()
		{
				WWWForm form = new WWWForm ();
				SmartFoxManager.addLoginInfo (form);
				form.AddField ("version", 1);
				form.AddField ("operation", "unclaimed");


				using(WWW serverWWW = new WWW(achievementListURL, form)) {
					yield return serverWWW;

					if (string.IsNullOrEmpty(serverWWW.error)) {

						// The reply is read line by line: a first line other than "0" flags
						// unclaimed achievements, and the trimmed second line is stored as shared
						// discount info that flags the store button when non-empty.
						string[] values = serverWWW.text.Split(new char[] {'\n'});
						gameCenterBt.Text = (values[0] != "0") ? "!" : string.Empty;
						SmartFoxManager.discountInfo = values[1].Trim();
						storeBt.Text = !string.IsNullOrEmpty(SmartFoxManager.discountInfo) ? "!" : string.Empty;
					}
				}
		}

		public void OnDisable ()
		{
						// Cancelling keeps a pending activateListen from firing while the menu is
						// disabled; OnEnable schedules a fresh one.
						CancelInvoke ("activateListen");
		}

		public void activateListen ()
		{
						listenQuit = true;
		}

		void SelectButton ()
		{
			foreach( UIButton bt in buttons)
					bt.SetControlState (buttons [tabIndex] == bt ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
		}

		public void OnGUI ()
		{
						if (GameManager.Instance().ignoreInput)
							return;

			if (listenQuit && InputManager.IsBackPressed()) {
				InputManager.QuitPressed();
			} else if (InputManager.canHaveHardwareJoystick) {
				if (InputManager.nextPressed()) {
					tabIndex++;
					// Hidden buttons are skipped, and each step wraps through tabIndex.
					while(!buttons[tabIndex].gameObject.activeSelf)
			            tabIndex++;
					SelectButton();
				} else if (InputManager.prevPressed()) {
					tabIndex--;
					while(!buttons[tabIndex].gameObject.activeSelf)
	        		    tabIndex--;
					SelectButton();
				} else if (InputManager.selectOnGUIPressed()) {
					// A synthesized tap is passed to the focused button, so it reacts as if it had
					// been touched.
					POINTER_INFO p = new POINTER_INFO();
					p.isTap = true;
					p.evt = POINTER_INFO.INPUT_EVENT.TAP;
					buttons[tabIndex].OnInput(ref p);
				}	
			} 

		}
}
