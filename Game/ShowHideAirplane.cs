/*
 * Spawns the player's controllable model (aircraft, tank, parachuter or first-person body) as a
 * child of this object, places the airplane root at a spawn point, and manages the bomb hung under
 * an aircraft. InitAirplane, InitTank, InitParachuter and InitFPS each instantiate a prefab into
 * currentPlane, set hudType, fetch its EngineManager into propeller and finish with ActivateShadow
 * so the projector shadow follows the new model. Spawn choice flows from getSpawnIndex, which uses
 * the game-mode flags and the aircraft type, through getChildSpawn to SetLocation or
 * RelocateFromSpawns. A bomb is created only while a SmartFox connection is up; DropBomb releases
 * it and reports it to NetworkAirplane, and Reload hangs a new one. Both aircraft spawn paths
 * raise immuneToCrash for five seconds.
 */
using UnityEngine;

public class ShowHideAirplane : MonoBehaviour
{
	/// <summary>
	/// Raised by InitAirplane and RelocateFromSpawns when the chosen spawn index is neither carrier
	/// index (2 or 3).
	/// </summary>
	public event System.Action OnNonCarrierSpawn;

	public GameObject mist;
	public GameObject parachuterPre;
	public GameObject[] tankplayer;

	/// <summary>
	/// The instantiated model, parented to this transform; CreateBomb reparents the bomb under it
	/// and ActivateShadow targets it.
	/// </summary>
	public GameObject currentPlane = null;
	public GameObject bigBombPrefab;
	/// <summary>
	/// The bomb hanging under the aircraft; null means none is attached, which is the only state in
	/// which CreateBomb makes one. DropBomb and RemoveBomb set it back to null.
	/// </summary>
	private GameObject bigBomb;

	public EngineManager propeller;

	public bool display = true;
	public bool bombEnabled = true;
	/// <summary>
	/// Looked up on the first InitBomb call and used by DropBomb to report each drop.
	/// </summary>
	private NetworkAirplane network;

	/// <summary>
	/// Written by InitAirplane; CreateBomb reads it for the FokkerE3 height offset and
	/// RelocateFromSpawns reads it to choose the spawn and the spawn height.
	/// </summary>
	public AirplaneType indexPlane = AirplaneType.Unknown;
	/// <summary>
	/// Stays -1 until InitTank records the tankplayer index it used.
	/// </summary>
	public int indexTank = -1;

	private CustomHudManager.HudTypeEnum hudType;

	public Transform lightSource;
	/// <summary>
	/// Vector3.zero marks the light pose as not yet captured: the first InitTank or InitAirplane
	/// records the light's pose here, and later calls restore the light to it.
	/// </summary>
	private Vector3 lightPositionOrig = Vector3.zero;
	private Quaternion lightRotationOrig = Quaternion.identity;
	public Transform myCamera;
	public Transform airplane;


	public Transform targetTransform;
	public Transform[] spawns;
	public float farViewAirplaneDistance = 12.5f;
	public float farViewTankDistance = 14.0f;
	/// <summary>
	/// Indices into spawns: 0 and 1 are the airport spawns, 2 and 3 the carrier spawns, which
	/// getSpawnIndex uses only when spawns has more than three entries.
	/// </summary>
	private int SpawnFriendAirport = 0;
	private int SpawnEnemyAirport = 1;
	private static int CARRIERLEFT = 3;
	private static int CARRIERRIGHT = 2;
	/// <summary>
	/// getSpawnIndex reseeds the random generator while this is -1.
	/// </summary>
	private int spawnNext = -1;
	/// <summary>
	/// Set by InitAirplane, and by RelocateFromSpawns when allowRandom is true; otherwise
	/// RelocateFromSpawns reuses the last value. It is -1 before the first spawn.
	/// </summary>
	private int currentSpawnPoint = -1;

	/// <summary>
	/// Set by both aircraft spawn paths and cleared five seconds later when Invoke calls
	/// DisableImmuneToCrash.
	/// </summary>
	public bool immuneToCrash = false;

