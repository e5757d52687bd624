/*
 * Keeps the local player's plane, parachuter, soldier or tank in sync with a SmartFox game room
 * and mirrors every other room member as a local object. Outgoing poses and events go out as
 * extension requests, with position packets throttled by one shared timer. Incoming extension
 * responses create, reparent and update per-user State records, and airplane packets are buffered
 * for the physics step. Each FixedUpdate pumps SmartFox events, applies buffered airplane moves,
 * then interpolates, coasts or expires every remote object, while room-variable updates switch
 * game modes on. BeginNetwork must run first, as it sets the multiplayer flag, takes the
 * connection and registers the listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Core;
using Sfs2X;

/// <summary>
/// Must sit on a GameObject with a Rigidbody, because the position senders read this object's
/// rigidbody.velocity and FixedUpdate zeroes it when the local player restarts.
/// </summary>
public class NetworkAirplane : MonoBehaviour {
	public TerrainManager terrainManager;
	public FlagController friendFlag;
	public FlagController enemyFlag;
	public BreakableRoad[] roads;
	Transform baseGame;
	public GameObject chatWindowGO;
	public ZeppelinMultiplayerMove zeppelin;
	private Vector3 beginPosition;
	public GameManager gameManager;	
	private Quaternion beginRotation;
	public MovingAirplane movingAirplane;
	private MissionManager privMissionManager;
	private bool gameEnded=false;
	public ShowHideAirplane airplayer;
	public GameObject bomb;
	public GameObject[] parachutes;
	public GameObject[] tanks;
	public Transform myairplane;
	private SetScreen mycamara;
	public EngineManager propeller;
	/// <summary>
	/// Gate for nearly every sender and for the FixedUpdate network loop; BeginNetwork sets it, and
	/// it is cleared on connection loss or when the component is disabled.
	/// </summary>
	private bool multiplayer=false;
	private SmartFox smartFox;
	private string showAlert;
	public CarrierMultiplayerMove[] carriers;
	/// <summary>
	/// Id of the carrier the local player is on, or -1 when not on one. While it is not -1 the
	/// position senders use GetCarrierById to convert between world and carrier-local space, so the
	/// id must match a carrierId in carriers.
	/// </summary>
	public int carrierParented=-1;
	/// <summary>
	/// Set by RestartAirplane and consumed on the next FixedUpdate, so the respawn work
	/// (relocation, zeroed velocities, "re" message) happens inside a physics step.
	/// </summary>
	private bool restarting;
	/// <summary>
	/// Time.time after which the next position packet may go out. The tank, parachuter, FPS and
	/// airplane senders all share it, so together they send at most once per movementRate seconds.
	/// </summary>
	private float nextMovement;
	/// <summary>
	/// Debug switch; when true, ProcessAirplaneMovement logs every airplane packet it applies, with
	/// the carrier and position.
	/// </summary>
	[System.NonSerialized]
	public static bool displayRec;
	private long lastPackageTime=0;
	private LevelBar level;
	public MultiplayerScript multiplayerScript;
	
	
	/// <summary>
	/// Finds the object named "MissionManager" on first access and caches its component. If the
	/// scene has no such object, GameObject.Find returns null and the lookup throws.
	/// </summary>
	public MissionManager missionManager
	{
		get
		{
			if(privMissionManager==null)
			{
				privMissionManager = (MissionManager) GameObject.Find ("MissionManager").GetComponent (typeof(MissionManager));
			}
			return privMissionManager;
		}
	}

	/// <summary>
	/// Schedules Ping to run 5 seconds after start and then every 60 seconds.
	/// </summary>
	void Start () 
	{
		baseGame=GameObject.Find("BaseGame").transform;
		InvokeRepeating("Ping",5,60);
	}
	/// <summary>
	/// Sends the current DateTime ticks as "t". When a "pong" response brings that value back,
	/// OnExtensionResponse compares it with the clock and warns if the round trip took more than 4
	/// seconds. Does nothing while not connected.
	/// </summary>
	public void Ping()
	{
		if(smartFox!=null && smartFox.IsConnected)
 	      	{
        		ISFSObject obj = new SFSObject();
		    	obj.PutLong("t", System.DateTime.Now.Ticks);
			smartFox.Send(new ExtensionRequest("ping", obj, SmartFoxManager.room,false));
		}
	}

	/// <summary>
	/// Awake runs before Start, so the BaseGame transform (the parent for remote objects that are
	/// not on a carrier) is already cached before any other script calls in.
	/// </summary>
	void Awake()
	{
		useGUILayout = false;
		baseGame=GameObject.Find("BaseGame").transform;
	}
	/// <summary>
	/// Called when the "tankEnabled" room variable changes; it only sets the global flag and shows
	/// the announcement.
	/// </summary>
	public void BeginTank()
	{
		SmartFoxManager.tanksEnabled=true;
		missionManager.centeredText.SetTextAndBegin("Tanks are on!",Color.red);
	}
	/// <summary>
	/// Called when the "walkEnabled" room variable changes; it only sets the global flag and shows
	/// the announcement.
	/// </summary>
	public void BeginWalk()
	{
		SmartFoxManager.walkEnabled=true;
		missionManager.centeredText.SetTextAndBegin("Walking soldier is on!",Color.red);
	}

	/// <summary>
	/// Shows both carriers and syncs them from room variables. The capture HUD and the capture
	/// percentages ("carrier0"/"carrier1") are used only in team carrier mode, that is when neither
	/// allVsAll nor bombCarriers is set. In bomb-carrier mode the remaining hits come from
	/// "carrierLife0"/"carrierLife1". Every hangar under both airports is then killed and
	/// hangarsEnabled is cleared. Needs at least two entries in movingAirplane.carriers.
	/// </summary>
	public void BeginCarriers()
	{
		if(!SmartFoxManager.allVsAll)
		{
			SmartFoxManager.Log("beginning carrier");
		}
		if(!SmartFoxManager.allVsAll && !SmartFoxManager.bombCarriers)
		{
			GameObject.Find("guiManager").GetComponent<CustomHudManager>().carriersHuds.SetActiveRecursively(true);
		}
		else
		{
			GameObject.Find("guiManager").GetComponent<CustomHudManager>().carriersHuds.SetActiveRecursively(false);
		}
		// The array is shared with MovingAirplane, so GetCarrierById later searches these same
		// carriers.
		carriers=movingAirplane.carriers;
		carriers[0].gameObject.SetActiveRecursively(true);
		carriers[1].gameObject.SetActiveRecursively(true);
		carriers[0].ImmediatePositionCarrier();
		carriers[1].ImmediatePositionCarrier();
		if(!SmartFoxManager.allVsAll && !SmartFoxManager.bombCarriers)
		{
			missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("FirstCaptureCarrier"),Color.red);
			SmartFoxManager.LogError("contains:"+SmartFoxManager.room.ContainsVariable("carrier0"));
			SmartFoxManager.LogError("carrier0:"+SmartFoxManager.room.GetVariable("carrier0")+" carrier0 info:"+carriers[0].carrierId);
			SmartFoxManager.LogError("carrier1:"+SmartFoxManager.room.GetVariable("carrier1")+" carrier1 info:"+carriers[1].carrierId);
			// The presence of "carrier0" is taken to mean both percentage variables exist; each
			// carrier then reads the variable named after its own carrierId, not its array index.
			if(SmartFoxManager.room.ContainsVariable("carrier0"))
			{
				carriers[0].PercentageBar=SmartFoxManager.room.GetVariable("carrier"+carriers[0].carrierId).GetDoubleValue();
				carriers[1].PercentageBar=SmartFoxManager.room.GetVariable("carrier"+carriers[1].carrierId).GetDoubleValue();
			}
		}
		if(SmartFoxManager.bombCarriers && SmartFoxManager.room.ContainsVariable("carrierLife0"))
		{
			carriers[0].hitsLeft=(float)SmartFoxManager.room.GetVariable("carrierLife"+carriers[0].carrierId).GetDoubleValue();
			carriers[1].hitsLeft=(float)SmartFoxManager.room.GetVariable("carrierLife"+carriers[1].carrierId).GetDoubleValue();
		}
			
		//turnoff hangars 
		if(GameObject.Find("airport")!=null)
		{
			// The true argument also collects inactive hangars, so every hangar under the airport
			// is marked killed, whether or not it is currently shown.
			HangarCollider[] colliders=GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
			foreach(HangarCollider collider in colliders)
			{
				collider.Killed();
			}
		}
		if(GameObject.Find("airportenemy")!=null)
		{
			HangarCollider[] colliders=GameObject.Find("airportenemy").GetComponentsInChildren<HangarCollider>(true);
			foreach(HangarCollider collider in colliders)
			{
				collider.Killed();
			}
		}
		SmartFoxManager.hangarsEnabled=false;
	}
	/// <summary>
	/// Switches the round to all-versus-all. allVsAll is set before BeginCarriers, so the carrier
	/// HUD is hidden and capture percentages are skipped, and IsFriend now treats everyone as an
	/// enemy. The given spawns are appended after the existing ones: 4 existing plus 2 new gives 6,
	/// with the new ones at index 4 and 5.
	/// </summary>
	public void BeginDogfight(Transform[] spawns)
	{
		
		SmartFoxManager.Log("beginning dogfight");
		SmartFoxManager.allVsAll=true;
		BeginCarriers();
		Transform[] newSpawns = new Transform[spawns.Length + airplayer.spawns.Length];
		airplayer.spawns.CopyTo (newSpawns, 0);
		spawns.CopyTo (newSpawns, airplayer.spawns.Length);
		airplayer.spawns=newSpawns;
		missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("DogfightDesc"),Color.red);
		
	}
	/// <summary>
	/// Bomb-carrier counterpart of BeginDogfight. bombCarriers is set first so BeginCarriers hides
	/// the capture HUD and loads carrierLife values; the spawns are appended in the same way.
	/// </summary>
	public void BeginBombCarriers(Transform[] spawns)
	{
		
		SmartFoxManager.Log("beginning bomb carriers");
		SmartFoxManager.bombCarriers=true;
		BeginCarriers();
		Transform[] newSpawns = new Transform[spawns.Length + airplayer.spawns.Length];
		airplayer.spawns.CopyTo (newSpawns, 0);
		spawns.CopyTo (newSpawns, airplayer.spawns.Length);
		airplayer.spawns=newSpawns;
		missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("BombCarriersDesc"),Color.red);
		
	}
	/// <summary>
	/// Starts capture the flag. It shows both flags' parent objects, kills hangars in both airports
	/// and announces the mode. OnRoomVariablesUpdate calls it only when flagBegins first changes
	/// from -1.
	/// </summary>
	public void BeginCaptureFlag()
	{
		SmartFoxManager.Log("beginning capture flag");
		SmartFoxManager.flagGame=true;
		friendFlag.transform.parent.gameObject.SetActive(true);
		enemyFlag.transform.parent.gameObject.SetActive(true);
		//turnoff hangars 
		if(GameObject.Find("airport")!=null)
		{
			HangarCollider[] colliders=GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
			foreach(HangarCollider collider in colliders)
			{
				collider.Killed();
			}
		}
		if(GameObject.Find("airportenemy")!=null)
		{
			HangarCollider[] colliders=GameObject.Find("airportenemy").GetComponentsInChildren<HangarCollider>(true);
			foreach(HangarCollider collider in colliders)
			{
				collider.Killed();
			}
		}
		SmartFoxManager.hangarsEnabled=false;
		missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("FlagDesc"),Color.red);
		
		
	}
	/// <summary>
	/// The first activation (zeppelin not yet active) shows a team-specific message: type "b" must
	/// bring it down, every other type protects it. It also loads both fan hit counts and the hull
	/// hit count from room variables, and kills only the hangars under "airport". Whether or not
	/// the zeppelin was already active, tanks are disabled and the player's bombs are set to zero
	/// and removed.
	/// </summary>
	public void BeginZeppelin()
	{
		
		if(!zeppelin.gameObject.activeSelf)
		{
			zeppelin.transform.parent.gameObject.SetActiveRecursively(true);
			if(SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue()=="b")
			{
				missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("BringZepDown"),Color.red);
			}
			else
			{
				missionManager.centeredText.SetTextAndBegin(LanguageScript.Instance.getLanguage("ProtectZep"),Color.red);
			}
			zeppelin.rotorSmokes[0].hitsLeft=(float)SmartFoxManager.room.GetVariable("zepFan1").GetDoubleValue();
		        zeppelin.rotorSmokes[1].hitsLeft=(float)SmartFoxManager.room.GetVariable("zepFan2").GetDoubleValue();
			zeppelin.hitsLeft=(float)SmartFoxManager.room.GetVariable("zepLife").GetDoubleValue();
			//turnoff hangars 
			if(GameObject.Find("airport")!=null)
			{
				HangarCollider[] colliders=GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
				foreach(HangarCollider collider in colliders)
				{
					collider.Killed();
				}
			}
		}
		SmartFoxManager.tanksEnabled=false;
		if(movingAirplane!=null)
		{
			movingAirplane.initNumberOfBombs=0;
			movingAirplane.numberOfBombs=movingAirplane.initNumberOfBombs;
		}
		if(airplayer!=null)
		{
			airplayer.RemoveBomb();
			airplayer.bombEnabled=false;
		}
	}
	/// <summary>
	/// Returns false for everyone in all-versus-all. Otherwise type "a" is a friend when the local
	/// plane's team is 0, and "b" when it is 1. Any other type string is never a friend.
	/// </summary>
	public bool IsFriend(string type)
	{
		if(SmartFoxManager.allVsAll)
		{
			return false;
		}
		if((type=="a" && SmartFoxManager.getAirplaneTeam(airplayer.indexPlane)==0) || (type=="b" && SmartFoxManager.getAirplaneTeam(airplayer.indexPlane)==1))
		{
			return true;
		}
		return false;
	}
	
        /// <summary>
        /// One State per remote SmartFox user id. Entries are created or reset in BeginNetwork,
        /// OnJoinRoom and OnUserEnterRoom, or on a user's first movement packet, and they are
        /// removed only in OnUserLeaveRoom.
        /// </summary>
        private Dictionary<int, State> players = new Dictionary<int, State>();

	/// <summary>
	/// Rebuilds the radar data. Every enemy object is added once to movingAirplane.enemies, and
	/// friend positions are written into a fresh movingAirplane.friends array. FixedUpdate calls it
	/// each physics step, and it does nothing outside multiplayer.
	/// </summary>
	public void HandleEnemyDots()
	{
		if(multiplayer)
		{
			// The first pass counts players that have any of the four object kinds; friendcount
			// sizes the friends array filled in the third pass.
			int enemycount=0;
			int friendcount=0;
			foreach(var other in players.Values)
			{
				if(other.instanceAirplane!=null || other.instanceFPS!=null || other.instanceParachuter!=null || other.instanceTank!=null)
				{
					if(other.friend)
					{
                        			friendcount++;
					}
					else
					{
						enemycount++;
					}
				}
			}
			
			State player;
			User user;
			int i=0;
			foreach(KeyValuePair<int, State> pair in players)
			{
				int userId=pair.Key;
				player=pair.Value;
				// Only one object per enemy is considered, in the order tank, parachuter, FPS
				// soldier, airplane. The Contains check keeps the list free of duplicates across
				// calls; entries leave the list where objects are destroyed or replaced.
				if(player!=null && !player.friend)
				{
					if(player.instanceTank!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							if(!movingAirplane.enemies.Contains(player.instanceTank))
							{
								movingAirplane.enemies.Add(player.instanceTank);
							}
							i++;
						}
					}
					else if(player.instanceParachuter!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							if(!movingAirplane.enemies.Contains(player.instanceParachuter))
							{
								movingAirplane.enemies.Add(player.instanceParachuter);
							}
							i++;
						}
					}
					else if(player.instanceFPS!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							if(!movingAirplane.enemies.Contains(player.instanceFPS))
							{
								movingAirplane.enemies.Add(player.instanceFPS);
							}
							i++;
						}
					}
					else if(player.instanceAirplane)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							if(!movingAirplane.enemies.Contains(player.instanceAirplane))
							{
								movingAirplane.enemies.Add(player.instanceAirplane);
							}
							i++;
						}
					}
				}
			}
						
			// Friend positions use the last received target of the same priority. The FPS soldier
			// reads gpsParachuter because "mf" packets are stored there. A friend skipped because
			// its user is unknown or is the local user leaves its slot at Vector3.zero.
			Vector3[] friends=new Vector3[friendcount];
			i=0;
			foreach(KeyValuePair<int, State> pair in players)
			{
				int userId=pair.Key;
				player=pair.Value;
				if(player!=null && player.friend)
				{
					if(player.instanceTank!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							friends[i]=player.gpsTank.pos;
							i++;
						}
					}
					else if(player.instanceParachuter!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							friends[i]=player.gpsParachuter.pos;
							i++;
						}
					}
					else if(player.instanceFPS!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							friends[i]=player.gpsParachuter.pos;
							i++;
						}
					}
					else if(player.instanceAirplane!=null)
					{
						user = smartFox.UserManager.GetUserById(userId);
						if(user!=null && smartFox.MySelf.Id!=user.Id)
						{
							friends[i]=player.gpsAirplane.pos;
							i++;
						}
					}
				}
			}
			movingAirplane.friends=friends;
		}
	}
	
	//when mobile app is paused must disconnect from the server to avoid issues when the players
	//reconnects again
        void OnApplicationPause (bool pausing)
        { 
		if (pausing && !Achievements.isDisplayingAchievement)
		{
			SmartFoxManager.Instance.Disconnect();
		}
	}
	
	/// <summary>
	/// Entry point into networked play. multiplayer and smartFox are set before the listeners are
	/// re-registered, and unregistering first clears any earlier registration. Every other user in
	/// the room then gets a State with all object and component references nulled, so their next
	/// movement packet spawns them. Flags carried by those users are hidden while a flag game runs,
	/// hangar room variables are applied, and the local join line and multiplayer achievement
	/// follow.
	/// </summary>
	public void BeginNetwork()
	{
		carrierParented=-1;
		multiplayer=true;
		ChatWindow.Instance().EnableKeyboard(true);
		
		smartFox=SmartFoxManager.Connection;
		gameManager=(GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager));
		UnregisterSFSSceneCallbacks();
		RegisterSFSSceneCallbacks();
		
		foreach (Sfs2X.Entities.User user in SmartFoxManager.room.UserList)
		{
			if(smartFox.MySelf.Id != user.Id)
			{
				string clan=null;
				if(user.ContainsVariable("clanid") && user.GetVariable("clanid").GetIntValue()!=-1)
				{
					clan=user.GetVariable("clan").GetStringValue();
				}
				ChatWindow.Instance().AddPlayerJoinMessage(user.Name, clan, IsFriend(user.GetVariable("type").GetStringValue()),LanguageScript.Instance.getLanguage("Joined"));
                		// An existing State is reused, so lastPackageTime, resettimestamp and
                		// reset survive; only identity fields and object references are
                		// overwritten.
                		State player=players.ContainsKey(user.Id) ? players[user.Id] : null;
				if(player==null)
				{
					player=new State();
				}
				player.team=user.GetVariable("type").GetStringValue();
				player.rankid=user.GetVariable("rankid").GetIntValue();
				player.userid=user.Id;
				player.friend=IsFriend(player.team);
				player.playerName=user.Name;
				player.propeller=null;
				player.instanceAirplane=null;
				player.parachuteMovement=null;
				player.instanceParachuter=null;
				player.instanceFPS=null;
				player.tankEngine=null;
				player.instanceTank=null;
				players[user.Id]=player;
				// flagBegins of -1 means no flag game. "fuf" and "fue" hold the user id carrying
				// the friend and enemy flag, and a carried flag stays hidden until
				// AssignFlagToPlayer attaches it to that user's spawned object.
				if(SmartFoxManager.flagBegins!=-1)
				{
					if(SmartFoxManager.room.ContainsVariable("fuf") && SmartFoxManager.room.GetVariable("fuf").GetIntValue()==player.userid)
					{
						friendFlag.HideFromView();
					}
					else if(SmartFoxManager.room.ContainsVariable("fue") && SmartFoxManager.room.GetVariable("fue").GetIntValue()==player.userid)
					{
						enemyFlag.HideFromView();
					}
				}
			}
		}
		
		// Hangar state lives in room variables whose names start with "h"; names ending in "Time"
		// are skipped. The value is parsed from a string with int.Parse, so a non-numeric value
		// throws here.
		foreach(RoomVariable roomvariable in SmartFoxManager.room.GetVariables())
		{
			if(!roomvariable.Name.EndsWith("Time") && roomvariable.Name.StartsWith("h"))
			{
				SmartFoxManager.Instance.DecideHangar(SmartFoxManager.room,roomvariable.Name,int.Parse(roomvariable.GetStringValue()));
			}
		}
		string myClan=null;
		if(smartFox.MySelf.ContainsVariable("clanid") && smartFox.MySelf.GetVariable("clanid").GetIntValue()!=-1)
		{
			myClan=smartFox.MySelf.GetVariable("clan").GetStringValue();
		}
		ChatWindow.Instance().AddPlayerJoinMessage(smartFox.MySelf.Name, myClan,true,LanguageScript.Instance.getLanguage("Joined"));
		GameManager.Instance().unlockAchievement(Achievements.MULTIPLAYERENTRY,"Stepped into multiplayer",-1);
	}
	
	/// <summary>
	/// Update calls this when a plane exists but no transform is cached. It takes the current
	/// plane's transform and propeller and sets restarting, so the physical reset happens in the
	/// next FixedUpdate.
	/// </summary>
	public void RestartAirplane()
	{
		SmartFoxManager.Log("Restartairplane");
		carrierParented=-1;
		restarting=true;
		myairplane=airplayer.currentPlane.transform;
		propeller=airplayer.propeller;
	}
	
	/// <summary>
	/// Tells other clients to stop this player's smoke. Like every event sender here, it does
	/// nothing outside multiplayer or without a connection; its last argument true asks the
	/// SmartFox client to send over UDP.
	/// </summary>
	public void StopSmoke()
	{
		if(!multiplayer || !smartFox.IsConnected )
			return;
		
		smartFox.Send(new ExtensionRequest("ss",new SFSObject(),SmartFoxManager.room,true));
	}
	
	/// <summary>
	/// Sends "safep" over TCP with an empty payload; the server decides what follows.
	/// </summary>
	public void SafeParachute()
	{
		if(!multiplayer || !smartFox.IsConnected )
			return;
		
		smartFox.Send(new ExtensionRequest("safep",new SFSObject(),SmartFoxManager.room,false));
	}


	/// <summary>
	/// Sends "zdown" over TCP with no payload.
	/// </summary>
	public void ZeppelinDown()
	{
		if(!multiplayer || !smartFox.IsConnected )
			return;
		smartFox.Send(new ExtensionRequest("zdown",new SFSObject(),SmartFoxManager.room,false));
	}
	/// <summary>
	/// Sends "cdown" over TCP with no payload.
	/// </summary>
	public void CarrierDown()
	{
		if(!multiplayer || !smartFox.IsConnected )
			return;
		smartFox.Send(new ExtensionRequest("cdown",new SFSObject(),SmartFoxManager.room,false));
	}
	/// <summary>
	/// Sends "checkpoint" over TCP with no payload.
	/// </summary>
	public void Reporting()
	{
		if(!multiplayer || !smartFox.IsConnected )
			return;
		smartFox.Send(new ExtensionRequest("checkpoint",new SFSObject(),SmartFoxManager.room,false));
	}
	
	/// <summary>
	/// Only checks whether the local plane needs re-binding after a plane change or respawn;
	/// everything network-related runs in FixedUpdate.
	/// </summary>
	public void Update()
	{
		if(multiplayer && airplayer.currentPlane!=null)
		{
			if(myairplane==null)
			{
				RestartAirplane();
			}
			return;
		}
	}
	
	
	/// <summary>
	/// Physics-step driver. A pending restart first moves the body to a spawn, zeroes its
	/// velocities, stops the propeller's explosion and sends "re". Then, in multiplayer with a
	/// plane present, the order is: refresh the radar data, let SmartFox dispatch queued events
	/// (which runs the handlers below on this thread), apply the buffered airplane packets, and
	/// move every remote object.
	/// </summary>
	public void FixedUpdate()
	{
		if(restarting)
		{
			restarting=false;
			airplayer.RelocateFromSpawns(rigidbody,true);
			rigidbody.velocity=Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			propeller.StopExplode();
			// Other clients react to "re" by dropping this player's old objects, returning any
			// flag and granting respawn immunity.
			Restart();
			
		}		
		if(multiplayer && airplayer.currentPlane!=null)
		{
			HandleEnemyDots();
			smartFox.ProcessEvents();
			ProcessAirplaneMovement();
			doPhysics();
		}
	}



	/// <summary>
	/// Returns the State for a user id, or null when the id is unknown.
	/// </summary>
	public State getPlayer(int user)
	{
		return players.ContainsKey(user) ? players[user] : null;
	}

        /// <summary>
        /// Debug switch; when true, every airplane position sent is logged together with
        /// carrierParented.
        /// </summary>
        public static bool displayPosition = false;
        /// <summary>
        /// Age in milliseconds (measured from local receipt) below which a remote pose is blended
        /// in; older poses coast on their velocity.
        /// </summary>
        private int m_InterpolationBackTime = 150;
        /// <summary>
        /// Respawn immunity in seconds for players below rank 4; the "re" handler gives higher
        /// ranks 5 seconds.
        /// </summary>
        private int m_Immunity = 15;
        /// <summary>
        /// Age in milliseconds after which a remote object with no fresh packet is destroyed; the
        /// next packet from that player recreates it.
        /// </summary>
        private int m_ExpiredBackTime = 4000;
        private int m_ExtrapolationLimit = 500;
        /// <summary>
        /// Seconds between position packets. OnUserVariablesUpdate sets it to 0.2 when the local
        /// user's "speed" variable is true and to 1.0 otherwise.
        /// </summary>
        private float movementRate=1.0f;
        /// <summary>
        /// Destroys a remote object after timing out. During a flag game, a FlagController found
        /// among its children is hidden first.
        /// </summary>
        private void DestroyPlayer(State player, GameObject objToDestroy)
        {
		if(SmartFoxManager.flagBegins!=-1)
		{
			FlagController flag=objToDestroy.GetComponentInChildren<FlagController>();
			if(flag!=null)
			{
				flag.HideFromView();
			}
		}
	        Destroy(objToDestroy);
        }
        /// <summary>
        /// Like DestroyPlayer, but a carried flag is sent back to base with ResetFlag and a chat
        /// line is posted; used when a player respawns or leaves.
        /// </summary>
        private void DestroyPlayerAndResetFlag(State player, GameObject objToDestroy)
        {
		if(SmartFoxManager.flagBegins!=-1)
		{
			FlagController flag=objToDestroy.GetComponentInChildren<FlagController>();
			if(flag!=null)
			{
				flag.ResetFlag(player.userid);
				ChatWindow.Instance().AddSystemMessage("One flag is back to the base.");
			}
		}
	        Destroy(objToDestroy);
        }
	/// <summary>
	/// During a flag game, resets whichever flag "fuf" or "fue" records as carried by this user. It
	/// runs even when the user had no object in the scene.
	/// </summary>
	private void ReturnToBaseFlag(int userid)
	{
		if(SmartFoxManager.flagBegins!=-1)
		{
			if(SmartFoxManager.room.ContainsVariable("fuf") && SmartFoxManager.room.GetVariable("fuf").GetIntValue()==userid)
			{
				friendFlag.ResetFlag(userid);
			}
			else if(SmartFoxManager.room.ContainsVariable("fue") && SmartFoxManager.room.GetVariable("fue").GetIntValue()==userid)
			{
				enemyFlag.ResetFlag(userid);
			}
		}
	}
	/// <summary>
	/// Moves every remote object from its latest Data, comparing Environment.TickCount with
	/// Data.timestamp (local receipt time). With TickCount at 10,000: a pose stamped 9,900 is newer
	/// than 9,850 and is blended in; one stamped 9,000 is between 150 ms and 4 s old, so the body
	/// keeps the received velocity; one stamped 5,000 is older than 6,000, so the object is
	/// destroyed and its reference cleared.
	/// </summary>
	public void doPhysics()
        {
		int interpolationTime = Environment.TickCount - m_InterpolationBackTime;
		foreach (KeyValuePair<int, State> pair in players)
		{
			State player = pair.Value;
			if(player.instanceAirplane!=null)
			{
                		if(player.gpsAirplane.timestamp > interpolationTime)
                		{
					if(!player.reset)
					{
		                    			// The stored target is replaced by a point 3×deltaTime of
		                    			// the way from the current local position (15×deltaTime
		                    			// for rotation); with a 0.02 s step that is 6% and 30%.
		                    			// Right after a spawn or respawn, reset skips the blend
		                    			// once, so the plane snaps to its first received pose.
		                    			player.gpsAirplane.pos = Vector3.Lerp(player.instanceAirplane.transform.localPosition, player.gpsAirplane.pos, 3.0f * Time.deltaTime);
						player.gpsAirplane.rot = Quaternion.Lerp(player.instanceAirplane.transform.rotation, player.gpsAirplane.rot, 15.0f * Time.deltaTime);
					}
					else
					{
						player.reset=false;
					}
					// While the player is on a carrier the stored position is carrier-local, and
					// TransformPoint turns it into world space for MovePosition.
					if(player.carrier==null)
					{
	                    				player.instanceAirplane.rigidbody.MovePosition(player.gpsAirplane.pos);					
					}
					else
					{
	                    				player.instanceAirplane.rigidbody.MovePosition(player.carrier.TransformPoint(player.gpsAirplane.pos));					
					}
                    			player.instanceAirplane.rigidbody.MoveRotation(player.gpsAirplane.rot);
                		}
                		else if(player.gpsAirplane.timestamp < Environment.TickCount - m_ExpiredBackTime)
                		{
					// The propeller reference and the enemy-list entry are dropped together with
					// the object, so nothing keeps pointing at it; a later "m" packet builds a new
					// plane.
					player.propeller=null;
					if(player.instanceAirplane!=null)
					{
						movingAirplane.enemies.Remove(player.instanceAirplane);
					}
			    		DestroyPlayer(player, player.instanceAirplane);
					player.instanceAirplane=null;
                		}
                		else
                		{
                    			player.instanceAirplane.rigidbody.velocity = player.gpsAirplane.velocity;
                		}
			}
			// The FPS soldier and the parachuter follow the same three-way rule using the shared
			// gpsParachuter. They blend rotation at 3×deltaTime and ignore reset.
			if(player.instanceFPS!=null)
			{
                		if(player.gpsParachuter.timestamp > interpolationTime)
                		{
                    			player.gpsParachuter.pos = Vector3.Lerp(player.instanceFPS.transform.localPosition, player.gpsParachuter.pos, 3.0f * Time.deltaTime);
                    			player.gpsParachuter.rot = Quaternion.Lerp(player.instanceFPS.rigidbody.rotation, player.gpsParachuter.rot, 3.0f * Time.deltaTime);
					if(player.carrier==null)
					{
	                    				player.instanceFPS.rigidbody.MovePosition(player.gpsParachuter.pos);					
					}
					else
					{
	                    				player.instanceFPS.rigidbody.MovePosition(player.carrier.TransformPoint(player.gpsParachuter.pos));					
					}
                    			player.instanceFPS.rigidbody.MoveRotation(player.gpsParachuter.rot);
                		}
                		else if(player.gpsParachuter.timestamp < Environment.TickCount - m_ExpiredBackTime)
                		{
					player.parachuteMovement=null;
                			if(player.instanceFPS!=null)
					{
						movingAirplane.enemies.Remove(player.instanceFPS);
				    		DestroyPlayer(player, player.instanceFPS);
					}
					player.instanceFPS=null;
                		}
				else
				{
        	            		player.instanceFPS.rigidbody.velocity = player.gpsParachuter.velocity;	
				}
			}
			if(player.instanceParachuter!=null)
			{
                		if(player.gpsParachuter.timestamp > interpolationTime)
				{
                			player.gpsParachuter.pos = Vector3.Lerp(player.instanceParachuter.transform.localPosition, player.gpsParachuter.pos, 3.0f * Time.deltaTime);
                			player.gpsParachuter.rot = Quaternion.Lerp(player.instanceParachuter.rigidbody.rotation, player.gpsParachuter.rot, 3.0f * Time.deltaTime);
					if(player.carrier==null)
					{
                				player.instanceParachuter.rigidbody.MovePosition(player.gpsParachuter.pos);
					}
					else
					{
                				player.instanceParachuter.rigidbody.MovePosition(player.carrier.TransformPoint(player.gpsParachuter.pos));
					}
                			player.instanceParachuter.rigidbody.MoveRotation(player.gpsParachuter.rot);
				}
                		else if(player.gpsParachuter.timestamp < Environment.TickCount - m_ExpiredBackTime)
                		{
					player.parachuteMovement=null;
					if(player.instanceParachuter!=null)
					{
						movingAirplane.enemies.Remove(player.instanceParachuter);
				    		DestroyPlayer(player, player.instanceParachuter);
					}
					player.instanceParachuter=null;
                		}
                		else
                		{
                    			player.instanceParachuter.rigidbody.velocity = player.gpsParachuter.velocity;
                		}
			}
			// Tanks blend position at 3×deltaTime and rotation at 15×deltaTime. Only the hull is
			// moved here; the turret angle is set directly when an "mt" packet arrives.
			if(player.instanceTank!=null)
			{
                		if(player.gpsTank.timestamp > interpolationTime)
                		{
                    			player.gpsTank.pos = Vector3.Lerp(player.instanceTank.transform.localPosition, player.gpsTank.pos, 3.0f * Time.deltaTime);
                    			player.gpsTank.rot = Quaternion.Lerp(player.instanceTank.rigidbody.rotation, player.gpsTank.rot, 15.0f * Time.deltaTime);

					if(player.carrier==null)
					{
	                    				player.instanceTank.rigidbody.MovePosition(player.gpsTank.pos);					
					}
					else
					{
	                    				player.instanceTank.rigidbody.MovePosition(player.carrier.TransformPoint(player.gpsTank.pos));					
					}
                    			player.instanceTank.rigidbody.MoveRotation(player.gpsTank.rot);
                		}
                		else if(player.gpsTank.timestamp < Environment.TickCount - m_ExpiredBackTime)
                		{
					player.tankEngine=null;
					if(player.instanceTank!=null)
					{
						movingAirplane.enemies.Remove(player.instanceTank);
			    			DestroyPlayer(player, player.instanceTank);
					}
					player.instanceTank=null;
                		}
				else
				{
        	            		player.instanceTank.rigidbody.velocity = player.gpsTank.velocity;	
				}
			}
		}
        }

   /// <summary>
   /// Sends the local tank pose as "mt", with turret angles and speed, at most once per
   /// movementRate. On a carrier, x/y/z are carrier-local and wx/wy/wz are world. "t" is this
   /// machine's TickCount, which receivers use only to drop older packets. Any send exception is
   /// logged and disconnects.
   /// </summary>
   public void SendTankPosition(float torretY, float torretX, float speed)
   {
	if(!multiplayer || airplayer.currentPlane==null )
		return;
	// nextMovement is shared, so after a tank packet every sender waits for the same interval.
	if(Time.time > nextMovement )
        {
        	nextMovement = Time.time + movementRate;

		Transform myairplaneInfo = myairplane.transform;
		Vector3 tempPos;
		if(carrierParented!=-1)
		{
			tempPos=GetCarrierById(carrierParented).transform.InverseTransformPoint(myairplaneInfo.position);
		}
		else
		{
			tempPos=myairplaneInfo.position;
		}
		Vector3 pos = tempPos;
		Quaternion rot = myairplaneInfo.rotation;
		Vector3 velocity = rigidbody.velocity;

		ISFSObject obj = new SFSObject();
		obj.PutFloat("x", pos.x);
		obj.PutFloat("y", pos.y);
		obj.PutFloat("z", pos.z);
		
		if(carrierParented!=-1)
		{
			Vector3 pos2 = myairplaneInfo.position; 
			obj.PutFloat("wx", pos2.x);
			obj.PutFloat("wy", pos2.y);
			obj.PutFloat("wz", pos2.z);
		}
		
		obj.PutFloat("rx", rot.x);
		obj.PutFloat("ry", rot.y);
		obj.PutFloat("rz", rot.z);
		obj.PutFloat("rw", rot.w);
		
		obj.PutFloat("ty", torretY);
		obj.PutFloat("tx", torretX);
			
		obj.PutFloat("vx", velocity.x);
		obj.PutFloat("vy", velocity.y);
		obj.PutFloat("vz", velocity.z);
		obj.PutFloat("r", speed);
		obj.PutLong("t",Convert.ToInt64(System.Environment.TickCount));
        	try
        	{
			smartFox.Send(new ExtensionRequest("mt", obj, SmartFoxManager.room, true));			
        	}
        	catch (Exception e)
        	{
            		SmartFoxManager.Log(e.ToString());
            		SmartFoxManager.Instance.Disconnect();
        	}
	}
   }
   /// <summary>
   /// Parachuter counterpart, sent as "mp": the same layout as the tank packet without turret and
   /// speed.
   /// </summary>
   public void SendParachuterPosition()
   {
	if(!multiplayer || airplayer.currentPlane==null )
		return;
	if(Time.time > nextMovement )
        {
        	nextMovement = Time.time + movementRate;

		Vector3 tempPos=Vector3.zero;
		if(carrierParented!=-1)
		{
			tempPos=GetCarrierById(carrierParented).transform.InverseTransformPoint(myairplane.position);
		}
		else
		{
			tempPos=myairplane.position;
		}
		Vector3 pos = tempPos;
		Quaternion rot = myairplane.rotation;
		Vector3 velocity = rigidbody.velocity;

		ISFSObject obj = new SFSObject();
		obj.PutFloat("x", pos.x);
		obj.PutFloat("y", pos.y);
		obj.PutFloat("z", pos.z);
		
		if(carrierParented!=-1)
		{
			Vector3 pos2 = myairplane.position; 
			obj.PutFloat("wx", pos2.x);
			obj.PutFloat("wy", pos2.y);
			obj.PutFloat("wz", pos2.z);
		}
		obj.PutFloat("rx", rot.x);
		obj.PutFloat("ry", rot.y);
		obj.PutFloat("rz", rot.z);
		obj.PutFloat("rw", rot.w);
			
		obj.PutFloat("vx", velocity.x);
		obj.PutFloat("vy", velocity.y);
		obj.PutFloat("vz", velocity.z);
		obj.PutLong("t",Convert.ToInt64(System.Environment.TickCount));
        	try
        	{
			smartFox.Send(new ExtensionRequest("mp", obj, SmartFoxManager.room,true));
        	}
        	catch (Exception e)
        	{
            		SmartFoxManager.Log(e.ToString());
            		SmartFoxManager.Instance.Disconnect();
        	}
	}
   }

   /// <summary>
   /// FPS counterpart, sent as "mf": it adds the upper-body rotation as tx/ty/tz/tw, which
   /// receivers apply directly to the soldier's toppart.
   /// </summary>
   public void SendFPSPosition(Transform toppart)
   {
	if(!multiplayer || airplayer.currentPlane==null )
		return;
	if(Time.time > nextMovement )
        {
        	nextMovement = Time.time + movementRate;

		Vector3 tempPos=Vector3.zero;
		if(carrierParented!=-1)
		{
			tempPos=GetCarrierById(carrierParented).transform.InverseTransformPoint(myairplane.position);
		}
		else
		{
			tempPos=myairplane.position;
		}
		Vector3 pos = tempPos;
		Quaternion rot = myairplane.rotation;
		Vector3 velocity = rigidbody.velocity;

		ISFSObject obj = new SFSObject();
		obj.PutFloat("x", pos.x);
		obj.PutFloat("y", pos.y);
		obj.PutFloat("z", pos.z);
		
		if(carrierParented!=-1)
		{
			Vector3 pos2 = myairplane.position; 
			obj.PutFloat("wx", pos2.x);
			obj.PutFloat("wy", pos2.y);
			obj.PutFloat("wz", pos2.z);
		}
		
		obj.PutFloat("rx", rot.x);
		obj.PutFloat("ry", rot.y);
		obj.PutFloat("rz", rot.z);
		obj.PutFloat("rw", rot.w);
		rot=toppart.rotation;
		obj.PutFloat("tx", rot.x);
		obj.PutFloat("ty", rot.y);
		obj.PutFloat("tz", rot.z);
		obj.PutFloat("tw", rot.w);
			
		obj.PutFloat("vx", velocity.x);
		obj.PutFloat("vy", velocity.y);
		obj.PutFloat("vz", velocity.z);
		obj.PutLong("t",Convert.ToInt64(System.Environment.TickCount));
		
        	try
        	{
			smartFox.Send(new ExtensionRequest("mf", obj, SmartFoxManager.room,true));			
        	}
        	catch (Exception e)
        	{
            		SmartFoxManager.Log(e.ToString());
            		SmartFoxManager.Instance.Disconnect();
        	}
	}
   }

   /// <summary>
   /// Sends the airplane pose as "m", with no throttle of its own. Here x/y/z carry pos, and on a
   /// carrier wx/wy/wz carry localPos. "c" always carries carrierParented, so -1 tells receivers
   /// the plane is off carrier.
   /// </summary>
   public void SendAirplanePosition(Vector3 pos, Vector3 localPos,Quaternion rot,Vector3 velocity,float rotor)
   {
	if(!multiplayer )
		return;
        ISFSObject obj = new SFSObject();
        obj.PutFloat("x", pos.x);
        obj.PutFloat("y", pos.y);
        obj.PutFloat("z", pos.z);
	if(carrierParented!=-1)
	{
		obj.PutFloat("wx", localPos.x);
		obj.PutFloat("wy", localPos.y);
		obj.PutFloat("wz", localPos.z);
	}
	obj.PutFloat("rx", rot.x);
	obj.PutFloat("ry", rot.y);
	obj.PutFloat("rz", rot.z);
	obj.PutFloat("rw", rot.w);
	obj.PutFloat("vx", velocity.x);
	obj.PutFloat("vy", velocity.y);
	obj.PutFloat("vz", velocity.z);
        obj.PutFloat("r", rotor);
	obj.PutLong("t",Convert.ToInt64(System.Environment.TickCount));
	obj.PutInt("c",carrierParented);
        try
        {
		smartFox.Send(new ExtensionRequest("m", obj, SmartFoxManager.room, true));			
		if(displayPosition)
		{
			SmartFoxManager.LogError("carrierparented:"+carrierParented+" pos:"+pos);
		}
        }
        catch (Exception e)
        {
            SmartFoxManager.Log(e.ToString());
            SmartFoxManager.Instance.Disconnect();
        }
    }
    /// <summary>
    /// Throttled wrapper. It reads the plane's world position and, on a carrier, its carrier-local
    /// position, then sends through the overload above with the propeller's rotor speed.
    /// </summary>
    public void SendAirplanePosition()
    {
	if(!multiplayer || airplayer.currentPlane==null )
		return;
	if(Time.time > nextMovement )
        {
        	nextMovement = Time.time + movementRate;
		Vector3 pos,localPos;
		if(carrierParented==-1)
		{
			pos = myairplane.position;
			localPos=pos;
		}
		else
		{
			pos = myairplane.position;
			localPos=GetCarrierById(carrierParented).transform.InverseTransformPoint(myairplane.position);
		}
		SendAirplanePosition(pos, localPos, myairplane.rotation,rigidbody.velocity,propeller.rotor);
	}
    }
    /// <summary>
    /// Points every sender at a new transform for the local player's current body.
    /// </summary>
    public void UpdateTransform(Transform t)
    {
	myairplane=t;
    }
    /// <summary>
    /// Returns true only when the id parses, the player is known, its resettimestamp has not passed
    /// and the user is still in the user manager; it then also posts an immunity chat line. Null or
    /// "-1" is never immune, and exceptions are logged and give false.
    /// </summary>
    public bool IsImmune(string enemyId)
    {
	if(enemyId==null || enemyId=="-1")
	{
		return false;
	}
    	try
    	{
		int id=0;
		if(int.TryParse(enemyId,out id))
		{
			State player=players.ContainsKey(id) ? players[id] : null;
			if(player!=null && player.resettimestamp>=Time.time)
			{
				User user = smartFox.UserManager.GetUserById(id);
				if(user!=null)
				{
					ChatWindow.Instance().AddSystemMessage(user.Name+LanguageScript.Instance.getLanguage("Immune"));
					return true;
				}
			}
		}
		else
		{
			SmartFoxManager.LogError("I couldn't parse int:"+enemyId);
		}
	}
        catch (Exception e)
        {
		SmartFoxManager.LogError("exception:"+e);
		
	}
	return false;	
    }

   /// <summary>
   /// Flag messages share "f": true for the friend flag, false for the enemy flag. They go over
   /// TCP, and receivers pick friendFlag or enemyFlag from it.
   /// </summary>
   public void SendFlagPickUp(bool friendFlag)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutBool("f",friendFlag);
	smartFox.Send(new ExtensionRequest("fpu",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Drop, capture, return and position messages add the flag's world pose, which receivers pass
   /// to the flag's MoveTo.
   /// </summary>
   public void SendFlagDrop(bool friendFlag, Vector3 pos, Quaternion rot)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutBool("f",friendFlag);
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("rx", rot.x);
	obj.PutFloat("ry", rot.y);
	obj.PutFloat("rz", rot.z);
	obj.PutFloat("rw", rot.w);
	smartFox.Send(new ExtensionRequest("fd",obj,SmartFoxManager.room,false));
   }
   public void SendFlagCaptured(bool friendFlag, Vector3 pos, Quaternion rot)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutBool("f",friendFlag);
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("rx", rot.x);
	obj.PutFloat("ry", rot.y);
	obj.PutFloat("rz", rot.z);
	obj.PutFloat("rw", rot.w);
	smartFox.Send(new ExtensionRequest("fc",obj,SmartFoxManager.room,false));
   }
   public void SendFlagReturned(bool friendFlag, Vector3 pos, Quaternion rot)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutBool("f",friendFlag);
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("rx", rot.x);
	obj.PutFloat("ry", rot.y);
	obj.PutFloat("rz", rot.z);
	obj.PutFloat("rw", rot.w);
	smartFox.Send(new ExtensionRequest("fr",obj,SmartFoxManager.room,false));
   }
   public void SendFlagPosition(bool friendFlag, Vector3 pos, Quaternion rot)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutBool("f",friendFlag);
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("rx", rot.x);
	obj.PutFloat("ry", rot.y);
	obj.PutFloat("rz", rot.z);
	obj.PutFloat("rw", rot.w);
	smartFox.Send(new ExtensionRequest("fp",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Tank shot over UDP. Receivers fire from their own copy's cannon and use only dir, "dis" and
   /// "d" from the packet.
   /// </summary>
   public void FireTank(Vector3 pos, Vector3 dir, float distance, float damage)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("dx", dir.x);
	obj.PutFloat("dy", dir.y);
	obj.PutFloat("dz", dir.z);
	obj.PutFloat("dis", distance);
	obj.PutFloat("d", damage);
	smartFox.Send(new ExtensionRequest("ft",obj,SmartFoxManager.room,true));
   }
   /// <summary>
   /// Bullet direction sent over UDP. Receivers fire from the shooter's parachute or plane
   /// position, not from pos.
   /// </summary>
   public void Fire(Vector3 pos, Vector3 dir)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("dx", dir.x);
	obj.PutFloat("dy", dir.y);
	obj.PutFloat("dz", dir.z);
	smartFox.Send(new ExtensionRequest("f",obj,SmartFoxManager.room,true));
   }
   /// <summary>
   /// Bomb drop. The rotation travels in dx/dy/dz/dw, and receivers spawn a bomb with this pose and
   /// velocity.
   /// </summary>
   public void Bomb(Vector3 pos, Quaternion rot,Vector3 velocity)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	obj.PutFloat("x", pos.x);
	obj.PutFloat("y", pos.y);
	obj.PutFloat("z", pos.z);
	obj.PutFloat("dx", rot.x);
	obj.PutFloat("dy", rot.y);
	obj.PutFloat("dz", rot.z);
	obj.PutFloat("dw", rot.w);
	obj.PutFloat("vx", velocity.x);
	obj.PutFloat("vy", velocity.y);
	obj.PutFloat("vz", velocity.z);
	smartFox.Send(new ExtensionRequest("b",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Reports damage to a carrier: "p" is the carrier id and "who" the local user id.
   /// </summary>
   public void BombCarrier(int carrierId, float damage)
   {
 	if(!multiplayer || !smartFox.IsConnected)
		return;

	SmartFoxManager.Log("enviando bombardeo de carrier (0 is left, 1 is right):"+carrierId);
	ISFSObject obj = new SFSObject();
	obj.PutInt("p", carrierId);
	obj.PutInt("who", SmartFoxManager.Connection.MySelf.Id);
	obj.PutFloat("d", damage);
	smartFox.Send(new ExtensionRequest("ec",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Reports damage to object n with the attacker id, or -1 when byWho is null. A non-numeric
   /// byWho throws in int.Parse.
   /// </summary>
   public void GotBombed(string n, string byWho,float damage)
   {
 	if(!multiplayer || !smartFox.IsConnected)
		return;
	SmartFoxManager.Log("enviando bombardeo de:"+n+" by:"+byWho);
	ISFSObject obj = new SFSObject();
	obj.PutUtfString("n", n);
	obj.PutInt("who", (byWho!=null) ? int.Parse(byWho) : -1 );
	obj.PutFloat("d", damage);
	smartFox.Send(new ExtensionRequest("eo",obj,SmartFoxManager.room,false));
   }

   /// <summary>
   /// Reports a hit the local player scored on enemyId. If that enemy is still immune after
   /// respawning, an immunity line is posted and nothing is sent. Otherwise a hit line is posted:
   /// the wing variant when where starts with "wing", none for "canope", the plain one for anything
   /// else. enemyId must parse as int; "-1" skips the messages but still sends.
   /// </summary>
   public void EnemyFired(string enemyId,float power,string where)
   {
	if(!multiplayer || enemyId==null || !smartFox.IsConnected)
		return;
	int id=int.Parse(enemyId);

	if(enemyId!="-1")
	{
		State player=players.ContainsKey(id) ? players[id] : null;
		if(player!=null && player.resettimestamp>=Time.time)
		{
			User user = smartFox.UserManager.GetUserById(id);
			if(user!=null)
			{
				ChatWindow.Instance().AddSystemMessage(user.Name+LanguageScript.Instance.getLanguage("Immune"));
				return;//to filter inmmune people
			}
		}
		else if(where!=null)
		{
			User user = smartFox.UserManager.GetUserById(id);
			if(user!=null)
			{
				if(where.StartsWith("wing"))
				{
					ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouHit")+" "+user.Name+LanguageScript.Instance.getLanguage("YouHitWing"));
				}
				else if(where!="canope")
				{
					ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouHit")+" "+user.Name);
				}
			}
		}
	}

	// "where" is left out when null or empty, so receivers get no location.
	ISFSObject obj = new SFSObject();
	obj.PutInt("n", id);
	obj.PutFloat("power", power);
	if(where!=null && where!=string.Empty)
	{
		obj.PutUtfString("where",where);
	}
	smartFox.Send(new ExtensionRequest("ef",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Reports the local parachuter's death with the killer id as n, or -1 when unknown. In
   /// all-versus-all the killer's "kills" value is appended to the chat line.
   /// </summary>
   public void ParachuteExplode(string id)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	if(id!=null)
	{
		obj.PutInt("n", int.Parse(id));
		SmartFoxManager.Log("id is:"+id);
		User user = smartFox.UserManager.GetUserById(int.Parse(id));
		if(user!=null && !SmartFoxManager.allVsAll)
		{
			ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("BroughtDownBy")+user.Name);
		}
		else if(user!=null)
		{
			ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("BroughtDownBy")+user.Name+" ("+user.GetVariable("kills").Value+" kills)");
		}
	}
	else
	{
		obj.PutInt("n", -1);
	}
	
	smartFox.Send(new ExtensionRequest("pe",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Reports the local tank's death with the killer id as n, or -1 when unknown; the chat line has
   /// no kills suffix.
   /// </summary>
   public void TankExplode(string id)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	if(id!=null)
	{
		obj.PutInt("n", int.Parse(id));
		SmartFoxManager.Log("id is:"+id);
		User user = smartFox.UserManager.GetUserById(int.Parse(id));
		if(user!=null)
			ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("DestroyedBy")+user.Name);
	}
	else
	{
		obj.PutInt("n", -1);
	}
	
	smartFox.Send(new ExtensionRequest("te",obj,SmartFoxManager.room,false));
   }
   /// <summary>
   /// Reports the local plane's death; an id of "-1" is handled like null and sent as n = -1.
   /// </summary>
   public void Explode(string id)
   {
	if(!multiplayer || !smartFox.IsConnected)
		return;

	ISFSObject obj = new SFSObject();
	if(id!=null && id!="-1")
	{
		obj.PutInt("n", int.Parse(id));
		SmartFoxManager.Log("id is:"+id);
		User user = smartFox.UserManager.GetUserById(int.Parse(id));
		if(user!=null && !SmartFoxManager.allVsAll)
		{
			ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("BroughtDownBy")+user.Name);
		}
		else if(user!=null)
		{
			ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("BroughtDownBy")+user.Name+" ("+user.GetVariable("kills").Value+" kills)");
		}
	}
	else
	{
		obj.PutInt("n", -1);
	}
	
	smartFox.Send(new ExtensionRequest("e",obj,SmartFoxManager.room,false));
   }

   /// <summary>
   /// Tells others to start smoke on this player's object.
   /// </summary>
   public void BeginSmoke()
   {
	if(!multiplayer || !smartFox.IsConnected )
		return;
	
	smartFox.Send(new ExtensionRequest("bs",new SFSObject(),SmartFoxManager.room,false));
   }

   /// <summary>
   /// Tells others this player crashed; receivers play the crash explosion.
   /// </summary>
   public void Crash()
   {
	if(!multiplayer || !smartFox.IsConnected )
		return;
	
	SmartFoxManager.Log("sending crash");
	smartFox.Send(new ExtensionRequest("c",new SFSObject(),SmartFoxManager.room,false));
   }
   /// <summary>
   /// Announces a respawn; FixedUpdate calls this after relocating the local plane.
   /// </summary>
   public void Restart()
   {
	if(!multiplayer || !smartFox.IsConnected )
		return;
	
	smartFox.Send(new ExtensionRequest("re",new SFSObject(),SmartFoxManager.room,false));
   }

	#region SmartFox

	/// <summary>
	/// Asks SmartFoxManager to connect and re-registers the listeners only when it returns no error
	/// message.
	/// </summary>
	private string connectMe()
	{
		string error=SmartFoxManager.Instance.connectMe();
		
		if(error==null)
		{
			UnregisterSFSSceneCallbacks();
			RegisterSFSSceneCallbacks();
		}
		
		return error;
		
	}

	// Handle connection
	public void OnConnection (BaseEvent evt)
	{
		// Check if the connection succeedeed
		bool success = (bool)evt.Params["success"];
		// On success the connection object is re-read so later sends use it; failure only sets
		// showAlert and logs.
		string error = (string)evt.Params["errorMessage"];

		if (success)
		{
			SmartFoxManager.Log("nConnected");
			smartFox=SmartFoxManager.Connection;
		}
		else
		{
			showAlert = "Error registering, please try later";
			SmartFoxManager.Log(error);
		}
	}


	// Handle disconnection
	private void OnConnectionLost(BaseEvent evt)
	{
		// Stops the network loop, tells MissionManager and detaches every listener.
		// OnExtensionResponse also calls it with a null event, which is fine because evt is not
		// read.
		SmartFoxManager.Log("nConnection lost / no connection to server");
		showAlert = LanguageScript.Instance.getLanguage("ErrorConnecting");
		multiplayer=false;
		missionManager.OnConnectionLost();
		UnregisterSFSSceneCallbacks();
		
	}
	/// <summary>
	/// Disabling the component stops the FixedUpdate network loop and detaches listeners, so no
	/// handler runs on an inactive object.
	/// </summary>
	private void OnDisable()
	{
		multiplayer=false;
		UnregisterSFSSceneCallbacks();
	}
    	// Handle admin message
    	public void OnAdminMessage(BaseEvent evt)
    	{
        		// Admin text is logged and shown as an on-screen notification.
        		string message = (string)evt.Params["message"];
        		SmartFoxManager.Log("Admin said: " + message);
        		movingAirplane.DisplayNotification(message);
    	}

    	public void OnModeratorMessage(BaseEvent evt)
    	{
        		string message = (string)evt.Params["message"];
        		SmartFoxManager.Log("Moderator said: " + message);
			// Moderator messages starting with ":" are promotions and go to chat without the
			// colon; others are shown as notifications.
			if(message.StartsWith(":"))
			{
				ChatWindow.Instance().AddPromotionMessage(message.Substring(1));
			}
			else
			{
        			movingAirplane.DisplayNotification(message);
			}
    	}

    	// Handle debug messages
    	public void OnDebugMessage(BaseEvent evt)
    	{
        		string message = (string)evt.Params["message"];
        		SmartFoxManager.Log("n[SFS DEBUG] " + message);
    	}

	/// <summary>
	/// Maps a plane id to its prefab through GameManager.
	/// </summary>
	GameObject LoadPlane(int idavion)
 	{
		return GameManager.Instance().fromAvionIdToGameObject(idavion);
	}
	/// <summary>
	/// Spawns a standalone tank from tanks[0] marked isTankFromParachuter, with mass 1000 when it
	/// has a Rigidbody. Every collider is put on the "enemy" layer and tagged "enemy".
	/// </summary>
	public GameObject InstantiateStaticTank(Vector3 pos, Quaternion rot)
	{
        			GameObject instance= (GameObject)ObjectInstantiator.Instantiate(tanks[0], pos, rot);
        			Rigidbody rigidBody=instance.GetComponent<Rigidbody>();
        			TankEngineManager tankEngine=instance.GetComponent<TankEngineManager>();
				tankEngine.isTankFromParachuter=true;
        			if(rigidBody!=null)
        			{
        				rigidBody.mass=1000;
        			}
				Collider[] colliders=instance.GetComponentsInChildren<Collider>();
				foreach(var collider in colliders)
				{
					collider.gameObject.layer=LayerMask.NameToLayer("enemy");
					collider.gameObject.tag="enemy";
				}
				return instance;
	}

	/// <summary>
	/// Linear search by carrierId, returning null when none matches. Callers use the result
	/// directly, so every carrier id received must exist in carriers.
	/// </summary>
	private CarrierMultiplayerMove GetCarrierById(int id)
	{
		foreach(var carrier in carriers)
		{
			if(carrier.carrierId==id)
			{
				return carrier;
			}
		}
		return null;
	}
	/// <summary>
	/// During a flag game, attaches the friend or enemy flag to a freshly spawned object when "fuf"
	/// or "fue" names this user as its carrier.
	/// </summary>
	private void AssignFlagToPlayer(State player)
	{
		if(SmartFoxManager.flagBegins!=-1)
		{
			if(SmartFoxManager.room.ContainsVariable("fuf") && SmartFoxManager.room.GetVariable("fuf").GetIntValue()==player.userid)
			{
				friendFlag.AssignToPlayer(player);
			}
			else if(SmartFoxManager.room.ContainsVariable("fue") && SmartFoxManager.room.GetVariable("fue").GetIntValue()==player.userid)
			{
				enemyFlag.AssignToPlayer(player);
			}
		}
	}
	/// <summary>
	/// Latest airplane packet per user id. The "m" handler fills it and ProcessAirplaneMovement
	/// empties it every FixedUpdate; a newer packet overwrites one not yet applied, so only the
	/// newest per step is used.
	/// </summary>
	private Dictionary<int,ISFSObject> airplaneMovements = new Dictionary<int,ISFSObject>();
	//process all the events in the order they come
	//http://docs2x.smartfoxserver.com/UnityGameDev/thread-synchronization
	//"All network messages from the server are processed in the order they arrive"
	private void ProcessAirplaneMovement()
	{
		// Users missing from the UserManager are skipped. A user without a State gets one built
		// from user variables; a State without a plane (after respawn or expiry) gets a new one.
		// New planes are scaled ×2, parented to the carrier or BaseGame, moved onto the enemy
		// layer with all colliders, marked reset and given any carried flag. Existing planes are
		// reparented when the carrier changes, and every plane gets fresh Data stamped with local
		// receipt time.
		if(airplaneMovements.Count>0)
		{
			foreach(var pair in airplaneMovements)
			{
				var obj=pair.Value;
				Vector3 pos = new Vector3(obj.GetFloat("x"), obj.GetFloat("y"), obj.GetFloat("z"));
				Quaternion rot = new Quaternion(obj.GetFloat("rx"), obj.GetFloat("ry"), obj.GetFloat("rz"), obj.GetFloat("rw"));
				Vector3 velocity = new Vector3(obj.GetFloat("vx"), obj.GetFloat("vy"), obj.GetFloat("vz"));
				float rotor=obj.GetFloat("r");
				int userid = obj.GetInt("id");
				State player = players.ContainsKey(userid) ? players[userid] : null;	
				int carrierId= -1;
				// "c" is optional; without it the plane counts as off carrier.
				if(obj.ContainsKey("c"))
				{
					carrierId = obj.GetInt("c");
				}
				if(player==null)
				{
					Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
					if(user==null)
					{
						continue;
					}
					player=new State();
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid=user.GetVariable("rankid").GetIntValue();
					player.userid = user.Id;
					player.planeType = int.Parse( user.GetVariable("plane").GetStringValue() );
			
               		 		player.instanceAirplane = (GameObject)ObjectInstantiator.Instantiate(LoadPlane(player.planeType), pos, rot);
        				player.instanceAirplane.transform.localScale=Vector3.one*2;
        				player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
					player.clanid=user.GetVariable("clanid").GetIntValue();
					player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
          				// SetEnemy receives the enemy flag, clan, name, id string and texture
          				// index. "planetexture" must parse as int.
          				player.propeller.SetEnemy(!IsFriend(player.team),player.clan,user.Name, user.Id+"",int.Parse(user.GetVariable("planetexture").GetStringValue()));
					player.friend=IsFriend(player.team);
					player.reset=true;
					if(carrierId!=-1)
					{
						player.carrier=GetCarrierById(carrierId).transform;
						player.instanceAirplane.transform.parent=player.carrier;
					}
					else
					{
						player.instanceAirplane.transform.parent=baseGame;
					}
               		 		Collider[] colliders=player.instanceAirplane.GetComponentsInChildren<Collider>();
					foreach(var collider in colliders)
					{
						collider.gameObject.layer=LayerMask.NameToLayer("enemy");
						collider.gameObject.tag="enemy";
					}
               		 		player.instanceAirplane.layer=LayerMask.NameToLayer("enemy");
					player.instanceAirplane.tag="enemy";
					player.propeller.FadeEngine();
					// For a new State the Data is filled field by field; later packets replace it
					// whole in the branch below.
					player.gpsAirplane.timestamp=Environment.TickCount;
            				player.gpsAirplane.pos = pos;
					player.gpsAirplane.velocity=velocity;
            				player.gpsAirplane.rot = rot;
					players[userid]=player;
					AssignFlagToPlayer(player);
				}
				else
				{
					if(player.instanceAirplane==null)
					{
						Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
						if(user==null)
						{
							continue;
						}
						player.team = user.GetVariable("type").GetStringValue();
						player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );
               		 				player.instanceAirplane = (GameObject)ObjectInstantiator.Instantiate(LoadPlane(player.planeType), pos, rot);
        						player.instanceAirplane.transform.localScale=Vector3.one*2;
        						player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
						player.clanid=user.GetVariable("clanid").GetIntValue();
						player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
          					player.propeller.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"", int.Parse(user.GetVariable("planetexture").GetStringValue()));
						player.friend=IsFriend(player.team);
						player.reset=true;
               		 				
						Collider[] colliders=player.instanceAirplane.GetComponentsInChildren<Collider>();
						foreach(var collider in colliders)
						{
							collider.gameObject.layer=LayerMask.NameToLayer("enemy");
							collider.gameObject.tag="enemy";
						}
               		 				player.instanceAirplane.layer=LayerMask.NameToLayer("enemy");
						player.instanceAirplane.tag="enemy";
						player.propeller.FadeEngine();
						AssignFlagToPlayer(player);
					}
					if(carrierId!=-1)
					{
						player.carrier=GetCarrierById(carrierId).transform;
						if(player.instanceAirplane.transform.parent!=player.carrier)
						{
							player.instanceAirplane.transform.parent=player.carrier;
						}
					}
					else
					{
						player.carrier=null;
						if(player.instanceAirplane.transform.parent!=baseGame)
						{
							player.instanceAirplane.transform.parent=baseGame;
						}
					}
					Data gpsData;
					gpsData.timestamp = Environment.TickCount;
					gpsData.pos = pos;
					gpsData.velocity=velocity;
					gpsData.rot = rot;
					gpsData.torret = Vector3.zero;
					player.gpsAirplane = gpsData;
				}
				if(displayRec)
				{
					SmartFoxManager.LogError("2received "+player.playerName+" carrier:"+player.carrier+" pos:"+pos);
				}
				player.propeller.SetRotorSpeed(rotor);			
			}
			// Cleared after the loop, so each buffered packet is applied exactly once.
			airplaneMovements.Clear();
		}
	}
    	// Handle extension responses
    	private void OnExtensionResponse(BaseEvent evt)
    	{
        	// Dispatches every extension command by cmd. Any exception inside a handler
        	// disconnects and runs the connection-lost path, so one malformed packet ends the
        	// session. An early return (unknown user, ignored flag update) skips only the rest of
        	// that message.
        	try
        	{
			string cmd = (string)evt.Params["cmd"];
			ISFSObject data = (SFSObject)evt.Params["params"];
			// Airplane packets are only buffered here; ProcessAirplaneMovement applies them in
			// FixedUpdate. For known players a packet whose sender stamp is not newer than
			// lastPackageTime is dropped; unknown users are buffered unconditionally so their
			// first packet can create them.
			if (cmd == "m")
                	{
				int userid = data.GetInt("id");
				State player = players.ContainsKey(userid) ? players[userid] : null;
				if(player!=null)
				{
					long timestamp=data.GetLong("t");
					if(timestamp>player.lastPackageTime)
					{
						player.lastPackageTime=timestamp;
						airplaneMovements[userid]=data;
					}
				}
				else
				{
					airplaneMovements[userid]=data;
				}
			}
			else if(cmd=="mf")
			{
				long timestamp=data.GetLong("t");
				// lastPackageTime is shared by all packet kinds of one player, so an "mp" or "mt"
				// older than the newest "m" is dropped as well.
				if(!players.ContainsKey(data.GetInt("id")) || timestamp>players[data.GetInt("id")].lastPackageTime)//parachuters have a slower rate of updates so we must check here the timestamp
				{
					if(players.ContainsKey(data.GetInt("id"))) players[data.GetInt("id")].lastPackageTime=timestamp;
					Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
					Quaternion rot = new Quaternion(data.GetFloat("rx"), data.GetFloat("ry"), data.GetFloat("rz"), data.GetFloat("rw"));
					Quaternion toppartRot = new Quaternion(data.GetFloat("tx"), data.GetFloat("ty"), data.GetFloat("tz"), data.GetFloat("tw"));
					Vector3 velocity = new Vector3(data.GetFloat("vx"), data.GetFloat("vy"), data.GetFloat("vz"));
					int userid = data.GetInt("id");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					int carrierId=-1;
					if(data.ContainsKey("c"))
					{
						carrierId = data.GetInt("c");
					}
					if(player==null)
					{
						Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
						if(user==null)
						{
							return;
						}
						player=new State();
						player.playerName=user.Name;
						player.team = user.GetVariable("type").GetStringValue();
						player.rankid=user.GetVariable("rankid").GetIntValue();
						player.userid = user.Id;
						player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );

               		 				// The on-foot soldier reuses the parachute prefab in FPS mode
               		 				// with animation enabled; its colliders go on layer 11 with
               		 				// the "enemy" tag.
               		 				player.instanceFPS = (GameObject)ObjectInstantiator.Instantiate(parachutes[0], pos, rot);
						player.parachuteMovement = player.instanceFPS.GetComponent<ParachuteMovement>();
						player.parachuteMovement.isFPS=true;
						AnimationController animation=player.instanceFPS.GetComponent<AnimationController>();
					       	animation.enabled=true;
						//we must destroy parachute, but we still need it just for animations so the mesh renderer will be removed
						Destroy(player.parachuteMovement.parachute.gameObject);
						player.clanid=user.GetVariable("clanid").GetIntValue();
						player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
						player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"", 0);
						player.friend=IsFriend(player.team);
						player.reset=true;
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							player.instanceFPS.transform.parent=player.carrier;
						}
						else
						{
							player.instanceFPS.transform.parent=baseGame;
						}
               		 				Collider[] colliders=player.instanceFPS.GetComponentsInChildren<Collider>();
						foreach(var collider in colliders)
						{
							collider.gameObject.layer=11;
							collider.gameObject.tag="enemy";
						}
               		 				player.instanceFPS.layer=11;
						player.instanceFPS.tag="enemy";
						player.gpsParachuter.timestamp=Environment.TickCount;
            					player.gpsParachuter.pos = pos;
						player.gpsParachuter.velocity=velocity;
            					player.gpsParachuter.rot = rot;
						player.parachuteMovement.ActivateNetworkPlayer();
						players[userid]=player;
						AssignFlagToPlayer(player);
					}
					else
					{
						if(player.instanceFPS==null)
						{
							Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
							if(user==null)
							{
								return;
							}
							player.team = user.GetVariable("type").GetStringValue();
							player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );
							// When switching to on foot, a leftover parachuter object is
							// destroyed, and the plane, if any, leaves the enemy list while its
							// object stays until it expires.
							if(player.instanceParachuter!=null)
							{
								movingAirplane.enemies.Remove(player.instanceParachuter);
								DestroyPlayer(player, player.instanceParachuter);
								player.instanceParachuter=null;
							}
							if(player.instanceAirplane!=null)
							{
								movingAirplane.enemies.Remove(player.instanceAirplane);
							}
               		 					player.instanceFPS = (GameObject)ObjectInstantiator.Instantiate(parachutes[0], pos, rot);
							player.parachuteMovement = player.instanceFPS.GetComponent<ParachuteMovement>();
							player.parachuteMovement.isFPS=true;
							AnimationController animation=player.instanceFPS.GetComponent<AnimationController>();
						       	animation.enabled=true;
							Destroy(player.parachuteMovement.parachute.gameObject);
							player.clanid=user.GetVariable("clanid").GetIntValue();
							player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
							player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"",0);
							player.friend=IsFriend(player.team);
               		 					Collider[] colliders=player.instanceFPS.GetComponentsInChildren<Collider>();
							foreach(var collider in colliders)
							{
								collider.gameObject.layer=11;
								collider.gameObject.tag="enemy";
							}
               		 					player.instanceFPS.layer=11;
							player.instanceFPS.tag="enemy";
							player.parachuteMovement.ActivateNetworkPlayer();
							AssignFlagToPlayer(player);
						}
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							if(player.instanceFPS.transform.parent!=player.carrier)
							{
								player.instanceFPS.transform.parent=player.carrier;
							}
						}
						else
						{
							player.carrier=null;
							if(player.instanceFPS.transform.parent!=baseGame)
							{
								player.instanceFPS.transform.parent=baseGame;
							}
						}
						// The upper-body rotation is set directly each packet, not blended, and
						// only for players that already had a State.
						player.parachuteMovement.toppart.transform.rotation= toppartRot;

						Data gpsData;
						gpsData.timestamp = Environment.TickCount;
						gpsData.pos = pos;
						gpsData.velocity=velocity;
						gpsData.rot = rot;
						gpsData.torret = Vector3.zero;
						player.gpsParachuter = gpsData;
					}
				}
			}
			else if(cmd=="mp")//parachuter position
			{
				long timestamp=data.GetLong("t");
				if(!players.ContainsKey(data.GetInt("id")) || timestamp>players[data.GetInt("id")].lastPackageTime)//parachuters have a slower rate of updates so we must check here the timestamp
				{
					if(players.ContainsKey(data.GetInt("id"))) players[data.GetInt("id")].lastPackageTime=timestamp;
					Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
					Quaternion rot = new Quaternion(data.GetFloat("rx"), data.GetFloat("ry"), data.GetFloat("rz"), data.GetFloat("rw"));
					Vector3 velocity = new Vector3(data.GetFloat("vx"), data.GetFloat("vy"), data.GetFloat("vz"));
					int userid = data.GetInt("id");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					int carrierId= -1;
					if(data.ContainsKey("c"))
					{
						carrierId = data.GetInt("c");
					}
					if(player==null)
					{
						Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
						if(user==null)
						{
							return;
						}
						player=new State();
						player.playerName=user.Name;
						player.team = user.GetVariable("type").GetStringValue();
						player.rankid=user.GetVariable("rankid").GetIntValue();
						player.userid = user.Id;
						player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );

               		 				player.instanceParachuter = (GameObject)ObjectInstantiator.Instantiate(parachutes[0], pos, rot);
						player.parachuteMovement = player.instanceParachuter.GetComponent<ParachuteMovement>();
						player.clanid=user.GetVariable("clanid").GetIntValue();
						player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
						player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"", 0);
						player.friend=IsFriend(player.team);
						player.reset=true;
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							player.instanceParachuter.transform.parent=player.carrier;
						}
						else
						{
							player.instanceParachuter.transform.parent=baseGame;
						}

               		 				Collider[] colliders=player.instanceParachuter.GetComponentsInChildren<Collider>();
						foreach(var collider in colliders)
						{
							collider.gameObject.layer=11;
							collider.gameObject.tag="enemy";
						}
               		 				player.instanceParachuter.layer=11;
						player.instanceParachuter.tag="enemy";
							player.gpsParachuter.timestamp=Environment.TickCount;
            					player.gpsParachuter.pos = pos;
						player.gpsParachuter.velocity=velocity;
            					player.gpsParachuter.rot = rot;
						player.parachuteMovement.ActivateNetworkPlayer();
						players[userid]=player;
						AssignFlagToPlayer(player);
					}
					else
					{
						if(player.instanceParachuter==null)
						{
							Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
							if(user==null)
							{
								return;
							}
							player.team = user.GetVariable("type").GetStringValue();
							player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );
							// When switching to a parachute, the plane leaves the enemy list; its
							// object stays until doPhysics expires it or the player respawns.
							if(player.instanceAirplane!=null) {
								movingAirplane.enemies.Remove(player.instanceAirplane);
							}
               		 					player.instanceParachuter = (GameObject)ObjectInstantiator.Instantiate(parachutes[0], pos, rot);
							player.parachuteMovement = player.instanceParachuter.GetComponent<ParachuteMovement>();
							player.clanid=user.GetVariable("clanid").GetIntValue();
							player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
							player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"",0);
							player.friend=IsFriend(player.team);
               		 					Collider[] colliders=player.instanceParachuter.GetComponentsInChildren<Collider>();
							foreach(var collider in colliders)
							{
								collider.gameObject.layer=11;
								collider.gameObject.tag="enemy";
							}
               		 					player.instanceParachuter.layer=11;
							player.instanceParachuter.tag="enemy";
							player.parachuteMovement.ActivateNetworkPlayer();
							AssignFlagToPlayer(player);
						}
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							if(player.instanceParachuter.transform.parent!=player.carrier)
							{
								player.instanceParachuter.transform.parent=player.carrier;
							}
						}
						else
						{
							player.carrier=null;
							if(player.instanceParachuter.transform.parent!=baseGame)
							{
								player.instanceParachuter.transform.parent=baseGame;
							}
						}
						Data gpsData;
						gpsData.timestamp = Environment.TickCount;
						gpsData.pos = pos;
						gpsData.velocity=velocity;
						gpsData.rot = rot;
						gpsData.torret = Vector3.zero;
						player.gpsParachuter = gpsData;
					}
				}
			}
			else if(cmd=="mt")//tank position
			{
				long timestamp=data.GetLong("t");
				if(!players.ContainsKey(data.GetInt("id")) || timestamp>players[data.GetInt("id")].lastPackageTime)//tanks have a slower rate of updates so we must check here the timestamp
				{
					if(players.ContainsKey(data.GetInt("id"))) players[data.GetInt("id")].lastPackageTime=timestamp;
					Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
					Quaternion rot = new Quaternion(data.GetFloat("rx"), data.GetFloat("ry"), data.GetFloat("rz"), data.GetFloat("rw"));
					// Turret angles arrive as two Euler angles with z fixed at 0 and are written
					// straight to torret on every packet.
					Vector3 torret = new Vector3(data.GetFloat("tx"), data.GetFloat("ty"), 0.0f);
					Vector3 velocity = new Vector3(data.GetFloat("vx"), data.GetFloat("vy"), data.GetFloat("vz"));
					float acceleration=data.GetFloat("r");
					int userid = data.GetInt("id");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					int carrierId= -1;
					if(data.ContainsKey("c"))
					{
						carrierId = data.GetInt("c");
					}
					if(player==null)
					{
						Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
						if(user==null)
						{
							return;
						}
						player=new State();
						player.playerName=user.Name;
						player.team = user.GetVariable("type").GetStringValue();
						player.rankid=user.GetVariable("rankid").GetIntValue();
						player.userid = user.Id;
						player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );
               		 				player.instanceTank = (GameObject)ObjectInstantiator.Instantiate(tanks[0], pos, rot);
        						Rigidbody rigidBody=player.instanceTank.GetComponent<Rigidbody>();
        						player.tankEngine=player.instanceTank.GetComponent<TankEngineManager>();
						// "r" carries the sender's speed and drives SetRotorSpeed on the remote
						// tank engine.
						player.tankEngine.SetRotorSpeed(acceleration);
        						if(rigidBody!=null)
        						{
        							rigidBody.mass=1000;
        						}
						player.clanid=user.GetVariable("clanid").GetIntValue();
						player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
						player.tankEngine.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"",0);
						player.friend=IsFriend(player.team);
						player.reset=true;
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							player.instanceTank.transform.parent=player.carrier;
						}
						else
						{
							player.instanceTank.transform.parent=baseGame;
						}
						Collider[] colliders=player.instanceTank.GetComponentsInChildren<Collider>();
						foreach(var collider in colliders)
						{
							collider.gameObject.layer=11;
							collider.gameObject.tag="enemy";
						}
               		 				player.instanceTank.layer=11;
						player.instanceTank.tag="enemy";
						player.tankEngine.torret.localEulerAngles=torret;

						player.gpsTank.timestamp=Environment.TickCount;
            					player.gpsTank.pos = pos;
						player.gpsTank.velocity=velocity;
            					player.gpsTank.rot = rot;
						player.gpsTank.torret = torret;

						player.tankEngine.FadeEngine();
						players[userid]=player;
						AssignFlagToPlayer(player);
					}
					else
					{
						if(player.instanceTank==null)
						{
							Sfs2X.Entities.User user = smartFox.UserManager.GetUserById(userid);
							if(user==null)
							{
								return;
							}
							player.team = user.GetVariable("type").GetStringValue();
							player.planeType =  int.Parse( user.GetVariable("plane").GetStringValue() );
               		 					player.instanceTank = (GameObject)ObjectInstantiator.Instantiate(tanks[0], pos, rot);
        							player.tankEngine=player.instanceTank.GetComponent<TankEngineManager>();
							player.clanid=user.GetVariable("clanid").GetIntValue();
							player.clan= (player.clanid!=-1) ? user.GetVariable("clan").GetStringValue() : null;
							player.tankEngine.SetEnemy(!IsFriend(player.team),player.clan, user.Name, user.Id+"",0);
							player.friend=IsFriend(player.team);
               		 					Collider[] colliders=player.instanceTank.GetComponentsInChildren<Collider>();
							foreach(var collider in colliders)
							{
								collider.gameObject.layer=11;
								collider.gameObject.tag="enemy";
							}
               		 					player.instanceTank.layer=11;
							player.instanceTank.tag="enemy";
							player.tankEngine.FadeEngine();
							AssignFlagToPlayer(player);
						}
						if(carrierId!=-1)
						{
							player.carrier=GetCarrierById(carrierId).transform;
							if(player.instanceTank.transform.parent!=player.carrier)
							{
								player.instanceTank.transform.parent=player.carrier;
							}
						}
						else
						{
							player.carrier=null;
							if(player.instanceTank.transform.parent!=baseGame)
							{
								player.instanceTank.transform.parent=baseGame;
							}
						}
						player.tankEngine.torret.localEulerAngles=torret;
						player.tankEngine.SetRotorSpeed(acceleration);
						Data gpsData;
						gpsData.timestamp = Environment.TickCount;
						gpsData.pos = pos;
						gpsData.velocity=velocity;
						gpsData.rot = rot;
						gpsData.torret = torret;
						player.gpsTank = gpsData;
					}
				}
			}
			else if(cmd=="fpu")//flag pick up
			{
				// "f" picks the flag and "u" is the acting user. MovingAirplane is told first,
				// then the chat line is posted, and the flag attaches to the carrier's State when
				// it exists (the local user has none).
				FlagController flag= (data.GetBool("f")) ? friendFlag : enemyFlag;
				int userid=data.GetInt("u");
				SmartFoxManager.LogError("user:"+userid+" me is:"+SmartFoxManager.Connection.MySelf.Id+" picking up friendly:"+flag.friendFlag+" from network");
				movingAirplane.PickupFlag(userid, flag.friendFlag);
				
				Sfs2X.Entities.User user = SmartFoxManager.Connection.UserManager.GetUserById(userid);
				if(user!=null)
				{
					ChatWindow.Instance().AddSystemMessage(user.Name+" picked up the flag.");
				}
				State player = players.ContainsKey(userid) ? players[userid] : null;
				if(player!=null)
				{
					flag.AssignToPlayer(player);
				}
			}
			else if(cmd=="fd")//flag drop
			{
				FlagController flag= (data.GetBool("f")) ? friendFlag : enemyFlag;
				int userid=data.GetInt("u");
				SmartFoxManager.LogError("flag dropped by user:"+userid+" friendly:"+flag.friendFlag);
				Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
				Quaternion rot = new Quaternion(data.GetFloat("rx"), data.GetFloat("ry"), data.GetFloat("rz"), data.GetFloat("rw"));
				// The flag is detached from the dropping user and placed at the received pose.
				movingAirplane.DropFlagDelegate(userid, flag.friendFlag);
				flag.MoveTo(pos,rot);
 				Sfs2X.Entities.User user = SmartFoxManager.Connection.UserManager.GetUserById(userid);
				if(user!=null)
				{
					ChatWindow.Instance().AddSystemMessage(user.Name+" dropped the flag.");
				}
			}
			else if(cmd=="fc")//flag captured
			{
				FlagController flag= (data.GetBool("f")) ? friendFlag : enemyFlag;
				int userid=data.GetInt("u");
				Sfs2X.Entities.User user = SmartFoxManager.Connection.UserManager.GetUserById(userid);
				if(user!=null)
				{
					ChatWindow.Instance().AddSystemMessage(user.Name+" captured the flag.");
				}
				// Captured and returned flags both go back to base with no owner (-1).
				flag.ResetFlag(-1);
			}
			else if(cmd=="fr")//flag returned
			{
				FlagController flag= (data.GetBool("f")) ? friendFlag : enemyFlag;
				int userid=data.GetInt("u");
				SmartFoxManager.LogError("flag reset by user:"+userid+" friendly:"+flag.friendFlag);
 				Sfs2X.Entities.User user = SmartFoxManager.Connection.UserManager.GetUserById(userid);
				if(user!=null)
				{
					ChatWindow.Instance().AddSystemMessage(user.Name+" returned the flag to base.");
				}
				flag.ResetFlag(-1);
			}
			else if(cmd=="fp")//flag position
			{
				SmartFoxManager.LogError("flag position from network, we are going to drop it");
				FlagController flag= (data.GetBool("f")) ? friendFlag : enemyFlag;
				// A position update for a flag this client held last is ignored, so the flag keeps
				// the pose this client gave it.
				if(flag.CurrentOrLastUser==SmartFoxManager.Connection.MySelf.Id)
				{
					SmartFoxManager.LogError("trying to reposition a flag that I dropped myself, ignoring it");
					return;
				}
				int userid=-1;
				Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
				Quaternion rot = new Quaternion(data.GetFloat("rx"), data.GetFloat("ry"), data.GetFloat("rz"), data.GetFloat("rw"));
				// The flag is dropped with owner -1 before moving, since no user is named in this
				// message.
				movingAirplane.DropFlagDelegate(userid, flag.friendFlag);
				flag.MoveTo(pos,rot);
			}
			else if(cmd=="f")
			{
				Vector3 dir = new Vector3(data.GetFloat("dx"), data.GetFloat("dy"), data.GetFloat("dz"));
				State player = players.ContainsKey(data.GetInt("id")) ? players[data.GetInt("id")] : null;
				if(player!=null)
				{
					// A player on foot or on a parachute fires from the parachute object,
					// otherwise from the plane; a player with neither is ignored.
					if(player.parachuteMovement!=null)
					{
						player.parachuteMovement.FireBullet(player.parachuteMovement.transform.position, dir);
					}
					else if(player.propeller!=null)
					{
						player.propeller.FireBullet(player.propeller.transform.position, dir);
					}
				}
			}
			else if(cmd=="ft")
			{
				Vector3 dir = new Vector3(data.GetFloat("dx"), data.GetFloat("dy"), data.GetFloat("dz"));
				int playerId=data.GetInt("id");
				State player = players.ContainsKey(playerId) ? players[playerId] : null;
				if(player!=null && player.tankEngine!=null)
				{
					// The muzzle is 3 units along the cannon's local z axis; the pos sent in the
					// packet is not used.
					Vector3 pos=player.tankEngine.canon.TransformPoint(0f,0f,3);
					player.tankEngine.FireBullet(pos, dir, playerId+"", data.GetFloat("dis"), data.GetFloat("d"));
				}
			}
			else if(cmd=="b")
			{
				Vector3 pos = new Vector3(data.GetFloat("x"), data.GetFloat("y"), data.GetFloat("z"));
				Vector3 velocity = new Vector3(data.GetFloat("vx"), data.GetFloat("vy"), data.GetFloat("vz"));
				Quaternion rotation = new Quaternion(data.GetFloat("dx"), data.GetFloat("dy"), data.GetFloat("dz"),data.GetFloat("dw"));
				int playerId=data.GetInt("id");

        			// The bomb is made dynamic with the sender's velocity, records the dropper's
        			// id and ignoreCollision "enemy", and is destroyed after 120 seconds at the
        			// latest.
        			GameObject instance= (GameObject)ObjectInstantiator.Instantiate(bomb, pos, rotation);
        			BombTrajectory bombsc=instance.GetComponent<BombTrajectory>();
				bombsc.rigidbody.isKinematic=false;
				bombsc.rigidbody.velocity=velocity;
				bombsc.bombEnabled=true;
				bombsc.playerId=playerId+"";
				SmartFoxManager.Log("dropping bomb from:"+playerId+" and I am:"+SmartFoxManager.Connection.MySelf.Id+" or:"+smartFox.MySelf.Id);
				bombsc.ignoreCollision="enemy";
        			Destroy(instance,120);
			}
			else if(cmd=="maxMission")
			{
        				SmartFoxManager.Instance.maxMission=data.GetInt("mission");
			}
			else if(cmd=="ec")
			{
				// Only a chat line naming the bomber is shown; carrier health arrives separately
				// through the carrierLife room variables.
				int who=data.GetInt("who");
				SmartFoxManager.Log("carrier bombed by:"+who+" I am:"+smartFox.MySelf.Id);
				if(who!=-1)
				{
					int carrierId=data.GetInt("p");
					User user = smartFox.UserManager.GetUserById(who);
					if(user==null)
					{
						return;
					}
					ChatWindow.Instance().AddSystemIdentityMessage(user.Name, IsFriend(user.GetVariable("type").GetStringValue()), LanguageScript.Instance.getLanguage("CarrierBombedBy"));
				}
			}
			else if(cmd=="eo")
			{
				// Unlike "ec", the bomber id is read from "id". The first-hangar achievement
				// unlocks when the bomber is the local user.
				int who=data.GetInt("id");
				SmartFoxManager.Log("hangar bombed by:"+who+" I am:"+smartFox.MySelf.Id);
				if(who!=-1)
				{
					User user = smartFox.UserManager.GetUserById(who);
					if(user==null)
					{
						return;
					}
					if(user.Id==smartFox.MySelf.Id)
					{
						GameManager.Instance().unlockAchievement(Achievements.FIRSTHANGAR,"First hangar destroyed",-1);
					}
					ChatWindow.Instance().AddSystemIdentityMessage(user.Name, IsFriend(user.GetVariable("type").GetStringValue()), LanguageScript.Instance.getLanguage("HangarBombedBy"));
				}
			}
			else if(cmd=="ac")
			{
				// Achievement granted by the server; "aid2" carries its points, and -1 is used
				// when absent.
				string achievement=data.GetUtfString("aid");
				string aMessage=data.GetUtfString("smsg");
				int points=-1;
				if(data.ContainsKey("aid2"))
				{
					points=data.GetInt("aid2");
				}
				GameManager.Instance().unlockAchievement(achievement,aMessage,points);

			}
			else if (cmd == "e" || cmd == "pe" || cmd == "te")
                	{
                    			// "id" is the player who went down and "n" who caused it (-1 for
                    			// none). Remote planes ("e") and tanks ("te") play their
                    			// explosion, while a parachuter ("pe") gets only the chat line.
                    			// The kills suffix appears only in all-versus-all.
                    			int userid = data.GetInt("id");
					int id=data.GetInt("n");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					if(player!=null)
					{
						if(player.propeller!=null && cmd=="e")
						{
							player.propeller.ExplodeSmall();
						}
						else if(player.tankEngine!=null && cmd=="te")
						{
							player.tankEngine.ExplodeCrash();
						}
						if(id!=-1)
						{
							User user = smartFox.UserManager.GetUserById(id);
							if(user==null)
							{
								return;
							}
							if(cmd=="e")
							{
								ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, user.Name,IsFriend(player.team), IsFriend(user.GetVariable("type").GetStringValue()),LanguageScript.Instance.getLanguage("PilotBroughtDownBy"),(!SmartFoxManager.allVsAll)? string.Empty : " ("+user.GetVariable("kills").Value+" kills)");
								if(user.Id==smartFox.MySelf.Id)
								{
									GameManager.Instance().unlockAchievement(Achievements.FIRSTAIRPLANE,"First airplane down",-1);
								}
							}
							else if(cmd=="pe")
							{
								ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, user.Name,IsFriend(player.team), IsFriend(user.GetVariable("type").GetStringValue()),LanguageScript.Instance.getLanguage("PilotShotParachuteBy"),(!SmartFoxManager.allVsAll)? string.Empty : " ("+user.GetVariable("kills").Value+" kills)");
							}
							else if(cmd=="te")
							{
								ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, user.Name,IsFriend(player.team), IsFriend(user.GetVariable("type").GetStringValue()),LanguageScript.Instance.getLanguage("PilotSDestroyedBy"),(!SmartFoxManager.allVsAll)? string.Empty : " ("+user.GetVariable("kills").Value+" kills)");
							}
						}
						else
						{
							ChatWindow.Instance().AddSystemMessage(player.playerName+LanguageScript.Instance.getLanguage("IsDown"));
						}
					}
					else
					{
						SmartFoxManager.Log("it didn't find player to bring down, error?");
					}
			}
			else if (cmd == "ping")
			{
				// Ping from the server: the stamp is echoed back unchanged as "pong".
				ISFSObject obj=new SFSObject();
				obj.PutLong("t", data.GetLong("t"));
				smartFox.Send(new ExtensionRequest("pong", obj, SmartFoxManager.room, false));
			}
			else if (cmd == "pong")
			{
				// "t" is the DateTime ticks that Ping stored, so the difference is the full round
				// trip; more than 4 seconds shows a red warning for 7 seconds.
				long sentTicks=data.GetLong("t");
				DateTime sentTime=new DateTime(sentTicks);
				if(DateTime.Now.Subtract(sentTime).TotalSeconds>4)
				{
        					movingAirplane.DisplayNotification("Your internet is very slow.\nCheck your connection or\nswitch to different server\nplease.",Color.red,7);
				}
			}
			else if (cmd == "ef")
                	{
                    			// The local player was hit. Power, attacker id, name and location
                    			// go to SetScreen.gotHit, and the camera holder is looked up only
                    			// once.
                    			int userid = data.GetInt("id");
                    			float power = data.GetFloat("power");
					string where=null;
					if(data.ContainsKey("where"))
					{
						where=data.GetUtfString("where");
					}
					if(mycamara==null)
					{
						
						mycamara=GameObject.Find("cameraHolder").GetComponent<SetScreen>();
					}
					User user = smartFox.UserManager.GetUserById(userid);
					if(user==null)
					{
						return;
					}
					SmartFoxManager.Log("you were hit by "+user.Name+" in "+where);
					mycamara.gotHit(power,userid+"",user.Name,where);
			}
			else if (cmd == "bs")
                	{
                    			int userid = data.GetInt("id");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					if(player!=null)
					{
						// A tank engine takes precedence: plane smoke starts only for a State
						// without a tank engine.
						if(player.propeller!=null && player.tankEngine==null)
						{
							player.propeller.BeginSmoke();
						}
						else if(player.tankEngine!=null)
						{
							player.tankEngine.BeginSmoke();
						}
					}
					else
					{
						SmartFoxManager.Log("it didn't find player to begin smoke, error?");
					}
			}
			else if (cmd == "ss")
                	{
                    			int userid = data.GetInt("id");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					if(player!=null)
					{
						if(player.propeller!=null)
						{
							player.propeller.StopSmoke();
						}
						else
						{
							SmartFoxManager.Log("ss found instance but no propeller, error?");
							SmartFoxManager.Log("ss player was"+player.playerName+", error?");
						}
					}
					else
					{
						SmartFoxManager.Log("it didn't find player to stop smoke, error?");
					}
			}
			else if (cmd == "c")
                	{
                    			// A crash line is posted only when the engine's rotor is not 0,
                    			// but the crash explosion always plays. The tank is checked before
                    			// the plane.
                    			int userid = data.GetInt("id");
					SmartFoxManager.Log("got crash");
					State player = players.ContainsKey(userid) ? players[userid] : null;
					if(player!=null)
					{
						if(player.tankEngine!=null)
						{
							if(player.tankEngine.rotor!=0)
							{
        							ChatWindow.Instance().AddSystemMessage(player.playerName+LanguageScript.Instance.getLanguage("Crashed"));
							}
							player.tankEngine.ExplodeCrash();
						}
						else if(player.propeller!=null)
						{
							if(player.propeller.rotor!=0)
							{
        							ChatWindow.Instance().AddSystemMessage(player.playerName+LanguageScript.Instance.getLanguage("Crashed"));
							}
							player.propeller.ExplodeCrash();
						}
					}
			}
			else if(cmd=="boughtPoints")
			{
				if(data.ContainsKey("points"))
				{
					// Subtracts the spent points from the local balance of bought points.
					SmartFoxManager.Instance.boughtPoints=SmartFoxManager.Instance.boughtPoints-data.GetInt("points");
				}
			}
			else if(cmd=="gameBegins")
			{
				// Milliseconds since the round began; the clouds are moved forward by that amount
				// so a late joiner sees them where the others do.
				int milliseconds=data.GetInt("gameBegins");
				SmartFoxManager.gameBegins=milliseconds;
				SmartFoxManager.Log("Server says game began "+milliseconds+ " milliseconds ago.");
				GameObject cloudGenerator=GameObject.Find("Cloud_Generator");
				if(cloudGenerator!=null)
				{
					CloudC cloudC=cloudGenerator.GetComponent<CloudC>();
					cloudC.MoveTimeForward(milliseconds);
				} else
				{
					SmartFoxManager.Log("Cloud not found");
				}
			}
			else if (cmd == "info")
			{
				string message= data.GetUtfString("msg");
				SmartFoxManager.LogError("info:"+message);
				ChatWindow.Instance().AddPromotionMessage(message);
			}
   			else if (cmd == "game")
                	{
        				// The game end is handled once; later "game" messages are ignored. Winner
        				// "a" means team 0 wins, and any other value means team 1 wins.
        				if(gameEnded)
					{
						return;
					}
        				gameEnded=true;
        				string game= data.GetUtfString("game");
        				SmartFoxManager.Log("winner:"+game);
        				if(game=="a")
        				{
        					if(SmartFoxManager.getAirplaneTeam(airplayer.indexPlane)==0)
        					{
        						missionManager.MultiplayerWin();
						ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouWin"));
        					}
						else
						{
        						missionManager.MultiplayerGameOver();
						ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouLose"));
        					}
						
                			}
        				else
        				{
        					SmartFoxManager.Log("else");
        					if(SmartFoxManager.getAirplaneTeam(airplayer.indexPlane)==1)
        					{
        						missionManager.MultiplayerWin();
						ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouWin"));
        					}
						else
						{
        						missionManager.MultiplayerGameOver();
						ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("YouLose"));
        					}
        				}
			}
			else if (cmd == "quit")
                	{
        				// Returns to the main menu before disconnecting.
        				gameManager.DisplayMainMenu();
        				SmartFoxManager.Instance.Disconnect();
			}
			else if(cmd=="re")
			{
				// A remote player respawned. Each object leaves the enemy list and is destroyed
				// with its flag returned, and all references are cleared. Immunity lasts 15 s
				// below rank 4 and 5 s otherwise, and reset makes the next plane snap into place.
				// A buffered airplane packet for the user is discarded so the pre-respawn pose
				// cannot recreate the plane, and flags still recorded for the user return to base.
				int userid = data.GetInt("id");
				State player = players.ContainsKey(userid) ? players[userid] : null;
				if(player!=null)
				{
					player.propeller=null;
					player.parachuteMovement=null;
					player.tankEngine=null;
					if(player.instanceAirplane!=null)
					{
						movingAirplane.enemies.Remove(player.instanceAirplane);
						DestroyPlayerAndResetFlag(player, player.instanceAirplane);
					}
					if(player.instanceParachuter!=null)
					{
						movingAirplane.enemies.Remove(player.instanceParachuter);
						DestroyPlayerAndResetFlag(player, player.instanceParachuter);
					}
					if(player.instanceFPS!=null)
					{
						movingAirplane.enemies.Remove(player.instanceFPS);
						DestroyPlayerAndResetFlag(player, player.instanceFPS);
					}
					if(player.instanceTank!=null)
					{
						movingAirplane.enemies.Remove(player.instanceTank);
						DestroyPlayerAndResetFlag(player, player.instanceTank);
					}
					player.instanceAirplane=null;
					player.instanceParachuter=null;
					player.instanceFPS=null;
					player.instanceTank=null;
					//players below rank 4 get a longer immunity after respawning
        				if(player.rankid<4)
					{
						player.resettimestamp=Time.time+m_Immunity;
					}
					else
					{
						player.resettimestamp=Time.time+5;
					}
					player.reset=true;
				}
				airplaneMovements.Remove(userid);
				ReturnToBaseFlag(userid);
			}
			else if (cmd == "msg")
                	{
        				ChatWindow.Instance().AddSystemMessage(data.GetUtfString("msg"));
			}
			else if (cmd == "server")
                	{
        				// Stores the new server address, then goes to the main menu and
        				// disconnects.
        				SmartFoxManager.Instance.ConnectionIP=data.GetUtfString("server");
					ChatWindow.Instance().AddSystemMessage(LanguageScript.Instance.getLanguage("ChangingServer"));
        				gameManager.DisplayMainMenu();
        				SmartFoxManager.Instance.Disconnect();
			}
			else if (cmd == "reg")
                	{
				// Registration confirmed. Trial mode is switched off; the amazon build stores the
				// "expires" string, other builds store "yes". An optional subscription name/value
				// pair is stored too before PlayerPrefs is saved.
				SmartFoxManager.Log("recibi reg");
				SmartFoxManager.Instance.setTrialMode(false,null);
				if(SmartFoxManager.amazon)
				{
					if(data.ContainsKey("expires"))
					{
						PlayerPrefs.SetString("dogfightregistration",data.GetUtfString("expires"));
					}
				}
				else
				{
					PlayerPrefs.SetString("dogfightregistration","yes");
				}
				if(data.ContainsKey("subscription"))
				{
					PlayerPrefs.SetString(data.GetUtfString("subscription"),data.GetUtfString("value"));
				}
				PlayerPrefs.Save();
			}
			else if (cmd == "restore")
                	{
				// The purchase system is initialised now, and the restore request runs 15 seconds
				// later through Invoke.
				SmartFoxManager.Instance.InitPurchases();
				Invoke("RestorePurchases",15);
			}
        	}
		catch (Exception e)
        	{
				// A failure in any handler ends the session: disconnect first, then the same
				// cleanup as a lost connection.
				SmartFoxManager.Log("networkException:"+e);
				SmartFoxManager.Instance.Disconnect();
				OnConnectionLost(null);
        	}
    	}

	/// <summary>
	/// Invoked by name from the "restore" handler.
	/// </summary>
	public void RestorePurchases()
	{
		SmartFoxManager.Log("restoring purchases");
		SmartFoxManager.Instance.RestorePurchases();
	}
    	// Handle login
    	public void OnLogin(BaseEvent evt)
    	{
		// Only a login event whose "success" is false is handled. "NF" becomes the localized
		// account-not-found text, any other error is shown as is, and the connection is dropped.
		try
		{
			String error = null;

        		if(evt.Params.Contains("success") && !(bool)evt.Params["success"])
        		{
				error = (String)evt.Params["errorMessage"];
				if(error=="NF")//If I have an error from "SmartFoxManager.OnLogin", i must show the error
				{
					showAlert=LanguageScript.Instance.getLanguage("AccountNotFound");
				}
				else
				{
					showAlert=error;
				}
            			SmartFoxManager.Log("Login failed: " + error);
            			SmartFoxManager.Instance.Disconnect();
        		}
        		else
			{
            			SmartFoxManager.Log("Logged");
			}
		}
		catch (Exception e)
		{
            		SmartFoxManager.Log("Exception handling login request: "+e.Message+" "+e.StackTrace);
		}
    	}

    	/// <summary>
    	/// A logout detaches every listener this component added.
    	/// </summary>
    	private void OnLogout(BaseEvent evt)
    	{
		
        	SmartFoxManager.Log("nLog out");
        	UnregisterSFSSceneCallbacks();
    	}
	
    	/// <summary>
    	/// A room list detaches the listeners.
    	/// </summary>
    	private void OnRoomList(Dictionary<String, object> roomList)
    	{
       		SmartFoxManager.Log("Received roomlist");
      
    		UnregisterSFSSceneCallbacks();
	}

    	/// <summary>
    	/// Runs only while plane chat is enabled. Messages with data are team chat: they are shown
    	/// when data "t" matches the local team and dropped otherwise. Messages without data go to
    	/// public chat.
    	/// </summary>
    	private void OnPublicMessage(BaseEvent evt)
    	{
		if(SmartFoxManager.Instance.EnabledPlaneChat)
		{
        		string message = (string)evt.Params["message"];
        		User sender = (User)evt.Params["sender"];
        		ISFSObject data = (ISFSObject)evt.Params["data"];
			if(data!=null && SmartFoxManager.getAirplaneTeam()==data.GetInt("t"))
			{
        			ChatWindow.Instance().AddPrivChatMessage(sender.Name, IsFriend(sender.GetVariable("type").GetStringValue()), message);
			}
			else if(data==null)
			{
				ChatWindow.Instance().AddChatMessage(sender.Name, IsFriend(sender.GetVariable("type").GetStringValue()), message);
			}
        		SmartFoxManager.Log("User " + sender.Name + " said: " + message);
		}
	}
	
	/// <summary>
	/// On joining a game room, creates or resets a State for every other user, as BeginNetwork does
	/// but without chat lines or flag handling.
	/// </summary>
	public void OnJoinRoom(BaseEvent evt) 
	{
		Room room = (Room)evt.Params["room"];
		SmartFoxManager.Log("NetworkAirplane: Joining game room");
		if(room.IsGame)
		{
			SmartFoxManager.Log("Joining game room " + room.Name);
			foreach (Sfs2X.Entities.User user in room.UserList)
			{
				if(smartFox.MySelf.Id != user.Id)
				{
					SmartFoxManager.Log("On user enter roomid:"+room.Id+" user:"+user.Name+" userid:"+user.Id+" type:"+user.GetVariable("type").Value);
                			State player=players.ContainsKey(user.Id) ? players[user.Id] : null;
					if(player==null)
					{
						player=new State();
					}
					player.team=user.GetVariable("type").GetStringValue();
					player.rankid=user.GetVariable("rankid").GetIntValue();
					player.userid=user.Id;
					player.friend=IsFriend(player.team);
					player.playerName=user.Name;
					player.propeller=null;
					player.instanceAirplane=null;
					player.parachuteMovement=null;
					player.instanceParachuter=null;
					player.instanceFPS=null;
					player.tankEngine=null;
					player.instanceTank=null;
				        
					players[user.Id]=player;
				}
			}
		}
	}
	
	/// <summary>
	/// Only logs the server's error message.
	/// </summary>
	public void OnCreateRoomError(BaseEvent evt)
	{
		String error = (String)evt.Params["errorMessage"];
        SmartFoxManager.Log("Room creation error; the following error occurred: " + error);  
	}
	
	//When another player enter the game room, add the data  to the list
	public void OnUserEnterRoom(BaseEvent evt) 
	{
		// A user entering later gets the same State reset, plus a join line that includes the clan
		// when "clanid" is not -1.
		User user = (User)evt.Params["user"];
		Room room = (Room)evt.Params["room"];
		SmartFoxManager.Log("On user enter roomid:"+room.Id+" user:"+user.Name+" userid:"+user.Id+" type:"+user.GetVariable("type").Value);
                State player=players.ContainsKey(user.Id) ? players[user.Id] : null;
		if(player==null)
		{
			player=new State();
		}
		player.team=user.GetVariable("type").GetStringValue();
		player.rankid=user.GetVariable("rankid").GetIntValue();
		player.userid=user.Id;
		player.friend=IsFriend(player.team);
		player.playerName=user.Name;
		player.propeller=null;
		player.instanceAirplane=null;
		player.parachuteMovement=null;
		player.instanceParachuter=null;
		player.instanceFPS=null;
		player.tankEngine=null;
		player.instanceTank=null;
                players[user.Id]=player;
		string clan=null;
		if(user.ContainsVariable("clanid") && user.GetVariable("clanid").GetIntValue()!=-1)
		{
			clan=user.GetVariable("clan").GetStringValue();
		}
		ChatWindow.Instance().AddPlayerJoinMessage(user.Name, clan, player.friend, LanguageScript.Instance.getLanguage("Joined"));
	}
	
	//When the user exits the game room - to delete it from the scene
    	private void OnUserLeaveRoom(BaseEvent evt)
    	{
        		// The entry is removed from players first, and cleanup works on the captured
        		// reference. Each object leaves the enemy list and is destroyed with its flag
        		// returned, then flags still recorded for the user are reset. A user with no State
        		// only gets the flag reset.
        		User user = (User)evt.Params["user"];
        		Room room = (Room)evt.Params["room"];
			
		SmartFoxManager.Log("On user leave roomid:"+room.Id+" user:"+user.Name+" userid:"+user.Id
				    );
               	State player=players.ContainsKey(user.Id) ? players[user.Id] : null;
		players.Remove(user.Id);
		if(player!=null)
		{
			string clan=null;
			if(user.ContainsVariable("clanid") && user.GetVariable("clanid").GetIntValue()!=-1)
			{
				clan=user.GetVariable("clan").GetStringValue();
			}
			ChatWindow.Instance().AddPlayerLeftMessage(user.Name, clan, player.friend,LanguageScript.Instance.getLanguage("Left"));
			player.propeller=null;
			player.parachuteMovement=null;
			player.tankEngine=null;
			if(player.instanceAirplane!=null)
			{
				movingAirplane.enemies.Remove(player.instanceAirplane);
				DestroyPlayerAndResetFlag(player, player.instanceAirplane);
			}
			player.instanceAirplane=null;
			if(player.instanceParachuter!=null)
			{
				movingAirplane.enemies.Remove(player.instanceParachuter);
				DestroyPlayerAndResetFlag(player, player.instanceParachuter);
			}
			player.instanceParachuter=null;
			if(player.instanceFPS!=null)
			{
				movingAirplane.enemies.Remove(player.instanceFPS);
				DestroyPlayerAndResetFlag(player, player.instanceFPS);
			}
			player.instanceFPS=null;
			if(player.instanceTank!=null)
			{
				movingAirplane.enemies.Remove(player.instanceTank);
				DestroyPlayerAndResetFlag(player, player.instanceTank);
			}
			player.instanceTank=null;
		}
		ReturnToBaseFlag(user.Id);
        	player=null;
    	}

	/// <summary>
	/// Finds the object named "Level" on first access and caches its LevelBar.
	/// </summary>
	LevelBar levelBar
	{
		get
		{
			if(level==null)
			{
				level=GameObject.Find("Level").GetComponent<LevelBar>();
			}
			return level;
		}
	}
    	/// <summary>
    	/// For the local user, any variable change refreshes the movement rate, experience bar and
    	/// savings, and posts a level-up line when rankid differs from SmartFoxManager's rankId.
    	/// For other users only a changed rankid matters: it updates their State and posts a
    	/// level-up line.
    	/// </summary>
    	public void OnUserVariablesUpdate(BaseEvent evt)
    	{
        		User user = (User)evt.Params["user"];
        		System.Collections.IList changedVars = (System.Collections.IList)evt.Params["changedVars"];

			//here we check it the variable was sent by this client (new player logged in for example or rank up)
			if(smartFox.MySelf.Id==user.Id && changedVars!=null && changedVars.Count>0)
			{
				// "speed" true gives 0.2 s between position packets (five per second); false gives
				// one per second.
				float newSpeed=user.GetVariable("speed").GetBoolValue()? 0.2f : 1.0f;
				if(newSpeed!=movementRate)
				{
					movementRate=newSpeed;
					SmartFoxManager.Log("changing speed to: "+movementRate);
				}
				int current=user.GetVariable("currentPoints").GetIntValue();
				int max=user.GetVariable("requiredPoints").GetIntValue();
				int savings=user.GetVariable("savings").GetIntValue();
				levelBar.savingsAmount=savings;
				levelBar.currentExperience=current;
				levelBar.maxExperience=max;
				int rankid=user.GetVariable("rankid").GetIntValue();
				if(rankid!=SmartFoxManager.Instance.rankId)
				{
					ChatWindow.Instance().AddLevelUpMessage(user.Name, true,rankid);
					levelBar.rankId=rankid;
				}
			}
			else if(changedVars.Contains("rankid"))
			{
				State player=players.ContainsKey(user.Id) ? players[user.Id] : null;
				if(player!=null)
				{
					if(user.GetVariable("rankid").GetIntValue()!=player.rankid)
					{
						player.rankid=user.GetVariable("rankid").GetIntValue();
						ChatWindow.Instance().AddLevelUpMessage(user.Name, true,player.rankid);
					}
				}
			}
    	}
    	/// <summary>
    	/// Applies room variable changes. Zeppelin, carrier and flag modes start only once:
    	/// SmartFoxManager's cached begin value must still be -1 and the new value must not be -1.
    	/// Dogfight and bomb-carrier starts are skipped once allVsAll is set, and they move the
    	/// local player to a spawn. Health, capture and zeppelin values are copied on every change.
    	/// </summary>
    	public void OnRoomVariablesUpdate(BaseEvent evt)
    	{
        		Room room=(Room) evt.Params["room"];
        		System.Collections.IList changedVars = (System.Collections.IList)evt.Params["changedVars"];
			// Only "Rain", "Sun" and "Snow" are recognised; any other value leaves the weather
			// unchanged.
			if(changedVars.Contains("weather"))
			{
				string weather=room.GetVariable("weather").GetStringValue();
				if(weather=="Rain")
				{
					terrainManager.ChangeWeather(WeatherType.Rain);
				}
				else if(weather=="Sun")
				{
					terrainManager.ChangeWeather(WeatherType.Sun);
				}
				else if(weather=="Snow")
				{
					terrainManager.ChangeWeather(WeatherType.Snow);
				}
			}
			if(changedVars.Contains("zepBegins") && SmartFoxManager.zepBegins==-1)
			{
				SmartFoxManager.zepBegins=room.GetVariable("zepBegins").GetIntValue();
				if(SmartFoxManager.zepBegins!=-1)
				{
					BeginZeppelin();
				}
			}
			if(changedVars.Contains("dogfightBegins") && !SmartFoxManager.allVsAll)
			{
				BeginDogfight(movingAirplane.spawns);
				if(airplayer!=null)
				{
					airplayer.RelocateFromSpawns(rigidbody, false);
				}
			}
				
			if(changedVars.Contains("bombCarriersBegins") && !SmartFoxManager.allVsAll)
			{
				BeginBombCarriers(movingAirplane.spawns);
				if(airplayer!=null)
				{
					airplayer.RelocateFromSpawns(rigidbody, false);
				}
			}
			if(changedVars.Contains("carrierBegins") && SmartFoxManager.carrierBegins==-1)
			{
				SmartFoxManager.carrierBegins=room.GetVariable("carrierBegins").GetIntValue();
				if(SmartFoxManager.carrierBegins!=-1)
				{
					BeginCarriers();
				}
			}
			if(changedVars.Contains("flagBegins") && SmartFoxManager.flagBegins==-1)
			{
				SmartFoxManager.flagBegins=room.GetVariable("flagBegins").GetIntValue();
				if(SmartFoxManager.flagBegins!=-1)
				{
					BeginCaptureFlag();
				}
			}
			// The ids 0 and 1 are looked up by carrierId through GetCarrierById, not by array
			// index.
			if(changedVars.Contains("carrierLife0"))
			{
				GetCarrierById(0).hitsLeft=(float)SmartFoxManager.room.GetVariable("carrierLife0").GetDoubleValue();
			}
			if(changedVars.Contains("carrierLife1"))
			{
				GetCarrierById(1).hitsLeft=(float)SmartFoxManager.room.GetVariable("carrierLife1").GetDoubleValue();
			}
			if(changedVars.Contains("carrier0"))
			{
				GetCarrierById(0).PercentageBar=room.GetVariable("carrier0").GetDoubleValue();
			}
			if(changedVars.Contains("carrier1"))
			{
				GetCarrierById(1).PercentageBar=room.GetVariable("carrier1").GetDoubleValue();
			}
			if(changedVars.Contains("zepFan1"))
			{
				zeppelin.rotorSmokes[0].hitsLeft=(float)room.GetVariable("zepFan1").GetDoubleValue();
			}
			if(changedVars.Contains("zepFan2"))
			{
				zeppelin.rotorSmokes[1].hitsLeft=(float)room.GetVariable("zepFan2").GetDoubleValue();
			}
			if(changedVars.Contains("zepLife"))
			{
				zeppelin.hitsLeft=(float)room.GetVariable("zepLife").GetDoubleValue();
			}
			if(changedVars.Contains("walkEnabled"))
			{
				BeginWalk();
			}
			if(changedVars.Contains("tankEnabled"))
			{
				BeginTank();
			}
			// Every changed variable whose name contains "road" makes all roads recalculate, so
			// two road variables in one update recalculate them twice.
			foreach(string p in changedVars)
			{
				if(p.Contains("road"))
				{
					foreach(var road in roads)
					{
						road.Recalculate();
					}
				}
			}
	}

	/// <summary>
	/// Removes every handler that RegisterSFSSceneCallbacks adds; it does nothing before a
	/// connection object has been taken.
	/// </summary>
	private void UnregisterSFSSceneCallbacks()
	{
		SmartFoxManager.Log("networkairplane: unregistering");
		if(smartFox!=null)
		{
        			smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        			smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
        			smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
        			smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
        			smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        			smartFox.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        			smartFox.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
				smartFox.RemoveEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
				smartFox.RemoveEventListener(SFSEvent.MODERATOR_MESSAGE, OnModeratorMessage);
				smartFox.RemoveEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
				smartFox.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
				smartFox.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
				smartFox.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
				smartFox.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
		}
	}
	/// <summary>
	/// Registers the same handler list that UnregisterSFSSceneCallbacks removes, so the two lists
	/// must be kept in step.
	/// </summary>
	private void RegisterSFSSceneCallbacks()
	{
		if(smartFox!=null)
		{
        			smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
        			smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
				smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
				smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			        smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
				smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
				smartFox.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
				smartFox.AddEventListener(SFSEvent.MODERATOR_MESSAGE, OnModeratorMessage);
				smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
				smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
				smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
				smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
				smartFox.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
		}
	}
	
	/// <summary>
	/// Detaches the listeners so the connection no longer calls into a destroyed component.
	/// </summary>
	public void OnDestroy()
	{
		UnregisterSFSSceneCallbacks();
	}


	
	#endregion

    /// <summary>
    /// Record for one remote user. Several object kinds can exist for a while, for example a plane
    /// that stays after its pilot switched to a parachute. Component references point into
    /// whichever object was spawned last for that kind.
    /// </summary>
    public class State
    {
        internal GameObject instanceAirplane;
        internal GameObject instanceParachuter;
        internal GameObject instanceFPS;
        internal GameObject instanceTank;
        internal PropellerManager propeller;
        internal ParachuteMovement parachuteMovement;
	internal TankEngineManager tankEngine;
        /// <summary>
        /// Latest received target per kind; the FPS soldier and the parachuter share gpsParachuter.
        /// </summary>
        internal Data gpsAirplane;
        internal Data gpsParachuter;
        internal Data gpsTank;
        internal string playerName;
	internal string team;
	internal int planeType;
	internal int rankid;
	internal int clanid;
	internal int userid;
        /// <summary>
        /// Carrier the player is on, or null when off carrier; Data positions are then
        /// carrier-local.
        /// </summary>
        internal Transform carrier;
	internal string clan;
	internal bool friend;
	/// <summary>
	/// True right after spawn or respawn; doPhysics skips one blend for planes and clears it.
	/// </summary>
	internal bool reset;
        /// <summary>
        /// Time.time until which hits on this player are treated as immune.
        /// </summary>
        internal float resettimestamp;
        /// <summary>
        /// Highest sender TickCount seen from this player across all packet kinds; packets not
        /// newer than this are dropped.
        /// </summary>
        internal long lastPackageTime;
    }

    /// <summary>
    /// Snapshot of one received pose, used as the target for the interpolation in doPhysics.
    /// </summary>
    internal struct Data
    {
        /// <summary>
        /// Local Environment.TickCount when the packet was applied, not the sender's stamp;
        /// doPhysics ages poses against it.
        /// </summary>
        internal int timestamp;
        internal Vector3 pos;
	internal Vector3 velocity;
        internal Quaternion rot;
	/// <summary>
	/// Tank turret Euler angles; set to zero for other kinds.
	/// </summary>
	internal Vector3 torret;
    }
}
