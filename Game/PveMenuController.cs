/*
 * Drives the PVE menu panel. Start wires the buttons, and BeforeShow registers the panel and sets
 * up the castle-intrude entry. PresentData copies the player town's level, experience, crystals,
 * meat, gold, first-pay timer, hearts and search cost into the widgets. Two fields remember the
 * last heart count and palace level, so the heart icons and the search cost are rebuilt only when
 * those change. The attack button runs a chain of checks (the NGController flag, the shield, then
 * gold) before SureFind, which checks for fighters and opens the curtain that starts a match.
 */
using UnityEngine;

public class PveMenuController : GuiController
{
    // Logic
    private SecureInt mBeforHearNumber = -1;      // 上一次玩家体力数量
    /// <summary>
    /// Palace level that mCostValue was computed for. It starts at 0, so a town above level 0
    /// triggers the first cost computation.
    /// </summary>
    private int mCurrentLevel;
    private int mCostValue;

    // Cache
    public UISlider ExpSlider;                   // 经验条
    public UILabel ExpValue;                    // 经验
    public UILabel ExpMaxValue;                 // 最大经验
    public UILabel Level;                       // 玩家等级
    public UILabel PlayerName;                  // 玩家姓名
    public UILabel MedalValue;                  // 获取奖章
    public UILabel CrystalValue;                // 钻石数量


    public UISlider GoldSlider;                 // 金条
    public UILabel GoldValue;                   // 金币值
    public UISlider MeatSlider;                 // 肉条
    public UILabel MeatValue;                   // 血值
    public UIButton ButtonCrystalBackground;    // 钻石背景
    public UIButton ButtonCrystalAdd;           // 增加钻石

    public UILabel GoldMaxValue;                // 最大金币
    public UILabel GoldPerHourValue;            // 每小时增长金币
    public UILabel MeatMaxValue;                // 最大血值
    public UILabel MeatPerHourValue;            // 每小时增长血值
    public UILabel FirstPayTimeLeft;            // 首冲剩余时间

    // Main
    public UIButton ButtonBackHome;             // 回家
    public UIButton ButtonFindNew;              // 查找
    public UIButton ButtonFriends;              // 排行
    public UIButton ButtonAddHeart;             // 购买体力
    public UILabel ExtraHeart;                  // 额外心 >5心
    public UILabel TextMax;                     // 已满
    public UILabel TimeLeft;                    // 倒计时
    public GameObject Heart_1;                  // 心1
    public GameObject Heart_2;                  // 心2
    public GameObject Heart_3;                  // 心3
    public GameObject Heart_4;                  // 心4
    public GameObject Heart_5;                  // 心5

    // BattleEntry
    public UIButton ButtonCastleIntrude;        // 领地入侵
    public UILabel LabelCastleIntrudeTimeLeft;  // 领地入侵剩余时间
    public UILabel LabelCastleIntrudeLevel;     // 领地入侵上一次挑战的关卡
    public UIButton ButtonAttack;               // 攻击
    public UILabel LabelCostValue;              // 攻击查找花费

    private void Start()
    {
        // 钻石
        ButtonCrystalBackground.onClick.Add(new EventDelegate(OnclickCrystal));
        ButtonCrystalAdd.onClick.Add(new EventDelegate(OnclickCrystal));

        // 回家
        ButtonBackHome.onClick.Add(new EventDelegate(OnclickBackHome));

        // 查找
        ButtonFindNew.onClick.Add(new EventDelegate(OnclickFindNew));

        // 好友
        ButtonFriends.onClick.Add(new EventDelegate(OnclickFriends));

        // 领地入侵
        ButtonCastleIntrude.onClick.Add(new EventDelegate(OnclickCastleIntrude));

        // 攻击
        ButtonAttack.onClick.Add(new EventDelegate(OnclickAttack));
    }
    /// <summary>
    /// The castle-intrude button and its level label are set only here, once per show. Its
    /// countdown is refreshed in PresentData and only while the event is open.
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

