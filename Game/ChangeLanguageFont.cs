/*
 * Holds a list of sprite texts and only turns off GUI layout on Awake.
 */
using UnityEngine;

public class ChangeLanguageFont : MonoBehaviour {
	
	public SpriteText[] texts;
	
	public void Awake () {
		useGUILayout = false;
	}
	
}
