/*
 * Reads the tips config sheet into TipsTemplate records kept in the static msTemplates map, keyed
 * by template ID. LoadDataSheet empties the map, parses the text with XSheet and stores the two
 * tip columns of each row as a two-element list. GetTemplate returns a record or null.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class TipsTemplate: IConfigTemplate{

    private int mTemplateID;
    /// <summary>
    /// For every loaded record this holds exactly two entries, columns 1 and 2 in order.
    /// </summary>
    private List<string> mTips = new List<string>();

    public static IConfigTemplate msInstance = new TipsTemplate();
    public static Dictionary<int, TipsTemplate> msTemplates = new Dictionary<int, TipsTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public List<string> Tipss { get { return mTips; }}

    private TipsTemplate()
    {
    }

    private TipsTemplate(int TemplateID,
string Tips1,
string Tips2)
    {
        this.mTemplateID = TemplateID;
        this.mTips.Add(Tips1);
        this.mTips.Add(Tips2);



    }

    public static TipsTemplate GetTemplate(int TemplateID)
    {
        TipsTemplate pt = null;
        msTemplates.TryGetValue(TemplateID, out pt);
        return pt;
    }

    public override void LoadDataSheet(string configData)
    {
        Clear();
        // Clearing first lets a reload replace rows. A blank sheet leaves the map empty, and a
        // null configData throws from Trim.
        if(string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }
        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
				    
        int mTemplateID= int.Parse(row[0]);
        string mTips1= row[1];
        string mTips2= row[2];


			
				TipsTemplate tmpl = new TipsTemplate(
					mTemplateID,
					mTips1,
					mTips2);
				// Add throws on a duplicate ID, and a non-numeric column 0 throws earlier, from
				// int.Parse.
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
	
}
