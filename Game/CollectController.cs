/*
 * Shows floating collect icons over the gold and meat mines of the current town. On every frame
 * that the camera is not moving, PresentData scans the town's facilities. It adds an icon cloned
 * from the hidden model when a mine reports IsShowCollectPanel, and removes it when the mine stops
 * reporting that or is upgrading. mCollects links each mine to its icon. While the camera moves,
 * the icons are hidden and the scan is skipped. When the camera stops, each icon is moved to its
 * mine's projected position, shown again and animated.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 收金币、收肉包界面
/// </summary>
public class CollectController : GuiController
{
    public Collect CollectModel;

	private int mFrameLeft;
	/// <summary>
	/// True while the camera moves. Panels added during that time would be placed at stale screen
	/// positions.
	/// </summary>
	private bool mIsMoving;
	private Dictionary<Mine, Collect> mCollects = new Dictionary<Mine, Collect>();

    public void Start()
    {
        GameApp.GameGui.OnMoveCamera += OnMoveCamera;
    }

	public override void BeforeShow()
	{
		CollectModel.gameObject.SetActive(false);
		if (GameApp.GameWorld.PlayerTown != null)
		{
			AninationShow();
			mIsMoving = false;
		}
	}

	public override void PresentData(float elapsed)
	{
		if (mIsMoving)
		{
			return;
		}

        if (GameApp.GameWorld.CurrentTown != null)
        {
            foreach (Facility facility in GameApp.GameWorld.CurrentTown.Facilities.Values)
            {
                if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
                {
                    if (facility.FacilityTemplate.BuildType == EBuildingType.GoldMine ||
                        facility.FacilityTemplate.BuildType == EBuildingType.MeatMine)
                    {
                        Mine mine = (Mine)facility;

                        // An upgrading mine loses its icon here, but the check below still runs,
                        // so the icon comes back in the same pass if IsShowCollectPanel returns
                        // true.
                        if(mine.BuildingState == EBuildingState.Upgrade && mCollects.ContainsKey(mine))
                        {
                            DeleteCollectPanel(mine);
                        }

                        if (mine.IsShowCollectPanel())
                        {
                            if (!mCollects.ContainsKey(mine))
                            {
                                AddCollectPanel(mine);
                            }
                        }
                        else
                        {
                            if (mCollects.ContainsKey(mine))
                            {
                                DeleteCollectPanel(mine);
                            }
                        }
                    }
                }
            }
        }
	}

	public override void BeforeHidden()
	{
	}

	private void AddCollectPanel(Mine mine)
	{
		Collect iconCollect = (Collect)Instantiate(CollectModel, CollectModel.transform.position, Quaternion.identity);
		iconCollect.transform.parent = CollectModel.transform.parent;
		iconCollect.transform.localScale = CollectModel.transform.localScale;
		iconCollect.gameObject.SetActive(true);
		iconCollect.Mine = mine;
        iconCollect.Icon.spriteName = mine.FacilityTemplate.ProductCurrencyType.ToString();
		iconCollect.mType = mine.FacilityTemplate.ProductCurrencyType;
		iconCollect.CollectController = this;
		mCollects.Add(mine, iconCollect);

		// The mine's center is projected through the main camera to screen space, then back
		// through the UI camera into UI world space. The clone's own z is kept so it stays at the
		// model's depth.
		Vector3 screenWorldPos = Camera.main.WorldToScreenPoint(mine.GetFacilityCenterPostion());
        Vector3 mCalPos = GameGui.UICamera.ScreenToWorldPoint(screenWorldPos);
		Vector3 newPos = new Vector3(mCalPos.x, mCalPos.y, iconCollect.transform.position.z);
		iconCollect.transform.position = newPos;
		
        iconCollect.animation.PlayQueued("Collect");
	}

	/// <summary>
	/// Public so it can be called from outside this class. An entry whose icon is null is left in
	/// the dictionary.
	/// </summary>
	public void DeleteCollectPanel(Mine mine)
	{
		if (mCollects.ContainsKey(mine))
        {
            Collect icon = mCollects[mine];
            if (icon != null)
            {
                Destroy(icon.gameObject);
                mCollects.Remove(mine);
            }
        }
	}

    public void OnMoveCamera(bool isMove)
    {
        // Camera movement is ignored without a player town or while a battle stage is running.
        if (GameApp.GameWorld.PlayerTown == null || GameApp.BattleSystem.CurrentStage != null)
        {
            return;
        }

        if (isMove)
        {
            if (!mIsMoving)
            {
                mIsMoving = true;
                AnimationHidden();
            }
        }
        else
        {
            if (mIsMoving)
            {
                AninationShow();
                mIsMoving = false;
            }
        }
    }
    
	private void AnimationHidden()
	{
        foreach (Collect iconCollect in mCollects.Values)
		{
			iconCollect.gameObject.SetActive(false);
		}
	}

	private void AninationShow()
    {
        foreach (Mine mine in mCollects.Keys)
		{
			Collect iconCollect = mCollects[mine];
			Vector3 screenWorldPos = Camera.main.WorldToScreenPoint(mine.GetFacilityCenterPostion());
            Vector3 mCalPos = GameGui.UICamera.ScreenToWorldPoint(screenWorldPos);
			Vector3 newPos = new Vector3(mCalPos.x, mCalPos.y, iconCollect.transform.position.z);
			iconCollect.transform.position = newPos;

			iconCollect.gameObject.SetActive(true);

			// PlayNow starts the out animation at once, and "Collect" is queued to follow it.
			iconCollect.animation.PlayQueued("TimingAnimationOut", QueueMode.PlayNow);
			iconCollect.animation.PlayQueued("Collect");
        }
    }
}
