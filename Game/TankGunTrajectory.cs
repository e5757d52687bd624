/*
 * Player tank weapon. Start finds the camera holder and, on the airplane object, NetworkAirplane
 * and MovingAirplane, taking the latter's BombCamera. Fire spawns the muzzle effect and a shell,
 * hands the shell to that BombCamera through ResetBomb, sets its damage and launches it with dir ×
 * 9000 × distance. It then kicks the tank back with dir × −25000. FireWithNetwork fires locally
 * the same way and also sends the shot through NetworkAirplane.FireTank.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankGunTrajectory : MonoBehaviour , Weapon {

    private int layermarkValue;
    public int layermark {
        get {
            return layermarkValue;
        }
        set {
            layermarkValue = value;
        }
    }
	
	private NetworkAirplane network;
	public SetScreen mycamara;
	
	public BombCamera bombCamera;
	
	public GameObject tankBullet;
	
	public GameObject tankFireShot;
	
	public int power = 3;
	
	private List<GameObject> targets = new List<GameObject> ();
	
	public void AddTarget ( GameObject obj ) {
		targets.Add (obj);
	}

	
	public Rigidbody tank;
	// Use this for initialization
	void Start () {
		mycamara = GameObject.Find("cameraHolder").GetComponent<SetScreen> ();

		network = (NetworkAirplane) GameObject.Find ("airplane").GetComponent (typeof(NetworkAirplane));
		
		bombCamera = ( (MovingAirplane) GameObject.Find ("airplane" ).GetComponent (typeof(MovingAirplane)) ).bombCamera;
		
	}

	
	public void FireWithNetwork ( Vector3 pos, Vector3 dir, int layer, float distance, float damage ) {
		Fire ( pos, dir, layer, distance, damage );
		network.FireTank( pos, dir, distance, damage);
	}
	
	public void Fire ( Vector3 pos, Vector3 dir, int layer, float distance, float damage ) {
		GameObject shot = ObjectInstantiator.Instantiate ( tankFireShot, pos, Quaternion.identity ) as GameObject;
		
		GameObject bomb = Instantiate ( tankBullet, pos, Quaternion.LookRotation ( dir ) ) as GameObject;
		TankBombTrajectory btraj = bomb.GetComponent<TankBombTrajectory>();
		// ResetBomb fills an empty playerId from the connection and parents the shell under the
		// base game, and damage is set after it; ignoreCollision keeps the prefab value.
		btraj.ResetBomb( bombCamera );
		btraj.damage = damage;
		Destroy(bomb, 120f);

		bomb.rigidbody.MovePosition ( pos );
		
		bomb.rigidbody.AddForce( dir * 9000 * distance );
		// Recoil is applied opposite to dir and does not scale with distance.
		tank.AddForce ( dir * -25000 );
	}
		
}
