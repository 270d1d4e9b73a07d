/*
 * Keeps no extra saved data and does no per-frame work. Its only behaviour is the list of panels
 * it offers for each state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Horde : Building
{
    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        List<EUIPanelBuildFunction> list = new List<EUIPanelBuildFunction>();

        list.Add(EUIPanelBuildFunction.Info);

        // In Free or Work it offers Upgrade when a next template exists, then troop requests,
        // league play, mail and league panels. Upgrade offers cancel and finish-now. None and
        // Destroyed offer Info alone.
        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:

                if (FacilityTemplate.UpdateTo > 0)
                {
                    list.Add(EUIPanelBuildFunction.Upgrade);
                }

                list.Add(EUIPanelBuildFunction.RequestTroops);
                list.Add(EUIPanelBuildFunction.RequestNow);
                list.Add(EUIPanelBuildFunction.PlayWithLeague);
                list.Add(EUIPanelBuildFunction.PlayNow);
                list.Add(EUIPanelBuildFunction.Mail);
                list.Add(EUIPanelBuildFunction.MyLeague);

                break;

            case EBuildingState.Upgrade:
                list.Add(EUIPanelBuildFunction.UpgradeCancel);
                list.Add(EUIPanelBuildFunction.UpgradeFinishNow);

                break;

            case EBuildingState.Destroyed:
                break;
        }

        return list;
    }

    public override void FixedUpdate(float elapsed)
    {
    }
}
