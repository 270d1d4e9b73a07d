/// <summary>
/// Attack delivery kinds numbered by declaration order, from None at 0 through RoomContiniousAttack
/// at 13.
/// </summary>
public enum AttackType
{
	None,
	ChopAttack,
	LineAttack,
	FollowAttack,
	PenetrateAttack,
	CurveAttack,
	ParabolaAttack,
	RollingStoneAttack,
	RoomAttack,
	SpringAttack,
	CircleShoot,
	CannonAttack,
	SuicideAttack,
	RoomContiniousAttack,
}
