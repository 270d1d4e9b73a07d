/*
 * Asks the player to spend crystal, either to finish something at once or to buy missing gold or
 * meat, with the case chosen by the "Type" attribute. BeforeShow hides the messages, stores the
 * type in mType and calls one Init method, which reads cost and names from the attributes into
 * fields and fills the labels. OnclickYes branches on mType again: it checks or spends crystal
 * using those fields, runs the OnClickYes callback, and opens the crystal purchase window when the
 * player cannot pay. The dialog then closes, unless bought gold or meat would overflow storage.
 */
using UnityEngine;
using System;

public class WindowUseCrystalController : GuiController
{
	public GameObject TextFinishNow;
	public UILabel FinishNowCrystal;
	public UILocalize FinishNowName;
	public GameObject TextFinishTraining;
	public UILabel FinishTrainingNumber;
	public GameObject TextFinishResearch;
	public UILocalize FinishResearchName;
	public UILabel FinishResearchNumber;
	public GameObject TextNeedMore;
	public UILabel NeedMoreNumber;
	public GameObject TextNeedMoreGold;
	public GameObject TextNeedMoreMeat;
	public GameObject TitleFinishNow;
	public GameObject TitleYouNeedMore;
	public GameObject TextTitleGold;
	public GameObject TextTitleMeat;
	public GameObject TextFinishPoint;
	public UILabel FinishPointNumber;
	public GameObject TextFinishHeal;
	public UILabel FinishHealNumber;
	public GameObject TextFinishEvolution;
	public UILabel FinishEvolutionNumber;
	public GameObject TextUnlockHero;
	public UILabel UnlockHeroNumber;
	public UIButton ButtonYes;
	public UILabel CrystalNumber;

	/// <summary>
	/// Case chosen in BeforeShow. OnclickYes needs it and the fields below to have been set by the
	/// matching Init method.
	/// </summary>
	private int mType;
	/// <summary>
	/// Crystal price shown on the button. For finish cases it comes straight from the "Crystal"
	/// attribute; for buying resources it is computed.
	/// </summary>
	private SecureInt mCrystal;
	private string mName;
	private ECurrencyType mCurrencyType;
	/// <summary>
	/// Amount of gold or meat being bought, from the "Number" attribute.
	/// </summary>
	private SecureInt mResourceDvalue;

	// Use this for initialization
	void Start ()
	{
		ButtonYes.onClick.Add (new EventDelegate (OnclickYes));
	}

	public override void BeforeShow ()
	{
		GameApp.GameGui.OpenedUI (gameObject);

		//设置提示界面提示文本状态
		TextFinishNow.SetActive (false);
		TextFinishTraining.SetActive (false);
		// The gold and meat texts are left as they are here; only InitNeedMore switches them.
		TextNeedMore.SetActive (false);
		TextFinishResearch.SetActive (false);
		TextFinishPoint.SetActive(false);
		TextFinishEvolution.SetActive(false);
		TextFinishHeal.SetActive(false);
		TitleFinishNow.SetActive(false);
		TitleYouNeedMore.SetActive(false);
		TextUnlockHero.SetActive(false);

		// An unmatched type shows no message text and keeps mCrystal from any earlier showing.
		mType = Attribute.Int ("Type");
		// Some branches compare against enum values and others against literals; each compares the
		// same int.
		if ((int)BuyCrystalType.StockNotEnough == mType) {
			// 你需要更多
			InitNeedMore ();
		} else if (2 == mType) {
			// 立即完成
			InitFinishNow ();
		} else if (3 == mType) {
			//完成训练
			InitFinishTraining ();
		} else if (4 == mType) {
			//完成科技研究
			InitFinishResearch ();
		} else if ((int)ECrystalUsingType.Lab == mType) {
			//立即完成点兵
			InitFinishPoint();
		} else if (6 == mType) {
			//立即完成进化
			InitFinishiEvolution();
		} else if ((int)EUseCrystal.CureHero == mType) {
			//立即完成治疗
			InitFinishiHealthHero();
		} else if (8 == mType) {
			//解锁英雄
			InitUnlockHero();
		}
	}

	public override void PresentData (float elapsed)
	{

	}

	public override void BeforeHidden ()
	{
		GameApp.GameGui.ClosedUI (gameObject);
		GameApp.GameGui.CloseUI (EUiPanel.WindowUseCrystal);
	}

	//你要立即完成xx，需要水晶
	void InitFinishNow ()
	{
		TitleFinishNow.SetActive(true);
		TextFinishNow.SetActive (true);
		// The name attribute is a localization key, passed to SetKey rather than shown as text.
		mCrystal = Attribute.Int ("Crystal");
		mName = Attribute.String ("Name");
		FinishNowCrystal.text = mCrystal + "";
		FinishNowName.SetKey (mName);
		CrystalNumber.text = mCrystal + "";
	}

