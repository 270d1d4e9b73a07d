/*
 * Throws a stone that first flies to a standing point in the caster's room and then rolls,
 * damaging enemies it passes. Start resets the hit lists and moves to BeforeReady, where the
 * attack animation starts and AnimFocusEvent is hooked to the caster's AnimationController. The
 * focus event in the Ready stage builds the stone, a LineFlyAgent for the launch and a
 * MovementAgent for the roll, then enters Fly. DoFly runs the launch, starts rolling, damages
 * targets near the stone and moves to BeforeEnd when rolling stops. BeforeStop waits for the last
 * hit effect, and DoStop destroys the objects kept in mUndestroyGameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 滚动的石头
/// </summary>
internal class RollingStoneAttack : AttackObject
{
    /// <summary>
    /// Holds only the most recent hit effect; BeforeStop ends the attack once this reference
    /// compares equal to null, as a destroyed Unity object does.
    /// </summary>
    protected GameObject mHitEffectObject = null;
    private int mMaxHitNum;                         //穿透数量
    private float mHurtRadius;                      //伤害半径
    private MovementAgent mStoneMovementAgent;
    /// <summary>
    /// Room chosen by GetMoveTowardRoom; its standing point is where the launch flight ends and the
    /// roll begins.
    /// </summary>
    private Room mStartRollingRoom;

    private Vector3 mStoneStartPoint;
    protected GameObject mFlyingEffect = null;
    /// <summary>
    /// Never cleared during the attack, so each target is damaged at most once over the whole roll.
    /// </summary>
    private List<AttackTarget> mHurtTargets;        //已经受伤的目标
    /// <summary>
    /// Non-null only while the launch flight is running; DoFly sets it to null when rolling starts.
    /// </summary>
    private LineFlyAgent mFlyAgent;                 //石头飞行代理
    protected List<GameObject> mUndestroyGameObjects;   //不应该随攻击销毁的物体

    public RollingStoneAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    public override void Start()                     //invoke once  
    {
        base.Start();
        mHurtTargets = new List<AttackTarget>();
        mUndestroyGameObjects = new List<GameObject>();
        AttackParam = Template.AttackParamTable;
        // Read as an int, so a fractional radius in the table is truncated.
        mHurtRadius = AttackParam.Int("HurtRadius");
        mStoneMovementAgent = null;
        GoToStage(AttackStage.BeforeReady);
        mHitEffectObject = null;
    }

    public override void BeforeReady(float elapse)
    {
        PlayAttackAnim(mCaster.animation, WrapMode.Once, true);

        AnimationController controller = mCaster.gameObject.GetComponent<AnimationController>();
        // Without a controller the method returns before changing stage, so the attack stays in
        // BeforeReady.
        if (null == controller)
        {
            //错误处理
            return;
        }
        // Assigning replaces any handler already set on the controller rather than adding to it.
        controller.OnAnimEvent = AnimFocusEvent;
        GoToStage(AttackStage.Ready);
    }

    public override void DoReady(float elapse)
    {

    }

    public void AnimFocusEvent(AnimationState anim, string message)
    {
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            // The stage check stops a second focus event from creating another stone once the
            // attack has entered Fly.
            if (Stage == AttackStage.Ready)
            {
                //生成石头，开始滚动
                BattleUnit caster = mCaster.gameObject.GetComponent<BattleUnit>();
                mFlyingEffect = CreateSelfPlayEffect(Template.BulletModel);
                if (mFlyingEffect == null)
                {
                    //增加不可见的攻击物
                    mFlyingEffect = new GameObject("Invisible bullet");
                }


                Vector3 attackPoint = caster.AttackPoint.transform.position;
                // Fixed bullet depth, matching the standing point's z set below, so the launch
                // stays in one depth plane.
                attackPoint.z = CommonSettings.ZDepthBullet;
                mFlyingEffect.transform.position = attackPoint;
                mStartRollingRoom = GetMoveTowardRoom(caster);
                // The stone gets its own MovementAgent so it can move on the room grid like a
                // unit.
                mStoneMovementAgent = mFlyingEffect.AddComponent<MovementAgent>();
                
                // The stone first flies to a standing point in the caster's room, then rolls from
                // there.
                Vector3 stoneRollingStartPoint = mStoneMovementAgent.StandAt(mStartRollingRoom.Rows, mStartRollingRoom.Columns, 75f);
                stoneRollingStartPoint.z = CommonSettings.ZDepthBullet;
                // The launch uses StartSpeed and StartAcceleration and no rotation; rolling speed
                // is read separately as Speed when the roll starts.
                mFlyAgent = new LineFlyAgent(
                    Time.time, 
                    attackPoint, 
                    stoneRollingStartPoint, 
                    AttackParam.Float("StartSpeed"), 
                    AttackParam.Float("StartAcceleration"), 
                    mFlyingEffect, 
                    ERotationType.None,
                    caster.gameObject);
                
                // Kept here so DoStop destroys the stone.
                mUndestroyGameObjects.Add(mFlyingEffect);

                GoToStage(AttackStage.Fly);
            }
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimAudio.ToString()))
        {
            PlayAttackAudio(message);
        }
        else if (message.StartsWith(AnimationController.AnimEventType.AnimEffect.ToString()))
        {
            // Audio and effect events are handled in any stage; the effect plays only while fps is
            // above the optimization threshold.
            BattleUnit caster = mCaster.GetComponent<BattleUnit>();
            if (null != caster && GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
            {
                PlayAttackEffect(caster.AttackPoint.transform.position);
            }
        }
    }

    public Room GetMoveTowardRoom(BattleUnit battleUnit)
    {
        if (battleUnit.PosR > 0)
        {
            // Stairs is indexed by PosR - 1, so the town must hold a stair for every row above 0;
            // every branch then returns the room at the unit's own row and column.
            Stair upStair = GameApp.GameWorld.CurrentTown.Stairs[battleUnit.PosR - 1];
            if (upStair.LocationColumns <= battleUnit.PosC)
            {
                return GameApp.GameWorld.CurrentTown.GetRoomByLocation(battleUnit.PosR, battleUnit.PosC);
            }
            else
            {
                return GameApp.GameWorld.CurrentTown.GetRoomByLocation(battleUnit.PosR, battleUnit.PosC);
            }
        }
        else
        {
            return GameApp.GameWorld.CurrentTown.GetRoomByLocation(battleUnit.PosR, battleUnit.PosC);
        }
    }

    public override void DoFly(float elapse)
    {
        // On a voluntary quit the caster's physical damage is zeroed, so the stone keeps moving
        // but deals nothing.
        if (GameApp.BattleSystem.Context.VoluntarilyQuit)
        {
            this.Caster.PhysicalDamage = 0;
        }

        if (mFlyAgent != null)
        {
            if (!mFlyAgent.ReachTarget)
            {
                mFlyAgent.DoFly(elapse);
                // Returning here means no target is damaged during the launch flight, only while
                // rolling.
                return;
            }
            else
            {
                // Rolling starts only when the launch flight arrives; clearing mFlyAgent makes
                // this run once.
                mStoneMovementAgent.StartMove(0, 0, AttackParam.Int("MaxRollingNum"), 0, null);
                mStoneMovementAgent.BaseSpeed = AttackParam.Float("Speed");
                mFlyAgent = null;
            }
        }

        // The attack ends when the stone stops rolling.
        if (!mStoneMovementAgent.IsMoving)
        {
            GoToStage(AttackStage.BeforeEnd);
            return;
        }

        // Targets are taken around the stone's current position only, once per DoFly call.
        List<AttackTarget> hurtTargets = SelectSplashTargets(mFlyingEffect.transform.position, mHurtRadius);

        if (hurtTargets != null)
        {
            for (int i = 0; i < hurtTargets.Count; i++)
            {
                if (mHurtTargets.Contains(hurtTargets[i]) || hurtTargets[i] == mCaster)
                    continue;

                mHurtTargets.Add(hurtTargets[i]);

                Vector3 point = Vector3.zero;
                // The damage source is put one unit behind the target on the side the stone comes
                // from, based on its orientation.
                if (mStoneMovementAgent.orientation == MovementAgent.Orientation.Left)
                {
                    point = new Vector3(hurtTargets[i].transform.position.x + 1, hurtTargets[i].transform.position.y, 0);
                }
                else 
                {
                    point = new Vector3(hurtTargets[i].transform.position.x - 1, hurtTargets[i].transform.position.y, 0);
                }
                DamageOnTarget(hurtTargets[i], point);
                //播放攻击效果
                mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, mFlyingEffect.transform.position);
                if (mHitEffectObject != null)
                {
                    Vector3 pos = mHitEffectObject.transform.position;
                    // Hit effects are moved to the hit depth, in front of the stone's bullet
                    // depth.
                    pos.z = CommonSettings.ZDepthBulletHit;
                    mHitEffectObject.transform.position = pos;
                }
                // mMaxHitNum is never assigned here, so it stays 0 and this check never matches
                // after a hit; rolling ends only when movement stops.
                if (mHurtTargets.Count == mMaxHitNum)
                {
                    GoToStage(AttackStage.BeforeEnd);
                    GameObject.Destroy(mFlyingEffect);
                    mFlyingEffect = null;
                    break;
                }
            }
        }

        // Runs after every rolling frame that reaches this point, replaying the caster's Death1
        // loop whenever nothing else is playing.
        PlayCasterLoopWhenNothingPlay(BattleUnitAction.Death1);
    }

    public override void BeforeStop()
    {
        // Waits until the last hit effect is gone before ending.
        if (mHitEffectObject == null)
        {
            GoToStage(AttackStage.End);
        }
    }

    public override void DoStop()
    {
        // The stage goes to None before cleanup, so the per-stage methods no longer act on this
        // attack.
        GoToStage(AttackStage.None);
        if (mUndestroyGameObjects != null)
        {
            foreach (GameObject go in mUndestroyGameObjects)
            {
                // Entries can already be destroyed, for example the stone removed on reaching the
                // hit count, and such entries compare equal to null.
                if (go != null)
                {
                    GameObject.Destroy(go);
                }
            }
            // Clearing the list means a repeated DoStop call finds nothing left to destroy.
            mUndestroyGameObjects.Clear();
        }
        PlayCasterLoopWhenNothingPlay(BattleUnitAction.Death1);
    }
}
