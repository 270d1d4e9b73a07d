/*
 * Drives a ranged unit that fights only on its own floor. Each update it prunes and refills its
 * target list, then attacks the first target, casts a hero skill, or walks toward the target along
 * the row. A door event from movement can push an enemy door to the front of the list once. In
 * online and NPC battles, moves go to the replay recorder. The flags mCanRecordMove and
 * mCanTurnAtStair are re-armed when an attack is made, so each approach records one move and turns
 * at the stair once.
 */
using UnityEngine;
using System;

public class FloorRangerAI : AIAgent
{
    /// <summary>
    /// Holds the first enemy door reported by movement; once it is set, later door events are
    /// ignored, and nothing here clears it.
    /// </summary>
    private AttackTarget mDoor;
    private MovementAgent mMovementAgent;
    private bool mCanRecordMove = true;
    private bool mCanTurnAtStair = true;

    public override void DoStart()
    {
        mMovementAgent = GetComponent<MovementAgent>();

        // The handler needs DoStart to run first so that mMovementAgent is assigned before OnDoor
        // fires.
        mMovementAgent.OnDoor += delegate(int r, int c, GameObject o)
        {
            if (mDoor != null)
            {
                return;
            }

            BattleUnit u = o != null ? o.GetComponent<BattleUnit>() : null;
            AttackTarget t = o != null ? o.GetComponent<AttackTarget>() : null;
            if (u != null && t != null)
            {
                // Only a door on the other side is targeted; same-side doors and objects without
                // both BattleUnit and AttackTarget are ignored.
                if (u.Side != GetComponent<BattleUnit>().Side)
                {
                    // The door goes to index 0 so it becomes the current target. If that pushes
                    // the list past TargetCount, the last entry is dropped: with TargetCount 2 and
                    // two targets, the door and the old first target remain.
                    AttackTargets.Insert(0, t);
                    if (AttackTargets.Count > TargetCount)
                    {
                        int i = AttackTargets.Count - 1;
                        AttackTargets.RemoveAt(i);
                    }
                    mDoor = t;
                    StopMove();
                }
            }
        };
    }

