// The start's builders of the single-player mission scenes "DM1".."DM7", loaded on top of BaseScene: the root "M<n>" with its
// mission script, the rings of mission 1, the AI planes with their circuits, the ally of mission 6 and "hangarsWaypoint".
using System;
using UnityEngine;

public static class MissionScenes
{
	/// <summary>Rings of mission 1, in flying order.</summary>
	public const int Rings = 16;

	public static void RegisterScenes()
	{
		PlayerLoop.RegisterScene("DM1", M1);
		PlayerLoop.RegisterScene("DM2", () => Build.Obj("M2"));
		PlayerLoop.RegisterScene("DM3", M3);
		PlayerLoop.RegisterScene("DM4", () => Raiders(Build.Obj<M4Script>("M4"), "s1", "s2"));
		PlayerLoop.RegisterScene("DM5", M5);
		PlayerLoop.RegisterScene("DM6", M6);
		PlayerLoop.RegisterScene("DM7", () => Build.Obj("M7"));
	}

	// The airports and the runway the player takes off from (BaseScene's).
	static Vector3 Home { get { return GameObject.Find("airport").transform.position; } }
	static Vector3 EnemyBase { get { return GameObject.Find("airportenemy").transform.position; } }

	// Mission 1: the ring course straight ahead of the runway from just after take-off, climbing gently; the first ring active.
	// A straight run at full throttle passes all the rings in under the 20 s of the best times' defaults.
	static void M1()
	{
		M1Script m = Build.Obj<M1Script>("M1");
		m.gameObject.AddComponent<AudioSource>();
		Transform runway = GameObject.Find("takeoff").transform;
		m.array = new GameObject[Rings];
		for (int i = 0; i < Rings; i++)
		{
			GameObject ring = Build.Obj("ring" + (i + 1), m.transform, i == 0);
			ring.transform.position = runway.position + runway.forward * (100 + 20 * i) + Vector3.up * (14 + 3 * i);
			ring.transform.rotation = runway.rotation;
			ring.AddComponent<BoxCollider>().size = new Vector3(40, 40, 6);
			ring.GetComponent<BoxCollider>().isTrigger = true;
			ring.AddComponent<RingRotate>();
			m.array[i] = ring;
		}
		m.entryText = Build.Obj<GUIFly>("entryText", m.transform);
		m.arrow = Build.Obj("arrow", m.transform);
		m.guitext = Build.Obj<SpriteText>("guitext", m.transform);
		m.s1 = Plane(m.transform, "s1", EnemyBase + new Vector3(0, 150, -500));
		Common(m.gameObject);
	}

	// Mission 3: 12 bombs, the enemy airport guarded by a fighter circling it.
	static void M3()
	{
		M3Script m = Build.Obj<M3Script>("M3");
		m.s1 = Plane(m.transform, "s1", EnemyBase + new Vector3(300, 150, 0), Around(EnemyBase, 400, 150));
		Common(m.gameObject);
	}

