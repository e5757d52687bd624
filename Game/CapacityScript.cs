// The load or ping bars of a server row: the level shows that many bars.
using UnityEngine;

public class CapacityScript : MonoBehaviour {
	public enum CapacityEnum { Empty, Little, Half, Full }
	// bars[i] shows from level i+1 on
	public GameObject[] bars;
	private CapacityEnum capacity;

	public CapacityEnum Capacity {
		get { return capacity; }
		set {
			capacity = value;
			// Empty shows no bars and Full shows three; any further bars stay hidden.
			for (int i = 0; i < bars.Length; i++)
				bars[i].SetActive(i < (int)value);
		}
	}
}
