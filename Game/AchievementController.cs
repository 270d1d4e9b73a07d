/*
 * Drives the achievements screen, which combines per-type achievement rows, task groups, daily
 * quests and the daily and like-me panels. BeforeShow fills each list from the game systems. Rows
 * are made by cloning an inactive template into the template's parent, and then the owning table
 * is repositioned. Achievement and task-group rows are cached in dictionaries and reused across
 * shows, while daily-quest rows are rebuilt each time. Clicking an achievement row makes it the
 * current selection, which the get button then acts on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AchievementController : GuiController
{
    public UIButton ButtonShare;
    public UILabel LabelShareReward;
    public UIButton ButtonGet;


    public UILabel Crystal;
    public UILabel Exp;
    public UILocalize Name;
    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;


    public UILabel AchNumber;
    public UITable TableAchievement;
    public AchievementInfo AchievementModel;
    public UILabel NewsAchValue;

    public DailyInfo DailyInfo;
    public UILabel NewsDailyValue;

    public LikeMeInfo LikeMeInfo;

    public UITable TableGroup;
    public TaskGroupInfo TaskGroupInfoModel;

    public UILocalize LocalizeUnlock;
    public GameObject ObjRewards;
    public DailyQuestRewardInfo RewardInfo_1;
    public DailyQuestRewardInfo RewardInfo_2;
    public DailyQuestRewardInfo RewardInfo_3;

    public UITable TableDailyQuest;
    public DailyQuestInfo DailyQuestInfoModel;
    public UILabel LableRefreshTimeLeft;



    
    /// <summary>
    /// The row last clicked through OnClickAchievementGet; OnclickGet does nothing while this is
    /// null.
    /// </summary>
    private AchievementInfo mCurrentInfo;

    /// <summary>
    /// Task-group rows keyed by group id; UpdateTaskInfo adds entries and only RemoveTaskMainGroup
    /// removes them.
    /// </summary>
    private Dictionary<int, TaskGroupInfo> mGroupList = new Dictionary<int, TaskGroupInfo>();
    /// <summary>
    /// One row per achievement type, created the first time the type is seen and reused on later
    /// shows.
    /// </summary>
    private Dictionary<EAchievementType, AchievementInfo> mInfoes = new Dictionary<EAchievementType, AchievementInfo>();

    /// <summary>
    /// Daily-quest rows built by the last UpdateDailyQuest call, kept so the next call can destroy
    /// them.
    /// </summary>
    private List<DailyQuestInfo> mDailyQuestInfoes = new List<DailyQuestInfo>(); 

	// Use this for initialization
	void Start () 
    {
        TaskGroupInfoModel.gameObject.SetActive( false );

        ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
        ButtonGet.onClick.Add(new EventDelegate(OnclickGet));
	}

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        AchNumber.text = GameApp.AchievementSystem.mAchievementPointCount+"/"+AchievementTemplate.msTemplates.Count;

        UpdateAchievementInfoes();
        // Task groups refresh through a coroutine, so the update lands after its delay rather than
        // inside this call.
        StartCoroutine(UpdateTaskInfo());
        this.UpdateDailyQuest();
        this.InitDaily();
        this.InitLike();
    }

    public override void PresentData(float elapsed)
    {

    }

  



    public override void BeforeHidden()
    {
        GameApp.GameGui.CloseUI(EUiPanel.Achievement);
        GameApp.GameGui.ClosedUI(gameObject);
    }




    private void UpdateAchievementInfoes()
    {
        AchievementModel.gameObject.SetActive(false);

        // The badge over the achievement list shows the number of unclaimed points and is hidden
        // at zero.
        int tempNews = GameApp.AchievementSystem.mUnReceivePoint;
        if (tempNews > 0)
        {
            NewsAchValue.transform.parent.gameObject.SetActive(true);
            NewsAchValue.text = tempNews + "";
        }
        else
        {
            NewsAchValue.transform.parent.gameObject.SetActive(false);
        }



        // Walks every value of the achievement type enum, so types with no stored progress still
        // get a row.
        foreach (int temp in Enum.GetValues(typeof(EAchievementType)))
        {
            EAchievementType type = (EAchievementType) temp;
            AchievementPoint point = null;
            if (! GameApp.AchievementSystem.mAchievementPointList.ContainsKey(type))
            {
                // A type without stored progress gets a fresh point that holds only the type; this
                // point is not added to the system's list.
                point = new AchievementPoint();
                point.mType = type;
            }
            else
            {
                point = GameApp.AchievementSystem.mAchievementPointList[type];
            }

            if (! mInfoes.ContainsKey(type))
            {
                // Cloned at the template's position, then given the template's parent and scale so
                // the table lays it out like the template.
                AchievementInfo tempInfo =
                    (AchievementInfo) Instantiate(AchievementModel, AchievementModel.transform.position,
                        Quaternion.identity);
                tempInfo.transform.parent = AchievementModel.transform.parent;
                tempInfo.transform.localScale = AchievementModel.transform.localScale;
                tempInfo.gameObject.SetActive(true);
                tempInfo.mOnClickAchievementGet = OnClickAchievementGet;
                mInfoes.Add(type, tempInfo);
            }
            // Runs for new and cached rows alike, so every show reflects the current point data.
            mInfoes[type].InitInfo(point);
        }

        TableAchievement.Reposition();
    }

    /// <summary>
    /// Same star mapping as the completion pop-up: 1 to 3 stars shown, and any other value hides
    /// all three.
    /// </summary>
    private void InitCompleteStar(int number)
    {
        if (number == 3)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
        }
        else if (number == 2)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(false);
        }
        else if (number == 1)
        {
            Star1.SetActive(true);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
        else
        {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
    }


    public IEnumerator UpdateTaskInfo()
    {
        //加个延时，避免同frame update game logic
        yield return new WaitForSeconds(0.2f); 

        // Existing rows are refreshed in place, and groups without a row get a new clone; this
        // loop never removes rows for groups the system no longer has.
        foreach (int groupId in GameApp.TaskSystem.mTaskGroups.Keys)
        {
            if (this.mGroupList.ContainsKey(groupId))
            {
                this.mGroupList[groupId].UpdateInfo();
            }
            else
            {
                TaskGroup group = GameApp.TaskSystem.mTaskGroups[groupId];
                TaskGroupInfo info =
                    (TaskGroupInfo)
                        Instantiate(TaskGroupInfoModel, TaskGroupInfoModel.transform.position, Quaternion.identity);
                info.transform.parent = TaskGroupInfoModel.transform.parent;
                info.transform.localScale = TaskGroupInfoModel.transform.localScale;
                info.gameObject.SetActive( true );
                info.name += groupId;

                // The row reports its group id back when its reward is taken, which removes the
                // row and claims the reward.
                info.ActionGet = (gid =>
                {
                    this.RemoveTaskMainGroup(gid);
                });
                
                info.InitInfo(group);
                this.mGroupList.Add(groupId, info);
            }

            // CheckProcess runs once per group inside the loop, not once per refresh.
            GameApp.TaskSystem.CheckProcess( );
        }
        TableGroup.Reposition();
    }

    public void RemoveTaskMainGroup(int groupId)
    {
        if (mGroupList.ContainsKey(groupId))
        {
            // The row is destroyed and forgotten before GetReward, then the coroutine rebuilds the
            // list from the system's groups; an unknown id does nothing.
            Destroy(this.mGroupList[groupId].gameObject);
            this.mGroupList.Remove(groupId);
            GameApp.TaskSystem.GetReward(groupId);

            StartCoroutine(UpdateTaskInfo());
        }
    }

    public void UpdateDailyQuest()
    {
        // Rows are rebuilt from scratch on every call, so the old clones are destroyed first.
        DailyQuestInfoModel.gameObject.SetActive(false);

        foreach (DailyQuestInfo info in this.mDailyQuestInfoes)
        {
            Destroy(info.gameObject);
        }
        this.mDailyQuestInfoes.Clear();

        // Quests show only when the system has quests and the palace level reaches the unlock
        // level; otherwise the unlock hint replaces the list.
        if (GameApp.DailyQuestSystem.mIsHasQuest && GameApp.GameWorld.PlayerTown.PalaceLevel >= CommonSettings.DailyQuestLevel)
        {
            this.LocalizeUnlock.gameObject.SetActive(false);
            this.LableRefreshTimeLeft.parent.gameObject.SetActive(true);

            foreach (DailyQuest quest in GameApp.DailyQuestSystem.DailyQuestList.Values)
            {
                //渲染
                DailyQuestInfo info =
                   (DailyQuestInfo)
                       Instantiate(DailyQuestInfoModel, DailyQuestInfoModel.transform.position,
                           Quaternion.identity);
                info.transform.parent = DailyQuestInfoModel.transform.parent;
                info.transform.localScale = DailyQuestInfoModel.transform.localScale;
                info.gameObject.SetActive(true);
                info.name = info.name + quest.mTemplate.TemplateID;

                info.InitInfo(quest);
                this.mDailyQuestInfoes.Add(info);
            }

            this.LableRefreshTimeLeft.text =
                GameWorld.GetTimeString((int) GameApp.DailyQuestSystem.RefreshTimeLeft);
            this.TableDailyQuest.Reposition();

            // The three reward tiers appear only when at least one quest row was built; each label
            // gets the fixed argument 2, 4 or 6.
            if (this.mDailyQuestInfoes.Count > 0)
            {
                ObjRewards.SetActive(true);
                this.RewardInfo_1.InitInfo(GameApp.DailyQuestSystem.Reward_1);
                this.RewardInfo_2.InitInfo(GameApp.DailyQuestSystem.Reward_2);
                this.RewardInfo_3.InitInfo(GameApp.DailyQuestSystem.Reward_3);

                this.RewardInfo_1.LocalizeContent.SetKey("daily_quest_rewards", 2 + "");
                this.RewardInfo_2.LocalizeContent.SetKey("daily_quest_rewards", 4 + "");
                this.RewardInfo_3.LocalizeContent.SetKey("daily_quest_rewards", 6 + "");
            }
            else
            {
                ObjRewards.SetActive(false);
            }
        }
        else
        {
            this.LocalizeUnlock.gameObject.SetActive(true);
            this.LocalizeUnlock.SetKey("DailyQuestLoukLevel", CommonSettings.DailyQuestLevel + "");
            this.LableRefreshTimeLeft.parent.gameObject.SetActive(false);
            ObjRewards.SetActive(false);
        }
    }

    private void InitDaily()
    {
        // The count is 0 or 1, depending on whether DailyInfo.Show returns true, so the badge
        // shows 1 or is hidden.
        int tempNews = 0;
        if ( this.DailyInfo.Show( GameApp.GameWorld.mDaily ) )
        {
            tempNews++;
        }
        //有新标志
        if (tempNews > 0)
        {
            this.NewsDailyValue.transform.parent.gameObject.SetActive(true);
            this.NewsDailyValue.text = tempNews + "";
        }
        else
        {
            this.NewsDailyValue.transform.parent.gameObject.SetActive(false);
        }
    }


    private void InitLike()
    {
        // Once the player has liked, the panel is hidden; otherwise its crystal label shows
        // GetFBLikeCrystal's value.
        if ( GameApp.GameWorld.PlayerTown.mIsLike )
        {
            this.LikeMeInfo.gameObject.SetActive(false);
        }
        else
        {
            this.LikeMeInfo.CrystalNumber.text = GameWorld.GetFBLikeCrystal() + "";
        }
    }

    private void OnClickAchievementGet(AchievementInfo info)
    {
        // Looks up the template for the level after the row's received level (received 1 reads
        // level 2) and fills the detail panel from it.
        AchievementTemplate template = AchievementTemplate.AchievementDic[info.mPoint.mType][info.mPoint.mReceiveLevel + 1];

        ButtonShare.gameObject.SetActive(true);

        InitCompleteStar(template.Level);
        Crystal.text = template.Crystals + "";
        Exp.text = template.Exp + "";
        Name.SetKey(template.Names[1]);

        // Stored for OnclickGet; the share reward label reads the crystal value of share template
        // 10.
        mCurrentInfo = info;
        LabelShareReward.text = SocialShareTemplate.GetTemplate(10).Crystal + "";
    }

    private void OnclickShare()
    {
        // Shares with the displayed achievement name; the share button is hidden only when the
        // callback reports success.
        GameApp.ActivitiesSystem.Share(EShareType.GetAchievements, string.Empty, delegate(bool result)
        {
            if (result)
            {
                 ButtonShare.gameObject.SetActive(false);
            }
        }, Name.transform.GetComponent<UILabel>().text);
    }

    private void OnclickGet()
    {
        if (mCurrentInfo != null)
        {
            // After claiming, the same row is re-initialised from its point and the counter is
            // rebuilt, so both show the new state.
            GameApp.AchievementSystem.ReceiveReward(mCurrentInfo.mPoint);
            mCurrentInfo.InitInfo(mCurrentInfo.mPoint);
            AchNumber.text = GameApp.AchievementSystem.mAchievementPointCount + "/" + AchievementTemplate.msTemplates.Count;
        }
    }


}
