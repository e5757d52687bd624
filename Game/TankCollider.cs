/*
 * Destructible tank prop. At start it registers with the airplane's MovingAirplane distance list.
 * Gun hits wear down a 5-point budget, while any bomb wrecks it outright; once wrecked it emits
 * particles, then after 30 seconds unregisters and destroys itself.
 */
using UnityEngine;

public class TankCollider : MonoBehaviour, Colisionable {
	
	private MovingAirplane movingAirplane;
	
	public bool destroyed;

	/// <summary>
	/// Remaining hit points: three hits of power 2 give 5 − 6 = −1, so the third hit wrecks it.
	/// </summary>
	private float count = 5;
	
	void Start() {

		movingAirplane = (MovingAirplane) GameObject.Find ("airplane").GetComponent (typeof(MovingAirplane));
		movingAirplane.AddDistanceObject ( gameObject );
	}
	
    public string getName()
    {
        return null;
    }

    public string getId()
    {
        return null;
    }

    public void gotHit( float power ) {
		count -= power;
        if ( count <= 0 ) {
            particleEmitter.emit = true;
            destroyed = true;
            Invoke ( "Killed", 30 );
        }
    }

	public void gotHit( float power, string where ) {
		count -= power;
		if ( count <= 0 ) {
			particleEmitter.emit = true;
			destroyed = true;
			Invoke ( "Killed", 30 );
		}
	}
	
	public void Killed() {
		movingAirplane.RemoveDistanceObject ( gameObject );
		Destroy ( gameObject );
	}
	
	public void gotBombed( string byWho, float damage ) {
		// Bombs ignore damage. The destroyed guard keeps a bomb from scheduling Killed a second
		// time.
		if ( destroyed ) {
			return;
		}
        particleEmitter.emit = true;
        destroyed = true;
        Invoke ( "Killed", 30 );
	}
}
