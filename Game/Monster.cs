/*
 * Builds monster units and drives their animation behaviour outside of combat AI. Create
 * instantiates a prefab and attaches battle, movement, attack and AI components filled from a
 * MonsterTemplate, with stats optionally scaled by a LevelTemplate. It then records the unit in
 * static registries, which DestroyAll and OnDestroy empty again. CreatMonsterForShow builds a
 * lighter variant with only the battle-unit and movement parts. The Play and Stop methods only set
 * mStatus, mStage and mTime, and Update then walks the monster home, wanders, cheers, sleeps or
 * dies over the following frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds per-monster behaviour state; the combat components it references live on the same
/// GameObject and are wired by the factory methods.
/// </summary>
public class Monster : MonoBehaviour
{
    /// <summary>
    /// Every monster returned by Create; entries leave when the object is destroyed (OnDestroy) or
    /// all at once in DestroyAll.
    /// </summary>
    public static List<Monster> Instances = new List<Monster>();
    /// <summary>
    /// Monsters from CreatMonsterForShow; neither DestroyAll nor OnDestroy touches this list.
    /// </summary>
    public static List<Monster> MonsterForShow = new List<Monster>();
    /// <summary>
    /// Attacking (sideB) heroes keyed by hero type; a later hero of the same type replaces the
    /// earlier one.
    /// </summary>
    public static Dictionary<EHeroType, Monster> AttackHeroDic = new Dictionary<EHeroType, Monster>();
    /// <summary>
    /// Heroes on SideA or on the enum's zero value, keyed and replaced the same way as
    /// AttackHeroDic.
    /// </summary>
    public static Dictionary<EHeroType, Monster> DefenceHeroDic = new Dictionary<EHeroType, Monster>();
    public MonsterTemplate Template;    // 引用定制表中当前怪物
    /// <summary>
    /// Matched against the FacilityId of barracks, hero thrones and sentry rooms in Update to find
    /// this monster's home and the sentry count it belongs to.
    /// </summary>
    public int OwnerId;                 // UID for facility or building


    /// <summary>
    /// Set by the factory methods; show monsters leave AttackCasterComp, AttackTargetComp and
    /// AIAgentComp null.
    /// </summary>
    public MovementAgent MovementAgentComp;
    public BattleUnit BattleUnitComp;
    public AttackCaster AttackCasterComp;
    public AttackTarget AttackTargetComp;
    /// <summary>
    /// Null when the AI class name does not resolve to an AIAgent component.
    /// </summary>
    public AIAgent AIAgentComp;

    public bool isSummon = false;

    /// <summary>
    /// Only set for heroes; every other monster keeps false.
    /// </summary>
    public bool mIsHaveSprite;

    /// <summary>
    /// Current behaviour run by Update; mStage is the step inside that behaviour and mTime the
    /// seconds left before the next step.
    /// </summary>
    public MonsterStatus mStatus;
    private int mStage;
    private float mTime;
    /// <summary>
    /// Clip name fixed at PlayDeathFx, already checked against the Animation component.
    /// </summary>
    private string mDeathAnim;
    private bool mShowGravestone;

    public static Monster Create(int templateId, BattleUnitSide side, float posZ, int row = 0, int col = -1, int ownerId = 0, LevelTemplate levleTemplate = null,bool isHaveSprite = false)
    {
        // The lookup may yield null, which the overload below turns into a null result.
        MonsterTemplate template = MonsterTemplate.GetTemplate(templateId);
        return Create(template, side, posZ, row, col, ownerId, levleTemplate,isHaveSprite);
    }
    /// <summary>
    /// Returns null if the template is null or the prefab fails to load; otherwise the monster is
    /// fully wired, added to Instances and has its AI left disabled.
    /// </summary>
    public static Monster Create(MonsterTemplate template, BattleUnitSide side, float posZ, int row = 0, int col = -1, int ownerId = 0, LevelTemplate levleTemplate = null, bool isHaveSprite = false)
    {
        if (template == null)
        {
            return null;
        }

        GameObject go = GameApp.InstantiatePrefab(template.Model);
        if (go == null)
        {
            return null;
        }

        go.name = "Monster_" + template.TemplateID;
        // Every monster hangs under the GameApp root object.
        go.transform.parent = GameApp.msInstance.transform;

        // MonsterLogic
        Monster selfMonster = go.AddComponent<Monster>();
        selfMonster.Template = template;
        selfMonster.OwnerId = ownerId;

        // BattleUnit
        BattleUnit battleUnit = go.AddComponent<BattleUnit>();
        battleUnit.Type = BattleUnitType.Monster;
        // Flight decides both the battle group here and the movement mode below; only land units
        // get a shadow later.
        battleUnit.Group = template.FlightProperties ? BattleUnitGroup.Air : BattleUnitGroup.Land;
        battleUnit.Side = side;
        battleUnit.TemplateId = template.TemplateID;
        battleUnit.SpeciesId = template.Type;
        selfMonster.BattleUnitComp = battleUnit;

        // MovementAgent
        MovementAgent move = go.AddComponent<MovementAgent>();
        move.Mode = template.FlightProperties ? MovementAgent.MoveMode.Flying : MovementAgent.MoveMode.Landing;
        move.BaseSpeed = template.Speed;
        selfMonster.MovementAgentComp = move;
        move.StandAt(row, col, posZ);

        // AttackCaster
        AttackCaster caster = go.AddComponent<AttackCaster>();
        caster.PhysicalDamage = template.Damage;
        caster.MagicalDamage = template.MagicDamage;
        caster.DefaultAttackId = template.DefaultAttackId;
        caster.SkillAttackId = 0;
        selfMonster.AttackCasterComp = caster;

        // AttackTarget
        AttackTarget target = go.AddComponent<AttackTarget>();
        target.Health = template.Health;
        // HealthMax starts equal to Health so the unit is created at full health.
        target.HealthMax = template.Health;
        target.Weight = template.Weight;
        target.PhysicalDefense = template.PhysicalDefense;
        target.MagicalDefense = template.MagicDefense;
        target.ExperienceValue = template.ExperienceValue;
        selfMonster.AttackTargetComp = target;

        // Each scaled stat becomes base + base * factor, so factors act as fractional bonuses:
        // Health 1000 with levleTemplate.Health 0.2 gives 1200 for both Health and HealthMax, and
        // a factor of 0 leaves the stat unchanged.
        if (levleTemplate != null)
        {
            target.HealthMax = target.HealthMax + target.HealthMax * levleTemplate.Health;
            target.Health = target.Health + target.Health * levleTemplate.Health;
            target.MagicalDefense = target.MagicalDefense + target.MagicalDefense * levleTemplate.MagicDefense;
            target.PhysicalDefense = target.PhysicalDefense + target.PhysicalDefense * levleTemplate.PhysicalDefense;
            caster.PhysicalDamage = caster.PhysicalDamage + caster.PhysicalDamage * levleTemplate.PhysicalDamage;
            caster.MagicalDamage = caster.MagicalDamage + caster.MagicalDamage * levleTemplate.MagicDamage;
        }

        // 玩家方AI是不可以指定的，默认都是FloorRangerAI
        string aiClassName = side == BattleUnitSide.sideB ? template.AI : "FloorRangerAI";
        // The component type is resolved from its class name at run time; if the result is not an
        // AIAgent the cast yields null and the configuration block is skipped.
        AIAgent selfComp = go.AddComponent(aiClassName) as AIAgent;
        if (selfComp != null)
        {
            selfComp.AttackTimes = template.NumberOfAttacks;
            selfComp.AttackCount = template.BulletNumberPerShoot;
            selfComp.TargetGroup = template.TargetType;                     // Target group
            selfComp.TargetCount = template.NumberOfTarget;                 // Target nums each time
            selfComp.AttackRange = template.Range;                          // The distances
            selfComp.AlertRange = template.WarningArea;
            selfComp.AttackSpeed = template.Reload;
            selfComp.CloseRange = 0;
            selfComp.ActionTimeofAttack = template.ActionTimeOfAttack;          // 動作點時間
            selfComp.AttackFavor = template.AttackFavorList;
            selfComp.AttackAvers = template.AttackAversList;
            selfComp.HiddenInBattle = false;
            selfComp.NeedBeDestroyed = true;
            // Left disabled, so the unit does not act until other code enables the AI.
            selfComp.enabled = false;
        }
        selfMonster.AIAgentComp = selfComp;

        if (battleUnit.Group == BattleUnitGroup.Land)
        {
            // Air units get no shadow.
            selfMonster.ShowCharacterShadow();
        }

        // Either a MonsterColorChange component handles tinting, or, when any renderer exists,
        // every skinned mesh gets the ColorMix shader with a black _Color.
        if (GameApp.BattleSystem.Context.IsMonsterColorChange && (!GameApp.BattleSystem.Context.VoluntarilyQuit))
        {
            selfMonster.gameObject.AddComponent<MonsterColorChange>();
        }
        else if (selfMonster.transform.GetComponentInChildren<Renderer>() != null)
        {
            Renderer[] renders = selfMonster.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < renders.Length; ++i)
            {
                // sharedMaterial changes the material asset shared by every renderer using it,
                // while .material below makes a per-renderer copy; setting the shader first lets
                // that copy inherit it, and the colour then stays local to this renderer.
                renders[i].sharedMaterial.shader = Shader.Find("Castle/ColorMix");
                renders[i].material.SetColor("_Color", new Color(0f, 0f, 0f));
            }
        }


        //紀錄戰鬥開始時所有的攻方英雄
        if (selfMonster.Template.IsItHero && side == BattleUnitSide.sideB)
        {
            // The newest hero of a given type overwrites any earlier entry.
            if (AttackHeroDic.ContainsKey(selfMonster.Template.HeroType))
            {
                AttackHeroDic[selfMonster.Template.HeroType] = selfMonster;
            }
            else
            {
                AttackHeroDic.Add(selfMonster.Template.HeroType, selfMonster);
            }
        }

        //紀錄戰鬥開始時所有的英雄，不包含攻方
        if (selfMonster.Template.IsItHero && (side == BattleUnitSide.SideA || side == default(BattleUnitSide)))
        {
            // default(BattleUnitSide) is the enum's zero value, so a hero created with that side
            // also counts as a defender.
            if (DefenceHeroDic.ContainsKey(selfMonster.Template.HeroType))
            {
                DefenceHeroDic[selfMonster.Template.HeroType] = selfMonster;
            }
            else
            {
                DefenceHeroDic.Add(selfMonster.Template.HeroType, selfMonster);
            }
        }

        //添加泰迪英雄遠程攻擊的功能
        if (selfMonster.Template.IsItHero && selfMonster.Template.HeroType == EHeroType.Teddy && go.GetComponent<HeroAttackMissile>() == null)
        {
            // Guarded so a prefab that already carries the component does not get a second one.
            go.AddComponent<HeroAttackMissile>();
        }

        //是否為有圖像的英雄
        if (selfMonster.Template.IsItHero)
        {
            selfMonster.mIsHaveSprite = isHaveSprite;
        }


        // Registered last, so creations that returned null early never enter Instances.
        Instances.Add(selfMonster);
        return selfMonster;
    }

    /// <summary>
    /// Builds only the Monster, BattleUnit and MovementAgent parts, with no Side, stats, AI, shadow
    /// or hero registration, and records the unit in MonsterForShow instead of Instances, so
    /// DestroyAll leaves it alone.
    /// </summary>
    public static Monster CreatMonsterForShow(MonsterTemplate template, float posZ, int row = 0, int col = -1, int ownerId = 0)
    {
        if (template == null)
        {
            return null;
        }

        GameObject go = GameApp.InstantiatePrefab(template.Model);
        if (go == null)
        {
            return null;
        }

        go.name = "Monster_" + template.TemplateID;
        go.transform.parent = GameApp.msInstance.transform;

        // MonsterLogic
        Monster selfMonster = go.AddComponent<Monster>();
        selfMonster.Template = template;
        selfMonster.OwnerId = ownerId;

        // BattleUnit
        BattleUnit battleUnit = go.AddComponent<BattleUnit>();
        battleUnit.Type = BattleUnitType.Monster;
        battleUnit.Group = template.FlightProperties ? BattleUnitGroup.Air : BattleUnitGroup.Land;
        battleUnit.TemplateId = template.TemplateID;
        battleUnit.SpeciesId = template.Type;
        selfMonster.BattleUnitComp = battleUnit;

        // MovementAgent
        MovementAgent move = go.AddComponent<MovementAgent>();
        move.Mode = template.FlightProperties ? MovementAgent.MoveMode.Flying : MovementAgent.MoveMode.Landing;
        move.BaseSpeed = template.Speed;
        selfMonster.MovementAgentComp = move;
        move.StandAt(row, col, posZ);

        MonsterForShow.Add(selfMonster);
        return selfMonster;
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so OnDestroy's Remove does not alter Instances
    /// during this loop; the Clear calls then empty the registries at once, and the later Remove
    /// calls find nothing.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (Monster monster in Instances)
        {
            GameObject.Destroy(monster.gameObject);
        }

        Instances.Clear();
        AttackHeroDic.Clear();
        DefenceHeroDic.Clear();
    }

    /// <summary>
    /// Spawns at most one blood effect per monster, and only while the frame rate is above
    /// CommonSettings.FpsOptimizationValue.
    /// </summary>
    public void PlayBleedFx()
    {
        if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
        {
            // Integer Range excludes the upper bound, so one of Bleed1 to Bleed5 is chosen.
            int index = UnityEngine.Random.Range(1, 6);
            // An existing child named Bleed blocks a new one; naming the new effect Bleed below is
            // what makes this check work.
            if (null == XUtility.FindGameObjectInChildren(this.gameObject, "Bleed"))
            {
                GameObject prefab = GameApp.InstantiatePrefab("Effect/Prefabs/Bleed" + index);
                if (prefab != null)
                {
                    Vector3 v2 = BattleUnitComp.RandomPointInArea;
                    // Fixed depth that overrides the random point's z.
                    v2.z = -360f;
                    prefab.transform.parent = this.gameObject.transform;
                    prefab.transform.position = v2;
                    prefab.transform.localScale *= 1f;
                    prefab.name = "Bleed";
                }
            }
        }
    }

    /// <summary>
    /// Creates the shadow on the first call and shows it whatever active says; later calls only
    /// toggle the existing shadow. Expects the prefab to have a StandPoint child.
    /// </summary>
    public void ShowCharacterShadow(bool active = true)
    {
        GameObject StandPoint = XUtility.FindGameObjectInChildren(this.gameObject, "StandPoint");
        GameObject ex = XUtility.FindGameObjectInChildren(StandPoint.gameObject, "Charactershadow");
        if (null == ex)
        {
            GameObject prefab = GameApp.InstantiatePrefab("Effect/Prefabs/Charactershadow");
            if (prefab != null)
            {
                prefab.transform.parent = this.gameObject.transform.FindChild("StandPoint").transform;
                Vector3 v2 = this.gameObject.transform.FindChild("StandPoint").transform.position;
                prefab.transform.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f);
                // Keeps the StandPoint's x and y but puts the shadow at a fixed depth of -45.
                prefab.transform.position = new Vector3(v2.x, v2.y, -45f);
                if (Template.IsItHero)
                {
                    // Heroes get a shadow 1.5 times the prefab size.
                    prefab.transform.localScale = prefab.transform.localScale * 1.5f;
                }
                prefab.name = "Charactershadow";
            } 
        }
        else
        {
            if (active)
            {
                ex.SetActive(true);
            }
            else
            {
                ex.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays the Transfer1 effect at the StandPoint only while the battle context has a Settlement;
    /// each call adds a new instance.
    /// </summary>
    public void ShowAppearFx()
    {
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            GameObject StandPoint = XUtility.FindGameObjectInChildren(this.gameObject, "StandPoint");
            GameObject prefab = GameApp.InstantiatePrefab("Effect/Prefabs/Transfer1");
            if (prefab != null)
            {
                prefab.transform.parent = this.gameObject.transform.FindChild("StandPoint").transform;
                prefab.transform.localPosition = Vector3.zero;
            }
        }
    }

    // For facility happy animation
    public void PlayHappyFx()
    {
        // Stage 1 with mTime 0 makes the next Update start the Victory loop at once.
        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.Happy;
        mStage = 1;
        mTime = 0;
    }

    /// <summary>
    /// mTime is left as it is; with status None, Update runs no behaviour branch.
    /// </summary>
    public void StopHappyFx()
    {
        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.None;
        mStage = 0;
    }

    public void PlayWanderFx()
    {
        // Returns early so an ongoing wander cycle is not restarted by repeated calls.
        if (mStatus == MonsterStatus.Wander)
        {
            return;
        }

        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.Wander;
        mStage = 1;
        mTime = 0f;
    }

    public void PlayStand()
    {
        // A monster with status None stays idle; only one in another state switches to Stand.
        if (mStatus == MonsterStatus.None)
        {
            return;
        }

        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.Stand;
        mStage = 1;
        mTime = 0f;
    }

    public void StopWanderFx()
    {
        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.None;
        mStage = 0;
    }

    public void PlayDeathFx(string deathAnim, bool showGravestone)
    {
        mStatus = MonsterStatus.Death;
        // Falls back to Death1 when the Animation component has no clip of that name. Movement is
        // not stopped here.
        mDeathAnim = animation[deathAnim] != null ? deathAnim : "Death1";
        mShowGravestone = showGravestone;
        mStage = 1;
        mTime = 0f;
    }

    /// <summary>
    /// The Sleep branch does not use mStage; Update walks the hero to its throne and loops the
    /// Sleep clip once it is there.
    /// </summary>
    public void PlaySleep()
    {
        MovementAgentComp.StopMove();
        mStatus = MonsterStatus.Sleep;
        mStage = 0;
        mTime = 0f;
    }


    public void PlayDeathSound(string deathAnim)
    {
        // Needs Template.Names to hold at least two entries; the sound name is the second name
        // joined to the clip, so Names[1] Orc with Death2 gives Orc_Death2.
        deathAnim = Template.Names[1] + "_" + deathAnim;
        GameApp.PlaySound(deathAnim);
    }

    void Awake()
    {
    }

    void Start()
    {
        // Start runs before this object's first Update but after the code that created it. A Play
        // call made right after Create therefore has its status overwritten with Wander, while its
        // mStage and mTime stay.
        mHideMonster = false;
        mStatus = MonsterStatus.Wander;
    }

    /// <summary>
    /// One-shot request: Update starts HideMonster once and clears the flag.
    /// </summary>
    public bool mHideMonster;
    void Update()
    {
        // While paused, no behaviour advances and the animation is stopped on each frame.
        if (!CommonSettings.Pause)
        {
            //如果是家類型的房間
            for (int i = 0; i < GameApp.GameWorld.CurrentTown.Barracks.Count; ++i)
            {
                Barracks barracks = GameApp.GameWorld.CurrentTown.Barracks[i];
                if (barracks.FacilityId == OwnerId)
                {
                    // Both row and column must differ from the barracks location: a barracks at
                    // row 2 column 3 and a monster at row 2 column 5 keep the current status. Dead
                    // monsters are never redirected.
                    if (barracks.LocationRows != BattleUnitComp.PosR && barracks.LocationColumns != BattleUnitComp.PosC && mStatus != MonsterStatus.Death)
                    {
                        mStatus = MonsterStatus.FindHome;
                    }
                    
                }
            }

            //如果是英雄的房間
            if (!GameApp.BattleSystem.Context.IsStarted) 
            {
                // Hero thrones are only checked before the battle starts, and a sleeping hero is
                // left alone because the Sleep branch does its own walking home.
                for (int i = 0; i < GameApp.GameWorld.CurrentTown.HeroThrones.Count; ++i)
                {
                    HeroThrone heroThrone = GameApp.GameWorld.CurrentTown.HeroThrones[i];
                    if (heroThrone.FacilityId == OwnerId)
                    {
                        if (heroThrone.LocationRows != BattleUnitComp.PosR && heroThrone.LocationColumns != BattleUnitComp.PosC && mStatus != MonsterStatus.Sleep)
                        {
                            mStatus = MonsterStatus.FindHome;
                        }
                    }
                }
            }
            

            // Runs after both checks above in the same frame, so a switch to FindHome acts at
            // once.
            if (mStatus == MonsterStatus.FindHome)
            {
                for (int i = 0; i < GameApp.GameWorld.CurrentTown.Barracks.Count; ++i)
                {
                    Barracks barracks = GameApp.GameWorld.CurrentTown.Barracks[i];
                    if (barracks.FacilityId == OwnerId)
                    {
                        // Arrival is judged against the room at the facility location; reaching it
                        // ends the search in Wander.
                        Room room = barracks.mTown.GetRoomByLocation(barracks.LocationRows, barracks.LocationColumns);
                        if (room.Rows == BattleUnitComp.PosR && room.Columns == BattleUnitComp.PosC)
                        {
                            mStatus = MonsterStatus.Wander;
                        }
                        else
                        {
                            // A new move is only issued once the previous one has finished, so the
                            // path is not restarted on every frame.
                            if (MovementAgentComp.ReachDestination)
                            {
                                MovementAgentComp.StartMove(barracks, int.MaxValue, UnityEngine.Random.Range(0.1f, 0.3f), BattleUnitComp);
                            }
                        }
                    }
                }

                for (int i = 0; i < GameApp.GameWorld.CurrentTown.HeroThrones.Count; ++i)
                {
                    HeroThrone heroThrone = GameApp.GameWorld.CurrentTown.HeroThrones[i];
                    if (heroThrone.FacilityId == OwnerId)
                    {
                        Room room = heroThrone.mTown.GetRoomByLocation(heroThrone.LocationRows, heroThrone.LocationColumns);
                        if (room.Rows == BattleUnitComp.PosR && room.Columns == BattleUnitComp.PosC)
                        {
                            mStatus = MonsterStatus.Wander;
                        }
                        else
                        {
                            if (MovementAgentComp.ReachDestination)
                            {
                                MovementAgentComp.StartMove(heroThrone, int.MaxValue, UnityEngine.Random.Range(0.1f, 0.3f), BattleUnitComp);
                            }
                        }
                    }
                }
            }

            // mTime counts down: stage 1 starts a walk and stage 2 stops it and plays Stand, each
            // followed by a random wait before the other stage. With stage 0 this branch does
            // nothing.
            if (mStatus == MonsterStatus.Wander)
            {
                string animName = "Stand";

                mTime -= UnityEngine.Time.deltaTime;

                if (mTime <= 0f)
                {
                    if (mStage == 1)
                    {
                        // The target is one end of the current row, picked by a coin flip that is
                        // overridden near the edges. With 10 columns, a monster at column 0 goes
                        // to 9, one at column 9 (greater than 8) goes to 0, and one at column 4
                        // takes the coin flip.
                        int col = GameApp.GameWorld.CurrentTown.ColumnsNumber;
                        int maxCol = col - 1;
                        int minCol = 0;

                        int targetRow = BattleUnitComp.PosR;
                        int targetCol = minCol;
                        // Integer Range gives 1 or 2.
                        int speedLevel = UnityEngine.Random.Range(1, 3);

                        float nextTargetRand = UnityEngine.Random.Range(0f, 1f);

                        if (nextTargetRand <= 0.5f)
                        {
                            targetCol = maxCol;
                        }

                        if (BattleUnitComp.PosC < 1)
                        {
                            targetCol = maxCol;
                        }


                        if (BattleUnitComp.PosC > (col - 2))
                        {
                            targetCol = minCol;
                        }


                        // No new walk is started while on a stair, but the stage still advances.
                        if (!MovementAgentComp.IsOnStair)
                        {
                            MovementAgentComp.StartMove(targetRow, targetCol, speedLevel, 0, null);
                        }

                        mStage = 2;
                        // The walk lasts 1 to 2 seconds before stage 2 stops it, whether or not
                        // the end was reached.
                        mTime = UnityEngine.Random.Range(1f, 2f);
                    }
                    else if (mStage == 2)
                    {
                        MovementAgentComp.StopMove();
                        //Play this animation
                        animation.CrossFade(animName);
                        //Get the animation state, so we can adjust it
                        AnimationState state = animation[animName];
                        //Adjust the speed from 50 - 150%
                        state.speed = UnityEngine.Random.Range(0.5f, 1.5f);
                        state.wrapMode = WrapMode.Loop;

                        mStage = 1;
                        mTime = UnityEngine.Random.Range(0.5f, 2.5f);
                    }
                }
            }
            else if (mStatus == MonsterStatus.Happy)
            {
                // Both stages replay the looped Victory clip at speed 1 and hand over to the other
                // stage every 3 to 5 seconds.
                string animName = "Victory";

                mTime -= UnityEngine.Time.deltaTime;

                if (mTime <= 0f)
                {
                    if (mStage == 1)
                    {
                        //Play this animation
                        animation.CrossFade(animName);
                        //Get the animation state, so we can adjust it
                        AnimationState state = animation[animName];
                        // Integer Range with equal bounds returns that bound, so the speed is 1.
                        state.speed = UnityEngine.Random.Range(1, 1);
                        state.wrapMode = WrapMode.Loop;
                        mStage = 2;
                        mTime = UnityEngine.Random.Range(3f, 5f);
                    }
                    else if (mStage == 2)
                    {
                        //Play this animation
                        animation.CrossFade(animName);
                        //Get the animation state, so we can adjust it
                        AnimationState state = animation[animName];
                        state.speed = UnityEngine.Random.Range(1, 1);
                        state.wrapMode = WrapMode.Loop;

                        mStage = 1;
                        mTime = UnityEngine.Random.Range(3f, 5f);
                    }
                }
            }
            else if (mStatus == MonsterStatus.Death)
            {
                // Stage 1 starts the sound and clip, stage 2 waits DeathFadeTime, and stage 3
                // cleans up and destroys the object.
                if (mStage == 1)
                {
                    #region 动作音效
                    // The sound name uses the second segment of the model path: a Model of A/B
                    // gives B_ plus the death clip, and a path without a slash plays nothing.
                    string str = Template.Model;
                    string[] strs = str.Split('/');
                    if (strs.Length >= 2)
                    {
                        string mSoundFileName = strs[1];
                        GameApp.PlaySound(mSoundFileName + "_" + mDeathAnim);
                    }
                    #endregion

                    // ClampForever holds the last frame of the death clip until the object is
                    // destroyed.
                    animation.wrapMode = WrapMode.ClampForever;
                    animation.CrossFade(mDeathAnim);
                    mStage = 2;
                    mTime = CommonSettings.DeathFadeTime;
                }
                else if (mStage == 2)
                {
                    mTime -= UnityEngine.Time.deltaTime;

                    if (mTime < 0f)
                    {
                        mStage = 3;
                        mTime = 0f;
                    }
                }
                else if (mStage == 3)
                {
                    // The gravestone uses the grid cell and the world position of the StandPoint
                    // at the moment of death.
                    if (mShowGravestone)
                    {
                        int row = BattleUnitComp.PosR;
                        int col = BattleUnitComp.PosC;
                        Vector3 pos = BattleUnitComp.StandPoint.transform.position;
                        GameApp.GameWorld.CurrentTown.AddGraveStone(row, col, pos);
                    }

                    // 让瞭望塔减少显示的数量
                    if (GameApp.GameWorld.CurrentTown.SentryRooms != null)
                    {
                        for (int i = 0; i < GameApp.GameWorld.CurrentTown.SentryRooms.Count; ++i)
                        {
                            SentryRoom sentryRoom = GameApp.GameWorld.CurrentTown.SentryRooms[i];
                            // Only a sentry room that owns this monster and tracks its monster
                            // type is updated; the count is decremented but never goes below zero.
                            if ((sentryRoom.FacilityId == OwnerId) && (sentryRoom.mMonsters.ContainsKey(Template.MonsterType)))
                            {
                                if (sentryRoom.mMonsters[Template.MonsterType] > 0)
                                {
                                    sentryRoom.mMonsters[Template.MonsterType] -= 1;
                                }
                                else
                                {
                                    sentryRoom.mMonsters[Template.MonsterType] = 0;
                                }
                            }
                        }
                    }

                    // OnDestroy then removes the monster from Instances.
                    GameObject.Destroy(gameObject);
                }
            }
            else if (mStatus == MonsterStatus.Stand)
            {
                // The countdown starts from whatever the Play call left (0 from PlayStand), so the
                // Stand clip begins on the first frame.
                string animName = "Stand";

                mTime -= UnityEngine.Time.deltaTime;

                if (mTime <= 0f)
                {
                    animation.CrossFade(animName);
                    AnimationState state = animation[animName];
                    state.speed = UnityEngine.Random.Range(0.5f, 1.5f);
                    state.wrapMode = WrapMode.Loop;
                }
            }
            else if (mStatus == MonsterStatus.Sleep)
            {
                // A hero away from its throne room walks back; one inside it stops and loops the
                // Sleep clip.
                for (int i = 0; i < GameApp.GameWorld.CurrentTown.HeroThrones.Count; ++i)
                {
                    HeroThrone heroThrone = GameApp.GameWorld.CurrentTown.HeroThrones[i];
                    if (heroThrone.FacilityId == OwnerId)
                    {
                        Room room = heroThrone.mTown.GetRoomByLocation(heroThrone.LocationRows, heroThrone.LocationColumns);
                        if (room.Rows == BattleUnitComp.PosR && room.Columns == BattleUnitComp.PosC)
                        {
                            MovementAgentComp.StopMove();
                            string animName = "Sleep";

                            mTime -= UnityEngine.Time.deltaTime;

                            if (mTime <= 0f)
                            {
                                // Play, unlike CrossFade, switches to the clip at once without
                                // blending.
                                animation.Play(animName);

                                AnimationState state = animation[animName];
                                state.wrapMode = WrapMode.Loop;
                            }
                        }
                        else
                        {
                            if (MovementAgentComp.ReachDestination)
                            {
                                MovementAgentComp.StartMove(heroThrone, int.MaxValue, UnityEngine.Random.Range(0.1f, 0.3f), BattleUnitComp);
                            }
                        }
                    }
                }
            }

            if (mHideMonster)
            {
                StartCoroutine(HideMonster());
                mHideMonster = false;
            }
        }
        else
        {
            // Stops every playing clip on the legacy Animation component.
            this.GetComponent<Animation>().Stop();
        }

    }

    /// <summary>
    /// Waits 3 to 5 seconds, then deactivates each direct child; the monster object itself, and so
    /// this script's Update, stay active.
    /// </summary>
    public System.Collections.IEnumerator HideMonster()
    {
        float random = UnityEngine.Random.Range(3f, 5f);
        yield return new WaitForSeconds(random);
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(false);
        }
        yield break;
    }

    void OnDestroy()
    {
        // Removing an absent entry has no effect, so show monsters and monsters already cleared by
        // DestroyAll pass through unchanged.
        Instances.Remove(this);
    }
}
