/*
 * Flies an AI aircraft along a list of waypoint transforms, chases the nearest target, fires and
 * drops bombs, and falls under physics once destroyed. Start builds the first route. When
 * following a target, the route is a single back waypoint. Otherwise it is the children of a
 * spline object, nearest first. Each Update picks the closest target and switches the route
 * between the target, the optional points and the spline. It fires when close and moves
 * targetwaypoint on inside the radius. FixedUpdate moves the rigidbody toward the current
 * waypoint. The isEnemy property keeps fireEnabled and the "airplane" object's enemies list in
 * step.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeekSteer : MonoBehaviour , Colisionable
{
    /// <summary>
    /// Orders transforms by their GameObject names, so the spline's child points always come back
    /// in the same order.
    /// </summary>
    private class NameComparer : IComparer<Transform>{
        public int Compare(Transform trA, Transform trB)
        {
            return trA.gameObject.name.CompareTo(trB.gameObject.name);
        }
    }

    /// <summary>
    /// Sorts transforms nearest first by squared distance to xform; only the Transform constructor
    /// gives it a point to measure from.
    /// </summary>
    private class VectorComparer : IComparer<Transform>
    {
        private Transform xform;

        public VectorComparer()
        {
        }

        public VectorComparer(Transform x)
        {
            xform = x;
        }

        public int Compare(Transform trA, Transform trB)
        {
            // Squared distances order the same as real distances because both are non-negative, so
            // no square roots are needed.
            return sqrDis(trA.position,xform.position).CompareTo(sqrDis(trB.position,xform.position));
        }
    }

    public GameObject splineFrontal;
    private GameObject bulletAudio;

    public ParticleEmitter smoke;
    private Transform splineTransform;
    public Transform backWaypoint;
    public GUIText title;
    /// <summary>
    /// Earliest Time.time of the next shot; Start sets it 3 seconds ahead, so there is no firing
    /// right after spawn.
    /// </summary>
    private float nextFire;

    /// <summary>
    /// Starts at 0, so the first bomb can drop as soon as an optional point is reached.
    /// </summary>
    private float nextBomb;
    /// <summary>
    /// FixedUpdate divides this by 3.6 for the speed cap: 169.2 / 3.6 = 47 units per second.
    /// </summary>
    public float maxSpeed = 169.2f;
    public float hitsToDie = 1f;
    /// <summary>
    /// Start copies hitsToDie here, and gotHit starts smoke once health falls to half of it.
    /// </summary>
    private float originalHitsToDie = 1f;
    public List<Transform> waypoints = new List<Transform>();
    private List<Transform> splines = new List<Transform>();
    private List<Transform> optional = new List<Transform>();
    public bool loop;
    /// <summary>
    /// Start squares this, so 1.5 becomes 2.25, to match the squared distances from sqrDis.
    /// </summary>
    public float waypointRadius = 1.5f;
    public bool followTarget = true;
    private Vector3 currentHeading;
    private Vector3 targetHeading;
    /// <summary>
    /// Index into waypoints. It is reset to 0 whenever the list is cleared, and Update keeps it
    /// inside the list when moving it on.
    /// </summary>
    private int targetwaypoint;
    private Transform xform;

    public Transform target;

    public List<Transform> targets = new List<Transform>();
    public bool fireEnabled = true;
    private Rigidbody rigidmember;
    public GunTrajectory bullet;

    private Vector3 velocity = Vector3.zero;

    public GameObject bomb;

    private bool crashPriv;
    private bool displayTitle;
    private VectorComparer vectorComparer;
    private bool showTitle;
    /// <summary>
    /// Setting true also clears isEnemy, which stops firing and removes the plane from the enemies
    /// list; setting false restores neither.
    /// </summary>
    public bool crashed
    {
        get
        {
            return crashPriv;
        }
        set
        {
            crashPriv = value;
            if (crashPriv)
            {
                isEnemy = false;
            }
        }
    }
    /// <summary>
    /// Backed by fireEnabled, and the setter only acts when the value changes. A plane turned back
    /// on while inactive is not added here, because OnEnable adds it when it becomes active; this
    /// keeps it from being added twice.
    /// </summary>
    private bool isEnemy
    {
        get
        {
            return fireEnabled;
        }
        set
        {
            if (!value)
            {
                if (fireEnabled)
                {
                    MovingAirplane mp = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
                    mp.enemies.Remove(gameObject);
                    fireEnabled = false;
                }
            }
            else
            {
                if (!fireEnabled)
                {
                    if (gameObject.activeSelf)
                    {
                        MovingAirplane mp = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
                        mp.enemies.Add(gameObject);
                    }
                    fireEnabled = true;
                }
            }
        }
    }


    public string getName()
    {
        return null;
    }

    public string getId()
    {
        return null;
    }

    //Kind of awake
    public void OnEnable()
    {
        // Together with OnDisable this keeps the player's enemies list down to active planes that
        // can still fire.
        if (isEnemy)
        {
            MovingAirplane mp = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
            mp.enemies.Add(gameObject);
        }
    }

    public void BeginSmoke()
    {
        if (smoke != null)
        {
            // Only switches emission on if it is off, so repeated hits below half health change
            // nothing.
            if (!smoke.emit)
            {
                smoke.emit = true;
            }
        }
        
    }
    /// <summary>
    /// The crashed guard makes repeat calls do nothing, and setting crashed first also takes the
    /// plane off the enemies list.
    /// </summary>
    public void Explode()
    {
        if (crashed)
        {
            return;
        }

        crashed = true;

        // Velocity needs to be divided by deltaTime, because it is added to
        // position, not to position_next_step.
        rigidmember.velocity = velocity / Time.deltaTime;

        // Low drag plus gravity lets the wreck fall along its last direction; FixedUpdate stops
        // steering it from now on.
        rigidmember.drag = 0.1f;
        rigidmember.useGravity = true;

        if(smoke != null)
        {
            smoke.emit = false;
            smoke.ClearParticles();
        }

        
        // The object's own emitter is switched on at the moment of destruction, separate from the
        // smoke emitter.
        if (particleEmitter != null)
        {
            particleEmitter.emit = true;
        }
    }
	
    /// <summary>
    /// Health drops by power. At zero or below the plane explodes, and at half or below it smokes.
    /// Example: 4 health and hits of 1 give 3, then 2, which reaches 4/2 and starts smoke, then an
    /// explosion at 0.
    /// </summary>
    public void gotHit(float power)
    {
       
        hitsToDie -= power;
        if (hitsToDie <= 0f)
        {
            Explode();
        }
        else if (hitsToDie <= originalHitsToDie/2f){
            BeginSmoke();
        }
    }

    /// <summary>
    /// Same as the one-argument version; where is not used.
    /// </summary>
    public void gotHit(float power, string where)
    {
        hitsToDie -= power;
        if (hitsToDie <= 0f)
        {
            Explode();
        }
        else if (hitsToDie <= originalHitsToDie / 2f)
        {
            BeginSmoke();
        }
    }

    /// <summary>
    /// Any bomb hit destroys the plane at once, whatever the damage.
    /// </summary>
    public void gotBombed(string byWho, float damage)
    {
        Explode();
    }

    /// <summary>
    /// Needs Start to have run, for xform. The bomb appears 5 units below the plane in local space
    /// and ignores objects with this plane's tag. It is destroyed after 120 seconds.
    /// </summary>
    public void dropBomb()
    {
        GameObject bombins = (GameObject)Instantiate(bomb, xform.TransformPoint(0, -5f, 0), xform.rotation);
        ((BombTrajectory)bombins.GetComponent(typeof(BombTrajectory))).ignoreCollision = this.gameObject.tag;
        Destroy(bombins, 120);
    }
    protected void Start()
    {
        originalHitsToDie = hitsToDie;
        if (title != null)
        {
            if (title.text == "Enemy")
            {
                title.material.color = Color.red;
            }
            else
            {
                title.material.color = Color.blue;
            }
        }
        if (followTarget)
        {
            // The clone replaces the field, so the repositioning in Update moves this plane's own
            // copy of the spline.
            splineFrontal = (GameObject)GameObject.Instantiate(splineFrontal, new Vector3(-2.813105f, -6.086579f, 73.87715f), Quaternion.identity);
        }
        splineTransform = splineFrontal.transform;
        // Reparenting to the plane's parent keeps the spline from moving with the plane itself.
        splineTransform.parent = transform.parent;
        splines = GetGameObjectTransforms(splineFrontal);


        if (followTarget && target == null)
        {
            if (GameObject.Find("airplane") != null)
            {
                target = GameObject.Find("airplane").transform;
            }
        }
		
		
        bullet = (GunTrajectory)GameObject.Find("enemygun").GetComponent(typeof(GunTrajectory));

        xform = transform;
        bulletAudio = (GameObject)Instantiate(GameObject.Find("gunSound"), xform.position,xform.rotation);
        bulletAudio.transform.parent = transform;

        // Has to come after xform is set, since the comparer measures from it.
        vectorComparer = new VectorComparer(xform);

        rigidmember = rigidbody;
        currentHeading = xform.forward;
        targetwaypoint = 0;
        nextFire = Time.time + 3f;
        if (followTarget)
        {
            // The lone back waypoint is a placeholder; Update swaps it for the target once the
            // target is in range.
            AddTransforms(backWaypoint);
        }
        else
        {
            splines.Sort(vectorComparer);
            AddTransforms(splines);
            SmartFoxManager.Log("added splines:"+splines.Count+" waypoints:"+waypoints.Count);
        }
        // Squared once here; every later check compares it with sqrDis values.
        waypointRadius = waypointRadius * waypointRadius;
    }

    /// <summary>
    /// Needs a non-empty waypoints list. It swaps the last entry, usually the target or back
    /// waypoint, for a new tail.
    /// </summary>
    public void ReplaceLastTransforms(List<Transform> o)
    {
        waypoints.RemoveAt(waypoints.Count - 1);
        waypoints.AddRange(o);
    }

    public void ReplaceLastTransforms(Transform o)
    {
        waypoints.RemoveAt(waypoints.Count - 1);
        waypoints.Add(o);
    }

    public void AddTransforms(List<Transform> o)
    {
        waypoints.AddRange(o);
    }

    public void AddTransforms(Transform o)
    {
        waypoints.Add(o);
    }

    /// <summary>
    /// Inserts o before the first entry that is farther away. Example: stored distances 4 and 9 and
    /// a new one of 6 give index 1. The order only holds for the position at insert time, so
    /// readers sort again.
    /// </summary>
    public void AddOptional(Transform o)
    {
        for (int i = 0; i < optional.Count; ++i)
        {
            if (sqrDis(xform.position,o.position) < sqrDis(xform.position, optional[i].position))
            {
                optional.Insert(i, o);
                return;
            }
        }
        optional.Add(o);
    }

    public void RemoveOptional(Transform o)
    {
        optional.Remove(o);
    }

    public Transform GetFirstOptional()
    {
        
        // Sorted again because the plane has moved since the points were added; it throws if the
        // list is empty.
        optional.Sort(vectorComparer);
        return optional[0];
    }

    /// <summary>
    /// Returns the child transforms without the root itself, sorted by name; a null object gives an
    /// empty list.
    /// </summary>
    public List<Transform> GetGameObjectTransforms(GameObject o)
    {
        List<Transform> transforms = new List<Transform>();
        if (o != null)
        {
            Component[] components = o.GetComponentsInChildren(typeof(Transform));
            foreach (Transform t in components)
            {
                if (t != o.transform)
                {
                    transforms.Add(t);
                }
            }
            transforms.Sort(new NameComparer());
        }
        return transforms;
    }
	
    private bool IsAtTarget(Transform t)
    {
        if (t == target)
            return true;
		for (int i=0;i<targets.Count;++i){
			if (t == targets[i])
				return true;
		}
		return false;
    }

    public void ReplaceTarget(Transform t)
    {
        // The current waypoint is only swapped when it is null or already a target, so a spline or
        // optional leg is not cut short.
        if ((waypoints[targetwaypoint] == null )|| IsAtTarget(waypoints[targetwaypoint]))
            waypoints[targetwaypoint] = t;
        target = t;
    }

    /// <summary>
    /// The route becomes the optional points; if there are none, Update and FixedUpdate do nothing
    /// until waypoints are added.
    /// </summary>
    public void RemoveTarget()
    {
        target = null;
        waypoints.Clear();
        targetwaypoint = 0;
        AddTransforms(optional);

    }

    protected void FixedUpdate()
    {
        if (crashed)
        {
            return;
        }

        if (waypoints.Count == 0)
            return;


        // The plane holds still once it is inside the radius of the last waypoint.
        if (targetwaypoint >= waypoints.Count - 1 && sqrDis(xform.position, waypoints[targetwaypoint].position) <= waypointRadius)
        {
            return;
        }

        targetHeading = waypoints[targetwaypoint].position - xform.position;
        // Turns gradually: at a deltaTime of 0.02 the heading moves 8% of the way toward the
        // waypoint each step.
        currentHeading = Vector3.Lerp(currentHeading, targetHeading, Time.deltaTime * 4f);

        // Target speed per step: a third of the distance, clamped between 13.9 and 47, times
        // deltaTime. Example: 90 units away gives 30, then 0.6 at a deltaTime of 0.02.
        float step = Mathf.Clamp(targetHeading.magnitude / 3f, 13.9f, maxSpeed / 3.6f) * Time.deltaTime;
        float direction = 1f;
        float v = velocity.magnitude;
        // The speed moves by deltaTime each step, up when below step and down when above it, so it
        // changes smoothly instead of jumping.
        if (v > step)
        {
            direction = -1f;
        }
        velocity = currentHeading.normalized * (v + direction * Time.deltaTime);

        rigidmember.MovePosition(rigidmember.position + velocity);
    }

    private static float sqrDis(Vector3 a, Vector3 b)
    {
        float differenceX = a.x - b.x;
        float differenceY = a.y - b.y;
        float differenceZ = a.z - b.z;
        return differenceX * differenceX +
               differenceY * differenceY +
               differenceZ * differenceZ;
    }

    public void ClearWaypoints()
    {
        waypoints.Clear();
        targetwaypoint = 0;
    }

    /// <summary>
    /// Also hides the title, so a disabled plane leaves no floating label.
    /// </summary>
    private void OnDisable()
    {
        if (isEnemy)
        {
            MovingAirplane mp = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
            mp.enemies.Remove(gameObject);
        }
        if (title != null)
        {
            title.gameObject.SetActive(false);
        }

    }

    // A struct returned when there is the need to compare
    // all targets of enemy
    struct Closest
    {
        public Transform target;
        public float distance;
    }
    /// <summary>
    /// Returns the nearest non-null entry of targets with its squared distance. If targets is
    /// empty, target is used and must not be null. If every entry is null, target comes back with
    /// float.MaxValue.
    /// </summary>
    private Closest getClosestTarget()
    {
        Closest best;
        best.target = target;
        best.distance = float.MaxValue;
        if (targets.Count == 0)
        {
            best.distance = sqrDis(xform.position, target.position);
        }
        else
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i] != null)
                {
                    float distance = sqrDis(xform.position, targets[i].position);
                    if (distance < best.distance)
                    {
                        best.distance = distance;
                        best.target = targets[i];
                    }
                }
            }
        }
        return best;
    }

    protected void Update()
    {
        // A crashed plane or an empty route hides its title and skips all steering, firing and
        // bombing.
        if (crashed||waypoints.Count==0)
        {
            if (title != null)
            {
                title.active = false;
            }
            return;
        }
        if (displayTitle)
        {
            if (title != null)
            {
                // A point 1.5 units above the plane in viewport space. z > 0 means it is in front
                // of the camera, and GUIText takes viewport x and y directly.
                Vector3 position = Camera.main.WorldToViewportPoint(xform.position + Vector3.up * 1.5f);
                if (position.z > 0)
                {
                    showTitle = true;
                    title.transform.position = new Vector2(position.x, position.y);
                }
                else
                {
                    showTitle = false;
                }

            }
        }


        //Fisico math
        xform.LookAt(xform.position + currentHeading);

        // The default squared distance when there is no target. It is above the 9000000 chase
        // limit, so the plane will not chase.
        float targetDistance = 10000000f;
        if (target != null)
        {
            Closest closest = getClosestTarget();
            target = closest.target;
            targetDistance = closest.distance;
        }

        // Squared bounds: the title shows at distances between about 224 and 707 units. It takes
        // effect in the next frame's placement above.
        displayTitle = targetDistance < 500000 && targetDistance > 50000;
        if (title != null)
        {
            title.active = displayTitle && showTitle;
        }

        if (optional.Count > 0)
        {
            // If the optional point is closer than the target, or is over 300 units away without
            // autoBot, a target leg becomes the optional route. Otherwise an optional leg goes
            // back to the target. optional is only sorted here while heading for the target.
            float optionalDistance = 0f;
            if (target != null && waypoints[targetwaypoint] == target)
            {
                optional.Sort(vectorComparer);
                optionalDistance = sqrDis(xform.position, optional[0].position);
            }
            else
            {
                optionalDistance = sqrDis(xform.position, optional[0].position);
            }
            if (optionalDistance < targetDistance)
            {
                if (waypoints[targetwaypoint] == target)
                {
                    waypoints.Clear();
                    targetwaypoint = 0;
                    AddTransforms(optional);
                }
            }
            else if (!SmartFoxManager.autoBot && optionalDistance>300*300){
                if (waypoints[targetwaypoint] == target)
                {
                    waypoints.Clear();
                    targetwaypoint = 0;
                    AddTransforms(optional);
                }
            }
            else
            {
                if (target != null)
                {
                    if (optional.Contains(waypoints[targetwaypoint]))
                    {
                        waypoints.Clear();
                        targetwaypoint = 0;
                        AddTransforms(target);
                    }
                }
            }
        }
		
		
		//Enemies defined as >3000f are too far and will follow default waypoints (AI circuit)
        if (followTarget && targetDistance < 9000000f)
        {
            // Keeps the target as the last waypoint while it is within 3000 units.
            if (waypoints[waypoints.Count - 1] != target)
            {
                ReplaceLastTransforms(target);
            }
            if (waypoints[targetwaypoint] == target)
            {
                if (targetDistance < 1000f)
                {
					// Within about 31.6 units the spline is placed on the target, facing its
					// horizontal forward with a random roll. The target waypoint becomes the
					// spline points followed by the target, so the plane flies the pattern and
					// then resumes the chase.
					Vector3 downTop=(-Vector3.up);
                   

						RaycastHit hit;
						float groundHeight = 0;
						if ( Physics.Raycast( target.position , downTop, out hit, Mathf.Infinity, 1 << 8 ) )
						{
								groundHeight = Mathf.Max(hit.distance,0);
						}
						// The raycast on layer 8 finds ground below the target. Within 100 units
						// the roll is kept to 0 to -180 degrees, and otherwise it can be any angle
						// up to 360.
						if (groundHeight < 100f)
						{
							 splineTransform.rotation = Quaternion.LookRotation(Vector3.Scale(target.forward, new Vector3(1, 0, 1))) *
								Quaternion.AngleAxis(-Random.Range(0f, 180f), Vector3.forward);
						splineTransform.position = target.position;
						}
						else
						{
						 splineTransform.position = target.position;
						 splineTransform.rotation = Quaternion.LookRotation(Vector3.Scale(target.forward, new Vector3(1, 0, 1))) *
						Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
						}

                    ReplaceLastTransforms(splines);
                    AddTransforms(target);
                }
                else if (targetDistance < 10000f)
                {
                    // Between about 31.6 and 100 units it fires along its heading at random gaps
                    // of 0.2 to 1.5 seconds, and only while fireEnabled.
                    if (Time.time > nextFire && fireEnabled)
                    {
                        nextFire = Time.time + UnityEngine.Random.Range(0.2f, 1.5f);
                        bullet.Fire(transform.TransformPoint(0, 0.87f, 2), currentHeading.normalized, -2049, 1f, 1f);
                        if (SmartFoxManager.Instance.listenFX)
                        {
                            bulletAudio.audio.Play();
                        }
                    }
                }
            }
        }
        else
        {
            if (target != null )
            {
                // When out of range, the target tail goes back to backWaypoint, so the plane
                // returns to its default route.
                if (waypoints[waypoints.Count - 1] == target)
                {
                    ReplaceLastTransforms(backWaypoint);
                }
            }
        }
        float distanceToWaypoint = sqrDis(xform.position, waypoints[targetwaypoint].position);
        if (distanceToWaypoint <= waypointRadius)
        {
            // Reaching the nearest optional point drops a bomb, with at least 2 seconds between
            // drops.
            if (optional.Count > 0 && Time.time > nextBomb && waypoints[targetwaypoint] == optional[0])
            {
                nextBomb = Time.time + 2f;
                dropBomb();
            }
        }
        if (distanceToWaypoint <= waypointRadius)
        {
            if (!loop)
            {
                // Without loop the index stays on the last waypoint, where FixedUpdate then holds;
                // with loop it wraps to 0.
                targetwaypoint = Mathf.Min(targetwaypoint + 1, waypoints.Count - 1);
            }
            else
            {
                targetwaypoint++;
                if (targetwaypoint >= waypoints.Count)
                {
                    targetwaypoint = 0;
                }
            }
           
        }

    }
}
