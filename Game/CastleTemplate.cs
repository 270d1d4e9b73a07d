/*
 * Loads castle rows of six integer columns into the static msTemplates table keyed by ID, and
 * offers a second lookup by castle level. LoadDataSheet clears and refills the ID table;
 * GetTemplate reads it and returns null on a miss. GetTemplateByLevel builds its own level index
 * from msTemplates on first call, so the sheet must be loaded before that call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 城堡数据解析模板
/// </summary>
public class CastleTemplate : IConfigTemplate
{
    private int mTemplateID;
    private int mCastelLevel;
    private int mFloorsQuantity;
    private int mRoomQuantity;
    private int mDailyQuestWine;
    private int mDailyQuestGold;

    private CastleTemplate() { }

    private CastleTemplate(int TemplateID, int CastelLevel, int FloorsQuantity,
        int RoomQuantity, int DailyQuestWine, int DailyQuestGold)
    {
        mTemplateID = TemplateID;
        mCastelLevel = CastelLevel;
        mFloorsQuantity = FloorsQuantity;
        mRoomQuantity = RoomQuantity;
        mDailyQuestWine = DailyQuestWine;
        mDailyQuestGold = DailyQuestGold;
    }

    /// <summary>
    /// Base-typed shared instance for generic loading.
    /// </summary>
    public static IConfigTemplate msInstance = new CastleTemplate();
    public static Dictionary<int, CastleTemplate> msTemplates = new Dictionary<int, CastleTemplate>();

    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }
    /// <summary>
    /// 城堡等级
    /// </summary>
    public int CastelLevel
    {
        get { return mCastelLevel; }
    }
    /// <summary>
    /// 最大层数
    /// </summary>
    public int FloorsQuantity
    {
        get { return mFloorsQuantity;}
    }
    /// <summary>
    /// 最大房间数
    /// </summary>
    public int RoomQuantity
    {
        get { return mRoomQuantity; }
    }
    /// <summary>
    /// 日常任务灵酒奖励数量
    /// </summary>
    public int DailyQuestWine
    {
        get { return mDailyQuestWine; }
    }
    /// <summary>
    /// 日常任务金币奖励数量
    /// </summary>
    public int DailyQuestGold
    {
        get { return mDailyQuestGold; }
    }

    public static CastleTemplate GetTemplate(int TemplateID)
    {
        CastleTemplate _rtn = null;
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate
    // DataSheet解析
    public override void LoadDataSheet(string configData)
    {
        // A reload replaces earlier rows. configData must be non-null because Trim is called on
        // it.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Every column is an integer, so any blank or non-numeric cell makes int.Parse throw.
            int TemplateID = int.Parse(row[0]);
            int CastelLevel = int.Parse(row[1]);
            int FloorsQuantity = int.Parse(row[2]);
            int RoomQuantity = int.Parse(row[3]);
            int DailyQuestWine = int.Parse(row[4]);
            int DailyQuestGold = int.Parse(row[5]);

            CastleTemplate mtemplate = new CastleTemplate(TemplateID, CastelLevel, FloorsQuantity, RoomQuantity, DailyQuestWine, DailyQuestGold);
            // Add throws on a repeated TemplateID.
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
    
    /// <summary>
    /// Level-keyed index, built once and left unchanged by later Clear and LoadDataSheet calls.
    /// </summary>
    private static Dictionary<int, CastleTemplate> msLevelDics;
    public static CastleTemplate GetTemplateByLevel(int level)
    {
        if (msLevelDics == null)
        {
            msLevelDics = new Dictionary<int, CastleTemplate>();
            foreach(CastleTemplate ct in msTemplates.Values)
            {
                // Add throws if two rows share a CastelLevel, so levels must be unique.
                msLevelDics.Add(ct.CastelLevel, ct);
            }
        }
        // The indexer throws KeyNotFoundException for a level that has no row, unlike GetTemplate,
        // which returns null.
        return msLevelDics[level];
    }
}
