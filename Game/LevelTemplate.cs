/*
 * Holds one row of a level config sheet per instance and keeps every row in a static table keyed
 * by template ID. LoadDataSheet empties that table and refills it by parsing each sheet row in a
 * fixed column order, and GetTemplate reads from it. InitDic builds three lookups from the table:
 * attack and defense levels grouped by big level and then sub level, collect levels keyed by big
 * level, and a star total per big level. The LevelDic, CollectLevelDic and BigLevelStarMax
 * properties build these lookups on first use, and NextLevel walks the grouped lookup to find the
 * following level.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 关卡模版
/// </summary>
public class LevelTemplate : IConfigTemplate
{
    private int mTemplateID;						// 编号
    /// <summary>
    /// Two entries filled by the constructor. InitDic and NextLevel read index 0 as the big level
    /// and index 1 as the sub level within it.
    /// </summary>
    private List<int> mLevel = new List<int>();		// 等级
    private int mType;								// 每关的类型
    private string mData;							// 时间
    private string mIcon;							// 图标
    private string mRules;							// 规则
    /// <summary>
    /// Three entries in column order. GetNpcReward maps star 1, 2 and 3 to indices 0, 1 and 2.
    /// </summary>
    private List<string> mReward = new List<string>();	//奖励  1 2 3
    private string mTroops;							// 怪
    private string mtips;							// 提示
    private float mHealth;                          //生命值
    private float mPhysicalDamage;                  //物理伤害
    private float mMagicDamage;                     //魔法伤害
    private float mMagicDefense;                    //魔法防御
    private float mPhysicalDefense;                 //物理防御

    /// <summary>
    /// Created with the private parameterless constructor. Loading through it fills the shared
    /// static table, not fields of this instance.
    /// </summary>
    public static IConfigTemplate msInstance = new LevelTemplate();
    public static Dictionary<int, LevelTemplate> msTemplates = new Dictionary<int, LevelTemplate>();
    /// <summary>
    /// Filled by InitDic from whatever msTemplates holds at that moment. A first access before
    /// LoadDataSheet caches empty lookups.
    /// </summary>
    private static Dictionary<int, Dictionary<int, LevelTemplate>> mLevelDic;
    private static Dictionary<int, LevelTemplate> mCollectLevelDic;
    private static Dictionary<int, int> mBigLevelStarMax;

    public int TemplateID { get { return mTemplateID; } }
    public List<int> Levels { get { return mLevel; } }
    public int Type { get { return mType; } }
    public string Data { get { return mData; } }
    public string Icon { get { return mIcon; } }
    public string Rules { get { return mRules; } }
    public List<string> Rewards { get { return mReward; } }
    public string Troops { get { return mTroops; } }
    public string tips { get { return mtips; } }
    public float Health { get { return mHealth; } }
    public float PhysicalDamage { get { return mPhysicalDamage; } }
    public float MagicDamage { get { return mMagicDamage; } }
    public float MagicDefense { get { return mMagicDefense; } }
    public float PhysicalDefense { get { return mPhysicalDefense; } }

    public static LevelTemplate GetTemplate(int TemplateID)
    {
        LevelTemplate template = null;
        // Leaves the result null when the ID is absent, so a missing ID gives null rather than an
        // exception.
        msTemplates.TryGetValue(TemplateID, out template);

        return template;
    }

    private LevelTemplate() { }
    private LevelTemplate(int TemplateID, int Level1, int Level2, int Type, string Data, string Icon, string Rules, string Reward1, string Reward2, string Reward3, string Troops, string tips,
        float Health, float PhysicalDamage, float MagicDamage, float MagicDefense, float PhysicalDefense)
    {
        mTemplateID = TemplateID;
        mLevel.Add(Level1);
        mLevel.Add(Level2);
        mType = Type;
        mData = Data;
        mIcon = Icon;
        mRules = Rules;
        mReward.Add(Reward1);
        mReward.Add(Reward2);
        mReward.Add(Reward3);
        mTroops = Troops;
        mtips = tips;
        mHealth = Health;
        mPhysicalDamage = PhysicalDamage;
        mMagicDamage = MagicDamage;
        mMagicDefense = MagicDefense;
        mPhysicalDefense = PhysicalDefense;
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
            // Each row is read by position, 17 columns in all. A non-numeric int column makes
            // int.Parse throw, and a repeated TemplateID makes Dictionary.Add throw. Either one
            // stops the load and keeps the rows added so far.
            int index = 0;
            int TemplateID = int.Parse(row[index++]);
            int Level1 = int.Parse(row[index++]);
            int Level2 = int.Parse(row[index++]);
            int Type = int.Parse(row[index++]);
            string Data = row[index++];
            string Icon = row[index++];
            string Rules = row[index++];
            string Reward1 = row[index++];
            string Reward2 = row[index++];
            string Reward3 = row[index++];
            string Troops = row[index++];
            string tips = row[index++];

            float Health = ToFloat(row[index++]);
            float PhysicalDamage = ToFloat(row[index++]);
            float MagicDamage = ToFloat(row[index++]);
            float MagicDefense = ToFloat(row[index++]);
            float PhysicalDefense = ToFloat(row[index++]);

            LevelTemplate cfg = new LevelTemplate(TemplateID, Level1, Level2, Type, Data,Icon,Rules,Reward1,Reward2,Reward3,Troops,tips, Health, PhysicalDamage, MagicDamage, MagicDefense, PhysicalDefense);
            msTemplates.Add(TemplateID, cfg);
        }
    }
	
	/// <summary>
	/// 清理数据表
	/// </summary>
	public override void Clear()
	{
		if(msTemplates != null)
		{
			// Only the ID table is emptied. LevelDic, CollectLevelDic and BigLevelStarMax keep
			// their old contents until InitDic runs again.
			msTemplates.Clear();
		}
	}
    //static
    public static Dictionary<int, Dictionary<int, LevelTemplate>> LevelDic
    {
        get
        {
            if (mLevelDic == null)
            {
                InitDic();
            }
            return mLevelDic;
        }
    }

    public static Dictionary<int, LevelTemplate> CollectLevelDic
    {
        get
        {
            if (mCollectLevelDic == null)
            {
                InitDic();
            }
            return mCollectLevelDic;
        }
    }

    public static Dictionary<int, int> BigLevelStarMax
    {
        get
        {
            if (mBigLevelStarMax == null)
            {
                InitDic();
            }
            return mBigLevelStarMax;
        }
    }

    public LevelType LevelType
    {
        get
        {
            // Casts the raw sheet number without a range check. A number outside the enum matches
            // none of the types that InitDic tests.
            return (LevelType)mType;
        }
    }

    public static string LevelNameKey(int bigLevel)
    {
        // Returns the localized text for a key built from the number. For bigLevel 3 the key is
        // Stage3.
        return Localization.Get("Stage" + bigLevel);
    }

    public static void InitDic()
    {
        // Replaces all three lookups together, so the first null check on any of the properties
        // rebuilds every lookup.
        mLevelDic = new Dictionary<int, Dictionary<int, LevelTemplate>>();
        mCollectLevelDic = new Dictionary<int, LevelTemplate>();
        mBigLevelStarMax = new Dictionary<int, int>();
        foreach (var value in msTemplates.Values)
        {
            if (value.LevelType == LevelType.PlayerAttack || value.LevelType == LevelType.PlayerDefense)
            {
                if (!mLevelDic.ContainsKey(value.mLevel[0]))
                {
                    mLevelDic.Add(value.mLevel[0], new Dictionary<int, LevelTemplate>());
                }
                if (!mLevelDic[value.mLevel[0]].ContainsKey(value.mLevel[1]))
                {
                    // When two rows share both a big level and a sub level, the first one
                    // enumerated is kept and later ones are skipped.
                    mLevelDic[value.mLevel[0]].Add(value.mLevel[1], value);
                }

                if (!mBigLevelStarMax.ContainsKey(value.mLevel[0]))
                {
                    mBigLevelStarMax.Add(value.mLevel[0], 0);
                }
                // Adds 3 for each row, outside the duplicate check. A big level with sub levels 1
                // to 5 gets 15, and a duplicated pair still adds 3.
                mBigLevelStarMax[value.mLevel[0]] += 3;
            }
            if (value.LevelType == LevelType.Collect)
            {
                // Add throws if two collect rows share the same big level.
                mCollectLevelDic.Add(value.mLevel[0], value);
            }
        }
    }

    public NpcReward GetNpcReward(int star)
    {
        // star must be between 1 and 3, otherwise the list index throws. An empty reward cell
        // returns a default NpcReward instead of being parsed.
        string str = Rewards[star - 1];
        if (str.Length == 0)
        {
            return new NpcReward();
        }
        return new NpcReward(str);
    }

    public LevelTemplate NextLevel()
    {
        // This template's big level must be in LevelDic, which means it must be an attack or
        // defense level, otherwise the indexer throws. Example: at 2-5 with no 2-6 but with big
        // level 3 present, the result is 3-1, so that big level must contain sub level 1.
        if (LevelDic[Levels[0]].ContainsKey(Levels[1] + 1))
        {
            return LevelDic[Levels[0]][Levels[1] + 1];
        }
        else if (LevelDic.ContainsKey(Levels[0] + 1))
        {
            return LevelDic[Levels[0] + 1][1];
        }
        else
        {
            // At the last sub level of the last big level, the level returns itself.
            return this;
        }
    }
}
