// The game's own row of the squadron list, written from its callers.
using UnityEngine;

public class SquadronItem : MonoBehaviour {
	public UIButton button;
	public SpriteText squadronName;
	public SpriteText rank;
	public string clanid;
	public string url;
	public bool isOpen;
	public int minRank;
	public string description;
}
