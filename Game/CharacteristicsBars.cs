// The characteristic bars in the hangar: filled up to the level; its button asks the hangar to upgrade.
using UnityEngine;

public class CharacteristicsBars : MonoBehaviour {
	public AirplaneSelectionMenu menu;
	// the key the buy*characteristic.php calls use (speed, arm, man, bomb, fuel, damage, distance, reload, parachute, weapon)
	public string characteristic;
	// bars[i] is filled from level i+1 on
	public GameObject[] bars;
	private int current, max;

	public void setBars(int current, int max)
	{
		// Kept so the upgrade popup receives the level shown now and its ceiling.
		this.current = current;
		this.max = max;
		for (int i = 0; i < bars.Length; i++)
			bars[i].SetActive(i < current);
	}

	public void UpgradePressed()
	{
		// The hangar menu asks for confirmation before any purchase.
		menu.confirmPurchasePopup(characteristic, current, max);
	}
}
