// The pilot ranks (ids 1..31): names, badges and the badges' vertical offsets.
using UnityEngine;

public class Ranks {
	/// <summary>
	/// 32 names at indexes 0 to 31, read directly by rank id, e.g. id 1 gives "Cadet".
	/// </summary>
	static readonly string[] names = {
		"Recruit", "Cadet", "Private", "Private First Class", "Lance Corporal", "Corporal", "Sergeant", "Staff Sergeant",
		"Flight Sergeant", "Master Sergeant", "Sergeant Major", "Warrant Officer", "Chief Warrant Officer", "Pilot Officer",
		"Second Lieutenant", "Lieutenant", "First Lieutenant", "Flight Lieutenant", "Captain", "Squadron Leader", "Major",
		"Wing Commander", "Lieutenant Colonel", "Group Captain", "Colonel", "Air Commodore", "Brigadier General",
		"Air Vice Marshal", "Major General", "Air Marshal", "Air Chief Marshal", "Marshal of the Air Force" };

	public static string getRankName(int rankId)
	{
		// Ids out of range are clamped, e.g. 40 gives the last name and -3 the first.
		return names[Mathf.Clamp(rankId, 0, names.Length-1)];
	}

	public static Texture getRankTexture(int rankId)
	{
		// Loads "ranks/rank" plus the id, e.g. "ranks/rank7", through GameManager's cache; the id
		// isn't clamped here.
		return (Texture)GameManager.Instance().LoadFromCache("ranks/rank"+rankId, typeof(Texture2D));
	}

	public static float getVerticalPos(int rankId)
	{
		return 0f;
	}
}
