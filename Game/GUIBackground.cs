// The full-screen backdrop behind the hangar.
using UnityEngine;

public class GUIBackground : MonoBehaviour {
	public Texture background;

	void OnGUI()
	{
		// Without a texture nothing is drawn. The texture is stretched over the whole screen,
		// whatever its aspect.
		if (background != null)
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
	}
}
