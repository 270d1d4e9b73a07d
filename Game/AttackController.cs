/*
 * Drives the attack level-select screen: seven big level icons, a table of small level icons
 * cloned from a template for the chosen big level, a five-heart stamina display and a reward
 * panel. Clicking a big icon rebuilds the small icons and selects the highest unlocked one.
 * Clicking a small icon once selects it and shows its reward; clicking the selected icon again
 * opens the battle curtain if the town has hearts. mCurrentBigLevel and mCurrentSmallLevel keep
 * the selection between showings, and PresentData refreshes the heart display on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackController : GuiController
{
    public GameObject ChooseLevel1 = null;
    public GameObject ChooseLevel2 = null;
	
    public UIButton ButtonLogin = null;
    public UIButton ButtonAddHeart = null;

    public UILabel ExtraHeart = null;
    public UILabel TextMax = null;
    public UILabel TimeLeft = null;

    public GameObject Heart_1 = null;
    public GameObject Heart_2 = null;
    public GameObject Heart_3 = null;
    public GameObject Heart_4 = null;
    public GameObject Heart_5 = null;

    public LevelBigIcon BigIcon_F = null;
    public LevelBigIcon BigIcon_E = null;
    public LevelBigIcon BigIcon_D = null;
    public LevelBigIcon BigIcon_C = null;
    public LevelBigIcon BigIcon_B = null;
    public LevelBigIcon BigIcon_A = null;
    public LevelBigIcon BigIcon_S = null;

    /// <summary>
    /// Selected big level id; 0 means none is chosen yet, so the small-icon refresh and auto-select
    /// steps return early.
    /// </summary>
    private int mCurrentBigLevel = 0;

    public UITable TableSmallIcon = null;
    public LevelSmallIcon SmallIconModel = null;
    private List<LevelSmallIcon> mSmallIcons = new List<LevelSmallIcon>();

    public GameObject PVEaward = null;
    public UILabel GoldValue = null;
    public UILabel MeatValue = null;
    public UILabel CrystalValue = null;
    public UILabel ExpValue = null;

    /// <summary>
    /// Selected small level number, 1-based as assigned in UpdateSmallLevelInfo; it persists so
    /// InitChoseSmallIcon can untoggle the previous choice.
    /// </summary>
    private int mCurrentSmallLevel = 0;

    /// <summary>
    /// Heart count from the last PresentData call; it starts at -1 so the first call with a real
    /// count redraws the hearts.
    /// </summary>
    private SecureInt mBeforHearNumber = -1;

    void Start()
    {
        BigIcon_F.mOnclickIcon = OnclickBigIcon;
        BigIcon_E.mOnclickIcon = OnclickBigIcon;
        BigIcon_D.mOnclickIcon = OnclickBigIcon;
        BigIcon_C.mOnclickIcon = OnclickBigIcon;
        BigIcon_B.mOnclickIcon = OnclickBigIcon;
        BigIcon_A.mOnclickIcon = OnclickBigIcon;
        BigIcon_S.mOnclickIcon = OnclickBigIcon;
    }

    /// <summary>
    /// Order matters: stars first, then the small icons for the kept big level (refreshed in place
    /// because the id is unchanged), then the selection that reads those icons.
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

        UpdateStar();
        UpdateSmallLevelInfo(mCurrentBigLevel);
        InitChoseSmallIcon();
    }

    public override void PresentData(float elapsed)
    {        
        Town town = GameApp.GameWorld.PlayerTown;
        if (town == null)
            return;
        // With a cap of 5 and 7 hearts, the first branch runs and the label reads " +2"; at 5 the
        // max label shows, and below 5 the refill countdown shows.
        if (town.HeartNumber > CommonSettings.HeartMax)
        {
            ExtraHeart.gameObject.SetActive(true);
            TextMax.gameObject.SetActive(false);
            TimeLeft.gameObject.SetActive(false);
            ExtraHeart.text = " +" + (town.HeartNumber - CommonSettings.HeartMax);
        }
        else if (town.HeartNumber == CommonSettings.HeartMax)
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

        if (mBeforHearNumber != town.HeartNumber)
        {
            InitHeart(town.HeartNumber);
        }
        
        mBeforHearNumber = town.HeartNumber;
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.Attack);
    }

    /// <summary>
    /// Lights the first number of the five hearts, so 3 lights Heart_1 to Heart_3, and anything
    /// above 5 lights all five.
    /// </summary>
    private void InitHeart(int number)
    {
        if (number >= 5)
            Heart_5.SetActive(true);
        else
            Heart_5.SetActive(false);
        if (number >= 4)
            Heart_4.SetActive(true);
        else
            Heart_4.SetActive(false);
        if (number >= 3)
            Heart_3.SetActive(true);
        else
            Heart_3.SetActive(false);
        if (number >= 2)
            Heart_2.SetActive(true);
        else
            Heart_2.SetActive(false);
        if (number >= 1)
            Heart_1.SetActive(true);
        else
            Heart_1.SetActive(false);
    }

    private void UpdateStar()
    {
        BigIcon_F.UpdateNumber();
        BigIcon_E.UpdateNumber();
        BigIcon_D.UpdateNumber();
        BigIcon_C.UpdateNumber();
        BigIcon_B.UpdateNumber();       
        BigIcon_A.UpdateNumber();
        BigIcon_S.UpdateNumber();
    }

    private void UpdateSmallLevelInfo(int bigLevelId)
    {
        if (bigLevelId == 0)
            return;
        // This comparison detects a new big level only because OnclickBigIcon calls this method
        // before storing the new id.
        if (mCurrentBigLevel != bigLevelId)
        {
            foreach (var icon in mSmallIcons)
            {
                // Unity destroys objects at the end of the frame, so detaching keeps the old icons
                // from being table children when Reposition runs below.
                icon.transform.parent = null;
                Destroy(icon.gameObject);
            }
            mSmallIcons.Clear();
        
            SmallIconModel.gameObject.SetActive(false);
            int count = LevelTemplate.LevelDic[bigLevelId].Count;

            // Small levels run from 1 to the number of LevelDic entries for this big level, and
            // each one gets its stars from the NPC manager.
            for (int i = 1; i <= count; ++ i)
            {
                LevelSmallIcon icon = (LevelSmallIcon)Instantiate(SmallIconModel, SmallIconModel.transform.position, Quaternion.identity);
                icon.transform.parent = SmallIconModel.transform.parent;
                icon.transform.localScale = SmallIconModel.transform.localScale;
                icon.gameObject.SetActive(true);
                icon.Init(bigLevelId, i, GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(bigLevelId, i));
                icon.mOnlickIcon = OnclickSmallIcon;
                mSmallIcons.Add(icon);
            }
            TableSmallIcon.enabled = true;
            TableSmallIcon.Reposition();
        }
        else
        {
            foreach (var icon in mSmallIcons)
            {
                icon.UpdateInfo();
            }
        }
    }

    /// <summary>
    /// Picks the unlocked icon with the highest small level; with levels 1–3 unlocked it picks 3.
    /// It also untoggles the previous choice and needs at least one unlocked icon.
    /// </summary>
    void InitChoseSmallIcon()
    {
        if (mCurrentBigLevel == 0)
            return;

        LevelSmallIcon choseIcon = null;
        foreach (var icon in mSmallIcons)
        {
            if (icon.mIsLock)
                continue;

            if (choseIcon == null)
            {
                choseIcon = icon;
            }
            else if (icon.mSmallLevel > choseIcon.mSmallLevel)
            {
                choseIcon = icon;
            }

            if (icon.mSmallLevel == mCurrentSmallLevel)
            {
                icon.GetComponent<UIToggle>().Set(false);
            }
        }

        mCurrentSmallLevel = choseIcon.mSmallLevel;
        choseIcon.GetComponent<UIToggle>().Set(true);

        InitReward();
    }

    /// <summary>
    /// Swapping these two lines would make UpdateSmallLevelInfo see no change and skip the rebuild.
    /// </summary>
    void OnclickBigIcon(int bigLevelId)
    {      
        UpdateSmallLevelInfo(bigLevelId);
        mCurrentBigLevel = bigLevelId;   
        InitChoseSmallIcon();
    }

    /// <summary>
    /// If the clicked icon is already selected, unlocked and at least one heart remains, this opens
    /// the battle; with no hearts it shows a tip.
    /// </summary>
    void OnclickSmallIcon(LevelSmallIcon icon)
    {
        if (mCurrentSmallLevel == icon.mSmallLevel)
        {
            if (icon.mIsLock == false)
            {
                if (GameApp.GameWorld.PlayerTown.HeartNumber > 0)
                {
                    XTable param = new XTable();
                    param["BattleType"] = (int)NextScene.BattleNpc;
                    GameApp.GameGui.OpenUI(EUiPanel.Curtain, param);
                }
                else
                {
                    GameApp.GameGui.AddTips(ETipsType.NoMoreHeart);
                }
            }
        }
        else
        {
            mCurrentSmallLevel = icon.mSmallLevel;     
            InitReward();
        }
    }

    /// <summary>
    /// Replaying with PlayNow restarts the reward animation on each new selection.
    /// </summary>
    private void InitReward()
    {
       NpcReward reward = GameApp.GameWorld.PlayerTown.mNpcManager.GetCanReward(mCurrentBigLevel, mCurrentSmallLevel);

        CrystalValue.text = "" + reward.mCrystal;
        ExpValue.text = "" + reward.mPlayerExp;
        GoldValue.text = "" + reward.mGold;
        MeatValue.text = "" + reward.mMeat;

        PVEaward.animation.PlayQueued("PVEaward", QueueMode.PlayNow);
    }
}
