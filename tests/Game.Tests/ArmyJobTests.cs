using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The army jobs on the shipped data: troops trained in the barracks (by time, up to the town's
/// population, cancelled, finished with crystals), troop and spell levels researched in the
/// laboratory, technologies learned and reset, and spell points refilled in the magic room. The
/// town comes from SC_TOWN; the jobs are driven the way their panels call the buildings, and a
/// crystal price is confirmed on the game's own WindowUseCrystal panel.
/// </summary>
[Collection("Engine")]
public class ArmyJobTests
{
	const int PalaceLevel2 = 3, Stair = 466, Barracks1 = 128, Laboratory1 = 149, Laboratory2 = 150, MagicRoom1 = 170;

	/// <summary>
	/// The game started offline: the client lets go of its connection, so no save goes out (and
	/// clears the town's change marks), whatever listens on the server's port.
	/// </summary>
	static void Start()
	{
		TestGame.Start();
		GameApp.ClientSocket.Dispose();
		LocalSaved.Instance.NG = 1000;
	}

	/// <summary>
	/// The player's town, logged in: a level 2 palace (past the tutorial) holding the given gold and
	/// meat, stairs, and the given buildings.
	/// </summary>
	static Town Login(int gold, int meat, int crystals, string monsters, params string[] buildings)
	{
		XTable town = TestGame.Message("SC_TOWN", "Level", 1, "NickName", "player", "CastleLevel", 2, "CastleStyle", "0,1",
			"CrystalNumber", crystals, "Monsters", monsters, "Facilities", string.Join("+", new[] {
				TestGame.Facility(1, Stair, 0, 0), TestGame.Facility(2, PalaceLevel2, 0, 1, "3/" + gold + "*4/" + meat), TestGame.Facility(3, Stair, 1, 4) }.Concat(buildings)));
		return TestGame.Login(town);
	}

	static void Seconds(float seconds)
	{
		PlayerLoop.Run((int)(seconds * 30));
	}

	[Fact]
	public void TroopsTrainInTheBarracksUpToThePopulationCap()
	{
		// 17 orcs in a town of 20; the level 1 barracks trains for meat, 20 a troop, 5 seconds each.
		Start();
		Town town = Login(0, 100, 0, "1/17", TestGame.Facility(4, Barracks1, 0, 3));
		Barracks barracks = town.Barracks[0];
		MonsterTemplate orc = GameWorld.GetMonsterTemplateByType(EMonsterType.Orc);
		MonsterTemplate goblin = GameWorld.GetMonsterTemplateByType(EMonsterType.Goblin);

		// Clicks on the train panel's troop icons (MonsterIcon).
		foreach (MonsterTemplate troop in new[] { orc, orc, orc, goblin, goblin, goblin })
		{
			barracks.ProductOneMonster(troop);
		}
		// The sixth finds no meat left: it is not queued.
		Assert.Equal(0, (int)town.MeatStockTotal);
		Assert.Equal(2, barracks.MonstersProducting[EMonsterType.Goblin]);
		// A goblin taken off the queue (a click on its TrainingIcon) gives its meat back.
		barracks.DeleteOneProducting(goblin);
		Assert.Equal(20, (int)town.MeatStockTotal);
		Assert.Equal(4, barracks.MonsterProductingPopula);

		// The three orcs join the town; the goblin would pass the cap of 20, so the barracks waits.
		Seconds(20);
		Assert.Equal(20, town.Monsters[EMonsterType.Orc]);
		Assert.False(town.Monsters.ContainsKey(EMonsterType.Goblin));
		Assert.True(barracks.IsPauseProducting);
		Assert.Equal(new[] { EMonsterType.Goblin }, barracks.ProductingList);

		XTable save = TestGame.Save();
		Assert.Equal("1/20", save.String("Monsters"));
		Assert.Contains("1,1001,3", save.String("RecordAction").Split(';'));
		Assert.Contains("1,1041,2", save.String("RecordAction").Split(';'));
		Assert.Contains("13,1041,1", save.String("RecordAction").Split(';'));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void TrainingLoadedFromTheTownIsFinishedNowForCrystals()
	{
		// The town comes back with two orcs and a goblin in training, the head started 2 seconds ago.
		Start();
		Town town = Login(0, 0, 5, "", TestGame.Facility(4, Barracks1, 0, 3, producing: "1/2*3/1", produceStart: GameApp.GameSystemTime - 2));
		Barracks barracks = town.Barracks[0];
		Assert.InRange(barracks.GetTimeLeftTotal(), 12, 13);
		TestGame.Panel<WindowUseCrystalController>(EUiPanel.WindowUseCrystal);

		// The barracks' "finish now": 13 seconds cost one crystal, confirmed on the crystal window.
		barracks.FinishNow();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(4, (int)town.CrystalNumber);
		Assert.Equal(2, town.Monsters[EMonsterType.Orc]);
		Assert.Equal(1, town.Monsters[EMonsterType.Goblin]);
		Assert.Empty(barracks.ProductingList);
		Assert.Equal(0, barracks.MonsterProductingPopula);

		XTable save = TestGame.Save();
		Assert.Equal("1/2*3/1", save.String("Monsters"));
		Assert.Equal(4, save.Int("CrystalNumber"));
		Assert.Matches("^6,1[23](\\.[0-9]+)?,2,0$", save.String("RecordAction"));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void ATroopTakenOffBehindTheHeadLeavesItsTimeWhichTheSaveCarriesAsItsStart()
	{
		// Two orcs in training, the head started 2 seconds ago of its 5, and a goblin behind them.
		Start();
		Town town = Login(0, 0, 0, "", TestGame.Facility(4, Barracks1, 0, 3, producing: "1/2*3/1", produceStart: GameApp.GameSystemTime - 2));
		Barracks barracks = town.Barracks[0];
		barracks.DeleteOneProducting(GameWorld.GetMonsterTemplateByType(EMonsterType.Goblin));
		Assert.Equal(new[] { EMonsterType.Orc }, barracks.ProductingList);
		Assert.InRange(barracks.CurrentProductingTimeLeft, 2, 3);

		// The save gives the head's start back, whole seconds down.
		string[] saved = TestGame.Save().String("Facilities").Split('+').Single(facility => facility.StartsWith("4~")).Split('~');
		Assert.InRange(int.Parse(saved[14]), GameApp.GameSystemTime - 3, GameApp.GameSystemTime - 2);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void TroopAndSpellLevelsAreResearchedInTheLaboratory()
	{
		Start();
		Town town = Login(500, 1000, 1, "", TestGame.Facility(4, Laboratory1, 1, 0));
		Laboratory laboratory = town.Laboratory;

		// The research panel (ResearchMonsterInfo) starts the orcs' next level for 500 gold; the lab
		// takes one research at a time.
		laboratory.LevelUpStart(GameWorld.GetMonsterTemplateByType(EMonsterType.Orc));
		laboratory.LevelUpStart(GameWorld.GetMagicTemplateByType(EMagicType.LightningStorm, town));
		Assert.Equal(0, (int)town.GoldStockTotal);
		Assert.Equal(1000, (int)town.MeatStockTotal);
		Seconds(61);
		Assert.False(laboratory.IsResearching);
		Assert.Equal(1002, GameWorld.GetMonsterTemplateByType(EMonsterType.Orc).TemplateID);

		// The storm's next level for 1000 meat, finished at once for a crystal (the panel's finish now).
		laboratory.LevelUpStart(GameWorld.GetMagicTemplateByType(EMagicType.LightningStorm, town));
		Assert.True(laboratory.LevelUpNow());
		Seconds(1);
		Assert.Equal(12, GameWorld.GetMagicTemplateByType(EMagicType.LightningStorm, town).TemplateID);
		Assert.Equal(0, (int)town.MeatStockTotal);
		Assert.Equal(0, (int)town.CrystalNumber);

		XTable save = TestGame.Save();
		Assert.Contains("~1/2/1*1/2/2~", save.String("Facilities"));
		Assert.Equal(new[] { "9,1001", "6,60,3,11" }, save.String("RecordAction").Split(';'));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void TechnologiesAreLearnedWithinThePalacePointsAndReset()
	{
		Start();
		// A level 2 palace gives 10 technology points (TechlonogyPoint); the level 2 lab opens every
		// technology. The technology panel's Upgrade and Reset call the lab.
		Town town = Login(0, 0, 1, "", TestGame.Facility(4, Laboratory2, 1, 0));
		Laboratory laboratory = town.Laboratory;

		// Fire bolt needs the magic shield first. Then the first level of all ten spends the 10
		// points, and the shield's second level (2 points) finds none left.
		laboratory.LearnOneTechnology(ETechlonogyType.FireBolt);
		Assert.Empty(laboratory.mTechnologies);
		foreach (ETechlonogyType type in Enum.GetValues(typeof(ETechlonogyType)))
		{
			laboratory.LearnOneTechnology(type);
		}
		laboratory.LearnOneTechnology(ETechlonogyType.MagicShield);
		Assert.Equal(10, laboratory.mTechnologies.Count);
		Assert.All(laboratory.mTechnologies.Values, t => Assert.Equal(1, t.Level));
		Assert.Equal(10, laboratory.mTechnologyPointUsed);

		// A reset frees the points and starts a minute's wait; within it a reset buys off the wait
		// for a crystal and leaves the technologies; the next reset clears them again.
		laboratory.ResetTechnology();
		Assert.Empty(laboratory.mTechnologies);
		laboratory.LearnOneTechnology(ETechlonogyType.MagicShield);
		laboratory.ResetTechnology();
		Assert.Equal(0, (int)town.CrystalNumber);
		Assert.Equal(1, laboratory.mTechnologyPointUsed);
		laboratory.ResetTechnology();
		Assert.Empty(laboratory.mTechnologies);
		Assert.Equal(0, laboratory.mTechnologyPointUsed);

		// A tap on the lab shows its function bar, whose Technology button opens the technology
		// panel; there the magic shield's icon and Upgrade learn it.
		BuildFunctionController bar = TestGame.Panel<BuildFunctionController>(EUiPanel.BuildFunction);
		// The bar's prices sit on their buttons, as in its prefab.
		bar.UpgradeFinishNowPrice.transform.parent = bar.UpgradeFinishNow.transform;
		bar.FullNowPrice.transform.parent = bar.FullNow.transform;
		TechnologyController panel = TestGame.Panel<TechnologyController>(EUiPanel.Technology);
		GameApp.GameGui.SetCholiseFacilityActive(laboratory);
		PlayerLoop.Frame();
		Assert.True(bar.Technology.gameObject.activeSelf);
		bar.Technology.OnClick();
		PlayerLoop.Frame();
		panel.IconMagicshield.ButtonIcon.OnClick();
		panel.ButtonUpgrade.OnClick();
		Assert.Equal(1, laboratory.mTechnologies[ETechlonogyType.MagicShield].Level);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void SpellPointsComeBackWithTimeOrAreFilledForCrystals()
	{
		Start();
		int now = GameApp.GameSystemTime;
		// The level 1 room holds 4 points, one back a minute (PointRecoverTime); empty since 130 s ago.
		// The magic panel's finish now asks the crystal window.
		Town town = Login(0, 0, 1, "", TestGame.Facility(4, MagicRoom1, 1, 0, pointStart: now - 130));
		MagicRoom room = town.MagicRoom;
		TestGame.Panel<WindowUseCrystalController>(EUiPanel.WindowUseCrystal);
		Seconds(1);
		Assert.Equal(2, (int)room.PointNumber);

		// Filling the last 110 seconds costs 2 crystals: one is not enough.
		room.FinishNow();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(2, (int)room.PointNumber);
		Assert.Equal(1, (int)town.CrystalNumber);

		// A minute on, one more point is back and the last 50 seconds cost the one crystal.
		Seconds(60);
		Assert.Equal(3, (int)room.PointNumber);
		room.FinishNow();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(4, (int)room.PointNumber);
		Assert.Equal(0, (int)town.CrystalNumber);

		XTable save = TestGame.Save();
		Assert.Equal("4", save.String("Facilities").Split('+').Single(f => f.StartsWith("4~")).Split('~')[12]);
		Assert.Matches("^6,[0-9.]+,4,0$", save.String("RecordAction"));
		Assert.Empty(PlayerLoop.Errors);
	}
}
