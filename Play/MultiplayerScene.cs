// The start's builder of the additive "Multiplayer" scene: MultiplayerScript, the mode descriptions (each shown once) and the zeppelin of the zeppelin modes.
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

		// the zeppelin: its root is switched on by BeginZeppelin, halfway between the airports
		GameObject zeppelins = Build.Obj("Zeppelins", root.transform, false);
		zeppelins.transform.position = new Vector3(0, 300, 2000);
		script.zeppelin = Build.Obj<ZeppelinMultiplayerMove>("zeppelin", zeppelins.transform);
		script.zeppelin.rotorSmokes = new RotorSmoke[] { Rotor("rotor1", script.zeppelin.transform), Rotor("rotor2", script.zeppelin.transform) };
		Build.Wire(root);
		root.SetActive(true);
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
