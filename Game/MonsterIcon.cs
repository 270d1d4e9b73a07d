/*
 * Drives one monster entry in a barracks training list. InitIcon stores the template and barracks
 * and picks one of three looks: locked when the barracks level is below the unlock level, normal
 * when the barracks has room for the monster's population, or grayed when it does not. Update
 * refreshes the queued count and price color each frame and switches between normal and grayed as
 * room changes. Clicks queue one monster, show a tip, or pass the template to mOnClickInfo.
 */
using UnityEngine;

public class MonsterIcon : MonoBehaviour
{
	//==============Icon
	public UIButton ButtonIcon;

	public UISprite BackGroundUnLock;
	public UISprite BackGroundLock;

	public UIButton ButtonInfo;
	public UISprite ButtonInfoBackGround;

	public UISprite Currency;

	public UISprite Face;

	public GameObject LevelStar1;
	public GameObject LevelStar2;
	public GameObject LevelStar3;
	public GameObject LevelStar4;
	public GameObject LevelStar5;
	public GameObject LevelStar6;

	public UILabel NumberValue;
	public UILabel PriceValue;
	public UILabel LvValue;

	//==============Lock
	public UILabel TextUnlockLevel;
	public UILabel UnlockLevelValue;

	public GameObject TextX;

	//=============Info
	public OnClickInfo mOnClickInfo;

	//======================
	private bool IsLock = false;
	/// <summary>
	/// Remembers which look Update last applied, normal or grayed, so the icon is rebuilt only on a
	/// change. It starts false, so the first Update with enough room reapplies the normal look even
	/// if InitIcon already did.
	/// </summary>
	private bool IsCanTraining = false;



	private void Start ()
	{
		ButtonIcon.onClick.Add (new EventDelegate (OnClickIcon));
		// Continuous clicks also call OnClickIcon, so holding the button can queue several
		// monsters.
		ButtonIcon.onContinuousClick.Add (new EventDelegate (OnClickIcon));

		ButtonInfo.onClick.Add (new EventDelegate (OnClickInfo));
	}


	private void Update ()
	{
		// Nothing is shown until InitIcon has supplied a template.
		if (MonsterTemplate == null) {
			return;
		}

		if (!IsLock && Barrack != null) {
			// The count of this type in MonstersProducting is shown, with the multiplication sign,
			// only when it is above zero. A missing key or a zero count leaves both empty and
			// hidden.
			if (Barrack.MonstersProducting.ContainsKey (MonsterTemplate.MonsterType)
				&& Barrack.MonstersProducting [MonsterTemplate.MonsterType] > 0) {

				NumberValue.text = Barrack.MonstersProducting [MonsterTemplate.MonsterType] + "";
				TextX.SetActive (true);
			} else {
				NumberValue.text = string.Empty;
				TextX.SetActive (false);
			}
		}

		//-------------
		if (GameApp.GameWorld.CurrentTown.IsEnoughCurrency (MonsterTemplate.EnlistCurrencyType, MonsterTemplate.EnlistCosts)) {
			PriceValue.color = Color.white;
		} else {
			PriceValue.color = Color.red;
		}

		//------------
		if (!IsLock) {
			// Example: with MonsterProductingLeft 3 and Population 2 the icon is normal and clicks
			// train; with 1 left it turns gray.
			if (Barrack.MonsterProductingLeft >= MonsterTemplate.Population) {
				if (!IsCanTraining) {
					SetIconNormal ();
					IsCanTraining = true;
				}
			} else {
				if (IsCanTraining) {
					SetIconCanNotTraining ();
					IsCanTraining = false;
				}
			}
		}
		
	}

	public MonsterTemplate MonsterTemplate {
		get;
		set;
	}

	public Barracks Barrack {
		get;
		set;
	}

