/*
 * Maps integer IDs to a single string read from column 1 of a sheet, kept in a static dictionary
 * that LoadDataSheet rebuilds and GetTemplate reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InvokeFunctionTemplate : IConfigTemplate
{
    public static IConfigTemplate msInstance = new InvokeFunctionTemplate();
    public static Dictionary<int, InvokeFunctionTemplate> msTemplates = new Dictionary<int, InvokeFunctionTemplate>();
    private int mTemplateID;

    public int TemplateID
    {
        get { return mTemplateID; }
    }
   private  string mtouch;

    public string touch
    {
        get { return mtouch; }
    }


    private InvokeFunctionTemplate()
    {
    }

    private InvokeFunctionTemplate(int TemplateID, string touch)
    {
        mTemplateID = TemplateID;
        mtouch = touch;
    }

    /// <summary>
    /// Returns null for an unknown ID, or for any ID before a sheet is loaded.
    /// </summary>
    public static InvokeFunctionTemplate GetTemplate(int TemplateID)
    {
        InvokeFunctionTemplate tem = null;
        InvokeFunctionTemplate.msTemplates.TryGetValue(TemplateID, out tem);
        return tem;
    }

    public override void LoadDataSheet(string configData)
    {

        // Empties msTemplates first, so a second load replaces the earlier rows; if int.Parse or
        // Add throws partway through, the rows added before that point stay in the table.
        this.Clear();

        if (string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }

        XSheet sheet = XSheet.ParseString(configData);

        foreach (XSheetRow row in sheet.Rows)
        {
            int pTemplateID = int.Parse(row[0]);
            // Stored as read, with no trimming or parsing.
            string ptouch = row[1];


            InvokeFunctionTemplate template = new InvokeFunctionTemplate(pTemplateID, ptouch);
            InvokeFunctionTemplate.msTemplates.Add(pTemplateID, template);
        }
    }


    public override void Clear()
    {
        if (msTemplates != null)
        {
            InvokeFunctionTemplate.msTemplates.Clear();
        }
    }
}
