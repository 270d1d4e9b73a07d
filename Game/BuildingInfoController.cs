/*
 * Fills and refreshes a detail panel for the facility chosen in the game GUI, either as a plain
 * info view or, when the panel's "isUpgrade" attribute is true, as an upgrade preview. BeforeShow
 * resets the per-show state, hides every attribute row, and then switches on the building type so
 * that only the rows that type uses are turned on. Each row is filled through the SetValue
 * overloads as a current value plus its difference at the next level. Barracks and sentry rooms
 * also get monster icons cloned from a hidden model into a dictionary that ClearIconList empties.
 * PresentData runs each frame to refresh the remaining time and, for barracks, the monster counts.
 * The upgrade button acts only after InitUpgrade has found the palace and player level conditions
 * met.
 */
using System.Collections.Generic;

using UnityEngine;

public class BuildingInfoController : GuiController
{
    /// <summary>
    /// Selects what PresentData refreshes after the base info. Only Monster has work; None leaves
    /// the icon list alone.
    /// </summary>
    private enum UpdateIconListType
    {
        None,
        Monster,
    }

    public UISprite BuildingPhoto;
    public UILabel Level;
    public UILocalize Name;
    public GameObject Time;
    public UILabel TimeValue;

    public UITable TableAttribute;

    public GameObject Health;
    public GameObject Gold;
    public GameObject GoldPerHour;
    public GameObject TextGoldNormal;
    public GameObject TextGoldMax;
    public GameObject Meat;
    public GameObject MeatPerHour;
    public GameObject TextMeatNormal;
    public GameObject TextMeatMax;
    public GameObject Point;
    public GameObject Troop;

    public GameObject Damage;
    public GameObject MagicDamage;
    public GameObject PhysicalDefense;
    public GameObject MagicDefense;

    public GameObject Target;
    public GameObject DamageType;

    public UITable TableIcon;
    public BuildingInfoIcon IconModel;
    public UILocalize TextInfo;
    public GameObject UpgradeNote;
    public UILabel UpgradeLevel;

    public GameObject ObjNoteLevel;
    public UILabel LabelLevel;

    public GameObject ObjGetExp;
    public UILabel LabelGetExp;

    public UIButton UpgradeButton;
    public UISprite UpgradeBackGround;
    public UISprite UpgradeCurrency;
    public UILabel UpgradeValue;

    /// <summary>
    /// Icons keyed by monster type. Both the barracks builder and the sentry room builder fill this
    /// dictionary, so ClearIconList must run before either of them, or Add throws on a repeated
    /// key.
    /// </summary>
    private Dictionary<EMonsterType, BuildingInfoIcon> mMonsterIcons;
    private Dictionary<EMagicType, BuildingInfoIcon> mMagicIcons;

    private Building mBuilding;
    private UpdateIconListType mUpdateType;
    /// <summary>
    /// Read from the panel attribute in BeforeShow. Every Init method branches on it to show either
    /// current values or capacities with next-level growth.
    /// </summary>
    private bool mIsUpgrade;
    /// <summary>
    /// Set only by InitUpgrade. OnlickUpgrade ignores clicks while this is false.
    /// </summary>
    private bool mIsCanUpgrade;

    public BuildingInfoController()
    {
        mMonsterIcons = new Dictionary<EMonsterType, BuildingInfoIcon>();
        mMagicIcons = new Dictionary<EMagicType, BuildingInfoIcon>();
        mUpdateType = UpdateIconListType.None;
    }