	public void InitIcon (MonsterTemplate monsterTemplate, Barracks barrack)
	{
		MonsterTemplate = monsterTemplate;

		Barrack = barrack;

		// The monster unlocks once the barracks facility level reaches UnlockConditions. For
		// example, level 3 unlocks a monster whose condition is 3 but not one whose condition is
		// 4.
		if (barrack.FacilityTemplate.Level >= monsterTemplate.UnlockConditions) {
			IsLock = false;

			if (Barrack.MonsterProductingLeft >= MonsterTemplate.Population) {
				SetIconNormal ();
			} else {
				SetIconCanNotTraining ();
			}
		} else {
			IsLock = true;
			SetIconLock ();
		}
	}

	private void SetIconNormal ()
	{

		Currency.spriteName = MonsterTemplate.EnlistCurrencyType.ToString ();
		Face.spriteName = MonsterTemplate.Face;

		InitStar (MonsterTemplate.Level);
		NumberValue.text = string.Empty;
		PriceValue.text = MonsterTemplate.EnlistCosts + "";


		TextUnlockLevel.gameObject.SetActive (false);
		BackGroundLock.gameObject.SetActive (false);

		NumberValue.gameObject.SetActive (true);
		TextX.SetActive (true);
		Currency.gameObject.SetActive (true);
		PriceValue.gameObject.SetActive (true);
		BackGroundUnLock.gameObject.SetActive (true);

		BackGroundUnLock.atlas = GameGui.AtlasBack (BackGroundUnLock.atlas);
		Face.atlas = GameGui.AtlasBack (Face.atlas);
	}

	private void SetIconLock ()
	{
		// A locked icon shows level 1 and its unlock level instead of its price.
		InitStar (1);

		Face.spriteName = MonsterTemplate.Face;

		UnlockLevelValue.text = MonsterTemplate.UnlockConditions + "";

		TextUnlockLevel.gameObject.SetActive (true);
		BackGroundLock.gameObject.SetActive (true);

		NumberValue.gameObject.SetActive (false);
		TextX.SetActive (false);
		Currency.gameObject.SetActive (false);
		PriceValue.gameObject.SetActive (false);
		BackGroundUnLock.gameObject.SetActive (false);

		BackGroundLock.atlas = GameGui.AtlasToGray (BackGroundLock.atlas);
		Face.atlas = GameGui.AtlasToGray (Face.atlas);
	}

	private void SetIconCanNotTraining ()
	{
		Currency.spriteName = MonsterTemplate.EnlistCurrencyType.ToString ();
		Face.spriteName = MonsterTemplate.Face;

		InitStar (MonsterTemplate.Level);
		NumberValue.text = string.Empty;
		PriceValue.text = MonsterTemplate.EnlistCosts + "";


		TextUnlockLevel.gameObject.SetActive (false);
		BackGroundLock.gameObject.SetActive (false);

		NumberValue.gameObject.SetActive (true);
		TextX.SetActive (true);
		Currency.gameObject.SetActive (true);
		PriceValue.gameObject.SetActive (true);
		BackGroundUnLock.gameObject.SetActive (true);

		// Same content as the normal look, but the background and face use the atlases returned by
		// GameGui.AtlasToGray.
		BackGroundUnLock.atlas = GameGui.AtlasToGray (BackGroundUnLock.atlas);
		Face.atlas = GameGui.AtlasToGray (Face.atlas);
	}

	private void InitStar (int level)
	{
		LvValue.text = level + "";
	}

	private void OnClickIcon ()
	{
		if (Barrack == null) {
			return;
		}

		if (!IsLock) {
			if (IsCanTraining) {

				Barrack.ProductOneMonster (MonsterTemplate);
			} else {
				//兵营人口不足
				GameApp.GameGui.AddTips (ETipsType.NoMoreTraining);
			}
		} else {
			GameApp.GameGui.AddTips (ETipsType.NotUnlock);

		}
	}


	private void OnClickInfo ()
	{
		// mOnClickInfo must be assigned before the info button is clicked.
		mOnClickInfo (MonsterTemplate);
	}
}
