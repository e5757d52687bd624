using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using DogfightServer;
using UnityEngine;
using Xunit;
using static Driver;

// J5-J11: register, log in, forgot password, profile, chat, pilots, squadrons, from a returning player's main menu
// through the stand-in server (shared by the whole run: every test uses its own pilots).
[Collection(GameFixture.Collection)]
public class AccountTests
{
	/// <summary>
	/// The collection fixture keeps one server for the whole run, so accounts registered here stay
	/// known to later log-ins in the same test.
	/// </summary>
	readonly GameFixture game;
	public AccountTests(GameFixture game) { this.game = game; }

	/// <summary>
	/// Looks texts up in the current language, which Chooser sets to English, so expected alerts
	/// follow the language files rather than literals.
	/// </summary>
	static string Lang(string key) { return LanguageScript.Instance.getLanguage(key); }

	static void AssertBox(string text)
	{
		// The reply comes from the server's thread, so Until runs frames (at most 300 rounds of 10
		// ms plus 0.1 s of game time) until the box is drawn. GUI.Drawn records a box as "Box: \n"
		// followed by its text.
		Until(() => GUI.Drawn.Contains("Box: \n" + text));
		Assert.Contains("Box: \n" + text, GUI.Drawn);
	}

	// The shown chat line whose text has that in it.
	static ChatItem Line(string text)
	{
		// Only active objects count, so hidden chat items that still hold older text are skipped.
		// The first match wins, and null means the line is not shown.
		foreach (GameObject go in PlayerLoop.Objects)
			if (go.activeInHierarchy && go.GetComponent<ChatItem>() != null && go.GetComponent<ChatItem>().msg.Text.Contains(text)) return go.GetComponent<ChatItem>();
		return null;
	}

	// A new run on the main menu (language, controls and age answered); the guest picks the Play server and then, in the
	// account chooser that shows with the Elite alert, `choice` ("I have an account" or "Create account").
	void Chooser(string choice)
	{
		// Tab-separated key and value lines. Language, the controls prompt and the age check are
		// answered, so Game.Boot lands straight on the main menu.
		File.WriteAllText(game.PrefsFile, "Language1\ten\naskForSettings\t0\nageChecked\t1\n");
		Game.Boot();
		// The one-second wait lets the server list fill before SelectServer is pressed.
		Run("press MultiplayerButton", "wait 1", "press SelectServer", "click " + choice);
	}

	// Registers name (email name@example.com, password "secret"): the lobby, then the hangar.
	void Register(string name)
	{
		Chooser("Create account");
		Run("type usernameTxt " + name, "type emailTxt " + name + "@example.com", "type passwordTxt secret", "type passwordTxt2 secret", "press RegisterBt");
		// team stays null until the lobby's team reply arrives, which marks a finished log-in.
		Until(() => GameManager.Instance().mainMenu.team != null);
	}

	// Logs in with the password remembered: the lobby, then the hangar.
	void LogIn(string name)
	{
		Chooser("I have an account");
		Run("click Log in with email");
		Form(name, "press rememberPassword");
	}

	// Fills the log-in form (and remember) and logs in: the lobby, then the hangar.
	static void Form(string name, string remember)
	{
		Run("type emailTxt " + name + "@example.com", "type passwordTxt secret", remember, "press LoginBt");
		Until(() => GameManager.Instance().mainMenu.team != null);
	}

	// From the hangar back to the main menu, the pilot's home, the server list and its Play server: the account chooser.
	static void Again(string choice) { Run("key escape", "press MultiplayerButton", "wait 2", "press Play", "wait 1", "press SelectServer", "click " + choice); }

	// A new pilot, logged in, back from the hangar on his home screen (ProfileEnter).
	void Pilot(string name, bool register = true)
	{
		// With register false, an existing account logs in again. Request uses this to switch
		// between the applicant and the squadron owner.
		if (register) Register(name);
		LogIn(name);
		// Escape leaves the hangar for the main menu, and MultiplayerButton then opens the
		// logged-in pilot's home screen.
		Run("key escape", "press MultiplayerButton", "wait 2");
	}

