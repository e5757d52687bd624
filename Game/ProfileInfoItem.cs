/*
 * Holds one pilot list row: its labels, its button, and stats kept as preformatted strings that
 * are shown later when the row is selected.
 */
using UnityEngine;

public class ProfileInfoItem : MonoBehaviour
{
	public string userid;
	public UIButton button;
	public SpriteText rankNumber;
	public SpriteText playerName;
	public SpriteText rankName;
	public int clanid;
	public int lastSeenDaysAgo;
	public string clanname;
	public string rankId;
	public string kills;
	public string hangars;
	public string deaths;
	public string won;
}
