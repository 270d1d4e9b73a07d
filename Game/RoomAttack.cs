/*
 * Applies an area attack that, at the animation's focus event, damages every target
 * SelectSplashTargets returns for the caster's row and column. Each target's own position is used
 * as the damage origin. Start moves to BeforeReady, which waits out freezing, starts the one-shot
 * animation and routes animation events to AnimFocusEvent before entering Ready. After the focus
 * event the stage is BeforeEnd, and BeforeStop ends the attack once the caster's animation has
 * stopped playing.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 攻击同一个房间的目标
/// </summary>
public class RoomAttack : AttackObject
{
    public RoomAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    public override void Start()                     //invoke once  
    {
        base.Start();
        AttackParam = Template.AttackParamTable;

        GoToStage(AttackStage.BeforeReady);
    }

    public override void BeforeReady(float elapse)
    {
        if (!mCaster.gameObject.GetComponent<BattleUnit>().isFreezing)
        {
            PlayAttackAnim(mCaster.animation, WrapMode.Once, true);

            AnimationController controller = mCaster.gameObject.GetComponent<AnimationController>();
            if (null == controller)
            {
                //错误处理
                return;
            }
            controller.OnAnimEvent = AnimFocusEvent;
            GoToStage(AttackStage.Ready);
        }
        else
        {
            // While the caster is frozen the stage stays BeforeReady and the caster is kept in its
            // stand pose.
            PlayCasterStandWhenNothingPlay();
        }
    }

    public virtual void AnimFocusEvent(AnimationState anim, string message)
    {
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            if (Stage == AttackStage.Ready)
            {
                //直接对目标房间的英雄进行伤害结算
                BattleUnit caster = mCaster.GetComponent<BattleUnit>();
                if (null != caster)
                {
                    List<AttackTarget> hurtTargets = SelectSplashTargets(caster.PosR, caster.PosC);
                    if (hurtTargets != null)
                    {
                        for (int i = 0; i < hurtTargets.Count; ++i)
                        {
                            DamageOnTarget(hurtTargets[i], hurtTargets[i].transform.position);
                        }
                    }
                }
            }
            // Reached on any focus event, even outside Ready, in which case the attack moves on
            // without dealing damage.
            GoToStage(AttackStage.BeforeEnd);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
            BattleUnit caster = mCaster.GetComponent<BattleUnit>();
            if (null != caster && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                PlayAttackEffect(caster.AttackPoint.transform.position);
            }
        }
    }

    public override void DoReady(float elapse)
    {

    }

    public override void BeforeStop()
    {
        // Returns early when IsInvalidCasterGotoStage reports true, before mCaster's animation is
        // read.
        if (IsInvalidCasterGotoStage(AttackStage.End))
        {
            return;
        }

        //动画播放结束时，等待下一次攻击
        if (mCaster != null && mCaster.animation.isPlaying == false)
        { 
            GoToStage(AttackStage.End); 
        }
    }
}
