// The friend list panel: keeps the alert dialog it shares with AlertScript.
using UnityEngine;

public class FriendList : MonoBehaviour {
	/// <summary>
	/// Static, so every friend list shares one dialog; it is null until something assigns it.
	/// </summary>
	public static AlertScript alertScript = null;
}
