/*
 * Palace building that stores the town's gold and meat stock and reads and writes it in the town
 * facility message. It picks its UI panels by building state, and on a level-up it drives the
 * town-wide follow-up.
 */
using System.Collections.Generic;

public class Palace : Building
{
    private SecureInt mGoldStock;
    public SecureInt GoldStock
    {
        get
        {
            return mGoldStock;
        }
        set
        {
            // Marks the palace dirty only when the stock value changes; MeatStock follows the same
            // rule.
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
        // Only gold and meat entries are read and other resource types are skipped. A repeated
        // type overwrites the earlier value.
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

    /// <summary>
    /// Always writes both entries, even when a stock is zero.
    /// </summary>
    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        var goldStock = new CS_Town.ResourceInformation();
        goldStock.ResourceType = (int)EResourceType.Gold_Coin;
        goldStock.Number = GoldStock;
        information.Resources.Add(goldStock);

        var meatStock = new CS_Town.ResourceInformation();
        meatStock.ResourceType = (int)EResourceType.Meat;
        meatStock.Number = MeatStock;
        information.Resources.Add(meatStock);
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        var list = new List<EUIPanelBuildFunction>();
        list.Add(EUIPanelBuildFunction.Info);
        // Info is always offered. Upgrade appears only while the building is free or working and
        // the template has a next level (UpdateTo > 0). Cancel and finish-now appear only during
        // an upgrade.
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
        return;
    }

    public override void FinishUpGrade(bool isLevelUp)
    {
        base.FinishUpGrade(isLevelUp);

        // Only a real level-up shows the level-up panel with the new level and plays the music. It
        // also rebuilds rooms and stairs from the new template, recomputes the gold and meat caps,
        // closes an open Build panel, posts town news and reports the level to TalkingData.
        if (isLevelUp) {
            XTable table = new XTable();
            table["level"] = FacilityTemplate.Level;
            GameApp.GameGui.OpenUI(EUiPanel.LevelUP, table);
            GameApp.PlaySound("Music/Music_CastleLevelUP");
            GameApp.GameWorld.CurrentTown.ReloadRoomAndStairs(FacilityTemplate);
            GameApp.GameWorld.CurrentTown.CountGoldAndMeatMax();
            if (GameApp.GameGui.IsOpenUi(EUiPanel.Build)) {
                GameApp.GameGui.CloseUI(EUiPanel.Build);
            }
            GameApp.GameWorld.CurrentTown.AddBuildNews(FacilityTemplate.Level);
            TalkingData.GetInstance().account.SetLevel(this.FacilityTemplate.Level);//TD
        }
    }
}
