/// <summary>
/// Battle modes numbered 0 to 7, with Online as the default zero value.
/// </summary>
public enum EBattleType
{
	Online,
	NpcAttack,
	NpcDefense,
	Replay,
	NGDefense,
	NGAttack,
	CastleIntrude,
	Test,
}
