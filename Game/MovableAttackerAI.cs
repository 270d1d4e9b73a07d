/*
 * Drives a walking attacker that keeps one current target, walks to a column beside it and attacks
 * once in range. When that target is gone or dead, it searches for a new one anywhere.
 * mApproachingTarget remembers which target a move was last issued for, so StartMove is issued
 * again only when the target changes. A door reported by movement becomes the target while no
 * living door target exists. Grizzly skips the cooldown, Hag ignores doors and heads for the
 * palace, and Bat aims at a facility's last tile.
 */
using UnityEngine;
using System;

public class MovableAttackerAI : AIAgent
{
    /// <summary>
    /// Public, so other code can read or replace the current target; TargetValid treats null or
    /// zero health as having no target.
    /// </summary>
    public AttackTarget mAttackTarget = null;
    public AttackTarget mApproachingTarget = null;
    private MovementAgent mMovementAgent;

    private AttackTarget mDoorTarget = null;

	// 执行时间
	public float time = 0;
	
    public override void DoStart()
    {
        mMovementAgent = GetComponent<MovementAgent>();

        // Hag returns before subscribing, so door events never redirect it.
        if (GetComponent<Monster>().Template.MonsterType == EMonsterType.Hag)
            return;

        mMovementAgent.OnDoor += delegate(int r, int c, GameObject o)
        {
            // A door becomes the target only while there is no door target or the last one has
            // died; o is dereferenced without a check, so the handler expects a non-null object.
            if (mDoorTarget == null || mDoorTarget.Health <= 0)
            {
                InsertDoorTarget(o.gameObject);
                mDoorTarget = o.GetComponent<AttackTarget>();
                mAttackTarget = mDoorTarget;
            }
        };
    }

    public override void DoUpdate(float elapse)
    {
        if (AttackCount <= 0 || TargetCount <= 0)
            return;

        if (ProcessAttackTimes("Death1"))
            return;

        AttackTarget mAttackTargettwo = null;

        CumulateSpeedTime();

		// time falls by a fixed 0.02 per update rather than by elapse. Since it starts at 0, it is
		// due on the first update, and nothing in this class raises it again.
		time = time - 0.02f;
		if(time <= 0)
		{
			// Grizzly skips the cooldown since the last attack; every other type waits
			// ActionTimeofAttack seconds.
			if(gameObject.GetComponent<Monster>().Template.MonsterType != EMonsterType.Grizzly)
			{
                if (Time.time - mLastAttackTime < ActionTimeofAttack)
                {
                    return;
                }
			}

	        if (TargetValid())
	        {
	            BattleUnit at = mAttackTarget.GetComponent<BattleUnit>();

				// A move is issued only when the target differs from the one last approached, so
				// an unchanged target is not re-routed every frame.
				if (mApproachingTarget != mAttackTarget)
                {
		                    Facility hostFacility = at.HostFacility;
		                    if (hostFacility != null)
                    {
		                       mMovementAgent.StartMove(at.PosR, mMovementAgent.CheckSide(at), int.MaxValue, 0, mAttackTargettwo);
		                   }
		                   else
                   {
		                       mMovementAgent.StartMove(at.PosR, mMovementAgent.CheckSide(at), int.MaxValue, 0, mAttackTargettwo);
		                   }
		                mApproachingTarget = mAttackTarget;                       
				}
            	
	            if (TargetAttackable())
	            {
	                AttackEnemy();
	            }
	            else if (mMovementAgent.ReachDestination)
	            {
	                // Once the unit has arrived but is still out of range, it walks to the
	                // target's row again if its position differs from the target's in X or Y.
	                if (at.Pos.X != mMovementAgent.Pos.X ||
	                    at.Pos.Y != mMovementAgent.Pos.Y
	                )
                    {
	                    mMovementAgent.StartMove(at.Pos.Row,mMovementAgent.CheckSide(at));
                    }
	            }
	        }
	        else
	        {
		            // The list is cleared first, so a new target always comes from a fresh search.
		            AttackTargets.Clear();
		
			        if(gameObject.GetComponent<Monster>().Template.MonsterType == EMonsterType.Grizzly)
			        {
			            // Whenever Grizzly loses its target, it zeroes its attack cooldown and
			            // presets mAttackCumulant to AttackSpeed.
			            ActionTimeofAttack = 0;
			            mAttackCumulant = AttackSpeed;
			        }
		
		            // A unit on a stair waits until it leaves before searching.
		            if (mMovementAgent.IsOnStair)
		                return;
		
					ReSearchTargets();
					
		            if (AttackTargets.Count == 0)
		            {
		                // With nothing to attack, a unit that is still moving is sent to the
		                // palace cell, and a standing one stays put.
		                if (IsMoving)
		                {
		                    int moveTo = GameApp.GameWorld.CurrentTown.Palace.LocationRows;
		                    int moveTocol = GameApp.GameWorld.CurrentTown.Palace.LocationColumns;
		
		                    int dir = UnityEngine.Random.Range(1, 2);
		                    mMovementAgent.StartMove(moveTo, moveTocol);
		                }

		                return;
		            }
		
		            mAttackTarget = AttackTargets[0];
		            
		            BattleUnit au = mAttackTarget.GetComponent<BattleUnit>();

		            // Setting mApproachingTarget here stops the next update from issuing a second
		            // move to the same target.
		            mApproachingTarget = mAttackTarget;

		            Facility hostFacility = au.HostFacility;
		
		            if (hostFacility != null)
		            {
		                MonsterTemplate temp = gameObject.GetComponent<Monster>().Template;
		                if (temp.MonsterType == EMonsterType.Bat)
		                {
		                    // Bat aims at the facility's last tile column, PosC plus Tile minus 1:
		                    // a 3-tile facility at column 4 gives column 6. Single-tile facilities
		                    // use PosC.
		                    if (au.HostFacility.FacilityTemplate.Tile > 1)
						    {
		                    	mMovementAgent.StartMove(au.PosR, au.PosC + au.HostFacility.FacilityTemplate.Tile-1, int.MaxValue, 0, mAttackTargettwo);
						    }
				            else
				      	    {
				      	        mMovementAgent.StartMove(au.PosR, au.PosC, int.MaxValue, 0, mAttackTargettwo);
				      	    }

		                    
		                }
		                else
		                    mMovementAgent.StartMove(au.PosR, mMovementAgent.CheckSide(au), int.MaxValue, 0, mAttackTargettwo);
		            }
		            else if (gameObject.GetComponent<Monster>().Template.MonsterType == EMonsterType.Hag)
		            {
		                // When the target has no host facility, Hag heads for the palace instead
		                // of the target.
		                mMovementAgent.StartMove(GameApp.GameWorld.CurrentTown.Palace.LocationRows,
		                                         GameApp.GameWorld.CurrentTown.Palace.LocationColumns, int.MaxValue, 0, null);
		            }
		            else
		            {
		                mMovementAgent.StartMove(au.PosR, mMovementAgent.CheckSide(au), int.MaxValue, 0, mAttackTargettwo);
		            }
			}
			
	        if (gameObject.GetComponent<Monster>().Template.MonsterType == EMonsterType.Grizzly)
	        {
	            // Grizzly always leaves the pass with ActionTimeofAttack at 0.
	            ActionTimeofAttack = 0;
	            if (Time.time - mLastAttackTime < ActionTimeofAttack)
	                return;
	        }
		}
    }

