// The base of the multiplayer mode descriptions: shown once (a PlayerPrefs key named after the panel), then the next one.
using UnityEngine;

public class TutorialDescription : MonoBehaviour {
	public void OkPressed()
	{
		// The key is the subclass name (ZepDescription for that panel), so each mode's description
		// is marked seen on its own.
		PlayerPrefs.SetInt(GetType().Name, 1);
		PlayerPrefs.Save();
		gameObject.SetActive(false);
		GameObject.Find("Multiplayer").GetComponent<MultiplayerScript>().DisplayNextTutorial();
	}

	void OnGUI()
	{
		SmartFoxManager.Instance.BeginGUI();
		GUI.Box(new Rect(212, 150, 600, 400), LanguageScript.Instance.getLanguage(GetType().Name));
		if (GUI.Button(new Rect(437, 480, 150, 50), LanguageScript.Instance.getLanguage("Ok")))
			OkPressed();
		SmartFoxManager.Instance.EndGUI();
	}
}
