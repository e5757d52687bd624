/*
 * Steers an allied aircraft along a list of waypoints, and as a Colisionable it takes damage from
 * hits and bombs. Start makes a name-ordered set of evasion points from an instantiated spline,
 * appends backWaypoint and squares waypointRadius. Update chooses what the current waypoint is
 * (optional points, the followed target or inserted evasion points), fires or bombs when close,
 * and advances targetwaypoint. FixedUpdate moves the rigidbody toward that waypoint. IsProtected
 * reports arrival at the last waypoint, and M6Script uses it as its win check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SeekProtection : MonoBehaviour , Colisionable{

	public AudioSource audioRotor=null;
	public ParticleEmitter pe=null, smoke=null;
	
	public GameObject splineFrontal=null;
	private Transform splineTransform;
	private Transform airplane=null;
	public Transform backWaypoint=null;
	public GUIText title=null;
	
	/// <summary>
	/// These hold Time.time values; no new shot or bomb is allowed before them.
	/// </summary>
	private float nextFire=0,nextBomb=0;
	
	public GameObject[] enemies;
	
	public float maxSpeed = 169.2f;
	public int maxBombs = 2;
	public bool loop = false;
	private Vector3 currentHeading;
	private Vector3 targetHeading;
	private int targetwaypoint = 0;
	private Transform xform;
	public Transform target;
	/// <summary>
	/// Remaining health. Each hit subtracts its power: at 10 or less smoke starts, and at 0 or less
	/// the aircraft explodes.
	/// </summary>
	public float hitsToDie=1;
	private Rigidbody rigidmember;
	public List<Transform> waypoints = new List<Transform>();
	private List<Transform> splines= new List<Transform>();
	/// <summary>
	/// Kept ordered nearest first by squared distance when points are added without ignoreDistance,
	/// or when vectorComparer sorts the list.
	/// </summary>
	private List<Transform> optional= new List<Transform>();
	/// <summary>
	/// Entered as a plain distance, but squared in Start, so it is compared with squared distances
	/// from then on.
	/// </summary>
	public float waypointRadius = 1.5f;
	private Vector3 velocity=Vector3.zero;
	public bool followTarget=true;
	public bool fireEnabled=true;
	
	public GunTrajectory bullet=null;
	public GameObject bomb;
	public bool crashed=false;
	private bool displayTitle=false;
	
	VectorComparer vectorComparer;
	
	private bool showTitle;

	public string getName(){
		return null;
	}	
	public string getId(){
		return null;
	}

	/// <summary>
	/// Runs only once, because crashed makes later calls return. Gravity then lets the body fall,
	/// and Update and FixedUpdate stop steering.
	/// </summary>
	public void Explode(){
		if(crashed){
			return;
		}
		crashed=true;
		
		rigidmember.useGravity=true;
		if(smoke!=null){
			smoke.emit=false;
			smoke.ClearParticles();
		}
		if(pe!=null){
			pe.emit=true;
		}
		
		
		if(audioRotor.isPlaying){
			audioRotor.Stop();
		}
	}
		
	public void BeginSmoke(){
		if(smoke!=null && !smoke.emit){
			smoke.emit=true;
		}
	}
	
	/// <summary>
	/// Every hit also forces an evasion unless one is already under way. For example, hitsToDie 12
	/// hit with power 3 leaves 9, which starts smoke and inserts the evasion points.
	/// </summary>
	public void gotHit(float power){
		if(crashed){
			return;
		}
		hitsToDie-=power;
		SmartFoxManager.Log("allied hit, hits left:"+hitsToDie);
		if(hitsToDie<=0){
			Explode();
		}
		else if(hitsToDie<=10){
			BeginSmoke();
		}
		Evade(true);
	}
	public void gotHit(float power,string where){
		if(crashed){
			return;
		}
		hitsToDie-=power;
		SmartFoxManager.Log("allied hit, hits left:"+hitsToDie);
		if(hitsToDie<=0){
			Explode();
		}
		else if(hitsToDie<=10){
			BeginSmoke();
		}
		Evade(true);
	}
	
	/// <summary>
	/// A bomb always destroys the aircraft, whatever its damage.
	/// </summary>
	public void gotBombed(string byWho,float damage){
		Explode();
	}
	
	public void dropBomb() {
		// The bomb spawns 5 units below the aircraft in local space, skips collisions with this
		// aircraft's tag, and is destroyed after 15 seconds.
		GameObject projectile =(GameObject) Instantiate(bomb, xform.TransformPoint(0, -5f, 0), xform.rotation);
		BombTrajectory bombA=(BombTrajectory)projectile.GetComponent(typeof(BombTrajectory));
		bombA.ignoreCollision=base.gameObject.tag;
		Destroy(projectile, 15.0f);
	}
	
	protected void Start() {
		if(title!=null){
			title.material.color = Color.blue;
		}
		if(SmartFoxManager.Instance.listenEngine){
			audioRotor.Play();
		}
		// The spline template is replaced by an instance under this aircraft's parent, and that
		// instance's child transforms become the evasion points.
		splineFrontal=(GameObject)ObjectInstantiator.Instantiate(splineFrontal,new Vector3(-2.813105f,-6.086579f,73.87715f),Quaternion.identity);
		splineTransform=splineFrontal.transform;
		splineTransform.parent=transform.parent;
		
		splines=GetGameObjectTransforms(splineFrontal);
		
		if(followTarget && target==null && GameObject.Find("airplane")!=null) {
			target = GameObject.Find("airplane").transform;
		}
		else{
			// When a target is followed, airplane stays unset. Update only reads airplane when
			// followTarget is off.
			this.airplane= GameObject.Find("airplane").transform;
		}
		if(fireEnabled){
			this.bullet=(GunTrajectory) GameObject.Find("enemygun").GetComponent( typeof(GunTrajectory) );
		}
		this.xform = transform;
		this.vectorComparer = new VectorComparer(xform);
		this.rigidmember = rigidbody;
		this.currentHeading = xform.forward;
		targetwaypoint = 0;
		// The first shot can come no sooner than three seconds after start.
		nextFire=Time.time+3.0f;
		
		AddTransforms(backWaypoint);
		
		// From here on, waypointRadius is a squared distance.
		waypointRadius=waypointRadius*waypointRadius;
	}
	
	/// <summary>
	/// Precondition: waypoints must not be empty, or RemoveAt(-1) throws.
	/// </summary>
	public void ReplaceLastTransforms(List<Transform> o){
		waypoints.RemoveAt(waypoints.Count - 1);
		waypoints.AddRange(o);
	}
	
	public void ReplaceLastTransforms(Transform o){
		waypoints.RemoveAt(waypoints.Count - 1);
		waypoints.Add(o);
	}
	
	public void AddTransforms(List<Transform> o){
		waypoints.AddRange(o);
	}
	
	public void AddTransforms(Transform o){
		waypoints.Add(o);
	}
	
	/// <summary>
	/// Keeps optional sorted by squared distance from this aircraft at insertion time. o goes
	/// before the first entry that is farther away, or at the end; with ignoreDistance it is simply
	/// appended.
	/// </summary>
	public void AddOptional(Transform o,bool ignoreDistance){
		if(!ignoreDistance){
			for(int i=0;i<optional.Count;i++){
				if(sqrDis(xform.position,o.position)<sqrDis(xform.position,optional[i].position)){
					optional.Insert(i,o);
					return;
				}
			}
		}
		optional.Add(o);
	}
	
	public void AddOptional(Transform o){
		AddOptional(o,false);
	}
	
	public void RemoveOptional(Transform o){
		optional.Remove(o);
	}
	
	/// <summary>
	/// Throws when optional is empty. Sorting first puts the nearest point at index 0.
	/// </summary>
	public Transform GetFirstOptional(bool ignoreDistance){
		if(!ignoreDistance){
			optional.Sort(vectorComparer);
		}
		return optional[0];
	}
	
	public Transform GetFirstOptional(){
		return GetFirstOptional(false);
	}
	
	class NameComparer : IComparer<Transform> {
		public int Compare(Transform trA,Transform trB){
			return trA.gameObject.name.CompareTo(trB.gameObject.name);
		}
	}
	
	/// <summary>
	/// Orders transforms by squared distance to the given transform, nearest first.
	/// </summary>
	class VectorComparer : IComparer<Transform> {
		Transform xform;
		public VectorComparer(){}
		public VectorComparer(Transform x){
			this.xform=x;
		}
		public int Compare(Transform trA,Transform trB){
			return (sqrDis(trA.position,this.xform.position).CompareTo(sqrDis(trB.position,this.xform.position)));
		}
	}
	
	/// <summary>
	/// Returns every descendant transform except o itself, sorted by name, so the spline points are
	/// visited in name order. Returns an empty list for null.
	/// </summary>
	public List<Transform> GetGameObjectTransforms(GameObject o){
		List<Transform> array=new List<Transform>();
		if(o!=null){
			Component[] objs=o.GetComponentsInChildren(typeof(Transform));
			foreach(Transform trans in objs){
				if(trans!=o.transform){
					array.Add(trans);
				}
			}
			array.Sort(new NameComparer());
		}
		return array;
	}
	
	/// <summary>
	/// If the current slot held the old target or is null, it is redirected at once, so steering
	/// follows t immediately.
	/// </summary>
	public void ReplaceTarget(Transform t){
		if((waypoints[targetwaypoint]==target) || (waypoints[targetwaypoint]==null)){
			waypoints[targetwaypoint] = t;
		}
		target=t;
	}
	
	/// <summary>
	/// Drops the target and restarts the route from the beginning of the optional points.
	/// </summary>
	public void RemoveTarget(){
		target=null;
		waypoints.Clear();
		targetwaypoint=0;
		AddTransforms(optional);
	}
	
	public void FixedUpdate ()
	{
		// Stops moving when crashed, when there are no waypoints, or when inside the radius of the
		// last waypoint, so the aircraft holds there.
		if (crashed || waypoints.Count == 0 || (targetwaypoint >= waypoints.Count-1 && sqrDis(xform.position,waypoints[targetwaypoint].position) <= waypointRadius)) {
			return;
		}

		// Seek
		
		targetHeading = waypoints[targetwaypoint].position - xform.position;
		// The heading eases toward the target direction at a rate of 4 per second instead of
		// snapping to it.
		currentHeading = Vector3.Lerp (currentHeading, targetHeading, Time.deltaTime * 4.0f);
		// The desired speed is distance/5, clamped between 20 and maxSpeed/3.6 (169.2/3.6 = 47 by
		// default), then scaled by deltaTime.
		float speed = Mathf.Clamp(targetHeading.magnitude/5,20f,maxSpeed/3.6f)*Time.deltaTime;
		float sign=1;
		float mag=velocity.magnitude;
		if(mag>speed){
			sign=-1;
		}
		 // The velocity magnitude changes by only deltaTime each step: it shrinks while above
		 // speed and grows otherwise, so acceleration is gradual.
		 velocity=currentHeading.normalized*(mag+sign*Time.deltaTime);
		rigidmember.MovePosition(rigidmember.position + velocity);
	}
	
	private static float sqrDis(Vector3 a,Vector3 b){
		float dx=a.x-b.x;
		float dy=a.y-b.y;
		float dz=a.z-b.z;
		return dx*dx+dy*dy+dz*dz;
	}
	
	public void ClearWaypoints(){
		waypoints.Clear();
		targetwaypoint=0;
	}
	
	void OnDisable ()
	{
		if (title != null)
		{
			title.enabled = false;
		}
	}
	
	
	struct Closest{
		public Vector3 position;
		public float distance;
	}
	
	/// <summary>
	/// The starting distance of 1000000 (1000 squared) means enemies beyond 1000 units are ignored.
	/// If none are in range, position stays zero.
	/// </summary>
	private Closest getClosestEnemy(){
		Closest r;
		r.position=Vector3.zero;
		r.distance=1000000;
		for(int i=0;i<enemies.Length;i++){
			if(enemies[i]!=null){
				float dis=sqrDis(xform.position,enemies[i].transform.position);
				if(dis<r.distance){
					r.distance=dis;
					r.position=enemies[i].transform.position;
				}
			}
		}
		return r;
	}
	
	/// <summary>
	/// Evading means the current waypoint is one of the spline points.
	/// </summary>
	private bool IsEvading(){
		return splines.Contains(waypoints[targetwaypoint]);
	}
		
	/// <summary>
	/// Inserts every spline point before the current waypoint, centred on the nearest enemy, turned
	/// to this aircraft's horizontal heading and given a random roll. Below height 150 the roll
	/// covers only a half turn. The evasion runs when forced, or when an enemy is within 50 units
	/// (2500 squared).
	/// </summary>
	private void Evade(bool forceEvasion){
		if(!IsEvading()){
			Closest c=getClosestEnemy();
			if(forceEvasion || c.distance < 2500){
				if(this.xform.position.y<150){
					splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(xform.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(-Random.Range(0,180),Vector3.forward);
					splineTransform.position=c.position;
				}
				else{
					splineTransform.position=c.position;
					splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(xform.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(Random.Range(0,360),Vector3.forward);
				}
				waypoints.InsertRange(targetwaypoint,splines);
			}
		}
	}
	
	/// <summary>
	/// True once targetwaypoint is the last index and the aircraft is within the squared radius.
	/// False for an empty list.
	/// </summary>
	public bool IsProtected(){
		bool protect=targetwaypoint >= waypoints.Count-1 && waypoints.Count>0 && sqrDis(xform.position,waypoints[targetwaypoint].position) <= waypointRadius;
		return protect;
	}
	
	protected void Update() {
		if(crashed || waypoints.Count==0) {
			//title is not existing anymore
			if (title != null)
			{
				title.enabled = false;
			}
			return;
		}
		if (displayTitle && title != null)
		{
			// The title is placed in viewport coordinates 1.5 units above the aircraft, and it
			// hides when the aircraft is behind the camera (z <= 0).
			Vector3 screenPos = Camera.main.WorldToViewportPoint(xform.position+Vector3.up*1.5f);
			if(screenPos.z>0){
				showTitle=true;
				title.transform.position = new Vector2(screenPos.x,screenPos.y);
			}
			else{
				showTitle=false;
			}
		}
		xform.LookAt(xform.position+currentHeading);
		
		// With no target, distance stays at this large value, so none of the target-range branches
		// below fire.
		float distance=10000000;
		
		if (followTarget)
		{
			if(target!=null) {
				distance = sqrDis(xform.position,target.position);
			}
			// These are squared limits of 500000 and 50000, so the title shows between about 224
			// and 707 units from the target.
			displayTitle = distance < 500f*1000 && distance > 50f*1000;
			if(title!=null){
				title.enabled = displayTitle && showTitle;
			}
		}
		else
		{
			float disQ=sqrDis(xform.position,airplane.position);
			displayTitle=disQ < 500f*1000 && disQ > 50*50;
			if(title!=null){
				title.enabled = displayTitle && showTitle;
			}
		}
		
		if(optional.Count>0){
			float disOptional=0;
			if(target!=null && waypoints[targetwaypoint]==target){
				optional.Sort(vectorComparer);
				disOptional=sqrDis(xform.position,optional[0].position);
			}
			else{
				disOptional=sqrDis(xform.position,optional[0].position);
			}
		
			// If the nearest optional point is closer than the target, or (with autoBot off)
			// farther than 300 units, a route chasing the target switches to the optional points.
			// Otherwise a route on an optional point switches back to the target.
			if(disOptional < distance || (!SmartFoxManager.autoBot && disOptional>300*300)){
				if(waypoints[targetwaypoint]==target){
					waypoints.Clear();
					targetwaypoint=0;
					AddTransforms(optional);
				}
			}
			else if(target!=null && optional.Contains(waypoints[targetwaypoint])){
				waypoints.Clear();
				targetwaypoint=0;
				AddTransforms(target);
			}
		}
		
		if(followTarget){//only for guard units
			// Within 3000 units, the target takes the last slot. Beyond that range, the last slot
			// goes back to backWaypoint.
			if(distance < 3000*3000) {
			
				if (waypoints[waypoints.Count-1] != target)
				{
					ReplaceLastTransforms(target);
				}
				

		
				if(waypoints[targetwaypoint] == target)
				{
					//insert spline
					if(distance < 1000){
						if(target.position.y<150){
							splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(target.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(-Random.Range(0,180),Vector3.forward);
							splineTransform.position=target.position;
						}
						else{
							splineTransform.position=target.position;
							splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(target.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(Random.Range(0,360),Vector3.forward);
						}
						ReplaceLastTransforms(splines);
						AddTransforms(target);
					}
					else if(distance < 100*100 && Time.time>nextFire)
					{
						nextFire = Time.time + 1.0f;
						if(fireEnabled){
							bullet.Fire(transform.TransformPoint(0, 0.87f, 2), currentHeading.normalized,-2049,1,1);
						}
						SmartFoxManager.Log("Shot at me");
					}
				}
			}
			else if (target != null && waypoints[waypoints.Count-1] == target)
			{
				ReplaceLastTransforms(backWaypoint);
			}
		}
		else{
			Evade(false);
		}
		
		
		float dis=sqrDis(xform.position,waypoints[targetwaypoint].position);
		
		// While the aircraft is within the radius of the nearest optional point, a bomb drops
		// every 2 seconds at most.
		if(dis <= waypointRadius && optional.Count>0 && Time.time>nextBomb && waypoints[targetwaypoint]==optional[0]){
			//do bombardment
			nextBomb=Time.time+2.0f;
			dropBomb();
		}
		
		if(dis <= waypointRadius){
			if(!loop) {
					// Without loop, the index stops at the last waypoint. With loop, it wraps back
					// to 0.
					targetwaypoint = Mathf.Min(targetwaypoint + 1, waypoints.Count-1);
			}
			else {
				targetwaypoint++;
				if (targetwaypoint >= waypoints.Count) {
					targetwaypoint = 0;
				}
			}
		}
	}
}
