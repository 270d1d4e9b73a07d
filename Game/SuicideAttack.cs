/*
 * Runs a self-destruct attack in which the caster turns toward its target and plays its animation.
 * On the animation's focus event it damages the main target and everything within the damage
 * radius, then damages itself and forces its health to zero. The hit effect created at that moment
 * is tracked. DoHit keeps the caster's children hidden until that effect reference becomes null,
 * then ends. DoStop destroys every tracked effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自杀攻击
/// </summary>
public class SuicideAttack : AttackObject
{
    /// <summary>
    /// DoHit stays in Hit while this is non-null. Unity's null comparison also treats a destroyed
    /// object as null.
    /// </summary>
    private GameObject mHitEffectObject;
    private List<GameObject> mUndestroyGameObjects;

    #region functions
    /// <summary>
    /// 构造的时候加载数据
    /// </summary>
    /// <param name="caster">施法者</param>
    /// <param name="target">默认的目标</param>
    public SuicideAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    #region stage events
    /// <summary>
    /// 攻击开始
    /// </summary>
    public override void Start()
    {
        // 先执行公共的方法
        base.Start();
        // The list is created here so DoStop can later destroy what it holds.
        mUndestroyGameObjects = new List<GameObject>();
        // 跳到硬直阶段
        this.GoToStage(AttackStage.BeforeReady);
    }

    /// <summary>
    /// 硬直阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void BeforeReady(float elapse)
    {
        MovementAgent agent = this.mCaster.GetComponent<MovementAgent>();
        if (agent != null)
        {
            // The caster faces left when it stands to the right of its target, otherwise right.
            agent.orientation = mCaster.transform.position.x > mTarget.transform.position.x ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right;
        }
        // 播放动画
        PlayAttackAnim(mCaster.animation, WrapMode.Once, true);

        // 在攻击过程中执行Focas事件帧
        AnimationController animController = mCaster.gameObject.GetComponent<AnimationController>();
        if (null == animController)
            return;
        // Without an AnimationController no events arrive and the stage stays at BeforeReady.
        animController.OnAnimEvent = new AnimationController.AnimEventHandler(this.AnimFocusEvent);
        this.GoToStage(AttackStage.Ready);
    }

    /// <summary>
    /// 就绪阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void DoReady(float elapse)
    {
    }

    #endregion

    #region animation events

    /// <summary>
    /// 动画的Focus事件发生时触发
    /// </summary>
    /// <param name="message">消息</param>
    public void AnimFocusEvent(AnimationState anim, string message)
    {
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            BattleUnit source = mCaster.GetComponent<BattleUnit>();
            if (null != source)
            {
                // At a low frame rate no hit effect is created, so mHitEffectObject stays null and
                // DoHit ends the attack at once.
                if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
                {
                    mHitEffectObject = CreateSelfPlayEffect(this.Template.HitEffect, source.AttackPoint.transform.position);
                    mUndestroyGameObjects.Add(mHitEffectObject);
                }
                // The main target is damaged from the caster's position, while splash damage is
                // centred on the attack point using the template radius.
                this.DamageOnTarget(this.mTarget, this.mCaster.transform.position);
                this.DamageOnSplashTargets(source.AttackPoint.transform.position, this.Template.DamageRadius);
                AttackTarget damageTarget = this.mCaster.GetComponent<AttackTarget>();
                if (damageTarget != null)
                {

                    // The caster takes the template damage itself, and Health is then forced to 0
                    // regardless of what that damage did.
                    Damage damage = new Damage();
                    damage.PhysicalDamage = Template.PhysicalDamage;
                    damage.MagicalDamage = Template.MagicDamage;
                    damage.DeathAnim = Template.DeathAnim;
                    damage.DamageCaster = this.mCaster;
                    damageTarget.CastDamage(damage);
                    damageTarget.Health = 0f;
                }

                //炮塔类 摇晃屏幕
                if (GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.mCaster.gameObject) != null &&

                    GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(this.mCaster.gameObject).FacilityTemplate.BuildType == EBuildingType.Cannon)
                {

                    // The screen shakes only when the caster is a Cannon facility in the current
                    // town.
                    this.DoShake();
                }
            }
            // The move to Hit happens even when the caster has no BattleUnit.
            this.GoToStage(AttackStage.Hit);
        }

        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            this.PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
            BattleUnit source = mCaster.GetComponent<BattleUnit>();
            if (null != source && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                PlayAttackEffect(source.AttackPoint.transform.position);
            }
        }
    }

    #endregion

    #region behaves

    /// <summary>
    /// 攻击结束阶段
    /// </summary>
    /// <param name="elapse">运行时间</param>
    public override void DoHit(float elapse)
    {
        // End is reached only once the tracked effect compares equal to null.
        if (mHitEffectObject == null)
        {
            this.GoToStage(AttackStage.End);
        }
        // The caster's child objects are deactivated on every Hit frame.
        foreach (Transform child in this.Caster.transform)
        {
            child.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 清除工作
    /// </summary>
    public override void DoStop()
    {
        // The stage is reset to None before the tracked effects are destroyed.
        this.GoToStage(AttackStage.None);
        if (mUndestroyGameObjects != null)
        {
            for (int i = 0; i < mUndestroyGameObjects.Count; ++i)
            {
                if (mUndestroyGameObjects[i] != null)
                {
                    GameObject.Destroy(this.mUndestroyGameObjects[i]);
                }
            }
            this.mUndestroyGameObjects.Clear();
        }
    }
    #endregion

    #endregion
}
