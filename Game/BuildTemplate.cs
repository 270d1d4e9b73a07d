/*
 * Loads build-item rows from a 29-column sheet into the static msTemplates table keyed by ID.
 * LoadDataSheet clears the table, parses each row by fixed column index and adds one template;
 * GetTemplate reads entries back. Twenty per-level cap columns are folded into the NumberMaxs
 * list. CurrencyType casts the numeric currency column to ECurrencyType.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// 道具（建造）数据模板
/// </summary>
public class BuildTemplate : IConfigTemplate
{
    private int mTemplateID;
    private string mName;
    private int mBuilding;
    private int mInvokeFunction;
    private int mBuildCase;
    private int mCurrency;
    private int mPrice;
    private int mCoolingTime;
    private string mIcon;
    /// <summary>
    /// Stores the caps in column order: sheet column 8 is index 0 and column 27 is index 19.
    /// </summary>
    private List<int> mNumberMax = new List<int>();

    /// <summary>
    /// Base-typed shared instance, so a loader can call LoadDataSheet and Clear generically; both
    /// work on the static table.
    /// </summary>
    public static IConfigTemplate msInstance = new BuildTemplate();
    public static Dictionary<int, BuildTemplate> msTemplates = new Dictionary<int, BuildTemplate>();


    /// <summary>
    /// Used only to build msInstance, whose cap list stays empty.
    /// </summary>
    private BuildTemplate()
    { }

    private BuildTemplate(int TemplateID, string Name, int Building, int InvokeFunction, int BuildCase, 
        int Currency, int Price, int CoolingTime, int NumberMax1, int NumberMax2, int NumberMax3, int NumberMax4, 
        int NumberMax5, int NumberMax6, int NumberMax7, int NumberMax8, int NumberMax9, int NumberMax10, 
        int NumberMax11, int NumberMax12, int NumberMax13, int NumberMax14, int NumberMax15, int NumberMax16, 
        int NumberMax17, int NumberMax18, int NumberMax19, int NumberMax20, string Icon)
    {
        mTemplateID = TemplateID;
        mName = Name;
        mBuilding = Building;
        mInvokeFunction = InvokeFunction;
        mBuildCase = BuildCase;
        mCurrency = Currency;
        mPrice = Price;
        mCoolingTime = CoolingTime;
        // Adds the caps in parameter order, so list index i holds NumberMax(i+1). Every template
        // built from a row ends up with exactly twenty values.
        mNumberMax.Add(NumberMax1);
        mNumberMax.Add(NumberMax2);
        mNumberMax.Add(NumberMax3);
        mNumberMax.Add(NumberMax4);
        mNumberMax.Add(NumberMax5);
        mNumberMax.Add(NumberMax6);
        mNumberMax.Add(NumberMax7);
        mNumberMax.Add(NumberMax8);
        mNumberMax.Add(NumberMax9);
        mNumberMax.Add(NumberMax10);
        mNumberMax.Add(NumberMax11);
        mNumberMax.Add(NumberMax12);
        mNumberMax.Add(NumberMax13);
        mNumberMax.Add(NumberMax14);
        mNumberMax.Add(NumberMax15);
        mNumberMax.Add(NumberMax16);
        mNumberMax.Add(NumberMax17);
        mNumberMax.Add(NumberMax18);
        mNumberMax.Add(NumberMax19);
        mNumberMax.Add(NumberMax20);
        mIcon = Icon;
    }

    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        get { return mName; }
    }

    /// <summary>
    /// 功能（0 荒古冥城，1 勇者古堡）
    /// </summary>
    public int Building
    {
        get { return mBuilding; }
    }

    /// <summary>
    /// 引用的系统功能 各功能ID：勇者前置功能一 、勇者前置功能二、勇者功能一、勇者功能二、黑暗前置功能一、黑暗前置功能二、黑暗功能一、黑暗功能二
    /// </summary>
    public int InvokeFunction
    {
        get { return mInvokeFunction; }
    }
    /// <summary>
    /// 功能性（正面，反面，加点，消费（1-4））
    /// </summary>
    public int BuildCase
    {
        get { return mBuildCase; }
    }

    /// <summary>
    /// 使用货币（0-1）
    /// </summary>
    public int Currency
    {
        get { return mCurrency; }
    }

    /// <summary>
    /// 数量
    /// </summary>
    public int Price
    {
        get { return mPrice; }
    }

    /// <summary>
    /// 冷却时间（s）
    /// </summary>
    public int CoolingTime
    {
        get { return mCoolingTime; }
    }

    /// <summary>
    /// 各Level上限数值
    /// </summary>
    public List<int> NumberMaxs
    {
        // Returns the list itself, so changes a caller makes show up in the stored template.
        get { return mNumberMax; }
    }

    /// <summary>
    /// 图标
    /// </summary>
    public string Icon
    {
        get { return mIcon; }
    }

    public static BuildTemplate GetTemplate(int TemplateID)
    {
        BuildTemplate _rtn = null;
        // An unknown ID gives null, not an exception.
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate

    // DataSheet解析

    public override void LoadDataSheet(string configData)
    {
        // Clearing first makes a reload replace earlier rows. configData must be non-null because
        // Trim is called on it.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Every column except 1 and 28 passes through int.Parse. Each of those cells must hold
            // an integer; otherwise parsing stops with an exception and the rows already added
            // remain.
            int TemplateID = int.Parse(row[0]);
            string Name = row[1];
            int Building = int.Parse(row[2]);
            int InvokeFunction = int.Parse(row[3]);
            int BuildCase = int.Parse(row[4]);
            int Currency = int.Parse(row[5]);
            int Price = int.Parse(row[6]);
            int CoolingTime = int.Parse(row[7]);
            // Worked example: NumberMax5 comes from row[12], which is column 8 + 4, and lands at
            // NumberMaxs[4].
            int NumberMax1 = int.Parse(row[8]);
            int NumberMax2 = int.Parse(row[9]);
            int NumberMax3 = int.Parse(row[10]);
            int NumberMax4 = int.Parse(row[11]);
            int NumberMax5 = int.Parse(row[12]);
            int NumberMax6 = int.Parse(row[13]);
            int NumberMax7 = int.Parse(row[14]);
            int NumberMax8 = int.Parse(row[15]);
            int NumberMax9 = int.Parse(row[16]);
            int NumberMax10 = int.Parse(row[17]);
            int NumberMax11 = int.Parse(row[18]);
            int NumberMax12 = int.Parse(row[19]);
            int NumberMax13 = int.Parse(row[20]);
            int NumberMax14 = int.Parse(row[21]);
            int NumberMax15 = int.Parse(row[22]);
            int NumberMax16 = int.Parse(row[23]);
            int NumberMax17 = int.Parse(row[24]);
            int NumberMax18 = int.Parse(row[25]);
            int NumberMax19 = int.Parse(row[26]);
            int NumberMax20 = int.Parse(row[27]);
            string Icon = row[28];

            // Arguments follow column order, matching the constructor's parameter order one for
            // one. A new column needs a matching parameter in both places.
            BuildTemplate mtemplate = new BuildTemplate(TemplateID, Name, Building, InvokeFunction, BuildCase, Currency, Price, CoolingTime, NumberMax1, NumberMax2, NumberMax3, NumberMax4, NumberMax5, NumberMax6, NumberMax7, NumberMax8, NumberMax9, NumberMax10, NumberMax11, NumberMax12, NumberMax13, NumberMax14, NumberMax15, NumberMax16, NumberMax17, NumberMax18, NumberMax19, NumberMax20, Icon);
            // Add throws when a TemplateID repeats.
            msTemplates.Add(TemplateID, mtemplate);

        }
    }


    // 清空数据
    public override void Clear()
    {
        if (msTemplates != null)
        {
            msTemplates.Clear();
        }

    }
    #endregion


    public ECurrencyType CurrencyType
    {
        // This is a plain cast, so a currency number with no matching enum member still converts
        // without error.
        get { return (ECurrencyType)mCurrency; }
    }
}
