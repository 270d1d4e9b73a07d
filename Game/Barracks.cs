/*
 * Runs a barracks building's monster training queue, its saved state and the monster figures shown
 * beside it. ProductOneMonster charges the town and calls AddMonstersProducting, which fills a
 * per-type count dictionary and an ordered list of types. FixedUpdate counts the head type's timer
 * down and calls FinishProductingOne for each unit, which moves the unit into the current town's
 * monster counts. FinishNow and SureFinishNow empty the whole queue at once for crystals.
 * LoadBuildingInfo and ConstructBuildingInfo convert between the queue and a saved start time.
 * ShowMonster keeps one spawned Monster object for each unit counted in Monsters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Barracks : Building
{
	#region  Fields

	/// <summary>
	/// 兵营里的怪兽.
	/// </summary>
	public Dictionary<EMonsterType,int> Monsters;
	
	
	/// <summary>
	/// 注册的怪兽.
	/// </summary>
	public Dictionary<EMonsterType,int> MonstersProducting;
	
	/// <summary>
	/// 生产队列.
	/// </summary>
	public List<EMonsterType> ProductingList;
	
	/// <summary>
	/// 当前生产怪兽的剩余时间.
	/// </summary>
	public float CurrentProductingTimeLeft;
	
	/// <summary>
	/// 生产中怪兽占用的人口.
	/// </summary>
	public int MonsterProductingPopula;
	
	/// <summary>
	/// Set by FinishProductingOne when the player town cannot take the head monster's population;
	/// while it is true FixedUpdate holds the head timer at 0 instead of finishing a unit.
	/// </summary>
	public bool IsPauseProducting;
	
	/// <summary>
	/// The head type's face and full enlist time, read by GetCurrentTrainFace and
	/// GetCurrentTrainPercent and reset whenever a new type reaches the head.
	/// </summary>
	string mCurrentTrainFace;
	
	float mCurrentTrainTotalTime;
	
	/// <summary>
	/// Spawned Monster objects per type, grown or trimmed by ShowMonster to match Monsters.
	/// </summary>
	Dictionary<EMonsterType,List<Monster>> MonsterGameObjects;
	
	/// <summary>
	/// The template waiting for the crystal window, so SureProduct can charge for it again once the
	/// player confirms.
	/// </summary>
	MonsterTemplate mMonsterTemplate;
	#endregion

	#region  Constructors

	public Barracks ()
	{		
		Monsters = new Dictionary<EMonsterType, int> ();
		MonstersProducting = new Dictionary<EMonsterType, int> ();
		ProductingList = new List<EMonsterType> ();
		
		MonsterGameObjects = new Dictionary<EMonsterType , List<Monster>> ();
	}

	#endregion

	#region  Properties

	/// <summary>
	/// 还能生产的怪兽的数量.
	/// </summary>
	/// <value>
	/// 还能生产的怪兽的数量.
	/// </value>
	public int MonsterProductingLeft {
		get {
			// Training capacity minus population already queued; for example Training 20 with 9
			// queued population leaves 11.
			return this.FacilityTemplate.Training - MonsterProductingPopula;
		}
	}

	#endregion

	#region  Methods

	public override void LoadBuildingInfo (CS_Town.FacilityInformation information)
	{
		foreach (var a in information.ProducingMonsters) {
			// Entries with zero units are skipped, so a type is never queued with nothing to
			// train.
			if (a.Number > 0) {
				MonstersProducting.Add ((EMonsterType)a.MonsterType, a.Number);
				ProductingList.Add ((EMonsterType)a.MonsterType);
			}
		}
		
		if (ProductingList.Count > 0) {
			MonsterTemplate monsterTemplate = GameWorld.GetMonsterTemplateByType (ProductingList [0],mTown);
			// The saved start time belongs to the head unit; for example start 1000, now 1030 and
			// enlist time 60 leave 30 seconds.
			CurrentProductingTimeLeft = information.ProduceStartTime - GameApp.GameSystemTime + monsterTemplate.EnlistTime;
			mCurrentTrainFace = monsterTemplate.Face;
			mCurrentTrainTotalTime = monsterTemplate.EnlistTime;
		}
		
		CountPopula ();
	}
	

	public override void ConstructBuildingInfo (CS_Town.FacilityInformation information)
	{
		foreach (var a in ProductingList) {
			CS_Town.MonsterInformation info = new CS_Town.MonsterInformation ();
			info.MonsterType = (int)a;
			info.Number = MonstersProducting [a];
			information.ProducingMonsters.Add (info);
		}
		
		if (ProductingList.Count > 0) {
			// Reverses the load formula: 30 seconds left with enlist time 60 at time 1030 saves
			// 1000, with the fraction of a second dropped by the int cast.
			information.ProduceStartTime = GameApp.GameSystemTime + (int)CurrentProductingTimeLeft - GameWorld.GetMonsterTemplateByType (ProductingList [0],mTown).EnlistTime;
		}
	}
	
	public override List<EUIPanelBuildFunction> GetShowPanels ()
	{
		List<EUIPanelBuildFunction> list = new List<EUIPanelBuildFunction> ();
		
		list.Add (EUIPanelBuildFunction.Info);	
		
		// Info is always offered; Upgrade appears only when the template names a next level, and a
		// destroyed building offers nothing else.
		switch (BuildingState) {
		case EBuildingState.Free:
		case EBuildingState.Work:
			if (FacilityTemplate.UpdateTo > 0) {
				list.Add (EUIPanelBuildFunction.Upgrade);
			}
			list.Add (EUIPanelBuildFunction.Train);
			break;
		case EBuildingState.Upgrade:
			list.Add (EUIPanelBuildFunction.UpgradeCancel);
			list.Add (EUIPanelBuildFunction.UpgradeFinishNow);
			break;
		case EBuildingState.Destroyed:
			
			break;
		}
		return list;
	}


	/// <summary>
	/// A timer overshoot carries into the next unit: 0.5 seconds left and 2 elapsed leaves 1.5
	/// extra, so a next unit of 60 starts at 58.5 through the recursive call.
	/// </summary>
	public override void FixedUpdate (float elapsed)
	{
		if (ProductingList.Count > 0) {
			CurrentProductingTimeLeft -= elapsed;
			if (CurrentProductingTimeLeft <= 0) {
				
				if (IsPauseProducting) {
					// Holding at 0 makes the next update retry the check at once.
					CurrentProductingTimeLeft = 0;
				} else {
					float excess = -(CurrentProductingTimeLeft);
					// FinishProductingOne returns 0 when it pauses or the queue empties, and the
					// recursion then stops at the paused branch or the empty-list check.
					CurrentProductingTimeLeft = FinishProductingOne ();
					FixedUpdate (excess);
				}
			}
		}
	}
	
	/// <summary>
	/// On successful payment one unit is queued; otherwise the template is stored and a crystal
	/// window opens with SureProduct as its confirm callback.
	/// </summary>
	public void ProductOneMonster(MonsterTemplate monsterTemplate){
		if(GameApp.GameWorld.CurrentTown.ReductResources(monsterTemplate.EnlistCurrencyType, monsterTemplate.EnlistCosts, "train_monster",1)){
			AddMonstersProducting (monsterTemplate.MonsterType,1);
			
		}else{
			mMonsterTemplate = monsterTemplate;
			ECurrencyType cType = monsterTemplate.EnlistCurrencyType;
			int cCosts = monsterTemplate.EnlistCosts;
			XTable o = new XTable();
	        o["Type"] = (int)BuyCrystalType.StockNotEnough;
	        o["CurrencyType"] = (int)cType;
	        o["Name"] = monsterTemplate.Names[1];
	        // The shortfall between cost and stock, from ResourcesDvalue, is shown to the player.
	        o["Number"] = GameApp.GameWorld.CurrentTown.ResourcesDvalue(cType,cCosts);
	        o["Action"] = 3;
	        o["TemplateId"] = monsterTemplate.TemplateID;
	     	GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, o, SureProduct);
		}
	}
	
	/// <summary>
	/// Charges again after confirmation; if that still fails nothing is queued and the stored
	/// template is kept.
	/// </summary>
	void SureProduct(){
		 if (GameApp.GameWorld.CurrentTown.ReductResources(mMonsterTemplate.EnlistCurrencyType, mMonsterTemplate.EnlistCosts, "train_monster",1)) {
			AddMonstersProducting (mMonsterTemplate.MonsterType,1);
			mMonsterTemplate = null;
		}
	}
	
	/// <summary>
	/// Only the head type counts its live timer; for example head with 10 left, 3 units of 30, then
	/// 2 units of 20 gives 10 + 60 + 40 = 110.
	/// </summary>
	public float GetTimeLeftTotal ()
	{
		float timeFinish = 0;
		
		foreach (var type in ProductingList) {	
			MonsterTemplate monsterTemplate = GameWorld.GetMonsterTemplateByType (type);
			int num = MonstersProducting [type];
			
			if (type == ProductingList [0]) {
				timeFinish += CurrentProductingTimeLeft;
				timeFinish += (num - 1) * monsterTemplate.EnlistTime;
			} else {
				timeFinish += num * monsterTemplate.EnlistTime;
			}	
		}
		return timeFinish;
	}
	
	/// <summary>
	/// Moves every queued unit into the town's counts with no charge, then empties the queue and
	/// refreshes population and figures.
	/// </summary>
	public void FinishNowNG(){
		Dictionary<EMonsterType, int> Monsters = GameApp.GameWorld.CurrentTown.Monsters;
		
		foreach (var mType in MonstersProducting.Keys) {
			if (!Monsters.ContainsKey (mType)) {
				Monsters.Add (mType, 0);
			}
			Monsters [mType] += MonstersProducting [mType];
		}
		
		ProductingList.Clear ();
		MonstersProducting.Clear ();
		
		mTown.mIsMonsterChanged = true;
        
		CountPopula ();
		mTown.CountMonsterPopula ();
	
		mTown.ResetMonstersObject();		
	}


	public void FinishNow ()
	{
		// The cost here only fills the window; SureFinishNow works it out again when the player
		// confirms.
		var cost = GameWorld.TimeCostCrystal(GetTimeLeftTotal()); 
		XTable o = new XTable();
        o["Type"] = 3;
        o["Crystal"] = cost;
        GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, o, SureFinishNow);
		
	}
	
	void SureFinishNow(){
		// Recomputed at confirm time so the charge matches the time left at that moment.
		float allTime = GetTimeLeftTotal ();
		int cost = GameWorld.TimeCostCrystal (allTime);
		
		Dictionary<EMonsterType, int> Monsters = GameApp.GameWorld.CurrentTown.Monsters;
		
		if (GameApp.GameWorld.CurrentTown.ReductResources (ECurrencyType.Crystal, cost, "finish_train",1)) {

			GameApp.GameWorld.AddRecordAction (ERecordAction.FinishTaining, allTime,2,0);
			
			foreach (var mType in MonstersProducting.Keys) {
				if (!Monsters.ContainsKey (mType)) {
					Monsters.Add (mType, 0);
				}
				// Every queued unit is credited at once and each type's count is added to the
				// training task.
				Monsters [mType] += MonstersProducting [mType];
				//   添加任务数量
				GameApp.TaskSystem.AddPoint (ETaskType.TrainingMonster,(int)mType, MonstersProducting [mType]);
			}
			
			ProductingList.Clear ();
			MonstersProducting.Clear ();
			
			mTown.mIsMonsterChanged = true;
			
			// The analytics event is sent only when crystals were actually spent.
			if (cost != 0) {
				GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
				GA.API.Design.NewEvent ("use_crystal:finish_train", cost);
			}
		}
		
		// Population counts and figures are refreshed even when the crystal charge fails.
		CountPopula ();
		mTown.CountMonsterPopula ();
		
		mTown.ResetMonstersObject();
	}
	
	/// <summary>
	/// 删除制定的生产项目.
	/// 如果表中没有相关的怪兽模板ID,那么什么也不做.
	/// </summary>
	/// <param name='template'>
	/// 怪物模版
	/// </param>
	public void DeleteOneProducting (MonsterTemplate template)
	{
		EMonsterType type = template.MonsterType;
		// A type not in the queue changes nothing except the population recount at the end.
		if (MonstersProducting.ContainsKey (type)) {
			MonstersProducting [type] --;
			if (MonstersProducting [type] <= 0) {
				MonstersProducting.Remove (type);
				// Checked before removal because removing the head promotes the next type, whose
				// timer must then start fresh.
				bool wasHead = ProductingList.IndexOf (type) == 0;
				ProductingList.Remove (type);
				if (wasHead && ProductingList.Count > 0) {
					// Only when the head type leaves the queue is the next head's timer reset to
					// its full EnlistTime.
					MonsterTemplate nextTemplate = GameWorld.GetMonsterTemplateByType (ProductingList [0]);
					CurrentProductingTimeLeft = nextTemplate.EnlistTime;
					mCurrentTrainFace = nextTemplate.Face;
					mCurrentTrainTotalTime = nextTemplate.EnlistTime;
				}
			}
				// Each call refunds one unit's enlist cost, even when more units of that type stay
				// queued.
				GameApp.GameWorld.CurrentTown.AddResources (template.EnlistCurrencyType, template.EnlistCosts, "cancel_train");
				GameApp.GameWorld.ActionDeleteProducting (template.TemplateID);
			mIsChanged = true;
		}
		CountPopula ();
	}

	/// <summary>
	/// 显示Barracks的怪兽.
	/// </summary>
	public void ShowMonster ()
	{
		// Grows or trims each type's list of figures to its count; new figures are created at this
		// building's rows and columns.
		foreach (EMonsterType eType in Monsters.Keys) {
			int newMonsterNum = Monsters [eType];
	
			if(!MonsterGameObjects.ContainsKey(eType))
			{
	   		MonsterGameObjects.Add(eType,new List<Monster>());
			}
	
			int oldMonsterNum = MonsterGameObjects [eType].Count;
			if (newMonsterNum > oldMonsterNum) {
				for (int i = 0; i < newMonsterNum - oldMonsterNum; i++) {
					Monster monster = Monster.Create (GameWorld.GetMonsterTemplateByType (eType,mTown), BattleUnitSide.None, CommonSettings.MonsterPosz, LocationRows, LocationColumns, FacilityId);
					monster.PlayWanderFx ();			
					MonsterGameObjects [eType].Add (monster);
				}
			} else if (newMonsterNum < oldMonsterNum) {
				for (int i = 0; i < oldMonsterNum - newMonsterNum; i++) {
					// Figures are removed from the front of the list.
					Monster monster = MonsterGameObjects [eType] [0];
					GameObject.Destroy (monster.gameObject);
					MonsterGameObjects [eType].Remove (monster);
				}
				if(MonsterGameObjects[eType].Count == 0){
					MonsterGameObjects.Remove(eType);
				}
			}
			
			
		}
		
		// Types no longer present in Monsters are collected first and removed after the loop,
		// since a dictionary cannot be changed while it is enumerated.
		List<EMonsterType> remove = new List<EMonsterType>();
		foreach(EMonsterType eType in MonsterGameObjects.Keys){
			if(Monsters.ContainsKey(eType)){continue;}
				
			var ml = MonsterGameObjects [eType];
			foreach (var m in ml) {
				GameObject.Destroy (m.gameObject);
			}
			remove.Add(eType);
		}
		foreach (var e in remove) {
			MonsterGameObjects.Remove(e);
		}
		
	}
	
	
	/// <summary>
	/// Destroys every spawned figure's GameObject before emptying the dictionary.
	/// </summary>
	public void ClearMonster(){
		foreach (EMonsterType eType in MonsterGameObjects.Keys) {
			var ml = MonsterGameObjects [eType];
			foreach (var m in ml) {
				GameObject.Destroy (m.gameObject);
			}					
		}
		MonsterGameObjects.Clear ();
	}
	/// <summary>
	/// 让兵营的怪兽开心的动画.
	/// </summary>
	public void MonsterPlayHappy ()
	{
		GameApp.PlaySound("Music/Music_Celebrate");
		foreach (var mList in MonsterGameObjects.Values) {
			foreach (var m in mList) {
				m.animation.Play (EAnimation.Victory.ToString ());
			}
		}
	}

	/// <summary>
	/// 销毁兵营的怪兽.
	/// </summary>
	public void MonsterDestroy ()
	{
		// Unlike ClearMonster, this only empties the dictionary and destroys no GameObjects.
		MonsterGameObjects.Clear ();
	}

	public int GetState ()
	{
		// 0 means upgrading, paused, or idle with the town full; 1 means idle with room for one
		// more population; 2 means training.
		int state = 0;
		if (BuildingState == EBuildingState.Upgrade) {
			return state;
		}
		
		if (ProductingList.Count == 0) {
			if (!mTown.IsFullMonsters (1)) {
				state = 1;
			}
		} else {
			if (!IsPauseProducting) {
				state = 2;
			}
		}
		return state;
	}

	public string GetCurrentTrainFace ()
	{
		if (ProductingList.Count > 0) {
			return mCurrentTrainFace;
		}
		return string.Empty;
	}

	public float GetCurrentTrainPercent ()
	{
		if (ProductingList.Count > 0) {
			// Returns the share of time still left, for example 15 of 60 gives 0.25, and 1 when
			// the queue is empty.
			return CurrentProductingTimeLeft / mCurrentTrainTotalTime;
		}
		return 1f;
	}

	#endregion

	#region  Methods

	/// <summary>
	/// 计算生产要消耗的人口.
	/// </summary>
	void CountPopula ()
	{
		// Population times count per queued type; two units of population 2 and one of 5 give 9.
		int ret = 0;
		foreach (EMonsterType eType in MonstersProducting.Keys) {
			ret += GameWorld.GetMonsterTemplateByType (eType,mTown).Population * MonstersProducting [eType];
		}
		MonsterProductingPopula = ret;
	}

	void AddMonstersProducting (EMonsterType monsterType, int number)
	{
		MonsterTemplate monsterTem = GameWorld.GetMonsterTemplateByType (monsterType);
		GameApp.GameWorld.AddRecordActionTrainingMonster (monsterTem.TemplateID);
		
		// add mProducting info
		if (MonstersProducting.ContainsKey (monsterType)) {
			MonstersProducting [monsterType] += number;
		} else {
			MonstersProducting.Add (monsterType, number);
			// The face and total time are set only when this is the first queued type.
			if(MonstersProducting.Count == 1){
				mCurrentTrainFace = monsterTem.Face;
				mCurrentTrainTotalTime = monsterTem.EnlistTime;
			}
			
		}
		
		// add Productinglist info
		if (!ProductingList.Contains (monsterType)) {
			ProductingList.Add (monsterType);
			// The timer starts only when the list was empty, so a running head timer is never
			// reset.
			if (ProductingList.Count == 1) {
				CurrentProductingTimeLeft = GameWorld.GetMonsterTemplateByType (ProductingList [0]).EnlistTime;
			}
		} 
			
		
		CountPopula ();
		mIsChanged = true;
			
		
	}

	/// <summary>
	/// 完成一个生产项目.
	/// 返回剩余时间,如果没有剩余时间了,则返回0.
	/// </summary>
	/// <returns>
	/// The producting one.
	/// </returns>
	float FinishProductingOne ()
	{
		EMonsterType monsterType = ProductingList [0];
		MonsterTemplate monsterTemplate = GameWorld.GetMonsterTemplateByType (monsterType);
		
		// Fullness is checked against the player town with the head monster's population before
		// anything is moved.
		IsPauseProducting = GameApp.GameWorld.PlayerTown.IsFullMonsters (monsterTemplate.Population);
		
		if (!IsPauseProducting) {
		
		Dictionary<EMonsterType, int> Monsters = GameApp.GameWorld.CurrentTown.Monsters;
		if (!Monsters.ContainsKey (monsterType)) {
			Monsters.Add (monsterType, 0);
		}
		Monsters [monsterType]++;
		
		//   添加任务数量
		GameApp.TaskSystem.AddPoint (ETaskType.TrainingMonster, (int)monsterType,1);
		
		
		// The type leaves both collections once its last unit is done.
		if (--MonstersProducting [monsterType] <= 0) {
			MonstersProducting.Remove (monsterType);
			ProductingList.RemoveAt (0);				
			
		}

		CountPopula ();
		mTown.CountMonsterPopula ();
		mTown.ResetMonstersObject ();
		

		mIsChanged = true;
		mTown.mIsMonsterChanged = true;
		
		
		// Returns the new head's full enlist time as the next timer; FixedUpdate then subtracts
		// any carried-over time.
		if (ProductingList.Count > 0) {
			monsterType = ProductingList [0];
			monsterTemplate = GameWorld.GetMonsterTemplateByType (monsterType);
			
			mCurrentTrainFace = monsterTemplate.Face;
			mCurrentTrainTotalTime = monsterTemplate.EnlistTime;
			
			return mCurrentTrainTotalTime;
		}
	}
	
	// Reached when the producer is paused or the queue is now empty.
	return 0;
	}

	#endregion
}
