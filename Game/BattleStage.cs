/*
 * Runs a battle as a chain of stages. Each stage is driven once per frame through Update and
 * handed on by GotoNext, which quits the current stage, stores its NextStage in the shared
 * BattleContext and initialises that stage. The ready stage prepares targets and AI and waits for
 * the fight to start. The fight stage watches for quitting, timeout, no surviving defenders or a
 * destroyed palace. The finish stage settles plunder, final poses and surviving guards, then waits
 * for the result to be confirmed. The exit stage restores the player's town. Which stage follows
 * which depends only on the NextStage links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleStage
{
    #region Delegates

    public delegate void OnceHandler();
    public delegate void LoopHandler(float elapse);

    #endregion

    #region Fields & Properties

    public BattleStageNames Name;
    public BattleStage LastStage;   // 上一个阶段
    public BattleStage NextStage;   // 下一个阶段

    /// <summary>
    /// Optional hooks that run after the stage's own DoInit, DoQuit and DoUpdate, so subclass logic
    /// always comes first.
    /// </summary>
    public OnceHandler OnInit; // 初始化
    public OnceHandler OnQuit; // 退出

    // 更新（每帧调用1次）
    public LoopHandler OnUpdate;

    // 本阶段的持续时间
    public float Timer = 0;

    // 上下文
    public BattleContext Context;
    
    #endregion

    #region Functions

    /// <summary>
    /// Overrides must call this base to reset the stage timer. They must also call DoUpdate's base
    /// to keep both the stage timer and the battle-wide Context.Timer advancing.
    /// </summary>
    public virtual void DoInit() 
    {
        this.Timer = 0;
    }

    public virtual void DoQuit() {}
    public virtual void DoUpdate(float elapse) 
    {
        this.Timer += elapse;
        this.Context.Timer += elapse;
    }

    public void Init()
    {
        this.DoInit();
        if (OnInit != null)
        {
            OnInit();
        }
    }

    public void Quit()
    {
        this.DoQuit();
        if (OnQuit != null)
        {
            OnQuit();
        }
    }

    public void Update(float elapse)
    {
        this.DoUpdate(elapse);
        if (OnUpdate != null)
        {
            OnUpdate(elapse);
        }
    }

    /// <summary>
    /// A null NextStage leaves Context.CurrentStage null and ends the chain. Code written after a
    /// GotoNext call still runs on the old stage, as the fight stage's flag resets do.
    /// </summary>
    public void GotoNext()
    {
        this.Quit();
        this.Context.CurrentStage = NextStage;
        if (NextStage != null)
        {
            NextStage.Init();
        }
    }

    #endregion
}

public class BattleReadyStage : BattleStage
{
    #region Functions

    public BattleReadyStage()
    {
        this.Name = BattleStageNames.Ready;
    }

    /// <summary>
    /// Switches the scene to the target town and starts recording before any target is read. It
    /// then fills the gold, meat and plunder ratios of each active, non-sideB target and counts
    /// those targets.
    /// </summary>
    public override void DoInit()
    {
        base.DoInit();
		// 给战斗场景使用
		GameApp.GameWorld.SetCurrentTown(this.Context.TargetTown, false);
		
		// 初始化录象
		GameApp.BattleSystem.Recorder.Begin();

        int enemyTargetCount = 0;
        foreach (AttackTarget target in AttackTarget.Instances)
        {
            BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
            if (battleUnit.gameObject.activeInHierarchy && battleUnit.Side != BattleUnitSide.sideB)
            {
                target.GoldAmount = GameApp.BattleSystem.QueryGoldAmount(target);
                target.MeatAmount = GameApp.BattleSystem.QueryMeatAmount(target);
                target.GoldRatio = GameApp.BattleSystem.ComputePlunderRatio(target);
                target.MeatRatio = GameApp.BattleSystem.ComputePlunderRatio(target);
                enemyTargetCount++;
            }
        }
		
		foreach(var agent in AIAgent.Instances)
		{
			var battleUnit = agent.gameObject.GetComponent<BattleUnit>();
			// A building's agent is enabled only when the building is not upgrading. If the object
			// is not found as a Building, the agent keeps its current enabled state.
			if(battleUnit.Type == BattleUnitType.Building)
			{
				Building building = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(battleUnit.gameObject) as Building;
				if(building != null)
				{
					if(building.BuildingState != EBuildingState.Upgrade)
						agent.enabled = true;
				}
			}
			else
			{
				agent.enabled = true;
			}
			// Agents flagged HiddenInBattle are hidden together with their children.
			XUtility.SetVisibleRecursively(agent.gameObject, agent.HiddenInBattle == false);
		}
    
        this.Context.EnemyTargetCount = enemyTargetCount;
    }

    public override void DoUpdate(float elapse)
    {
        base.DoUpdate(elapse);

        // 战斗准备状态，如果超过最大准备时间或是主动开始，进入战斗状态
		if (this.Timer > CommonSettings.BattleTimeReady && this.Context.Settlement.BattleType == EBattleType.Online)
		{
			// Online battles start on their own once the stage timer passes BattleTimeReady. Other
			// battle types move on only when IsStarted is already true, the player quits or the
			// enemy palace is destroyed.
			this.Context.IsStarted = true;
		}
		
		if (this.Context.IsStarted)
		{
            // 重新计算可攻击目标
            int enemyTargetCount = 0;
            // Targets are counted again at the moment of starting, so plunder data and
            // EnemyTargetCount reflect the town as it is when the fight begins.
            foreach (AttackTarget target in AttackTarget.Instances)
            {
                BattleUnit battleUnit = target.gameObject.GetComponent<BattleUnit>();
                if (battleUnit.gameObject.activeInHierarchy && battleUnit.Side != BattleUnitSide.sideB)
                {
                    target.GoldAmount = GameApp.BattleSystem.QueryGoldAmount(target);
                    target.MeatAmount = GameApp.BattleSystem.QueryMeatAmount(target);
                    target.GoldRatio = GameApp.BattleSystem.ComputePlunderRatio(target);
                    target.MeatRatio = GameApp.BattleSystem.ComputePlunderRatio(target);
                    enemyTargetCount++;
                }
            }
            this.Context.EnemyTargetCount = enemyTargetCount;
            // 开始战斗
            GotoNext();
		}
		else
		{
			// Leaving before the start advances with IsStarted still false, and the finish stage
			// settles plunder, poses and recording only when IsStarted is true.
			if (this.Context.VoluntarilyQuit)
			{
				GotoNext();
				return;
			}
			
			if (GameApp.BattleSystem.IsEnemyPalaceDestroyed)
			{
				GotoNext();
				return;
			}
		}
    }

    #endregion
}

public class BattleFightStage : BattleStage
{
    #region Functions

    public BattleFightStage()
    {
        this.Name = BattleStageNames.Fight;
    }

    public override void DoUpdate(float elapse)
    {
        base.DoUpdate(elapse);
		// Each ending path calls GotoNext before clearing the flags, so the next stage's Init
		// still sees IsStarted as true, which the finish stage needs in order to settle plunder.
		if (this.Context.VoluntarilyQuit)
		{
			GotoNext();

            GameApp.BattleSystem.Context.BattleStart = false;
            GameApp.BattleSystem.Context.IsStarted = false;
            GameApp.BattleSystem.Context.IsMonsterColorChange = false;
			return;
		}
		
        // 战斗结束判断
        if (GameApp.GameWorld.PlayerTown.BattleSettlement.BattleType == EBattleType.Online
            && this.Timer > CommonSettings.BattleTimeFight)
        {
			// An Online battle ends once this stage's own timer passes BattleTimeFight.
			GotoNext();

            GameApp.BattleSystem.Context.BattleStart = false;
            GameApp.BattleSystem.Context.IsStarted = false;
            GameApp.BattleSystem.Context.IsMonsterColorChange = false;

            return;
        }
        // The fight also ends when the count of surviving sideB units reaches zero or below.
        int survivalsForSideB = GameApp.BattleSystem.CensusSurvivalsCountForSideB();
        if (survivalsForSideB <= 0)
        {
            GotoNext();

            GameApp.BattleSystem.Context.BattleStart = false;
            GameApp.BattleSystem.Context.IsStarted = false;
            GameApp.BattleSystem.Context.IsMonsterColorChange = false;

            return;
        }

        // Only this path refreshes StarGrade before leaving, and it leaves IsStarted and
        // IsMonsterColorChange as they are.
        if (GameApp.BattleSystem.IsEnemyPalaceDestroyed)
        {
            GameApp.BattleSystem.Context.BattleStart = false;
            this.Context.Settlement.UpdateComleteness();
            GotoNext();
            return;
        }
    }

    #endregion
}

public class BattleFinishStage : BattleStage
{
    #region Functions

    public BattleFinishStage()
    {
        this.Name = BattleStageNames.Finish;
    }

    /// <summary>
    /// Building idle animations are clamped first so they stop looping on the result screen.
    /// Plunder, poses, guard tallies and the end of recording happen only when the battle had
    /// started.
    /// </summary>
    public override void DoInit()
    {

		// 3、所有攻击建筑物不会转身，只有等待idle动作结束
		// 在结算界面停留的时候，所有的建筑物的idle统一不再循环
		foreach (Building building in GameApp.GameWorld.CurrentTown.Buildings)
		{
			building.GameObject.GetComponent<Animation>().wrapMode = WrapMode.ClampForever;
		}
        base.DoInit();
        if (this.Context.IsStarted)
        {
            foreach (AIAgent agent in AIAgent.Instances)
            {
                agent.enabled = false;
            }

            foreach (AttackTarget attackTarget in AttackTarget.Instances)
            {
				// Each living, active, non-sideB target is plundered as the battle closes.
				if (attackTarget.Health > 0)
				{
					BattleUnit battleUnit = attackTarget.gameObject.GetComponent<BattleUnit>();
	                if (battleUnit.gameObject.activeInHierarchy && battleUnit.Side != BattleUnitSide.sideB)
	                {
	                    GameApp.BattleSystem.Plunder(attackTarget);
	                }
				}
            }

            // Maps owner id to surviving monster counts per template. For example, two living
            // monsters of template T owned by facility 7 give templates[7][T] = 2. Monsters with
            // owner 0 or on sideB are not counted.
            Dictionary<int, Dictionary<MonsterTemplate, int>> templates = new Dictionary<int, Dictionary<MonsterTemplate, int>>();
            foreach (Monster monster in Monster.Instances)
            {
                if (monster.AttackTargetComp.Health <= 0)
                {
                    continue;
                }
				
				// 让所有怪物播放最终姿势
				this.FinalMonsterAnimation(monster);

				// 更新防守方幸存守卫
                if (monster.OwnerId != 0 && monster.BattleUnitComp.Side != BattleUnitSide.sideB)
                {                    
                    Dictionary<MonsterTemplate, int> myMonsters = null;
                    templates.TryGetValue(monster.OwnerId, out myMonsters);
                    if (myMonsters == null)
                    {
                        myMonsters = new Dictionary<MonsterTemplate, int>();
                    }

                    int myMonster = 0;
                    myMonsters.TryGetValue(monster.Template, out myMonster);
                    myMonster++;
                    myMonsters[monster.Template] = myMonster;
                    templates[monster.OwnerId] = myMonsters;
                }
            }

            // Every sentry room receives its tally. A room with no survivors receives null,
            // because TryGetValue leaves the out value null.
            foreach (SentryRoom sentryRoom in GameApp.GameWorld.CurrentTown.SentryRooms)
            {
                Dictionary<MonsterTemplate, int> monstersInRoom = null;
                templates.TryGetValue(sentryRoom.FacilityId, out monstersInRoom);
                sentryRoom.BattleDefenseEnd(monstersInRoom);
            }

			// 保存录象
			GameApp.BattleSystem.Recorder.End();
        }
    }
	
	// 播放战斗响应的动画
	public void FinalMonsterAnimation(Monster m)
	{
		// 胜利时，怪物全部播放伸懒腰动作
		if (this.Context.Settlement.BattleType == EBattleType.Online || this.Context.Settlement.BattleType == EBattleType.NpcAttack)
		{
			// For Online and NpcAttack wins, the monster's owner is compared with every sentry
			// room and hero throne in turn, and each comparison applies its own pose. Without
			// sentry rooms, every monster cheers and is hidden.
			if(this.Context.Settlement.StarGrade > 0)
			{
				if(GameApp.GameWorld.CurrentTown.SentryRooms.Count > 0)
				{
					foreach(var sentryRoom in GameApp.GameWorld.CurrentTown.SentryRooms)
					{
						if(sentryRoom.FacilityId != m.OwnerId)	// 非守卫塔中的怪物
						{
							m.PlayHappyFx();
							m.mHideMonster = true;
						}
						else
						{
							m.gameObject.GetComponent<Animation>().Play("Stand");
							m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
						}
					}
					foreach (var heroThrone in GameApp.GameWorld.CurrentTown.HeroThrones)
					{
						if (heroThrone.FacilityId != m.OwnerId)	// 非守卫塔中的怪物
						{
							m.PlayHappyFx();
							m.mHideMonster = true;
						}
						else
						{
							m.gameObject.GetComponent<Animation>().Play("Stand");
							m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
						}
					}
				}
				else
				{
					m.PlayHappyFx();
					m.mHideMonster = true;
				}
			}
		}
		
		// 失败时，守卫塔中的怪物播放欢呼动作，其余怪物待命
		if (this.Context.Settlement.BattleType == EBattleType.Online || this.Context.Settlement.BattleType == EBattleType.NpcAttack)
		{
			// On a loss, monsters belonging to the compared sentry room or hero throne cheer,
			// while others stand in a looping idle and are hidden. With no sentry rooms, all
			// monsters stand and are hidden.
			if(this.Context.Settlement.StarGrade == 0)
			{
				if(GameApp.GameWorld.CurrentTown.SentryRooms.Count > 0)
				{
					foreach(var sentryRoom in GameApp.GameWorld.CurrentTown.SentryRooms)
					{
						if(sentryRoom.FacilityId == m.OwnerId)	// 守卫塔中的怪物
						{
							m.PlayHappyFx();
						}
						else
						{
							m.gameObject.GetComponent<Animation>().Play("Stand");
							m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
							m.mHideMonster = true;
						}
					}
					foreach (var heroThrone in GameApp.GameWorld.CurrentTown.HeroThrones)
					{
						if (heroThrone.FacilityId == m.OwnerId)	// 守卫塔中的怪物
						{
							m.PlayHappyFx();
						}
						else
						{
							m.gameObject.GetComponent<Animation>().Play("Stand");
							m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
							m.mHideMonster = true;
						}
					}
				}
				else	// 没有守卫塔的情况
				{
					m.gameObject.GetComponent<Animation>().Play("Stand");
					m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
					m.mHideMonster = true;
				}
			}
		}

		// In NpcDefense, StarGrade holds the inverted grade once UpdateComleteness has run, and a
		// voluntary quit swaps which side cheers. Without quitting, a nonzero grade makes sideB
		// stand still while others cheer; quitting reverses that. Movement is disabled on the
		// standing side.
		if (GameApp.BattleSystem.Context.VoluntarilyQuit == false)
		{
			// 非主动退出战斗
			if (this.Context.Settlement.BattleType == EBattleType.NpcDefense)
			{
				if(this.Context.Settlement.StarGrade != 0)
				{
					if(m.BattleUnitComp.Side == BattleUnitSide.sideB)
					{
						m.MovementAgentComp.enabled = false;
						m.gameObject.GetComponent<Animation>().Play("Stand");
						m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
					}
					else
					{
						m.PlayHappyFx();
					}
				}
				else
				{
					if(m.BattleUnitComp.Side == BattleUnitSide.sideB)
					{
						m.PlayHappyFx();
					}
					else
					{
						m.MovementAgentComp.enabled = false;
						m.gameObject.GetComponent<Animation>().Play("Stand");
						m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
					}
				}
			}
		}
		else
		{
			if (this.Context.Settlement.BattleType == EBattleType.NpcDefense)
			{
				if(this.Context.Settlement.StarGrade != 0)
				{
					if(m.BattleUnitComp.Side == BattleUnitSide.sideB)
					{
						m.PlayHappyFx();
					}
					else
					{
						m.MovementAgentComp.enabled = false;
						m.gameObject.GetComponent<Animation>().Play("Stand");
						m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
					}
				}
				else
				{
					if(m.BattleUnitComp.Side == BattleUnitSide.sideB)
					{
						m.MovementAgentComp.enabled = false;
						m.gameObject.GetComponent<Animation>().Play("Stand");
						m.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
					}
					else
					{
						m.PlayHappyFx();
					}
				}
			}
		}
	}

    public override void DoUpdate(float elapse)
    {
        base.DoUpdate(elapse);
        // Waits on the result screen until ConfirmBattleResult is set, then clears attack objects
        // before advancing.
        if (this.Context.ConfirmBattleResult)
        {
            GameApp.BattleSystem.ClearAttackObjects();
            GotoNext();
            return;
        }
    }

    #endregion
}

public class BattleExitStage : BattleStage
{
    #region Functions
    public BattleExitStage()
    {
        this.Name = BattleStageNames.Exit;
    }

    /// <summary>
    /// Destroys all monsters, returns the scene to MyTown and advances at once, so this stage's
    /// Init and Quit both run within a single call.
    /// </summary>
    public override void DoInit()
    {
        base.DoInit();
        Monster.DestroyAll();
		
		GameApp.GameWorld.SetCurrentTown(this.Context.MyTown);

        GotoNext();
    }

    #endregion
}
