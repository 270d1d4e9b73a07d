/*
 * Trap building with no extra saved data. Its per-frame update adds or removes a rotating
 * component on autoballista traps, depending on the UI, the building state and the town being
 * viewed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trap : Building
{
    AutoballistaRotate autoballistaRotate;

    public Trap()
    {
        
    }

    /// <summary>
    /// Traps read and write no extra facility data.
    /// </summary>
    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        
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
        // The rotator is removed whenever the main menu is closed, the object is missing or the
        // trap is upgrading.
        if (!GameApp.GameGui.IsOpenUi(EUiPanel.MainMenu) || GameObject == null || BuildingState == EBuildingState.Upgrade)
        {
            if (autoballistaRotate != null)
            {
                GameObject.Destroy(autoballistaRotate);
                autoballistaRotate = null;
            }
        }
        else if (FacilityTemplate.BuildType == EBuildingType.Autoballista && autoballistaRotate == null && mTown == GameApp.GameWorld.PlayerTown)
        {
            // Added only to autoballistas in the player's own town, and only while no rotator is
            // already held.
            autoballistaRotate = GameObject.AddComponent<AutoballistaRotate>();
        }
    }
}