	/// <summary>
	/// Does nothing offline, so an offline aircraft holds no bomb and DropBomb has nothing to
	/// release. The NetworkAirplane on the object named "airplane" is looked up only once and then
	/// cached.
	/// </summary>
	public void InitBomb()
	{
		if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
			if (network == null) {
				network = (NetworkAirplane)GameObject.Find ("airplane").GetComponent (typeof(NetworkAirplane));
			}
			CreateBomb ();	
		}
	}

	private void CreateBomb()
	{
		// Skips when a bomb already hangs or bombs are disabled. The bomb is first parented to
		// this transform so that the local rotation and position below are measured from this
		// object. It is then moved under currentPlane, keeping its world pose, so currentPlane
		// must already exist. The FokkerE3 gets a higher bomb: local y is -0.1200539 + 0.3 =
		// 0.1799461.
		if (bigBomb == null && bombEnabled)
		{
			Quaternion planeRot = this.transform.rotation;
			float correction = 0f;
			if (indexPlane == AirplaneType.FokkerE3) {
				correction = 0.3f;
			}
			bigBomb = (GameObject)ObjectInstantiator.Instantiate(this.bigBombPrefab,transform.position,Quaternion.Euler(285.756f+planeRot.x,planeRot.y,-180+planeRot.z));
			bigBomb.transform.parent = transform;
			bigBomb.transform.localRotation = Quaternion.Euler(285.756f,180f,-180f);
			bigBomb.transform.localPosition = new Vector3(-9.022757E-07f,- 0.1200539f+correction, 0.6065674f);
			bigBomb.transform.parent = currentPlane.transform;
		}
	}

	/// <summary>
	/// Uses the same connection check as InitBomb, but does not look up network; DropBomb relies on
	/// the instance that InitBomb cached earlier.
	/// </summary>
	public void Reload()
	{
		if (SmartFoxManager.IsInitialized ()) {
			if (SmartFoxManager.Connection.IsConnected) {
				CreateBomb ();	
			}
		}
	}

	public void RemoveBomb()
	{
		if (bigBomb != null)
		{
			Destroy(bigBomb);
			bigBomb = null;
		}
	}


	/// <summary>
	/// Turns the held bomb into a free physics body. It is reactivated, made non-kinematic with the
	/// given velocity and given the bomb camera through ResetBomb. Its pose and velocity go to the
	/// network, and the reference is cleared so the next CreateBomb or Reload can hang a fresh
	/// bomb. Does nothing when no bomb is held.
	/// </summary>
	public void DropBomb(BombCamera bombCamera,Vector3 velocity)
	{
		if(bigBomb!=null)
		{
			bigBomb.SetActiveRecursively(true);
			BombTrajectory trajectory = bigBomb.GetComponent<BombTrajectory>();
			bigBomb.rigidbody.isKinematic = false;
			bigBomb.rigidbody.velocity = velocity;
			trajectory.bombEnabled = true;

			trajectory.ResetBomb (bombCamera);
			network.Bomb (bigBomb.transform.position, bigBomb.transform.rotation,velocity);
			bigBomb = null;
		}

	}

	/// <summary>
	/// The light and camera are made children of airplane only for the move, so they travel with it
	/// and keep their offsets. Their original parents are restored afterwards. Without the
	/// temporary reparenting they would stay where they were.
	/// </summary>
	private void SetLocation(float posx, float posy, float posz, float rotx, float roty, float rotz)
	{
		// set light and camera as children
		Transform lightSourceParent = lightSource.parent;
		Transform myCameraParent = myCamera.parent;
		
		lightSource.parent = airplane;
		myCamera.parent = airplane;
		
		airplane.position = new Vector3(posx,posy,posz);
		airplane.rotation = Quaternion.Euler(rotx,roty,rotz);
		SmartFoxManager.Log ("airplane position:" + airplane.position+ "airplane rotation" + airplane.eulerAngles+ " local:"+airplane.localEulerAngles);
		// reset light and camera parent
		lightSource.parent = lightSourceParent;
		myCamera.parent = myCameraParent;
	}

	/// <summary>
	/// Uses the same temporary reparenting as SetLocation, so the light and camera turn together
	/// with the airplane.
	/// </summary>
	private void SetLookAt(Vector3 lookAt)
	{
		// set light and camera as children
		Transform lightSourceParent = lightSource.parent;
		Transform myCameraParent = myCamera.parent;
		
		lightSource.parent = airplane;
		myCamera.parent = airplane;
		
		airplane.LookAt (lookAt);
		// reset light and camera parent
		lightSource.parent = lightSourceParent;
		myCamera.parent = myCameraParent;
	}
	
	/// <summary>
	/// Spawns the parachuter prefab at targetTransform's pose. Its rigidbody is removed so the
	/// prefab's own physics do not act. Every renderer goes on the "myself" layer, and collisions
	/// within that layer are switched off globally, so the model's parts do not collide with each
	/// other.
	/// </summary>
	public void InitParachuter()
	{
		hudType = CustomHudManager.HudTypeEnum.parachuterHud;
		bigBomb = null;
		currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.parachuterPre,targetTransform.position,targetTransform.rotation);

		Destroy (currentPlane.rigidbody);
		Renderer[] pieces = currentPlane.GetComponentsInChildren<Renderer> ();
		foreach (Renderer piece in pieces) {
			piece.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer("myself");
		currentPlane.transform.parent = this.transform;
		Physics.IgnoreLayerCollision (currentPlane.layer, currentPlane.layer);
		propeller = (EngineManager)currentPlane.GetComponent (typeof(EngineManager));
		ActivateShadow ();
	}

	/// <summary>
	/// Same setup as InitParachuter, except the model starts at this object's position and only
	/// takes its rotation from targetTransform.
	/// </summary>
	public void InitFPS()
	{
		hudType = CustomHudManager.HudTypeEnum.fpsHud;
		bigBomb = null;
		currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.parachuterPre,this.transform.position, targetTransform.rotation);
		
		Destroy (currentPlane.rigidbody);
		Renderer[] pieces = currentPlane.GetComponentsInChildren<Renderer> ();
		foreach (Renderer piece in pieces) {
			piece.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer("myself");
		currentPlane.transform.parent = this.transform;
		Physics.IgnoreLayerCollision (currentPlane.layer, currentPlane.layer);
		propeller = (EngineManager)currentPlane.GetComponent (typeof(EngineManager));
		ActivateShadow ();
	}
	
	/// <summary>
	/// Places the airplane root on the ground below it and spawns the tank there. A ray is cast
	/// from 5 units above the airplane, down as far as 50 units, against the "terrain cast" layer.
	/// On a hit, the ground point and normal are used. On a miss, the airplane's own position and
	/// world up are used.
	/// </summary>
	public EngineManager InitTank(int index)
	{
		hudType = CustomHudManager.HudTypeEnum.tankHud;
		bigBomb = null;
		SetScreen camera = (SetScreen)GameObject.Find ("cameraHolder").GetComponent (typeof(SetScreen));

		bool dualGun = false;
		Vector3 position = airplane.position;
		Vector3 rotation = Vector3.up;
		RaycastHit hitInfo;
		if(Physics.Raycast(airplane.position + Vector3.up * 5, Vector3.down, out hitInfo, 50f, 1 << LayerMask.NameToLayer("terrain cast")))
		{
			position = hitInfo.point;
			rotation = hitInfo.normal;
		}
		// align tank with slope
		SetLocation (position.x, position.y + 2, position.z,airplane.rotation.eulerAngles.x,airplane.rotation.eulerAngles.y,airplane.rotation.eulerAngles.z);
		SetLookAt(airplane.position + Vector3.Cross(airplane.right, rotation));

		Quaternion planeRot = this.transform.rotation;
		// Only a bounds-checked index into tankplayer is safe here; the transform placed below
		// replaces the pose given here.
		currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.tankplayer[index],new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z),Quaternion.Euler(planeRot.x,-90f+planeRot.y,planeRot.z));
		Destroy (currentPlane.rigidbody);
		Renderer[] pieces = currentPlane.GetComponentsInChildren<Renderer> ();
		foreach (Renderer piece in pieces) {
			piece.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer("myself");
		currentPlane.transform.parent = this.transform;
		Physics.IgnoreLayerCollision (currentPlane.layer, currentPlane.layer);
		
		camera.maxDistance = farViewTankDistance;
		currentPlane.transform.localPosition = new Vector3 (0, -0.4064059f, -1.5f);
		currentPlane.transform.localRotation = Quaternion.Euler (0, -90, 0);

		// Tilts the root so that its up axis matches the ground normal. The tank, now a child,
		// tilts with it.
		airplane.rotation = Quaternion.FromToRotation (airplane.up, rotation) * airplane.rotation;

		indexTank = index;
		propeller = (EngineManager)currentPlane.GetComponent (typeof(EngineManager));
		// Tanks get a single gun.
		propeller.dualGun = dualGun;

		if (lightPositionOrig == Vector3.zero) {
			lightRotationOrig = lightSource.rotation;
			lightPositionOrig = lightSource.position;
			// The camera offset is taken only on the first capture, as the vector from the model
			// to the light.
			camera.myOffset = lightSource.position - currentPlane.transform.position;
		} else {
			lightSource.rotation = lightRotationOrig;
			lightSource.position = lightPositionOrig;
		}

		ActivateShadow ();

		return propeller;
	}

	/// <summary>
	/// GetComponentsInChildren includes the spawn's own transform, and inactive children are left
	/// out. When there is more than one entry, Random.Range(1, Length) picks one of the children
	/// and skips entry 0. For example, a spawn with three active children gives Length 4 and an
	/// index from 1 to 3. When the spawn has no children, it is used itself.
	/// </summary>
	private Transform getChildSpawn(int spawnIndex)
	{
		Transform[] apt = spawns[spawnIndex].GetComponentsInChildren<Transform>(false);
		if(apt==null || apt.Length==0)
		{
			return spawns[spawnIndex];
		}else
		{
			return apt[UnityEngine.Random.Range (apt.Length > 1 ? 1 : 0,apt.Length)];
		}
	}
	
	/// <summary>
	/// Picks a spawn in three modes. All-versus-all: a uniform random index over all spawns. Bomb
	/// carriers with more than three spawns: the seven types listed below go to carrier 3 and every
	/// other type goes to carrier 2. Default: the same seven types go to spawn 0, the FokkerE3 goes
	/// to spawn 1 online and spawn 0 offline, and every other type goes to spawn 1.
	/// </summary>
	private int getSpawnIndex(AirplaneType index)
	{
		if (SmartFoxManager.allVsAll) {
			if(spawnNext==-1)
			{
				Random.seed = System.DateTime.Now.Millisecond;
			}
			return UnityEngine.Random.Range(0, spawns.Length);
		} else if (SmartFoxManager.bombCarriers && spawns.Length > 3) {
			if (index == AirplaneType.Sopwith1 || index == AirplaneType.SpadXIII || index == AirplaneType.NieuportXI
			    || index == AirplaneType.NieuportXVII || index == AirplaneType.SE5A || index == AirplaneType.Tripehound
			    || index == AirplaneType.SopwithCamel) {
				return CARRIERLEFT;
			} else {
				return CARRIERRIGHT;
			}
		} else {
			// by default use allied Airport and germany Airport
			if (index == AirplaneType.Sopwith1 || index == AirplaneType.SpadXIII || index == AirplaneType.NieuportXI
			    || index == AirplaneType.NieuportXVII || index == AirplaneType.SE5A || index == AirplaneType.Tripehound
			    || index == AirplaneType.SopwithCamel) {
				return SpawnFriendAirport;
			} else if (index == AirplaneType.FokkerE3) {
				if (SmartFoxManager.IsInitialized () && SmartFoxManager.Connection.IsConnected) {
					return SpawnEnemyAirport;
				} else {
					return SpawnFriendAirport;
				}
			} else {
				return SpawnEnemyAirport;
			}
		}
	}

	private GameObject LoadPlane(AirplaneType avionid)
	{
	    // The enum's integer value is the key GameManager uses to look up the prefab.
	    return GameManager.Instance().fromAvionIdToGameObject((int)avionid);
	}


	/// <summary>
	/// Moves the physics body to a spawn at once with MovePosition and MoveRotation, keeping only
	/// the spawn's yaw. The branches differ only in height: the FokkerE3 is lifted 0.5 at every
	/// spawn, the FokkerDR1 only at a carrier spawn, and every other type not at all. With
	/// allowRandom false, the spawn chosen last time is reused.
	/// </summary>
	public void RelocateFromSpawns(Rigidbody rb,bool allowRandom)
	{
		//move instantly to destination
		SmartFoxManager.Log ("relocating from spawns");
		if (allowRandom) {
			currentSpawnPoint = getSpawnIndex (indexPlane);
		}
		immuneToCrash = true;
		this.Invoke ("DisableImmuneToCrash", 5);

		Transform myspawn = getChildSpawn( currentSpawnPoint );
		if (indexPlane == AirplaneType.AlbatrosD3 || indexPlane == AirplaneType.FokkerE3
		    || indexPlane == AirplaneType.AlbatrosD5 || indexPlane == AirplaneType.PfalzD3
		    || indexPlane == AirplaneType.FokkerDR1 || indexPlane == AirplaneType.FokkerDVII
		    || indexPlane == AirplaneType.FokkerD8) 
		{
				if (indexPlane == AirplaneType.FokkerE3) {
					rb.MovePosition (myspawn.position + new Vector3 (0, 0.5f, 0));
				} else if (indexPlane == AirplaneType.FokkerDR1) {
					if (currentSpawnPoint == CARRIERLEFT || currentSpawnPoint == CARRIERRIGHT) {
						rb.MovePosition (myspawn.position + new Vector3 (0, 0.5f, 0));
					} else {
						rb.MovePosition (myspawn.position);
					}
				} else {
					rb.MovePosition (myspawn.position);
				}
				rb.MoveRotation (Quaternion.Euler (0, myspawn.eulerAngles.y, 0));
	
		}else {
				rb.MovePosition (myspawn.position);
				rb.MoveRotation (Quaternion.Euler (0, myspawn.eulerAngles.y, 0) );
		}

		if (currentSpawnPoint != CARRIERLEFT && currentSpawnPoint != CARRIERRIGHT) {
			if(OnNonCarrierSpawn!=null)
			{
				OnNonCarrierSpawn();
			}
		}
	
	}


	public void DisableImmuneToCrash()
	{
		immuneToCrash = false;
	}

	/// <summary>
	/// Chooses the spawn and moves the airplane root there, raised 1 unit and turned to the spawn's
	/// yaw. The type's prefab is instantiated at this object and parented to it, with a fixed local
	/// pitch. AlbatrosD3, AlbatrosD5 and FokkerE3 place the root with zero pitch, and the FokkerE3
	/// sits 1.5 units up. Single-gun types are Sopwith1, FokkerE3 and the offline FokkerDR1. The
	/// online FokkerDR1 uses 344.5 for its local pitch.
	/// </summary>
	public EngineManager InitAirplane(AirplaneType index)
	{   
		immuneToCrash = true;
		this.Invoke ("DisableImmuneToCrash", 5);
		hudType = CustomHudManager.HudTypeEnum.airplaneHud;
		SetScreen camera = (SetScreen)GameObject.Find ("cameraHolder").GetComponent (typeof(SetScreen));
		bool dualGun = false;
		indexPlane = index;
		currentSpawnPoint = getSpawnIndex(index);
		Transform myspawn = getChildSpawn(currentSpawnPoint);
		Quaternion planeRot = this.transform.rotation;
		if (index == AirplaneType.Sopwith1) 
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0));
			camera.maxDistance = farViewAirplaneDistance;
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);

		} else if (index == AirplaneType.PfalzD3)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0));
			camera.maxDistance = farViewAirplaneDistance;
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			dualGun = true;
		} else if (index == AirplaneType.FokkerDVII)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0));
			camera.maxDistance = farViewAirplaneDistance;
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			dualGun = true;
		} else if (index == AirplaneType.FokkerD8)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0));
			camera.maxDistance = farViewAirplaneDistance;
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			dualGun = true;
		} else if (index == AirplaneType.FokkerDR1)
		{
			if (SmartFoxManager.IsInitialized ()) {
				if (SmartFoxManager.Connection.IsConnected) {
						SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
						currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.5f+planeRot.x,0,0+planeRot.z));
						currentPlane.transform.parent = this.transform;
						currentPlane.transform.localRotation = Quaternion.Euler(344.5f,0,0);
			
						camera.maxDistance = farViewAirplaneDistance;
						dualGun = true;
				} else {
							SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
							currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
							currentPlane.transform.parent = this.transform;
							currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
							camera.maxDistance = farViewAirplaneDistance;
						}
			} else {
					SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
					currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
					currentPlane.transform.parent = this.transform;
					currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
					camera.maxDistance = farViewAirplaneDistance;
				}
		} else if (index == AirplaneType.AlbatrosD3)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,0f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),this.transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;
		} else if (index == AirplaneType.AlbatrosD5)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,0f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),this.transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;
		} else if (index == AirplaneType.FokkerE3)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+0.5f+1,myspawn.position.z,0f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),this.transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
		} else if (index == AirplaneType.SpadXIII)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true; 
		} else if (index == AirplaneType.SopwithCamel)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;		
		} else if (index == AirplaneType.Tripehound)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;		
		} else if (index == AirplaneType.NieuportXVII)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;		
		} else if (index == AirplaneType.NieuportXI)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;		
		} else if (index == AirplaneType.SE5A)
		{
			SetLocation(myspawn.position.x,myspawn.position.y+1,myspawn.position.z,344.2439f,myspawn.eulerAngles.y,0f);
			currentPlane = (GameObject)ObjectInstantiator.Instantiate(this.LoadPlane(index),transform.position,Quaternion.Euler(344.2439f+planeRot.x,0,0+planeRot.z));
			currentPlane.transform.parent = this.transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0f,0f);
			camera.maxDistance = farViewAirplaneDistance;
			dualGun = true;		
		}

		if (currentSpawnPoint != CARRIERLEFT && currentSpawnPoint != CARRIERRIGHT) {
			if(OnNonCarrierSpawn!=null)
			{
				OnNonCarrierSpawn();
			}
		}
		// The rigidbody is removed after the spawn event has fired, so the model carries no
		// physics body of its own.
		Destroy(currentPlane.rigidbody);

		indexPlane = index;
		// Runs after indexPlane is set and currentPlane is parented, because CreateBomb reads the
		// type for its offset and reparents the bomb under currentPlane.
		InitBomb ();
		// The scale is doubled after the bomb is attached, so the bomb, as a child, is doubled in
		// size along with its offset.
		currentPlane.transform.localScale = Vector3.one * 2;
		indexPlane = index;
		propeller = (EngineManager)currentPlane.GetComponent (typeof(EngineManager));
		((PropellerManager)propeller).SetTexture (SmartFoxManager.paintId);
		((PropellerManager)propeller).CreatePilot ();
		// In Oculus mode the camera follows the model's head point whenever the prefab provides
		// one.
		if (SmartFoxManager.isOculus && propeller.oculusHeadp!=null) {
				camera.target = propeller.oculusHeadp;
		}

		propeller.dualGun = dualGun;
		if (lightPositionOrig == Vector3.zero) {
			lightRotationOrig = lightSource.rotation;
			lightPositionOrig = lightSource.position;
			camera.myOffset = lightSource.position - currentPlane.transform.position;
		} else {
			lightSource.rotation = lightRotationOrig;
			lightSource.position = lightPositionOrig;
		}
		
		ActivateShadow ();
		
		return propeller;
	}
	
	/// <summary>
	/// Acts only when the quality settings use projector shadows. It then retargets the
	/// CharacterShadow on the light to the current model and enables it. In any other case, or when
	/// no model exists yet, it leaves the shadow untouched.
	/// </summary>
	private void ActivateShadow()
	{
		if(QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.Projector)
		{
			//update target
			if(currentPlane==null)
			{
				return;
			}

			if(lightSource!=null)
			{
				CharacterShadow cs = lightSource.GetComponent<CharacterShadow>();
				if(cs!=null)
				{
					cs.target = currentPlane;
					cs.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the model through its EngineManager, toggles any held bomb the same way, and
	/// re-points the shadow.
	/// </summary>
	public void DisplayAirplane(bool show)
	{
		display = show;
		if (propeller != null) {
			propeller.DisplayAirplane (show);
		}
		if (bigBomb != null) {
			bigBomb.SetActiveRecursively (show);		}
		ActivateShadow ();
	}
	
}
