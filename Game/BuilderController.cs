/*
 * Lists one Builder row for each worker-hut building in the current town, cloned from the hidden
 * BuilderModel template. Each row shows the upgrade being worked on in the building whose id the
 * hut's BuildingId holds, or an idle state. BeforeShow destroys the previous clones and builds a
 * new set, and PresentData refreshes progress, time and crystal price. Clicking a busy row
 * finishes that upgrade for the price shown and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuilderController : GuiController {
	
    public Builder BuilderModel;

    public UIButton Black;

    public UIButton ButtonClose;

    public UITable Grid;
	
    /// <summary>
    /// Holds the clones this controller creates; ClearBuilders destroys them and empties the list.
    /// </summary>
    private List<Builder> builders;

    public BuilderController()
        : base()
    {
        builders = new List<Builder>();
    }

	public override void BeforeShow() 
    {
        GameApp.GameGui.OpenedUI(gameObject);
        Black.onClick.Clear();
        ButtonClose.onClick.Clear();
        Black.onClick.Add(new EventDelegate(OnclickClose));
        ButtonClose.onClick.Add(new EventDelegate(OnclickClose));
        BuilderModel.gameObject.SetActive(false);
        ClearBuilders();
		ShowWorkers();
	}

    public override void PresentData(float elapsed)
    {
        // A row shows as idle when BuildingId is 0 or when no Building has that id.
        if (builders.Count > 0)
        {
            foreach (Builder builder in builders)
            {
                Building building = GameApp.GameWorld.CurrentTown.GetFacilityByID(builder.WorkerHut.BuildingId) as Building;
                if (building != null && builder.WorkerHut.BuildingId != 0)
                {
                    builder.TimeBar.value = building.GetFinishUpgradeTimePercent();
                    builder.TimeValue.text = building.GetFinishUpgradeLeftTimeString();
                    int price = GameWorld.TimeCostCrystal(building.GetFinishUpgradeLeftTime());
                    builder.ButtonValue.text = price + string.Empty;
                    // The price turns red when the town's crystals, truncated to int, are fewer
                    // than the price. For example, 9.7 crystals against a price of 10 gives red.
                    if ((int)GameApp.GameWorld.CurrentTown.CrystalNumber < price)
                    {
                        builder.ButtonValue.color = Color.red;
                    }
                }
                else
                {
                    builder.Doing.text = string.Empty;
                    builder.TextFinishNow.gameObject.SetActive(false);
                    builder.TextHire.gameObject.SetActive(false);
                    builder.TextIdle.gameObject.SetActive(true);
                    builder.Button.gameObject.SetActive(false);
                    builder.TimeBar.gameObject.SetActive(false);
                    builder.TimeValue.gameObject.SetActive(false);
                }
            }
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        Grid.enabled = true;
        //释放这个控制器
        GameApp.GameGui.CloseUI(EUiPanel.Builder);
    }

    public void ClearBuilders()
    {
        foreach (Builder builder in builders)
        { 
            GameObject.Destroy(builder.gameObject);
        }
        builders.Clear();
    }

    public void ShowWorkers()
    {
        foreach (Facility facility in GameApp.GameWorld.CurrentTown.Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building &&
                facility.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                // The clone is placed under the template's parent with the same scale, so Grid
                // lays it out with the other rows. Reposition runs once, after every row has been
                // added.
                Builder builder = Instantiate(BuilderModel, BuilderModel.transform.position, Quaternion.identity) as Builder;
                builder.transform.parent = BuilderModel.transform.parent;
                builder.transform.localScale = BuilderModel.transform.localScale;
                builder.gameObject.SetActive(true);
                builder.WorkerHut = facility as WorkerHut;
                ShowWorker(builder);
                builders.Add(builder);
            }
        }
        Grid.Reposition();
    }

    private void ShowWorker(Builder builder)
    {
        Building building = GameApp.GameWorld.CurrentTown.GetFacilityByID(builder.WorkerHut.BuildingId) as Building;
        if (building != null && builder.WorkerHut.BuildingId != 0)
        {
            builder.Doing.text = GameApp.GetGameTip(EGameTip.Upgrading.ToString());
            builder.DoingName.SetKey(building.FacilityTemplate.Names[1]);
            builder.Photo.spriteName = building.FacilityTemplate.Face;
            builder.TextFinishNow.gameObject.SetActive(true);
            builder.TextHire.gameObject.SetActive(false);
            builder.TextIdle.gameObject.SetActive(false);
            // Only a builder with a matching building gets a click callback.
            builder.OnclickBuilder = OnclickFinishNow;
        }
        else
        {
            // Idle builders show the "WorkerDorm" sprite, and their button, time bar and time
            // label are hidden.
            builder.Photo.spriteName = "WorkerDorm";
            builder.TextFinishNow.gameObject.SetActive(false);
            builder.TextHire.gameObject.SetActive(false);
            builder.TextIdle.gameObject.SetActive(true);
            builder.Button.gameObject.SetActive(false);
            builder.TimeBar.gameObject.SetActive(false);
            builder.TimeValue.gameObject.SetActive(false);
        }
    }

    private void OnclickFinishNow(Builder builder)
    {
        Building building = GameApp.GameWorld.CurrentTown.GetFacilityByID(builder.WorkerHut.BuildingId) as Building;
        // The price is parsed from ButtonValue text, which PresentData writes as an integer. The
        // panel is closed right after the town call.
        GameApp.GameWorld.CurrentTown.FinishWorkeNow(int.Parse(builder.ButtonValue.text),building);
        GameApp.GameGui.CloseUI(EUiPanel.Builder);
    }

    private void OnclickClose()
    {
    }
}
