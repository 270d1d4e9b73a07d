/*
 * Ranged attack whose bullet flies along a circular arc toward the target. Start enters
 * BeforeReady and stores the caster's position as the knockback origin; BeforeReady turns toward
 * the target, plays the attack clip and hooks AnimFocusEvent. The focus event creates the bullet
 * and a CurveFlyAgent and moves to Fly. DoFly steps the agent and, on arrival, applies direct and
 * splash damage, then BeforeHit swaps the bullet for a hit effect and enters Hit. DoStop destroys
 * every tracked object and sets the caster standing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 曲线攻击
/// </summary>
class CurveAttack : AttackObject
{
    /// <summary>
    /// 攻击发生起点
    /// </summary>
    Vector3 AttackOriginPoint;
    /// <summary>
    /// 飞行物
    /// </summary>
    GameObject mFlyingEffect;
    /// <summary>
    /// 命中特效
    /// </summary>
    GameObject mHitEffectObject;
    /// <summary>
    /// 被怪物持有的不能被销毁的游戏物体
    /// </summary>
    protected List<GameObject> mUndestroyGameObjects;
    /// <summary>
    /// 曲线飞行代理
    /// </summary>
    CurveFlyAgent mFlyAgent;
    public CurveAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {

    }
    /// <summary>
    /// 开始
    /// </summary>
    public override void Start()
    {
        base.Start();
        mUndestroyGameObjects = new List<GameObject>();
        GoToStage(AttackStage.BeforeReady);
        // Captured once at start, so knockback stays relative to where the caster stood when the
        // attack began, even if it moves later.
        AttackOriginPoint = mCaster.transform.position;
        AttackParam = Template.AttackParamTable;
    }

    /// <summary>
    /// 准备阶段之前的资源及处理
    /// </summary>
    /// <param name="elapse"></param>
    public override void BeforeReady(float elapse)
    {
        //修改攻击放向
        MovementAgent movementAgent = mCaster.GetComponent<MovementAgent>();
        if (movementAgent != null)
        {
            movementAgent.orientation = mCaster.transform.position.x > mTarget.transform.position.x ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right;
        }
        PlayAttackAnim(mCaster.animation);
        AnimationController animationController = mCaster.gameObject.GetComponent<AnimationController>();
        // Without an AnimationController no focus event arrives, and the attack stays in
        // BeforeReady.
        if (null == animationController) { return; }
        animationController.OnAnimEvent = AnimFocusEvent;
        GoToStage(AttackStage.Ready);
    }

    /// <summary>
    /// 开始处理
    /// </summary>
    /// <param name="elapse"></param>
    public override void DoReady(float elapse)
    {

    }

    public void AnimFocusEvent(AnimationState anim, string message)
    {
        // Any event that finds a dead target or an invalid caster ends the attack before anything
        // else is handled.
        if (IsInvalidAttackObjectGotoStage(AttackStage.End)) { return; }
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            // Only the first focus event in Ready fires a bullet; later focus events find the
            // stage already at Fly.
            if (Stage == AttackStage.Ready)
            {
                BattleUnit battleUnit = mCaster.gameObject.GetComponent<BattleUnit>();
                mFlyingEffect = CreateSelfPlayEffect(Template.BulletModel);
                if (mFlyingEffect == null)
                {
                    // A placeholder keeps the flight logic running when no bullet prefab is
                    // instantiated.
                    mFlyingEffect = new GameObject("Invisible bullet");
                }
                Vector3 bulletStartPoint = battleUnit.AttackPoint.transform.position;
                bulletStartPoint.z = CommonSettings.ZDepthBullet;
                // Speed, Acceleration and Radius come from the template's parameter table. Radius
                // must be at least half the start-to-end distance for GetCenter to give a real
                // center.
                float speed = AttackParam.Float("Speed");
                float acceleration = AttackParam.Float("Acceleration");
                float radius = AttackParam.Float("Radius");
                Vector3 bulletEndPoint = LocateBulletTargetPoint(mTarget);
                float distance = Vector2.Distance(bulletStartPoint, bulletEndPoint);
                // When start and end are less than 8 units apart, the bullet is hidden but still
                // flies and still triggers the hit.
                if (distance < 8)
                {
                    mFlyingEffect.SetActive(false);
                }
                mFlyingEffect.transform.position = bulletStartPoint;
                mUndestroyGameObjects.Add(mFlyingEffect);
                Vector3 center = CurveFlyAgent.GetCenter(bulletStartPoint, bulletEndPoint, radius);
                mFlyAgent = new CurveFlyAgent(Time.time, bulletEndPoint, bulletStartPoint, speed, acceleration, radius, center, mFlyingEffect);
                GoToStage(AttackStage.Fly);
                // The caster returns to standing while the bullet is in the air.
                PlayCasterStandWhenNothingPlay();
            }

        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
            BattleUnit battleUnit = mCaster.GetComponent<BattleUnit>();
            if (null != battleUnit && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                PlayAttackEffect(battleUnit.AttackPoint.transform.position);
            }
        }
    }

    /// <summary>
    /// 飞行阶段
    /// </summary>
    /// <param name="elapse"></param>
    public override void DoFly(float elapse)
    {
        // Position is driven by Time.time inside the agent, so elapse does not change the
        // trajectory.
        mFlyAgent.DoFly(elapse, true);
        if (mFlyAgent.ReachTarget)
        {
            // Damage is applied on the same update in which the agent reports arrival. Splash is
            // centred on the landing point with the template's DamageRadius.
            DamageOnTarget(mTarget, AttackOriginPoint);
            DamageOnSplashTargets(mFlyAgent.TargetPoint, Template.DamageRadius);
            GoToStage(AttackStage.BeforeHit);
        }
    }

    /// <summary>
    /// 命中之前的处理
    /// </summary>
    /// <param name="elapse"></param>
    public override void BeforeHit(float elapse)
    {
        if (mFlyingEffect != null)
        {
            UnityEngine.Object.Destroy(mFlyingEffect);
            // At or below the FPS threshold the hit effect is skipped.
            if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, mFlyAgent.TargetPoint);
                mUndestroyGameObjects.Add(mHitEffectObject);
            }
            mFlyAgent = null;
            mFlyingEffect = null;
        }
        GoToStage(AttackStage.Hit);
    }

    public override void DoHit(float elapse)
    {
    }

    /// <summary>
    /// 停止的最后处理
    /// </summary>
    public override void DoStop()
    {
        GoToStage(AttackStage.None);
        if (mUndestroyGameObjects != null)
        {
            for (int i = 0; i < mUndestroyGameObjects.Count; i++)
            {
                if (mUndestroyGameObjects[i] != null)
                {
                    UnityEngine.Object.Destroy(mUndestroyGameObjects[i]);
                }
            }
            mUndestroyGameObjects.Clear();
        }
        //攻击完成以后要站立
        PlayCasterStandWhenNothingPlay();

    }
}
