/*
 * Parses castle configuration text into castle templates and keeps them in one static dictionary
 * keyed by template ID, where GetTemplate reads them. LoadDataSheet empties the table before
 * parsing, so each load replaces the previous contents instead of merging with them.
 */
using System;
using System.Collections.Generic;

public class NPCCastleTemplate : IConfigTemplate
{
    private int mTemplateID;			//sheet编号
    private string mCastleData;			//城池数据

    // 构造
    private NPCCastleTemplate()
    {
    }

    private NPCCastleTemplate(
        int TemplateID,
        string CastleData)
    {
        mTemplateID = TemplateID;
        mCastleData = CastleData;
    }

    // Config文件
    
	//数据库
    public static IConfigTemplate msInstance = new NPCCastleTemplate();
    /// <summary>
    /// Shared by all callers and filled only by LoadDataSheet; an ID that appears twice in one
    /// sheet makes Add throw.
    /// </summary>
    public static Dictionary<int, NPCCastleTemplate> msTemplates = new Dictionary<int, NPCCastleTemplate>();

    public int TemplateID
    {
        get
        {
            return mTemplateID;
        }
    }
    public string CastleData
    {
        get
        {
            return mCastleData;
        }
    }

    public static NPCCastleTemplate GetTemplate(int TemplateID)
    {
        NPCCastleTemplate temp = null;
        // TryGetValue leaves temp null when the ID is absent, so callers get null rather than an
        // exception.
        msTemplates.TryGetValue(TemplateID, out temp);
        return temp;
    }

    public override void LoadDataSheet(string configData)
    {
        Clear();

        // Whitespace-only text returns here and leaves the table empty after the Clear above.
        if (string.IsNullOrEmpty(configData.Trim()))
            return;

        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
            // The first column must be an integer; int.Parse throws on anything else and stops the
            // load partway.
            int TemplateID = int.Parse(row[0]);
            string CastleData = row[1];
			
			NPCCastleTemplate configTemp = new NPCCastleTemplate(
				TemplateID,
				CastleData);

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
}
