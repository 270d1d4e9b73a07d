/*
 * Renders one entry in a research grid for either a monster or a magic template, choosing among
 * three states: researchable, locked, or at the maximum level. InitMonster or InitMagic stores the
 * template and picks the state from the town's barracks or magic-room level and the laboratory
 * level. The private Init methods then toggle the requirement labels, the price and the atlases.
 * Every frame, Update recolours the price by affordability and shows the researching marker for
 * the monster the laboratory is upgrading. A click hands both template fields and the lock flag to
 * mOnlickIcon.
 */
using UnityEngine;

public class ResearchMonsterIcon : MonoBehaviour
{
	public UIButton ButtonIcon;

	public UISprite BackGround;
	public UISprite Currency;
	public UILabel PriceValue;
	public UISprite Face;
	public UISprite LevelStar1;
	public UISprite LevelStar2;
	public UISprite LevelStar3;
	public UISprite LevelStar4;
	public UISprite LevelStar5;
	public UISprite LevelStar6;

	public GameObject TextBarracks;
	public UILabel LevelBarracks;

	public GameObject TextMagicRoom;
	public UILabel LevelMagicRoom;

	public GameObject TextLaboratory;
	public UILabel LevelLaboratory;

	public UILabel LevelValue;

	public GameObject TextResearch;

	/// <summary>
	/// Click handler supplied by the owner. It receives the stored monster template, the stored
	/// magic template and whether the icon is locked, and it must be set before the button is
	/// pressed.
	/// </summary>
	public OnlickResearchIcon mOnlickIcon;
	private MonsterTemplate mMonsterTemplate;
	private MagicTemplate mMagicTemplate;
	/// <summary>
	/// True only in the locked states, and read by OnClickIcon.
	/// </summary>
	private bool isLock;
	private bool isLevelUpBarracks;

	// Use this for initialization

	void Start()
	{
		ButtonIcon.onClick.Add(new EventDelegate(OnClickIcon));
	}

	// Update is called once per frame
	void Update()
	{
		// Expects InitMonster or InitMagic to have run first, because with no monster template the
		// magic template is read without a check. The price shows white when the town can pay it
		// and red otherwise.
		ECurrencyType currencyTemp = ECurrencyType.Gold;
		int priceCurrency = 0;
		if(mMonsterTemplate == null)
		{
			currencyTemp = mMagicTemplate.UpgradeCurrencyType;
			priceCurrency = mMagicTemplate.UpgradeCosts;
		}
		else
		{
			currencyTemp = mMonsterTemplate.UpgradeCurrencyType;
			priceCurrency = mMonsterTemplate.UpgradeCosts;
		}
		
		if(GameApp.GameWorld.CurrentTown.IsEnoughCurrency(currencyTemp, priceCurrency))
		{
			PriceValue.color = Color.white;
		}
		else
		{
			PriceValue.color = Color.red;
		}

		
		Laboratory ltemp = GameApp.GameWorld.CurrentTown.Laboratory;
		// Compares MonsterType values rather than template references, and only monster icons can
		// show the researching marker.
		if(mMonsterTemplate != null && ltemp.CurrentLevelUpMonster != null && mMonsterTemplate.MonsterType == ltemp.CurrentLevelUpMonster.MonsterType)
		{
			TextResearch.SetActive(true);
		}
		else
		{
			TextResearch.SetActive(false);
		}
	}
		
	//判断是否是怪物
	public void InitMonster(MonsterTemplate monsterTemplate, Laboratory laboratory)
	{
		mMonsterTemplate = monsterTemplate;
		//是怪物
		if (monsterTemplate.UpdateTo != 0) {
			// Checks run in order: first the barracks requirement, then the laboratory
			// requirement. For example, with barracks max level 3 and UnlockConditions 4, the icon
			// locks with a barracks prompt showing 4 even if the laboratory is high enough.
			if(monsterTemplate.UnlockConditions > GameApp.GameWorld.CurrentTown.BarracksMaxLevel)
			{
				InitMonsterLock(true, monsterTemplate.UnlockConditions);
				
			}
			else if(laboratory.FacilityTemplate.Level >= monsterTemplate.UpgradeConditions)
			{
				//可以研究

				InitMonsterUnLock();
			}
			else
			{
				//等级不够

				InitMonsterLock(false, monsterTemplate.UpgradeConditions);
			}
		}
		else {
			InitMonsterMax();
		}
	}


	//若为魔法，也有相应的
	public void InitMagic(MagicTemplate magicTemplate, Laboratory laboratory)
	{
		mMagicTemplate = magicTemplate;
		//是魔法
		if (magicTemplate.UpdateTo != 0) 
		{
			// Without a magic room the level stays 0, so any UnlockConditions above 0 locks the
			// magic.
			int level = 0;
			if(GameApp.GameWorld.CurrentTown.MagicRoom != null)
				level = GameApp.GameWorld.CurrentTown.MagicRoom.FacilityTemplate.Level;
		
			// Same order as for monsters, but the first gate is the magic-room level; locking with
			// true shows the magic-room prompt.
			if(magicTemplate.UnlockConditions > level)
			{
				InitMagicLock(true, magicTemplate.UnlockConditions);
			}
			else if(laboratory.FacilityTemplate.Level >= magicTemplate.UpgradeConditions)
			{
				//可以研究
				InitMagicUnLock();
			}
			else
			{
				//等级不够
				InitMagicLock(false, magicTemplate.UpgradeConditions);
			}
		}
		else 
		{
			InitMagicMax();
		}
	}

