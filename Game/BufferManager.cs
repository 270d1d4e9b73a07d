using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heroes' passive skills at work. In a battle AttackBuff holds the passive skills of the
/// attacking heroes and DefenceBuff those of the defending heroes (their TarBuffs are made by
/// PassiveSkill), and AddAttritubte puts one of them on a unit. Out of battle RefreshSelfAllBuff adds
/// up the passive skills of the player's stationed heroes into the values the town reads: mine
/// output, magic points, hero exp and the player's spells.
/// </summary>
public class BufferManager
{
    private static BufferManager msInstance;

    public List<PassiveSkillTemplate> AttackBuff = new List<PassiveSkillTemplate>();
    public List<PassiveSkillTemplate> DefenceBuff = new List<PassiveSkillTemplate>();

    /// <summary>
    /// The sum of the player's own passive skill values, by buff type.
    /// </summary>
    private Dictionary<EBufferType, float> mSelfBuffs = new Dictionary<EBufferType, float>();

    /// <summary>
    /// The skill cool-down cut that AddAttritubte gave each hero of the battle.
    /// </summary>
    private Dictionary<GameObject, float> mHeroCdTimes = new Dictionary<GameObject, float>();

    public static BufferManager GetInstance()
    {
        if (msInstance == null)
        {
            msInstance = new BufferManager();
        }
        return msInstance;
    }

    /// <summary>
    /// Adds up again every passive skill of the heroes stationed on the player's thrones; a hero
    /// with its spirit running gives them times the spirit's passive skill rate.
    /// </summary>
    public void RefreshSelfAllBuff()
    {
        mSelfBuffs.Clear();
        foreach (HeroThrone heroThrone in GameApp.GameWorld.PlayerTown.HeroThrones)
        {
            Hero hero = heroThrone.mStationHero;
            if (hero == null)
            {
                continue;
            }
            float extraAdd = hero.SpiritStartTime > 0 ? CommonSettings.SpiritEffects.f_PassiveSkill : 1f;
            foreach (int skillId in hero.mPassiveSkillLists)
            {
                PassiveSkillTemplate skill = PassiveSkillTemplate.GetTemplate(skillId);
                if (skill == null)
                {
                    continue;
                }
                for (int i = 0; i < skill.Effects.Count; i++)
                {
                    if (skill.Effects[i] != 0)
                    {
                        TarBuff buff = new TarBuff(BuffTemplate.GetTemplate(skill.Effects[i]), extraAdd);
                        mSelfBuffs[buff.BuffType] = GetSelfBuffValue(buff.BuffType) + buff.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The player's own passive skills of one buff type, added up.
    /// </summary>
    public float GetSelfBuffValue(EBufferType type)
    {
        float value;
        mSelfBuffs.TryGetValue(type, out value);
        return value;
    }

    /// <summary>
    /// Extra mine output, added to the mine's efficiency: the gold buffs and the buffs of both
    /// resources.
    /// </summary>
    public float GetResValue_Glod()
    {
        return GetSelfBuffValue(EBufferType.SkillGlodBuff) + GetSelfBuffValue(EBufferType.SkillResourceBuff);
    }

    public float GetResValue_Meat()
    {
        return GetSelfBuffValue(EBufferType.SkillMeatBuff) + GetSelfBuffValue(EBufferType.SkillResourceBuff);
    }

    /// <summary>
    /// Extra magic points on top of the magic room's maximum.
    /// </summary>
    public int GetResValue_ManaMaxNum()
    {
        return (int)GetSelfBuffValue(EBufferType.SkillMaxManaBuff);
    }

    /// <summary>
    /// The share of extra exp a hero gets from a battle.
    /// </summary>
    public float GetHeroExpUpPercent()
    {
        return GetSelfBuffValue(EBufferType.SkillTalentBuff);
    }

    /// <summary>
    /// The cut of the hero's skill cool-down that its passive skills gave it in this battle.
    /// </summary>
    public float GetHeroCdTime(Monster hero)
    {
        float cdTime;
        mHeroCdTimes.TryGetValue(hero.gameObject, out cdTime);
        return cdTime;
    }

    /// <summary>
    /// Puts the buffs of one passive skill of the attack (isAttack) or the defence on a unit: more
    /// health, speed, damage or attack range by the buff's share, or a cut of a hero's skill
    /// cool-down. The skill's buffs are the ones PassiveSkill made for this battle.
    /// </summary>
    public void AddAttritubte(GameObject target, PassiveSkillTemplate buff, bool isAttack)
    {
        Dictionary<PassiveSkillTemplate, List<TarBuff>> skills = isAttack
            ? PassiveSkill.GetInstance().AttactPassiveSkillTarBuffDic
            : PassiveSkill.GetInstance().DefencePassiveSkillTarBuffDic;
        List<TarBuff> tarBuffs;
        if (!skills.TryGetValue(buff, out tarBuffs))
        {
            return;
        }
        AttackTarget attackTarget = target.GetComponent<AttackTarget>();
        AttackCaster attackCaster = target.GetComponent<AttackCaster>();
        MovementAgent movementAgent = target.GetComponent<MovementAgent>();
        AIAgent aiAgent = target.GetComponent<AIAgent>();
        foreach (TarBuff tarBuff in tarBuffs)
        {
            switch (tarBuff.BuffType)
            {
                case EBufferType.SkillHelthBuff:
                    attackTarget.HealthMax += attackTarget.HealthMax * tarBuff.Value;
                    attackTarget.Health += attackTarget.Health * tarBuff.Value;
                    break;
                case EBufferType.SkillSpeedBuff:
                    movementAgent.BaseSpeed += movementAgent.BaseSpeed * tarBuff.Value;
                    break;
                case EBufferType.SkillAddDamageBuff:
                    attackCaster.PhysicalDamage += attackCaster.PhysicalDamage * tarBuff.Value;
                    attackCaster.MagicalDamage += attackCaster.MagicalDamage * tarBuff.Value;
                    break;
                case EBufferType.SkillAddAttackRangeBuff:
                    aiAgent.AttackRange += aiAgent.AttackRange * tarBuff.Value;
                    break;
                case EBufferType.SkillCoolDownBuff:
                    float cdTime;
                    mHeroCdTimes.TryGetValue(target, out cdTime);
                    mHeroCdTimes[target] = cdTime + tarBuff.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// Forgets the cool-down cuts of the heroes of the last battle.
    /// </summary>
    public void ClearHeroBuffs()
    {
        mHeroCdTimes.Clear();
    }
}
