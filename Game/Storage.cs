/*
 * Storage building that holds gold and meat stock, saved to the town facility message, and shows
 * its fill level by switching which child of its Stock object is active. FixedUpdate recomputes
 * the level on each tick, and mLevel caches the last level shown so the scene changes only when
 * the level changes. A value of -1 forces a fresh lookup and refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class Storage : Building
{
    /// <summary>
    /// Last fill level shown, from 0 to 4. A value of -1 means unknown; it is set at creation, by
    /// Init and after an upgrade.
    /// </summary>
    public int mLevel = -1;
    private SecureInt mGoldStock;
    public SecureInt GoldStock
    {
        get
        {
            return mGoldStock;
        }
        set
        {
            if (mGoldStock != value) mIsChanged = true;
            mGoldStock = value;
        }
    }

    private SecureInt mMeatStock;
    public SecureInt MeatStock
    {
        get
        {
            return mMeatStock;
        }
        set
        {
            if (mMeatStock != value) mIsChanged = true;
            mMeatStock = value;
        }
    }

    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (var item in information.Resources)
        {
            switch ((EResourceType)item.ResourceType)
            {
                case EResourceType.Gold_Coin:
                    GoldStock = item.Number;
                    break;
                case EResourceType.Meat:
                    MeatStock = item.Number;
                    break;
                default:
                    break;
            }
        }
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        // Only positive stocks are written, so an empty storage sends no resource entries.
        if (GoldStock > 0)
        {
            var goldStock = new CS_Town.ResourceInformation();
            goldStock.ResourceType = (int)EResourceType.Gold_Coin;
            goldStock.Number = GoldStock;
            information.Resources.Add(goldStock);
        }

        if (MeatStock > 0)
        {
            var meatStock = new CS_Town.ResourceInformation();
            meatStock.ResourceType = (int)EResourceType.Meat;
            meatStock.Number = MeatStock;
            information.Resources.Add(meatStock);
        }

    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        var list = new List<EUIPanelBuildFunction>();
        list.Add(EUIPanelBuildFunction.Info);
        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                if (FacilityTemplate.UpdateTo > 0)
                {
                    list.Add(EUIPanelBuildFunction.Upgrade);
                }
                break;
            case EBuildingState.Upgrade:
                list.Add(EUIPanelBuildFunction.UpgradeCancel);
                list.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                break;
            case EBuildingState.Destroyed:
                break;
            default:
                break;
        }
        return list;
    }

    public override void FixedUpdate(float elapsed)
    {
        UpdateLevel();
    }

    public override void FinishUpGrade(bool isLevelUp)
    {
        // Recomputes the town caps. Resetting mLevel makes the next tick look up the Stock child
        // again and redraw the level.
        base.FinishUpGrade(isLevelUp);
        GameApp.GameWorld.CurrentTown.CountGoldAndMeatMax();
        mLevel = -1;
    }

    GameObject mLevelObject;

    private void UpdateLevel()
    {

        // The level display is frozen while this facility is the one chosen in the GUI.
        if (GameApp.GameGui.ChoisedFacility == this) return;

        int level = 0;
        int count = 0;
        int total = 0;
        // A storage with gold capacity shows gold; any other storage shows meat.
        if (FacilityTemplate.CapacityGold != 0)
        {
            count = GoldStock;
            total = FacilityTemplate.CapacityGold;
        }
        else
        {
            count = MeatStock;
            total = FacilityTemplate.CapacityMeat;
        }
        // Each threshold is strict and later ones override earlier ones. 450 of 1000 is 0.45,
        // giving level 2; exactly 0.3 stays at level 1, and 0.8 is level 3. A total of 0 gives NaN
        // for an empty stock (level 0) and infinity otherwise (level 4).
        float level_percent = count / (float)total;
        if (level_percent > 0.1)
        {
            level = 1;
        }

        if (level_percent > 0.3)
        {
            level = 2;
        }

        if (level_percent > 0.6)
        {
            level = 3;
        }

        if (level_percent > 0.8)
        {
            level = 4;
        }

        if (mLevel != level)
        {
            // The Stock child is searched for again when it has not been found yet or after a
            // reset to -1.
            if (mLevelObject == null || mLevel == -1)
            {
                mLevelObject = XUtility.FindGameObjectInChildrenRecursively(GameObject, "Stock");
            }
            // Shows only the child whose name is the level digit, such as "2", and hides all the
            // others.
            for (int i = 0; i < mLevelObject.transform.childCount; i++)
            {
                var item = mLevelObject.transform.GetChild(i);
                if (item.name.Equals((level) + string.Empty))
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
            mLevel = level;
        }
    }
}
