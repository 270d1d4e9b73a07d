using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle: a PvE attack on an NPC castle from EnterBattle to its settlement, an attack's damage,
/// and the replay of a recorded battle. The game starts as the scene "main" has it (a GameApp object
/// with its components, the Town, Monster and Effect roots), and the battle's datasheets are loaded
/// through the templates. There is no art: the test gives the models it uses what their prefabs
/// would carry (an Animation, the AnimationController and the named points).
/// </summary>
[Collection("Engine")]
public class BattleTests
{
	const int PalaceId = 1;
	const int StairId = 2;
	const int OrcId = 1001;
	const int GnollId = 1002;
	const int ChopId = 1;
	const int LevelId = 1;
	const int CastleId = 1;

	static void StartGame()
	{
		PlayerLoop.Reset();
		// Reset destroys with no OnDestroy, so the units' own lists still hold the last test's.
		Monster.Instances.Clear();
		AttackTarget.Instances.Clear();
		AttackCaster.Instances.Clear();
		AIAgent.Instances.Clear();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		string data = Path.Combine(Path.GetTempPath(), "battle-tests");
		if (Directory.Exists(data))
		{
			Directory.Delete(data, true);
		}
		Application.persistentDataPath = data;
		// The scene main: the world's roots, the camera, the UI root with its Alert panel, and GameApp.
		new GameObject("Town");
		new GameObject("Monster");
		new GameObject("Effect");
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject uiRoot = new GameObject("UI Root");
		new GameObject("Camera").AddComponent<Camera>().transform.parent = uiRoot.transform;
		GameObject panels = new GameObject("UIPanel");
		panels.transform.parent = uiRoot.transform;
		new GameObject("Alert").AddComponent<AlertController>().transform.parent = panels.transform;
		GameObject root = new GameObject("GameApp");
		new GameObject("Sound").transform.parent = root.transform;
		root.AddComponent<ResLoader>();
		root.AddComponent<WWWFileHandle>();
		root.AddComponent<Pay>();
		root.AddComponent<NGController>();
		root.AddComponent<GameApp>();

		CastleTemplate.msInstance.LoadDataSheet(Sheet(Row(6, "1", "1", "1", "4", "0", "0")));
		FacilityTemplate.msInstance.LoadDataSheet(Sheet(
			Facility(PalaceId, 1, 1, 200, 5, 40, "Facilities/Palace/Prefabs/Palace1"),
			Facility(StairId, 4, 0, 0, 0, 0, "Facilities/Castle/Prefabs/Staircase1")));
		MonsterTemplate.msInstance.LoadDataSheet(Sheet(Unit(OrcId, EMonsterType.Orc, "Monster/Orc/Prefabs/Orc"), Unit(GnollId, EMonsterType.Gnoll, "Monster/Gnoll/Prefabs/Gnoll")));
		AttackTemplate.msInstance.LoadDataSheet(Sheet(Row(21, ChopId.ToString(), "Chop", ((int)AttackType.ChopAttack).ToString(), "0", "0", "{}", "30", "0", "0", "0", "0", "0", "Death1", "", "", "", "", "", "", "", "0")));
		LevelTemplate.msInstance.LoadDataSheet(Sheet(Row(17, LevelId.ToString(), "1", "1", ((int)LevelType.PlayerAttack).ToString(), CastleId.ToString(), "", "", "", "", "", "", "", "0", "0", "0", "0", "0")));
		NPCCastleTemplate.msInstance.LoadDataSheet(Sheet(Row(2, CastleId.ToString(),
			"{Level=1,NickName='npc',CastleLevel=1,CastleStyle='0,1',Facilities='" + Place(1, PalaceId, 0, 0, "3/1000") + "+" + Place(2, StairId, 0, 3, "") + "'}")));
		// The templates index their rows once, at first use in the process; these rows get new indexes.
		BindingFlags index = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(MonsterTemplate).GetField("mMonsterDic", index).SetValue(null, null);
		typeof(MonsterTemplate).GetField("mHeroDic", index).SetValue(null, null);
		typeof(FacilityTemplate).GetField("mBuildingDic", index).SetValue(null, null);
		typeof(CastleTemplate).GetField("msLevelDics", index).SetValue(null, null);
		LevelTemplate.InitDic();
	}

