/// <summary>
/// Battle side of a unit: None is the default 0, then SideA 1 and sideB 2.
/// </summary>
public enum BattleUnitSide
{
	None,
	SideA,
	sideB,
}
