/*
 * Drives the on-screen combat panel through three phases: Ready, Fighting and Finish. BeforeShow
 * builds the HUD for the current battle type. The Fight and Finish stages of GameApp.BattleSystem
 * then call OnStart and OnFinish, which move the phase on. PresentData is called each frame and
 * sends work to a per-type update that refreshes timers, the completeness bar, stars, loot
 * figures, magic points and enemy waves. Unit, hero and magic icons are cloned from hidden models,
 * and every click goes to OnclickButtonIcon. Rules from the NPC manager can lock icons, and the
 * go-home and next buttons either leave the battle or start a new match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CombatController : GuiController
{
    //顶部
    public UILabel PlayerName;
    public UILabel Level;
    public UILabel GoldValue;
    public UILabel MeatValue;
    public UILabel MedalValue;
    public UILabel MedalLoseValue;
    //左上方的倒计时slider
    public UISlider TimeSlider;
    //计时显示标签
    public UILabel TextBattleTime;
    public UILabel TextReadyTime;
    public UILabel Time;

    //战斗中显示部分
    public GameObject TopLeft;
    public GameObject ObjTextGetResource;
    //准备中显示
    public GameObject TopRight;
    //战斗资源
    public UISlider GoldMySlider;
    public UILabel GoldMyValue;
    public UISlider MeatMySlider;
    public UILabel MeatMyValue;
    public UIButton ButtonNext;
    public UILabel NextValue;
    public GameObject Soldier;
    public GameObject Magic;
    public UISlider AttackProgress;
    //战斗提示
    public GameObject TipsModel;
    public Animation OneWaveEnemy;
    public Animation FinalWaveEnemy;
    public UILabel LabelMonsterMax;
    //战斗过程刷兵计算
    List<HandfulNpc> mHandfulNpcs;
    List<float> mTips;
    /// <summary>
    /// Stays false until OnlickAttack, so UpdateNPCFighting does not tick the NPC groups before the
    /// player presses attack.
    /// </summary>
    bool mIsCanSendMonster = false;
    /// <summary>
    /// Cached on first use in UpdateNPCFighting and cleared in ShowCombatEnd, so a later battle
    /// looks the stage up again.
    /// </summary>
    BattleStage mFightingStage;
    List<GameObject> mTipsObj = new List<GameObject>();
    /// <summary>
    /// Time of the last spawn over all NPC groups, used as the 100% mark for AttackProgress and for
    /// tip marker positions.
    /// </summary>
    float mSentMonsterLastTime;
    /// <summary>
    /// Last seen creature cap in NpcAttack battles; UpdateNPCAttackFighting compares it with the
    /// settlement's value to catch the moment the cap reaches zero.
    /// </summary>
    int mMonsterMax = 0;
    //第一排结构
    public UIButton ButtonAttack;
    public UIButton ButtonGoHome;
    //进度条
    public GameObject CombatProgress;
    public UILabel ProgressValue;
    public UISprite ProgressStar1;
    public UISprite ProgressStar2;
    public UISprite ProgressStar3;
    public UISlider PalaceBlood;
    ///战斗中单位选择
    public UITable TableIcons;
    public CombatButtonIcon CombatButtonIconModel;
    public UITable TableMagics;
    public CombatMagicIcon CombatMagicIconModel;
    public UILabel MagicPoints;
    public CombatButtonHeroIcon CombatButtonHeroIconModel;

    /// <summary>
    /// Live clones of the icon models, destroyed and rebuilt by InitReadyCombatUnitIcon and
    /// InitReadyCombatMagicIcon each time those run.
    /// </summary>
    private List<CombatButtonIcon> ButtonIcons = new List<CombatButtonIcon>();
    private List<CombatButtonHeroIcon> ButtonHeroIcons = new List<CombatButtonHeroIcon>();
    private List<CombatMagicIcon> MagicIcons = new List<CombatMagicIcon>();

    // 数据
    private Town mDefenseTown;
    private BattleSettlement mBattleSettlement;
    private ECombatState mCombatState;
    /// <summary>
    /// Stars currently shown, so that UpdateStar animates only the difference from the settlement's
    /// StarGrade.
    /// </summary>
    private int mStarNumber;
    /// <summary>
    /// Guards the one-time star-out animation once the settlement is marked as quit.
    /// </summary>
    private bool mIsPlayQuit;
    public GameObject ReplayIcon;
    /// <summary>
    /// Buildings whose AttackTarget health sets the loot figures; filled only for Online and
    /// NGAttack battles.
    /// </summary>
    private List<AttackTarget> mAttackTargets = new List<AttackTarget>();
    /// <summary>
    /// Seconds between progress saves in Online fights; mSaveServerTimeLeft counts down to the next
    /// save and is set to 5 in InitReady, so the first save comes sooner.
    /// </summary>
    int mSaveServerTime = 30;
    /// <summary>
    /// Player stock and capacity, taken once at ready time; UpdateResourceAmount adds the loot
    /// still left in targets on top of the stock without changing it.
    /// </summary>
    private int mMeatMyValue;
    private int mMeatMyValueMax;
    private int mGoldMyValue;
    private int mGoldMyValueMax;
    private float mSaveServerTimeLeft;

    /// <summary>
    /// Phase of this panel; PresentData chooses its per-frame work from it.
    /// </summary>
    private enum ECombatState
    {
        Ready,
        Fighting,
        Finish
    }

    /// <summary>
    /// Hooks stage events once per component; OnStart and OnFinish stay subscribed after that.
    /// </summary>
    private void Start()
    {
        ButtonGoHome.onClick.Add(new EventDelegate(OnlickGoHome));
        ButtonAttack.onClick.Add(new EventDelegate(OnlickAttack));
        ButtonNext.onClick.Add(new EventDelegate(OnclickNext));

        GameApp.BattleSystem.FindStage(BattleStageNames.Fight).OnInit += OnStart;
        GameApp.BattleSystem.FindStage(BattleStageNames.Finish).OnInit += OnFinish;
    }

    /// <summary>
    /// Resets per-battle state and builds the ready layout. The Type attribute is checked last, so
    /// a value of 1 hides the next button even after InitReadyOnlineInfo has shown it.
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(this.gameObject);

        GameApp.PlayMusic("Music_Combat_planning", true);

        if (!NGController.mIsNGing)
            ButtonGoHome.gameObject.SetActive(true);

        CombatButtonIconModel.gameObject.SetActive(false);
        CombatMagicIconModel.gameObject.SetActive(false);
        CombatButtonHeroIconModel.gameObject.SetActive(false);

        mDefenseTown = GameApp.GameWorld.CurrentTown;
        // Read from the player town for every battle type, while mDefenseTown is the town being
        // shown.
        mBattleSettlement = GameApp.GameWorld.PlayerTown.BattleSettlement;
        mIsCanSendMonster = false;
        mIsPlayQuit = false;
        mStarNumber = 0;
        InitReady();
        if (GameApp.GameWorld.CurrentTown.mPrefabStar != null)
            GameApp.GameWorld.CurrentTown.mPrefabStar.SetActive(false);
        if (Attribute.Contains("Type"))
        {
            int battleType = Attribute.Int("Type");
            if (battleType == 1)
                ButtonNext.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// In Ready, only Online, NGAttack and CastleIntrude have a countdown to refresh. In Fighting,
    /// NGDefense and NpcDefense use the wave update, and every other type, NpcAttack and Replay
    /// included, falls to UpdateNPCAttackFighting.
    /// </summary>
    public override void PresentData(float elapsed)
    {
        switch (mCombatState)
        {
            case ECombatState.Ready:
                if (mBattleSettlement.BattleType == EBattleType.Online || mBattleSettlement.BattleType == EBattleType.NGAttack || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
                    UpdateReady();
                break;
            case ECombatState.Fighting:
                if (mBattleSettlement.BattleType == EBattleType.Online || mBattleSettlement.BattleType == EBattleType.NGAttack || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
                    UpdateFighting();
                else if (mBattleSettlement.BattleType == EBattleType.NGDefense || mBattleSettlement.BattleType == EBattleType.NpcDefense)
                    UpdateNPCFighting();
                else
                    UpdateNPCAttackFighting();
                break;
            case ECombatState.Finish:
                break;
            default:
                break;
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(this.gameObject);
        ProgressStar1.gameObject.SetActive(true);
        ProgressStar2.gameObject.SetActive(true);
        ProgressStar3.gameObject.SetActive(true);
    }

    /// <summary>
    /// A settlement cap of -1 means there is no creature limit; only the NpcAttack setup below can
    /// replace it with a rule value.
    /// </summary>
    private void InitReady()
    {
        mBattleSettlement.mMonsterMax = -1;
        mCombatState = ECombatState.Ready;
        switch (mBattleSettlement.BattleType)
        {
            case EBattleType.Online:
            case EBattleType.NGAttack:
                InitReadyOnlineInfo();
                break;
            case EBattleType.CastleIntrude:
                InitReadyCastleIntrudeInfo();
                break;
            case EBattleType.NpcDefense:
            case EBattleType.NGDefense:
                InitReadyNpcInfo();
                break;
            case EBattleType.Replay:
            	break;
			case EBattleType.NpcAttack:
                InitReadyNpcAttackInfo();
            	break;
            default:
                break;
        }

        mSaveServerTimeLeft = 5;
    }

	/// <summary>
	/// Builds the NpcAttack layout: no timer, no loot sliders and no stars. Icons must exist before
	/// the level's rules run, because the rules lock matching icons.
	/// </summary>
	private void InitReadyNpcAttackInfo()
    {
        PlayerName.text = mDefenseTown.NickName;
        Level.text = mDefenseTown.PlayerLevel + string.Empty;

        Soldier.SetActive(true);

        ReplayIcon.SetActive(false);

        TimeSlider.gameObject.SetActive(false);

        ButtonAttack.gameObject.SetActive(false);

        ButtonNext.gameObject.SetActive(false);

        AttackProgress.gameObject.SetActive(true);

		CombatProgress.SetActive(false);

        LabelMonsterMax.parent.gameObject.SetActive(false);

		//星星进度条
		ProgressStar1.gameObject.SetActive(false);
		ProgressStar2.gameObject.SetActive(false);
		ProgressStar3.gameObject.SetActive(false);

        TopLeft.SetActive(false);
        TopRight.SetActive(true);

        GoldMySlider.gameObject.SetActive(false);
        MeatMySlider.gameObject.SetActive(false);

        ReplayIcon.SetActive(false);

        InitReadyCombatUnitIcon();
        InitReadyCombatMagicIcon();

		// Each rule's Values are enum numbers: the cap count for NumberMax (only Values[0] is
		// read), and for the No* rules the hero, magic or creature types whose icons are locked.
		LevelTemplate npcSetting = GameApp.GameWorld.PlayerTown.mNpcManager.mCurrentLevel;
		List<Rule> rules = NpcManager.GetRulesDic( npcSetting.TemplateID);
        foreach (var rule in rules)
        {
            switch (rule.AttackRuleType)
            {
                case NpcAttackRuleType.NumberMax:
                    LabelMonsterMax.parent.gameObject.SetActive(true);
                    mBattleSettlement.mMonsterMax = rule.Values[0];
                    mMonsterMax = mBattleSettlement.mMonsterMax;
                    LabelMonsterMax.text = mMonsterMax + string.Empty;
                    break;
                case NpcAttackRuleType.NoHero:
                    List<EHeroType> heroTypeList = new List<EHeroType>();
                    foreach (var heroType in rule.Values)
                        heroTypeList.Add((EHeroType)heroType);
                    foreach (var button in ButtonHeroIcons)
                    {
                        if (heroTypeList.Contains(button.mHero.MonsterTemplate.HeroType))
                            button.SetLock(true);
                    }
                    break;
                case NpcAttackRuleType.NoMagic:
                    List<EMagicType> magicTypeList = new List<EMagicType>();
                    foreach (var magicType in rule.Values)
                        magicTypeList.Add((EMagicType)magicType);
                    foreach (var icon in MagicIcons)
                    {
                        if (magicTypeList.Contains(icon.mMagicTemplate.MagicType))
                            icon.SetLock(true);
                    }
                    break;
                case NpcAttackRuleType.NoMonster:
                    List<EMonsterType> monsterTypeList = new List<EMonsterType>();
                    foreach (var monsterType in rule.Values)
                        monsterTypeList.Add((EMonsterType)monsterType);
                    foreach (var icon in ButtonIcons)
                    {
                        if (monsterTypeList.Contains(icon.mMonster.MonsterTemplate.MonsterType))
                            icon.SetLock(true);
                    }
                    break;
            }
        }
        // The count is added up only from creature icons that the rules above have left unlocked.
        GameApp.BattleSystem.Assist.mCanSendMonsterCount = 0;
        foreach (var icon in ButtonIcons)
        {
            if (!icon.mIsLock)
            {
                GameApp.BattleSystem.Assist.mCanSendMonsterCount += icon.mMonster.Count;
                Debug.Log("Add:"+icon.mMonster.Count);
            }
        }

        // Runs after the locks, so the default choice skips any creature or hero a rule has just
        // disabled.
        InitDefaultChoise();
    }
    /// <summary>
    /// 潜入
    /// </summary>
    private void InitReadyCastleIntrudeInfo()
    {
        PlayerName.text = mDefenseTown.NickName;
        Level.text = mDefenseTown.PlayerLevel + string.Empty;

        Soldier.SetActive(true);

        ReplayIcon.SetActive(false);

        TimeSlider.gameObject.SetActive(true);

        ButtonAttack.gameObject.SetActive(false);

        ButtonNext.gameObject.SetActive(false);

        LabelMonsterMax.parent.gameObject.SetActive(false);

        GoldMySlider.gameObject.SetActive(false);
        MeatMySlider.gameObject.SetActive(false);

        TextReadyTime.gameObject.SetActive(true);
        TextBattleTime.gameObject.SetActive(false);
        AttackProgress.gameObject.SetActive(false);

		//星星进度条
		ProgressStar1.gameObject.SetActive(false);
		ProgressStar2.gameObject.SetActive(false);
		ProgressStar3.gameObject.SetActive(false);

        TopLeft.SetActive(true);
        ObjTextGetResource.SetActive(false);
        MedalValue.parent.gameObject.SetActive(false);
        TopRight.SetActive(true);

        InitReadyCombatUnitIcon();
        InitReadyCombatMagicIcon();
        InitDefaultChoise();

        CombatProgress.SetActive(false);

    }
    /// <summary>
    /// Online and NGAttack setup: shows the cost of skipping to another opponent, in red when the
    /// player's gold can't cover it, and collects the loot targets and medal figures.
    /// </summary>
    private void InitReadyOnlineInfo()
    {
        PlayerName.text = mDefenseTown.NickName;
        Level.text = mDefenseTown.PlayerLevel + string.Empty;

        Soldier.SetActive(true);

        ReplayIcon.SetActive(false);

        TimeSlider.gameObject.SetActive(true);

        ButtonAttack.gameObject.SetActive(false);

        ButtonNext.gameObject.SetActive(true);

        LabelMonsterMax.parent.gameObject.SetActive(false);

        GoldMySlider.gameObject.SetActive(true);
        MeatMySlider.gameObject.SetActive(true);

		int needGold = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
		NextValue.text = needGold + string.Empty;
		NextValue.color = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Gold, needGold) ? Color.white : Color.red;

        TextReadyTime.gameObject.SetActive(true);
        TextBattleTime.gameObject.SetActive(false);
        AttackProgress.gameObject.SetActive(false);

		//星星进度条
		ProgressStar1.gameObject.SetActive(false);
		ProgressStar2.gameObject.SetActive(false);
		ProgressStar3.gameObject.SetActive(false);

        TopLeft.SetActive(true);
        ObjTextGetResource.SetActive(true);
        MedalValue.parent.gameObject.SetActive(true);
        TopRight.SetActive(true);

        InitReadyCombatUnitIcon();
        InitReadyCombatMagicIcon();
        InitDefaultChoise();

        CombatProgress.SetActive(false);

        Town playerTown = GameApp.GameWorld.PlayerTown;
        mMeatMyValue = (int)playerTown.MeatStockTotal;
        mMeatMyValueMax = (int)playerTown.MeatMax;
        mGoldMyValue = (int)playerTown.GoldStockTotal;
        mGoldMyValueMax = (int)playerTown.GoldMax;

        // Only buildings of palace, mine or storage type are tracked; other facilities have no
        // share in the loot figures.
        mAttackTargets.Clear();
        foreach (var item in mDefenseTown.Facilities)
        {
            if (item.Value.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                if (item.Value.FacilityTemplate.BuildType == EBuildingType.Palace
                    || item.Value.FacilityTemplate.BuildType == EBuildingType.GoldMine
                    || item.Value.FacilityTemplate.BuildType == EBuildingType.MeatMine
                    || item.Value.FacilityTemplate.BuildType == EBuildingType.GoldStorage
                    || item.Value.FacilityTemplate.BuildType == EBuildingType.MeatStorage)
                    mAttackTargets.Add(item.Value.GameObject.GetComponent<AttackTarget>());
            }
        }
        int pointAdd = 0;
        int pointLose = 0;
        // MedalCount is called twice, and both labels take pointAdd: once from the player's side
        // of an attack and once from the defending side.
        GameWorld.MedalCount(MedalAction.Attack,
            GameApp.GameWorld.PlayerTown.Medal,
            GameApp.GameWorld.CurrentTown.Medal
            , out pointAdd, out pointLose);
        MedalValue.text = pointAdd + string.Empty;
        GameWorld.MedalCount(MedalAction.BeAttack,
            GameApp.GameWorld.PlayerTown.Medal,
            GameApp.GameWorld.CurrentTown.Medal
            , out pointAdd, out pointLose);
        MedalLoseValue.text = pointAdd + string.Empty;

        // Fills the loot and stock labels before the fight starts, when every target is at full
        // health.
        UpdateResourceAmount();
    }

    /// <summary>
    /// Defense setup: the unit and magic bars stay hidden until InitFighting, and NPC defense rules
    /// arrive later through the Assist.ruleAction callback.
    /// </summary>
    private void InitReadyNpcInfo()
    {
        Soldier.SetActive(false);
        Magic.SetActive(false);
        ReplayIcon.SetActive(false);

        TimeSlider.gameObject.SetActive(false);

        ButtonAttack.gameObject.SetActive(true);

        ButtonNext.gameObject.SetActive(false);

        LabelMonsterMax.parent.gameObject.SetActive(false);
        AttackProgress.gameObject.SetActive(true);

        TopLeft.SetActive(false);
        TopRight.SetActive(false);

        GameApp.BattleSystem.Assist.ruleAction = UpdateNPCDefenseRules;

        mHandfulNpcs = GameApp.GameWorld.PlayerTown.mNpcManager.mHandfulNpcs;
        mTips = GameApp.GameWorld.PlayerTown.mNpcManager.mTips;

        CombatProgress.SetActive(false);

        // Example: a group with start 5, 10 units and interval 2 ends at 5 + 10 * 2 = 25; the
        // largest such end over all groups is kept.
        mSentMonsterLastTime = 0f;
        foreach (var handfulNpc in mHandfulNpcs)
        {
            float lastTime = handfulNpc.mStartTime + handfulNpc.mNumbers * handfulNpc.mIntervalTime;
            if (lastTime > mSentMonsterLastTime)
                mSentMonsterLastTime = lastTime;
        }
        


        // Markers from an earlier battle are destroyed before new ones are cloned for this one's
        // wave times.
        foreach (var obj in mTipsObj)
        {
            Destroy(obj);
        }
        mTipsObj.Clear();
        TipsModel.SetActive(false);
        foreach (var tip in mTips)
        {
            GameObject clone = (GameObject)GameObject.Instantiate(TipsModel, TipsModel.transform.position, Quaternion.identity);
            clone.transform.parent = TipsModel.transform.parent;
            clone.transform.localScale = TipsModel.transform.localScale;
            clone.transform.localRotation = TipsModel.transform.localRotation;
            clone.gameObject.SetActive(true);
            // Markers sit along a 250-unit-wide track in proportion to time: a tip at 30 with a
            // last spawn at 60 lands at x = 125.
            clone.transform.localPosition = new Vector3(tip / mSentMonsterLastTime * 250.0f, TipsModel.transform.localPosition.y, TipsModel.transform.localPosition.z);
            mTipsObj.Add(clone);
        }
    }

    private void InitReadyReplay()
    {
        ReplayIcon.SetActive(true);

        Soldier.SetActive(false);
        Magic.SetActive(false);

        TimeSlider.gameObject.SetActive(false);

        ButtonAttack.gameObject.SetActive(false);

        ButtonNext.gameObject.SetActive(false);

        TextReadyTime.gameObject.SetActive(false);
        TextBattleTime.gameObject.SetActive(false);
        AttackProgress.gameObject.SetActive(false);

        TopLeft.SetActive(false);
        TopRight.SetActive(false);

        CombatProgress.SetActive(false);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so each old icon is first detached from the
    /// table; otherwise Reposition would still lay it out.
    /// </summary>
    private void InitReadyCombatUnitIcon()
    {
        foreach (var icon in ButtonIcons)
        {
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
        ButtonIcons.Clear();

        foreach (var hero in ButtonHeroIcons)
        {
            hero.transform.parent = null;
            Destroy(hero.gameObject);
        }
        ButtonHeroIcons.Clear();

        List<CombatUnit> army = null;
        // Attack battle types draw icons from the expedition army; defense types use the defense
        // army and show the soldier bar only when that army has units.
        if (mBattleSettlement.BattleType == EBattleType.NGAttack || mBattleSettlement.BattleType == EBattleType.Online || mBattleSettlement.BattleType==EBattleType.NpcAttack || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
            army = GameApp.GameWorld.PlayerTown.ExpeditionsArmy;
        else
        {
            army = GameApp.GameWorld.PlayerTown.DefenseArmy;

            if (army.Count > 0)
                Soldier.SetActive(true);
        }
        foreach (var unit in army)
        {
            // Units of type Monster get a creature button and all other units get a hero button;
            // both click events go to OnclickButtonIcon.
            if (unit.CombatUnitType == ECombatUnitType.Monster)
            {
                CombatButtonIcon icon = (CombatButtonIcon)GameObject.Instantiate(CombatButtonIconModel, CombatButtonIconModel.transform.position, Quaternion.identity);
                icon.transform.parent = CombatButtonIconModel.transform.parent;
                icon.transform.localScale = CombatButtonIconModel.transform.localScale;
                icon.gameObject.SetActive(true);

                icon.Init(unit);

                icon.mdButtonIcon += OnclickButtonIcon;
                ButtonIcons.Add(icon);
            }
            else
            {
                CombatButtonHeroIcon icon = (CombatButtonHeroIcon)GameObject.Instantiate(CombatButtonHeroIconModel, CombatButtonHeroIconModel.transform.position, Quaternion.identity);
                icon.transform.parent = CombatButtonHeroIconModel.transform.parent;
                icon.transform.localScale = CombatButtonHeroIconModel.transform.localScale;
                icon.gameObject.SetActive(true);

                icon.InitInfo(unit);

                icon.mButtonIcon += OnclickButtonIcon;
                ButtonHeroIcons.Add(icon);
            }
        }

        // 重新布局
        TableIcons.Reposition();
    }

    /// <summary>
    /// 默认选中第一个未锁定的生物，没有则选中第一个未锁定的英雄。
    /// </summary>
    private void InitDefaultChoise()
    {
        bool found = false;

        foreach (var button in ButtonIcons)
        {
            if (!button.mIsLock)
            {
                button.GetComponent<UIToggle>().Set(true);
                Debug.Log("InitDefaultChoise :" + button.mMonster.MonsterTemplate.MonsterType);
                OnclickButtonIcon(ECombatUnitType.Monster, button.mMonster.MonsterTemplate, null);
                found = true;
                break;
            }
        }

        if (!found)
        {
            foreach (var button in ButtonHeroIcons)
            {
                if (!button.mIsLock)
                {
                    button.GetComponent<UIToggle>().Set(true);
                    OnclickButtonIcon(ECombatUnitType.Hero, button.mHero.MonsterTemplate, null);
                    found = true;
                    break;
                }
            }
        }

    }

    /// <summary>
    /// The magic bar appears only when the player town has a magic room above level 0, with one
    /// icon per spell from GetUnlockMagicList and a points label read as current/max.
    /// </summary>
    private void InitReadyCombatMagicIcon()
    {
        foreach (var magic in MagicIcons)
        {
            magic.transform.parent = null;
            Destroy(magic.gameObject);
        }
        MagicIcons.Clear();

        MagicRoom magciRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
        if (null != magciRoom && magciRoom.FacilityTemplate.Level > 0)
        {
            Magic.SetActive(true);
            MagicPoints.text = magciRoom.PointNumber + "/" + magciRoom.PointMaxNumber;

            List<MagicTemplate> unlockList = magciRoom.GetUnlockMagicList();
            foreach (var unlock in unlockList)
            {

                CombatMagicIcon icon = (CombatMagicIcon)GameObject.Instantiate(CombatMagicIconModel, CombatMagicIconModel.transform.position, Quaternion.identity);
                icon.transform.parent = CombatMagicIconModel.transform.parent;
                icon.transform.localScale = CombatMagicIconModel.transform.localScale;
                icon.gameObject.SetActive(true);

                icon.Init(unlock);

                icon.mdButtonIcon += OnclickButtonIcon;
                MagicIcons.Add(icon);
            }

            //重新布局
            TableMagics.Reposition();
        }
        else
        {
            Magic.SetActive(false);
        }
    }

    /// <summary>
    /// Example: with a ready time of 30 and a stage timer of 12, 18 seconds are left, so the slider
    /// reads 0.6. Once the time runs out, the slider and label are left as last set.
    /// </summary>
    private void UpdateReady()
    {
        float leftTimeReady = CommonSettings.BattleTimeReady - GameApp.BattleSystem.FindStage(BattleStageNames.Ready).Timer;

        float allTimeReady = CommonSettings.BattleTimeReady;

        if (leftTimeReady > 0)
        {
            TimeSlider.value = leftTimeReady / allTimeReady;
            Time.text = GameWorld.GetTimeString((int)leftTimeReady);
        }
    }

    /// <summary>
    /// Runs from OnStart when the Fight stage begins. Defense battles rebuild their icons here
    /// because the ready layout hid them, and every type shows the completeness bar.
    /// </summary>
    private void InitFighting()
    {
        switch (mBattleSettlement.BattleType)
        {
            case EBattleType.Online:
            case EBattleType.NGAttack:
            case EBattleType.CastleIntrude:
                GameApp.PlayMusic("Music_Combat", true);

                ButtonNext.gameObject.SetActive(false);

                TextReadyTime.gameObject.SetActive(false);
                TextBattleTime.gameObject.SetActive(true);
                break;
            case EBattleType.NpcDefense:
            case EBattleType.NGDefense:
                GameApp.PlayMusic("Music_Defense", true);

                TopRight.SetActive(true);

                GoldMySlider.gameObject.SetActive(false);
                MeatMySlider.gameObject.SetActive(false);

                ButtonAttack.gameObject.SetActive(false);

                InitReadyCombatMagicIcon();
                InitReadyCombatUnitIcon();
                InitDefaultChoise();
                break;
            case EBattleType.NpcAttack:
                GameApp.PlayMusic("Music_Combat", true);

                TopRight.SetActive(true);

                GoldMySlider.gameObject.SetActive(false);
                MeatMySlider.gameObject.SetActive(false);

                ButtonAttack.gameObject.SetActive(false);

                break;
            default:
                break;
        }

        CombatProgress.SetActive(true);
        GameApp.GameWorld.CurrentTown.WorkerRun();
    }

    /// <summary>
    /// Attack-side frame update: countdown, completeness and stars, loot figures, a periodic save,
    /// and magic points.
    /// </summary>
    private void UpdateFighting()
    {
        float leftTimeBattle = CommonSettings.BattleTimeFight - GameApp.BattleSystem.FindStage(BattleStageNames.Fight).Timer;
        float allTimeBattle = CommonSettings.BattleTimeFight;

        if (leftTimeBattle > 0)
        {
            TimeSlider.value = leftTimeBattle / allTimeBattle;
            Time.text = GameWorld.GetTimeString((int)leftTimeBattle);
        }

        mBattleSettlement.UpdateComleteness();
        PalaceBlood.value = mBattleSettlement.BattleCompleteness;
        UpdateStar(mBattleSettlement.StarGrade);

        UpdateResourceAmount();

        // The countdown goes down by the inherited mUpdateTime on each call; only Online battles
        // send SaveBattleingInfo when it drops below zero, but the timer resets for every type.
        mSaveServerTimeLeft -= mUpdateTime;
        if (mSaveServerTimeLeft < 0)
        {
            mSaveServerTimeLeft = mSaveServerTime;
            if (mBattleSettlement.BattleType == EBattleType.Online)
                mBattleSettlement.SaveBattleingInfo(mAttackTargets);
        }

        // 更新魔法点数
        if (Magic.activeInHierarchy)
        {
            MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
            MagicPoints.text = magicRoom.PointNumber + "/" + magicRoom.PointMaxNumber;
        }
    }

    /// <summary>
    /// Percentages keep two decimals of the fraction and then cut them off: 0.4567 gives 4567 / 100
    /// = 45, shown as "45%". Defense shows 100 - 45 = "55%", because division happens before
    /// subtraction.
    /// </summary>
    private void UpdateStar(int number)
    {
        if (mBattleSettlement.BattleType == EBattleType.NpcDefense || mBattleSettlement.BattleType == EBattleType.NGDefense)
            ProgressValue.text = 100 - (int)(mBattleSettlement.BattleCompleteness * 10000) / 100 + "%";
        else
        {
            ProgressValue.text = (int)(mBattleSettlement.BattleCompleteness * 10000) / 100 + "%";
        }

        if (mBattleSettlement.IsQuit)
        {
            // On quit, each star still visible plays its out animation once; after that, stars
            // stop tracking the grade.
            if (!mIsPlayQuit)
            {
                if (ProgressStar1.gameObject.activeInHierarchy)
                    ProgressStar1.gameObject.GetComponent<Animation>().Play("Star1Out");
                if (ProgressStar2.gameObject.activeInHierarchy)
                    ProgressStar2.gameObject.GetComponent<Animation>().Play("Star2Out");
                if (ProgressStar3.gameObject.activeInHierarchy)
                    ProgressStar3.gameObject.GetComponent<Animation>().Play("Star3Out");
                mIsPlayQuit = true;
            }
        }
        else
        {
            if (mStarNumber != number)
            {
                // Losing stars plays out animations from the highest down: from 3 to 1, i = 2
                // gives star 3 and i = 1 gives star 2. Gaining only turns sprites on: from 0 to 2,
                // stars 1 and 2 are activated.
                if (mStarNumber > number)
                {
                    for (int i = mStarNumber - number; i > 0; i--)
                    {
                        int value = number + i;
                        if (value == 1)
                            ProgressStar1.gameObject.GetComponent<Animation>().Play("Star1Out");
                        else if (value == 2)
                            ProgressStar2.gameObject.GetComponent<Animation>().Play("Star2Out");
                        else if (value == 3)
                            ProgressStar3.gameObject.GetComponent<Animation>().Play("Star3Out");
                    }
                }
                else
                {
                    for (int i = 1; i <= number - mStarNumber; i++)
                    {
                        int value = mStarNumber + i;
                        if (value == 1)
                            ProgressStar1.gameObject.SetActive(true);
                        if (value == 2)
                            ProgressStar2.gameObject.SetActive(true);
                        if (value == 3)
                            ProgressStar3.gameObject.SetActive(true);
                    }
                }
                mStarNumber = number;
            }
        }
    }

    /// <summary>
    /// Defense frame update: NPC groups tick against the fight stage timer only after the attack
    /// button was pressed, and nothing below runs until the stage is cached.
    /// </summary>
    private void UpdateNPCFighting()
    {
        if (mIsCanSendMonster)
        {
            if (mFightingStage == null)
                mFightingStage = GameApp.BattleSystem.FindStage(BattleStageNames.Fight);
            foreach (var handfulNpc in mHandfulNpcs)
                handfulNpc.Update(mFightingStage.Timer);
        }
        if (mFightingStage == null)
            return;

        AttackProgress.value = mFightingStage.Timer / mSentMonsterLastTime;
        // At most one wave banner fires per frame; the break right after Remove keeps the loop
        // from going on over the changed list. The last remaining tip plays the final-wave banner.
        foreach (var tip in mTips)
        {
            if (mFightingStage.Timer >= tip)
            {
                if (mTips.Count == 1)
                {
                    FinalWaveEnemy.gameObject.SetActive(true);
                    FinalWaveEnemy.Play();
                }
                else
                {
                    OneWaveEnemy.gameObject.SetActive(true);
                    OneWaveEnemy.Play();
                }
                mTips.Remove(tip);
                break;
            }
        }

        // Banners hide themselves once their animation has stopped playing.
        if (!FinalWaveEnemy.isPlaying)
            FinalWaveEnemy.gameObject.SetActive(false);
        if (!OneWaveEnemy.isPlaying)
            OneWaveEnemy.gameObject.SetActive(false);

        mBattleSettlement.UpdateComleteness();
        // The bar is filled in reverse, so it drains as completeness rises.
        PalaceBlood.value = 1.0f - mBattleSettlement.BattleCompleteness;
        UpdateStar(mBattleSettlement.StarGrade);

        // 更新魔法点数
        if (Magic.activeInHierarchy)
        {
            MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
            MagicPoints.text = magicRoom.PointNumber + "/" + magicRoom.PointMaxNumber;
        }
    }

	/// <summary>
	/// NpcAttack frame update: no timer or loot, only stars, magic points and the creature cap.
	/// </summary>
	private void UpdateNPCAttackFighting()
    {
        mBattleSettlement.UpdateComleteness();
        UpdateStar(mBattleSettlement.StarGrade);

		// 更新魔法点数
        if (Magic.activeInHierarchy)
        {
            MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
            MagicPoints.text = magicRoom.PointNumber + "/" + magicRoom.PointMaxNumber;
        }

        // When the cap goes from positive to zero, every creature button is locked; the cached
        // value then becomes 0, so the lock runs only once. A cap of -1 is never shown.
        if (mMonsterMax > 0 && mBattleSettlement.mMonsterMax == 0)
        {
            foreach (var button in ButtonIcons)
            {
                button.SetLock(true);
            }
        }
        mMonsterMax = mBattleSettlement.mMonsterMax;
        if (mMonsterMax >= 0)
            LabelMonsterMax.text = mMonsterMax + string.Empty;
    }
    /// <summary>
    /// Assist.ruleAction callback for defense rules: the rule's Values are cast to hero or magic
    /// types, and icons of those types are locked. Other rule types are ignored.
    /// </summary>
    private void UpdateNPCDefenseRules(Rule rule)
    {
        switch (rule.DefenseRuleType)
        {
            case NpcDefenseRuleType.NoHero:
                List<EHeroType> heroTypeList = new List<EHeroType>();
                foreach (var heroType in rule.Values)
                    heroTypeList.Add((EHeroType)heroType);
                foreach (var button in ButtonHeroIcons)
                {
                    if (heroTypeList.Contains(button.mHero.MonsterTemplate.HeroType))
                        button.SetLock(true);
                }
                break;
            case NpcDefenseRuleType.NoMagic:
                List<EMagicType> magicTypeList = new List<EMagicType>();
                foreach (var magicType in rule.Values)
                    magicTypeList.Add((EMagicType)magicType);
                foreach (var icon in MagicIcons)
                {
                    if (magicTypeList.Contains(icon.mMagicTemplate.MagicType))
                        icon.SetLock(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For each target, loot equals amount * ratio * health. Example: amount 1000, ratio 0.2 and
    /// health 0.75 give 150 loot out of a possible 200, so 50 is left.
    /// </summary>
    private void UpdateResourceAmount()
    {
        float gold = 0;
        float meat = 0;
        float goldLeave = 0;
        float meatLeave = 0;

        foreach (var item in mAttackTargets)
        {

            float goldMaxTemp = item.GoldAmount * item.GoldRatio;
            float goldTemp = item.GoldAmount * item.GoldRatio * item.HealthPercent;
            float meatMaxTemp = item.MeatAmount * item.MeatRatio;
            float meatTemp = item.MeatAmount * item.MeatRatio * item.HealthPercent;
            gold += goldTemp;
            meat += meatTemp;
            goldLeave += goldMaxTemp - goldTemp;
            meatLeave += meatMaxTemp - meatTemp;
        }

        GoldValue.text = (int)gold + string.Empty;
        MeatValue.text = (int)meat + string.Empty;

        // The player's total is stock plus what is left, capped at capacity: a stock of 900 with
        // 150 left and a capacity of 1000 shows 1000.
        float meatTotal = mMeatMyValue + meatLeave > mMeatMyValueMax ? mMeatMyValueMax : mMeatMyValue + meatLeave;
        float goldTotal = mGoldMyValue + goldLeave > mGoldMyValueMax ? mGoldMyValueMax : mGoldMyValue + goldLeave;

		// When a NumberTrance sits on the label's parent it takes over, and while its label is
		// animating the displayed value is held for that frame.
		NumberTrance meatTrance = MeatMyValue.transform.parent.GetComponent<NumberTrance>();
		if (meatTrance == null)
		{
	        MeatMySlider.value = meatTotal / mMeatMyValueMax;
	        MeatMyValue.text = (int)meatTotal + string.Empty;
		}
		else if (!meatTrance.mLabelIsTrance)
		{
			meatTrance.SetSlider(meatTotal / mMeatMyValueMax);
			meatTrance.SetLabel((int)meatTotal);
		}

		NumberTrance goldTrance = GoldMyValue.transform.parent.GetComponent<NumberTrance>();
		if (goldTrance == null)
		{
	        GoldMySlider.value = goldTotal / mGoldMyValueMax;
	        GoldMyValue.text = (int)goldTotal + string.Empty;
		}
		else if (!goldTrance.mLabelIsTrance)
		{
			goldTrance.SetSlider(goldTotal / mGoldMyValueMax);
			goldTrance.SetLabel((int)goldTotal);
		}
    }

    private void InitFinish()
    {
        TimeSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fight-stage init callback: this switch to Fighting is what lets PresentData run the per-type
    /// fight updates.
    /// </summary>
    private void OnStart()
    {
        mCombatState = ECombatState.Fighting;
        InitFighting();
    }

    /// <summary>
    /// Finish-stage init callback: closes any open confirmation window, records final completeness,
    /// stars and time left, then waits three seconds before opening the result panel.
    /// </summary>
    private void OnFinish()
    {
        ButtonGoHome.gameObject.SetActive(false);
        GameApp.GameGui.CloseUI(EUiPanel.WindowTwoButton);

        mBattleSettlement.UpdateComleteness();
        ProgressValue.text = (int)(mBattleSettlement.BattleCompleteness * 10000) / 100 + "%";
        UpdateStar(mBattleSettlement.StarGrade);
        mBattleSettlement.BattleTimeLeft = CommonSettings.BattleTimeFight - GameApp.BattleSystem.FindStage(BattleStageNames.Fight).Timer;

        // A battle that never started skips the delayed end screen, confirms its result and closes
        // this panel at once.
        if (!GameApp.BattleSystem.CurrentStage.Context.IsStarted)
        {
            GameApp.BattleSystem.ConfirmBattleResult();
            GameApp.GameGui.CloseUI(EUiPanel.Combat);
            return;
        }

        if (mBattleSettlement.StarGrade >= 1 && GameApp.GameWorld.PlayerTown.BattleSettlement.BattleType == EBattleType.NGDefense)
            GameApp.GameWorld.CurrentTown.WorkerHappy();

        // Invoke finds the method by its name as a string, so renaming ShowCombatEnd would stop
        // the result panel from opening.
        Invoke("ShowCombatEnd", 3.0f);
    }

    /// <summary>
    /// Clears the cached fight stage and sets Finish, so PresentData does no more work for this
    /// battle.
    /// </summary>
    private void ShowCombatEnd()
    {
        GameApp.StopMusic();
        mCombatState = ECombatState.Finish;
        mFightingStage = null;
        // 隐藏隐藏界面
        InitFinish();

        GameApp.GameGui.OpenUI(EUiPanel.CombatEnd);
    }

    /// <summary>
    /// Opens the two-button confirm window with a Type of 6; SureGoHome runs only if the player
    /// confirms.
    /// </summary>
    private void OnlickGoHome()
    {
        XTable table = new XTable();
        table["Type"] = 6;//类型
        GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, table, SureGoHome);
    }

    /// <summary>
    /// Input checking is turned off first. A started battle exits through the battle system, where
    /// NPC and castle types are also marked as quit so UpdateStar plays the star-out animations. A
    /// battle that has not started returns to the main scene through the curtain.
    /// </summary>
    private void SureGoHome()
    {
        GameApp.BattleSystem.Assist.mIsCanCheckInput = false;

        switch (GameApp.GameWorld.PlayerTown.BattleSettlement.BattleType)
        {
            case EBattleType.Online:
            case EBattleType.NGAttack:
                if (GameApp.BattleSystem.Context.IsStarted)
                {
                    GameApp.BattleSystem.ExitBattle();
                }
                else
                {
                    GameApp.GameWorld.SendLeaveCastle(GameApp.GameWorld.CurrentTown.PlayerId);
                    XTable table = new XTable();
                    table["BattleType"] = (int)NextScene.CombatToMain;
                    if (mBattleSettlement.BattleType == EBattleType.NpcAttack || mBattleSettlement.BattleType == EBattleType.NpcDefense || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
                        table["BackType"] = (int)EUiPanel.BattleSelect;
                    else
                        table["BackType"] = (int)EUiPanel.CastleInfoPanel;
                    GameApp.GameGui.OpenUI(EUiPanel.Curtain, table);
                }
                break;
            case EBattleType.NpcAttack:
            case EBattleType.NpcDefense:
            case EBattleType.NGDefense:
            case EBattleType.CastleIntrude:
                if (GameApp.BattleSystem.Context.IsStarted)
                {
                    GameApp.GameWorld.PlayerTown.BattleSettlement.IsQuit = true;
                    GameApp.BattleSystem.ExitBattle();
                }
                else
                {
                    XTable tableLeave = new XTable();
                    tableLeave["BattleType"] = (int)NextScene.CombatToMain;
                    if (mBattleSettlement.BattleType == EBattleType.NpcAttack || mBattleSettlement.BattleType == EBattleType.NpcDefense || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
                        tableLeave["BackType"] = (int)EUiPanel.BattleSelect;
                    else
                        tableLeave["BackType"] = (int)EUiPanel.CastleInfoPanel;
                    GameApp.GameGui.OpenUI(EUiPanel.Curtain, tableLeave);
                }
                break;
            default:
                break;
        }

        // Wave markers are destroyed here, because InitReadyNpcInfo only clears them the next time
        // it runs.
        foreach (var obj in mTipsObj)
        {
            obj.transform.parent = null;
            Destroy(obj.gameObject);
        }
        mTipsObj.Clear();
    }

    /// <summary>
    /// Bound to the attack button, which only defense battles show: it starts the battle and lets
    /// UpdateNPCFighting begin spawning waves.
    /// </summary>
    private void OnlickAttack()
    {
        GameApp.BattleSystem.StartBattle();
        GameApp.BattleSystem.SetFacilityAnimation();
        mIsCanSendMonster = true;
    }

    /// <summary>
    /// 搜索对手
    /// </summary>
    private void OnclickNext()
    {
        // Skipping to another opponent is ignored once fighting has begun.
        if (mCombatState == ECombatState.Fighting)
        {
            return;
        }

		int needGold = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
		if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Gold, needGold))
		{
			SureFind();
		}
		else
		{
			// Without enough gold, the crystal purchase window opens with the shortfall and calls
			// SureFind if the purchase goes through.
			XTable table = new XTable();
			table["Type"] = (int)BuyCrystalType.StockNotEnough;
			table["CurrencyType"] = ECurrencyType.Gold;
			table["Name"] = string.Empty;
			table["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue(ECurrencyType.Gold, needGold);
			table["Action"] = (int)RechargeSuccessAction.BuyGold;
			table["TemplateId"] = 0;
			GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, table, SureFind);
		}

    }

    /// <summary>
    /// Tells the server the player is leaving the current castle, then runs the curtain transition
    /// into matchmaking.
    /// </summary>
    private void SureFind()
    {
        GameApp.GameWorld.SendLeaveCastle(GameApp.GameWorld.CurrentTown.PlayerId);

        XTable table = new XTable();
        table["BattleType"] = (int)NextScene.BattleMatch;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, table);
    }
    //选择生物造兵的Button后的处理
    public void OnclickButtonIcon(ECombatUnitType type, MonsterTemplate monsterT, MagicTemplate magicT)
    {
        GameApp.BattleSystem.Assist.SetChoseCombatUnit(type, monsterT, magicT);
    }
}
