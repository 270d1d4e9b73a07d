/*
 * Shows the detail panel for a selected monster or magic template and starts its research in the
 * laboratory. UpdateInfo fills either the monster node (a posed 3D model, stat rows with
 * next-level gains, research cost) or the magic node (icon, current and next-level text, upgrade
 * time), and records lock and affordability flags. The research button reads those flags: with
 * enough currency it calls SureResearch directly, otherwise it opens the crystal purchase window
 * with SureResearch as its confirmation callback. SureResearch starts the laboratory level-up and
 * plays the button animations that Start disabled. While the shown monster is being researched,
 * Update replaces the time label with the remaining time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchMonsterInfo : MonoBehaviour
{
	//怪物和魔法
	public UILocalize Name;
	public UIButton ButtonResearch;
	public UISprite ResearchType;
	public UILabel ResearchValue;

	//怪物设定
	public GameObject MonsterNode;
	public GameObject MagicNode;
	public GameObject StandPoint;
	public UILabel LevelValue;
	public UILocalize Info;
	public UITable Table;
	public GameObject Health;
	public GameObject Popula;
	public UISprite CostType;
	public GameObject Cost;
	public GameObject TrainingTime;
	public GameObject Damage;
	public GameObject MagicDamage;
	public GameObject PhysicalDefense;
	public GameObject MagicDefense;
	public GameObject Speed;
	public GameObject Range;
	public GameObject FavoriteTarget;
	public GameObject DamageType;
	public GameObject TimeObject;
	public UILabel TimeValue;

	private MonsterTemplate mMonsterTemplate;
	private MagicTemplate mMagicTemplate;
	private bool mIsLock;
	private bool mIsEnoughCurrency;

	/// <summary>
	/// The model instance shown in the panel, destroyed and replaced on each monster UpdateInfo.
	/// </summary>
	private GameObject mCurrent3DIcon;
	//魔法设定
	public UISprite MagicIcon;
	public UILocalize MagicLevelInfo;
	public UILocalize MagicNextLevelInfo;
	public UILabel MagicLevel;
	public UILabel MagicUpgradeTime;

	/// <summary>
	/// UIPlayAnimation components taken from the research button, disabled in Start so they play
	/// only from SureResearch.
	/// </summary>
	private List<UIPlayAnimation> mResearchAnimations = new List<UIPlayAnimation>();

	void Start()
	{
		ButtonResearch.onClick.Add(new EventDelegate(OnlickResearch));
		foreach (var item in this.ButtonResearch.GetComponents<UIPlayAnimation>())
		{
			mResearchAnimations.Add(item);
			// Disabled so they do not play on every click, including clicks that are refused or
			// that open the purchase window.
			item.enabled = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		Laboratory ltemp = GameApp.GameWorld.CurrentTown.Laboratory;
		// Reference comparison: only the exact template instance being researched gets the live
		// countdown. Otherwise the label keeps the static upgrade time set by UpdateInfo.
		if(mMonsterTemplate != null && ltemp.CurrentLevelUpMonster == mMonsterTemplate)
		{
			TimeValue.text = GameWorld.GetTimeString ((int)ltemp.LevelUpTimeLeft);
		}
	}

	/* 怪物和魔法安照同一方式更改
	 * 
	 * */
	public void UpdateInfo(MonsterTemplate monsterTemplate, MagicTemplate magicTemplate, bool isLock)
	{
		mMonsterTemplate = monsterTemplate;
		mMagicTemplate = magicTemplate;
		mIsLock = isLock;
		// If both templates are given, the magic block below runs afterwards, so its node
		// visibility and name win.
		if(mMonsterTemplate != null)
		{
			MonsterNode.SetActive(true);
			MagicNode.SetActive(false);

			// Destroying the previous model keeps a single instance under the anchor.
			if (mCurrent3DIcon != null) {
		
				GameObject.Destroy (mCurrent3DIcon);
			}
			int uiLayer = LayerMask.NameToLayer("UI");

			mCurrent3DIcon = GameApp.InstantiatePrefab(mMonsterTemplate.Model);
			// The root and every child found by XUtility.FindAllChildren move to the UI layer, so
			// the whole model shares the panel's layer.
			mCurrent3DIcon.layer = uiLayer;
			List<Transform> chs = XUtility.FindAllChildren(mCurrent3DIcon.transform);
			foreach (Transform item in chs)
			{
				item.gameObject.layer = uiLayer;
			}
			// Parent and scale are set before the position, so the model's own StandPoint child is
			// measured at its final scale.
			mCurrent3DIcon.transform.parent = StandPoint.transform.parent;
			mCurrent3DIcon.transform.localScale = StandPoint.transform.localScale;
			// Shifts the model so its direct child named StandPoint lands on the panel's
			// StandPoint anchor. With the model at (0,0,0), its child at (0,-1,0) and the anchor
			// at (5,2,0), the model moves to (5,3,0).
			mCurrent3DIcon.transform.position = mCurrent3DIcon.transform.position - mCurrent3DIcon.transform.FindChild("StandPoint").position + StandPoint.transform.position;

			// The AnimationController component is destroyed, and the legacy Animation is set to
			// loop the Stand clip, starting it immediately.
			GameObject.Destroy (mCurrent3DIcon.GetComponent<AnimationController>());
			mCurrent3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
			mCurrent3DIcon.animation.wrapMode = WrapMode.Loop;
			mCurrent3DIcon.animation.PlayQueued("Stand", QueueMode.PlayNow);

			

			InitStar(monsterTemplate.Level);
			// Names and Informations are read at index 1 for both kinds of template.
			Info.SetKey(monsterTemplate.Informations[1]);
			Name.SetKey(monsterTemplate.Names[1]);
			CostType.spriteName = monsterTemplate.EnlistCurrencyType.ToString();

			//数值相减得出增加值
			MonsterTemplate next = monsterTemplate.LevelNextMonsterTemplate;
			int deltaHealth = 0;
			int deltaPopula = 0;
			int deltaCost = 0;
			int deltaTime = 0;
			int deltaDamage = 0;
			int deltaMagicDamage = 0;
			int deltaWuFang = 0;
			int deltaFaFang = 0;
			// Gains are next level minus current; for example, Health 100 with a next-level Health
			// of 120 gives +20. Without a next-level template every gain stays 0.
			if(next != null)
			{
				deltaHealth = next.Health - monsterTemplate.Health;
				deltaPopula = next.Population - monsterTemplate.Population;
				deltaCost = next.EnlistCosts - monsterTemplate.EnlistCosts;
				deltaTime = next.EnlistTime - monsterTemplate.EnlistTime;
				deltaDamage = next.Damage - monsterTemplate.Damage;
				deltaMagicDamage = next.MagicDamage - monsterTemplate.MagicDamage;
				deltaWuFang = next.PhysicalDefense - monsterTemplate.PhysicalDefense;
				deltaFaFang = next.MagicDefense - monsterTemplate.MagicDefense;
			}
			SetValue(Health, monsterTemplate.Health, deltaHealth);
			SetValue(Popula, monsterTemplate.Population, deltaPopula);
			SetValue(Cost, monsterTemplate.EnlistCosts, deltaCost);
			SetValue(TrainingTime, monsterTemplate.EnlistTime, deltaTime);
			SetValue(Damage, monsterTemplate.Damage, deltaDamage);
			SetValue(MagicDamage, monsterTemplate.MagicDamage, deltaMagicDamage);
			SetValue(PhysicalDefense, monsterTemplate.PhysicalDefense, deltaWuFang);
			SetValue(MagicDefense, monsterTemplate.MagicDefense, deltaFaFang);
			Speed.SetActive (true);
			// Speed, range, favourite target and damage type rows hold localization keys, set in a
			// child named Value.
			Speed.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (monsterTemplate.SpeedKey);
			Range.SetActive (true);
			Range.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (monsterTemplate.RangeKey);
			FavoriteTarget.SetActive (true);
			FavoriteTarget.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (monsterTemplate.FavoriteTargetText);
			DamageType.SetActive (true);
			DamageType.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey(monsterTemplate.AttackTemplate.DamageTypeKey);

			// An UpdateTo of 0 means no further level, so the time row and research button are
			// hidden.
			if(monsterTemplate.UpdateTo != 0)
			{
				//可以研究
				TimeObject.SetActive(true);
				TimeValue.text = GameWorld.GetTimeString(monsterTemplate.UpgradeTime);

				// The button is hidden while the icon is locked or while the laboratory already
				// reports IsResearching.
				if(isLock || GameApp.GameWorld.CurrentTown.Laboratory.IsResearching)
				{
					ButtonResearch.gameObject.SetActive(false);
				}
				else 
				{
					ButtonResearch.gameObject.SetActive(true);
					ResearchType.spriteName = monsterTemplate.UpgradeCurrencyType.ToString();
					ResearchValue.text = monsterTemplate.UpgradeCosts + string.Empty;
					// mIsEnoughCurrency is only updated on this path, where the button is visible,
					// and OnlickResearch depends on it.
					if(GameApp.GameWorld.CurrentTown.IsEnoughCurrency(monsterTemplate.UpgradeCurrencyType, monsterTemplate.UpgradeCosts))
					{
						mIsEnoughCurrency = true;
						ResearchValue.color = Color.white;
					}
					else
					{
						mIsEnoughCurrency = false;
						ResearchValue.color = Color.red;
					}
				}
			}
			else
			{
				//不可升级
				TimeObject.SetActive(false);
				ButtonResearch.gameObject.SetActive(false);
			}
		}
		//这里是区分魔法和怪物
		if(mMagicTemplate != null)
		{
			MonsterNode.SetActive(false);
			MagicNode.SetActive(true);
			Name.SetKey(mMagicTemplate.Names[1]);
			MagicIcon.spriteName = mMagicTemplate.Face;
			MagicLevelInfo.SetKey(mMagicTemplate.Informations[1]);
			MagicLevel.text = mMagicTemplate.Level + string.Empty;

			if(magicTemplate.UpdateTo != 0)
			{
				// The button is turned on here and may be turned off again just below when locked
				// or busy.
				ButtonResearch.gameObject.SetActive(true);
				//可以研究
				MagicUpgradeTime.parent.gameObject.SetActive(true);
				MagicUpgradeTime.text = GameWorld.GetTimeString(mMagicTemplate.UpgradeTime);
				
				if(isLock || GameApp.GameWorld.CurrentTown.Laboratory.IsResearching)
				{
					ButtonResearch.gameObject.SetActive(false);
				}
				else 
				{
					ButtonResearch.gameObject.SetActive(true);
					ResearchType.spriteName = mMagicTemplate.UpgradeCurrencyType.ToString();
					ResearchValue.text = mMagicTemplate.UpgradeCosts + string.Empty;
					if(GameApp.GameWorld.CurrentTown.IsEnoughCurrency(mMagicTemplate.UpgradeCurrencyType, mMagicTemplate.UpgradeCosts))
					{
						mIsEnoughCurrency = true;
						ResearchValue.color = Color.white;
					}
					else
					{
						mIsEnoughCurrency = false;
						ResearchValue.color = Color.red;
					}
				}

				//header为当前等级
				MagicTemplate next = mMagicTemplate.LevelNextMagicTemplate;
				MagicNextLevelInfo.SetKey(next.Informations[1]);
			}
			else
			{
				//不可升级
				ButtonResearch.gameObject.SetActive(false);
				MagicUpgradeTime.parent.gameObject.SetActive(false);
			}	

		}
	}

	/// <summary>
	/// Hides the row when both the value and the gain are 0. Otherwise it writes the value and, if
	/// the gain is nonzero, "+gain": 50 with gain 5 shows "50" and "+5", while 50 with gain 0 shows
	/// "50" and an empty gain label.
	/// </summary>
	void SetValue(GameObject obj, int value, int addValue)
	{
		if(value == 0 && addValue == 0)
		{
			obj.SetActive(false);
			return;
		}

		if(addValue == 0)
		{
			SetValue(obj, value + string.Empty, string.Empty);
		}
		else
		{
			SetValue(obj, value + string.Empty, "+" + addValue);
		}
	}

	/// <summary>
	/// Same gain formatting for a value already turned into text.
	/// </summary>
	void SetValue(GameObject obj, string value, int addValue)
	{
		if(addValue == 0)
		{
			SetValue(obj, value , string.Empty);
		}
		else
		{
			SetValue(obj, value, "+" + addValue);
		}
	}

	/// <summary>
	/// The row must have children named Value and AddValue, each with a UILabel.
	/// </summary>
	void SetValue(GameObject obj, string value, string addValue)
	{
		obj.SetActive(true);
		obj.transform.FindChild("Value").GetComponent<UILabel>().text = value;
		obj.transform.FindChild("AddValue").GetComponent<UILabel>().text = addValue;
	}

	void InitStar(int number)
	{
		LevelValue.text = number + string.Empty;
	}
		
	void OnlickResearch()
	{
		// Covers an unlocked, affordable research; a template already at its maximum level stops
		// here without action.
		if(!mIsLock && mIsEnoughCurrency)
		{
			if((mMonsterTemplate != null && mMonsterTemplate.UpdateTo == 0) || (mMagicTemplate != null && mMagicTemplate.UpdateTo == 0))
			{
				//已经研究到最大值，不需要研究
				return;
			}
			SureResearch();
		}
		else if(!mIsEnoughCurrency)
		{
			// When the stored currency check failed, the purchase window gets the currency, the
			// name, the result of ResourcesDvalue for the cost, and the template ID. The ID is
			// negated for magic, so magic and monster IDs take opposite signs, and SureResearch
			// runs if the player confirms.
			int currency = 0;
			string name = string.Empty;
			int cost = 0, templateId = 0;
			if(mMonsterTemplate != null)
			{
				currency = (int)mMonsterTemplate.UpgradeCurrencyType;
				name = mMonsterTemplate.Names[1];
				cost = mMonsterTemplate.UpgradeCosts;
				templateId = mMonsterTemplate.TemplateID;
			}
			else if(mMagicTemplate != null)
			{
				currency = (int)mMagicTemplate.UpgradeCurrencyType;
				name = mMagicTemplate.Names[1];
				cost = mMagicTemplate.UpgradeCosts;
				templateId = -mMagicTemplate.TemplateID;
			}
			XTable xt = new XTable();
			xt["Type"] = (int)BuyCrystalType.StockNotEnough;
			xt["CurrencyType"] = currency;
			xt["Name"] = name;
			xt["Number"] = GameApp.GameWorld.PlayerTown.ResourcesDvalue((ECurrencyType)currency, cost);
			xt["Action"] = 2;
			xt["TemplateId"] = templateId;
			GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, xt, new OnClickYes(SureResearch));
		}
	}
	
	void SureResearch()
	{
		Laboratory laboratory = GameApp.GameWorld.CurrentTown.Laboratory;
		// A missing monster template means magic is shown, so the magic overload of LevelUpStart
		// is called.
		if(mMonsterTemplate == null)
		{
			//魔法
			laboratory.LevelUpStart(mMagicTemplate);
		}
		else
		{
			//怪物
			laboratory.LevelUpStart (mMonsterTemplate);
		}

		// Plays the animations that Start disabled, only after research has been started.
		foreach (var item in mResearchAnimations)
		{
			item.Play(true, false);
		}
	}
}
