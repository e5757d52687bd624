using UnityEngine;
using Xunit;

// J1: the menu scene starts on LanguageScreen, then (settings still asked) on Controls, then on Menu; the Elite alert opens the Elite URL either way.
[Collection(GameFixture.Collection)]
public class MenuTests
{
	readonly GameFixture game;
	public MenuTests(GameFixture game) { this.game = game; }

	[Fact]
	public void StartShowsLanguageThenControlsThenMenuAndTheEliteAlert()
	{
		// FirstRun starts from no saved prefs, so the language screen and the Elite alert both
		// come up.
		game.FirstRun();
		string screen = Game.Execute("show");
		Assert.StartsWith("panel: LanguageScreen", screen);
		Assert.Contains("alert: Dogfight is discontinued. | Upgrade to Dogfight Elite!", screen);
		Game.Execute("alert 2");
		Assert.Equal(new[] { SmartFoxManager.dogfightEliteUrl }, Application.OpenedURLs);

		Game.Execute("press langEnglish");
		// A new boot reads the saved language; settings are still asked, so the controls screen
		// comes next.
		Game.Boot();
		Assert.StartsWith("panel: KeyboardScreen", Game.Execute("show"));
		Game.Execute("alert cancel");
		// Cancel opens nothing, so the list still holds only the one URL.
		Assert.Equal(new[] { SmartFoxManager.dogfightEliteUrl }, Application.OpenedURLs);

		Game.Execute("click ok");
		Game.Execute("key return");
		Game.Execute("press SaveJoystick");
		Game.Boot();
		Assert.StartsWith("panel: Menu", Game.Execute("show"));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
