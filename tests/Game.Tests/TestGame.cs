extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as the Player's scene starts it, on the shipped data, for the job tests. The server's side
/// is played by putting its messages into the client's receive queue, where NetClient puts what it
/// reads, and what the game sends is read back from the send queue, where packets wait while no
/// server is connected; or by the server stand-in, started in-process (StartServer). Beside the
/// Player's scene a test scene holds what the main scene has and the jobs need: the main camera with
/// the world's input control, the PvE map's manager and, once a test asks for a panel, the UI Root with
/// its panels on blank widgets (Panel). There is no art: Art gives a model what its prefab would carry.
/// The player's taps and drags on the world go through the engine's pointer (Tap, Drag). A town's
/// Facilities text is built by Facility.
/// </summary>
static class TestGame
{
	/// <summary>
	/// The scene main, a frame later, as in a fresh process: every kernel system initialised, the client
	/// trying to connect, the clock at the server's time (as SC_LOGIN sets it). The install has an
	/// account (AccountInfo.data, read by AccountSystem.Init), as a player's whose town the server
	/// sends; unregistered, it is a first run.
	/// </summary>
	public static void Start(bool loadData = true, bool registered = true)
	{
		PlayerLoop.Reset();
		while (ShareBuffer.ReceiveList(ShareBuffer.Operate.PopFront, null) != null) { }
		while (ShareBuffer.SendList(ShareBuffer.Operate.PopFront, null) != null) { }
		// The game's, the analytics' and Facebook's statics that the last test may have left set.
		GameApp.mIsNewVersion = false;
		NGController.mIsNGing = false;
		TalkingData.GetInstance().account = null;
		FBController.Logout();
		FBController.mFriends.Clear();
		GameApp.GameSystemTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
		// A fresh install: the saved settings are static, and the last test's stay until cleared.
		LocalSaved.Instance.Clear(0);
		if (registered)
		{
			XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(Message("Account", "AccountId", 100, "CheckString", "check", "RegionName", "r1")));
		}
		Application.RegisterScene("main", Player.Program.BuildMainScene);
		Application.LoadLevel("main");
		PlayerLoop.Frame();
		SceneObjects();
		if (loadData)
		{
			LoadData();
			foreach (FacilityTemplate facility in FacilityTemplate.msTemplates.Values)
			{
				Art(facility.Model);
				// A building's model is at the scale of 10 that the town gives it and is tapped on its box: its
				// cells, from its root.
				GameObject model = Resources.Load<GameObject>(facility.Model);
				model.transform.localScale = new Vector3(10f, 10f, 10f);
				BoxCollider box = model.AddComponent<BoxCollider>();
				box.center = new Vector3(facility.Tile / 2f, 0.7f, 0f);
				box.size = new Vector3(facility.Tile, 1.4f, 1f);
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
			// A town's background carries its parallax layers, which follow the camera (Town.MoveBackGround).
			for (int style = 0; style < 4; style++)
			{
				foreach (string layer in new[] { "Background1_S", "Background2_S", "Background3_S", "Sky1_S" })
				{
					new GameObject(layer + style).transform.parent = Resources.Load<GameObject>("Facilities/Background/Prefabs/Background" + style).transform;
				}
			}
			// A unit's shadow is drawn by its prefab's renderer.
			Resources.Load<GameObject>("Effect/Prefabs/Charactershadow").AddComponent<MeshRenderer>();
		}
	}

