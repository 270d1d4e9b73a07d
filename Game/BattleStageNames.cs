/// <summary>
/// Battle stages in declared order: Ready 0, Fight 1, Finish 2, Exit 3.
/// </summary>
public enum BattleStageNames
{
	Ready,
	Fight,
	Finish,
	Exit
}
