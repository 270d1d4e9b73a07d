extern alias server;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web;
using UnityEngine;
using Xunit;

/// <summary>
/// The account jobs through the game as GameApp joins it, against the server
/// stand-in on loopback at CommonSettings.Port. There is no Loading panel here: the tests call what
/// it calls (the version check once connected, then the tutorial for a new player or the login for a
/// registered one).
/// </summary>
[Collection("Engine")]
public class AccountJobTests
{
	/// <summary>The Loading panel's version step: CS_VERDESC once connected, answered by SC_VERDESC.</summary>
	static void CheckVersion()
	{
		TestGame.WaitFor(() => GameApp.ClientSocket.Connected);
		GameApp.GameWorld.SendVerDesc();
		TestGame.WaitFor(() => GameApp.mIsNewVersion && GameApp.ResLoader.Progress >= 1f);
	}

	/// <summary>
	/// A fresh install's first run: the version check, then, unregistered, the tutorial, whose first
	/// node asks for the account (StartType.InputName) and waits for the town.
	/// </summary>
	static Town FirstRun()
	{
		TestGame.Start(registered: false);
		// The guide's talk box comes in with its prefab's animation (NGController's Play step).
		GameObject.Find("NPCtalk").AddComponent<Animation>().AddClip(new AnimationClip(), "NPCIn");
		CheckVersion();
		Assert.False(GameApp.AccountSystem.IsRegistered());
		GameApp.msInstance.GetNGController().StartNG();
		TestGame.WaitFor(() => GameApp.GameWorld.PlayerTown != null);
		return GameApp.GameWorld.PlayerTown;
	}

	/// <summary>
	/// The start after the scene main was loaded again: the version check, then the login with the
	/// stored account, which brings its town.
	/// </summary>
	static Town NextStart()
	{
		PlayerLoop.Frame();
		TestGame.SceneObjects();
		CheckVersion();
		GameApp.msInstance.InitTemplateConfig();
		Assert.True(GameApp.AccountSystem.IsRegistered());
		GameApp.AccountSystem.LoginAccount();
		TestGame.WaitFor(() => GameApp.GameWorld.PlayerTown != null);
		return GameApp.GameWorld.PlayerTown;
	}

	/// <summary>
	/// The player, signed in to Facebook (by the test's own call on the stand-in), presses the
	/// settings' Facebook login; the server's answer opens the login tips.
	/// </summary>
	static WindowLoginTipsController FacebookLogin()
	{
		FB.TestSignIn("fb1", "Ann");
		WindowLoginTipsController tips = TestGame.Panel<WindowLoginTipsController>(EUiPanel.WindowLoginTips);
		PressFacebookLogin();
		TestGame.WaitFor(() => tips.gameObject.activeSelf);
		return tips;
	}

	/// <summary>The player opens the settings and presses their Facebook login.</summary>
	static void PressFacebookLogin()
	{
		SettingController settings = TestGame.Panel<SettingController>(EUiPanel.Setting);
		GameApp.GameGui.OpenUI(EUiPanel.Setting);
		PlayerLoop.Frame();
		settings.ButtonFBLogin.OnClick();
	}

	/// <summary>A network cut: the server stand-in closes its side of every connection.</summary>
	static void DropConnections(server::GameServer.Server gameServer)
	{
		List<server::GameServer.Connection> connections = (List<server::GameServer.Connection>)typeof(server::GameServer.Server)
			.GetField("mConnections", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gameServer);
		lock (connections)
		{
			foreach (server::GameServer.Connection connection in connections)
			{
				connection.Close();
			}
		}
	}