	/// <summary>
	/// What the main scene holds beside the Player's scene and the jobs need: the announcements window
	/// that GameApp names (given before the notice list comes, a frame after the scene loaded), the main
	/// camera (over the town, in front of its buildings) with the world's input control, the PvE map's
	/// manager and the guide's arrows and talk boxes.
	/// </summary>
	public static void SceneObjects()
	{
		GameApp.msInstance.WindowAnnouncements = Widgets(new GameObject("WindowAnnouncements").AddComponent<WindowAnnouncements>());
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 40f;
		camera.transform.position = new Vector3(25f, 28f, -500f);
		camera.AddComponent<GameInputControl>();
		// The PvE map's manager, switched off: its map and icons are scene UI, which is not written.
		new GameObject("PveLevelManager").AddComponent<PveLevelManager>().enabled = false;
		// The guide's arrows and talk boxes, which it hides when it ends (NGController.Update).
		foreach (string guide in new[] { "HelpArrows", "NPCtalk", "NPCtalk2", "NPCtalk3" })
		{
			new GameObject(guide);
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
	/// One message from the server, handled as GameApp handles what NetClient reads: one queued packet
	/// a frame, so frames run (a bounded number) until the packets before it, such as the connect's
	/// result that NetClient queues whenever its connect ends, and it have been taken. Long key names
	/// pass the client's key expansion unchanged.
	/// </summary>
	public static void Receive(XTable message)
	{
		string text = XDataExchange.Lua.GetString(message);
		byte[] packet = CastleProtocolParser.CreatePckStream(text);
		ShareBuffer.ReceiveList(ShareBuffer.Operate.PushBack, packet);
		for (int i = 0; i < 100; i++)
		{
			bool next = ShareBuffer.ReceiveList(ShareBuffer.Operate.GetFirst, null) == packet;
			PlayerLoop.Frame();
			if (next)
			{
				break;
			}
		}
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
		RunUntil(() => GameApp.GameWorld.PlayerTown != null, 30);
		return GameApp.GameWorld.PlayerTown;
	}

	/// <summary>
	/// Every message the game has queued for the server since the last call, with their keys long again.
	/// </summary>
	public static List<XTable> Sent()
	{
		List<XTable> sent = new List<XTable>();
		byte[] pack;
		while ((pack = ShareBuffer.SendList(ShareBuffer.Operate.PopFront, null)) != null)
		{
			sent.AddRange(Messages(pack));
		}
		return sent;
	}

	/// <summary>
	/// The messages of one packet the client wrote, with their keys long again.
	/// </summary>
	public static List<XTable> Messages(byte[] pack)
	{
		List<XTable> messages = new List<XTable>();
		foreach (byte[] body in CastleProtocolParser.ParsePckStreamToMessageStream(pack))
		{
			XTable message = new XTable();
			foreach (KeyValuePair<object, object> node in XDataExchange.Lua.GetTable(System.Text.Encoding.UTF8.GetString(body)).Nodes)
			{
				message[LongKey(node.Key.ToString())] = node.Value;
			}
			messages.Add(message);
		}
		return messages;
	}

	/// <summary>
	/// The long name of a key the client shortened (GameApp's own client-to-server key map, reversed).
	/// </summary>
	static string LongKey(string shortKey)
	{
		foreach (KeyValuePair<string, string> key in GameApp.msNewKeyCS)
		{
			if (key.Value == shortKey)
			{
				return key.Key;
			}
		}
		return shortKey;
	}

	/// <summary>
	/// What the next town save carries (CS_TOWN, which AccountSystem.SavePlayerInfoToServer sends every
	/// five seconds while logged in and connected): the changed town fields and the player's recorded
	/// actions. Built as it builds it, so that it does not hang on the connection.
	/// </summary>
	public static XTable Save()
	{
		XTable save = GameApp.GameWorld.PlayerTown.GetTownXTable(false);
		save["RecordAction"] = GameApp.GameWorld.GetRecordAction();
		return save;
	}

	/// <summary>
	/// The player's actions recorded for the next save.
	/// </summary>
	public static string[] Records()
	{
		return GameApp.GameWorld.GetRecordAction().Split(';');
	}

	/// <summary>
	/// One facility of a town's Facilities text (its instance id its id): the fields its building
	/// uses, the rest blank. Resources and producing are type/count*..., researchs id/level/kind*...,
	/// researching id*level*kind; state 1 is a free building.
	/// </summary>
	public static string Facility(int id, int template, int row, int column, string resources = "", int state = 1, int hero = 0,
		string producing = "", string researchs = "", int points = 0, int pointStart = 0, int produceStart = 0, string researching = "")
	{
		return string.Join("~", id, id, template, row, column, 0, resources, "", state, hero, producing, researchs, points,
			pointStart, produceStart, 0, researching);
	}

	/// <summary>
	/// The server stand-in on CommonSettings.Port, where the game connects, with its web side on
	/// httpPort or a free port; started.
	/// </summary>
	public static server::GameServer.Server StartServer(int httpPort = 0)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, httpPort);
		free.Start();
		httpPort = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server::GameServer.Server gameServer = new server::GameServer.Server(CommonSettings.Port, httpPort);
		gameServer.Start();
		return gameServer;
	}

