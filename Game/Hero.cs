/*
 * Models one player hero: its level template, experience, star rank, health recovery, evolution
 * timer, holy-water (spirit) timer and passive skills, with config classes for evolution steps and
 * passive skill prices. A Hero is built from saved HeroInformation or from a template, then Update
 * is called each frame with elapsed time to regenerate health and close out expired evolution and
 * spirit timers. Most property setters set PlayerTown.mIsHeroesChanged only when the value
 * actually differs. Crystal purchases (instant heal, instant evolution) and skill changes go
 * through PlayerTown resource calls, the task system and analytics events. HeroEvolution also
 * keeps a per-hero-type star record in LocalSaved, used for evolution tips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CS_Town;
public class Hero
{
    private MonsterTemplate pmMonsterTemplate;
    private SecureInt pmExperience = 0;
    private int pmTPassiveSkill = 0;
    /// <summary>
    /// Health as a fraction of full, kept between 0 and 1 by the mHpLife setter.
    /// </summary>
    private float pmHpLife;
    /// <summary>
    /// Learned passive skill ids; ids of 0 are skipped when loading.
    /// </summary>
    public List<int> mPassiveSkillLists = new List<int>();
    /// <summary>
    /// Star rank, at least 1 after loading; it is the key into CommonSettings.HeroEvolutions for
    /// every evolution and level-cap lookup.
    /// </summary>
    public int mStar;
    private int mEvolutionStartTime;
    private int pmState = 0;
    /// <summary>
    /// Time units needed to regenerate from 0 to full health; set only by the mMonsterTemplate
    /// setter.
    /// </summary>
    private int mAllLife = 0;
    private int pmSpiritStartTime = 0; //圣水开始时间
    private int pmHpRecoverStartTime = 0; //生命恢复开始时间

    #region property
    /// <summary>
    /// 英雄模板
    /// </summary>
    public MonsterTemplate mMonsterTemplate
    {
        get { return pmMonsterTemplate; }
        set
        {
            if (pmMonsterTemplate != value)
            {
                // The Lua function HeroRecoverHp is called with the new template's level, so the
                // full-recovery time changes whenever the hero levels up or gets a new template;
                // the double result is truncated to int.
                double allLifeTime = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroRecoverHp.ToString(), value.Level);
                mAllLife = (int)allLifeTime;
            }
            pmMonsterTemplate = value;
        }
    }
    /// <summary>
    /// 经验值
    /// </summary>
    public SecureInt mExperience
    {
        get { return pmExperience; }
        set
        {
            if (pmExperience != value)
            {
                // Marks the town's heroes as changed only on a real change, so rewriting the same
                // value does not flag anything; the other setters follow the same pattern.
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            pmExperience = value;
        }
    }
    /// <summary>
    /// 被动技能
    /// </summary>
    public int mTPassiveSkill
    {
        get { return pmTPassiveSkill; }
        set
        {
            if (pmTPassiveSkill != value)
            {
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            pmTPassiveSkill = value;
        }
    }
    public float mHpLife
    {
        get { return pmHpLife; }
        set
        {
            pmHpLife = value;
            // Clamps to [0,1]; reaching full health also restarts the recovery clock at the
            // current game time.
            if (pmHpLife > 1)
            {
                pmHpLife = 1;
                HpRecoverStartTime = GameApp.GameSystemTime;
            }
            else if (pmHpLife < 0)
            {
                pmHpLife = 0;
            }
        }
    }
    /// <summary>
    /// 进化开始时间
    /// </summary>
    public int EvolutionStartTime
    {
        get { return mEvolutionStartTime; }
        set
        {
            if (mEvolutionStartTime != value)
            {
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            mEvolutionStartTime = value;
        }
    }
    /// <summary>
    /// EHeroAIState
    /// </summary>
    public int mState
    {
        get { return pmState; }
        set
        {
            if (pmState != value)
            {
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            pmState = value;
        }
    }
    /// <summary>
    /// 圣水开始时间
    /// </summary>
    public int SpiritStartTime
    {
        get { return pmSpiritStartTime; }
        set
        {
            if (pmSpiritStartTime != value)
            {
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            pmSpiritStartTime = value;
        }
    }
    /// <summary>
    /// 生命恢复开始时间
    /// </summary>
    public int HpRecoverStartTime
    {
        get { return pmHpRecoverStartTime; }
        set
        {
            if (pmHpRecoverStartTime != value)
            {
                GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            }
            pmHpRecoverStartTime = value;
        }
    }
    #endregion

    #region constructor
    public Hero(HeroInformation info)
    {
        // Assigned through the property so mAllLife is computed before the offline recovery below
        // divides by it.
        mMonsterTemplate = MonsterTemplate.GetTemplate(info.MonsterId);
        // The fields below are written directly, so unlike the property setters, loading does not
        // set mIsHeroesChanged.
        pmExperience = info.Experience;
        string[] skill = info.PassiveSkill.Split('~');
        foreach (string s in skill)
        {
            if (s.Length > 0)
            {
                int id = int.Parse(s);
                if (id != 0)
                {
                    mPassiveSkillLists.Add(id);
                }
            }
        }
        // Saved health is a percentage, e.g. 40 becomes 0.4.
        pmHpLife = info.HpLife / 100f;
        pmTPassiveSkill = info.TPassiveSkill;
        mStar = info.StarNumber <= 1 ? 1 : info.StarNumber;
        pmState = info.State;
        pmSpiritStartTime = info.SpiritStartTime;
        pmHpRecoverStartTime = info.HpRecoverStartTime;
        mEvolutionStartTime = info.EvolutionStartTime;
        if (pmHpLife < 1)
        {
            // Adds the recovery earned since HpRecoverStartTime: with mAllLife 600 and 120 units
            // elapsed, 0.4 becomes 0.6; the result is capped at 1 without touching the recovery
            // clock.
            pmHpLife += (GameApp.GameSystemTime - info.HpRecoverStartTime) / (float)mAllLife;
            if (pmHpLife > 1)
            {
                pmHpLife = 1;
            }
        }

    }

    public Hero(EHeroType type)
    {
        // Uses the template stored under key 1 for this hero type.
        mMonsterTemplate = MonsterTemplate.HeroDic[type][1];
        mExperience = 0;
        mHpLife = 1f;
        mStar = 1;
        mState = 0;
    }

    public Hero(int id)
    {
        mMonsterTemplate = MonsterTemplate.GetTemplate(id);
        mExperience = 0;
        mHpLife = 1f;
        mStar = 1;
        mState = 0;
    }
    #endregion

    #region update
    /// <summary>
    /// 更新，只更新生命值，主要是对生命恢复的时间的控制
    /// </summary>
    /// <param name="elapsed"></param>
    public void Update(float elapsed)
    {
        // Evolution ends here once its timer runs out, even if nothing called
        // FinishEvolutioningNow.
        if (EvolutionStartTime > 0 && GetEvolutionTimeLeft() <= 0)
        {
            EvolutionFinished();
        }
        if (mHpLife < 1)
        {
            // Regeneration is linear: elapsed / mAllLife per call, so a full heal takes mAllLife
            // time units in total.
            mHpLife += elapsed / mAllLife;
            // State 1 is set by DeductHp at zero health; the hero leaves it at half health or when
            // already full.
            if (mState == 1 && mHpLife >= 0.5f)
            {
                mState = 0;
            }
        }
        else
        {
            if (mState == 1)
            {
                mState = 0;
            }
        }
        if (SpiritStartTime > 0 && GetSpiritTimeLeft() <= 0)
        {
            SpiritStartTime = 0;
        }
    }

    public int GetHealTimeLeft()
    {
        // Remaining recovery time, e.g. mAllLife 600 at 0.4 health gives 600 × 0.6 = 360.
        return (int)(mAllLife * (1 - mHpLife));
    }

    public int GetSpiritTimeLeft()
    {
        // Effect duration minus time since the spirit started; e.g. Time 3600 started 1000 ago
        // gives 2600, and the result goes negative after expiry.
        return CommonSettings.SpiritEffects.Time - (GameApp.GameSystemTime - SpiritStartTime);
    }
    #endregion

    #region Health
    /// <summary>
    /// 治疗自己的英雄
    /// </summary>
    public void HealthHero()
    {
        // This price is only shown in the confirmation window; SureHealthHero runs as its
        // callback.
        int crystalLeft = GameWorld.TimeCostCrystal(GetHealTimeLeft());
        XTable param = new XTable();
        param["Type"] = (int)EUseCrystal.CureHero;
        param["Crystal"] = crystalLeft;
        GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, param, SureHealthHero);
    }

    void SureHealthHero()
    {
        // Cost is recomputed at confirmation because health keeps regenerating while the window is
        // open, which lowers the remaining time.
        int residueTime = GetHealTimeLeft();
        int costCrystal = GameWorld.TimeCostCrystal(residueTime);
        // Health and state change only if the crystals were actually deducted.
        if (GameApp.GameWorld.PlayerTown.ReductResources(ECurrencyType.Crystal, costCrystal,
        "cure_hero",
            1))
        {
            mHpLife = 1f;
            mState = 0;
            GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            GameApp.GameGui.ReOpen(EUiPanel.BuildFunction);

            GameApp.GameWorld.AddRecordAction(ERecordAction.FinishTaining,residueTime, 6, mMonsterTemplate.TemplateID);

            GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
            GA.API.Design.NewEvent("use_crystal:cure_hero", costCrystal);
        }
    }
    #endregion

    #region Evolution
    public void StartEvolution()
    {
        // Starts the timer only; this method does not charge the evolution price itself.
        EvolutionStartTime = GameApp.GameSystemTime;
        // The evolution config for the current star supplies the price recorded here.
        HeroEvolution evolution = CommonSettings.HeroEvolutions[mStar];
        GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_UPGRADEHERO, mMonsterTemplate.TemplateID, evolution.Price);
        HeroThrone heroSation = GameApp.GameWorld.PlayerTown.GetHeroSationThrone(this);
        if (heroSation != null)
        {
            heroSation.mTown.UpdateEvolutionTips();
        }
        // Stores the current star for this hero type in LocalSaved, the reference IsNeedTips later
        // compares against.
        HeroEvolution.AddEvolutionLocal(mMonsterTemplate.HeroType, mStar);
    }
    /// <summary>
    /// 获取英雄进化状态
    /// </summary>
    /// <returns>英雄进化状态</returns>
    public EHeroEvolutionStateType GetEvolutionState()
    {
        // Checks run in a fixed order: in progress, no config for this star, level below cap,
        // palace level, currency, and finally whether the template has a next form.
        if (EvolutionStartTime != 0)
        {
            return EHeroEvolutionStateType.Evolutioning;//正在进化
        }
        HeroEvolution heroEvolution = CommonSettings.HeroEvolutions[mStar];
        if (heroEvolution == null)
        {
            return EHeroEvolutionStateType.LessLevel;//不能进化
        }
        if (mMonsterTemplate.Level >= heroEvolution.LevelMax)
        {
            if (GameApp.GameWorld.PlayerTown.PalaceLevel >= heroEvolution.PalaceLevel)
            {
                if (!GameApp.GameWorld.PlayerTown.IsEnoughCurrency(heroEvolution.CurrencyType, heroEvolution.Price))
                {
                    return EHeroEvolutionStateType.LessResource;//资源不足无法进化
                }
                else
                {
                    // UpdateTo of 0 means the template has no next form to evolve into.
                    if (mMonsterTemplate.UpdateTo == 0)
                    {
                        return EHeroEvolutionStateType.LevelMax;//已经达到最大等级不能进化
                    }
                    return EHeroEvolutionStateType.Ready;//可以进化
                }
            }
            else
            {
                return EHeroEvolutionStateType.LessPalaceLevel; //神殿等级不足
            }
        }
        return EHeroEvolutionStateType.LessLevel;//等级不足不能进化
    }

    /// <summary>
    /// 获取距离英雄升星完成还剩下的时间
    /// </summary>
    /// <returns></returns>
    public int GetEvolutionTimeLeft()
    {
        HeroEvolution heroEvolution = CommonSettings.HeroEvolutions[mStar];
        // Duration of the current star's evolution minus elapsed time; Update treats any value at
        // or below 0 as finished.
        return heroEvolution.Time - (GameApp.GameSystemTime - EvolutionStartTime);
    }

    /// <summary>
    /// 立刻完成当前进化
    /// </summary>
    public void FinishEvolutioningNow()
    {
        int timeLeft = GetEvolutionTimeLeft();
        // Crystal price is based on the time still left, so finishing late costs less.
        int costCystal = GameWorld.TimeCostCrystal(timeLeft);
        if (GameApp.GameWorld.PlayerTown.ReductResources(ECurrencyType.Crystal, costCystal,"finish_evolve_hero",
            1))
        {
            GameApp.GameWorld.AddRecordAction(ERecordAction.FinishTaining, timeLeft, 5, mMonsterTemplate.TemplateID);
            EvolutionFinished();
        }
    }

    /// <summary>
    /// 进化完成
    /// </summary>
    public void EvolutionFinished()
    {
        // Clearing the start time makes GetEvolutionState stop reporting Evolutioning, and the
        // star increment moves all later HeroEvolutions lookups to the next step.
        EvolutionStartTime = 0;
        mStar++;
        GameApp.TaskSystem.AddPoint(ETaskType.EvolutionHeroTo,0, mStar);//逻辑接口
    }
    #endregion

    #region learn passive skill
    /// <summary>
    /// 忘记选择的技能
    /// </summary>
    public void ForgetTPassiveSkill()
    {
        ECurrencyType currencyType;
        int backCurrency;
        // Refund currency type and amount come back as out values and are logged with the record
        // action.
        GameApp.GameWorld.PlayerTown.HandleHeroForgetPassiveSkill(mTPassiveSkill, out currencyType, out backCurrency);
        GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_FORGETSKILL, mMonsterTemplate.TemplateID,
            mTPassiveSkill, (int)currencyType, backCurrency);
        // Only the pending skill is dropped; mPassiveSkillLists is left as is.
        mTPassiveSkill = 0;
        GameApp.TaskSystem.AddPoint(ETaskType.ForgetPassiveSkill,0, 1);//逻辑接口
    }

    /// <summary>
    /// 学习新的技能
    /// </summary>
    /// <param name="oldId">被替换的技能，如果是0表示新增一个技能</param>
    public int LearnPassiveSkill(int oldId)
    {
        // Holds the pending skill id, which is what the method returns after it is learned.
        int oldSkillId = mTPassiveSkill;
        if (oldId != 0)
        {
            ECurrencyType currencyType;
            int backCurrency;
            // The replaced skill is refunded through the same path as ForgetTPassiveSkill.
            GameApp.GameWorld.PlayerTown.HandleHeroForgetPassiveSkill(oldId, out currencyType, out backCurrency);
            GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_FORGETSKILL, mMonsterTemplate.TemplateID,
                oldId, (int)currencyType, backCurrency);
            GameApp.TaskSystem.AddPoint(ETaskType.ForgetPassiveSkill,0, 1);//逻辑相应的修改
            List<int> skillIdLists = new List<int>();
            // Rebuilds the list so the pending skill takes the replaced one's position: [5,8,9]
            // with pending 12 and oldId 8 becomes [5,12,9].
            foreach (int skill in mPassiveSkillLists)
            {
                if (skill == oldId)
                {
                    skillIdLists.Add(mTPassiveSkill);
                    if (oldId == 0) oldId = -999;
                }
                else
                {
                    skillIdLists.Add(skill);
                }
            }
            mPassiveSkillLists = skillIdLists;
        }
        else
        {
            // With oldId 0 the pending skill is appended as an extra skill.
            mPassiveSkillLists.Add(mTPassiveSkill);
        }
        PassiveSkillTemplate template = PassiveSkillTemplate.GetTemplate(mTPassiveSkill);
        if (template != null)
        {
            GA.API.Design.NewEvent("earn_passive_skill:level_" + template.Level.ToString("00") + ":" + template.Type.ToString("000"));
        }
        mTPassiveSkill = 0;
        // Buffs are refreshed after the change so the new skill set takes effect.
        BufferManager.GetInstance().RefreshSelfAllBuff();
        return oldSkillId;
    }

    /// <summary>
    /// 新的技能是否能够学习
    /// </summary>
    /// <param name="oldId"></param>
    /// <returns></returns>
    public bool IsCanLearnNewSkill(int oldId)
    {
        // Nothing is pending, so there is nothing to learn.
        if (mTPassiveSkill == 0)
        {
            return false;
        }
        List<EPassiveSkillType> skillTypeList = new List<EPassiveSkillType>();
        foreach (int skill in mPassiveSkillLists)
        {
            // The skill being replaced is left out so swapping it for a skill of the same type
            // stays allowed.
            if (skill == oldId || skill == 0)//排除自身否则无法切换
            {
                continue;
            }
            else
            {
                skillTypeList.Add(PassiveSkillTemplate.GetTemplate(skill).SkillType);
            }
        }
        // Learnable only if no other learned skill shares the pending skill's type; e.g. learned
        // types {A,B}, pending type B, replacing the B skill gives true, otherwise false.
        if (!skillTypeList.Contains(PassiveSkillTemplate.GetTemplate(mTPassiveSkill).SkillType))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 选择待学习的被动技能
    /// </summary>
    /// <param name="skillId">魔法Id</param>
    public void SelectPassiveSkill(int skillId)
    {
        // The selected skill becomes pending; LearnPassiveSkill later commits it.
        mTPassiveSkill = skillId;
        PassiveSkillTemplate skillTemplate = PassiveSkillTemplate.GetTemplate(mTPassiveSkill);
        GameApp.TaskSystem.AddPoint(ETaskType.GetPassiveSkill,0, skillTemplate.Level);//逻辑接口
    }
    #endregion

    #region ohter
    /// <summary>
    /// 增加英雄经验值
    /// </summary>
    /// <param name="exp"></param>
    /// <returns></returns>
    public int AddExp(int exp)
    {
        int upExp = 0; //升级时返回的过期经验
        // The cap for the current star decides how far experience can raise the level.
        HeroEvolution heroEvolution = CommonSettings.HeroEvolutions[mStar];
        // With no config for this star, experience accumulates without any level-up check.
        if (heroEvolution == null)
        {
            mExperience += exp;
            return upExp;
        }
        // At or above the cap the experience is not added and 0 is returned.
        if (mMonsterTemplate.Level < heroEvolution.LevelMax)
        {
            mExperience += exp;
            upExp = exp;
            if ((int)mExperience >= mMonsterTemplate.UpgradeEXP)
            {
                // Leftover experience carries over: UpgradeEXP 100, holding 80, adding 50 gives
                // 130 and then 30 at the next level.
                mExperience -= mMonsterTemplate.UpgradeEXP;
                // The new template also resets mAllLife through the setter.
                mMonsterTemplate = mMonsterTemplate.LevelNextMonsterTemplate;
                GameApp.TaskSystem.AddPoint(ETaskType.UpgradeHeroTo,0, mMonsterTemplate.Level);//逻辑接口
                if (mMonsterTemplate.Level == heroEvolution.LevelMax)
                {
                    // Reaching the cap discards leftover experience and reports 0.
                    upExp = 0;
                    mExperience = 0;
                }
                else
                {
                    // Recursing with 0 handles several level-ups from one large gain, adding
                    // further level-ups' results to the returned total.
                    upExp += AddExp(0);
                }
                HeroThrone heroSation = GameApp.GameWorld.PlayerTown.GetHeroSationThrone(this);
                if (heroSation != null)
                {
                    // Keeps the throne that holds this hero showing the new template id.
                    heroSation.mHeroTemplateId = mMonsterTemplate.TemplateID;
                }
            }
        }
        GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
        return upExp;
    }

    /// <summary>
    /// 英雄扣除生命值
    /// </summary>
    /// <param name="currentHp"></param>
    public void DeductHp(float currentHp)
    {
        // The setter clamps the value, so a negative input is stored as 0 and sets state 1.
        this.mHpLife = currentHp;
        if (this.mHpLife <= 0)
        {
            mState = 1;
        }
        // Regeneration is measured from this hit onward.
        HpRecoverStartTime = GameApp.GameSystemTime;
    }
    /// <summary>
    /// 使用圣水
    /// </summary>
    public void UseSprite()
    {
        // A new spirit can start only when none is running; Update resets the start time to 0
        // after expiry.
        if (this.SpiritStartTime == 0)
        {
            // Consumes one Spirit; the timer starts only if the deduction succeeded.
            if (GameApp.GameWorld.PlayerTown.ReductResources(ECurrencyType.Spirit, 1,"use_blood",
            1))
            {
                SpiritStartTime = GameApp.GameSystemTime;
                CommonSettings.SpiritEffect spiritEffect = CommonSettings.SpiritEffects;
                GameApp.GameGui.ReOpen(EUiPanel.BuildFunction);
                GA.API.Design.NewEvent("use_blood_for_hero:"+this.mMonsterTemplate.Type.ToString("00"));
            }
        }
    }
    #endregion
}

/// <summary>
/// 英雄进化
/// </summary>
public class HeroEvolution
{
    /// <summary>
    /// One evolution step's config, looked up by star in CommonSettings.HeroEvolutions.
    /// </summary>
    public int Star;
    public int LevelMax;
    public int PalaceLevel;
    public int Currency;
    public int Price;
    public int Time;
    public int PSkillCount;
    public bool IsCanEvolution;

    public ECurrencyType CurrencyType
    {
        get { return (ECurrencyType)Currency; }
    }

    #region local saved
    /// <summary>
    /// Last saved star per hero type, loaded lazily from LocalSaved on first access through
    /// HeroEvolutionTips.
    /// </summary>
    private static Dictionary<EHeroType, int> mHeroEvolutionTips;

    private static Dictionary<EHeroType, int> HeroEvolutionTips
    {
        get
        {
            if (mHeroEvolutionTips == null)
            {
                mHeroEvolutionTips = new Dictionary<EHeroType, int>();
                LoadEvolutionLocal();
            }
            return mHeroEvolutionTips;
        }
    }

    private static void LoadEvolutionLocal()
    {
        if (LocalSaved.Instance.EvolutionHero.Length > 0)
        {
            // Parses the saved form "type,star;type,star", e.g. "3,2;5,1" gives {3:2, 5:1}.
            string[] hUpdates = LocalSaved.Instance.EvolutionHero.Split(';');
            foreach (string hu in hUpdates)
            {
                string[] hUpdate = hu.Split(',');
                mHeroEvolutionTips.Add((EHeroType)(int.Parse(hUpdate[0])), int.Parse(hUpdate[1]));
            }
        }
    }

    public static void AddEvolutionLocal(EHeroType type, int star)
    {
        if (!HeroEvolutionTips.ContainsKey(type))
        {
            HeroEvolutionTips.Add(type, star);
        }
        HeroEvolutionTips[type] = star;
        SaveEvolutionLocal();
    }

    private static void SaveEvolutionLocal()
    {
        string evolutionHero = string.Empty;
        foreach (EHeroType type in HeroEvolutionTips.Keys)
        {
            // Writes the same format LoadEvolutionLocal reads, then the trailing ';' is removed.
            evolutionHero = evolutionHero + (int)type + "," + HeroEvolutionTips[type] + ";";
        }
        if (evolutionHero.Length > 0)
        {
            evolutionHero = evolutionHero.Substring(0, evolutionHero.Length - 1);
        }
        LocalSaved.Instance.EvolutionHero = evolutionHero;
        LocalSaved.Instance.SavedFile();
    }

    public static bool IsNeedTips(EHeroType type, int star)
    {
        // True once a hero has a higher star than the one saved for its type; the entry is then
        // removed and saved, so later calls for that type return false until AddEvolutionLocal
        // stores it again.
        if (HeroEvolutionTips.ContainsKey(type) && star > HeroEvolutionTips[type])
        {
            HeroEvolutionTips.Remove(type);
            SaveEvolutionLocal();
            return true;
        }
        return false;
    }
    #endregion
}

/// <summary>
/// 英雄被动技能
/// </summary>
public class HeroPassiveSkill
{
    public int Level;
    /// <summary>
    /// Stored as a number, read as an ECurrencyType through CurrencyType.
    /// </summary>
    public int Currency;
    public int Price;

    public ECurrencyType CurrencyType
    {
        get { return (ECurrencyType)Currency; }
    }
}
