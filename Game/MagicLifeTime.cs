/*
 * Counts down a unit's lifetime each frame and, for summoned monsters, plays a death animation
 * when it runs out and removes the object after a delay. Update pauses while a non-replay battle
 * has a settlement but has not started, and it also pauses for monsters already at zero health.
 * The sum LiftTime + TimeToDestory is a second deadline. When that sum first drops to zero,
 * ReFreezing turns AI, movement and building parts back on, and summoned monsters are destroyed. A
 * voluntary quit destroys summoned monsters at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicLifeTime : MonoBehaviour 
{
	//存在周期
		public float LiftTime;
		/// <summary>
		/// Extra seconds after LiftTime before the second deadline fires; MagicSummon sets this to
		/// 1.1.
		/// </summary>
		public float TimeToDestory;
	// Use this for initialization
		
	void Start () 
	{
		
	}
		
	// Update is called once per frame
	private void Update () 
	{
            if (GameApp.BattleSystem.Context.Settlement != null &&   !GameApp.BattleSystem.Context.IsStarted && GameApp.BattleSystem.Context.Settlement.BattleType != EBattleType.Replay)
                return;
            if (GetComponent<BattleUnit>().Type == BattleUnitType.Monster && GetComponent<AttackTarget>().Health == 0)
                return;
			// Taken before subtracting, so the second deadline fires only on the frame the sum
			// crosses zero: a sum of 0.05 with deltaTime 0.1 goes from 0.05 to -0.05 and fires,
			// and the next frame starts below zero and skips it.
			float remainingBefore = LiftTime + TimeToDestory;
			LiftTime -=Time.deltaTime;
			if(LiftTime <=0 && GetComponent<BattleUnit>().Type == BattleUnitType.Monster&& GetComponent<Monster>().isSummon)
			{
				GetComponent<MovementAgent>().enabled=false;
                // Setting Health to 0 makes the zero-health guard above return on every later
                // frame, so this block runs once and the coroutine does the removal.
                GetComponent<AttackTarget>().Health = 0;
					GetComponent<AIAgent>().enabled =false;
					gameObject.animation.wrapMode =WrapMode.Once;
					gameObject.animation.Play("Death1");
					StartCoroutine(DestoryMonsterDelay());
			}
			if(remainingBefore > 0 && LiftTime +TimeToDestory<=0)
			{
					ReFreezing(GetComponent<BattleUnit>());
					if(GetComponent<BattleUnit>().Type == BattleUnitType.Monster&& GetComponent<Monster>().isSummon)
						Destroy(gameObject);
			}
            if (GameApp.BattleSystem.Context.VoluntarilyQuit)
            {
                if (GetComponent<BattleUnit>().Type == BattleUnitType.Monster && GetComponent<Monster>().isSummon)
                    Destroy(gameObject);
              
            }
	}
		
	/// <summary>
	/// Buildings get AI back unless they are one of the five listed trap types, the mace gets its
	/// centre point reactivated, and isFreezing is cleared. Monsters get AI and movement back, and
	/// a start-move event is recorded for the default, NpcDefense and NpcAttack battle types.
	/// </summary>
	public void ReFreezing(BattleUnit at)
	{
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
            {
                Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(at.gameObject);
                if (at.GetComponent<AIAgent>() != null&&facility.FacilityTemplate.BuildType!=EBuildingType.SpikeTrap&&facility.FacilityTemplate.BuildType!=EBuildingType.SwingingMace&&facility.FacilityTemplate.BuildType!=EBuildingType.TarTrap&&facility.FacilityTemplate.BuildType!=EBuildingType.Guillotine&&facility.FacilityTemplate.BuildType!=EBuildingType.CircularSaw)
                    at.GetComponent<AIAgent>().enabled = true;

                if(facility.FacilityTemplate.BuildType==EBuildingType.SwingingMace)
                   facility.GameObject.transform.FindChild("SwingingMace/CenterPoint").gameObject.SetActive(true); 
                facility.GameObject.GetComponent<BattleUnit>().isFreezing = false;
            }
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
            {
                if (at.GetComponent<AIAgent>() != null)
                {
                    at.GetComponent<AIAgent>().enabled = true;
                }
                if (at.GetComponent<MovementAgent>() != null)
                {
                    at.GetComponent<MovementAgent>().enabled = true;
                }
                if (GameApp.BattleSystem.Context.Settlement != null && (GameApp.BattleSystem.Context.Settlement.BattleType ==default(EBattleType)   || GameApp.BattleSystem.Context.Settlement.BattleType ==  EBattleType.NpcDefense||GameApp.BattleSystem.Context.Settlement.BattleType ==  EBattleType.NpcAttack))
                {
                           GameApp.BattleSystem.Recorder.Record_StartMove(at.GetComponent<MovementAgent>());
                }
            }
	}
	
	/// <summary>
	/// Waits 2.5 seconds, which gives the Death1 animation time to play before the object is
	/// removed.
	/// </summary>
	public IEnumerator DestoryMonsterDelay()
	{
		yield return new WaitForSeconds(2.5f);
		Destroy(this.gameObject);
	}
}
