/*
 * Homing variant of LineAttack that shifts the fly agent's target point by however far the target
 * has moved since the previous update.
 */
using UnityEngine;

class FollowAttack : LineAttack
{
    bool mFollowTarget;
    Vector3 mLastTargetPosition;
    public FollowAttack(AttackCaster caster, AttackTarget target) : base(caster, target)
    {
    }

    public override void Start()
    {
        base.Start();

    }

    public override void AnimFocusEvent(AnimationState anim, string message)
    {
        if (IsInvalidAttackObjectGotoStage(AttackStage.End)) { return; }
        base.AnimFocusEvent(anim, string.Empty);
        mLastTargetPosition = mTarget.transform.position;
    }
    public override void DoFly(float elapse)
    {
        if (IsValidTargetBattleUnit(mTarget))
        {
            // A target moving from (10,0) to (12,1) shifts TargetPoint by (2,1). Once the target
            // is invalid, the point stops following.
            mFlyAgent.TargetPoint += mTarget.transform.position - mLastTargetPosition;
            mLastTargetPosition = mTarget.transform.position;
        }
        base.DoFly(elapse);
    }
}
