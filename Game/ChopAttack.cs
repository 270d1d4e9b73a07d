/*
 * Melee attack driven by the caster's animation events. Start moves to BeforeReady, which turns
 * the caster toward the target, plays an attack clip and hooks AnimFocusEvent into the caster's
 * AnimationController before entering Ready. The focus event deals direct and splash damage and
 * moves to Hit. DoHit waits until the hit effect is gone before moving to End, and DoStop destroys
 * spawned effects and returns the caster to standing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChopAttack : AttackObject
{
    #region 私有字段

    /// <summary>
    /// 命中特效
    /// </summary>
    private GameObject mHitEffectObject;
    /// <summary>
    /// 不能被销毁的游戏物体
    /// </summary>
    private List<GameObject> mUndestroyGameObjects;

    #endregion
    public ChopAttack(AttackCaster caster, AttackTarget target)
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
    }

    /// <summary>
    /// 准备之前的资源及处理
    /// </summary>
    /// <param name="elapse"></param>
    public override void BeforeReady(float elapse)
    {
        MovementAgent movementAgent = mCaster.GetComponent<MovementAgent>();
        if (movementAgent != null)
        {
            // Faces left when the caster is to the right of the target, otherwise right.
            movementAgent.orientation = mCaster.transform.position.x > mTarget.transform.position.x ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right;
        }

        PlayAttackAnim(mCaster.animation);

        AnimationController animationController = mCaster.gameObject.GetComponent<AnimationController>();
        // Without an AnimationController no events arrive, and the stage stays at BeforeReady.
        if (null == animationController) { return; }
        animationController.OnAnimEvent = AnimFocusEvent;
        GoToStage(AttackStage.Ready);
    }

    public override void DoReady(float elapse)
    {
    }

    /// <summary>
    /// 攻击动画事件触发接口，也是命中目标的处理
    /// </summary>
    /// <param name="anim"></param>
    /// <param name="message"></param>
    public void AnimFocusEvent(AnimationState anim, string message)
    {
        // Messages are matched by prefix against the event type names; the focus event marks the
        // moment of the hit.
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            BattleUnit battleUnit = mCaster.GetComponent<BattleUnit>();
            if (null != battleUnit)
            {
                // At or below the FPS threshold the hit effect is skipped to save frame time, but
                // damage is still applied.
                if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
                {
                    mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, battleUnit.AttackPoint.transform.position);
                    mUndestroyGameObjects.Add(mHitEffectObject);
                }
                // Knockback for the main target comes from the caster's position. Splash is
                // centred on the attack point, with the radius widened by
                // CommonSettings.SplashRange.
                DamageOnTarget(mTarget, mCaster.transform.position);
                DamageOnSplashTargets(battleUnit.AttackPoint.transform.position, Template.DamageRadius + CommonSettings.SplashRange);
            }
            GoToStage(AttackStage.Hit);
            // Casters parented directly under the GameApp object queue a Stand clip after the
            // attack.
            if ((Caster != null) && Caster.transform.parent == GameApp.msInstance.transform)
            {
                Caster.animation.PlayQueued("Stand");
            }
            // Casters that are BoomBarrel facilities of the current town also shake the camera.
            if (GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(mCaster.gameObject) != null
                && GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(mCaster.gameObject).FacilityTemplate.BuildType == EBuildingType.BoomBarrel)
            {
                DoShake();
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
    /// 命中阶段
    /// </summary>
    /// <param name="elapse"></param>
    public override void DoHit(float elapse)
    {
        // Unity reports a destroyed object as null, so End waits for the hit effect to be
        // destroyed. When no effect was spawned, the attack ends at once.
        if (mHitEffectObject == null)
        {
            GoToStage(AttackStage.End);
        }
    }

    /// <summary>
    /// 执行命中结束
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
        if ((Caster != null) && Caster.transform.parent == GameApp.msInstance.transform)
        {
            // This path needs a Monster component on the caster. Hero monsters queue Stand after
            // the current clip; all others crossfade into a looping Stand.
            if (Caster.GetComponent<Monster>().Template.IsItHero)
            {
                Caster.animation.PlayQueued("Stand");
            }
            else
            {
                PlayCasterStandWhenNothingPlay();
            }
        }
    }
}
