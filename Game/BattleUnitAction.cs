/// <summary>
/// Unit actions from Attack1 at 0 to Victory at 7, with two attack and two death variants.
/// </summary>
public enum BattleUnitAction
{
	Attack1,
	Attack2,
	Death1,
	Death2,
	Rotate,
	Run,
	Stand,
	Victory
}
