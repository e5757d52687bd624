/*
 * Drives a fired tank shell. While enabled, it casts a ray each frame up to 30 units along its
 * rigidbody velocity. A ray hit whose collider tag differs from ignoreCollision, or any trigger
 * entry, runs one blast check at the impact point. The blast gathers colliders in a sphere of
 * radius 7 × damage, reports the local player's hit to the camera holder's SetScreen, and passes
 * damage to Colisionable components. It also pushes rigidbodies and, once anything counted as hit,
 * disables the shell, spawns the explosion and destroys it. ResetBomb hands the shell to a
 * BombCamera, which is notified from both the blast and OnDestroy.
 */
using UnityEngine;

public class TankBombTrajectory : MonoBehaviour {
	
	public bool bombEnabled = true;
	
	public GameObject explosion;

	public SetScreen mycamara;
	
	private NetworkAirplane network;
	
	public string ignoreCollision;
	
	public float damage = 1;

	public string playerId;
	
	public BombCamera bombCamera;
	
	private void Awake() {

		// Both lookups go by object name, so objects named cameraHolder and airplane must exist
		// when the shell is created.
		mycamara = GameObject.Find("cameraHolder").GetComponent<SetScreen> ();
		network = (NetworkAirplane) GameObject.Find ("airplane").GetComponent (typeof(NetworkAirplane));
		
		// A null or whitespace-only id falls back to the local user's numeric id, so user 17
		// becomes "17". Offline the id stays as it was.
		if (playerId == null || playerId.Trim() == string.Empty) {
			if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
				playerId = "" + SmartFoxManager.Connection.MySelf.Id;
			}
		}
	}
	
	public void ResetBomb(BombCamera bombCamera) {

		// IsNullOrEmpty is used here, so unlike Awake a whitespace-only id is kept.
		if (string.IsNullOrEmpty(playerId) && SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
			playerId = "" + SmartFoxManager.Connection.MySelf.Id;
		}
		
		this.bombCamera = bombCamera;
		// The shell is moved under the base game object before the camera starts following it.
		transform.parent = BaseSceneManager.Instance.baseGame.transform;
		bombCamera.FollowBomb ( this );
	}
	
	void OnDestroy() {
		// This also covers shells removed by the timed Destroy without ever hitting anything.
		if ( bombCamera != null ) {
			bombCamera.Exploded ( this );
		}

	}
	
	void reactCollision (Vector3 pos)
	{
	    // The shell detonates only if something in range counts as hit: terrain, a non-bridge
	    // building, the local player or a Colisionable.
	    bool hit = false;

		// The radius scales with damage: damage 1 gives 7 units and damage 2 gives 14.
		Collider[] cols = Physics.OverlapSphere ( pos, 7 * damage );

		// Carriers receive at most one gotBombed per blast, however many carrier-tagged colliders
		// fall inside the sphere.
		bool carrierHit = false;
	    for ( int i = 0; i < cols.Length; i++ ) {
	        Collider col = cols[i];
	        if ( col == null || col.gameObject == gameObject ) { // this == bomb 
	            continue;
	        }
	        Rigidbody rb  = col.attachedRigidbody;
	        GameObject go = col.gameObject;
	        switch (go.tag) {
				case "terrain":
				case "building":
					// A terrain or building collider whose parent name does not start with
					// "bridge" counts as a hit and skips the damage and force steps through
					// continue. Bridge parts fall through and are treated as possible
					// Colisionables. These tags need a non-null parent.
					if (!go.transform.parent.name.StartsWith("bridge")) {
						hit = true;
						continue;
					}
					break;
	            case "myself" :

					// Online, the local player is reported only when NetworkAirplane does not list
					// its own id as immune; offline it is always reported. Either way the shell
					// counts as hit.
					if ( SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected ) {
						if (!network.IsImmune("" + SmartFoxManager.Connection.MySelf.Id)) {
							if ( mycamara == null ) {
								mycamara = GameObject.Find("cameraHolder").GetComponent<SetScreen> ();
							}
		                	mycamara.gotBombed(pos, this.playerId );
						}
					} else {
						if ( mycamara == null ) {
							mycamara = GameObject.Find("cameraHolder").GetComponent<SetScreen> ();
						}
	                	mycamara.gotBombed(pos, this.playerId );
					}

	                hit = true;
	                break;
	            default:
	                break;
	        }
			Colisionable colisionable;

			// When ignoreCollision is set, colliders with that tag and every carrier-tagged
			// collider take no damage. With null or empty, every collider except the local
			// player's is considered. For example, TankGun sets "enemy".
			if ( go.tag != "myself" && ( ignoreCollision == null || ignoreCollision == string.Empty || ( !go.tag.StartsWith("carrier") && ignoreCollision != go.tag ) ) ) {  // avoid self destruction
				// Named aircraft parts and carrier parts with a rigidbody take their Colisionable
				// from the rigidbody's object, so a hit on any part damages the whole body. Other
				// objects must carry Colisionable themselves.
				if ( rb != null && ( go.name == "engine"
					|| go.name.StartsWith("wing" )
					|| go.name == "chasis" 
					|| go.name == "tail" 
					|| go.name == "canope" 
					|| go.name.StartsWith("preParachuter")
					|| go.tag.StartsWith("carrier") )  ) {
				    colisionable = (Colisionable) rb.gameObject.GetComponent(typeof(Colisionable));
				    if ( colisionable != null ) {
						if ( SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected ) {
							if ( !network.IsImmune ( colisionable.getId() ) ) {
								if ( go.tag.StartsWith("carrier")) {
									if ( ! carrierHit ) {
										colisionable.gotBombed( playerId, damage );    
									}
									carrierHit = true;
								} else {
									colisionable.gotBombed( playerId, damage );
								}
	        				}
						} else {
							colisionable.gotBombed( playerId, damage );
						}
				        // hit is set even when the target was immune, so immune targets still make
				        // the shell explode.
				        hit = true;
				    }
				} else {
					colisionable = (Colisionable) go.GetComponent( typeof(Colisionable) );
					if ( colisionable != null ) {
						if ( SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected ) {
							if ( !network.IsImmune ( colisionable.getId() ) ) {
							    colisionable.gotBombed( playerId, damage );
							} 
						} else {
							colisionable.gotBombed( playerId, damage );
						}
					    hit = true;
					}
				}
			}
	        // VelocityChange ignores mass: speed change 5, radius 10, upward modifier 2. Because
	        // hit is never reset inside the loop, once any collider counts as hit, every later
	        // non-enemy rigidbody is pushed as well.
	        if ( hit && rb != null && go.tag != "enemy" ) {
	            rb.AddExplosionForce( 5, pos, 10, 2, ForceMode.VelocityChange );
	        }
	    }
	    if ( hit ) {
			// Disabling first stops Update and OnTriggerEnter from running another blast before
			// Destroy takes effect at the end of the frame.
			bombEnabled = false;
	       	if ( bombCamera != null ) {
	       		bombCamera.Exploded(this);
	       	}
			GameObject ex = ObjectInstantiator.Instantiate ( explosion, pos, Quaternion.identity ) as GameObject;
			// The sound plays only with effects audio on, and the explosion prefab must carry an
			// AudioSource.
			if ( SmartFoxManager.Instance.listenFX ) {
				ex.audio.Play();
			}
	    	Destroy (gameObject );
	    }
	}
	
    void Update() {
		if (!bombEnabled) {
			return;
		}
        RaycastHit hit;
        // The blast is placed at the ray point, which can be up to 30 units ahead of the shell.
        if ( Physics.Raycast(transform.position, rigidbody.velocity, out hit, 30 ) ) {
			if ( ignoreCollision == null  || ignoreCollision != hit.collider.gameObject.tag ) {
            	reactCollision ( hit.point ) ;
			}
        }
    }
    
    void OnTriggerEnter(Collider col) {
    	if (!bombEnabled) {
			return;
		}
		
    	// The trigger path has no contact point, so the shell's own position is used.
    	reactCollision ( transform.position );
    	
    }

}
