/*
 * Runs the barracks training panel for the facility chosen in GameGui. It shows a grid of
 * trainable monster icons, a row of icons for the queue, the barrack's and the town's population
 * totals, and a finish-now button with its crystal price. BeforeShow builds the monster grid once
 * per controller and rebuilds the queue row from the barrack's ProductingList. PresentData then
 * refreshes timers and totals each frame and rebuilds the row whenever the queue length changes.
 * The finish-now button is greyed when the barrack's queued population would not fit in the town's
 * free capacity, and clicking it then only shows a tip.
 */
using System.Collections.Generic;
using UnityEngine;
public class TrainController : GuiController
{
    #region editor
    public UIButton ButtonClose;
    public UIButton ButtonFinishNow;
    public UISprite ButtonFinishNowBackGround;
    public UILabel FinishNowPriceValue;
    public UITable TableMonster;
    public UITable TableTraining;
    public UILabel TextFinishTraining;
    public UILabel TextTotalTime;
    public UILabel TotalTime;
    public UILabel TrainValue;
    public UILabel TroopCapacity;
    public MonsterIcon MonsterIconModel;
    public TrainingIcon TrainingIconModel;
    public TrainingMonsterInfo TrainingInfo;
    #endregion

    #region property
    /// <summary>
    /// Built once, lazily, in BeforeShow, with one icon per monster type except FlyBoom.
    /// </summary>
    private Dictionary<EMonsterType, MonsterIcon> mMonsterIcons;
    /// <summary>
    /// Keyed by type, so each type in the queue gets one icon.
    /// </summary>
    private Dictionary<EMonsterType, TrainingIcon> mTrainingIcons;
    private Barracks mBarrack;

    /// <summary>
    /// Set every frame by UpdateMonsterProducting from the capacity check and read by the click
    /// handler.
    /// </summary>
    private bool IsCanFinishNow;

    #endregion

    public TrainController()
    {
        mTrainingIcons = new Dictionary<EMonsterType, TrainingIcon>();
    }

    #region event
    private void Start()
    {
        ButtonFinishNow.onClick.Add(new EventDelegate(OnlickFinishNow));
    }
    #endregion

