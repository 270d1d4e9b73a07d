/*
 * Fills a monster detail panel from a MonsterTemplate. It replaces the 3D model shown at
 * StandPoint with one looping the Stand clip, then sets the localized name and description. It
 * writes each stat row, hiding rows whose value is zero, before repositioning the table.
 */
using UnityEngine;

public class MonsterStationInfo : MonoBehaviour
{

	public GameObject StandPoint;
	public UILocalize Name;
	public UILocalize Info;
	public UILabel LevelValue;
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

	private GameObject mCurrent3DIcon;


	public void UpdateInfo (MonsterTemplate template)
	{
		if (template != null) {

			// Only one preview model exists at a time; the previous one is destroyed before the
			// new one is made.
			if (mCurrent3DIcon != null) {
				Destroy (mCurrent3DIcon);
			}

			// Every child is moved to the UI layer as well, because setting a GameObject's layer
			// does not change its children's layers.
			int layer = LayerMask.NameToLayer ("UI");
			mCurrent3DIcon = GameApp.InstantiatePrefab (template.Model);
			mCurrent3DIcon.layer = layer;
			var allChildrenNodes = XUtility.FindAllChildren (mCurrent3DIcon.transform);
			foreach (var node in allChildrenNodes) {
				node.gameObject.layer = layer;
			}

			mCurrent3DIcon.transform.parent = StandPoint.transform.parent;
			mCurrent3DIcon.transform.localScale = StandPoint.transform.localScale;
			// Shifts the model so its own child named StandPoint lands on the panel's StandPoint.
			// For example, a model at (0,0,0) whose child sits at (0,-1,0), with the target at
			// (5,2,0), moves to (5,3,0).
			mCurrent3DIcon.transform.position = mCurrent3DIcon.transform.position
								- mCurrent3DIcon.transform.FindChild ("StandPoint").position
								+ StandPoint.transform.position;
			// The AnimationController component is removed from the preview, which then just loops
			// the Stand clip.
			Destroy (mCurrent3DIcon.GetComponent<AnimationController> ());

			mCurrent3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
			mCurrent3DIcon.animation.wrapMode = WrapMode.Loop;

			mCurrent3DIcon.animation.PlayQueued ("Stand", QueueMode.PlayNow);

			// Index 1 of Informations and Names is used as the localization key.
			Info.SetKey (template.Informations [1]);
			Name.SetKey (template.Names [1]);
	
			CostType.spriteName = template.EnlistCurrencyType.ToString ();
			LevelValue.text = template.Level + "";

			SetValue (Health, template.Health);
			SetValue (Popula, template.Population);
			SetValue (Cost, template.EnlistCosts);
			SetValue (TrainingTime, template.EnlistTime);
			SetValue (Damage, template.Damage);
			SetValue (MagicDamage, template.MagicDamage);
			SetValue (PhysicalDefense, template.PhysicalDefense);
			SetValue (MagicDefense, template.MagicDefense);
			SetValue (Speed, template.Health);
			SetValue (Range, template.Health);
			SetValue (FavoriteTarget, template.Health);
			SetValue (DamageType, template.Health);


			// These four rows are shown regardless of the number passed above. Their Value child
			// gets a UILocalize key instead of numeric text.
			Speed.SetActive (true);
			Speed.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (template.SpeedKey);
			Range.SetActive (true);
			Range.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (template.RangeKey);
			FavoriteTarget.SetActive (true);
			FavoriteTarget.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (template.FavoriteTargetText);
			DamageType.SetActive (true);
			DamageType.transform.FindChild ("Value").GetComponent<UILocalize> ().SetKey (template.AttackTemplate.DamageTypeKey);

			Table.Reposition ();
		}
	}

	private void SetValue (GameObject obj, int value)
	{
		// Zero hides the whole row; for example, a monster with MagicDamage 0 shows no magic
		// damage line.
		if (value == 0) {
			obj.SetActive (false);
		} else {
			SetValue (obj, value + "");
		}
	}

	private void SetValue (GameObject obj, string value)
	{
		obj.SetActive (true);
		obj.transform.FindChild ("Value").GetComponent<UILabel> ().text = value;
	}

}
