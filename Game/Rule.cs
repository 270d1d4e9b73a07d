/*
 * One parsed battle rule: attack rules set AttackRuleType, defense rules TriggerTime and
 * DefenseRuleType.
 */
using System.Collections.Generic;

public class Rule
{
    public bool IsAttack;

    public NpcAttackRuleType AttackRuleType;

    public NpcDefenseRuleType DefenseRuleType;

    public List<int> Values;

    public int TriggerTime;
}
