/*
 * AttackTarget stores a battle unit's health, defenses, hero energy and plunder amounts, and
 * applies damage and death to it. Live hits go through CastDamage: it reduces the hit by defense,
 * clamps health, refreshes the blood bar and runs the monster or building reaction. It records
 * damage and deaths for Online, NpcDefense and NpcAttack battles. While the battle player runs,
 * live hits are ignored and CastDamageForPlayback and CastDeathForPlayback apply the recorded
 * values. Awake and OnDestroy keep the static Instances list in step with live components, and
 * Start must run before the blood bar exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Bundles one hit: the caster, the physical and magical amounts (a negative amount heals) and an
/// optional death animation name.
/// </summary>
public class Damage
{
    /// <summary>
    /// 施法者
    /// </summary>
    public AttackCaster DamageCaster;
    /// <summary>
    /// 物理伤害
    /// </summary>
    public float PhysicalDamage;
    /// <summary>
    /// 魔法伤害
    /// </summary>
    public float MagicalDamage;
    /// <summary>
    /// 死亡动画
    /// </summary>
    public string DeathAnim;
}


/// <summary>
/// 攻击目标类
/// </summary>
public class AttackTarget : MonoBehaviour
{
    #region fileds

    /// <summary>
    /// Shared by every AttackTarget; Awake adds each component and OnDestroy removes it, so the
    /// list holds only components that are not yet destroyed.
    /// </summary>
    public static List<AttackTarget> Instances = new List<AttackTarget>();

    /// <summary>
    /// 当前生命值
    /// </summary>
    public float Health;
    /// <summary>
    /// 当前能量(英雄)
    /// </summary>
    public float Energy;
    /// <summary>
    /// 目标权重
    /// </summary>
    public float Weight;
    /// <summary>
    /// 物理防御力
    /// </summary>
    public float PhysicalDefense;
    /// <summary>
    /// 魔法防御力
    /// </summary>
    public float MagicalDefense;
    /// <summary>
    /// 获取经验
    /// </summary>
    public int ExperienceValue;
    /// <summary>
    /// 可扒取的金币
    /// </summary>
    public int GoldAmount;
    /// <summary>
    /// 可扒取金币的比率
    /// </summary>
    public float GoldRatio;
    /// <summary>
    /// 可扒取的肉
    /// </summary>
    public int MeatAmount;
    /// <summary>
    /// 可扒取肉的比率
    /// </summary>
    public float MeatRatio;

    /// <summary>
    /// Cache for HostAttackCaster, filled on first access.
    /// </summary>
    private AttackCaster mAttackCaster;

    private MovementAgent mHostMovementAgent;

    private float mHealth;

    /// <summary>
    /// Upper bound for Health in every damage path and the denominator of HealthPercent.
    /// </summary>
    public float HealthMax;

    /// <summary>
    /// Null until Start creates it, which is why each damage path checks it before use.
    /// </summary>
    public BloodBar mBloodbar;
    #endregion

    #region properties
    public float HealthPercent
    {
        // HealthMax of zero gives infinity or NaN here.
        get { return this.Health / this.HealthMax; }
        // The setter does not clamp: with HealthMax 200, a value of 0.25 gives Health 50, and a
        // value of 1.5 gives Health 300.
        set { this.Health = this.HealthMax * value; }
    }


    /// <summary>
    /// Looks up the sibling AttackCaster lazily and caches it; if the component is missing, the
    /// lookup repeats on every access.
    /// </summary>
    public AttackCaster HostAttackCaster
    {
        get
        {
            if (null == this.mAttackCaster)
            {
                this.mAttackCaster = this.GetComponent<AttackCaster>();
            }
            return this.mAttackCaster;
        }
    }

    #endregion


    #region functions

    /// <summary>
    /// 遭受攻击
    /// </summary>
    /// <param name="damage">伤害</param>
    public void CastDamage(Damage damage)
    {
        //战报回放时，英雄不会在被攻击后移除场景
        if (GameApp.BattleSystem.Player.IsRunning)
        {
            // During playback damage is driven by CastDamageForPlayback, so live damage is ignored
            // entirely.
            return;
        }

        // Assumes a BattleUnit on the same object; its Type picks the monster or building branches
        // below.
        BattleUnit host = this.GetComponent<BattleUnit>();

        // A protected monster skips everything, including the death check, so it cannot die from
        // this call.
        if ((BattleUnitType.Monster == host.Type) && (host.isProtected))
            return;


        // Positive damage is reduced by defense and floored at zero; negative values pass through
        // unchanged and heal. Example: 30 physical against 10 defense deals 20; -15 restores 15.
        float phyDamage = damage.PhysicalDamage > 0 ? Mathf.Max(0, damage.PhysicalDamage - this.PhysicalDefense) : damage.PhysicalDamage;
        // Same rule with magical defense. Example: 5 magical against 8 defense gives 0.
        float magDamage = damage.MagicalDamage > 0 ? Mathf.Max(0, damage.MagicalDamage - this.MagicalDefense) : damage.MagicalDamage;
        // Total of both parts. With 30 physical against 10 defense and 5 magical against 8 defense
        // the total is 20 + 0 = 20.
        float dmgValue = phyDamage + magDamage;
        // A zero total skips the health change, recording, bar refresh and hurt reaction, but the
        // death check below still runs.
        if (dmgValue != 0)
        {
            // Subtracting a negative total raises health, which is why the upper clamp follows.
            this.Health -= dmgValue;
            #region add for battleReport
            // Clamps to [0, HealthMax] since negative damage can push health past the maximum.
            if (this.Health > this.HealthMax)
            {
                this.Health = this.HealthMax;
            }
            if (this.Health < 0)
            {
                this.Health = 0;
            }
            // Records the raw total before clamping; CastDamageForPlayback subtracts and clamps
            // that value in the same way.
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
            {
                GameApp.BattleSystem.Recorder.Record_Damage(this, dmgValue);
            }
            #endregion
            if (null != this.mBloodbar)
            {
                // Bar shows only while the unit is damaged but still alive.
                this.mBloodbar.gameObject.SetActive(this.Health > 0 && this.Health < this.HealthMax);
                // The casts truncate, so 49.7 health shows as 49.
                this.mBloodbar.UpdateBlood((int)this.Health, (int)this.HealthMax);
            }

            // Monsters use the Damage as given, not the defense-reduced values. SwingingMace
            // buildings get no hurt reaction.
            if (BattleUnitType.Monster == host.Type)
            {
                this.OnMonsterDamage(damage);
            }
            else if ((BattleUnitType.Building == host.Type) && (host.HostFacility.FacilityTemplate.BuildType != EBuildingType.SwingingMace))
            {
                this.OnBuildingDamage();
            }
        }


        // Checked even when the damage was zero, so a unit whose health was already set to zero
        // dies here.
        if (this.Health <= 0)
        {
            // Disables AI and movement so the dead unit stops choosing targets and moving.
            AIAgent ai = this.GetComponent<AIAgent>();
            if (null != ai)
            {
                ai.enabled = false;
            }

            MovementAgent move = this.GetComponent<MovementAgent>();
            if (null != move)
            {
                move.enabled = false;
            }

            // Counts kills only for units that are not on sideB.
            if (host.Side != BattleUnitSide.sideB)
            {
                GameApp.BattleSystem.EnemyTargetKilled++;

                if (host.Type == BattleUnitType.Monster)
                {
                    // Assumes any monster-type host carries a Monster component.
                    Monster monster = host.GetComponent<Monster>();
                    // Units with an owner id are not counted, which undoes the increment just
                    // made.
                    if (monster.OwnerId != 0)
                    {
                        GameApp.BattleSystem.EnemyTargetKilled--;
                    }
                }
            }            

            if (BattleUnitType.Monster == host.Type)
            {
                this.OnMonsterDeath();
            }
            else if (BattleUnitType.Building == host.Type)
            {
                // For buildings this runs plunder, task points, destruction progress, the palace
                // check and camera shake.
                this.OnBuildingDeath();
            }

            // 播放死亡动画

            string playDeathAnimName = "Death1";
            // Monsters use the damage's death animation when one is set; buildings always record
            // the default name.
            if (BattleUnitType.Monster == host.Type)
            {
                
                if (!string.IsNullOrEmpty(damage.DeathAnim))
                {
                    playDeathAnimName = damage.DeathAnim;
                }
                Monster monster = this.GetComponent<Monster>();
                if (null != monster)
                {
                    bool isOnLine = (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online);
                    // Receives damage.DeathAnim as given, which may be null or empty, not the
                    // resolved playDeathAnimName.
                    monster.PlayDeathFx(damage.DeathAnim, isOnLine);
                    monster.PlayDeathSound(damage.DeathAnim);
                }
            }
            else if (BattleUnitType.Building == host.Type)
            {
                // Only a facility that resolves to a Building is destroyed and hidden; any other
                // facility stays active.
                Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject);
                Building building = facility as Building;
                if (null != building)
                {
                    building.Destroy();
                    building.PlayDeathSound(damage.DeathAnim);
                    // Deactivated after Destroy and the death sound are triggered.
                    this.gameObject.SetActive(false);
                }

            }
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
            {
                // Records the resolved animation name, which CastDeathForPlayback later plays for
                // monsters.
                GameApp.BattleSystem.Recorder.Record_Death(this, playDeathAnimName);
            }
        }
    }

    /// <summary>
    /// Applies a recorded total directly, with no defense, protection or death handling; death
    /// comes separately through CastDeathForPlayback.
    /// </summary>
    public void CastDamageForPlayback(float damageValue)
    {
        this.Health -= damageValue;
        if (this.Health > this.HealthMax)
        {
            this.Health = this.HealthMax;
        }
        if (this.Health < 0)
        {
            this.Health = 0;
        }
        if (null != this.mBloodbar)
        {
            this.mBloodbar.gameObject.SetActive(this.Health > 0 && this.Health < this.HealthMax);
            this.mBloodbar.UpdateBlood((int)this.Health, (int)this.HealthMax);
        }

        BattleUnit host = this.GetComponent<BattleUnit>();
        // Monsters bleed only for positive values. Buildings other than SwingingMace play Hurt
        // without the VoluntarilyQuit check or the plunder effects of the live path.
        if (BattleUnitType.Monster == host.Type)
        {
            Monster monster = this.GetComponent<Monster>();
            if (monster != null && damageValue > 0)
            {
                //damageValue < 0表示扫除障碍物 这时不能播受击动作
                monster.PlayBleedFx();
            }
        }
        else if ((BattleUnitType.Building == host.Type) && (host.HostFacility.FacilityTemplate.BuildType != EBuildingType.SwingingMace))
        {
            host.animation.wrapMode = WrapMode.Once;
            host.animation.CrossFadeQueued("Hurt", 0.4f, QueueMode.PlayNow);
        }
    }

    /// <summary>
    /// Plays a recorded death. Monsters stop moving, play the given animation and are destroyed
    /// later; buildings are destroyed and update the destruction progress.
    /// </summary>
    public void CastDeathForPlayback(string deathAnim)
    {
        BattleUnit host = this.GetComponent<BattleUnit>();
        if (BattleUnitType.Monster == host.Type)
        {
            Monster monster = this.GetComponent<Monster>();
            if (null != monster)
            {
                // Assumes the monster has a MovementAgent.
                monster.GetComponent<MovementAgent>().enabled = false;
                monster.animation.wrapMode = WrapMode.Once;
                monster.animation.PlayQueued(deathAnim, QueueMode.PlayNow);
                // Destroyed after 1.8 seconds so the death animation can play first.
                UnityEngine.Object.Destroy(monster.gameObject, 1.8f);
            }
        }
        else if (BattleUnitType.Building == host.Type)
        {
            Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject);
            Building building = facility as Building;
            if (null != building)
            {
                building.Destroy();
                this.gameObject.SetActive(false);

                // Destroying the palace ends the whole group: it sets the global flag and forces
                // progress to 1.
                if (facility.FacilityTemplate.BuildType == EBuildingType.Palace)
                {   //粮仓被破坏：整个建筑群死亡
                    CommonSettings.DestoryAllBuildings = true;
                    GameApp.BattleSystem.Context.IsEnemyPalaceDestroyed = true;
                    GameApp.BattleSystem.Context.DestoryPercent = 1.0f;
                }
                else
                {
                    // Looks up the facility again to subtract its DestroyWeight, the same
                    // accounting OnBuildingDeath does for live battles.
                    GameApp.BattleSystem.Context.AliveWightNum -= GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject).FacilityTemplate.DestroyWeight;
                    // Progress = 1 - alive weight / total weight. Example: total 200, alive 150
                    // after losses, gives 0.25.
                    GameApp.BattleSystem.Context.DestoryPercent = 1.0f - (float)GameApp.BattleSystem.Context.AliveWightNum / (float)GameApp.BattleSystem.Context.AllWightNum;
                }
            }
        }
    }

    #region hero useskill function

    /// <summary>
    /// Example: 1.3 is stored as 1, -0.2 as 0, and 0.4 unchanged.
    /// </summary>
    public void SetHeroEnergy(float num)
    {
        // Energy is kept within [0, 1]; a full value of exactly 1 is what triggers the hero skill.
        if (num >= 1f)
        {
            this.Energy = 1f;
        }
        else if (num <= 0f)
        {
            this.Energy = 0f;
        }
        else
        {
            this.Energy = num;
        }
    }

    public float GetHeroEnergy()
    {
        return this.Energy;
    }

    /// <summary>
    /// Goes through the HealthPercent setter, so the result is scaled by HealthMax and not clamped.
    /// </summary>
    public void SetHeroBloodPercent(float bloodPercent)
    {
        this.HealthPercent = bloodPercent;
    }

    public float GetHeroBloodPercent()
    {
        return this.HealthPercent;
    }

    /// <summary>
    /// Sets Health directly, without clamping or refreshing the blood bar.
    /// </summary>
    public void SetHeroBlood(float blood)
    {
        this.Health = blood;
    }

    public float GetHeroBlood()
    {
        return this.Health;
    }
    #endregion
    #endregion

    #region UnityEngine Events
    void Awake()
    {
        // Registration happens before Start, so the unit is listed even before its blood bar
        // exists.
        Instances.Add(this);
    }
    
	/// <summary>
	/// Creates the blood bar through the battle assist, passing whether the unit is on sideB. The
	/// bar starts hidden until damage shows it.
	/// </summary>
	void Start () {

        BattleUnit battleUnit = this.GetComponent<BattleUnit>();
        this.mBloodbar = GameApp.BattleSystem.Assist.InitBloodBar(battleUnit.Side == BattleUnitSide.sideB);
        // The bar follows the unit's head point.
        this.mBloodbar.transform.parent = battleUnit.HeadPoint.transform;
        this.mBloodbar.transform.localPosition = UnityEngine.Vector3.zero;
        mBloodbar.gameObject.SetActive(false);
    }

    void Update()
    {
        if (this.mBloodbar != null)
        {
            Vector3 barScale = this.mBloodbar.transform.localScale;
            // Keeps the bar's x scale sign matched to the unit's so a flipped unit does not mirror
            // the bar twice.
            barScale.x = (transform.localScale.x >= 0) ? Mathf.Abs(barScale.x) : -Mathf.Abs(barScale.x);
            this.mBloodbar.transform.localScale = barScale;
        }
    }
    /// <summary>
    /// Unregisters the component so Instances does not keep destroyed units.
    /// </summary>
    void OnDestroy()
    {
        Instances.Remove(this);
    }

    #endregion

    /// <summary>
    /// 怪物受到伤害
    /// </summary>
    /// <param name="damage"></param>
    private void OnMonsterDamage(Damage damage)
    {
        // Reads the original Damage, so a hit fully absorbed by defense can still bleed here.
        Monster monster = this.GetComponent<Monster>();
        // Only attacks dealing both positive physical and magical damage bleed and can trigger the
        // skill.
        if (null != monster && damage.MagicalDamage > 0 && damage.PhysicalDamage > 0)
        {
            monster.PlayBleedFx();

            #region add skill
            // The skill fires only for a Captain hero on SideA in an Online battle whose energy is
            // exactly 1, as SetHeroEnergy stores for any value of 1 or more.
            if (monster.Template.IsItHero
                && this.GetComponent<AttackTarget>().Energy == 1f
                && GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online
                && monster.GetComponent<BattleUnit>().Side == BattleUnitSide.SideA
                && this.GetComponent<Monster>().Template.HeroType == EHeroType.Captain)
            {
                GameApp.BattleSystem.CheckSkillTypeAndAddSkill(this.GetComponent<Monster>(), 0);
                // Energy is reset after the skill so it fires once per full charge.
                this.GetComponent<AttackTarget>().SetHeroEnergy(0f);
                if (GameApp.BattleSystem.Context.Settlement != null)
                {
                    if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                        GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                    {
                        // The skill is recorded for Online and NpcAttack battles only.
                        GameApp.BattleSystem.Recorder.RecordHeroSkill(EHeroType.Captain, 1);
                    }
                }
            }
            #endregion
        }
    }
    /// <summary>
    /// 建筑物受到伤害
    /// </summary>
    private void OnBuildingDamage()
    {
        // Plays Hurt once, or Stand while the battle is being voluntarily quit.
        base.animation.wrapMode = WrapMode.Once;
        if (GameApp.BattleSystem.Context.VoluntarilyQuit)
        {
            base.animation.Play("Stand");
        }
        else
        {
            base.animation.CrossFadeQueued("Hurt", 0.4f, QueueMode.PlayNow);
        }
        //受到伤害时产生金币、食物
        if (this.GoldAmount > 0)
        {      
            // The prefab name is the base name plus a random suffix of 1, 2 or 3.
            string goldEffect = "Goldwine";
            // Range with ints excludes the upper bound, so the suffix is 1, 2 or 3.
            goldEffect += UnityEngine.Random.Range(1, 4);
            GameObject effectObj = GameApp.InstantiatePrefab("Effect/Prefabs/" + goldEffect);
            if (effectObj != null)
            {
                // Placed 5 units below the unit's head point; a CoinFx component is added to each
                // spawned effect.
                effectObj.transform.position = this.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                effectObj.AddComponent<CoinFx>();
            }
        }
        if (this.MeatAmount > 0)
        {
            // Meat uses the same random suffix, placement and CoinFx as gold.
            string FoodEffect = "Liqueur";
            FoodEffect += UnityEngine.Random.Range(1, 4);
            GameObject effectObj = GameApp.InstantiatePrefab("Effect/Prefabs/" + FoodEffect);
            if (effectObj != null)
            {
                effectObj.transform.position = this.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                effectObj.AddComponent<CoinFx>();
            }
        }

        // The palace flag is set once on first damage and then no longer checked.
        if (!GameApp.BattleSystem.IsEnemyPalaceDamaged)
        {
            BattleUnit host = this.GetComponent<BattleUnit>();
            // The palace is identified by comparing template ids with the current town's palace.
            if (host.TemplateId == GameApp.GameWorld.CurrentTown.Palace.FacilityTemplate.TemplateID)
            {
                GameApp.BattleSystem.IsEnemyPalaceDamaged = true;
            }
        }
    }
   
    /// <summary>
    /// 怪物死亡
    /// </summary>
    private void OnMonsterDeath()
    {       
       
    }

    /// <summary>
    /// 建筑物死亡
    /// </summary>
    private void OnBuildingDeath()
    {
        // Destroy-building task points are added only in Online battles, keyed by the facility
        // template's type.
        if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
        {
            GameApp.TaskSystem.AddPoint(ETaskType.DestroyBuilding,
                                    GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject).FacilityTemplate.Type, 1); 
        }
       
        //结算掠夺
        GameApp.BattleSystem.Plunder(this);

        // Each destroyed building removes its weight from the alive total before the progress
        // ratio is recomputed.
        GameApp.BattleSystem.Context.AliveWightNum -= GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject).FacilityTemplate.DestroyWeight;
        // Example: with AllWightNum 200 and AliveWightNum 150 after this subtraction, progress is
        // 0.25.
        GameApp.BattleSystem.Context.DestoryPercent = 1.0f - (float)GameApp.BattleSystem.Context.AliveWightNum / (float)GameApp.BattleSystem.Context.AllWightNum;


        // Counted for every building that dies through CastDamage, whatever its side.
        GameApp.BattleSystem.EnemyBuildingKilled++;
        // DestoryPalace runs at most once, guarded by IsEnemyPalaceDestroyed, and only when this
        // building is the palace.
        if (!GameApp.BattleSystem.IsEnemyPalaceDestroyed)
        {
            BattleUnit host = this.GetComponent<BattleUnit>();
            if (host.TemplateId == GameApp.GameWorld.CurrentTown.Palace.FacilityTemplate.TemplateID)
            {   //粮仓被破坏：整个建筑群死亡
                GameApp.BattleSystem.DestoryPalace();
            }
        }

        // A third lookup of the same facility, used for its ShakeID.
        Facility hostFacility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.gameObject);

        //增加建筑摇晃
        if(hostFacility.FacilityTemplate.ShakeID !=0)
        {
            // A new shake component is added each time, and the value read back is the first one
            // on the camera, which may be an older component.
            ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
            XShake _xShake =ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
            // Each shake field calls GetShakeLevelInfo again with the same ShakeID.
            _xShake.TimeLength = ShakeInfo.GetShakeLevelInfo(hostFacility.FacilityTemplate.ShakeID).TimeLength;
            _xShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(hostFacility.FacilityTemplate.ShakeID).ShakeRange;
            _xShake.Frequency  = ShakeInfo.GetShakeLevelInfo(hostFacility.FacilityTemplate.ShakeID).Frequency;
            _xShake.Damping = ShakeInfo.GetShakeLevelInfo(hostFacility.FacilityTemplate.ShakeID).Damping;
        }
    }
}