	[Fact]
	public void FirstRunMakesAnAccountWhoseTownIsSavedThroughADropAndComesBackAtTheNextLogin()
	{
		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			Town town = FirstRun();
			XTable account = XDataExchange.Lua.GetTable(XFile.LoadPersisitentFile("Account/AccountInfo.data"));
			Assert.Equal(GameApp.AccountSystem.mAccountId, account.Int("AccountId"));
			Assert.Equal(GameApp.AccountSystem.mCheckString, account.String("CheckString"));
			Assert.True(GameApp.AccountSystem.IsRegistered());
			Assert.Equal("*" + account.Int("AccountId"), town.NickName);
			Assert.Equal(server::GameServer.World.StartingFacilities.Length, town.Facilities.Count);
			TestGame.WaitFor(() => LocalSaved.Instance.NG == 1);

			// The connection drops; a shield bought meanwhile waits for the login that the reconnect
			// (3 s later) sends as CS_RELOGIN, then goes up in the 5 s save.
			NetClient dropped = GameApp.ClientSocket;
			DropConnections(gameServer);
			TestGame.WaitFor(() => !GameApp.msInstance.mIsLogin);
			ShopTemplate shield = ShopTemplate.GetTemplate(1);
			town.AddProtect(shield);
			TestGame.WaitFor(() => GameApp.ClientSocket != dropped && GameApp.msInstance.mIsLogin);
			for (int i = 0; i < 200; i++)
			{
				PlayerLoop.Frame();
				Thread.Sleep(2);
			}
			TestGame.WaitFor(() => ShareBuffer.SendList(ShareBuffer.Operate.GetFirst, null) == null);
			Thread.Sleep(200);

			// The next start logs in with the stored account and gets the saved town back.
			NetClient before = GameApp.ClientSocket;
			GameApp.ReloadLevel();
			Town back = NextStart();
			Assert.Equal(town.PlayerId, back.PlayerId);
			Assert.Equal(100 - shield.Price, (int)back.CrystalNumber);
			Assert.Equal(shield.Value, back.ProtectTime);
			before.Dispose();
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void AFacebookSignInLinksTheAccountAndASecondInstallSignedInAsTheSameTakesItOver()
	{
		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			// Signed out, the sign-in comes back with nobody signed in: the cancel prompt takes the
			// waiting cover's place, and its OK asks again.
			Town first = FirstRun();
			FBLoginCancel cancel = TestGame.Panel<FBLoginCancel>(EUiPanel.FBLoginCancel);
			GameObject waiting = TestGame.Panel<BoxColliderWaittingController>(EUiPanel.BoxColliderWaitting).gameObject;
			GameApp.GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
			PressFacebookLogin();
			TestGame.WaitFor(() => cancel.gameObject.activeSelf);
			Assert.False(waiting.activeSelf);
			PlayerLoop.Frame();
			cancel.ButtonOk.OnClick();
			Assert.True(FBController.isConnect);
			TestGame.WaitFor(() => !FBController.isConnect);
			Assert.True(cancel.gameObject.activeSelf);

			// The first sign-in links the account (1) and loads the player's Facebook profile.
			WindowLoginTipsController tips = FacebookLogin();
			Assert.True(tips.Label1.gameObject.activeSelf);
			TestGame.WaitFor(() => FBController.mMe?.mFBName == "Ann");
			GameApp.ClientSocket.Dispose();

			// Another install signing in as the same Facebook user is asked (4); on yes it logs in
			// as the first account.
			FirstRun();
			tips = FacebookLogin();
			Assert.True(tips.Label4.gameObject.activeSelf);
			PlayerLoop.Frame();
			NetClient before = GameApp.ClientSocket;
			tips.ButtonOk.OnClick();
			Assert.Equal(first.PlayerId, NextStart().PlayerId);
			before.Dispose();
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void RenameTakesOnlyANameNoOtherCastleHolds()
	{
		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			Town first = FirstRun();
			Assert.True(GameApp.AccountSystem.mIsCanChangeName);
			GameApp.AccountSystem.ChangeName("Lancelot");
			TestGame.WaitFor(() => first.NickName == "Lancelot");
			Assert.False(GameApp.AccountSystem.mIsCanChangeName);
			GameApp.ClientSocket.Dispose();

			// Another install: its castle may not take the name the first one holds.
			Town second = FirstRun();
			Assert.False(WordsFilter.CheckWords("Sir,Kay"));
			GameApp.AccountSystem.ChangeName("Lancelot");
			TestGame.WaitFor(() => GameApp.AccountSystem.mNameUsedTips == -1);
			Assert.StartsWith("*", second.NickName);
			Assert.True(GameApp.AccountSystem.mIsCanChangeName);
			GameApp.AccountSystem.ChangeName("Gawain");
			TestGame.WaitFor(() => second.NickName == "Gawain");
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void SettingsKeepVolumesAndPushAndFeedbackIsPosted()
	{
		TestGame.Start();
		GameApp.SetMusicVolume(0.25f);
		GameApp.SetSoundVolume(0.5f);
		GameApp.msInstance.PushControl(0);
		// The setting's button toggles it back on.
		GameApp.msInstance.PushControl(LocalSaved.Instance.IsOpenPush == 0 ? 1 : 0);
		LocalSaved saved = new LocalSaved();
		saved.LoadFile();
		Assert.Equal(0.25f, saved.MusicVolume);
		Assert.Equal(0.5f, saved.SoundVolume);
		Assert.Equal(1, saved.IsOpenPush);
		Assert.Equal(0.25f, GameApp.msInstance.GetComponent<AudioSource>().volume);
		List<XTable> sent = TestGame.Sent().FindAll(m => m.String("ProtoName") == "CS_PUSHCONTROL");
		Assert.Equal(new[] { 0, 1 }, sent.ConvertAll(m => m.Int("isopen")));

		// The push plug-in's channel address, as the phone hands it over, goes out as PushKey in the
		// login that follows the version check.
		WindowsPhonePush.PushHandle push = (WindowsPhonePush.PushHandle)typeof(GameApp).GetField("PushHandle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		push.ReceiveChannelUri("https://push.local/channel/7");
		TestGame.Receive(TestGame.Message("SC_VERDESC", "ReturnCode", 0));
		TestGame.RunUntil(() => GameApp.mIsNewVersion);
		GameApp.AccountSystem.LoginAccount();
		Assert.Equal("https://push.local/channel/7", TestGame.Sent().Single(m => m.String("ProtoName") == "CS_LOGIN").String("PushKey"));

		// Feedback goes to Config.dat's GetFeedBackUrl (port 5500), as a form.
		using (HttpListener web = new HttpListener())
		{
			web.Prefixes.Add("http://127.0.0.1:5500/");
			web.Start();
			NameValueCollection form = null;
			Thread listen = new Thread(() =>
			{
				while (form == null)
				{
					HttpListenerContext context = web.GetContext();
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					context.Response.Close();
					if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/feedback")
					{
						form = HttpUtility.ParseQueryString(body);
					}
				}
			});
			listen.IsBackground = true;
			listen.Start();
			// The Feedback panel, opened through GameGui, posts what is typed into it.
			FeedbackController feedback = TestGame.Panel<FeedbackController>(EUiPanel.Feedback);
			GameApp.GameGui.OpenUI(EUiPanel.Feedback);
			PlayerLoop.Frame();
			Assert.Equal("Anonymous", feedback.PlayerName.text);
			feedback.InputValue.value = "The gate sticks";
			feedback.ButtonSend.OnClick();
			TestGame.WaitFor(() => form != null);
			Assert.Equal("Anonymous", form["Name"]);
			Assert.Equal("0", form["Id"]);
			Assert.Equal("The gate sticks", form["Content"]);
		}
		GameApp.ClientSocket.Dispose();
	}
}
