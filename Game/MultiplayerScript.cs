/*
 * Sets up a multiplayer match when the scene loads. Awake links the network component and the
 * airplane, copies the room's start variables into static SmartFoxManager fields, starts the
 * network, and picks the game type and the first tutorial panel. A missing room variable is stored
 * as -1, and the dogfight and bomb-carrier modes turn on only for values above -1. The same
 * priority order (dogfight, bomb carriers, capture carriers, zeppelin, flag, then hangars) decides
 * both the game type and which panel DisplayNextTutorial opens. RestartAirplane returns the player
 * to the airplane HUD and refills its weapons.
 */
using UnityEngine;

public class MultiplayerScript : MonoBehaviour {
    NetworkAirplane network;
    public ZeppelinMultiplayerMove zeppelin; 
    MissionManager mmanager;
    public CustomHudManager hudManager;
    public MovingAirplane movingAirplane;
    public FriendsDescription friendsDescription;
    public HangarsDescription hangarsDescription;
    public CarriersDescription carriersDescription;
    public BombCarriersDescription bombCarriersDescription;
    public ZepDescription zepDescription;
    public DogfightDescription dogfightDescription;
    public FlagDescription flagDescription;
    
    /// <summary>
    /// Requires scene objects named airplane, MissionManager and cameraHolder. The zeppelin is
    /// started and the carriers are handed to the network object before BeginNetwork runs.
    /// </summary>
    public void Awake() {
        SmartFoxManager.displayKeyboard = false;
        SmartFoxManager.hangarsEnabled = true;

        network = (NetworkAirplane) GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));        
        mmanager = GameObject.Find("MissionManager").GetComponent<MissionManager>();
        movingAirplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
        hudManager = GameObject.Find("cameraHolder").GetComponent<SetScreen>().hudManager;
        network.multiplayerScript = this;       
        network.zeppelin = zeppelin;
        
        
        if (SmartFoxManager.room.ContainsVariable("dogfightBegins") && SmartFoxManager.room.GetVariable("dogfightBegins").GetIntValue() > -1)
        {
            SmartFoxManager.allVsAll = true;
        }else{
            SmartFoxManager.allVsAll = false;
        }

        if (SmartFoxManager.room.ContainsVariable("bombCarriersBegins") && SmartFoxManager.room.GetVariable("bombCarriersBegins").GetIntValue() > -1)
        {
            SmartFoxManager.bombCarriers = true;
        }
        else {
            SmartFoxManager.bombCarriers = false;
        }

        
        if (SmartFoxManager.room.ContainsVariable("carrierBegins"))
        {
            SmartFoxManager.carrierBegins = SmartFoxManager.room.GetVariable("carrierBegins").GetIntValue();
        } else {
            SmartFoxManager.carrierBegins = -1;
        }
        
        if (SmartFoxManager.room.ContainsVariable("zepBegins")) {
            SmartFoxManager.zepBegins = SmartFoxManager.room.GetVariable("zepBegins").GetIntValue();
        } else {
            SmartFoxManager.zepBegins = -1;
        }

        if (SmartFoxManager.room.ContainsVariable("flagBegins")) {
            SmartFoxManager.flagBegins = SmartFoxManager.room.GetVariable("flagBegins").GetIntValue();
        }
        else {
            SmartFoxManager.flagBegins = -1;
        }

        // -1 is the not-present marker set above, so any other value, including 0, starts the
        // zeppelin.
        if (SmartFoxManager.zepBegins != -1) 
        {
            network.BeginZeppelin();        
         }  
    	movingAirplane.bombWeights = true;
    	movingAirplane.numberOfBombs = movingAirplane.initNumberOfBombs;
		
		//carriers load - allVsAll contains carrier bombing
		if (SmartFoxManager.allVsAll || SmartFoxManager.bombCarriers || SmartFoxManager.carrierBegins != -1) {
			network.carriers = movingAirplane.carriers;
		}
		
		network.BeginNetwork();

        // The friends panel opens first when its PlayerPrefs key is absent; otherwise the mode
        // tutorial is chosen right away.
        if (!PlayerPrefs.HasKey("FriendsDescription"))
        {
            friendsDescription.gameObject.SetActive(true);
        }
        else {
            DisplayNextTutorial();
        }

        if (SmartFoxManager.allVsAll)
        {
            SmartFoxManager.gameType = GameTypeEnum.AllvsAll;
        }
        else if (SmartFoxManager.bombCarriers)
        {
            SmartFoxManager.gameType = GameTypeEnum.BombCarriers;
        }
        else if (SmartFoxManager.carrierBegins != -1)
        {
            SmartFoxManager.gameType = GameTypeEnum.CaptureCarriers;
        }
        else if (SmartFoxManager.zepBegins != -1) {
            // In zeppelin games, the player's "type" variable decides the side: "b" gets
            // BringDownZep, and any other value gets ProtectZep.
            if (SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue() == "b") {
                SmartFoxManager.gameType = GameTypeEnum.BringDownZep;
            }
            else {
                SmartFoxManager.gameType = GameTypeEnum.ProtectZep;
            }           
        }
        else if (SmartFoxManager.flagBegins != -1)
        {
            SmartFoxManager.gameType = GameTypeEnum.CaptureFlag;
        }
        else
        {
            SmartFoxManager.gameType = GameTypeEnum.BombHangar;
        }
	}

    /// <summary>
    /// Opens at most one panel, the one for the current mode, and only when that panel's
    /// PlayerPrefs key is absent. Hangars is the fallback when no mode flag is set.
    /// </summary>
    public void DisplayNextTutorial() {
        if (SmartFoxManager.allVsAll)
        {
            if (!PlayerPrefs.HasKey("DogfightDescription"))
            {
                dogfightDescription.gameObject.SetActive(true);
            }
        }
        else if (SmartFoxManager.bombCarriers)
        {
            if (!PlayerPrefs.HasKey("BombCarriersDescription"))
            {
                bombCarriersDescription.gameObject.SetActive(true);
            }
        }
        else if (SmartFoxManager.carrierBegins != -1)
        {
            if (!PlayerPrefs.HasKey("CarriersDescription"))
            {
                carriersDescription.gameObject.SetActive(true);
            }
        }
        else if (SmartFoxManager.zepBegins != -1)
        {
            if (!PlayerPrefs.HasKey("ZepDescription"))
            {
                zepDescription.gameObject.SetActive(true);
            }
        }
        else if (SmartFoxManager.flagBegins != -1)
        {
            if (!PlayerPrefs.HasKey("FlagDescription"))
            {
                flagDescription.gameObject.SetActive(true);
            }
        }
        else if (!PlayerPrefs.HasKey("HangarsDescription"))
        {
            hangarsDescription.gameObject.SetActive(true);
        }
    }

    public void RestartAirplane()
    {
        // The HUD references are reassigned before ChangeMovingCharacter switches to the airplane
        // HUD. Bombs and gun ammo are then refilled to their initial counts, and the network is
        // told last.
        movingAirplane.fireText = hudManager.airplaneHud.fireText;
        movingAirplane.leftJoystick = hudManager.airplaneHud.leftJoystick;
        movingAirplane.speedText = hudManager.airplaneHud.speedometer;

        movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.airplaneHud);
        movingAirplane.bombWeights = true;
        movingAirplane.numberOfBombs = movingAirplane.initNumberOfBombs;
        movingAirplane.numberOfFires = movingAirplane.initNumberOfFires;

        network.RestartAirplane();
    }
}
