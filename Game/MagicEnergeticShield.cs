/*
 * Shields the monsters in one room for a timed spell. Start finds the room under mPostion, clears
 * leftover effects and starts Init, which waits, spawns the shield effect and sets mStartProtect.
 * While that flag is set, Update reapplies protection every frame to monsters in the room's cell
 * and clears it from all others. When time runs out, Init clears protection on every monster and
 * destroys the spell's root, and a voluntary quit tears everything down and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicEnergeticShield : Magic
{
	private List<GameObject> mUndestroyGameObjects;
	
	private GameObject EffectMagic;

	public float mTime;

	public bool mStartProtect;

	public Room mRoom;

	public MagicEnergeticShield()
	{
		mTime = 1.1f;
		mStartProtect = false;
	}

	void Update()
	{
		if (mStartProtect && mRoom != null)
		{
			MagicShowNow(mRoom);
		}
		if (GameApp.BattleSystem.Context.VoluntarilyQuit )
		{
			for (int i = 0; i < needDestoryObj.Count;i++)
			{
				Destroy(needDestoryObj[i]);
			}
			needDestoryObj.Clear();
			Destroy(mOwnMagic);
			StopAllCoroutines();
		}
	}
	
	public void Start () {
		mRoom = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(mPostion);
		for (int i = 0; i < needDestoryObj.Count;i++)
		{
			Destroy(needDestoryObj[i]);
		}
		needDestoryObj.Clear();
		StartCoroutine(Init(mPostion,mTemplate));
	}

	public IEnumerator Init(Vector2 pos,MagicTemplate template)
	{
		yield return new WaitForSeconds(mTime);
		EffectMagic = GameApp.InstantiatePrefab("Effect/Prefabs", template.Effect);
		EffectMagic.transform.parent = mOwnMagic.transform;
		EffectMagic.transform.position = new Vector2(mRoom.Position.x + 5, mRoom.Position.y + 2);
		yield return new WaitForSeconds(0.15f);
		Animator animator = EffectMagic.transform.FindChild("Magicshieldmd").GetComponent<Animator>();
		animator.SetBool("PlayStand",true);
		mStartProtect = true;
		if (mType == 2)
		{
			// The shield holds for PVEShield seconds when mType is 2 or PVPShield when it is 1,
			// then BuffTime more. Any other mType waits only BuffTime.
			yield return new WaitForSeconds(template.PVEShield);
		}
		if (mType == 1)
		{
			yield return new WaitForSeconds(template.PVPShield);
		}
		yield return new WaitForSeconds(BuffTime);
		animator.SetBool("PlayDeath",true);
		yield return new WaitForSeconds(1.05f);
		mStartProtect = false;
		for (int i = 0; i < Monster.Instances.Count; i++)
		{
			Monster m = Monster.Instances[i];
			m.GetComponent<BattleUnit>().isProtected = false;
		}
		Destroy(mOwnMagic);
	}

	public void MagicShowNow(Room room)
	{
		ProtectTargets(SelectProtectTargets(room));
		UnProtectTargets(SelectUnProtectTargets(room));
	}
}
