/*
 * Reads the payment config sheet into PayTemplate records and keeps them in the static msTemplates
 * map, keyed by template ID. LoadDataSheet empties the map, parses the text with XSheet and builds
 * one read-only record per row from 17 fixed columns. GetTemplate then looks up records by ID.
 * ProductIdDic and ChannelPayList are built from msTemplates the first time they are read, and
 * Clear does not reset them, so they keep whatever msTemplates held at that moment. PayListByType
 * picks one ChannelPayList group according to the running platform.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class PayTemplate: IConfigTemplate{

    private int mTemplateID;
    private string mName;
    private string mProductId;
    private int mPurchaseType;
    private int mOrder;
    private int mCrystal;
    private string mPrice;
    private string mPhoto;
    private int mDisable;
    private int mGiftCrystal;
    private string mTagType;
    private int mFirstGiftType;
    private int mFirstGift;
    private int mPurchaseGiftCount;
    private int mPurchaseGiftType;
    private int mPurchaseGift;
    private int mGAPrice;

    /// <summary>
    /// Holds no row data. Both constructors are private, so this is the only way to reach
    /// LoadDataSheet and Clear from outside the class.
    /// </summary>
    public static IConfigTemplate msInstance = new PayTemplate();
    /// <summary>
    /// Holds every loaded row, keyed by column 0. It is shared by all instances and emptied at the
    /// start of each LoadDataSheet.
    /// </summary>
    public static Dictionary<int, PayTemplate> msTemplates = new Dictionary<int, PayTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public string Name { get { return mName; }}
    public string ProductId { get { return mProductId; }}
    public int PurchaseType { get { return mPurchaseType; }}
    public int Order { get { return mOrder; }}
    public int Crystal { get { return mCrystal; }}
    public string Price { get { return mPrice; }}
    public string Photo { get { return mPhoto; }}
    public int Disable { get { return mDisable; }}
    public int GiftCrystal { get { return mGiftCrystal; }}
    public string TagType { get { return mTagType; }}
    public int FirstGiftType { get { return mFirstGiftType; }}
    public int FirstGift { get { return mFirstGift; }}
    public int PurchaseGiftCount { get { return mPurchaseGiftCount; }}
    public int PurchaseGiftType { get { return mPurchaseGiftType; }}
    public int PurchaseGift { get { return mPurchaseGift; }}
    public int GAPrice { get { return mGAPrice; }}

    private PayTemplate()
    {
    }

    private PayTemplate(int TemplateID,
string Name,
string ProductId,
int PurchaseType,
int Order,
int Crystal,
string Price,
string Photo,
int Disable,
int GiftCrystal,
string TagType,
int FirstGiftType,
int FirstGift,
int PurchaseGiftCount,
int PurchaseGiftType,
int PurchaseGift,
int GAPrice)
    {
        this.mTemplateID = TemplateID;
        this.mName = Name;
        this.mProductId = ProductId;
        this.mPurchaseType = PurchaseType;
        this.mOrder = Order;
        this.mCrystal = Crystal;
        this.mPrice = Price;
        this.mPhoto = Photo;
        this.mDisable = Disable;
        this.mGiftCrystal = GiftCrystal;
        this.mTagType = TagType;
        this.mFirstGiftType = FirstGiftType;
        this.mFirstGift = FirstGift;
        this.mPurchaseGiftCount = PurchaseGiftCount;
        this.mPurchaseGiftType = PurchaseGiftType;
        this.mPurchaseGift = PurchaseGift;
        this.mGAPrice = GAPrice;



    }

    public static PayTemplate GetTemplate(int TemplateID)
    {
        PayTemplate pt = null;
        // When the ID is absent, TryGetValue leaves pt null, so callers receive null instead of an
        // exception.
        msTemplates.TryGetValue(TemplateID, out pt);
        return pt;
    }

    public override void LoadDataSheet(string configData)
    {
        // Clearing first lets a reload replace rows instead of failing on duplicate keys. An empty
        // or whitespace-only sheet leaves the map empty, and a null configData throws from Trim.
        Clear();
        if(string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }
        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
				    
        // Columns are read by fixed position, 0 through 16. int.Parse throws on a non-numeric
        // cell, which ends the load with the earlier rows already added.
        int mTemplateID= int.Parse(row[0]);
        string mName= row[1];
        string mProductId= row[2];
        int mPurchaseType= int.Parse(row[3]);
        int mOrder= int.Parse(row[4]);
        int mCrystal= int.Parse(row[5]);
        // Price stays as raw text, unlike the numeric GAPrice read from column 16.
        string mPrice= row[6];
        string mPhoto= row[7];
        int mDisable= int.Parse(row[8]);
        int mGiftCrystal= int.Parse(row[9]);
        string mTagType= row[10];
        int mFirstGiftType= int.Parse(row[11]);
        int mFirstGift= int.Parse(row[12]);
        int mPurchaseGiftCount= int.Parse(row[13]);
        int mPurchaseGiftType= int.Parse(row[14]);
        int mPurchaseGift= int.Parse(row[15]);
        int mGAPrice= int.Parse(row[16]);

			
				PayTemplate tmpl = new PayTemplate(
					mTemplateID,
					mName,
					mProductId,
					mPurchaseType,
					mOrder,
					mCrystal,
					mPrice,
					mPhoto,
					mDisable,
					mGiftCrystal,
					mTagType,
					mFirstGiftType,
					mFirstGift,
					mPurchaseGiftCount,
					mPurchaseGiftType,
					mPurchaseGift,
					mGAPrice);
				// Add throws if two rows share the same ID.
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
    private static Dictionary<string,PayTemplate> mProductIdDic;
    /// <summary>
    /// Built once from msTemplates on first read. Two rows with the same ProductId make Add throw,
    /// and rows loaded after that first read never appear here.
    /// </summary>
    public static Dictionary<string, PayTemplate> ProductIdDic
    { 
        get
        {
            if (mProductIdDic == null)
            {
                mProductIdDic = new Dictionary<string, PayTemplate>();
                foreach (PayTemplate item in msTemplates.Values)
                {
                    mProductIdDic.Add(item.ProductId, item);
                }
            }
            return mProductIdDic;
        } 
    }
    
    /// <summary>
    /// 充值类型
    /// </summary>
    private static Dictionary<int, List<PayTemplate>> mChannelPayList;
    /// <summary>
    /// Groups rows into lists by PurchaseType, in msTemplates enumeration order within each list.
    /// Like ProductIdDic, it is built on first read and is not rebuilt by Clear or LoadDataSheet.
    /// </summary>
    private static Dictionary<int, List<PayTemplate>> ChannelPayList
    {
        get
        {
            if (mChannelPayList == null)
            {
                mChannelPayList = new Dictionary<int, List<PayTemplate>>();
                foreach (PayTemplate temp in msTemplates.Values)
                {
                    if (!mChannelPayList.ContainsKey(temp.PurchaseType))
                    {
                        mChannelPayList.Add(temp.PurchaseType, new List<PayTemplate>());
                    }
                    mChannelPayList[temp.PurchaseType].Add(temp);
                }
            }
            return mChannelPayList;
        }
    }
    /// <summary>
    /// Chooses the purchase type from the platform: WP8Player gives 1, while Android and every
    /// other platform keep the initial value 3.
    /// </summary>
    public static List<PayTemplate> PayListByType()
    {
        int pType = 3;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WP8Player)
        {
            pType = 1;
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            pType = 3;
        }

        // The indexer throws KeyNotFoundException when no loaded row has that PurchaseType, for
        // example an Android build whose sheet has no type-3 rows.
        return ChannelPayList[pType];
    }
}
