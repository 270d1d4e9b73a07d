/*
 * Holds a laboratory building's research state: the levels reached for each monster and magic
 * type, at most one research in progress, and a technology tree paid for with points.
 * LoadBuildingInfo restores this from a FacilityInformation record and ConstructBuildingInfo
 * writes it back. A research's start time is converted to and from a countdown in LevelUpTimeLeft.
 * FixedUpdate runs that countdown and calls LevelUpEnd when it reaches zero. Technology points
 * used are always recomputed from mTechnologies by CountTechnologyPoint, never adjusted directly.
 */
using System.Collections.Generic;

public class Laboratory : Building
{
    // 已经研究过的生物(monsterType:level)
    public Dictionary<EMonsterType, int> ResearchMonster;
    // 已经研究过的法术(magicType:level)
    public Dictionary<EMagicType, int> ResearchMagic;
    // 正在研究的生物
    public MonsterTemplate CurrentLevelUpMonster;
    // 正在研究的法术
    public MagicTemplate CurrentLevelUpMagic;
    // 研究开始时间
    private int mLevelUpStartTime;
    // 研究时间
    private int mLevelUpTime;
    /// <summary>
    /// Sets mIsChanged only when the value actually differs, so reassigning the same start time
    /// does not flag the building as changed.
    /// </summary>
    private int LevelUpStartTime
    {
        get
        {
            return mLevelUpStartTime;
        }
        set
        {
            if (mLevelUpStartTime != value)
            {
                mIsChanged = true;
            }

            mLevelUpStartTime = value;
        }
    }
    private int LevelUpTime
    {
        get
        {
            return mLevelUpTime;
        }
        set
        {
            if (mLevelUpTime != value)
            {
                mIsChanged = true;
            }

            mLevelUpTime = value;
        }
    }
    // 剩余研究时间
    public float LevelUpTimeLeft;
	// 研究完成
    public LevelUpFinish LevelUpFinish;
    // 科技点上限
    public int mTechnologyPointMax
    {
        get
        {
            int point = 0;
            if (CommonSettings.mTechlonogyPoint.ContainsKey(GameApp.GameWorld.CurrentTown.PalaceLevel))
            {
                point = CommonSettings.mTechlonogyPoint[GameApp.GameWorld.CurrentTown.PalaceLevel].point;
            }

            return point;
        }
    }
    /// <summary>
    /// Stores only the highest learned template per technology type; lower levels are implied and
    /// counted by CountTechnologyPoint.
    /// </summary>
    public Dictionary<ETechlonogyType, TechnologyTemplate> mTechnologies;
    public int mTechnologyPointUsed;
    /// <summary>
    /// Cooldown in seconds after a technology reset, started by ResetTechnology and counted down in
    /// FixedUpdate.
    /// </summary>
    public float mTechnologyResetTimeLeft;

    public Laboratory()
    {
        ResearchMonster = new Dictionary<EMonsterType, int>();
        ResearchMagic = new Dictionary<EMagicType, int>();
        mTechnologies = new Dictionary<ETechlonogyType, TechnologyTemplate>();
    }

