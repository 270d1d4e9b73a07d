using Xunit;

/// <summary>
/// Task groups and achievements on the shipped data: task points finish a group (101 collects gold
/// once, 102 trains 5 orcs), its 10 crystals are taken once and open group 2 (201: the palace to
/// level 2), the task state travels in the town's TaskInfo, and an achievement tier pays its
/// crystals once. The player's town comes from an SC_TOWN message (SocialJobTests.Login).
/// </summary>
[Collection("Engine")]
public class TaskTests
{
	static void FinishGroupOne(TaskSystem tasks)
	{
		tasks.AddPoint(ETaskType.CollectResource, ETaskCollectResourceType.Gold);
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Orc, 5);
		tasks.CheckProcess();
	}

	[Fact]
	public void TaskPointsFinishTheGroupWhoseRewardIsTakenOnceAndOpensTheNext()
	{
		Town town = SocialJobTests.Login();
		TaskSystem tasks = GameApp.TaskSystem;
		Assert.Equal(new[] { 1 }, tasks.mTaskGroups.Keys);
		TaskGroup group = tasks.mTaskGroups[1];
		Task collect = group.mTaskList[0];
		Task train = group.mTaskList[1];

		// Counted tasks add up for their own target only.
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Orc, 2);
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Gnoll, 1);
		Assert.Equal(2, train.mValue);
		Assert.True(tasks.mIsChange);

		// The group is finished only when all its tasks are; before that its reward is refused.
		tasks.AddPoint(ETaskType.CollectResource, ETaskCollectResourceType.Gold);
		Assert.True(collect.mIsFinish);
		tasks.CheckProcess();
		Assert.False(group.mIsFinish);
		int crystals = town.CrystalNumber;
		tasks.GetReward(1);
		Assert.Equal(crystals, (int)town.CrystalNumber);

		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Orc, 5);
		Assert.Equal(5, train.mValue);
		tasks.CheckProcess();
		Assert.True(group.mIsFinish);
		Assert.Equal(1, tasks.mFinishPoint);

		tasks.GetReward(1);
		tasks.GetReward(1);
		Assert.Equal(crystals + 10, (int)town.CrystalNumber);
		Assert.Equal(new[] { 2 }, tasks.mTaskGroups.Keys);
		Assert.Equal(0, tasks.mFinishPoint);

		// Level tasks keep the highest level reported.
		tasks.AddPoint(ETaskType.UpgradeBuildingTo, (int)EBuildingType.Palace, 1);
		tasks.AddPoint(ETaskType.UpgradeBuildingTo, (int)EBuildingType.Palace, 0);
		Assert.Equal(1, tasks.mTaskGroups[2].mTaskList[0].mValue);
	}

	[Fact]
	public void TaskStateGoesOutInThePartialSaveAndComesBackFromSCTown()
	{
		Town town = SocialJobTests.Login();
		TaskSystem tasks = GameApp.TaskSystem;
		FinishGroupOne(tasks);
		tasks.GetReward(1);
		tasks.AddPoint(ETaskType.UpgradeBuildingTo, (int)EBuildingType.Palace, 1);

		// A change sends TaskInfo with the next partial save; once the save is accepted it is not sent again.
		string taskInfo = town.GetTownXTable(false).String("TaskInfo");
		Assert.Equal(tasks.GetMessageString(), taskInfo);
		town.ClearChangeMark();
		Assert.False(town.GetTownXTable(false).Contains("TaskInfo"));

		// The next login's SC_TOWN gives it back: group 1 stays rewarded, group 2 keeps its point.
		SocialJobTests.Login("TaskInfo", taskInfo);
		tasks = GameApp.TaskSystem;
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
		Town town = SocialJobTests.Login();
		AchievementSystem achievements = GameApp.AchievementSystem;
		int waiting = achievements.mUnReceivePoint;

		// AttackMaster's first tier takes one attack and pays 5 crystals.
		achievements.AddPoint(EAchievementType.AttackMaster, 0);
		AchievementPoint point = achievements.mAchievementPointList[EAchievementType.AttackMaster];
		int crystals = town.CrystalNumber;
		achievements.ReceiveReward(point);
		Assert.Equal(0, point.mReceiveLevel);
		Assert.Equal(waiting, achievements.mUnReceivePoint);

		achievements.AddPoint(EAchievementType.AttackMaster, 1);
		Assert.True(point.mIsNeedTip);
		Assert.Equal(waiting + 1, achievements.mUnReceivePoint);
		achievements.ReceiveReward(point);
		achievements.ReceiveReward(point);
		Assert.Equal(crystals + 5, (int)town.CrystalNumber);
		Assert.Equal(1, point.mReceiveLevel);
		Assert.Equal(waiting, achievements.mUnReceivePoint);
	}
}
