// The row of a squadron's member list.
using UnityEngine;

/// <summary>
/// Data holder only; userid and clanrankid are kept as strings and never parsed here.
/// </summary>
public class SquadronMyItem : MonoBehaviour {
	public UIButton button;
	public string userid;
	public SpriteText playerName;
	public SpriteText rankName;
	public SpriteText rankNumber;
	public string clanrankid;
}
