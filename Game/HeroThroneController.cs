/*
 * Drives the hero throne screen: it lists every hero in the throne's town, shows the stationed
 * hero in a fixed icon and the rest as clones of a template icon, and plays a reveal animation
 * with a 3D model when a hero is recruited. BeforeShow takes the throne from the GUI's chosen
 * facility and builds the list. The icons call back into OnStationHero, which rebuilds the list
 * and reopens the build panel, and into OnRecuitHero, which records mHero for the share button.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroThroneController : GuiController
{
	public UILabel HeroNumberLabel;
	public HeroThroneIcon StationHeroIcon;
	public UITable TabelHeroes;
	public HeroThroneIcon HeroIconModel;
	
	private HeroThrone mHeroThrone;
	
	public Animation AnimationGetHero;

	public UIButton ButtonShare;

	public UIButton ButtonOk;

	public UILabel LabelShareReard;
	public UILabel LabelHeroName;
	public GameObject ObjHeroStandPoint;
	private GameObject mCurrent3DIcon;
	/// <summary>
	/// Hero from the latest recruitment; OnClickShare reads it, so sharing works only after
	/// OnRecuitHero has run.
	/// </summary>
	private Hero mHero;
	
	/// <summary>
	/// Cloned icons for heroes that are not stationed; the fixed StationHeroIcon is never put in
	/// this list, so it is never destroyed.
	/// </summary>
	private List<HeroThroneIcon> mHeroIcons = new List<HeroThroneIcon>();

	private void Start()
	{
		ButtonShare.onClick.Add(new EventDelegate(OnClickShare));
		ButtonOk.onClick.Add(new EventDelegate(OnClickOk));
	}
	
	public override void BeforeShow()
	{
		GameApp.GameGui.OpenedUI(gameObject);

		mHeroThrone = (HeroThrone)GameApp.GameGui.ChoisedFacility;
		
		InitHeroList();
		
		AnimationGetHero.gameObject.SetActive(false);
	}
	

	public override void PresentData(float elapsed)
	{
	
	}

	public override void BeforeHidden()
	{
		GameApp.GameGui.ClosedUI(gameObject);
		
		TabelHeroes.enabled = true;
		
		// The recruitment model is destroyed on hide so that it does not stay under the stand
		// point.
		if (mCurrent3DIcon != null)
		{
			Destroy(mCurrent3DIcon);
			mCurrent3DIcon = null;
		}
		
		AnimationGetHero.gameObject.SetActive(false);
	}
	
	private void InitHeroList()
	{
		// Earlier clones are destroyed before rebuilding, so repeated calls from OnStationHero do
		// not duplicate rows.
		foreach (HeroThroneIcon heroIcon in mHeroIcons)
		{
			Destroy(heroIcon.gameObject);
		}
		
		mHeroIcons.Clear();
		
		List<Hero> heroes = mHeroThrone.mTown.GetAllHero();
		
		// With no stationed hero, the fixed icon is set to an empty state; the loop below never
		// matches, because it compares by reference.
		if (mHeroThrone.mStationHero == null)
		{
			StationHeroIcon.InitHero(mHeroThrone, null, true);
		}
		
		foreach (Hero hero in heroes)
		{
			if (mHeroThrone.mStationHero == hero)
			{
				StationHeroIcon.InitHero(mHeroThrone, hero, true);
				StationHeroIcon.OnStationHero = OnStationHero;
			}
			else
			{
				// Clones are created while the template is still active and are then activated one
				// by one; the template is hidden only after the loop.
				HeroThroneIcon heroIcon = (HeroThroneIcon)Instantiate(HeroIconModel, HeroIconModel.transform.position, Quaternion.identity);;
				heroIcon.transform.parent = HeroIconModel.transform.parent;
				heroIcon.transform.localScale = HeroIconModel.transform.localScale;
				heroIcon.gameObject.SetActive(true);
				// The hero type number is appended to each clone's name, so rows for different
				// heroes get different names.
				heroIcon.gameObject.name += (int)hero.mMonsterTemplate.HeroType;
				
				heroIcon.InitHero(mHeroThrone, hero, false);
				heroIcon.ActionRecruitHero = OnRecuitHero;
				// Fresh clones are subscribed with +=, while the fixed station icon's delegate is
				// replaced with =, so rebuilding never adds a second handler to it.
				heroIcon.OnStationHero += OnStationHero;
				mHeroIcons.Add(heroIcon);
			}
		}
		
		HeroIconModel.gameObject.SetActive(false);
		
		TabelHeroes.Reposition();
		TabelHeroes.enabled = true;
	}
	
	private void OnStationHero()
	{
		InitHeroList();
		
		// Reopens the build function panel after the stationed hero changes.
		GameApp.GameGui.ReOpen(EUiPanel.BuildFunction);
	}
	
	private void OnRecuitHero(Hero hero)
	{
		AnimationGetHero.gameObject.SetActive(true);
		ButtonShare.gameObject.SetActive(true);
		LabelShareReard.text = SocialShareTemplate.GetTemplate(8).Crystal + string.Empty;
		LabelHeroName.text = hero.mMonsterTemplate.Names[1];
		mHero	= hero;
		
		int layer = LayerMask.NameToLayer("UI");
			
		// A new model is created on each recruitment at ObjHeroStandPoint and aligned by its
		// "StandPoint" child, as on the hero screen.
		mCurrent3DIcon = GameApp.InstantiatePrefab(hero.mMonsterTemplate.Model);
		mCurrent3DIcon.layer = layer;
		mCurrent3DIcon.transform.position = ObjHeroStandPoint.transform.position;
	
		var list = XUtility.FindAllChildren(mCurrent3DIcon.transform);
		
		foreach (var trans in list)
		{
			trans.gameObject.layer = layer;
		}
		
		mCurrent3DIcon.transform.parent = ObjHeroStandPoint.transform;
		mCurrent3DIcon.transform.localScale = ObjHeroStandPoint.transform.localScale;
		mCurrent3DIcon.transform.position = mCurrent3DIcon.transform.position - mCurrent3DIcon.transform.FindChild("StandPoint").position + ObjHeroStandPoint.transform.position;
		
		Destroy(mCurrent3DIcon.GetComponent<AnimationController>());
		mCurrent3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		mCurrent3DIcon.animation.wrapMode = WrapMode.Loop;
		mCurrent3DIcon.animation.PlayQueued("Stand", QueueMode.CompleteOthers);
		
		AnimationGetHero.gameObject.SetActive(true);
		AnimationGetHero.PlayQueued("GetHeroIn", QueueMode.CompleteOthers);
	}

	private void OnClickShare()
	{
		// The recruited hero's template Type is sent as text; the share button hides only when the
		// share succeeds.
		GameApp.ActivitiesSystem.Share(EShareType.HeroRecruit, mHero.mMonsterTemplate.Type + string.Empty, result =>
		{
			if (result)
			{
				ButtonShare.gameObject.SetActive(false);
			}
		}, LabelHeroName.text);
	}
	
	private void OnClickOk()
	{
	
	}
}