	//可以研究
	void InitMonsterUnLock()
	{

		isLock = false;
		// The currency sprite is looked up by the ECurrencyType member name.
		Currency.spriteName = mMonsterTemplate.UpgradeCurrencyType.ToString();
		Face.spriteName = mMonsterTemplate.Face;
		InitStar(mMonsterTemplate.Level, false);
		PriceValue.text = mMonsterTemplate.UpgradeCosts + string.Empty;
		TextBarracks.SetActive(false);
		TextMagicRoom.SetActive(false);
		TextLaboratory.SetActive(false);
		Currency.gameObject.SetActive(true);
		PriceValue.gameObject.SetActive(true);
		// Researchable and max states pass the atlases through GameGui.AtlasBack, and locked
		// states through GameGui.AtlasToGray. An icon re-initialised into another state therefore
		// also switches atlas.
		BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
		Face.atlas = GameGui.AtlasBack(Face.atlas);
	}

	//不可研究
	void InitMonsterLock(bool levelUpBarracks, int level)
	{
		isLock = true;
		// The flag picks the prompt: true shows the barracks label, false the laboratory label.
		// The level argument is the required level written into it.
		isLevelUpBarracks = levelUpBarracks;
		if (isLevelUpBarracks) 
		{
			TextBarracks.SetActive(true);
			TextMagicRoom.SetActive(false);
			TextLaboratory.SetActive(false);
			LevelBarracks.text = level + string.Empty;
		}
		else
		{
			TextBarracks.SetActive(false);
			TextMagicRoom.SetActive(false);
			TextLaboratory.SetActive(true);
			LevelLaboratory.text = level + string.Empty;
		}

		Currency.spriteName = mMonsterTemplate.UpgradeCurrencyType.ToString();
		Face.spriteName = mMonsterTemplate.Face;
		InitStar(mMonsterTemplate.Level, true);
		// Locked icons hide the cost entirely.
		Currency.gameObject.SetActive(false);
		PriceValue.gameObject.SetActive(false);
		BackGround.atlas = GameGui.AtlasToGray(BackGround.atlas);
		Face.atlas = GameGui.AtlasToGray(Face.atlas);
	}

	//研究最大
	void InitMonsterMax()
	{

		isLock = false;
		// The max state writes no price text and hides the currency sprite.
		Face.spriteName = mMonsterTemplate.Face;
		InitStar(mMonsterTemplate.Level, false);
		TextBarracks.SetActive(false);
		TextLaboratory.SetActive(false);
		TextMagicRoom.SetActive(false);
		Currency.gameObject.SetActive(false);
		BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
		Face.atlas = GameGui.AtlasBack(Face.atlas);
	}

	//可以研究
	void InitMagicUnLock()
	{
		
		isLock = false;
		Currency.spriteName = mMagicTemplate.UpgradeCurrencyType.ToString();
		Face.spriteName = mMagicTemplate.Face;
		InitStar(mMagicTemplate.Level, false);
		PriceValue.text = mMagicTemplate.UpgradeCosts + string.Empty;
		TextBarracks.SetActive(false);
		TextMagicRoom.SetActive(false);
		TextLaboratory.SetActive(false);
		Currency.gameObject.SetActive(true);
		PriceValue.gameObject.SetActive(true);
		BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
		Face.atlas = GameGui.AtlasBack(Face.atlas);
	}
		
	//不可研究
	void InitMagicLock(bool levelUpBarracks, int level)
	{
		isLock = true;
		// Here true selects the magic-room prompt instead of the barracks one.
		isLevelUpBarracks = levelUpBarracks;
		if (isLevelUpBarracks) 
		{
			TextBarracks.SetActive(false);
			TextMagicRoom.SetActive(true);
			TextLaboratory.SetActive(false);
			LevelMagicRoom.text = level + string.Empty;
		}
		else 
		{
			TextBarracks.SetActive(false);
			TextMagicRoom.SetActive(false);
			TextLaboratory.SetActive(true);
			LevelLaboratory.text = level + string.Empty;
		}
		
		Currency.spriteName = mMagicTemplate.UpgradeCurrencyType.ToString();
		Face.spriteName = mMagicTemplate.Face;
		InitStar(mMagicTemplate.Level, true);
		Currency.gameObject.SetActive(false);
		PriceValue.gameObject.SetActive(false);
		BackGround.atlas = GameGui.AtlasToGray(BackGround.atlas);
		Face.atlas = GameGui.AtlasToGray(Face.atlas);
	}
	
	//研究最大
	void InitMagicMax()
	{
		
		isLock = false;
		Face.spriteName = mMagicTemplate.Face;
		InitStar(mMagicTemplate.Level, false);
		TextBarracks.SetActive(false);
		TextLaboratory.SetActive(false);
		TextMagicRoom.SetActive(false);
		Currency.gameObject.SetActive(false);
		BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
		Face.atlas = GameGui.AtlasBack(Face.atlas);
	}

	/// <summary>
	/// Writes the level as plain text into LevelValue.
	/// </summary>
	void InitStar(int level, bool isGray)
	{


		LevelValue.text = level + string.Empty;
	}

	void OnClickIcon()
	{
		// Forwards both stored templates and isLock to the owner's handler.
		mOnlickIcon(mMonsterTemplate, mMagicTemplate, isLock);
	}
}
