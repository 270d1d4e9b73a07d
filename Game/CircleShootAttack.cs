/*
 * Attack that loops the caster's Attack1 clip and damages the targets of each room the caster's
 * attack point enters, skipping the Ready stage. Start goes straight to BeforeFly and then to Fly.
 * Within this class, only an invalid caster ends the Fly stage, and DoStop just resets the stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class CircleShootAttack : AttackObject
{
    /// <summary>
    /// The room damaged last. Only a change of room triggers new damage, so leaving room A for B
    /// and coming back to A damages A again.
    /// </summary>
    private Room mCurrentRoom;

    public CircleShootAttack(AttackCaster caster, AttackTarget target)
        : base(caster, target)
    {
    }

    public override void Start()
    {
        base.Start();
        AttackParam = Template.AttackParamTable;
        GoToStage(AttackStage.BeforeFly);
    }

    public override void BeforeFly(float elapse)
    {
        if (!IsValidCasterBattleUnit(mCaster))
        {
            GoToStage(AttackStage.End);
            return;
        }
        if (!mCaster.gameObject.GetComponent<BattleUnit>().isFreezing)
        {
            mCaster.animation.Play(BattleUnitAction.Attack1.ToString());
            mCaster.animation.wrapMode = WrapMode.Loop;
        }
        GoToStage(AttackStage.Fly);
    }

    public override void DoFly(float elapse)
    {
        if (!IsValidCasterBattleUnit(mCaster))
        {
            GoToStage(AttackStage.End);
            return;
        }
        BattleUnit baseBattleInfo = mCaster.GetComponent<BattleUnit>();
        if (baseBattleInfo != null)
        {
            Room currentRoom = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(baseBattleInfo.AttackPoint.transform.position);
            if (currentRoom != mCurrentRoom && currentRoom != null)
            {
                mCurrentRoom = currentRoom;
                List<AttackTarget> splashTargets = SelectSplashTargets(currentRoom.Rows, currentRoom.Columns);
                // A freezing caster deals no damage, yet the room is still marked as the current
                // one.
                if ((splashTargets != null) && !mCaster.gameObject.GetComponent<BattleUnit>().isFreezing)
                {
                    for (int i = 0; i < splashTargets.Count; i++)
                    {
                        DamageOnTarget(splashTargets[i], mCaster.transform.position);
                    }
                }
            }
        }
    }

    public override void DoStop()
    {
        GoToStage(AttackStage.None);
    }
}
