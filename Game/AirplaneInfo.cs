// The hangar entry for an airplane (sibling of TankInfo and PilotInfo): stats, price, ownership and paints.
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class AirplaneInfo
{
	private AirplaneSelectionMenu menu;
	/// <summary>
	/// Holds the row at index in SmartFoxManager.airplaneCharacteristics; it is only filled online
	/// and stays null in single player.
	/// </summary>
	public ISFSObject characteristics;

	public int indexArray;
	public int idaviones;
	public int index;
	public string name;
	public string type;
	public int price;
	public int minRank;

	/// <summary>
	/// Each stat has a current level and a cap. In single player every cap is 5; online,
	/// UpdateCharacteristics replaces both the levels and the caps with server values.
	/// </summary>
	public int speed, maxSpeed;
	public int agilidad, maxAgilidad;
	public int armament, maxArmament;
	public int bomb, maxBomb;
	public int fuel, maxFuel;

	public bool bought, pendingPurchase, pendingUpgrade;
	public List<PaintInfo> paints = new List<PaintInfo>();

	// the five values are the single player's bars (of 5): speed, armament, maneuver, bombs, fuel
	public AirplaneInfo(AirplaneSelectionMenu menu, int indexArray, int idaviones, string name, string type, int speed, int armament, int agilidad, int bomb, int fuel)
	{
		this.menu = menu;
		this.indexArray = indexArray;
		this.idaviones = idaviones;
		this.name = name;
		this.type = type;
		this.speed = speed;
		this.armament = armament;
		this.agilidad = agilidad;
		this.bomb = bomb;
		this.fuel = fuel;
		maxSpeed = maxArmament = maxAgilidad = maxBomb = maxFuel = 5;
		if (!menu.singlePlayer) {
			// index is this plane's position in the server tables. UpdateCharacteristics reads
			// characteristics, price, minimum rank and ownership at it.
			index = SmartFoxManager.findAirplaneIndex(idaviones);
			// Keeps every paint row whose idavion matches this plane's idaviones.
			for (int i = 0; i < SmartFoxManager.airplanePaints.Size(); i++) {
				ISFSObject row = SmartFoxManager.airplanePaints.GetSFSObject(i);
				if (row.GetInt("idavion") == idaviones)
					paints.Add(new PaintInfo(row));
			}
			UpdateCharacteristics();
		}
		// With no matching paint, which is always the case in single player, a free default paint
		// named after the plane is built, so paints is never empty after construction.
		if (paints.Count == 0) {
			ISFSObject row = new SFSObject();
			row.PutInt("idpaint", 0);
			row.PutInt("subpaint", 0);
			row.PutInt("idavion", idaviones);
			row.PutUtfString("paintname", name);
			row.PutInt("price", 0);
			row.PutInt("minrankid", 0);
			row.PutInt("ownerid", 0);
			row.PutInt("defaultpaint", 1);
			row.PutInt("usuario", -1);
			paints.Add(new PaintInfo(row));
		}
	}

	public void UpdateCharacteristics()
	{
		if (menu.singlePlayer)
			return;
		// A refresh from the server tables clears any pending upgrade flag.
		pendingUpgrade = false;
		characteristics = SmartFoxManager.airplaneCharacteristics.GetSFSObject(index);
		speed = characteristics.GetInt("speed");
		maxSpeed = characteristics.GetInt("maxspeed");
		agilidad = characteristics.GetInt("man");
		maxAgilidad = characteristics.GetInt("maxman");
		armament = characteristics.GetInt("arm");
		maxArmament = characteristics.GetInt("maxarm");
		bomb = characteristics.GetInt("bomb");
		maxBomb = characteristics.GetInt("maxbomb");
		fuel = characteristics.GetInt("fuel");
		maxFuel = characteristics.GetInt("maxfuel");
		price = SmartFoxManager.airplanePrices[index];
		minRank = SmartFoxManager.airplaneMinrank[index];
		// airplaneBought holds -1 for a plane the player doesn't own; any other value counts as
		// bought.
		bought = SmartFoxManager.airplaneBought[index] != -1;
		// Also refreshes the hangar's savings label with thousands separators, e.g. 12345 shows as
		// 12,345.
		menu.youhavelb.Text = SmartFoxManager.Instance.savings.ToString("#,0");
	}
}
