/*
 * Holds one row of a magic config sheet per instance and keeps every row in a static table keyed
 * by template ID. LoadDataSheet fills that table and GetTemplate reads from it. Each row is parsed
 * in a fixed column order, and three pairs of adjacent columns are stored as two-entry lists.
 * MagicDic groups the table by magic type and then by level, and is built on first access. Upgrade
 * chains follow UpdateTo through GetTemplate, and the enum-typed views of the type and the upgrade
 * currency are plain casts of the sheet numbers.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 魔法模版
/// </summary>
public class MagicTemplate : IConfigTemplate
{
    private int mTemplateID;								// 编号
    /// <summary>
    /// Two entries: the two name columns in sheet order.
    /// </summary>
    private List<string> mName = new List<string>();		// 魔法的名字
    /// <summary>
    /// Template ID of the upgraded magic, which LevelNextMagicTemplate resolves.
    /// </summary>
    private int mUpdateTo;									// 升级后的魔法
    private int mLevel;										// 魔法等级
    private int mExperienceValue;							// 魔法所获经验
    private int mType;										// 魔法类型
    private int mCapacity;									// 装载量
    private int mIncrement;									// 魔法所需的技能点
    private int mPvedamage;									// Pve攻击力
    private int mPvpdamage;									// Pvp攻击力
    private int mUnlockConditions;								// 开启需要消耗的技能点
    private int mUpgradeConditions;								// 升级需要消耗的最高权限
    private int mUpgradeCurrency;								// 升级需要消耗货币类型
    private int mUpgradeCosts;								// 升级需要消耗的转化值
    private int mUpgradeTime;									// 升级时间
    private int mSkill;										// 技能ID
    private float mPveFrozenExist;									// PveFrozen存在时间
    private float mPvpFrozenExist;									// PvpFrozen存在时间
    /// <summary>
    /// Two entries taken from two adjacent columns, in sheet order.
    /// </summary>
    private List<int> mLightningRange = new List<int>();	// 闪电范围
    private int mRange;										// 冰冻范围
    private int mMonstertype;								// 怪物种类
    private int mNumberOfMonster;							// 怪物数量
    private int mMonsterExistTime;							// 怪物存在时间
    private float mPVEShield;								// 对应的PVE护盾
    private int mShakeID;									// 受击镜头
    private float mPVPShield;								// 对应的PVP护盾
    /// <summary>
    /// Two entries: the two information columns in sheet order.
    /// </summary>
    private List<string> mInformation = new List<string>();	// 描述信息
    private int mModel;										// 产生的模型
    private string mFace;									// 产生特效时的面数
    private string mEffect;									// 产生的特效
    private string mTemp;									// 产生的template
    private string msound;									// 魔法触发或是产生时的声音

    /// <summary>
    /// Created with the private parameterless constructor. Loading through it fills the shared
    /// static table, not fields of this instance.
    /// </summary>
    public static IConfigTemplate msInstance = new MagicTemplate();
    public static Dictionary<int, MagicTemplate> msTemplates = new Dictionary<int, MagicTemplate>();
    /// <summary>
    /// Filled by InitMagicDic from whatever msTemplates holds at the time of the first MagicDic
    /// access. An access before LoadDataSheet caches an empty grouping.
    /// </summary>
    private static Dictionary<EMagicType, Dictionary<int, MagicTemplate>> mMagicDic;
    public int TemplateID { get { return mTemplateID; } }
    public List<string> Names { get { return mName; } }
    public int UpdateTo { get { return mUpdateTo; } }
    public int Level { get { return mLevel; } }
    public int ExperienceValue { get { return mExperienceValue; } }
    public int Type { get { return mType; } }
    public int Capacity { get { return mCapacity; } }
    public int Increment { get { return mIncrement; } }
    public int Pvedamage { get { return mPvedamage; } }
    public int Pvpdamage { get { return mPvpdamage; } }
    public int UnlockConditions { get { return mUnlockConditions; } }
    public int UpgradeConditions { get { return mUpgradeConditions; } }
    public int UpgradeCurrency { get { return mUpgradeCurrency; } }
    public int UpgradeCosts { get { return mUpgradeCosts; } }
    public int UpgradeTime { get { return mUpgradeTime; } }
    public int Skill { get { return mSkill; } }
    public float PveFrozenExist { get { return mPveFrozenExist; } }
    public float PvpFrozenExist { get { return mPvpFrozenExist; } }
    public List<int> LightningRanges { get { return mLightningRange; } }
    public int Range { get { return mRange; } }
    public int Monstertype { get { return mMonstertype; } }
    public int NumberOfMonster { get { return mNumberOfMonster; } }
    public int MonsterExistTime { get { return mMonsterExistTime; } }
    public float PVEShield { get { return mPVEShield; } }
    public int ShakeID { get { return mShakeID; } }
    public float PVPShield { get { return mPVPShield; } }
    public List<string> Informations { get { return mInformation; } }
    public int Model { get { return mModel; } }
    public string Face { get { return mFace; } }
    public string Effect { get { return mEffect; } }
    public string Temp { get { return mTemp; } }
    public string sound { get { return msound; } }

    public static MagicTemplate GetTemplate(int TemplateID)
    {
        MagicTemplate template = null;
        // Leaves the result null when the ID is absent, so a missing ID gives null rather than an
        // exception.
        msTemplates.TryGetValue(TemplateID, out template);

        return template;
    }

    private MagicTemplate() { }
    /// <summary>
    /// The parameter order matches the column order read in LoadDataSheet. Each of the three column
    /// pairs becomes a list whose entries follow the order of the arguments.
    /// </summary>
    private MagicTemplate(int TemplateID, string Name1, string Name2, int UpdateTo, int Level, int ExperienceValue, int Type, int Capacity, int Increment, int Pvedamage, int Pvpdamage,
        int UnlockConditions, int UpgradeConditions, int UpgradeCurrency, int UpgradeCosts, int UpgradeTime, int Skill, float PveFrozenExist, float PvpFrozenExist, int LightningRange1, int LightningRange2, int Range, int Monstertype,
        int NumberOfMonster, int MonsterExistTime, float PVEShield, int ShakeID, float PVPShield, string Information1, string Information2, int Model, string Face, string Effect, string Temp,string sound )
    {
        mTemplateID = TemplateID;
        mName.Add(Name1);
        mName.Add(Name2);
        mUpdateTo = UpdateTo;
        mLevel = Level;
        mExperienceValue = ExperienceValue;
        mType = Type;
        mCapacity = Capacity;
        mIncrement = Increment;
        mPvedamage = Pvedamage;
        mPvpdamage = Pvpdamage;
        mUnlockConditions = UnlockConditions;
        mUpgradeConditions = UpgradeConditions;
        mUpgradeCurrency = UpgradeCurrency;
        mUpgradeCosts = UpgradeCosts;
        mUpgradeTime = UpgradeTime;
        mSkill = Skill;
        mPveFrozenExist = PveFrozenExist;
        mPvpFrozenExist = PvpFrozenExist;
        mLightningRange.Add(LightningRange1);
        mLightningRange.Add(LightningRange2);
        mRange = Range;
        mMonstertype = Monstertype;
        mNumberOfMonster = NumberOfMonster;
        mMonsterExistTime = MonsterExistTime;
        mPVEShield = PVEShield;
        mShakeID = ShakeID;
        mPVPShield = PVPShield;
        mInformation.Add(Information1);
        mInformation.Add(Information2);
        mModel = Model;
        mFace = Face;
        mEffect = Effect;
        mTemp = Temp;
        msound = sound;
    }
    public override void LoadDataSheet(string configData)
    {
        Clear();
        // A sheet that is empty or only whitespace leaves the table empty, because Clear has
        // already run.
        if (string.IsNullOrEmpty(configData.Trim())) return;
        XSheet sheet = XSheet.ParseString(configData);

        foreach (XSheetRow row in sheet.Rows)
        {
            // Reads 35 columns by position. This order must match both the sheet layout and the
            // constructor's parameter list, since both are positional. A bad integer throws and
            // stops the load, keeping the rows added so far.
            int index = 0;
            int TemplateID = int.Parse(row[index++]);
            string Name1 = row[index++];
            string Name2 = row[index++];
            int UpdateTo = int.Parse(row[index++]);
            int Level = int.Parse(row[index++]);
            int ExperienceValue = int.Parse(row[index++]);
            int Type = int.Parse(row[index++]);
            int Capacity = int.Parse(row[index++]);
            int Increment = int.Parse(row[index++]);
            int Pvedamage = int.Parse(row[index++]);
            int Pvpdamage = int.Parse(row[index++]);
            int UnlockConditions = int.Parse(row[index++]);
            int UpgradeConditions = int.Parse(row[index++]);
            int UpgradeCurrency = int.Parse(row[index++]);
            int UpgradeCosts = int.Parse(row[index++]);
            int UpgradeTime = int.Parse(row[index++]);
            int Skill = int.Parse(row[index++]);
            // The four float columns go through ToFloat, while every other numeric column uses
            // int.Parse. A decimal value in an int column therefore throws.
            float PveFrozenExist = ToFloat(row[index++]);
            float PvpFrozenExist = ToFloat(row[index++]);
            int LightningRange1 = int.Parse(row[index++]);
            int LightningRange2 = int.Parse(row[index++]);
            int Range = int.Parse(row[index++]);
            int Monstertype = int.Parse(row[index++]);
            int NumberOfMonster = int.Parse(row[index++]);
            int MonsterExistTime = int.Parse(row[index++]);
            float PVEShield = ToFloat(row[index++]);
            int ShakeID = int.Parse(row[index++]);
            float PVPShield = ToFloat(row[index++]);
            string Information1 = row[index++];
            string Information2 = row[index++];
            int Model = int.Parse(row[index++]);
            string Face = row[index++];
            string Effect = row[index++];
            string Temp = row[index++];
            string sound = row[index++];
            MagicTemplate cfg = new MagicTemplate(TemplateID, Name1, Name2, UpdateTo, Level, ExperienceValue, Type, Capacity, Increment, Pvedamage, Pvpdamage,
                UnlockConditions, UpgradeConditions, UpgradeCurrency, UpgradeCosts, UpgradeTime, Skill, PveFrozenExist, PvpFrozenExist, LightningRange1, LightningRange2, Range, Monstertype,
                NumberOfMonster, MonsterExistTime, PVEShield, ShakeID, PVPShield, Information1, Information2, Model, Face, Effect, Temp,sound);
            // Dictionary.Add throws on a repeated TemplateID, which ends the load at that row.
            msTemplates.Add(TemplateID, cfg);
        }
    }

    /// <summary>
    /// 清理数据表
    /// </summary>
    public override void Clear()
    {
        if (msTemplates != null)
        {
            // Only the ID table is emptied. MagicDic keeps its existing grouping and the template
            // objects in it.
            msTemplates.Clear();
        }
    }

    //static
    public static Dictionary<EMagicType, Dictionary<int, MagicTemplate>> MagicDic
    {
        get
        {
            if(mMagicDic == null)
            {
                InitMagicDic();
            }
            return mMagicDic;
        }
    }

    public EMagicType MagicType
    {
        get 
        { 
            // Casts the raw sheet number without a range check. A number outside EMagicType
            // becomes its own key in MagicDic.
            return (EMagicType)mType;
        }
    }

    public ECurrencyType UpgradeCurrencyType
    {
        get
        {
            // Casts the raw currency column without a range check.
            return (ECurrencyType)mUpgradeCurrency;
        }
    }

    public MagicTemplate LevelNextMagicTemplate
    {
        get
        {
            // Returns null when no loaded template has the ID stored in UpdateTo.
            return GetTemplate(mUpdateTo);
        }
    }
    private static void InitMagicDic()
    {
        // Every template is placed under its cast type, so an unlisted type number still gets its
        // own inner table.
        mMagicDic = new Dictionary<EMagicType, Dictionary<int, MagicTemplate>>();
        foreach (MagicTemplate value in msTemplates.Values)
        {
            if (!mMagicDic.ContainsKey(value.MagicType))
            {
                mMagicDic.Add(value.MagicType, new Dictionary<int, MagicTemplate>());
            }
            // When two templates share a type and a level, the first one enumerated is kept and
            // later ones are skipped. Example: templates of one type at levels 1, 2 and 3 give an
            // inner table with keys 1, 2 and 3.
            if (!mMagicDic[value.MagicType].ContainsKey(value.Level))
            {
                mMagicDic[value.MagicType].Add(value.Level, value);
            }
        }
    }
}
