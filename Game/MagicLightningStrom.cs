/*
 * Casts a lightning storm. Start runs Init, which waits mtime and then spawns the effect as a
 * child of the magic object. Init also plays the sound, adds a camera shake when ShakeID is
 * non-zero and applies damage. The magic object is destroyed two seconds later. Update tears down
 * the effect, the shake, the tracked objects and the coroutines on a voluntary quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MagicLightningStrom : Magic 
{
	List<GameObject> mUndestroyGameObjects;
	GameObject LightningStrom;
	float mtime;
	public MagicLightningStrom()
	{
		// Delay in seconds between casting and the effect appearing.
		mtime=1.1f;
	}
	
	public void Update()
	{
		if(GameApp.BattleSystem.Context.VoluntarilyQuit)
		{
			for (int i = 0;i<needDestoryObj.Count;i++)
			{
				Destroy(needDestoryObj[i]);
			}
			needDestoryObj.Clear();
			if(ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>()!= null)
			{
				Destroy(ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>());
			}
			Destroy(LightningStrom);
			Destroy(mOwnMagic);
			StopAllCoroutines();
		}
	}

	public void Start()
	{
		StartCoroutine(Init(mPostion, mTemplate));
	}
	
	public void MagicShowNow()
	{
        
		// Damage is applied only when a settlement exists and the battle type is NpcDefense, the
		// default, CastleIntrude or NpcAttack; otherwise only the visuals play.
		if(GameApp.BattleSystem.Context.Settlement!=null)
			if(GameApp.BattleSystem.Context.Settlement.BattleType==EBattleType.NpcDefense
                || GameApp.BattleSystem.Context.Settlement.BattleType == default(EBattleType) ||GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.CastleIntrude
                ||GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
		{
		// Two splash passes, one for each of the first two entries of LightningRanges, so the
		// template needs at least two ranges.
		DamgeOnTarget(SelectSplashTargets(mPostion,mTemplate.LightningRanges[0]));
		DamgeOnTarget(SelectSplashTargets(mPostion,mTemplate.LightningRanges[1]));
		}
	}
		
	public IEnumerator Init(Vector2 pos,MagicTemplate template)
	{
        
		yield return new WaitForSeconds(mtime);
		
		LightningStrom= GameApp.InstantiatePrefab("Effect/Prefabs",template.Effect);
        LightningStrom.transform.parent = mOwnMagic.transform;
		LightningStrom.transform.position = pos;
		PlayAttackAudio(template.sound);
        if (Template.ShakeID != 0)
        {
            // The shake's duration, range, frequency and damping all come from the level entry
            // that ShakeID selects.
            ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
            XShake mShake = ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
            mShake.TimeLength = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).TimeLength;
            mShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).ShakeRange;
            mShake.Frequency = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).Frequency;
            mShake.Damping = ShakeInfo.GetShakeLevelInfo(Template.ShakeID).Damping;
        }
		MagicShowNow();
		yield return new WaitForSeconds(2f);
        Destroy(mOwnMagic);
	}
	

	
}
