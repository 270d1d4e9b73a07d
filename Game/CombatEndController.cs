/*
 * Shows the result panel after a battle. BeforeShow reads the town's BattleSettlement, sets up the
 * share button, settles the battle through the town, then fills in completeness, rewards, stars,
 * the victory or defeat text and the unit and hero icons before closing the combat panel.
 * PresentData counts a 20-second timer down each frame. The go-home and replay handlers open the
 * curtain panel with a next-scene code and destroy the spawned unit and hero icons. Every icon is
 * cloned from a hidden model object under the model's parent, and its table is laid out by
 * Reposition.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatEndController : GuiController
{
    public UIButton ButtonGoHome;
    public UIButton ButtonReplay;

    public UITable TabelRewards;
    public PveBattleRewardIcon RewardModel;
    public GameObject TextAttackTroops;
    public GameObject TextDefenseTroops;

    public UITable TableHero;
    public CombatEndHeroIcon HeroIconModel;
    public GameObject LabelHero;

    public UITable TableMonster;
    public CombatEndUnitIcon MonsterIconModel;

    public UILabel CombatProgress;

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;

    public GameObject TextDefeat;
    public GameObject TextVictory;

    public UIButton ButtonShare;
    public UILabel LabelShareReward;

    /// <summary>
    /// Reward icons cloned by InitReward; each call destroys and empties these before filling them
    /// again, so old icons never stack up.
    /// </summary>
    private List<PveBattleRewardIcon> mRewardsList = new List<PveBattleRewardIcon>();

    /// <summary>
    /// Set in BeforeShow and read by every later method and button handler, so they all depend on
    /// BeforeShow having run first.
    /// </summary>
    private BattleSettlement mBattleSettlement;
    /// <summary>
    /// Filled by InitMonsterIcon and emptied by ClearIcons, which both the go-home and replay
    /// handlers call.
    /// </summary>
    private List<CombatEndUnitIcon> mLoseCombatUnitList;
    private List<CombatEndHeroIcon> mHeroList;

    /// <summary>
    /// Built by InitShareButton only for NpcAttack and NpcDefense wins and passed to Share for
    /// those types; it stays empty otherwise.
    /// </summary>
    private string mLevelName = string.Empty;

    /// <summary>
    /// Seconds left before the auto close; set to 20 in BeforeShow and lowered in PresentData.
    /// </summary>
    private float mCloseTimeLeft = 0f;

    /// <summary>
    /// Taken from StarGrade alone, ignoring IsQuit; OnclickGoHome uses it to decide whether to call
    /// RateEject.
    /// </summary>
    private bool mIsWin = false;

    public CombatEndController()
    {
        mLoseCombatUnitList = new List<CombatEndUnitIcon>();
        mHeroList = new List<CombatEndHeroIcon>();
    }

    /// <summary>
    /// Wires the three buttons once; the handlers read mBattleSettlement, which only BeforeShow
    /// assigns.
    /// </summary>
    private void Start()
    {
        ButtonGoHome.onClick.Add(new EventDelegate(OnclickGoHome));
        ButtonReplay.onClick.Add(new EventDelegate(OnclickReplay));
        ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        mBattleSettlement = GameApp.GameWorld.PlayerTown.BattleSettlement;

        // The share button is set up from the settlement first, then EndForBattle runs, and only
        // then does InitInfoes read the settlement and reward sources.
        InitShareButton();

        CountResult();
        InitInfoes();
        GameApp.GameGui.CloseUI(EUiPanel.Combat);

        mCloseTimeLeft = 20f;

        // Replay is hidden while NGController.mIsNGing is set or for a castle intrusion, and shown
        // for every other case.
        if (NGController.mIsNGing || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
        {
            ButtonReplay.gameObject.SetActive(false);
        }
        else
        {
            ButtonReplay.gameObject.SetActive(true);
        }
    }

    public override void PresentData(float elapsed)
    {
        // With elapsed in seconds, 20 seconds of frames bring the value from 20 to 0.
        mCloseTimeLeft -= elapsed;
        if (mCloseTimeLeft <= 0)
        {
            // The auto close after the timeout only fires for Online and Replay battles; every
            // other type waits for a button press. Once the timer passes zero it calls
            // OnclickGoHome on each later frame until the panel goes away.
            if (mBattleSettlement.BattleType == EBattleType.Online || mBattleSettlement.BattleType == EBattleType.Replay)
            {
                OnclickGoHome();
            }
        }
    }


    public override void BeforeHidden()
    {
    }

    private void InitInfoes()
    {
        int grade = mBattleSettlement.StarGrade;
        if (mBattleSettlement.BattleType == EBattleType.NpcDefense ||
            mBattleSettlement.BattleType == EBattleType.NGDefense)
        {
            // Defense shows the share left to the enemy: completeness 0.3456 gives 3456, integer
            // division by 100 gives 34, and 100 - 34 shows "66%". Fractions are truncated, not
            // rounded.
            CombatProgress.text = 100 - ((int)(mBattleSettlement.BattleCompleteness * 10000) / 100) + "%";
            var npcReward = GameApp.GameWorld.PlayerTown.mNpcManager.mReward;
            InitReward(npcReward);

            TextAttackTroops.SetActive(false);
            TextDefenseTroops.SetActive(true);
        }
        else if (mBattleSettlement.BattleType == EBattleType.NGAttack ||
            mBattleSettlement.BattleType == EBattleType.Online)
        {
            CombatProgress.text = ((int)(mBattleSettlement.BattleCompleteness * 10000) / 100) + "%";

            TextAttackTroops.SetActive(true);
            TextDefenseTroops.SetActive(false);

            // NGAttack and Online rewards are built from the settlement values, each truncated by
            // the int cast. NpcReward fields not set here, such as crystal and experience, keep
            // whatever the NpcReward constructor gives them.
            NpcReward reward = new NpcReward();
            reward.mGold = (int)(mBattleSettlement.AcquireGold);
            reward.mMeat = (int)(mBattleSettlement.AcquireMeat);
            reward.mMedal = (int)(mBattleSettlement.AttackMedal);
            reward.mBoold_1 = (int)(mBattleSettlement.AttackBlood1);
            reward.mBoold_2 = (int)(mBattleSettlement.AttackBlood2);
            reward.mBoold_3 = (int)(mBattleSettlement.AttackBlood3);
            reward.mBoold_4 = (int)(mBattleSettlement.AttackBlood4);
            reward.mSpirit = (int)(mBattleSettlement.AttackSpirite);
            InitReward(reward);
        }
		else if (mBattleSettlement.BattleType == EBattleType.CastleIntrude)
        {
            CombatProgress.text = ((int)(mBattleSettlement.BattleCompleteness * 10000) / 100) + "%";
            TextAttackTroops.SetActive(true);
            TextDefenseTroops.SetActive(false);

            // Castle intrusion takes its reward from the activity system, not from the NPC
            // manager.
            var npcReward = GameApp.ActivitiesSystem.CastleIntrude.mReward;
            InitReward(npcReward);
        }
		else
        {
            // Any other battle type counts as an attack whose reward comes from the NPC manager.
            CombatProgress.text = ((int)(mBattleSettlement.BattleCompleteness * 10000) / 100) + "%";

            TextAttackTroops.SetActive(true);
            TextDefenseTroops.SetActive(false);

            var npcReward = GameApp.GameWorld.PlayerTown.mNpcManager.mReward;
            InitReward(npcReward);
        }

        mIsWin = grade > 0 ? true : false;
        // The victory sound, text and stars need both a positive grade and a battle that was not
        // quit. A quit battle with a grade shows defeat and no stars, yet mIsWin stays true.
        if (grade > 0 && mBattleSettlement.IsQuit == false)
        {
            GameApp.PlaySound("Music/Music_Winner");

            TextDefeat.SetActive(false);
            TextVictory.SetActive(true);

            InitStar(grade);
        }
        else
        {
            GameApp.PlaySound("Music/Music_Lost");

            // A grade of zero hides all three stars.
            InitStar(0);

            TextDefeat.SetActive(true);
            TextVictory.SetActive(false);
        }

        InitMonsterIcon();
        InitHeroesIcon();
    }

    /// <summary>
    /// 奖励显示
    /// </summary>
    private void InitReward(NpcReward reward)
    {
        // The model stays hidden so that only its active clones are seen.
        RewardModel.gameObject.SetActive(false);

        foreach (PveBattleRewardIcon icon in mRewardsList)
        {
            Destroy(icon.gameObject);
        }
        mRewardsList.Clear();

        // Icons are added in this fixed order, and only for positive amounts. Player and hero
        // experience both use the "Level" sprite, so both can appear with the same image.
        var cryIcon = InitRewardIcon("Crystal", reward.mCrystal);
        if (cryIcon != null)
        {
            mRewardsList.Add(cryIcon);
        }

        var goldIcon = InitRewardIcon("Gold", reward.mGold);
        if (goldIcon != null)
        {
            mRewardsList.Add(goldIcon);
        }

        var meatIcon = InitRewardIcon("Meat", reward.mMeat);
        if (meatIcon != null)
        {
            mRewardsList.Add(meatIcon);
        }

        var playerExpIcon = InitRewardIcon("Level", reward.mPlayerExp);
        if (playerExpIcon != null)
        {
            mRewardsList.Add(playerExpIcon);
        }

        var heroExpIcon = InitRewardIcon("Level", reward.mHeroExp);
        if (heroExpIcon != null)
        {
            mRewardsList.Add(heroExpIcon);
        }

        var bloodIcon_1 = InitRewardIcon("Blood1", reward.mBoold_1);
        if (bloodIcon_1 != null)
        {
            mRewardsList.Add(bloodIcon_1);
        }

        var bloodIcon_2 = InitRewardIcon("Blood2", reward.mBoold_2);
        if (bloodIcon_2 != null)
        {
            mRewardsList.Add(bloodIcon_2);
        }

        var bloodIcon_3 = InitRewardIcon("Blood3", reward.mBoold_3);
        if (bloodIcon_3 != null)
        {
            mRewardsList.Add(bloodIcon_3);
        }

        var bloodIcon_4 = InitRewardIcon("Blood4", reward.mBoold_4);
        if (bloodIcon_4 != null)
        {
            mRewardsList.Add(bloodIcon_4);
        }

        var spritIcon = InitRewardIcon("Spirit", reward.mSpirit);
        if (spritIcon != null)
        {
            mRewardsList.Add(spritIcon);
        }

        var medalIcon = InitRewardIcon("medal", reward.mMedal);
        if (medalIcon != null)
        {
            mRewardsList.Add(medalIcon);
        }

        // Lays out whichever icons were added; with no positive amounts the table is empty.
        TabelRewards.Reposition();
    }

    /// <summary>
    /// Returns null when number is zero or negative, so the caller adds nothing. Setting
    /// transform.parent keeps the world transform, so the model's localScale is copied after
    /// reparenting to match its size.
    /// </summary>
    private PveBattleRewardIcon InitRewardIcon(string spriteName, int number)
    {
        if (number > 0)
        {
            PveBattleRewardIcon icon = Instantiate(RewardModel, RewardModel.transform.position, Quaternion.identity) as PveBattleRewardIcon;
            icon.transform.parent = RewardModel.transform.parent;
            icon.transform.localScale = RewardModel.transform.localScale;

            icon.SpriteIcon.spriteName = spriteName;
            icon.LabelNumber.text = number + string.Empty;

            icon.gameObject.SetActive(true);
            return icon;
        }

        return null;
    }

    private void InitShareButton()
    {
        // Sharing is offered only after a win with at least one star, and only for Online,
        // NpcAttack and NpcDefense battles.
        if (mBattleSettlement.StarGrade > 0)
        {
            if (mBattleSettlement.BattleType == EBattleType.Online ||
                mBattleSettlement.BattleType == EBattleType.NpcAttack ||
                mBattleSettlement.BattleType == EBattleType.NpcDefense)
            {
                ButtonShare.gameObject.SetActive(true);

                // For Online, the crystal reward label from template 1 is shown only while
                // SharePVPBattle is positive; the button itself stays visible either way.
                if (mBattleSettlement.BattleType == EBattleType.Online)
                {
                    if (GameApp.ActivitiesSystem.SharePVPBattle > 0)
                    {
                        LabelShareReward.gameObject.SetActive(true);
                        LabelShareReward.text = SocialShareTemplate.GetTemplate(1).Crystal + string.Empty;
                    }
                    else
                    {
                        LabelShareReward.gameObject.SetActive(false);
                    }
                }
                else if (mBattleSettlement.BattleType == EBattleType.NpcAttack)
                {
                    // For NpcAttack the button stays only if the current level's TemplateID
                    // exceeds SharePVEMaxId. With a stored max of 5 and level 7 it shows, with the
                    // crystal from template 2.
                    if (GameApp.GameWorld.PlayerTown.mNpcManager.mCurrentLevel.TemplateID
                        > GameApp.ActivitiesSystem.SharePVEMaxId)
                    {
                        ButtonShare.gameObject.SetActive(true);
                        LabelShareReward.text = SocialShareTemplate.GetTemplate(2).Crystal + string.Empty;
                        Debug.Log("Reward : " + LabelShareReward.text);
                    }
                    else
                    {
                        ButtonShare.gameObject.SetActive(false);
                    }
                }
                else if (mBattleSettlement.BattleType == EBattleType.NpcDefense)
                {
                    // Same test for NpcDefense, with the label taken from template 3.
                    if (GameApp.GameWorld.PlayerTown.mNpcManager.mCurrentLevel.TemplateID
                        > GameApp.ActivitiesSystem.SharePVEMaxId)
                    {
                        ButtonShare.gameObject.SetActive(true);
                        LabelShareReward.text = SocialShareTemplate.GetTemplate(3).Crystal + string.Empty;
                        Debug.Log("Reward : " + LabelShareReward.text);
                    }
                    else
                    {
                        ButtonShare.gameObject.SetActive(false);
                    }
                }
                // After the comparisons above, SharePVEMaxId is raised to this level. With a max
                // of 5 and level 7 the max becomes 7, so showing level 7 again gives no share
                // button. The name is the localized name of Levels[0], then "." and Levels[1];
                // Levels {3, 5} gives that name followed by ".5".
                if (mBattleSettlement.BattleType == EBattleType.NpcAttack ||
                    mBattleSettlement.BattleType == EBattleType.NpcDefense)
                {
                    var lv = GameApp.GameWorld.PlayerTown.mNpcManager.mCurrentLevel;
                    if (lv.TemplateID > GameApp.ActivitiesSystem.SharePVEMaxId)
                    {
                        GameApp.ActivitiesSystem.SharePVEMaxId = lv.TemplateID;
                    }
                    mLevelName = Localization.Get(LevelTemplate.LevelNameKey(lv.Levels[0])) + "." + lv.Levels[1];
                }
            }
            else
            {
                ButtonShare.gameObject.SetActive(false);
            }
        }
        else
        {
            ButtonShare.gameObject.SetActive(false);
        }
    }

    private void CountResult()
    {
        // Ends the battle on the player town; it runs before InitInfoes reads the rewards.
        GameApp.GameWorld.PlayerTown.EndForBattle();
    }

    private void InitMonsterIcon()
    {
        MonsterIconModel.gameObject.SetActive(false);

        // Adds one icon for each unit in every non-hero list of ExpeditionsArmy; heroes are left
        // to InitHeroesIcon.
        foreach (ECombatUnitType key in mBattleSettlement.ExpeditionsArmy.Keys)
        {
            if (key != ECombatUnitType.Hero)
            {
                List<CombatUnit> xlist = mBattleSettlement.ExpeditionsArmy[key];
                foreach (CombatUnit unit in xlist)
                {
                    CombatEndUnitIcon icon = Instantiate(MonsterIconModel, MonsterIconModel.transform.position, Quaternion.identity) as CombatEndUnitIcon;
                    icon.transform.parent = MonsterIconModel.transform.parent;
                    icon.transform.localScale = MonsterIconModel.transform.localScale;
                    icon.InitUnitIcon(unit);
                    icon.gameObject.SetActive(true);

                    mLoseCombatUnitList.Add(icon);
                }
            }
        }
        TableMonster.Reposition();
    }

    /// <summary>
    /// Each icon is detached before Destroy. Destroy takes effect only at the end of the frame, so
    /// detaching takes the icon out of its table at once. Reward icons are not touched here;
    /// InitReward replaces them.
    /// </summary>
    private void ClearIcons()
    {
        foreach (CombatEndUnitIcon icon in mLoseCombatUnitList)
        {
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
        mLoseCombatUnitList.Clear();

        foreach (CombatEndHeroIcon icon in mHeroList)
        {
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
        mHeroList.Clear();
    }

    private void InitHeroesIcon()
    {
        HeroIconModel.gameObject.SetActive(false);

        // Without a Hero key, the hero heading is hidden and no hero icons are made.
        if (!mBattleSettlement.ExpeditionsArmy.ContainsKey(ECombatUnitType.Hero))
        {
            LabelHero.SetActive(false);
            return;
        }

        LabelHero.SetActive(true);
        foreach (ECombatUnitType key in mBattleSettlement.ExpeditionsArmy.Keys)
        {
            if (key == ECombatUnitType.Hero)
            {
                List<CombatUnit> xlist = mBattleSettlement.ExpeditionsArmy[key];
                foreach (CombatUnit unit in xlist)
                {
                    CombatEndHeroIcon icon = Instantiate(HeroIconModel, HeroIconModel.transform.position, Quaternion.identity) as CombatEndHeroIcon;
                    icon.transform.parent = HeroIconModel.transform.parent;
                    icon.transform.localScale = HeroIconModel.transform.localScale;

                    icon.InitHeroIcon(unit);
                    icon.gameObject.SetActive(true);

                    mHeroList.Add(icon);
                }
            }
        }
        TableHero.Reposition();
    }

    /// <summary>
    /// Star n is shown when number is at least n. A grade of 2 turns Star1 and Star2 on and Star3
    /// off; any value above 3 shows all three, and 0 or less shows none.
    /// </summary>
    private void InitStar(int number)
    {
        if (number >= 1)
        {
            Star1.SetActive(true);
        }
        else
        {
            Star1.SetActive(false);
        }

        if (number >= 2)
        {
            Star2.SetActive(true);
        }
        else
        {
            Star2.SetActive(false);
        }

        if (number >= 3)
        {
            Star3.SetActive(true);
        }
        else
        {
            Star3.SetActive(false);
        }
    }

    private void OnclickGoHome()
    {
        XTable actionTable = new XTable();
        // The curtain confirms the result and goes back to battle select for PVE and castle
        // intrusion, or to the castle info panel otherwise.
        actionTable["BattleType"] = (int)NextScene.CombatEndToMain;

        if (mBattleSettlement.BattleType == EBattleType.NpcAttack ||
            mBattleSettlement.BattleType == EBattleType.NpcDefense ||
            mBattleSettlement.BattleType == EBattleType.CastleIntrude)
        {
            actionTable["BackType"] = (int)(EUiPanel.BattleSelect);
        }
        else
        {
            actionTable["BackType"] = (int)(EUiPanel.CastleInfoPanel);
        }
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, actionTable);

        // The icons are destroyed after the curtain opens. RateEject runs only when the grade was
        // positive, even if the battle was quit.
        ClearIcons();
        if (mIsWin)
        {
            GameApp.GameWorld.PlayerTown.RateEject();
        }
    }

    private void OnclickReplay()
    {
        XTable actionTable = new XTable();
        // The curtain replays the battle just fought; the result icons are cleared the same way as
        // on going home.
        actionTable["BattleType"] = (int)NextScene.BattleReplayNow;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, actionTable);
        ClearIcons();
    }

    private void OnclickShare()
    {
        // Online shares pass the current town's nickname with the gold and meat won; PVE shares
        // pass mLevelName. Each callback hides the button only when the result is true, so after a
        // failed share the button stays for another try. Other battle types do nothing here.
        if (mBattleSettlement.BattleType == EBattleType.Online)
        {
            GameApp.ActivitiesSystem.Share(EShareType.PVPBattle, string.Empty,
                (result) =>
                {
                    if (result)
                    {
                        ButtonShare.gameObject.SetActive(false);
                    }
                }, GameApp.GameWorld.CurrentTown.NickName, mBattleSettlement.AcquireGold, mBattleSettlement.AcquireMeat);
        }
        else if (mBattleSettlement.BattleType == EBattleType.NpcAttack)
        {
            GameApp.ActivitiesSystem.Share(EShareType.PVEAttack, string.Empty,
                (result) =>
                {
                    if (result)
                    {
                        ButtonShare.gameObject.SetActive(false);
                    }
                }, mLevelName);
        }
        else if (mBattleSettlement.BattleType == EBattleType.NpcDefense)
        {
            GameApp.ActivitiesSystem.Share(EShareType.PVEDefense, string.Empty,
                (result) =>
                {
                    if (result)
                    {
                        ButtonShare.gameObject.SetActive(false);
                    }
                }, mLevelName);
        }
    }
}
