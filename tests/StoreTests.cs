using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Unibill;
using UnityEngine;
using Xunit;
using static Driver;

// J12 servers, J13 store, J14 unlocking level one, J15 hangar.
[Collection(GameFixture.Collection)]
public class StoreTests : IDisposable
{
	readonly GameFixture game;
	readonly List<string> unpaid = new List<string>();
	public StoreTests(GameFixture game) { this.game = game; }
	/// <summary>
	/// Unibiller.onPurchaseFailed is static, so the handler attached in Menu is removed to keep
	/// later tests' failures out of this instance's list.
	/// </summary>
	public void Dispose() { Unibiller.onPurchaseFailed -= Unpaid; }
	void Unpaid(PurchaseFailedEvent e) { unpaid.Add(e.PurchasedItem.Id); }

	// A later run (language and controls chosen) on the main menu; the session's purchase guards as a fresh process has them.
	void Menu()
	{
		game.FirstRun();
		PlayerPrefs.SetString("Language1", "en");
		PlayerPrefs.SetInt("askForSettings", 0);
		PlayerPrefs.Save();
		SmartFoxManager.purchase25kCalled = SmartFoxManager.upgradePurchasesCalled = false;
		// Trial mode is the starting state that the purchase tests check against.
		SmartFoxManager.trialMode = true;
		Game.Boot();
		Game.Execute("alert 2");
		Unibiller.onPurchaseFailed += Unpaid;
	}

