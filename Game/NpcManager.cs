/*
 * Tracks the player's PVE campaign progress and prepares NPC battles. Progress is a map from big
 * level to small level to stars. InitNpcProcess fills it from a saved '+'-separated string, and
 * UpdateProcess changes it after a battle, using the mCurrentLevel that InitBattle stored.
 * GetProcessString writes it back, and mIsChanged flags that something new needs saving. Lock
 * checks, star totals and reward lookups read that map together with the static LevelTemplate
 * tables. Non-battle levels are gated separately by mCurrentUnbattleLevel: while it is non-zero,
 * no id above it is reachable until UnlockUnBattleLevel clears or advances it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NpcManager
{
    /// <summary>
    /// Overwritten by the constructor, so it refers to the most recently created manager.
    /// </summary>
    public static NpcManager Instance = null;
    /// <summary>
    /// Reused buffer: SetReward zeroes it and refills it with the reward tiers newly earned by the
    /// last UpdateProcess call.
    /// </summary>
    public NpcReward mReward = new NpcReward();

    /// <summary>
    /// Maps big level to small level to stars. A small level that is present counts as reached for
    /// lock checks, and its value is the best star result recorded.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> mNpcProcess;

    /// <summary>
    /// Defense-battle units split by type, with one CombatUnit per template holding the summed
    /// count of all its waves.
    /// </summary>
    public Dictionary<ECombatUnitType, List<CombatUnit>> CombatsUnit;
    /// <summary>
    /// Waves of the battle being prepared, parsed from the level's Troops string.
    /// </summary>
    public List<HandfulNpc> mHandfulNpcs;
    /// <summary>
    /// Tip values parsed as floats from the level's tips string.
    /// </summary>
    public List<float> mTips;
    /// <summary>
    /// Enemy town built for an attack battle and also handed to GameWorld.mEnemyTown.
    /// </summary>
    public Town mTown;

    public LevelTemplate mCurrentLevel;

    /// <summary>
    /// Set when stars, the frontier, collect claims or the non-battle gate change; no code here
    /// clears it again.
    /// </summary>
    public bool mIsChanged;

    /// <summary>
    /// Progress frontier: the highest big level reached and, inside it, how many small levels are
    /// reached. Both being 0 means there is no progress.
    /// </summary>
    public int mBigLevelMax;
    public int mSmallLevelMax;

    /// <summary>
    /// Collect-level data per big level, filled from the save or created lazily by GetCollectLevel.
    /// </summary>
    private Dictionary<int, CollectLevel> mCollectLevels = new Dictionary<int, CollectLevel>();

    #region MyRegion
    private int pmCurrentUnbattleLevel;
    /// <summary>
    /// The setter flags mIsChanged only when the value really differs, so assigning the same id
    /// does not force a save.
    /// </summary>
    public int mCurrentUnbattleLevel
    {
        get
        {
            return pmCurrentUnbattleLevel;
        }
        set
        {
            if (pmCurrentUnbattleLevel != value) mIsChanged = true;
            pmCurrentUnbattleLevel = value;
        }
    }

    #endregion


    public NpcManager()
    {
        Instance = this;
        CombatsUnit = new Dictionary<ECombatUnitType, List<CombatUnit>>();
    }

    /// <summary>
    /// 初始化NPC进度
    /// </summary>
    /// <param name="process"></param>
    public void InitNpcProcess(string process)
    {
        // 1,1,1;1,2,2;1,3,3;2,1,3;
        // 6,1+1,1,1;1,2,3;1,3,3;2,1,3;+1,0,0,1;2,0,0,1;3,1,1,1+30
        mNpcProcess = new Dictionary<int, Dictionary<int, int>>();
        // Null or empty input leaves an empty map, which GetProcessString turns back into an empty
        // string. This early return also skips setting SharePVEMaxId.
        if (process == null || process.Length == 0)
        {
            return;
        }

        #region 从字符串里分析出NPC关卡进度
        // Sections are: frontier 'big,small'; star entries that differ from 3; optional collect
        // claims; and an optional non-battle level id. At least two sections must exist, or
        // reading ss[1] throws.
        string[] ss = process.Split(new char[] { '+' });
        string npcPath = ss[0];
        string npcLoad = ss[1];

        Dictionary<int, Dictionary<int, int>> load = new Dictionary<int, Dictionary<int, int>>();

        if (npcLoad.Length > 0)
        {
            // Each entry is 'big,small,star'. A repeated big/small pair throws on Add.
            string[] loads = npcLoad.Split(";".ToCharArray());            
            for (int i = 0; i < loads.Length; i++)
            {
                string[] para = loads[i].Split(",".ToCharArray());
                int bigLevel = int.Parse(para[0]);
                int smallLevel = int.Parse(para[1]);
                int star = int.Parse(para[2]);
                if (!load.ContainsKey(bigLevel))
                {
                    load.Add(bigLevel, new Dictionary<int, int>());
                }
                load[bigLevel].Add(smallLevel, star);
            }
        }


        // Every small level up to the frontier is filled in. Earlier big levels use their full
        // count from LevelDic, and the last big level goes only up to mSmallLevelMax. Take
        // frontier '2,1' with three small levels in big level 1 and the entry '1,2,2': this gives
        // {1:{1:3,2:2,3:3}, 2:{1:3}}.
        string[] ps = npcPath.Split(new char[] { ',' });
        mBigLevelMax = int.Parse(ps[0]);
        mSmallLevelMax = int.Parse(ps[1]);

        for (int i = 1; i <= mBigLevelMax; ++i)
        {
            int maxNumber = 0;
            if (i == mBigLevelMax)
            {
                maxNumber = mSmallLevelMax;
            }
            else
            {
                maxNumber = LevelTemplate.LevelDic[i].Count;
            }

            for (int j = 1; j <= maxNumber; j++)
            {
                if (!mNpcProcess.ContainsKey(i))
                {
                    mNpcProcess.Add(i, new Dictionary<int, int>());
                }
                if (load.ContainsKey(i) && load[i].ContainsKey(j))
                {
                    mNpcProcess[i].Add(j, load[i][j]);
                }
                else
                {
                    // Unlisted levels default to 3 stars, which is why GetProcessString leaves
                    // 3-star entries out.
                    mNpcProcess[i].Add(j, 3);
                }
            }
        }

        // Collect section entries are 'big,a,b,c', one per big level. A 0 in a tier field means
        // that tier was received; GetProcessString writes the flag back the same way.
        if (ss.Length > 2)
        {
            string collectLevelString = ss[2];
            if (collectLevelString.Length > 0)
            {
                string[] collectLevels = collectLevelString.Split(new char[] {';'});
                foreach (string level in collectLevels)
                {
                    string[] paras = level.Split(new char[]{','});
                    int bigLevel = int.Parse(paras[0]);
                    CollectLevel collectLevel = InitCollectLevel(bigLevel);
                    collectLevel.IsReceive[0] = (int.Parse(paras[1]) == 0) ? true : false;
                    collectLevel.IsReceive[1] = (int.Parse(paras[2]) == 0) ? true : false;
                    collectLevel.IsReceive[2] = (int.Parse(paras[3]) == 0) ? true : false;
                    // A big level listed twice throws on Add.
                    mCollectLevels.Add(bigLevel, collectLevel);
                }
            }
        }

        // Assigning through the property sets mIsChanged whenever the saved id is non-zero,
        // because the field starts at 0.
        if (ss.Length > 3)
        {
            mCurrentUnbattleLevel = int.Parse(ss[3]);
        }

        // SharePVEMaxId becomes the pending non-battle level if one is set, otherwise the template
        // id of the level at the frontier.
        if (mCurrentUnbattleLevel != 0)
        {
            GameApp.ActivitiesSystem.SharePVEMaxId = mCurrentUnbattleLevel;
        }
        else
        {
            GameApp.ActivitiesSystem.SharePVEMaxId = LevelTemplate.LevelDic[mBigLevelMax][mSmallLevelMax].TemplateID;
        }

        #endregion

    }


    /// <summary>
    /// 获取NPC进度字符串，方便存储
    /// </summary>
    /// <returns></returns>
    public string GetProcessString()
    {
        // An empty map gives an empty string, which InitNpcProcess accepts as "no progress".
        if (mNpcProcess.Count == 0)
        {
            return string.Empty;
        }

        string starEntries = string.Empty;
        // The frontier is rebuilt from the map itself: the number of big levels, then the size of
        // the entry keyed by that number. This matches the saved frontier only while big levels
        // are keyed 1..n without gaps. For example, keys {1,2} with big level 2 holding one entry
        // give '2,1+'.
        string frontier = mNpcProcess.Count + "," + mNpcProcess[mNpcProcess.Count].Count + "+";

        //需要存储的信息： 1,1,1;1,2,2;1,3,3;2,1,3;
        //                进度为3的情况下不用存储
        foreach (int bigLevel in mNpcProcess.Keys)
        {
            Dictionary<int, int> dic = mNpcProcess[bigLevel];
            foreach (int smallLevel in dic.Keys)
            {
                int star = dic[smallLevel];
                if (star == 3)
                {
                    continue;
                }
                starEntries += bigLevel + "," + smallLevel + "," + star + ";";
            }
        }
        if (starEntries.Length > 0)
        {
            // Drops the trailing ';' so the loader does not see an empty entry.
            starEntries = starEntries.Substring(0, starEntries.Length - 1);
        }

        // The section marker is written even when nothing is collected. Received tiers are written
        // as 0 to match how the loader inverts them.
        string npcCollects = "+";
        foreach (int bigLevel in mCollectLevels.Keys)
        {
            CollectLevel level = mCollectLevels[bigLevel];
            npcCollects += bigLevel + "," + (level.IsReceive[0] ? 0 : 1) + "," + (level.IsReceive[1] ? 0 : 1) + "," + (level.IsReceive[2] ? 0 : 1) + ";";
        }
        if (npcCollects.Length > 1)
        {
            npcCollects = npcCollects.Substring(0, npcCollects.Length - 1);
        }
    
        // The non-battle id is always appended, so the result has four sections. For example,
        // '2,1+1,2,2++0' has no collect claims and no pending level.
        string unbattleLevel = "+" + mCurrentUnbattleLevel;

        return frontier + starEntries + npcCollects + unbattleLevel;
    }

    /// <summary>
    /// 更新进度
    /// </summary>
    /// <param name="star"></param>
    public void UpdateProcess(int star)
    {
        // A zero-star result changes nothing and fires no task, achievement or analytics event.
        if (star == 0)
        {
            return;
        }

        bool isOpenNewLevel = false;
        // Reads mCurrentLevel, so InitBattle must have run for this level first. Levels[0] is the
        // big level and Levels[1] is the small level.
        if (!mNpcProcess.ContainsKey(mCurrentLevel.Levels[0]))
        {
            mNpcProcess.Add(mCurrentLevel.Levels[0], new Dictionary<int, int>());
        }
        // First clear: the reward covers every tier from 1 up to star, and the level counts as
        // newly opened, so the frontier can move below.
        if (!mNpcProcess[mCurrentLevel.Levels[0]].ContainsKey(mCurrentLevel.Levels[1]))
        {
            SetReward(star, 0);
            mNpcProcess[mCurrentLevel.Levels[0]].Add(mCurrentLevel.Levels[1], star);
            mIsChanged = true;
            isOpenNewLevel = true;
        }
        else if (mNpcProcess[mCurrentLevel.Levels[0]][mCurrentLevel.Levels[1]] < star)
        {
            SetReward(star, mNpcProcess[mCurrentLevel.Levels[0]][mCurrentLevel.Levels[1]]);
            mNpcProcess[mCurrentLevel.Levels[0]][mCurrentLevel.Levels[1]] = star;
            mIsChanged = true;
        }
        else
        {
            // An equal or lower result keeps the stored best; SetReward just zeroes mReward.
            SetReward(star, mNpcProcess[mCurrentLevel.Levels[0]][mCurrentLevel.Levels[1]]);
        }
        // The task point is added on every non-zero result, replays included.
        GameApp.TaskSystem.AddPoint(ETaskType.PassPVELevel, mCurrentLevel.TemplateID, 1);
        


        // Total stars over the whole map, reported to the achievement system further down.
        int number = 0;
        foreach (Dictionary<int, int> i in mNpcProcess.Values)
        {
            foreach (int j in i.Values)
            {
                number += j;
            }
        }
    

        // Only a first clear moves the frontier, using the same key-count rule as
        // GetProcessString. After that, the level map view is refreshed and the camera is moved.
        if (mIsChanged && isOpenNewLevel)
        {
            mBigLevelMax = mNpcProcess.Count;
            mSmallLevelMax = mNpcProcess[mNpcProcess.Count].Count;
            PveLevelManager.Instances.UpdatePveLevelInfo();
            PveLevelManager.Instances.CameraToCurrentProcess();
            // If the next template id exists and is not a battle level, it becomes the pending
            // non-battle level, which then locks every id above it.
            if (star > 0 && LevelTemplate.msTemplates.ContainsKey(mCurrentLevel.TemplateID + 1))
            {
                LevelTemplate level = LevelTemplate.GetTemplate(mCurrentLevel.TemplateID + 1);
                if (level.LevelType != LevelType.PlayerAttack && level.LevelType != LevelType.PlayerDefense)
                {
                    LockUnBattleLevel(level.TemplateID);
                }
            }
        }

        GameApp.AchievementSystem.AddPoint(EAchievementType.DefendHonour, number);
        GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));

        if (star > 0)
        {
            // The level id is padded to three digits in the event name, so level 7 is sent as
            // '007'.
            GA.API.Design.NewEvent("pve_battle_win:level_id:" + string.Format("{0:000}", mCurrentLevel.TemplateID));
        }
    }


    /// <summary>
    /// 获取LEVEL星级
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <param name="smallLevel"></param>
    /// <returns></returns>
    public int GetStar(int bigLevel, int smallLevel)
    {
        // A level that has not been reached reports 0 stars.
        if (mNpcProcess.ContainsKey(bigLevel) && mNpcProcess[bigLevel].ContainsKey(smallLevel))
        {
            return mNpcProcess[bigLevel][smallLevel];
        }
        return 0;
    }

    /// <summary>
    /// 获取一大关总星级
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <returns></returns>
    public int GetStar(int bigLevel)
    {
        int star = 0;
        // Sums over every small level listed in the table for this big level, counting unreached
        // ones as 0. An unknown big level throws on the LevelDic lookup.
        for (int j = 1; j <= LevelTemplate.LevelDic[bigLevel].Count; j++)
        {
            star += GetStar(bigLevel, j);
        }

        return star;
    }

    /// <summary>
    /// 取得下一关
    /// </summary>
    /// <returns></returns>
    public int ForwardLevel()
    {
        // A pending non-battle level is always next. Otherwise the next level is the first level
        // when there is no progress, the level after the frontier, or 0 when the frontier level
        // has no NextLevel.
        if (mCurrentUnbattleLevel == 0)
        {
            if (mBigLevelMax == 0 && mSmallLevelMax == 0)
            {
                return LevelTemplate.LevelDic[1][1].TemplateID;
            }
            LevelTemplate level = LevelTemplate.LevelDic[mBigLevelMax][mSmallLevelMax].NextLevel();
            if (level == null)
            {
                return 0;
            }
            return level.TemplateID;
        }
        else
        {
            return mCurrentUnbattleLevel;
        }
    }

    /// <summary>
    /// level.Data holds three comma-separated star thresholds, and reward tiers 1 to 3 come from
    /// the same template. All tiers start unclaimed.
    /// </summary>
    private CollectLevel InitCollectLevel(int bigLevel)
    {
        LevelTemplate level = LevelTemplate.CollectLevelDic[bigLevel];
        CollectLevel data = new CollectLevel();
        string[] paras = level.Data.Split(new char[] { ',' });
        data.TemplateId = level.TemplateID;
        data.NeedStar[0] = int.Parse(paras[0]);
        data.NeedStar[1] = int.Parse(paras[1]);
        data.NeedStar[2] = int.Parse(paras[2]);
        data.Reward.Add(level.GetNpcReward(1));
        data.Reward.Add(level.GetNpcReward(2));
        data.Reward.Add(level.GetNpcReward(3));
        data.IsReceive[0] = false;
        data.IsReceive[1] = false;
        data.IsReceive[2] = false;
        return data;
    }

    public CollectLevel GetCollectLevel(int bigLevel)
    {
        // Created on first request and cached, so later calls return the same object, including
        // its claim flags.
        if (!mCollectLevels.ContainsKey(bigLevel))
        {
            CollectLevel data = InitCollectLevel(bigLevel);
            mCollectLevels.Add(bigLevel,data);
        }
        return mCollectLevels[bigLevel];
    }

    public void GetCollectLevelReward(CollectLevel level, int star)
    {
        // star must be 1 to 3. The tier is read from Reward before any state changes, so an
        // out-of-range value throws without granting anything.
        NpcReward reward = level.Reward[star-1];
        GameApp.GameWorld.PlayerTown.AddNpcResource(reward);
        level.IsReceive[star - 1] = true;
        // The claim changes saved collect state, hence the save flag.
        mIsChanged = true;
        GameApp.GameWorld.AddRecordAction(ERecordAction.PVEBattle, level.TemplateId, star);
    }


    /// <summary>
    /// 获取领宝石数合计
    /// </summary>
    /// <returns></returns>
    public int GetCrystalNumbersNow()
    {
        // Walks the same bounds as InitNpcProcess, derived here from the map: full big levels by
        // table count, and the last one up to its own stored size.
        int maxBigLevel = mNpcProcess.Count;
        if (maxBigLevel == 0)
        {
            return 0;
        }
        int maxSmallLevel = mNpcProcess[mNpcProcess.Count].Count;


        int numbers = 0;

        for (int i = 1; i <= maxBigLevel; ++i)
        {
            int maxNumber = 0;
            if (i == maxBigLevel)
            {
                maxNumber = maxSmallLevel;
            }
            else
            {
                maxNumber = LevelTemplate.LevelDic[i].Count;
            }

            for (int j = 1; j <= maxNumber; j++)
            {
                numbers += GetCrystalNumbers(i, j);
            }
        }

        return numbers;
    }

    /// <summary>
    /// 获取领宝石数目
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <returns></returns>
    public int GetCrystalNumbers(int bigLevel)
    {
        // Covers every small level in the table for this big level, not just the reached ones.
        int maxSmallLevelCount = LevelTemplate.LevelDic[bigLevel].Count;
        int number = 0;
        for (int i = 1; i <= maxSmallLevelCount; ++i)
        {
            number = number + GetCrystalNumbers(bigLevel, i);
        }

        return number;
    }

    /// <summary>
    /// 获取领宝石数目
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <param name="smallLevel"></param>
    /// <returns></returns>
    public int GetCrystalNumbers(int bigLevel, int smallLevel)
    {
        int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(bigLevel, smallLevel);
        LevelTemplate level = LevelTemplate.LevelDic[bigLevel][smallLevel];
        return 0;
    }




    /// <summary>
    /// 获取当前npc关可领资源
    /// </summary>
    /// <returns></returns>
    public NpcReward GetCanReward(int bigLevel, int smallLevel)
    {
        // A 0 in either index returns an empty reward without touching the tables.
        NpcReward reward = new NpcReward();
        if (bigLevel == 0 || smallLevel == 0)
        {
            return reward;
        }

        LevelTemplate level = LevelTemplate.LevelDic[bigLevel][smallLevel];
        int star = 0;
        if (mNpcProcess.ContainsKey(bigLevel) && mNpcProcess[bigLevel].ContainsKey(smallLevel))
        {
            star = mNpcProcess[bigLevel][smallLevel];
        }
        // Adds the tiers not yet earned. Holding 1 star gives tiers 2 and 3, and holding 3 stars
        // gives an empty reward.
        for (int i = star; i < 3; i ++)
        {
            reward.AddReward(level.GetNpcReward(i + 1));
        }

        return reward;
    }


    /// <summary>
    /// 进入战斗
    /// </summary>
    /// <param name="templateId"></param>
    public void InitBattle(int templateId)
    {
        // The level is stored for the later UpdateProcess call whatever its type. Only defense and
        // attack levels get battle setup.
        mCurrentLevel = LevelTemplate.GetTemplate(templateId);
        if (mCurrentLevel.LevelType == LevelType.PlayerDefense)
        {
            InitPlayerDefense(mCurrentLevel);
        }
        if (mCurrentLevel.LevelType == LevelType.PlayerAttack)
        {
            InitPlayerAttack(mCurrentLevel);
        }

    }

    /// <summary>
    /// 初始化最野攻击玩家的
    /// </summary>
    /// <param name="levelTemplate"></param>
    public void InitPlayerDefense(LevelTemplate levelTemplate)
    {
        // Clears units from any earlier battle before rebuilding.
        CombatsUnit.Clear();
        mHandfulNpcs = GetNpcMonsters(levelTemplate);
        mTips = GetNpcTips(levelTemplate.tips);

        Dictionary<MonsterTemplate, int> unitDic = new Dictionary<MonsterTemplate, int>();
        Dictionary<MonsterTemplate, int> heroDic = new Dictionary<MonsterTemplate, int>();

        // Waves sharing a template are merged. Two waves of one template with 4 and 3 units become
        // a single CombatUnit with BeforeCount and Count set to 7.
        foreach (HandfulNpc item in mHandfulNpcs)
        {
            MonsterTemplate template = item.mTemplate;
            int number = item.mNumbers;
            if (template.IsItHero)
            {
                if (!heroDic.ContainsKey(template))
                {
                    heroDic.Add(template, 0);
                }
                heroDic[template] += number;
            }
            else
            {
                if (!unitDic.ContainsKey(template))
                {
                    unitDic.Add(template, 0);
                }
                unitDic[template] += number;
            }
        }

        // Each type's list is created only when that type has units, so a missing key means none
        // of that type.
        if (unitDic.Count > 0)
        {
            CombatsUnit.Add(ECombatUnitType.Monster,new List<CombatUnit>());
        }
        foreach (MonsterTemplate template in unitDic.Keys)
        {
            CombatUnit unit = new CombatUnit();
            unit.CombatUnitType = ECombatUnitType.Monster;
            unit.MonsterTemplate = template;
            unit.BeforeCount = unitDic[template];
            unit.Count = unitDic[template];
            CombatsUnit[ECombatUnitType.Monster].Add(unit);
        }

        if (heroDic.Count > 0)
        {
            CombatsUnit.Add(ECombatUnitType.Hero, new List<CombatUnit>());
        }
        foreach (MonsterTemplate template in heroDic.Keys)
        {
            CombatUnit unit = new CombatUnit();
            unit.CombatUnitType = ECombatUnitType.Hero;
            unit.MonsterTemplate = template;
            unit.BeforeCount = heroDic[template];
            unit.Count = heroDic[template];
            CombatsUnit[ECombatUnitType.Hero].Add(unit);
        }
        
    }

    /// <summary>
    /// 初始化攻击NPC
    /// </summary>
    /// <param name="levelTemplate"></param>
    public void InitPlayerAttack(LevelTemplate levelTemplate)
    {
        mTown = null;
         // level.Data holds the NPC castle template id. That template's CastleData goes through
         // XDataExchange.Lua.GetTable into town data, and the loaded town becomes the world's
         // enemy town.
         NPCCastleTemplate npcCastleTemplate = NPCCastleTemplate.GetTemplate(int.Parse(levelTemplate.Data));

         mTown = new Town();

         string castleData = npcCastleTemplate.CastleData;
         Debug.Log(castleData);
         CS_Town town = Town.GetSCTownByXTable(XDataExchange.Lua.GetTable(castleData));
         mTown.LoadTownInfo(town);

        GameApp.GameWorld.mEnemyTown = mTown;
    }


    /// <summary>
    /// 结束战斗
    /// </summary>
    public void EndBattle()
    {
    }


    /// <summary>
    /// 初始化NG
    /// </summary>
    public void InitNGBattle()
    {
        // Always uses the first small level of big level 1 and keeps only non-hero waves.
        // CombatsUnit must not already hold a Monster list, because Add throws on a duplicate key;
        // mCurrentLevel is left unchanged.
        LevelTemplate levelTemplate = LevelTemplate.LevelDic[1][1];
        mHandfulNpcs = GetNpcMonsters(levelTemplate);
        mTips = GetNpcTips(levelTemplate.tips);

        Dictionary<MonsterTemplate, int> unitDic = new Dictionary<MonsterTemplate, int>();

        foreach (HandfulNpc item in mHandfulNpcs)
        {
            MonsterTemplate template = item.mTemplate;
            int number = item.mNumbers;
            if (!template.IsItHero)
            {
                if (!unitDic.ContainsKey(template))
                {
                    unitDic.Add(template, 0);
                }
                unitDic[template] += number;
            }
        }

        if (unitDic.Count > 0)
        {
            CombatsUnit.Add(ECombatUnitType.Monster, new List<CombatUnit>());
        }
        foreach (MonsterTemplate template in unitDic.Keys)
        {
            CombatUnit unit = new CombatUnit();
            unit.CombatUnitType = ECombatUnitType.Monster;
            unit.MonsterTemplate = template;
            unit.BeforeCount = unitDic[template];
            unit.Count = unitDic[template];
            CombatsUnit[ECombatUnitType.Monster].Add(unit);
        }
    }

    #region solve data
    /// <summary>
    /// 从战斗模版数据里面获取怪物团
    /// </summary>
    /// <param name="template"></param>
    private List<HandfulNpc> GetNpcMonsters(LevelTemplate template)
    {
        List<HandfulNpc> result = new List<HandfulNpc>();
        //WaveTxt1,Number1,StartTime1,IntervalTime1;WaveTxt2,Number2,StartTime2,IntervalTime2;
        //0.比如1001,4,0.2,1.0  分别是 怪ID,怪数量，开始时间，间隔时间
        
        string[] pss = template.Troops.Split(";".ToCharArray());
        for (int i = 0; i < pss.Length; i++)
        {
            HandfulNpc npc = new HandfulNpc(pss[i],template);
            result.Add(npc);
        }
        return result;

    }

    /// <summary>
    /// 获取NPC战斗TIPS
    /// </summary>
    /// <param name="tips"></param>
    /// <returns></returns>
    private List<float> GetNpcTips(string tips)
    {
        List<float> result = new List<float>();
        
        // Each comma field is converted by CommonSettings.ToFloat, in order.
        string[] pss = tips.Split(",".ToCharArray());
        for (int i = 0; i < pss.Length; i++)
        {
            result.Add(CommonSettings.ToFloat(pss[i]));
        }
        return result;
    }

    /// <summary>
    /// Zeroes mReward, then adds tiers beforeStar+1 through nowStar from mCurrentLevel. For
    /// example, (3,1) adds tiers 2 and 3, while (2,2) leaves it empty.
    /// </summary>
    private void SetReward(int nowStar, int beforeStar)
    {
        if (nowStar <= beforeStar)
        {
            mReward.SetFree();
            return;
        }

        mReward.SetFree();
        for (int i = beforeStar; i < nowStar; i++)
        {
            NpcReward reward = mCurrentLevel.GetNpcReward(i + 1);
            mReward.AddReward(reward);
        }
    }

    #endregion


    /// <summary>
    /// 此大关是否锁了PVE关卡
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <returns></returns>
    public bool IsLockBigLevel(int bigLevel)
    {
        // Big level 1 is always open. Any other big level opens once the last small level of the
        // previous one, by table count, is present in the map, whatever its stars.
        if (bigLevel == 1)
        {
            return false;
        }
        if (mNpcProcess.ContainsKey(bigLevel - 1))
        {
            int maxSmallLevel = LevelTemplate.LevelDic[bigLevel - 1].Count;
            if (mNpcProcess[bigLevel - 1].ContainsKey(maxSmallLevel))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 此大小关是否锁了PVE关卡
    /// </summary>
    /// <param name="bigLevel"></param>
    /// <param name="smallLevel"></param>
    /// <returns></returns>
    public bool IsLockSmallLevel(int bigLevel, int smallLevel)
    {
        if (IsLockBigLevel(bigLevel))
        {
            return true;
        }

        if (smallLevel == 1)
        {
            return false;
        }

        // Inside an open big level, small level 1 is open, and each later one needs the previous
        // small level stored with more than 0 stars.
        if (mNpcProcess.ContainsKey(bigLevel) && mNpcProcess[bigLevel].ContainsKey(smallLevel - 1))
        {
            if (mNpcProcess[bigLevel][smallLevel - 1] > 0)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 根据LEVEL ID判断是否被锁定 包括玩家攻防
    /// </summary>
    /// <param name="templateId"></param>
    /// <returns></returns>
    public bool IsLockedByLevelId(int templateId)
    {
        // With no pending non-battle level, battle levels use the big/small lock rules. Non-battle
        // levels are then locked when there is no progress at all, or when their id is above the
        // level after the frontier; they are open when the frontier has no next level.
        if (mCurrentUnbattleLevel == 0)
        {
            LevelTemplate level = LevelTemplate.GetTemplate(templateId);
            if (level.LevelType == LevelType.PlayerAttack || level.LevelType == LevelType.PlayerDefense)
            {
                return IsLockSmallLevel(level.Levels[0],level.Levels[1]);
            }
            else
            {
                if (mBigLevelMax == 0 && mSmallLevelMax == 0)
                {
                    return true;
                }
                LevelTemplate levelTemplate = LevelTemplate.LevelDic[mBigLevelMax][mSmallLevelMax].NextLevel();
                if (levelTemplate == null)
                {
                    return false;
                }
                return templateId > levelTemplate.TemplateID ? true : false;
            }
        }
        else
        {
            // A pending non-battle level locks every id above it, battle or not.
            return templateId > mCurrentUnbattleLevel? true : false;
        }
    }

    public bool IsLockUnBattleLevel(int templateId)
    {
        // True only for the pending non-battle level itself.
        if (mCurrentUnbattleLevel != 0 && mCurrentUnbattleLevel == templateId)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 激活第一个非战斗关卡
    /// </summary>
    /// <param name="templateId"></param>
    public void UnlockUnBattleLevel(int templateId)
    {
        LevelTemplate level = LevelTemplate.GetTemplate(templateId);
        // Collect, introduce and story levels lift the gate when their id is at or past the
        // pending one.
        if (level.LevelType == LevelType.Collect
            || level.LevelType == LevelType.Introduce
            || level.LevelType == LevelType.Story)
        {
            if (mCurrentUnbattleLevel != 0 && level.TemplateID >= mCurrentUnbattleLevel)
            {
                // The gate is cleared first, so it stays open if the following level is a battle
                // level or missing. The task point is added only when a new non-battle level takes
                // over the gate.
                mCurrentUnbattleLevel = 0;
                LevelTemplate nextLevel = LevelTemplate.GetTemplate(templateId+1);
                if (nextLevel != null && nextLevel.LevelType != LevelType.PlayerAttack && nextLevel.LevelType != LevelType.PlayerDefense)
                {
                    mCurrentUnbattleLevel = nextLevel.TemplateID;
                    GameApp.TaskSystem.AddPoint(ETaskType.PassPVELevel, level.TemplateID, 1);
                }
                PveLevelManager.Instances.UpdatePveLevelInfo();
                PveLevelManager.Instances.CameraToCurrentProcess();
            }
        }
        else if (level.LevelType == LevelType.UnLock)
        {
            // An unlock level must be exactly the pending one, and it also needs the player's
            // palace level to reach the number in its Data.
            if (mCurrentUnbattleLevel != 0 && level.TemplateID == mCurrentUnbattleLevel)
            {
                int palaceLevel = int.Parse(level.Data);
                if (GameApp.GameWorld.PlayerTown.PalaceLevel >= palaceLevel)
                {
                    mCurrentUnbattleLevel = 0;
                    LevelTemplate nextLevel = LevelTemplate.GetTemplate(templateId+1);
                    if (nextLevel != null && nextLevel.LevelType != LevelType.PlayerAttack && nextLevel.LevelType != LevelType.PlayerDefense)
                    {
                        mCurrentUnbattleLevel = nextLevel.TemplateID;
                        GameApp.TaskSystem.AddPoint(ETaskType.PassPVELevel, level.TemplateID, 1);
                    }
                    PveLevelManager.Instances.UpdatePveLevelInfo();
                    PveLevelManager.Instances.CameraToCurrentProcess();
                }
            }
        }
    }

    public void LockUnBattleLevel(int templateId)
    {
        // Goes through the property, so mIsChanged is set when the id changes.
        mCurrentUnbattleLevel = templateId;
    }

    /// <summary>
    /// 打开PVE关卡相应的界面
    /// </summary>
    /// <param name="levelTemplateId"></param>
    public void OnclickLevelIcon(int levelTemplateId)
    {
        LevelTemplate level = LevelTemplate.GetTemplate(levelTemplateId);
        // Battle, collect, introduce and unlock levels open their panel with the template id.
        // Level types not listed here do nothing.
        switch (level.LevelType)
        {
            case LevelType.PlayerDefense:
            case LevelType.PlayerAttack:
                XTable data = new XTable();
                data["templateId"] = levelTemplateId;
                GameApp.GameGui.OpenUI(EUiPanel.PveBattle, data);
                break;
            case LevelType.Collect:
                XTable data1 = new XTable();
                data1["templateId"] = levelTemplateId;
                GameApp.GameGui.OpenUI(EUiPanel.PveGetStar, data1);
                break;
            case LevelType.Introduce:
                XTable data2 = new XTable();
                data2["templateId"] = levelTemplateId;
                GameApp.GameGui.OpenUI(EUiPanel.PveMonster, data2);
                break;
            case LevelType.Story:
                // Story levels start the story whose id is in level.Data and try to pass the gate
                // at once. The camera moves only when the current process is the level just before
                // this one.
                GameApp.GameGui.StoryController.StartStory(int.Parse(level.Data));
                UnlockUnBattleLevel(level.TemplateID);
                PveLevelManager.Instances.UpdatePveLevelInfo();
                if (PveLevelManager.Instances.CurrentProcess == levelTemplateId - 1)
                {
                    PveLevelManager.Instances.CameraToCurrentProcess();
                }
                break;
            case LevelType.UnLock:
                XTable data3 = new XTable();
                data3["templateId"] = levelTemplateId;
                GameApp.GameGui.OpenUI(EUiPanel.PveLock, data3);
                break;
        }
    }

    /// <summary>
    /// One Rule per ';' entry. Attack entries are 'type,values...', so '0,1,1,1,2,2' gives type 0
    /// with values [1,1,1,2,2]. Defense entries are 'triggerTime,type,values...' and leave Values
    /// null when nothing follows the type. Empty rules or other level types give an empty list.
    /// </summary>
    public static List<Rule> GetRulesDic(int templateId)
    {
        List<Rule> rules = new List<Rule>();

        LevelTemplate level = LevelTemplate.GetTemplate(templateId);
        string ruleStr = level.Rules;
        if (ruleStr.Length == 0)
        {
            return rules;
        }

        switch (level.LevelType)
        {
            //0,1,1,1,2,2;0,0,2,3,2,2
            case LevelType.PlayerAttack:
                Debug.Log("PlayerAttack:" + ruleStr);
                string[] rs = ruleStr.Split(new char[] { ';' });
                foreach (string s in rs)
                {
                    string[] para = s.Split(new char[] { ',' });
                    Rule rule = new Rule();
                    rule.IsAttack = true;
                    rule.AttackRuleType = (NpcAttackRuleType)int.Parse(para[0]);
                    List<int> values = new List<int>();
                    for (int i = 1; i < para.Length; i++)
                    {
                        values.Add(int.Parse(para[i]));
                    }
                    rule.Values = values;
                    rules.Add(rule);
                }
                break;

            case LevelType.PlayerDefense:
                Debug.Log("PlayerDefense:" + ruleStr);
                string[] rsPlayerDefense = ruleStr.Split(new char[] { ';' });
                foreach (string s in rsPlayerDefense)
                {
                    string[] para = s.Split(new char[] { ',' });
                    Rule rule = new Rule();
                    rule.IsAttack = false;
                    rule.TriggerTime = int.Parse(para[0]);
                    rule.DefenseRuleType = (NpcDefenseRuleType)int.Parse(para[1]);
                    if (para.Length > 2)
                    {
                        List<int> values = new List<int>();
                        for (int i = 2; i < para.Length; i++)
                        {
                            values.Add(int.Parse(para[i]));
                        }
                        rule.Values = values;
                    }
                    rules.Add(rule);
                }
                break;

        }
        return rules;
    }
}
