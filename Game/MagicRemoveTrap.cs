/*
 * Clears traps in a row of rooms. After 1.1 seconds a RemoveTrap1 effect appears at the centre of
 * the room under the cast position, and 1.5 seconds later that room's targets are removed.
 * ShowEffect then spreads outward along the same row, one left and one right neighbour every 0.3
 * seconds. The magic object is destroyed only after the spread finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class MagicRemoveTrap : Magic 
{
	List<GameObject> mUndestroyGameObjects;
	List<int> LeftRoom;
	List<int> RightRoom;
	GameObject RemoveTrap;
	float mtime;
	public MagicRemoveTrap()
	{
		mtime=1.1f;
	}
	
	// Update is called once per frame
    private void Update()
	{
		
		// On a voluntary quit, tracked objects, the main effect and the magic object are destroyed
		// and the coroutines are stopped.
		if(GameApp.BattleSystem.Context.VoluntarilyQuit)
		{
			for (int i = 0;i<needDestoryObj.Count;i++)
			{
				Destroy(needDestoryObj[i]);
			}
			needDestoryObj.Clear();
			Destroy(RemoveTrap);
			Destroy(mOwnMagic);
			StopAllCoroutines();
		}
	}
	public void Start()
	{
		StartCoroutine(Init(mPostion, mTemplate));
	}
	public IEnumerator Init(Vector2 pos,MagicTemplate template)
	{
		yield return new WaitForSeconds(mtime);
		RemoveTrap = GameApp.InstantiatePrefab("Effect/Prefabs","RemoveTrap1");
		Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(pos);
		RemoveTrap.transform.position = new Vector2(r.Position.x,r.Position.y);
		yield return new WaitForSeconds(1.5f);
		RemoveTargets(r);
		yield return StartCoroutine(ShowEffect(r,template.Range));
		Destroy(mOwnMagic);
	}

	public IEnumerator ShowEffect(Room r,int range)
	{
		yield return new WaitForSeconds(0.1f);
		GetShowNum(r,range);
		
		// Columns below 0 on the left, or at or past ColumnsNumber on the right, are skipped, but
		// each step still waits 0.3 seconds.
		for(int i=0;i<LeftRoom.Count;i++)
		{
			if(LeftRoom[i]>=0)
			{
				Room room =GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows,LeftRoom[i]);
				GameObject RemoveTrap = GameApp.InstantiatePrefab("Effect/Prefabs","RemoveTrap2");

				RemoveTrap.transform.position = new Vector2(room.Position.x,room.Position.y);
				RemoveTargets(room);
			}
			if(RightRoom[i]<GameApp.GameWorld.CurrentTown.ColumnsNumber)
			{
				Room room =GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows,RightRoom[i]);
				GameObject RemoveTrap = GameApp.InstantiatePrefab("Effect/Prefabs","RemoveTrap2");

				RemoveTrap.transform.position = new Vector2(room.Position.x,room.Position.y);
				RemoveTargets(room);
			}
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	/// <summary>
	/// Only odd ranges fill the lists, with range/2 columns on each side: range 5 in column 3 gives
	/// right columns 4 and 5 and left columns 2 and 1. An even range leaves both lists empty, so
	/// only the centre room is hit.
	/// </summary>
	public void GetShowNum(Room room ,int range)
	{
		LeftRoom =new List<int>();
		RightRoom =new List<int>();
		if(range%2==0)
		{
			
		}
		else
		{
			
			for(int i=range/2,j=1;j<=i;j++)
			{
				RightRoom.Add(room.Columns+j);
				LeftRoom.Add(room.Columns-j);
			}
		}
	}
	
}
