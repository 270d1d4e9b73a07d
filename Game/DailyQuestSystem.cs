/*
 * Keeps the player's daily quests and three tiered reward slots, fed by the server and persisted
 * locally. OnSC_DailyQuestSend clears the quest table and calls Init, which builds one DailyQuest
 * per template id and fills the reward slots via UpdateReward. Init then either starts a new day
 * with zero progress, or restores saved progress with LoadFile and credits monsters trained since
 * the last snapshot. Game events arrive through AddPoint, which advances matching quests, saves,
 * and unlocks reward slots as the finished count reaches 2, 4 and 6. GetReward pays out a slot,
 * and Update recounts unclaimed slots every two seconds.
 */
using System.Collections.Generic;

public class DailyQuestSystem : KernelSystem
{

    /// <summary>
    /// Recomputed on every read by scanning all quests.
    /// </summary>
    public int FinishCount
    {
        get
        {
            int count = 0;
            foreach (DailyQuest newQuest in DailyQuestList.Values)
            {
                if (newQuest.mIsFinish)
                {
                    count++;
                }
            }
            return count;
        }
    }


    /// <summary>
    /// Slots for reward tiers 1 to 3, assigned by UpdateReward from each template's RewardsLevel; a
    /// slot stays null when no quest's template has that tier.
    /// </summary>
    public DailyQuestReward Reward_1;
    public DailyQuestReward Reward_2;
    public DailyQuestReward Reward_3;

    /// <summary>
    /// Keyed by template id; Add throws on a repeated id, so OnSC_DailyQuestSend clears the table
    /// before calling Init.
    /// </summary>
    public Dictionary<int, DailyQuest> DailyQuestList = new Dictionary<int, DailyQuest>();

    /// <summary>
    /// Number of reward slots in UnGet, from 0 to 3, refreshed by Update.
    /// </summary>
    public int mFinishPoint;
    public float RefreshTimeLeft;
    public bool mIsHasQuest;

    /// <summary>
    /// Starts at 0, so the first Update with a positive elapsed recounts at once; after that, the
    /// recount happens every mUpdateTime seconds.
    /// </summary>
    private float mUpdateTimeLeft = 0.0f;
    private float mUpdateTime = 2f;


    public bool Init()
    {
        mIsHasQuest = false;
        return true;
    }

    public void Update(float elapsed)
    {
        // Example: with the timer at 2 and elapsed 0.5 per call, the recount happens on the fifth
        // call, when the timer first drops below zero.
        mUpdateTimeLeft -= elapsed;
        if (mUpdateTimeLeft < 0.0f)
        {
            mUpdateTimeLeft = mUpdateTime;


            int count = 0;
            if (Reward_1 != null && Reward_1.State == EDailyQuestState.UnGet)
            {
                count++;
            }
            if (Reward_2 != null && Reward_2.State == EDailyQuestState.UnGet)
            {
                count++;
            }
            if (Reward_3 != null && Reward_3.State == EDailyQuestState.UnGet)
            {
                count++;
            }

            mFinishPoint = count;
        }
    }

    public void Quit()
    {
    }


    /// <summary>
    /// An empty infoes only clears mIsHasQuest and leaves the quest table as it is. Otherwise
    /// infoes is a comma-separated list of template ids read with int.Parse, so a non-numeric entry
    /// throws.
    /// </summary>
    public void Init(string infoes, int QuestDate)
    {
        if (infoes.Length > 0)
        {
            mIsHasQuest = true;

            if (QuestDate != LocalSaved.Instance.DailyQuestDate)//新的一天 每日任务刷新
            {
                string[] list = infoes.Split(',');
                foreach (string newTemplateId in list)
                {
                    int id = int.Parse(newTemplateId);
                    DailyQuest newQuest = new DailyQuest(id, 0);
                    DailyQuestList.Add(id, newQuest);
                }

                // Must run after the quests are added, since it reads their templates, and before
                // any SaveFile or LoadFile, which read all three reward slots.
                UpdateReward();


                // Wiping the saved progress makes any later LoadFile a no-op until the next
                // SaveFile; the TrainingMonster snapshot is left as it is on this path.
                LocalSaved.Instance.DailyQuest = string.Empty;
                LocalSaved.Instance.DailyQuestDate = QuestDate;
                LocalSaved.Instance.SavedFile();
            }
            else //否则继续之前的每日任务
            {
                string[] list = infoes.Split(',');
                foreach (string newTemplateId in list)
                {
                    int id = int.Parse(newTemplateId);
                    DailyQuest newQuest = new DailyQuest(id, 0);
                    DailyQuestList.Add(id, newQuest);
                }

                UpdateReward();


                // Overwrites the zero values with saved progress and reward states, provided every
                // saved id matches today's quests.
                LoadFile();

                //处理训练小怪

                var beforeMonster = new Dictionary<EMonsterType, int>();
                // The snapshot has the form "type,count;type,count". It is parsed, then cleared
                // and saved, so it is credited only once; a repeated type throws on Add.
                if (LocalSaved.Instance.TrainingMonster.Length > 0)
                {
                    var tmp = LocalSaved.Instance.TrainingMonster.Split(';');
                    foreach (var str in tmp)
                    {
                        var s = str.Split(',');
                        beforeMonster.Add((EMonsterType)(int.Parse(s[0])), int.Parse(s[1]));
                    }

                    LocalSaved.Instance.TrainingMonster = string.Empty;
                    LocalSaved.Instance.SavedFile();
                }


                // With an empty snapshot, every monster currently in the town counts as newly
                // trained.
                UpdateTrainingMonster(beforeMonster);

                SaveFile();
            }
        }
        else //不开放的话 不进行任务刷新
        {
            mIsHasQuest = false;
        }
    }

