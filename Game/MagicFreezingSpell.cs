/*
 * Freezes a three-room band of one row for a timed spell. Start clears leftover effects and starts
 * Init, which waits mTime, places the spell effect, puts Ice4 into each of three rooms through
 * CreatIce, then freezes the units that SelectFreezingTargets picks for the same band. After the
 * freeze time plus BuffTime it destroys the ice effects gathered by Freezing and the spell's root
 * object. Update tears everything down and stops the coroutine once the battle is quit
 * voluntarily.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicFreezingSpell : Magic
{
	private List<GameObject> mUndestroyGameObjects;
	
	private GameObject EffectMagic;
	
	private GameObject TempEffect;
	
	public float mTime;
	
	public MagicFreezingSpell()
	{
		mTime = 1.1f;
	}
	
	public void Start () {
		for (int i = 0; i < needDestoryObj.Count;i++)
		{
			Destroy(needDestoryObj[i]);
		}
		needDestoryObj.Clear();
		
		StartCoroutine(Init(mPostion,mTemplate));
	}
	
	public void Update()
	{
		if (GameApp.BattleSystem.Context.VoluntarilyQuit)
		{
			for (int i = 0; i < needDestoryObj.Count;i++)
			{
				Destroy(needDestoryObj[i]);
			}
			needDestoryObj.Clear();
			Destroy(TempEffect);
			Destroy(mOwnMagic);
			StopAllCoroutines();
		}
	}
	
	public void MagicShowNow(Room room ,float time)
	{
		FreezingTarget(SelectFreezingTargets(room),time);
	}

	public IEnumerator Init(Vector2 pos,MagicTemplate template)
	{
		yield return new WaitForSeconds(mTime);
		TempEffect = GameApp.InstantiatePrefab("Effect/Prefabs", template.Effect);
		TempEffect.transform.parent = mOwnMagic.transform;
		// The band is kept inside the grid. A room in column 0 covers columns 0 to 2, the last
		// column covers itself and the two to its left, and any other column covers one neighbour
		// on each side. These match the bands SelectFreezingTargets keeps; with 6 columns and a
		// cast in column 5, columns 5, 4 and 3 get ice.
		Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(pos);
		//左边
		if (r.Columns == 0)
		{
			TempEffect.transform.position = new Vector2(r.Position.x+15 , r.Position.y + 4);
			//结算三次
			for (int i = 0; i < 3;i++)
			{
				Room tempR = GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows,r.Columns + i);
				CreatIce(tempR);
			}
		}
		if (r.Columns == GameApp.GameWorld.CurrentTown.ColumnsNumber-1)
		{
			TempEffect.transform.position = new Vector2(r.Position.x-5 , r.Position.y + 4);
			//结算三次
			for (int i = 0; i < 3;i++)
			{
				Room tempR = GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows,r.Columns - i);
				CreatIce(tempR);
			}
		}
		if (r.Columns > 0 && r.Columns < GameApp.GameWorld.CurrentTown.ColumnsNumber-1)
		{
			TempEffect.transform.position = new Vector2(r.Position.x+5 , r.Position.y + 4);
			
			for (int i = 0; i < 3;i++)
			{
				Room tempR = GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows,r.Columns - 1 + i);
				CreatIce(tempR);
			}
		}
		
		if(mType == 1)
		{
			// Units are frozen at the start of the wait, for PvpFrozenExist seconds when mType is
			// 1 or PveFrozenExist when it is 2.
			MagicShowNow(r , template.PvpFrozenExist);
			yield return new WaitForSeconds(template.PvpFrozenExist);
		}
		if(mType == 2)
		{
			MagicShowNow(r , template.PveFrozenExist);
			yield return new WaitForSeconds(template.PveFrozenExist);
		}
		yield return new WaitForSeconds(BuffTime);
		// This clears the ice effects that Freezing added to needDestoryObj. ReFreezing is not
		// called here; each unit got its freeze time through MagicLifeTime.
		for (int i = 0; i < needDestoryObj.Count;i++)
		{
			Destroy(needDestoryObj[i]);
		}
		needDestoryObj.Clear();
		Destroy(mOwnMagic);
	}
	
	private void CreatIce(Room r)
	{
		// Ice4 is placed in rooms with Floor 0 and in rooms whose facility has a SubType other
		// than 2. It is parented to mOwnMagic, so it is removed when the spell's root is
		// destroyed.
		if (r.Floor == 0)
		{
			EffectMagic = GameApp.InstantiatePrefab("Effect/Prefabs", "Ice4");
			EffectMagic.transform.parent = mOwnMagic.transform;
			EffectMagic.transform.position = new Vector2(r.Position.x ,r.Position.y);
		}
		if (r.Floor != 0)
		{
			Facility f = GameApp.GameWorld.CurrentTown.Facilities[r.Floor];
			if (f.FacilityTemplate.SubType != 2)
			{
				EffectMagic = GameApp.InstantiatePrefab("Effect/Prefabs", "Ice4");
				EffectMagic.transform.parent = mOwnMagic.transform;
				EffectMagic.transform.position = new Vector2(r.Position.x ,r.Position.y);
			}
		}
	}
}