    private void OnDisable()
    {
        // The movement agent is switched off along with this AI, so the unit stops walking while
        // disabled; nothing here switches it back on.
        if (mMovementAgent != null)
            mMovementAgent.enabled = false;
    }

    private bool TargetAttackable()
    {
        // Besides the range check (closer than AttackRange plus 4) and the floor, stair and castle
        // checks, the target must be the one being approached. That check fails while
        // mApproachingTarget is out of date.
        if (DistanceFrom(mAttackTarget) < AttackRange + 4 &&
            IsOnTheSameFloor(mAttackTarget) && !mMovementAgent.IsOnStair &&
            mMovementAgent.InCastle
        )
            if (mApproachingTarget == mAttackTarget && mApproachingTarget != null)
            {
                if (mApproachingTarget.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
                {

                    // A building also needs the unit high enough in its room. Local y must be at
                    // least Rows times 14, minus the StandPoint child's local y, plus 1: 2 rows
                    // and a StandPoint at 3 need y of 26 or more.
                    if (transform.localPosition.y >=
                        GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(mApproachingTarget.transform.position).Rows *
                        14f - transform.FindChild("StandPoint").localPosition.y + 1)
                    {
                        return true;
                    }
                }
                else
                {

                    return true;
                }
            }

        return false;
    }

    void AttackEnemy()
    {
        if (mMovementAgent.IsMoving)
            mMovementAgent.StopMove();

        if (TestSpeedTime())
        {
            AttackByDefault(null);
            --AttackTimes;
            ClearSpeedTime();
        }
    }

    bool TargetValid()
    {
        if (mAttackTarget != null)
            if (mAttackTarget.Health > 0)
                return true;
        return false;
    }

    //这里有些怪物没有攻击目标无限追踪，我把它拿出来，放在规划被攻击时等到房间来搜索目标
    public void ReSearchTargets()
    {
        // Searches with no floor or room limit, taking any living target not already held, up to
        // TargetCount.
        if (AttackTargets.Count < TargetCount)
        {
            ReplenishAttackTargets(delegate(AttackTarget target)
            {
                return target != null && target.Health > 0 && !IsMyTarget(target);
            });
        }
    }
}
