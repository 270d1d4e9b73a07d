/*
 * Runs a straight-line projectile attack as a stage machine. Start records the caster's position
 * and moves to BeforeReady, which turns the caster toward the target, starts the attack animation
 * and hooks the animation-event handler. A focus event seen while in Ready spawns the bullet at
 * the caster's attack point, or an empty object when none is configured, and hands it to a
 * LineFlyAgent that DoFly steps each update until it reports arrival. On arrival the target and
 * nearby units take damage, the bullet is swapped for a hit effect, and DoHit ends the attack once
 * that effect is gone. Spawned objects are kept in one list so DoStop can destroy whatever
 * remains.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Line attack.<br/>
/// 直线攻击, 比如弓箭.
/// </summary>
public class LineAttack : AttackObject
{
	/// <summary>
	/// Caster position captured once in Start and later passed to DamageOnTarget, so caster
	/// movement during the flight does not change it.
	/// </summary>
	private Vector3 AttackOriginPoint;
	
    //当前弹道飞行效果.
    protected GameObject mFlyingEffect;
    //击中特效
    protected GameObject mHitEffectObject;
    protected LineFlyAgent mFlyAgent;
    /// <summary>
    /// Bullet and hit-effect objects created by this attack; DoStop destroys each non-null entry
    /// and then empties the list.
    /// </summary>
    protected List<GameObject> mUndestroyGameObjects;

    public LineAttack(AttackCaster caster, AttackTarget target) : base(caster, target)
    {

    }

    public override void Start()
    {
        base.Start();

        // Created here rather than in the constructor, so DoStop's null check skips cleanup for an
        // attack that never started.
        this.mUndestroyGameObjects = new List<GameObject>();
		
		this.AttackOriginPoint = this.mCaster.transform.position;

        //沿用AttackParam表
        this.AttackParam = this.Template.AttackParamTable;

        this.GoToStage(AttackStage.BeforeReady);
    }

    public override void BeforeReady(float elapse)
    {
        //target可能死亡(或被destroy)
        if (this.IsInvalidAttackObjectGotoStage(AttackStage.End))
        {
            // Returns without touching the caster once the attack has been sent to End.
            return;
        }
        
        //转向
        MovementAgent movementAgent = this.mCaster.GetComponent<MovementAgent>();
        if (movementAgent != null)
        {
            // Faces Left when the caster stands to the right of the target (caster x 5, target x 2
            // gives Left); equal x faces Right.
            movementAgent.orientation = (this.mCaster.transform.position.x > this.mTarget.transform.position.x ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right);
        }

        GameObject roration = XUtility.FindGameObjectInChildrenRecursively(this.mCaster.gameObject, "Rotation");
        if (roration != null)
        {
            Vector3 offset = this.Target.transform.position - roration.transform.position;
            // z is zeroed so the aim stays in the XY plane; LookRotation then points the child's
            // forward at the target, with the caster's back vector as up.
            offset.z = 0.0f;

            Vector3 forwardVec = this.Caster.transform.forward;
            roration.transform.rotation = Quaternion.LookRotation(offset, -forwardVec);
        }

        //开始播放动画
        PlayAttackAnim(mCaster.animation, WrapMode.Once, true);

        AnimationController ac = this.mCaster.gameObject.GetComponent<AnimationController>();
        // Without an AnimationController no focus event can arrive, so the stage stays at
        // BeforeReady instead of entering Ready.
        if (null == ac)
        {
            return;
        }

        // Plain assignment replaces any handler already set on this controller, so only this
        // attack receives the caster's animation events.
        ac.OnAnimEvent = AnimFocusEvent;

        this.GoToStage(AttackStage.Ready);
    }

    public virtual void AnimFocusEvent(AnimationState anim, string message)
    {
        //target可能死亡(或被destroy, 瞬移更改位置..)
        if (this.IsInvalidAttackObjectGotoStage(AttackStage.End))
        {
            return;
        }

        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            // Only the first focus event spawns a bullet; the stage then moves to Fly, so repeated
            // focus events fall through.
            if (Stage == AttackStage.Ready)
            {
                BattleUnit casterUnit = this.mCaster.gameObject.GetComponent<BattleUnit>();

                //速度, 加速度从攻击参数表(DTAttackParam)中获得.
                float initialSpeed = this.AttackParam.Float("Speed");
                float acceleration = this.AttackParam.Float("Acceleration");

                //加载弹道特效加弹道飞行脚本
                mFlyingEffect = CreateSelfPlayEffect(Template.BulletModel);
                //怪物(巫妖除外)发出的弹道先隐藏.
                if (null != mFlyingEffect && mCaster.gameObject.GetComponent<BattleUnit>().Type == BattleUnitType.Monster
                    && mCaster.gameObject.GetComponent<Monster>().Template.MonsterType != EMonsterType.Hag)
                {
                    // These bullets stay hidden until LineFlyAgent.DoFly shows them again after
                    // its first step.
                    mFlyingEffect.SetActive(false);
                }
				
				if(null != mFlyingEffect && mCaster.gameObject.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
				{
					mFlyingEffect.SetActive(false);
				}

				// Enum.Parse throws if the table string is not an ERotationType name.
				ERotationType rotationType = (ERotationType)Enum.Parse(typeof(ERotationType), this.AttackParam.String("EffectRoatation"));
				
                //没有配置模型Effect, 生成一个空的GameObject用于计算飞行位置
                if (null == mFlyingEffect)
                {
                    mFlyingEffect = new GameObject("Invisible bullet");
                }

                // Tracked so DoStop can destroy it if the attack is stopped mid-flight.
                mUndestroyGameObjects.Add(mFlyingEffect);
				
                //将弹道的起始位置设置成 攻击点AttackPoint的位置
                Vector3 startPoint = casterUnit.AttackPoint.transform.position;
                // The bullet flies at a fixed z depth, whatever the depth of the attack point.
                startPoint.z = CommonSettings.ZDepthBullet;
                mFlyingEffect.transform.position = startPoint;
				
                //目标的受击点
                Vector3 target = LocateBulletTargetPoint(this.mTarget);
                //如果离目标太近,则取消这个展现及飞行效果
                float flyDistance = Vector2.Distance(startPoint, target);
                // Vector2.Distance drops z, so this is the XY distance; under 8 units the bullet
                // object is hidden, but the agent still runs and damage still lands on arrival.
                if (flyDistance < 8.0f)
                {
                    this.mFlyingEffect.SetActive(false);
                }
				
                // Time.time marks the flight start; the agent measures elapsed flight time against
                // it.
                this.mFlyAgent = new LineFlyAgent(Time.time, startPoint, target, initialSpeed,
                                                 acceleration, this.mFlyingEffect, rotationType, Caster.gameObject);
                GoToStage(AttackStage.Fly);
                Caster.animation.PlayQueued("Stand");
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

    public override void DoReady(float elapse)
    {
        //target可能死亡(或被destroy, 瞬移更改位置..)
        if (this.IsInvalidAttackObjectGotoStage(AttackStage.End))
        {
            return;
        }
    }

    public override void DoFly(float elapse)
    {
        // mFlyAgent is built in the same step that enters Fly, so it is set whenever this runs.
        mFlyAgent.DoFly(elapse);

        //弹道到了目标
        if (mFlyAgent.ReachTarget)
        {
			//目标伤害
			this.DamageOnTarget(mTarget, AttackOriginPoint);

			//范围伤害
			DamageOnSplashTargets(mFlyAgent.TargetPoint, this.Template.DamageRadius + CommonSettings.SplashRange);

            // Leaving Fly here limits the damage above to a single application; the splash radius
            // is the template radius plus the global splash range.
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

            // At low frame rates no hit effect is made, so mHitEffectObject stays null and DoHit
            // ends the attack on its next call.
            if(GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue) {
	            mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, mFlyAgent.TargetPoint);
	
	            mUndestroyGameObjects.Add(mHitEffectObject);
			}

            mFlyAgent = null;
            mFlyingEffect = null;
        }

        this.GoToStage(AttackStage.Hit);
    }

    public override void DoHit(float elapse)
    {
        // Unity's == treats destroyed objects as null, so the attack stays in Hit until the hit
        // effect object has been destroyed.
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
		
		// Stand is queued behind the current clip, and only while the caster still exists.
		if(Caster != null) {
		    Caster.animation.PlayQueued("Stand");
		}
    }
}
