using UnityEngine;
using Xunit;

/// <summary>
/// The start as the Player does it (Player.Program.BuildMainScene, loaded as the scene "main"), and the
/// shipped data that the build packs into the StreamingAssets folder beside the tests.
/// </summary>
[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void TheSceneInitialisesEverySystemAndConnectsToTheServer()
	{
		using (TestGame.StartServer())
		{
			TestGame.Start(loadData: false);
			GameObject app = GameObject.Find("GameApp");

			// Awake fetches the components only after every kernel system's Init has returned.
			Assert.Same(app.GetComponent<GameApp>(), GameApp.msInstance);
			Assert.Same(app.GetComponent<ResLoader>(), GameApp.ResLoader);
			Assert.Same(app.GetComponent<Pay>(), GameApp.Pay);
			TestGame.WaitFor(() => GameApp.ClientSocket.Connected);
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void TheShippedDataFillsEveryTemplateAndConfigAnswers()
	{
		TestGame.Start(loadData: false);
		TestGame.LoadData();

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
