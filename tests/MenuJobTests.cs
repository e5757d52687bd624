using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static Driver;

// J3 settings, J4 main menu buttons, J33 trial and ads, J32 TV and controllers.
[Collection(GameFixture.Collection)]
public class MenuJobTests
{
	readonly GameFixture game;
	public MenuJobTests(GameFixture game) { this.game = game; }

	// Runs commands as typed; each must find what it names (a command prints only on a miss or an error).
	static void Run(params string[] commands)
	{
		foreach (string c in commands) Assert.Equal("", Game.Execute(c));
	}

	static string Screen() { return Game.Execute("show"); }

	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	// A first run (the statics as a fresh process has them) through the language and controls screens to the main menu.
	void FirstRunToMenu()
	{
		// These statics outlive Game.Boot within one process, so they are set back to the values a
		// fresh start has.
		SmartFoxManager.trialMode = true;
		SmartFoxManager.upgradePurchasesCalled = SmartFoxManager.purchase25kCalled = false;
		game.FirstRun();
		Run("alert no", "press langEnglish", "click ok", "key return", "press SaveJoystick");
	}

	[Fact]
	public void SettingsAreShownAgainAfterARestart()
	{
		game.FirstRun();
		Run("alert no", "press langEnglish", "click ok", "key return", "press ycoordinate", "press SaveJoystick",
			"press SettingsButton", "press Graphics", "press shadow", "slide labelSizeSlider 0.5", "press worldchat", "press Save",
			"press Sound", "press music", "press Save");
		Game.Boot();
		Run("alert no", "press SettingsButton", "press Graphics");
		GraphicsMenu graphics = Find<GraphicsMenu>("Graphics");
		// Only shadow and worldchat were pressed; terrain keeps state 0.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { graphics.shadow.StateNum, graphics.terrain.StateNum, graphics.worldchat.StateNum });
		Assert.Equal(0.5f, graphics.labelSizeSlider.Value, 3);
		// A slider value of 0.5 gives a sample scale of 0.6, the same 0.6 later read from
		// LabelSizes.
		Assert.Equal(0.6f, graphics.labelSample.localScale.x, 3);
		Run("press Save", "press Sound");
		Assert.Equal(0.6f, SmartFoxManager.Instance.LabelSizes, 3);
		Assert.Equal(new[] { 1, 0 }, new[] { Find<SoundMenu>("Sound").music.StateNum, Find<SoundMenu>("Sound").sfx.StateNum });
		Run("key escape", "press Save", "click ok", "key return");
		Assert.Contains("UIStateToggleBtn ycoordinate: Invert Y axis [state 0]", Screen());
		Assert.True(SmartFoxManager.Instance.switchYCoordinate);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void MainMenuButtonsOpenTheirScreens()
	{
		FirstRunToMenu();
		Run("press AboutButton");
		Assert.Contains("gui Box: Dogfight 2.5 Lite\\nAn Solmevik Game", Screen());
		Run("click Back", "press StoreBt");
		Assert.StartsWith("panel: PurchasePoints", Screen());
		Run("key escape", "press SettingsButton");
		Assert.StartsWith("panel: Settings", Screen());
		Run("key escape", "press GameCenterBt");
		Assert.StartsWith("panel: Achievements", Screen());
		Assert.Contains("alert: Game Service | Sign in to Google Play Games to earn achievements? | buttons: Yes, No", Screen());
		// After "yes", a second press of GameCenterBt opens no alert.
		Run("alert yes", "press Menu", "press GameCenterBt");
		Assert.StartsWith("panel: Achievements", Screen());
		Assert.Null(EtceteraAndroid.OpenAlert);
		Run("press Menu", "press ForumButton", "press showReplays", "press MultiplayerButton");
		Assert.Equal(new[] { SmartFoxManager.dogfightEliteUrl, SmartFoxManager.forumUrl, "https://everyplay.com/dogfight/videos" }, Application.OpenedURLs);
		Assert.StartsWith("panel: AgeConfirmation", Screen());
		Run("press No", "press MultiplayerButton", "press Yes");
		Assert.StartsWith("panel: ServersScreen", Screen());
		// After a restart the age answer is kept, so Multiplayer goes straight to the server list.
		Game.Boot();
		Run("alert no", "press MultiplayerButton");
		Assert.StartsWith("panel: ServersScreen", Screen());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// achievementlist.php is asked for a pilot who is logged in (a remembered password); the stand-in has one unclaimed achievement and a discount.
	[Fact]
	public void BadgesShowForALoggedInPilot()
	{
		FirstRunToMenu();
		UIPanelManager panels = Find<UIPanelManager>("Panels");
		// The register screen is brought in directly, without going through the server list.
		panels.BringIn("RegisterScreen");
		Run("type usernameTxt Badger", "type emailTxt badger@example.org", "type passwordTxt secret", "type passwordTxt2 secret", "press RegisterBt");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Run("press GoBackToServerList");
		Until(() => Find<UIButton>("StoreBt").Text == "!"); // a password not remembered is posted empty: he logged in on the game server
		Assert.Equal("!", Find<UIButton>("GameCenterBt").Text);
		Assert.Equal("This week: 20% more points!", SmartFoxManager.discountInfo);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TrialShowsTheUpgradeBoxTheLoadingAdAndTheOrcsAd()
	{
		FirstRunToMenu();
		Run("press UpgradeButton");
		Assert.Contains("gui Button: Buy", Screen());
		Run("click Buy", "wait 8");
		Assert.DoesNotContain("gui Button: Buy", Screen());
		Run("press OrcsAds");
		Assert.Contains("label english: Orcs, our next game", Screen());
		Run("press Download");
		Assert.StartsWith("panel: Menu", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("orcsdownload"));
		Assert.Equal(new[] { SmartFoxManager.dogfightEliteUrl, SmartFoxManager.purchasesite, OrcsAds.purchasesiteandroid }, Application.OpenedURLs);
		// Console output is captured only around the Play press and is restored in finally, even
		// if Run fails.
		TextWriter output = Console.Out, log = new StringWriter();
		Console.SetOut(log);
		try { Run("press PlayButton", "wait 1"); }
		finally { Console.SetOut(output); }
		Assert.Contains("AdMob: loading ad", log.ToString()); // what the ads stand-in shows for the ad before the mission
		// the store answered the upgrade unpaid, and a restart keeps the trial
		Game.Boot();
		Run("alert no", "press AboutButton");
		Assert.Contains("gui Box: Dogfight 2.5 Lite", Screen());
		Assert.True(SmartFoxManager.trialMode);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void RemoteNavigatesTheMenusAndTheOnScreenKeyboardTypes()
	{
		// isTV is static, so it is reset in finally; otherwise later tests would run in TV mode.
		SmartFoxManager.isTV = true;
		try
		{
			game.FirstRun();
			Run("alert no", "key return", "key return");
			Assert.StartsWith("panel: Menu", Screen());
			// The TV run sets the simple cockpit.
			Assert.True(SmartFoxManager.Instance.simpleCockpit);
			Run("key pagedown", "key return", "alert no", "key pagedown", "key return");
			Assert.StartsWith("panel: Menu", Screen());
			Run("key return", "key return");
			Assert.StartsWith("panel: ServersScreen", Screen());
			// the remote reaches the chat field (its keyboard opens) and the free users' server
			Run("key pageup", "key pageup", "key pageup", "wait 1", "osk h", "osk i");
			Assert.Equal("hi", Find<UITextField>("formMessage").Text); // the chat's placeholder went before the keyboard opened
			Run("osk Done", "wait 1");
			Assert.Contains("UIButton BgBt: Select a zone on the right to chat.", Screen()); // the chat's answer to a pilot not yet logged in
			Run("key pagedown", "key pagedown", "key pagedown", "key pagedown", "key return", "alert no", "key right", "key return", "wait 1");
			UITextField name = Find<UITextField>("usernameTxt");
			Assert.True(name.HasFocus());
			// Shift capitalises only the next letter, giving "A"; Backspace removes the x, and
			// Caps makes z into "Z", so the field reads "Ace Z". Done then moves focus to the
			// email field.
			Run("osk Shift", "osk a", "osk c", "osk e", "osk Space", "osk x", "osk Backspace", "osk Caps", "osk z", "osk Done", "wait 1.5");
			Assert.Equal("Ace Z", name.Text);
			Assert.True(Find<UITextField>("emailTxt").HasFocus());
			// a tap on the squadrons' and the pilots' search field as the screen opens (the remote is on its first button)
			foreach (string panel in new[] { "SquadronEntry", "ProfileSearch" })
			{
				Find<UIPanelManager>("Panels").BringIn(panel);
				Run("press formMessage");
				Assert.True(Find<UITextField>("formMessage").HasFocus());
			}
			Assert.Empty(PlayerLoop.Exceptions);
		}
		finally { SmartFoxManager.isTV = false; }
	}
}
