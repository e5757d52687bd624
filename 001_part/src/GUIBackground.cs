// The game's own full-screen backdrop behind the hangar, written from its callers.
using UnityEngine;

public class GUIBackground : MonoBehaviour {
	public Texture background;

	void OnGUI()
	{
		if (background != null)
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
	}
}
