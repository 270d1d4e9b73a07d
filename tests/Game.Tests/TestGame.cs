using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game as the Player's scene starts it, on the shipped data, for the job tests. The server's side
/// is played by putting its messages into the client's receive queue, where NetClient puts what it
/// reads, and what the game sends is read back from the send queue, where packets wait while no
/// server is connected. Beside the Player's scene a test scene holds what the main scene has and the
/// jobs need: the main camera and the PvE map's manager. There is no art: Art gives a model what its
/// prefab would carry.
/// </summary>
static class TestGame
{
	/// <summary>
	/// The scene main, a frame later: every kernel system initialised, the client trying to connect.
	/// </summary>
	public static void Start(bool loadData = true)
	{
		PlayerLoop.Reset();
		while (ShareBuffer.ReceiveList(ShareBuffer.Operate.PopFront, null) != null) { }
		while (ShareBuffer.SendList(ShareBuffer.Operate.PopFront, null) != null) { }
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
		// A fresh install: the saved settings are static, and the last test's stay until cleared.
		LocalSaved.Instance.Clear(0);
		Application.RegisterScene("main", Player.Program.BuildMainScene);
		Application.LoadLevel("main");
		PlayerLoop.Frame();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The PvE map's manager, switched off: its map and icons are scene UI, which is not written.
		new GameObject("PveLevelManager").AddComponent<PveLevelManager>().enabled = false;
		// The guide's arrows and talk boxes, which it hides when it ends (NGController.Update).
		foreach (string guide in new[] { "HelpArrows", "NPCtalk", "NPCtalk2", "NPCtalk3" })
		{
			new GameObject(guide);
		}
		if (loadData)
		{
			LoadData();
			foreach (FacilityTemplate facility in FacilityTemplate.msTemplates.Values)
			{
				Art(facility.Model);
			}
			foreach (MonsterTemplate monster in MonsterTemplate.msTemplates.Values)
			{
				Art(monster.Model);
			}
			foreach (string model in sModels)
			{
				Art(model);
			}
			// The blood bar's prefab carries one bar per colour (BloodBar.InitObject).
			GameObject blood = Resources.Load<GameObject>("Effect/Prefabs/Blood");
			foreach (string bar in new[] { "Bloodbase", "Bloodblue", "Bloodgray", "Bloodgreen", "Bloodlightblue", "Bloodred", "Bloodviolet", "Bloodyellow" })
			{
				new GameObject(bar).transform.parent = blood.transform;
			}
			// A unit's shadow is drawn by its prefab's renderer.
			Resources.Load<GameObject>("Effect/Prefabs/Charactershadow").AddComponent<MeshRenderer>();
		}
	}

	/// <summary>
	/// The shipped data, read by ResLoader from the StreamingAssets beside the tests, into every template.
	/// </summary>
	public static void LoadData()
	{
		GameApp.ResLoader.LoadAsyc();
		RunUntil(() => GameApp.ResLoader.Progress >= 1f);
		GameApp.msInstance.InitTemplateConfig();
	}

	/// <summary>
	/// One message from the server, handled in the next frame as GameApp handles what NetClient reads.
	/// Long key names pass the client's key expansion unchanged.
	/// </summary>
	public static void Receive(XTable message)
	{
		string text = XDataExchange.Lua.GetString(message);
		ShareBuffer.ReceiveList(ShareBuffer.Operate.PushBack, CastleProtocolParser.CreatePckStream(text));
		PlayerLoop.Frame();
	}

	public static XTable Message(string protoName, params object[] fields)
	{
		XTable message = new XTable();
		message["ProtoName"] = protoName;
		for (int i = 0; i + 1 < fields.Length; i += 2)
		{
			message[fields[i]] = fields[i + 1];
		}
		return message;
	}

	/// <summary>
	/// The player's town as the server sends it after a login, through GameApp's own dispatch. The client
	/// takes one packet a frame, so a connect result queued before it may delay it by a frame.
	/// </summary>
	public static Town Login(XTable town)
	{
		town["ProtoName"] = "SC_TOWN";
		Receive(town);
		RunUntil(() => GameApp.GameWorld.PlayerTown != null, 10);
		return GameApp.GameWorld.PlayerTown;
	}

	/// <summary>
	/// Every message the game has queued for the server since the last call, with their keys long again.
	/// </summary>
	public static List<XTable> Sent()
	{
		Dictionary<string, string> longKeys = new Dictionary<string, string>();
		List<XTable> sent = new List<XTable>();
		byte[] pack;
		while ((pack = ShareBuffer.SendList(ShareBuffer.Operate.PopFront, null)) != null)
		{
			foreach (byte[] body in CastleProtocolParser.ParsePckStreamToMessageStream(pack))
			{
				XTable wire = XDataExchange.Lua.GetTable(System.Text.Encoding.UTF8.GetString(body));
				XTable message = new XTable();
				foreach (KeyValuePair<object, object> node in wire.Nodes)
				{
					message[LongKey(node.Key.ToString())] = node.Value;
				}
				sent.Add(message);
			}
		}
		return sent;
	}

	/// <summary>
	/// The long name of a key the client shortened (GameApp's own client-to-server key map, reversed).
	/// </summary>
	static string LongKey(string shortKey)
	{
		Dictionary<string, string> keys = (Dictionary<string, string>)typeof(GameApp)
			.GetField("msNewKeyCS", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		foreach (KeyValuePair<string, string> key in keys)
		{
			if (key.Value == shortKey)
			{
				return key.Key;
			}
		}
		return shortKey;
	}

	/// <summary>
	/// The models the game loads besides the templates' own.
	/// </summary>
	static readonly string[] sModels = { "Monster/Farmer/Prefabs/Farmer", "Facilities/Castle/Prefabs/Bigdoor1", "Facilities/Background/Prefabs/Star1", "Effect/Prefabs/Latticegow2" };

	public static void RunUntil(Func<bool> done, int frames = 900)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			PlayerLoop.Frame();
		}
	}

	/// <summary>
	/// Gives the prefab at path what the art would: an Animation, the AnimationController and the named
	/// points of a model.
	/// </summary>
	public static void Art(string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab.GetComponent<Animation>() != null)
		{
			return;
		}
		// The clips a unit plays in town: standing, wandering, cheering, a hero asleep (Monster.Update).
		Animation clips = prefab.AddComponent<Animation>();
		foreach (string clip in new[] { "Stand", "Victory", "Sleep" })
		{
			clips.AddClip(new AnimationClip(), clip);
		}
		prefab.AddComponent<AnimationController>();
		foreach (string point in new[] { "AttackPoint", "HeadPoint", "StandPoint", "LeftTopPoint", "RightBottomPoint", "Stock" })
		{
			new GameObject(point).transform.parent = prefab.transform;
		}
	}
}
