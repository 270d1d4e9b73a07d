using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Heroes: recruited on the throne, stationed, evolved, their passive skills re-rolled (answered by the
/// server stand-in), learned and forgotten, healed and given spirit. The town comes from SC_TOWN; the
/// hero panel, its skill panel and the crystal window are the game's own controllers on blank widgets,
/// clicked as the player clicks them.
/// </summary>
[Collection("Engine")]
public class HeroJobTests
{
	const int Duke = 2001;
	const int Throne1 = 11;
	const int Throne2 = 12;

	/// <summary>
	/// The game started on an install past the guide.
	/// </summary>
	static void Start(bool registered = true)
	{
		TestGame.Start(registered: registered);
		LocalSaved.Instance.NG = 1000;
	}

	/// <summary>
	/// The player's town, once the game has started: the palace (its template) holding 1600 gold, the
	/// stairs, two hero thrones holding the given hero templates (0 none), the heroes and the other
	/// fields given.
	/// </summary>
	static Town Login(int palace, int hero1, int hero2, string heroes, params object[] fields)
	{
		XTable town = TestGame.Message("SC_TOWN", fields);
		town["Level"] = 1;
		town["NickName"] = "hero";
		// The castle level is the palace's level (template 1 is level 0).
		town["CastleLevel"] = palace - 1;
		town["Heroes"] = heroes;
		town["Facilities"] = string.Join("+", TestGame.Facility(1, palace, 3, 0, "3/1600*4/0"), TestGame.Facility(2, 466, 0, 0),
			TestGame.Facility(4, 466, 1, 4), TestGame.Facility(5, 466, 2, 0), TestGame.Facility(6, 466, 3, 4),
			TestGame.Facility(Throne1, 232, 2, 2, hero: hero1), TestGame.Facility(Throne2, 232, 2, 3, hero: hero2));
		return TestGame.Login(town);
	}

	/// <summary>monsterId/exp/skills/hp%/pending skill/star/evolution start/state/spirit start/recovery start</summary>
	static string Hero(int template, int star, int hp = 100, int recoverStart = 0)
	{
		return template + "/0//" + hp + "/0/" + star + "/0/" + (hp == 0 ? 1 : 0) + "/0/" + recoverStart;
	}

	/// <summary>
	/// The main scene's UI as far as the hero jobs reach: the building menu, the hero panel and the
	/// crystal window.
	/// </summary>
	static void Ui()
	{
		TestGame.Panel(EUiPanel.BuildFunction);
		HeroController hero = TestGame.Panel<HeroController>(EUiPanel.Hero);
		// A blood counter's prefab shows its number on a child label.
		new GameObject("Label").AddComponent<UILabel>().transform.parent = hero.HeroSkillLearnPanel.SpriteBloodModel.transform;
		hero.HeroSkillLearnPanel.ObjSkillOperations.AddComponent<Animation>();
		// The spirit time shows on a sprite of its own.
		UISprite spirit = new GameObject("Spirit").AddComponent<UISprite>();
		spirit.transform.parent = hero.transform;
		hero.LabelSpiritTime.transform.parent = spirit.transform;
		TestGame.Panel<WindowUseCrystalController>(EUiPanel.WindowUseCrystal);
		PlayerLoop.Frame();
	}

	/// <summary>The hero panel opened on a hero, as the throne's info button opens it, and shown a frame.</summary>
	static HeroController HeroPanel(Hero hero)
	{
		Ui();
		GameApp.GameGui.OpenUI(EUiPanel.Hero, new XTable(), hero);
		PlayerLoop.Frame();
		return TestGame.Panel<HeroController>(EUiPanel.Hero);
	}

	[Fact]
	public void HeroesAreRecruitedForCrystalsAndEachSitsOnOneThrone()
	{
		Start();
		Town town = Login(4, 0, 0, "", "CrystalNumber", 1600);
		HeroThrone first = (HeroThrone)town.Facilities[Throne1];
		HeroThrone second = (HeroThrone)town.Facilities[Throne2];
		Assert.True(town.IsCanUnlockHero(EHeroType.MK2));

		// The throne's hero list, as its StationHero function opens it: the duke's card asks the
		// crystal window for his price, and its Yes recruits him.
		TestGame.Panel(EUiPanel.BuildFunction);
		TestGame.Panel<WindowUseCrystalController>(EUiPanel.WindowUseCrystal);
		HeroThroneController list = TestGame.Panel<HeroThroneController>(EUiPanel.HeroThrone);
		GameApp.GameGui.SetCholiseFacilityActive(first);
		GameApp.GameGui.OpenUI(EUiPanel.HeroThrone);
		PlayerLoop.Frame();
		string dukeCard = list.HeroIconModel.name + "(Clone)" + (int)EHeroType.Duke;
		list.GetComponentsInChildren<HeroThroneIcon>().Single(icon => icon.name == dukeCard).ButtonUnlock.OnClick();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Hero duke = town.Heroes[EHeroType.Duke];
		Hero captain = town.RecruitHero(EHeroType.Captain);
		Assert.Null(town.RecruitHero(EHeroType.Duke));
		// 100 crystals left: the MK2's 1500 are not there; the gold is untouched.
		Assert.Null(town.RecruitHero(EHeroType.MK2));
		Assert.Equal(100, (int)town.CrystalNumber);
		Assert.Equal(1600, (int)town.GoldStockTotal);
		Assert.Equal(new[] { EHeroType.Duke, EHeroType.Captain }, town.Heroes.Keys);

		// Recruited on the chosen empty throne, the duke sits on it.
		Assert.Same(duke, first.mStationHero);
		Assert.True(second.StationHero(EHeroType.Captain));
		// The duke moves to the second throne: the first is left empty.
		Assert.True(second.StationHero(EHeroType.Duke));
		Assert.Null(first.mStationHero);
		Assert.Same(duke, second.mStationHero);
		Assert.Null(town.GetHeroSationThrone(captain));
		Assert.Contains(EUIPanelBuildFunction.StationHero, first.GetShowPanels());

		XTable save = TestGame.Save();
		Assert.Equal("2001/0//100/0/1/0/0/0/0*2021/0//100/0/1/0/0/0/0", save.String("Heroes"));
		Assert.Equal("22,2001,500;22,2021,1000", save.String("RecordAction"));
		Assert.Contains("~12~232~2~3~0~~~1~2001~", save.String("Facilities"));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void HeroEvolvesForBloodByTimeOrWithCrystalsUntilThePalaceIsTooLow()
	{
		Start();
		Town town = Login(3, Duke + 1, 0, Hero(Duke + 1, 1), "Blood1", 10, "Blood2", 10, "Blood3", 10, "CrystalNumber", 100);
		Hero duke = town.Heroes[EHeroType.Duke];
		HeroController panel = HeroPanel(duke);

		panel.ButtonEvolution.OnClick();
		Assert.Equal(0, (int)town.Blood1);
		Assert.Equal(EHeroEvolutionStateType.Evolutioning, duke.GetEvolutionState());
		PlayerLoop.PassRealtime(60);
		PlayerLoop.Run(20);
		Assert.Equal(2, duke.mStar);
		Assert.True(panel.ButtonShare.gameObject.activeSelf);

		// Two stars let the duke reach level 3 and evolve again, finished at once for crystals.
		duke.AddExp(200);
		Assert.Equal(Duke + 2, ((HeroThrone)town.Facilities[Throne1]).mHeroTemplateId);
		panel.ButtonEvolution.OnClick();
		panel.ButtonFinishEvolutioning.OnClick();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(3, duke.mStar);
		Assert.Equal(0, (int)town.Blood2);
		Assert.Equal(100 - GameWorld.TimeCostCrystal(120), (int)town.CrystalNumber);

		// A third star needs a level-3 palace: the button does nothing.
		Assert.Equal(EHeroEvolutionStateType.LessPalaceLevel, duke.GetEvolutionState());
		panel.ButtonEvolution.OnClick();
		Assert.Equal(10, (int)town.Blood3);
		Assert.Equal(0, duke.EvolutionStartTime);

		XTable save = TestGame.Save();
		Assert.StartsWith("2003/0//100/0/3/0/", save.String("Heroes"));
		Assert.Equal("21,2002,10;21,2003,10;6,120,5,2003", save.String("RecordAction"));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void ReRolledSkillComesFromTheServerIsLearnedAndAPendingOneIsForgottenForBlood()
	{
		Town town;
		Hero duke;
		HeroSkillLearnPanel learn;
		using (TestGame.StartServer())
		{
			Start(registered: false);
			town = Login(3, Duke + 1, 0, Hero(Duke + 1, 2), "Blood1", 10, "Blood2", 10);
			duke = town.Heroes[EHeroType.Duke];
			// The game's start on its connection: the version check and a new account, logged in.
			GameApp.GameWorld.SendVerDesc();
			GameApp.AccountSystem.RegistAccount("");
			TestGame.WaitFor(() => GameApp.AccountSystem.mAccountId != 0);

			HeroController panel = HeroPanel(duke);
			panel.ButtonLearnSkill.OnClick();
			learn = panel.HeroSkillLearnPanel;
			// No Blood3 or Blood4: those levels cannot be clicked.
			Assert.True(learn.ButtonSkillLevel_1.GetComponent<BoxCollider>().enabled);
			Assert.False(learn.ButtonSkillLevel_3.GetComponent<BoxCollider>().enabled);
			learn.ButtonSkillLevel_1.OnClick();
			Assert.Equal(0, (int)town.Blood1);
			// The record goes up with the next town save; the answer's skill fills the empty slot.
			TestGame.WaitFor(() => duke.mPassiveSkillLists.Count == 1);
		}
		TestGame.WaitFor(() => !GameApp.ClientSocket.Connected);
		int first = duke.mPassiveSkillLists[0];
		Assert.Equal(1, PassiveSkillTemplate.GetTemplate(first).Level);
		Assert.Equal(0, duke.mTPassiveSkill);

		// A level-2 skill of the type already learned stays pending, then is forgotten for Blood3.
		learn.ButtonSkillLevel_2.OnClick();
		int second = PassiveSkillTemplate.GetTemplate(first).UpdateTo;
		TestGame.Receive(TestGame.Message("SC_REFRESHSKILL", "templateId", second));
		PlayerLoop.Frame();
		Assert.Equal(second, duke.mTPassiveSkill);
		Assert.Equal(new[] { first }, duke.mPassiveSkillLists);
		learn.ButtonForget.OnClick();
		learn.ButtonForgetSure.OnClick();
		Assert.Equal(0, duke.mTPassiveSkill);
		Assert.Equal(0, (int)town.Blood2);
		Assert.Equal(20, (int)town.Blood3);

		Assert.Equal("24,2002,2;23,2002," + second + "," + (int)ECurrencyType.Blood3 + ",20", GameApp.GameWorld.GetRecordAction());
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void HeroesHealByTimeOrForCrystalsAndTakeOneSpiritAtATime()
	{
		Start();
		int now = GameApp.GameSystemTime;
		// The duke was left at half health 150 s ago; the captain fell just now.
		Town town = Login(3, Duke, Duke + 20, Hero(Duke, 1, 50, now - 150) + "*" + Hero(Duke + 20, 1, 0, now), "CrystalNumber", 5, "SpiritNum", 2);
		Hero duke = town.Heroes[EHeroType.Duke];
		Hero captain = town.Heroes[EHeroType.Captain];
		HeroThrone throne = (HeroThrone)town.Facilities[Throne1];
		Ui();
		// Level 1 heals fully in HeroRecoverHp(1) = 600 s.
		Assert.Equal(0.75f, duke.mHpLife, 2);
		Assert.Contains(EUIPanelBuildFunction.Heal, throne.GetShowPanels());

		// The captain's 600 s cost more than the 5 crystals; the duke's 150 s cost 3.
		captain.HealthHero();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(0f, captain.mHpLife, 2);
		duke.HealthHero();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(1f, duke.mHpLife);
		Assert.Equal(5 - GameWorld.TimeCostCrystal(150), (int)town.CrystalNumber);
		Assert.DoesNotContain(EUIPanelBuildFunction.Heal, throne.GetShowPanels());

		// One spirit at a time; it wears off after SpiriteEffect.Time.
		Assert.Contains(EUIPanelBuildFunction.Spirit, throne.GetShowPanels());
		duke.UseSprite();
		duke.UseSprite();
		Assert.Equal(1, (int)town.Spirit);
		Assert.NotEqual(0, duke.SpiritStartTime);
		PlayerLoop.PassRealtime(CommonSettings.SpiritEffects.Time);
		PlayerLoop.Run(20);
		Assert.Equal(0, duke.SpiritStartTime);
		Assert.Empty(PlayerLoop.Errors);
	}
}
