/*
 * Loads buff definitions from a seven-column sheet into the static msTemplates table keyed by ID.
 * LoadDataSheet clears and refills the table, and GetTemplate reads from it. Three properties
 * derive values lazily per template and cache them: the parameter text converted to an XTable, and
 * the two single buff-type numbers each wrapped as a list.
 */
using System;
using System.Collections.Generic;

public class BuffTemplate : IConfigTemplate
{
    // 配置ID
    private int mTemplateID;
    // buff名称
    private string mBufferName;
    // 等级
    private int mlevel;
    // buff类型
    private int mBuffType;
    // buff参数
    private string mBuffParam;
    // 驱散的buff
    private int mRemoveExistBuffers;
    // 禁止附加的buff
    private int mNotAllowAdd;

    // xtable类型
    private XTable mBuffParamXTable;
    // 驱散的buff队列
    private List<int> mRemoveExistBufferIdList;
    // 禁止附加的buff队列
    private List<int> mNotAllowAddIdList;

    /// <summary>
    /// Exists only so msInstance can be created.
    /// </summary>
    private BuffTemplate()
    { }

    private BuffTemplate(int TemplateID, string BufferName, int level, int BuffType, string BuffParam, int RemoveExistBuffers, int NotAllowAdd)
    {
        mTemplateID = TemplateID;
        mBufferName = BufferName;
        mlevel = level;
        mBuffType = BuffType;
        mBuffParam = BuffParam;
        mRemoveExistBuffers = RemoveExistBuffers;
        mNotAllowAdd = NotAllowAdd;
    }

    /// <summary>
    /// Base-typed shared instance for generic loading; LoadDataSheet and Clear act on the static
    /// table.
    /// </summary>
    public static IConfigTemplate msInstance = new BuffTemplate();
    public static Dictionary<int, BuffTemplate> msTemplates = new Dictionary<int, BuffTemplate>();
    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }
    /// <summary>
    /// buff名称
    /// </summary>
    public string BufferName
    {
        get { return mBufferName; }
    }
    /// <summary>
    /// 等级
    /// </summary>
    public int level
    {
        get { return mlevel; }
    }
    /// <summary>
    /// buff类型（0无，1灼烧，2减速，3暴击，4穿刺）
    /// </summary>
    public int BuffType
    {
        get { return mBuffType; }
    }
    /// <summary>
    /// buff参数（如减速百分数，灼烧百分数，暴击触发几率等等具体参见逻辑的配置）
    /// </summary>
    public string BuffParam
    {
        get { return mBuffParam; }
    }
    /// <summary>
    /// 会驱散的Buff类型，填写Buff类型（0无，1灼烧，2减速，3穿刺，4冰冻）
    /// </summary>
    public int RemoveExistBuffers
    {
        get { return mRemoveExistBuffers; }
    }
    /// <summary>
    /// 不允许作用的Buff类型，填写Buff类型（0无，1灼烧，2减速，3穿刺，4冰冻）
    /// </summary>
    public int NotAllowAdd
    {
        get { return mNotAllowAdd; }
    }
    public static BuffTemplate GetTemplate(int TemplateID)
    {
        BuffTemplate _rtn = null;
        // Returns null for an unknown ID.
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate

    // DataSheet解析
    public override void LoadDataSheet(string configData)
    {
        // A reload replaces earlier rows. configData must be non-null because Trim is called on
        // it, and blank text leaves the table empty.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Columns 0, 2, 3, 5 and 6 go through int.Parse and throw on blank or non-numeric
            // cells. Columns 1 and 4 are kept as raw text.
            int TemplateID = int.Parse(row[0]);
            string BufferName = row[1];
            int level = int.Parse(row[2]);
            int BuffType = int.Parse(row[3]);
            string BuffParam = row[4];
            int RemoveExistBuffers = int.Parse(row[5]);
            int NotAllowAdd = int.Parse(row[6]);
            BuffTemplate mtemplate = new BuffTemplate(TemplateID, BufferName, level, BuffType, BuffParam,RemoveExistBuffers,NotAllowAdd);
            // A duplicate TemplateID makes Add throw.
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


    public XTable BuffParamXTable
    {
        get
        {
            if ( mBuffParamXTable == null )
            {
                // Converted once and cached; a null result is retried on the next read.
                mBuffParamXTable = XDataExchange.Lua.GetTable(mBuffParam);
            }
            return mBuffParamXTable;
        }
    }

    public List<int> RemoveExistBufferId
    {
        get
        {
            // Wraps the one configured type number in a one-element list, built on first read and
            // then reused. Example: RemoveExistBuffers 2 gives [2], and 0 still gives [0], not an
            // empty list.
            if ( mRemoveExistBufferIdList == null)
            {
                mRemoveExistBufferIdList = new List<int>();
                mRemoveExistBufferIdList.Add(mRemoveExistBuffers);
            }
            return mRemoveExistBufferIdList;
        }
    }

    public List<int> NotAllowAddIdList
    {
        get
        {
            // Applies the same one-element wrapping to NotAllowAdd, read through its property.
            if ( mNotAllowAddIdList == null)
            {
                mNotAllowAddIdList = new List<int>();
                mNotAllowAddIdList.Add(NotAllowAdd);
            }
            return mNotAllowAddIdList;
        }
    }
    
}
