// The flying banner (mission titles and briefings): flies in on start, out on Fly(false).
using UnityEngine;

public class GUIFly : MonoBehaviour {
	public string text = string.Empty;
	public Color color = Color.white;
	// seconds on screen before it flies out by itself
	public float duration = 4f;
	private bool flying;
	private float hideAt;

	public void SetText(string text)
	{
		this.text = text;
	}

	public void ManualStart()
	{
		gameObject.SetActive(true);
		flying = true;
		// Started at 10 s with duration 4, the banner is gone after 14 s.
		hideAt = Time.time+duration;
	}

	public void SetTextAndBegin(string text)
	{
		SetTextAndBegin(text, color);
	}

	public void SetTextAndBegin(string text, Color color)
	{
		this.text = text;
		this.color = color;
		ManualStart();
	}

	public void Fly(bool fly)
	{
		flying = fly;
		// Fly(true) does not restart the timer; only ManualStart does.
		if (!fly) gameObject.SetActive(false);
	}

	void OnGUI()
	{
		// flown out, it is gone (MovingAirplane.DisplayNotification waits for that)
		if (flying && Time.time > hideAt)
			gameObject.SetActive(false);
		// Once the time is up, nothing is drawn even on the frame that deactivates it.
		if (!flying || Time.time > hideAt)
			return;
		Color old = GUI.color;
		GUI.color = color;
		GUI.Label(new Rect(0, Screen.height/3f, Screen.width, Screen.height/6f), text);
		GUI.color = old;
	}
}
