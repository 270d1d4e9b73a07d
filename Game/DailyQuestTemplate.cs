/*
 * Loads daily quest definitions from a sheet into a static dictionary keyed by the integer in
 * column 0. Each row gives twelve fields: integers for most columns, and strings for the info
 * text, two arguments and the rewards. LoadDataSheet clears the dictionary, parses each row and
 * adds one object per row, and GetTemplate then reads from that dictionary. Row objects are built
 * only by LoadDataSheet through the private constructor, and msInstance serves only as the
 * receiver for LoadDataSheet and Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestTemplate : IConfigTemplate
{
    public static IConfigTemplate msInstance = new DailyQuestTemplate();
    public static Dictionary<int, DailyQuestTemplate> msTemplates = new Dictionary<int, DailyQuestTemplate>();
    private int mTemplateID;
    /// <summary>
    /// Casting an int to an enum never fails, so a sheet value with no matching ETaskType member
    /// comes back as an unnamed enum value.
    /// </summary>
    public ETaskType QuestEType
    {
        get { return (ETaskType)mType; }
    }
    public int TemplateID
    {
        get { return mTemplateID; }
    }
   private  int mClass;

    public int Class
    {
        get { return mClass; }
    }
   private  int mPalaceLevel;

    public int PalaceLevel
    {
        get { return mPalaceLevel; }
    }
   private  int mType;

    public int Type
    {
        get { return mType; }
    }
   private  int mTargetUnit;

    public int TargetUnit
    {
        get { return mTargetUnit; }
    }
   private  int mTargetNumber;

    public int TargetNumber
    {
        get { return mTargetNumber; }
    }
   private  int mIsPVPQuest;

    public int IsPVPQuest
    {
        get { return mIsPVPQuest; }
    }
   private  string mInfo;

    public string Info
    {
        get { return mInfo; }
    }

    /// <summary>
    /// Holds exactly two entries for rows built by the constructor: column 8 first, then column 9.
    /// </summary>
    private List<string> mArg = new List<string>();
    /// <summary>
    /// Built lazily on first read and then cached, so later changes to Args do not show up here
    /// once it has been read.
    /// </summary>
    private string[] mInfoParam;
    public string[] InfoParam
    {
        get
        {
            if (mInfoParam == null)
            {
                mInfoParam = new string[2];
                // Concatenating with an empty string turns a null argument into an empty string,
                // so the array never holds null.
                mInfoParam[0] = Args[0] + "";
                mInfoParam[1] = Args[1] + "";
            }
            return mInfoParam;
        }
    }
    public List<string> Args
    {
        get { return mArg; }
    }
   private  int mRewardsLevel;

    public int RewardsLevel
    {
        get { return mRewardsLevel; }
    }
   private  string mRewards;

    public string Rewards
    {
        get { return mRewards; }
    }


    private DailyQuestTemplate()
    {
    }

    private DailyQuestTemplate(int TemplateID, int Class, int PalaceLevel, int Type, int TargetUnit, int TargetNumber, int IsPVPQuest, string Info, string Arg1, string Arg2, int RewardsLevel, string Rewards)
    {
        mTemplateID = TemplateID;
        mClass = Class;
        mPalaceLevel = PalaceLevel;
        mType = Type;
        mTargetUnit = TargetUnit;
        mTargetNumber = TargetNumber;
        mIsPVPQuest = IsPVPQuest;
        mInfo = Info;
        mArg.Add(Arg1);
        mArg.Add(Arg2);
        mRewardsLevel = RewardsLevel;
        mRewards = Rewards;
    }

    public static DailyQuestTemplate GetTemplate(int TemplateID)
    {
        DailyQuestTemplate tem = null;
        DailyQuestTemplate.msTemplates.TryGetValue(TemplateID, out tem);
        return tem;
    }

    public override void LoadDataSheet(string configData)
    {

        this.Clear();

        // Whitespace-only input leaves the table empty; configData itself must not be null,
        // because Trim is called on it before the check.
        if (string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }

        XSheet sheet = XSheet.ParseString(configData);

        foreach (XSheetRow row in sheet.Rows)
        {
            int pTemplateID = int.Parse(row[0]);
            int pClass = int.Parse(row[1]);
            int pPalaceLevel = int.Parse(row[2]);
            int pType = int.Parse(row[3]);
            int pTargetUnit = int.Parse(row[4]);
            int pTargetNumber = int.Parse(row[5]);
            int pIsPVPQuest = int.Parse(row[6]);
            string pInfo = row[7];
            string pArg1 = row[8];
            string pArg2 = row[9];
            int pRewardsLevel = int.Parse(row[10]);
            string pRewards = row[11];


            DailyQuestTemplate template = new DailyQuestTemplate(pTemplateID, pClass, pPalaceLevel, pType, pTargetUnit, pTargetNumber, pIsPVPQuest, pInfo, pArg1, pArg2, pRewardsLevel, pRewards);
            // Dictionary.Add throws on a repeated ID, so each ID must appear only once in the
            // sheet.
            DailyQuestTemplate.msTemplates.Add(pTemplateID, template);
        }
    }


    public override void Clear()
    {
        if (msTemplates != null)
        {
            DailyQuestTemplate.msTemplates.Clear();
        }
    }
}
