/*
 * Shield shop with a cooldown for each item that persists across sessions. Start loads cooldowns
 * from LocalSaved.ShieldCD, then clones one icon per ShopTemplate with AddShieldCD as its click
 * callback. A click starts or extends that template's cooldown and saves it. Each frame,
 * PresentData works out the seconds remaining from GameApp.GameSystemTime and shows them on every
 * icon, dropping and saving entries that have run out. Saved entries take the form
 * "id,start,duration", each followed by ';'.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShopShieldController : GuiController
{
    public ShopShieldIcon IconModel;
    public UITable TableIcon;

    List<ShopShieldIcon> mIcons = new List<ShopShieldIcon>();
    /// <summary>
    /// Holds at most one cooldown per template id; icons with no entry show 0.
    /// </summary>
    Dictionary<int, ShieldCDInfo> mCDs = new Dictionary<int, ShieldCDInfo>();

    /// <summary>
    /// Times share GameSystemTime's units; mTime is the total duration counted from mStartTime, not
    /// the time remaining.
    /// </summary>
    class ShieldCDInfo
    {
        public int mId;
        public int mStartTime;
        public int mTime;

        public ShieldCDInfo()
        {

        }

        public override string ToString()
        {
            return mId + "," + mStartTime + "," + mTime;
        }

        public void InitInfo(string info)
        {
            // Expects the ToString format: "12,1000,60" gives id 12, start 1000, duration 60;
            // fewer than three fields or non-numeric parts throw.
            string[] items = info.Split(','); 
            mId = int.Parse(items[0]);
            mStartTime = int.Parse(items[1]);
            mTime = int.Parse(items[2]);
        }
    }

    public void Start()
    {
        // Cooldowns are loaded before the icons are built, so the first PresentData already shows
        // the saved timers.
        LoadInfo();

        foreach (ShopTemplate temp in ShopTemplate.msTemplates.Values)
        {
            ShopShieldIcon icon = (ShopShieldIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
            icon.gameObject.transform.parent = IconModel.gameObject.transform.parent;
            icon.transform.localScale = IconModel.transform.localScale;
            icon.InitIcon(temp, new OnClickShieldIcon(AddShieldCD));
            mIcons.Add(icon);
        }
        IconModel.gameObject.SetActive(false);
        // Lays out the clones inside the table after the model has been hidden.
        TableIcon.Reposition();
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
    }

    public override void PresentData(float elapsed)
    {
        foreach (ShopShieldIcon i in mIcons)
        {
            // 冷却
            if (mCDs.ContainsKey(i.mTemplate.TemplateID))
            {
                ShieldCDInfo cdInfo = mCDs[i.mTemplate.TemplateID];
                // Example: start 1000, duration 60, now 1045 gives t = 45 and the icon shows 15;
                // at 1060, t = 60 meets the duration and the entry is dropped.
                double t = GameApp.GameSystemTime - cdInfo.mStartTime;

                if (t >= cdInfo.mTime)
                {
                    // The loop enumerates mIcons, not mCDs, so removing the entry here does not
                    // disturb the enumeration; the change is saved at once.
                    mCDs.Remove(i.mTemplate.TemplateID);
                    i.UpdateShieldCD(0);
                    SaveInfo();
                    continue;
                }

                i.UpdateShieldCD(cdInfo.mTime - (int)t);
            }
            else
            {
                i.UpdateShieldCD(0);
            }
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.ShopShield);
    }

    void AddShieldCD(ShopShieldIcon icon)
    {
        if (mCDs.ContainsKey(icon.mTemplate.TemplateID))
        {
            // A second click while cooling keeps the original start and lengthens the duration, so
            // 60 plus a CoolingTime of 60 becomes 120 from the first start.
            mCDs[icon.mTemplate.TemplateID].mTime += icon.mTemplate.CoolingTime;
        }
        else
        {
            ShieldCDInfo temp = new ShieldCDInfo();
            temp.mId = icon.mTemplate.TemplateID;
            temp.mStartTime = GameApp.GameSystemTime;
            temp.mTime = icon.mTemplate.CoolingTime;

            mCDs.Add(icon.mTemplate.TemplateID, temp);
        }

        SaveInfo();
    }

    void LoadInfo()
    {
        string info = LocalSaved.Instance.ShieldCD;

        // An empty saved string means no cooldowns; empty segments such as the one after a
        // trailing ';' are skipped, while a repeated id would make Add throw.
        if (info.Length > 0)
        {
            string[] ss = info.Split(';');
            foreach (string s in ss)
            {
                if (s.Length > 0)
                {
                    ShieldCDInfo temp = new ShieldCDInfo();
                    temp.InitInfo(s);
                    mCDs.Add(temp.mId, temp);
                }
            }
        }
    }

    void SaveInfo()
    {
        string info = string.Empty;
        // Rebuilds the whole string on every call, e.g. "12,1000,60;15,1100,30;", which LoadInfo
        // reads back because it skips the empty final segment.
        foreach (ShieldCDInfo i in mCDs.Values)
        {
            info += i + ";";
        }

        if (info.Length > 0)
        {
            info.Substring(0, info.Length - 1);
        }

        LocalSaved.Instance.ShieldCD = info;
        // Writes the local save right away, so every start, extension or expiry is stored at once.
        LocalSaved.Instance.SavedFile();
    }
}
