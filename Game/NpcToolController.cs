/*
 * Edits a list of monster spawn entries in a tool panel and converts them to and from text. Each
 * entry is a NpcToolIcon that holds a HandfulMonster. The selected icon's values fill the form
 * fields, and ButtonYes writes the fields back into it. A temporary icon stands for an entry that
 * is not yet confirmed: confirming moves it into mIcons, and Yes-Add then creates a fresh
 * temporary icon. Export joins each saved entry's info string with semicolons and the five time
 * points with commas, and Import parses both texts back into icons and labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NpcToolController : GuiController
{
    public UITable TableIcon;
    public NpcToolIcon IconModel;

    public UILabel TimePoint_1;
    public UILabel TimePoint_2;
    public UILabel TimePoint_3;
    public UILabel TimePoint_4;
    public UILabel TimePoint_5;

    public UISprite Face;
    public UIToggle IsHero;
    public UIPopupList MosterNameList;
    public UILabel    CurrentMosterName;
    public UIPopupList LevelList;
    public UILabel    CurrentLevel;   
    public UILabel    MonsterNumber;
    public UILabel    SendIntervalTime;
    public UILabel    SendStartTime;

    public UILabel InfoString;

    public UILabel PointTimeString;

    public UIButton ButtonYes;
    public UIButton ButtonYesAdd;
    public UIButton ButtonDelete;
    public UIButton ButtonImport;
    public UIButton ButtonExport;


    /// <summary>
    /// The icon the form reads from and writes to. InitTemporaryIcon and Import set it to the
    /// temporary icon, OnlickIcons sets it to a clicked icon, and Delete moves it to another icon.
    /// </summary>
    private NpcToolIcon mChoiseIcon;
    /// <summary>
    /// The unconfirmed entry. It is set to null once it is confirmed or deleted, which tells later
    /// code that a new one has to be made.
    /// </summary>
    private NpcToolIcon mTemporaryIcon;
    /// <summary>
    /// Confirmed entries in creation order. Export writes them in this order, and Delete falls back
    /// to the first of them.
    /// </summary>
    private List<NpcToolIcon> mIcons = new List<NpcToolIcon>();
    /// <summary>
    /// Maps each name shown in MosterNameList to the level-1 template of its type, so a picked name
    /// can be turned back into a hero or monster type.
    /// </summary>
    private Dictionary<string, MonsterTemplate> mNameList = new Dictionary<string, MonsterTemplate>();
    /// <summary>
    /// The number of levels for the selected type, taken from how many templates that type has. The
    /// level popup offers 1 through this value.
    /// </summary>
    private int mMaxLevel;

	/// <summary>
	/// Hooks up the toggle, popup and buttons. The handlers all use mChoiseIcon, which BeforeShow
	/// sets through InitTemporaryIcon.
	/// </summary>
	void Start () 
    {
        IsHero.onChange.Add(new EventDelegate(OnChangeIsHero));
        MosterNameList.onChange.Add(new EventDelegate(OnChangeName));

        ButtonYes.onClick.Add(new EventDelegate(OnclickButtonYes));
        ButtonYesAdd.onClick.Add(new EventDelegate(OnclickButtonYesAdd));
        ButtonDelete.onClick.Add(new EventDelegate(OnclickButtonDelete));
        ButtonImport.onClick.Add(new EventDelegate(OnclickButtonImport));
        ButtonExport.onClick.Add(new EventDelegate(OnclickButtonExport));
	}
    /// <summary>
    /// 何时被创建时被调用
    /// （除了ReLoad）
    /// </summary>
    public override void BeforeShow()
    {
        // The model stays hidden and serves only as the source for clones.
        IconModel.gameObject.SetActive(false);
        InitTemporaryIcon();
    }
    /// <summary>
    /// 每帧都会被调用
    /// （此Gui活动时）
    /// </summary>
    /// <param name="elapsed"></param>
    public override void PresentData(float elapsed)
    {

    }

    /// <summary>
    /// Clones IconModel with the same parent and scale to make a blank entry. It marks the clone
    /// temporary, routes its clicks to OnlickIcons and selects it, so the form shows its defaults.
    /// </summary>
    private void InitTemporaryIcon()
    {
        mTemporaryIcon = (NpcToolIcon)UnityEngine.Object.Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
        mTemporaryIcon.transform.parent = IconModel.transform.parent;
        mTemporaryIcon.transform.localScale = IconModel.transform.localScale;
        mTemporaryIcon.gameObject.SetActive(true);
        mTemporaryIcon.mIsTemporary = true;
        mTemporaryIcon.mOnlickIcon = OnlickIcons;
        mChoiseIcon = mTemporaryIcon;
        RefreshChoiseIcon();
    }

    /// <summary>
    /// An icon without a monster gets a default: the level-1 Orc template, 1 unit, start time 0 and
    /// interval 1.0. The form is then loaded from the icon's monster.
    /// </summary>
    private void RefreshChoiseIcon()
    {
        if (mChoiseIcon.mMonster == null)
        {
            mChoiseIcon.mMonster = new HandfulMonster(MonsterTemplate.MonsterDic[EMonsterType.Orc][1], 1, 0, 1.0f);
        }      
        LoadMonsterInfo(mChoiseIcon.mMonster);
    }

    /// <summary>
    /// Fills the form from one monster. The order matters: the hero toggle decides which dictionary
    /// UpdateName lists, and UpdateLevel can only look up the name after that list exists.
    /// </summary>
    private void LoadMonsterInfo(HandfulMonster monster)
    {       
        mNameList.Clear();
        IsHero.value = monster.mTemplate.IsItHero;      
        UpdateName(IsHero.value);
        // This overrides the first-entry name UpdateName just set, so the levels and the form show
        // the edited monster rather than the list head.
        CurrentMosterName.text = monster.mTemplate.Names[0];
        UpdateLevel();       
        Face.spriteName = monster.mTemplate.Face;
        // Level, count and times are stored in the labels as text; OnclickButtonYes parses them
        // back.
        CurrentLevel.text = monster.mTemplate.Level + "";
        MonsterNumber.text = monster.mNumbers + "";
        SendStartTime.text = monster.mStartTime + "";
        SendIntervalTime.text = monster.mIntervalTime + "";
    }

    /// <summary>
    /// Rebuilds the name popup and mNameList from either the hero or the monster dictionary. There
    /// is one entry per type, using the first name of the type's level-1 template.
    /// </summary>
    private void UpdateName(bool isHero)
    {
        MosterNameList.items.Clear();
        mNameList.Clear();
        if (isHero)
        {
            foreach (EHeroType type in MonsterTemplate.HeroDic.Keys)
            {
                // Key 1 is the level-1 template. Two types with the same first name would make
                // Dictionary.Add throw.
                string name = MonsterTemplate.HeroDic[type][1].Names[0];
                MosterNameList.items.Add(name);
                mNameList.Add(name, MonsterTemplate.HeroDic[type][1]);
            }
        }
        else
        {
            foreach (EMonsterType type in MonsterTemplate.MonsterDic.Keys)
            {
                string name = MonsterTemplate.MonsterDic[type][1].Names[0];
                MosterNameList.items.Add(name);
                mNameList.Add(name, MonsterTemplate.MonsterDic[type][1]);
            }
        }
        // Selects the first listed name, so UpdateLevel always finds this key in mNameList.
        CurrentMosterName.text = MosterNameList.items[0];

    }

    /// <summary>
    /// Sets the level range from the number of templates of the selected type and shows that type's
    /// face. For example, a type with 3 templates fills the level popup with 1, 2 and 3.
    /// CurrentMosterName must hold a key of mNameList.
    /// </summary>
    private void UpdateLevel()
    {               
        if (IsHero.value)
        {
            mMaxLevel = MonsterTemplate.HeroDic[mNameList[CurrentMosterName.text].HeroType].Count;
        }
        else
        {
            mMaxLevel = MonsterTemplate.MonsterDic[mNameList[CurrentMosterName.text].MonsterType].Count;
        }       
        LevelList.items.Clear();

        for (int i = 1; i <= mMaxLevel; i++)
		{
            LevelList.items.Add(i+"");
        }

        Face.spriteName = mNameList[CurrentMosterName.text].Face;
    }

    /// <summary>
    /// Switching between hero and monster replaces the whole name list and selects a new first
    /// name, so the levels are rebuilt after it.
    /// </summary>
    private void OnChangeIsHero()
    {       
        UpdateName(IsHero.value);
        UpdateLevel();
    }

    private void OnChangeName()
    {
        UpdateLevel();
    }

    /// <summary>
    /// Selecting an icon reloads the form from that icon's stored monster, so unsaved edits in the
    /// form are overwritten.
    /// </summary>
    private void OnlickIcons(NpcToolIcon icon)
    {     
        mChoiseIcon = icon;
        RefreshChoiseIcon();
    }

    /// <summary>
    /// Writes the form into the selected monster. The name gives only a type, through its level-1
    /// template; the level label then picks the exact template, e.g. Orc at level 3 becomes
    /// MonsterDic[Orc][3].
    /// </summary>
    private void OnclickButtonYes()
    {
        HandfulMonster monster = mChoiseIcon.mMonster;
        MonsterTemplate template = mNameList[CurrentMosterName.text];
        // int.Parse throws on a non-integer level, before anything in the monster has changed.
        int level = int.Parse(CurrentLevel.text);
        MonsterTemplate fixTemplate = null;
        if (template.IsItHero)
        {
            fixTemplate = MonsterTemplate.HeroDic[template.HeroType][level];
        }
        else
        {
            fixTemplate = MonsterTemplate.MonsterDic[template.MonsterType][level];
        }

        monster.mTemplate = fixTemplate;
        // The count is read as a float and truncated, so "2.7" stores 2.
        monster.mNumbers = (int)CommonSettings.ToFloat(MonsterNumber.text);
        monster.mStartTime = CommonSettings.ToFloat(SendStartTime.text);
        monster.mIntervalTime = CommonSettings.ToFloat(SendIntervalTime.text);

        // Confirming turns the temporary entry into a saved one. Clearing mTemporaryIcon stops
        // this icon from being reused as the unsaved slot.
        mChoiseIcon.mIsTemporary = false;
        if (mTemporaryIcon == mChoiseIcon)
        {
            mTemporaryIcon = null;
        }
        // Confirming an icon that is already saved only updates its values and does not add it
        // twice.
        if (!mIcons.Contains(mChoiseIcon))
        {
            mIcons.Add(mChoiseIcon);
        }      
        
    }

    /// <summary>
    /// Saves the current entry, starts a new blank temporary entry and re-lays out the table.
    /// </summary>
    private void OnclickButtonYesAdd()
    {
        OnclickButtonYes();
        InitTemporaryIcon();
        TableIcon.Reposition();
    }

    /// <summary>
    /// Removes the selected icon from the scene and from mIcons, whether it was saved or temporary.
    /// </summary>
    private void OnclickButtonDelete()
    {
        mChoiseIcon.transform.parent = null;
        UnityEngine.Object.Destroy(mChoiseIcon.gameObject);
        mIcons.Remove(mChoiseIcon);
        TableIcon.Reposition();
        // Selection falls back to the first saved icon, or to the temporary slot, which is made
        // anew when none remains.
        if (mTemporaryIcon == mChoiseIcon)
        {
            mTemporaryIcon = null;
        }
        mChoiseIcon = mIcons.Count > 0 ? mIcons[0] : mTemporaryIcon;
        if (mChoiseIcon == null)
        {
            InitTemporaryIcon();
        }
    }
    /// <summary>
    /// 导入
    /// </summary>
    private void OnclickButtonImport()
    {
        //先销毁已有的
        if (mIcons.Contains(mChoiseIcon))
        {
            // A saved icon is selected and is about to be destroyed, so the selection moves to the
            // temporary icon, which is created first if none exists.
            if (mTemporaryIcon == null)
            {
                InitTemporaryIcon();
            }
            else
            {
                mChoiseIcon = mTemporaryIcon;
                RefreshChoiseIcon();
            }
        }
        // Destroys every saved icon. The temporary icon is not in mIcons, so it survives.
        foreach (NpcToolIcon icon in mIcons)
        {
            icon.transform.parent = null;
            UnityEngine.Object.Destroy(icon.gameObject);
        }
        mIcons.Clear();

        // Each semicolon-separated part becomes a new saved icon; none of them is marked
        // temporary.
        List<HandfulMonster> monsterList = StringToObject(InfoString.text);
        foreach (HandfulMonster monster in monsterList)
        {
            NpcToolIcon icon =
                    (NpcToolIcon)UnityEngine.Object.Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
            icon.transform.parent = IconModel.transform.parent;
            icon.transform.localScale = IconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            icon.mOnlickIcon = OnlickIcons;
            icon.mMonster = monster;
            mIcons.Add(icon);
        }

        TableIcon.Reposition();

        // Fills the five time labels from the comma list in order. Missing positions become empty
        // and positions after the fifth are ignored, so "30,60" sets labels 1 and 2 and clears the
        // rest.
        string[] points = PointTimeString.text.Split(",".ToCharArray());
        TimePoint_1.text = (points.Length > 0 ? points[0] : string.Empty);
        TimePoint_2.text = (points.Length > 1 ? points[1] : string.Empty);
        TimePoint_3.text = (points.Length > 2 ? points[2] : string.Empty);
        TimePoint_4.text = (points.Length > 3 ? points[3] : string.Empty);
        TimePoint_5.text = (points.Length > 4 ? points[4] : string.Empty);
    }
    /// <summary>
    /// 导出
    /// </summary>
    private void OnclickButtonExport()
    {
        // Only saved icons are collected; the temporary entry is not exported.
        List<HandfulMonster> monsterList = new List<HandfulMonster>();
        foreach (NpcToolIcon icon in mIcons)
        {
            monsterList.Add(icon.mMonster);
        }
        InfoString.text = ObjectToString(monsterList);
        print(InfoString.text);

        PointTimeString.text = string.Empty;
        // Each non-empty time label must parse as an integer; empty, zero or negative points are
        // skipped, so "30,0,60,0,0" exports as "30,60".
        PointTimeString.text += ParsePoint(TimePoint_1.text) > 0 ? (TimePoint_1.text + ",") : string.Empty;
        PointTimeString.text += ParsePoint(TimePoint_2.text) > 0 ? (TimePoint_2.text + ",") : string.Empty;
        PointTimeString.text += ParsePoint(TimePoint_3.text) > 0 ? (TimePoint_3.text + ",") : string.Empty;
        PointTimeString.text += ParsePoint(TimePoint_4.text) > 0 ? (TimePoint_4.text + ",") : string.Empty;
        PointTimeString.text += ParsePoint(TimePoint_5.text) > 0 ? (TimePoint_5.text + ",") : string.Empty;
        // Drops the trailing comma. If no point was kept, the text stays empty.
        if (PointTimeString.text.Length > 1)
        {
            PointTimeString.text = PointTimeString.text.Substring(0, PointTimeString.text.Length - 1);
        }
        print(PointTimeString.text);
    }

    /// <summary>
    /// Null or empty text counts as 0, so that point is skipped. Any other text goes to int.Parse.
    /// </summary>
    private static int ParsePoint(string text)
    {
        return string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
    }

    /// <summary>
    /// Splits on ';' and builds one monster per part, in order, using the HandfulMonster string
    /// constructor.
    /// </summary>
    private List<HandfulMonster> StringToObject(string infoStr)
    {
        List<HandfulMonster> monsterList = new List<HandfulMonster>();

        string[] infos = infoStr.Split(";".ToCharArray());
        for (int i = 0; i < infos.Length; i++)
        {
            monsterList.Add(new HandfulMonster(infos[i]));
        }
        return monsterList;
    }

    /// <summary>
    /// Appends ';' after every entry and then cuts off the last character, so two entries give
    /// "a;b".
    /// </summary>
    private string ObjectToString(List<HandfulMonster> monsterList)
    {
        string str = string.Empty;
        foreach (HandfulMonster monster in monsterList)
        {
            str += (monster.GetInfoString() + ";");
        }
        str = str.Substring(0, str.Length - 1);      
        return str;
    }
}

/// <summary>
/// One spawn entry: a template, how many units, when sending starts and the interval between sends.
/// </summary>
public class HandfulMonster
{
    public HandfulMonster()
    {

    }

    public HandfulMonster(MonsterTemplate template, int numbers, float startTime, float intervalTime)
    {
        mTemplate = template;
        mNumbers = numbers;
        mStartTime = startTime;
        mIntervalTime = intervalTime;
    }
    /// <summary>
    /// Reads the GetInfoString layout "templateId,count,start,interval". For example, "12,5,0,1.5"
    /// gives template 12, 5 units, start time 0 and interval 1.5. Fewer than four parts makes the
    /// indexing throw.
    /// </summary>
    public HandfulMonster(string infoString)
    {
        string[] str = infoString.Split(",".ToCharArray());
        int templateId = int.Parse(str[0]);
        mTemplate = MonsterTemplate.GetTemplate(templateId);
        mNumbers = int.Parse(str[1]);     
        mStartTime = CommonSettings.ToFloat(str[2]);
        mIntervalTime = CommonSettings.ToFloat(str[3]);
    }

    public MonsterTemplate mTemplate { get; set; }
    public int mNumbers { get; set; }
    public float mStartTime { get; set; }
    public float mIntervalTime { get; set; }
    /// <summary>
    /// 拿到此类的信息的字符串
    /// 模版，数量，开始时间，间隔时间
    /// </summary>
    /// <returns></returns>
    public string GetInfoString()
    {
        // Uses the same field order the string constructor reads, so an exported entry can be
        // imported again.
        return mTemplate.TemplateID + "," + mNumbers + "," + mStartTime + "," + mIntervalTime;
    }
}
