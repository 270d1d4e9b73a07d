/*
 * Holds activity state: pay bookkeeping in PayManager, the castle intrude challenge in
 * CastleIntrude, a first-pay offer loaded on first use, and Facebook sharing with crystal rewards.
 * Update counts the first-pay offer's time down only after that offer has been loaded.
 * CastleIntrude keeps the server's start time, stars and levels; the SC_STARTCHALLENGE and
 * SC_CHALLENGE replies fill it in and load the enemy town, and UpdateLevel turns a battle's stars
 * into rewards and progress. The intrude window lasts CommonSettings.SecondByOneDay seconds from
 * StartTime.
 */
using UnityEngine;
using GA;
using System.Text;

public class ActivitiesSystem : KernelSystem
{
    /// <summary>
    /// FirstPay's constructor reads GameApp.ActivitiesSystem.PayManager, so this instance must
    /// exist and hold the first-pay records before the FirstPay property is first read.
    /// </summary>
    public PayManager PayManager = new PayManager();
    public CastleIntrude CastleIntrude = new CastleIntrude();     //入侵

    #region 变量

    /// <summary>
    /// Stays null until the FirstPay property loads it; Update tests this field rather than the
    /// property, so the countdown never triggers the config load itself.
    /// </summary>
    private FirstPay mFirstPay;

    //fb分享列表
    public int SharePVPBattle;
    public int SharePVEMaxId;

    #endregion

    #region 属性

    public FirstPay FirstPay
    {
        get
        {
            // Loads the FirstPay config table on first access and keeps the result; whether the
            // countdown starts is decided by PayManager's records at that moment.
            if (mFirstPay == null)
            {
                XTable activityFirstPay = GameApp.LoadConfigTable(ELuaTableName.FirstPay.ToString());
                mFirstPay = new FirstPay(activityFirstPay);
            }
            return mFirstPay;
        }
    }
    #endregion

    #region 逻辑方法

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    public bool Init()
    {
        return true;
    }



    /// <summary>
    /// Update
    /// </summary>
    /// <param name="elapsed"></param>
    public void Update(float elapsed)
    {
        if (mFirstPay != null)
        {
            // Counts down in seconds only while time is left and clamps at zero, e.g. 1.2 left
            // minus 2.0 elapsed gives 0 rather than -0.8.
            if (this.FirstPay.FirstPayTimeLeft > 0)
            {
                FirstPay.FirstPayTimeLeft -= elapsed;
                if (FirstPay.FirstPayTimeLeft < 0)
                {
                    FirstPay.FirstPayTimeLeft = 0;
                }
            }
        }
        
    }

    /// <summary>
    /// 退出
    /// </summary>
    public void Quit()
    {
    }

    /// <summary>
    /// 分享信息
    /// </summary>
    /// <param name="shareType"></param>
    /// <param name="typeId"></param>
    /// <param name="action"></param>
    /// <param name="args"></param>
    public void Share(EShareType shareType, string typeId, System.Action<bool> action, params object[] args)
    {                                                    
        SocialShareTemplate template = SocialShareTemplate.GetTemplate((int)shareType);
        // When not logged in to Facebook it starts a login and returns without sharing and without
        // calling action, so the caller must start the share again.
        if (!FB.IsLoggedIn)
        {
            FBController.Login();
            return;
        }

        string title = Localization.Get(template.TitleKey);
        string content = Localization.Get(template.ContentKey);
        StringBuilder sbContent = new StringBuilder();
        // The localized content is a format string filled with args, and the template's photo path
        // is a format string filled with typeId as {0}.
        content = sbContent.AppendFormat(content, args).ToString();

        string caption = Localization.Get("Caption");
        string photo = template.Photo;
        StringBuilder sbPhoto = new StringBuilder();
        photo = sbPhoto.AppendFormat(photo, typeId).ToString();


        FBController.Share(title, content, caption, photo, (bool result) =>
        {
            if (result)
            {
                int templateId = template.TemplateID;
                int addCrytal = 0;
                // A PVP battle share pays crystals only while SharePVPBattle is positive and uses
                // one up each time; any other share type pays template.Crystal on every successful
                // share. When the amount is zero no crystals are added and no action is recorded.
                if (shareType == EShareType.PVPBattle)
                {
                    if (GameApp.ActivitiesSystem.SharePVPBattle > 0)
                    {
                        addCrytal = template.Crystal;
                        GameApp.ActivitiesSystem.SharePVPBattle--;
                    }
                }
                else
                {
                    addCrytal = template.Crystal;
                }
                if (addCrytal != 0)
                {
                    GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, template.Crystal, "facebook_share");
                    GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_SOCIALSHARE, (int)shareType);
                }
            }
            // action receives the share result whether or not crystals were paid; it is not called
            // when the login branch above returned.
            if (action != null)
            {
                action(result);
            }
        });
    }

    #endregion
}

/// <summary>
/// 入侵活动服务器数据
/// </summary>
public class CastleIntrude
{
    /// <summary>
    /// 开始的时间
    /// </summary>
    private int mStartTime = 0;

