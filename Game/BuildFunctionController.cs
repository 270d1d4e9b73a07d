/*
 * Shows the action buttons for the facility currently chosen in the GUI, keeps their prices and
 * status up to date, and sends their clicks on to the game. BeforeShow stores
 * GameApp.GameGui.ChoisedFacility in the facility field, hides every button with CloseButtons,
 * then ShowButtons turns on only the buttons named by facility.GetFacilityShowPanels(). Some of
 * those buttons also fill in a price, an icon or hero details. PresentData refreshes the crystal
 * prices of visible buttons, the collect button's dimming and efficiency label, and the stationed
 * hero's spirit countdown. ShowButtonCollect sets the shared mHasCollect and mCollectFloor fields,
 * and PresentData reads them. Click handlers are registered once through InitClick; each one
 * either acts on the facility or opens another panel, passing options in an XTable.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildFunctionController : GuiController 
{
    /// <summary>
    /// BeforeHidden sets this table's enabled flag back to true.
    /// </summary>
    public UITable Table;

    public UIButton Boost;
    public UIButton Collect;
    public UISprite CollectBackGround;
    public UISprite CollectIcon;
    public UIButton Create;
    public UIButton Defense;
    public UIButton Info;
    public UIButton Mail;
    public UIButton MyLeague;
    public UIButton Packing;
    public UIButton PlayNow;
    public UIButton PlayWithLeague;
    public UIButton RecruitHero;
    public UIButton RequestNow;
    public UIButton RequestTroops;
    public UIButton Research;
    public UIButton Station;
    public UIButton Technology;
    public UIButton Train;
    public UIButton Upgrade;
    /// <summary>
    /// The sprite name is set to the name of the upgrade currency enum value.
    /// </summary>
    public UISprite UpgradeCostCurrencyType;
    /// <summary>
    /// ShowButtonUpgrade shows the cost here in white when the town can pay it and in red when it
    /// cannot.
    /// </summary>
    public UILabel UpgradeCost;
    public UIButton UpgradeCancel;
    public UIButton UpgradeFinishNow;
    /// <summary>
    /// PresentData writes an integer crystal price here, and OnclickUpgradeFinishNow parses it back
    /// with int.Parse, so the text must stay purely numeric.
    /// </summary>
    public UILabel UpgradeFinishNowPrice;
    public UIButton FullNow;
    /// <summary>
    /// Holds the crystal price for finishing the MagicRoom's remaining time; PresentData hides
    /// FullNow once this price reaches 0.
    /// </summary>
    public UILabel FullNowPrice;

    public UIButton Hero;
    public UISprite SpriteHeroIcon;
    public UILocalize LabelHeroName;
    /// <summary>
    /// ShowButtonHero shows this object when the stationed hero's evolution state is LessResource
    /// or Ready.
    /// </summary>
    public GameObject ObjArrows;
    /// <summary>
    /// The code toggles this label's parent object, so the whole countdown group appears or
    /// disappears together.
    /// </summary>
    public UILabel LabelSpiritTimeLeft;

    public UIButton StationHero;
    public UIButton ChangeHero;
    public UIButton BoostUpgrade;
    public UILabel BoostUpgradePrice;
    public UIButton Heal;
    public UILabel HealPrice;
    public UIButton ButtonUseBlood;
    public UILabel LabelSpiritNumber;
   
    public UILabel Level;
    public UILocalize Name;
    public UILabel ResourceAdd;

    /// <summary>
    /// Set in BeforeShow from GameApp.GameGui.ChoisedFacility. If it is null, ShowButtons returns
    /// at once and every button stays hidden.
    /// </summary>
    private Facility facility;
    /// <summary>
    /// Set to true only when ShowButtonCollect runs during the current showing, and reset in
    /// BeforeShow; it gates the mine section of PresentData.
    /// </summary>
    private bool mHasCollect = false;
    /// <summary>
    /// Holds the mine's LocationRows value from the last time the collect visuals were computed.
    /// ShowButtonCollect sets it to -1, so the next PresentData recomputes for any row value other
    /// than -1.
    /// </summary>
    private int mCollectFloor = 0;

    private BuildFunctionController()
    {
    }
    
    /// <summary>
    /// Start runs once for the component, so InitClick adds each handler one time; calling
    /// InitClick again would add each handler a second time.
    /// </summary>
    public void Start()
    {
        InitClick();
    }

	/// <summary>
	/// CloseButtons must run before ShowButtons, otherwise buttons turned on for the previously
	/// chosen facility would stay visible. mHasCollect is cleared first so that only a Collect
	/// entry for this facility turns it back on.
	/// </summary>
	public override void BeforeShow() 
    {
        GameApp.GameGui.OpenedUI(gameObject);
        mHasCollect = false;
        facility = GameApp.GameGui.ChoisedFacility;
        CloseButtons();
		ShowButtons();
	}

    /// <summary>
    /// Each block runs only while its button is active. That makes the cast in each block a
    /// precondition: for example, FullNowPrice is visible only if the panel list included FullNow,
    /// which is expected for a MagicRoom.
    /// </summary>
    public override void PresentData(float elapsed)
    {
        if (UpgradeFinishNowPrice.gameObject.activeInHierarchy)
        {
            Building building = facility as Building;
            // The price is recomputed from the remaining upgrade time on every call, so the label
            // goes down as the upgrade proceeds.
            UpgradeFinishNowPrice.text = GameWorld.TimeCostCrystal(building.GetFinishUpgradeLeftTime()) + string.Empty;
        }
        if (FullNowPrice.gameObject.activeInHierarchy)
        {
            MagicRoom room = facility as MagicRoom;
            int price = GameWorld.TimeCostCrystal(room.GetTimeLeftTotal());
            FullNowPrice.text = price + string.Empty;
            // At price 0 the button is hidden. It comes back only when BeforeShow runs ShowButtons
            // again.
            if (price == 0)
            {
                FullNow.gameObject.SetActive(false);
            }
        }

        if (mHasCollect)
        {
            Mine mine = facility as Mine;
            // Alpha and efficiency are recomputed only when LocationRows changes. For example,
            // after ShowButtonCollect sets -1, the first pass with LocationRows 3 recomputes and
            // stores 3, and later passes skip until the row value changes. A stock change alone
            // does not refresh the dimming.
            if (mCollectFloor != mine.LocationRows)
            {
                mCollectFloor = mine.LocationRows;
                // The icon is at full alpha when the mine's own product currency has stock and at
                // 0.3 when that stock is 0. Any other product currency leaves the alpha unchanged.
                if (mine.FacilityTemplate.ProductCurrencyType == ECurrencyType.Gold)
                {
                    if (mine.GoldStock != 0)
                    {
                        CollectIcon.alpha = 1.0f;
                        CollectBackGround.alpha = 1.0f;
                    }
                    else
                    {
                        CollectIcon.alpha = 0.3f;
                        CollectBackGround.alpha = 0.3f;
                    }
                }
                else if (mine.FacilityTemplate.ProductCurrencyType == ECurrencyType.Meat)
                {
                    if (mine.MeatStock != 0)
                    {
                        CollectIcon.alpha = 1.0f;
                        CollectBackGround.alpha = 1.0f;
                    }
                    else
                    {
                        CollectIcon.alpha = 0.3f;
                        CollectBackGround.alpha = 0.3f;
                    }
                }

                float mine_eff = mine.GetMineEfficiency();
                // For example, an efficiency of 1.2 is shown as "120%".
                ResourceAdd.text = mine_eff * 100 + "%";

                // Maps efficiency linearly so that 0.5 gives 0 and 2.0 gives 1; for example, 1.25
                // gives 0.75 / 1.5 = 0.5. Values outside 0.5 to 2.0 are not clamped here.
                float add = (mine_eff - 0.5f) / (2.0f - 0.5f);

                // Only the green channel follows efficiency, while red and blue are kept. The
                // three-argument Color constructor sets alpha to 1.
                ResourceAdd.color = new Color(ResourceAdd.color.r, add, ResourceAdd.color.b);
            }
        }

        // This block reads GameApp.GameGui.ChoisedFacility rather than the cached facility. It
        // changes the countdown only when a hero is stationed.
        if (Hero.gameObject.activeInHierarchy)
        {
            HeroThrone heroThrone = GameApp.GameGui.ChoisedFacility as HeroThrone;
            if (heroThrone.mStationHero != null)
            {
                int left = heroThrone.mStationHero.GetSpiritTimeLeft();
                if (left > 0)
                {
                    // The countdown group stays visible only while GetSpiritTimeLeft is above 0,
                    // and it is hidden as soon as that value reaches 0.
                    LabelSpiritTimeLeft.parent.gameObject.SetActive(true);
                    LabelSpiritTimeLeft.text = GameWorld.GetTimeString(left) + string.Empty;
                }
                else
                {
                    LabelSpiritTimeLeft.parent.gameObject.SetActive(false);
                }
            }
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        Table.enabled=true;
    }

    /// <summary>
    /// Fills in the name and level, shows ResourceAdd only for gold and meat mine buildings, then
    /// turns on one button per entry in the facility's panel list.
    /// </summary>
    public  void ShowButtons()
    {
        if(facility==null)
        {
            return;
        }
        // Index 1 of Names is used as the localization key, so that array needs at least two
        // entries.
        Name.SetKey(facility.FacilityTemplate.Names[1]);
        // The level text is left empty for level 0 templates and for Stair facilities. For
        // example, a level 3 building shows the localized Level tip, two spaces, and then 3.
        if (facility.FacilityTemplate.Level != 0 &&
            facility.FacilityTemplate.FacilityCase!=EFacilityCase.Stair)
        {
            Level.text = GameApp.GetGameTip(EGameTip.Level.ToString()) + "  " + facility.FacilityTemplate.Level;
        }
        else
        {
            Level.text = string.Empty;
        }
        // Whatever this line sets, the if/else below decides the final visibility.
        ResourceAdd.gameObject.SetActive(false);
        if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building && 
            (facility.FacilityTemplate.BuildType == EBuildingType.GoldMine ||
             facility.FacilityTemplate.BuildType == EBuildingType.MeatMine))
        {
            ResourceAdd.gameObject.SetActive(true);
        }
        else
        {
            ResourceAdd.gameObject.SetActive(false);
        }

        // When the list is null, all buttons stay hidden after CloseButtons. A duplicate entry
        // calls the same show method again, and enum values without a case are ignored.
        List<EUIPanelBuildFunction> panels = facility.GetFacilityShowPanels();
        if (panels == null)
        {
            return;
        }
        foreach (EUIPanelBuildFunction panel in panels)
        {
            switch (panel)
            {
                case EUIPanelBuildFunction.Boost:
                    ShowButtonBoost();
                    break;
                case EUIPanelBuildFunction.Collect:
                    ShowButtonCollect();
                    break;
                case EUIPanelBuildFunction.Create:
                    ShowButtonCreat();
                    break;
                case EUIPanelBuildFunction.Defense:
                    ShowButtonDefense();
                    break;
                case EUIPanelBuildFunction.Info:
                    ShowButtonInfo();
                    break;
                case EUIPanelBuildFunction.Mail:
                    ShowButtonMail();
                    break;
                case EUIPanelBuildFunction.MyLeague:
                    ShowButtonMyLeague();
                    break;
                case EUIPanelBuildFunction.Packing:
                    ShowButtonPacking();
                    break;
                case EUIPanelBuildFunction.PlayNow:
                    ShowButtonPlayNow();
                    break;
                case EUIPanelBuildFunction.PlayWithLeague:
                    ShowButtonPlayWithLeague();
                    break;
                case EUIPanelBuildFunction.RecruitHero:
                    ShowButtonRecruitHero();
                    break;
                case EUIPanelBuildFunction.RequestNow:
                    ShowButtonRequestNow();
                    break;
                case EUIPanelBuildFunction.RequestTroops:
                    ShowButtonRequestTroops();
                    break;
                case EUIPanelBuildFunction.Research:
                    ShowButtonResearch();
                    break;
                case EUIPanelBuildFunction.Station:
                    ShowButtonStation();
                    break;
                case EUIPanelBuildFunction.Technology:
                    ShowButtonTechnology();
                    break;
                case EUIPanelBuildFunction.Train:
                    ShowButtonTrain();
                    break;
                case EUIPanelBuildFunction.Upgrade:
                    ShowButtonUpgrade();
                    break;
                case EUIPanelBuildFunction.UpgradeCancel:
                    ShowButtonUpgradeCancel();
                    break;
                case EUIPanelBuildFunction.UpgradeFinishNow:
                    ShowButtonUpgradeFinishNow();
                    break;
                case EUIPanelBuildFunction.FullNow:
                    ShowButtonFullNow();
                    break;
                case EUIPanelBuildFunction.Hero:
                    ShowButtonHero();
                    break;
                case EUIPanelBuildFunction.StationHero:
                    ShowButtonStationHero();
                    break;
                case EUIPanelBuildFunction.ChangeHero:
                    ShowButtonChangeHero();
                    break;
                case EUIPanelBuildFunction.BoostUpgrade:
                    ShowButtonBoostUpgrade();
                    break;
                case EUIPanelBuildFunction.Heal:
                    ShowButtonHeal();
                    break;
                // The Spirit panel entry is shown through ButtonUseBlood.
                case EUIPanelBuildFunction.Spirit:
                    ShowButtonBlood();
                    break;
            }
        }
    }

    public void ShowButton(UIButton button,EventDelegate.Callback call)
    {
        button.gameObject.SetActive (true);
      
    }

    /// <summary>
    /// Hides the same 27 buttons that InitClick wires. It does not reset labels, sprites,
    /// ResourceAdd or ObjArrows.
    /// </summary>
    public void CloseButtons()//关闭显示panel
    {
        Boost.gameObject.SetActive(false);
        Collect.gameObject.SetActive(false);
        Create.gameObject.SetActive(false);
        Defense.gameObject.SetActive(false);
        Info.gameObject.SetActive(false);
        Mail.gameObject.SetActive(false);
        MyLeague.gameObject.SetActive(false);
        Packing.gameObject.SetActive(false);
        PlayNow.gameObject.SetActive(false);
        PlayWithLeague.gameObject.SetActive(false);
        RecruitHero.gameObject.SetActive(false);
        RequestNow.gameObject.SetActive(false);
        RequestTroops.gameObject.SetActive(false);
        Research.gameObject.SetActive(false);
        Station.gameObject.SetActive(false);
        Technology.gameObject.SetActive(false);
        Train.gameObject.SetActive(false);
        Upgrade.gameObject.SetActive(false);
        UpgradeCancel.gameObject.SetActive(false);
        UpgradeFinishNow.gameObject.SetActive(false);
        FullNow.gameObject.SetActive(false);
        Hero.gameObject.SetActive(false);
        StationHero.gameObject.SetActive(false);
        ChangeHero.gameObject.SetActive(false);
        BoostUpgrade.gameObject.SetActive(false);
        Heal.gameObject.SetActive(false);
        ButtonUseBlood.gameObject.SetActive(false);
    }

    /// <summary>
    /// Connects each of the 27 buttons to its matching Onclick handler.
    /// </summary>
    private void InitClick()
    {
        Boost.onClick.Add(new EventDelegate(OnclickBoost));
        Collect.onClick.Add(new EventDelegate(OnclickCollect));
        Create.onClick.Add(new EventDelegate(OnclickCreate));
        Defense.onClick.Add(new EventDelegate(OnclickDefense));
        Info.onClick.Add(new EventDelegate(OnclickInfo));
        Mail.onClick.Add(new EventDelegate(OnclickMail));
        MyLeague.onClick.Add(new EventDelegate(OnclickMyLeague));
        Packing.onClick.Add(new EventDelegate(OnclickPacking));
        PlayNow.onClick.Add(new EventDelegate(OnclickPlayNow));
        PlayWithLeague.onClick.Add(new EventDelegate(OnclickPlayWithLeague));
        RecruitHero.onClick.Add(new EventDelegate(OnclickRecruitHero));
        RequestNow.onClick.Add(new EventDelegate(OnclickRequestNow));
        RequestTroops.onClick.Add(new EventDelegate(OnclickRequestTroops));
        Research.onClick.Add(new EventDelegate(OnclickResearch));
        Station.onClick.Add(new EventDelegate(OnclickStation));
        Technology.onClick.Add(new EventDelegate(OnclickTechnology));
        Train.onClick.Add(new EventDelegate(OnclickTrain));
        Upgrade.onClick.Add(new EventDelegate(OnclickUpgrade));
        UpgradeCancel.onClick.Add(new EventDelegate(OnclickUpgradeCancel));
        UpgradeFinishNow.onClick.Add(new EventDelegate(OnclickUpgradeFinishNow));
        FullNow.onClick.Add(new EventDelegate(OnclickFullNow));
        Hero.onClick.Add(new EventDelegate(OnclickHero));
        StationHero.onClick.Add(new EventDelegate(OnclickStationHero));
        ChangeHero.onClick.Add(new EventDelegate(OnclickChangeHero));
        BoostUpgrade.onClick.Add(new EventDelegate(OnclickBoostUpgrade));
        Heal.onClick.Add(new EventDelegate(OnclickHeal));
        ButtonUseBlood.onClick.Add(new EventDelegate(OnclickUserBlood));
    }

    public void ShowButtonBoost()
    {
        Boost.gameObject.SetActive(true);
    }

    /// <summary>
    /// Assumes the chosen facility is a Mine. The icon sprite takes the name of the product
    /// currency enum value, so Gold gives "Gold". Setting mCollectFloor to -1 forces the next
    /// PresentData to recompute alpha and efficiency.
    /// </summary>
    public void ShowButtonCollect()
    {
        Collect.gameObject.SetActive(true);
        Mine mine = GameApp.GameGui.ChoisedFacility as Mine;
        CollectIcon.spriteName = mine.FacilityTemplate.ProductCurrencyType.ToString();
        mHasCollect = true;
        mCollectFloor = -1;
    }

    public void ShowButtonCreat()
    {
        Create.gameObject.SetActive(true);
    }

    public void ShowButtonDefense()
    {
        Defense.gameObject.SetActive(true);
    }

    public void ShowButtonInfo()
    {
        Info.gameObject.SetActive(true);
    }

    public void ShowButtonMail()
    {
        Mail.gameObject.SetActive(true);
    }

    public void ShowButtonMyLeague()
    {
        MyLeague.gameObject.SetActive(true);
    }

    public void ShowButtonPacking()
    {
        Packing.gameObject.SetActive(true);
    }

    public void ShowButtonPlayNow()
    {
        PlayNow.gameObject.SetActive(true);
    }

    public void ShowButtonPlayWithLeague()
    {
        PlayWithLeague.gameObject.SetActive(true);
    }

    public void ShowButtonRecruitHero()
    {
        RecruitHero.gameObject.SetActive(true);
    }

    public void ShowButtonRequestNow()
    {
        RequestNow.gameObject.SetActive(true);
    }

    public void ShowButtonRequestTroops()
    {
        RequestTroops.gameObject.SetActive(true);
    }

    public void ShowButtonResearch()
    {
        Research.gameObject.SetActive(true);
    }

    public void ShowButtonStation()
    {
        Station.gameObject.SetActive(true);
    }

    public void ShowButtonTechnology()
    {
        Technology.gameObject.SetActive(true);
    }

    public void ShowButtonTrain()
    {
        Train.gameObject.SetActive(true);
    }

    /// <summary>
    /// The cost and its white or red color are worked out once, when the button is shown;
    /// PresentData does not refresh them.
    /// </summary>
    public void ShowButtonUpgrade()
    {
        Upgrade.gameObject.SetActive(true);
        UpgradeCostCurrencyType.spriteName = facility.FacilityTemplate.UpGradeCurrencyType.ToString();
        UpgradeCost.text = facility.FacilityTemplate.UpgradeCosts + string.Empty;
        if (GameApp.GameWorld.CurrentTown.IsEnoughCurrency(facility.FacilityTemplate.UpGradeCurrencyType,
                                                            facility.FacilityTemplate.UpgradeCosts))
        {
            UpgradeCost.color = Color.white;
        }
        else
        {
            UpgradeCost.color = Color.red;
        }
    }

    public void ShowButtonUpgradeCancel()
    {
        UpgradeCancel.gameObject.SetActive(true);
    }

    public void ShowButtonUpgradeFinishNow()
    {
        UpgradeFinishNow.gameObject.SetActive(true);
    }

    public void ShowButtonFullNow()
    {
        FullNow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads GameApp.GameGui.ChoisedFacility. When no hero is stationed, only the button itself is
    /// turned on and the icon, name, arrows and countdown are left as they are.
    /// </summary>
    public void ShowButtonHero()
    {
        Hero.gameObject.SetActive(true);
        HeroThrone heroThrone = GameApp.GameGui.ChoisedFacility as HeroThrone;
        if (heroThrone.mStationHero == null)
        {
            return;
        }
        SpriteHeroIcon.spriteName = heroThrone.mStationHero.mMonsterTemplate.Face;
        LabelHeroName.SetKey(heroThrone.mStationHero.mMonsterTemplate.Names[1]);
        EHeroEvolutionStateType type = heroThrone.mStationHero.GetEvolutionState();
        if (type == EHeroEvolutionStateType.LessResource ||
            type == EHeroEvolutionStateType.Ready)
        {
            ObjArrows.SetActive(true);
        }
        else
        {
            ObjArrows.SetActive(false);
        }
        // The first display depends on SpiritStartTime being above 0. After that, PresentData
        // decides visibility from GetSpiritTimeLeft.
        if (heroThrone.mStationHero.SpiritStartTime > 0)
        {
            LabelSpiritTimeLeft.parent.gameObject.SetActive(true);
            LabelSpiritTimeLeft.text = GameWorld.GetTimeString(heroThrone.mStationHero.GetSpiritTimeLeft()) + string.Empty;
        }
        else
        {
            LabelSpiritTimeLeft.parent.gameObject.SetActive(false);
        }
    }

    public void ShowButtonStationHero()
    {
        StationHero.gameObject.SetActive(true);
    }

    public void ShowButtonChangeHero()
    {
        ChangeHero.gameObject.SetActive(true);
    }

    public void ShowButtonBoostUpgrade()
    {
        BoostUpgrade.gameObject.SetActive(true);
    }

    /// <summary>
    /// Assumes the facility is a HeroThrone with a stationed hero. The heal price is computed once
    /// from the heal time left and is not refreshed in PresentData.
    /// </summary>
    public void ShowButtonHeal()
    {
        Heal.gameObject.SetActive(true);
        HeroThrone heroThrone = facility as HeroThrone;
        HealPrice.text = GameWorld.TimeCostCrystal(heroThrone.mStationHero.GetHealTimeLeft()) + string.Empty;
    }

    public void ShowButtonBlood()
    {
        ButtonUseBlood.gameObject.SetActive(true);
        // The spirit count is always shown as "1".
        LabelSpiritNumber.text = "1";
    }

    public  void  OnclickBoost()
    {

    }

    /// <summary>
    /// The local facility hides the field of the same name. The case and type checks ensure that
    /// only gold and meat mine buildings are cast to Mine and collected.
    /// </summary>
    public  void  OnclickCollect()
    {
        Facility facility = GameApp.GameGui.ChoisedFacility;
        if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            if (facility.FacilityTemplate.BuildType == EBuildingType.MeatMine ||
                facility.FacilityTemplate.BuildType == EBuildingType.GoldMine)
            {
                Mine mine = facility as Mine;
                mine.Collect();
            }
        }
    }

    public void OnclickCreate()
    {
        GameApp.GameGui.OpenUI(EUiPanel.Magic);
    }

    public  void  OnclickDefense()
    {

    }

    /// <summary>
    /// Opens the same BuildingInfo panel as OnclickUpgrade; the only difference is that isUpgrade
    /// is false.
    /// </summary>
    public  void  OnclickInfo()
    {
        XTable param = new XTable();
        param["isUpgrade"] = false;
        GameApp.GameGui.OpenUI(EUiPanel.BuildingInfo, param);
    }

    public  void  OnclickMail()
    {

    }

    public  void  OnclickMyLeague()
    {

    }

    public  void  OnclickPacking()
    {

    }

    public  void  OnclickPlayNow()
    {

    }

    public  void  OnclickPlayWithLeague()
    {

    }

    public  void  OnclickRecruitHero()
    {

    }

    public  void  OnclickRequestNow()
    {

    }

    public  void  OnclickRequestTroops()
    {

    }

    public  void  OnclickResearch()
    {
        GameApp.GameGui.OpenUI(EUiPanel.Research);
    }

    public  void  OnclickStation()
    {
        GameApp.GameGui.OpenUI(EUiPanel.MonsterStation);
    }

    public  void  OnclickTechnology()
    {
        GameApp.GameGui.OpenUI(EUiPanel.Technology);
    }

    public  void  OnclickTrain()
    {
        GameApp.GameGui.OpenUI(EUiPanel.Train);
    }

    public  void  OnclickUpgrade()
    {
        XTable param = new XTable();
        param["isUpgrade"] = true;
        GameApp.GameGui.OpenUI(EUiPanel.BuildingInfo, param);
    }

    /// <summary>
    /// Compares the template's BuidingCase field with EFacilityCase.Building cast to int, and asks
    /// the town to cancel only when they match.
    /// </summary>
    public  void  OnclickUpgradeCancel()
    {
        if (facility.FacilityTemplate.BuidingCase == (int)EFacilityCase.Building)
        {
            GameApp.GameWorld.CurrentTown.CancelGradeBuilding(facility as Building);
        }
    }

    /// <summary>
    /// Opens the crystal window with Type 2, the displayed price and the facility's name key. The
    /// amount passed is whatever PresentData last wrote to the price label.
    /// </summary>
    public  void  OnclickUpgradeFinishNow()
    {
        XTable param = new XTable();
        param["Type"] = 2;
        param["Crystal"] = int.Parse(UpgradeFinishNowPrice.text);
        param["Name"] = facility.FacilityTemplate.Names[1];
        GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, param);
    }

    /// <summary>
    /// Assumes the facility is a MagicRoom and calls FinishNow on it directly, with no confirmation
    /// window.
    /// </summary>
    public void OnclickFullNow()
    {
        MagicRoom room = facility as MagicRoom;
        room.FinishNow();
    }

    /// <summary>
    /// Passes Hidden set to 1 and the stationed hero as the third argument to OpenUI; that hero is
    /// null if none is stationed.
    /// </summary>
    public void OnclickHero()
    {
        HeroThrone heroThrone = facility as HeroThrone;
        XTable param = new XTable();
        param["Hidden"] = 1;
        GameApp.GameGui.OpenUI(EUiPanel.Hero, param, heroThrone.mStationHero);
    }

    /// <summary>
    /// Opens the same HeroThrone panel as OnclickChangeHero.
    /// </summary>
    public void OnclickStationHero()
    {
        GameApp.GameGui.OpenUI(EUiPanel.HeroThrone);
    }

    public void OnclickChangeHero()
    {
        GameApp.GameGui.OpenUI(EUiPanel.HeroThrone);
    }

    public void OnclickBoostUpgrade()
    {

    }

    public void OnclickHeal()
    {
        HeroThrone heroThrone = facility as HeroThrone;
        heroThrone.mStationHero.HealthHero();
    }

    /// <summary>
    /// UseSprite runs only when the WindowUseHeroBlood window invokes the OnClickYes delegate. The
    /// facility field is read at that moment, not when the button is clicked.
    /// </summary>
    public void OnclickUserBlood()
    {
        GameApp.GameGui.OpenUI(EUiPanel.WindowUseHeroBlood, null,
           new OnClickYes(delegate()   {
                    HeroThrone heroThrone = facility as HeroThrone;
                    heroThrone.mStationHero.UseSprite();
                }));
    }
}
