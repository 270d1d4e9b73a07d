/*
 * Runs the build menu, which lists resource, army and defense buildings under three tabs. On the
 * first show it clones one item per build template from the matching tab's model. Every show then
 * reprices each item, greys out items at their cap with a tip naming the palace level that raises
 * the cap, and shows new-building badges per item and as per-tab totals. The tab is reset to
 * resources unless the tutorial is running, in which case the tutorial's tab is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildController : GuiController
{
    public enum BuildType
    {
        Resource = 0,
        Amy,
        Defense,
        None = -1
    }

    public UIToggle ResourcesPanel = null;
    public ItemAnimation ResourcesItem = null;
    public GameObject ResourcesNews = null;
    public UILabel ResourcesNewsValue = null;

    public UIToggle AmyPanel = null;
    public ItemAnimation ArmyItem = null;
    public GameObject ArmyNews = null;
    public UILabel ArmyNewsValue = null;

    public UIToggle DefensePanel = null;
    public ItemAnimation DefensesItem = null;
    public GameObject DefensesNews = null;
    public UILabel DefensesNewsValue = null;

    /// <summary>
    /// Created lazily by InitBuildInfoes on the first show and kept afterwards; null means the
    /// clones do not exist yet.
    /// </summary>
    private List<ItemAnimation> mItems;

    private BuildType mBuilType = BuildType.Resource;

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        mBuilType = BuildType.Resource;
        if (mItems == null)
        {
            InitBuildInfoes();
        }

        Town town = GameApp.GameWorld.CurrentTown;

        UpdateNews();
        foreach (var item in mItems)
        {
            FacilityTemplate facilityTempalte = FacilityTemplate.GetTemplate(item.BuildTemplate.Building);
            if (facilityTempalte.BuildType == EBuildingType.Worker)
            {
                int count = (int)town.WorkerMaxNumber;
                // The scripted WorkerHurtCrystal function computes worker prices from the current
                // worker cap and the base price; the result must be a boxed double for this cast.
                double price = (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), count, item.BuildTemplate.Price);
                item.PriceValue.text = "" + price;

                // The affordability check truncates the price to int, so a price of 12.7 is tested
                // as 12.
                if (GameApp.GameWorld.CurrentTown.IsEnoughCurrency(item.BuildTemplate.CurrencyType, (int)price))
                {
                    item.PriceValue.color = Color.white;
                }
                else
                {
                    item.PriceValue.color = Color.red;
                }
            }
            else
            {
                item.PriceValue.text = "" + item.BuildTemplate.Price;

                if (GameApp.GameWorld.CurrentTown.IsEnoughCurrency(item.BuildTemplate.CurrencyType, item.BuildTemplate.Price))
                {
                    item.PriceValue.color = Color.white;
                }
                else
                {
                    item.PriceValue.color = Color.red;
                }
            }
            int facilityNumber = town.GetFaiclityNumber(facilityTempalte);
            int maxNumber = GetFacilityMaxNumber(town.PalaceLevel, item.BuildTemplate);
            item.Bulit.text = facilityNumber + "/" + maxNumber;
            // At or above the cap, GetFacilityNextLevel picks the tip: Max when no higher cap
            // exists, UnLock when none are built yet, otherwise Build, each with that level.
            if (facilityNumber >= maxNumber)
            {
                item.IsGray = true;
                item.SetAtlasGray();
				int nextLevel = GetFacilityNextLevel(town.PalaceLevel, item.BuildTemplate);
				if(nextLevel == town.PalaceLevel)				
				{ 
                    item.SetTips(ItemAnimation.TipsType.Max, nextLevel);
                }
				else if( facilityNumber == 0)
                {
					item.SetTips(ItemAnimation.TipsType.UnLock, nextLevel);
				}
				else
				{
					item.SetTips(ItemAnimation.TipsType.Build, nextLevel);
				}
            }
            else
            {
                item.IsGray = false;
                item.SetAtlasNormal();
                item.SetTips(ItemAnimation.TipsType.Normal, town.PalaceLevel);
            }
            // Items with a pending new-building entry show a badge and have mIsActive cleared.
            if (town.mBuildNews.ContainsKey(item.BuildTemplate))
            {
                item.News.SetActive(true);
                item.mIsActive = false;
            }
            else
            {
                item.News.SetActive(false);
            }
        }

        // The tutorial can require a specific tab, which overrides the reset to Resource made at
        // the top.
        if (NGController.mIsNGing)
        {
            mBuilType = GameApp.msInstance.gameObject.GetComponent<NGController>().mBuildType;
        }
        
        InitPanel();
    }


    public override void PresentData(float elapsed)
    {
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    private void InitBuildInfoes()
    {
        Town town = GameApp.GameWorld.CurrentTown;
        int i = 1;
        mItems = new List<ItemAnimation>();
        foreach (BuildTemplate buildTemplate in BuildTemplate.msTemplates.Values)
        {
            FacilityTemplate facilityTempalte = FacilityTemplate.GetTemplate(buildTemplate.Building);

            ItemAnimation item = null;
            // BuildCase 1, 2 and 3 pick the resources, army and defense models; every template
            // must use one of these, because item is used unconditionally below.
            switch (buildTemplate.BuildCase)
            {
                case 2:
                    item = (ItemAnimation)Instantiate(ArmyItem, ArmyItem.transform.position, Quaternion.identity);
                    item.transform.parent = ArmyItem.transform.parent;
                    item.transform.localScale = ArmyItem.transform.localScale;
                    mItems.Add(item);
                    break;
                case 3:
                    item = (ItemAnimation)Instantiate(DefensesItem, DefensesItem.transform.position, Quaternion.identity);
                    item.gameObject.transform.parent = DefensesItem.gameObject.transform.parent;
                    item.transform.localScale = DefensesItem.transform.localScale;
                    mItems.Add(item);
                    break;
                case 1:
                    item = (ItemAnimation)Instantiate(ResourcesItem, ResourcesItem.transform.position, Quaternion.identity);
                    item.gameObject.transform.parent = ResourcesItem.gameObject.transform.parent;
                    item.transform.localScale = ResourcesItem.transform.localScale;
                    mItems.Add(item);
                    break;
            }

            // The running index prefix gives each clone a distinct name that follows template
            // iteration order.
            item.name = (i++) + item.name;            
            item.Bulit.text = town.GetFaiclityNumber(facilityTempalte) + "/" + GetFacilityMaxNumber(town.PalaceLevel, buildTemplate);
            item.BulitTime.text = GameWorld.GetTimeString(facilityTempalte.UpgradeTime);
            item.Currency.spriteName = facilityTempalte.UpGradeCurrencyType.ToString();
            // Name and description keys are read from index 1 of the facility's lists.
            item.Name.SetKey(facilityTempalte.Names[1]);
            item.Photo.spriteName = buildTemplate.Icon;
            if (facilityTempalte.BuildType == EBuildingType.Worker)
            {
                int count = (int)town.WorkerMaxNumber;
                double price = (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), count, buildTemplate.Price);
                item.PriceValue.text = "" + price;
            }
            else
            {
                item.PriceValue.text = "" + buildTemplate.Price;
            }
            item.InfoLabel.SetKey(facilityTempalte.Informations[1]);
            item.InfoName.SetKey(facilityTempalte.Names[1]);

            item.BuildTemplate = buildTemplate;
        }

        // The models are hidden only after cloning, so the clones copy an active state.
        ArmyItem.gameObject.SetActive(false);
        DefensesItem.gameObject.SetActive(false);
        ResourcesItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sums pending new-building counts per category and ignores BuildCase values outside 1–3; a
    /// tab badge shows only when its sum is above 0.
    /// </summary>
    void UpdateNews()
    {
        Town town = GameApp.GameWorld.CurrentTown;

        int resourcesNew = 0;
        int armyNew = 0;
        int defenseNew = 0;

        foreach (BuildTemplate bt in town.mBuildNews.Keys)
        {
            switch (bt.BuildCase)
            {
                case 1:
                    resourcesNew += town.mBuildNews[bt];
                    break;
                case 2:
                    armyNew += town.mBuildNews[bt];
                    break;
                case 3:
                    defenseNew += town.mBuildNews[bt];
                    break;

            }
        }
        if (resourcesNew > 0)
        {
            ResourcesNews.SetActive(true);
            ResourcesNewsValue.text = "" + resourcesNew;
        }
        else
            ResourcesNews.SetActive(false);

        if (armyNew > 0)
        {
            ArmyNews.SetActive(true);
            ArmyNewsValue.text = "" + armyNew;
        }
        else
            ArmyNews.SetActive(false);


        if (defenseNew > 0)
        {
            DefensesNews.SetActive(true);
            DefensesNewsValue.text = "" + defenseNew;
        }
        else
            DefensesNews.SetActive(false);

    }

    void InitPanel()
    {

        // Exactly one tab toggle is switched on; None or any other value leaves the toggles as
        // they were.
        switch (mBuilType)
        {
            case BuildType.Resource:
                ResourcesPanel.Set(true);
                AmyPanel.Set(false);
                DefensePanel.Set(false);
                break;
            case BuildType.Amy:
                ResourcesPanel.Set(false);
                AmyPanel.Set(true);
                DefensePanel.Set(false);
                break;
            case BuildType.Defense:
                ResourcesPanel.Set(false);
                AmyPanel.Set(false);
                DefensePanel.Set(true);
                break;
        }
    }

    /// <summary>
    /// NumberMaxs holds caps indexed by palace level minus one, and a level outside the list falls
    /// back to the last cap. With [1, 2, 3], level 2 gives 2 and level 5 gives 3. The list must not
    /// be empty.
    /// </summary>
    public int GetFacilityMaxNumber(int palaceLevel, BuildTemplate buildTemplate)
    {
        if (palaceLevel - 1 >= 0 && palaceLevel - 1 < buildTemplate.NumberMaxs.Count)
            return buildTemplate.NumberMaxs[palaceLevel - 1];
        else
            return buildTemplate.NumberMaxs[buildTemplate.NumberMaxs.Count - 1];
    }
	public int GetFacilityNextLevel(int palaceLevel, BuildTemplate buildTemplate)
	{
		// The current cap uses the same fallback as GetFacilityMaxNumber; palaceLevel must be at
		// least 1.
		int max = GetFacilityMaxNumber(palaceLevel, buildTemplate);
		int next = palaceLevel;
		// Scans upward from the current level for the first cap above the current one and returns
		// its 1-based level, or palaceLevel when there is none. With [0, 1, 1, 2] at level 2 the
		// cap is 1 and the result is 4.
		for(int i = palaceLevel - 1; i < buildTemplate.NumberMaxs.Count;i++)	
		{
			if(buildTemplate.NumberMaxs[i] > max)
			{
				next = i + 1;
				break;
			}
		}
		return next;
	}
}
