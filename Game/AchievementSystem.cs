/*
 * Tracks progress for each achievement type, loads it from a "type,point,level;..." string and
 * writes it back, and decides when a tier is reached, claimed and announced. AddPoint raises
 * progress, either keeping the highest value or adding up increments. It flags a point for a tip
 * when it first crosses the next tier's Condition and then recounts the claimable tiers.
 * ReceiveReward grants the next tier's experience and crystals and advances mReceiveLevel. Update
 * calls CheckTip on a timer, which moves flagged points into mTipsList. mIsChanged marks saved
 * state as changed, and tiers are looked up in AchievementTemplate.AchievementDic at mReceiveLevel
 * + 1, with level 3 as the top.
 */
using System.Collections.Generic;
using UnityEngine;

#region 系统

/// <summary>
/// 成就系统
/// </summary>
public class AchievementSystem : KernelSystem
{
    #region 成员属性

    /// <summary>
    /// 成就列表
    /// </summary>
    public Dictionary<EAchievementType, AchievementPoint> mAchievementPointList;

    /// <summary>
    /// 成就提示列表
    /// </summary>
    public List<AchievementPoint> mTipsList;

    /// <summary>
    /// 成就数量
    /// </summary>
    public int mAchievementPointCount;

    /// <summary>
    /// 可领取的奖励数量
    /// </summary>
    public int mUnReceivePoint = 0;

    /// <summary>
    /// 提示计时器
    /// </summary>
    private float mTimeLeft = 0;

    /// <summary>
    /// 是否初始化
    /// </summary>
    private bool mIsInit;

    /// <summary>
    /// 提示间隔
    /// </summary>
    private float mUpdateTime = 2;

    /// <summary>
    /// 变化标记
    /// </summary>
    public bool mIsChanged;
    #endregion

    #region 构造函数

    public AchievementSystem()
    {
        mAchievementPointList = new Dictionary<EAchievementType, AchievementPoint>();
        mTipsList = new List<AchievementPoint>();
    }
    #endregion

