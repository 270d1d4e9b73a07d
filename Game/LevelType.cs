/// <summary>
/// Kind of a PvE level: the Type column of LevelTemplate.
/// </summary>
public enum LevelType
{
    PlayerAttack = 1,
    PlayerDefense,
    Collect,
    Introduce,
    Story,
    UnLock,
}

/// <summary>
/// Rule of an attack level: the first number of each "type,values" entry of its Rules column.
/// </summary>
public enum NpcAttackRuleType
{
    /// <summary>at most Values[0] units</summary>
    NumberMax,
    /// <summary>the EHeroType values may not fight</summary>
    NoHero,
    /// <summary>the EMagicType values may not be cast</summary>
    NoMagic,
    /// <summary>the EMonsterType values may not fight</summary>
    NoMonster,
}

/// <summary>
/// Rule of a defence level: the second number of each "triggerTime,type,values" entry of its Rules
/// column.
/// </summary>
public enum NpcDefenseRuleType
{
    NoHero,
    NoMagic,
    /// <summary>casts magic Values[1] on every facility of building type Values[0]</summary>
    ReleaseMagic,
    /// <summary>casts magic Values[0] near the palace</summary>
    SendMagic,
    SendMonster,
    SendStart,
}
