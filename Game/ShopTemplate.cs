/*
 * Reads the shop config sheet into ShopTemplate records kept in the static msTemplates map, keyed
 * by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads ten fixed
 * columns per row. The two name columns and the two information columns are folded into
 * two-element lists. GetTemplate returns the record for an ID, or null when the ID is absent.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class ShopTemplate: IConfigTemplate{

    private int mTemplateID;
    /// <summary>
    /// For every loaded record, this list and mInformation each hold exactly two entries: index 0
    /// from the first column and index 1 from the second.
    /// </summary>
    private List<string> mName = new List<string>();
    private int mCurrency;
    private int mPrice;
    private int mValue;
    private int mCoolingTime;
    private List<string> mInformation = new List<string>();
    private string mIcon;

    public static IConfigTemplate msInstance = new ShopTemplate();
    public static Dictionary<int, ShopTemplate> msTemplates = new Dictionary<int, ShopTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public List<string> Names { get { return mName; }}
    public int Currency { get { return mCurrency; }}
    public int Price { get { return mPrice; }}
    public int Value { get { return mValue; }}
    public int CoolingTime { get { return mCoolingTime; }}
    public List<string> Informations { get { return mInformation; }}
    public string Icon { get { return mIcon; }}

    private ShopTemplate()
    {
    }

    private ShopTemplate(int TemplateID,
string Name1,
string Name2,
int Currency,
int Price,
int Value,
int CoolingTime,
string Information1,
string Information2,
string Icon)
    {
        this.mTemplateID = TemplateID;
        this.mName.Add(Name1);
        this.mName.Add(Name2);
        this.mCurrency = Currency;
        this.mPrice = Price;
        this.mValue = Value;
        this.mCoolingTime = CoolingTime;
        this.mInformation.Add(Information1);
        this.mInformation.Add(Information2);
        this.mIcon = Icon;



    }

    public static ShopTemplate GetTemplate(int TemplateID)
    {
        ShopTemplate pt = null;
        msTemplates.TryGetValue(TemplateID, out pt);
        return pt;
    }

    public override void LoadDataSheet(string configData)
    {
        // Clearing before parsing lets a reload replace rows. A blank sheet leaves the map empty,
        // and a null configData throws from Trim.
        Clear();
        if(string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }
        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
				    
        // Columns 0 to 9 are read by position. int.Parse throws on non-numeric text, which stops
        // the load after the rows already added.
        int mTemplateID= int.Parse(row[0]);
        string mName1= row[1];
        string mName2= row[2];
        int mCurrency= int.Parse(row[3]);
        int mPrice= int.Parse(row[4]);
        int mValue= int.Parse(row[5]);
        int mCoolingTime= int.Parse(row[6]);
        string mInformation1= row[7];
        string mInformation2= row[8];
        string mIcon= row[9];


			
				ShopTemplate tmpl = new ShopTemplate(
					mTemplateID,
					mName1,
					mName2,
					mCurrency,
					mPrice,
					mValue,
					mCoolingTime,
					mInformation1,
					mInformation2,
					mIcon);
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