	[Fact]
	public void LogInLandsInTheLobbyAndRequestsATeam()
	{
		Register("Algy");
		Chooser("I have an account");
		Run("click Log in with email");
		Form("Algy", "");
		Assert.StartsWith("panel: Empty", Game.Execute("show"));
		Assert.Contains(GameManager.Instance().mainMenu.team, new[] { "a", "b" });
		Assert.Equal("Algy", SmartFoxManager.Instance.gamePlayer);
		Assert.Equal("", PlayerPrefs.GetString("password"));
		Assert.Equal(0, PlayerPrefs.GetInt("savePassword"));
		Run("key escape", "press MultiplayerButton", "wait 2", "type formMessage Hello", "wait 1");
		// A logged-in pilot's ranking label must hold only digits.
		Assert.Matches(@"^\d+$", Label("lbRanking2"));
		// A chat line is the name, ">", the colour written as RGBA (white here) and then the
		// message.
		Assert.NotNull(Line("Algy>RGBA(1.000, 1.000, 1.000, 1.000)Hello"));
		Again("I have an account");
		Run("click Log in with email");
		// Opening the form a second time must not show a leftover "Logging" progress box from the
		// first log-in.
		Assert.DoesNotContain("Box: \n" + Lang("Logging"), GUI.Drawn);
		Form("Algy", "press rememberPassword");
		Assert.Equal("secret", PlayerPrefs.GetString("password"));
		Assert.Equal(1, PlayerPrefs.GetInt("savePassword"));
	}

	[Fact]
	public void LogInAlertsEachBadForm()
	{
		Register("Bertie");
		Chooser("I have an account");
		Run("click Log in with email");
		// Each case is an email, a password and the expected alert. The last alert is a literal
		// rather than a language key. Both fields are retyped every round, and OK clears the box
		// before the next case.
		foreach (string[] c in new[] {
			new[] { "bertie", "secret", Lang("EnterValidEmail") }, new[] { "bertie@example.com", "", Lang("EnterValidPassword") },
			new[] { "ber%tie@example.com", "secret", Lang("InvalidChars") }, new[] { "nobody@example.com", "secret", Lang("AccountNotFound") },
			new[] { "bertie@example.com", "wrong", "Wrong password." } })
		{
			Run("type emailTxt " + c[0], "type passwordTxt " + c[1], "press LoginBt");
			AssertBox(c[2]);
			Run("click OK");
		}
		// Chooser rebooted the game after Register, so a userId still at "0" shows that none of
		// the bad forms logged in.
		Assert.Equal("0", SmartFoxManager.Instance.userId);
	}

	[Fact]
	public void RegisterCreatesTheAccountAndLandsInTheLobby()
	{
		Register("Ginger");
		Assert.StartsWith("panel: Empty", Game.Execute("show"));
		Assert.Contains(GameManager.Instance().mainMenu.team, new[] { "a", "b" });
		Assert.NotEqual("0", SmartFoxManager.Instance.userId);
		Assert.Equal("Ginger", SmartFoxManager.Instance.gamePlayer);
		Again("Create account");
		Assert.DoesNotContain("Box: \n" + Lang("Registering"), GUI.Drawn);
	}

	[Fact]
	public void RegisterAlertsEachBadForm()
	{
		Chooser("Create account");
		// Each case is a name, an email, a password, the repeated password and the alert's
		// language key. A Cyrillic name and a "%" in the name both give InvalidChars.
		foreach (string[] c in new[] {
			new[] { "", "x@example.com", "a", "a", "EnterNameAndEmail" }, new[] { "Ned", "x@example.com", "", "", "EnterValidPassword" },
			new[] { "Ned", "x@example.com", "a", "b", "PasswordMissmatch" }, new[] { "Ned", "x.example.com", "a", "a", "EnterValidEmail" },
			new[] { "Лётчик", "x@example.com", "a", "a", "InvalidChars" }, new[] { "Ned%", "x@example.com", "a", "a", "InvalidChars" } })
		{
			Run("type usernameTxt " + c[0], "type emailTxt " + c[1], "type passwordTxt " + c[2], "type passwordTxt2 " + c[3], "press RegisterBt");
			AssertBox(Lang(c[4]));
			Run("click OK");
		}
		Assert.Equal("0", SmartFoxManager.Instance.userId);
	}

