/*
 * Reads the user config sheet into UserTemplate records kept in the static msTemplates map, keyed
 * by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads three
 * integer columns per row. GetTemplate returns a record or null.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class UserTemplate: IConfigTemplate{

    private int mTemplateID;
    /// <summary>
    /// Read from its own column, so it can differ from TemplateID. GetTemplate looks records up by
    /// TemplateID only.
    /// </summary>
    private int mLevel;
    private int mExperience;

    public static IConfigTemplate msInstance = new UserTemplate();
    public static Dictionary<int, UserTemplate> msTemplates = new Dictionary<int, UserTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public int Level { get { return mLevel; }}
    public int Experience { get { return mExperience; }}

    private UserTemplate()
    {
    }

    private UserTemplate(int TemplateID,
int Level,
int Experience)
    {
        this.mTemplateID = TemplateID;
        this.mLevel = Level;
        this.mExperience = Experience;



    }

    public static UserTemplate GetTemplate(int TemplateID)
    {
        UserTemplate pt = null;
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
				    
        // All three columns go through int.Parse, so any non-numeric cell throws and stops the
        // load after the rows already added.
        int mTemplateID= int.Parse(row[0]);
        int mLevel= int.Parse(row[1]);
        int mExperience= int.Parse(row[2]);


			
				UserTemplate tmpl = new UserTemplate(
					mTemplateID,
					mLevel,
					mExperience);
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
	
}
