/// <summary>
/// Kind of battle unit, defaulting to Unknown at 0, otherwise Building or Monster.
/// </summary>
public enum BattleUnitType
{
	Unknown,
	Building,
	Monster,
}
