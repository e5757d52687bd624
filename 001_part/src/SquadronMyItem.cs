// The game's own row of a squadron's member list, written from its callers.
using UnityEngine;

public class SquadronMyItem : MonoBehaviour {
	public UIButton button;
	public string userid;
	public SpriteText playerName;
	public SpriteText rankName;
	public SpriteText rankNumber;
	public string clanrankid;
}
