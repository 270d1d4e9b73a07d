/// <summary>
/// Achievement kinds numbered 1 to 10, so the default value 0 names none of them.
/// </summary>
public enum EAchievementType
{
	GoldHidden = 1,
	BetterBetter,
	DefendHonour,
	FindPartner,
	AttackMaster,
	MedalCollector,
	Breaker,
	GoldRusher,
	Carnivore,
	TaskMaster
}
