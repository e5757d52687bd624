// The start's prefabs the game instantiates, built in code as the prefabs would hold them: the airplanes (PropellerManager with
// its colliders, wheels, pilot, gun and explosion), the tanks (TankEngineManager, turret, cannon, tracks), the parachuter/soldier
// (ParachuteMovement), the bombs and shells, and the small effects. Sizes are in metres; a plane model is shown at scale 2.
using UnityEngine;

public static class Prefabs
{
	/// <summary>Gives the GameManager (kept across scenes) the plane models by idaviones, the two tanks and the pilot, once per run.</summary>
	public static void FillGameManager()
	{
		GameManager gm = GameManager.Instance();
		if (gm.airplanes != null && gm.airplanes.Length > 0) return;
		gm.airplanes = new GameObject[13];
		for (int i = 0; i < gm.airplanes.Length; i++) gm.airplanes[i] = Airplane(i);
		gm.tanks = new GameObject[] { Tank(1), Tank(2) };
		gm.pilot = Pilot();
	}

	// A part of a prefab: an object outside the scene, child of parent at that local position.
	static Transform Part(Transform parent, string name, Vector3 pos)
	{
		Transform t = PlayerLoop.Prefab(name).transform;
		t.parent = parent;
		t.localPosition = pos;
		t.localRotation = Quaternion.identity;
		return t;
	}

	static BoxCollider Solid(Transform parent, string name, Vector3 pos, Vector3 size, bool trigger = false)
	{
		BoxCollider b = Part(parent, name, pos).gameObject.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		b.gameObject.layer = LayerMask.NameToLayer("myself");
		return b;
	}

	static AudioSource[] Sounds(Transform parent, int n)
	{
		AudioSource[] s = new AudioSource[n];
		for (int i = 0; i < n; i++) s[i] = Part(parent, "sound" + i, Vector3.zero).gameObject.AddComponent<AudioSource>();
		return s;
	}

	static ParticleEmitter Emitter(Transform parent, string name)
	{
		ParticleEmitter pe = Part(parent, name, Vector3.zero).gameObject.AddComponent<ParticleEmitter>();
		pe.emit = false;
		return pe;
	}

	/// <summary>A one-shot effect (tracer, muzzle flash, explosion): particles, and a sound if asked.</summary>
	public static GameObject Effect(string name, bool sound)
	{
		GameObject go = PlayerLoop.Prefab(name);
		go.AddComponent<ParticleEmitter>();
		if (sound) go.AddComponent<AudioSource>();
		return go;
	}

	/// <summary>A minimap or radar icon.</summary>
	public static GameObject Icon(string name)
	{
		GameObject go = PlayerLoop.Prefab(name);
		go.AddComponent<PackedSprite>();
		return go;
	}

	/// <summary>The pilot model the plane shows and the hangar displays, with its jump animation.</summary>
	public static GameObject Pilot()
	{
		GameObject go = PlayerLoop.Prefab("pilot");
		go.AddComponent<Animation>();
		return go;
	}

