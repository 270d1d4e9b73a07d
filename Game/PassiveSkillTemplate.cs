/*
 * Parses passive skill configuration rows of sixteen columns into immutable templates and stores
 * them in a static dictionary keyed by template ID. Each paired pair of columns (names,
 * target/effect, descriptions, number texts) becomes a two-element list, and index 0 always holds
 * the first column. LevelDics is built lazily from whatever templates are loaded at its first
 * access and is then kept, so LoadDataSheet has to run before anything reads LevelDics or Info.
 * Info and InfoParam compute per-instance values on first read and cache them.
 */
using System;
using System.Collections.Generic;

public class PassiveSkillTemplate : IConfigTemplate
{
    private int mTemplateID;							//sheet编号
    private List<string> mName;							//名字
    private int mUpdateTo;								//升级等级
    private int mLevel;									//技能等级
    private int mType;									//技能类型
    private List<string> mTarget;						//影响目标
    private List<int> mEffect;							//影响效果
    private bool mEnableInBattle;						//在战斗中是否有效
    private string mIcon;								//技能图标
    private List<string> mInformation;					//技能描述
    private List<string> mInfoNumber;					//数字描述

    // 解析
    private static Dictionary<int, Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>>> msLevelDics;
    // 解析

    private string mInfo;
    /// <summary>
    /// Stays null until InfoParam is first read.
    /// </summary>
    private string[] mInfoParam;
    // 构造
    private PassiveSkillTemplate()
    {
        // An empty string marks Info as not yet resolved.
        mInfo = string.Empty;
        mName = new List<string>();
        mTarget = new List<string>();
        mEffect = new List<int>();
        mInformation = new List<string>();
        mInfoNumber = new List<string>();
    }

    private PassiveSkillTemplate(
        int TemplateID,
        string Name1,
        string Name2,
        int UpdateTo,
        int Level,
        int Type,
        string Target1,
        int Effect1,
        string Target2,
        int Effect2,
        bool EnableInBattle,
        string Icon,
        string Information1,
        string Information2,
        string InfoNumber1,
        string InfoNumber2)
    {
        mInfo = string.Empty;
        mName = new List<string>();
        mTarget = new List<string>();
        mEffect = new List<int>();
        mInformation = new List<string>();
        mInfoNumber = new List<string>();

        // The lists below are filled in column order, so Names[0] is Name1 and Names[1] is Name2.
        mTemplateID = TemplateID;
        mName.Add(Name1);
        mName.Add(Name2);
        mUpdateTo = UpdateTo;
        mLevel = Level;
        mType = Type;
        // Target1 and Effect1 share index 0, and Target2 and Effect2 share index 1, so Targets[i]
        // pairs with Effects[i].
        mTarget.Add(Target1);
        mEffect.Add(Effect1);
        mTarget.Add(Target2);
        mEffect.Add(Effect2);
        mEnableInBattle = EnableInBattle;
        mIcon = Icon;
        mInformation.Add(Information1);
        mInformation.Add(Information2);
        mInfoNumber.Add(InfoNumber1);
        mInfoNumber.Add(InfoNumber2);
    }

    // Config文件
    
	//数据库
    public static IConfigTemplate msInstance = new PassiveSkillTemplate();
    /// <summary>
    /// Shared by all callers; only LoadDataSheet fills it and only Clear empties it.
    /// </summary>
    public static Dictionary<int, PassiveSkillTemplate> msTemplates = new Dictionary<int, PassiveSkillTemplate>();

    public int TemplateID
    {
        get
        {
            return mTemplateID;
        }
    }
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
    public int Type
    {
        get
        {
            return mType;
        }
    }
    public List<string> Targets
    {
        get
        {
            return mTarget;
        }
    }
    public List<int> Effects
    {
        get
        {
            return mEffect;
        }
    }
    public bool EnableInBattle
    {
        get
        {
            return mEnableInBattle;
        }
    }
    public string Icon
    {
        get
        {
            return mIcon;
        }
    }
    public List<string> Informations
    {
        get
        {
            return mInformation;
        }
    }
    public List<string> InfoNumbers
    {
        get
        {
            return mInfoNumber;
        }
    }

