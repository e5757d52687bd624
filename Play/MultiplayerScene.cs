// The start's builder of the additive "Multiplayer" scene: MultiplayerScript, the mode descriptions (each shown once) and the zeppelin of the zeppelin modes;
// and the carriers and flags of the match modes, which BaseScene holds (MovingAirplane may start those modes before this scene loads).
using UnityEngine;

public static class MultiplayerScene
{
	public const string Name = "Multiplayer";

	public static void RegisterScenes() { PlayerLoop.RegisterScene(Name, Create); }

	public static void Create()
	{
		// built inactive: MultiplayerScript.Awake reads its fields when the scene is done
		GameObject root = Build.Obj(Name, null, false);
		MultiplayerScript script = root.AddComponent<MultiplayerScript>();
		script.friendsDescription = Description<FriendsDescription>(root);
		script.hangarsDescription = Description<HangarsDescription>(root);
		script.carriersDescription = Description<CarriersDescription>(root);
		script.bombCarriersDescription = Description<BombCarriersDescription>(root);
		script.zepDescription = Description<ZepDescription>(root);
		script.dogfightDescription = Description<DogfightDescription>(root);
		script.flagDescription = Description<FlagDescription>(root);

		// the zeppelin, halfway between the airports: BeginZeppelin switches it and its root on
		GameObject zeppelins = Build.Obj("Zeppelins", root.transform, false);
		script.zeppelin = Build.Obj<ZeppelinMultiplayerMove>("zeppelin", zeppelins.transform, false);
		zeppelins.transform.position = new Vector3(0, 300, 2000);
		script.zeppelin.rotorSmokes = new RotorSmoke[] { Rotor("rotor1", script.zeppelin.transform), Rotor("rotor2", script.zeppelin.transform) };
		Build.Wire(root);
		root.SetActive(true);
	}

	/// <summary>Gives BaseScene's player the two carriers (loaded when a mode asks for them) and the two flags on their bases
	/// beside the airports, shown in capture the flag, which they go back to.</summary>
	public static void Modes(Transform root, MovingAirplane moving, NetworkAirplane network)
	{
		moving.carriersLoadOnEnable = new LoadOnEnable[] { Carrier(root, "CarrierLeft", 0, -1500), Carrier(root, "CarrierRight", 1, 1500) };
		network.friendFlag = Flag(root, "friendFlag", new Vector3(30, 0, 60), true);
		network.enemyFlag = Flag(root, "enemyFlag", new Vector3(-30, 0, 3940), false);
		moving.friendFlagPosition = network.friendFlag.transform.parent;
		moving.enemyFlagPosition = network.enemyFlag.transform.parent;
	}

	// A carrier (id 0 left, 1 right) at sea halfway between the airports: a deck to land on, planes spawn at its stern.
	static LoadOnEnable Carrier(Transform root, string name, int id, float x)
	{
		GameObject c = PlayerLoop.Prefab("carrier" + id);
		c.transform.position = new Vector3(x, 0, 2000);
		c.tag = id == 0 ? "carrierLeft" : "carrierRight";
		c.layer = LayerMask.NameToLayer("terrain cast");
		BoxCollider deck = c.AddComponent<BoxCollider>();
		deck.center = new Vector3(0, 9, 0);
		deck.size = new Vector3(30, 2, 250);
		CarrierMultiplayerMove carrier = c.AddComponent<CarrierMultiplayerMove>();
		carrier.carrierId = id;
		carrier.spawnPosition = PlayerLoop.Prefab("spawn").transform;
		carrier.spawnPosition.parent = c.transform;
		carrier.spawnPosition.localPosition = new Vector3(0, 10.1f, -100);
		Build.Wire(c);
		LoadOnEnable holder = Build.Obj<LoadOnEnable>(name, root, false);
		holder.prefab = c;
		return holder;
	}

	static FlagController Flag(Transform root, string name, Vector3 at, bool friend)
	{
		GameObject flagBase = Build.Obj(name + "Base", root, false);
		FlagController flag = Build.Obj<FlagController>(name, flagBase.transform);
		flagBase.transform.position = at;
		flag.friendFlag = friend;
		BoxCollider touch = flag.gameObject.AddComponent<BoxCollider>();
		touch.isTrigger = true;
		touch.size = new Vector3(6, 10, 6);
		return flag;
	}

	static T Description<T>(GameObject root) where T : TutorialDescription
	{
		return Build.Obj<T>(typeof(T).Name, root.transform, false);
	}

	static RotorSmoke Rotor(string name, Transform zeppelin)
	{
		GameObject go = Build.Obj(name, zeppelin);
		go.AddComponent<ParticleEmitter>().emit = false;
		return go.AddComponent<RotorSmoke>();
	}
}