	/// <summary>
	/// An airplane model (idaviones avionid). Its body frame is the flight frame: the body child undoes the model's 344° pitch.
	/// On the ground it sits nose-up on its main wheels and tail wheels with the body's underside clear of the runway.
	/// </summary>
	public static GameObject Airplane(int avionid)
	{
		GameObject p = PlayerLoop.Prefab("airplane" + avionid);
		p.AddComponent<Rigidbody>().useGravity = false; // no falling body: the game turns gravity on for the plane it flies itself
		PropellerManager pm = p.AddComponent<PropellerManager>();
		pm.avionid = avionid;
		// the visible parts, and the colliders (kept shown in the cockpit view), both level in flight; half sizes: the model is scaled by 2
		Transform body = Part(p.transform, "body", Vector3.zero);
		body.localRotation = Quaternion.Euler(15.7561f, 0, 0);
		GameObject colliders = Part(p.transform, "colliders", Vector3.zero).gameObject;
		colliders.transform.localRotation = body.localRotation;
		colliders.AddComponent<AirplaneSound>().audioSource = Sounds(colliders.transform, 4);
		BoxCollider chasis = Solid(colliders.transform, "chasis", new Vector3(0, 0.075f, -0.175f), new Vector3(0.6f, 0.35f, 2.15f));
		chasis.gameObject.AddComponent<Renderer>().sharedMaterial = new Material { name = "id" + avionid + "-body" };
		Solid(colliders.transform, "wingLeft", new Vector3(-1.25f, 0.15f, 0.15f), new Vector3(2f, 0.075f, 0.75f));
		Solid(colliders.transform, "wingRight", new Vector3(1.25f, 0.15f, 0.15f), new Vector3(2f, 0.075f, 0.75f));
		Solid(colliders.transform, "wingTop", new Vector3(0, 0.45f, 0.15f), new Vector3(4.5f, 0.075f, 0.75f)); // the biplane's upper wing, over the cockpit
		Solid(colliders.transform, "tail", new Vector3(0, 0.2f, -1.6f), new Vector3(1.25f, 0.05f, 0.4f));
		Solid(colliders.transform, "canope", new Vector3(0, 0.3f, 0.15f), new Vector3(0.25f, 0.15f, 0.25f));
		Solid(colliders.transform, "engine", new Vector3(0, 0.1f, -0.6f), new Vector3(0.25f, 0.25f, 0.25f), true);
		pm.wheelFR = Part(body, "wheelFR", new Vector3(0.5f, -0.405f, 0.5f));
		pm.wheelFL = Part(body, "wheelFL", new Vector3(-0.5f, -0.405f, 0.5f));
		pm.wheelBR = Part(body, "wheelBR", new Vector3(0.15f, 0.17f, -1.5f));
		pm.wheelBL = Part(body, "wheelBL", new Vector3(-0.15f, 0.17f, -1.5f));
		pm.leftAeron = new Transform[] { Part(body, "leftAeron", new Vector3(-2, 0.15f, -0.1f)) };
		pm.rightAeron = new Transform[] { Part(body, "rightAeron", new Vector3(2, 0.15f, -0.1f)) };
		pm.tailElevator = new Transform[] { Part(body, "tailElevator", new Vector3(0, 0.2f, -1.8f)) };
		pm.tailRudder = new Transform[] { Part(body, "tailRudder", new Vector3(0, 0.35f, -1.8f)) };
		pm.propeller = new Transform[] { Part(body, "propeller", new Vector3(0, 0.1f, -0.8f)) };
		pm.propellerSlow = new GameObject[] { Part(pm.propeller[0], "propellerSlow", Vector3.zero).gameObject };
		pm.propellerFast = new GameObject[] { Part(pm.propeller[0], "propellerFast", Vector3.zero).gameObject };
		pm.propellerFast[0].SetActive(false);
		pm.pilotAnimation = Part(body, "pilot", new Vector3(0, 0.3f, 0.1f)).gameObject.AddComponent<PilotAnimationController>();
		pm.pilotAnimation.prePilot = Pilot();
		pm.pilotAnimation.jumpFromAirplane = "jump";
		pm.playerLabel = Part(p.transform, "playerLabel", Vector3.zero).gameObject.AddComponent<GUIText>();
		pm.gun = Part(body, "gun", new Vector3(0, 0.2f, 0.6f)).gameObject.AddComponent<AirplaneGun>();
		pm.gun.tracer = Effect("tracer", false);
		pm.preAirplaneExplosion = PlayerLoop.Prefab("airplaneExplosion");
		AirplaneExplosion ex = pm.preAirplaneExplosion.AddComponent<AirplaneExplosion>();
		ex.explosion = Emitter(ex.transform, "explosion");
		ex.smoke = Emitter(ex.transform, "smoke");
		Build.Wire(p);
		return p;
	}

	/// <summary>
	/// A tank (tankid 1 Allied, 2 German); the model faces its +x (ShowHideAirplane turns it by -90°) and sits on four wheels
	/// of 0.75 m with its tracks and hull clear of the ground; the cannon, on the turret, points along the hull.
	/// </summary>
	public static GameObject Tank(int tankid)
	{
		GameObject t = PlayerLoop.Prefab("tank" + tankid);
		t.AddComponent<Rigidbody>();
		TankEngineManager tm = t.AddComponent<TankEngineManager>();
		tm.tankid = tankid;
		tm.colliders = Part(t.transform, "colliders", Vector3.zero).gameObject;
		Solid(tm.colliders.transform, "chasis", new Vector3(0, 0.2f, 0), new Vector3(6, 1.2f, 3));
		tm.orugas = new BoxCollider[] {
			Solid(tm.colliders.transform, "orugaLeft", new Vector3(0, -0.4f, 1.6f), new Vector3(6, 0.6f, 0.8f)),
			Solid(tm.colliders.transform, "orugaRight", new Vector3(0, -0.4f, -1.6f), new Vector3(6, 0.6f, 0.8f)) };
		Quaternion ahead = Quaternion.Euler(0, 90, 0);
		tm.torret = Part(t.transform, "torret", new Vector3(0, 1.1f, 0));
		tm.canon = Part(tm.torret, "canon", new Vector3(1, 0.2f, 0));
		tm.canon.localRotation = ahead;
		tm.aiming = Part(t.transform, "aiming", new Vector3(6, 1.3f, 0));
		tm.aiming.localRotation = ahead;
		tm.engineCollider = Solid(t.transform, "engine", new Vector3(0, 1.1f, 0), new Vector3(2, 0.8f, 2)).transform;
		tm.targetToFollow = Part(t.transform, "targetToFollow", new Vector3(0, 2.5f, 0));
		tm.targetToFollow.localRotation = ahead;
		tm.wheelFR = Part(t.transform, "wheelFR", new Vector3(2, -0.79f, -1.5f));
		tm.wheelFL = Part(t.transform, "wheelFL", new Vector3(2, -0.79f, 1.5f));
		tm.wheelBR = Part(t.transform, "wheelBR", new Vector3(-2, -0.79f, -1.5f));
		tm.wheelBL = Part(t.transform, "wheelBL", new Vector3(-2, -0.79f, 1.5f));
		tm.wheels = new Transform[] { tm.wheelFR, tm.wheelFL, tm.wheelBR, tm.wheelBL };
		foreach (Transform w in tm.wheels) w.localRotation = ahead;
		tm.audioSource = Sounds(t.transform, 4);
		tm.pe = Emitter(t.transform, "explosion");
		tm.smoke = Emitter(t.transform, "smoke");
		tm.playerLabel = Part(t.transform, "playerLabel", Vector3.zero).gameObject.AddComponent<GUIText>();
		tm.gun = Part(t.transform, "gun", Vector3.zero).gameObject.AddComponent<TankGun>();
		tm.gun.canon = tm.canon;
		tm.gun.tankBullet = TankShell();
		tm.gun.tankFireShot = Effect("tankFireShot", false);
		Build.Wire(t);
		return t;
	}

