/// <summary>
/// Target filters for an attack: every unit, or the enemy or own side, either whole or split into
/// land and air.
/// </summary>
public enum AttackTargetGroup
{
	All,
	EnemyAll,
	EnemyLand,
	EnemyAir,
	OwnAll,
	OwnLand,
	OwnAir,
}
