/*
 * Loads a sheet of rows, each an integer ID followed by nine integer columns, into a static
 * dictionary keyed by that ID, and looks rows up by ID afterwards. The instance in msInstance only
 * gives access to the overridden LoadDataSheet and Clear. Every loaded row lives in the shared
 * msTemplates, so LoadDataSheet must run before GetTemplate can return anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestTableTemplate : IConfigTemplate
{
    public static IConfigTemplate msInstance = new DailyQuestTableTemplate();
    public static Dictionary<int, DailyQuestTableTemplate> msTemplates = new Dictionary<int, DailyQuestTableTemplate>();
    private int mTemplateID;

    public int TemplateID
    {
        get { return mTemplateID; }
    }

    /// <summary>
    /// Holds the nine values in column order, so Classs[0] is sheet column 1 and Classs[8] is
    /// column 9; for a row "5,1,2,3,4,5,6,7,8,9", TemplateID is 5 and Classs[0] is 1.
    /// </summary>
    private List<int> mClass = new List<int>();

    public List<int> Classs
    {
        get { return mClass; }
    }


    private DailyQuestTableTemplate()
    {
    }

    private DailyQuestTableTemplate(int TemplateID, int Class1, int Class2, int Class3, int Class4, int Class5, int Class6, int Class7, int Class8, int Class9)
    {
        mTemplateID = TemplateID;
        mClass.Add(Class1);
        mClass.Add(Class2);
        mClass.Add(Class3);
        mClass.Add(Class4);
        mClass.Add(Class5);
        mClass.Add(Class6);
        mClass.Add(Class7);
        mClass.Add(Class8);
        mClass.Add(Class9);
    }

    /// <summary>
    /// Returns null when no row with this ID was loaded, rather than throwing.
    /// </summary>
    public static DailyQuestTableTemplate GetTemplate(int TemplateID)
    {
        DailyQuestTableTemplate tem = null;
        DailyQuestTableTemplate.msTemplates.TryGetValue(TemplateID, out tem);
        return tem;
    }

    public override void LoadDataSheet(string configData)
    {

        // Clearing first makes a reload replace the table instead of adding to it; without it, Add
        // would throw on the first ID already present.
        this.Clear();

        if (string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }

        XSheet sheet = XSheet.ParseString(configData);

        foreach (XSheetRow row in sheet.Rows)
        {
            int pTemplateID = int.Parse(row[0]);
            int pClass1 = int.Parse(row[1]);
            int pClass2 = int.Parse(row[2]);
            int pClass3 = int.Parse(row[3]);
            int pClass4 = int.Parse(row[4]);
            int pClass5 = int.Parse(row[5]);
            int pClass6 = int.Parse(row[6]);
            int pClass7 = int.Parse(row[7]);
            int pClass8 = int.Parse(row[8]);
            int pClass9 = int.Parse(row[9]);


            DailyQuestTableTemplate template = new DailyQuestTableTemplate(pTemplateID, pClass1, pClass2, pClass3, pClass4, pClass5, pClass6, pClass7, pClass8, pClass9);
            DailyQuestTableTemplate.msTemplates.Add(pTemplateID, template);
        }
    }


    public override void Clear()
    {
        if (msTemplates != null)
        {
            DailyQuestTableTemplate.msTemplates.Clear();
        }
    }
}
