// The HUD switch (on "guiManager"): shows the HUD of the current vehicle.
using UnityEngine;

public class CustomHudManager : MonoBehaviour {
	/// <summary>
	/// fpsHud and parachuterHud both use personHud.
	/// </summary>
	public enum HudTypeEnum { airplaneHud, parachuterHud, fpsHud, tankHud }

	public GameObject carriersHuds;
	public AirplaneHudManager airplaneHud;
	public PersonHudManager personHud;
	public TankHudManager tankHud;

	private HudTypeEnum hudType = HudTypeEnum.airplaneHud;
	/// <summary>
	/// Setting the type shows only the matching HUD and hides the others, skipping any HUD that
	/// isn't assigned. Each time a person view is set, personHud is initialized again.
	/// </summary>
	public HudTypeEnum HudType {
		get { return hudType; }
		set {
			hudType = value;
			if (airplaneHud != null) airplaneHud.gameObject.SetActive(hudType == HudTypeEnum.airplaneHud);
			if (tankHud != null) tankHud.gameObject.SetActive(hudType == HudTypeEnum.tankHud);
			if (personHud != null) {
				personHud.gameObject.SetActive(isPersonView());
				if (isPersonView()) personHud.initHud();
			}
		}
	}

	public bool isPersonView() {
		return hudType == HudTypeEnum.fpsHud || hudType == HudTypeEnum.parachuterHud;
	}

	public bool isTankView() {
		return hudType == HudTypeEnum.tankHud;
	}

	public bool isAirplaneCockpit() {
		return hudType == HudTypeEnum.airplaneHud;
	}

	public bool isParachuterView() {
		return hudType == HudTypeEnum.parachuterHud;
	}

	/// <summary>
	/// Close-up and transparency are forwarded only in a person view; in the airplane or tank view
	/// these calls do nothing.
	/// </summary>
	public void setCloseUp(bool closeUp) {
		if (isPersonView() && personHud != null) personHud.setCloseUp(closeUp);
	}

	public void setTransparent(bool transparent) {
		if (isPersonView() && personHud != null) personHud.setTransparent(transparent);
	}
}