    public override void DoUpdate(float elapse)
    {
        // A unit with no attacks or no target slots does nothing at all.
        if (AttackCount <= 0 || TargetCount <= 0)
            return;

        if (ProcessAttackTimes("Death1"))
            return;

        // Speed time keeps accumulating even on frames that stop at the cooldown check below.
        CumulateSpeedTime();
        // Nothing else happens until ActionTimeofAttack seconds have passed since mLastAttackTime.
        if (Time.time - mLastAttackTime < ActionTimeofAttack)
            return;

        // Drops targets that are gone, dead, on another floor or standing on a stair.
        ReduceAttackTargets(delegate(AttackTarget target)
        {
            return target == null || target.Health <= 0 || !IsOnTheSameFloor(target) || target.GetComponent<MovementAgent>().IsOnStair;
        });

        if (AttackTargets.Count < TargetCount)
        {
            // Refills only with live enemies not yet targeted, on this floor, off the stairs, and
            // with a column of zero or more from TargetPosC.
            ReplenishAttackTargets(delegate(AttackTarget target)
            {
                return target != null && !target.GetComponent<MovementAgent>().IsOnStair && target.Health > 0 && !IsMyTarget(target) && IsOnTheSameFloor(target) && TargetPosC(target) >= 0;
            });
        }

        if (AttackTargets.Count > 0)
        {
            // Only the first target is acted on; the other entries just hold target slots.
            AttackTarget at = AttackTargets[0];
            BattleUnit bu = at.GetComponent<BattleUnit>();


            //------------------------技能释放------------------------------------
            if (GetComponent<Monster>().Template.IsItHero &&
                GetComponent<AttackTarget>().Energy == 1 &&
                GetComponent<Monster>().Template.HeroType == EHeroType.MK2 &&
                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online &&
                bu.Group == BattleUnitGroup.Land)
            {
                // An MK2 hero with energy exactly 1 casts as soon as its first target is a land
                // unit in an online battle, at any distance. Its energy is then set to 0, and the
                // cast is recorded in online and NpcAttack battles.
                GameApp.BattleSystem.CheckSkillTypeAndAddSkill(GetComponent<Monster>(), 0);
                GetComponent<AttackTarget>().SetHeroEnergy(0);
                if (GameApp.BattleSystem.Context.Settlement != null)
                    if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                        GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                        GameApp.BattleSystem.Recorder.RecordHeroSkill(EHeroType.MK2, 1);
            }

            if (at.GetComponent<BattleUnit>().PosR == bu.PosR)
            {
                if (TargetAttackable())
                {
                    //------------------------技能释放------------------------------------
                    if (GetComponent<Monster>().Template.IsItHero &&
                        GetComponent<AttackTarget>().Energy == 1 &&
                        GetComponent<Monster>().Template.HeroType == EHeroType.Duke &&
                        GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
                    {
                        // A Duke hero casts only when in range, and first turns to face the target
                        // by comparing x positions.
                        if (at.transform.position.x > gameObject.transform.position.x)
                        {
                            GetComponent<MovementAgent>().orientation = MovementAgent.Orientation.Right;
                        }
                        else
                        {
                            GetComponent<MovementAgent>().orientation = MovementAgent.Orientation.Left;
                        }
                        GameApp.BattleSystem.CheckSkillTypeAndAddSkill(GetComponent<Monster>(), 0);
                        GetComponent<AttackTarget>().SetHeroEnergy(0);
                        if (GameApp.BattleSystem.Context.Settlement != null)
                            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                                GameApp.BattleSystem.Recorder.RecordHeroSkill(EHeroType.Duke, 1);
                    }
                    else
                    {
                        // An ordinary attack re-arms both flags, so the next approach records a
                        // new move and may turn at the stair again.
                        mCanRecordMove = true;
                        mCanTurnAtStair = true;
                        AttackEnemy();
                    }
                }
                else
                {
                    // Out of range, the unit walks to the target's row and column, passing
                    // StartMove a random value between 0.1 and 0.3.
                    mMovementAgent.StartMove(bu.PosR, bu.PosC, int.MaxValue, UnityEngine.Random.Range(0.1f, 0.3f), bu);

                    if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                    {
                        // mCanRecordMove keeps the replay to one move record per approach, aimed at the
                        // far end of the row: the last column when facing right, column 0 when
                        // facing left.
                        if (mMovementAgent.orientation == MovementAgent.Orientation.Right && mCanRecordMove == true)
                        {
                            GameApp.BattleSystem.Recorder.Record_StartMoveTo(mMovementAgent, bu.PosR, GameApp.GameWorld.CurrentTown.ColumnsNumber - 1);
                            mCanRecordMove = false;
                        }
                        else if (mMovementAgent.orientation == MovementAgent.Orientation.Left && mCanRecordMove == true)
                        {
                            GameApp.BattleSystem.Recorder.Record_StartMoveTo(mMovementAgent, bu.PosR, 0);
                            mCanRecordMove = false;
                        }
                    }
                }
                //此处为了解决人物到达楼梯口后，回头铲墙动画的显示
                if (mMovementAgent.Pos.Column == GameApp.GameWorld.CurrentTown.Stairs[bu.PosR].LocationColumns && mCanTurnAtStair == true)
                {
                    if (mMovementAgent.orientation == MovementAgent.Orientation.Left)
                    {
                        mMovementAgent.orientation = MovementAgent.Orientation.Right;
                    }
                    else
                    {
                        mMovementAgent.orientation = MovementAgent.Orientation.Left;
                    }
                    mCanRecordMove = true;
                    mCanTurnAtStair = false;
                }
            }
        }
        else
        {
            Monster mo = GetComponent<Monster>();
            // With no target left, a moving unit is halted, set to status None and played a
            // looping Stand animation; a unit already standing is left as it is.
            if (GetComponent<MovementAgent>().IsMoving)
            {
                GetComponent<Monster>().mStatus = MonsterStatus.None;
                GetComponent<MovementAgent>().StopMove();
                mo.GetComponent<Animation>().Play("Stand");
                mo.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
        }
    }

    void LateUpdate()
    {
    }

    //攻击敌人
    void AttackEnemy()
    {
        if (mMovementAgent.IsMoving)
            mMovementAgent.StopMove();

        // TestSpeedTime gates the hit. When it passes, one default attack is made, one of
        // AttackTimes is used and speed time resets. When it fails, the unit still stops moving.
        if (TestSpeedTime())
        {
            AttackByDefault(null);
            --AttackTimes;
            ClearSpeedTime();
        }
    }

    bool TargetAttackable()
    {
        // In range means closer than AttackRange plus 4 (AttackRange 10 accepts a distance under
        // 14), on the same floor, off the stairs and inside the castle.
        if (DistanceFrom(AttackTargets[0]) < AttackRange + 4 &&
            IsOnTheSameFloor(AttackTargets[0]) && !mMovementAgent.IsOnStair &&
            mMovementAgent.InCastle
        )
            return true;
        return false;
    }
}
