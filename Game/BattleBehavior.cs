/// <summary>
/// Battle event kinds, with None as the default zero value and StartMoveTo last at 9.
/// </summary>
public enum BattleBehavior
{
	None,
	EnterBattle,
	CreateMonster,
	CreateMagic,
	CreateAttack,
	StartMove,
	StopMove,
	Damage,
	Death,
	StartMoveTo,
}
