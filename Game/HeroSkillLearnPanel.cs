/*
 * Runs a hero's passive-skill screen: four slots, a refresh choice priced in four blood
 * currencies, a pending new skill and a forget dialog. InitInfo shows the slots and either the
 * price choice (no pending skill) or the pending skill. A paid refresh waits for OnRefreshSkill.
 * After that button animation stops, Update clicks the first empty slot for the player. An empty
 * slot learns the skill at once; a filled one asks to replace it. Replacing plays a "NewToOld0"
 * animation on ObjSkillOperations. When it stops, Update redraws that slot, triggers the back
 * button and has the controller refresh its skills.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroSkillLearnPanel : MonoBehaviour
{
	public UIButton ButtonBack;
	public UILabel LabelName;
	
	public HeroSkillIcon HeroSkillIcon_1;
	public HeroSkillIcon HeroSkillIcon_2;
	public HeroSkillIcon HeroSkillIcon_3;
	public HeroSkillIcon HeroSkillIcon_4;
	
	public GameObject ObjSkillOperations;
	public UITable TableBlood;
	public UISprite SpriteBloodModel;
	
	public GameObject ObjNewSkill;
	public GameObject ObjNewSkillIcon;
	public UISprite SpriteNewSkillIcon;
	public UISprite SpriteNewSkillLevel;
	
	public UILocalize LabelNewSkillName;
	public UILocalize LabelNewSkillDes;
	public UIButton ButtonForget;
	public GameObject ObjOldSkill;
	public UISprite SpriteOldSkillIcon;
	public UISprite SpriteOldSkillLevel;
	public UILocalize LabelOldSkillName;
	public UILocalize LabelOldSkilDes;
		
	public UIButton ButtonChangeSkillYes;
	public UIButton ButtonChangeSkillNo;
	
	public GameObject ObjSelect;
	
	public UIButton ButtonSkillLevel_1;
	public UIButton ButtonSkillLevel_2;
	public UIButton ButtonSkillLevel_3;
	public UIButton ButtonSkillLevel_4;
	
	public UILabel LabelSkillPrice_1;
	public UILabel LabelSkillPrice_2;
	public UILabel LabelSkillPrice_3;
	public UILabel LabelSkillPrice_4;

	public UISprite SpriteForgetGetIcon;
	public UIButton ButtonForgetSure;
	public UILocalize LabelForgetTips;	
	public UILabel LabelForgetNumber;
	
	
	private Hero mHero;
	/// <summary>
	/// Slot being acted on: set by OnclickSkillIcon, read by the replace flow, and cleared by
	/// Update once the change animation ends.
	/// </summary>
	private HeroSkillIcon mHeroSkillIcon;
	
	private List<UISprite> mBloodList = new List<UISprite>();
	
	/// <summary>
	/// Set by OnRefreshSkill; while true, Update waits for the ObjSkillOperations animation to stop
	/// before auto-selecting an empty slot.
	/// </summary>
	private bool mIsCheckGetSkillPlay;
	/// <summary>
	/// Set when a learn or replace animation starts; while true, Update waits for it to end. Either
	/// flag also makes OnclickSkillIcon ignore clicks.
	/// </summary>
	private bool mIsCheckChangeSkillPlay;
	
	/// <summary>
	/// Id returned by LearnPassiveSkill, written into the slot only after the change animation
	/// finishes.
	/// </summary>
	private int mNewSkillId;
	
	/// <summary>
	/// 1 means the forget dialog came from OnclickForget and discards the pending skill; 2 means it
	/// came from OnclickSkillYes and replaces a slot's skill.
	/// </summary>
	private int mForgetType;
	
	private HeroController mController;
	
	/// <summary>
	/// Refresh level 1 to 4 chosen by the player, kept so OnRefreshSkill can animate the matching
	/// button; reset to 0 afterwards.
	/// </summary>
	private int mWaitLevel;
	
	void Start()
	{
		ButtonForget.onClick.Add(new EventDelegate(OnclickForget));
		
		HeroSkillIcon_1.OnclickSkillIcon += new OnclickSkillIcon(OnclickSkillIcon);
		HeroSkillIcon_2.OnclickSkillIcon += new OnclickSkillIcon(OnclickSkillIcon);
		HeroSkillIcon_3.OnclickSkillIcon += new OnclickSkillIcon(OnclickSkillIcon);
		HeroSkillIcon_4.OnclickSkillIcon += new OnclickSkillIcon(OnclickSkillIcon);
		
		ButtonChangeSkillYes.onClick.Add(new EventDelegate(OnclickSkillYes));
		ButtonChangeSkillNo.onClick.Add(new EventDelegate(OnclickSkillNo));
		ButtonForgetSure.onClick.Add(new EventDelegate(OnclickForgetSure));
		
		ButtonSkillLevel_1.onClick.Add(new EventDelegate(OnclickSkillLevel1));
		ButtonSkillLevel_2.onClick.Add(new EventDelegate(OnclickSkillLevel2));
		ButtonSkillLevel_3.onClick.Add(new EventDelegate(OnclickSkillLevel3));
		ButtonSkillLevel_4.onClick.Add(new EventDelegate(OnclickSkillLevel4));
	}
	
	void Update()
	{
		// Both checks run only once the animation has stopped playing, so the slot is redrawn
		// after the visual transition, not during it.
		if (mIsCheckChangeSkillPlay && (!ObjSkillOperations.animation.isPlaying))
		{
			mIsCheckChangeSkillPlay = false;
			
			mHeroSkillIcon.InitInfo(false, true, mNewSkillId, mHeroSkillIcon.mLocation);
			mHeroSkillIcon = null;
			
			UIPlayAnimation[] playAnimations = ButtonBack.GetComponents<UIPlayAnimation>();
			foreach (UIPlayAnimation playAnimation in playAnimations) 
			{
				playAnimation.Play(true, false);
			}
			// Invoked directly, together with its play-animation components, so the panel closes
			// as if the player had pressed back.
			ButtonBack.OnClick();
			
			mController.InitSkillsInfo();
		}
		
		if (mIsCheckGetSkillPlay && (!ObjSkillOperations.GetComponent<Animation>().isPlaying))
		{
			mIsCheckGetSkillPlay = false;
			
			for (int i = 1; i <= 4; i++) 
			{
				HeroSkillIcon heroSkillIcon = HeroSkillIcon_1;
				switch (i) 
				{
				case 1: heroSkillIcon = HeroSkillIcon_1; break;
				case 2: heroSkillIcon = HeroSkillIcon_2; break;
				case 3: heroSkillIcon = HeroSkillIcon_3; break;
				case 4: heroSkillIcon = HeroSkillIcon_4; break;
				default: continue;
				}
				
				// Picks the first unlocked, empty passive slot in order 1 to 4; if none exists,
				// nothing is selected.
				if (!heroSkillIcon.mIsActiveSkill && heroSkillIcon.mIsUnlock && heroSkillIcon.mSkillId == 0)
				{
					OnclickSkillIcon(heroSkillIcon);
					break;
				}
			}
		}
	}
	
	public void InitInfo(Hero hero, HeroController controller)
	{
		mController = controller;
		
		mHero = hero;
		
		InitBaseInfo();
		InitSkillInfo();
		// mTPassiveSkill 0 means no pending skill, so the refresh choice is shown instead of a
		// new-skill card.
		if ((mHero.mTPassiveSkill == 0))
		{
			InitSelectSkill();
		}
		else
		{
			ObjSelect.SetActive(false);
			ObjOldSkill.SetActive(false);
			InitNewSkill();
		}
		
		UpdateBloodNumber();
	}
	
	/// <summary>
	/// Rebuilds the currency row from scratch: old clones are destroyed, and a clone is added only
	/// for each currency with a positive amount.
	/// </summary>
	public void UpdateBloodNumber()
	{
		foreach (UISprite obj in mBloodList) 
		{
			Destroy(obj.gameObject);
		}
		mBloodList.Clear();
		
		Town playerTown = GameApp.GameWorld.PlayerTown;
		if (playerTown.Blood1 > 0) InsBlood(ECurrencyType.Blood1.ToString(), playerTown.Blood1);
		if (playerTown.Blood2 > 0) InsBlood(ECurrencyType.Blood2.ToString(), playerTown.Blood2);
		if (playerTown.Blood3 > 0) InsBlood(ECurrencyType.Blood3.ToString(), playerTown.Blood3);
		if (playerTown.Blood4 > 0) InsBlood(ECurrencyType.Blood4.ToString(), playerTown.Blood4);
		if (playerTown.Spirit > 0) InsBlood(ECurrencyType.Spirit.ToString(), playerTown.Spirit);
		
		// The template sprite stays hidden; only its clones are visible, and Reposition lays them
		// out in the table.
		SpriteBloodModel.gameObject.SetActive(false);
		TableBlood.Reposition();
		TableBlood.enabled = true;
	}
	
	private void InsBlood(string spriteName, int number)
	{
		// Each clone takes the template's parent and scale, and its child named "Label" shows the
		// amount.
		UISprite spriteBlood = (UISprite)Instantiate(SpriteBloodModel, SpriteBloodModel.transform.position, Quaternion.identity);
		
		spriteBlood.transform.parent = SpriteBloodModel.transform.parent;
		spriteBlood.transform.localScale = SpriteBloodModel.transform.localScale;
		spriteBlood.gameObject.SetActive(true);
		spriteBlood.spriteName = spriteName;
		spriteBlood.transform.FindChild("Label").GetComponent<UILabel>().text = number.ToString();
			
		mBloodList.Add(spriteBlood);
		
	}
	
	private void InitBaseInfo()
	{
		LabelName.text = mHero.mMonsterTemplate.Names[1];
	}
	
	private void InitSkillInfo()
	{
		// Slot i is unlocked when the star tier allows at least i+1 passive skills. Example:
		// PSkillCount 2 with one learned skill gives slot 1 that skill, slot 2 unlocked but empty
		// (id 0), and slots 3 and 4 locked.
		HeroEvolution heroEvolution = CommonSettings.HeroEvolutions[mHero.mStar];
		for (int i = 0; i < 4; i++) 
		{
			bool isUnlock = false;
			int skillId = 0;
			if (heroEvolution.PSkillCount >= (i + 1))
			{
				isUnlock = true;
				if (mHero.mPassiveSkillLists.Count >= (i + 1))
				{
					skillId = mHero.mPassiveSkillLists[i];
				}
			}
			
			switch (i + 1) 
			{
			case 1: HeroSkillIcon_1.InitInfo(false, isUnlock, skillId, 1); break;
			case 2: HeroSkillIcon_2.InitInfo(false, isUnlock, skillId, 2); break;
			case 3: HeroSkillIcon_3.InitInfo(false, isUnlock, skillId, 3); break;
			case 4: HeroSkillIcon_4.InitInfo(false, isUnlock, skillId, 4); break;
			}
		}
	}
	
	private void InitNormal()
	{
		ObjNewSkill.SetActive(false);
		ObjNewSkillIcon.SetActive(false);
	}
	
	private void InitNewSkill()
	{
		ObjNewSkill.SetActive(true);
		ObjNewSkillIcon.SetActive(true);
		
		ObjSkillOperations.SetActive(true);
		ObjOldSkill.SetActive(false);
		
		PassiveSkillTemplate passiveSkillTemplate = PassiveSkillTemplate.GetTemplate(mHero.mTPassiveSkill);
		SpriteNewSkillIcon.spriteName = passiveSkillTemplate.Icon;
		SpriteNewSkillLevel.spriteName = "ps_frame_" + passiveSkillTemplate.Level;
		LabelNewSkillName.SetKey(passiveSkillTemplate.Names[1]);
		LabelNewSkillDes.SetKey(passiveSkillTemplate.Info, passiveSkillTemplate.InfoParam);
	}
	
	private void InitOldSkill(int skillId)
	{
		ObjOldSkill.SetActive(true);
		
		PassiveSkillTemplate passiveSkillTemplate = PassiveSkillTemplate.GetTemplate(skillId);
		SpriteOldSkillIcon.spriteName = passiveSkillTemplate.Icon;
		SpriteOldSkillLevel.spriteName = "ps_frame_" + passiveSkillTemplate.Level;
		LabelOldSkillName.SetKey(passiveSkillTemplate.Names[1]);
		LabelOldSkilDes.SetKey(passiveSkillTemplate.Info, passiveSkillTemplate.InfoParam);
	}
	
	private void InitSelectSkill()
	{
		ObjSelect.SetActive(true);
		ObjSkillOperations.SetActive(false);
		
		// All children are re-enabled, since an earlier refresh may have left some of them hidden.
		for (int i = 0; i < ObjSelect.transform.childCount; i++)
		{
			ObjSelect.transform.GetChild(i).gameObject.SetActive(true);
		}
		
		LabelSkillPrice_1.text = CommonSettings.HeroPassiveSkills[1].Price + "";
		LabelSkillPrice_2.text = CommonSettings.HeroPassiveSkills[2].Price + "";
		LabelSkillPrice_3.text = CommonSettings.HeroPassiveSkills[3].Price + "";
		LabelSkillPrice_4.text = CommonSettings.HeroPassiveSkills[4].Price + "";
		
		// A price button's collider is disabled when the matching blood currency is short, so it
		// cannot be clicked, and its price turns red.
		bool isEnough1 = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Blood1, CommonSettings.HeroPassiveSkills[1].Price);
		bool isEnough2 = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Blood2, CommonSettings.HeroPassiveSkills[2].Price);
		bool isEnough3 = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Blood3, CommonSettings.HeroPassiveSkills[3].Price);
		bool isEnough4 = GameApp.GameWorld.PlayerTown.IsEnoughCurrency(ECurrencyType.Blood4, CommonSettings.HeroPassiveSkills[4].Price);
		
		LabelSkillPrice_1.color = isEnough1 ? Color.white : Color.red;
		LabelSkillPrice_2.color = isEnough2 ? Color.white : Color.red;
		LabelSkillPrice_3.color = isEnough3 ? Color.white : Color.red;
		LabelSkillPrice_4.color = isEnough4 ? Color.white : Color.red;
		
		ButtonSkillLevel_1.GetComponent<BoxCollider>().enabled = isEnough1;
		ButtonSkillLevel_2.GetComponent<BoxCollider>().enabled = isEnough2;
		ButtonSkillLevel_3.GetComponent<BoxCollider>().enabled = isEnough3;
		ButtonSkillLevel_4.GetComponent<BoxCollider>().enabled = isEnough4;
	}
	
	private void OnclickAgain()
	{
		InitSelectSkill();
	}
	
	private void OnclickForget()
	{
		// The refund comes from a Lua function as a double and is truncated to int. Its currency
		// is the next blood tier: level 2 shows "Blood3", while level 4 (4+1 > 4) shows "Spirit"
		// with the other tip key.
		int level = PassiveSkillTemplate.GetTemplate(mHero.mTPassiveSkill).Level;
		double num = (double)GameApp.InvokeFunction(ELuaFucntionName.ForgetSkillGetBlood.ToString(), new object[] {level});
		int intNum = (int)num;
		
		if ((level + 1) <= 4) 
		{
			SpriteForgetGetIcon.spriteName = "Blood" + (level + 1);
			LabelForgetTips.SetKey("forgetskill");
		}
		else
		{
			SpriteForgetGetIcon.spriteName = "Spirit";
			LabelForgetTips.SetKey("forgetskill2");
		}
		LabelForgetNumber.text = intNum + string.Empty;
		
		// Only fills in the forget dialog; the skill is removed in OnclickForgetSure.
		mForgetType = 1;
	}
	
	private void OnclickSkillIcon(HeroSkillIcon heroSkillIcon)
	{
		// Clicks during a running learn or replace animation are ignored, so mHeroSkillIcon cannot
		// change mid-sequence.
		if (mIsCheckChangeSkillPlay || mIsCheckGetSkillPlay)
		{
			return;
		}
		
		mHeroSkillIcon = heroSkillIcon;
		
		if (!mHeroSkillIcon.mIsActiveSkill && mHero.IsCanLearnNewSkill(mHeroSkillIcon.mSkillId))
		{
			if (mHeroSkillIcon.mSkillId == 0)
			{
				// An empty slot learns the pending skill at once, without a confirmation step. For
				// location 3 the animation played is "NewToOld03".
				mNewSkillId = mHero.LearnPassiveSkill(mHeroSkillIcon.mSkillId);
				
				ObjSkillOperations.GetComponent<Animation>().enabled = true;
				ObjSkillOperations.GetComponent<Animation>().PlayQueued("NewToOld0" + mHeroSkillIcon.mLocation, QueueMode.PlayNow);
				mIsCheckChangeSkillPlay = true;
				
				UpdateBloodNumber();
			}
			else
			{
				// A filled slot only opens the comparison card; the replace happens after the yes
				// and forget-confirm steps.
				InitOldSkill(mHeroSkillIcon.mSkillId);
			}
		}
	}
	
	private void OnclickSkillYes()
	{
		// Same refund display as OnclickForget, but priced by the level of the slot's current
		// skill, which is the one discarded.
		int level = PassiveSkillTemplate.GetTemplate(mHeroSkillIcon.mSkillId).Level;
		double num = (double)GameApp.InvokeFunction(ELuaFucntionName.ForgetSkillGetBlood.ToString(), new object[] {level});
		int intNum = (int)num;
		
		if ((level + 1) <= 4) 
		{
			SpriteForgetGetIcon.spriteName = "Blood" + (level + 1);
			LabelForgetTips.SetKey("forgetskill");
		}
		else
		{
			SpriteForgetGetIcon.spriteName = "Spirit";
			LabelForgetTips.SetKey("forgetskill2");
		}
		LabelForgetNumber.text = intNum + string.Empty;
		
		mForgetType = 2;
	}
	
	private void OnclickSkillNo()
	{
		ObjOldSkill.SetActive(false);
	}
	
	private void OnclickForgetSure()
	{
		// Type 1 clears the pending skill and returns to the price choice. Any other value runs
		// the replace flow with the slot picked earlier.
		if (mForgetType == 1)
		{
			mHero.ForgetTPassiveSkill();
			InitNormal();
			InitSelectSkill();
		}
		else
		{
			if (mHeroSkillIcon == null)
			{
				return;
			}
			
			ObjOldSkill.SetActive(false);
			// Replaces the slot's skill, then sets the flag so Update redraws the slot after the
			// animation.
			mNewSkillId = mHero.LearnPassiveSkill(mHeroSkillIcon.mSkillId);
			
			ObjSkillOperations.animation.enabled = true;
			ObjSkillOperations.animation.PlayQueued("NewToOld0" + mHeroSkillIcon.mLocation, QueueMode.PlayNow);
			mIsCheckChangeSkillPlay = true;
		}
		
		UpdateBloodNumber();
	}
	
	private void OnclickSkillLevel1()
	{
		mWaitLevel = 1;
		RefreshPassiveSkill(mWaitLevel);
	}
	
	private void OnclickSkillLevel2()
	{
		mWaitLevel = 2;
		RefreshPassiveSkill(mWaitLevel);
	}
	
	private void OnclickSkillLevel3()
	{
		mWaitLevel = 3;
		RefreshPassiveSkill(mWaitLevel);
	}
	
	private void OnclickSkillLevel4()
	{
		mWaitLevel = 4;
		RefreshPassiveSkill(mWaitLevel);
	}
	
	private void RefreshPassiveSkill(int level)
	{
		HeroPassiveSkill heroPassiveSkill = CommonSettings.HeroPassiveSkills[level];
		// Currency is deducted here. The new skill id arrives later through OnRefreshSkill, so a
		// waiting overlay blocks input until then.
		if (GameApp.GameWorld.PlayerTown.ReductResources(heroPassiveSkill.CurrencyType, heroPassiveSkill.Price, "refresh_passive_skill", 1))
		{
			GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_REFREASHSKILL, new object[] {mHero.mMonsterTemplate.TemplateID, level});
			GameApp.GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
		}
	}
	
	/// <summary>
	/// Callback for a finished refresh. It stores the skill as pending, shows it, plays the chosen
	/// level button's animations and arms the auto-select in Update.
	/// </summary>
	public void OnRefreshSkill(int id)
	{
		GameApp.GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
		
		mHero.SelectPassiveSkill(id);
		
		InitNewSkill();
		UpdateBloodNumber();
		
		UIButton button = null;
		if (mWaitLevel == 1) button = ButtonSkillLevel_1;
		else if (mWaitLevel == 2) button = ButtonSkillLevel_2;
		else if (mWaitLevel == 3) button = ButtonSkillLevel_3;
		else if (mWaitLevel == 4) button = ButtonSkillLevel_4;
		
		UIPlayAnimation[] playAnimations = button.GetComponents<UIPlayAnimation>();
		foreach (UIPlayAnimation playAnimation in playAnimations) 
		{
			playAnimation.Play(true, false);
		}
	
		mIsCheckGetSkillPlay = true;
		
		mWaitLevel = 0;
	}
}