	static string Sheet(params string[] rows)
	{
		return "header\n" + string.Join("\n", rows) + "\n";
	}

	static string Row(int count, params string[] cells)
	{
		string[] row = new string[count];
		for (int i = 0; i < count; i++)
		{
			row[i] = i < cells.Length ? cells[i] : "0";
		}
		return string.Join("\t", row);
	}

	/// <summary>
	/// A FacilityTemplate row: case, level 1, one tile, building type, health, physical defence, no
	/// AI, attackable when it has health, seen, model and destroy weight; 0 elsewhere.
	/// </summary>
	static string Facility(int id, int facilityCase, int buildType, int health, int defence, int weight, string model)
	{
		string[] cells = Row(64).Split('\t');
		cells[0] = id.ToString();
		cells[3] = facilityCase.ToString();
		cells[5] = "1";
		cells[11] = "1";
		cells[22] = buildType.ToString();
		cells[24] = health.ToString();
		cells[38] = defence.ToString();
		cells[51] = string.Empty;
		cells[52] = health > 0 ? "True" : "False";
		cells[53] = "True";
		cells[57] = model;
		cells[63] = weight.ToString();
		return string.Join("\t", cells);
	}

	/// <summary>
	/// A MonsterTemplate row of a walking level 1 attacker: the chop as default attack, 100 health,
	/// speed 10, weight 10, range 5, one bullet on one target of the enemy, 100 attacks of 10 damage
	/// every half second, MovableAttackerAI, and the model; 0 elsewhere.
	/// </summary>
	static string Unit(int id, EMonsterType type, string model)
	{
		string[] cells = Row(56).Split('\t');
		cells[0] = id.ToString();
		cells[4] = "1";
		cells[6] = ((int)type).ToString();
		cells[28] = ChopId.ToString();
		cells[29] = "100";
		cells[30] = "10";
		cells[31] = "10";
		cells[32] = "False";
		cells[34] = "5";
		cells[35] = "1";
		cells[36] = "1";
		cells[37] = string.Empty;
		cells[38] = string.Empty;
		cells[40] = ((int)AttackTargetGroup.EnemyAll).ToString();
		cells[42] = "100";
		cells[43] = "10";
		cells[48] = "0.5";
		cells[49] = "MovableAttackerAI";
		cells[54] = model;
		return string.Join("\t", cells);
	}

	/// <summary>
	/// One facility of a town's Facilities text.
	/// </summary>
	static string Place(int id, int templateId, int row, int column, string resources)
	{
		return id + "~" + id + "~" + templateId + "~" + row + "~" + column + "~0~" + resources + "~~0~0~~~0~0~0~0~";
	}

	/// <summary>
	/// Gives the prefab at path what the art would: an Animation, the AnimationController and the
	/// named points of a battle model.
	/// </summary>
	static void Art(string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		prefab.AddComponent<Animation>();
		prefab.AddComponent<AnimationController>();
		foreach (string point in new[] { "AttackPoint", "HeadPoint", "StandPoint", "LeftTopPoint", "RightBottomPoint" })
		{
			new GameObject(point).transform.parent = prefab.transform;
		}
	}

