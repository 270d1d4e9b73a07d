/*
 * Drives the main menu HUD: Start wires every button to a private handler, and PresentData copies
 * the current town's level, experience, resources, shield time, badges and training population
 * into the labels and sliders on each refresh call. BeforeShow and BeforeHidden register and
 * unregister the panel with GameGui. Most handlers just open another panel through GameGui,
 * passing an XTable of arguments where the target panel needs them. The match-finding handler
 * chains checks (shield, gold cost, army) and hands itself or SureFind to follow-up windows as
 * callbacks, so the same checks can run again from those windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MainMenuController : GuiController 
{
    /// <summary>
    /// Each field is assigned in the scene; Start dereferences every button field, so a missing
    /// assignment fails there with a null reference.
    /// </summary>
    public UIButton						ButtonNpc;						//chat
    public UIButton						ButtonBattleNpc;				//npc

    public UIButton						ButtonBuild;					//build
    public UIButton						ButtonMail;						//message
    public UIButton						ButtonRank;						//rank
    public UIButton						TakeBattle;						//battle
    public UILabel                      NewValue;

    public UISlider                     ExpSlider;                      //exp
    public UILabel						ExpValue;
    public UITexture                    FaceIcon;
    public UILabel                      Level;
    public UILabel						PlayerName;                     //nickName

    public UILabel                      MedalValue;                     //medal
    public UILabel						ShieldValue;                    //Shields
    public UILabel						CrystalValue;                   //Crystal
    public UISlider						GoldSlider;                     //gold
    public UILabel						GoldValue;
    public UIButton						ButtonGoldAdd;
    public UISlider						MeatSlider;                     //meat
    public UILabel						MeatValue;
    public UIButton						ButtonMeatAdd;
    public UIButton						ButtonCrystalBackground;
    public UIButton						ButtonCrystalAdd;
    public UILabel						BuilderValue;                   //build
    public UILabel						GoldMaxValue;
    public UILabel						GoldPerHourValue;
    public UILabel						MeatMaxValue;
    public UILabel						MeatPerHourValue;
    public UILabel                      FirstPayTimeLeft;                   //firstpay time
    public UILabel                      ExpMaxValue;

    public GameObject                   AchievementNew;

    public UILabel                      AchievementNewPoint;
    public GameObject                   MailNew;

    public UILabel                      MailNewPoint;
    public UIButton                     ButtonCombat;


    public GameObject                   NPCcrystalTips;  

    public UIButton                     ButtonTrainNumber;              //Train
    public UILabel                      LabelTrainNumber;

    public UIButton                     FindMach;              
    public UILabel						CostValue;                      //CostValue
    /// <summary>
    /// Of the two private ints, no method here reads or writes either one.
    /// </summary>
    private int                         mCurrentLevel;
    private int                         mCostValue;

    public UIButton                     ButtonTest;

    /// <summary>
    /// Set once the profile picture has been copied into FaceIcon, so later PresentData calls stop
    /// checking for it.
    /// </summary>
    private	bool                        mIsLoadIcon     = false;

    void Start()
    {
        //add eventDelegate
        ButtonBuild.onClick.Add(new EventDelegate(OnClickBuilder));
        ButtonRank.onClick.Add(new EventDelegate(OnClickRank));
        ButtonBattleNpc.onClick.Add(new EventDelegate(OnClickBattleNpc));
        ButtonMail.onClick.Add(new EventDelegate(OnClickSystemMail));
        ButtonNpc.onClick.Add(new EventDelegate(OnClickNpc));
        TakeBattle.onClick.Add(new EventDelegate(OnClickBattle));
        FindMach.onClick.Add(new EventDelegate(OnclickFindMach));
        // The crystal background and the crystal add button both lead to the same shop handler.
        ButtonCrystalBackground.onClick.Add(new EventDelegate(OnclickCrystal));
        ButtonCrystalAdd.onClick.Add(new EventDelegate(OnclickCrystal));
        ButtonCombat.onClick.Add(new EventDelegate(OnclickCombat));
        ButtonTrainNumber.onClick.Add(new EventDelegate(OnclickTrainNumber));
        ButtonTest.onClick.Add(new EventDelegate(OnclickTest));
        ButtonGoldAdd.onClick.Add(new EventDelegate(OnclickGoldAdd));
        ButtonMeatAdd.onClick.Add(new EventDelegate(OnclickMeatAdd));
    }

    public override void BeforeShow()
    {
        // Paired with ClosedUI in BeforeHidden, so GameGui's bookkeeping of opened panels stays
        // balanced.
        GameApp.GameGui.OpenedUI(this.gameObject);
        if (GameApp.GameWorld.PlayerTown != null)
        {
            OnclickCombat();
        }
    }

    public override void PresentData(float elapsed)
    {
        // With no current town the whole refresh is skipped and every label keeps its last value.
        if (GameApp.GameWorld.CurrentTown != null)
        {
            Town town = GameApp.GameWorld.CurrentTown;
            // A zero count hides the parent of the label, badge included, instead of showing "0".
            if (town.NewValue == 0)
            {
                NewValue.parent.gameObject.SetActive(false);
            }
            else
            {
                NewValue.parent.gameObject.SetActive(true);
                NewValue.text = town.NewValue + "";
            }
            Level.text          = town.PlayerLevel + "";
            // Experience is truncated to an int, then divided as a float by the level's maximum,
            // e.g. 150 exp against a maximum of 300 gives a slider value of 0.5.
            ExpSlider.value     = (int)town.ExpNumber / (float)GameWorld.GetExpMaxByLevelUp(town.PlayerLevel);
            ExpValue.text       = town.ExpNumber + "";
            PlayerName.text     = town.NickName;
            MedalValue.text     = town.Medal + "";
            ExpMaxValue.text    = GameWorld.GetExpMaxByLevelUp(town.PlayerLevel) + "";
            //update resource value
            NumberTrance crystalASL = CrystalValue.transform.parent.GetComponent<NumberTrance>();//crystalAnimationSmoothLoop
            if (crystalASL == null)
            {
                CrystalValue.text = town.CrystalNumber + "";
            } 
            else
            {
                if (!crystalASL.mLabelIsTrance)
                {
                    crystalASL.SetLabel((int)town.CrystalNumber);
                }
            }
          
            NumberTrance meatASL = MeatValue.transform.parent.GetComponent<NumberTrance>();//meatAnimationSmoothLoop
            if (meatASL == null)
            {
                // Stock and maximum are both truncated to int before the float division, e.g. 2500
                // meat against a maximum of 10000 gives 0.25.
                MeatSlider.value = (int)town.MeatStockTotal / (float)(int)town.MeatMax;
                MeatValue.text = town.MeatStockTotal + "";
            }
            else
            {
                if (!meatASL.mLabelIsTrance)
                {
                    meatASL.SetLabel((int)town.MeatStockTotal);
                    meatASL.SetSlider((int)town.MeatStockTotal / (float)(int)town.MeatMax);
                }
            }
                      
            NumberTrance goldASL = GoldValue.transform.parent.GetComponent<NumberTrance>();//goldAnimationSmoothLoop
            if (goldASL == null)
            {
                GoldSlider.value = (int)town.GoldStockTotal / (float)(int)town.GoldMax;
                GoldValue.text = town.GoldStockTotal + "";
            }
            else
            {
                if (!goldASL.mLabelIsTrance)
                {
                    // For gold the slider is set before the label, the reverse of the meat order;
                    // both come from the same stock and maximum.
                    goldASL.SetSlider((int)town.GoldStockTotal / (float)(int)town.GoldMax);
                    goldASL.SetLabel((int)town.GoldStockTotal);
                }
            }
            BuilderValue.text           = town.WorkerNumber + "/" + town.WorkerMaxNumber;
            GoldMaxValue.text           = town.GoldMax + "";
            GoldPerHourValue.text       = town.ProductGoldHour+ "";
            MeatMaxValue.text           = town.MeatMax + "";
            MeatPerHourValue.text       = town.ProductMeatHour + "";
            ShieldValue.text            = GameWorld.GetTimeString((int)town.mProtectTimeLeft);
            // The badge count sums unreceived achievement points, finished task points and
            // finished daily quest points, plus one when a daily object exists, e.g. 2 + 1 + 0
            // with mDaily set gives 4.
            int achievementNew          = GameApp.AchievementSystem.mUnReceivePoint + GameApp.TaskSystem.mFinishPoint + GameApp.DailyQuestSystem.mFinishPoint;
            if (GameApp.GameWorld.mDaily != null) 
            {
                achievementNew++;
            }
            if (achievementNew > 0)
            {
                AchievementNew.SetActive(true);
                AchievementNewPoint.text        = achievementNew + "";
            }
            else
                AchievementNew.SetActive(false);

            // Attack, defense and system mail counts are summed into a single mail badge number.
            int mailNew = GameApp.MailSystem.mAttackNewMails + GameApp.MailSystem.mDefenseNewMails + GameApp.MailSystem.mSystemNewMails;
            if (mailNew > 0)
            {
                MailNew.SetActive(true);
                MailNewPoint.text               = mailNew + "";
            }
            else
                MailNew.SetActive(false);

            // The first-pay countdown is shown only while time is left, formatted from whole
            // seconds by GetTimeString.
            if (GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft > 0f)
            {
                FirstPayTimeLeft.parent.gameObject.SetActive(true);
                FirstPayTimeLeft.text = GameWorld.GetTimeString((int)GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft);
            }
            else 
            {
                FirstPayTimeLeft.parent.gameObject.SetActive(false);
            }
          
            List<Barracks> train = town.Barracks;
            // The training button is visible only when the town has at least one barracks; the
            // label's numerator comes from CurrentTown but its capacity comes from PlayerTown.
            if(train.Count > 0)
            {
                ButtonTrainNumber.gameObject.SetActive(true);
                LabelTrainNumber.text = town.MonsterPopula + "/" + GameApp.GameWorld.PlayerTown.MaxCapacityPopulation;
            } 
            else
            {
                ButtonTrainNumber.gameObject.SetActive(false);
            }

            if (!mIsLoadIcon)
            {
                // Checked on every refresh until both the profile and its picture exist, so a
                // picture that arrives late is still picked up.
                if (FBController.mMe != null)
                {
                    if (FBController.mMe.mFBPicture != null)
                    {
                        FaceIcon.mainTexture = FBController.mMe.mFBPicture;
                        mIsLoadIcon = true;

                    }
                }
            }
        
        }

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(this.gameObject);
    }

    private void OnClickBattle()                //pve
    {
        // The build panels and this menu are closed before the PvE menu opens; ShowPveLevel runs
        // only after the panel has been opened.
        GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        GameApp.GameGui.CloseUI(EUiPanel.BuildOKorNo);
        GameApp.GameGui.OpenUI(EUiPanel.PveMenu);
        PveLevelManager.Instances.ShowPveLevel();
    }

    private void OnClickNpc()
    {
        GameApp.GameGui.OpenUI(EUiPanel.NpcTool);
    }

    private void OnClickSystemMail()
    {
        GameApp.GameGui.OpenUI(EUiPanel.SentMail);
    }

    /// <summary>
    /// Unlike OnClickBattle, this path leaves the build panels open and does not call ShowPveLevel.
    /// </summary>
    private void OnClickBattleNpc()
    {
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        GameApp.GameGui.OpenUI(EUiPanel.PveMenu);
    }

    private void OnClickBuilder()                       //build
    {
        GameApp.GameGui.OpenUI(EUiPanel.Builder);
    }

    private void OnClickRank()                      //Rank
    {
        // The Rank panel receives its "Type" as 1 through the argument table.
        XTable args = new XTable();
        args["Type"] = 1;
        GameApp.GameGui.OpenUI(EUiPanel.Rank,args);
    }

    /// <summary>
    /// Nothing happens while NGController.mIsNGing is true.
    /// </summary>
    private void OnclickFindMach()                  //batter find mach
    {
        if (!NGController.mIsNGing)
        {
            // A nonzero protection start time means a shield is active; the shield window gets
            // this method as its callback, so the whole check chain runs again if that window
            // calls it.
            if (GameApp.GameWorld.PlayerTown.ProtectStartTime != 0)
            {
                GameApp.GameGui.OpenUI(EUiPanel.WindowShieldIsActive, null, OnclickFindMach);
                return;
            }
            // The search cost depends on the palace level and is paid in gold.
            int cost = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
            if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Gold, cost))
            {
                SureFind();
            }
            else//gold不够
            {
                // When gold is short, the crystal window is told which currency and what amount
                // ResourcesDvalue reports for the cost; SureFind is passed as its continuation.
                XTable args = new XTable();
                args["Type"] = (int)BuyCrystalType.StockNotEnough;
                args["CurrencyType"] = (int)ECurrencyType.Gold;
                args["Name"] = string.Empty;
                args["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue(ECurrencyType.Gold, cost);
                args["Action"] = (int)RechargeSuccessAction.BuyGold;
                args["TemplateId"] = 0;
                GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, args, SureFind);
            }
        }
    }

    private void SureFind()
    {
        // Matching needs an army: with zero monster population and no battle heroes, a warning
        // window opens instead of the match scene.
        if (GameApp.GameWorld.PlayerTown.MonsterPopula == 0 && GameApp.GameWorld.PlayerTown.GetBattleHero().Count == 0)
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowNoMonster);
        }
        else
        {
            // The Curtain panel receives the BattleMatch scene type.
            XTable argsTable = new XTable();
            argsTable["BattleType"] = (int)NextScene.BattleMatch;
            GameApp.GameGui.OpenUI(EUiPanel.Curtain, argsTable);
        }
    }

    private void OnclickCrystal()                   //buy crystal 
    {
        GameApp.GameGui.OpenUI(EUiPanel.ShopCrystal);
    }


    private void OnclickGoldAdd()
    {
        // The .Value fields are compared exactly; only a completely full store shows the "no more
        // gold" tip instead of the crystal window.
        if (GameApp.GameWorld.PlayerTown.GoldMax.Value != GameApp.GameWorld.PlayerTown.GoldStockTotal.Value)
        {
            XTable args = new XTable();
            args["Type"] = (int)BuyCrystalType.StockNotEnough;
            args["CurrencyType"] = (int)ECurrencyType.Gold;
            args["Name"] = string.Empty;
            // The amount is computed against the full GoldMax rather than a cost, and Action is
            // the literal 7 rather than an enum member.
            args["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue(ECurrencyType.Gold, (int)GameApp.GameWorld.PlayerTown.GoldMax);
            args["Action"] = 7;     //Add
            args["TemplateId"] = 0;
            GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, args);
        }
        else
        {
            GameApp.GameGui.AddTips(ETipsType.NoMoreGold);
        }
    }

    private void OnclickMeatAdd()
    {
        // Same flow as OnclickGoldAdd, applied to meat and its own tip.
        if (GameApp.GameWorld.PlayerTown.MeatMax.Value != GameApp.GameWorld.PlayerTown.MeatStockTotal.Value)
        {
            XTable args = new XTable();
            args["Type"] = (int)BuyCrystalType.StockNotEnough;
            args["CurrencyType"] = (int)ECurrencyType.Meat;
            args["Name"] = string.Empty;
            args["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue(ECurrencyType.Meat, (int)GameApp.GameWorld.PlayerTown.MeatMax);
            args["Action"] = 7;     //Add
            args["TemplateId"] = 0;
            GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, args);
        }
        else 
        {
            GameApp.GameGui.AddTips(ETipsType.NoMoreMeat);
        }
    }

    private void OnclickCombat()
    {
    }

    private void OnclickTrainNumber()               //Train
    {

        // Only the first barracks in the list is selected as the facility before the Train panel
        // opens.
        if (GameApp.GameWorld.PlayerTown.Barracks.Count > 0)
        {
            Barracks train = GameApp.GameWorld.PlayerTown.Barracks[0];
            GameApp.GameGui.SetCholiseFacilityActive(train);
            GameApp.GameGui.OpenUI(EUiPanel.Train);
        }
    }

    private void OnclickTest()
    {
        // Opens the Curtain with the BattleNGAttack scene type and an extra "Test" flag of 1.
        XTable argsTable = new XTable();
        argsTable["BattleType"] = (int)NextScene.BattleNGAttack;
        argsTable["Test"] = 1;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, argsTable);
    }



}
