/*
 * Turns a gold or meat building into a timed producer whose stock grows up to the template
 * capacity and can be moved into the town. FixedUpdate runs a Free/Work cycle: Work counts seconds
 * and adds one batch per ProductionTime, and a full mine drops back to Free. Collect hands whole
 * units to the town, keeps what the town returns, plays coin effects and logs the amount with the
 * last collect time. UpdateLevel runs after both and turns the fill ratio into one of five "Stock"
 * child objects. GoldStock, MeatStock, CollectTime, mLevel and mIsCanShowPanle are shared by these
 * paths and by save and load.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only the stock matching FacilityTemplate.ProductCurrencyType grows, but both stocks are loaded
/// and saved whenever entries or amounts exist.
/// </summary>
public class Mine : Building
{
    // 等级
    public int mLevel = -1;
    // 计时
    private float mTimeLeft;
    // 产出时间
    private int CollectTime = GameApp.GameSystemTime;
    // 已经产出的金币
    public SecureFloat GoldStock;
    // 已经产出的女妖肉
    public SecureFloat MeatStock;
    // 用于前台程序控制面板的显示
    private bool mIsCanShowPanle = false;
    // 资源等级游戏物体，用于前台程序控制显示
    private GameObject mLevelObject;

    public Mine()
    {
    }

    /// <summary>
    /// Entries for other currency types are ignored, and a stock with no entry keeps its current
    /// value; mTimeLeft is not restored.
    /// </summary>
    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (CS_Town.ResourceInformation resource in information.Resources)
        {
            switch ((ECurrencyType)resource.ResourceType)
            {
                case ECurrencyType.Gold:
                    GoldStock = resource.Number;
                    break;
                case ECurrencyType.Meat:
                    MeatStock = resource.Number;
                    break;
            }
        }
        // CollectTime comes from the save; stock amounts only from the resource entries present.
        CollectTime = information.ProduceStartTime;
    }

    /// <summary>
    /// Mirrors LoadBuildingInfo: a Resources entry per nonzero stock plus CollectTime as
    /// ProduceStartTime.
    /// </summary>
    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        if (GoldStock > 0)
        {
            CS_Town.ResourceInformation resource = new CS_Town.ResourceInformation();
            resource.ResourceType = (int)ECurrencyType.Gold;
            // Stocks are saved truncated to whole units and are skipped when zero.
            resource.Number = (int)GoldStock;
            information.Resources.Add(resource);
        }

        if (MeatStock > 0)
        {
            CS_Town.ResourceInformation resource = new CS_Town.ResourceInformation();
            resource.ResourceType = (int)ECurrencyType.Meat;
            resource.Number = (int)MeatStock;
            information.Resources.Add(resource);
        }
        information.ProduceStartTime = CollectTime;
    }

    /// <summary>
    /// Collect stays listed in the Upgrade state too, though IsShowCollectPanel returns false then;
    /// a destroyed mine offers only Info.
    /// </summary>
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

                panels.Add(EUIPanelBuildFunction.Collect);
                break;

            case EBuildingState.Upgrade:
                panels.Add(EUIPanelBuildFunction.UpgradeCancel);
                panels.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                panels.Add(EUIPanelBuildFunction.Collect);
                break;

            case EBuildingState.Destroyed:
                break;
        }

        return panels;
    }

    /// <summary>
    /// States other than Free and Work, such as Upgrade, neither count time nor produce, yet
    /// UpdateLevel still runs.
    /// </summary>
    public override void FixedUpdate(float elapsed)
    {
        switch (BuildingState)
        {
            case EBuildingState.Free:
                // A Free mine with room left switches to Work; a full one is clamped to capacity.
                if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
                {
                    if (GoldStock >= FacilityTemplate.CapacityGold)
                    {
                        GoldStock = FacilityTemplate.CapacityGold;
                    }
                    else
                    {
                        BuildingState = EBuildingState.Work;
                    }
                }
                else if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Meat)
                {
                    if (MeatStock >= FacilityTemplate.CapacityMeat)
                    {
                        MeatStock = FacilityTemplate.CapacityMeat;
                    }
                    else
                    {
                        BuildingState = EBuildingState.Work;
                    }
                }
                break;
            case EBuildingState.Work:
                mTimeLeft += elapsed;
                // Any overshoot beyond ProductionTime is dropped because the timer resets to 0
                // rather than subtracting.
                if (mTimeLeft >= FacilityTemplate.ProductionTime)
                {
                    mTimeLeft = 0;

                    // Example: rate 20 with efficiency 0.5 plus buff 0.1 adds 12 per batch; with
                    // capacity 1000 and 995 stocked the sum 1007 is clamped to 1000 and the mine
                    // goes Free.
                    if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
                    {
                        // Each tick adds ProductionRate scaled by row efficiency plus any player
                        // buff.
                        GoldStock = GoldStock + FacilityTemplate.ProductionRate * GetMineEfficiency();
                        if (GoldStock >= FacilityTemplate.CapacityGold)
                        {
                            GoldStock = FacilityTemplate.CapacityGold;
                            SetBuildingState(EBuildingState.Free);
                        }
                    }
                    else if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Meat)
                    {
                        MeatStock = MeatStock + FacilityTemplate.ProductionRate * GetMineEfficiency();
                        if (MeatStock >= FacilityTemplate.CapacityMeat)
                        {
                            MeatStock = FacilityTemplate.CapacityMeat;
                            SetBuildingState(EBuildingState.Free);
                        }
                    }
                }
                break;
        }

        // Runs every tick in every state, so the visual also follows stock changes made by Collect
        // and by loading.
        UpdateLevel();
    }

    public override void FinishUpGrade(bool isLevelUp)
    {
        base.FinishUpGrade(isLevelUp);

        GameApp.GameWorld.CurrentTown.CountProductHour();

        // Forces the stock visual to refresh for the new level's capacity.
        mLevel = -1;
    }

    /// <summary>
    /// Works only on the stock of ProductCurrencyType and only when it is above zero; otherwise
    /// collected stays 0 and just UpdateLevel and the analytics event run.
    /// </summary>
    public void Collect()
    {
        float collected = 0;
        Transform tran = null;
        ECurrencyType type = FacilityTemplate.ProductCurrencyType;
        if (type == ECurrencyType.Gold && GoldStock > 0)
        {
            int gold = (int)GoldStock;
            // The town returns what it could not take, which stays in the mine; e.g. 500 stocked,
            // 300 taken leaves 200.
            GoldStock = (float)GameApp.GameWorld.CurrentTown.CollectGold(gold);
            // This HUD icon is the target the flying coins head for.
            tran = GameObject.Find("UI Root/UIPanel/MainMenu/TopRight/Gold/Sprite").transform;

            // Leftover stock means the town was full, so the collect panel stays showable.
            if (gold == GoldStock)
            {
                mIsCanShowPanle = false;
            }
            else
            {
                mIsCanShowPanle = true;
            }
            collected = (float)gold - (float)GoldStock;
        }

        else if (type == ECurrencyType.Meat && MeatStock > 0)
        {
            int meat = (int)MeatStock;
            MeatStock = (float)GameApp.GameWorld.CurrentTown.CollectMeat(meat);
            tran = GameObject.Find("UI Root/UIPanel/MainMenu/TopRight/Meat/Sprite").transform;

            if (meat == MeatStock)
            {
                mIsCanShowPanle = false;
            }
            else
            {
                mIsCanShowPanle = true;
            }
            collected = (float)meat - (float)MeatStock;
        }
        // Effects, task points and the record only happen when something was actually moved.
        if (collected > 0)
        {
            // BuildType is cast straight to the task enum, so the two enums rely on sharing
            // numeric values.
            GameApp.TaskSystem.AddPoint(ETaskType.CollectResource, (ETaskCollectResourceType)FacilityTemplate.BuildType);

            Vector3 emit = GameObject.transform.position;
            emit.z = -350;

            CreateBezierCoin(emit,tran,CoinNumber((int)collected),FacilityTemplate.ProductCurrencyType);

            // The record carries the previous CollectTime, so it has to be logged before
            // CollectTime is reset on the next line.
            GameApp.GameWorld.AddRecordAction(ERecordAction.Collect, new object[]{FacilityId, CollectTime, (int)collected});
            CollectTime = GameApp.GameSystemTime;
            mIsChanged = true;
        }
        UpdateLevel();

        GA.API.Design.NewEvent("collect of Design");
    }

    /// <summary>
    /// Hourly output at the current level without row efficiency or buffs: ProductionTime 60 and
    /// rate 20 give 3600 / 60 * 20 = 1200.
    /// </summary>
    public int CountProductHour()
    {
        // 3600 / ProductionTime is integer division if ProductionTime is an int, e.g. 3600/7 gives
        // 514 before the rate.
        return (int)(CommonSettings.SecondByOneHour / FacilityTemplate.ProductionTime * FacilityTemplate.ProductionRate);
    }

    /// <summary>
    /// Uses the highest level's template; e.g. ProductionTime 30, LocationRows 1 and rate 50 give
    /// 3600 / (30 * 2) * 50 = 3000.
    /// </summary>
    public int CountProductHourMax()
    {
        // Unlike CountProductHour this divides by row + 1 as well.
        return (int)(CommonSettings.SecondByOneHour / (FacilityTemplate.LevelMaxTemplate.ProductionTime * (LocationRows + 1)) * 
            FacilityTemplate.LevelMaxTemplate.ProductionRate);
    }

    /// <summary>
    /// Mines being upgraded and mines producing neither gold nor meat never show the collect panel.
    /// </summary>
    public bool IsShowCollectPanel()
    {
        if (BuildingState == EBuildingState.Upgrade)
        {
            return false;
        }

        if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
        {
            // The panel needs at least 100 in stock, and then either leftover from a partial
            // collect or room in the town.
            if(GoldStock >= CommonSettings.MineShowCollectPanelMin)
            {
                if(mIsCanShowPanle){
                    return true;
                }
                if (!GameApp.GameWorld.PlayerTown.IsFullCurrency(ECurrencyType.Gold))
                {
                    return true;
                }                
                return false;
            }
            return false;
        }
        else if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Meat)
        {
            if (MeatStock >= CommonSettings.MineShowCollectPanelMin)
            {
                if (mIsCanShowPanle)
                {
                    return true;
                }
                if (!GameApp.GameWorld.PlayerTown.IsFullCurrency(ECurrencyType.Meat))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Example: capacity 1000 with 450 in stock gives 0.45, band 2; the children are touched only
    /// when the band differs from mLevel.
    /// </summary>
    private void UpdateLevel()
    {
        // The selected mine keeps its current visual, and nothing is shown without a scene object.
        if (GameApp.GameGui.ChoisedFacility == this || GameObject == null)
        {
            return;
        }

        int newLevel = 0;
        float now = 0;
        float capacity = 0;
        if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
        {
            now = GoldStock;
            capacity = FacilityTemplate.CapacityGold;
        }
        else
        {
            now = MeatStock;
            capacity = FacilityTemplate.CapacityMeat;
        }

        // Bands: above 0.1, 0.3, 0.6, 0.8 of capacity give levels 1 to 4; zero capacity gives NaN
        // and level 0.
        float percent = now / capacity;
        if (percent > 0.1)
        {
            newLevel = 1;
        }

        if (percent > 0.3)
        {
            newLevel = 2;
        }

        if (percent > 0.6)
        {
            newLevel = 3;
        }

        if (percent > 0.8)
        {
            newLevel = 4;
        }

        if (mLevel != newLevel)
        {
            // The lookup repeats when nothing is cached or mLevel is -1, which FinishUpGrade sets,
            // so after an upgrade the Stock object is found again.
            if (mLevelObject == null || mLevel == -1)
            {
                mLevelObject = XUtility.FindGameObjectInChildrenRecursively(GameObject, "Stock");
            }

            for (int i = 0; i < mLevelObject.transform.childCount; i++)
            {
                Transform trans = mLevelObject.transform.GetChild(i);
                // Children of "Stock" are named "0" to "4"; only the matching one stays active.
                if (trans.name.Equals(newLevel + ""))
                {
                    trans.gameObject.SetActive(true);
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }

            mLevel = newLevel;
        }
    }

    private int CoinNumber(int number)
    {
        // One coin per 100 units, capped at 50 and never less than 1, e.g. 7300 gives 50, 40 gives
        // 1.
        int temp = number / 100;
        if(temp > 50)
        {
            temp = 50;
        }
        return temp == 0 ? 1 : temp;
    }

    private void CreateCoin(
        Transform Emitter,
        Transform Collector,
        int number,
        ECurrencyType type
        )
    {
        for (int i = 0; i < number; i++)
        {
            string name = type == ECurrencyType.Gold ? "Goldwine" : "Liqueur";
            // Random.Range with ints excludes the upper bound, so the suffix is 1 to 3.
            name = name + UnityEngine.Random.Range(1, 4);

            GameObject go = GameApp.InstantiatePrefab("Effect/Prefabs/" + name);
            if (go != null)
            {
                go.transform.position = new Vector3(Emitter.position.x, Emitter.position.y - 5, Emitter.position.z);
                CoinFx temp = go.AddComponent<CoinFx>();
            }
        }
    }
    /// <summary>
    /// Spawns number coin prefabs of a random variant just below the emitter and gives each a
    /// GoldFlyFx with the start point and HUD target; prefabs that fail to load are skipped.
    /// </summary>
    private void CreateBezierCoin(Vector3 Emitter,Transform Collector,int number, ECurrencyType type)
    {
        for (int i = 0; i < number; i++)
        {
            string name = type == ECurrencyType.Gold ? "Goldwine" : "Liqueur";
            name = name + UnityEngine.Random.Range(1, 4);

            GameObject go = GameApp.InstantiatePrefab("Effect/Prefabs/" + name);
            if (go != null)
            {
                go.transform.position = new Vector3(Emitter.x, Emitter.y - 5, Emitter.z);

                GoldFlyFx gff = go.AddComponent<GoldFlyFx>();
                gff.EmitterPos = Emitter;
                gff.UITargetTrans = Collector;
            }
        }
    }

    /// <summary>
    /// The mine's row key is LocationRows plus one, e.g. LocationRows 0 reads the row 1 setting.
    /// </summary>
    public float GetMineEfficiency()
    {
        return GetMineEfficiency(LocationRows+1);
    }

    /// <summary>
    /// The result is row efficiency plus an additive buff, e.g. 0.8 + 0.2 = 1.0, and FixedUpdate
    /// multiplies ProductionRate by it for each batch.
    /// </summary>
    public float GetMineEfficiency(int row)
    {
        float value = 0;
        if (!CommonSettings.MineEfficiencys.ContainsKey(row))
        {
            // Rows without a setting fall back to 0.5 efficiency.
            value = 0.5f;
        }
        else
        {
            value = CommonSettings.MineEfficiencys[row].EfficiencyFloat;
        }

        float bufferValue = 0;
        // Buffs apply only to the player's own town, not to visited towns.
        if(mTown == GameApp.GameWorld.PlayerTown){
            if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
            {
                bufferValue = BufferManager.GetInstance().GetResValue_Glod();
            }
            else if (FacilityTemplate.ProductCurrencyType == ECurrencyType.Meat)
            {
                bufferValue = BufferManager.GetInstance().GetResValue_Meat();
            }
        }

        return value + bufferValue;
    }
}
