using System.Collections.Generic;

/// <summary>
/// Task groups. The groups with no BeforeGroup open first; taking a group's reward opens the groups
/// named in its AfterGroup whose BeforeGroup groups have all been rewarded. The state travels in
/// the town's TaskInfo (see GetMessageString). Every AddPoint is also handed to the daily quests.
/// </summary>
public class TaskSystem : KernelSystem
{
    /// <summary>
    /// Open groups by template id, finished ones included until their reward is taken.
    /// </summary>
    public Dictionary<int, TaskGroup> mTaskGroups = new Dictionary<int, TaskGroup>();

    /// <summary>
    /// Finished groups whose reward waits to be taken.
    /// </summary>
    public int mFinishPoint;

    /// <summary>
    /// Raised when the state changes, so the next partial save sends TaskInfo.
    /// </summary>
    public bool mIsChange;

    private HashSet<int> mRewardedGroups = new HashSet<int>();

    private float mUpdateTimeLeft = 0.0f;
    private float mUpdateTime = 2f;

    public bool Init()
    {
        return true;
    }

    public void Update(float elapsed)
    {
        // Group states and mFinishPoint are recounted every 2 seconds instead of every frame.
        mUpdateTimeLeft -= elapsed;
        if (mUpdateTimeLeft < 0.0f)
        {
            mUpdateTimeLeft = mUpdateTime;
            CheckProcess();
        }
    }

    public void Quit()
    {
        mTaskGroups.Clear();
        mRewardedGroups.Clear();
        mFinishPoint = 0;
    }

    /// <summary>
    /// taskInfo is GetMessageString's form; null or "" (a new account) opens the first groups.
    /// </summary>
    public void InitInfo(string taskInfo)
    {
        mTaskGroups.Clear();
        mRewardedGroups.Clear();
        if (!string.IsNullOrEmpty(taskInfo))
        {
            foreach (string groupInfo in taskInfo.Split(';'))
            {
                string[] s = groupInfo.Split(',');
                int groupId = int.Parse(s[0]);
                if (int.Parse(s[1]) == 1)
                {
                    mRewardedGroups.Add(groupId);
                    continue;
                }
                TaskGroup group = new TaskGroup(groupId);
                for (int i = 2; i + 1 < s.Length; i += 2)
                {
                    int taskId = int.Parse(s[i]);
                    foreach (Task task in group.mTaskList)
                    {
                        if (task.mTemplate.TemplateID == taskId)
                        {
                            task.mValue = int.Parse(s[i + 1]);
                            task.AddValue(0);
                        }
                    }
                }
                mTaskGroups.Add(groupId, group);
            }
        }
        foreach (int groupId in TaskGroupTemplate.msTemplates.Keys)
        {
            if (CanOpen(groupId))
            {
                mTaskGroups.Add(groupId, new TaskGroup(groupId));
            }
        }
        CheckProcess();
    }

    /// <summary>
    /// Entries joined by ';': "groupId,1" for a rewarded group, "groupId,0,taskId,value,..." for an
    /// open one, e.g. "1,1;2,0,201,3,202,0". An empty state gives "".
    /// </summary>
    public string GetMessageString()
    {
        List<string> infoes = new List<string>();
        foreach (int groupId in mRewardedGroups)
        {
            infoes.Add(groupId + ",1");
        }
        foreach (TaskGroup group in mTaskGroups.Values)
        {
            string info = group.mTemplate.TemplateID + ",0";
            foreach (Task task in group.mTaskList)
            {
                info += "," + task.mTemplate.TemplateID + "," + task.mValue;
            }
            infoes.Add(info);
        }
        return string.Join(";", infoes.ToArray());
    }

    public void AddPoint(ETaskType type, ETaskCollectResourceType resourceType)
    {
        AddPoint(type, (int)resourceType, 1);
    }

