// The warning line (MissionManager.warnings): a coloured text for some seconds.
using UnityEngine;

/// <summary>
/// Shows one coloured label a quarter of the way down the screen until its seconds run out; each
/// setText call replaces the previous text, colour and end time.
/// </summary>
public class WarningMessages : MonoBehaviour {
	private string text;
	private Color color = Color.white;
	private float hideAt;

	public void setText(string text, Color color, int seconds)
	{
		this.text = text;
		this.color = color;
		hideAt = Time.time+seconds;
	}

	void OnGUI()
	{
		if (text == null || Time.time > hideAt)
			return;
		Color old = GUI.color;
		GUI.color = color;
		GUI.Label(new Rect(0, Screen.height/4f, Screen.width, Screen.height/8f), text);
		// Puts the previous tint back so that later GUI drawing is not coloured.
		GUI.color = old;
	}
}
