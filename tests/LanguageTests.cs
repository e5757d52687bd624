using UnityEngine;
using Xunit;

// J2: picking a language switches the LanguageScript texts to that language's file and is kept after a restart; a second pick switches again.
[Collection(GameFixture.Collection)]
public class LanguageTests
{
	readonly GameFixture game;
	public LanguageTests(GameFixture game) { this.game = game; }

	[Fact]
	public void PickedLanguageSwitchesTextsAndIsKept()
	{
		game.FirstRun();
		Game.Execute("press langSpanish");
		Assert.Equal("es", PlayerPrefs.GetString("Language1"));
		Assert.Equal("Atrás", LanguageScript.Instance.getLanguage("Back"));

		Game.Boot();
		Game.Execute("alert cancel");
		Game.Execute("click ok");
		Game.Execute("key return");
		Game.Execute("press SaveJoystick");
		Assert.Contains("UIButton PlayButton: Jugar", Game.Execute("show"));
		Driver.Run("press SettingsButton", "press Language", "press langGerman");
		Assert.Contains("UIButton PlayButton: Spielen", Game.Execute("show"));
		Assert.Equal("NoSuchKey", LanguageScript.Instance.getLanguage("NoSuchKey"));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