	static Town PlayerTown()
	{
		XTable message = new XTable();
		message["Level"] = 1;
		message["NickName"] = "player";
		message["CastleLevel"] = 1;
		message["CastleStyle"] = "0,1";
		message["Monsters"] = (int)EMonsterType.Orc + "/3*" + (int)EMonsterType.Gnoll + "/1";
		message["Facilities"] = Place(1, PalaceId, 0, 0, "3/100") + "+" + Place(2, StairId, 0, 3, "");
		List<string> achievements = new List<string>();
		foreach (EAchievementType type in Enum.GetValues(typeof(EAchievementType)))
		{
			achievements.Add((int)type + ",0,3");
		}
		message["AchievementInfo"] = string.Join(";", achievements);
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(message), true);
		GameApp.GameWorld.SetPlayerTown(town);
		return town;
	}

	/// <summary>
	/// The player (three orcs and a gnoll) enters the PvE level's battle as the PvE curtain does: the
	/// level's NPC castle is built as the enemy town, the army set out, and EnterBattle called.
	/// </summary>
	static BattleSettlement EnterPveAttack()
	{
		StartGame();
		foreach (string model in new[] { "Monster/Orc/Prefabs/Orc", "Monster/Gnoll/Prefabs/Gnoll", "Facilities/Palace/Prefabs/Palace1", "Facilities/Castle/Prefabs/Bigdoor1", "Facilities/Background/Prefabs/Star1", "Effect/Prefabs/Latticegow2" })
		{
			Art(model);
		}
		Resources.Load<GameObject>("Effect/Prefabs/Charactershadow").AddComponent<MeshRenderer>();
		PlayerLoop.Frame();
		Town player = PlayerTown();
		PlayerLoop.Frame();

		player.mNpcManager.InitBattle(LevelId);
		BattleSettlement settlement = player.StartForBattle(EBattleType.NpcAttack);
		GameApp.BattleSystem.EnterBattle(player, GameApp.GameWorld.mEnemyTown, settlement, LevelTemplate.GetTemplate(LevelId));
		PlayerLoop.Frame();
		return settlement;
	}

	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 900 && !done(); i++)
		{
			PlayerLoop.Frame();
		}
	}

	[Fact]
	public void PveAttackOnNpcCastleRunsToSettlementWithStarsAndLoot()
	{
		BattleSettlement settlement = EnterPveAttack();
		BattleSystem battle = GameApp.BattleSystem;
		Town castle = GameApp.GameWorld.CurrentTown;
		AttackTarget palace = castle.Palace.GameObject.GetComponent<AttackTarget>();
		Assert.Equal(BattleStageNames.Ready, battle.CurrentStage.Name);
		Assert.Equal(200f, palace.Health);

		Assert.True(settlement.SendAUnit(ECombatUnitType.Monster, MonsterTemplate.GetTemplate(OrcId), 1f));
		PlayerLoop.Frame();
		Assert.Equal(BattleStageNames.Fight, battle.CurrentStage.Name);
		RunUntil(() => palace.Health < 200f);
		// The chop's 30 and the orc's own 10, less the palace's defence of 5.
		Assert.Equal(165f, palace.Health);

		RunUntil(() => battle.CurrentStage.Name != BattleStageNames.Fight);
		Assert.Equal(BattleStageNames.Finish, battle.CurrentStage.Name);
		Assert.True(battle.IsEnemyPalaceDestroyed);
		Assert.Equal(3, settlement.StarGrade);
		// A fifth of the palace's 1000 gold.
		Assert.Equal(200, (int)settlement.AcquireGold);
		Assert.Equal(2, (int)settlement.ExpeditionsArmy[ECombatUnitType.Monster].Find(unit => unit.MonsterTemplate.TemplateID == OrcId).Count);

		battle.ConfirmBattleResult();
		PlayerLoop.Run(2);
		Assert.Null(battle.CurrentStage);
		Assert.Same(GameApp.GameWorld.PlayerTown, GameApp.GameWorld.CurrentTown);
		Assert.Empty(Monster.Instances);
	}

	[Fact]
	public void ReplayGivesBackTheRecordedDeploymentsAndRefusesAnotherVersion()
	{
		BattleSettlement settlement = EnterPveAttack();
		BattleSystem battle = GameApp.BattleSystem;
		Assert.True(settlement.SendAUnit(ECombatUnitType.Monster, MonsterTemplate.GetTemplate(OrcId), 1f));
		PlayerLoop.Run(10);
		Assert.True(settlement.SendAUnit(ECombatUnitType.Monster, MonsterTemplate.GetTemplate(GnollId), 1f));
		RunUntil(() => battle.CurrentStage.Name == BattleStageNames.Finish);
		string record = battle.Recorder.Result;
		Assert.StartsWith(battle.Recorder.RecordVersion, record);
		battle.ConfirmBattleResult();
		PlayerLoop.Run(2);

		Assert.False(battle.Player.Begin(record.Replace(battle.Recorder.RecordVersion, "Version:1.0.201401")));
		Assert.False(battle.Player.IsRunning);

		Assert.True(battle.Player.Begin(record));
		List<Monster> replayed = new List<Monster>();
		RunUntil(() =>
		{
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
		Assert.Equal("npc", GameApp.GameWorld.CurrentTown.NickName);
		Assert.Equal(new[] { OrcId, GnollId }, replayed.ConvertAll(monster => monster.Template.TemplateID));
		Assert.All(replayed, monster => Assert.Equal(BattleUnitSide.sideB, monster.BattleUnitComp.Side));
	}
}
