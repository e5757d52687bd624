// The row of the squadron list.
using UnityEngine;

/// <summary>
/// Data holder only, with no logic; whatever builds the row must fill every field.
/// </summary>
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
