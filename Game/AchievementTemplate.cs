/*
 * Loads achievement rows from a text sheet into the static msTemplates table, keyed by template
 * ID, and lazily regroups them by achievement type and level. LoadDataSheet empties the table,
 * parses each row by column position into a template with read-only properties, and adds it.
 * GetTemplate looks entries up by ID. AchievementDic builds its two-level grouping from
 * msTemplates on first access, so rows should be loaded before it is first read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 成就数据模板
/// </summary>
public class AchievementTemplate : IConfigTemplate
{
    private int mTemplateID;
    /// <summary>
    /// Holds two name strings: Name1 at index 0 and Name2 at index 1, in sheet order.
    /// </summary>
    private List<string> mName = new List<string>();
    private int mType;
    private int mLevel;
    private int mCondition;
    private int mExp;
    private int mCrystals;
    /// <summary>
    /// Uses the same two-slot layout as mName: Information1 at index 0 and Information2 at index 1.
    /// </summary>
    private List<string> mInformation = new List<string>();

	/// <summary>
	/// Cache that groups templates by type and then by level. InitDic builds it; Clear and
	/// LoadDataSheet leave it untouched.
	/// </summary>
	private static Dictionary<EAchievementType, Dictionary<int,AchievementTemplate>> mAchievementDic;
		
    private AchievementTemplate()
    { }
    private AchievementTemplate(int TemplateID,string Name1,string Name2,int Type,int Level,int Condition,int Exp,int Crystals,string Information1,string Information2)
    {
        mTemplateID = TemplateID;
        mName.Add(Name1);
        mName.Add(Name2);
        mType = Type;
        mLevel = Level;
        mCondition = Condition;
        mExp = Exp;
        mCrystals = Crystals;
        mInformation.Add(Information1);
        mInformation.Add(Information2);
    }
    /// <summary>
    /// Shared handle typed as the base class, so a loader can call LoadDataSheet and Clear without
    /// knowing this type. Both methods act on the static table, not on this instance's fields.
    /// </summary>
    public static IConfigTemplate msInstance = new AchievementTemplate();
    public static Dictionary<int, AchievementTemplate> msTemplates = new Dictionary<int, AchievementTemplate>();

    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public List<string> Names
    {
        get { return mName; }
    }

    /// <summary>
    /// 类型
    /// </summary>
    public int Type
    {
        get { return mType; }
    }

    /// <summary>
    /// 等级
    /// </summary>
    public int Level
    {
        get { return mLevel; }
    }

    /// <summary>
    /// 达成时机
    /// </summary>
    public int Condition
    {
        get { return mCondition; }
    }

    /// <summary>
    /// 经验
    /// </summary>
    public int Exp
    {
        get { return mExp; }
    }

    /// <summary>
    /// 水晶
    /// </summary>
    public int Crystals
    {
        get { return mCrystals; }
    }

    /// <summary>
    /// 描述
    /// </summary>
    public List<string> Informations
    {
        get { return mInformation; }
    }
    public static AchievementTemplate GetTemplate(int TemplateID)
    {
        AchievementTemplate _rtn = null;
        // TryGetValue leaves _rtn null when the ID is absent, so callers get null rather than an
        // exception.
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate

    // DataSheet解析

    public override void LoadDataSheet(string configData)
    {
        // Clearing first makes a reload replace the previous rows instead of merging with them.
        // configData must be non-null because Trim is called on it.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Columns 0–9 are read by fixed position. int.Parse throws on a blank or non-numeric
            // cell, and rows added before that cell stay in msTemplates.
            int TemplateID = int.Parse(row[0]);
            string Name1 = row[1];
            string Name2 = row[2];
            int Type = int.Parse(row[3]);
            int Level = int.Parse(row[4]);
            int Condition = int.Parse(row[5]);
            int Exp = int.Parse(row[6]);
            int Crystals = int.Parse(row[7]);
            string Information1 = row[8];
            string Information2 = row[9];
            
            AchievementTemplate mtemplate = new AchievementTemplate(TemplateID, Name1, Name2, Type, Level, Condition, Exp, Crystals, Information1, Information2);
            // Add throws on a repeated TemplateID, so each ID may appear only once per sheet.
            msTemplates.Add(TemplateID, mtemplate);

        }
    }


    // 清空数据
    public override void Clear()
    {
        if (msTemplates != null)
        {
            msTemplates.Clear();
        }

    }
    #endregion


	public static Dictionary<EAchievementType, Dictionary<int, AchievementTemplate>> AchievementDic
	{
		get{
			// The grouping reflects whatever msTemplates holds at the moment of first access.
			if(mAchievementDic==null)
			{
				InitDic();
			}
			return mAchievementDic;
		}
	}
	public EAchievementType AchievementType
	{
		get{return (EAchievementType)mType;}
	}

	public static void InitDic()
	{
		// Replaces any earlier grouping outright, so calling InitDic again rebuilds it from the
		// current rows.
		mAchievementDic = new Dictionary<EAchievementType, Dictionary<int, AchievementTemplate>>();
		foreach (AchievementTemplate a in msTemplates.Values)
		{
			if(!mAchievementDic.ContainsKey(a.AchievementType))
			{
				mAchievementDic.Add(a.AchievementType, new Dictionary<int, AchievementTemplate>());
			}
			// When two templates share a type and level, the first one enumerated is kept and
			// later ones are skipped without error.
			if(!mAchievementDic[a.AchievementType].ContainsKey(a.mLevel))
			{
				mAchievementDic[a.AchievementType].Add(a.mLevel, a);
			}
		}
	}
}
