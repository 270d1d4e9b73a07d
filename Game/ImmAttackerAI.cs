/*
 * Makes one default attack that ignores targets, on the first update after the battle starts, and
 * then never again.
 */
using UnityEngine;

public class ImmAttackerAI : AIAgent
{
    private bool mIsActive;

    public override void DoUpdate(float elapse)
    {
        if (!mIsActive && GameApp.BattleSystem.Context.BattleStart)
        {
            mIsActive = true;
            AttackByDefaultIgnoreTargets();
        }
    }
}