	/// <summary>
	/// The parachuter, who is also the soldier on foot: the body ("preParachuter", its hits count) from the feet ("soldier",
	/// half a metre below the origin) up, the canopy four metres up, the aim ahead of the upper body.
	/// </summary>
	public static GameObject Parachuter()
	{
		GameObject p = PlayerLoop.Prefab("parachuterPre");
		p.AddComponent<Rigidbody>();
		ParachuteMovement pm = p.AddComponent<ParachuteMovement>();
		pm.soldier = Part(p.transform, "soldier", new Vector3(0, -0.5f, 0));
		pm.soldier.gameObject.AddComponent<Animation>();
		Solid(pm.soldier, "preParachuter", new Vector3(0, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f)).gameObject.AddComponent<Renderer>();
		pm.toppart = Part(pm.soldier, "toppart", new Vector3(0, 1.1f, 0));
		pm.aim = Part(pm.toppart, "aim", new Vector3(0.3f, 0.3f, 0.6f));
		pm.headTarget = Part(p.transform, "headTarget", new Vector3(0, 1.5f, 0.2f));
		pm.parachute = Part(p.transform, "parachute", new Vector3(0, 4, 0));
		Solid(pm.parachute, "canopy", Vector3.zero, new Vector3(5, 0.5f, 5));
		pm.audioSource = Sounds(p.transform, 1);
		pm.gun = Part(p.transform, "gun", Vector3.zero).gameObject.AddComponent<AirplaneGun>();
		pm.gun.tracer = Effect("tracer", false);
		pm.playerLabel = Part(p.transform, "playerLabel", Vector3.zero).gameObject.AddComponent<GUIText>();
		AnimationController ac = p.AddComponent<AnimationController>();
		ac.toppart = pm.toppart;
		ac.enabled = false;
		return p;
	}

	/// <summary>An airplane bomb; the big one hangs under the plane online (kinematic, armed when dropped).</summary>
	public static GameObject Bomb(bool big)
	{
		GameObject b = PlayerLoop.Prefab(big ? "bigBomb" : "bomb");
		Rigidbody rb = b.AddComponent<Rigidbody>();
		rb.isKinematic = big;
		BombTrajectory bt = b.AddComponent<BombTrajectory>();
		bt.bombEnabled = !big;
		bt.damage = big ? 2 : 1;
		bt.explosion = Effect("bombExplosion", true);
		BoxCollider c = b.AddComponent<BoxCollider>();
		c.size = new Vector3(0.3f, 0.3f, 1);
		c.isTrigger = true;
		return b;
	}

	/// <summary>A tank shell: its trigger sits behind its nose, so its look-ahead ray starts outside it.</summary>
	public static GameObject TankShell()
	{
		GameObject s = PlayerLoop.Prefab("tankBullet");
		s.AddComponent<Rigidbody>();
		TankBombTrajectory tb = s.AddComponent<TankBombTrajectory>();
		tb.explosion = Effect("tankExplosion", true);
		BoxCollider c = s.AddComponent<BoxCollider>();
		c.center = new Vector3(0, 0, -0.6f);
		c.size = new Vector3(0.3f, 0.3f, 0.6f);
		c.isTrigger = true;
		return s;
	}
}