    #region 逻辑处理

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    public bool Init()
    {
        return true;
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="elapsed"></param>
    public void Update(float elapsed)
    {
        //检查成就提示
        mTimeLeft -= elapsed;
        // mTimeLeft starts at 0, so the first Update checks tips at once; after that a check runs
        // about every mUpdateTime (2) seconds, e.g. with 0.5 seconds per frame it runs every
        // fourth frame, and any overshoot below zero is dropped by the reset.
        if (mTimeLeft <= 0)
        {
            this.CheckTip();
            this.mTimeLeft = this.mUpdateTime;
        }
    }

    /// <summary>
    /// 退出
    /// </summary>
    public void Quit()
    {

    }

    /// <summary>
    /// 初始化成就数据
    /// </summary>
    /// <param name="achievementInfo"></param>
    public void InitData(string achievementInfo)
    {
        // A null string returns before mIsInit is set, so a later call can still load data; an
        // empty string, by contrast, marks the system initialized with no entries.
        if (achievementInfo == null)
            return;

        //如果已经初始化过.则不在初始化
        if (mIsInit)
            return;

        if (achievementInfo.Length > 0)
        {
            // Entries are separated by ';' and fields by ',', in the order type, point, receive
            // level, which is the format GetDataString writes; e.g. "3,120,1;5,40,0" yields two
            // points.
            string[] allAchievement = achievementInfo.Split(";".ToCharArray());
            for (int i = 0; i < allAchievement.Length; i++)
            {
                string[] fields = allAchievement[i].Split(",".ToCharArray());
                AchievementPoint point = new AchievementPoint();
                point.mType = (EAchievementType)int.Parse(fields[0]);
                point.mPoint = int.Parse(fields[1]);
                point.mReceiveLevel = int.Parse(fields[2]);
                // A type that appears twice makes Dictionary.Add throw, and a non-numeric field
                // makes int.Parse throw; either aborts before mIsInit is set.
                mAchievementPointList.Add(point.mType, point);
            }
        }
        // Both counters are computed from the loaded levels, so they are valid before any AddPoint
        // or ReceiveReward call.
        this.CountAchievementPoint();
        this.CountUnReceivePoint();

        mIsInit = true;
    }

    /// <summary>
    /// 获取保存数据
    /// </summary>
    /// <returns></returns>
    public string GetDataString()
    {
        // Writes the format InitData reads, with one entry per point in dictionary order; every
        // entry ends in ';' and the last ';' is cut off, so two points give "3,120,1;5,40,0" and
        // an empty list gives an empty string.
        string data = string.Empty;
        foreach (AchievementPoint point in mAchievementPointList.Values)
        {
            data += (int)point.mType + ",";
            data += point.mPoint + ",";
            data += point.mReceiveLevel + ";";
        }
        if (data.Length > 0)
        {
            data = data.Substring(0, data.Length - 1);
        }
        return data;
    }

    /// <summary>
    /// 添加成就值
    /// </summary>
    /// <param name="type"></param>
    /// <param name="pointNumber"></param>
    public void AddPoint(EAchievementType type, int pointNumber)
    {
        // An unknown type gets a new AchievementPoint with only its type set, so later lookups in
        // this method and the counters find it.
        if (!mAchievementPointList.ContainsKey(type))
        {
            AchievementPoint newPoint = new AchievementPoint();
            newPoint.mType = type;
            mAchievementPointList.Add(type, newPoint);
        }
        AchievementPoint point = mAchievementPointList[type];
        AchievementTemplate nextTemp = null;
        bool hasTiped = false;
        // The next tier is mReceiveLevel + 1; at level 3 or above there is none, and the method
        // returns below without recording any progress.
        if (point.mReceiveLevel < 3)
        {
            nextTemp = AchievementTemplate.AchievementDic[type][point.mReceiveLevel + 1];
        }

        if (nextTemp == null)
            return;

        // hasTiped records that the next tier was already met before this call, so the tip and the
        // event below fire only on the call that crosses the threshold.
        if (point.mPoint >= nextTemp.Condition)
        {
            hasTiped = true;
        }

        // Each type is handled in one of two ways, either as a best value or as a running sum; a
        // type that is in neither group leaves mPoint unchanged.
        switch (type)
        {
            //财富满满型
            case EAchievementType.GoldHidden:
                //富商本色型
            case EAchievementType.BetterBetter:
                //保卫你的荣耀型
            case EAchievementType.DefendHonour:
                //勤劳拓荒型
            case EAchievementType.FindPartner:
                //特工级勋章收集者
            case EAchievementType.MedalCollector:
                // Here pointNumber is a current total, and only a new maximum is stored; e.g. with
                // 50 stored, a report of 40 keeps 50 and a report of 70 stores 70.
                if (pointNumber > point.mPoint)
                {
                    point.mPoint = pointNumber;
                    mIsChanged = true;
                }
                break;
            //大将军
            case EAchievementType.AttackMaster:
                //极限飞车
            case EAchievementType.Breaker:
                //致富先锋
            case EAchievementType.GoldRusher:
                //草原食肉者
            case EAchievementType.Carnivore:
                //小小任务也疯狂
            case EAchievementType.TaskMaster:
                // Here pointNumber is an increment added to the stored value; a zero or negative
                // increment leaves mIsChanged as it was.
                point.mPoint += pointNumber;
                if (pointNumber > 0)
                    mIsChanged = true;
                break;
        }

        // Example: Condition 100, 90 stored before the call and 15 added gives 105, so the point
        // is flagged and the event is sent; a later call that starts at or above 100 has hasTiped
        // set and does not flag it again.
        if (point.mPoint >= nextTemp.Condition && !hasTiped)
        {
            point.mIsNeedTip = true;

            // The GA custom area is set to the palace level, and the completion event carries the
            // tier's TemplateID padded to three digits, e.g. 7 becomes "007".
            GA.SettingsGA.SetCustomArea(string.Empty + GameApp.GameWorld.PlayerTown.PalaceLevel);
            GA.API.Design.NewEvent("complete_achievement:" + string.Format("{0:000}", nextTemp.TemplateID));
        }
        CountUnReceivePoint();

    }

    /// <summary>
    /// 检查成就
    /// </summary>
    public void CheckTip()
    {
        // Flagged points are queued on mTipsList and unflagged, so each flag produces a single
        // queued tip.
        foreach (AchievementPoint point in mAchievementPointList.Values)
        {
            if (point.mIsNeedTip)
                TipComplete(point);
        }
    }

    /// <summary>
    /// 领取成就奖励
    /// </summary>
    public void ReceiveReward(AchievementPoint point)
    {
        // Only the next tier can be claimed, and only when progress meets its Condition; a call
        // below that threshold grants nothing but still recounts both totals.
        if (point.mReceiveLevel < 3)
        {
            AchievementTemplate temp = AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel + 1];
            if (point.mPoint >= temp.Condition)
            {
                GameApp.GameWorld.PlayerTown.AddExprince(temp.Exp);
                GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, temp.Crystals, "achievement_reward");
                GameApp.GameWorld.AddRecordAction(ERecordAction.ReceiveRewardAchievement, temp.TemplateID);
                point.mReceiveLevel++;
                mIsChanged = true;
                // After a claim, if the following tier exists and is already met, the point is
                // flagged again; e.g. with 250 points and Conditions 100 and 200, claiming tier 1
                // at once flags tier 2.
                if (AchievementTemplate.AchievementDic[point.mType].ContainsKey(point.mReceiveLevel + 1))
                {
                    AchievementTemplate nextTemp = AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel + 1];
                    if (point.mPoint >= nextTemp.Condition)
                    {
                        point.mIsNeedTip = true;
                    }
                    mIsChanged = true;
                }
            }
            // mAchievementPointCount is the sum of claimed levels, so it changes with every claim
            // and is recounted along with the claimable count.
            this.CountAchievementPoint();
            CountUnReceivePoint();
        }
    }

    /// <summary>
    /// 成就完成
    /// </summary>
    /// <param name="point"></param>
    private void TipComplete(AchievementPoint point)
    {
        mTipsList.Add(point);
        point.mIsNeedTip = false;
    }

    /// <summary>
    /// 统计成就数量
    /// </summary>
    private void CountAchievementPoint()
    {
        int achievementPointCount = 0;
        foreach (AchievementPoint playerPoint in mAchievementPointList.Values)
        {
            // Each claimed tier counts once, so points at levels 1, 3 and 0 total 4.
            achievementPointCount += playerPoint.mReceiveLevel;
        }
        mAchievementPointCount = achievementPointCount;
    }

    /// <summary>
    /// 统计能领取的数量 
    /// </summary>
    private void CountUnReceivePoint()
    {
        int unReceivePoint = 0;
        foreach (AchievementPoint point in mAchievementPointList.Values)
        {
            AchievementTemplate nextTemp = null;
            // A point counts as claimable when it has a next tier below level 3 and meets that
            // tier's Condition; each point adds at most one, even if it also meets later tiers.
            if (point.mReceiveLevel < 3)
            {
                nextTemp = AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel + 1];
                if (point.mPoint >= nextTemp.Condition)
                {
                    unReceivePoint++;
                }
            }
        }
        mUnReceivePoint = unReceivePoint;
    }
    #endregion
}
#endregion