        ButtonCastleIntrude.gameObject.SetActive(GameApp.ActivitiesSystem.CastleIntrude.mIsOpen);
        LabelCastleIntrudeLevel.text = "Level " + GameApp.ActivitiesSystem.CastleIntrude.mCurrentLevel;
    }
    public override void PresentData(float elapsed)
    {
        Town town = GameApp.GameWorld.PlayerTown;
        if (town == null)
            return;

        // 玩家等级
        Level.text = town.PlayerLevel + "";
        // Experience fill is current experience over the amount needed at this level; for example,
        // 300 of 1200 gives 0.25. The same amount is shown as the max label.
        ExpSlider.value = (float)town.ExpNumber / (float)GameWorld.GetExpMaxByLevelUp(town.PlayerLevel);
        ExpValue.text = town.ExpNumber + "";
        PlayerName.text = town.NickName;
        MedalValue.text = town.Medal + "";
        ExpMaxValue.text = GameWorld.GetExpMaxByLevelUp(town.PlayerLevel) + "";

        // 钻石资源
        NumberTrance currentCrystal = CrystalValue.transform.parent.GetComponent<NumberTrance>();
        if (currentCrystal == null) 
        {
            CrystalValue.text = town.CrystalNumber + "";
        }else{
            if (currentCrystal.mLabelIsTrance == false) 
            {
                currentCrystal.SetLabel(town.CrystalNumber);
            }
        }

        // 血+金币资源
        NumberTrance currentMeat = MeatValue.transform.parent.GetComponent<NumberTrance>();
        if (currentMeat == null) 
        {
            MeatSlider.value = (float)town.MeatStockTotal / (float)town.MeatMax;
            MeatValue.text = town.MeatStockTotal + "";
        }else{
            if (currentMeat.mLabelIsTrance == false) 
            {
                currentMeat.SetLabel(town.MeatStockTotal);
                currentMeat.SetSlider((float)town.MeatStockTotal / (float)town.MeatMax);
            }
        }
        NumberTrance currentGold = GoldValue.transform.parent.GetComponent<NumberTrance>();
        if (currentGold == null) 
        {
            GoldSlider.value = (float)town.GoldStockTotal / (float)town.GoldMax;
            GoldValue.text = town.GoldStockTotal + "";
        }else{
            if (currentGold.mLabelIsTrance == false) 
            {
                currentGold.SetSlider((float)town.GoldStockTotal / (float)town.GoldMax);
                currentGold.SetLabel(town.GoldStockTotal);
            }
        }
        GoldMaxValue.text = town.GoldMax + "";
        GoldPerHourValue.text = town.ProductGoldHour + "";
        MeatMaxValue.text = town.MeatMax + "";
        MeatPerHourValue.text = town.ProductMeatHour + "";

        // 首冲
        if (GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft > 0)
        {
	        FirstPayTimeLeft.parent.gameObject.SetActive(true);
            FirstPayTimeLeft.text = GameWorld.GetTimeString((int)GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft);
        }
        else
        {
			FirstPayTimeLeft.parent.gameObject.SetActive(false);
        }

        // 体力
        if (town.HeartNumber > CommonSettings.HeartMax)
        {
            ExtraHeart.gameObject.SetActive(true);
            TextMax.gameObject.SetActive(false);
            TimeLeft.gameObject.SetActive(false);
            ExtraHeart.text = " +" + (town.HeartNumber - CommonSettings.HeartMax);
        }
        else
        {
            if (town.HeartNumber == CommonSettings.HeartMax)
            {
                ExtraHeart.gameObject.SetActive(false);
                TextMax.gameObject.SetActive(true);
                TimeLeft.gameObject.SetActive(false);
            }
            else
            {
                ExtraHeart.gameObject.SetActive(false);
                TextMax.gameObject.SetActive(false);
                TimeLeft.gameObject.SetActive(true);
                TimeLeft.text = GameWorld.GetTimeString((int)town.mHeartTimeLeft);
            }
        }
        // Heart icons are toggled only when the count has changed since the last call; the count
        // is then stored for the next comparison.
        if (mBeforHearNumber != town.HeartNumber)
        {
            InitHeart(town.HeartNumber);
        }
        mBeforHearNumber = town.HeartNumber;

        //CastleIntrude
        if (GameApp.ActivitiesSystem.CastleIntrude.mIsOpen) 
        {
            LabelCastleIntrudeTimeLeft.text = GameWorld.GetTimeString(GameApp.ActivitiesSystem.CastleIntrude.mRemainingTime);
        }

        // Attack
        if (mCurrentLevel != GameApp.GameWorld.PlayerTown.PalaceLevel) 
        {
            mCurrentLevel = GameApp.GameWorld.PlayerTown.PalaceLevel;
            
            int value = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
            LabelCostValue.text = value + "";
            mCostValue = value;
        }
        LabelCostValue.color = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Gold, mCostValue) ? Color.white : Color.red;
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }
    
    /// <summary>
    /// Shows the first number hearts and hides the rest. For example, 3 turns Heart_1 to Heart_3 on
    /// and Heart_4 and Heart_5 off; 5 or more shows all five, and 0 or less hides all.
    /// </summary>
    private void InitHeart(int number)
    {
        if (number >= 5)
        {
            Heart_5.SetActive(true);
        }
        else
        {
            Heart_5.SetActive(false);
        }
        if (number >= 4)
        {
            Heart_4.SetActive(true);
        }
        else
        {
            Heart_4.SetActive(false);
        }
        if (number >= 3)
        {
            Heart_3.SetActive(true);
        }
        else
        {
            Heart_3.SetActive(false);
        }
        if (number >= 2)
        {
            Heart_2.SetActive(true);
        }
        else
        {
            Heart_2.SetActive(false);
        }
        if (number >= 1)
        {
            Heart_1.SetActive(true);
        }
        else
        {
            Heart_1.SetActive(false);
        }
    }
    private void OnclickCrystal()
    {
        GameApp.GameGui.OpenUI(EUiPanel.ShopCrystal);
    }
    /// <summary>
    /// Swaps this panel for the main menu, hides the PVE level through PveLevelManager, then opens
    /// the dynamic panel.
    /// </summary>
    private void OnclickBackHome()
    {
        GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
        GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
        PveLevelManager.Instances.HidePveLevel();
		GameApp.GameGui.OpenDynamicPanel();
    }
	
    // 查找
    private void OnclickFindNew()
    {
        PveLevelManager.Instances.CameraToCurrentProcess();
    } 
	
    // 好友
    private void OnclickFriends()
    {
        // RankController's BeforeShow reads this Type value to pick its starting tab.
        XTable f = new XTable();
        f["Type"] = (int)RankType.FriendRank;
        GameApp.GameGui.OpenUI(EUiPanel.Rank, f);
    }

    // 领地入侵
    private void OnclickCastleIntrude() 
    {
        // With a monster population of 0 and an empty battle-hero list, the no-monster window
        // opens instead of the event. SureFind applies the same test.
        if (GameApp.GameWorld.PlayerTown.MonsterPopula == 0 && GameApp.GameWorld.PlayerTown.GetBattleHero().Count == 0) 
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowNoMonster);
        }else{
            GameApp.ActivitiesSystem.CastleIntrude.OnEnterCastleIntrude();
        }
    }

    // 攻击--查找匹配
    private void OnclickAttack()
    {
        if (NGController.mIsNGing)
            return;
        // While ProtectStartTime is non-zero, the shield window opens with OnclickAttack as its
        // callback, so if the window calls it back, every check here runs again from the top.
        if (GameApp.GameWorld.PlayerTown.ProtectStartTime != 0) 
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowShieldIsActive, null, OnclickAttack);
            return;
        }
        // The cost is recomputed here rather than read from mCostValue, so it follows the current
        // palace level even before PresentData has refreshed.
        int value = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
        if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Gold, value))
        {
            SureFind();
        }
        else
        {
            // When gold is short, the crystal window gets the request as an XTable, with Number
            // taken from ResourcesDvalue for gold and this cost. SureFind is passed as the
            // callback that continues the search.
            XTable t = new XTable();
            t["Type"]           = (int)BuyCrystalType.StockNotEnough;
            t["CurrencyType"]   = (int)ECurrencyType.Gold;
            t["Name"]           = "";
            t["Number"]         = GameApp.GameWorld.PlayerTown.ResourcesDvalue(ECurrencyType.Gold, value);
            t["Action"]         = (int)RechargeSuccessAction.BuyGold;
            t["TemplateId"]     = 0;
            GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, t, SureFind);
        }
    }
    /// <summary>
    /// Last step of the attack path, reached directly when gold suffices or as the crystal window's
    /// callback. It opens the BattleMatch curtain only if the town has monsters or battle heroes.
    /// </summary>
    private void SureFind() 
    {
        if (GameApp.GameWorld.PlayerTown.MonsterPopula == 0 && GameApp.GameWorld.PlayerTown.GetBattleHero().Count == 0) 
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowNoMonster);
        }else{
            XTable t            = new XTable();
            t["BattleType"]     = (int)NextScene.BattleMatch;
            GameApp.GameGui.OpenUI(EUiPanel.Curtain, t);
        }
    }
}
