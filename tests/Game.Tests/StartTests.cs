extern alias server;

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the Player does it (Player.Program.BuildMainScene, loaded as the scene "main"), and the
/// shipped data that the build packs into the StreamingAssets folder beside the tests.
/// </summary>
[Collection("Engine")]
public class StartTests
{
	static GameObject LoadMainScene()
	{
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid());
		Application.RegisterScene("main", Player.Program.BuildMainScene);
		Application.LoadLevel("main");
		PlayerLoop.Frame();
		return GameObject.Find("GameApp");
	}

	[Fact]
	public void TheSceneInitialisesEverySystemAndConnectsToTheServer()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int httpPort = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		using (server::GameServer.Server gameServer = new server::GameServer.Server(CommonSettings.Port, httpPort))
		{
			gameServer.Start();
			GameObject app = LoadMainScene();

			// Awake fetches the components only after every kernel system's Init has returned.
			Assert.Same(app.GetComponent<GameApp>(), GameApp.msInstance);
			Assert.Same(app.GetComponent<ResLoader>(), GameApp.ResLoader);
			Assert.Same(app.GetComponent<Pay>(), GameApp.Pay);
			for (int i = 0; i < 100 && !GameApp.ClientSocket.Connected; i++)
			{
				PlayerLoop.Frame();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(GameApp.ClientSocket.Connected);
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void TheShippedDataFillsEveryTemplateAndConfigAnswers()
	{
		LoadMainScene();
		GameApp.ResLoader.LoadAsyc();
		for (int i = 0; i < 100 && GameApp.ResLoader.Progress < 1f; i++)
		{
			PlayerLoop.Frame();
		}
		GameApp.msInstance.InitTemplateConfig();

		Assert.NotEmpty(UserTemplate.msTemplates);
		Assert.NotEmpty(SkillTemplate.msTemplates);
		Assert.NotEmpty(BuildTemplate.msTemplates);
		Assert.NotEmpty(BuffTemplate.msTemplates);
		Assert.NotEmpty(BulletTemplate.msTemplates);
		Assert.NotEmpty(FacilityTemplate.msTemplates);
		Assert.NotEmpty(MonsterTemplate.msTemplates);
		Assert.NotEmpty(CastleTemplate.msTemplates);
		Assert.NotEmpty(InvokeFunctionTemplate.msTemplates);
		Assert.NotEmpty(AttackStylesTemplate.msTemplates);
		Assert.NotEmpty(ShopTemplate.msTemplates);
		Assert.NotEmpty(AttackTemplate.msTemplates);
		Assert.NotEmpty(MagicTemplate.msTemplates);
		Assert.NotEmpty(TechnologyTemplate.msTemplates);
		Assert.NotEmpty(LevelTemplate.msTemplates);
		Assert.NotEmpty(AchievementTemplate.msTemplates);
		Assert.NotEmpty(DailyQuestTemplate.msTemplates);
		Assert.NotEmpty(PassiveSkillTemplate.msTemplates);
		Assert.NotEmpty(NPCCastleTemplate.msTemplates);
		Assert.NotEmpty(TaskTemplate.msTemplates);
		Assert.NotEmpty(TaskGroupTemplate.msTemplates);
		Assert.NotEmpty(ExpeditionaryRewardTemplate.msTemplates);
		Assert.NotEmpty(SocialShareTemplate.msTemplates);
		Assert.NotEmpty(PayTemplate.msTemplates);

		// Language.dat and Config.dat, through the game's own lookups.
		Assert.Equal("DateSecond", GameApp.GetGameTip(EGameTip.DateSecond.ToString()));
		Assert.Equal(100.0, (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), 2, 50));
		Assert.Equal(3, GameWorld.ResourceCostCrystal(250));
		GameApp.ClientSocket.Dispose();
	}
}
