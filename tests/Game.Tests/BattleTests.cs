using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's recording played back. (A PvE attack from its curtain to its settlement, with an
/// attack's damage, the stars and the loot, is BattleJobTests' PvE level.)
/// </summary>
[Collection("Engine")]
public class BattleTests
{
	[Fact]
	public void ReplayGivesBackTheRecordedDeploymentsAndRefusesAnotherVersion()
	{
		Town player = BattleJobTests.Login(1000);
		player.mNpcManager.InitBattle(3);
		BattleJobTests.Curtain(NextScene.BattleNpc, "TemplateId", 3);
		BattleSystem battle = GameApp.BattleSystem;
		TestGame.RunUntil(() => !GameApp.GameGui.IsOpenUi(EUiPanel.Curtain));
		BattleJobTests.SendOrc();
		string orcId = Monster.Instances.Last().gameObject.GetInstanceID().ToString();
		// A lightning storm cast between whole units, as a tap on the field casts it, and over.
		Assert.Equal(0, player.BattleSettlement.StartMagic(MagicTemplate.GetTemplate(11), new Vector3(12.5f, 7.25f, 0f)));
		PlayerLoop.Run(10);
		TestGame.RunUntil(() => Magic.Instances.Count == 0);
		// The next unit's id begins with all the first one's digits, as 1944 and 19440 do.
		while (new Object().GetInstanceID() < int.Parse(orcId + "0") - 1) { }
		Assert.True(player.BattleSettlement.SendAUnit(ECombatUnitType.Monster, MonsterTemplate.GetTemplate(1041), 1f));
		Assert.StartsWith(orcId, Monster.Instances.Last().gameObject.GetInstanceID().ToString());
		battle.ExitBattle();
		TestGame.RunUntil(() => battle.CurrentStage.Name == BattleStageNames.Finish);
		string record = battle.Recorder.Result;
		battle.ConfirmBattleResult();
		PlayerLoop.Run(2);
		Assert.Null(battle.CurrentStage);

		Assert.False(battle.Player.Begin(record.Replace(battle.Recorder.RecordVersion, "Version:1.0.201401")));
		Assert.False(battle.Player.IsRunning);

		Assert.True(battle.Player.Begin(record));
		List<Monster> replayed = new List<Monster>();
		List<Vector2> spells = new List<Vector2>();
		TestGame.RunUntil(() =>
		{
			spells.AddRange(Magic.Instances.ConvertAll(magic => magic.mPostion).FindAll(position => !spells.Contains(position)));
			foreach (Monster monster in Monster.Instances)
			{
				if (!replayed.Contains(monster))
				{
					replayed.Add(monster);
				}
			}
			return !battle.Player.IsRunning;
		});
		Assert.False(battle.Player.IsRunning);
		Assert.Equal("NPCCastle_1", GameApp.GameWorld.CurrentTown.NickName);
		Assert.Equal(new[] { 1001, 1041 }, replayed.ConvertAll(monster => monster.Template.TemplateID));
		Assert.All(replayed, monster => Assert.Equal(BattleUnitSide.sideB, monster.BattleUnitComp.Side));
		Assert.Equal(new[] { 12.5f, 7.25f }, new[] { spells.Single().x, spells.Single().y });
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void AHeroMissileCastWithNoEnemyStandingFiresNoneAndTheHeroFightsOn()
	{
		BattleJobTests.Login(1000).mNpcManager.InitBattle(3);
		BattleJobTests.Curtain(NextScene.BattleNpc, "TemplateId", 3);
		TestGame.RunUntil(() => !GameApp.GameGui.IsOpenUi(EUiPanel.Curtain));
		// The town's own Teddy strikes only attackers, and none has been sent.
		Monster teddy = Monster.Create(2061, BattleUnitSide.SideA, 0f);
		GameApp.BattleSystem.CheckSkillTypeAndAddSkill(teddy, 0);
		Assert.False(teddy.GetComponent<AIAgent>().enabled);
		TestGame.RunUntil(() => teddy.GetComponent<AIAgent>().enabled);
		Assert.True(teddy.GetComponent<AIAgent>().enabled);
		Assert.Empty(teddy.GetComponent<HeroAttackMissile>().targets);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void ALevelsBonusesRaiseItsUnitsDamageAndDefenceEachByItsOwnField()
	{
		BattleJobTests.Login(1000).mNpcManager.InitBattle(3);
		BattleJobTests.Curtain(NextScene.BattleNpc, "TemplateId", 3);
		TestGame.RunUntil(() => !GameApp.GameGui.IsOpenUi(EUiPanel.Curtain));
		// The orc with 10 magic damage and 4 magic defence, and a level adding a half to magic damage and
		// a quarter to magic defence.
		string[] rows = GameApp.ResLoader.GetDataSheetFile("MonsterTemplate.dat").Replace("\r", "").Split('\n');
		int orcRow = System.Array.FindIndex(rows, row => row.StartsWith("1001\t"));
		string[] orc = rows[orcRow].Split('\t');
		orc[44] = "10";
		orc[46] = "4";
		rows[orcRow] = string.Join("\t", orc);
		MonsterTemplate.msInstance.LoadDataSheet(string.Join("\n", rows));
		LevelTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetDataSheetFile("LevelTemplate.dat").TrimEnd() + "\n99\t9\t9\t1\t\t\t\t\t\t\t\t\t0\t0\t0.5\t0.25\t0");

		Monster unit = Monster.Create(MonsterTemplate.GetTemplate(1001), BattleUnitSide.sideB, 0f, 0, -1, 0, LevelTemplate.GetTemplate(99));
		Assert.Equal(15f, unit.AttackCasterComp.MagicalDamage);
		Assert.Equal(5f, unit.AttackTargetComp.MagicalDefense);
	}
}
