/*
 * Building-related enums for template groups, facility cases, currencies, build-preparation
 * results and building types. Most start at 1, while EPrepareBuildResult counts from 0 with
 * Scucess as its zero value.
 */
using System.Reflection;

public enum EBuildTemplateType
{
	Resources = 1,
	Army,
	Defenses,
}
public enum EFacilityCase
{
	Building = 1,
	Decorate,
	Chest,
	Stair,
}
/// <summary>
/// Currencies numbered 1 to 14, from USD to Medal.
/// </summary>
public enum ECurrencyType
{
	USD = 1,
	Crystal,
	Gold,
	Meat,
	Heart,
	Point,
	Blood1,
	Blood2,
	Blood3,
	Blood4,
	Spirit,
	PlayerExp,
	HeroExp,
	Medal
}
public enum EPrepareBuildResult
{
	[Obfuscation(Exclude = true)]
	Scucess,
	[Obfuscation(Exclude = true)]
	NoMoreCrystal,
	[Obfuscation(Exclude = true)]
	NoMoreGold,
	[Obfuscation(Exclude = true)]
	NoMoreMeat,
	[Obfuscation(Exclude = true)]
	NoMoreWorker
}
/// <summary>
/// Palace through HeroThrone take 1 to 12, so the explicit 13 on SentryRoom matches the next value
/// anyway; RollingStone ends at 29.
/// </summary>
public enum EBuildingType
{
	Palace = 1,
	GoldMine,
	MeatMine,
	MeatStorage,
	GoldStorage,
	Worker,

	Barracks,
	Laboratory,
	MagicRoom,
	Horde,
	HeroHotel,
	HeroThrone,

	SentryRoom = 13,
	Door,
	Autoballista,
	Cannon,
	MagicStand,
	SpikeTrap,
	TarTrap,
	SwingingMace,
	Guillotine,
	CircularSaw,
	DarkMagicStand,
	ShockStand,
	BoomBarrel,
	GiantBoomBarrel,
	Gargoyle,
	SpringTrap,
	RollingStone,
}
