/*
 * Runs a bullet attack that flies in a straight line, damaging targets it passes until a set
 * number are hit, and can then fly back to its launch point. Start records the caster's position
 * and moves to BeforeReady. BeforeReady turns the caster toward the target, plays the attack
 * animation and routes animation events to AnimFocusEvent. The focus event spawns the bullet,
 * reads its tuning from AttackParam and builds one or two LineFlyAgent legs whose Move events feed
 * OnMove. DoFly drives the forward leg, then the backward one. OnMove applies damage and can cut
 * the flight short through Hit, and DoStop destroys the spawned objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 穿透技能
/// </summary>
internal class PenetrateAttack : AttackObject
{
    protected GameObject mHitEffectObject = null;
    protected GameObject mFlyingEffect = null;
    private float mHurtRadius;                      //伤害半径
    private int mPenetrate;                         //穿透数量
    /// <summary>
    /// Captured once in Start, so every hit is credited to where the caster stood when the attack
    /// began, even if it moves during the flight.
    /// </summary>
    private Vector3 AttackOriginPoint = Vector3.zero;   //伤害来源点
    private Vector3 mLastFlyEffectPosition = Vector3.zero;
    /// <summary>
    /// Keeps a target from being hit twice on one leg. It is cleared when the forward leg arrives,
    /// so a returning bullet can hit the same targets again.
    /// </summary>
    private List<AttackTarget> mHurtTargets;    //已经受伤的目标
    protected LineFlyAgent mForewardFlyAgent;
    /// <summary>
    /// Stays null unless the TurnBack parameter is set. DoFly uses that null to decide whether the
    /// attack ends at the far point.
    /// </summary>
    protected LineFlyAgent mBackwardFlyAgent;
    /// <summary>
    /// Despite the comment, everything added here is destroyed in DoStop: the bullet and each hit
    /// effect.
    /// </summary>
    protected List<GameObject> mUndestroyGameObjects;   //不应该随攻击销毁的物体

    public PenetrateAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    public override void Start()                     //invoke once  
    {
        base.Start();
        // Reset here because DoFly tests it for null to tell a one-way bullet from a returning
        // one.
        mBackwardFlyAgent = null;
        mHurtTargets = new List<AttackTarget>();
        mUndestroyGameObjects = new List<GameObject>();
        AttackOriginPoint = mCaster.transform.position;
        AttackParam = Template.AttackParamTable;
        GoToStage(AttackStage.BeforeReady);
    }

    public override void BeforeReady(float elapse)
    {
        // While the caster is frozen nothing changes and the stage stays BeforeReady, so the setup
        // is retried on a later call.
        if (!mCaster.gameObject.GetComponent<BattleUnit>().isFreezing)
        {
            MovementAgent ma = mCaster.GetComponent<MovementAgent>();
            if (ma != null)
            {
                // Ties go Right: only a caster strictly to the right of the target faces Left.
                ma.orientation = (mCaster.transform.position.x > mTarget.transform.position.x) ? MovementAgent.Orientation.Left : MovementAgent.Orientation.Right;
            }

            GameObject casterBodyCollider = XUtility.FindGameObjectInChildrenRecursively(mCaster.gameObject, "Rotation");

            if (casterBodyCollider != null)
            {
                Vector3 targetPos = Target.transform.position - casterBodyCollider.transform.position;
                // Dropping z keeps the aim in the 2D play plane; e.g. an offset of (3, 4, 2) is
                // aimed as (3, 4, 0).
                targetPos.z = 0f;

                Vector3 up = Caster.transform.up;
                casterBodyCollider.transform.rotation = Quaternion.LookRotation(targetPos, up);
            }

            PlayAttackAnim(mCaster.animation, WrapMode.Once);

            AnimationController controller = mCaster.gameObject.GetComponent<AnimationController>();
            // Without a controller the stage stays BeforeReady, so the animation is started again
            // on the next call.
            if (null == controller)
            {
                //错误处理
                return;
            }
            // Assigned with =, so this replaces any earlier handler rather than adding to it.
            controller.OnAnimEvent = AnimFocusEvent;
            GoToStage(AttackStage.Ready);
        }
    }

    public override void DoReady(float elapse)
    {
    }

    public virtual void AnimFocusEvent( AnimationState anim, string message)
    {
        if (message.StartsWith(AnimationController.AnimEventType.AnimFocus.ToString()))
        {
            // Only a focus event while Ready launches a bullet. The move to Fly below makes later
            // focus events do nothing.
            if (Stage == AttackStage.Ready)
            {
                //生成子弹，开始飞行
                BattleUnit caster = mCaster.gameObject.GetComponent<BattleUnit>();
                if (null != caster)
                {
                    mFlyingEffect = CreateSelfPlayEffect(Template.BulletModel);
                    if (mFlyingEffect == null)
                    {
                        //增加不可见的攻击物
                        mFlyingEffect = new GameObject("Invisible bullet");
                    }
                    mFlyingEffect.transform.localRotation = Quaternion.Euler(0,0,0);

                    Vector3 attackPoint = caster.AttackPoint.transform.position;
                    attackPoint.z = CommonSettings.ZDepthBullet;

                    mFlyingEffect.transform.position = attackPoint;
                    
                    mPenetrate = AttackParam.Int("Penetrate");
                    float turnPoint = AttackParam.Float("TurnPoint");
                    float turnBackSpeed = AttackParam.Float("TurnBackSpeed");
                    float turnBackAcceleration = AttackParam.Float("TurnBackAcceleration");
                    mHurtRadius = AttackParam.Float("HurtRadius");
                    bool turnBack = AttackParam.Bool("TurnBack");
                    float speed = AttackParam.Float("Speed");
                    float acceleration = AttackParam.Float("Acceleration");
                    bool crossCastle = AttackParam.Bool("CrossCastle");
                    // System.Enum.Parse is case-sensitive and throws if the table string does not
                    // name a member.
                    ESpecifyDirection sepcifiedDir = (ESpecifyDirection)System.Enum.Parse(typeof(ESpecifyDirection), AttackParam.String("SpecifyDirection"));

                    ERotationType rotationType = (ERotationType)System.Enum.Parse(typeof(ERotationType), AttackParam.String("EffectRoatation"));

                    Vector3 bulletTargetPoint = LocateBulletTargetPoint(mTarget);

                    // Replaces the real target with a point exactly TurnPoint away in the chosen
                    // direction, clamped to the town when CrossCastle is false.
                    bulletTargetPoint = CorrectTargetPoint(bulletTargetPoint, attackPoint, sepcifiedDir, crossCastle, turnPoint);

                    Vector3 vec = bulletTargetPoint - attackPoint;
                    float accelerationTime = 0f;
                    float decelerationStartTime = 0f;
                    // Acceleration below 0.0001 counts as none, so the leg time is distance over
                    // speed; e.g. 20 units at speed 5 takes 4 seconds.
                    if (acceleration < 0.0001f)
                    {
                        decelerationStartTime = vec.magnitude / speed;
                    }
                    else
                    {
                        accelerationTime = speed / acceleration;
                        // Solves for the total travel time from the distance; e.g. distance 20,
                        // acceleration 5, accelerationTime 2 gives 8 + 4 = 12.
                        float delta = 2 * vec.magnitude / acceleration + accelerationTime * accelerationTime;
                        // Square root of delta minus accelerationTime; with the numbers above,
                        // sqrt(12) - 2 is added to the start time. delta is never negative here.
                        decelerationStartTime = Mathf.Sqrt(delta) - accelerationTime;
                    }

                    // Turns the leg duration into an absolute game time, because the backward
                    // agent takes it in the same argument where the forward agent gets Time.time.
                    decelerationStartTime += Time.time;

                    mForewardFlyAgent = new LineFlyAgent(Time.time, attackPoint, bulletTargetPoint, speed, acceleration, mFlyingEffect, rotationType, caster.gameObject);
                    mForewardFlyAgent.Move += new LineFlyAgent.MoveEvent(OnMove);

                    if (turnBack)
                    {
                        // The return leg runs from the far point back to the launch point with its
                        // own speed and acceleration, and moves the same bullet object.
                        mBackwardFlyAgent = new LineFlyAgent(
                            decelerationStartTime,
                            bulletTargetPoint,
                            attackPoint,
                            turnBackSpeed,
                            turnBackAcceleration,
                            mFlyingEffect,
                            rotationType,
                            caster.gameObject);
                        mBackwardFlyAgent.Move += new LineFlyAgent.MoveEvent(OnMove);
                    }

                    
                    // Registered so DoStop destroys the bullet if the attack is stopped
                    // mid-flight.
                    mUndestroyGameObjects.Add(mFlyingEffect);
                }
                GoToStage(AttackStage.Fly);
            }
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

        // Called after every animation event, whatever its type.
        PlayCasterStandWhenNothingPlay();
    }

    /// <summary>
    /// Gives the bullet a fixed reach: the result lies trunBackDistance from the start. With start
    /// (0,0), target (-3,4) and distance 10, Horizontal yields (-10,0), Vertical yields (0,10), and
    /// the other modes yield (-6,8). Unity's Mathf.Sign returns 1 for zero, so a target straight
    /// above goes right in Horizontal mode.
    /// </summary>
    protected Vector3 CorrectTargetPoint(Vector3 bulletTargetPoint, Vector3 bulletStartPoint, ESpecifyDirection sepicfiedDirection, bool crossCastle, float trunBackDistance)
    {
        Vector3 vec = bulletTargetPoint - bulletStartPoint;
        switch (sepicfiedDirection)
        {
            case ESpecifyDirection.Horizontal:
                vec.x = Mathf.Sign(vec.x) * trunBackDistance;
                vec.y = 0;
                vec.z = 0;
                bulletTargetPoint = vec + bulletStartPoint;   
                break;
            case ESpecifyDirection.Vertical:
                vec.x = 0;
                vec.y = Mathf.Sign(vec.y) * trunBackDistance;
                vec.z = 0;
                bulletTargetPoint = vec + bulletStartPoint; 
                break;
            case ESpecifyDirection.None:
            case ESpecifyDirection.LeftHand:
            case ESpecifyDirection.RightHand:
                bulletTargetPoint = vec.normalized * trunBackDistance + bulletStartPoint;
                break;
        }

        // Each clamp shortens vec along its own direction so that only the offending coordinate
        // lands on the edge. E.g. with start x 2, left edge 0 and vec (-6,8), k is -0.6, the new
        // length 2/0.6 ≈ 3.33 gives vec (-2, 2.67), and the target lands at x 0. The checks run in
        // order on the updated vec, so a later one can shorten it further.
        if (!crossCastle)
        {
            Town town = GameApp.GameWorld.CurrentTown;
            // The town's bounds come from the lower-left corner of room (0,0) and the upper-right
            // corner of the last room.
            Room lbRoom = town.GetRoomByLocation(0, 0);
            Room rtRoom = town.GetRoomByLocation(town.RowsNumber - 1, town.ColumnsNumber - 1);

            float k = 1;

            if (bulletTargetPoint.x < lbRoom.PointLB.x)
            {
                k = vec.x / vec.magnitude;
                vec = vec.normalized * (bulletStartPoint.x - lbRoom.PointLB.x) / Mathf.Abs(k);
                bulletTargetPoint = vec + bulletStartPoint;
            }

            if (bulletTargetPoint.x > rtRoom.PointRT.x)
            {
                k = vec.x / vec.magnitude;
                vec = vec.normalized * (rtRoom.PointRT.x - bulletStartPoint.x)  / Mathf.Abs(k);
                bulletTargetPoint = vec + bulletStartPoint;
            }

            if (bulletTargetPoint.y < lbRoom.PointLB.y)
            {
                k = vec.y / vec.magnitude;
                vec = vec.normalized * (bulletStartPoint.y - lbRoom.PointLB.y) / Mathf.Abs(k);
                bulletTargetPoint = vec + bulletStartPoint;
            }

            if (bulletTargetPoint.y > rtRoom.PointRT.y)
            {
                k = vec.y / vec.magnitude;
                vec = vec.normalized * (rtRoom.PointRT.y - bulletStartPoint.y)  / Mathf.Abs(k);
                bulletTargetPoint = vec + bulletStartPoint;
            }
        }

        return bulletTargetPoint;
    }

    public override void DoFly(float elapse)
    {
        // Once the forward leg has arrived and a return leg exists, only the return leg is driven.
        // The attack ends when that leg arrives too.
        if (mBackwardFlyAgent != null && mForewardFlyAgent.ReachTarget)
        {
            if (!mBackwardFlyAgent.ReachTarget)
            {
                mBackwardFlyAgent.DoFly(elapse);
            }
            else
            {
                GoToStage(AttackStage.End);
            }
        }
        else
        {
            if (!mForewardFlyAgent.ReachTarget)
            {
                mForewardFlyAgent.DoFly(elapse);
                if (mForewardFlyAgent.ReachTarget)
                {
                    // Clearing at the turn lets the return trip hit the outbound trip's targets
                    // again.
                    mHurtTargets.Clear();
                }
            }
            else
            {
                // A one-way bullet ends here, on the call after it arrives.
                if (mForewardFlyAgent.ReachTarget && mBackwardFlyAgent == null)
                {
                    GoToStage(AttackStage.End);
                }
            }
        }
    }

    /// <summary>
    /// Both flight agents call this for every movement step, passing the step's start and offset.
    /// Targets are selected for the span up to nextPoint using mHurtRadius.
    /// </summary>
    public void OnMove(Vector3 startPoint, Vector3 step)
    {
        Vector3 nextPoint = startPoint + step;
        List<AttackTarget> hurtTargets = SelectSplashTargets(nextPoint, startPoint, mHurtRadius);

        if (hurtTargets != null)
        {
            for (int i = 0; i < hurtTargets.Count; i++)
            {
                // Targets already hit on this leg, and the caster itself, are skipped.
                if (mHurtTargets.Contains(hurtTargets[i]) || hurtTargets[i] == mCaster)
                    continue;

                mHurtTargets.Add(hurtTargets[i]);
                //播放攻击效果
                nextPoint.z = CommonSettings.ZDepthBulletHit; //特效优先显示firstGrid

                // Hit effects are only spawned above the frame-rate threshold. Damage is applied
                // either way.
                if (GameApp.msInstance.fps > CommonSettings.FpsOptimizationValue)
                {
                    mHitEffectObject = CreateSelfPlayEffect(Template.HitEffect, nextPoint);
                    mUndestroyGameObjects.Add(mHitEffectObject);
                }

                DamageOnTarget(hurtTargets[i], AttackOriginPoint);
                // nextPoint now carries the hit z depth, so the splash is centred there. Splash
                // uses Template.DamageRadius, which is separate from the mHurtRadius used to pick
                // targets.
                DamageOnSplashTargets(nextPoint, Template.DamageRadius);
                // The count restarts at zero after the turn, so each leg may hit up to Penetrate
                // targets. Equality is tested after an Add, so a Penetrate of zero or less never
                // matches and the bullet keeps going. After the break, any remaining targets in
                // this step are ignored.
                if (mHurtTargets.Count == mPenetrate)
                {
                    GoToStage(AttackStage.Hit);
                    GameObject.Destroy(mFlyingEffect);
                    mFlyingEffect = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only the most recent hit effect is tracked. Unity's == reports a destroyed object as null,
    /// so the attack ends once that effect is gone, or at once if none was made.
    /// </summary>
    public override void DoHit(float elapse)
    {
        if (mHitEffectObject == null)
        {
            GoToStage(AttackStage.End);
        }
    }

    public override void DoStop()
    {
        GoToStage(AttackStage.None);
        // The list is created in Start, so this check covers a stop before Start has run. Entries
        // may already be destroyed, which the inner check allows for.
        if (mUndestroyGameObjects != null)
        {
            for (int i = 0; i < mUndestroyGameObjects.Count; i++)
            {
                if (mUndestroyGameObjects[i] != null)
                {
                    GameObject.Destroy(mUndestroyGameObjects[i]);
                }
            }
            mUndestroyGameObjects.Clear();
        }
        PlayCasterStandWhenNothingPlay();
    }
}