    /// <summary>
    /// Only quests with a non-empty Rewards list and RewardsLevel 1, 2 or 3 fill a slot. Two quests
    /// with the same level leave the slot to whichever is enumerated last, and each call replaces
    /// the slot with a fresh UnFinish reward.
    /// </summary>
    public void UpdateReward()
    {
        foreach (DailyQuest newQuest in DailyQuestList.Values)
        {
            if (newQuest.mTemplate.Rewards.Length > 0 && newQuest.mTemplate.RewardsLevel > 0)
            {
                DailyQuestReward reward = new DailyQuestReward(newQuest.mTemplate.TemplateID);
                if (newQuest.mTemplate.RewardsLevel == 1)
                {
                    Reward_1 = reward;
                }
                else if (newQuest.mTemplate.RewardsLevel == 2)
                {
                    Reward_2 = reward;
                }
                else if (newQuest.mTemplate.RewardsLevel == 3)
                {
                    Reward_3 = reward;
                }
            }
        }
    }
    //处理训练小怪任务
    public void UpdateTrainingMonster(Dictionary<EMonsterType, int> beforeMonster)
    {
        // Credits each unfinished training quest with the town's current count of its monster type
        // minus the snapshot count, floored at zero. For example, 7 in town and 3 in the snapshot
        // adds 4, while 2 and 3 adds nothing. Types absent from the town are skipped.
        Town town = GameApp.GameWorld.PlayerTown;
        foreach (DailyQuest newQuest in DailyQuestList.Values)
        {
            if (newQuest.mTemplate.QuestEType == ETaskType.TrainingMonster && !newQuest.mIsFinish)
            {
                var type = (EMonsterType)newQuest.mTemplate.TargetUnit;
                if (town.Monsters.ContainsKey(type))
                {
                    int before = 0;
                    if (beforeMonster.ContainsKey(type))
                    {
                        before = beforeMonster[type];
                    }
                    int num = town.Monsters[type] - before;
                    if (num < 0)
                    {
                        num = 0;
                    }
                    newQuest.AddValue(num);
                }
            }
        }
    }