    public bool IsResearching
    {
        get
        {
            if (CurrentLevelUpMonster == null && CurrentLevelUpMagic == null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Uses Dictionary.Add, so a type repeated in information.Researchs, or already present from an
    /// earlier load, throws ArgumentException.
    /// </summary>
    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (CS_Town.ResearchInformation ri in information.Researchs)
        {
            if (ri.TypeResearch == ResearchType.Monster)
            {
                ResearchMonster.Add((EMonsterType)ri.TypeId, ri.Level);
            }
            else if (ri.TypeResearch == ResearchType.Magic)
            {
                ResearchMagic.Add((EMagicType)ri.TypeId, ri.Level);
            }
        }

        // A research in progress is restored only when the record names a real type, meaning
        // ResearchType is not None and TypeId is non-zero.
        if (information.Researching.TypeResearch != ResearchType.None && information.Researching.TypeId != 0)
        {
            if (information.Researching.TypeResearch == ResearchType.Monster)
            {
                CurrentLevelUpMonster =
                    MonsterTemplate.MonsterDic[(EMonsterType)information.Researching.TypeId][information.Researching.Level];
                LevelUpStartTime = information.ProduceStartTime;
                LevelUpTime = CurrentLevelUpMonster.UpgradeTime;
                // Remaining = start + duration - now. Example: start 1000, upgrade time 300, now
                // 1100 gives 200 seconds left. A research that finished while away gives a
                // negative value, and the next FixedUpdate then ends it.
                LevelUpTimeLeft = information.ProduceStartTime - GameApp.GameSystemTime +
                                  CurrentLevelUpMonster.UpgradeTime;
            }
            else if (information.Researching.TypeResearch == ResearchType.Magic)
            {
                CurrentLevelUpMagic =
                    MagicTemplate.MagicDic[(EMagicType)information.Researching.TypeId][information.Researching.Level];
                LevelUpStartTime = information.ProduceStartTime;
                LevelUpTime = CurrentLevelUpMagic.UpgradeTime;
                LevelUpTimeLeft = information.ProduceStartTime - GameApp.GameSystemTime +
                                  CurrentLevelUpMagic.UpgradeTime;
            }
        }

        // Recomputes used points from whatever mTechnologies currently holds.
        CountTechnologyPoint();
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (EMonsterType type in ResearchMonster.Keys)
        {
            CS_Town.ResearchInformation ri = new CS_Town.ResearchInformation();
            ri.TypeId = (int)type;
            ri.Level = ResearchMonster[type];
            ri.TypeResearch = ResearchType.Monster;
            information.Researchs.Add(ri);
        }

        foreach (EMagicType type in ResearchMagic.Keys)
        {
            CS_Town.ResearchInformation ri = new CS_Town.ResearchInformation();
            ri.TypeId = (int)type;
            ri.Level = ResearchMagic[type];
            ri.TypeResearch = ResearchType.Magic;
            information.Researchs.Add(ri);
        }

        if (CurrentLevelUpMonster != null)
        {
            information.Researching.TypeId = CurrentLevelUpMonster.Type;
            information.Researching.Level = CurrentLevelUpMonster.Level;
            information.Researching.TypeResearch = ResearchType.Monster;
            // Inverse of the load formula: start = now - (duration - left). Example: duration 300,
            // 200 left, now 1100 gives start 1000. The int cast drops fractional seconds.
            information.ProduceStartTime = GameApp.GameSystemTime - (int)(CurrentLevelUpMonster.UpgradeTime - LevelUpTimeLeft);
        }
        else if (CurrentLevelUpMagic != null)
        {
            information.Researching.TypeId = CurrentLevelUpMagic.Type;
            information.Researching.Level = CurrentLevelUpMagic.Level;
            information.Researching.TypeResearch = ResearchType.Magic;
            information.ProduceStartTime = GameApp.GameSystemTime - (int)(CurrentLevelUpMagic.UpgradeTime - LevelUpTimeLeft);
        }
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        List<EUIPanelBuildFunction> panels = new List<EUIPanelBuildFunction>();

        panels.Add(EUIPanelBuildFunction.Info);

        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                // Upgrade is offered only when the facility template names a next level (UpdateTo
                // > 0).
                if (FacilityTemplate.UpdateTo > 0)
                {
                    panels.Add(EUIPanelBuildFunction.Upgrade);
                }

                panels.Add(EUIPanelBuildFunction.Research);
                panels.Add(EUIPanelBuildFunction.Technology);
                break;

            case EBuildingState.Upgrade:
                panels.Add(EUIPanelBuildFunction.UpgradeCancel);
                panels.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                break;

            case EBuildingState.Destroyed:
                break;
        }

        return panels;
    }

    public override void FixedUpdate(float elapsed)
    {
        if (CurrentLevelUpMonster != null || CurrentLevelUpMagic != null)
        {
            LevelUpTimeLeft -= elapsed;
            if (LevelUpTimeLeft <= 0)
            {
                LevelUpEnd();
            }
        }

        // Only counts down while positive, so the cooldown can end slightly below zero but no
        // further.
        if (mTechnologyResetTimeLeft > 0.0f)
        {
            mTechnologyResetTimeLeft -= elapsed;
        }
    }

    /// <summary>
    /// 开始生物升级
    /// </summary>
    /// <param name="monsterTemplate">要升级的生物模板</param>
    public void LevelUpStart(MonsterTemplate monsterTemplate)
    {
        // Only one research, monster or magic, can run at a time; a second request returns
        // silently.
        if (CurrentLevelUpMonster != null || CurrentLevelUpMagic != null)
        {
            return;
        }

        // Resources are taken first. If ReductResources returns false, no state changes and
        // nothing starts.
        if (GameApp.GameWorld.CurrentTown.ReductResources(monsterTemplate.UpgradeCurrencyType,
            monsterTemplate.UpgradeCosts, "upgrade_monster"))
        {
            CurrentLevelUpMonster = monsterTemplate;
            LevelUpTimeLeft = monsterTemplate.UpgradeTime;
            LevelUpStartTime = GameApp.GameSystemTime;
            LevelUpTime = monsterTemplate.UpgradeTime;
            SetBuildingState(EBuildingState.Work);

            // Only monster upgrades are recorded as an action; the magic overload records none.
            GameApp.GameWorld.AddRecordAction(ERecordAction.UpgradeMonster, new object[] { monsterTemplate.TemplateID });
        }
    }

    public void LevelUpStart(MagicTemplate magicTemplate)
    {
        if (CurrentLevelUpMonster != null || CurrentLevelUpMagic != null)
        {
            return;
        }

        if (GameApp.GameWorld.CurrentTown.ReductResources(magicTemplate.UpgradeCurrencyType,
            magicTemplate.UpgradeCosts, "upgrade_spell"))
        {
            CurrentLevelUpMagic = magicTemplate;
            LevelUpTimeLeft = magicTemplate.UpgradeTime;
            LevelUpStartTime = GameApp.GameSystemTime;
            LevelUpTime = magicTemplate.UpgradeTime;
            SetBuildingState(EBuildingState.Work);
        }
    }

    /// <summary>
    /// Completes whichever research is set. A type not yet researched is inserted at 1 and then
    /// incremented, so its first completion stores 2; otherwise the level rises by one.
    /// LevelUpFinish fires after the levels change but before the times are cleared and the state
    /// returns to Free.
    /// </summary>
    public void LevelUpEnd()
    {
        if (CurrentLevelUpMonster != null)
        {
            if (!ResearchMonster.ContainsKey(CurrentLevelUpMonster.MonsterType))
            {
                ResearchMonster.Add(CurrentLevelUpMonster.MonsterType, 1);
            }

            ResearchMonster[CurrentLevelUpMonster.MonsterType]++;

            CurrentLevelUpMonster = null;
        }

        if (CurrentLevelUpMagic != null)
        {
            if (!ResearchMagic.ContainsKey(CurrentLevelUpMagic.MagicType))
            {
                ResearchMagic.Add(CurrentLevelUpMagic.MagicType, 1);
            }

            ResearchMagic[CurrentLevelUpMagic.MagicType]++;

            CurrentLevelUpMagic = null;
        }

        if (LevelUpFinish != null) LevelUpFinish();

        LevelUpStartTime = 0;
        LevelUpTime = 0;

        SetBuildingState(EBuildingState.Free);
    }

    public bool LevelUpNow()
    {
        // The crystal cost comes from the remaining time. This method does not call LevelUpEnd; it
        // zeroes LevelUpTimeLeft so the next FixedUpdate completes the research.
        int crystals = GameWorld.TimeCostCrystal(LevelUpTimeLeft);
        if (GameApp.GameWorld.CurrentTown.ReductResources(ECurrencyType.Crystal, crystals, "finish_research"))
        {
            // The record uses the template ID of whichever slot is set, monster first.
            int uid = CurrentLevelUpMonster == null ? CurrentLevelUpMagic.TemplateID : CurrentLevelUpMonster.TemplateID;

            GameApp.GameWorld.AddRecordAction(ERecordAction.FinishTaining,
                new object[] { LevelUpTimeLeft, (int)EFinishType.Lab, uid });
            LevelUpTimeLeft = 0;
            SetBuildingState(EBuildingState.Free);

            GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
            GA.API.Design.NewEvent("use_crystal:finish_research", crystals);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fraction of the research time elapsed, from the stored start time and duration. Example:
    /// start 1000, time 300, now 1150 gives 0.5.
    /// </summary>
    public float GetFinishLevelUpTimePercent()
    {
        return (float)(GameApp.GameSystemTime - LevelUpStartTime) / (float)LevelUpTime;
    }

    /// <summary>
    /// Returns the templates for levels 1 up to Level - 1 of the same type. A level-1 template
    /// gives an empty list.
    /// </summary>
    private List<TechnologyTemplate> GetBeforeTemplates(TechnologyTemplate template)
    {
        List<TechnologyTemplate> templates = new List<TechnologyTemplate>();
        for (int level = 1; level < template.Level; level++)
        {
            TechnologyTemplate temp = TechnologyTemplate.TechnologyDic[template.TechlonogyType][level];
            templates.Add(temp);
        }

        return templates;
    }

    /// <summary>
    /// 升级一系统的一个技能
    /// </summary>
    public void LearnOneTechnology(ETechlonogyType type)
    {
        TechnologyTemplate template = null;

        if (mTechnologies.ContainsKey(type))
        {
            TechnologyTemplate cur = mTechnologies[type];
            if (cur.UpdateTo == 0)
            {
                return;
            }

            template = TechnologyTemplate.msTemplates[cur.UpdateTo];
        }
        else
        {
            template = TechnologyTemplate.TechnologyDic[type][1];
        }

        // Compares free points with the next level's cost. Example: max 10, used 7, cost 3 is
        // allowed; cost 4 is not.
        if (mTechnologyPointMax - mTechnologyPointUsed >= template.UpgradeCosts)
        {
            if (template.Requirement != ERequirementType.None)
            {
                // Same requirement test as IsCanLearnTechnology: the required type must be learned
                // at RequirementLevel or higher.
                if (mTechnologies.ContainsKey(template.RequirementType) &&
                    mTechnologies[template.RequirementType].Level >= template.RequirementLevel)
                {
                    // Replaces the lower level's template, then recomputes the points used, which
                    // adds this level's cost.
                    mTechnologies[type] = template;
                    CountTechnologyPoint();
                }
            }
            else
            {
                mTechnologies[type] = template;

                CountTechnologyPoint();
            }
        }
    }

    /// <summary>
    /// Works in two steps. While the cooldown runs, a call only spends crystals to clear the
    /// cooldown and does not reset anything. A call with no cooldown clears every technology, frees
    /// all points and starts a 60-second cooldown.
    /// </summary>
    public void ResetTechnology()
    {
        if (mTechnologyResetTimeLeft > 0.0f)
        {
            int crystal = GameWorld.TimeCostCrystal(mTechnologyResetTimeLeft);
            if (!GameApp.GameWorld.CurrentTown.ReductResources(ECurrencyType.Crystal, crystal, "reset_technology"))
            {
                return;
            }

            mTechnologyResetTimeLeft = 0.0f;
        }
        else
        {
            mTechnologies.Clear();
            mTechnologyPointUsed = 0;
            mTechnologyResetTimeLeft = 60f;
        }
    }

    /// <summary>
    /// Since only the top template per type is stored, each type costs its own level plus all lower
    /// levels. Example: level 3 with costs 1, 2 and 3 counts as 6.
    /// </summary>
    private void CountTechnologyPoint()
    {
        int point = 0;
        foreach (TechnologyTemplate template in mTechnologies.Values)
        {
            List<TechnologyTemplate> beforeTemplates = GetBeforeTemplates(template);
            foreach (TechnologyTemplate temp in beforeTemplates)
            {
                point += temp.UpgradeCosts;
            }

            point += template.UpgradeCosts;
        }

        mTechnologyPointUsed = point;
    }

    /// <summary>
    /// Checks only the prerequisite, not free points or whether a next level exists.
    /// </summary>
    public bool IsCanLearnTechnology(TechnologyTemplate template)
    {
        if (template.Requirement == ERequirementType.None)
        {
            return true;
        }

        if (mTechnologies.ContainsKey(template.RequirementType) &&
            mTechnologies[template.RequirementType].Level >= template.RequirementLevel)
        {
            return true;
        }

        return false;
    }
}
