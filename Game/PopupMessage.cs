/*
 * Shows a coloured, shaking GUIText popup and hides it after the timeout in seconds given to
 * setText.
 */
using UnityEngine;

public class PopupMessage : MonoBehaviour {
	
	private int timeout;
	public Color popupColor = Color.white;
	
	public void Awake () {
		useGUILayout = false;
	}
	
	public void hideMe () {
		// A timeout of 0 keeps the popup visible.
		if( timeout == 0 ) return;
		
		gameObject.SetActive(false);
	}
	
	void AnimateGUITextPixelOffset (Vector2 pixelOffset) {
		guiText.pixelOffset = pixelOffset;
	}

	public void setText(string text, int t)  {
		timeout = t;
		gameObject.SetActive(true);
		guiText.material.color = popupColor;
		guiText.text = text;

        iTween.ShakePosition(gameObject, new Vector3(0.02f, 0.02f, 0.02f), 1f);

		// A new text drops any pending hide so it gets its full timeout; zero or negative timeouts
		// schedule none.
		CancelInvoke("hideMe");
		if( timeout > 0 ) Invoke("hideMe", timeout);
	}
}
