/*
 * Fires a tank shell. A muzzle effect appears 3 units along the cannon's forward axis, and a shell
 * is spawned at pos facing dir. The shell is set up as an enabled, non-kinematic
 * TankBombTrajectory that ignores enemy-tagged colliders and carries the shooter id and damage. It
 * is pushed with force dir × 9000 × distance and destroyed after 120 seconds if it has not
 * exploded.
 */
using UnityEngine;

public class TankGun : MonoBehaviour {
	
	public Transform canon;
	public SetScreen mycamara;
	
	public GameObject tankBullet;
	
	public GameObject tankFireShot;
	
	public string playerName;
	public string id;
	/// <summary>
	/// Bitmask covering every layer except 11; Start sets it again.
	/// </summary>
	public int layermark = ~(1 << 11);
	
	// Use this for initialization
	void Start () {
		GameObject go = GameObject.Find ("cameraHolder");
		if ( go == null ) {
			return;
		}
		mycamara = go.GetComponent<SetScreen>();
		
		layermark = ~(1 << 11);
	}
	

	public void Fire ( Vector3 pos, Vector3 dir, string playerId, float distance, float damage ) {
		
		Vector3 srcShotPos = canon.TransformPoint ( 0, 0, 3 );
		GameObject shot = ObjectInstantiator.Instantiate ( tankFireShot, srcShotPos, Quaternion.identity ) as GameObject;
		
		GameObject bomb = ObjectInstantiator.Instantiate ( tankBullet, pos, Quaternion.LookRotation ( dir ) ) as GameObject;
		TankBombTrajectory btraj = bomb.GetComponent<TankBombTrajectory>();
		btraj.rigidbody.isKinematic = false;
		btraj.bombEnabled = true;
		// Concatenating with "" turns a null playerId into an empty string.
		btraj.playerId = "" + playerId;
		btraj.ignoreCollision = "enemy";
		btraj.damage = damage;
		btraj.rigidbody.MovePosition ( pos );
		
		// With the default force mode, a unit dir and distance 1 apply 9000 for one physics step,
		// so the resulting speed depends on the shell's mass.
		btraj.rigidbody.AddForce( dir * 9000 * distance );
		Destroy(bomb, 120f);
		
	}
	
	
}
