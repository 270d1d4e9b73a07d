/// <summary>
/// Splits battle units into Land, the default at 0, and Air at 1.
/// </summary>
public enum BattleUnitGroup
{
	Land,
	Air,
}