    void Start()
    {
        // Registers the click handler once, when the component starts, rather than on each show.
        UpgradeButton.onClick.Add(new EventDelegate(OnlickUpgrade));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        // Must be read before InitInfoes runs, because every row initializer checks it.
        mIsUpgrade = Attribute.Bool("isUpgrade");
        // The model only serves as a source for clones and must never show itself.
        IconModel.gameObject.SetActive(false);
        // Clears a Monster mode left over from a barracks shown earlier. InitMonsterIconList turns
        // it on again if the new building needs it.
        mUpdateType = UpdateIconListType.None;

        Facility facility = GameApp.GameGui.ChoisedFacility;
        mBuilding = (Building)facility;

        // Only facilities of the Building case get attribute rows and icons. The photo, level,
        // name and text below are filled for every facility.
        if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            InitInfoes(mBuilding);
        }

        InitBaseInfo();

        // In preview mode InitUpgrade decides which notes and costs appear. Otherwise all upgrade
        // controls are hidden.
        if (mIsUpgrade)
        {
            InitUpgrade();
        }
        else
        {
            UpgradeNote.SetActive(false);
            ObjNoteLevel.SetActive(false);
            ObjGetExp.SetActive(false);
            UpgradeButton.gameObject.SetActive(false);
        }
    }

    public override void PresentData(float elapsed)
    {
        UpdateBaseInfo();
        switch (mUpdateType)
        {
            case UpdateIconListType.Monster:
                UpdateMonsterIconList();
                break;
            default:
                break;
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.BuildingInfo);
    }

    private void InitInfoes(Building building)
    {
        // Rows and icons from the previously shown building would otherwise stay visible. Each
        // case below turns on only the rows its type uses.
        CloseAllInfo();
        ClearIconList();
        InitHeal(building);

        // Types with an empty case, such as Laboratory or Worker, show only the health row, if
        // they can be attacked.
        switch (building.FacilityTemplate.BuildType)
        {
            // 宫殿
            case EBuildingType.Palace:
                InitGold((Palace)building);
                InitMeat((Palace)building);
                break;
            // 金库
            case EBuildingType.GoldStorage:
                InitGold((Storage)building);
                break;
            // 农场
            case EBuildingType.MeatStorage:
                InitMeat((Storage)building);
                break;
            // 金矿
            case EBuildingType.GoldMine:
                InitGold((Mine)building);
                InitGoldPerHour((Mine)building);
                break;
            // 食槽
            case EBuildingType.MeatMine:
                InitMeat((Mine)building);
                InitMeatPerHour((Mine)building);
                break;
            // 实验室
            case EBuildingType.Laboratory:
                break;
            // 魔法室
            case EBuildingType.MagicRoom:
                InitMagic((MagicRoom)building);
                break;
            // 兵营
            case EBuildingType.Barracks:
                InitMonsterIconList();
                InitTroop((Barracks)building);
                break;
            // 建造工
            case EBuildingType.Worker:
                break;
            // 豪怪旅馆
            case EBuildingType.HeroHotel:
                break;
            // 豪怪王座
            case EBuildingType.HeroThrone:
                break;
            // 哨兵小屋
            case EBuildingType.SentryRoom:
                InitSentryRoomIconList();
                InitTroop((SentryRoom)building);
                break;
            // 怪物之巢
            case EBuildingType.Horde:
                break;
            // 门
            case EBuildingType.Door:
                // 魔法方塔
            case EBuildingType.Autoballista:
                // “臼炮”
            case EBuildingType.Cannon:
                // 魔法活力
            case EBuildingType.MagicStand:
                // 地刺
            case EBuildingType.SpikeTrap:
                // 焦油
            case EBuildingType.TarTrap:
                // 荆棘之球
            case EBuildingType.SwingingMace:
                // 杰克的开膛手
            case EBuildingType.Guillotine:
                // 车轮之刃
            case EBuildingType.CircularSaw:
                // 魔火活力
            case EBuildingType.DarkMagicStand:
                // 至超活力
            case EBuildingType.ShockStand:
                // 小土弹
            case EBuildingType.BoomBarrel:
                // 邦邦恐怖土弹
            case EBuildingType.GiantBoomBarrel:
                // 石融兽
            case EBuildingType.Gargoyle:
                // 钉尸板
            case EBuildingType.SpringTrap:
                // 邦邦圆滚滚
            case EBuildingType.RollingStone:
                // All defensive building and trap types share the same damage and defense rows.
                InitAttackAttribute((Trap)building); ;
                break;
        }

        // Rows were switched on and off above, so the table is laid out again to close the gaps.
        TableAttribute.Reposition();
    }

    /// <summary>
    /// Hides the row only when both numbers are zero. For example, 500 and 100 show "500" with
    /// "+100", 500 and 0 show "500" with an empty suffix, and 0 and 0 hide the row. It never
    /// activates the row, so callers switch it on first.
    /// </summary>
    private void SetValue(GameObject obj, int value, int addValue)
    {
        if (value == 0 && addValue == 0)
        {
            obj.SetActive(false);
            return;
        }
        else if (addValue == 0)
        {
            SetValue(obj, value + string.Empty, string.Empty);
        }
        else
        {
            SetValue(obj, value + string.Empty, "+" + addValue);
        }
    }

    /// <summary>
    /// Unlike the int overload, this one never hides the row, so "stock/capacity" text shows even
    /// at 0/0.
    /// </summary>
    private void SetValue(GameObject obj, string value, int addValue)
    {
        if (addValue == 0)
        {
            SetValue(obj, value, string.Empty);
        }
        else
        {
            SetValue(obj, value, "+" + addValue);
        }
    }

    /// <summary>
    /// The row object must have child objects named "Value" and "AddValue" that carry UILabel
    /// components.
    /// </summary>
    private void SetValue(GameObject obj, string value, string addValue)
    {
        obj.transform.FindChild("Value").GetComponent<UILabel>().text = value;
        obj.transform.FindChild("AddValue").GetComponent<UILabel>().text = addValue;
    }

    /// <summary>
    /// Takes a fraction and shows it as a percentage rounded to two decimals. For example, 0.12345
    /// gives 1234.5 + 0.5 = 1235.0, truncated to 1235, which shows as "12.35%". Zero hides the
    /// label, and both preview paths pass zero.
    /// </summary>
    private void SetEfficiencyValue(GameObject obj, float value)
    {
        if (value == 0)
        {
            obj.transform.FindChild("EfficiencyValue").gameObject.SetActive(false);
        }
        else
        {
            obj.transform.FindChild("EfficiencyValue").gameObject.SetActive(true);
            string str = (int)(value * 10000 + 0.5f) / 100f + "%";
            obj.transform.FindChild("EfficiencyValue").GetComponent<UILabel>().text = str;
        }
    }

    /// <summary>
    /// Buildings that cannot be attacked get no health row. At the top level there is no next
    /// template, so the difference stays 0 and only the current health shows.
    /// </summary>
    private void InitHeal(Building building)
    {
        if (building.FacilityTemplate.CanBeAttacked == false)
        {
            Health.SetActive(false);
            return;
        }

        Health.SetActive(true);

        int value = building.FacilityTemplate.Health;
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            FacilityTemplate nextLevel = building.FacilityTemplate.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = nextLevel.Health - value;
            }

            SetValue(Health, value, addValue);
        }
        else
        {
            SetValue(Health, value, 0);
        }
    }

    /// <summary>
    /// These overloads convert the stored amount to int and pass the building's template to the
    /// shared InitGold.
    /// </summary>
    private void InitGold(Palace palace)
    {
        InitGold((int)palace.GoldStock, palace.FacilityTemplate);
    }

    private void InitGold(Storage goldStorage)
    {
        InitGold((int)goldStorage.GoldStock, goldStorage.FacilityTemplate);
    }

    private void InitGold(Mine goldMine)
    {
        InitGold((int)(float)goldMine.GoldStock, goldMine.FacilityTemplate);
    }

    /// <summary>
    /// The preview shows the capacity and its growth and swaps the normal caption for the max
    /// caption. The info view shows stock over capacity, for example "1200/5000".
    /// </summary>
    private void InitGold(int nowValue, FacilityTemplate template)
    {
        Gold.SetActive(true);
        if (mIsUpgrade == true)
        {
            int value = template.CapacityGold;
            int addValue = 0;
            FacilityTemplate nextLevel = template.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = nextLevel.CapacityGold - value;
            }

            SetValue(Gold, value, addValue);
            TextGoldNormal.SetActive(false);
            TextGoldMax.SetActive(true);
        }
        else
        {
            SetValue(Gold, nowValue + "/" + template.CapacityGold, 0);
            TextGoldNormal.SetActive(true);
            TextGoldMax.SetActive(false);
        }
    }

    /// <summary>
    /// The current rate comes from CountProductHour. The next-level rate is rebuilt from the
    /// template as seconds per hour / ProductionTime * ProductionRate. For example, if an hour is
    /// 3600 seconds, a ProductionTime of 60 and a ProductionRate of 10 give 600, and a current rate
    /// of 500 shows "+100".
    /// </summary>
    private void InitGoldPerHour(Mine goldMine)
    {
        GoldPerHour.SetActive(true);

        int value = goldMine.CountProductHour();
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            FacilityTemplate nextLevel = goldMine.FacilityTemplate.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = (int)(CommonSettings.SecondByOneHour / nextLevel.ProductionTime * nextLevel.ProductionRate - value);
            }

            SetValue(GoldPerHour, value, addValue);
            SetEfficiencyValue(GoldPerHour, 0);
        }
        else
        {
            SetValue(GoldPerHour, value, 0);
            // The efficiency lookup receives the chosen location's Rows value plus one.
            SetEfficiencyValue(GoldPerHour, goldMine.GetMineEfficiency(GameApp.GameGui.ChoisedLocation.Rows + 1));
        }
    }

    private void InitMeat(Palace palace)
    {
        InitMeat((int)palace.MeatStock, palace.FacilityTemplate);
    }

    private void InitMeat(Storage meatStorage)
    {
        InitMeat((int)meatStorage.MeatStock, meatStorage.FacilityTemplate);
    }

    private void InitMeat(Mine meatMine)
    {
        InitMeat((int)(float)meatMine.MeatStock, meatMine.FacilityTemplate);
    }

    private void InitMeat(int nowValue, FacilityTemplate template)
    {
        Meat.SetActive(true);
        if (mIsUpgrade == true)
        {
            int value = template.CapacityMeat;
            int addValue = 0;
            FacilityTemplate nextLevel = template.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = nextLevel.CapacityMeat - value;
            }

            SetValue(Meat, value, addValue);
            TextMeatNormal.SetActive(false);
            TextMeatMax.SetActive(true);
        }
        else
        {
            SetValue(Meat, nowValue + "/" + template.CapacityMeat, 0);
            TextMeatNormal.SetActive(true);
            TextMeatMax.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike the gold version, the current rate is computed directly from the current template
    /// with the same formula used for the next level.
    /// </summary>
    private void InitMeatPerHour(Mine meatMine)
    {
        MeatPerHour.SetActive(true);

        int value = (int)(CommonSettings.SecondByOneHour / meatMine.FacilityTemplate.ProductionTime * meatMine.FacilityTemplate.ProductionRate);
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            FacilityTemplate nextLevel = meatMine.FacilityTemplate.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = (int)(CommonSettings.SecondByOneHour / nextLevel.ProductionTime * nextLevel.ProductionRate - value);
            }

            SetValue(MeatPerHour, value, addValue);
            SetEfficiencyValue(MeatPerHour, 0);
        }
        else
        {
            SetValue(MeatPerHour, value, 0);
            SetEfficiencyValue(MeatPerHour, meatMine.GetMineEfficiency(GameApp.GameGui.ChoisedLocation.Rows + 1));
        }
    }

    /// <summary>
    /// The current value is the whole town's monster population, and the maximum is the player
    /// town's total population capacity.
    /// </summary>
    private void InitTroop(Barracks barracks)
    {
        InitTroop(GameApp.GameWorld.CurrentTown.MonsterPopula, GameApp.GameWorld.PlayerTown.MaxCapacityPopulation, barracks.FacilityTemplate);
    }

    /// <summary>
    /// A sentry room counts only its own monsters against its own template capacity.
    /// </summary>
    private void InitTroop(SentryRoom sentryRoom)
    {
        InitTroop(sentryRoom.mMonstersPopula, sentryRoom.FacilityTemplate.CapacityPopulation, sentryRoom.FacilityTemplate);
    }

    /// <summary>
    /// The preview shows maxValue, but the growth is this building's template capacity difference.
    /// For barracks, the town-wide maximum is therefore paired with one building's increase.
    /// </summary>
    private void InitTroop(int nowValue, int maxValue, FacilityTemplate template)
    {
        Troop.SetActive(true);
        int value = nowValue;
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            FacilityTemplate nextLevel = template.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = nextLevel.CapacityPopulation - template.CapacityPopulation;
            }

            SetValue(Troop, maxValue, addValue);
        }
        else
        {
            SetValue(Troop, value + "/" + maxValue, 0);
        }
    }

    /// <summary>
    /// The next-level maximum comes from GameWorld.GetPointMax for the next level number, not from
    /// the template. The info view shows current points over maximum points.
    /// </summary>
    private void InitMagic(MagicRoom magicRoom)
    {
        Point.SetActive(true);

        FacilityTemplate template = magicRoom.FacilityTemplate;
        int value = magicRoom.PointMaxNumber;
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            FacilityTemplate nextLevel = template.LevelNextTemplate;
            if (nextLevel != null)
            {
                addValue = GameWorld.GetPointMax(nextLevel.Level) - value;
            }

            SetValue(Point, value, addValue);
        }
        else
        {
            SetValue(Point, magicRoom.PointNumber + "/" + value, 0);
        }
    }

    /// <summary>
    /// All four rows are switched on, then SetValue hides any row whose current value and growth
    /// are both zero.
    /// </summary>
    private void InitAttackAttribute(Trap trap)
    {
        Damage.SetActive(true);
        MagicDamage.SetActive(true);
        PhysicalDefense.SetActive(true);
        MagicDefense.SetActive(true);

        int value = trap.FacilityTemplate.Damage;
        int valueMagicDamage = trap.FacilityTemplate.MagicDamage;
        int valuePhysicalDefense = trap.FacilityTemplate.PhysicalDefense;
        int valueMagicDefense = trap.FacilityTemplate.MagicDefense;
        // For these two types the damage row shows the attack template's splash physical damage
        // instead of the direct damage, both now and at the next level.
        if (trap.FacilityTemplate.BuildType == EBuildingType.Cannon || 
            trap.FacilityTemplate.BuildType == EBuildingType.BoomBarrel)
        {
            value = trap.FacilityTemplate.AttackTemplate.SplashPhysicalDamage;
        }
        if (mIsUpgrade == true)
        {
            int addValue = 0;
            int addValueMagicDamage = 0;
            int addValuePhysicalDefense = 0;
            int addValueMagicDefense = 0;
            FacilityTemplate nextLevel = trap.FacilityTemplate.LevelNextTemplate;
            if (nextLevel != null)
            {
                if (trap.FacilityTemplate.BuildType == EBuildingType.Cannon ||
                    trap.FacilityTemplate.BuildType == EBuildingType.BoomBarrel)
                {
                    addValue = nextLevel.AttackTemplate.SplashPhysicalDamage - value;
                }
                else
                {
                    addValue = nextLevel.Damage - value;
                }
                addValueMagicDamage = nextLevel.MagicDamage - valueMagicDamage;
                addValuePhysicalDefense = nextLevel.PhysicalDefense - valuePhysicalDefense;
                addValueMagicDefense = nextLevel.MagicDefense - valueMagicDefense;

                if (trap.FacilityTemplate.BuildType == EBuildingType.Cannon)
                {
                    addValue = nextLevel.AttackTemplate.SplashPhysicalDamage - value;
                }
            }

            SetValue(Damage, value, addValue);
            SetValue(MagicDamage, valueMagicDamage, addValueMagicDamage);
            SetValue(PhysicalDefense, valuePhysicalDefense, addValuePhysicalDefense);
            SetValue(MagicDefense, valueMagicDefense, addValueMagicDefense);
        }
        else
        {
            SetValue(Damage, value, 0);
            SetValue(MagicDamage, valueMagicDamage, 0);
            SetValue(PhysicalDefense, valuePhysicalDefense, 0);
            SetValue(MagicDefense, valueMagicDefense, 0);
        }
        // Traps without an attack template keep the Target and DamageType rows that CloseAllInfo
        // hid.
        if (trap.FacilityTemplate.AttackTemplate == null)
        {
            return;
        }
        Target.SetActive(true);
        Target.transform.FindChild("Value").GetComponent<UILocalize>().SetKey(trap.FacilityTemplate.TargetTypeKey);
        DamageType.SetActive(true);
        DamageType.transform.FindChild("Value").GetComponent<UILocalize>().SetKey(trap.FacilityTemplate.AttackTemplate.DamageTypeKey);
    }

    /// <summary>
    /// The Time row is not reset here. UpdateBaseInfo and InitUpgrade control it.
    /// </summary>
    private void CloseAllInfo()
    {
        Health.SetActive(false);
        Gold.SetActive(false);
        GoldPerHour.SetActive(false);
        Meat.SetActive(false);
        MeatPerHour.SetActive(false);
        Troop.SetActive(false);
        Point.SetActive(false);

        Damage.SetActive(false);
        MagicDamage.SetActive(false);
        PhysicalDefense.SetActive(false);
        MagicDefense.SetActive(false);

        Target.SetActive(false);
        DamageType.SetActive(false);
    }

    /// <summary>
    /// Element 1 of Names and Informations is used as the localization key.
    /// </summary>
    private void InitBaseInfo()
    {
        BuildingPhoto.spriteName = mBuilding.FacilityTemplate.Face;
        Level.text = mBuilding.FacilityTemplate.Level + string.Empty;
        Name.SetKey(mBuilding.FacilityTemplate.Names[1]);
        TextInfo.SetKey(mBuilding.FacilityTemplate.Informations[1]);
    }

    /// <summary>
    /// Only the info view shows the remaining upgrade time. In the preview, the Time row keeps the
    /// full upgrade duration written by InitUpgrade.
    /// </summary>
    private void UpdateBaseInfo()
    {
        if (!mIsUpgrade)
        {
            int leftTime = mBuilding.GetFinishUpgradeLeftTime();
            if (leftTime > 0)
            {
                Time.SetActive(true);
                TimeValue.text = GameWorld.GetTimeString(leftTime);
            }
            else
            {
                Time.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroy takes effect later in the frame. Detaching first removes the icon from the table at
    /// once, so a Reposition in the same frame does not lay it out.
    /// </summary>
    private void ClearIconList()
    {
        foreach (BuildingInfoIcon meIcon in mMonsterIcons.Values)
        {
            meIcon.transform.parent = null;
            Destroy(meIcon.gameObject);
        }
        mMonsterIcons.Clear();
    }

    /// <summary>
    /// Creates one icon per monster type in the current town, showing its count. Each clone shares
    /// the model's parent and scale so the icon table lays it out like the model.
    /// </summary>
    private void InitMonsterIconList()
    {
        Dictionary<EMonsterType, int> monsterlist = GameApp.GameWorld.CurrentTown.Monsters;
        foreach (EMonsterType monsterType in monsterlist.Keys)
        {
            MonsterTemplate monsterTemplate = GameWorld.GetMonsterTemplateByType(monsterType);
            BuildingInfoIcon icon = (BuildingInfoIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
            icon.transform.parent = IconModel.transform.parent;
            icon.transform.localScale = IconModel.transform.localScale;
            icon.InitIcon(monsterTemplate.Face, monsterlist[monsterType], string.Empty);
            icon.gameObject.SetActive(true);
            mMonsterIcons.Add(monsterType, icon);
        }
        // Turns on the per-frame count refresh; a monster type new to the town rebuilds the icon
        // list on the next refresh.
        mUpdateType = UpdateIconListType.Monster;
        TableIcon.Reposition();
    }

    /// <summary>
    /// Updates the counts in place. When the town has a type with no icon yet, the whole list is
    /// rebuilt and the loop stops, because the rebuild already shows every count.
    /// </summary>
    private void UpdateMonsterIconList()
    {
        Dictionary<EMonsterType, int> monsterlist = GameApp.GameWorld.CurrentTown.Monsters;
        foreach (EMonsterType monsterType in monsterlist.Keys)
        {
            if (!mMonsterIcons.ContainsKey(monsterType))
            {
                ClearIconList();
                InitMonsterIconList();
                return;
            }
            mMonsterIcons[monsterType].UpdateNumber(monsterlist[monsterType]);
        }
    }

    /// <summary>
    /// Counts come from the sentry room's own monsters. The mode is set to None so PresentData does
    /// not overwrite them with town-wide counts.
    /// </summary>
    private void InitSentryRoomIconList()
    {
        SentryRoom sentryRoom = (SentryRoom)mBuilding;
        Dictionary<EMonsterType, int> monsterlist = sentryRoom.mMonsters;
        foreach (EMonsterType monsterType in monsterlist.Keys)
        {
            MonsterTemplate monsterTemplate = GameWorld.GetMonsterTemplateByType(monsterType);
            BuildingInfoIcon icon = (BuildingInfoIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
            icon.transform.parent = IconModel.transform.parent;
            icon.transform.localScale = IconModel.transform.localScale;
            icon.InitIcon(monsterTemplate.Face, monsterlist[monsterType], string.Empty);
            icon.UpdateNumber(monsterlist[monsterType]);
            icon.gameObject.SetActive(true);
            mMonsterIcons.Add(monsterType, icon);
        }
        mUpdateType = UpdateIconListType.None;
        TableIcon.Reposition();
    }

	/// <summary>
	/// The checks come in order. If the palace level is below UpgradeConditions, the required
	/// palace level shows. Otherwise, if the player level is below LevelCondition, the required
	/// player level shows. Only when both pass is the upgrade enabled. For example, palace 3 with
	/// UpgradeConditions 4 shows "4" and a grayed button.
	/// </summary>
	private void InitUpgrade()
	{
		UpgradeButton.gameObject.SetActive(true);

		if (GameApp.GameWorld.CurrentTown.PalaceLevel >= mBuilding.FacilityTemplate.UpgradeConditions)
		{
			if (GameApp.GameWorld.CurrentTown.PlayerLevel >= mBuilding.FacilityTemplate.LevelCondition)
			{
				UpgradeNote.SetActive(false);
				ObjNoteLevel.SetActive(false);

				ObjGetExp.SetActive(true);
				// The experience reward row is shown only when the upgrade grants a nonzero
				// amount.
				if(mBuilding.FacilityTemplate.ExperienceValue == 0)
				{
					ObjGetExp.SetActive(false);
				}
				else
				{
					ObjGetExp.SetActive(true);
					LabelGetExp.text = mBuilding.FacilityTemplate.ExperienceValue + string.Empty;
				}

				// The gray atlas may be left from an earlier show, so the normal one is set again
				// whenever the upgrade is allowed.
				UpgradeBackGround.atlas = GameGui.AtlasBack(UpgradeBackGround.atlas);
				mIsCanUpgrade = true;
			}
			else
			{
				UpgradeNote.SetActive(false);
				ObjNoteLevel.SetActive(true);

				ObjGetExp.SetActive(false);
				LabelLevel.text = mBuilding.FacilityTemplate.LevelCondition + string.Empty;
				UpgradeBackGround.atlas = GameGui.AtlasToGray(UpgradeBackGround.atlas);
				mIsCanUpgrade = false;
			}
		}
		else
		{
			UpgradeNote.SetActive(true);
			ObjNoteLevel.SetActive(false);

			ObjGetExp.SetActive(false);
			UpgradeLevel.text = mBuilding.FacilityTemplate.UpgradeConditions + string.Empty;
            UpgradeBackGround.atlas = GameGui.AtlasToGray(UpgradeBackGround.atlas);
            mIsCanUpgrade = false;
		}

        // In the preview, the Time row shows how long the upgrade takes, not the time left on a
        // running one.
        Time.SetActive(true);
		TimeValue.text = GameWorld.GetTimeString(mBuilding.FacilityTemplate.UpgradeTime);
        UpgradeCurrency.spriteName = mBuilding.FacilityTemplate.UpGradeCurrencyType.ToString();
		UpgradeValue.text = mBuilding.FacilityTemplate.UpgradeCosts + string.Empty;
        // Only the color reflects whether resources are short. mIsCanUpgrade does not depend on
        // the cost.
        if(GameWorld.IsEnoughResouce(mBuilding.FacilityTemplate.UpGradeCurrencyType, mBuilding.FacilityTemplate.UpgradeCosts))
        {
            UpgradeValue.color = Color.white;
        }
        else
        {
            UpgradeValue.color = Color.red;
        }
    }

    /// <summary>
    /// An allowed click on a Laboratory with research still running opens the crystal window
    /// instead. The window receives type 4, a crystal price derived from the remaining time, and
    /// the name of the monster or magic being researched. SureUpgrade is its callback. Other
    /// buildings start upgrading at once.
    /// </summary>
    public void OnlickUpgrade()
    {
		if (mIsCanUpgrade)
		{
			if (mBuilding.FacilityTemplate.BuildType == EBuildingType.Laboratory)
			{
				Laboratory building = (Laboratory)mBuilding;
				if (building.LevelUpTimeLeft <= 0)
				{
					GameApp.GameWorld.CurrentTown.StartUpGradeBuilding(mBuilding);
				}
				else
				{
					string strName = string.Empty;
					if (building.CurrentLevelUpMonster != null)
					{
						strName = building.CurrentLevelUpMonster.Names[1];
					}
					else if (building.CurrentLevelUpMagic != null)
					{
						strName = building.CurrentLevelUpMagic.Names[1];
					}

					XTable dataList = new XTable();
                    dataList["Type"] = 4;
                    dataList["Crystal"] = GameWorld.TimeCostCrystal(building.LevelUpTimeLeft);
                    dataList["Name"] = strName;
					GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, dataList, SureUpgrade);
				}
			}
			else
			{
				GameApp.GameWorld.CurrentTown.StartUpGradeBuilding(mBuilding);
			}
		}
	}

	/// <summary>
	/// Called back from the crystal window. The upgrade starts only if LevelUpNow reports success;
	/// otherwise the window for getting crystals opens.
	/// </summary>
	private void SureUpgrade()
	{
		Laboratory building = (Laboratory)mBuilding;
		if (building.LevelUpNow())
		{
			GameApp.GameWorld.CurrentTown.StartUpGradeBuilding(mBuilding);
		}
		else
		{
			GameApp.GameGui.OpenUI(EUiPanel.WindowGetCrystal);
		}
	}
}
