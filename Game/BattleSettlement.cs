/*
 * Collects one battle's results and turns them into rewards, a replay record and analytics.
 * UpdateComleteness derives StarGrade from the destroy percentage, and BattleEndCount, LoadReplay
 * and SaveBattleingInfo all read that StarGrade, so it has to be set first for their results to
 * match the battle. During the fight, StartMagic and SendAUnit spend magic points and units, and
 * the loot methods record plunder per facility id. LoadReplay and SaveBattleingInfo both turn the
 * expedition army and the loot tables into strings, and both use one replay id that is made on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleSettlement
{
	public EBattleType BattleType;
	public SecureInt AcquireGold = 0; //保护金币
	public SecureInt AcquireMeat = 0;	//保护肉
	
	public SecureInt AttackMedal = 0;
	public SecureInt DefenseMedal = 0;

	public SecureInt AttackBlood1 = 0;
	public SecureInt AttackBlood2 = 0;
	public SecureInt AttackBlood3 = 0;
	public SecureInt AttackBlood4 = 0;
	public SecureInt AttackSpirite = 0;
	public SecureInt AttackHeroExp = 0;
	public Dictionary<EHeroType, int> AttackHeroExpDic = new Dictionary<EHeroType, int>();
	
	/// <summary>
	/// Must be assigned before SaveBattleingInfo or an Online LoadReplay, since both enumerate its
	/// keys without a null check.
	/// </summary>
	public Dictionary<ECombatUnitType, List<CombatUnit>> ExpeditionsArmy = null;

	public int StarGrade = 0;
	public float BattleCompleteness = 0f;
	public float BattleTimeLeft;
	public float DestroyAll = 0;

	public bool IsQuit;
	public AttackTarget mPalaceAttackType;

	/// <summary>
	/// Limits the monsters SendAUnit may still send in NpcAttack battles. At 0, no more monsters
	/// can be sent. A positive value counts down with each send. The default -1, or any negative
	/// value, leaves sending unlimited.
	/// </summary>
	public int mMonsterMax = -1;
	
	/// <summary>
	/// Plunder per facility id. The gold map is written by AddLootGold or UpdateLootGold and the
	/// meat map by their meat counterparts; GetLootGod and GetLootMeat then turn them into strings.
	/// </summary>
	private Dictionary<int, int> mLootGold = new Dictionary<int, int>();
	private Dictionary<int, int> mLootMeat = new Dictionary<int, int>();
	private string mCurrentRID = string.Empty;
	
	public Dictionary<MagicTemplate, int> MagicUsedCount = new Dictionary<MagicTemplate, int>();	// 统计法术使用的次数

	/// <summary>
	/// Created on first read as a new GUID string and kept for the life of this settlement, so
	/// every partial save and the final replay of one battle carry the same id.
	/// </summary>
	private string CurrentRID
	{
		get
		{
			if (this.mCurrentRID.Length == 0)
			{
				this.mCurrentRID = Guid.NewGuid().ToString();
			}
			return this.mCurrentRID;
		}
	}
	
	/// <summary>
	/// StarGrade comes from the destroy fraction: a destroyed enemy palace gives 3, otherwise 0.8
	/// and above gives 2, 0.4 and above gives 1, and anything below gives 0. For Online, NGAttack,
	/// NpcAttack and CastleIntrude the grade is the attacker's own. For any other type it is
	/// inverted, so 0.85 gives 2 on attack but 3 - 2 = 1 otherwise.
	/// </summary>
	public void UpdateComleteness()
	{
		int starGrade = 0;
		this.BattleCompleteness = GameApp.BattleSystem.DestoryPercent;
		this.DestroyAll = this.BattleCompleteness;
		if(GameApp.BattleSystem.IsEnemyPalaceDestroyed){
			starGrade = 3;
		}else if (this.BattleCompleteness >= 0.8f){
			starGrade = 2;
		}else if (this.BattleCompleteness >= 0.4f){
			starGrade = 1;
		}else{
			starGrade = 0;
		}

		if ( this.BattleType == EBattleType.Online || this.BattleType == EBattleType.NGAttack || this.BattleType == EBattleType.NpcAttack || this.BattleType == EBattleType.CastleIntrude)
		{
			this.StarGrade = starGrade;
		}
		else
		{
			this.StarGrade = 3 - starGrade;
		}
	}
	
	/// <summary>
	/// Builds the replay and sends analytics. Only Online battles fill the replay fields and report
	/// events; other types return a replay with just the type set.
	/// </summary>
	public Replay LoadReplay()
	{		
		// Filled only by GetAttackUnits in the Online branch, so for other battle types it stays
		// empty.
		List<LoseUnitGA> loseUnit = new List<LoseUnitGA>();
		
		Replay replay = new Replay();
		
		replay.mType = this.BattleType;
		
		if (this.BattleType == EBattleType.Online)
		{
			replay.ReplayId = this.CurrentRID;
			replay.BattleTime = GameApp.GameSystemTime;
			replay.AttackId = GameApp.GameWorld.PlayerTown.PlayerId;
			replay.AttackName = GameApp.GameWorld.PlayerTown.NickName;
			replay.AttackMedal = GameApp.GameWorld.PlayerTown.Medal;
			replay.DefId = GameApp.GameWorld.CurrentTown.PlayerId;
			replay.DefName = GameApp.GameWorld.CurrentTown.NickName;
			replay.DefMedal = GameApp.GameWorld.CurrentTown.Medal;
			replay.CanGetGold = 0;
			replay.CanGetMeat = 0;
			replay.GetGold = this.AcquireGold;
			replay.GetMeat = this.AcquireMeat;
			replay.GetBlood1 = this.AttackBlood1;
			replay.GetBlood2 = this.AttackBlood2;
			replay.GetBlood3 = this.AttackBlood3;
			replay.GetBlood4 = this.AttackBlood4;
			replay.AttackGetMedal = this.AttackMedal;
			replay.DefenseGetMedal = this.DefenseMedal;
			// Any star counts as an attack win. DestroyPercent is truncated, so a completeness of
			// 0.856 is stored as 85.
			replay.IsAttackWin = (StarGrade > 0) ? true : false;
			replay.DestroyPercent = (int)(this.BattleCompleteness * 100);
			replay.Star = this.StarGrade;
			// Also fills loseUnit with per-unit losses, which the analytics loops below reuse.
			replay.AttackUnits = this.GetAttackUnits(out loseUnit);	// 这里需要取一次数据源
			replay.LootGod = this.GetLootGod();
			replay.LootMeat = this.GetLootMeat();
			replay.RevengeId  = GameApp.GameWorld.CurrentTown.mRevengeId;
			replay.DestroyAll = (int)(DestroyAll*100);
			replay.RS = GameApp.GameWorld.CurrentTown.GetRemainingSoldiers();
		}
		
		// 仅对进攻城池进行战斗流水的汇报
		if (this.BattleType == EBattleType.Online)
		{
			// 统计用户进攻的等级				
			GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
			
			// 同级对战统计
			if (GameApp.GameWorld.PlayerTown.PalaceLevel == GameApp.GameWorld.CurrentTown.PalaceLevel)
			{
				// 统计用户进攻的星星数量
				GA.API.Design.NewEvent("equal_pvp_attack_end:star:" + StarGrade.ToString("00"));
				
				// 统计用户进攻后剩余的时间
				GA.API.Design.NewEvent("equal_pvp_attack_end:earned:remaining_time", BattleTimeLeft);
				
				// 统计出兵数量
				foreach(var unit in loseUnit)
				{
					// Only units with losses are reported. Heroes and monsters use different event
					// prefixes, each followed by the two-digit unit type.
					if(unit.Number > 0)
					{
						string parameterName = unit.UnitType == ECombatUnitType.Hero ? "equal_pvp_battle_end:use_hero:" : "equal_pvp_attack_end:use_monster:";
						parameterName += unit.Type.ToString("00");
						GA.API.Design.NewEvent(parameterName, unit.Number);
					}
				}
			}

			// 统计本次战斗胜败情况
			if(StarGrade > 0)
			{
				GA.API.Design.NewEvent("pvp_battle_end:result:win");
			}
			else
			{
				GA.API.Design.NewEvent("pvp_battle_end:result:lose");
			}
			
			// 统计战斗获得资源
			GA.API.Design.NewEvent("pvp_battle_end:earned:meat", AcquireMeat);
			GA.API.Design.NewEvent("pvp_battle_end:earned:gold", AcquireGold);
			GA.API.Design.NewEvent("pvp_battle_end:earned:medal", AttackMedal);
			
			// 统计本次战斗星级
			GA.API.Design.NewEvent("pvp_battle_end:star:" + StarGrade.ToString("00"));
			
			// 统计用户进攻后剩余的时间
			GA.API.Design.NewEvent("pvp_battle_end:earned:remaining_time", BattleTimeLeft);
			
			// 统计出兵数量
			foreach(var unit in loseUnit)
			{
				// Sends the same loss report as the equal-level block above, but for every Online
				// battle, under the general event names.
				if(unit.Number > 0)
				{
					string parameterName = unit.UnitType == ECombatUnitType.Hero ? "pvp_battle_end:use_hero:" : "pvp_attack_end:use_monster:";
					parameterName += unit.Type.ToString("00");
					GA.API.Design.NewEvent(parameterName, unit.Number);
				}
			}
		}

		return replay;
	}
	
	/// <summary>
	/// Passes StarGrade and both towns' medal totals to GameWorld.MedalCount to get each side's
	/// medal change. Blood rewards come from Lua functions only when the player's palace level is
	/// at least 5; otherwise all four are zeroed. Hero experience is always requested from Lua,
	/// using both palace levels and the grade.
	/// </summary>
	public void BattleEndCount()
	{
		int attackGetMedal = 0;
		int defenseGetMedal = 0;
		GameWorld.MedalCount(StarGrade, GameApp.GameWorld.PlayerTown.Medal, GameApp.GameWorld.CurrentTown.Medal, out attackGetMedal, out defenseGetMedal);
		AttackMedal = attackGetMedal;
		DefenseMedal = defenseGetMedal;
		
		if (GameApp.GameWorld.PlayerTown.PalaceLevel >= 5)
		{
			// Each result is unboxed as a double, so each Lua call must return a double. The cast
			// to int below truncates, so 2.9 becomes 2.
			double blood1 = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroGetBlood1.ToString(), StarGrade);
			double blood2 = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroGetBlood2.ToString(), StarGrade);
			double blood3 = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroGetBlood3.ToString(), StarGrade);
			double blood4 = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroGetBlood4.ToString(), StarGrade);
			
			//获得魂魄数
			AttackBlood1 = (int)blood1;
			AttackBlood2 = (int)blood2;
			AttackBlood3 = (int)blood3;
			AttackBlood4 = (int)blood4;
		}
		else
		{
			AttackBlood1 = 0;
			AttackBlood2 = 0;
			AttackBlood3 = 0;
			AttackBlood4 = 0;
		}
		
		AttackSpirite = 0;
		
		// 取得英雄经验
		double exp = (double)GameApp.InvokeFunction(ELuaFucntionName.HeroGetExp.ToString(), GameApp.GameWorld.PlayerTown.PalaceLevel, GameApp.GameWorld.CurrentTown.PalaceLevel, StarGrade);
		AttackHeroExp = (int)exp;
	}
	
	// 记录掠夺资源的记录
	public void AddLootGold(int facilityId, int number)
	{
		// A zero amount is dropped before any key is made, so facilities that yielded no gold
		// never appear in the loot string.
		if(number == 0)
			return;
		
		if(!mLootGold.ContainsKey(facilityId))
			this.mLootGold.Add(facilityId, 0);
		this.mLootGold[facilityId] += number;
	}
	
	/// <summary>
	/// Unlike AddLootGold, this replaces the facility's total with number instead of adding to it.
	/// Zero is still ignored, so it cannot reset a total to 0.
	/// </summary>
	public void UpdateLootGold(int facilityId, int number)
	{
		if(number == 0)
		{
			return;
		}
		if(!mLootGold.ContainsKey(facilityId))
		{
			this.mLootGold.Add(facilityId, 0);
		}
		mLootGold[facilityId] = number;
	}
	
	/// <summary>
	/// Unlike the gold version, a zero amount still creates an entry, so such a facility is listed
	/// in the meat loot string with 0.
	/// </summary>
	public void AddLootMeat(int facilityId, int number)
	{
		if(!mLootMeat.ContainsKey(facilityId))
			this.mLootMeat.Add(facilityId, 0);
		this.mLootMeat[facilityId] += number;
	}
	
	public void UpdateLootMeat(int facilityId, int number)
	{
		if(!mLootMeat.ContainsKey(facilityId))
		{
			this.mLootMeat.Add(facilityId, 0);
		}
		mLootMeat[facilityId] = number;
	}
	
	/// <summary>
	/// Cost rises linearly with uses in this battle: Capacity plus uses times Increment. For
	/// example, Capacity 10, Increment 5 and two earlier casts give 20.
	/// </summary>
	public int GetMagicCost(MagicTemplate template)
	{	
		int magicCost = template.Capacity;
		if(MagicUsedCount.ContainsKey(template))
		{
			magicCost += MagicUsedCount[template] * template.Increment;
		}
		return magicCost;
	}
	
	/// <summary>
	/// Returns 0 after casting, -1 for a null template and -3 when the player's magic room lacks
	/// points. The cost is read before the use count rises, so each cast pays the price set by
	/// earlier casts only.
	/// </summary>
	public int StartMagic(MagicTemplate magicTemplate, Vector3 pos)
	{
		if (magicTemplate == null)
		{
			return -1;
		}
	
		int magicCost = this.GetMagicCost(magicTemplate);
		
		// 判断玩家剩余符石是否够
		MagicRoom magicRoom = GameApp.GameWorld.PlayerTown.MagicRoom;
		if(magicRoom.PointNumber >= magicCost)
		{
			GameApp.BattleSystem.StartBattle();
		
			GameApp.BattleSystem.CreatMagic(pos, magicTemplate, 0, true);
			
			// 扣除玩家符石
			magicRoom.PointNumber -= magicCost;
			
			// 更新本次战斗法术使用记录
			if(!MagicUsedCount.ContainsKey(magicTemplate))
			{
				MagicUsedCount.Add(magicTemplate, 0);
			}
			MagicUsedCount[magicTemplate]++;
			
			// 添加使用记录
			if(BattleType == EBattleType.NpcDefense || BattleType == EBattleType.NpcAttack || BattleType == EBattleType.CastleIntrude)
			{
				GA.API.Design.NewEvent("use_spell:pve:" + magicTemplate.MagicType);
			}
			else if(BattleType == EBattleType.Online)
			{
				GA.API.Design.NewEvent("use_spell:pvp:" + magicTemplate.MagicType);
			}
			
			return 0;
		}
		else
		{
			return -3;
		}
	}
	
	/// <summary>
	/// Returns false without creating anything once the NpcAttack monster cap is used up. Returns
	/// false with a tip when the battle system refuses the unit. The cap is lowered only after a
	/// successful creation, and only while it is positive.
	/// </summary>
	public bool SendAUnit(ECombatUnitType type, MonsterTemplate template, float bloodPoint)
	{
		if (this.BattleType == EBattleType.NpcAttack)
		{
			if (type == ECombatUnitType.Monster)
			{
				if(this.mMonsterMax == 0)
				{
					return false;
				}
			}
		}
		
		if (!GameApp.BattleSystem.CreateCombatUnit(type, template.TemplateID, null, bloodPoint))
		{
			GameApp.GameGui.AddTips(ETipsType.NoMoreMonster);
			return false;
		}
		else
		{
			if (this.BattleType == EBattleType.NpcAttack)
			{
				if (type == ECombatUnitType.Monster)
				{
					if (this.mMonsterMax > 0)
					{
						this.mMonsterMax--;
					}
				}
			}
			return true;
		}
	}
	
	// 统计本次战斗出兵的情况
	private string GetAttackUnits(out List<LoseUnitGA> loseUnit)
	{
		// 数据样本：1-1-2+1-2-1+2-1-1+2-2-1
		string units = string.Empty;
		loseUnit = new List<LoseUnitGA>();
		// Each unit with losses adds type-templateId-lost followed by '+', and the trailing '+' is
		// then removed, giving strings like the sample above. No losses gives an empty string.
		foreach (ECombatUnitType type in this.ExpeditionsArmy.Keys)
		{
			foreach (CombatUnit item in this.ExpeditionsArmy[type])
			{
				if (item.BeforeCount - (int)item.Count > 0)
				{
					LoseUnitGA unitGA = new LoseUnitGA();
					unitGA.UnitType = type;
					// Only heroes and monsters carry a type for analytics; any other unit type
					// keeps Type at 0.
					if(type == ECombatUnitType.Hero || type == ECombatUnitType.Monster)
					{
						unitGA.Type = (int)item.MonsterTemplate.MonsterType;
					}
					unitGA.Number = item.BeforeCount - (int)item.Count;
					loseUnit.Add(unitGA);					
					units += (int)item.CombatUnitType + "-" + item.MonsterTemplate.TemplateID + "-" + (item.BeforeCount - (int)item.Count) + "+";
				}
			}
		}
		if (units.Length > 0)
		{
			units = units.Substring(0, units.Length - 1);
		}
		return units;
	}
	
	// 统计本次战斗掠夺到的资源数量
	private string GetLootGod()
	{
		string lootGod = string.Empty;
		// Each facility becomes id,amount followed by ';', and the final ';' is kept, for example
		// 12,300;15,40;. No loot gives an empty string.
		foreach (int facilityId in this.mLootGold.Keys)
		{
			lootGod += facilityId + "," + this.mLootGold[facilityId] + ";";
		}
		return lootGod;
	}
	
	// 统计本次战斗掠夺到的资源数量
	private string GetLootMeat()
	{
		string lootMeat = string.Empty;
		foreach (int facilityId in this.mLootMeat.Keys)
		{
			lootMeat += facilityId + "," + this.mLootMeat[facilityId] + ";";
		}
		return lootMeat;
	}

	// 保存正在战斗中的战报
	public void SaveBattleingInfo(List<AttackTarget> attackTargets)
	{
		// Sends an in-progress replay snapshot to the server. The unit string uses the same format
		// as GetAttackUnits, but no analytics records are collected.
		string units = string.Empty;
		foreach (ECombatUnitType type in this.ExpeditionsArmy.Keys)
		{
			foreach (CombatUnit item in this.ExpeditionsArmy[type])
			{
				if (item.BeforeCount - (int)item.Count > 0)
				{
					units += (int)item.CombatUnitType + "-" + item.MonsterTemplate.TemplateID + "-" + (item.BeforeCount - (int)item.Count) + "+";
				}
			}
		}
		if (units.Length > 0)
		{
			units = units.Substring(0, units.Length - 1);
		}
		
		// 统计掠夺资源数
		float goldTotal = 0;
		float meatTotal = 0;
		// Plunder from a target is amount times ratio times the share already destroyed. For
		// example, GoldAmount 1000, GoldRatio 0.2 and HealthPercent 0.25 give 200 - 50 = 150. Meat
		// follows the same rule.
		foreach (AttackTarget item in attackTargets)
		{
			float gold = item.GoldAmount * item.GoldRatio;
			float lostGold = item.GoldAmount * item.GoldRatio * item.HealthPercent;
			float meat = item.MeatAmount * item.MeatRatio;
			float lostMeat = item.MeatAmount * item.MeatRatio * item.HealthPercent;
			goldTotal += gold - lostGold;
			meatTotal += meat - lostMeat;
		}	
		
		// 计算奖牌
		int attackGetMedal = 0;
		int defenseGetMedal = 0;
		// Medals are computed here for the snapshot only and are not stored in AttackMedal or
		// DefenseMedal.
		GameWorld.MedalCount(StarGrade, GameApp.GameWorld.PlayerTown.Medal, GameApp.GameWorld.CurrentTown.Medal, out attackGetMedal, out defenseGetMedal);
		
		XTable xtable = new XTable();
		xtable["ProtoName"] = "CS_SAVEREPLAYPART";
		xtable["RId"] = CurrentRID;						// 战报序列编号
		xtable["BattleTime"] = GameApp.GameSystemTime;	// 战斗开始时间
		xtable["AId"] = GameApp.GameWorld.PlayerTown.PlayerId;	// 进攻者ID
		xtable["AttackName"] = GameApp.GameWorld.PlayerTown.NickName;	// 进攻者昵称
		xtable["AttackMedal"] = GameApp.GameWorld.PlayerTown.Medal;	// 进攻者奖牌数量
		xtable["DId"] = GameApp.GameWorld.CurrentTown.PlayerId;	// 防御者ID
		xtable["DefenceName"] = GameApp.GameWorld.CurrentTown.NickName;	// 防御者昵称
		xtable["DefenceMedal"] = GameApp.GameWorld.CurrentTown.Medal;	// 防御者奖牌数量
		xtable["CGGold"] = 0;		// 本次战斗可以获得的金币数
		xtable["CGMeat"] = 0;		// 本次战斗可以获得的肉数量
		xtable["GGold"] = (int)goldTotal;				// 已获得至今掠夺的金币数
		xtable["GMeat"] = (int)meatTotal;					// 已获得至今掠夺的肉数
		xtable["AGMedal"] = attackGetMedal;		// 进攻方获得奖牌的数量
		xtable["DGMedal"] = defenseGetMedal;		// 防守方获得奖牌的数量
		xtable["IAW"] = (StarGrade > 0)?1:0;	// 进攻者是否获得胜利
		// Sends the defender's remaining share, so a completeness of 0.75 is sent as 25.
		xtable["DefencePro"] = (int)((1.0f - BattleCompleteness) * 100);// 防守方剩余的百分比
		xtable["AttackStar"] = StarGrade;		// 进攻方获得了多少星星
		xtable["AUs"] = units;	// 本次战斗出兵的情况
		xtable["RInfo"] = string.Empty;			// 本次战斗的详细信息
		xtable["LootGod"] = GetLootGod();		// 被掠夺资源的设施
		xtable["LootMeat"] = GetLootMeat();		// 被掠夺资源的设施
		xtable["RevengeId"] = GameApp.GameWorld.CurrentTown.mRevengeId; // 复仇ID
		xtable["DestroyAll"] = (int)(DestroyAll * 100);
		xtable["SurplusArmy"] = GameApp.GameWorld.CurrentTown.GetRemainingSoldiers();
		GameApp.SendServerXtable(xtable);
	}
	
	/// <summary>
	/// Per-unit-type loss record used only for the analytics events in LoadReplay.
	/// </summary>
	private class LoseUnitGA
	{
		public ECombatUnitType UnitType;
		public int Type;
		public int Number;
	}
}
