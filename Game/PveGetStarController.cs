/*
 * Shows the star-collection panel for the level group given by Levels[0] of the chosen level: the
 * current stars against that group's maximum, and three star tiers whose rewards can be claimed.
 * BeforeShow sets up the tiers from the group's collect data and unlocks the chosen level through
 * the NPC manager. Claiming a tier on a star icon calls OnclickGet, which shows that tier's reward
 * and the share button. Showing and hiding register the panel with the GUI and close and reopen
 * map ray hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class PveGetStarController : GuiController
{
    public UILocalize LabelLevelName;
    public UILabel LabelStarNow;
    public PveGetStarIcon StarIcon1;
    public PveGetStarIcon StarIcon2;
    public PveGetStarIcon StarIcon3;

    private LevelTemplate mLevelTemplate;
    /// <summary>
    /// The collect data of the group. OnclickGet reads the tier rewards from it.
    /// </summary>
    private CollectLevel mCollectLevel;

    public UIButton ButtonShare;
    public UILabel LabelShareReward;
    public UILabel LabelStarNumber;

    public UITable TableRewards;
    public PveBattleRewardIcon RewardModel;
    private List<PveBattleRewardIcon> mRewardsList = new List<PveBattleRewardIcon>();

    void Start()
    {
        StarIcon1.ActionGet = OnclickGet;
        StarIcon2.ActionGet = OnclickGet;
        StarIcon3.ActionGet = OnclickGet;

        ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
    }

    /// <summary>
    /// 何时被创建时被调用
    /// （除了ReLoad）
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        int templateId = Attribute.Int("templateId");
        mLevelTemplate = LevelTemplate.GetTemplate(templateId);
        // Only the first level part is used, so both the stars and the maximum belong to the
        // group, e.g. "7/9".
        int index = mLevelTemplate.Levels[0];
        int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(index);
        LabelStarNow.text = star + "/" + LevelTemplate.BigLevelStarMax[index];
        mCollectLevel = GameApp.GameWorld.PlayerTown.mNpcManager.GetCollectLevel(index);
        // Each tier icon gets its tier number, 1 to 3, and the current star count.
        StarIcon1.InitInfo(mCollectLevel, 1, star);
        StarIcon2.InitInfo(mCollectLevel, 2, star);
        StarIcon3.InitInfo(mCollectLevel, 3, star);
        LabelLevelName.SetKey(LevelTemplate.LevelNameKey(index));
        GameApp.GameWorld.PlayerTown.mNpcManager.UnlockUnBattleLevel(templateId);
        PveLevelManager.Instances.CloseRayHit();
    }
    /// <summary>
    /// 每帧都会被调用
    /// （此Gui活动时）
    /// </summary>
    /// <param name="elapsed"></param>
    public override void PresentData(float elapsed)
    {

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        PveLevelManager.Instances.StartRayHit();

    }

    /// <summary>
    /// Called by a star icon with its tier number; tier n uses Reward[n-1]. The star text is copied
    /// for the share message, and the share reward label shows the crystal amount of share template
    /// 6.
    /// </summary>
    public void OnclickGet(int star)
    {        
        ButtonShare.gameObject.SetActive(true);
        NpcReward reward = mCollectLevel.Reward[star - 1];
        InitReward(reward);
        LabelStarNumber.text = LabelStarNow.text;
        LabelShareReward.text = SocialShareTemplate.GetTemplate(6).Crystal + "";
        // Updates the PVE level display after a tier is claimed.
        PveLevelManager.Instances.UpdatePveLevelInfo();
    }

    /// <summary>
    /// Rebuilds the reward row in the same way as the battle panel, but without experience entries.
    /// </summary>
    private void InitReward(NpcReward reward)
    {
        RewardModel.gameObject.SetActive(false);
        foreach (PveBattleRewardIcon icon in mRewardsList)
        {
            UnityEngine.Object.Destroy(icon.gameObject);
        }
        mRewardsList.Clear();
        PveBattleRewardIcon crystal = InitRewardIcon("Crystal", reward.mCrystal);
        if (crystal != null)
        {
            mRewardsList.Add(crystal);
        }
        PveBattleRewardIcon gold = InitRewardIcon("Gold", reward.mGold);
        if (gold != null)
        {
            mRewardsList.Add(gold);
        }
        PveBattleRewardIcon meat = InitRewardIcon("Meat", reward.mMeat);
        if (meat != null)
        {
            mRewardsList.Add(meat);
        }
        PveBattleRewardIcon Bold_1 = InitRewardIcon("Blood1", reward.mBoold_1);
        if (Bold_1 != null)
        {
            mRewardsList.Add(Bold_1);
        }
        PveBattleRewardIcon Bold_2 = InitRewardIcon("Blood2", reward.mBoold_2);
        if (Bold_2 != null)
        {
            mRewardsList.Add(Bold_2);
        }
        PveBattleRewardIcon Bold_3 = InitRewardIcon("Blood3", reward.mBoold_3);
        if (Bold_3 != null)
        {
            mRewardsList.Add(Bold_3);
        }
        PveBattleRewardIcon Bold_4 = InitRewardIcon("Blood4", reward.mBoold_4);
        if (Bold_4 != null)
        {
            mRewardsList.Add(Bold_4);
        }
        PveBattleRewardIcon Spirit = InitRewardIcon("Spirit", reward.mSpirit);
        if (Spirit != null)
        {
            mRewardsList.Add(Spirit);
        }
        TableRewards.Reposition();
    }

    private PveBattleRewardIcon InitRewardIcon(string icons, int number)
    {
        if (number > 0)
        {
            PveBattleRewardIcon icon = (PveBattleRewardIcon)UnityEngine.Object.Instantiate(RewardModel, RewardModel.transform.position, Quaternion.identity);
            icon.transform.parent = RewardModel.transform.parent;
            icon.transform.localScale = RewardModel.transform.localScale;
            icon.SpriteIcon.spriteName = icons;
            icon.LabelNumber.text = number + "";
            icon.gameObject.SetActive(true);
            return icon;
        }
        return null;
    }

    private void OnclickShare()
    {
        // The share button is hidden only if the share reports success. The level name and the
        // star text go along with the share.
        GameApp.ActivitiesSystem.Share(EShareType.ColletLevel, string.Empty, (result) =>
        {
            if (result)
            {
                ButtonShare.gameObject.SetActive(false);
            }
        }, LabelLevelName.transform.GetComponent<UILabel>().text, LabelStarNumber.text);
    }

}
