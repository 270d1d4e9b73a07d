/*
 * Holds one row of a monster or hero sheet in read-only fields, and keeps a static table of all
 * loaded rows keyed by template id. LoadDataSheet empties that table and turns each sheet row,
 * column by column, into an instance through the private full constructor. GetTemplate reads from
 * the table. MonsterDic and HeroDic are built lazily from the table on first read: rows are split
 * by the hero flag and grouped by type, then by level, and the level-next and level-max lookups
 * read these indexes, so a load must come before the first index read. Instance properties turn
 * raw cells into enums, related templates, band keys and parsed target preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One row of the monster/hero sheet, plus static lookups that index every loaded row by id, and by
/// type and level.
/// </summary>
public class MonsterTemplate : IConfigTemplate
{
    /// <summary>
    /// Key of this row in msTemplates, and the id that GetTemplate and LevelNextMonsterTemplate
    /// resolve against.
    /// </summary>
    private int mTemplateID;							//sheet编号
    /// <summary>
    /// Always holds exactly two entries, Name1 then Name2, added in that order by the full
    /// constructor.
    /// </summary>
    private List<string> mName = new List<string>();	//名字
    /// <summary>
    /// Template id of another row, followed by LevelNextMonsterTemplate through msTemplates rather
    /// than through the type and level indexes.
    /// </summary>
    private int mUpdateTo;								//升级后
    private int mLevel;									//等级
    private int mExperienceValue;						//经验值
    /// <summary>
    /// Read as EMonsterType by MonsterType and as EHeroType by HeroType; the indexes use the first
    /// for non-hero rows and the second for hero rows.
    /// </summary>
    private int mType;									//类型
    /// <summary>
    /// Decides which of the two static indexes a row lands in: true sends it to HeroDic only, false
    /// to MonsterDic only.
    /// </summary>
    private bool mIsItHero;								//是否英雄
    private int mPopulation;							//标准人口数
    private int mUnlockConditions;						//解锁条件
    /// <summary>
    /// Stored as a raw int and exposed as ECurrencyType through EnlistCurrencyType; the upgrade and
    /// recruit currency fields below work the same way.
    /// </summary>
    private int mEnlistCurrency;						//募兵花费货币
    private int mEnlistCosts;							//募兵花费
    private int mEnlistTime;							//募兵时间
    private int mUpgradeConditions;						//升级条件
    private int mUpgradeCurrency;						//升级花费货币
    private int mUpgradeCosts;							//升级花费
    private int mUpgradeTime;							//升级时间
    private int mRecruitCurrency;						//招募花费货币
    private int mRecruitCosts;							//招募花费
    private int mUnlockPalaceLevel;						//解锁王宫等级
    private int mUnlockPVELevel;						//解锁通关等级
    private int mUnlockPVE;								//解锁通关
    private int mUpgradeEXP;							//升级获取经验
    private int mUpgradeStar;							//升星获取经验
    /// <summary>
    /// Id handed unchanged to SkillTemplate.GetTemplate by the SkillTemplate property.
    /// </summary>
    private int mActiveSkill;							//主动技能
    /// <summary>
    /// Comma-separated numbers that GetPassiveSkilTemplatelList reads as passive skill types, for
    /// example "3,5".
    /// </summary>
    private string mPassiveSkillList;					//被动技能
    private string mUnlockInformation;					//NPC解锁信息
    private int mSkill;									//特殊技能
    /// <summary>
    /// Zero is the "no default attack" value that the AttackTemplate property checks before any
    /// lookup.
    /// </summary>
    private int mDefaultAttackId;						//默认攻击方式
    /// <summary>
    /// Two entries, Information1 then Information2; mLines below holds Lines1 then Lines2 the same
    /// way.
    /// </summary>
    private List<string> mInformation = new List<string>(); //英雄/怪兽描述
    private List<string> mLines = new List<string>();	//战斗台词
    private int mHealth;								//体力
    /// <summary>
    /// Bucketed into a text key by SpeedKey.
    /// </summary>
    private int mSpeed;									//移动速度
    private int mWeight;								//重量
    private bool mFlightProperties;						//飞行属性
    private bool mFightBack;							//反击
    /// <summary>
    /// Bucketed into a text key by RangeKey.
    /// </summary>
    private int mRange;									//攻击距离
    private int mBulletNumberPerShoot;					//单次子弹数
    private int mNumberOfTarget;						//追踪数量
    /// <summary>
    /// Text in the "type:id|type:id;..." form that ParseAttackFavor reads; mAversive below uses the
    /// same form.
    /// </summary>
    private string mFavoriteTarget;						//喜爱目标
    private string mAversive;							//憎恨目标
    private string mFavoriteTargetText;					//喜爱目标内容
    /// <summary>
    /// Mapped to a text key by TargetTypeKey for values 0 to 6.
    /// </summary>
    private int mTargetType;							//目标类型
    private int mWarningArea;							//预警范围
    private int mNumberOfAttacks;						//攻击数量
    private int mDamage;								//物理伤害
    private int mMagicDamage;							//魔法伤害
    private int mPhysicalDefense;						//物理防御
    private int mMagicDefense;							//魔法防御
    private float mActionTimeOfAttack;					//攻击间隔
    private float mReload;								//装弹时间
    private string mAI;									//人工智能
    /// <summary>
    /// Slash-separated path that ModelGroupName and ModelPrfabName split into a folder part and a
    /// last segment.
    /// </summary>
    private string mModel;								//模型地址
    private string mFace;								//头像
    /// <summary>
    /// Per-instance cache for AttackFavorList; stays null until that property is first read with a
    /// non-empty mFavoriteTarget. mAversiveList below caches AttackAversList the same way.
    /// </summary>
    private List<List<AttackFavorItem>> mFavorList;
    private List<List<AttackFavorItem>> mAversiveList;

    // 解析
    private static Dictionary<EMonsterType, Dictionary<int, MonsterTemplate>> mMonsterDic;
    /// <summary>
    /// Index of hero rows by hero type, then by level, paired with mMonsterDic above for non-hero
    /// rows; both stay null until their public property is first read.
    /// </summary>
    private static Dictionary<EHeroType, Dictionary<int, MonsterTemplate>> mHeroDic;
    // 解析
    
    
    // 构造
    private MonsterTemplate()
    {
    }

    /// <summary>
    /// Copies each argument into its field. The paired text columns for names, descriptions and
    /// lines become two-element lists, and the attack-preference caches are left null.
    /// </summary>
    private MonsterTemplate(
        int TemplateID,
        string Name1,
        string Name2,
        int UpdateTo,
        int Level,
        int ExperienceValue,
        int Type,
        bool IsItHero,
        int Population,
        int UnlockConditions,
        int EnlistCurrency,
        int EnlistCosts,
        int EnlistTime,
        int UpgradeConditions,
        int UpgradeCurrency,
        int UpgradeCosts,
        int UpgradeTime,
        int RecruitCurrency,
        int RecruitCosts,
        int UnlockPalaceLevel,
        int UnlockPVELevel,
        int UnlockPVE,
        int UpgradeEXP,
        int UpgradeStar,
        int ActiveSkill,
        string PassiveSkillList,
        string UnlockInformation,
        int Skill,
        int DefaultAttackId,
        int Health,
        int Speed,
        int Weight,
        bool FlightProperties,
        bool FightBack,
        int Range,
        int BulletNumberPerShoot,
        int NumberOfTarget,
        string FavoriteTarget,
        string Aversive,
        string FavoriteTargetText,
        int TargetType,
        int WarningArea,
        int NumberOfAttacks,
        int Damage,
        int MagicDamage,
        int PhysicalDefense,
        int MagicDefense,
        float ActionTimeOfAttack,
        float Reload,
        string AI,
        string Information1,
        string Information2,
        string Lines1,
        string Lines2,
        string Model,
        string Face)
    {
        mTemplateID = TemplateID;
        // Order matters: Names[0] is the column-1 cell and Names[1] the column-2 cell.
        mName.Add(Name1);
        mName.Add(Name2);
        mUpdateTo = UpdateTo;
        mLevel = Level;
        mExperienceValue = ExperienceValue;
        mType = Type;
        mIsItHero = IsItHero;
        mPopulation = Population;
        mUnlockConditions = UnlockConditions;
        mEnlistCurrency = EnlistCurrency;
        mEnlistCosts = EnlistCosts;
        mEnlistTime = EnlistTime;
        mUpgradeConditions = UpgradeConditions;
        mUpgradeCurrency = UpgradeCurrency;
        mUpgradeCosts = UpgradeCosts;
        mUpgradeTime = UpgradeTime;
        mRecruitCurrency = RecruitCurrency;
        mRecruitCosts = RecruitCosts;
        mUnlockPalaceLevel = UnlockPalaceLevel;
        mUnlockPVELevel = UnlockPVELevel;
        mUnlockPVE = UnlockPVE;
        mUpgradeEXP = UpgradeEXP;
        mUpgradeStar = UpgradeStar;
        mActiveSkill = ActiveSkill;
        mPassiveSkillList = PassiveSkillList;
        mUnlockInformation = UnlockInformation;
        mSkill = Skill;
        mDefaultAttackId = DefaultAttackId;
        mHealth = Health;
        mSpeed = Speed;
        mWeight = Weight;
        mFlightProperties = FlightProperties;
        mFightBack = FightBack;
        mRange = Range;
        mBulletNumberPerShoot = BulletNumberPerShoot;
        mNumberOfTarget = NumberOfTarget;
        mFavoriteTarget = FavoriteTarget;
        mAversive = Aversive;
        mFavoriteTargetText = FavoriteTargetText;
        mTargetType = TargetType;
        mWarningArea = WarningArea;
        mNumberOfAttacks = NumberOfAttacks;
        mDamage = Damage;
        mMagicDamage = MagicDamage;
        mPhysicalDefense = PhysicalDefense;
        mMagicDefense = MagicDefense;
        mActionTimeOfAttack = ActionTimeOfAttack;
        mReload = Reload;
        mAI = AI;
        mInformation.Add(Information1);
        mInformation.Add(Information2);
        mLines.Add(Lines1);
        mLines.Add(Lines2);
        mModel = Model;
        mFace = Face;
    }
    
    
    // Config文件
    
	//数据库
    public static IConfigTemplate msInstance = new MonsterTemplate();
    /// <summary>
    /// Shared table that LoadDataSheet fills and Clear empties; the static type and level indexes
    /// are built from whatever it holds when they are first read.
    /// </summary>
    public static Dictionary<int, MonsterTemplate> msTemplates = new Dictionary<int, MonsterTemplate>();

    public int TemplateID
    {
        get
        {
            return mTemplateID;
        }
    }
    /// <summary>
    /// Returns the list object itself, so a caller that adds or removes names changes this template
    /// for every other reader; Informations and Liness behave the same.
    /// </summary>
    public List<string> Names
    {
        get
        {
            return mName;
        }
    }
    public int UpdateTo
    {
        get
        {
            return mUpdateTo;
        }
    }
    public int Level
    {
        get
        {
            return mLevel;
        }
    }
    public int ExperienceValue
    {
        get
        {
            return mExperienceValue;
        }
    }
    public int Type
    {
        get
        {
            return mType;
        }
    }
    public bool IsItHero
    {
        get
        {
            return mIsItHero;
        }
    }
    public int Population
    {
        get
        {
            return mPopulation;
        }
    }
    public int UnlockConditions
    {
        get
        {
            return mUnlockConditions;
        }
    }
    public int EnlistCurrency
    {
        get
        {
            return mEnlistCurrency;
        }
    }
    public int EnlistCosts
    {
        get
        {
            return mEnlistCosts;
        }
    }
    public int EnlistTime
    {
        get
        {
            return mEnlistTime;
        }
    }
    public int UpgradeConditions
    {
        get
        {
            return mUpgradeConditions;
        }
    }
    public int UpgradeCurrency
    {
        get
        {
            return mUpgradeCurrency;
        }
    }
    public int UpgradeCosts
    {
        get
        {
            return mUpgradeCosts;
        }
    }
    public int UpgradeTime
    {
        get
        {
            return mUpgradeTime;
        }
    }
    public int RecruitCurrency
    {
        get
        {
            return mRecruitCurrency;
        }
    }
    public int RecruitCosts
    {
        get
        {
            return mRecruitCosts;
        }
    }
    public int UnlockPalaceLevel
    {
        get
        {
            return mUnlockPalaceLevel;
        }
    }
    public int UnlockPVELevel
    {
        get
        {
            return mUnlockPVELevel;
        }
    }
    public int UnlockPVE
    {
        get
        {
            return mUnlockPVE;
        }
    }
    public int UpgradeEXP
    {
        get
        {
            return mUpgradeEXP;
        }
    }
    public int UpgradeStar
    {
        get
        {
            return mUpgradeStar;
        }
    }
    public int ActiveSkill
    {
        get
        {
            return mActiveSkill;
        }
    }
    public string PassiveSkillList
    {
        get
        {
            return mPassiveSkillList;
        }
    }
    public string UnlockInformation
    {
        get
        {
            return mUnlockInformation;
        }
    }
    public int Skill
    {
        get
        {
            return mSkill;
        }
    }
    public int DefaultAttackId
    {
        get
        {
            return mDefaultAttackId;
        }
    }
    public int Health
    {
        get
        {
            return mHealth;
        }
    }
    public int Speed
    {
        get
        {
            return mSpeed;
        }
    }
    public int Weight
    {
        get
        {
            return mWeight;
        }
    }
    public bool FlightProperties
    {
        get
        {
            return mFlightProperties;
        }
    }
    public bool FightBack
    {
        get
        {
            return mFightBack;
        }
    }
    public int Range
    {
        get
        {
            return mRange;
        }
    }
    public int BulletNumberPerShoot
    {
        get
        {
            return mBulletNumberPerShoot;
        }
    }
    public int NumberOfTarget
    {
        get
        {
            return mNumberOfTarget;
        }
    }
    public string FavoriteTarget
    {
        get
        {
            return mFavoriteTarget;
        }
    }
    public string Aversive
    {
        get
        {
            return mAversive;
        }
    }
    public string FavoriteTargetText
    {
        get
        {
            return mFavoriteTargetText;
        }
    }
    public int TargetType
    {
        get
        {
            return mTargetType;
        }
    }
    public int WarningArea
    {
        get
        {
            return mWarningArea;
        }
    }
    public int NumberOfAttacks
    {
        get
        {
            return mNumberOfAttacks;
        }
    }
    public int Damage
    {
        get
        {
            return mDamage;
        }
    }
    public int MagicDamage
    {
        get
        {
            return mMagicDamage;
        }
    }
    public int PhysicalDefense
    {
        get
        {
            return mPhysicalDefense;
        }
    }
    public int MagicDefense
    {
        get
        {
            return mMagicDefense;
        }
    }
    public float ActionTimeOfAttack
    {
        get
        {
            return mActionTimeOfAttack;
        }
    }
    public float Reload
    {
        get
        {
            return mReload;
        }
    }
    public string AI
    {
        get
        {
            return mAI;
        }
    }
    public List<string> Informations
    {
        get
        {
            return mInformation;
        }
    }
    public List<string> Liness
    {
        get
        {
            return mLines;
        }
    }
    public string Model
    {
        get
        {
            return mModel;
        }
    }
    public string Face
    {
        get
        {
            return mFace;
        }
    }

    /// <summary>
    /// An unknown id gives null rather than an exception, because TryGetValue sets temp to the
    /// default on a miss.
    /// </summary>
    public static MonsterTemplate GetTemplate(int TemplateID)
    {
        MonsterTemplate temp = null;
        msTemplates.TryGetValue(TemplateID, out temp);
        return temp;
    }

    /// <summary>
    /// Clear runs before the empty check, so empty or whitespace-only text leaves the table empty;
    /// configData must not be null, because Trim is called on it.
    /// </summary>
    public override void LoadDataSheet(string configData)
    {
        Clear();

        if (string.IsNullOrEmpty(configData.Trim()))
            return;

        XSheet sheet = XSheet.ParseString(configData);
        // Rows are added one by one, so if a row throws, the rows before it stay in msTemplates
        // and a partial table is left behind.
        foreach (XSheetRow row in sheet.Rows)
        {
            // Column order is fixed at 56 cells, 0 to 55; int.Parse throws on an empty or
            // non-numeric cell, and this aborts the rest of the load.
            int TemplateID = int.Parse(row[0]);
            string Name1 = row[1];
            string Name2 = row[2];
            int UpdateTo = int.Parse(row[3]);
            int Level = int.Parse(row[4]);
            int ExperienceValue = int.Parse(row[5]);
            int Type = int.Parse(row[6]);
            // Only the exact text "True" counts as true; "true", "1" or a padded cell give false.
            bool IsItHero = ("True" == row[7]);
            int Population = int.Parse(row[8]);
            int UnlockConditions = int.Parse(row[9]);
            int EnlistCurrency = int.Parse(row[10]);
            int EnlistCosts = int.Parse(row[11]);
            int EnlistTime = int.Parse(row[12]);
            int UpgradeConditions = int.Parse(row[13]);
            int UpgradeCurrency = int.Parse(row[14]);
            int UpgradeCosts = int.Parse(row[15]);
            int UpgradeTime = int.Parse(row[16]);
            int RecruitCurrency = int.Parse(row[17]);
            int RecruitCosts = int.Parse(row[18]);
            int UnlockPalaceLevel = int.Parse(row[19]);
            int UnlockPVELevel = int.Parse(row[20]);
            int UnlockPVE = int.Parse(row[21]);
            int UpgradeEXP = int.Parse(row[22]);
            int UpgradeStar = int.Parse(row[23]);
            int ActiveSkill = int.Parse(row[24]);
            string PassiveSkillList = row[25];
            string UnlockInformation = row[26];
            int Skill = int.Parse(row[27]);
            int DefaultAttackId = int.Parse(row[28]);
            int Health = int.Parse(row[29]);
            int Speed = int.Parse(row[30]);
            int Weight = int.Parse(row[31]);
            // FightBack below and this flag follow the same exact-"True" rule as IsItHero.
            bool FlightProperties = ("True" == row[32]);
            bool FightBack = ("True" == row[33]);
            int Range = int.Parse(row[34]);
            int BulletNumberPerShoot = int.Parse(row[35]);
            int NumberOfTarget = int.Parse(row[36]);
            string FavoriteTarget = row[37];
            string Aversive = row[38];
            string FavoriteTargetText = row[39];
            int TargetType = int.Parse(row[40]);
            int WarningArea = int.Parse(row[41]);
            int NumberOfAttacks = int.Parse(row[42]);
            int Damage = int.Parse(row[43]);
            int MagicDamage = int.Parse(row[44]);
            int PhysicalDefense = int.Parse(row[45]);
            int MagicDefense = int.Parse(row[46]);
            // Float cells go through IConfigTemplate.ToFloat instead of float.Parse, unlike the
            // int cells.
            float ActionTimeOfAttack = IConfigTemplate.ToFloat(row[47]);
            float Reload = IConfigTemplate.ToFloat(row[48]);
            string AI = row[49];
            // These two description cells and the two line cells become the two-element
            // Informations and Liness lists in the constructor.
            string Information1 = row[50];
            string Information2 = row[51];
            string Lines1 = row[52];
            string Lines2 = row[53];
            string Model = row[54];
            string Face = row[55];
            
            // Arguments are positional, so this list must follow the constructor's parameter order
            // exactly; swapping two neighbours of the same type, such as two ints, still compiles
            // but fills the wrong fields. The Dictionary.Add that follows throws on a duplicate
            // template id.
            MonsterTemplate configTemp = new MonsterTemplate(
                TemplateID,
                Name1,
                Name2,
                UpdateTo,
                Level,
                ExperienceValue,
                Type,
                IsItHero,
                Population,
                UnlockConditions,
                EnlistCurrency,
                EnlistCosts,
                EnlistTime,
                UpgradeConditions,
                UpgradeCurrency,
                UpgradeCosts,
                UpgradeTime,
                RecruitCurrency,
                RecruitCosts,
                UnlockPalaceLevel,
                UnlockPVELevel,
                UnlockPVE,
                UpgradeEXP,
                UpgradeStar,
                ActiveSkill,
                PassiveSkillList,
                UnlockInformation,
                Skill,
                DefaultAttackId,
                Health,
                Speed,
                Weight,
                FlightProperties,
                FightBack,
                Range,
                BulletNumberPerShoot,
                NumberOfTarget,
                FavoriteTarget,
                Aversive,
                FavoriteTargetText,
                TargetType,
                WarningArea,
                NumberOfAttacks,
                Damage,
                MagicDamage,
                PhysicalDefense,
                MagicDefense,
                ActionTimeOfAttack,
                Reload,
                AI,
                Information1,
                Information2,
                Lines1,
                Lines2,
                Model,
                Face);

            //数据
            msTemplates.Add(TemplateID, configTemp);
        }
    }

    /// <summary>
    /// Empties only the id table; any type and level index already built keeps the templates it
    /// captured.
    /// </summary>
    public override void Clear()
    {
        if (null != msTemplates)
        {
            msTemplates.Clear();
        }
    }
    // Config文件
    
    //解析
    public static Dictionary<EMonsterType, Dictionary<int, MonsterTemplate>> MonsterDic
    {
        // The first read builds the index from msTemplates; every later read returns that same
        // dictionary without looking at the table again.
        get
        {
            if (null == mMonsterDic)
            {
                InitMonstersDic();
            }
            return mMonsterDic;
        }
    }

    /// <summary>
    /// Lazy like MonsterDic: the first read builds the hero index, and later reads reuse it.
    /// </summary>
    public static Dictionary<EHeroType, Dictionary<int, MonsterTemplate>> HeroDic
    {
        get
        {
            if (null == mHeroDic)
            {
                InitHeroDic();
            }
            return mHeroDic;
        }
    }

    /// <summary>
    /// Plain cast with no range check, so a number with no enum member comes back as that number.
    /// HeroType below casts the same field, so every row has both properties whatever its hero
    /// flag.
    /// </summary>
    public EMonsterType MonsterType
    {
        get
        {
            return (EMonsterType)mType;
        }
    }

    public EHeroType HeroType
    {
        get
        {
            return (EHeroType)mType;
        }
    }

    /// <summary>
    /// Same unchecked cast style as MonsterType, applied to the enlist currency cell; the upgrade
    /// and recruit variants follow.
    /// </summary>
    public ECurrencyType EnlistCurrencyType
    {
        get
        {
            return (ECurrencyType)mEnlistCurrency;
        }
    }

    public ECurrencyType UpgradeCurrencyType
    {
        get
        {
            return (ECurrencyType)mUpgradeCurrency;
        }
    }

    public ECurrencyType RecruitCurrencyType
    {
        get
        {
            return (ECurrencyType)mRecruitCurrency;
        }
    }

    /// <summary>
    /// An id of 0 means the row has no default attack, and null is returned without a lookup.
    /// </summary>
    public AttackTemplate AttackTemplate
    {
        get
        {
            if (mDefaultAttackId != 0)
                return AttackTemplate.GetTemplate(mDefaultAttackId);
            return null;
        }
    }

    /// <summary>
    /// Goes by the sheet's explicit UpdateTo id, unlike GetMonsterTemplateLevelNext and
    /// GetHeroTemplateLevelNext, which look for Level + 1 within the same type; an UpdateTo with no
    /// row gives null.
    /// </summary>
    public MonsterTemplate LevelNextMonsterTemplate
    {
        get
        {
            return GetTemplate(UpdateTo);
        }
    }

    public string ModelGroupName
    {
        get 
        {
            // Keeps the trailing slash: "Units/Soldier/SoldierChief" gives "Units/Soldier/"; a
            // path with no '/' logs and returns null.
            int lastSite = Model.LastIndexOf('/');
            if (lastSite > -1)
                return Model.Substring(0, lastSite + 1);
            Debug.Log("ModelGroupName: is null. (" + Model + ")");
            return null;
        }
    }
    // "SoldierChief"
    public string ModelPrfabName
    {
        get
        {
            // With no '/' the whole Model string is returned; a trailing '/' gives an empty name.
            string[] nameGroup = Model.Split('/');
            // Split always returns at least one element, so taking the last is safe for any
            // non-null Model; "Units/Soldier/SoldierChief" splits into three parts and the third
            // is returned.
            return nameGroup[nameGroup.Length - 1];
        }
    }

    public SkillTemplate SkillTemplate
    {
        get
        {
            // Passes the id on with no zero check, unlike the AttackTemplate property.
            return SkillTemplate.GetTemplate(mActiveSkill);
        }
    }

    /// <summary>
    /// Bands: up to 5 is "Shot", 6 to 20 "Medium", 21 to 35 "Long", over 35 "VeryLong"; every int
    /// falls in one band, so the result is never empty.
    /// </summary>
    public string RangeKey
    {
        get
        {
            string result = string.Empty;
            // Upper bounds are inclusive: a range of 20 gives "Medium" and 21 gives "Long"; zero
            // and negative ranges fall into the first band.
            if (mRange <= 5)
            {
                result = "Shot";
            }
            else if (mRange > 5 && mRange <= 20)
            {
                result = "Medium";
            }
            else if (mRange > 20 && mRange <= 35)
            {
                result = "Long";
            }
            else if (mRange > 35)
            {
                result = "VeryLong";
            }
            return result;
        }
    }
    /// <summary>
    /// Bands: up to 5 "VerySlow", 6 to 9 "Slow", 10 to 15 "Moderate", 16 to 20 "Quick", over 20
    /// "VeryQuick".
    /// </summary>
    public string SpeedKey
    {
        get
        {
            string result = string.Empty;
            // Traced bounds: 9 gives "Slow", 10 "Moderate", 15 "Moderate", 16 "Quick"; every int
            // falls in some band, so the result is never empty.
            if (mSpeed <= 5)
            {
                result = "VerySlow";
            }
            else if (mSpeed > 5 && mSpeed <= 9)
            {
                result = "Slow";
            }
            else if (mSpeed > 9 && mSpeed <= 15)
            {
                result = "Moderate";
            }
            else if (mSpeed > 15 && mSpeed <= 20)
            {
                result = "Quick";
            }
            else if (mSpeed > 20)
            {
                result = "VeryQuick";
            }
            return result;
        }
    }
    /// <summary>
    /// Values outside 0 to 6 give an empty string.
    /// </summary>
    public string TargetTypeKey
    {
        get
        {
            string result = string.Empty;
            // For example, a stored 3 gives "Air", while 7 or -1 reach default and leave the empty
            // string.
            switch (mTargetType)
            {
                case 0:
                    {
                        result = "All";
                        break;
                    }
                case 1:
                    {
                        result = "GroundNAir";
                        break;
                    }
                case 2:
                    {
                        result = "Ground";
                        break;
                    }
                case 3:
                    {
                        result = "Air";
                        break;
                    }
                case 4:
                    {
                        result = "FriendlyAll";
                        break;
                    }
                case 5:
                    {
                        result = "FriendlyGround";
                        break;
                    }
                case 6:
                    {
                        result = "FriendlyAir";
                        break;
                    }
                default:
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// An empty FavoriteTarget gives null, not an empty list; otherwise it is parsed once and
    /// cached on this instance.
    /// </summary>
    public List<List<AttackFavorItem>> AttackFavorList
    {
        get
        {
            // The emptiness check runs before the cache check, so an empty cell gives null on
            // every read and nothing is cached.
            if (string.IsNullOrEmpty(mFavoriteTarget))
                return null;

            if (null == mFavorList)
            {
                mFavorList = new List<List<AttackFavorItem>>();
                mFavorList = ParseAttackFavor(mFavoriteTarget);
            }
            return mFavorList;
        }
    }
    /// <summary>
    /// Same caching and null-on-empty rule as AttackFavorList, applied to the Aversive cell.
    /// </summary>
    public List<List<AttackFavorItem>> AttackAversList
    {
        get
        {
            if (string.IsNullOrEmpty(mAversive))
                return null;

            if (null == mAversiveList)
            {
                mAversiveList = new List<List<AttackFavorItem>>();
                mAversiveList = ParseAttackFavor(mAversive);
            }
            return mAversiveList;
        }
    }

    // 获得指定等级角色的被动技能
    public Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>> GetPassiveSkilTemplatelList(int level)
    {
        // A new outer dictionary is built on every call, but its lists are the ones held in
        // PassiveSkillTemplate.LevelDics.
        Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>> result = new Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>>();

        // Throws NullReferenceException if PassiveSkillList is null; an empty string gives an
        // empty result.
        if (PassiveSkillList.Length > 0)
        {
            // Entries are not trimmed here, but int.Parse accepts surrounding whitespace, so "3,
            // 5" still yields 3 and 5.
            string[] skillIdGroup = PassiveSkillList.Split(',');
            Debug.Log("PassiveSkillList : " + PassiveSkillList);
            foreach (string skillId in skillIdGroup)
            {
                // Each id is read as a skill type, not a template id; a non-numeric entry such as
                // one left by "1,,2" makes int.Parse throw.
                EPassiveSkillType type = (EPassiveSkillType)int.Parse(skillId);
                // A level with no entry in LevelDics adds nothing for any id, so the method then
                // returns an empty dictionary.
                if(PassiveSkillTemplate.LevelDics.ContainsKey(level))
                {
                    Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>> levelDic = PassiveSkillTemplate.LevelDics[level];
                    // The second check drops repeated ids: "2,2" at a level that has type 2 adds
                    // that type once, and the second entry is skipped.
                    if (levelDic.ContainsKey(type) && !result.ContainsKey(type))
                    {
                        // The list is shared with PassiveSkillTemplate.LevelDics, so changing it
                        // changes the cached index.
                        List<PassiveSkillTemplate> typeDic = levelDic[type];
                        result.Add(type, typeDic);
                    }
                }
            }
        }
        return result; 

    }

    /// <summary>
    /// Format is groups split by ';', items split by '|', each item "type:id", e.g. "b:3|m:7;b:1"
    /// gives [[Building 3, Monster 7],[Building 1]].
    /// </summary>
    public static List<List<AttackFavorItem>> ParseAttackFavor(string attackFavor)
    {
        List<List<AttackFavorItem>> result = new List<List<AttackFavorItem>>();
        
        // Unlike AttackFavorList, which gives null for empty text, this returns an empty outer
        // list.
        if(string.IsNullOrEmpty(attackFavor))
        {
            return result;
        }
        // RemoveEmptyEntries drops truly empty groups, but a space-only group survives the split:
        // " b:1; ;m:2" gives three groups, and the middle one becomes an empty list after its own
        // trim.
        string[] attackFavorAreaList = attackFavor.Trim().Split(new string[]{";"}, System.StringSplitOptions.RemoveEmptyEntries);
        for (int AreaListIndex = 0; AreaListIndex < attackFavorAreaList.Length; AreaListIndex++)
        {
            List<AttackFavorItem> areaList = new List<AttackFavorItem>();
            string attackFavorList = attackFavorAreaList[AreaListIndex];
            string[] attackFavorItemList = attackFavorList.Trim().Split(new string[]{"|"}, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < attackFavorItemList.Length; i++)
            {
                AttackFavorItem itemTarget = null;
                string attackFavorItem = attackFavorItemList[i];
                // RemoveEmptyEntries here means "b:" gives one part and "b:3:4" gives three, so
                // both fail the two-part test below and are skipped.
                string[] attackFavorItemSplit = attackFavorItem.Trim().Split(new string[]{":"}, System.StringSplitOptions.RemoveEmptyEntries);
                // Items that do not have exactly two parts, or whose type is not "b" or "m", are
                // skipped; the group is still added even if it ends up empty.
                if (attackFavorItemSplit.Length == 2)
                {
                    // Lower-casing makes "B:3" and "b:3" equal; the type must be a single letter,
                    // so "bb:3" is skipped.
                    string type = attackFavorItemSplit[0].Trim().ToLower();
                    string idStr = attackFavorItemSplit[1].Trim().ToLower();
                    int id = -1;
                    // A failed parse sets id to 0, so a non-numeric id is kept as 0; only a
                    // literal -1 is dropped.
                    int.TryParse(idStr, out id);
                    if (id != -1)
                    {
                        if (type == "b")
                        {
                            itemTarget = new AttackFavorItem();
                            itemTarget.Type = BattleUnitType.Building;
                            itemTarget.SpeciesId = id;
                            areaList.Add( itemTarget);
                        }
                        else if (type == "m")
                        {
                            itemTarget = new AttackFavorItem();
                            itemTarget.Type = BattleUnitType.Monster;
                            itemTarget.SpeciesId = id;
                            areaList.Add( itemTarget);
                        }
                    }
                }
            }

            result.Add(areaList);
        }

        return result;
    }
    
    /// <summary>
    /// Builds the non-hero index from msTemplates as loaded at first access; it is never rebuilt,
    /// so rows loaded after that are missing from MonsterDic until mMonsterDic is reset.
    /// </summary>
    private static void InitMonstersDic()
    {
        // Each call builds a new dictionary and replaces any earlier one; only the MonsterDic
        // getter calls it, and only while the field is null.
        mMonsterDic = new Dictionary<EMonsterType, Dictionary<int, MonsterTemplate>>();
        foreach (MonsterTemplate template in msTemplates.Values)
        {
            if (template.IsItHero)
            {
                continue;
            }
            //MonsterDic相关内容初始化
            if (!mMonsterDic.ContainsKey(template.MonsterType))
            {
                // An inner dictionary is created only just before a row is added to it, so every
                // type present in the index has at least one level.
                mMonsterDic.Add(template.MonsterType, new Dictionary<int, MonsterTemplate>());
            }
            // When two rows share a type and level, the first one met while enumerating
            // msTemplates wins and later ones are dropped without notice.
            if (!mMonsterDic[template.MonsterType].ContainsKey(template.Level))
            {
                mMonsterDic[template.MonsterType].Add(template.Level, template);
            }
        }
    }

    /// <summary>
    /// Same as InitMonstersDic but for hero rows; the hero index is cached once and is not cleared
    /// by Clear or a reload.
    /// </summary>
    private static void InitHeroDic()
    {
        // Builds a new hero index on each call; only the HeroDic getter calls it, and only while
        // the field is null.
        mHeroDic = new Dictionary<EHeroType, Dictionary<int, MonsterTemplate>>();
        foreach (MonsterTemplate template in msTemplates.Values)
        {
            if (!template.IsItHero)
            {
                continue;
            }
            //HeroDic相关内容初始化
            if (!mHeroDic.ContainsKey(template.HeroType))
            {
                mHeroDic.Add(template.HeroType, new Dictionary<int, MonsterTemplate>());
            }
            if (!mHeroDic[template.HeroType].ContainsKey(template.Level))
            {
                mHeroDic[template.HeroType].Add(template.Level, template);
            }
        }
    }
    /// <summary>
    /// Throws KeyNotFoundException when the template's hero type has no entry in HeroDic, for
    /// instance if the template is not a hero; returns null only at the top level.
    /// </summary>
    public static MonsterTemplate GetHeroTemplateLevelNext(MonsterTemplate template)
    {
        // Each HeroDic read goes through the lazy getter, so the first call may build the index.
        // For a level-3 hero this returns the level-4 row of the same hero type, if one was
        // indexed.
        if (HeroDic[template.HeroType].ContainsKey(template.Level + 1))
        {
            return HeroDic[template.HeroType][template.Level + 1];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Throws when the monster type has no entry; returns null when no row exists at Level + 1.
    /// </summary>
    public static MonsterTemplate GetMonsterTemplateLevelNext(MonsterTemplate template)
    {
        // For a level-2 monster this returns the level-3 row of the same monster type; levels are
        // matched exactly, so a gap such as 1, 2, 4 gives null after level 2.
        if (MonsterDic[template.MonsterType].ContainsKey(template.Level + 1))
        {
            return MonsterDic[template.MonsterType][template.Level + 1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the row with the highest level of the type, e.g. level 5 for levels 1 to 5; it
    /// throws if the type has no entry.
    /// </summary>
    public static MonsterTemplate GetMonsterTemplateLevelMax(EMonsterType type)
    {
        // Max takes the largest key, not the count: levels 1, 2 and 7 give the level-7 row. Since
        // inner dictionaries are never empty, Max itself does not throw for a type that is
        // present.
        return MonsterDic[type][MonsterDic[type].Keys.Max()];
    }
}