    /// <summary>
    /// Each unfinished quest of the given type is matched by targetUnit: at least its TargetUnit
    /// for the two star types, equal for most types, and ignored for ShareFB, IviteFriend, PlaySPVE
    /// and UpgradeBuildingCount. targetNumber is the amount applied, and each change is saved at
    /// once.
    /// </summary>
    public void AddPoint(ETaskType type, int targetUnit, int targetNumber)
    {
        if (GameApp.GameWorld.PlayerTown.PalaceLevel < CommonSettings.DailyQuestLevel)//每日任务3本开放
        {
            return;
        }
        int count = 0;
        foreach (DailyQuest newQuest in DailyQuestList.Values)
        {
            if (newQuest.mTemplate.QuestEType == type && !newQuest.mIsFinish)
            {
                switch (type)
                {
                    case ETaskType.GetStarByPVP:
                        if (targetUnit >= newQuest.mTemplate.TargetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.GetStarByPVE:
                        if (targetUnit >= newQuest.mTemplate.TargetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    // UpdateValue is used here, so targetNumber raises progress to a new high
                    // instead of being summed.
                    case ETaskType.UpgradeBuildingTo:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.UpdateValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.StorageResources:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.UpdateValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.ShareFB://累加值
                        newQuest.AddValue(targetNumber);
                        SaveFile();
                        break;
                    case ETaskType.PassPVELevel:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.CollectResource:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.TrainingMonster:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.IviteFriend:
                        newQuest.AddValue(targetNumber);//累加值
                        SaveFile();
                        break;
                    case ETaskType.UseMagicPVP:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.UseMagicPVE:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.UseMagicAny:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.DestroyBuilding:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.CrossBuilding:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.TriggerTrap:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    case ETaskType.PlaySPVE://累加值
                        newQuest.AddValue(targetNumber);
                        SaveFile();
                        break;
                    case ETaskType.UpgradeBuildingCount://累加值
                        newQuest.AddValue(targetNumber);
                        SaveFile();
                        break;
                    case ETaskType.Rename:
                        if (newQuest.mTemplate.TargetUnit == targetUnit)
                        {
                            newQuest.AddValue(targetNumber);
                            SaveFile();
                        }
                        break;
                    default:
                        break;
                }
            }
            // Quests of any type that were already finished are counted too, so the total covers
            // the whole day, not only this call.
            if (newQuest.mIsFinish)
            {
                count++;
            }
        }

        // Slot 1 unlocks at 2 finished, slot 2 at 4 and slot 3 at 6; for example, 4 finished moves
        // slots 1 and 2 to UnGet. The slot must be assigned once its threshold is reached.
        if (count >= 2)
        {
            Reward_1.SetFinish();
        }
        if (count >= 4)
        {
            Reward_2.SetFinish();
        }
        if (count >= 6)
        {
            Reward_3.SetFinish();
        }
    }

    /// <summary>
    /// Pays out and sets WasGet whatever the current State is. The second analytics event pads the
    /// tier to two digits, so tier 3 gives step_03.
    /// </summary>
    public void GetReward(DailyQuestReward reward)
    {
        GameApp.GameWorld.PlayerTown.AddNpcResource(reward.Reward);
        reward.State = EDailyQuestState.WasGet;
        GameApp.GameWorld.AddRecordAction(ERecordAction.ReceiveRewardDailyQuest, new object[] { reward.TemplateId });
        //任务大师
        GameApp.AchievementSystem.AddPoint(EAchievementType.TaskMaster, 1);

        GA.API.Design.NewEvent("complete_daily_quest:" + reward.TemplateId);//完成日常任务
        GA.API.Design.NewEvent("get_daily_quest_reward:step_" + DailyQuestTemplate.GetTemplate(reward.TemplateId).RewardsLevel.ToString("00"));//记录领取日常任务宝箱
        SaveFile();
    }

    //返回服务器的消息
    public void OnSC_DailyQuestSend(XTable msg)
    {
        // Clearing comes first because Init adds every id and a repeated key would throw.
        // RefreshTimeLeft is read as an int and stored in the float field.
        DailyQuestList.Clear();
        string infoes = msg.String("Quests");
        int questDate = msg.Int("QuestDate");
        RefreshTimeLeft = msg.Int("RefreshTimeLeft");
        Init(infoes, questDate);
    }

    //客户端向服务器确认，记录任务完成 因为在收到服务器返回的任务完成信息时，客户端已经不在当前区域
    public void ReceiveQuest(int id)
    {
        XTable msg = new XTable();
        msg["ProtoName"] = "CS_DAILYQUESTRECEIVE";
        msg["QuestId"] = id;
        GameApp.SendServerXtable(msg);

        // Sends the same analytics event name that GetReward sends, keyed here by quest id.
        GA.API.Design.NewEvent("complete_daily_quest:" + id);//完成日常任务

    }

    #region 记录

    //任务进度
    public void SaveFile()
    {
        // The format is "s1,s2,s3;id,value;id,value": the three reward states as enum ints, then
        // one pair per quest in dictionary order. For example, "1,0,0;101,3;102,5". All three
        // slots must be assigned, since each State is read.
        string str =
            (int)Reward_1.State + "," + (int)Reward_2.State + "," + (int)Reward_3.State + ";";
        foreach (var newQuest in DailyQuestList.Values)
        {
            str = str + newQuest.mTemplate.TemplateID + "," + newQuest.mValue + ";";
        }
        // The string always holds at least the state block, so this only strips the trailing ';'.
        if (str.Length > 0)
        {
            str = str.Substring(0, str.Length - 1);
        }

        LocalSaved.Instance.DailyQuest = str;
        LocalSaved.Instance.SavedFile();
    }

    //任务进度
    public void LoadFile()
    {
        // An empty saved string leaves the freshly built quests and rewards unchanged.
        if (LocalSaved.Instance.DailyQuest.Length > 0)
        {

            string[] list = LocalSaved.Instance.DailyQuest.Split(';');
            var dic = new Dictionary<int, int>();
            // Starts at 1 because entry 0 is the reward-state block.
            for (int i = 1; i < list.Length; i++)
            {
                string[] s = list[i].Split(',');
                var id = int.Parse(s[0]);
                var value = int.Parse(s[1]);
                dic.Add(id, value);
            }

            // If any saved id is missing from today's quests, the whole record is ignored, reward
            // states included.
            foreach (var newtemplateId in dic.Keys)
            {
                if (!DailyQuestList.ContainsKey(newtemplateId))
                {
                    return;
                }
            }

            foreach (var newtemplateId in dic.Keys)
            {
                if (DailyQuestList.ContainsKey(newtemplateId))
                {
                    DailyQuestList[newtemplateId].mValue = dic[newtemplateId];
                    // Adding zero re-runs the finish check. The constructor judged the quest at
                    // value 0; this clamps a saved value above target and sets mIsFinish.
                    DailyQuestList[newtemplateId].AddValue(0);
                }
            }

            string[] states = list[0].Split(',');

            // Restored last, these override the UnFinish states that UpdateReward created.
            Reward_1.State = (EDailyQuestState)(int.Parse(states[0]));
            Reward_2.State = (EDailyQuestState)(int.Parse(states[1]));
            Reward_3.State = (EDailyQuestState)(int.Parse(states[2]));

        }
    }
    #endregion
}
