/*
 * Reads the task-group config sheet into TaskGroupTemplate records kept in the static msTemplates
 * map, keyed by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads
 * seven fixed columns per row. Only the ID is converted; BeforeGroup, AfterGroup, TaskList,
 * Rewards and both name fields are kept as raw strings, and nothing here splits or checks them.
 * GetTemplate returns a record or null.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class TaskGroupTemplate: IConfigTemplate{

    private int mTemplateID;
    private string mBeforeGroup;
    private string mAfterGroup;
    private string mTaskList;
    private string mRewards;
    private string mGroupName;
    private string mGroupNameArg;

    public static IConfigTemplate msInstance = new TaskGroupTemplate();
    public static Dictionary<int, TaskGroupTemplate> msTemplates = new Dictionary<int, TaskGroupTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public string BeforeGroup { get { return mBeforeGroup; }}
    public string AfterGroup { get { return mAfterGroup; }}
    public string TaskList { get { return mTaskList; }}
    public string Rewards { get { return mRewards; }}
    public string GroupName { get { return mGroupName; }}
    public string GroupNameArg { get { return mGroupNameArg; }}

    private TaskGroupTemplate()
    {
    }

    private TaskGroupTemplate(int TemplateID,
string BeforeGroup,
string AfterGroup,
string TaskList,
string Rewards,
string GroupName,
string GroupNameArg)
    {
        this.mTemplateID = TemplateID;
        this.mBeforeGroup = BeforeGroup;
        this.mAfterGroup = AfterGroup;
        this.mTaskList = TaskList;
        this.mRewards = Rewards;
        this.mGroupName = GroupName;
        this.mGroupNameArg = GroupNameArg;



    }

    public static TaskGroupTemplate GetTemplate(int TemplateID)
    {
        TaskGroupTemplate pt = null;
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
				    
        // Only column 0 goes through int.Parse, so a non-numeric ID is the only cell that can
        // throw here.
        int mTemplateID= int.Parse(row[0]);
        string mBeforeGroup= row[1];
        string mAfterGroup= row[2];
        string mTaskList= row[3];
        string mRewards= row[4];
        string mGroupName= row[5];
        string mGroupNameArg= row[6];


			
				TaskGroupTemplate tmpl = new TaskGroupTemplate(
					mTemplateID,
					mBeforeGroup,
					mAfterGroup,
					mTaskList,
					mRewards,
					mGroupName,
					mGroupNameArg);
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
