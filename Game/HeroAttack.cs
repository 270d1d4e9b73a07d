/*
 * Finds and damages targets for a hero's skill. SelectAllTargets builds a candidate list from the
 * live monsters and the current town's buildings, chosen by mType. A skill-specific selector then
 * filters that list, and DamgeOnTarget turns the skill template into damage for each remaining
 * target. CastDamage applies the damage, clamps health, records it for eligible battle types,
 * refreshes the blood bar and plays hurt effects. On a kill it also updates kill counts, plunder
 * and destruction progress. The damage fields are instance state that is overwritten for every
 * target, and every instance registers itself in the static Instances list when it wakes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class HeroAttack : MonoBehaviour
{

    public List<GameObject> needDestoryObj = new List<GameObject>();

    /// <summary>
    /// Filled by Awake with every HeroAttack that wakes, including subclasses.
    /// </summary>
    public static List<HeroAttack> Instances = new List<HeroAttack>();


    /// <summary>
    /// Holds the remaining skill countdown in seconds; subclasses reset it to the template cooldown
    /// minus CdTimeByBuff.
    /// </summary>
    public float SkillCDTime;
    public GameObject HeroAttackObj;
    public SkillTemplate mTemplate;


    public SkillTemplate Template
    {
        get { return mTemplate; }
    }
    /// <summary>
    /// Chooses the candidate pool in SelectAllTargets: 2 means enemy side A, neutral and buildings,
    /// 1 means side B monsters, and any other value yields an empty list.
    /// </summary>
    public int mType;
    /// <summary>
    /// These three fields hold the last computed hit, so after a list hit they reflect the last
    /// valid target processed.
    /// </summary>
    public int mDamage;
    public int mPhysicDamage;
    public int mMagicDamage;
    /// <summary>
    /// A buff reduction subtracted from the template cooldown.
    /// </summary>
    public float CdTimeByBuff;

    void Awake()
    {
        Instances.Add(this);
    }

    void Start()
    {

    }


    void Update()
    {
    }

    /// <summary>
    /// Keeps enemies standing on the given room: monsters must match row and column exactly,
    /// buildings match the row and any column from PosC to PosC plus the tile width inclusive.
    /// </summary>
    public List<AttackTarget> SelectPowerGeyserTargets(Room room)
    {
        // Starts from the full candidate pool; RemoveAll then drops every target that fails a
        // check, keeping the pool's order.
        List<AttackTarget> selectedTargets = SelectAllTargets();
        selectedTargets.RemoveAll((AttackTarget target) =>
        {
            if (target == null)
            {
                return true;
            }
            // Removes units on the caster's own side.
            if (target.GetComponent<BattleUnit>().Side == GetComponent<BattleUnit>().Side)
            {
                return true;
            }
            // Any unit that is not a monster is treated as a facility and looked up in the current
            // town.
            if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)//坐标
            {
                if (room.Rows == target.GetComponent<BattleUnit>().PosR && room.Columns == target.GetComponent<BattleUnit>().PosC)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Example: a building at PosC 4 with Tile 2 on the room's row matches room columns
                // 4, 5 and 6.
                if (room.Rows == target.GetComponent<BattleUnit>().PosR && room.Columns >= target.GetComponent<BattleUnit>().PosC && room.Columns <= target.GetComponent<BattleUnit>().PosC + GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject).FacilityTemplate.Tile)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        });
        return selectedTargets;
    }

    /// <summary>
    /// Monsters within range stay; ballista, cannon and magic-stand buildings stay only within
    /// range and never in NPC defense battles; every other building is always kept.
    /// </summary>
    public List<AttackTarget> SelectTauntTargets(Vector2 p, float range)
    {
        List<AttackTarget> selectedTargets = SelectAllTargets();
        selectedTargets.RemoveAll((AttackTarget target) =>
        {
            if (target == null)
                return true;
            else if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
            {
                Vector2 P = (Vector2)target.transform.position;
                // Example: a monster 12 units away with range 10 is removed; at exactly 10 it
                // stays.
                return ((P - p).magnitude > range);
            }
            else if (GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject).FacilityTemplate.BuildType == EBuildingType.Autoballista || GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject).FacilityTemplate.BuildType == EBuildingType.Cannon || GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject).FacilityTemplate.BuildType == EBuildingType.MagicStand)
            {
                Vector2 P = (Vector2)target.transform.position;

                // The NpcDefense check comes before the range test, so these buildings are dropped
                // even when they are close.
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense) return true;
                return ((P - p).magnitude > range);
            }
            else
                return false;
        });
        return selectedTargets;
    }

    /// <summary>
    /// Drops dead targets; when none remain the caller receives the empty list.
    /// </summary>
    public List<AttackTarget> SelectMissileTargets()
    {
        List<AttackTarget> selectedTargets = SelectAllTargets();
        selectedTargets.RemoveAll((AttackTarget target) =>
        {
            if (target.GetComponent<AttackTarget>().Health <= 0)
            {
                return true;
            }
            return false;
        });
        return selectedTargets;
    }

    /// <summary>
    /// Damage is doubled when the casting hero has a sprite; fields are reset first so a building
    /// or monster miss leaves zero rather than the previous value.
    /// </summary>
    public void DamgeOnTarget(List<AttackTarget> targets)
    {
        mDamage = 0;
        mPhysicDamage = 0;
        mMagicDamage = 0;
        foreach (var item in targets)
        {
            // Null targets, dead targets and targets without a BattleUnit are skipped with no
            // damage.
            if (IsValidTargetBattleUnit(item))
            {
                // The geyser passes its whole damage as the physical argument with zero magic, so
                // only PhysicalDefense reduces it. Example: BuildingDamage 40 with a sprite gives
                // 80.
                if (Template.SkillType == EHeroSkillType.PowerGeyser)//伤害计算
                {
                    if (item.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
                    {
                        // The sprite flag is read from the caster's own Monster component, so this
                        // component must sit on an object that also carries a Monster.
                        if (GetComponent<Monster>().mIsHaveSprite)
                        {
                            mDamage = Template.MonsterDamage * 2;
                        }
                        else
                        {
                            mDamage = Template.MonsterDamage;
                        }
                    }
                    if (item.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
                    {
                        if (GetComponent<Monster>().mIsHaveSprite)
                        {
                            mDamage = Template.BuildingDamage * 2;
                        }
                        else
                        {
                            mDamage = Template.BuildingDamage;
                        }
                    }
                    CastDamage(item, mDamage, 0);

                }
                // This is a separate check, not an else, and it applies both damage channels at
                // once.
                if (Template.SkillType == EHeroSkillType.Missile)
                {
                    if (GetComponent<Monster>().mIsHaveSprite)
                    {
                        mPhysicDamage = Template.MagicBulletPhysicalDamage * 2;
                        mMagicDamage = Template.MagicBulletMagicDamage * 2;
                    }
                    else
                    {
                        mPhysicDamage = Template.MagicBulletPhysicalDamage;
                        mMagicDamage = Template.MagicBulletMagicDamage;
                    }
                    CastDamage(item, mPhysicDamage, mMagicDamage);
                }
            }
        }
    }
    /// <summary>
    /// Single-target missile hit, without the sprite doubling used by the list version.
    /// </summary>
    public void DamgeOnTarget(AttackTarget targets)
    {
        if (IsValidTargetBattleUnit(targets))
        {
            if (Template.SkillType == EHeroSkillType.Missile)
            {
                mPhysicDamage = Template.MagicBulletPhysicalDamage;
                mMagicDamage = Template.MagicBulletMagicDamage;
                CastDamage(targets, mPhysicDamage, mMagicDamage);
            }
        }
    }

    //伤害计算
    public void CastDamage(AttackTarget at, int PhysicalDamage, int MagicDamage)
    {
        BattleUnit bu = at.GetComponent<BattleUnit>();
        // A zero total skips everything below, including records, effects and death handling. A
        // negative value is passed through without defence, so it raises health. Example: physical
        // -10 heals 10, capped at HealthMax.
        if (PhysicalDamage + MagicDamage != 0)
        {
            // Example: 50 physical against defence 20 deals 30; against defence 60 it deals 0.
            float realPhysicalDamage = PhysicalDamage > 0 ? Mathf.Max(0, PhysicalDamage - at.PhysicalDefense) : PhysicalDamage;
            float realMagicalDamage = MagicDamage > 0 ? Mathf.Max(0, MagicDamage - at.MagicalDefense) : MagicDamage;
            at.Health = at.Health - realPhysicalDamage - realMagicalDamage;


            // This sum is the damage recorded for battle records and decides whether bleed fx
            // plays.
            float realDamage = realPhysicalDamage + realMagicalDamage;


            // Health is clamped to the range 0 to HealthMax, because negative damage can push it
            // above the maximum.
            if (at.Health > at.HealthMax)
                at.Health = at.HealthMax;
            if (at.Health < 0)
                at.Health = 0;
            // Only these battle types are recorded, so replays do not record again.
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                GameApp.BattleSystem.Recorder.Record_Damage(at, realDamage);
            if (at.mBloodbar != null)
            {
                // The blood bar shows only while partly damaged.
                at.mBloodbar.gameObject.SetActive(at.Health > 0 && at.Health < at.HealthMax);
                at.mBloodbar.UpdateBlood((int)at.Health, (int)at.HealthMax);
            }


            if (bu.Type == BattleUnitType.Monster)
            {
                Monster mc = at.GetComponent<Monster>();

                if (mc != null)
                {
                    // Bleed effects play only when the damage left after defence is positive.
                    if (realDamage > 0)
                        mc.PlayBleedFx();
                }
            }
            else if (bu.Type == BattleUnitType.Building)
            {
                OnBuildingDamage(at);
            }

            // A dead unit stops its AI and movement before death effects and kill counting.
            if (at.Health <= 0)
            {
                // AI and movement are disabled before death effects, so a dead unit stops acting.
                AIAgent aiAgent = at.GetComponent<AIAgent>();
                if (aiAgent != null)
                    aiAgent.enabled = false;
                MovementAgent movementAgent = at.GetComponent<MovementAgent>();
                if (movementAgent != null)
                    movementAgent.enabled = false;
                // Losses on side A do not count toward enemy kills.
                if (bu.Side != BattleUnitSide.SideA)
                {
                    GameApp.BattleSystem.EnemyTargetKilled++;

                    if (bu.Type == BattleUnitType.Monster)
                    {
                        Monster mon = bu.GetComponent<Monster>();
                        //如果是护主单位，不加入战斗结果的击杀计数
                        if (mon.OwnerId != 0)
                        {
                            // An owned monster undoes the increment above, leaving a net change of
                            // zero.
                            GameApp.BattleSystem.EnemyTargetKilled--;
                        }
                        if (mon != null)
                        {
                            bool bPlayDead = (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack);
                            // The death animation flag is set only for Online and NpcAttack
                            // battles.
                            mon.PlayDeathFx("Death1", bPlayDead);
                            mon.PlayDeathSound("Death1");
                        }

                    }
                    else if (bu.Type == BattleUnitType.Building)
                    {
                        // The facility is looked up again below after the object is deactivated,
                        // so those lookups rely on GetFacilityByGameObject still finding it.
                        Facility target = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(bu.gameObject);
                        Building building = target as Building;
                        if (building != null)
                        {
                            building.Destroy();
                            building.PlayDeathSound("Death1");
                            at.gameObject.SetActive(false);
                        }
                        // Online battles also credit a destroy-building task point for the
                        // facility's template type.
                        if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
                            GameApp.TaskSystem.AddPoint(ETaskType.DestroyBuilding, GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(bu.gameObject).FacilityTemplate.Type, 1);
                        //掠夺
                        GameApp.BattleSystem.Plunder(at);
                        // Example: AllWightNum 100, AliveWightNum 100, DestroyWeight 20 gives
                        // AliveWightNum 80 and DestoryPercent 1 - 80/100 = 0.2. The float cast
                        // avoids integer division.
                        GameApp.BattleSystem.Context.AliveWightNum = GameApp.BattleSystem.Context.AliveWightNum - GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(at.gameObject).FacilityTemplate.DestroyWeight;
                        GameApp.BattleSystem.Context.DestoryPercent = 1.0f - (float)GameApp.BattleSystem.Context.AliveWightNum / GameApp.BattleSystem.Context.AllWightNum;
                        GameApp.BattleSystem.EnemyBuildingKilled++;
                        // Destroying the palace triggers its own battle handling.
                        if (bu.TemplateId == GameApp.GameWorld.CurrentTown.Palace.FacilityTemplate.TemplateID)
                            GameApp.BattleSystem.DestoryPalace();
                    }
                }

                // Deaths are recorded for both sides, unlike the kill counters above.
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                    GameApp.BattleSystem.Recorder.Record_Death(at, "Death1");
            }
        }
    }

    private void OnBuildingDamage(AttackTarget at)
    {
        // While the player has quit voluntarily the building stands still instead of playing hurt.
        at.animation.wrapMode = WrapMode.Once;
        if (GameApp.BattleSystem.Context.VoluntarilyQuit)
        {
            at.animation.Play("Stand");
        }
        else
        {
            // PlayNow starts the hurt clip at once, cross-fading over 0.4 seconds.
            at.animation.CrossFadeQueued("Hurt", 0.4f, QueueMode.PlayNow);
        }
        // A building holding gold shows one of three coin effects, and one holding meat shows a
        // liquor effect. A building with both shows both.
        if (at.GoldAmount > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the suffix is 1, 2 or 3.
            string fxName = "Goldwine" + UnityEngine.Random.Range(1, 4);
            GameObject fx = GameApp.InstantiatePrefab("Effect/Prefabs/" + fxName);
            if (fx != null)
            {
                // The effect is placed 5 units below the unit's head point.
                fx.transform.position = at.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                fx.AddComponent<CoinFx>();
            }
        }
        if (at.MeatAmount > 0)
        {
            string fxName = "Liqueur" + UnityEngine.Random.Range(1, 4);
            GameObject fx = GameApp.InstantiatePrefab("Effect/Prefabs/" + fxName); ;
            if (fx != null)
            {
                fx.transform.position = at.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                fx.AddComponent<CoinFx>();
            }
        }
    }
    /// <summary>
    /// A target is valid when it is non-null, has health above zero and carries a BattleUnit
    /// component.
    /// </summary>
    public bool IsValidTargetBattleUnit(AttackTarget target)
    {
        if (target == null || target.Health <= 0)//判断是否为有效目标
        {
            return false;
        }
        BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
        if (null == battleUnit)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// mType 2 targets side A monsters, non-summoned neutral monsters and all buildings; mType 1
    /// targets only side B monsters.
    /// </summary>
    private List<AttackTarget> SelectAllTargets()
    {
        // Monsters are gathered first and buildings after, and that order carries through to every
        // selector.
        List<AttackTarget> result = new List<AttackTarget>();
        foreach (var item in Monster.Instances)
        {
            if (mType == 2) //制定为英雄敌方的情况
            {
                if (item.BattleUnitComp.Side == BattleUnitSide.SideA)
                {
                    result.Add(item.GetComponent<AttackTarget>());
                }

                //天灾英雄技能不攻击护主
                if (item.BattleUnitComp.Side == BattleUnitSide.None && item.isSummon == false)
                {
                    // Summoned neutral monsters are left out, while other neutral monsters are
                    // included.
                    result.Add(item.GetComponent<AttackTarget>());
                }
            }
            if (mType == 1 && item.BattleUnitComp.Side == BattleUnitSide.sideB) //制定为英雄攻击方的情况
            {
                result.Add(item.GetComponent<AttackTarget>());
            }
        }
        // For mType 2, buildings are added whatever their side; the selectors filter them later.
        foreach (var item in GameApp.GameWorld.CurrentTown.Buildings)
        {
            if (mType == 2)
            {
                result.Add(item.GameObject.GetComponent<AttackTarget>());
            }
        }
        return result;
    }
}
