/*
 * Cannon variant of ParabolaAttack that aims at the target's stand point instead of a random spot
 * and pushes targets away from the projectile's landing point.
 */
using UnityEngine;

class CannonAttack : ParabolaAttack
{
    public CannonAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }
    protected override Vector3 LocateBulletTargetPoint(AttackTarget target)
    {
        BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
        // Objects without a BattleUnit are aimed at their transform position.
        if (battleUnit == null) { return target.transform.position; }
        Vector3 standPoint = battleUnit.StandPoint.transform.position;
        standPoint.z = CommonSettings.ZDepthBullet;
        return standPoint;
    }
    public override void HitForceOnTarget(AttackTarget target, Vector2 hitForceOriginPoint)
    {
        base.HitForceOnTarget(target, mFlyAgent.TargetPoint);
    }
}
