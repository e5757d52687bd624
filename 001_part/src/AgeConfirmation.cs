// The game's own age question (panel "AgeConfirmation", brought in by MainMenu.MultiplayerButton until it is answered yes), written from its caller.
using UnityEngine;

public class AgeConfirmation : MonoBehaviour {
	public MainMenu mainMenu;

	public void Yes()
	{
		SmartFoxManager.Instance.ageChecked = true;
		mainMenu.MultiplayerButton();
	}

	public void No()
	{
		GameManager.Instance().PlayClick();
		mainMenu.panel.BringIn("Menu");
	}
}
