/*
 * Keeps floating NGUI markers over town buildings: upgrade countdown bars, a research bar with the
 * face of the monster or magic being researched, a magic-power gauge, free-slot icons over sentry
 * rooms, and training icons, time bars and tips over barracks. Each frame PresentData runs
 * UpdateInfo, which creates a marker the first time its building needs one, refreshes its values,
 * and destroys it when the condition ends. Markers are cloned from the inspector templates and
 * placed by projecting the building's world centre through the main camera into the UI camera. The
 * per-building clones live in static dictionaries keyed by building, and Start empties them. While
 * the camera moves, every marker is hidden and updates pause; when it stops, AninationShow
 * re-projects all markers onto their buildings and plays their show animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimingController : GuiController
{
    #region property
    public GameObject TimeBar;
    public GameObject MonsterIconObj;
    public UISprite MonsterIcon;
    public GameObject FreeIcon;
    public GameObject TrainIcon;
    public GameObject TrainTimeBar;
    public GameObject TrainTips;
    public GameObject MagicPower;
    #endregion

    #region private
    /// <summary>
    /// Static, so these maps are shared by every instance and outlive it; Start clears all five.
    /// Each value is a clone that the update methods destroy once its key's condition ends.
    /// </summary>
    private static Dictionary<Building, GameObject> mTimingBars = new Dictionary<Building, GameObject>();
    private static Dictionary<SentryRoom, GameObject> mFreeIcons = new Dictionary<SentryRoom, GameObject>();
    /// <summary>
    /// mTrainIcons and mTrainTimeBars are filled and emptied together in UpdateBarracks, so any key
    /// in mTrainIcons is also in mTrainTimeBars. The lookups in UpdateBarracks and AninationShow
    /// rely on this.
    /// </summary>
    private static Dictionary<Barracks, GameObject> mTrainIcons = new Dictionary<Barracks, GameObject>();
    private static Dictionary<Barracks, GameObject> mTrainTimeBars = new Dictionary<Barracks, GameObject>();
    private static Dictionary<Barracks, GameObject> mTrainTips = new Dictionary<Barracks, GameObject>();
    /// <summary>
    /// Looked up on the first UpdateMagicPower call from the MagicPower object and reused
    /// afterwards.
    /// </summary>
    private UISlider mMagicPowerTimeSlider;
    private UILabel mMagicPowerTimeLabel;
    /// <summary>
    /// A clone of TimeBar made in Start for the research countdown, kept apart from the upgrade
    /// bars cloned from the same template.
    /// </summary>
    private GameObject MonsterTimeBar;
    /// <summary>
    /// Set at the end of Start. PresentData and OnMoveCamera do nothing before that, because the
    /// clone and the cleared maps are not ready yet.
    /// </summary>
    private bool mIsInit;
    /// <summary>
    /// True between the start and the stop of a camera move. While it is set, PresentData skips
    /// updating, so hidden markers are neither refreshed nor newly created in an active state.
    /// </summary>
    private bool mIsMoving;
    #endregion

    #region app function
    public void Start()
    {
        // The clone sits under the template's parent with the template's scale and stays hidden
        // until research is running.
        MonsterTimeBar = (GameObject)GameObject.Instantiate(TimeBar, TimeBar.transform.position, Quaternion.identity);
        MonsterTimeBar.transform.parent = TimeBar.transform.parent;
        MonsterTimeBar.transform.localScale = TimeBar.transform.localScale;
        MonsterTimeBar.SetActive(false);
        // Clearing the static maps keeps entries from an earlier instance out of this instance's
        // updates.
        mTimingBars.Clear();
        mFreeIcons.Clear();
        mTrainIcons.Clear();
        mTrainTimeBars.Clear();
        mTrainTips.Clear();

        mIsInit = true;
        // Subscribed here and removed in OnDestroy. A new delegate for the same method and target
        // compares equal, so the removal matches this subscription.
        GameApp.GameGui.OnMoveCamera += new OnMoveCamera(OnMoveCamera);
    }
    private void OnDestroy()
    {
        GameApp.GameGui.OnMoveCamera -= new OnMoveCamera(OnMoveCamera);
    }
    public override void BeforeShow()
    {
        gameObject.SetActive(true);
        // With a player town, markers are re-projected and shown and updates resume. This also
        // covers a show that arrives while a camera move has left them hidden.
        if (GameApp.GameWorld.PlayerTown != null)
        {
            AninationShow();
            mIsMoving = false;
        }
    }
    public override void PresentData(float elapsed)
    {
        if (!mIsInit || GameApp.GameWorld.PlayerTown == null) return;
        if (!mIsMoving)
        {
            UpdateInfo();
        }
    }
    private void UpdateInfo()
    {
        // Upgrade bars, research and magic power need the upgrade list to exist; sentry rooms and
        // barracks only need a current town.
        if (GameApp.GameWorld.CurrentTown != null && GameApp.GameWorld.CurrentTown.UpGradeBuildings != null)
        {
            UpdateBuildingUpgrade();
            UpdateRearch();
            UpdateMagicPower();
        }
        if (GameApp.GameWorld.CurrentTown != null)
        {
            UpdateSentryRoom();
            UpdateBarracks();
        }

    }
    //升级倒计时
    private void UpdateBuildingUpgrade()
    {
        // Three passes: create bars for new upgrades, drop bars whose building has left the list,
        // then refresh values and remove finished ones.
        List<Building> upgradeBuilding = GameApp.GameWorld.CurrentTown.UpGradeBuildings;
        foreach (Building building in upgradeBuilding)
        {
            if (!mTimingBars.ContainsKey(building))
            {
                // A bar is positioned only when it is created; later camera moves reposition it
                // through AninationShow.
                GameObject obj = (GameObject)GameObject.Instantiate(TimeBar, TimeBar.transform.position, Quaternion.identity);
                obj.transform.parent = TimeBar.transform.parent;
                obj.transform.localScale = TimeBar.transform.localScale;
                obj.SetActive(true);
                mTimingBars.Add(building, obj);
                //计算物体的屏幕坐标
                Vector3 screenPos = Camera.main.WorldToScreenPoint(building.GetFacilityCenterPostion());
                // The main camera turns the building's world centre into screen pixels and the UI
                // camera turns those back into a UI-space point. The bar keeps its own z depth.
                Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
                obj.transform.position = pos;
            }
        }
        // After the first pass every listed building has a bar, so (for a list without repeats)
        // equal counts mean there are no stale bars. For example, 3 bars for 2 upgrades means one
        // building has left the list, and its bar is destroyed.
        if (mTimingBars.Count != upgradeBuilding.Count)
        {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<Building> dele = new List<Building>();
            foreach (Building building in mTimingBars.Keys)
            {
                if (!upgradeBuilding.Contains(building))
                {
                    dele.Add(building);
                }
            }
            foreach (Building building in dele)
            {
                GameObject.Destroy(mTimingBars[building]);
                mTimingBars.Remove(building);
            }
        }

        List<Building> deleBuilding = new List<Building>();
        foreach (KeyValuePair<Building, GameObject> pair in mTimingBars)
        {
            Building building = pair.Key;
            GameObject obj = pair.Value;
            UISlider slider = obj.GetComponent<UISlider>();
            UILabel label = obj.GetComponentInChildren<UILabel>();
            // The slider gets the building's completed fraction and the label its remaining-time
            // text.
            slider.value = building.GetFinishUpgradeTimePercent();
            label.text = building.GetFinishUpgradeLeftTimeString();
            //完成则移除并销毁
            if (building.GetFinishUpgradeLeftTime() <= 0)
            {
                // If the building is still listed next frame, the first pass creates a new bar for
                // it.
                deleBuilding.Add(building);
            }
        }
        foreach (Building building in deleBuilding)
        {
            GameObject.Destroy(mTimingBars[building]);
            mTimingBars.Remove(building);
        }
    }
    private void UpdateRearch()
    {
        // Reads the player town's laboratory, not the current town's.
        if (GameApp.GameWorld.PlayerTown.Laboratory != null)
        {
            Laboratory lab = GameApp.GameWorld.PlayerTown.Laboratory;
            // One shared bar and icon serve the laboratory. They appear while research time
            // remains and hide when it reaches zero.
            if (lab.LevelUpTimeLeft > 0)
            {
                // Positioned only when it turns active, either on the first running frame or after
                // a hide, so later frames just refresh the values.
                if (!MonsterIconObj.activeInHierarchy)
                {
                    MonsterIconObj.SetActive(true);
                    MonsterTimeBar.SetActive(true);
                    //计算物体的屏幕坐标
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(lab.GetFacilityCenterPostion());
                    Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                    Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, MonsterTimeBar.transform.position.z);
                    MonsterTimeBar.transform.position = pos;
                    MonsterIconObj.transform.position = pos;
                }
                UISlider slider = MonsterTimeBar.GetComponent<UISlider>();
                UILabel label = MonsterTimeBar.GetComponentInChildren<UILabel>();
                // A running monster upgrade takes precedence; the magic face is used only when
                // CurrentLevelUpMonster is null.
                MonsterIcon.spriteName = lab.CurrentLevelUpMonster == null ? lab.CurrentLevelUpMagic.Face : lab.CurrentLevelUpMonster.Face;

                slider.value = lab.GetFinishLevelUpTimePercent();
                // The remaining time is truncated to a whole number before formatting.
                label.text = GameWorld.GetTimeString((int)lab.LevelUpTimeLeft);
            }
            else
            {
                MonsterIconObj.SetActive(false);
                MonsterTimeBar.SetActive(false);
            }
        }

    }
    void UpdateMagicPower()
    {
        // Also reads the player town. The gauge shows while a magic room exists and is not
        // upgrading; otherwise it is hidden.
        MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
        if ((magicRoom != null) && (magicRoom.BuildingState != EBuildingState.Upgrade))
        {
            if (!MagicPower.activeInHierarchy)
            {
                MagicPower.SetActive(true);

                //计算物体的屏幕坐标
                Vector3 screenPos = Camera.main.WorldToScreenPoint(magicRoom.GetFacilityCenterPostion());
                Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, MagicPower.transform.position.z);
                MagicPower.transform.position = pos;
            }


            if (mMagicPowerTimeSlider == null)
            {
               
                mMagicPowerTimeSlider = MagicPower.GetComponent<UISlider>();
            }

            if (mMagicPowerTimeLabel == null)
            {
                
                mMagicPowerTimeLabel = MagicPower.GetComponentInChildren<UILabel>();

            }
            // PointNumber is cast to int and both sides to float, so the ratio is a real fraction.
            // For example, 30 of 40 points sets the slider to 0.75 and the label to 30/40.
            mMagicPowerTimeSlider.value = (float)(int)magicRoom.PointNumber / (float)magicRoom.PointMaxNumber;
            mMagicPowerTimeLabel.text =  magicRoom.PointNumber+"/"+ magicRoom.PointMaxNumber;
            
        }
        else
        {
            MagicPower.SetActive(false);
        }
    }
    private void UpdateSentryRoom()
    {
        // An empty-slot icon is kept over each sentry room that is neither full nor upgrading.
        // When either condition stops holding, its icon is destroyed.
        List<SentryRoom> sentryRooms = GameApp.GameWorld.CurrentTown.SentryRooms;
        foreach (SentryRoom sentry in sentryRooms)
        {
            if (!sentry.IsFull() && sentry.BuildingState != EBuildingState.Upgrade)
            {
                if (!mFreeIcons.ContainsKey(sentry))
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(FreeIcon, FreeIcon.transform.position, Quaternion.identity);
                    obj.transform.parent = FreeIcon.transform.parent;
                    obj.transform.localScale = FreeIcon.transform.localScale;
                    obj.SetActive(true);
                    mFreeIcons.Add(sentry, obj);
                    //计算物体的屏幕坐标
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(sentry.GetFacilityCenterPostion());
                    Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                    Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
                    obj.transform.position = pos;
                }
            }
            else
            {
                if (mFreeIcons.ContainsKey(sentry))
                {
                    GameObject.Destroy(mFreeIcons[sentry]);
                    mFreeIcons.Remove(sentry);
                }
            }
        }
    }
    private void UpdateBarracks()
    {
        // Each barrack's GetState value picks its markers. A value of 1 keeps a tip and removes
        // the icon and time bar; 2 keeps the icon and time bar and removes the tip; any other
        // value removes all three.
        List<Barracks> barrackss = GameApp.GameWorld.CurrentTown.Barracks;
        foreach (Barracks barracks in barrackss)
        {
            int state = barracks.GetState();
            if (state == 1)
            {
                if (!mTrainTips.ContainsKey(barracks))
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(TrainTips, TrainTips.transform.position, Quaternion.identity);
                    obj.transform.parent = TrainTips.transform.parent;
                    obj.transform.localScale = TrainTips.transform.localScale;
                    obj.SetActive(true);
                    mTrainTips.Add(barracks, obj);
                    //计算物体的屏幕坐标
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(barracks.GetFacilityCenterPostion());
                    Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                    Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
                    obj.transform.position = pos;
                }
                // The icon and time bar are removed as a pair, keeping the two maps in step.
                if (mTrainIcons.ContainsKey(barracks))
                {
                    GameObject.Destroy(mTrainIcons[barracks]);
                    mTrainIcons.Remove(barracks);
                    GameObject.Destroy(mTrainTimeBars[barracks]);
                    mTrainTimeBars.Remove(barracks);
                }
            }
            else if (state == 2)
            {
                if (!mTrainIcons.ContainsKey(barracks))
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(TrainIcon, TrainIcon.transform.position, Quaternion.identity);
                    obj.transform.parent = TrainIcon.transform.parent;
                    obj.transform.localScale = TrainIcon.transform.localScale;
                    obj.transform.gameObject.SetActive(true);
                    mTrainIcons.Add(barracks, obj);
                    //计算物体的屏幕坐标
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(barracks.GetFacilityCenterPostion());
                    Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                    Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
                    obj.transform.position = pos;
                }
                // The icon and time bar are placed at the same projected point.
                if (!mTrainTimeBars.ContainsKey(barracks))
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(TrainTimeBar, TrainTimeBar.transform.position, Quaternion.identity);
                    obj.transform.parent = TrainTimeBar.transform.parent;
                    obj.transform.localScale = TrainTimeBar.transform.localScale;
                    obj.SetActive(true);
                    mTrainTimeBars.Add(barracks, obj);
                    //计算物体的屏幕坐标
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(barracks.GetFacilityCenterPostion());
                    Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
                    Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
                    obj.transform.position = pos;
                }
                if (mTrainTips.ContainsKey(barracks))
                {
                    GameObject.Destroy(mTrainTips[barracks]);
                    mTrainTips.Remove(barracks);
                }
            }
            else
            {
                if (mTrainTips.ContainsKey(barracks))
                {
                    GameObject.Destroy(mTrainTips[barracks]);
                    mTrainTips.Remove(barracks);
                }
                if (mTrainIcons.ContainsKey(barracks))
                {
                    GameObject.Destroy(mTrainIcons[barracks]);
                    mTrainIcons.Remove(barracks);
                }
                if (mTrainTimeBars.ContainsKey(barracks))
                {
                    GameObject.Destroy(mTrainTimeBars[barracks]);
                    mTrainTimeBars.Remove(barracks);
                }
            }
        }
        // Only barracks with a train icon get live values, read through the paired time bar entry.
        foreach (KeyValuePair<Barracks, GameObject> value in mTrainIcons)
        {
            Barracks barrack = value.Key;
            GameObject iconObj = value.Value;
            GameObject timbarObj = mTrainTimeBars[barrack];
            UISlider slider = timbarObj.GetComponent<UISlider>();
            UILabel label = timbarObj.GetComponentInChildren<UILabel>();
            // Expects a child named Face that carries a UISprite; FindChild returns null when
            // there is none.
            iconObj.transform.FindChild("Face").GetComponent<UISprite>().spriteName = barrack.GetCurrentTrainFace();
            // The slider shows the inverse of the train percent: a percent of 0.25 gives 0.75.
            slider.value = 1 - barrack.GetCurrentTrainPercent();
            // The remaining production time is truncated to a whole number before formatting.
            label.text = GameWorld.GetTimeString((int)barrack.CurrentProductingTimeLeft);

        }
    }
    #endregion

    #region public function

    /// <summary>
    /// Ignored before Start, without a player town, or while a battle stage is active. Only changes
    /// matter: the first true hides everything, and the first false after it shows everything
    /// again. Repeated values do nothing.
    /// </summary>
    public void OnMoveCamera(bool isMove)
    {
        if (!mIsInit || GameApp.GameWorld.PlayerTown == null || GameApp.BattleSystem.CurrentStage != null)
            return;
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
    /// <summary>
    /// Hiding is an immediate SetActive(false); no animation plays.
    /// </summary>
    private void AnimationHidden()
    {
        foreach (GameObject obj in mTimingBars.Values)
        {
            PlayHidden(obj);
        }

        foreach (GameObject obj in mFreeIcons.Values)
        {
            PlayHidden(obj);
        }

        foreach (GameObject obj in mTrainIcons.Values)
        {
            PlayHidden(obj);
        }

        foreach (GameObject obj in mTrainTimeBars.Values)
        {
            PlayHidden(obj);
        }

        foreach (GameObject obj in mTrainTips.Values)
        {
            PlayHidden(obj);
        }

        // The research bar and icon are hidden together when the bar is active.
        if (MonsterTimeBar.activeInHierarchy)
        {
            PlayHidden(MonsterTimeBar);
            PlayHidden(MonsterIconObj);
        }

        if (MagicPower.activeInHierarchy)
        {
            PlayHidden(MagicPower);
        }
    }
    private void PlayHidden(GameObject obj)
    {
        obj.SetActive(false);
    }

    /// <summary>
    /// Positions are recomputed from the buildings rather than reused, since the camera may have
    /// moved. Each marker is then activated with the show animation.
    /// </summary>
    private void AninationShow()
    {
        foreach (KeyValuePair<Building, GameObject> value in mTimingBars)
        {

            Building building = value.Key;
            GameObject obj = value.Value;
            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(building.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
            obj.transform.position = pos;
            PlayShow(obj);
        }

        Laboratory lab = GameApp.GameWorld.PlayerTown.Laboratory;
        // The research and magic markers are shown under the same conditions that UpdateRearch and
        // UpdateMagicPower use, not according to their saved active state.
        if (lab != null && lab.LevelUpTimeLeft > 0 && MonsterTimeBar != null)
        {
            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(lab.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, MonsterTimeBar.transform.position.z);
            MonsterTimeBar.transform.position = pos;
            MonsterIconObj.transform.position = pos;
            PlayShow(MonsterTimeBar);
            PlayShow(MonsterIconObj);
        }

        MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
        if (magicRoom != null && magicRoom.BuildingState != EBuildingState.Upgrade)
        {
            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(magicRoom.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, MagicPower.transform.position.z);
            MagicPower.transform.position = pos;
            PlayShow(MagicPower);
        }

        foreach (KeyValuePair<SentryRoom, GameObject> value in mFreeIcons)
        {
            SentryRoom sentryRoom = value.Key;
            GameObject obj = value.Value;

            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(sentryRoom.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
            obj.transform.position = pos;
            PlayShow(obj);
        }

        foreach (KeyValuePair<Barracks, GameObject> value in mTrainTips)
        {
            Barracks barrack = value.Key;
            GameObject obj = value.Value;

            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(barrack.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, obj.transform.position.z);
            obj.transform.position = pos;
            PlayShow(obj);
        }

        foreach (KeyValuePair<Barracks, GameObject> value in mTrainIcons)
        {
            Barracks barrack = value.Key;
            GameObject iconObj = value.Value;
            // Relies on the same pairing as UpdateBarracks; the time bar takes the icon's
            // projected position, including the icon's z.
            GameObject timbarObj = mTrainTimeBars[barrack];
            //计算物体的屏幕坐标
            Vector3 screenPos = Camera.main.WorldToScreenPoint(barrack.GetFacilityCenterPostion());
            Vector3 uiWordPos = GameGui.UICamera.ScreenToWorldPoint(screenPos);
            Vector3 pos = new Vector3(uiWordPos.x, uiWordPos.y, iconObj.transform.position.z);
            iconObj.transform.position = pos;
            timbarObj.transform.position = pos;
            PlayShow(iconObj);
            PlayShow(timbarObj);
        }
    }
    /// <summary>
    /// Each shown object needs an Animation component holding a clip named TimingAnimationOut; if
    /// GetComponent returns null, this line throws.
    /// </summary>
    private void PlayShow(GameObject obj)
    {
        obj.SetActive(true);
        obj.GetComponent<Animation>().Play("TimingAnimationOut");
    }

    #endregion
}