    public static PassiveSkillTemplate GetTemplate(int TemplateID)
    {
        PassiveSkillTemplate temp = null;
        msTemplates.TryGetValue(TemplateID, out temp);
        return temp;
    }

    public override void LoadDataSheet(string configData)
    {
        // Clear empties msTemplates but does not touch msLevelDics, so a grouping that was already
        // built keeps its old templates.
        Clear();

        // Whitespace-only text leaves the table empty.
        if (string.IsNullOrEmpty(configData.Trim()))
            return;

        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
            int TemplateID = int.Parse(row[0]);
            string Name1 = row[1];
            string Name2 = row[2];
            int UpdateTo = int.Parse(row[3]);
            int Level = int.Parse(row[4]);
            int Type = int.Parse(row[5]);
            string Target1 = row[6];
            int Effect1 = int.Parse(row[7]);
            string Target2 = row[8];
            int Effect2 = int.Parse(row[9]);
            // Only the exact text "True" gives true; "true", "1" or an empty cell all give false.
            bool EnableInBattle = ("True" == row[10]);
            string Icon = row[11];
            string Information1 = row[12];
            string Information2 = row[13];
            string InfoNumber1 = row[14];
            string InfoNumber2 = row[15];
			
            PassiveSkillTemplate configTemp = new PassiveSkillTemplate(
                TemplateID,
                Name1,
                Name2,
                UpdateTo,
                Level,
                Type,
                Target1,
                Effect1,
                Target2,
                Effect2,
                EnableInBattle,
                Icon,
                Information1,
                Information2,
                InfoNumber1,
                InfoNumber2);

            //数据
            msTemplates.Add(TemplateID, configTemp);
        }
    }

    public override void Clear()
    {
        if (null != msTemplates)
        {
            msTemplates.Clear();
        }
    }
    // Config文件
    
    public EPassiveSkillType SkillType
    {
        get
        {
            // The cast does not check the value, so a number with no named EPassiveSkillType
            // member still passes through.
            return (EPassiveSkillType)mType;
        }
    }

    public static Dictionary<int, Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>>> LevelDics
    {
        get
        {
            // Built only once; later loads do not rebuild it.
            if (null == msLevelDics)
            {
                msLevelDics = new Dictionary<int, Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>>>();
                foreach (PassiveSkillTemplate temp in msTemplates.Values)
                {
                    // For example, a template with Level 2 and Type 3 lands in
                    // msLevelDics[2][(EPassiveSkillType)3], appended in the order the dictionary
                    // enumerates its values.
                    if (!msLevelDics.ContainsKey(temp.Level))
                    {
                        msLevelDics.Add(temp.Level, new Dictionary<EPassiveSkillType, List<PassiveSkillTemplate>>());
                    }
                    if (!msLevelDics[temp.Level].ContainsKey(temp.SkillType))
                    {
                        msLevelDics[temp.Level].Add(temp.SkillType, new List<PassiveSkillTemplate>());
                    }
                    // A list is created only when a template is about to be added, so every list
                    // in the grouping has at least one entry.
                    msLevelDics[temp.Level][temp.SkillType].Add(temp);
                }
            }
            return msLevelDics;
        }
    }

    public string Info
    {
        get
        {
            // If the looked-up text is itself empty, the lookup runs again on every read.
            if (mInfo.Length == 0)
            {
                // Takes the second description of the first level-1 template of the same skill
                // type, not this template's own. It throws KeyNotFoundException if level 1 or that
                // type is absent.
                mInfo = LevelDics[1][SkillType][0].Informations[1];
            }
            return mInfo;
        }
    }

    public string[] InfoParam
    {
        get
        {
            if (mInfoParam == null)
            {
                // The array always has two entries, one for each InfoNumber column.
                mInfoParam = new string[2];
                // Concatenating with string.Empty turns a null entry into an empty string.
                mInfoParam[0] = mInfoNumber[0] + string.Empty;
                mInfoParam[1] = mInfoNumber[1] + string.Empty;
            }
            return mInfoParam;
        }
    }
}
