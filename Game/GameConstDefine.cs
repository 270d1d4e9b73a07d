/*
 * Shared enums for quest, game, network and loading states, language, tips, heroes, skills, magic,
 * monsters, mail, evolution, payment and passive skills. They are plain value lists with no
 * behavior. Some count from 0 and others start at an explicit 1, so their default value may or may
 * not name a member.
 */
using System.Reflection;

public enum EDailyQuestState
{
	UnFinish,
	UnGet,
	WasGet
}
public enum EGameWorldNode
{
	Town,
	Monster,
	Effect,
}
/// <summary>
/// States numbered 0 to 6, from Initial to Quiting.
/// </summary>
public enum EGameState
{
	Initial,
	Loading,
	Regist,
	Login,
	Build,
	Battle,
	Quiting
}
public enum ELanguage
{
	Chinese,
	English,
}
public enum ENetworkState
{
	UnInitial,
	Connecting,
	Connected,
	Closing,
	Closed
}
/// <summary>
/// Success is 0 and NameUsed is set to -1, below it.
/// </summary>
public enum EProtocolReturn
{
	Success,
	[Obfuscation(Exclude = true)] NameUsed = -1
}
public enum EMoveType
{
	Camera,
	Facility,
}
/// <summary>
/// Tip keys numbered 0 to 9, from WelcomeToCastle to Upgrading.
/// </summary>
public enum EGameTip
{
	WelcomeToCastle,
	ConnectServerFailure,
	InputYourNickName,
	CannotConnectToServer,
	DateDay,
	DateHour,
	DateMinute,
	DateSecond,
	Level,
	Upgrading
}
/// <summary>
/// Heroes numbered 1 to 4, so the default 0 names no hero.
/// </summary>
public enum EHeroType
{
    Duke = 1,
    Captain,
    MK2,
    Teddy,
}
public enum EHeroSkillType
{
	PowerGeyser = 1,
	Taunt,
	Dragonfly,
	Missile,
}
public enum EMagicType
{
	LightningStorm = 1,
	FreezingSpell,
	RemoveTrap,
	EnergeticShield,
	Summon,
}
public enum EMessageHandleResult
{
    MessageStop,
    MessageContinue,
}
/// <summary>
/// Steps numbered 0 to 4, with Finished last at 4.
/// </summary>
public enum ELodingState
{
	/// <summary>
	/// 创建网络连接
	/// </summary>
	CreateConnect = 0,
	/// <summary>
	/// 检测版本
	/// </summary>
	CheckVersion,
	/// <summary>
	/// 加载资源
	/// </summary>
	LoadResources,
	/// <summary>
	/// 检验帐号
	/// </summary>
	CheckAccount,
	/// <summary>
	/// 全部完成
	/// </summary>
	Finished
}
/// <summary>
/// Orc through Hag take 1 to 8; FlyBoom is set to 11, so 9 and 10 have no name.
/// </summary>
public enum EMonsterType
{
    Orc = 1,
    Gnoll,
    Goblin,
    Grizzly,
    Pumpkin,
    Bat,
	FerventWizard,
	Hag,

	FlyBoom = 11,
}
public enum EMailType
{
    System = 1,
    Attack,
    Defense,
}

/// <summary>
/// States numbered 1 to 6, so the default 0 is unnamed.
/// </summary>
public enum EHeroEvolutionStateType
{
	Evolutioning = 1,
	Ready,
	LessPalaceLevel,
	LessLevel,
	LessResource,
	LevelMax
}
/// <summary>
/// Payment kinds numbered 1 to 3.
/// </summary>
public enum EPaymentType
{
	WP8Store = 1,
	WFKPaypal,
	GooglePlay
}
/// <summary>
/// Values run from 1 to 28, one per declared member, with the number matching each name's suffix.
/// </summary>
public enum EPassiveSkillType
{
	[Obfuscation(Exclude=true)]PassiveSkill_1 = 1,
	PassiveSkill_2,
	PassiveSkill_3,
	PassiveSkill_4,
	PassiveSkill_5,
	PassiveSkill_6,
	PassiveSkill_7,
	PassiveSkill_8,
	PassiveSkill_9,
	PassiveSkill_10,
	PassiveSkill_11,
	PassiveSkill_12,
	PassiveSkill_13,
	PassiveSkill_14,
	PassiveSkill_15,
	PassiveSkill_16,
	PassiveSkill_17,
	PassiveSkill_18,
	PassiveSkill_19,
	PassiveSkill_20,
	PassiveSkill_21,
	PassiveSkill_22,
	PassiveSkill_23,
	PassiveSkill_24,
	PassiveSkill_25,
	PassiveSkill_26,
	PassiveSkill_27,
	PassiveSkill_28,
}
