/*
 * Holds one paint option for an aircraft, filled field by field from a server data row.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class PaintInfo {
		public int idPaint,paintsCount,price,requiredRank, idAvion,ownerId;
		public string paintName;
		public bool defaultPaint, bought;
		public PaintInfo(ISFSObject row) {
				idPaint = row.GetInt("idpaint");
				paintsCount = row.GetInt("subpaint");
				idAvion = row.GetInt("idavion");
				paintName = row.GetUtfString("paintname");
				price = row.GetInt("price");
				requiredRank = row.GetInt("minrankid");	
				ownerId = row.GetInt("ownerid");
	  			defaultPaint = row.GetInt("defaultpaint")==1;
				// Default paints always count as bought; otherwise any usuario value other than -1
				// marks ownership.
				bought = defaultPaint || row.GetInt("usuario")!=-1;
		}
}
