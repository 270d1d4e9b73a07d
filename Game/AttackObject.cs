/*
 * Base class for one attack from a caster to a target. It holds the attack's template, its
 * parameter tables and its current stage, and offers shared helpers that subclasses call from
 * their stage hooks. The stage field only records where the attack is: each subclass moves it
 * forward by calling GoToStage from Start and the Before/Do methods, and DoStop resets it to None.
 * The helpers cover splash target selection through the caster's AIAgent, attack animation, effect
 * and sound spawning, validity checks for caster and target, bullet aim points, knockback, and
 * applying direct and splash damage with buffs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public class AttackObject
{
    /// <summary>
    /// Separator for lists of alternative names inside one string, used by PickRandomName for
    /// effect and audio entries.
    /// </summary>
    protected const char msNamesSplitor = ',';
    /// <summary>
    /// 攻击特性列表(攻击特性列表主要是Buff、Debuff、效果类型(蒸馏成目标的当前血量，释放成自身成双倍)
    /// </summary>
    public XTable Attribute;
    /// <summary>
    /// 攻击模板
    /// </summary>
    public AttackTemplate Template;
    /// <summary>
    /// 攻击参数(攻击参数主要是，投石机等远程攻击时，弹道的速度、加速度、半径；远程攻击(近距离攻击)时，扩散攻击的距离；连环闪电弹射的距离等等)
    /// </summary>
    public XTable AttackParam;
    /// <summary>
    /// 当前攻击所处阶段
    /// </summary>
    private AttackStage mStage;
    /// <summary>
    /// 攻击者
    /// </summary>
    protected AttackCaster mCaster;
    /// <summary>
    /// 被攻击的目标
    /// </summary>
    protected AttackTarget mTarget;
    /// <summary>
    /// 当前播放的攻击音效的索引
    /// </summary>
    private int mCurrentPlayingAudioIndex;
    /// <summary>
    /// 当前播放的攻击特效的索引
    /// </summary>
    private int mCurrentPlayingEffectIndex;
    /// <summary>
    /// 初始化一个攻击对象的数据
    /// </summary>
    /// <param name="caster">攻击施加者：防御塔、角色</param>
    /// <param name="target">攻击接受者</param>
    public AttackObject(AttackCaster caster, AttackTarget target)
    {
        mStage = AttackStage.None;
        mCaster = caster;
        mTarget = target;
        // Both indices start at -1 because PlayAttackEffect and PlayAttackAudio increment before
        // reading, so the first call uses entry 0.
        mCurrentPlayingAudioIndex = -1;
        mCurrentPlayingEffectIndex = -1;
    }
    /// <summary>
    /// 当前攻击所处阶段
    /// </summary>
    public AttackStage Stage
    {
        get { return mStage; }
    }
    /// <summary>
    /// 攻击者
    /// </summary>
    public AttackCaster Caster
    {
        get { return mCaster; }
    }
    /// <summary>
    /// 攻击目标
    /// </summary>
    public AttackTarget Target
    {
        get { return mTarget; }
    }
    /// <summary>
    /// Stage hooks are empty by default. A subclass overrides the ones its own stage sequence uses
    /// and moves on with GoToStage.
    /// </summary>
    public virtual void Start() { }
    public virtual void BeforeReady(float elapse) { }
    public virtual void DoReady(float elapse) { }

    public virtual void BeforeFly(float elapse) { }
    public virtual void DoFly(float elapse) { }

    public virtual void BeforeHit(float elapse) { }
    public virtual void DoHit(float elapse) { }

    public virtual void BeforeStop() { }
    /// <summary>
    /// The default stop only resets the stage to None. Overrides that spawn objects also destroy
    /// them here.
    /// </summary>
    public virtual void DoStop() { GoToStage(AttackStage.None); }

    #region
    /// <summary>
    /// 切换当前阶段
    /// </summary>
    /// <param name="stage"></param>
    public void GoToStage(AttackStage stage)
    {
        mStage = stage;
    }

    /// <summary>
    /// 选择溅射目标，有溅射的attackObject需要重写这个函数
    /// </summary>
    /// <param name="pos">攻击的位置</param>
    /// <returns>
    /// 返回选择到的所有AttackTarget
    /// </returns>
    public List<AttackTarget> SelectSplashTargets(Vector2 pos)
    {
        // Uses the template's DamageRadius as the range for the Vector2 overload.
        return SelectSplashTargets(pos, Template.DamageRadius);
    }
    public List<AttackTarget> SelectSplashTargets(float p, float range, int R)
    {
        // Each overload delegates to the caster's AIAgent and returns null when the caster has
        // none, so callers must check for null before iterating.
        AIAgent aiAgent = mCaster.GetComponent<AIAgent>();
        if (aiAgent != null) { return aiAgent.SelectSplashTargets(p, range, R); }
        return null;
    }
    public List<AttackTarget> SelectSplashTargets(Vector2 p1, Vector2 p2, float range)
    {
        AIAgent aiAgent = mCaster.GetComponent<AIAgent>();
        if (aiAgent != null) { return aiAgent.SelectSplashTargets(p1, p2, range); }
        return null;
    }
    public List<AttackTarget> SelectSplashTargets(Vector2 pos, float range)
    {
        AIAgent aiAgent = mCaster.GetComponent<AIAgent>();
        if (aiAgent != null) { return aiAgent.SelectSplashTargets(pos, range); }
        return null;
    }

    public List<AttackTarget> SelectSplashTargets(int row, int col)
    {
        AIAgent aiAgent = mCaster.GetComponent<AIAgent>();
        if (aiAgent != null) { return aiAgent.SelectSplashTargets(row, col); }
        return null;
    }

    public List<AttackTarget> SelectSplashTargets(Vector2 p, float range, int row, int col)
    {
        AIAgent aiAgent = mCaster.GetComponent<AIAgent>();
        if (aiAgent != null) { return aiAgent.SelectSplashTargets(p, range, row, col); }
        return null;
    }
    #endregion
    #region

    public void PlayAttackAnim(Animation animation, WrapMode mode = WrapMode.Once, bool isCrossFade = true)
    {
        List<string> attackAnimNames = new List<string>();
        // The animation's object must carry a BattleUnit, or this lookup throws. Monsters choose
        // between two attack clips; every other unit type uses Attack1 only.
        if (animation.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
        {
            attackAnimNames.Add("Attack1");
            attackAnimNames.Add("Attack2");
        }
        else
        {
            attackAnimNames.Add("Attack1");
        }
        if (attackAnimNames.Count > 0)
        {
            int animIndex;
            if (attackAnimNames.Count > 1)
            {
                // A roll of at most 0.7 picks Attack1, so monsters play Attack1 about 70% of the
                // time and Attack2 otherwise.
                float rand = UnityEngine.Random.Range(0f, 1f);
                if (rand <= 0.7f)
                    animIndex = 0;
                else
                    animIndex = 1;
            }
            else
                animIndex = 0;
            if (isCrossFade)
            {
                animation.CrossFade(attackAnimNames[animIndex]);
            }
            else
            {
                animation.Play(attackAnimNames[animIndex]);
            }
            // The wrap mode is set after the clip starts. With the default Once, the attack clip
            // stops at its end.
            animation.wrapMode = mode;
        }
    }

    public void PlayCasterStandWhenNothingPlay()
    {
        PlayCasterLoopWhenNothingPlay(BattleUnitAction.Stand);
    }

    public void PlayCasterLoopWhenNothingPlay(BattleUnitAction battleUnitAction)
    {
        // Skipped when the caster is gone or its host target has no health left.
        if (IsValidCasterBattleUnit(mCaster))
        {
            // The clip name is the enum value's name, e.g. BattleUnitAction.Stand plays the clip
            // named Stand.
            mCaster.animation.CrossFade(battleUnitAction.ToString());
            mCaster.animation.wrapMode = WrapMode.Loop;
        }
    }

    public string PickRandomName(string names)
    {
        // For "a,b,c" one of the three names is returned with equal chance, since the integer
        // Random.Range excludes its upper bound. A string without a comma returns itself.
        string[] allname = names.Split(new char[] { msNamesSplitor });
        return allname[UnityEngine.Random.Range(0, allname.Length)];
    }

    public GameObject CreateSelfPlayEffect(string effectName)
    {
        // Effect names may list several comma-separated prefabs; one is chosen at random and
        // loaded from Effect/Prefabs.
        return GameApp.InstantiatePrefab("Effect/Prefabs", PickRandomName(effectName));
    }

    protected GameObject CreateSelfPlayEffect(string effectName, Vector3 position)
    {
        // The depth is forced to the hit layer before placement, whatever z the caller passed.
        position.z = CommonSettings.ZDepthBulletHit;
        GameObject go = CreateSelfPlayEffect(effectName);
        if (go == null)
        {
            // An empty placeholder is used when no prefab is instantiated, so callers always
            // receive an object they can position, track and later destroy.
            go = new GameObject("Invisible Hit");
        }
        go.transform.position = position;
        AnimationController ac = go.gameObject.GetComponent<AnimationController>();
        if (ac != null && ac.AutoPlayClip != null)
        {
            // If the effect has an auto-play clip, the sound with the same name is played
            // alongside it.
            GameApp.PlaySound(ac.AutoPlayClip.name);
        }
        return go;
    }
    #endregion
    #region
    /// <summary>
    /// 检查时候为有效的BattleUnit单位
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public bool IsValidTargetBattleUnit(AttackTarget target)
    {
        // A target counts as valid only when it exists, has health above zero and carries a
        // BattleUnit.
        if (target == null || target.Health <= 0) return false;
        BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
        if (null == battleUnit) { return false; }
        return true;
    }

    public bool IsValidCasterBattleUnit(AttackCaster caster)
    {
        if (caster == null) return false;
        BattleUnit battleUnit = caster.gameObject.GetComponent<BattleUnit>();
        if (null == battleUnit) { return false; }
        // A caster whose host target has no health left is treated as invalid, so the
        // validity-checked steps that follow end or skip the attack.
        if (battleUnit.HostAttackTarget != null && battleUnit.HostAttackTarget.Health <= 0) { return false; }
        return true;
    }

    public virtual bool IsInvalidAttackObjectGotoStage(AttackStage stage)
    {
        // Returns true after jumping to the given stage if either side is invalid. Subclasses call
        // it at the top of event handlers to abort, usually with AttackStage.End.
        if (!IsValidCasterBattleUnit(mCaster))
        {
            GoToStage(stage);
            return true;
        }
        if (!IsValidTargetBattleUnit(mTarget))
        {
            GoToStage(stage);
            return true;
        }
        return false;
    }

    public virtual bool IsInvalidCasterGotoStage(AttackStage stage)
    {
        // Same as above, but checks only the caster, for attacks that can go on without a live
        // target.
        if (!IsValidCasterBattleUnit(mCaster))
        {
            GoToStage(stage);
            return true;
        }
        return false;
    }
    /// <summary>
    /// 计算攻击点，确保个个攻击目标再目标上的攻击点不在一个地方
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    protected virtual UnityEngine.Vector3 LocateBulletTargetPoint(AttackTarget target)
    {
        // Invalid targets yield Vector3.zero rather than a position, so callers should validate
        // the target first.
        if (!IsValidTargetBattleUnit(target)) { return Vector3.zero; }
        // 如果目标并非是BattleUnit
        BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
        if (battleUnit == null)
        { return target.transform.position; }
        // 最远边境内随机一个点
        float x = UnityEngine.Random.Range(battleUnit.LeftTopPoint.transform.position.x, battleUnit.RightBottomPoint.transform.position.x);
        float y = UnityEngine.Random.Range(battleUnit.RightBottomPoint.transform.position.y, battleUnit.LeftTopPoint.transform.position.y);
        return new Vector3(x, y, CommonSettings.ZDepthBullet);
    }


    /// <summary>
    /// 对目标施加击退力，军队单位只在水平方向被击退
    /// </summary>
    /// <param name="target"></param>
    /// <param name="hitForceOriginPoint"></param>
    public virtual void HitForceOnTarget(AttackTarget target, UnityEngine.Vector2 hitForceOriginPoint)
    {
        if (!IsValidTargetBattleUnit(target)) return;
        // Here direction ends up as either None or Horizontal. The other enum cases in the switch
        // share the radial or fixed-vector formulas.
        ESpecifyDirection direction = ESpecifyDirection.None;
        BattleUnit battleUnit = target.GetComponent<BattleUnit>();
        if (battleUnit == null) return;
        // Land units are pushed only horizontally; flying ones radially from the origin.
        if (battleUnit.Group == BattleUnitGroup.Land)
        { direction = ESpecifyDirection.Horizontal; }

        UnityEngine.Vector2 hitForceVec = UnityEngine.Vector2.zero;
        switch (direction)
        {
            case ESpecifyDirection.None:
            case ESpecifyDirection.LeftHand:
            case ESpecifyDirection.RightHand:
                hitForceVec = target.transform.position - new UnityEngine.Vector3(hitForceOriginPoint.x, hitForceOriginPoint.y, 0);
                break;
            case ESpecifyDirection.Horizontal:
                // Using the target's own y removes the vertical component. For example, a target
                // at (5,3) hit from origin x 2 gives (3,0), a push straight to the right.
                hitForceVec = target.transform.position - new UnityEngine.Vector3(hitForceOriginPoint.x, target.transform.position.y, 0);
                break;
            case ESpecifyDirection.Vertical:
                hitForceVec = new UnityEngine.Vector2(0, 1);
                break;
            default:
                break;
        }
        // Knockback is the template force minus the target's weight. With Force 10 and Weight 4
        // the target moves 6 units along the normalized direction; a weight at or above the force
        // gives no movement.
        float forceValue = Template.Force - target.Weight;
        if (forceValue <= 0)
        {
            return;
        }
        // If the target sits exactly on the origin, the direction is zero and normalizing keeps it
        // zero, so nothing moves.
        Vector2 newPosition = hitForceVec.normalized * forceValue * 1.0f;
        target.transform.position += new UnityEngine.Vector3(newPosition.x, newPosition.y, 0);
    }

    protected void DamageOnTarget(AttackTarget target, UnityEngine.Vector2 hitForceOriginPoint)
    {
        if (IsValidTargetBattleUnit(target))
        {
            // The template buff is applied to the target before any damage is cast.
            GameApp.GameWorld.AddBuff(target.gameObject, Template.Buff);
            // Buff additions are recorded only for online and NPC battles when a buff id is set.
            if (GameApp.BattleSystem.Context.Settlement != null && Template.Buff != 0)
            {
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online
                    || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense
                    || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                {
                    GameApp.BattleSystem.Recorder.Record_BuffAdd(target, Template.TemplateID);
                }
            }
            // Damage is the template's base values plus the caster's own stats while the caster is
            // still valid. For example, template physical 20 and caster physical 15 give 35; an
            // invalid caster contributes only the template part.
            Damage damage = new Damage();
            damage.PhysicalDamage = Template.PhysicalDamage;
            damage.MagicalDamage = Template.MagicDamage;
            damage.DeathAnim = Template.DeathAnim;
            damage.DamageCaster = mCaster;
            if (IsValidCasterBattleUnit(mCaster))
            {
                damage.PhysicalDamage += mCaster.PhysicalDamage;
                damage.MagicalDamage += mCaster.MagicalDamage;
            }
            // Knockback runs before CastDamage, while the target is still known to be valid.
            HitForceOnTarget(target, hitForceOriginPoint);
            target.CastDamage(damage);
        }
    }

    protected void DamageOnSplashTargets(Vector3 hitForceOriginPoint, float radius)
    {
        // A radius of zero or less turns splash off entirely.
        if (radius <= 0) { return; }
        List<AttackTarget> splashTargets = SelectSplashTargets(hitForceOriginPoint, radius);
        if (splashTargets == null) { return; }
        for (int i = 0; i < splashTargets.Count; i++)
        {
            if (IsValidTargetBattleUnit(splashTargets[i]))
            {
                GameApp.GameWorld.AddBuff(splashTargets[i].gameObject, Template.SplashBuff);
                Damage damage = new Damage();
                // With SplashDamagePercent at 0, the template's splash values are used. Otherwise
                // physical damage is the caster's physical damage scaled by that setting, and
                // magical splash damage is left unset.
                if (CommonSettings.SplashDamagePercent == 0)
                {
                    damage.PhysicalDamage = Template.SplashPhysicalDamage;
                    damage.MagicalDamage = Template.SplashMagicDamage;
                }
                else
                {
                    damage.PhysicalDamage = mCaster.PhysicalDamage * CommonSettings.SplashDamagePercent;
                }
                damage.DeathAnim = Template.DeathAnim;
                damage.DamageCaster = mCaster;
                // Each splash target is pushed away from the hit point, not from the caster.
                HitForceOnTarget(splashTargets[i], hitForceOriginPoint);
                splashTargets[i].CastDamage(damage);
            }
        }
    }

    protected GameObject PlayAttackEffect(Vector3 position)
    {
        // Each call moves to the next entry of Template.Effects. Once the list is exhausted the
        // name stays empty, but an object is still created at the position.
        mCurrentPlayingEffectIndex++;
        string effectName = string.Empty;
        if (mCurrentPlayingEffectIndex < Template.Effects.Count)
        { effectName = Template.Effects[mCurrentPlayingEffectIndex]; }
        return CreateSelfPlayEffect(effectName, position);
    }

    protected void PlayAttackAudio(string message)
    {
        // Each call plays the next entry of Template.Audios, picking at random among its
        // comma-separated names. Calls past the end of the list play nothing.
        mCurrentPlayingAudioIndex++;
        if (mCurrentPlayingAudioIndex >= Template.Audios.Count) return;
        string newMessage = PickRandomName(Template.Audios[mCurrentPlayingAudioIndex]);
        if (!string.IsNullOrEmpty(newMessage))
        {
            GameApp.PlaySound(newMessage);
        }
    }

    #endregion

    #region 增加屏幕震动效果
    public void DoShake()
    {
        // A ShakeID of 0 means no shake. Otherwise an XShake is added to the camera object and
        // configured from the shake level table for that id.
        if (Template.ShakeID != 0)
        {
            ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
            XShake xShake = ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
            xShake.TimeLength = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).TimeLength;
            xShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).ShakeRange;
            xShake.Frequency = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).Frequency;
            xShake.Damping = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).Damping;
        }
    }

    #endregion
}