    #region override
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        MonsterIconModel.gameObject.SetActive(false);
        TrainingIconModel.gameObject.SetActive(false);
        // The cast assumes the chosen facility is a Barracks; any other type throws
        // InvalidCastException.
        mBarrack = (Barracks)GameApp.GameGui.ChoisedFacility;
        if (mMonsterIcons == null)
        {
            InitMonsterIconsGameObject();
        }
        InitMonsterIconsInfo();
        InitMonsterProducting();
        TableTraining.Reposition();
    }

    public override void PresentData(float elapsed)
    {
        UpdateMonsterProducting();
        TrainValue.text = mBarrack.MonsterProductingPopula + "/" + mBarrack.FacilityTemplate.Training;
        // dian sums the queued population of every barrack in the player town. For example, queues
        // of 10 and 5 with 100 monsters already in town and a cap of 200 show 115/200.
        int dian = 0;
        foreach (Barracks barracks in GameApp.GameWorld.PlayerTown.Barracks)
        {
            dian += barracks.MonsterProductingPopula;
        }
        TroopCapacity.text = (GameApp.GameWorld.CurrentTown.MonsterPopula + dian) + "/" + GameApp.GameWorld.PlayerTown.MaxCapacityPopulation;

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.Train);
    }
    #endregion

    #region function
    private void InitMonsterIconsInfo()
    {
        foreach (EMonsterType type in mMonsterIcons.Keys)
        {
            if (type == EMonsterType.FlyBoom)
                continue;
            MonsterTemplate mt = GameWorld.GetMonsterTemplateByType(type);
            mMonsterIcons[type].InitIcon(mt, mBarrack);
            mMonsterIcons[type].mOnClickInfo = OnClickInfo;
        }
    }

    private void InitMonsterIconsGameObject()
    {
        mMonsterIcons = new Dictionary<EMonsterType, MonsterIcon>();
        foreach (int typeInt in System.Enum.GetValues(typeof(EMonsterType)))
        {
            EMonsterType type = (EMonsterType)typeInt;
            if (type == EMonsterType.FlyBoom)
                continue;
            MonsterIcon icon = (MonsterIcon)GameObject.Instantiate(MonsterIconModel, MonsterIconModel.transform.position, Quaternion.identity);
            icon.transform.parent = MonsterIconModel.transform.parent;
            icon.transform.localScale = MonsterIconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            // Prefixes the icon's name with the enum's numeric value.
            icon.name = typeInt + icon.name;
            mMonsterIcons.Add(type, icon);
        }
    }
    private void InitMonsterProducting()
    {
        ClearMonsterProductingList();
        // Dictionary.Add throws if the same type appears twice in the queue.
        foreach (EMonsterType type in mBarrack.ProductingList)
        {
            MonsterTemplate mt = GameWorld.GetMonsterTemplateByType(type);
            TrainingIcon icon = (TrainingIcon)Instantiate(TrainingIconModel, TrainingIconModel.transform.position, Quaternion.identity);
            icon.transform.parent = TrainingIconModel.transform.parent;
            icon.transform.localScale = TrainingIconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            icon.InitInfo(mt, mBarrack);
            mTrainingIcons.Add(type, icon);
        }
    }

    private void ClearMonsterProductingList()
    {
        foreach (TrainingIcon icon in mTrainingIcons.Values)
        {
            // Destroy takes effect only at frame end, so the icon is detached first to leave the
            // table's children at once before Reposition runs.
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
        mTrainingIcons.Clear();
    }

    private void UpdateMonsterProducting()
    {
        // Matching counts refresh the icons in place. A length change, such as 3 queued types
        // dropping to 2, rebuilds the row and repositions the table.
        if (mBarrack.ProductingList.Count == mTrainingIcons.Count)
        {


            foreach (EMonsterType type in mTrainingIcons.Keys)
            {
                // Only the head of the queue counts down. The list is non-empty here because its
                // length equals the icon count and this body runs only when there are icons.
                if (type == mBarrack.ProductingList[0])
                {
                    mTrainingIcons[type].UpdateTiming(mBarrack.CurrentProductingTimeLeft);
                }

                mTrainingIcons[type].UpdateInfo(mBarrack);
            }
        }
        else
        {
            InitMonsterProducting();
            TableTraining.Reposition();
        }
        float timeLeft = 0;
        if (mBarrack.ProductingList.Count > 0)
        {
            timeLeft = mBarrack.GetTimeLeftTotal();
        }
        // With zero time left, the finish labels and the button are hidden.
        if (timeLeft != 0)
        {
            // While NGController.mIsNGing is set, the price shows Free, which matches the
            // FinishNowNG path on click.
            FinishNowPriceValue.text = (NGController.mIsNGing) ? "Free" : GameWorld.TimeCostCrystal(timeLeft) + "";

            TotalTime.text = GameWorld.GetTimeString((int)timeLeft);

            TextFinishTraining.gameObject.SetActive(true);
            TextTotalTime.gameObject.SetActive(true);
            ButtonFinishNow.gameObject.SetActive(true);
        }
        else
        {
            FinishNowPriceValue.text = string.Empty;
            TotalTime.text = string.Empty;

            TextFinishTraining.gameObject.SetActive(false);
            TextTotalTime.gameObject.SetActive(false);
            ButtonFinishNow.gameObject.SetActive(false);
        }




        // Finishing is allowed when the queued population fits the free room. A cap of 200 with
        // 180 in town leaves 20, so a queue of 25 greys the button.
        if (mBarrack.MonsterProductingPopula <= GameApp.GameWorld.PlayerTown.MaxCapacityPopulation - GameApp.GameWorld.CurrentTown.MonsterPopula)
        {
            IsCanFinishNow = true;
            ButtonFinishNowBackGround.atlas = GameGui.AtlasBack(ButtonFinishNowBackGround.atlas);
        }
        else
        {
            IsCanFinishNow = false;
            ButtonFinishNowBackGround.atlas = GameGui.AtlasToGray(ButtonFinishNowBackGround.atlas);
        }


    }

    private void OnlickFinishNow()
    {
        if (IsCanFinishNow) {
            if (NGController.mIsNGing)
            {
                mBarrack.FinishNowNG();
            }
            else
            {
                mBarrack.FinishNow();
            }
            
        }
        else
        {
            GameApp.GameGui.AddTips(ETipsType.NoMorePopular);
        }
    }

    private void OnClickInfo(MonsterTemplate template)
    {
        TrainingInfo.UpdateInfo(template);
    }
    #endregion
}
