/*
 * Applies spell effects in a battle by picking targets from the live monsters and the current
 * town's buildings, then damaging, freezing or protecting them. Selection methods filter by mType
 * and by the grid row and column of a Room, and the lists they return feed the apply methods such
 * as DamgeOnTarget, FreezingTarget and ProtectTargets. CastDamage clamps health, updates the blood
 * bar, records the event and handles deaths, including kill counts, plunder, destroy percentage
 * and the palace. Every instance joins the static Instances list on Awake and leaves it on
 * OnDestroy, so DestroyAll can remove them all, while the subclasses drive timing from their own
 * Start and coroutines.
 */
using UnityEngine;
using System.Collections.Generic;

public class Magic : MonoBehaviour
{
	/// <summary>
	/// Freezing collects the ice effects it spawns here, so the owning spell can destroy them when
	/// it ends or when the battle is quit.
	/// </summary>
	public List<GameObject> needDestoryObj = new List<GameObject> ( );
	
	/// <summary>
	/// Registry of live spells, filled by Awake and emptied by OnDestroy; DestroyAll walks it.
	/// </summary>
	public static List<Magic> Instances = new List<Magic> ( );
	
	/// <summary>
	/// Extra seconds that the subclasses' coroutines add to the spell's duration.
	/// </summary>
	public float BuffTime;
	
	/// <summary>
	/// Fractional damage bonus: DamgeOnTarget adds the template damage times BuffDamage, truncated
	/// to int, to the template damage.
	/// </summary>
	public float BuffDamage;

	public float BuffMonsterNum;
	
	/// <summary>
	/// World position of the cast. The subclasses' Start reads it together with mTemplate, so both
	/// must be set before Start runs.
	/// </summary>
	public Vector2 mPostion;
	public Vector2 Postion
	{
		get
		{
			return mPostion;
		}
	}
	
	public MagicTemplate mTemplate;
	
	public MagicTemplate Template
	{
		get
		{
			return mTemplate;
		}
	}
	
	public int mDamage;
	
	/// <summary>
	/// Root object of the spell; the subclasses parent their effects to it and destroy it to end
	/// the spell.
	/// </summary>
	public GameObject mOwnMagic;
	
	public GameObject OwnMagic
	{
		get
		{
			return mOwnMagic;
		}
	}
	
	/// <summary>
	/// Chooses the side rules in the Select methods, which shield duration is read and the bAngel
	/// flag on death effects. Values other than 1 and 2 select no targets.
	/// </summary>
	public int mType;
	
	public int Type
	{
		get
		{
			return mType;
		}
	}
	
	protected List<AttackTarget> mTarget;

	protected void PlayAttackAudio(string message)
	{
		if (!string.IsNullOrEmpty(message))
		{
			GameApp.PlaySound (message);
		}
	}
	
