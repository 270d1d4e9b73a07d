/// <summary>
/// Combat unit kinds Hero 1, Monster 2 and Magic 3; the value 0 has no name.
/// </summary>
public enum ECombatUnitType
{
    Hero = 1,
    Monster = 2,
    Magic = 3,
}