    /// <summary>
    /// Counts an event for the open tasks of this type, following the daily quests' rules: star
    /// tasks take any result of at least the required stars, level and amount tasks keep the
    /// highest number reported, the rest add it up.
    /// </summary>
    public void AddPoint(ETaskType type, int targetUnit = 0, int targetNumber = 1)
    {
        GameApp.DailyQuestSystem.AddPoint(type, targetUnit, targetNumber);

        foreach (TaskGroup group in mTaskGroups.Values)
        {
            foreach (Task task in group.mTaskList)
            {
                if (task.mTemplate.TaskType != type || task.mIsFinish)
                {
                    continue;
                }
                int before = task.mValue;
                switch (type)
                {
                    case ETaskType.GetStarByPVP:
                    case ETaskType.GetStarByPVE:
                        if (targetUnit >= task.mTemplate.TargetUnit)
                        {
                            task.AddValue(targetNumber);
                        }
                        break;
                    case ETaskType.UpgradeBuildingTo:
                    case ETaskType.StorageResources:
                    case ETaskType.HasHero:
                    case ETaskType.EvolutionHeroTo:
                    case ETaskType.UpgradeHeroTo:
                    case ETaskType.GetPassiveSkill:
                        if (targetUnit == task.mTemplate.TargetUnit)
                        {
                            task.UpdateValue(targetNumber);
                        }
                        break;
                    case ETaskType.ShareFB:
                    case ETaskType.IviteFriend:
                    case ETaskType.PlaySPVE:
                    case ETaskType.UpgradeBuildingCount:
                        task.AddValue(targetNumber);
                        break;
                    default:
                        if (targetUnit == task.mTemplate.TargetUnit)
                        {
                            task.AddValue(targetNumber);
                        }
                        break;
                }
                if (task.mValue != before)
                {
                    mIsChange = true;
                }
            }
        }
    }

    /// <summary>
    /// Marks each group finished when all its tasks are and counts them into mFinishPoint. It
    /// leaves mTaskGroups' keys alone, since AchievementController calls it while looping over them.
    /// </summary>
    public void CheckProcess()
    {
        int count = 0;
        foreach (TaskGroup group in mTaskGroups.Values)
        {
            group.mIsFinish = group.mTaskList.TrueForAll(task => task.mIsFinish);
            if (group.mIsFinish)
            {
                count++;
            }
        }
        mFinishPoint = count;
    }

    /// <summary>
    /// Gives a finished group's reward to the player's town, once: the group then leaves
    /// mTaskGroups, and the groups it opens take its place.
    /// </summary>
    public void GetReward(int groupId)
    {
        TaskGroup group;
        if (!mTaskGroups.TryGetValue(groupId, out group) || !group.mIsFinish)
        {
            return;
        }
        GameApp.GameWorld.PlayerTown.AddNpcResource(group.mRewards);
        mTaskGroups.Remove(groupId);
        mRewardedGroups.Add(groupId);
        foreach (int nextId in GetIdList(group.mTemplate.AfterGroup))
        {
            if (CanOpen(nextId))
            {
                mTaskGroups.Add(nextId, new TaskGroup(nextId));
            }
        }
        mIsChange = true;
        CheckProcess();
    }

    /// <summary>
    /// Credits TrainingMonster tasks with the troops trained while the game was away: the town's
    /// count now less the count saved on leaving (trainingMonster), never below zero.
    /// </summary>
    public void UpdateTrainingMonster(Dictionary<EMonsterType, int> trainingMonster, Town town)
    {
        foreach (TaskGroup group in mTaskGroups.Values)
        {
            foreach (Task task in group.mTaskList)
            {
                EMonsterType type = (EMonsterType)task.mTemplate.TargetUnit;
                if (task.mTemplate.TaskType == ETaskType.TrainingMonster && !task.mIsFinish && town.Monsters.ContainsKey(type))
                {
                    int before = 0;
                    trainingMonster.TryGetValue(type, out before);
                    int num = town.Monsters[type] - before;
                    if (num > 0)
                    {
                        task.AddValue(num);
                        mIsChange = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A group opens when it is neither open nor rewarded and every group in its BeforeGroup has
    /// been rewarded.
    /// </summary>
    private bool CanOpen(int groupId)
    {
        if (mTaskGroups.ContainsKey(groupId) || mRewardedGroups.Contains(groupId))
        {
            return false;
        }
        foreach (int beforeId in GetIdList(TaskGroupTemplate.GetTemplate(groupId).BeforeGroup))
        {
            if (!mRewardedGroups.Contains(beforeId))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Ids joined by ','; an empty text or 0 names none.
    /// </summary>
    public static List<int> GetIdList(string ids)
    {
        List<int> list = new List<int>();
        if (!string.IsNullOrEmpty(ids))
        {
            foreach (string id in ids.Split(','))
            {
                int value;
                if (int.TryParse(id, out value) && value > 0)
                {
                    list.Add(value);
                }
            }
        }
        return list;
    }
}
