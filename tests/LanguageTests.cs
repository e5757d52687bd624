using UnityEngine;
using Xunit;

// J2: picking a language switches the LanguageScript texts to that language's file and is kept after a restart; a second pick switches again;
// the server list's and the hangar's controls show that language's captions, none its own (method's) name.
[Collection(GameFixture.Collection)]
public class LanguageTests
{
	readonly GameFixture game;
	public LanguageTests(GameFixture game) { this.game = game; }

	// a line of `show` where a control's caption is its own name
	const string RawName = @"(?m)^  UI\w+ (\w+): \1( \[state \d\])?$";

	[Fact]
	public void PickedLanguageSwitchesTextsAndIsKept()
	{
		game.FirstRun();
		Game.Execute("press langSpanish");
		Assert.Equal("es", PlayerPrefs.GetString("Language1"));
		Assert.Equal("Atrás", LanguageScript.Instance.getLanguage("Back"));

		// After the restart the language is not asked again; the alerts, the controls screen and
		// the joystick save are answered.
		Game.Boot();
		Game.Execute("alert cancel");
		Game.Execute("click ok");
		Game.Execute("key return");
		Game.Execute("press SaveJoystick");
		Assert.Contains("UIButton PlayButton: Jugar", Game.Execute("show"));
		Driver.Run("press SettingsButton", "press Language", "press langGerman");
		Assert.Contains("UIButton PlayButton: Spielen", Game.Execute("show"));
		// An unknown key comes back as the key itself.
		Assert.Equal("NoSuchKey", LanguageScript.Instance.getLanguage("NoSuchKey"));
		Driver.Run("press MultiplayerButton", "press Yes");
		Driver.Until(() => Driver.Label("SelectServer") != null);
		Assert.DoesNotMatch(RawName, Game.Execute("show"));
		// The button is clicked by its German caption, so this also checks the German texts are
		// loaded.
		Driver.Run("press SelectServer", "click Konto erstellen", "type usernameTxt Sprachpilot", "type emailTxt sprach@example.org",
			"type passwordTxt secret", "type passwordTxt2 secret", "press RegisterBt");
		Driver.Until(() => GameObject.Find("AirplaneSelection(Clone)") != null);
		Driver.Run("press ShowTanks", "press BuyAirplane"); // the parachute dialog
		Assert.Contains("UIButton CancelPressed: Abbrechen", Game.Execute("show"));
		Assert.DoesNotMatch(RawName, Game.Execute("show"));
		// No exception may have been caught by the player loop during the whole run.
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
