/*
 * Keeps a caster attacking its own row on a timer while its attack animation loops. Start reads
 * LifeTime and AttackInterval and goes to BeforeReady. BeforeReady starts the looping animation,
 * routes animation events and jumps straight to Hit. DoHit then deals damage each time the timer
 * passes the interval. Effects spawned by AnimEffect events are kept until DoStop destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 房间连续攻击 如猪人萨满图腾
/// </summary>
public class RoomContiniousAttack : AttackObject
{
    protected List<GameObject> mUndestroyGameObjects;   //不应该随攻击销毁的物体
    private float mLifeTime;
    private float mAttackInterval;  //攻击间隔
    private float mTimer;
    private float mStartAttackTime;

    public RoomContiniousAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    public override void Start()                     //invoke once  
    {
        base.Start();
        mUndestroyGameObjects = new List<GameObject>();
        AttackParam = Template.AttackParamTable;
        mLifeTime = Template.AttackParamTable.Float("LifeTime");
        mAttackInterval = Template.AttackParamTable.Float("AttackInterval");
        // Starting the timer at the interval makes the first counted DoHit call strike at once
        // rather than after one interval.
        mTimer = mAttackInterval;
        mStartAttackTime = Time.time;
        GoToStage(AttackStage.BeforeReady);
    }

    public override void BeforeReady(float elapse)
    {
        PlayAttackAnim(mCaster.animation, WrapMode.Loop, true);

        AnimationController controller = mCaster.gameObject.GetComponent<AnimationController>();
        if (null == controller)
        {
            //错误处理
            return;
        }
        controller.OnAnimEvent = AnimFocusEvent;
        // Ready and Fly are skipped; all the damage happens in DoHit.
        GoToStage(AttackStage.Hit);
    }

    public virtual void AnimFocusEvent(AnimationState anim, string message)
    {
        // Focus events do nothing here, since DoHit times the damage instead of the animation.
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {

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
                GameObject obj = PlayAttackEffect(caster.AttackPoint.transform.position);
                mUndestroyGameObjects.Add(obj);
            }
        }
    }

    public override void DoHit(float elapse)
    {
        // Without a settlement, or during a replay, nothing happens and the timer does not
        // advance.
        if (GameApp.BattleSystem.Context.Settlement != null && GameApp.BattleSystem.Context.Settlement.BattleType != EBattleType.Replay)
        {
            mTimer += elapse;
            if (mTimer >= mAttackInterval)
            {
                BattleUnit caster = mCaster.GetComponent<BattleUnit>();
                if (null != caster)
                {
                    List<AttackTarget> hurtTargets = SelectSplashTargets(caster.transform.localPosition.x, 6f, caster.PosR);
                    if (hurtTargets != null)
                    {
                        for (int i = 0; i < hurtTargets.Count; ++i)
                        {
                            // Freezing and battle start are checked for each target. When either
                            // check fails, the caster stands and that target takes no damage, but
                            // the timer is still reset below.
                            if (!mCaster.gameObject.GetComponent<BattleUnit>().isFreezing && GameApp.BattleSystem.Context.BattleStart)
                            {
                                PlayAttackAnim(mCaster.animation, WrapMode.Loop, true);
                                DamageOnTarget(hurtTargets[i], hurtTargets[i].transform.position);
                            }
                            else
                            {
                                PlayCasterStandWhenNothingPlay();
                            }
                        }
                    }
                }
                // Reset to zero rather than reduced by the interval, so any overshoot is dropped;
                // e.g. with interval 1, a timer of 1.03 starts the next wait from 0.
                mTimer = 0;
            }
        }
    }

    public override void DoStop()
    {
        GoToStage(AttackStage.None);
        if (mUndestroyGameObjects != null)
        {
            foreach (GameObject go in mUndestroyGameObjects)
            {
                if (go != null)
                {
                    // Spawned effects may already be gone, so only live ones are destroyed before
                    // the list is cleared.
                    GameObject.Destroy(go);
                }
            }
            mUndestroyGameObjects.Clear();
        }
        PlayCasterStandWhenNothingPlay();
    }

    public override void DoReady(float elapse)
    {

    }
}