	// Missions 4 and 5: raiders s1 and s2 from the enemy side, the friendly hangars as their bomb targets and their circuit, from
	// the raiders' side (hangar 3) to hangar 1: SeekSteer bombs only over the target point nearest to it when it turns, at most
	// every 2 s, then goes back and forth between two; the circuit's end brings hangar 1, a 10 u radius keeps legs over 2 s.
	static void Raiders(MonoBehaviour m, string a, string b)
	{
		Vector3 start = Home + new Vector3(0, 150, 1500);
		MenuScene.Set(m, a, Plane(m.transform, a, start));
		MenuScene.Set(m, b, Plane(m.transform, b, start + new Vector3(200, 0, 0)));
		Transform targets = Build.Obj("hangarsWaypoint", m.transform).transform;
		foreach (HangarCollider h in GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true))
			Build.Obj(h.name, targets).transform.position = h.transform.position + Vector3.up * 40;
		foreach (SeekSteer s in m.GetComponentsInChildren<SeekSteer>())
		{
			s.waypointRadius = 10;
			foreach (Transform t in targets) s.waypoints.Insert(0, t);
		}
		Common(m.gameObject);
	}

	// Mission 5: the raiders of mission 4, 12 bombs for the enemy airport and two fighters guarding it.
	static void M5()
	{
		M5Script m = Build.Obj<M5Script>("M5");
		Raiders(m, "s1", "s2");
		m.s3 = Plane(m.transform, "s3", EnemyBase + new Vector3(400, 200, 0), Around(EnemyBase, 500, 200));
		m.s4 = Plane(m.transform, "s4", EnemyBase + new Vector3(-400, 200, 0), Around(EnemyBase, 600, 250));
		Common(m.gameObject);
	}

	/// <summary>Where mission 6's ally ends its route.</summary>
	public static Vector3 AllyEnd { get { return EnemyBase + new Vector3(0, 150, -800); } }

	// Mission 6: the ally (SeekProtection) flies from above the runway north along its mail route; four fighters go for it and the player.
	static void M6()
	{
		M6Script m = Build.Obj<M6Script>("M6");
		Vector3 home = Home;
		// the route's points, set first so they are on it before the ally's backWaypoint (the route's end)
		mailWayPoints mail = Build.Obj<mailWayPoints>("mailWayPoints", m.transform);
		Build.Obj("w1", mail.transform).transform.position = home + new Vector3(0, 150, 1200);
		Build.Obj("w2", mail.transform).transform.position = home + new Vector3(300, 150, 2000);
		GameObject go = Build.Obj("allied", m.transform);
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<ParticleEmitter>().emit = false;
		SeekProtection ally = go.AddComponent<SeekProtection>();
		mail.seekProtection = ally;
		ally.followTarget = false;
		ally.fireEnabled = false;
		ally.hitsToDie = 20;
		ally.waypointRadius = 20;
		ally.audioRotor = go.AddComponent<AudioSource>();
		ally.pe = go.GetComponent<ParticleEmitter>();
		ally.smoke = Emitter("smoke", go.transform);
		ally.splineFrontal = Spline();
		ally.backWaypoint = Build.Obj("allyEnd", m.transform).transform;
		ally.backWaypoint.position = AllyEnd;
		ally.title = Title(go.transform, "Ally");
		GameObject body = Build.Obj("fuselage", go.transform);
		body.AddComponent<BoxCollider>().size = new Vector3(12, 3, 10);
		body.AddComponent<SeekProtectionCollider>().protection = ally;
		go.transform.position = home + new Vector3(0, 150, 500);
		m.allied = ally;
		m.s1 = Plane(m.transform, "s1", home + new Vector3(0, 200, 2500));
		m.s2 = Plane(m.transform, "s2", home + new Vector3(0, 220, 2700));
		m.s3 = Plane(m.transform, "s3", home + new Vector3(800, 200, 3300));
		m.s4 = Plane(m.transform, "s4", home + new Vector3(-800, 200, 3300));
		ally.enemies = new GameObject[] { m.s1.gameObject, m.s2.gameObject, m.s3.gameObject, m.s4.gameObject };
		Common(m.gameObject);
	}

	// What every mission scene with AI planes holds: their gun and its sound (no Wire: an AI's unset target must stay unset).
	static void Common(GameObject root)
	{
		if (root.transform.Find("enemygun") != null) return;
		Build.Obj<GunTrajectory>("enemygun", root.transform);
		Build.Obj<AudioSource>("gunSound", root.transform);
	}

	/// <summary>An enemy AI plane (SeekSteer, tag and layer "enemy"): its circuit, then the player when near, else back where it started.</summary>
	static SeekSteer Plane(Transform parent, string name, Vector3 position, params Vector3[] circuit)
	{
		GameObject go = Build.Obj(name, parent);
		go.transform.position = position;
		go.tag = "enemy";
		go.layer = LayerMask.NameToLayer("enemy");
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<BoxCollider>().size = new Vector3(10, 3, 8);
		go.AddComponent<ParticleEmitter>().emit = false;
		SeekSteer s = go.AddComponent<SeekSteer>();
		s.hitsToDie = 4;
		s.waypointRadius = 20;
		s.smoke = Emitter("smoke", go.transform);
		s.title = Title(go.transform, "Enemy");
		s.splineFrontal = Spline();
		s.bomb = Bomb();
		foreach (Vector3 p in circuit) s.waypoints.Add(Point(parent, name + "circuit", p));
		s.backWaypoint = Point(parent, name + "back", position);
		return s;
	}

	static Transform Point(Transform parent, string name, Vector3 p)
	{
		Transform t = Build.Obj(name, parent).transform;
		t.position = p;
		return t;
	}

	// Four points around a place, at a height.
	static Vector3[] Around(Vector3 c, float r, float h)
	{
		return new Vector3[] { c + new Vector3(r, h, 0), c + new Vector3(0, h, r), c + new Vector3(-r, h, 0), c + new Vector3(0, h, -r) };
	}

	static ParticleEmitter Emitter(string name, Transform parent)
	{
		ParticleEmitter e = Build.Obj<ParticleEmitter>(name, parent);
		e.emit = false;
		return e;
	}

	static GUIText Title(Transform parent, string text)
	{
		GUIText t = Build.Obj<GUIText>("title", parent);
		t.text = text;
		return t;
	}

	// The loop an AI plane flies around its target (its points in name order): a vertical circle of 80 u, from 120 u ahead of it.
	static GameObject spline, bomb;
	static GameObject Spline()
	{
		if (spline != null) return spline;
		spline = PlayerLoop.Prefab("splineFrontal");
		for (int i = 0; i < 8; i++)
		{
			float a = i * (float)Math.PI / 4;
			Build.Obj("p" + i, spline.transform).transform.localPosition = new Vector3(0, 80 * (1 - Mathf.Cos(a)), 80 * Mathf.Sin(a) + 120);
		}
		return spline;
	}

	// The AI's bomb: falls, and explodes on what it meets.
	static GameObject Bomb()
	{
		if (bomb != null) return bomb;
		bomb = PlayerLoop.Prefab("aiBomb");
		bomb.AddComponent<Rigidbody>();
		bomb.AddComponent<BombTrajectory>().damage = 1.5f;
		return bomb;
	}
}
