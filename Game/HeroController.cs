/*
 * Drives the hero detail screen: it shows one hero's experience, health, stars, 3D model, stats,
 * evolution state and skill slots, and lets the player evolve the hero, learn skills or share an
 * evolution. BeforeShow takes the hero from ParamS and calls InitHero, which rebuilds every
 * section from the hero and its template. PresentData then refreshes only the evolution countdown
 * each frame and calls InitHero again when it reaches zero. mHero, mIsHasHero and mEvolutionState
 * are shared by all handlers. BeforeHidden clears mHero, so no handler may run between hiding and
 * the next BeforeShow.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroController : GuiController
{
	public UIButton ButtonBack;

	public UILocalize LocalizeName;
	public UISlider SliderExp;
	public UILabel LabelExpValue;
	public UILabel LabelLevelValue;
	public GameObject ObjLevelMax;
	public UISlider HPSlider;
	public UILabel HPLabel;
	public UITable TableStar;
	public GameObject ObjStarModel;

	public GameObject ObjRest;
	public GameObject ObjArrows;
	public UILabel LabelSpiritTime;


	public HeroSkillLearnPanel HeroSkillLearnPanel;

	public GameObject ObjBaseStandPoint;
	/// <summary>
	/// Model clone placed at ObjBaseStandPoint; InitBaseInfo destroys and recreates it on every
	/// refresh, and OnclickWindows2Back restarts its idle animation.
	/// </summary>
	private GameObject mCurrentBase3DIcon;
	
	public UITable TableProperty;
	public UILabel LabelHealth;
	public UILabel LabelDamage;
	public UILabel LabelMagicDamage;
	public UILabel LabelDefense;
	public UILabel LabelMagicDefense;
	public UILocalize LocalizeRange;
	public UILocalize LocalizeReload;
	public UILocalize LocalizeFavoriteTarget;
	public UILocalize LocalizeDamageType;

	public GameObject ObjEvolution;
	public UIButton ButtonEvolution;
	public UISprite SpriteCurrencyIcon;
	public UILabel LabelEvolutionPrice;
	public GameObject ObjTextNeedPalace;
	public UILabel LabelNeedPalaceLevel;

	public GameObject ObjEvolutioning;
	public UILabel LabelEvolutioningTimeLeft;
	public UIButton ButtonFinishEvolutioning;
	public UILabel LabelFinishEvolutioningCrystalNumber;
	
	public HeroSkillIcon IconActiveSkill;
	public HeroSkillIcon IconPassiveSkill_1;
	public HeroSkillIcon IconPassiveSkill_2;
	public HeroSkillIcon IconPassiveSkill_3;
	public HeroSkillIcon IconPassiveSkill_4;

	public UIButton ButtonLearnSkill;

	public GameObject ObjOldSkill;
	public UISprite SpriteOldSkillIcon;
	public UISprite SpriteOldSkillLevel;
	public UILocalize LabelOldSkillName;
	public UILocalize LabelOldSkillDes;

	public Animation AnimationEvolutionComplete;

	public UIButton ButtonOk;

	public UIButton ButtonShare;
	public UILabel LabelShareReward;
	public UILabel LabelHeroName;
	public GameObject ObjStar1;
	public GameObject ObjStar2;
	public GameObject ObjStar3;
	public GameObject ObjStar4;
	public GameObject ObjStar5;
	public GameObject ObjHeroStandPoint;
	/// <summary>
	/// Second model clone, used only by the share overlay built in InitShareInfo; it is kept apart
	/// from mCurrentBase3DIcon so each view owns and destroys its own copy.
	/// </summary>
	private GameObject mCurrent3DIcon;

	private Hero mHero;
	/// <summary>
	/// True when the player's town owns a hero of this template's HeroType; when false the screen
	/// shows the hero read-only, with no evolution panel and no skill learning.
	/// </summary>
	private bool mIsHasHero;
	/// <summary>
	/// Last state passed to InitEvolutionInfo; PresentData checks it to decide whether a countdown
	/// is running.
	/// </summary>
	private EHeroEvolutionStateType mEvolutionState;
	/// <summary>
	/// Star clones made from ObjStarModel, kept so the next InitStar can destroy them before making
	/// new ones.
	/// </summary>
	private List<GameObject> mStars = new List<GameObject>();

	private void Start()
	{
		// All five skill icons share one handler; the icon passed in tells it which skill and
		// which template table to read.
		IconActiveSkill.OnclickSkillIcon += OnclickSkillIcon;
		IconPassiveSkill_1.OnclickSkillIcon += OnclickSkillIcon;
		IconPassiveSkill_2.OnclickSkillIcon += OnclickSkillIcon;
		IconPassiveSkill_3.OnclickSkillIcon += OnclickSkillIcon;
		IconPassiveSkill_4.OnclickSkillIcon += OnclickSkillIcon;
		
		ButtonEvolution.onClick.Add(new EventDelegate(OnclickEvolution));
		ButtonFinishEvolutioning.onClick.Add(new EventDelegate(OnclickFinishEvolutioning));
		
		ButtonLearnSkill.onClick.Add(new EventDelegate(OnclickLearnSkill));

		ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
		
		// Closing the skill learning panel restarts the base model's idle animation.
		HeroSkillLearnPanel.ButtonBack.onClick.Add(new EventDelegate(OnclickWindows2Back));
	}

	public override void BeforeShow()
	{
		GameApp.GameGui.OpenedUI(gameObject);

		// Attribute is the panel's attribute text; any occurrence of "Hidden" hides the back
		// button.
		if (Attribute.Contains("Hidden"))
		{
			ButtonBack.gameObject.SetActive(false);
		}
		else
		{
			ButtonBack.gameObject.SetActive(true);
		}

		// ParamS must hold a Hero; InitHero dereferences mHero at once, so a null or other type
		// fails here or on the next line.
		mHero = (Hero)ParamS;
		
		InitHero();
	}
	
	public override void PresentData(float elapsed)
	{
		// Only a running evolution needs per-frame work; in every other state the screen is static
		// until the next InitHero.
		if (mHero != null && mIsHasHero && mEvolutionState == EHeroEvolutionStateType.Evolutioning)
		{
			int evolutionTimeLeft = mHero.GetEvolutionTimeLeft();
			
			if (evolutionTimeLeft > 0)
			{
				LabelEvolutioningTimeLeft.text = GameWorld.GetTimeString(evolutionTimeLeft);
				// The crystal price shrinks with the remaining time, so it is recomputed every
				// frame together with the time label.
				LabelFinishEvolutioningCrystalNumber.text = GameWorld.TimeCostCrystal(evolutionTimeLeft) + "";
			}
			else
			{
				// Time is up: InitHero re-reads the evolution state, which replaces
				// mEvolutionState, so this branch stops running once the state has left
				// Evolutioning.
				InitHero();
			}
		}
	}

	public override void BeforeHidden()
	{
		GameApp.GameGui.ClosedUI(gameObject);
		// Cleared so that PresentData's null check stops countdown updates while the panel is
		// hidden.
		mHero = null;

		AnimationEvolutionComplete.gameObject.SetActive(false);
	}

	public void InitHero()
	{
		// Ownership is looked up by hero type in the player's town, not by this Hero instance.
		mIsHasHero = GameApp.GameWorld.PlayerTown.Heroes.ContainsKey(mHero.mMonsterTemplate.HeroType);;

		// InitBaseInfo must run before InitShareInfo, which copies the name label text that
		// InitBaseInfo sets.
		InitBaseInfo();
		InitProperty();
		
		if (mIsHasHero)
		{
			EHeroEvolutionStateType state = mHero.GetEvolutionState();
			InitEvolutionInfo(state);
			// Skill learning is offered only from two stars up; a one-star owned hero gets no
			// learn button.
			ButtonLearnSkill.gameObject.SetActive(mHero.mStar > 1 ? true : false);
		}
		else
		{
			// An unowned hero is shown as LessLevel, which hides both the evolution panel and the
			// countdown panel.
			InitEvolutionInfo(EHeroEvolutionStateType.LessLevel);
			ButtonLearnSkill.gameObject.SetActive(false);
		}

		InitSkillsInfo();
		
		InitShareInfo();
		
		HeroSkillLearnPanel.UpdateBloodNumber();
	}

	private void InitBaseInfo()
	{
		LocalizeName.SetKey(mHero.mMonsterTemplate.Names[1]);

		// The (int) cast applies to mExperience alone, and dividing by a float keeps a fraction;
		// for example 150 experience over UpgradeEXP 300 gives 0.5.
		SliderExp.value = (int)mHero.mExperience / (float)mHero.mMonsterTemplate.UpgradeEXP;
		LabelExpValue.text = mHero.mExperience + "/" + mHero.mMonsterTemplate.UpgradeEXP;
		LabelLevelValue.text = mHero.mMonsterTemplate.Level + "";

		// UpdateTo of 0 marks the last level, so the max-level marker replaces the experience
		// numbers.
		if (mHero.mMonsterTemplate.UpdateTo == 0)
		{
			ObjLevelMax.SetActive(true);
			LabelExpValue.gameObject.SetActive(false);
		}
		else
		{
			ObjLevelMax.SetActive(false);
			LabelExpValue.gameObject.SetActive(true);
		}
		
		
		// mHpLife is a fraction of full health; for Health 1000 and mHpLife 0.75 the label reads
		// "750 / 1000" and the slider sits at 0.75.
		HPLabel.text = (int)(mHero.mMonsterTemplate.Health * mHero.mHpLife) + " / " + mHero.mMonsterTemplate.Health;
		HPSlider.value = mHero.mHpLife;
		
		InitStar(mHero.mStar);
			
		if (mCurrentBase3DIcon != null)
		{
			Destroy(mCurrentBase3DIcon);
			mCurrentBase3DIcon = null;
		}
		
		// The root and every child of the model are moved to the UI layer so the whole model draws
		// along with the other UI-layer objects.
		int layer = LayerMask.NameToLayer("UI");
		
		mCurrentBase3DIcon= GameApp.InstantiatePrefab(mHero.mMonsterTemplate.Model);
		mCurrentBase3DIcon.layer = layer;
		mCurrentBase3DIcon.transform.position = ObjBaseStandPoint.transform.position;
		
		var list = XUtility.FindAllChildren(mCurrentBase3DIcon.transform);
		
		foreach (var trans in list)
		{
			trans.gameObject.layer = layer;
		}
		
		mCurrentBase3DIcon.transform.parent = ObjBaseStandPoint.transform;
		mCurrentBase3DIcon.transform.localScale = ObjBaseStandPoint.transform.localScale;
		// Shifts the model so its "StandPoint" child, rather than its pivot, lands on
		// ObjBaseStandPoint: with the root at T and StandPoint at T+o, the new root is T-o, which
		// puts StandPoint at T. The prefab must have a child named "StandPoint", or FindChild
		// returns null and this line throws.
		mCurrentBase3DIcon.transform.position = mCurrentBase3DIcon.transform.position - mCurrentBase3DIcon.transform.FindChild("StandPoint").position + ObjBaseStandPoint.transform.position;
		// The AnimationController component is removed from the copy, and the Animation component
		// is then driven directly by the following lines.
		Destroy(mCurrentBase3DIcon.GetComponent<AnimationController>());
		mCurrentBase3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		mCurrentBase3DIcon.animation.wrapMode = WrapMode.Loop;
		// mState 0 plays "Stand"; any other value plays "Sleep" and shows the rest marker below.
		mCurrentBase3DIcon.animation.PlayQueued(mHero.mState == 0 ? "Stand" : "Sleep", QueueMode.CompleteOthers);
		
		ObjRest.SetActive(mHero.mState == 0 ? false : true);
		
		EHeroEvolutionStateType stateShow = mHero.GetEvolutionState();
		// The arrows show whenever evolution is allowed by level and palace, whether or not the
		// player can pay.
		if (stateShow == EHeroEvolutionStateType.Ready || stateShow == EHeroEvolutionStateType.LessResource)
		{
			ObjArrows.SetActive(true);
		}
		else
		{
			ObjArrows.SetActive(false);
		}

		if (mHero.SpiritStartTime > 0)
		{
			LabelSpiritTime.parent.gameObject.SetActive(true);
			// The spirit time is written once per InitHero; PresentData does not refresh it.
			LabelSpiritTime.text = GameWorld.GetTimeString(mHero.GetSpiritTimeLeft()) + string.Empty;
		}
		else
		{
			LabelSpiritTime.parent.gameObject.SetActive(false);
		}
	}

	private void InitProperty()
	{
		LabelHealth.text = mHero.mMonsterTemplate.Health + "";
		LabelDamage.text = mHero.mMonsterTemplate.Damage + "";
		LabelMagicDamage.text = mHero.mMonsterTemplate.MagicDamage + "";
		LabelDefense.text = mHero.mMonsterTemplate.PhysicalDefense + "";
		LabelMagicDefense.text = mHero.mMonsterTemplate.MagicDefense + "";
		LocalizeRange.SetKey(mHero.mMonsterTemplate.RangeKey);
		LocalizeReload.SetKey(mHero.mMonsterTemplate.SpeedKey);
		LocalizeFavoriteTarget.SetKey(mHero.mMonsterTemplate.FavoriteTargetText);
		LocalizeDamageType.SetKey(mHero.mMonsterTemplate.AttackTemplate.DamageTypeKey);
	}

	private void InitEvolutionInfo(EHeroEvolutionStateType state)
	{
		mEvolutionState = state;
		// HeroEvolutions is indexed by the hero's current star count; that entry supplies the
		// price, currency and palace level for the next evolution.
		HeroEvolution template = CommonSettings.HeroEvolutions[mHero.mStar];
	
		switch (state)
		{
		case EHeroEvolutionStateType.Ready:
		case EHeroEvolutionStateType.LessResource:
			ObjEvolution.SetActive(true);
			ObjEvolutioning.SetActive(false);
			ObjTextNeedPalace.SetActive(false);
			// AtlasBack and AtlasToGray swap the button's atlas; Ready and LessResource restore
			// the normal look, while LessPalaceLevel greys it.
			ButtonEvolution.GetComponent<UISprite>().atlas = GameGui.AtlasBack(ButtonEvolution.GetComponent<UISprite>().atlas);
			SpriteCurrencyIcon.spriteName = template.CurrencyType.ToString();
			LabelEvolutionPrice.text = template.Price + "";
			// The price turns red when the town cannot pay, so LessResource is shown like Ready
			// apart from the color.
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(template.CurrencyType, template.Price))
			{
				LabelEvolutionPrice.color = Color.white;
			}
			else
			{
				LabelEvolutionPrice.color = Color.red;
			}
			break;
		case EHeroEvolutionStateType.LessPalaceLevel:
			ObjEvolution.SetActive(true);
			ObjEvolutioning.SetActive(false);
			ObjTextNeedPalace.SetActive(true);
			UISprite sprite = ButtonEvolution.GetComponent<UISprite>();
			sprite.atlas = GameGui.AtlasToGray(sprite.atlas);
			SpriteCurrencyIcon.spriteName = template.CurrencyType.ToString();
			LabelEvolutionPrice.text = template.Price + "";
			LabelNeedPalaceLevel.text = template.PalaceLevel + "";
			if(GameApp.GameWorld.PlayerTown.IsEnoughCurrency(template.CurrencyType, template.Price))
			{
				LabelEvolutionPrice.color = Color.white;
			}
			else
			{
				LabelEvolutionPrice.color = Color.red;
			}
			break;
		case EHeroEvolutionStateType.Evolutioning:
			ObjEvolution.SetActive(false);
			ObjEvolutioning.SetActive(true);
			
			// Sets the countdown once right away; PresentData keeps it current afterwards.
			int evolutionTimeLeft = mHero.GetEvolutionTimeLeft();
			
			LabelEvolutioningTimeLeft.text = GameWorld.GetTimeString(evolutionTimeLeft);
			LabelFinishEvolutioningCrystalNumber.text = GameWorld.TimeCostCrystal(evolutionTimeLeft) + "";
			break;
		case EHeroEvolutionStateType.LessLevel:
			ObjEvolution.SetActive(false);
			ObjEvolutioning.SetActive(false);
			break;
		case EHeroEvolutionStateType.LevelMax:
			ObjEvolution.SetActive(false);
			ObjEvolutioning.SetActive(false);
			ObjTextNeedPalace.SetActive(false);
			break;
		}
	}
	
	public  void InitSkillsInfo()
	{
		// The active skill icon always shows as learned, with the template's ActiveSkill and slot
		// index 0.
		IconActiveSkill.InitInfo(true, true, mHero.mMonsterTemplate.ActiveSkill, 0);
		
		HeroEvolution template = CommonSettings.HeroEvolutions[mHero.mStar];
		
		for (int i = 0; i < 4; i++)
		{
			bool isLearned = false;
			int skillId = 0;
			
			// Slot i+1 is unlocked when the star template allows at least i+1 passive skills. Its
			// id comes from the hero's list only if the list is that long. For example,
			// PSkillCount 2 with one learned skill gives slot 1 that skill, slot 2 unlocked with
			// id 0, and slots 3 and 4 locked with id 0.
			if (template.PSkillCount >= i + 1)
			{
				isLearned = true;
				
				if (mHero.mPassiveSkillLists.Count >= i + 1)
				{
					skillId = mHero.mPassiveSkillLists[i];
				}
			}

			switch (i + 1)
			{
			case 1:
				IconPassiveSkill_1.InitInfo(false, isLearned, skillId, 1);
				break;
			case 2:
				IconPassiveSkill_2.InitInfo(false, isLearned, skillId, 2);
				break;
			case 3:
				IconPassiveSkill_3.InitInfo(false, isLearned, skillId, 3);
				break;
			case 4:
				IconPassiveSkill_4.InitInfo(false, isLearned, skillId, 4);
				break;
			}
		}
	}
	
	private void InitShareInfo()
	{
		// The share overlay appears only when HeroEvolution.IsNeedTips reports it for this hero
		// type and star count; otherwise the evolution-complete animation object is hidden.
		if (HeroEvolution.IsNeedTips(mHero.mMonsterTemplate.HeroType, mHero.mStar))
		{
			ButtonShare.gameObject.SetActive(true);
			// Copies the text the name label already shows instead of resolving the localization
			// key again.
			LabelHeroName.text = LocalizeName.transform.GetComponent<UILabel>().text;
			LabelShareReward.text = SocialShareTemplate.GetTemplate(9).Crystal + string.Empty;
			// Star markers 1 to 5 turn on up to the hero's star count; for 3 stars, ObjStar1 to
			// ObjStar3 show and ObjStar4 and ObjStar5 are hidden.
			ObjStar1.SetActive(mHero.mStar >= 1 ? true : false);
			ObjStar2.SetActive(mHero.mStar >= 2 ? true : false);
			ObjStar3.SetActive(mHero.mStar >= 3 ? true : false);
			ObjStar4.SetActive(mHero.mStar >= 4 ? true : false);
			ObjStar5.SetActive(mHero.mStar >= 5 ? true : false);
			
			if (mCurrent3DIcon != null)
			{
				Destroy(mCurrent3DIcon);
				mCurrent3DIcon = null;
			}
			
			int layer = LayerMask.NameToLayer("UI");
			
			mCurrent3DIcon = GameApp.InstantiatePrefab(mHero.mMonsterTemplate.Model);
			mCurrent3DIcon.layer = layer;
			mCurrent3DIcon.transform.position = ObjHeroStandPoint.transform.position;
			
			var list = XUtility.FindAllChildren(mCurrent3DIcon.transform);
			
			foreach (var trans in list)
			{
				trans.gameObject.layer = layer;
			}
			
			mCurrent3DIcon.transform.parent = ObjHeroStandPoint.transform;
			mCurrent3DIcon.transform.localScale = ObjHeroStandPoint.transform.localScale;
			// Same StandPoint alignment as the base model, using ObjHeroStandPoint as the target.
			mCurrent3DIcon.transform.position = mCurrent3DIcon.transform.position - mCurrent3DIcon.transform.FindChild("StandPoint").position + ObjHeroStandPoint.transform.position;
			
			Destroy(mCurrent3DIcon.GetComponent<AnimationController>());
			mCurrent3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
			mCurrent3DIcon.animation.wrapMode = WrapMode.Loop;
			mCurrent3DIcon.animation.PlayQueued("Stand", QueueMode.CompleteOthers);
			
			
			AnimationEvolutionComplete.gameObject.SetActive(true);
			AnimationEvolutionComplete.PlayQueued("GetHeroIn", QueueMode.CompleteOthers);
			
		}
		else
		{
			AnimationEvolutionComplete.gameObject.SetActive(false);
		}
	}
	
	private void InitStar(int star)
	{
		// Earlier clones are destroyed first, so calling InitStar again never stacks stars.
		foreach (GameObject obj in mStars)
		{
			Destroy(obj);
		}
		mStars.Clear();
		
		// The template stays hidden so that only the clones are counted and laid out by the table.
		ObjStarModel.SetActive(false);
		
		// Each clone takes the template's parent and scale; a star value of 3 gives three visible
		// clones and 0 gives none.
		for(int i = 0; i < star; i++)
		{
			GameObject obj = (GameObject)Instantiate(ObjStarModel, ObjStarModel.transform.position, Quaternion.identity);
			obj.transform.parent = ObjStarModel.transform.parent;
			obj.transform.localScale = ObjStarModel.transform.localScale;
			obj.SetActive(true);
			mStars.Add(obj);
		}
		
		// The table repositions the new clones into a row.
		TableStar.Reposition();
	}

	private void OnclickSkillIcon(HeroSkillIcon icon)
	{
		// Id 0 marks an empty or locked slot, as filled by InitSkillsInfo, so clicking it does
		// nothing.
		if (icon.mSkillId == 0)
		{
			return;
		}
		
		if (icon.mIsActiveSkill)
		{
			// Active and passive skills come from different template tables, but both fill the
			// same detail popup.
			SkillTemplate template = SkillTemplate.GetTemplate(icon.mSkillId);
			
			SpriteOldSkillIcon.spriteName = template.Icon;
			LabelOldSkillName.SetKey(template.Names[1]);
			LabelOldSkillDes.SetKey(template.Info, template.InfoParam);
			
			// The frame sprite name is built from the skill level; level 2 gives "ps_frame_2".
			SpriteOldSkillLevel.spriteName = "ps_frame_" + template.Level;
		}
		else
		{
			PassiveSkillTemplate template = PassiveSkillTemplate.GetTemplate(icon.mSkillId);
			
			SpriteOldSkillIcon.spriteName = template.Icon;
			LabelOldSkillName.SetKey(template.Names[1]);
			LabelOldSkillDes.SetKey(template.Info, template.InfoParam);
			
			SpriteOldSkillLevel.spriteName = "ps_frame_" + template.Level;
		}
		
		
		ObjOldSkill.SetActive(true);
	}

	private void OnclickEvolution()
	{
		HeroEvolution template = CommonSettings.HeroEvolutions[mHero.mStar];
		
		// If the palace level is too low, the click does nothing; the greyed button and palace
		// text from InitEvolutionInfo are the only cue.
		if (GameApp.GameWorld.PlayerTown.PalaceLevel >= template.PalaceLevel)
		{
			if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(template.CurrencyType, template.Price))
			{
				// Evolution starts only if ReductResources reports success, even after the
				// IsEnoughCurrency check.
				if (GameApp.GameWorld.PlayerTown.ReductResources(template.CurrencyType, template.Price, "evolve_hero", 1))
				{
					mHero.StartEvolution();
				
					// The state is read back after StartEvolution so that the panel switches to
					// the countdown view.
					EHeroEvolutionStateType state = mHero.GetEvolutionState();
					InitEvolutionInfo(state);
					
					HeroSkillLearnPanel.UpdateBloodNumber();
				}
			}
			else
			{
				// Only gold and meat shortfalls open the crystal purchase window, with
				// OnclickEvolution passed to it as the callback; any other currency shows the
				// NoMoreBlood tip.
				if (template.CurrencyType == ECurrencyType.Gold || template.CurrencyType == ECurrencyType.Meat)
				{
					XTable para = new XTable();
					para["Type"] = (int)BuyCrystalType.StockNotEnough;
					para["CurrencyType"] = (int)template.CurrencyType;
					para["Name"] = string.Empty;
					// The shortfall is computed in the currency the price is in.
					para["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue(template.CurrencyType, template.Price);
					para["Action"] = 6;
					para["TemplateId"] = 0;
					GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, para, OnclickEvolution);
				}
				else
				{
					GameApp.GameGui.AddTips(ETipsType.NoMoreBlood);
				}
			}
		}
	}
	
	private void OnclickFinishEvolutioning()
	{
		XTable para = new XTable();
		para["Type"] = 6;
		// The crystal cost is fixed from the time left at the moment of the click and handed to
		// the purchase window, with FinishEvolutioningNow as its callback.
		para["Crystal"] = GameWorld.TimeCostCrystal(mHero.GetEvolutionTimeLeft());
		GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, para, mHero.FinishEvolutioningNow);
	}

	private void OnclickLearnSkill()
	{
		HeroSkillLearnPanel.InitInfo(mHero, this);
	}
	
	private void OnclickShare()
	{
		// The template Type is sent as text; on success the share button hides, and on failure it
		// stays visible.
		GameApp.ActivitiesSystem.Share(EShareType.HeroEvolutionFinish, mHero.mMonsterTemplate.Type + string.Empty, result =>
		{
			if (result)
			{
				ButtonShare.gameObject.SetActive(false);
			}
		},LabelHeroName.text);
	}
	
	private void OnclickWindows2Back()
	{
		// The base model may not exist, so the check guards against calling this before
		// InitBaseInfo has built it.
		if (mCurrentBase3DIcon != null)
		{
			mCurrentBase3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
			mCurrentBase3DIcon.animation.wrapMode = WrapMode.Loop;
			mCurrentBase3DIcon.animation.PlayQueued(mHero.mState == 0 ? "Stand" : "Sleep", QueueMode.CompleteOthers);
		}
	}
}