	//您需要额外的XX 需要水晶
	void InitNeedMore ()
	{
		TitleYouNeedMore.SetActive(true);
		TextNeedMore.SetActive (true);
		mCurrencyType = (ECurrencyType)Attribute.Int ("CurrencyType");
		mName = Attribute.String ("Name");
		mResourceDvalue = Attribute.Int ("Number");
		// The crystal price is derived from the missing amount by GameWorld.ResourceCostCrystal
		// rather than passed in.
		mCrystal = GameWorld.ResourceCostCrystal ((int)mResourceDvalue);

		// Only Gold and Meat change the visible texts; any other currency leaves them as
		// previously set.
		switch (mCurrencyType) {
		case ECurrencyType.Gold:
			TextNeedMoreGold.SetActive (true);
			TextNeedMoreMeat.SetActive (false);
			TextTitleGold.SetActive (true);
			TextTitleMeat.SetActive (false);
			break;
		case ECurrencyType.Meat:
			TextNeedMoreGold.SetActive (false);
			TextNeedMoreMeat.SetActive (true);
			TextTitleGold.SetActive (false);
			TextTitleMeat.SetActive (true);
			break;
		}
		NeedMoreNumber.text = mResourceDvalue + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即完成训练
	void InitFinishTraining ()
	{
		TitleFinishNow.SetActive(true);
		TextFinishTraining.SetActive (true);
		mCrystal = Attribute.Int ("Crystal");
		FinishTrainingNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即完成科技研究
	void InitFinishResearch ()
	{
		TitleFinishNow.SetActive(true);
		TextFinishResearch.SetActive (true);
		mCrystal = Attribute.Int ("Crystal");
		mName = Attribute.String ("Name");
		FinishResearchName.SetKey (mName);
		FinishResearchNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即完成点兵
	void InitFinishPoint(){
		TitleFinishNow.SetActive(true);
		TextFinishPoint.SetActive(true);
		mCrystal = Attribute.Int ("Crystal");
		FinishPointNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即完成进化
	void InitFinishiEvolution(){
		TitleFinishNow.SetActive(true);
		TextFinishEvolution.SetActive(true);
		mCrystal = Attribute.Int ("Crystal");
		FinishEvolutionNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即完成治疗
	void InitFinishiHealthHero(){
		TitleFinishNow.SetActive(true);
		TextFinishHeal.SetActive(true);
		mCrystal = Attribute.Int ("Crystal");
		FinishHealNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}

	//立即解锁英雄
	void InitUnlockHero(){
		TitleFinishNow.SetActive(true);
		TextUnlockHero.SetActive(true);
		mCrystal = Attribute.Int ("Crystal");
		UnlockHeroNumber.text = mCrystal + "";
		CrystalNumber.text = mCrystal + "";
	}
	void OnclickYes ()
	{
		if ((int)BuyCrystalType.StockNotEnough == mType) {
			// Refuses when the bought amount would push stock over capacity. For example, 500 gold
			// with 9800 stored and a 10000 limit gives 10300, so a tip is shown instead.
			if ((ECurrencyType.Gold == mCurrencyType && mResourceDvalue + GameApp.GameWorld.PlayerTown.GoldStockTotal > GameApp.GameWorld.PlayerTown.GoldMax) || (ECurrencyType.Meat == mCurrencyType && mResourceDvalue + GameApp.GameWorld.PlayerTown.MeatStockTotal > GameApp.GameWorld.PlayerTown.MeatMax)) {
				if (ECurrencyType.Gold == mCurrencyType) {
					GameApp.GameGui.AddTips (ETipsType.NoMoreGold);
				} else {
					GameApp.GameGui.AddTips (ETipsType.NoMoreMeat);
				}
				// Returning here skips the closing call at the end, so the dialog stays open.
				return;
			}
			// Crystal is deducted first, and only if that succeeds are the action recorded and the
			// gold or meat added. Meat purchases are tagged "buy_wine".
			if (GameApp.GameWorld.PlayerTown.ReductResources (ECurrencyType.Crystal, mCrystal, mCurrencyType == ECurrencyType.Gold ? "buy_gold" : "buy_wine", 1)) {
				int dAction = Attribute.Int ("Action");
				int nTemplateId = Attribute.Int ("TemplateId");
				GameApp.GameWorld.AddRecordAction (ERecordAction.BuyResource, new object[] {
					(int)mCurrencyType,
					mResourceDvalue,
					dAction,
					nTemplateId
				});
				GameApp.GameWorld.PlayerTown.AddResources (mCurrencyType, mResourceDvalue, mCurrencyType == ECurrencyType.Gold ? "buy_gold" : "buy_wine");

				if (OnClickYes != null) {
					OnClickYes ();
					// Analytics run only when a callback is set. PalaceLevel is padded to three
					// digits, so level 7 becomes "007".
					GA.SettingsGA.SetCustomArea (GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
                    if (mCurrencyType == ECurrencyType.Gold) {
                        GA.API.Design.NewEvent("use_crystal:buy_gold", (float)mCrystal);
                    } else {
                        GA.API.Design.NewEvent("use_crystal:buy_meat", (float)mCrystal);
                    }
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		} else if (2 == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				// ChoisedFacility is cast with as, so a facility that is not a Building is passed
				// as null.
				GameApp.GameWorld.PlayerTown.FinishWorkeNow (mCrystal, GameApp.GameGui.ChoisedFacility as Building);

				GA.SettingsGA.SetCustomArea (GameApp.GameWorld.PlayerTown.PalaceLevel.ToString ("000"));
				GA.API.Design.NewEvent ("use_crystal:finish_build", (float)mCrystal);


				// Reports the crystal spent as a purchase of one "finish_build" item.
				TDGAItem.OnPurchase("finish_build", 1, mCrystal);
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		} else if (3 == mType) {
			// For types 3 to 8 this method only checks the crystal balance before calling the
			// callback; it deducts no crystal itself.
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			} 
		} else if (4 == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		}else if ((int)ECrystalUsingType.Lab == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		}else if (6 == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		}else if ((int)EUseCrystal.CureHero == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		}else if (8 == mType) {
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, mCrystal)) {
				if (OnClickYes != null) {
					OnClickYes ();
				}
			} else {
				GameApp.GameGui.OpenUI (EUiPanel.WindowGetCrystal);
			}
		}
		// Reached on every path except the storage overflow return, including after the crystal
		// purchase window was opened.
		GameApp.GameGui.CloseUI (EUiPanel.WindowUseCrystal);
	}
}
