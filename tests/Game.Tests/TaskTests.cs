using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Task groups and achievements: task points finish a group, its reward is taken once and opens the
/// next group, the task state travels in the town's TaskInfo, and an achievement tier pays its
/// crystals once. The game starts as the scene "main" has it and the player's town comes from an
/// SC_TOWN message; the datasheets are loaded through the templates.
/// </summary>
[Collection("Engine")]
public class TaskTests
{
	const int PalaceId = 1;
	const int StairId = 2;

	static void StartGame()
	{
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "task-tests-" + Guid.NewGuid());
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
			Facility(PalaceId, 1, 1, "Facilities/Palace/Prefabs/Palace1"),
			Facility(StairId, 4, 0, "Facilities/Castle/Prefabs/Staircase1")));
		UserTemplate.msInstance.LoadDataSheet(Sheet(Row(3, "1", "1", "1000")));
		// Group 1 (a building to destroy twice, 500 gold to store) opens group 2 when rewarded.
		TaskTemplate.msInstance.LoadDataSheet(Sheet(
			Row(7, "101", ((int)ETaskType.DestroyBuilding).ToString(), "1", "2", "task_destroy", "", ""),
			Row(7, "102", ((int)ETaskType.StorageResources).ToString(), "3", "500", "task_gold", "", ""),
			Row(7, "103", ((int)ETaskType.PassPVELevel).ToString(), "7", "3", "task_pve", "", "")));
		TaskGroupTemplate.msInstance.LoadDataSheet(Sheet(
			Row(7, "1", "", "2", "101,102", (int)ECurrencyType.Crystal + ",50", "group_1", ""),
			Row(7, "2", "1", "", "103", (int)ECurrencyType.Crystal + ",10", "group_2", "")));
		// AttackMaster tiers: 2, 10 and 50 attacks.
		AchievementTemplate.msInstance.LoadDataSheet(Sheet(
			Row(10, "51", "a", "b", ((int)EAchievementType.AttackMaster).ToString(), "1", "2", "5", "30"),
			Row(10, "52", "a", "b", ((int)EAchievementType.AttackMaster).ToString(), "2", "10", "5", "60"),
			Row(10, "53", "a", "b", ((int)EAchievementType.AttackMaster).ToString(), "3", "50", "5", "90")));
		AchievementTemplate.InitDic();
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

	static string Facility(int id, int facilityCase, int buildType, string model)
	{
		string[] cells = Row(64).Split('\t');
		cells[0] = id.ToString();
		cells[3] = facilityCase.ToString();
		cells[5] = "1";
		cells[11] = "1";
		cells[22] = buildType.ToString();
		cells[51] = string.Empty;
		cells[52] = "False";
		cells[53] = "True";
		cells[57] = model;
		return string.Join("\t", cells);
	}

	/// <summary>
	/// The SC_TOWN of the player's town: a palace and a stair, every achievement but AttackMaster
	/// fully claimed, and the given TaskInfo (none for a new account).
	/// </summary>
	static XTable TownMessage(string taskInfo)
	{
		XTable message = new XTable();
		message["Level"] = 1;
		message["NickName"] = "player";
		message["CastleLevel"] = 1;
		message["CastleStyle"] = "0,1";
		message["Facilities"] = Place(1, PalaceId, 0, 0) + "+" + Place(2, StairId, 0, 3);
		List<string> achievements = new List<string>();
		foreach (EAchievementType type in Enum.GetValues(typeof(EAchievementType)))
		{
			if (type != EAchievementType.AttackMaster)
			{
				achievements.Add((int)type + ",0,3");
			}
		}
		message["AchievementInfo"] = string.Join(";", achievements);
		if (taskInfo != null)
		{
			message["TaskInfo"] = taskInfo;
		}
		return message;
	}

	static string Place(int id, int templateId, int row, int column)
	{
		return id + "~" + id + "~" + templateId + "~" + row + "~" + column + "~0~~~0~0~~~0~0~0~0~";
	}

	static Town PlayerTown()
	{
		// What the palace's art would carry: the animation its idle plays.
		Resources.Load<GameObject>("Facilities/Palace/Prefabs/Palace1").AddComponent<Animation>();
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(TownMessage(null)), true);
		GameApp.GameWorld.SetPlayerTown(town);
		return town;
	}

	static void FinishGroupOne(TaskSystem tasks)
	{
		tasks.AddPoint(ETaskType.DestroyBuilding, 1, 1);
		tasks.AddPoint(ETaskType.DestroyBuilding, 1, 1);
		tasks.AddPoint(ETaskType.StorageResources, 3, 600);
		tasks.CheckProcess();
	}

	[Fact]
	public void TaskPointsFinishTheGroupWhoseRewardIsTakenOnceAndOpensTheNext()
	{
		StartGame();
		Town town = PlayerTown();
		TaskSystem tasks = GameApp.TaskSystem;
		Assert.Equal(new[] { 1 }, tasks.mTaskGroups.Keys);
		TaskGroup group = tasks.mTaskGroups[1];
		Task destroy = group.mTaskList[0];
		Task gold = group.mTaskList[1];

		// Counted tasks add up for their own target only; amount tasks keep the highest amount.
		tasks.AddPoint(ETaskType.DestroyBuilding, 1, 1);
		tasks.AddPoint(ETaskType.DestroyBuilding, 2, 1);
		tasks.AddPoint(ETaskType.StorageResources, 3, 300);
		tasks.AddPoint(ETaskType.StorageResources, 3, 200);
		Assert.Equal(1, destroy.mValue);
		Assert.Equal(300, gold.mValue);
		Assert.True(tasks.mIsChange);

		// The group is finished only when all its tasks are; before that its reward is refused.
		tasks.AddPoint(ETaskType.DestroyBuilding, 1, 1);
		Assert.True(destroy.mIsFinish);
		tasks.CheckProcess();
		Assert.False(group.mIsFinish);
		int crystals = town.CrystalNumber;
		tasks.GetReward(1);
		Assert.Equal(crystals, (int)town.CrystalNumber);

		tasks.AddPoint(ETaskType.StorageResources, 3, 600);
		Assert.Equal(500, gold.mValue);
		tasks.CheckProcess();
		Assert.True(group.mIsFinish);
		Assert.Equal(1, tasks.mFinishPoint);

		tasks.GetReward(1);
		tasks.GetReward(1);
		Assert.Equal(crystals + 50, (int)town.CrystalNumber);
		Assert.Equal(new[] { 2 }, tasks.mTaskGroups.Keys);
		Assert.Equal(0, tasks.mFinishPoint);
	}

	[Fact]
	public void TaskStateGoesOutInThePartialSaveAndComesBackFromSCTown()
	{
		StartGame();
		Town town = PlayerTown();
		TaskSystem tasks = GameApp.TaskSystem;
		FinishGroupOne(tasks);
		tasks.GetReward(1);
		tasks.AddPoint(ETaskType.PassPVELevel, 7, 1);

		// A change sends TaskInfo with the next partial save; once the save is accepted it is not sent again.
		string taskInfo = town.GetTownXTable(false).String("TaskInfo");
		Assert.Equal(tasks.GetMessageString(), taskInfo);
		town.ClearChangeMark();
		Assert.False(town.GetTownXTable(false).Contains("TaskInfo"));

		// The next login's SC_TOWN gives it back: group 1 stays rewarded, group 2 keeps its point.
		new Town().LoadTownInfo(Town.GetSCTownByXTable(TownMessage(taskInfo)), true);
		Assert.Equal(new[] { 2 }, tasks.mTaskGroups.Keys);
		Assert.Equal(1, tasks.mTaskGroups[2].mTaskList[0].mValue);
		Assert.Equal(taskInfo, tasks.GetMessageString());

		// A new account starts from the first group again.
		tasks.InitInfo(string.Empty);
		Assert.Equal(new[] { 1 }, tasks.mTaskGroups.Keys);
		Assert.Equal(0, tasks.mTaskGroups[1].mTaskList[0].mValue);
	}

	[Fact]
	public void AnAchievementTierReachedPaysItsCrystalsOnce()
	{
		StartGame();
		Town town = PlayerTown();
		AchievementSystem achievements = GameApp.AchievementSystem;

		achievements.AddPoint(EAchievementType.AttackMaster, 1);
		AchievementPoint point = achievements.mAchievementPointList[EAchievementType.AttackMaster];
		int crystals = town.CrystalNumber;
		achievements.ReceiveReward(point);
		Assert.Equal(0, point.mReceiveLevel);
		Assert.Equal(0, achievements.mUnReceivePoint);

		achievements.AddPoint(EAchievementType.AttackMaster, 1);
		Assert.True(point.mIsNeedTip);
		Assert.Equal(1, achievements.mUnReceivePoint);
		achievements.ReceiveReward(point);
		achievements.ReceiveReward(point);
		Assert.Equal(crystals + 30, (int)town.CrystalNumber);
		Assert.Equal(1, point.mReceiveLevel);
		Assert.Equal(0, achievements.mUnReceivePoint);
	}
}
