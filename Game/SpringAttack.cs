/*
 * Runs a knock-away attack that waits a configured delay, plays the caster's animation, and on the
 * animation's focus event launches chosen units along parabolas toward random points below the
 * screen. Stages advance Start, BeforeReady, Ready, then Fly, Hit and End. GetAllTargets either
 * selects live splash targets and records them, or reuses the recorded list in replay battles. It
 * builds one ParabolaFlyAgent per launched unit. DoFly steps every agent and deals lethal damage
 * once all have arrived. The lists created in Start are shared by GetAllTargets, DoFly and DoStop,
 * so Start must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 弹起的攻击类
/// </summary>
class SpringAttack : AttackObject
{
    /// <summary>
    /// 敌人退出屏幕的判断值
    /// </summary>
    public const float UnvisibleBottomY = -100;
    /// <summary>
    /// 敌人飞离的参考距离
    /// </summary>
    public const float BounceXDistance = 40.0f;
    /// <summary>
    /// 敌人弹起所用的最小时间
    /// </summary>
    private float mMinFlyTime;
    /// <summary>
    /// 敌人弹起所用的最大时间
    /// </summary>
    private float mMaxFlyTime;
    /// <summary>
    /// 对比的最大距离
    /// </summary>
    private float mMaxReferenceDistance;
    /// <summary>
    /// 抛物线的弯曲形状
    /// </summary>
    private float mBulge;
    /// <summary>
    /// 动作实际开始时间
    /// </summary>
    private float mStartTime;
    /// <summary>
    /// 硬直时间
    /// </summary>
    private float mDelay;
    ///<summary>
    /// 弹飞的敌人的列表
    /// </summary>
    private List<AttackTarget> mBounceTargets;
    /// <summary>
    /// The units actually launched: splash targets whose Weight is at most 20, or the recorded list
    /// in replay battles.
    /// </summary>
    private List<AttackTarget> mTempBounceTargets;
    /// <summary>
    /// 每个敌人的飞行代理(敌人弹飞所需的数据)的列表
    /// </summary>
    private List<ParabolaFlyAgent> mParabolaFlyAgents;


    /// <summary>
    /// 构造的时候加载数据
    /// </summary>
    /// <param name="caster">施法者</param>
    /// <param name="target">默认的目标</param>
    public SpringAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    /// <summary>
    /// 攻击开始
    /// </summary>
    public override void Start()
    {
        // 先执行公共的方法
        base.Start();

        // 跳到硬直阶段
        this.GoToStage(AttackStage.BeforeReady);

        // 加载参数
        this.AttackParam = this.Template.AttackParamTable;

        // The fly time is later scaled linearly between these two bounds by horizontal distance.
        this.mMinFlyTime = this.AttackParam.Float("MinFlyTime");
        this.mMaxFlyTime = this.AttackParam.Float("MaxFlyTime");
        this.mDelay = this.AttackParam.Float("Delay");

        // Horizontal distances at or beyond MaxReferenceDistance get the full MaxFlyTime, and
        // Bulge sets how high each arc rises above the caster.
        this.mMaxReferenceDistance = this.AttackParam.Float("MaxReferenceDistance");
        this.mBulge = this.AttackParam.Float("Bulge");

        // These lists are created here because DoFly and DoStop iterate them without creating
        // them.
        this.mParabolaFlyAgents = new List<ParabolaFlyAgent>();
        this.mTempBounceTargets = new List<AttackTarget>();

        // The delay in BeforeReady is measured from this timestamp using Time.time, not from the
        // accumulated elapse values.
        this.mStartTime = Time.time;
    }
    /// <summary>
    /// 硬直阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void BeforeReady(float elapse)
    {
        // An invalid caster sends the attack straight to End.
        if (IsInvalidCasterGotoStage(AttackStage.End))
            return;
        // 只有经过指定的硬直时间后才开始动作
        if (Time.time - this.mStartTime < this.mDelay)
            return;

        // 播放动画
        PlayAttackAnim(mCaster.animation, WrapMode.Once, true);

        // 在攻击过程中执行Focas事件帧
        AnimationController animController = mCaster.gameObject.GetComponent<AnimationController>();
        // With no AnimationController the focus event can never arrive, so the stage is left
        // unchanged.
        if (null == animController)
            return;
        // Assigning the handler replaces any handler already on the controller rather than adding
        // to it.
        animController.OnAnimEvent = new AnimationController.AnimEventHandler(this.AnimFocusEvent);
        this.GoToStage(AttackStage.Ready);
    }

    /// <summary>
    /// 就绪阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void DoReady(float elapse)
    {
        if (IsInvalidCasterGotoStage(AttackStage.End))
            return;
    }

    /// <summary>
    /// 动画的Focus事件发生时触发
    /// </summary>
    /// <param name="message">消息</param>
    public virtual void AnimFocusEvent(AnimationState anim, string message)
    {
        if (IsInvalidCasterGotoStage(AttackStage.End))
            return;

        // Messages are matched by prefix, and only the focus event selects and launches targets
        // and moves to Fly.
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            GetAllTargets();
            this.GoToStage(AttackStage.Fly);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            this.PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
            BattleUnit source = mCaster.GetComponent<BattleUnit>();
            // Effects are skipped when the frame rate is at or below the optimization threshold.
            if (null != source && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                PlayAttackEffect(source.AttackPoint.transform.position);
            }
        }
    }

    /// <summary>
    /// 获取受影响的目标在相对于施法者的位置
    /// </summary>
    public void GetAllTargets()
    {
        BattleUnit source = mCaster.GetComponent<BattleUnit>();

        if (null == source)
            return;
        // With no Settlement no targets are chosen, and mTempBounceTargets stays the empty list
        // from Start.
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            if (GameApp.BattleSystem.Context.Settlement.BattleType != EBattleType.Replay)
            {
                // Only units with Weight of 20 or less are launched. Heavier ones are selected but
                // left alone.
                mBounceTargets = this.SelectSplashTargets(source.PosR, source.PosC);
                for (int i = 0; i < mBounceTargets.Count; i++)
                {
                    if (mBounceTargets[i].Weight <= 20)
                    {
                        mTempBounceTargets.Add(mBounceTargets[i]);
                    }
                }
                ////战报记录飞人单位
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                {
                    // These battle types record the launched units so that a replay can reproduce
                    // the same set.
                    GameApp.BattleSystem.Recorder.Record_SpringAttack(mTempBounceTargets);
                }
            }
            else
            {
                // In a replay the recorded list itself becomes mTempBounceTargets, so the Clear in
                // DoStop empties that same list object.
                mTempBounceTargets = GameApp.BattleSystem.Player.mSpringTargets;
            }
        }

        if (mTempBounceTargets != null)
        {
            for (int i = 0; i < mTempBounceTargets.Count; i++)
            {
                //移除HeroType标记
                if (mTempBounceTargets[i].GetComponent<Monster>().Template.IsItHero)
                {
                    // A hero that is launched loses its entry in the shared hero dictionary.
                    Monster.AttackHeroDic.Remove(mTempBounceTargets[i].GetComponent<Monster>().Template.HeroType);
                }
                
                // The landing x is a random value between -40 and 40 added to the caster's x.
                float randomX = UnityEngine.Random.Range(-BounceXDistance, BounceXDistance) + mCaster.transform.position.x;
                // The landing point is always at y -100, below the screen, and z -350.
                Vector3 destination = new Vector3(randomX, UnvisibleBottomY, -350);
                // The flight offset is taken from the caster's position, not the target's.
                Vector3 farAway = destination - this.mCaster.transform.position;
                float flyTime = 0;

                // The descent height is the drop to the landing y plus the rise. For example, a
                // caster at y 50 with Bulge 30 gives |−150| + 30 = 180.
                float targetBulge = Mathf.Abs(farAway.y) + this.mBulge;
                if(Mathf.Abs(farAway.x) > this.mMaxReferenceDistance)
                {
                    flyTime = this.mMaxFlyTime;
                }
                else
                {
                    // Example: min 1, max 2, reference 100 and |x| = 25 give (2 − 1)·25/100 + 1 =
                    // 1.25 seconds.
                    flyTime = (this.mMaxFlyTime - this.mMinFlyTime) * Mathf.Abs(farAway.x) / this.mMaxReferenceDistance + this.mMinFlyTime;
                }
                // This is the acceleration g for which rising Bulge and then falling targetBulge
                // takes exactly flyTime, since √(2a/g) + √(2b/g) = t gives g = 2(√a + √b)²/t².
                // Example: a = 4, b = 16 and t = 2 give g = 2·36/4 = 18.
                float targetFlySpeed = 2 * (this.mBulge + targetBulge + 2 * Mathf.Sqrt(this.mBulge * targetBulge)) / (flyTime * flyTime);
                // This is the fall time from the peak. With the example above it is √(32/18) ≈
                // 1.33 s, and the rise time is √(8/18) ≈ 0.67 s, summing to 2.
                float syncFlyTime = Mathf.Sqrt(2 * targetBulge / targetFlySpeed);

                AttackTarget target = mTempBounceTargets[i];

                MovementAgent sMoveAgent = target.transform.GetComponent<MovementAgent>();
                // Movement is switched off for the flight.
                sMoveAgent.enabled = false;

                // 停止可能正在执行的动作，禁止再执行新的
                target.animation.Stop();

                // The launched unit spins on a looping Rotate animation.
                target.animation.CrossFade(BattleUnitAction.Rotate.ToString());
                target.animation.wrapMode = WrapMode.Loop;

                target.GetComponent<Monster>().ShowCharacterShadow(false);

                // Health is zeroed at launch, while the actual kill damage comes later in DoFly.
                target.Health = 0;
                if(target.GetComponent<Monster>().Template.IsItHero)
                {
                    target.GetComponent<AttackTarget>().SetHeroBloodPercent(0);
                }

                AnimationController animControl = target.transform.GetComponent<AnimationController>();
                // The test uses the absolute landing x, not the random offset, and a negative
                // value flips the playback speed sign.
                if (randomX < 0)
                    animControl.Speed = animControl.Speed *(-1);


                ParabolaFlyAgent flyAgent = new ParabolaFlyAgent(this.mBulge, targetBulge, syncFlyTime, flyTime, farAway, destination, target.gameObject);
                this.mParabolaFlyAgents.Add(flyAgent);
            }
        }
    }
    /// <summary>
    /// 攻击飞行阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void DoFly(float elapse)
    {
        // With no agents this stays true, so the attack goes to Hit on the first Fly frame.
        bool isAllFinished = true;
        for(int i=0; i<mParabolaFlyAgents.Count;i++)
        {
            mParabolaFlyAgents[i].DoFly(elapse);
            isAllFinished = isAllFinished && mParabolaFlyAgents[i].ReachTarget;
        }

        // Damage is applied on the single frame when every agent has reached its target, and the
        // move to Hit below keeps it from repeating.
        if (isAllFinished && (mBounceTargets != null))
        {
            for (int i = 0; i < mTempBounceTargets.Count; i++)
            {
                DamageOnTarget(mTempBounceTargets[i]);
            }

        }
        if (isAllFinished)
            this.GoToStage(AttackStage.Hit);
    }

    /// <summary>
    /// 攻击结束阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void DoHit(float elapse)
    {
        // The attack ends only after the caster's animation has stopped playing.
        if (IsValidCasterBattleUnit(mCaster))
        {
            if (!mCaster.animation.isPlaying)
                this.GoToStage(AttackStage.End);
        }
    }

    /// <summary>
    /// 清除工作
    /// </summary>
    public override void DoStop()
    {
        // Launched units are destroyed outright, then both lists are emptied.
        for (int i = 0; i < this.mTempBounceTargets.Count; i++)
        {
            // 清除预制体产生的游戏对象
            if (this.mTempBounceTargets[i] != null)
            {
                UnityEngine.Object.Destroy(this.mTempBounceTargets[i].gameObject);
            }
        }
        if (this.mBounceTargets != null)
        {
            this.mBounceTargets.Clear();
        }
        if (this.mTempBounceTargets != null)
        {
            this.mTempBounceTargets.Clear();
        }
    }

    /// <summary>
    /// 对指定的目标造成伤害
    /// </summary>
    /// <param name="target">目标</param>
    protected void DamageOnTarget(AttackTarget target)
    {
        if (IsValidTargetBattleUnit(target))
        {
            Damage damage = new Damage();

            // Maximum values are used so that the hit is lethal whatever the target's defences.
            damage.PhysicalDamage = float.MaxValue;
            damage.MagicalDamage = float.MaxValue;
            
            damage.DeathAnim = this.Template.DeathAnim;
            damage.DamageCaster = this.mCaster;
            target.CastDamage(damage);
        }
    }
}
