/*
 * Attacks live targets in its own room. The target list is pruned and refilled on a countdown, and
 * a room attack fires whenever targets exist and speed time allows.
 */
using UnityEngine;
using System;

public class RoomAttackerAI : AIAgent
{
	// 执行时间
	public float time = 0;
	
    public override void DoUpdate(float elapse)
    {
        if (AttackCount <= 0 || TargetCount <= 0)
            return;

        if (ProcessAttackTimes("Death1"))
            return;
		
		time = time - 0.02f;
		if(time <= 0)
		{
	        ReduceAttackTargets(delegate(AttackTarget target)
	        {
	            return target == null || target.Health <= 0 || !IsInTheSameRoom(target);
	        });
	
	        if (AttackTargets.Count < TargetCount)
	        {
	            ReplenishAttackTargets(delegate(AttackTarget target)
	            {
	                return target != null && target.Health > 0 && IsInTheSameRoom(target);
	            });
	        }
			
			// After a reset to 0.1, with 0.02 taken per update, the list is rebuilt about every
			// fifth update, while attacks are still checked on every update.
			time = 0.1f;
		}


        CumulateSpeedTime();
        if (AttackTargets.Count > 0 && TestSpeedTime())
        {
            AttackForRoomAttack(null);
            --AttackTimes;
            ClearSpeedTime();
        }
    }
}
