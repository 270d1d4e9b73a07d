/// <summary>
/// Three independent enums naming function keys, buff kinds and table keys; this first one counts
/// from 0 with no explicit values.
/// </summary>
public enum ELuaFucntionName
{
	WorkerHurtCrystal,
	HeroGetExp,
	HeroRecoverHp,
	HeroGetBlood1,
	HeroGetBlood2,
	HeroGetBlood3,
	HeroGetBlood4,
	ForgetSkillGetBlood,
}
/// <summary>
/// Buff kinds set explicitly from 1 to 21, so default(EBufferType), which is 0, matches no named
/// member.
/// </summary>
public enum EBufferType
{
	Speed = 1,
	SkillHelthBuff = 2,
	SkillSpeedBuff = 3,
	SkillMonsterDamageBuff = 4,
	SkillBuildingDamageBuff = 5,
	SkillAddBloodBuff = 6,
	SkillCoolDownBuff = 7,
	SkillTalentBuff = 8,
	SkillSplashRangeBuff = 9,
	SkillSplashDamageBuff = 10,
	SkillAddDamageBuff = 11,
	SkillAddAttackRangeBuff = 12,
	SkillMagicDamageBuff = 13,
	SkillArcaneNumBuff = 14,
	SkillAddMagicTimeBuff = 15,
	SkillGlodBuff = 16,
	SkillMeatBuff = 17,
	SkillResourceBuff = 18,
	SkillResInfo = 19,
	SkillMaxManaBuff = 20,
	SkillManaInfo = 21,
}
/// <summary>
/// Table keys numbered 0 to 7 by declaration order.
/// </summary>
public enum ELuaTableName
{
	RecuitRequirement,
	BoostPrice,
	TechlonogyPoint,
	FirstPay,
	HeroEvolution,
	HeroPassiveSkill,
	SpiriteEffect,
	MineEfficiency,
}
