/*
 * Runs an arcing projectile attack through the same stages as the straight-line attack.
 * BeforeReady turns the caster and hooks the animation-event handler, and the focus event in Ready
 * builds the arc and moves to Fly. The arc's total time grows with horizontal distance between two
 * table values; a peak height and a climb time are then solved from one constant k so that the
 * climb and fall legs together fill that time. A ParabolaFlyAgent moves the bullet, and on arrival
 * the target and units within the damage radius are hit, the bullet is replaced by a hit effect,
 * cannon facilities trigger a shake, and DoStop destroys the tracked objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parabola attack.<br/>
/// 重力射击. 箭弩炮弹射击. 投手投石.<br/>
/// </summary>
class ParabolaAttack : AttackObject
{
    //攻击面向量
    protected Vector3 mAttackForceDirection;
    //射击特效
    private GameObject mFlyingEffect;
    //击中特效
    private GameObject mHitEffectObject;
	
    //游戏结束清理.
    protected List<GameObject> mUndestroyGameObjects;
    //抛物线飞行器
    protected ParabolaFlyAgent mFlyAgent;
	
    public ParabolaAttack(AttackCaster caster, AttackTarget target) : base(caster, target)
    {

    }

    public override void Start()
    {
        base.Start();

        mUndestroyGameObjects = new List<GameObject>();
		
        //攻击面向量
        this.mAttackForceDirection = new Vector2(this.mTarget.transform.position.x - this.mCaster.transform.position.x, 0.0f);
        // Only the horizontal sign is kept: a target to the right gives (1,0,0), one to the left
        // gives (-1,0,0), and equal x leaves the zero vector.
        this.mAttackForceDirection = mAttackForceDirection.normalized;

        //沿用AttackParam表
        this.AttackParam = this.Template.AttackParamTable;

        this.GoToStage(AttackStage.BeforeReady);
    }

    public override void BeforeReady(float elapse)
    {
        //转向
        MovementAgent movementAgent = this.mCaster.GetComponent<MovementAgent>();
        if (movementAgent != null)
        {
            movementAgent.orientation = (this.mCaster.transform.position.x > this.mTarget.transform.position.x ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right);
        }

        //开始播放动画
        PlayAttackAnim(this.mCaster.animation, WrapMode.Once, true);

        AnimationController ac = this.mCaster.gameObject.GetComponent<AnimationController>();
        // Without an AnimationController the stage stays at BeforeReady, because the focus event
        // that launches the bullet can never arrive.
        if (null == ac)
        {
            return;
        }

        // Assignment replaces any earlier handler on the controller.
        ac.OnAnimEvent = AnimFocusEvent;

        this.GoToStage(AttackStage.Ready);
    }

    public override void DoReady(float elapse)
    {

    }

    public void AnimFocusEvent(AnimationState anim, string message)
    {
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            // Only the first focus event in Ready launches a bullet; the stage change below makes
            // later ones fall through.
            if (Stage == AttackStage.Ready)
            {
                BattleUnit casterUnit = this.mCaster.gameObject.GetComponent<BattleUnit>();
                if (null != casterUnit)
                {
                    //加载弹道特效加弹道飞行脚本
                    mFlyingEffect = CreateSelfPlayEffect(Template.BulletModel);

                    //没有配置模型Effect, 生成一个空的GameObject用于计算飞行位置
                    if (null == mFlyingEffect)
                    {
                        mFlyingEffect = new GameObject("Invisible bullet");
                    }
                    
                    //将弹道的起始位置设置成 攻击点AttackPoint的位置
                    Vector3 startPoint = casterUnit.AttackPoint.transform.position;
                    // The bullet starts at a fixed z depth, whatever the depth of the attack
                    // point.
                    startPoint.z = CommonSettings.ZDepthBullet;

                    //飞行时长
                    float minFlyTime = this.AttackParam.Float("MinFlyTime");
                    float maxFlyTime = this.AttackParam.Float("MaxFlyTime");
                    //参考飞行距离
                    float maxReferenceDistance = this.AttackParam.Float("MaxReferenceDistance");

                    //隆起高度
                    float bulge = this.AttackParam.Float("Bulge");

                    //Target可能是地面上的目标点, 也可能是某个bulletobj的get point
                    Vector3 target = LocateBulletTargetPoint(this.mTarget);

                    //修正得到整个飞行时长
                    Vector3 offset = target - startPoint;
                    float totalFlyTime = 0;
                    // Fly time grows linearly with horizontal distance up to the reference
                    // distance and is capped beyond it: min 0.5, max 1.5, reference 100 and |dx|
                    // 40 give 1.0 * 40 / 100 + 0.5 = 0.9, while |dx| 150 gives 1.5.
                    if (Mathf.Abs(offset.x) > maxReferenceDistance)
                    {
                        totalFlyTime = maxFlyTime;
                    }
                    else
                    {
                        totalFlyTime = (maxFlyTime - minFlyTime) * Mathf.Abs(offset.x) / maxReferenceDistance + minFlyTime;
                    }

                    // The arc climbs |dy| + bulge on one leg and covers only the bulge on the
                    // other, so its peak sits the bulge above the higher end.
                    float targetHight = Mathf.Abs(offset.y) + bulge;
                    // k solves H = k*t1²/2 and B = k*t2²/2 with t1 + t2 = T, which gives k = (2B +
                    // 2H + 4√(BH)) / T²; for example B 1, dy 3 (so H 4) and T 1.5 give k = 18 /
                    // 2.25 = 8.
                    float k = (2.0f * bulge + 2.0f * targetHight + 4.0f * Mathf.Sqrt(bulge * targetHight)) / (totalFlyTime * totalFlyTime);
                    // This is the time for the H leg: √(2*4/8) = 1, which leaves 0.5 for the bulge
                    // leg, matching √(2*1/8).
                    float totalHightFlyTime = Mathf.Sqrt(2.0f * targetHight / k);

                    mFlyingEffect.transform.position = startPoint;
                    // Tracked so DoStop can destroy it.
                    mUndestroyGameObjects.Add(mFlyingEffect);

					// offset is passed as the start-to-target vector; the sign of its y decides
					// which leg the agent flies first.
					this.mFlyAgent = new ParabolaFlyAgent(bulge, targetHight, totalHightFlyTime, totalFlyTime, offset, target, this.mFlyingEffect);
                }

                // Moves to Fly only with a BattleUnit; otherwise there is no agent and the attack ends.
                GoToStage(null != casterUnit ? AttackStage.Fly : AttackStage.End);
            }
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
			BattleUnit battleUnit  = this.mCaster.GetComponent<BattleUnit>();
			// The cast effect is skipped when the frame rate is at or below the optimization
			// threshold.
			if(null != battleUnit  && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
			{
            	PlayAttackEffect(battleUnit.AttackPoint.transform.position);
			}
        }
    }

    public override void DoFly(float elapse)
    {
        // The agent is set here because Fly is entered only after it has been built.
        this.mFlyAgent.DoFly(elapse);

        //抛物线, 到达目标点
        if (this.mFlyAgent.ReachTarget)
        {
			//目标伤害
			this.DamageOnTarget(mTarget, mAttackForceDirection);
			
			//范围伤害
            this.DamageOnSplashTargets(mFlyAgent.TargetPoint, Template.DamageRadius);
			
            // Unlike the straight-line attack, splash uses only the template damage radius, and
            // the horizontal direction from Start is passed to DamageOnTarget.
            this.GoToStage(AttackStage.BeforeHit);
        }
    }

    /// <summary>
    /// Befores the hit. 弹道消失. 展示击中效果
    /// </summary>
    public override void BeforeHit(float elapse)
    {
        if (null != mFlyingEffect)
        {
            UnityEngine.Object.Destroy(mFlyingEffect);

            // At low frame rates no hit effect is made, so DoHit ends the attack on its next call.
            if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, mFlyAgent.TargetPoint);
                mUndestroyGameObjects.Add(mHitEffectObject);
            }

            mFlyAgent = null;
            mFlyingEffect = null;
			
			// Only cannon facilities shake; a caster that is not a facility yields null and skips
			// it.
			Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(mCaster.gameObject);
			if(facility != null && facility.FacilityTemplate.BuildType == EBuildingType.Cannon)
			{
				DoShake();
			}
        }

        this.GoToStage(AttackStage.Hit);
    }

    public override void DoHit(float elapse)
    {
        if (null != mFlyingEffect)
        {
            UnityEngine.Object.Destroy(mFlyingEffect);
            mFlyingEffect = null;
        }

        // Unity's == treats destroyed objects as null, so Hit lasts until the hit effect object
        // has been destroyed.
        if (null == mHitEffectObject)
        {
            GoToStage(AttackStage.End);
        }
    }

    public override void DoStop()
    {
        // The stage is reset first, and then every tracked object that is still alive is
        // destroyed.
        GoToStage(AttackStage.None);

        if (null != mUndestroyGameObjects)
        {
            for (int index = 0; index < mUndestroyGameObjects.Count; ++index)
            {
                if (null != mUndestroyGameObjects[index])
                {
                    UnityEngine.Object.Destroy(mUndestroyGameObjects[index]);
                }
            }

            mUndestroyGameObjects.Clear();
        }

        // Unlike the straight-line attack, the caster returns to its idle state through
        // PlayCasterStandWhenNothingPlay rather than a queued Stand clip.
        PlayCasterStandWhenNothingPlay();
    }
}