	/// <summary>
	/// Frames with short sleeps, a bounded number, until the real network's replies have brought what
	/// is awaited; and no frame failed.
	/// </summary>
	public static void WaitFor(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++)
		{
			PlayerLoop.Frame();
			Thread.Sleep(10);
		}
		Assert.True(done());
		Assert.Empty(PlayerLoop.Errors);
	}

	/// <summary>
	/// The main scene's panel of that name under the UI Root (made, closed and bare, if it is not
	/// there yet). The UI Root comes with the UI camera, the panel container and the Alert panel, and
	/// GameGui finds them again as GameApp's start does.
	/// </summary>
	public static GameObject Panel(EUiPanel name)
	{
		GameObject root = GameObject.Find("UI Root");
		if (root == null)
		{
			root = new GameObject("UI Root");
			new GameObject("Camera").AddComponent<Camera>().transform.parent = root.transform;
			new GameObject("UIPanel").transform.parent = root.transform;
			// The alert's tip plays its prefab's hint animation.
			Panel<AlertController>(EUiPanel.Alert).ModelTipsInfo.gameObject.AddComponent<Animation>();
			Assert.True(GameApp.GameGui.Init());
		}
		Transform panels = root.transform.FindChild("UIPanel");
		Transform panel = panels.FindChild(name.ToString());
		if (panel == null)
		{
			panel = new GameObject(name.ToString()).transform;
			panel.parent = panels;
			panel.gameObject.SetActive(false);
		}
		return panel.gameObject;
	}

	/// <summary>
	/// The panel's controller, on the panel as its prefab carries it (Widgets).
	/// </summary>
	public static T Panel<T>(EUiPanel name) where T : GuiController
	{
		GameObject panel = Panel(name);
		return panel.GetComponent<T>() ?? Widgets(panel.AddComponent<T>());
	}

	/// <summary>
	/// The player presses Yes on the confirm window the game opened (the crystal window or the
	/// two-button window): it is shown for a frame, then its ButtonYes (where Widgets put it) is clicked.
	/// </summary>
	public static void Yes(EUiPanel window)
	{
		GameObject panel = Panel(window);
		Assert.True(panel.activeSelf);
		PlayerLoop.Frame();
		panel.transform.Find("ButtonYesFrame/ButtonYes").GetComponent<UIButton>().OnClick();
	}

	/// <summary>
	/// Every widget, button, object and item that a panel's or an item's public fields name, blank, as
	/// its prefab would carry them: each on an object of the field's name in a frame widget of its own
	/// (the panels show and hide the frames), the game's own items filled the same way. Buttons carry
	/// their sprite and collider, localised labels their label.
	/// </summary>
	public static T Widgets<T>(T owner) where T : Component
	{
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.GetValue(owner) != null || (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType)))
			{
				continue;
			}
			GameObject frame = new GameObject(field.Name + "Frame");
			frame.transform.parent = owner.transform;
			frame.AddComponent<UIWidget>();
			GameObject part = new GameObject(field.Name);
			part.transform.parent = frame.transform;
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(owner, part);
				continue;
			}
			Component component = part.AddComponent(field.FieldType.FullName);
			if (component is UIButton)
			{
				part.AddComponent<UISprite>();
				part.AddComponent<BoxCollider>();
			}
			if (component is UILocalize)
			{
				part.AddComponent<UILabel>();
			}
			field.SetValue(owner, field.FieldType.Assembly == typeof(GameApp).Assembly ? Widgets(component) : component);
		}
		return owner;
	}

	/// <summary>
	/// The models the game loads besides the templates' own.
	/// </summary>
	static readonly string[] sModels = { "Monster/Farmer/Prefabs/Farmer", "Facilities/Castle/Prefabs/Bigdoor1", "Facilities/Background/Prefabs/Star1", "Effect/Prefabs/Latticegow2" };

	/// <summary>
	/// The player's pointer: pressed on the world point from, moved to to over a third of a second (so
	/// that it is a drag, not a tap, when they differ), and lifted there.
	/// </summary>
	public static void Drag(Vector3 from, Vector3 to)
	{
		int frames = from == to ? 1 : 10;
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.SetPointer(Camera.main.WorldToScreenPoint(Vector3.Lerp(from, to, i / 9f)), true);
			PlayerLoop.Frame();
		}
		PlayerLoop.SetPointer(Camera.main.WorldToScreenPoint(to), false);
		PlayerLoop.Frame();
	}

	/// <summary>
	/// A tap on the world point.
	/// </summary>
	public static void Tap(Vector3 at)
	{
		Drag(at, at);
	}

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