	//造成伤害
	public void DamgeOnTarget(List<AttackTarget> targets)
	{
		// Damage is worked out once for the whole list: Online uses Pvpdamage and the two NPC
		// types plus CastleIntrude use Pvedamage. Example: Pvpdamage 100 with BuffDamage 0.25
		// gives 100 + 25 = 125. If Settlement is null or the battle type is none of these four,
		// mDamage stays 0 and CastDamage changes no target.
		mDamage = 0;
		if (GameApp.BattleSystem.Context.Settlement != null)
		{
			if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
			{
				mDamage = mTemplate.Pvpdamage + (int)(mTemplate.Pvpdamage * BuffDamage);
			}
			if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack ||
			    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
			    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.CastleIntrude)
			{
				mDamage = mTemplate.Pvedamage + (int)(mTemplate.Pvedamage * BuffDamage);
			}
		}
		for (int i = 0; i < targets.Count; i++)
		{
			// Targets already at zero health or without a BattleUnit are skipped.
			if (IsValidTargetBattleUnit(targets[i]))
			{
				CastDamage(targets[i] ,mDamage);
			}
		}
	}

	//冰冻主体
	public void FreezingTarget(List<BattleUnit> targets,float time)
	{
		// Each unit that passes IsValidTargetFreezingBattleUnit is frozen for time seconds; the
		// four listed trap types pass even at zero health.
		for (int i = 0; i < targets.Count; i++)
		{
			BattleUnit target = targets[i];
			if (IsValidTargetFreezingBattleUnit(target))
			{
				Freezing(target,time);
			}
		}
	}

	//解除冰冻主体
	public void ReFreezingTarget(List<BattleUnit> targets)
	{
		// Reverses Freezing for the units that pass the same check. It does not remove the
		// MagicLifeTime component that Freezing added.
		for (int i = 0; i < targets.Count; i++)
		{
			BattleUnit target = targets[i];
			if (IsValidTargetFreezingBattleUnit(target))
			{
				ReFreezing(target);
			}
		}
	}
	
	//冰冻
	public void Freezing(BattleUnit at,float time)
	{
		// The MagicLifeTime component is added only once and then reused, so a second freeze just
		// overwrites LiftTime with the new time.
		if (at.gameObject.GetComponent<MagicLifeTime>() == null)
		{
			at.gameObject.AddComponent<MagicLifeTime>();
		}
		at.GetComponent<MagicLifeTime>().LiftTime =  time;
		
		// Buildings have their AI switched off, except the five trap types, which are flagged
		// isFreezing instead. The ice prefab depends on the type: Autoballista gets Ice6,
		// Guillotine Ice7, and the rest Ice3, Ice4 or Ice5, because the int Random.Range excludes
		// its upper bound. Each effect is placed at the RootPoint child and added to
		// needDestoryObj.
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
		{
			Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(at.gameObject);
			if (at.GetComponent<AIAgent>() != null && facility.FacilityTemplate.BuildType != EBuildingType.SpikeTrap 
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.SwingingMace
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.TarTrap 
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.Guillotine
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.CircularSaw)
			{
				at.GetComponent<AIAgent>().enabled = false;
			}

			if (facility.FacilityTemplate.BuildType == EBuildingType.SpikeTrap
			    || facility.FacilityTemplate.BuildType == EBuildingType.TarTrap
			    || facility.FacilityTemplate.BuildType == EBuildingType.Guillotine
			    || facility.FacilityTemplate.BuildType == EBuildingType.SwingingMace
			    || facility.FacilityTemplate.BuildType == EBuildingType.CircularSaw)
			{
				at.GetComponent<BattleUnit>().isFreezing = true;
			}
			
			if (facility.FacilityTemplate.BuildType == EBuildingType.SwingingMace)
			{
				// ReFreezing reactivates this child, so the mace only shows its CenterPoint again
				// through that call.
				facility.GameObject.transform.FindChild("SwingingMace/CenterPoint").gameObject.SetActive(false);
			}
			
			if(facility.FacilityTemplate.BuildType == EBuildingType.Autoballista)
			{
				GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/","Ice6");
				effect.transform.position = facility.GameObject.transform.FindChild("RootPoint").position;
				needDestoryObj.Add(effect);
			}
			else if(facility.FacilityTemplate.BuildType == EBuildingType.Guillotine)
			{
				GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/","Ice7");
				effect.transform.position = facility.GameObject.transform.FindChild("RootPoint").position;
				needDestoryObj.Add(effect);
			}
			else
			{
				GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/","Ice" + Random.Range(3,6));
				effect.transform.position = facility.GameObject.transform.FindChild("RootPoint").position;
				needDestoryObj.Add(effect);
			}
		}
		// Monsters: the stop is recorded only when an AIAgent exists. AI and movement are then
		// disabled, the animation stops, and Ice1 or Ice2 is placed at the StandPoint child.
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
		{
			if (at.GetComponent<AIAgent>() != null)
			{
				at.GetComponent<AIAgent>().enabled = false;
				GameApp.BattleSystem.Recorder.Record_StopMove( at.GetComponent<MovementAgent>() );
			}
			if (at.GetComponent<MovementAgent>() != null)
			{
				at.GetComponent<MovementAgent>().enabled = false;
			}
			at.GetComponent<Animation>().Stop();
			GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/","Ice" + Random.Range(1,3));
			effect.transform.position = at.transform.FindChild("StandPoint").position;
			needDestoryObj.Add(effect);
		}
	}

	//解除冰冻
	public void ReFreezing(BattleUnit at)
	{
		// Undoes Freezing: it re-enables the AI with the same trap exclusions, shows the mace's
		// CenterPoint and clears isFreezing on any building, trap or not. Monsters get AI and
		// movement back, but their animation and ice effects are not touched here.
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
		{
			Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(at.gameObject);
			if (at.GetComponent<AIAgent>() != null && facility.FacilityTemplate.BuildType != EBuildingType.SpikeTrap 
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.SwingingMace
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.TarTrap 
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.Guillotine
			    		&& facility.FacilityTemplate.BuildType != EBuildingType.CircularSaw)
			{
				at.GetComponent<AIAgent>().enabled = true;
			}
			
			if (facility.FacilityTemplate.BuildType == EBuildingType.SwingingMace)
			{
				facility.GameObject.transform.FindChild("SwingingMace/CenterPoint").gameObject.SetActive(true);
			}
			facility.GameObject.GetComponent<BattleUnit>().isFreezing = false ;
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
		}
	}

	//移除房间内角色的仇恨
	public void RemoveTargets(Room r)
	{
		// A Floor of 0 is skipped, and any other value indexes CurrentTown.Facilities. A facility
		// whose enabled AI is hidden in battle becomes visible with its AI switched off, and
		// SubType 1 facilities fire their default attack with null arguments.
		if(r.Floor != 0)
		{
			Facility f = GameApp.GameWorld.CurrentTown.Facilities[r.Floor];
			if (f.GameObject.GetComponent<AIAgent>() != null && f.GameObject.GetComponent<AIAgent>().HiddenInBattle && f.GameObject.GetComponent<AIAgent>().enabled)
			{
				f.GameObject.GetComponent<AIAgent>().HiddenInBattle = false;
				f.GameObject.GetComponent<AIAgent>().enabled = false;
				XUtility.SetVisibleRecursively(f.GameObject,true);
				if (f.FacilityTemplate.SubType == 1)
				{
					f.GameObject.GetComponent<AttackCaster>().CastDefaultAttack (null, null);
				}
			}
		}
	}

	//protect主体
	public void ProtectTargets(List<AttackTarget> targets)
	{
		// PretectTarget only flags monsters, so valid non-monster targets pass through unchanged.
		for (int i = 0; i < targets.Count; i++)
		{
			AttackTarget target = targets[i];
			
			if (IsValidTargetBattleUnit(target))
			{
				PretectTarget(target);
			}
		}
	}

	//解除protect主体
	public void UnProtectTargets(List<AttackTarget> targets)
	{
		for (int i = 0; i < targets.Count; i++)
		{
			AttackTarget target = targets[i];
			
			if (IsValidTargetBattleUnit(target))
			{
				UnPretectTarget(target);
			}
		}
	}
	
	//保护
	public void PretectTarget(AttackTarget at)
	{
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
		{
			at.GetComponent<BattleUnit>().isProtected = true ;
		}
	}
	
	//解除保护
	public void UnPretectTarget(AttackTarget at)
	{
		if (at.GetComponent<BattleUnit>().Type == BattleUnitType.Monster)
		{
			at.GetComponent<BattleUnit>().isProtected = false ;
		}
	}

	//Damage
	public void CastDamage(AttackTarget at , int damage)
	{
		// Negative damage heals, and health is clamped to the range 0 to HealthMax. For example,
		// 90 of 100 hit by -20 ends at 100, and 30 hit by 50 ends at 0. A damage of 0 changes
		// nothing and records nothing.
		BattleUnit bu = at.GetComponent<BattleUnit>();
		if (damage != 0)
		{
			//发送伤害
			at.Health -= damage;
			if (at.Health > at.HealthMax)
				at.Health = at.HealthMax;
			if (at.Health < 0f)
				at.Health = 0f;

			// Damage is recorded only for these three battle types, so CastleIntrude hits go
			// unrecorded.
			if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
			    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
			    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
			{
				GameApp.BattleSystem.Recorder.Record_Damage(at , damage);
			}
			
			if( at.mBloodbar != null )
			{
				// The blood bar shows only while the unit is hurt but alive, that is while 0 <
				// Health < HealthMax.
				at.mBloodbar.gameObject.SetActive( (at.Health > 0) && (at.Health < at.HealthMax) );
				at.mBloodbar.UpdateBlood( (int)at.Health , (int)at.HealthMax );
			}
			
			if (bu.Type == BattleUnitType.Monster)
			{
				Monster m = at.GetComponent<Monster>();
				// Bleed effects play only for positive damage, not for heals.
				if(m != null && damage > 0)
				{
					m.PlayBleedFx();
				}
			}
			else if (bu.Type == BattleUnitType.Building)
			{
				OnBuildingDamage( at );
			}
			
			//死亡处理
			if (at.Health <= 0)
			{
				// On death, AI and movement are stopped first so the dead unit no longer acts.
				AIAgent aiAgent = at.GetComponent<AIAgent>();
				if (aiAgent != null)
				{
					aiAgent.enabled = false;
				}
				
				MovementAgent moveAgent = at.GetComponent<MovementAgent>();
				if (moveAgent != null)
				{
					moveAgent.enabled = false;
				}
				
				// Only units not on SideA count toward EnemyTargetKilled. For monsters with a
				// nonzero OwnerId the count goes up and then back down, a net of zero.
				if (bu.Side != BattleUnitSide.SideA)
				{
					GameApp.BattleSystem.EnemyTargetKilled += 1;
					
					if (bu.Type == BattleUnitType.Monster)
					{
						Monster m = bu.GetComponent<Monster>();
						if(m.OwnerId != 0)
						{
							//NPC 不计分
							GameApp.BattleSystem.EnemyTargetKilled -= 1;
						}
						if (m != null)
						{
							bool bAngel = (mType == 1);
							m.PlayDeathFx("Death1", bAngel);
							m.PlayDeathSound("Death1");
						}
					}
					else if (bu.Type == BattleUnitType.Building)
					{
						// The building is destroyed and its object hidden. Loot is then taken, and
						// the facility's DestroyWeight is subtracted from AliveWightNum.
						Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(bu.gameObject);
						Building building = facility as Building;
						if (building != null)
						{
							building.Destroy();
							building.PlayDeathSound("Death1");

							at.gameObject.SetActive(false);
						}
						if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
						{
							// The facility found above, so this works for any facility, not only a Building.
							GameApp.TaskSystem.AddPoint(ETaskType.DestroyBuilding, facility.FacilityTemplate.Type);
						}
						GameApp.BattleSystem.Plunder(at);
						GameApp.BattleSystem.Context.AliveWightNum -= GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(at.gameObject).FacilityTemplate.DestroyWeight;
						// Example: AliveWightNum 80 out of AllWightNum 100 gives DestoryPercent 1
						// - 0.8 = 0.2. The float casts make this a real division.
						GameApp.BattleSystem.Context.DestoryPercent = 1 - (float)GameApp.BattleSystem.Context.AliveWightNum / (float)GameApp.BattleSystem.Context.AllWightNum;
                        GameApp.BattleSystem.EnemyBuildingKilled += 1;
						//如果是王座就销毁对方据点
						if (bu.TemplateId == GameApp.GameWorld.CurrentTown.Palace.FacilityTemplate.TemplateID)
						{
							GameApp.BattleSystem.DestoryPalace();
						}
					}
				}
				// Deaths are recorded under the same three battle types as damage.
				if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online ||
                     GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense ||
				    GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
				{
					GameApp.BattleSystem.Recorder.Record_Death(at , "Death1");
				}
			}
		}
	}
	
	void OnBuildingDamage( AttackTarget at )
	{
		// WrapMode.Once plays the hurt animation a single time. After a voluntary quit the
		// building returns to Stand instead.
		at.animation.wrapMode = WrapMode.Once;
		if (GameApp.BattleSystem.Context.VoluntarilyQuit)
		{
			at.animation.Play("Stand");
		}
		else
		{
			at.animation.CrossFadeQueued("Hurt", 0.4f, QueueMode.PlayNow);
		}

		//产出buff
		if (at.GoldAmount > 0)
		{
			// Gold and meat effects can both spawn on one hit. Each picks one of three prefabs,
			// suffix 1 to 3 since the int upper bound 4 is excluded, is placed 5 units below the
			// HeadPoint and gets a CoinFx.
			string effectName = "Goldwine";
			effectName += Random.Range(1 , 4); 
			
			GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/"+effectName);
			
			if (effect != null)
			{
				effect.transform.position = at.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0 , -5 , 0 );
				effect.AddComponent<CoinFx>();
			}
		}

		if (at.MeatAmount > 0)
		{
			string effectName = "Liqueur";
			effectName += Random.Range(1 , 4); 
			
			GameObject effect = GameApp.InstantiatePrefab("Effect/Prefabs/"+effectName);
			
			if (effect != null)
			{
				effect.transform.position = at.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0 , -5 , 0 );
				effect.AddComponent<CoinFx>();
			}
		}
	}
	
	
	public bool IsValidTargetBattleUnit(AttackTarget target)
	{
		// A target is valid when it exists, has health above 0 and carries a BattleUnit component.
		if ( target == null || target.Health <= 0 )
		{
			return false;
		}
		
		BattleUnit bu = target.gameObject.GetComponent<BattleUnit>();
		if (null == bu)
		{
			return false;
		}
		
		return true;
	}

	public bool IsValidTargetFreezingBattleUnit( BattleUnit b)
	{
		// SwingingMace, Guillotine, SpikeTrap and TarTrap buildings are valid whatever their
		// health. CircularSaw and all other units go through the health and BattleUnit checks.
		if (b.Type == BattleUnitType.Building)
		{
			Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(b.gameObject);
			
			if (facility.FacilityTemplate.BuildType == EBuildingType.SwingingMace || 
			    facility.FacilityTemplate.BuildType == EBuildingType.Guillotine ||
			    facility.FacilityTemplate.BuildType == EBuildingType.SpikeTrap ||
			    facility.FacilityTemplate.BuildType == EBuildingType.TarTrap )
			{
				return true;
			}
		}
		
		AttackTarget target = b.GetComponent<AttackTarget>();
		if ( target == null || target.Health <= 0 )
		{
			return false;
		}
		
		BattleUnit bu = target.gameObject.GetComponent<BattleUnit>();
		if (null == bu)
		{
			return false;
		}
		
		return true;
	}
	
	
	public List<AttackTarget> SelectSplashTargets(Vector2 p, float range)
	{
		// Distance is measured in the XY plane, and only targets farther than range are dropped. A
		// target exactly at range stays: from (0,0) with range 10, a target at (6,8) is kept.
		List<AttackTarget> attackTargets = SelectAllTargets();
		attackTargets.RemoveAll(target =>
                            {
			
			Vector2 pTarget = new Vector2( target.transform.position.x , target.transform.position.y);
			return (pTarget - p).magnitude > range;
		});
		return attackTargets;
	}
	
	public List<BattleUnit> SelectFreezingTargets( Room room)
	{
		//全是Target
		List<BattleUnit> attackTargets = SelectAllBattleUnitTargets();
		
		attackTargets.RemoveAll(target =>
		{
			BattleUnit b = target.GetComponent<BattleUnit>();
			//第一战的时候 会受到左右影响
			if (room.Columns == 0 && b.PosR == room.Rows)
			{
				return b.PosC >= 3 || b.PosC < 0 ;
			}
			else if (room.Columns == (GameApp.GameWorld.CurrentTown.ColumnsNumber - 1) && b.PosR == room.Rows)
			{
				return b.PosC <= (GameApp.GameWorld.CurrentTown.ColumnsNumber - 4) ;
			}
			else if (room.Columns > 0 && room.Columns < (GameApp.GameWorld.CurrentTown.ColumnsNumber - 1) && b.PosR == room.Rows)
			{
				return (b.PosC < room.Columns-1 || b.PosC > room.Columns+1);
			}
			else if(b.PosR != room.Rows)
			{
				return true;
			}
			return false;
		});
		
		return attackTargets;
	}
	
	public List<AttackTarget> SelectProtectTargets(Room room)
	{
		// Keeps only candidate monsters standing in the room's exact cell.
		List<AttackTarget> attackTargets = SelectAllMonsters();
		
		attackTargets.RemoveAll(target =>
		                        {
			if (room.Columns == target.GetComponent<BattleUnit>().PosC && room.Rows == target.GetComponent<BattleUnit>().PosR)
			{
				return false ;
			}
			else
			{
				return true ;
			}
		});
		
		return attackTargets;
	}	
	
	public List<AttackTarget> SelectUnProtectTargets(Room room)
	{
		// The complement: candidate monsters outside the room's cell, whose protection gets
		// cleared.
		List<AttackTarget> attackTargets = SelectAllMonsters();
		
		attackTargets.RemoveAll(target =>
		                        {
			if (room.Columns == target.GetComponent<BattleUnit>().PosC && room.Rows == target.GetComponent<BattleUnit>().PosR)
			{
				return true ;
			}
			return false ;
		});
		
		return attackTargets;
	}
	
	private List<AttackTarget> SelectAllMonsters( bool IsFreezing = false)
	{
		List<AttackTarget> result = new List<AttackTarget>();
		// mType 1 picks sideB monsters and mType 2 picks every monster not on sideB, the reverse
		// of the pairing in SelectAllTargets.
		for (int i = 0; i < Monster.Instances.Count; i++)
		{
			Monster monster = Monster.Instances[i];
			
			if (mType == 1 && monster.BattleUnitComp.Side == BattleUnitSide.sideB)
			{
				result.Add(monster.GetComponent<AttackTarget>());
			}
			if (mType == 2 && monster.BattleUnitComp.Side != BattleUnitSide.sideB)
			{
				result.Add(monster.GetComponent<AttackTarget>());
			}
		}
		return result;
	}
	
	//多个对象 包括场上的所有怪物 以及所以的能攻击的建筑
	private List<AttackTarget> SelectAllTargets()
	{
		List<AttackTarget> result = new List<AttackTarget>();
		
		// Monsters are gathered only when Settlement exists. mType 1 takes SideA monsters plus
		// unsummoned monsters with no side, and mType 2 takes sideB monsters. Buildings are added
		// only for mType 1 and only if their template can be attacked.
		for ( int j = 0 ; j < Monster.Instances.Count ; j++ )
		{
			Monster monster = Monster.Instances[j];
			if(GameApp.BattleSystem.Context.Settlement != null)
			{
				//修改同阵营NPC 不能相互攻击bug
				if(mType == 1)
				{
					if(monster.BattleUnitComp.Side == BattleUnitSide.SideA)
					{
						result.Add(monster.GetComponent<AttackTarget>());
					}
					if(monster.BattleUnitComp.Side == BattleUnitSide.None && !monster.isSummon)
					{
						result.Add(monster.GetComponent<AttackTarget>());
					}
				}
				if (mType == 2 && monster.BattleUnitComp.Side == BattleUnitSide.sideB)
				{
					result.Add(monster.GetComponent<AttackTarget>());
				}
			}
		}
		
		for ( int i = 0 ; i < GameApp.GameWorld.CurrentTown.Buildings.Count ; i++ )
		{
			Building building = GameApp.GameWorld.CurrentTown.Buildings[i];
			
			if (mType == 1 && building.FacilityTemplate.CanBeAttacked )
			{
				result.Add(building.GameObject.GetComponent<AttackTarget>());
			}
		}
		
		return result;
	}
	
	private List<BattleUnit> SelectAllBattleUnitTargets()
	{
		List<BattleUnit> result = new List<BattleUnit>();
		
		// Uses the same monster rules as SelectAllTargets but without the Settlement check. For
		// mType 1 every building is added, whatever its CanBeAttacked value.
		for ( int j = 0 ; j < Monster.Instances.Count ; j++ )
		{
			Monster monster = Monster.Instances[j];
			//修改同阵营NPC 不能相互攻击bug
			if(mType == 1)
			{
				if(monster.BattleUnitComp.Side == BattleUnitSide.SideA)
				{
					result.Add(monster.GetComponent<BattleUnit>());
				}
				if(monster.BattleUnitComp.Side == BattleUnitSide.None && !monster.isSummon)
				{
					result.Add(monster.GetComponent<BattleUnit>());
				}
			}
			if (mType == 2 && monster.BattleUnitComp.Side == BattleUnitSide.sideB)
			{
				result.Add(monster.GetComponent<BattleUnit>());
			}
		}
		
		for ( int i = 0 ; i < GameApp.GameWorld.CurrentTown.Buildings.Count ; i++ )
		{
			Building building = GameApp.GameWorld.CurrentTown.Buildings[i];
			
			if (mType == 1)
			{
				result.Add(building.GameObject.GetComponent<BattleUnit>());
			}
		}
		
		return result;
	}
	
	void Awake()
	{
		Instances.Add(this);
	}
	
	void OnDestroy()
	{
		Instances.Remove(this);
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public static void DestroyAll()
	{
		for (int i = 0; i < Instances.Count; i++)
		{
			// This destroys every registered magic's GameObject. The list is cleared afterwards,
			// because Destroy is deferred and does not remove an object from the list right away.
			Destroy(Instances[i].gameObject);
		}
		Instances.Clear();
	}
}
