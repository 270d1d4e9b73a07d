/*
 * Shows the detail panel for one PVE level before a battle: earned stars, level name, rewards
 * still available, level rules, an attack or defense label, and friends linked to the level.
 * BeforeShow reads the level id from the panel's templateId attribute and builds every section
 * from it. It also closes ray hits on the level manager, and BeforeHidden reopens them. Each list
 * section destroys its old clones before cloning a hidden model again, so reopening the panel does
 * not stack entries. The battle button checks troops and hearts before starting a battle through
 * the curtain panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PveBattleController : GuiController
{
    public UILabel LabelLevelName;
    public GameObject ObjStar1;
    public GameObject ObjStar2;
    public GameObject ObjStar3;

    public UITable TabelRewards;
    public PveBattleRewardIcon RewardModel;

    public UITable TableRules;
    public UILocalize LocalizeRulesModel;

    public UIButton ButtonBattle;

    public UILabel LabelAttack;
    public UILabel LabelDefense;

    public UITable TableFrinds;
    public PveFriendIcon FriendIconModel;
    public UIButton ButtonFriendInvite;

    /// <summary>
    /// The level shown. It is replaced on each BeforeShow and read by every section.
    /// </summary>
    private LevelTemplate mTempalte;

    /// <summary>
    /// Clones made for the current level, kept so the next build can destroy them.
    /// </summary>
    private List<UILocalize> mRulesList = new List<UILocalize>();
    private List<PveBattleRewardIcon> mRewardsList = new List<PveBattleRewardIcon>();
    private List<PveFriendIcon> mFriendsList = new List<PveFriendIcon>();

    void Start()
    {       
        ButtonBattle.onClick.Add(new EventDelegate(OnclickBattle));
        ButtonFriendInvite.onClick.Add(new EventDelegate(OnclickInvite));    
    }   

    /// <summary>
    /// 何时被创建时被调用
    /// （除了ReLoad）
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);    
        mTempalte = LevelTemplate.GetTemplate(Attribute.Int("templateId"));       
        InitLevelInfo();
        // Paired with StartRayHit in BeforeHidden.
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

    private void InitLevelInfo()
    {
        // Both parts of Levels identify the level for star lookup. The first part picks the
        // localized name and the second is appended after a dot, e.g. the name plus ".5".
        int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(mTempalte.Levels[0], mTempalte.Levels[1]);
        // A star count of 0 to 3 turns on that many star objects; a count of 2 shows stars 1 and
        // 2.
        ObjStar1.SetActive(star >= 1 ? true : false);
        ObjStar2.SetActive(star >= 2 ? true : false);
        ObjStar3.SetActive(star >= 3 ? true : false);
        LabelLevelName.text = Localization.Get(LevelTemplate.LevelNameKey(mTempalte.Levels[0])) + "." + mTempalte.Levels[1];

        InitReward();
        InitRules();            

        // Only PlayerAttack levels show the attack label; every other level type shows the defense
        // label.
        if (mTempalte.LevelType == LevelType.PlayerAttack)
        {
            LabelAttack.gameObject.SetActive(true);
            LabelDefense.gameObject.SetActive(false);
        }
        else
        {
            LabelAttack.gameObject.SetActive(false);
            LabelDefense.gameObject.SetActive(true);
        }

        InitFriend();
    }

    /// <summary>
    /// Rebuilds the reward row from the reward NpcManager says can still be earned on this level.
    /// Each kind gets an icon only if its amount is above zero, in a fixed order: crystal, gold,
    /// meat, player exp, hero exp, blood 1 to 4, spirit.
    /// </summary>
    private void InitReward()
    {
        RewardModel.gameObject.SetActive(false);
        foreach (PveBattleRewardIcon icon in mRewardsList)
        {
            UnityEngine.Object.Destroy(icon.gameObject);
        }
        mRewardsList.Clear();

        NpcReward reward = GameApp.GameWorld.PlayerTown.mNpcManager.GetCanReward(mTempalte.Levels[0], mTempalte.Levels[1]);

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
        // Player and hero experience both use the "Level" sprite, so only their position tells
        // them apart.
        PveBattleRewardIcon ePlayerLevel = InitRewardIcon("Level", reward.mPlayerExp);
        if (ePlayerLevel != null)
        {
            mRewardsList.Add(ePlayerLevel);
        }
        PveBattleRewardIcon eHeroLevel = InitRewardIcon("Level", reward.mHeroExp);
        if (eHeroLevel != null)
        {
            mRewardsList.Add(eHeroLevel);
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
        TabelRewards.Reposition();
    }

    /// <summary>
    /// Returns null for zero or negative amounts, so the caller adds nothing. Otherwise it clones
    /// the hidden model with the same parent and scale, and sets the sprite name and the amount
    /// text.
    /// </summary>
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

    /// <summary>
    /// Builds one localized line per rule of this level. Attack levels choose a key by rule type,
    /// and defense levels use "DefenseRule" plus the enum number.
    /// </summary>
    private void InitRules()
    {
        LocalizeRulesModel.gameObject.SetActive(false);
        foreach (UILocalize icon in mRulesList)
        {
            UnityEngine.Object.Destroy(icon.gameObject);
        }
        mRulesList.Clear();
        List<Rule> ruleList = NpcManager.GetRulesDic(mTempalte.TemplateID);
        foreach (Rule rule in ruleList)
        {
            UILocalize icon = (UILocalize)UnityEngine.Object.Instantiate(LocalizeRulesModel, LocalizeRulesModel.transform.position, Quaternion.identity);
            icon.transform.parent = LocalizeRulesModel.transform.parent;
            icon.transform.localScale = LocalizeRulesModel.transform.localScale;
            icon.gameObject.SetActive(true);
            mRulesList.Add(icon);
            if (mTempalte.LevelType == LevelType.PlayerAttack)//进攻规则
            {               
                switch (rule.AttackRuleType)
                {
                    case NpcAttackRuleType.NumberMax:
                        int number = rule.Values[0];
                        // NumberMax passes its first value as the only argument of the key.
                        icon.SetKey("OnlyUseNumber", new object[] { number + "" });
                        break;
                    case NpcAttackRuleType.NoMagic:
                        // The key takes five arguments. Each rule value is a magic type, shown as
                        // the second name of its level-1 template, and unused slots get empty
                        // strings. So the values [2] fill slot 0 and leave four slots empty, and
                        // values past the fifth are ignored.
                        object[] noMagic = new object[5];
                        for (int i = 0; i < noMagic.Length; i++)
			            {
                            if (i < rule.Values.Count)
                            {
                                int type = rule.Values[i];
                                noMagic[i] = MagicTemplate.MagicDic[(EMagicType)type][1].Names[1];
                            }
                            else
                            {
                                noMagic[i] = string.Empty;
                            }
                        }
                        Debug.Log("NotUseMagic:" + noMagic);
                        icon.SetKey("NotUseMagic", noMagic);
                        break;
                    case NpcAttackRuleType.NoHero:
                        // Same filling as NoMagic, but with four hero slots.
                        object[] heroList = new object[4];
                        for (int i = 0; i < heroList.Length; i++)
                        {
                            if (i < rule.Values.Count)
                            {
                                int type = rule.Values[i];
                                heroList[i] = MonsterTemplate.HeroDic[(EHeroType)type][1].Names[1];
                            }
                            else
                            {
                                heroList[i] = string.Empty;
                            }                            
                        }
                        icon.SetKey("NotUseHero", heroList);
                        break;
                    case NpcAttackRuleType.NoMonster:
                        // Same filling with five monster slots.
                        object[] monsterList = new object[5];
                        for (int i = 0; i < monsterList.Length; i++)
                        {
                            if (i < rule.Values.Count)
                            {
                                int type = rule.Values[i];
                                monsterList[i] = MonsterTemplate.MonsterDic[(EMonsterType)type][1].Names[1];
                            } 
                            else
                            {
                                monsterList[i] = string.Empty;
                            }                            
                        }
                        icon.SetKey("NotUseMonster", monsterList);
                        break;
                    default:
                        break;
                }             
            }
            else//防守规则
            {
                // A SendStart rule still gets a cloned line, but no key is set on it.
                if (rule.DefenseRuleType != NpcDefenseRuleType.SendStart)
                {
                    // For example, an enum value of 2 uses the key "DefenseRule2".
                    icon.SetKey("DefenseRule" + (int)rule.DefenseRuleType);
                }               
            }
            
        }
        TableRules.Reposition();
    }


    /// <summary>
    /// Friend icons are built only if the friend system has a list for this level. Otherwise the
    /// old icons are only removed and the table is not repositioned.
    /// </summary>
    private void InitFriend()
    {
        FriendIconModel.gameObject.SetActive(false);
        foreach (PveFriendIcon item in mFriendsList)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        mFriendsList.Clear();
        if (GameApp.FriendSystem.mLevelDic.ContainsKey(mTempalte.TemplateID))
        {
            List<Friend> friendsList = GameApp.FriendSystem.mLevelDic[mTempalte.TemplateID];
            foreach (Friend fri in friendsList)
            {
                FBPlayer player = fri.mPlayer;
                PveFriendIcon icon = (PveFriendIcon)UnityEngine.Object.Instantiate(FriendIconModel, FriendIconModel.transform.position, Quaternion.identity);
                icon.transform.parent = FriendIconModel.transform.parent;
                icon.transform.localScale = FriendIconModel.transform.localScale;
                icon.InitPlayer(player);
                icon.gameObject.SetActive(true);
                mFriendsList.Add(icon);
            }
            TableFrinds.Reposition();
        }
    }

    /// <summary>
    /// On an attack level with no monster population and no battle heroes, this opens the
    /// no-monster window. Otherwise the battle needs at least one heart; the battle is set up
    /// before the curtain opens with the battle type and level id. Without a heart, a tip is shown
    /// instead.
    /// </summary>
    public void OnclickBattle()
    {
        LevelTemplate temp = LevelTemplate.GetTemplate(mTempalte.TemplateID);
        if (temp.LevelType == LevelType.PlayerAttack
            && GameApp.GameWorld.PlayerTown.MonsterPopula == 0
            && GameApp.GameWorld.PlayerTown.GetBattleHero().Count == 0)
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowNoMonster);
        }
        else if (GameApp.GameWorld.PlayerTown.HeartNumber > 0)
        {
            GameApp.GameWorld.PlayerTown.mNpcManager.InitBattle(temp.TemplateID);
            XTable info = new XTable();
            info["BattleType"] = (int)NextScene.BattleNpc;
            info["TemplateId"] = temp.TemplateID;
            GameApp.GameGui.OpenUI(EUiPanel.Curtain, info);
        }
        else
        {
            GameApp.GameGui.AddTips(ETipsType.NoMoreHeart);
        }
    }

    public void OnclickInvite()
    {
        // Calls FBController.Invite with null.
        FBController.Invite(null);
    }
}
