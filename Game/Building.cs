/*
 * Provides the shared behaviour of town buildings on top of Facility. A factory turns a building
 * type into a concrete subclass. A per-frame update runs the subclass logic and then picks an
 * idle, upgrade or work animation from the current state. An upgrade is kept as a start time and a
 * duration in game seconds: StartUpGrade records them and enters Upgrade, the per-frame update
 * polls the remaining time and asks the player town to finish once it reaches zero, and
 * FinishUpGrade moves to the next template and returns to Free. SetBuildingState rebuilds the
 * model and construction effect around these transitions.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The numbers are assigned explicitly, and Upgrade (3) is declared before Work (2).
/// </summary>
public enum EBuildingState
{
    /// <summary>未设置状态</summary>
    None = 0,
    /// <summary>动画空闲状态</summary>
    Free = 1,
    /// <summary>升级</summary>
    Upgrade = 3,
    /// <summary>建造工作状态</summary>
    Work = 2,
    /// <summary>破坏状态</summary>
    Destroyed = 4,
}

/// <summary>
/// Each subclass supplies how its extra data is loaded from and written to FacilityInformation,
/// which UI panels it offers, and its own per-frame logic in FixedUpdate.
/// </summary>
public abstract class Building : Facility
{
    /// <summary>上一次建筑状态持续时间</summary>
    private float mAnimationTimeLeft;
    /// <summary>升级开始时间</summary>
    private int mUpgradeStartTime;
    /// <summary>升级所需时间（秒）</summary>
    private int mUpgradeTime;
    /// <summary>当状态为破坏时，对应的城镇状态模型</summary>
    private GameObject mRuin;
    /// <summary>升级时预设对象</summary>
    private GameObject mUpgrade;
    /// <summary>加速时预设对象</summary>
    private GameObject mTiming;
    /// <summary>时间text</summary>
    private GUIText mTimingText;

    public EBuildingType BuildingType { get; set; }

    public EBuildingState BuildingState { get; set; }

    /// <summary>升级开始时间</summary>
    public int UpgradeStartTime
    {
        get
        {
            return mUpgradeStartTime;
        }
        set
        {
            // The inherited change flag is raised only when the value really differs, so writing
            // the same time again leaves it alone. Nothing here clears the flag.
            if (mUpgradeStartTime != value)
            {
                mIsChanged = true;
            }

            mUpgradeStartTime = value;
        }
    }

    /// <summary>升级所需时间（秒）</summary>
    public int UpgradeTime
    {
        get
        {
            return mUpgradeTime;
        }
        set
        {
            if (mUpgradeTime != value)
            {
                mIsChanged = true;
            }

            mUpgradeTime = value;
        }
    }

    /// <summary>
    /// Storage, Mine and Trap each stand for several types. HeroHotel and any type not listed
    /// return null, so callers must handle a null building.
    /// </summary>
    public static Building NewChildClass(EBuildingType buildingType)
    {
        Building building = null;

        switch (buildingType)
        {
            case EBuildingType.Palace:
                building = new Palace();
                break;

            case EBuildingType.MeatStorage:
            case EBuildingType.GoldStorage:
                building = new Storage();
                break;
            case EBuildingType.MeatMine:
            case EBuildingType.GoldMine:
                building = new Mine();
                break;
            case EBuildingType.Laboratory:
                building = new Laboratory();
                break;
            case EBuildingType.MagicRoom:
                building = new MagicRoom();
                break;
            case EBuildingType.Barracks:
                building = new Barracks();
                break;
            case EBuildingType.Worker:
                building = new WorkerHut();
                break;
            case EBuildingType.HeroHotel:
                break;
            case EBuildingType.HeroThrone:
                building = new HeroThrone();
                break;
            case EBuildingType.SentryRoom:
                building = new SentryRoom();
                break;
            case EBuildingType.Horde:
                building = new Horde();
                break;
            case EBuildingType.Door:
            case EBuildingType.Autoballista:
            case EBuildingType.Cannon:
            case EBuildingType.MagicStand:
            case EBuildingType.SpikeTrap:
            case EBuildingType.TarTrap:
            case EBuildingType.SwingingMace:
            case EBuildingType.Guillotine:
            case EBuildingType.CircularSaw:
            case EBuildingType.DarkMagicStand:
            case EBuildingType.ShockStand:
            case EBuildingType.BoomBarrel:
            case EBuildingType.GiantBoomBarrel:
            case EBuildingType.Gargoyle:
            case EBuildingType.SpringTrap:
            case EBuildingType.RollingStone:
                building = new Trap();
                break;
        }

        return building;
    }

    /// <summary>
    /// FixedUpdate runs on every call, even with no model or while the building is selected.
    /// Animation is driven only when a model exists and the GUI's chosen facility is another one.
    /// Destroyed plays nothing.
    /// </summary>
    public void BuildingUpdate(float elapsed)
    {
        FixedUpdate(elapsed);

        // 建筑动画
        if (GameObject != null && GameApp.GameGui.ChoisedFacility != this)
        {
            switch (BuildingState)
            {
                case EBuildingState.None:
                case EBuildingState.Free:
                    UpdateFreeAnimation(elapsed);
                    break;
                case EBuildingState.Upgrade:
                    UpdateUpgradeAnimation(elapsed);
                    // Called for its side effect, not its result: once the time left is zero or
                    // less it makes the town finish the upgrade.
                    GetFinishUpgradeLeftTime();
                    break;
                case EBuildingState.Work:
                    UpdateWorkAnimation(elapsed);
                    break;
            }
        }
    }

    public abstract void LoadBuildingInfo(CS_Town.FacilityInformation information);

    public abstract void ConstructBuildingInfo(CS_Town.FacilityInformation information);

    public abstract List<EUIPanelBuildFunction> GetShowPanels();

    /// <summary>
    /// SpringTrap and SentryRoom loop "Stand" whether or not a battle stage is active. Autoballista
    /// and RollingStone get no idle animation here, and every other type loops "Stand".
    /// </summary>
    void UpdateFreeAnimation(float elapsed)
    {
        if (FacilityTemplate.BuildType == EBuildingType.SpringTrap
            || FacilityTemplate.BuildType == EBuildingType.SentryRoom)
        {
            if (GameApp.BattleSystem.CurrentStage == null)
            {
                GameObject.animation.Play("Stand");
                GameObject.animation.wrapMode = WrapMode.Loop;
            }
            else
            {
                GameObject.animation.Play("Stand");
                GameObject.animation.wrapMode = WrapMode.Loop;
            }
        }
        else if (FacilityTemplate.BuildType == EBuildingType.Autoballista
            || FacilityTemplate.BuildType == EBuildingType.RollingStone)
        {

        }
        else
        {
            GameObject.animation.Play("Stand");
            GameObject.animation.wrapMode = WrapMode.Loop;
        }
    }

    /// <summary>
    /// Only SwingingMace gets an animation while it is upgrading.
    /// </summary>
    void UpdateUpgradeAnimation(float elapsed)
    {
        if (FacilityTemplate.BuildType == EBuildingType.SwingingMace)
        {
            GameObject.animation.Play("Stand");
            GameObject.animation.wrapMode = WrapMode.Loop;
        }
    }

    void UpdateWorkAnimation(float elapsed)
    {
        // The clip is started only when it is not already playing, so a call every frame does not
        // restart the loop.
        if (GameObject.animation.IsPlaying("Attack1") == false)
        {
            GameObject.animation.Play("Attack1");
            GameObject.animation.wrapMode = WrapMode.Loop;
        }
    }

    /// <summary>获取升级剩余时间（秒）</summary>
    public int GetFinishUpgradeLeftTime()
    {
        // Example: UpgradeTime 600, start 1000, game time 1450 gives 600 - 450 = 150 seconds left.
        // At 1600 or later the result is 0 or negative, and the town's finish method is called on
        // each such call, including calls made through the string getter.
        int time = UpgradeTime - (GameApp.GameSystemTime - UpgradeStartTime);

        if (time <= 0)
        {
            GameApp.GameWorld.PlayerTown.FinishUpGradeBuilding(this);
        }

        return time;
    }

    /// <summary>获取升级百分比</summary>
    public float GetFinishUpgradeTimePercent()
    {
        // Example: 450 seconds elapsed of 600 gives 0.75. The result is not clamped, so it goes
        // past 1 after the end. With UpgradeTime 0, as FinishUpGrade leaves it, the float division
        // gives infinity or NaN instead of throwing.
        return ((float)(GameApp.GameSystemTime - UpgradeStartTime) / (float)UpgradeTime);
    }

    /// <summary>获取升级时间字符串</summary>
    public string GetFinishUpgradeLeftTimeString()
    {
        // Because this goes through GetFinishUpgradeLeftTime, formatting the label can also finish
        // the upgrade.
        int leftTime = GetFinishUpgradeLeftTime();

        return GameWorld.GetTimeString(leftTime);
    }

    /// <summary>
    /// The first call spawns a collapse effect and a ruin prefab, both named with the template's
    /// Tile value as a suffix, at the building's position. It then places the ruin under the town
    /// node. Later calls only reactivate the kept ruin, with no new effect. The building model
    /// itself is not touched.
    /// </summary>
    public void Destroy()
    {
        if (mRuin != null)
        {
            mRuin.SetActive(true);
        }
        else
        {
            GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/Facilitycollapse" + FacilityTemplate.Tile);
            effect.transform.position = Position.position;

            mRuin = GameApp.InstantiatePrefab("Effect/Prefabs/Ruin" + FacilityTemplate.Tile);
            mRuin.transform.position = Position.position;
            GameApp.GameWorld.SetNode(mRuin, EGameWorldNode.Town);
        }
    }

    public abstract void FixedUpdate(float elapsed);

    public void PlayDeathSound(string deathAnim)
    {
        // The caller passes only the suffix, and the "Facility_" prefix is added to form the sound
        // name.
        deathAnim = "Facility_" + deathAnim;

        GameApp.PlaySound(deathAnim);
    }

    public void SetBuildingState(EBuildingState buildingState)
    {
        // Nothing happens when the state is unchanged, so the model is not rebuilt and the town
        // registration is not repeated.
        if (BuildingState != buildingState)
        {
            if (BuildingState == EBuildingState.Upgrade && buildingState != EBuildingState.Upgrade)
            {
                // Rebuilding from the current template when leaving Upgrade shows the new look,
                // because FinishUpGrade has already moved to the upgraded template. This has to
                // happen before the construction effect is handled, since that effect is parented
                // to the model.
                CreateGameobjctWithNewModel(true);
            }

            BuildingState = buildingState;

            if (BuildingState == EBuildingState.Upgrade)
            {
                CreateUpgradeObject();
            }
            else
            {
                DestroyUpgradeObject();
            }

            // The model may just have been replaced, so the building's game objects are registered
            // with the current town again. The old model's registration was removed inside
            // CreateGameobjctWithNewModel.
            GameApp.GameWorld.CurrentTown.AddFacilityGameObjects(this);
        }
    }

    /// <summary>
    /// Sets the state directly instead of through SetBuildingState, so no model is rebuilt and no
    /// construction effect is created. The upgrade duration is stored only for Upgrade, which also
    /// puts the building on the town's upgrading list. An unknown state leaves BuildingState
    /// unchanged. Restore is treated as Free.
    /// </summary>
    public void InitBuildingState(int state, int upgradeStartTime, int upgradeTime)
    {
        UpgradeStartTime = upgradeStartTime;

        switch (state)
        {
            case (int)EFacilityState.Free:
            case (int)EFacilityState.Restore://保险处理
                BuildingState = EBuildingState.Free;
                break;

            case (int)EFacilityState.Work:
                BuildingState = EBuildingState.Work;
                break;

            case (int)EFacilityState.Destroyed:
                BuildingState = EBuildingState.Destroyed;
                break;

            case (int)EFacilityState.Upgrade:
                BuildingState = EBuildingState.Upgrade;
                UpgradeTime = upgradeTime;
                mTown.AddUpGradeBuilding(this);
                break;
        }
    }

    /// <summary>
    /// With isCreate false, or with no template or a prefab that fails to load, nothing changes.
    /// Otherwise the new model takes the old one's position, and the old one is unregistered and
    /// destroyed. The new model then gets combat components filled from the template.
    /// </summary>
    public void CreateGameobjctWithNewModel(bool isCreate)
    {
        if (FacilityTemplate == null)
        {
            return;
        }

        GameObject gameObject = null;
        if (isCreate)
        {
            gameObject = GameApp.InstantiatePrefab(FacilityTemplate.Model);
        }

        if (gameObject == null)
        {
            return;
        }

        gameObject.layer = CommonSettings.LayerFacility;

        if (GameObject != null)
        {
            // Only the position is carried over from the old model, not its rotation or scale.
            gameObject.transform.position = GameObject.transform.position;

            GameApp.GameWorld.CurrentTown.RemoveFacilityGameObjects(this);
            Object.Destroy(GameObject);
        }

        GameObject = gameObject;
        GameApp.GameWorld.SetNode(GameObject, EGameWorldNode.Town);



        BattleUnit battleUnit = GameObject.AddComponent<BattleUnit>();
        battleUnit.Type = BattleUnitType.Building;
        battleUnit.Group = BattleUnitGroup.Land;
        battleUnit.Side = BattleUnitSide.None;
        battleUnit.TemplateId = FacilityTemplate.TemplateID;
        battleUnit.SpeciesId = FacilityTemplate.Type;

        AttackCaster attackCaster = GameObject.AddComponent<AttackCaster>();
        attackCaster.PhysicalDamage = FacilityTemplate.Damage;
        attackCaster.MagicalDamage = FacilityTemplate.MagicDamage;
        attackCaster.DefaultAttackId = FacilityTemplate.DefaultAttackId;
        attackCaster.SkillAttackId = 0;

        // Only buildings whose template allows it can take damage. Health starts full.
        if (FacilityTemplate.CanBeAttacked)
        {
            AttackTarget attackTarget = GameObject.AddComponent<AttackTarget>();
            attackTarget.Health = FacilityTemplate.Health;
            attackTarget.HealthMax = FacilityTemplate.Health;
            attackTarget.Weight = float.MaxValue;
            attackTarget.PhysicalDefense = FacilityTemplate.PhysicalDefense;
            attackTarget.MagicalDefense = FacilityTemplate.MagicDefense;
            attackTarget.ExperienceValue = FacilityTemplate.ExperienceValue;
        }

        // The component is added by the class name stored in the template. If the added component
        // is not an AIAgent, the cast gives null and no AI settings are applied.
        if (FacilityTemplate.AI.Length > 0)
        {
            AIAgent agent = GameObject.AddComponent(FacilityTemplate.AI) as AIAgent;

            if (agent != null)
            {
                agent.AttackTimes = FacilityTemplate.NumberOfAttacks;
                agent.AttackCount = FacilityTemplate.NumberOfBullet;
                agent.TargetGroup = FacilityTemplate.TargetType;
                agent.TargetCount = FacilityTemplate.NumberOfTarget;
                agent.AlertRange = FacilityTemplate.Range;
                agent.AttackRange = FacilityTemplate.Range;
                agent.CloseRange = FacilityTemplate.CloseRange;
                agent.AttackSpeed = FacilityTemplate.Reload;
                agent.AttackFavor = FacilityTemplate.AttackFavorList;
                agent.AttackAvers = FacilityTemplate.AttackAversList;
                agent.HiddenInBattle = !FacilityTemplate.CanBeSeen;
                agent.NeedBeDestroyed = !FacilityTemplate.CanBeKeep;
                // The agent is left disabled here and is not switched on in this code.
                agent.enabled = false;
            }
        }
    }

    /// <summary>
    /// With isLevelUp true, the building switches to the template named by UpdateTo, plays the
    /// upgrade effect and reports two task points: the new level for this building type and one
    /// more upgrade in total. In either case the timers are cleared, which raises the change flag,
    /// and returning to Free rebuilds the model from the template now current.
    /// </summary>
    public virtual void FinishUpGrade(bool isLevelUp)
    {
        if (isLevelUp)
        {
            FacilityTemplate = FacilityTemplate.GetTemplate(FacilityTemplate.UpdateTo);

            PlayBuildingUpgrade(FacilityTemplate.Tile, Position.position);


            // TaskSyatem add 获得升级建筑最大等级点数, add 获得升级建筑总数点数
            GameApp.TaskSystem.AddPoint(ETaskType.UpgradeBuildingTo, (int)(FacilityTemplate.BuildType), FacilityTemplate.Level);
            GameApp.TaskSystem.AddPoint(ETaskType.UpgradeBuildingCount, 0, 1);

        }

        UpgradeStartTime = 0;
        UpgradeTime = 0;

        SetBuildingState(EBuildingState.Free);
    }

    /// <summary>
    /// The start time is the current game time and the duration comes from the present template.
    /// Gold and meat mines are collected before the state changes. The cast relies on NewChildClass
    /// creating Mine for those types.
    /// </summary>
    public void StartUpGrade()
    {
        UpgradeStartTime = GameApp.GameSystemTime;
        UpgradeTime = FacilityTemplate.UpgradeTime;

        if (FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            if (FacilityTemplate.BuildType == EBuildingType.GoldMine || FacilityTemplate.BuildType == EBuildingType.MeatMine)
            {
                Mine mine = (Mine)this;
                mine.Collect();
            }
        }

        SetBuildingState(EBuildingState.Upgrade);
    }

    /// <summary>
    /// level is set to the required palace level on every call. Example: a requirement of 3 with
    /// palace level 3 returns true and gives level 3. With palace level 2 it returns false.
    /// </summary>
    public bool IsCanUpGrade(out int level)
    {
        level = FacilityTemplate.UpgradeConditions;

        if (GameApp.GameWorld.CurrentTown.PalaceLevel >= FacilityTemplate.UpgradeConditions)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Any existing effect is destroyed first, so the null check that follows always passes. The
    /// construction prefab is parented to the model, so it moves with the model and is destroyed
    /// when the model is destroyed.
    /// </summary>
    public void CreateUpgradeObject()
    {
        DestroyUpgradeObject();

        if (mUpgrade == null)
        {
            mUpgrade = GameApp.InstantiatePrefab("Effect/Prefabs/Construction" + FacilityTemplate.Tile);
            mUpgrade.transform.position = Position.position;
            mUpgrade.transform.parent = GameObject.transform;
        }
    }

    void DestroyUpgradeObject()
    {
        if (mUpgrade != null)
        {
            Object.Destroy(mUpgrade);
            mUpgrade = null;
        }
    }

    void CreateTimingObject()
    {
        if (mTiming != null)
        {
            return;
        }

        Transform headPoint = GameObject.transform.FindChild("RootPoint").FindChild("HeadPoint");

        mTiming = GameApp.InstantiatePrefab("Effect/Prefabs/Blood");
        mTiming.transform.position = headPoint.position;
        mTiming.transform.parent = GameObject.transform;


        GameObject temp = new GameObject();
        mTimingText = temp.AddComponent<GUIText>();
    }

    void DestroyTimingObject()
    {
        if (mTiming == null)
        {
            return;
        }

        Object.Destroy(mTiming);
        Object.Destroy(mTimingText);
    }

    void UpdateTimingObject()
    {
        if (mTimingText != null)
        {
            mTimingText.text = GetFinishUpgradeLeftTimeString();
        }
    }

    /// <summary>
    /// Needs an AutoDestroy component on the object. It sets the delay to 0, replacing the long
    /// delay that the looping form of PlayBuildingUpgrade sets.
    /// </summary>
    public static void DisplayBuildingUpgrade(GameObject obj)
    {
        AutoDestroy destroy = obj.GetComponent<AutoDestroy>();

        destroy.DelayTime = 0;
    }

    /// <summary>
    /// The prefab name is "upgrade" followed by the tile value. A looping effect gets a delay of
    /// 999999, so it is held until DisplayBuildingUpgrade resets the delay.
    /// </summary>
    public static GameObject PlayBuildingUpgrade(int tile, Vector3 pos, bool isLoop)
    {
        GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/upgrade" + tile);

        if (isLoop)
        {
            AutoDestroy destroy = effect.GetComponent<AutoDestroy>();
            destroy.DelayTime = 999999.0f;
        }


        effect.transform.position = pos;

        return effect;
    }

    /// <summary>
    /// This is the non-looping form, and the returned effect is discarded.
    /// </summary>
    public static void PlayBuildingUpgrade(int tile, Vector3 pos)
    {
        PlayBuildingUpgrade(tile, pos, false);
    }

}
