/*
 * Attacks from a fixed spot at targets whose distance lies between CloseRange and AttackRange. The
 * target list is rebuilt on a slow timer, while attacks fire whenever speed time allows.
 */
using UnityEngine;
using System;

public class StaticAttackerAI : AIAgent
{
    private float mLastActionTime = 0;
    
    private float mReActionInterval = 1;
    // 执行时间
	public float time = 0;
	
    public override void DoUpdate(float elapse)
    {
        if (AttackCount <= 0 || TargetCount <= 0)
            return;

        if (ProcessAttackTimes("Death1"))
            return;

        CumulateSpeedTime();
        
        // A recheck happens once mReActionInterval (1 second) has passed. time falls only on
        // rechecks and is reset to 0.03 after a rebuild, so it goes to 0.01 (skip) and then -0.01
        // (rebuild). The list is therefore rebuilt on every second recheck, about every two
        // seconds.
        bool recheck = Time.time - mLastActionTime >= mReActionInterval;
        if (recheck)
        {
            mLastActionTime = Time.time;
            time = time - 0.02f;
        }

		if(recheck && time <= 0)
		{
	        ReduceAttackTargets(delegate(AttackTarget target)
	        {
	            return target == null || target.Health <= 0 || DistanceFrom(target) > AttackRange || DistanceFrom(target) < CloseRange;
	        });
			
	        if (AttackTargets.Count < TargetCount)
	        {
	            ReplenishAttackTargets(delegate(AttackTarget target)
	            {
	                // Candidates may be up to AttackRange plus 2 away, but the next rebuild drops
	                // any target beyond AttackRange.
	                return target != null && target.Health > 0 && DistanceFrom(target) <= AttackRange+2 && DistanceFrom(target) >= CloseRange;
	            });
	        }
			
			time = 0.03f;
		}
			
        if (AttackTargets.Count > 0 && TestSpeedTime())
        {
            AttackByDefault(null);
            --AttackTimes;
            ClearSpeedTime();
        }
    }
}
