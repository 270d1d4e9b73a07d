/*
 * Reads the technology config sheet into TechnologyTemplate records kept in the static msTemplates
 * map, keyed by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads
 * 13 fixed columns per row, folding the name and information pairs into two-element lists.
 * TechnologyDic groups the records by technology type and then by Level. It is built by
 * InitTechnologyDic on first read and is not reset when the sheet reloads.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class TechnologyTemplate: IConfigTemplate{

    private int mTemplateID;
    private List<string> mName = new List<string>();
    private int mUpdateTo;
    private int mLevel;
    private int mType;
    private int mUnlockLevel;
    private int mUpgradeCosts;
    private int mRequirement;
    private int mRequirementLevel;
    private int mSkill;
    private List<string> mInformation = new List<string>();

    public static IConfigTemplate msInstance = new TechnologyTemplate();
    public static Dictionary<int, TechnologyTemplate> msTemplates = new Dictionary<int, TechnologyTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public List<string> Names { get { return mName; }}
    public int UpdateTo { get { return mUpdateTo; }}
    public int Level { get { return mLevel; }}
    public int Type { get { return mType; }}
    public int UnlockLevel { get { return mUnlockLevel; }}
    public int UpgradeCosts { get { return mUpgradeCosts; }}
    public int Requirement { get { return mRequirement; }}
    public int RequirementLevel { get { return mRequirementLevel; }}
    public int Skill { get { return mSkill; }}
    public List<string> Informations { get { return mInformation; }}

    private TechnologyTemplate()
    {
    }

    private TechnologyTemplate(int TemplateID,
string Name1,
string Name2,
int UpdateTo,
int Level,
int Type,
int UnlockLevel,
int UpgradeCosts,
int Requirement,
int RequirementLevel,
int Skill,
string Information1,
string Information2)
    {
        this.mTemplateID = TemplateID;
        this.mName.Add(Name1);
        this.mName.Add(Name2);
        this.mUpdateTo = UpdateTo;
        this.mLevel = Level;
        this.mType = Type;
        this.mUnlockLevel = UnlockLevel;
        this.mUpgradeCosts = UpgradeCosts;
        this.mRequirement = Requirement;
        this.mRequirementLevel = RequirementLevel;
        this.mSkill = Skill;
        this.mInformation.Add(Information1);
        this.mInformation.Add(Information2);



    }

    public static TechnologyTemplate GetTemplate(int TemplateID)
    {
        TechnologyTemplate pt = null;
        msTemplates.TryGetValue(TemplateID, out pt);
        return pt;
    }

    public override void LoadDataSheet(string configData)
    {
        // Clearing first lets a reload replace rows. A blank sheet leaves the map empty, and a
        // null configData throws from Trim.
        Clear();
        if(string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }
        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
				    
        // Columns 0 to 12 are read by position. int.Parse throws on non-numeric text, which stops
        // the load after the rows already added.
        int mTemplateID= int.Parse(row[0]);
        string mName1= row[1];
        string mName2= row[2];
        int mUpdateTo= int.Parse(row[3]);
        int mLevel= int.Parse(row[4]);
        int mType= int.Parse(row[5]);
        int mUnlockLevel= int.Parse(row[6]);
        int mUpgradeCosts= int.Parse(row[7]);
        int mRequirement= int.Parse(row[8]);
        int mRequirementLevel= int.Parse(row[9]);
        int mSkill= int.Parse(row[10]);
        string mInformation1= row[11];
        string mInformation2= row[12];


			
				TechnologyTemplate tmpl = new TechnologyTemplate(
					mTemplateID,
					mName1,
					mName2,
					mUpdateTo,
					mLevel,
					mType,
					mUnlockLevel,
					mUpgradeCosts,
					mRequirement,
					mRequirementLevel,
					mSkill,
					mInformation1,
					mInformation2);
				// Add throws on a duplicate ID.
				msTemplates.Add(mTemplateID, tmpl);
        }
    }

    public override void Clear()
    {
        if (msTemplates != null)
        {
            msTemplates.Clear();
        }
    }
	
    //自定义代码
    public ETechlonogyType TechlonogyType { get { return (ETechlonogyType)mType; } }
    /// <summary>
    /// Reads the Requirement column as a technology type. Together with RequirementLevel, it can be
    /// looked up in TechnologyDic.
    /// </summary>
    public ETechlonogyType RequirementType { get { return (ETechlonogyType)mRequirement; } }
    /// <summary>
    /// Maps technology type to Level to record. Once built, Clear and LoadDataSheet leave it in
    /// place, so it keeps the rows present at first access.
    /// </summary>
    private static Dictionary<ETechlonogyType, Dictionary<int, TechnologyTemplate>> mTechnologyDic;
    public static Dictionary<ETechlonogyType, Dictionary<int, TechnologyTemplate>> TechnologyDic
    {
        get
        {
            if (mTechnologyDic == null)
            {
                // Built on first read only, so this first read must come after the sheet has
                // loaded.
                InitTechnologyDic();
            }
            return mTechnologyDic;
        }
    }
    /// <summary>
    /// Walks every loaded record and files it under its type and then its Level. For example, two
    /// records of the same type at levels 1 and 2 give one inner map with keys 1 and 2.
    /// </summary>
    private static void InitTechnologyDic()
    {
        mTechnologyDic = new Dictionary<ETechlonogyType, Dictionary<int, TechnologyTemplate>>();
        foreach (TechnologyTemplate temp in msTemplates.Values)
        {
            if (!mTechnologyDic.ContainsKey(temp.TechlonogyType))
            {
                mTechnologyDic.Add(temp.TechlonogyType, new Dictionary<int, TechnologyTemplate>());
            }
            // When a type already has a record at this Level, the first one enumerated is kept and
            // the later one is skipped without any error.
            if (!mTechnologyDic[temp.TechlonogyType].ContainsKey(temp.Level))
            {
                mTechnologyDic[temp.TechlonogyType].Add(temp.Level, temp);
            }
        }
    }
}
