/*
 * A result-screen row for a monster or spell stack. It shows the face and level of the matching
 * template, and how many units were used: BeforeCount minus the current Count.
 */
using System;
using System.Linq;
using UnityEngine;

public class CombatEndUnitIcon : MonoBehaviour
{
	public UISprite Face;
	
	public UITable TableStar;
	
	public GameObject StarModel;
	
	public UILabel LvValue;
	
	public UILabel NumberValue;
	
	
	private CombatUnit mCombatUnit;

    public CombatEndUnitIcon()
	{
		
	}
	
	/// <summary>
	/// Inits the unit icon.
	/// </summary>
	/// <param name="unit">Unit.</param>
	public void InitUnitIcon(CombatUnit unit)
	{
        mCombatUnit = unit;
        // Any other unit type leaves the face and level as the prefab set them.
        switch (mCombatUnit.CombatUnitType)
        {
            case ECombatUnitType.Monster:
                Face.spriteName = mCombatUnit.MonsterTemplate.Face;
                InitStar(mCombatUnit.MonsterTemplate.Level);
                break;
            case ECombatUnitType.Magic:
                Face.spriteName = mCombatUnit.MagicTemplate.Face;
                InitStar(mCombatUnit.MagicTemplate.Level);
                break;
		}
		// Count is cast to int before subtracting, so BeforeCount 10 and Count 3.0 show 7.
		NumberValue.text = (mCombatUnit.BeforeCount-(int)mCombatUnit.Count
            )+ string.Empty;

	}
	
	/// <summary>
	/// Init the star
	/// </summary>
	/// <param name="number">Number.</param>
	private void InitStar(int number)
	{
		LvValue.text = number+string.Empty;
	}
}
