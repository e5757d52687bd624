// The tutorial note in the hangar: shows a text until Next, then tells who waits for it.
using UnityEngine;
using System;

public class TutorialScript : MonoBehaviour {
	public event Action accepted;
	private string text;

	public void ShowTutorial(string text)
	{
		this.text = text;
		gameObject.SetActive(true);
	}

	public void NextPressed()
	{
		gameObject.SetActive(false);
		// Handlers are cleared before the call, so each runs once and one that subscribes again
		// waits for the next Next.
		Action next = accepted;
		accepted = null;
		if (next != null)
			next();
	}

	void OnGUI()
	{
		SmartFoxManager.Instance.BeginGUI();
		GUI.Box(new Rect(262, 200, 500, 300), text);
		if (GUI.Button(new Rect(437, 430, 150, 50), LanguageScript.Instance.getLanguage("Next")))
			NextPressed();
		SmartFoxManager.Instance.EndGUI();
	}
}