    /// <summary>
    /// 进度
    /// </summary>
    public int mCurrentStar;

    /// <summary>
    /// 当前关卡id
    /// </summary>
    public int mCurrentLevel;

    /// <summary>
    /// 当前最大关卡id
    /// </summary>
    public int mMaxLevel;

    /// <summary>
    /// 剩余时间
    /// </summary>
    public int mRemainingTime
    {
        get
        {
            // Seconds left in the one-day window: StartTime plus SecondByOneDay minus the current
            // time; e.g. start 1000, a day of 86400 and now 50000 give 37400, and the value turns
            // negative once the window has passed.
            return mStartTime + CommonSettings.SecondByOneDay - GameApp.GameSystemTime;
        }
    }

    /// <summary>
    /// 是否开启
    /// </summary>
    public bool mIsOpen;

    /// <summary>
    /// 奖励
    /// </summary>
    public NpcReward mReward = new NpcReward();

    /// <summary>
    /// 服务器返回挑战开始数据
    /// </summary>
    /// <param name="msg"></param>
    public void OnSC_STARTCHALLENGE(XTable msg)
    {
        if (msg == null)
            return;

        mStartTime = msg.Int("StartTime");

        mCurrentStar = msg.Int("CurrStar");
        mCurrentLevel = msg.Int("CurrLevel");
        mMaxLevel = msg.Int("MaxLevel");
        // mIsOpen is true while less than SecondByOneDay seconds have passed since StartTime; it
        // is computed only when this reply arrives.
        mIsOpen = (GameApp.GameSystemTime - mStartTime) >= CommonSettings.SecondByOneDay ? false : true;
    }

    /// <summary>
    /// 挑战
    /// </summary>
    public void Challenge()
    {
        XTable table = new XTable();
        // The request carries only its proto name; the server's answer is handled by
        // OnSC_CHALLENGE.
        table["ProtoName"] = "CS_CHALLENGE";
        GameApp.SendServerXtable(table);
    }

    /// <summary>
    /// 挑战结果
    /// </summary>
    /// <param name="message"></param>
    public void OnSC_CHALLENGE(XTable message)
    {
        if (message == null)
            return;

        int errorCode = 0;

        // A reply without ErrorCode counts as success; any nonzero code opens a one-button window
        // with Type 1 and leaves mEnemyTown unchanged.
        if (message.Contains("ErrorCode"))
            errorCode = message.Int("ErrorCode");

        if (errorCode != 0)
        {
            XTable uiMsg = new XTable();
            uiMsg["Type"] = 1; //活动已结束

            GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, uiMsg);
            return;
        }

        // On success the reply describes a town, which is loaded into a new Town and set as the
        // game world's enemy town.
        Town town = new Town();
        CS_Town scTown = Town.GetSCTownByXTable(message);
        town.LoadTownInfo(scTown);
        GameApp.GameWorld.mEnemyTown = town;
    }

    /// <summary>
    /// 设置奖励
    /// </summary>
    /// <param name="nowStar"></param>
    /// <param name="beforeStar"></param>
    private void SetReward(int nowStar, int beforeStar)
    {
        // mReward is cleared first, so with no improvement it stays empty; each newly earned star
        // adds that star's reward for the current level, e.g. beforeStar 1 and nowStar 3 add
        // GetReward(2) and GetReward(3).
        mReward.SetFree();
        if (nowStar <= beforeStar)
            return;

        ExpeditionaryRewardTemplate temp = ExpeditionaryRewardTemplate.GetTemplate(mCurrentLevel);
        for (int i = beforeStar; i < nowStar; i++)
        {
            mReward.AddReward(temp.GetReward(i + 1));
        }
    }

    /// <summary>
    /// 进入入侵活动
    /// </summary>
    public void OnEnterCastleIntrude()
    {
        GameApp.GameGui.OpenUI(EUiPanel.ActivityCastleIntrude);
    }

    /// <summary>
    /// 更新关卡
    /// </summary>
    /// <param name="star"></param>
    public void UpdateLevel(int star)
    {
        // The task point is added for every result, even one with no improvement; SetReward must
        // run while mCurrentStar still holds the old progress, before it is changed below.
        GameApp.TaskSystem.AddPoint(ETaskType.PlaySPVE, star, 1);
        SetReward(star, mCurrentStar);

        //一定要战胜上一次进度才可取走奖励
        if (star > mCurrentStar)
        {
            GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_CASTLECHALLENGE, mCurrentLevel, star);
            GameApp.GameWorld.PlayerTown.AddNpcResource(mReward);

            //关卡不会超过最大关卡
            if (star == 3)
            {
                mCurrentLevel++;
                mCurrentStar = 0;

                if (mCurrentLevel > mMaxLevel)
                {
                    mCurrentLevel = mMaxLevel;
                    mCurrentStar = 3;
                }
            }
            else
            {
                mCurrentStar = star;
            }
        }

        //发送战胜的关卡
        if (star == 3)
            API.Design.NewEvent("complete_challenge_sam:" + (mCurrentLevel - 1).ToString("00"));
    }
}
