/*
 * Loads attack-style rows, each holding just an ID and one name, into the static msTemplates table
 * keyed by ID. LoadDataSheet clears and refills the table, and GetTemplate reads from it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 攻击方式数据模板
/// </summary>
public class AttackStylesTemplate : IConfigTemplate
{
    private int mTemplateID;
    /// <summary>
    /// For templates built from a row, this is a one-element list with the column 1 name at index
    /// 0.
    /// </summary>
    private List<string> mName = new List<string>();
	
    private AttackStylesTemplate()
    { }
    private AttackStylesTemplate(int TemplateID,string Name1)
    {
        mTemplateID = TemplateID;
        mName.Add(Name1);
    }
    public static IConfigTemplate msInstance = new AttackStylesTemplate();
    public static Dictionary<int, AttackStylesTemplate> msTemplates = new Dictionary<int, AttackStylesTemplate>();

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
    public static AttackStylesTemplate GetTemplate(int TemplateID)
    {
        AttackStylesTemplate _rtn = null;
        // Returns null for an unknown ID instead of throwing.
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate

    // DataSheet解析

    public override void LoadDataSheet(string configData)
    {
        // A reload replaces earlier rows. configData must be non-null because Trim runs on it.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            int TemplateID = int.Parse(row[0]);
            string Name1 = row[1];
            AttackStylesTemplate mtemplate = new AttackStylesTemplate(TemplateID, Name1);
            // A repeated TemplateID makes Add throw, leaving the rows parsed before it in the
            // table.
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
}