	[Fact]
	public void ForgotPasswordSaysItWasSent()
	{
		Register("Forgetful");
		Chooser("I have an account");
		Run("click Log in with email", "type emailTxt Forgetful@example.com", "press ForgotBt");
		AssertBox(Lang("PasswordSent"));
	}

	[Fact]
	public void ProfileShowsThePilotAndRenamesHim()
	{
		Pilot("Percy");
		Assert.Equal("Percy", Label("lbName"));
		// A new pilot starts at rank 1 with $20,000 and no squadron ranking.
		Assert.Equal("Cadet (1)", Label("lbRankName"));
		Assert.Equal("$20,000", Label("lbSavings"));
		Assert.Equal("-", Label("lbSquadronRanking2"));
		Run("press EditName", "type pilotName Percival", "press SaveName", "wait 1");
		Assert.Equal("Percival", Label("lbName"));
		// Logging in again with Percy's email yields the new name, so the rename was saved on the
		// server, not only on screen.
		LogIn("Percy");
		Assert.Equal("Percival", SmartFoxManager.Instance.gamePlayer);
	}

	// Another pilot's line, as his own game would send it.
	void Say(string name, string message)
	{
		// Posts the same fields the game sends. clanid "-1" sends to world chat, and the sender
		// must already be registered.
		var form = new Dictionary<string, string> { ["email"] = name + "@example.com", ["passwd"] = "secret", ["fbid"] = "0", ["message"] = message, ["clanid"] = "-1" };
		// Result blocks until the reply arrives, and EnsureSuccessStatusCode throws on a
		// non-success status, failing the test.
		using (HttpClient http = new HttpClient())
			http.PostAsync("http://localhost:" + game.Server.WebPort + "/management/chat/sendMessage.php", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
	}

	[Fact]
	public void ChatLoadsPollsSendsAndReports()
	{
		Register("Chatter");
		Pilot("Chatty");
		Run("type formMessage Hello world", "wait 1");
		Assert.NotNull(Line("Chatty>RGBA(1.000, 1.000, 1.000, 1.000)Hello world"));
		Say("Chatter", "Hi Chatty");
		// The eleven seconds give the chat's poll time to fetch the other pilot's line.
		Run("wait 11");
		string[] lines = Array.FindAll(Game.Execute("show").Split('\n'), l => l.StartsWith("  UIButton BgBt: "));
		// Buttons are pressed by a 1-based index, so the position found in the show output is
		// shifted by one. For example, Chatter's line second in the list gives "press BgBt 2".
		Run("press BgBt " + (Array.FindIndex(lines, l => l.Contains("Chatter>")) + 1));
		// Rejecting a chat line opens the report explanation rather than removing the line.
		Run("wait 1", "press rejectBt");
		Assert.Contains("Label: " + Lang("ExplainReport"), GUI.Drawn);
		Run("click " + Lang("SendReport"), "wait 1");
		Assert.Contains("Box: " + Lang("ReportSent"), GUI.Drawn);
		Run("wait 2", "press SelectSquadronChat");
		// The squadron chat of a pilot without a squadron shows the YouDontBelongToSquad line.
		Assert.NotNull(Line(Lang("YouDontBelongToSquad")));
	}

	// A new pilot creates the squadron sq (form: more commands on the form): short of points at first, then with 125,000 more
	// (the test's own purchase).
	void Owner(string name, string sq, params string[] form)
	{
		Pilot(name);
		Run("press SquadronBt", "wait 1", "press CreateSquadronPressed", "type txtSquadronName " + sq, "press CreateSquadronYesPressed", "wait 1");
		Assert.Equal("You need at least 100,000 points to create a squadron", Label("lbAlert"));
		// Completes the 125k points purchase so that the second attempt meets the 100,000 points
		// minimum.
		Unibiller.CompletePurchaseForTest("com.solmevik.dogfight.125k");
		Run("wait 1", "press Back", "wait 1", "press SquadronBt", "wait 1", "press CreateSquadronPressed", "type txtSquadronName " + sq);
		// Extra form commands run after the name is typed and before confirming, for example
		// "press isOpenBt" or "type txtRankLimit 5".
		Run(form);
		Run("press CreateSquadronYesPressed", "wait 1");
		Assert.Equal("Congrats! You are now the owner of " + sq + "! Enjoy your squadron!", Label("lbAlert"));
	}

	// name (registered) asks to join sq; then its owner answers in the squadron chat (acceptBt or rejectBt).
	void Request(string name, string sq, string owner, string answer)
	{
		Pilot(name, false);
		// formMessage is the squadron search field. The first result is opened and a join is
		// requested.
		Run("press SquadronBt", "type formMessage " + sq, "wait 1", "press squadronSelectedBt", "wait 1", "press JoinSquadronPressed", "press JoinSquadronYesPressed", "wait 1");
		Assert.Equal("Your request to join " + sq + " has been sent for approval!", Label("lbAlert"));
		// Logging in as the owner is how the test switches pilots to answer the request.
		Pilot(owner, false);
		Run("press SelectSquadronChat", "wait 2");
		Assert.NotNull(Line(name + Lang("RequestSquadJoin")));
		// answer is both the button to press and the choice of the expected reply key.
		Run("press " + answer, "wait 1");
		Assert.NotNull(Line(name + Lang(answer == "acceptBt" ? "RequestJoinAccepted" : "RequestJoinRejected")));
	}

	[Fact]
	public void PilotsSearchCardFriendsRankAndKick()
	{
		Owner("Wing10", "Fokkers");
		Register("Flyer10");
		Request("Flyer10", "Fokkers", "Wing10", "acceptBt");
		Run("press PilotsPressed", "type formMessage Flyer10", "wait 1", "press pilotSelectedBt", "wait 1");
		Assert.Equal("Flyer10", Label("lbName"));
		Assert.Equal("Fokkers", Label("lbSquadronName"));
		Assert.Equal("Last Seen: Today", Label("lbLastSeen"));
		// The same pilot is added twice. The first press sends the request and the second gets the
		// already-sent reply.
		foreach (string reply in new[] { "The request has been sent.", "You've already sent a request to this pilot." })
		{
			Run("press AddFriend", "press OkPressed", "wait 1");
			Assert.Equal(reply, Label("lbAlert"));
			Run("press OkPressed");
		}
		// Reads the server's private catalogue field by reflection. With friendsMax at 1, the next
		// friend request finds the list full. The value is set back to 100 before the assertion,
		// so a failing assertion cannot leave the limit low for later tests.
		JsonObject catalogue = (JsonObject)typeof(StandInServer).GetField("catalogue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Server);
		catalogue["friendsMax"] = 1;
		Run("type formMessage Ace", "wait 1", "press pilotSelectedBt", "wait 1", "press AddFriend", "press OkPressed", "wait 1");
		catalogue["friendsMax"] = 100;
		Assert.Equal("Your friend list is full. We can't add more friends.", Label("lbAlert"));
		// The rank is saved, then the card is reopened and its editor shown again, so the label
		// reflects the stored rank.
		Run("press OkPressed", "type formMessage Flyer10", "wait 1", "press pilotSelectedBt", "wait 1", "press Edit", "press rankGroupCaptain", "press SaveRank", "wait 1",
			"press pilotSelectedBt", "wait 1", "press Edit");
		Assert.Equal("Group Captain", Label("lbRankSquadron"));
		Run("press Kick", "press ConfirmedKick", "wait 1", "press pilotSelectedBt", "wait 1");
		// After the kick, the card shows no squadron name.
		Assert.Equal("", Label("lbSquadronName"));
	}

	[Fact]
	public void SquadronsCreateEditRequestAnswerAndLeave()
	{
		Owner("Wing11", "Camels");
		// The squadron's card names its owner in playerName.
		Run("type formMessage Camels", "wait 1", "press squadronSelectedBt", "wait 1");
		Assert.Equal("Wing11", Label("playerName"));
		// For the owner, JoinSquadronPressed opens the edit form. Reopening the squadron
		// afterwards shows that the description was saved.
		Run("press JoinSquadronPressed", "type txtDescription Sopwith pilots", "press CreateSquadronYesPressed", "wait 1",
			"type formMessage Camels", "wait 1", "press squadronSelectedBt", "wait 1", "press JoinSquadronPressed");
		Assert.Equal("Sopwith pilots", Label("txtDescription"));
		Register("Rookie11");
		// The first request is rejected and a second one is then accepted, so a rejected pilot may
		// ask again.
		Request("Rookie11", "Camels", "Wing11", "rejectBt");
		Request("Rookie11", "Camels", "Wing11", "acceptBt");
		// formClanMessage is the squadron chat field, so the owner's line lands there.
		Run("type formClanMessage Welcome aboard", "wait 1");
		Assert.NotNull(Line("Wing11>RGBA(1.000, 1.000, 1.000, 1.000)Welcome aboard"));
		// the owner leaves; back on the squadrons (through a member's card) he may found a new one
		Run("press SquadronBt", "wait 1", "press JoinSquadronPressed", "press JoinSquadronYesPressed", "wait 1", "type formMessage Camels", "wait 1",
			"press squadronSelectedBt", "wait 1", "press pilotSelectedBt", "wait 1", "press SquadronBt", "wait 1");
		// A non-null label means the create button is shown and active again after the owner left.
		Assert.NotNull(Label("CreateSquadronPressed"));
		Pilot("Rookie11", false);
		Assert.Equal("Camels", Label("lbSquadronName"));
		Run("press SquadronBt", "wait 1", "press JoinSquadronPressed", "press JoinSquadronYesPressed", "wait 1");
		Assert.Equal("You left Camels You can join another squadron now!", Label("lbAlert"));
		// myClanId -1 means the pilot is in no squadron.
		Assert.Equal(-1, SmartFoxManager.Instance.myClanId);
	}

	[Fact]
	public void SquadronAlertsEachBadFormAndJoin()
	{
		// isOpenBt makes Closed12 invitation-only.
		Owner("Wing12", "Closed12", "press isOpenBt");
		Run("press AlertOkPressed", "press CreateSquadronPressed");
		// "x" and "32" fall outside the 1 to 31 rank range. The empty name is tried with the valid
		// rank 1, so the name alert shows.
		foreach (string[] c in new[] { new[] { "x", "Ok12" }, new[] { "32", "Ok12" }, new[] { "1", "" } })
		{
			Run("type txtRankLimit " + c[0], "type txtSquadronName " + c[1], "press CreateSquadronYesPressed");
			Assert.Equal(c[1] == "" ? "Please type a squadron name" : "The minimum rank must be between 1 and 31", Label("lbAlert"));
			Run("press AlertOkPressed");
		}
		Owner("Wing12b", "Open12", "type txtRankLimit 5");
		// Wing12b now owns Open12, so trying to join Closed12 asks him to leave his squadron
		// first.
		Run("press AlertOkPressed", "type formMessage Closed12", "wait 1", "press squadronSelectedBt", "wait 1", "press JoinSquadronPressed");
		Assert.Equal("You need to leave your current squadron before joining a new one.", Label("lbAlert"));
		Pilot("Cadet12");
		Run("press SquadronBt");
		// The new cadet is rank 1, below Open12's limit of 5, and Closed12 accepts only
		// invitations.
		foreach (string[] c in new[] { new[] { "Open12", "You need to be rank 5 to join this squadron." }, new[] { "Closed12", "This is an invitation only squadron." } })
		{
			Run("type formMessage " + c[0], "wait 1", "press squadronSelectedBt", "wait 1", "press JoinSquadronPressed");
			Assert.Equal(c[1], Label("lbAlert"));
			Run("press AlertOkPressed");
		}
	}
}
