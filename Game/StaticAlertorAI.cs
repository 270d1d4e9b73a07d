/*
 * Acts as a watch post that raises an alert instead of attacking. On a short countdown it tracks
 * enemies on its floor, and it alerts whenever it has one and its speed time passes. An alert from
 * a building spawns the defenders stored in the sentry room at its cell. Once per agent, it also
 * spawns the defense hero of a throne at that cell. In online and NPC battles each spawn is
 * recorded for replay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StaticAlertorAI : AIAgent
{
	// 执行时间
	private float time = 0;
	
    public override void DoUpdate(float elapse)
    {
		// time counts down 0.02 per update and is reset to 0.1, so targets are rebuilt about every
		// fifth update.
		time = time - 0.02f;
		if(time <= 0)
		{
	        ReduceAttackTargets(delegate(AttackTarget target)
	        {
	            // Targets on another floor or on a stair are dropped; refilling also requires a
	            // column of zero or more from TargetPosC.
	            return target == null || target.Health <= 0 || !IsOnTheSameFloor(target) || target.GetComponent<MovementAgent>().IsOnStair;
	        });
	
	        if (AttackTargets.Count < TargetCount)
	        {
	            ReplenishAttackTargets(delegate(AttackTarget target)
	            {
	                return target != null && target.Health > 0 && !IsMyTarget(target) && IsOnTheSameFloor(target) && TargetPosC(target) >= 0;
	            });
	        }
			
			time = 0.1f;
		}
        CumulateSpeedTime();
        if (AttackTargets.Count > 0 && TestSpeedTime())
        {
            // Each alert uses up one of AttackTimes, just as an attack would.
            Alert();
            --AttackTimes;
            ClearSpeedTime();
        }
    }

    void Alert()
    {
        BattleUnit bu = GetComponent<BattleUnit>();

        // Only a building alerts; any other unit spends the turn doing nothing.
        if (bu.Type == BattleUnitType.Building)
        {
            int r = bu.PosR;
            int c = bu.PosC;

            for (int i = 0; i < GameApp.GameWorld.CurrentTown.SentryRooms.Count; i++)
            {
                // The sentry room is matched by row and column, and the loop stops at the first
                // match.
                if (r == GameApp.GameWorld.CurrentTown.SentryRooms[i].LocationRows && c == GameApp.GameWorld.CurrentTown.SentryRooms[i].LocationColumns)
                {
                    // BattleDefenseStart maps each defender template to a count, and each template
                    // is created that many times: a count of 3 gives three Monster.Create calls.
                    Dictionary<MonsterTemplate, int> defenders = GameApp.GameWorld.CurrentTown.SentryRooms[i].BattleDefenseStart();
                    if (defenders != null && defenders.Count > 0)
                    {
                        foreach (MonsterTemplate obj in defenders.Keys)
                        {
                            int value = defenders[obj];
                            for (int j = 0; j < value; j++)
                            {
                                if (obj.IsItHero)
                                {
                                    // CommonSettings.MonsterPosz is a shared counter passed as
                                    // each spawn's z value. Heroes step it before and after
                                    // creation, so each hero gets its own value, while non-hero
                                    // defenders reuse the current one.
                                    CommonSettings.MonsterPosz += 1;
                                }
                                int facilityid = GameApp.GameWorld.CurrentTown.SentryRooms[i].FacilityId;
                                Monster m = Monster.Create(obj, BattleUnitSide.None, CommonSettings.MonsterPosz, r, c, facilityid);

                                if (obj.IsItHero)
                                {
                                    CommonSettings.MonsterPosz += 1;
                                }

                                // Spawned defenders are spread up to 5 units along x so they do
                                // not start stacked.
                                m.transform.position = new Vector3(m.transform.position.x + UnityEngine.Random.Range(0f, 5f), m.transform.position.y, m.transform.position.z);
                                // Spawned monsters have their AI switched on right away.
                                m.AIAgentComp.enabled = true;

                                if (GameApp.BattleSystem.Context.Settlement != null)
                                    if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                                        GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                                        GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                                        GameApp.BattleSystem.Recorder.Record_CreateMonster(m);
                            }
                        }
                    }
                    break;
                }
            }

            // heros
            for (int i = 0; i < GameApp.GameWorld.CurrentTown.HeroThrones.Count; i++)
            {
                // Once IsSendHero is set, this agent sends no further hero; a throne with no
                // defense hero is skipped.
                if (GameApp.GameWorld.CurrentTown.HeroThrones[i].GetDefenseHero() != null && !IsSendHero)
                {
                    HeroThrone hero = GameApp.GameWorld.CurrentTown.HeroThrones[i];
                    if (r == hero.LocationRows && c == hero.LocationColumns)
                    {
                        CommonSettings.MonsterPosz += 2;
                        int facilityid = hero.FacilityId;
                        // The last argument is true when the hero's SpiritStartTime is above 0.
                        // MonsterPosz is stepped by 2 on both sides of the creation.
                        Monster m = Monster.Create(hero.mHeroTemplateId, BattleUnitSide.None, CommonSettings.MonsterPosz, r, c, facilityid, null, hero.GetDefenseHero().SpiritStartTime > 0);
                        CommonSettings.MonsterPosz += 2;
                        if (m.Template.IsItHero)
                        {
                            m.GetComponent<AttackTarget>().HealthPercent = hero.mStationHero.mHpLife;
                            // Health is restored from the stored fraction mHpLife (HealthMax 500
                            // and 0.4 give 200), and energy starts at the skill's InitCDRatio.
                            m.GetComponent<AttackTarget>().Health = m.GetComponent<AttackTarget>().HealthMax * hero.mStationHero.mHpLife;
                            m.GetComponent<AttackTarget>().SetHeroEnergy(m.Template.SkillTemplate.InitCDRatio);
                        }
                        m.AIAgentComp.enabled = true;
                        if (GameApp.BattleSystem.Context.Settlement != null)
                            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
                                GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                                GameApp.BattleSystem.Recorder.Record_CreateMonster(m);
                        IsSendHero = true;
                    }
                }
            }
        }
    }
}