	[Fact]
	public void StoreShowsPricesAndEveryBuyEndsUnpaid()
	{
		Menu();
		Game.Execute("press StoreBt");
		string screen = Game.Execute("show");
		Assert.Contains("label lb25000: RGBA(0.243, 0.105, 0.066, 1.000)$0.99, the basics", screen);
		Assert.Contains("label lbSubscription: RGBA(0.243, 0.105, 0.066, 1.000)$4.99 a month!", screen);
		// Each wait of 6 s gives the store time to fail. The expected list further down shows
		// which presses reach the store: Buy5000k and BuyOneMonth add no failure.
		Run("press Buy25k", "press Buy5000k", "wait 6");
		Assert.StartsWith("panel: Menu", Game.Execute("show"));
		Run("press StoreBt", "press BuySubscription", "wait 6", "press StoreBt", "press BuyOneMonth", "press Buy125k", "wait 6");
		Assert.Equal(new[] { "com.solmevik.dogfight.25k", "com.solmevik.dogfight.allaccess", "com.solmevik.dogfight.125k" }, unpaid);
		// Nothing was paid, so savings stay at zero.
		Assert.Equal(0, SmartFoxManager.Instance.savings);
		Assert.True(SmartFoxManager.upgradePurchasesCalled);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void CompletedPurchasesApplyAndTheServerEchoClearsBoughtPoints()
	{
		Menu();
		NewPilot("Buyer");
		SmartFoxManager fox = SmartFoxManager.Instance;
		Unibiller.CompletePurchaseForTest("com.solmevik.dogfight.25k");
		// A new pilot starts with 20,000, so 25,000 bought gives 45,000. boughtPoints holds the
		// 25,000 until the server's echo clears it within 0.1 s.
		Assert.Equal(new[] { 45000, 25000 }, new[] { fox.savings, fox.boughtPoints });
		Game.Execute("wait 0.1");
		Assert.Equal(0, fox.boughtPoints);
		Unibiller.CompletePurchaseForTest("com.solmevik.dogfight.allaccess");
		// The subscription is stored under its own preference key and leaves trial mode on. Only
		// after lifetime and unlocklevelone is trial mode off.
		Assert.Equal("yes", PlayerPrefs.GetString("com.solledex.dogfight.subscription1m"));
		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), fox.boughtMonthly);
		Assert.True(SmartFoxManager.trialMode);
		Unibiller.CompletePurchaseForTest("lifetime");
		Unibiller.CompletePurchaseForTest("unlocklevelone");
		Assert.False(SmartFoxManager.trialMode);
		Assert.Equal("yes", PlayerPrefs.GetString("Lifetime"));
		Assert.False(fox.isLockedLevelOne);
		// trialMode is static and process-wide, so it is set back for the tests that follow.
		SmartFoxManager.trialMode = true;
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ServerListWaitsForFreeUsersAndShowsZonesToSubscribers()
	{
		// the free wait runs in real time from a user's first look
		game.Server.SetFreeWait(90);
		try
		{
			Menu();
			Run("press MultiplayerButton", "press Yes");
			Assert.StartsWith("panel: ServersScreen", Game.Execute("show"));
			Assert.Equal("Watch a video or wait", Label("waitingFor"));
			Assert.Matches(@"^1:[0-2]\d$", Label("waitingTime"));
			Assert.False(GameObject.Find("serversPanel") != null);
			Run("alert 2", "press SelectServer");
			Assert.Contains("alert: Dogfight is discontinued.", Game.Execute("show"));
			// a pilot's own wait starts at his first look as himself: the game server answers FULL, a watched ad ends the wait
			string[] login = { "click I have an account", "click Log in with email", "type emailTxt ace@example.com", "type passwordTxt ace", "press LoginBt" };
			Run(login);
			Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
			Run("press GoBackToServerList", "press MultiplayerButton", "press Play", "press SelectServer", "alert 2");
			Run(login);
			Until(() => Game.Execute("show").StartsWith("panel: PurchaseSubscription"));
			// the game reloads the list as it posts the watched ad: when the list is answered first, the next load (30 s on) shows it
			Run("press Back", "press MultiplayerButton", "press Play", "press WatchAd", "wait 31");
			Until(() => Label("waitingFor") == "Play");
			Run("press SelectServer", "alert 2");
			Run(login);
			Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		}
		finally { game.Server.SetFreeWait(0); }

		Menu();
		NewPilot("Subscriber");
		Unibiller.CompletePurchaseForTest("com.solmevik.dogfight.allaccess");
		Run("wait 0.1", "press GoBackToServerList", "press MultiplayerButton", "press Play");
		ServerInfo[] zones = GameObject.Find("ServersScreen").GetComponent<ServerList>().servers;
		// Zone 0 is up with little load and a little lag, and zone 1 is down.
		Assert.Equal(new object[] { false, CapacityScript.CapacityEnum.Little, CapacityScript.CapacityEnum.Little, true },
			new object[] { zones[0].serverDown, zones[0].capacity.Capacity, zones[0].speed.Capacity, zones[1].serverDown });
		Assert.Equal(new[] { "localhost" }, SmartFoxManager.Instance.addressList);
		Assert.False(GameObject.Find("randomServerPanel") != null);
		Assert.Null(Label("WatchAd"));
		// the remote (J32) passes over the free users' circle and WatchAd, hidden with their panel, to the zones' circles;
		// Return picks as a tap does
		Game.Execute("key pagedown");
		// The first pagedown lands on zone 0's circle, skipping the hidden free-user controls.
		Assert.Same(zones[0].circle, UIManager.instance.FocusObject);
		Run("key pagedown", "key pageup", "key return");
		Assert.Contains("alert: Dogfight is discontinued.", Game.Execute("show"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void InvitesUnlockLevelOneAndPurchaseGoesToTheStore()
	{
		Menu();
		// Three friends are invited. Two accept here, which leaves "Invite 1 friends".
		Post("/management/challenges/challengeone.php", "fbid=0&operation=add&challenge=1&friendlist=11,12,13");
		Post("/management/challenges/challengeone.php", "fbid=11&operation=update&challenge=2&fullname=Ann");
		Post("/management/challenges/challengeone.php", "fbid=12&operation=update&challenge=2&fullname=Bob");
		Run("press StoreBt", "press InviteFacebook", "press InviteOrPurchase");
		Assert.Equal("Accepted your invitation: Ann, Bob", Label("invitedText"));
		Assert.Equal("Invite 1 friends", GameObject.Find("InviteOrPurchase").GetComponent<InviteOrPurchaseScript>().facebookBt.Text);
		Run("press PurchaseBt", "wait 6");
		Assert.Equal(new[] { "unlocklevelone" }, unpaid);
		Assert.True(SmartFoxManager.Instance.isLockedLevelOne);
		// The third acceptance unlocks level one, and the invite screen then returns to the menu
		// by itself.
		Post("/management/challenges/challengeone.php", "fbid=13&operation=update&challenge=2&fullname=Cid");
		Run("press BackBt", "press StoreBt", "press InviteFacebook", "press InviteOrPurchase");
		Assert.StartsWith("panel: Menu", Game.Execute("show"));
		Assert.False(SmartFoxManager.Instance.isLockedLevelOne);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void HangarBuysPlaneCharacteristicPaintAndTank()
	{
		Menu();
		AirplaneSelectionMenu hangar = NewPilot("Hangarpilot");
		// A new pilot starts with 20,000 and a rank of Cadet (1).
		Assert.Equal(new[] { "Airco DH2", "In hangar", "$20,000", "Cadet (1)" }, new[] { Label("title"), Label("pricelb"), Label("youhavelb"), Label("lbRank") });
		Game.Execute("press NextButton");
		Assert.Equal(new[] { "Nieport XI", "5,000" }, new[] { Label("title"), Label("pricelb") });
		Run("press BuyAirplane", "press OkPressed");
		Assert.Contains("UIButton ContinueButtonPressed", Game.Execute("show"));
		Run("press speed", "press OkPressed");
		Assert.Equal("It will cost 2500 points. Proceed?", Label("lbAlert"));
		Game.Execute("press OkPressed");
		// 20,000 less 5,000 for the plane less 2,500 for the speed upgrade gives 12,500.
		Assert.Equal(new[] { 3, 12500 }, new[] { hangar.airplane.speed, SmartFoxManager.Instance.savings });
		Run("press DisplayPaint", "press NextPaintButton");
		Assert.Equal(new[] { "Ace", "2,000" }, new[] { Label("painttitle"), Label("paintpricelb") });
		Game.Execute("press BuyPaint");
		// 2,000 for the paint gives 10,500, and the buy button turns to "Select".
		Assert.Equal(new object[] { "Select", 10500 }, new object[] { hangar.buyPaintButton.Text, SmartFoxManager.Instance.savings });
		Run("press BuyPaint", "press ShowTanks", "press BuyAirplane");
		Assert.Equal("You need a parachute before you can buy a tank. Buy one now?", Label("lbAlert"));
		// A tank needs a parachute first, so the three confirmations take the offered parachute.
		for (int i = 0; i < 3; i++) Game.Execute("press OkPressed");
		Run("press ShowTanks", "press BuyAirplane", "press OkPressed");
		// The parachute and the tank together take the savings from 10,500 to 1,500.
		Assert.Equal(new object[] { 1, true, 1500 }, new object[] { hangar.pilot.parachute, hangar.tank.bought, SmartFoxManager.Instance.savings });
		// The test waits until the server's user variable shows the spend before rejoining.
		Until(() => SmartFoxManager.Connection.MySelf.GetVariable("savings").GetIntValue() == 1500);
		// with the parachute bought he joins again
		Run("press GoBackToServerList", "press MultiplayerButton", "press Play", "press SelectServer");
		Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void HangarGatesRankOwnershipAndSinglePlayerPlanes()
	{
		Menu();
		AirplaneSelectionMenu hangar = NewPilot("Gatedpilot");
		Run("press NextButton", "press DisplayPaint");
		Assert.DoesNotContain("BuyPaint", Game.Execute("show"));
		Game.Execute("press CancelPaint");
		Assert.DoesNotContain("ContinueButtonPressed", Game.Execute("show"));
		// The button is hidden for a plane that is not owned, so the handler is called directly to
		// show that it refuses on its own.
		hangar.ContinueButtonPressed();
		Assert.Equal("You can't fly this airplane yet.", Label("lbAlert"));
		Run("press OkPressed", "press NextButton");
		string screen = Game.Execute("show");
		Assert.Contains("label lockedLabel: Locked", screen);
		Assert.Contains("label requireslb: Private First Class (3)", screen);
		Assert.DoesNotContain("UIButton BuyAirplane", screen);

		Game.Execute("press GoBackToServerList");
		// A second hangar is instantiated from the game manager's template to try the
		// single-player mode.
		AirplaneSelectionMenu single = ((GameObject)UnityEngine.Object.Instantiate(GameManager.Instance().airplaneSelection.gameObject)).GetComponent<AirplaneSelectionMenu>();
		single.gameObject.SetActive(true);
		single.ActivateSinglePlayer();
		Game.Execute("press NextButton");
		screen = Game.Execute("show");
		Assert.Contains("label title: Albatros D.III (captured)", screen);
		Assert.Contains("label lockedLabel: Locked", screen);
		Assert.DoesNotContain("NextButton", screen);
		Assert.DoesNotContain("ContinueButtonPressed", screen);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	void Post(string path, string form)
	{
		// The call blocks on Result, and EnsureSuccessStatusCode throws on a non-success status,
		// so a failed post fails the test right there.
		using (HttpClient http = new HttpClient())
			http.PostAsync("http://localhost:" + game.Server.WebPort + path, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
	}
}
