/*
 * Reads the social-share config sheet into SocialShareTemplate records kept in the static
 * msTemplates map, keyed by template ID. LoadDataSheet empties the map, parses the text with
 * XSheet and reads seven fixed columns per row. Photo, TitleKey and ContentKey stay as raw
 * strings. GetTemplate returns a record or null, and ShareType exposes the Type column as
 * EShareType.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class SocialShareTemplate: IConfigTemplate{

    private int mTemplateID;
    private int mType;
    private string mPhoto;
    private string mTitleKey;
    private string mContentKey;
    private int mCrystal;
    private int mCount;

    /// <summary>
    /// The constructors are private, so this data-free instance is the only outside route to
    /// LoadDataSheet and Clear.
    /// </summary>
    public static IConfigTemplate msInstance = new SocialShareTemplate();
    public static Dictionary<int, SocialShareTemplate> msTemplates = new Dictionary<int, SocialShareTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public int Type { get { return mType; }}
    public string Photo { get { return mPhoto; }}
    public string TitleKey { get { return mTitleKey; }}
    public string ContentKey { get { return mContentKey; }}
    public int Crystal { get { return mCrystal; }}
    public int Count { get { return mCount; }}

    private SocialShareTemplate()
    {
    }

    private SocialShareTemplate(int TemplateID,
int Type,
string Photo,
string TitleKey,
string ContentKey,
int Crystal,
int Count)
    {
        this.mTemplateID = TemplateID;
        this.mType = Type;
        this.mPhoto = Photo;
        this.mTitleKey = TitleKey;
        this.mContentKey = ContentKey;
        this.mCrystal = Crystal;
        this.mCount = Count;



    }

    public static SocialShareTemplate GetTemplate(int TemplateID)
    {
        SocialShareTemplate pt = null;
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
				    
        // Columns 0 to 6 are read by position. int.Parse throws on non-numeric text, which stops
        // the load after the rows already added.
        int mTemplateID= int.Parse(row[0]);
        int mType= int.Parse(row[1]);
        string mPhoto= row[2];
        string mTitleKey= row[3];
        string mContentKey= row[4];
        int mCrystal= int.Parse(row[5]);
        int mCount= int.Parse(row[6]);


			
				SocialShareTemplate tmpl = new SocialShareTemplate(
					mTemplateID,
					mType,
					mPhoto,
					mTitleKey,
					mContentKey,
					mCrystal,
					mCount);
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
    public EShareType ShareType { get { return (EShareType)mType; } }
}
