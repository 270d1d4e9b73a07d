/*
 * Shows the castle-intrude event panel with the current level, earned stars, remaining time, the
 * rewards still obtainable and an attack button. BeforeShow reads the event state once to fill the
 * level, stars and reward icons, while PresentData refreshes only the countdown. Reward icons are
 * clones of an inactive template and are rebuilt on every show.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivityCastleIntrudeController : GuiController
{
    public UILabel LabelLevelName;
    public UILabel LabelTimeLeft;

    public GameObject ObjStar1;
    public GameObject ObjStar2;
    public GameObject ObjStar3;

    public UITable TableRewards;
    public PveBattleRewardIcon RewardIconModel;
    public UIButton ButtonAttack;

    /// <summary>
    /// Icons from the previous show, destroyed before the next set is built.
    /// </summary>
    private List<PveBattleRewardIcon> mRewardsList = new List<PveBattleRewardIcon>( );

	// Use this for initialization
    void Start()
    {
        this.ButtonAttack.onClick.Add(new EventDelegate(OnClickAttack));
    }

    private void OnClickAttack()
    {
        // Attack does nothing while the event is closed; with no hearts left it shows a tip
        // instead of starting the battle.
        if ( GameApp.ActivitiesSystem.CastleIntrude.mIsOpen )
        {
            if ( GameApp.GameWorld.PlayerTown.HeartNumber > 0 )
            {
                //进入战斗
                XTable table = new XTable();
                // The battle type travels to the curtain panel as an int inside the table.
                table["BattleType"] = (int)NextScene.CastleIntrude;
                GameApp.GameGui.OpenUI(EUiPanel.Curtain, table);
            }
            else
            {
                GameApp.GameGui.AddTips(ETipsType.NoMoreHeart);
            }
        }
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

        CastleIntrude tempInfo = GameApp.ActivitiesSystem.CastleIntrude;

        this.LabelLevelName.text = "level." + tempInfo.mCurrentLevel;
        // The attack button is hidden once all 3 stars are earned.
        ButtonAttack.gameObject.SetActive(tempInfo.mCurrentStar == 3 ? false:true);


        this.InitRewards();
        this.InitStar(tempInfo.mCurrentStar);
    }

    public override void PresentData(float elapsed)
    {
        this.LabelTimeLeft.text = GameWorld.GetTimeString(GameApp.ActivitiesSystem.CastleIntrude.mRemainingTime);
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    private void InitStar( int star )
    {
        // Each star shows when the count reaches its threshold: 2 lights stars 1 and 2, and 0 or
        // less lights none.
        ObjStar3.SetActive( star >= 3 ? true : false );
        ObjStar2.SetActive( star >= 2 ? true : false );
        ObjStar1.SetActive( star >= 1 ? true : false );
    }

    private void InitRewards()
    {
        //模式节点
        RewardIconModel.gameObject.SetActive(false);

        foreach ( PveBattleRewardIcon icon in mRewardsList )
        {
            Destroy( icon.gameObject );
        }
        mRewardsList.Clear();

        CastleIntrude tempInfo = GameApp.ActivitiesSystem.CastleIntrude;

        ExpeditionaryRewardTemplate reTemp = ExpeditionaryRewardTemplate.GetTemplate( tempInfo.mCurrentLevel );

        NpcReward tempReward = new NpcReward();
        // Sums the rewards of the stars not yet earned: with 1 star, tiers 2 and 3 are added; with
        // 3 stars the loop is skipped and no icons appear.
        for (int i = tempInfo.mCurrentStar + 1; i <= 3; i++ )
        {
            NpcReward reward = reTemp.GetReward( i );
            tempReward.AddReward( reward );
        }

       

        //水晶
        PveBattleRewardIcon tempCrystal = InitRewardIcon("Crystal", tempReward.mCrystal);
        // A null result means the amount was zero or less, so that resource gets no icon. The same
        // check repeats for each resource, adding icons to the list in the order crystal, gold,
        // meat, blood 1 to 4, spirit.
        if (tempCrystal != null)
        {
            this.mRewardsList.Add(tempCrystal);
        }

        //黄金
        PveBattleRewardIcon tempGold = InitRewardIcon("Gold", tempReward.mGold);
        if (tempGold != null)
        {
            this.mRewardsList.Add(tempGold);
        }

        //肉
        PveBattleRewardIcon tempMeat = InitRewardIcon("Meat", tempReward.mMeat);
        if (tempMeat != null)
        {
            this.mRewardsList.Add(tempMeat);
        }

        PveBattleRewardIcon tempBlood_1 = InitRewardIcon("Blood1", tempReward.mBoold_1);
        if (tempBlood_1 != null)
        {
            this.mRewardsList.Add(tempBlood_1);
        }
        PveBattleRewardIcon tempBlood_2 = InitRewardIcon("Blood2", tempReward.mBoold_2);
        if (tempBlood_2 != null)
        {
            this.mRewardsList.Add(tempBlood_2);
        }
        PveBattleRewardIcon tempBlood_3 = InitRewardIcon("Blood3", tempReward.mBoold_3);
        if (tempBlood_3 != null)
        {
            this.mRewardsList.Add(tempBlood_3);
        }
        PveBattleRewardIcon tempBlood_4 = InitRewardIcon("Blood4", tempReward.mBoold_4);
        if (tempBlood_4 != null)
        {
            this.mRewardsList.Add(tempBlood_4);
        }
        //精灵
        PveBattleRewardIcon tempSpirit = InitRewardIcon("Spirit", tempReward.mSpirit);
        if (tempSpirit != null)
        {
            this.mRewardsList.Add(tempSpirit);
        }


        // Lays out the new icons once all of them are added.
        this.TableRewards.Reposition();
    }

    /// <summary>
    /// 构造一个奖励图标
    /// </summary>
    /// <param name="icons">图片名</param>
    /// <param name="number">数量</param>
    /// <returns></returns>
    private PveBattleRewardIcon InitRewardIcon(string icons, int number)
    {
        // Amounts of zero or less return null instead of an icon, and callers skip it.
        if ( number > 0 )
        {
            PveBattleRewardIcon tempInfo =
                (PveBattleRewardIcon)
                    Instantiate(RewardIconModel, RewardIconModel.transform.position, Quaternion.identity);
            tempInfo.transform.parent = RewardIconModel.transform.parent;
            tempInfo.transform.localScale = RewardIconModel.transform.localScale;

            // The sprite name is the icon argument as given, e.g. Gold.
            tempInfo.SpriteIcon.spriteName = icons;
            tempInfo.LabelNumber.text = number + "";

            tempInfo.gameObject.SetActive(true);
            return tempInfo;
        }
        return null;
    }
}
