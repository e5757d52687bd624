// The breakable road or bridge: gone once its room variable (named after it) says it is broken.
using UnityEngine;

public class BreakableRoad : MonoBehaviour {

	public void Recalculate() {
		// No room or no variable means the road is intact; any nonzero value means it is broken.
		bool broken = SmartFoxManager.room != null && SmartFoxManager.room.ContainsVariable(gameObject.name)
			&& SmartFoxManager.room.GetVariable(gameObject.name).GetIntValue() != 0;
		gameObject.SetActive(!broken);
	}
}
