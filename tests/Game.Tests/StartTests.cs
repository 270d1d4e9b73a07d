using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the Player does it (Player.Program.BuildMainScene, loaded as the scene "main"), and the
/// shipped data that the build packs into the StreamingAssets folder beside the tests.
/// </summary>
[Collection("Engine")]
public class StartTests
{
	/// <summary>
	/// The notice list comes from the server's web side on port 5500, where the game asks.
	/// </summary>
	[Fact]
	public void TheSceneInitialisesEverySystemConnectsToTheServerAndShowsItsNotices()
	{
		using (TestGame.StartServer(5500))
		{
			TestGame.Start(loadData: false);
			GameObject app = GameObject.Find("GameApp");

			// Awake fetches the components only after every kernel system's Init has returned.
			Assert.Same(app.GetComponent<GameApp>(), GameApp.msInstance);
			Assert.Same(app.GetComponent<ResLoader>(), GameApp.ResLoader);
			Assert.Same(app.GetComponent<Pay>(), GameApp.Pay);
			TestGame.WaitFor(() => GameApp.ClientSocket.Connected);

			// The announcements window shows the server's notices, each on a copy of its model.
			NoticeInfo[] shown = null;
			TestGame.WaitFor(() => (shown = GameApp.msInstance.WindowAnnouncements.GetComponentsInChildren<NoticeInfo>()).All(notice => notice.LabelContent.text.Length > 0));
			Assert.Equal(new[] { "maintenance.txt", "feedback.txt" }.Select(notice => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Notices", notice))),
				shown.Select(notice => notice.LabelContent.text));
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void TheShippedDataFillsEveryTemplateAndConfigAnswers()
	{
		TestGame.Start(loadData: false);
		// Two sheets the version check lists for download with the same bytes: only the one whose listed
		// CRC is theirs is kept and loaded.
		string served = Path.Combine(Application.persistentDataPath, "served");
		Directory.CreateDirectory(served);
		byte[] sheet = CLZF2.Compress(System.Text.Encoding.UTF8.GetBytes("Extra"));
		File.WriteAllBytes(Path.Combine(served, "Good.dat"), sheet);
		File.WriteAllBytes(Path.Combine(served, "Bad.dat"), sheet);
		Crc32 crc = new Crc32();
		crc.AddData(sheet);
		GameApp.ResLoader.SetServerConfigInfo(TestGame.Message("SC_VERDESC", "ReturnCode", 0, "DConfig", crc.Crc32Value + ",Good.dat;" + (crc.Crc32Value + 1) + ",Bad.dat",
			"LConfig", "", "BasicAddress", served + Path.DirectorySeparatorChar));
		TestGame.LoadData();
		Assert.Equal("Extra", GameApp.ResLoader.GetDataSheetFile("Good.dat"));
		Assert.True(File.Exists(XFile.GetStreamingAssetsTempAssetURI("Good.dat", EStreamingAssetType.Datasheet)));
		Assert.Equal(string.Empty, GameApp.ResLoader.GetDataSheetFile("Bad.dat"));
		Assert.False(File.Exists(XFile.GetStreamingAssetsTempAssetURI("Bad.dat", EStreamingAssetType.Datasheet)));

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

	[Fact]
	public void PauseSavesTheTownAndAResumeAfterFiveSecondsReloadsMain()
	{
		TestGame.Start();
		Town town = TestGame.Login(TestGame.Message("SC_TOWN", "Level", 1, "NickName", "me", "CastleLevel", 3, "CrystalNumber", 100,
			"Facilities", TestGame.Facility(1, 4, 0, 0, "3/1000*4/1000") + "+" + TestGame.Facility(2, 466, 0, 4, state: 0)));
		town.AddResources(ECurrencyType.Crystal, 5, "test");
		TestGame.Sent();

		// Going to the background sends the change at once; back within five seconds, the game goes on.
		PlayerLoop.Pause(true);
		Assert.Equal(105, TestGame.Sent().Find(message => message.String("ProtoName") == "CS_TOWN").Int("CrystalNumber"));
		PlayerLoop.PassRealtime(3);
		PlayerLoop.Pause(false);
		PlayerLoop.Frame();
		Assert.Same(town, GameApp.GameWorld.PlayerTown);

		// Back after longer, the scene main loads again, to fetch the town anew.
		PlayerLoop.Pause(true);
		PlayerLoop.PassRealtime(6);
		PlayerLoop.Pause(false);
		PlayerLoop.Frame();
		Assert.Null(GameApp.GameWorld.PlayerTown);
		Assert.Empty(PlayerLoop.Errors);
	}
}
