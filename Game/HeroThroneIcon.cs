/*
 * Draws one hero card on the throne screen and handles stationing and recruiting from it. InitHero
 * fills the card. In station mode it shows the throne's current hero; a null hero then hides the
 * card. In list mode the card becomes one of four states: stationed, locked and grayed,
 * recruitable with a price, or owned. Only the stationed and owned states allow stationing. A face
 * click cancels or requests stationing and reports success through OnStationHero. Recruiting
 * re-runs InitHero with the recruited hero.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroThroneIcon : MonoBehaviour
{
	public OnStationHero OnStationHero;
	public UIButton ButtonInfo;
	public UIButton ButtonIcon;
	public UISprite	Face;
	public UITable TableStar;
	public GameObject ObjStarModel;
	public UISlider ExpSlider;
	public UILabel ExpLabel;
	public UILabel LevelLabel;
	public GameObject ObjLevelMax;
	public UISlider HPSlider;
	public UILabel HPLabel;
	public UISprite SpriteBackGroud;
	public GameObject ObjRest;
	public GameObject ObjArrows;
	public UILabel LabelSpiritTime;
	public GameObject Stationed;
	public GameObject UnlockLabel;
	public UILocalize UnlockKey;
	public UIButton ButtonUnlock;
	public UISprite UnlockCurrency;
	public UILabel UnlockPrice;
	public System.Action<Hero> ActionRecruitHero;
	
	private List<GameObject> mStars = new List<GameObject>();
	
	private HeroThrone mHeroThrone;
	private Hero mHero;
	
	/// <summary>
	/// True when the card shows the hero stationed on this throne, not an entry in the hero list.
	/// </summary>
	private bool mIsStation;
	/// <summary>
	/// Recomputed by each InitHero; true only for heroes shown as stationed or owned in list mode.
	/// </summary>
	private bool mIsCanStation;
	

	// Use this for initialization
	void Start () 
	{
		ButtonInfo.onClick.Add(new EventDelegate(OnclickInfo));
		ButtonIcon.onClick.Add(new EventDelegate(OnclickFace));
		if (ButtonUnlock != null) 
		{
			ButtonUnlock.onClick.Add(new EventDelegate(OnclickUnlock));
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void InitHero(HeroThrone heroThrone, Hero hero, bool isStation)
	{
		mHeroThrone = heroThrone;
		mHero = hero;
		mIsStation = isStation;
		
		gameObject.SetActive(true);
		
		// Without a hero, a list card shows a blank face with no stars or bars, while a station
		// card is hidden.
		if (hero == null)
		{
			Face.spriteName = string.Empty;
			InitStar(0);
			ButtonInfo.gameObject.SetActive(false);
			ExpSlider.gameObject.SetActive(false);
			HPSlider.gameObject.SetActive(false);
			
			if (!mIsStation)
			{
				Stationed.SetActive(false);
				UnlockLabel.SetActive(false);
				ButtonUnlock.gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(false);
			}
			
			return;
		}
		
		ButtonInfo.gameObject.SetActive(true);
		ExpSlider.gameObject.SetActive(true);
		HPSlider.gameObject.SetActive(true);
		
		Face.spriteName = hero.mMonsterTemplate.Face;
		Face.atlas = GameGui.AtlasBack(Face.atlas);
		
		InitStar(hero.mStar);
		
		LevelLabel.text = hero.mMonsterTemplate.Level + string.Empty;
		
		ExpSlider.gameObject.SetActive(true);
		ExpLabel.text = hero.mExperience + "/" + hero.mMonsterTemplate.UpgradeEXP;
		// Experience is cast to int before dividing by a float, so the slider gets a 0 to 1
		// fraction: 30 of 120 gives 0.25.
		ExpSlider.value = (int)hero.mExperience / (float)hero.mMonsterTemplate.UpgradeEXP;
		
		// UpdateTo 0 marks a template with no next step, so the max marker replaces the experience
		// text.
		if (mHero.mMonsterTemplate.UpdateTo == 0)
		{
			ObjLevelMax.SetActive(true);
			ExpLabel.gameObject.SetActive(false);
		}
		else
		{
			ObjLevelMax.SetActive(false);
			ExpLabel.gameObject.SetActive(true);
		}
			
		// mHpLife is a fraction of full health: Health 200 at 0.5 shows "100 / 200", and the
		// slider uses the fraction directly.
		HPLabel.text = (int)(hero.mMonsterTemplate.Health * hero.mHpLife) + " / " + hero.mMonsterTemplate.Health;
		HPSlider.value = hero.mHpLife;
		
		ObjRest.SetActive(mHero.mState != 0);
		
		SpriteBackGroud.atlas = GameGui.AtlasBack(SpriteBackGroud.atlas);
		
		EHeroEvolutionStateType stateType = mHero.GetEvolutionState();
		if (stateType == EHeroEvolutionStateType.Ready || stateType == EHeroEvolutionStateType.LessResource)
		{
			ObjArrows.SetActive(true);
		}
		else
		{
			ObjArrows.SetActive(false);
		}
		
		// The timer row shows only when SpiritStartTime is positive, with the time left formatted
		// by GameWorld.
		if (mHero.SpiritStartTime > 0)
		{
			LabelSpiritTime.parent.gameObject.SetActive(true);
			LabelSpiritTime.text = GameWorld.GetTimeString(mHero.GetSpiritTimeLeft()) + string.Empty;
		}
		else
		{
			LabelSpiritTime.parent.gameObject.SetActive(false);
		}
		
		mIsCanStation = false;
		
		// Checks run in order, so a hero already stationed somewhere shows as stationed before its
		// lock or ownership is checked.
		if (!mIsStation)
		{
			if (GameApp.GameWorld.PlayerTown.GetHeroSationThrone(mHero) != null)
			{
				Stationed.SetActive(true);
				UnlockLabel.SetActive(false);
				ButtonUnlock.gameObject.SetActive(false);
				mIsCanStation = true;
			}
			else if (!mHeroThrone.mTown.IsCanUnlockHero(mHero.mMonsterTemplate.HeroType))
			{
				Face.atlas = GameGui.AtlasToGray(Face.atlas);
				Stationed.SetActive(false);
				UnlockLabel.SetActive(true);
				ButtonUnlock.gameObject.SetActive(false);
				UnlockKey.SetKey(mHero.mMonsterTemplate.UnlockInformation);
				ExpSlider.gameObject.SetActive(false);
				HPSlider.gameObject.SetActive(false);
				
				SpriteBackGroud.atlas = GameGui.AtlasToGray(SpriteBackGroud.atlas);
			}
			else if (!mHeroThrone.mTown.Heroes.ContainsKey(mHero.mMonsterTemplate.HeroType))
			{
				Stationed.SetActive(false);
				UnlockLabel.SetActive(false);
				ButtonUnlock.gameObject.SetActive(true);
				UnlockCurrency.spriteName = mHero.mMonsterTemplate.RecruitCurrencyType.ToString();
				// A cost of 0 shows "Free"; a shortage of the recruit currency turns the price
				// red, but the unlock button stays usable.
				UnlockPrice.text = mHero.mMonsterTemplate.RecruitCosts == 0 ? "Free" : mHero.mMonsterTemplate.RecruitCosts + string.Empty;
				ExpSlider.gameObject.SetActive(false);
				HPSlider.gameObject.SetActive(false);
				
				if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency(mHero.mMonsterTemplate.RecruitCurrencyType, mHero.mMonsterTemplate.RecruitCosts))
				{
					UnlockPrice.color = Color.white;
				}
				else
				{
					UnlockPrice.color = Color.red;
				}
			}
			else
			{
				Stationed.SetActive(false);
				UnlockLabel.SetActive(false);
				ButtonUnlock.gameObject.SetActive(false);
				mIsCanStation = true;
			}
		}
	}
	
	/// <summary>
	/// Destroys earlier clones, then clones the hidden template once per star; 0 stars leaves the
	/// row empty.
	/// </summary>
	private void InitStar(int star)
	{
		foreach (GameObject obj in mStars) 
		{
			Destroy(obj);
		}
		mStars.Clear();

		ObjStarModel.SetActive(false);
		for (int i = 0; i < star; i++) 
		{
			GameObject go = (GameObject)Instantiate(ObjStarModel, ObjStarModel.transform.position, Quaternion.identity);
			go.transform.parent = ObjStarModel.transform.parent;
			go.transform.localScale = ObjStarModel.transform.localScale;
			go.SetActive(true);
			
			mStars.Add(go);
		}
		
		TableStar.Reposition();
	}
	
	private void OnclickInfo()
	{
		GameApp.GameGui.OpenUI(EUiPanel.Hero, new XTable(), mHero);
		GameApp.GameGui.CloseUI(EUiPanel.HeroThrone);
	}
	
	private void OnclickFace()
	{
		// In station mode a click removes the hero from the throne; in list mode it stations the
		// hero only when allowed, and notifies only if StationHero reports success.
		if (mIsStation)
		{
			mHeroThrone.CancelStationHero();
			if (OnStationHero != null)
			{
				OnStationHero();
			}
		}
		else
		{
			if (mIsCanStation)
			{
				if (mHeroThrone.StationHero(mHero.mMonsterTemplate.HeroType))
				{
					if (OnStationHero != null)
					{
						OnStationHero();
					}
				}
			}
		}
	}
	
	private void OnclickUnlock()
	{
		// Free heroes are recruited at once; others first open the crystal window, which calls
		// SureUnlockHero on confirmation.
		if (mHero.mMonsterTemplate.RecruitCosts == 0)
		{
			SureUnlockHero();
		}
		else
		{
			// 弹出是否消耗钻石
			XTable table = new XTable();
			table["Type"] = 8;
			table["Crystal"] = mHero.mMonsterTemplate.RecruitCosts;
			GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, table, new OnClickYes(SureUnlockHero));
		}
	}
	
	private void SureUnlockHero()
	{
		// A null result means recruiting failed, and the card is left unchanged.
		Hero hero = GameApp.GameWorld.PlayerTown.RecruitHero(mHero.mMonsterTemplate.HeroType);
		if (hero != null)
		{
			InitHero(mHeroThrone, hero, false);
			if (ActionRecruitHero != null)
			{
				ActionRecruitHero(mHero);
			}
			
			// After recruiting, the new hero is stationed right away if the selected throne has no
			// hero stationed.
			HeroThrone throne = (HeroThrone)GameApp.GameGui.ChoisedFacility;
			if (throne != null && (throne.mStationHero == null))
			{
				OnclickFace();
			}
		}
	}
}
