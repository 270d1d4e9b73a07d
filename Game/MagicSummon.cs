/*
 * Summons monsters. Start destroys leftover tracked objects and runs Init. After 1.1 seconds, Init
 * places the effect and the magic object at the centre of the target room. For NpcDefense,
 * default, NpcAttack and CastleIntrude battles, StartSummon then creates NumberOfMonster +
 * BuffMonsterNum monsters, one every 0.5 seconds. Each monster gets a limited lifetime and a
 * colour fade and is tracked so that Update can destroy it on a voluntary quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MagicSummon : Magic 
{
	List<GameObject> mUndestroyGameObjects;
	float mtime;
	public MagicSummon()
	{
		mtime=1.1f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameApp.BattleSystem.Context.VoluntarilyQuit)
		{
			for (int i = 0;i<needDestoryObj.Count;i++)
			{
				Destroy(needDestoryObj[i]);
			}
			needDestoryObj.Clear();
			Destroy(mOwnMagic);
			StopAllCoroutines();
		}
	}
	public void Start()
	{
		for (int i = 0;i<needDestoryObj.Count;i++)
		{
			Destroy(needDestoryObj[i]);
		}
		needDestoryObj.Clear();
		StartCoroutine(Init(mPostion, mTemplate));
	}
	public IEnumerator Init(Vector2 pos,MagicTemplate template)
	{
		yield return new WaitForSeconds(mtime);
		GameObject TempEffect = GameApp.InstantiatePrefab("Effect/Prefabs",template.Effect);
		Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(pos);
		OwnMagic.transform.position = new Vector2(r.Position.x,r.Position.y);
		// The effect sits 5 units right of the room centre at z -200.
		TempEffect.transform.position = new Vector3(r.Position.x+5,r.Position.y,-200);
		if(GameApp.BattleSystem.Context.Settlement.BattleType==EBattleType.NpcDefense|| GameApp.BattleSystem.Context.Settlement.BattleType==default(EBattleType) ||GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack||GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.CastleIntrude)
		{
			
			yield return StartCoroutine(StartSummon(r,template));
		}
	}
	
	public IEnumerator StartSummon(Room r,MagicTemplate template)
	{
		yield return new WaitForSeconds(0.2f);
		// mType 1 spawns on sideB and mType 2 spawns with no side; any other value still waits per
		// step but creates nothing.
		for(int i=0;i<template.NumberOfMonster+BuffMonsterNum;i++)
		{
			if (mType == 1)
			{
				CreatMonster(r,template,BattleUnitSide.sideB);
			}
			if (mType == 2)
			{
				CreatMonster(r,template,BattleUnitSide.None);
			}
				yield return new WaitForSeconds(0.5f);
		}	
		Destroy(mOwnMagic);
	}
	public void CreatMonster(Room r,MagicTemplate template,BattleUnitSide side)
	{
		Monster monster =Monster.Create(template.Monstertype,side,CommonSettings.MonsterPosz,r.Rows,r.Columns,0,(LevelTemplate)null,false);
		// Random horizontal jitter of up to 3 units either way keeps the summons from stacking.
		monster.transform.position = new Vector3(monster.transform.position.x+UnityEngine.Random.Range(-3f,3f),monster.transform.position.y,monster.transform.position.z);
		monster.isSummon = true;
			if(GameApp.BattleSystem.Context.Settlement!=null)
			{
				// Creation is recorded for the default, NpcDefense and NpcAttack battle types, but
				// not for CastleIntrude even though it summons.
				if(GameApp.BattleSystem.Context.Settlement.BattleType == default(EBattleType) || GameApp.BattleSystem.Context.Settlement.BattleType ==  EBattleType.NpcDefense||GameApp.BattleSystem.Context.Settlement.BattleType ==  EBattleType.NpcAttack)
				{
				GameApp.BattleSystem.Recorder.Record_CreateMonster(monster);
				}
			}

		monster.gameObject.AddComponent<MagicLifeTime>();
		monster.gameObject.AddComponent<MonsterColorChange>();
		// With TimeToDestory 1.1, the second lifetime deadline falls at MonsterExistTime + 1.1
		// seconds.
		monster.gameObject.GetComponent<MagicLifeTime>().LiftTime=template.MonsterExistTime;
		monster.gameObject.GetComponent<MagicLifeTime>().TimeToDestory=1.1f;
		monster.gameObject.GetComponent<AIAgent>().enabled=true;
		monster.gameObject.GetComponent<MovementAgent>().enabled=true;
		needDestoryObj.Add(monster.gameObject);
	}
}
