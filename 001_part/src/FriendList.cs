// The game's own friend list panel: keeps the alert dialog it shares with AlertScript, written from its callers.
using UnityEngine;

public class FriendList : MonoBehaviour {
	public static AlertScript alertScript = null;
}
