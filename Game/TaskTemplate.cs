/*
 * Reads the task config sheet into TaskTemplate records kept in the static msTemplates map, keyed
 * by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads seven fixed
 * columns per row. The two argument columns are folded into the two-element Args list. InfoParam
 * copies those arguments into a cached array, and TaskType exposes Type as ETaskType.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class TaskTemplate: IConfigTemplate{

    private int mTemplateID;
    private int mType;
    private int mTargetUnit;
    private int mTargetNumber;
    private string mInfo;
    /// <summary>
    /// For every loaded record this holds exactly two entries, columns 5 and 6 in order. InfoParam
    /// reads both of them.
    /// </summary>
    private List<string> mArg = new List<string>();

    public static IConfigTemplate msInstance = new TaskTemplate();
    public static Dictionary<int, TaskTemplate> msTemplates = new Dictionary<int, TaskTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public int Type { get { return mType; }}
    public int TargetUnit { get { return mTargetUnit; }}
    public int TargetNumber { get { return mTargetNumber; }}
    public string Info { get { return mInfo; }}
    public List<string> Args { get { return mArg; }}

    private TaskTemplate()
    {
    }

    private TaskTemplate(int TemplateID,
int Type,
int TargetUnit,
int TargetNumber,
string Info,
string Arg1,
string Arg2)
    {
        this.mTemplateID = TemplateID;
        this.mType = Type;
        this.mTargetUnit = TargetUnit;
        this.mTargetNumber = TargetNumber;
        this.mInfo = Info;
        this.mArg.Add(Arg1);
        this.mArg.Add(Arg2);



    }

    public static TaskTemplate GetTemplate(int TemplateID)
    {
        TaskTemplate pt = null;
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
				    
        // int.Parse throws on non-numeric text in columns 0 to 3, which stops the load after the
        // rows already added.
        int mTemplateID= int.Parse(row[0]);
        int mType= int.Parse(row[1]);
        int mTargetUnit= int.Parse(row[2]);
        int mTargetNumber= int.Parse(row[3]);
        string mInfo= row[4];
        string mArg1= row[5];
        string mArg2= row[6];


			
				TaskTemplate tmpl = new TaskTemplate(
					mTemplateID,
					mType,
					mTargetUnit,
					mTargetNumber,
					mInfo,
					mArg1,
					mArg2);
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
	
	//自定义代码
    /// <summary>
    /// 任务描述
    /// </summary>
    private string[] mInfoParam;
    /// <summary>
    /// On first read, copies Args[0] and Args[1] into a cached array; appending string.Empty turns
    /// a null argument into "". The same array is returned on every later read.
    /// </summary>
    public string[] InfoParam
    {
        get
        {
            if (mInfoParam == null)
            {
                mInfoParam = new string[2];
                mInfoParam[0] = Args[0] + string.Empty;
                mInfoParam[1] = Args[1] + string.Empty;
            }
            return mInfoParam;
        }
    }

    /// <summary>
    /// The cast does not check the range, so a Type value with no matching enum member still comes
    /// through unchanged.
    /// </summary>
    public ETaskType TaskType { get { return (ETaskType)mType; } }    
}
