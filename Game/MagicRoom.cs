/*
 * Tracks a building's spell points, which regenerate one at a time over a fixed interval up to a
 * maximum set by the building level. FixedUpdate calls RefreshPointNumber, which converts time
 * elapsed since PointStartTime into whole points. Crystals can fill the points at once after a
 * confirmation window. The values are saved and loaded through FacilityInformation.
 */
using System;
using System.Collections.Generic;

public class MagicRoom : Building
{
    //当前法术点数
    private SecureInt mPointNumber;
    /// <summary>
    /// Game time from which the next point accrues. While the points are full it keeps following
    /// the current time.
    /// </summary>
    public int PointStartTime;
    //恢复一点法术点数所需时间
    private int _PointRecoverTime = 0;

    public MagicRoom()
    {
    }

    public SecureInt PointNumber
    {
        get
        {
            return mPointNumber;
        }
        set
        {
            if (mPointNumber != value.Value)
            {
                mIsChanged = true;
            }

            mPointNumber = value;
        }
    }

    /// <summary>
    /// Reading this has a side effect: it lowers PointNumber to the maximum if it exceeds it.
    /// </summary>
    public int PointMaxNumber
    {
        get
        {
            int magicPointMax = GameWorld.GetPointMax(FacilityTemplate.Level);
            if (PointNumber > magicPointMax)
            {
                PointNumber = (SecureInt)magicPointMax;
            }

            return magicPointMax;
        }
    }

    private int PointRecoverTime
    {
        get
        {
            if (_PointRecoverTime == 0)
            {
                _PointRecoverTime = GameWorld.GetPointRecoverTime();
            }

            return _PointRecoverTime;
        }
    }

    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        PointNumber = information.PointNumber;
        PointStartTime = information.PointStartTime;
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        information.PointNumber = PointNumber;
        information.PointStartTime = PointStartTime;
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        List<EUIPanelBuildFunction> panels = new List<EUIPanelBuildFunction>();

        panels.Add(EUIPanelBuildFunction.Info);

        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                if (FacilityTemplate.UpdateTo > 0)
                {
                    panels.Add(EUIPanelBuildFunction.Upgrade);
                }

                panels.Add(EUIPanelBuildFunction.Create);

                if (GetTimeLeftTotal() > 0)
                {
                    panels.Add(EUIPanelBuildFunction.FullNow);
                }
                break;

            case EBuildingState.Upgrade:
                panels.Add(EUIPanelBuildFunction.UpgradeCancel);
                panels.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                break;

            case EBuildingState.Destroyed:
                break;
        }

        return panels;
    }

    public override void FixedUpdate(float elapsed)
    {
        RefreshPointNumber();
    }

    public override void FinishUpGrade(bool isLevelUp)
    {
        base.FinishUpGrade(isLevelUp);

        // When the building reaches level 1, its points start full.
        if (FacilityTemplate.Level == 1)
        {
            PointNumber = PointMaxNumber;
        }
    }

    public float GetTimeLeftTotal()
    {
        float time = 0;
        if (PointNumber < PointMaxNumber)
        {
            // Time until full = PointStartTime + missing points × interval - now. Example: start
            // 1000, 3 missing, interval 60, now 1030 gives 150.
            time = PointStartTime + (PointMaxNumber - PointNumber) * PointRecoverTime - GameApp.GameSystemTime;
        }

        return time;
    }

    /// <summary>
    /// Only opens the confirmation window. SureFinishNow recomputes the cost when confirmed,
    /// because time has passed since the window opened.
    /// </summary>
    public void FinishNow()
    {
        XTable xTable = new XTable();

        xTable["Type"] = (int)ECrystalUsingType.Lab;

        xTable["Crystal"] = GameWorld.TimeCostCrystal(GetTimeLeftTotal());

        GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, xTable, SureFinishNow);
    }

    public void SureFinishNow()
    {
        int crystal = GameWorld.TimeCostCrystal(GetTimeLeftTotal());

        if (mTown.ReductResources(ECurrencyType.Crystal, crystal, "fill_mana"))
        {
            GameApp.GameWorld.AddRecordAction(ERecordAction.FinishTaining,
                    new object[] { GetTimeLeftTotal(), (int)EFinishType.Palace, 0 });

            PointNumber = PointMaxNumber;
            // Restarts the recovery clock, since the points are now full.
            PointStartTime = GameApp.GameSystemTime;

            GA.API.Design.NewEvent("use_crystal:fill_mana", crystal);
        }
    }

    /// <summary>
    /// A magic type is locked while the building level is below the unlock condition of that type's
    /// level-1 template.
    /// </summary>
    public bool IsLockMagic(EMagicType type)
    {
        if (FacilityTemplate.Level < MagicTemplate.MagicDic[type][1].UnlockConditions)
        {
            return true;
        }

        return false;
    }

    public List<MagicTemplate> GetUnlockMagicList()
    {
        List<MagicTemplate> needs = new List<MagicTemplate>();

        foreach (int i in Enum.GetValues(typeof(EMagicType)))
        {
            EMagicType magicType = (EMagicType)i;
            // RemoveTrap is always left out of the list.
            if (magicType == EMagicType.RemoveTrap)
            {
                continue;
            }

            if (IsLockMagic(magicType))
            {
                continue;
            }

            MagicTemplate template = GameWorld.GetMagicTemplateByType(magicType, mTown);
            needs.Add(template);
        }

        return needs;
    }

    /// <summary>
    /// Integer division adds only whole points, and PointStartTime advances by exactly those points
    /// × interval, so a partial interval is kept. Example: interval 60, start 1000, now 1130 adds 2
    /// points and moves the start to 1120. When full, the start follows now, so after a point is
    /// spent recovery starts from a fresh interval.
    /// </summary>
    private void RefreshPointNumber()
    {
        if (PointNumber < PointMaxNumber)
        {
            int pointAdd = 0;
            if (GameApp.GameSystemTime - PointStartTime >= PointRecoverTime)
            {
                pointAdd = (GameApp.GameSystemTime - PointStartTime) / PointRecoverTime;
            }

            PointNumber = PointNumber + pointAdd;
            PointStartTime += pointAdd * PointRecoverTime;

            if (PointNumber > PointMaxNumber)
            {
                PointNumber = PointMaxNumber;
            }
        }
        else
        {
            PointStartTime = GameApp.GameSystemTime;
        }
    }
}
