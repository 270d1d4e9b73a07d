/*
 * Owns the player's town and the town currently shown, ticks both each frame, and turns server
 * replies (town data, enemy search, revenge, visits, version check, payment) into Town objects and
 * UI actions. Requests are XTables carrying a ProtoName sent through GameApp.SendServerXtable, and
 * the matching OnSC_ handlers take the replies. Init must run before SetNode or ClearNode, since
 * it looks up the three scene parent nodes they use. Player actions go into a list and three
 * counter dictionaries, which GetRecordAction flattens into one string and ClearRecordAction
 * empties. SaveUpgradeBuildings and LoadUpgradeBuildings carry upgrading buildings and training
 * monsters across sessions through LocalSaved, and static helpers compute costs, timers, templates
 * and medal changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameWorld : KernelSystem
{
	/// <summary>
	/// Set once by SetPlayerTown; OnSC_Town skips building a town while this is non-null.
	/// </summary>
	private Town mPlayerTown;

	/// <summary>
	/// The town being shown and initialised; equals mPlayerTown except while another town is being
	/// visited.
	/// </summary>
	private Town mCurrentTown;

	/// <summary>
	/// Scene parents looked up by name in Init; null until Init runs.
	/// </summary>
	private Transform mTownNode;

	private Transform mMonsterNode;

	private Transform mEffectNode;

	/// <summary>
	/// Free-form action entries, each "code" or "code,arg1,arg2..." as built by AddRecordAction.
	/// </summary>
	private List<string> mRecordAction = new List<string>();

	/// <summary>
	/// Search count per palace level at the time of searching; GetRecordAction writes these under
	/// code 3.
	/// </summary>
	private Dictionary<int, int> mActionSearchEnemy = new Dictionary<int, int>();

	/// <summary>
	/// Count per id; GetRecordAction writes these under code 1.
	/// </summary>
	private Dictionary<int, int> mActionTrainingMonster = new Dictionary<int, int>();

	/// <summary>
	/// Count per id; GetRecordAction writes these under code 13.
	/// </summary>
	private Dictionary<int, int> mActionDeleteProducting = new Dictionary<int, int>();

	public Town PlayerTown
	{
		get
		{
			return this.mPlayerTown;
		}
	}

	public Town CurrentTown
	{
		get
		{
			return this.mCurrentTown;
		}
	}

	/// <summary>
	/// Compares references, so it is also true when both towns are null.
	/// </summary>
	public bool IsPlayersTown
	{
		get
		{
			return this.mPlayerTown == this.mCurrentTown;
		}
	}

	public bool Init()
	{
		// GameObject.Find needs objects named exactly as the enum members; a missing one makes
		// .transform throw here.
		this.mTownNode = GameObject.Find(EGameWorldNode.Town.ToString()).transform;
		this.mMonsterNode = GameObject.Find(EGameWorldNode.Monster.ToString()).transform;
		this.mEffectNode = GameObject.Find(EGameWorldNode.Effect.ToString()).transform;
		// Reconnecting stays off until SetPlayerTown has a town installed.
		GameWorld.mIsCanReconnect = false;
		return true;
	}

	/// <summary>
	/// Version-check retry state: the flag is raised by SendVerDesc and cleared by OnSC_VerDesc,
	/// OnSC_ServerInMaitain or when retries run out.
	/// </summary>
	private bool mIsStartLisenCheckVersion;

	private float mLisenCheckVersionTimeLeft;

	private int mLinsenCheckVersionCount;

	/// <summary>
	/// Game systems call this once per frame with the frame's elapsed time. Ticks the towns, raises
	/// the idle dialog and drives the version-check retries.
	/// </summary>
	public void Update(float elapsed)
	{
		if (this.mCurrentTown != null)
		{
			if (this.IsPlayersTown)
			{
				this.mPlayerTown.Update(elapsed);
			}
			else
			{
				this.mCurrentTown.Update(elapsed);
				this.mPlayerTown.Update(elapsed);
			}
			// Zero means the idle timer has not started yet.
			if (this.mLastHandleTime == 0)
			{
				this.mLastHandleTime = GameApp.GameSystemTime;
			}
			// Opens the dialog once GameSystemTime has moved more than 300 past the last handled
			// mark, and not while a payment or rating flow is flagged; the mark is then reset so
			// the dialog comes back only after another full interval.
			if (GameApp.GameSystemTime - this.mLastHandleTime > 300 && !this.mIsPaying && !this.mIsRate)
			{
				XTable xTable = new XTable();
				xTable["Type", new object[0]] = 4;
				GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, xTable);
				this.mLastHandleTime = GameApp.GameSystemTime;
			}
		}
		if (this.mIsStartLisenCheckVersion)
		{
			// Adds up frame time; every 5 seconds without an OnSC_VerDesc reply the request is
			// sent again.
			this.mLisenCheckVersionTimeLeft += elapsed;
			if (this.mLisenCheckVersionTimeLeft >= 5f)
			{
				// With the first send at 0, resends follow at about 5, 10 ... 50 seconds, which
				// raises the count to 10, so NetError opens about 55 seconds in and polling stops.
				if (this.mLinsenCheckVersionCount >= 10)
				{
					GameApp.GameGui.OpenUI(EUiPanel.NetError);
					this.mIsStartLisenCheckVersion = false;
				}
				else
				{
					// Sent while the flag is already set, so SendVerDesc does not reset the count.
					this.SendVerDesc();
					this.mLisenCheckVersionTimeLeft = 0f;
					this.mLinsenCheckVersionCount++;
				}
			}
		}
	}

	public void Quit()
	{
	}

	/// <summary>
	/// Reply carrying the player's own town after login.
	/// </summary>
	public void OnSC_Town(XTable message)
	{
		if (message == null)
		{
			return;
		}
		// Marked as logged in before the PlayerTown check, so a repeated town message still sets
		// the flag but never rebuilds the town.
		GameApp.msInstance.mIsLogin = true;
		if (this.PlayerTown != null)
		{
			return;
		}
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(message), true);
		// The town must be installed before the loading screen is swapped for the main menu.
		this.SetPlayerTown(town);
		GameApp.GameGui.CloseUI(EUiPanel.Loading);
		GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
		if (!NGController.mIsNGing)
		{
			GameApp.msInstance.GetNGController().StartNG();
		}
		GameApp.Pay.CheckUnhandlePurchase();
		FBController.Init();
	}

	/// <summary>
	/// Charges the search cost, records the search, then asks the server for an opponent; nothing
	/// is sent if the gold cannot be taken.
	/// </summary>
	public void SearchEnemy()
	{
		// A stage that exists but has not started is left first, so the new search replaces it.
		if (GameApp.BattleSystem.CurrentStage != null && !GameApp.BattleSystem.CurrentStage.Context.IsStarted)
		{
			GameApp.BattleSystem.ExitBattle();
		}
		// FindMachCost gives 50 gold per palace level, for example 300 at level 6.
		int gold = GameWorld.FindMachCost(GameApp.GameWorld.PlayerTown.PalaceLevel);
		if (!GameApp.GameWorld.PlayerTown.ReductResources(ECurrencyType.Gold, gold, "search_enemy", 1))
		{
			return;
		}
		GameApp.GameWorld.AddRecordActionSearchEnemy(GameApp.GameWorld.PlayerTown.PalaceLevel);
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_SEARCHENEMY";
		xTable["Arg", new object[0]] = 0;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// Loads the found opponent into mEnemyTown without making it the current town.
	/// </summary>
	public void OnSC_SearchEnemy(XTable message)
	{
		if (message == null)
		{
			return;
		}
		// The DailyQuest field is blanked in the message before the town is built from it.
		message["DailyQuest", new object[0]] = string.Empty;
		int errorCode = message.Int("ErrorCode", new object[0]);
		// An ErrorCode of -1 shows a one-button dialog and stores no town.
		if (errorCode == -1)
		{
			XTable xTable = new XTable();
			xTable["Type", new object[0]] = 1;
			GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, xTable);
			return;
		}
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(message));
		this.mEnemyTown = town;
	}

	public void RequestRevenge(int enemyId, string replayId)
	{
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_REVENGE";
		xTable["IdNumber", new object[0]] = enemyId;
		xTable["Rid", new object[0]] = replayId;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// A reply containing Fail shows a tip and stores nothing; otherwise it opens the curtain for a
	/// revenge battle and stores the enemy town together with its RevengeId.
	/// </summary>
	public void OnSC_Revenge(XTable message)
	{
		if (message == null)
		{
			return;
		}
		if (message.Contains("Fail"))
		{
			int failCode = message.Int("Fail", new object[0]);
			// Codes 1, 2 and 3 each map to a tip; any other code gets the same tip as 3.
			if (failCode == 1)
			{
				GameApp.GameGui.AddTips(ETipsType.AlreadyRevenge);
			}
			else if (failCode == 2)
			{
				GameApp.GameGui.AddTips(ETipsType.EnemyOnline);
			}
			else if (failCode == 3)
			{
				GameApp.GameGui.AddTips(ETipsType.EnemyPruducting);
			}
			else
			{
				GameApp.GameGui.AddTips(ETipsType.EnemyPruducting);
			}
		}
		else
		{
			XTable xTable = new XTable();
			xTable["BattleType", new object[0]] = (int)NextScene.Revenge;
			GameApp.GameGui.OpenUI(EUiPanel.Curtain, xTable);
			Town town = new Town();
			town.LoadTownInfo(Town.GetSCTownByXTable(message));
			town.mRevengeId = message.String("RevengeId", new object[0]);
			this.mEnemyTown = town;
		}
	}

	public void RequestVisitFriend(int friendId, string regionName)
	{
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_VISITFRIEND";
		xTable["IdNumber", new object[0]] = friendId;
		xTable["RegionName", new object[0]] = regionName;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// A friend's town becomes the current town right away; SetCurrentTown(Town) turns animation
	/// control off because it is not the player's town.
	/// </summary>
	public void OnSC_VisitFriend(XTable message)
	{
		if (message == null)
		{
			return;
		}
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(message));
		GameApp.GameWorld.SetCurrentTown(town);
	}

	public void RequestVisitStranger(int strangerId, string regionName)
	{
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_VISITSTRANGER";
		xTable["IdNumber", new object[0]] = strangerId;
		xTable["RegionName", new object[0]] = regionName;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// A stranger's town goes to mEnemyTown as search and revenge results do, and is not shown
	/// here.
	/// </summary>
	public void OnSC_VisitStranger(XTable message)
	{
		if (message == null)
		{
			return;
		}
		Town town = new Town();
		town.LoadTownInfo(Town.GetSCTownByXTable(message));
		this.mEnemyTown = town;
	}

	/// <summary>
	/// Last town loaded from a search, revenge or stranger-visit reply.
	/// </summary>
	public Town mEnemyTown;

	/// <summary>
	/// Pending daily gift, set by OnSC_DailyMedalGift only when it grants something.
	/// </summary>
	public GameWorld.Daily mDaily;

	/// <summary>
	/// When either flag is set, Update does not raise the idle dialog.
	/// </summary>
	public bool mIsPaying;

	public bool mIsRate;

	/// <summary>
	/// GameSystemTime mark for the idle dialog; 0 means unset.
	/// </summary>
	public int mLastHandleTime;

	/// <summary>
	/// Static, so it is shared by every GameWorld: false after Init or maintenance, true once
	/// SetPlayerTown finishes.
	/// </summary>
	public static bool mIsCanReconnect;

	public ELodingState mLoadingState;

	/// <summary>
	/// Gift is "gold,meat,crystal"; for example "100,0,5" stores 100 gold, 0 meat, 5 crystal plus
	/// the Medal value. An empty Gift or three non-positive amounts leave mDaily as it was, and a
	/// Gift with fewer than three numeric parts throws.
	/// </summary>
	public void OnSC_DailyMedalGift(XTable message)
	{
		if (message == null)
		{
			return;
		}
		string gift = message.String("Gift", new object[0]);
		int medal = message.Int("Medal", new object[0]);
		if (gift.Length > 0)
		{
			string[] parts = gift.Split(new char[]
			{
				','
			});
			int gold = int.Parse(parts[0]);
			int meat = int.Parse(parts[1]);
			int crystal = int.Parse(parts[2]);
			if (gold > 0 || meat > 0 || crystal > 0)
			{
				this.mDaily = new GameWorld.Daily();
				this.mDaily.mGold = gold;
				this.mDaily.mMeat = meat;
				this.mDaily.mCrystal = crystal;
				this.mDaily.mMedal = medal;
			}
		}
	}

	public void GetDaily()
	{
		// Tells the server that the daily medal gift was taken; it answers SC_DAILYMEDALGIFTFETCH.
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_DAILYMEDALGIFTFETCH";
		GameApp.SendServerXtable(xTable);
	}

	public void OnSC_DailyMedalGiftFetch(XTable message)
	{
		if (message == null)
		{
			return;
		}
	}

	/// <summary>
	/// Sends the given player id as the castle being left.
	/// </summary>
	public void SendLeaveCastle(int playerId)
	{
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_LEAVECASTLE";
		xTable["LeavingCastleId", new object[0]] = playerId;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// Saves the player's data to the server before showing the one-button dialog.
	/// </summary>
	public void OnSC_SaveQuit(XTable message)
	{
		if (message == null)
		{
			return;
		}
		GameApp.AccountSystem.SavePlayerInfoToServer();
		XTable xTable = new XTable();
		xTable["Type", new object[0]] = 3;
		GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, xTable);
	}

	/// <summary>
	/// The Type value is handed straight to LocalSaved.Clear.
	/// </summary>
	public void OnSC_ClearLocalFile(XTable message)
	{
		if (message != null)
		{
			int clearType = message.Int("Type", new object[0]);
			LocalSaved.Instance.Clear(clearType);
		}
	}

	/// <summary>
	/// Has no null check, unlike the other handlers. Shows the maintenance code and turns off
	/// reconnecting, login listening and version-check polling, so none of them retry during
	/// maintenance.
	/// </summary>
	public void OnSC_ServerInMaitain(XTable message)
	{
		XTable xTable = new XTable();
		xTable["Type", new object[0]] = 3;
		xTable["MaitainCode", new object[0]] = message.Int("MaitainCode", new object[0]);
		GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, xTable);
		GameWorld.mIsCanReconnect = false;
		GameApp.AccountSystem.mIsStartLinsenlogin = false;
		this.mIsStartLisenCheckVersion = false;
	}

	public void OnSC_RefreshSkill(XTable message)
	{
		// The cast fails if the Hero panel is not a HeroController, and the call fails if GetUI
		// returns null.
		HeroController heroController = (HeroController)GameApp.GameGui.GetUI(EUiPanel.Hero);
		heroController.HeroSkillLearnPanel.OnRefreshSkill(message.Int("templateId", new object[0]));
	}

	/// <summary>
	/// Starts or continues the version check that Update retries.
	/// </summary>
	public void SendVerDesc()
	{
		// The counters are reset only when polling was off, so the resends from Update keep
		// counting toward the limit of 10.
		if (!this.mIsStartLisenCheckVersion)
		{
			this.mLinsenCheckVersionCount = 0;
			this.mLisenCheckVersionTimeLeft = 0f;
		}
		this.mIsStartLisenCheckVersion = true;
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_VERDESC";
		// Platform is sent as the fixed value 3.
		xTable["Platform", new object[0]] = 3;
		xTable["VerDesc", new object[0]] = CommonSettings.ClientVer;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// The reply ends polling and starts the resource load from the server's configuration.
	/// </summary>
	public void OnSC_VerDesc(XTable message)
	{
		if (message == null)
		{
			return;
		}
		GameApp.GameWorld.mLoadingState = ELodingState.LoadResources;
		this.mIsStartLisenCheckVersion = false;
		GameApp.ResLoader.SetServerConfigInfo(message);
		GameApp.ResLoader.LoadAsyc();
	}

	/// <summary>
	/// Installs the player's town. Order matters: SetCurrentTown quits any earlier town and closes
	/// the dynamic panel, which is then opened again, and saved upgrade and training state is
	/// replayed only once the town is current.
	/// </summary>
	public void SetPlayerTown(Town playerTown)
	{
		this.mPlayerTown = playerTown;
		this.mPlayerTown.LoginPlayerTown();
		this.SetCurrentTown(this.mPlayerTown, true);
		GameApp.GameGui.OpenDynamicPanel();
		this.mPlayerTown.CheckAchievement();
		this.LoadUpgradeBuildings();
		this.mPlayerTown.ResetMonstersObject();
		BufferManager.GetInstance().RefreshSelfAllBuff();
		// Reconnecting is allowed only after a player town exists.
		GameWorld.mIsCanReconnect = true;
	}

	/// <summary>
	/// Quits the old town before the new one is set and initialised, so only one town is active at
	/// a time.
	/// </summary>
	public void SetCurrentTown(Town currentTown, bool isControlAnimation)
	{
		if (this.mCurrentTown != null)
		{
			this.mCurrentTown.Quit();
		}
		this.mCurrentTown = currentTown;
		this.mCurrentTown.Init(isControlAnimation);
		GameApp.GameGui.CloseDynamicPanel();
	}

	/// <summary>
	/// Animation control is on only for the player's own town.
	/// </summary>
	public void SetCurrentTown(Town currentTown)
	{
		if (currentTown == this.mPlayerTown)
		{
			this.SetCurrentTown(currentTown, true);
		}
		else
		{
			this.SetCurrentTown(currentTown, false);
		}
	}

	/// <summary>
	/// Enum values other than Town, Monster and Effect leave the parent unchanged.
	/// </summary>
	public void SetNode(GameObject gameObject, EGameWorldNode node)
	{
		switch (node)
		{
		case EGameWorldNode.Town:
			gameObject.transform.parent = this.mTownNode;
			break;
		case EGameWorldNode.Monster:
			gameObject.transform.parent = this.mMonsterNode;
			break;
		case EGameWorldNode.Effect:
			gameObject.transform.parent = this.mEffectNode;
			break;
		}
	}

	/// <summary>
	/// Only the Town and Monster nodes are cleared; other values do nothing.
	/// </summary>
	public void ClearNode(EGameWorldNode node)
	{
		switch (node)
		{
		case EGameWorldNode.Town:
		{
			// Object.Destroy takes effect at the end of the frame, so childCount stays the same
			// while the loop runs and every child is reached.
			for (int i = 0; i < this.mTownNode.childCount; i++)
			{
				UnityEngine.Object.Destroy(this.mTownNode.GetChild(i).gameObject);
			}
			break;
		}
		case EGameWorldNode.Monster:
		{
			for (int j = 0; j < this.mMonsterNode.childCount; j++)
			{
				UnityEngine.Object.Destroy(this.mMonsterNode.GetChild(j).gameObject);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Only Speed-type buffs are applied, and only to objects that have a MovementAgent whose
	/// modifier manager accepts the template id; anything else is ignored.
	/// </summary>
	public void AddBuff(GameObject go, int buffId)
	{
		BuffTemplate template = BuffTemplate.GetTemplate(buffId);
		if (template != null)
		{
			EBufferType bufferType = (EBufferType)template.BuffType;
			if (bufferType == EBufferType.Speed)
			{
				MovementAgent component = go.GetComponent<MovementAgent>();
				if (component != null)
				{
					if (component.ModiferMgr.AllowToAdd(template.TemplateID))
					{
						// The buff is created with a factor of 1.
						TarBuff item = new TarBuff(template, 1f);
						component.ModiferMgr.AddModifer(item);
						component.ModiferMgr.HostAgent = component;
					}
				}
			}
		}
	}

	/// <summary>
	/// Produces "code" or "code,a,b"; for example code 7 with args 120 and 2 gives "7,120,2".
	/// </summary>
	public void AddRecordAction(ERecordAction action, params object[] args)
	{
		string text = string.Empty;
		foreach (object obj in args)
		{
			text = text + obj + ",";
		}
		if (text.Length > 0)
		{
			// Drops the trailing comma and puts a comma in front so the args follow the action
			// code.
			text = "," + text.Substring(0, text.Length - 1);
		}
		this.mRecordAction.Add((int)action + text);
	}

	/// <summary>
	/// The first call for a level creates its entry at 0, then each call adds one.
	/// </summary>
	public void AddRecordActionSearchEnemy(int level)
	{
		if (!this.mActionSearchEnemy.ContainsKey(level))
		{
			this.mActionSearchEnemy.Add(level, 0);
		}
		this.mActionSearchEnemy[level]++;
	}

	public void AddRecordActionTrainingMonster(int id)
	{
		if (!this.mActionTrainingMonster.ContainsKey(id))
		{
			this.mActionTrainingMonster.Add(id, 0);
		}
		this.mActionTrainingMonster[id]++;
	}

	public void ActionDeleteProducting(int id)
	{
		if (!this.mActionDeleteProducting.ContainsKey(id))
		{
			this.mActionDeleteProducting.Add(id, 0);
		}
		this.mActionDeleteProducting[id]++;
	}

	/// <summary>
	/// Joins list entries and counter triples with ";" and drops the final separator. For example,
	/// one list entry "7,120,2" plus a search count of 2 at level 5 gives "7,120,2;3,5,2". Triples
	/// within each dictionary follow that dictionary's enumeration order, and all-empty state gives
	/// "".
	/// </summary>
	public string GetRecordAction()
	{
		string text = string.Empty;
		foreach (string str in this.mRecordAction)
		{
			text = text + str + ";";
		}
		foreach (int num in this.mActionSearchEnemy.Keys)
		{
			text = string.Concat(new object[]
			{
				text,
				3,
				",",
				num,
				",",
				this.mActionSearchEnemy[num],
				";"
			});
		}
		foreach (int num2 in this.mActionTrainingMonster.Keys)
		{
			text = string.Concat(new object[]
			{
				text,
				1,
				",",
				num2,
				",",
				this.mActionTrainingMonster[num2],
				";"
			});
		}
		foreach (int num3 in this.mActionDeleteProducting.Keys)
		{
			text = string.Concat(new object[]
			{
				text,
				13,
				",",
				num3,
				",",
				this.mActionDeleteProducting[num3],
				";"
			});
		}
		if (text.Length > 0)
		{
			text = text.Substring(0, text.Length - 1);
		}
		return text;
	}

	/// <summary>
	/// Empties the list and all three counters; GetRecordAction returns "" until new actions
	/// arrive.
	/// </summary>
	public void ClearRecordAction()
	{
		this.mRecordAction.Clear();
		this.mActionSearchEnemy.Clear();
		this.mActionTrainingMonster.Clear();
		this.mActionDeleteProducting.Clear();
	}

	/// <summary>
	/// Saves upgrading building ids as "id,id," and training monsters as "type,count;type,count" in
	/// LocalSaved for LoadUpgradeBuildings.
	/// </summary>
	public void SaveUpgradeBuildings()
	{
		if (this.PlayerTown != null && this.PlayerTown.Facilities != null)
		{
			string text = string.Empty;
			foreach (Facility facility in this.PlayerTown.Facilities.Values)
			{
				// Only facilities whose template case is Building are cast and checked.
				if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
				{
					Building building = (Building)facility;
					if (building.BuildingState == EBuildingState.Upgrade)
					{
						text = text + building.InstanceId + ",";
					}
				}
			}
			LocalSaved.Instance.UpgradeBuilding = text;
			LocalSaved.Instance.SavedFile();
		}
		if (this.PlayerTown != null)
		{
			string text2 = string.Empty;
			foreach (EMonsterType key in this.PlayerTown.Monsters.Keys)
			{
				text2 = text2 + (int)key + "," + this.PlayerTown.Monsters[key] + ";";
			}
			// An empty Monsters map writes nothing, so the stored TrainingMonster value stays as
			// it was.
			if (text2.Length > 0)
			{
				text2 = text2.Substring(0, text2.Length - 1);
				LocalSaved.Instance.TrainingMonster = text2;
				LocalSaved.Instance.SavedFile();
			}
		}
	}

	/// <summary>
	/// SetPlayerTown calls this with PlayerTown already set.
	/// </summary>
	public void LoadUpgradeBuildings()
	{
		string[] array = LocalSaved.Instance.UpgradeBuilding.Split(new char[]
		{
			','
		});
		// TryParse skips the empty piece after the trailing comma and any non-numeric text.
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			int num = 0;
			if (int.TryParse(text, out num))
			{
				Facility facilityByInstanceID = this.PlayerTown.GetFacilityByInstanceID(num);
				if (facilityByInstanceID != null)
				{
					Building building = (Building)facilityByInstanceID;
					// A saved id that is no longer upgrading gets the upgrade effect, and both
					// upgrade tasks get their points.
					if (building.BuildingState != EBuildingState.Upgrade)
					{
						Building.PlayBuildingUpgrade(facilityByInstanceID.FacilityTemplate.Tile, facilityByInstanceID.Position.position);
						GameApp.TaskSystem.AddPoint(ETaskType.UpgradeBuildingTo, (int)facilityByInstanceID.FacilityTemplate.BuildType, facilityByInstanceID.FacilityTemplate.Level);
						GameApp.TaskSystem.AddPoint(ETaskType.UpgradeBuildingCount, 0, 1);
					}
				}
			}
		}
		Dictionary<EMonsterType, int> trainingMonster = new Dictionary<EMonsterType, int>();
		if (LocalSaved.Instance.TrainingMonster.Length > 0)
		{
			string[] array3 = LocalSaved.Instance.TrainingMonster.Split(new char[]
			{
				';'
			});
			for (int j = 0; j < array3.Length; j++)
			{
				// Each piece must be "type,count"; a malformed piece makes int.Parse throw, and a
				// repeated type makes Add throw.
				string[] array4 = array3[j].Split(new char[]
				{
					','
				});
				trainingMonster.Add((EMonsterType)int.Parse(array4[0]), int.Parse(array4[1]));
			}
		}
		GameApp.TaskSystem.UpdateTrainingMonster(trainingMonster, this.PlayerTown);
	}

	/// <summary>
	/// Sends the purchase data for the server to verify; the SDK device id is added only on WP8.
	/// </summary>
	public void PayCheck(EPaymentType type, string tradeId, string signature, int templateId)
	{
		XTable xTable = new XTable();
		xTable["ProtoName", new object[0]] = "CS_PAYCHECK";
		xTable["AccountId", new object[0]] = GameApp.AccountSystem.mAccountId;
		if (Application.platform == RuntimePlatform.WP8Player)
		{
			xTable["WFKDeviceID", new object[0]] = BelroRio.SDKManager.Device.DeviceUniqueId;
		}
		xTable["Type", new object[0]] = (int)type;
		xTable["TradeInfo", new object[0]] = tradeId;
		xTable["Signature", new object[0]] = signature;
		xTable["ProductId", new object[0]] = templateId;
		GameApp.SendServerXtable(xTable);
	}

	/// <summary>
	/// Handles the verification reply for a purchase.
	/// </summary>
	public void OnSC_PayCheck(XTable msg)
	{
		// The received flag and the closed wait overlay come before the legality check, so they
		// also happen for a rejected trade.
		GameApp.Pay.mIsReceivePayCheck = true;
		GameApp.GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
		int result = msg.Int("Result", new object[0]);
		string tradeInfo = msg.String("TradeInfo", new object[0]);
		if (!GameApp.Pay.IsLegalTrade(tradeInfo))
		{
			Debug.Log("TradeNo Not Legal: " + tradeInfo);
			return;
		}
		// The trade number is cleared before the result is applied.
		GameApp.Pay.ClearTradeNo(tradeInfo);
		if (result == 1)
		{
			int crystalNumber = msg.Int("CrystalNumber", new object[0]);
			// ProductId comes back as a string holding the template id; the store product id is
			// read from that template.
			PayTemplate template = PayTemplate.GetTemplate(int.Parse(msg.String("ProductId", new object[0])));
			string productId = template.ProductId;
			int type = msg.Int("Type", new object[0]);
			GameApp.Pay.ConsumePurchase(productId);
			GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, crystalNumber, "IAP");
			Debug.Log("Add Pay!" + crystalNumber);
			GameApp.ActivitiesSystem.PayManager.PaySuccess(productId);
			// The matching first-pay product also grants CrystalReward, records the FirstPay
			// action with that reward and the type, and sets the offer's time left to 0.
			if (productId.Equals(GameApp.ActivitiesSystem.FirstPay.PayId))
			{
				GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, GameApp.ActivitiesSystem.FirstPay.CrystalReward, "special_offer");
				GameApp.GameWorld.AddRecordAction(ERecordAction.FirstPay, new object[]
				{
					GameApp.ActivitiesSystem.FirstPay.CrystalReward,
					type
				});
				GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft = 0f;
				Debug.Log("Add First Pay!" + GameApp.ActivitiesSystem.FirstPay.CrystalReward);
			}
			GameApp.GameGui.ExcuteEvent(EUiPanel.ShopCrystal);
			GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
			GA.API.Business.NewEvent("buy_product:" + productId, "USD", template.GAPrice);
			GameApp.GameGui.OpenUI(EUiPanel.WindowProductback, msg);
			// TradeInfo is base64; the decoded text (Encoding.Default) is used as the charge id,
			// and GAPrice divided by 100 is sent as the amount.
			byte[] bytes = Convert.FromBase64String(tradeInfo);
			tradeInfo = System.Text.Encoding.Default.GetString(bytes);
			TDGAVirtualCurrency.OnChargeRequest(tradeInfo, template.ProductId, template.GAPrice / 100f, "USD", template.Crystal, "GooglePlay");
			TDGAVirtualCurrency.OnChargeSuccess(tradeInfo);
		}
		else
		{
			GameApp.GameGui.OpenUI(EUiPanel.WindowProductback, msg);
		}
	}

	/// <summary>
	/// Builds a town from a fixed CS_Town with eight facilities and installs it as the player's
	/// town, with no server round trip.
	/// </summary>
	public void test()
	{
		CS_Town cs_Town = new CS_Town();
		cs_Town.CastleLevel = 1;
		cs_Town.CrystalNumber = (SecureInt)100;
		cs_Town.NickName = "dda";
		cs_Town.Experience = 50;
		cs_Town.Level = 1;
		cs_Town.PveInfoes = string.Empty;
		cs_Town.AchievementInfo = string.Empty;
		cs_Town.HeartNumber = (SecureInt)6;
		cs_Town.HeartStartTime = 0;
		cs_Town.Medal = (SecureInt)0;
		cs_Town.PlayerId = 100;
		CS_Town.FacilityInformation facilityInformation = new CS_Town.FacilityInformation();
		facilityInformation.RowPosition = 3;
		facilityInformation.ColumnPosition = 0;
		facilityInformation.TemplateId = 2;
		facilityInformation.Id = 1;
		facilityInformation.State = 1;
		CS_Town.ResourceInformation item = new CS_Town.ResourceInformation
		{
			ResourceType = 3,
			Number = 1000
		};
		CS_Town.ResourceInformation item2 = new CS_Town.ResourceInformation
		{
			ResourceType = 4,
			Number = 1000
		};
		facilityInformation.Resources.Add(item);
		facilityInformation.Resources.Add(item2);
		CS_Town.FacilityInformation facilityInformation2 = new CS_Town.FacilityInformation();
		facilityInformation2.RowPosition = 0;
		facilityInformation2.ColumnPosition = 0;
		facilityInformation2.TemplateId = 466;
		facilityInformation2.Id = 2;
		CS_Town.FacilityInformation facilityInformation3 = new CS_Town.FacilityInformation();
		facilityInformation3.RowPosition = 1;
		facilityInformation3.ColumnPosition = 4;
		facilityInformation3.TemplateId = 466;
		facilityInformation3.Id = 4;
		CS_Town.FacilityInformation facilityInformation4 = new CS_Town.FacilityInformation();
		facilityInformation4.RowPosition = 2;
		facilityInformation4.ColumnPosition = 0;
		facilityInformation4.TemplateId = 466;
		facilityInformation4.Id = 5;
		CS_Town.FacilityInformation facilityInformation5 = new CS_Town.FacilityInformation();
		facilityInformation5.RowPosition = 3;
		facilityInformation5.ColumnPosition = 4;
		facilityInformation5.TemplateId = 466;
		facilityInformation5.Id = 6;
		CS_Town.FacilityInformation facilityInformation6 = new CS_Town.FacilityInformation();
		facilityInformation6.RowPosition = 1;
		facilityInformation6.ColumnPosition = 1;
		facilityInformation6.TemplateId = 107;
		facilityInformation6.Id = 7;
		facilityInformation6.State = 1;
		CS_Town.FacilityInformation facilityInformation7 = new CS_Town.FacilityInformation();
		facilityInformation7.RowPosition = 0;
		facilityInformation7.ColumnPosition = 1;
		facilityInformation7.TemplateId = 23;
		facilityInformation7.State = 1;
		facilityInformation7.Id = 8;
		CS_Town.FacilityInformation facilityInformation8 = new CS_Town.FacilityInformation();
		facilityInformation8.RowPosition = 0;
		facilityInformation8.ColumnPosition = 3;
		facilityInformation8.TemplateId = 44;
		facilityInformation8.State = 1;
		facilityInformation8.Id = 10;
		cs_Town.Facilities.Add(facilityInformation);
		cs_Town.Facilities.Add(facilityInformation2);
		cs_Town.Facilities.Add(facilityInformation3);
		cs_Town.Facilities.Add(facilityInformation4);
		cs_Town.Facilities.Add(facilityInformation5);
		cs_Town.Facilities.Add(facilityInformation6);
		cs_Town.Facilities.Add(facilityInformation7);
		cs_Town.Facilities.Add(facilityInformation8);
		Town town = new Town();
		town.LoadTownInfo(cs_Town);
		GameApp.GameWorld.SetPlayerTown(town);
		GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
	}

	/// <summary>
	/// Levels 1 to 4 map to Blood1 to Blood4; any other level falls back to Gold.
	/// </summary>
	public static ECurrencyType BloodLevel(int level)
	{
		switch (level)
		{
		case 1:
			return ECurrencyType.Blood1;
		case 2:
			return ECurrencyType.Blood2;
		case 3:
			return ECurrencyType.Blood3;
		case 4:
			return ECurrencyType.Blood4;
		default:
			return ECurrencyType.Gold;
		}
	}

	/// <summary>
	/// Whole minutes are rounded up, raised to 0.78, scaled by about 0.9 and rounded up again. For
	/// example, 600 s gives 10 minutes, 10^0.78 ≈ 6.03, times 0.9 ≈ 5.42, so 6 crystals. 30 s gives
	/// 1 crystal, and 0 or less gives 0.
	/// </summary>
	public static int TimeCostCrystal(float timeSecend)
	{
		if (timeSecend < 0f)
		{
			timeSecend = 0f;
		}
		return (int)Math.Ceiling(0.8999999761581421 * Math.Pow(Math.Ceiling((double)(timeSecend / 60f)), 0.78));
	}

	/// <summary>
	/// Delegates to the function named ResourcePurchase; its result must be a boxed double, which
	/// is truncated to int.
	/// </summary>
	public static int ResourceCostCrystal(int resource)
	{
		double num = (double)GameApp.InvokeFunction("ResourcePurchase", new object[]
		{
			resource
		});
		return (int)num;
	}

	/// <summary>
	/// Levels missing from UserTemplate give 0.
	/// </summary>
	public static int GetExpMaxByLevelUp(int level)
	{
		if (UserTemplate.msTemplates.ContainsKey(level))
		{
			return UserTemplate.msTemplates[level].Experience;
		}
		return 0;
	}

	/// <summary>
	/// Checks the current town, not the player's town; currency types other than Crystal, Gold and
	/// Meat always pass.
	/// </summary>
	public static bool IsEnoughResouce(ECurrencyType currencyType, int price)
	{
		Town currentTown = GameApp.GameWorld.CurrentTown;
		switch (currencyType)
		{
		case ECurrencyType.Crystal:
			if ((int)currentTown.CrystalNumber < price)
			{
				return false;
			}
			break;
		case ECurrencyType.Gold:
			if ((int)currentTown.GoldStockTotal < price)
			{
				return false;
			}
			break;
		case ECurrencyType.Meat:
			if ((int)currentTown.MeatStockTotal < price)
			{
				return false;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Negative input is treated as 0. Shows only the two largest units starting from the largest
	/// non-zero one (day and hour, hour and minute, or minute and second), and shows seconds alone
	/// when under a minute, with unit words from the game tips.
	/// </summary>
	public static string GetTimeString(int leftTime)
	{
		if (leftTime < 0)
		{
			leftTime = 0;
		}
		int days = leftTime / CommonSettings.SecondByOneDay;
		int hours = (leftTime - days * CommonSettings.SecondByOneDay) / CommonSettings.SecondByOneHour;
		int minutes = (leftTime - days * CommonSettings.SecondByOneDay - hours * CommonSettings.SecondByOneHour) / CommonSettings.SecondByOneMinute;
		int seconds = leftTime - days * CommonSettings.SecondByOneDay - hours * CommonSettings.SecondByOneHour - minutes * CommonSettings.SecondByOneMinute;
		if (days > 0)
		{
			return string.Concat(new object[]
			{
				days,
				GameApp.GetGameTip(EGameTip.DateDay.ToString()),
				hours,
				GameApp.GetGameTip(EGameTip.DateHour.ToString())
			});
		}
		if (hours > 0)
		{
			return string.Concat(new object[]
			{
				hours,
				GameApp.GetGameTip(EGameTip.DateHour.ToString()),
				minutes,
				GameApp.GetGameTip(EGameTip.DateMinute.ToString())
			});
		}
		if (minutes > 0)
		{
			return string.Concat(new object[]
			{
				minutes,
				GameApp.GetGameTip(EGameTip.DateMinute.ToString()),
				seconds,
				GameApp.GetGameTip(EGameTip.DateSecond.ToString())
			});
		}
		return seconds + GameApp.GetGameTip(EGameTip.DateSecond.ToString());
	}

	public static MonsterTemplate GetMonsterTemplateByType(EMonsterType type)
	{
		return GameWorld.GetMonsterTemplateByType(type, GameApp.GameWorld.CurrentTown);
	}

	/// <summary>
	/// Level is the laboratory research level for the type, 1 when none is recorded, and capped at
	/// the template count; for example, research level 7 with 5 templates gives level 5. Looking up
	/// a type or level absent from MonsterDic throws.
	/// </summary>
	public static MonsterTemplate GetMonsterTemplateByType(EMonsterType type, Town town)
	{
		Laboratory laboratory = town.Laboratory;
		Dictionary<EMonsterType, int> dictionary = (laboratory != null) ? laboratory.ResearchMonster : null;
		int level = 1;
		if (dictionary != null && dictionary.ContainsKey(type))
		{
			level = dictionary[type];
		}
		if (level > MonsterTemplate.MonsterDic[type].Count)
		{
			level = MonsterTemplate.MonsterDic[type].Count;
		}
		return MonsterTemplate.MonsterDic[type][level];
	}

	public static MonsterTemplate GetHeroTemplateByType(EHeroType type)
	{
		// Always returns the level-1 template.
		return MonsterTemplate.HeroDic[type][1];
	}

	/// <summary>
	/// Level comes from laboratory research and defaults to 1.
	/// </summary>
	public static MagicTemplate GetMagicTemplateByType(EMagicType type, Town town)
	{
		Laboratory laboratory = town.Laboratory;
		Dictionary<EMagicType, int> dictionary = (laboratory != null) ? laboratory.ResearchMagic : null;
		int level = 1;
		if (dictionary != null && dictionary.ContainsKey(type))
		{
			level = dictionary[type];
		}
		return MagicTemplate.MagicDic[type][level];
	}

	/// <summary>
	/// Medal changes for attacker (a) and defender (f), using the Elo expected-score curve with a
	/// 400 scale. The winner can gain up to 48 and the loser loses up to ceil(attacker medals /
	/// 25), both scaled by stars/3, while 0 stars means a defender win at full scale. For example,
	/// with 1000 medals each and 3 stars: gain 48 × 0.5 = 24, loss cap 40, loss ceil(40 / 2) = 20,
	/// so +24 and -20; with 1 star, +8 and -7.
	/// </summary>
	public static void MedalCount(int star, int aMedalNumber, int fMedalNumber, out int aMedal, out int fMedal)
	{
		aMedal = 0;
		fMedal = 0;
		int maxGain = 48;
		// The loss cap comes from the attacker's medals in both outcomes.
		int lossCap = (int)Math.Ceiling((double)((float)aMedalNumber / 25f));
		float starFactor = (star == 0) ? 1f : ((float)star / 3f);
		int defenderLead = fMedalNumber - aMedalNumber;
		int attackerLead = aMedalNumber - fMedalNumber;
		if (star > 0)
		{
			aMedal = (int)Math.Ceiling((double)((float)maxGain) * (1.0 - 1.0 / (1.0 + Math.Pow(10.0, (double)((float)defenderLead / 400f)))) * (double)starFactor);
			fMedal = -(int)Math.Ceiling((double)lossCap / (1.0 + Math.Pow(10.0, (double)((float)attackerLead / 400f))) * (double)starFactor);
		}
		else
		{
			aMedal = -(int)Math.Ceiling((double)lossCap / (1.0 + Math.Pow(10.0, (double)((float)defenderLead / 400f))) * (double)starFactor);
			fMedal = (int)Math.Ceiling((double)((float)maxGain) * (1.0 - 1.0 / (1.0 + Math.Pow(10.0, (double)((float)attackerLead / 400f)))) * (double)starFactor);
		}
	}

	public static int FindMachCost(int palaceLevel)
	{
		return 50 * palaceLevel;
	}

	public static int GetFBLikeCrystal()
	{
		double num = (double)GameApp.InvokeFunction("LikeFBCrystal", new object[0]);
		return (int)num;
	}

	/// <summary>
	/// Two per step including level 0, plus any buff bonus; for example, 4 gives 10 plus the bonus.
	/// </summary>
	public static int GetPointMax(int pointMax)
	{
		int num = (pointMax + 1) * 2;
		return num + BufferManager.GetInstance().GetResValue_ManaMaxNum();
	}

	public static int GetPointRecoverTime()
	{
		double num = (double)GameApp.InvokeFunction("PointRecoverTime", new object[0]);
		return (int)num;
	}

	/// <summary>
	/// Returns true on the first call of each UTC calendar day and saves that date, so later calls
	/// that day return false.
	/// </summary>
	public static bool EveryDayCallBack()
	{
		string text = DateTime.UtcNow.ToString("yyyy-MM-dd");
		if (LocalSaved.Instance.EveryDayCallBack.Equals(text))
		{
			return false;
		}
		LocalSaved.Instance.EveryDayCallBack = text;
		LocalSaved.Instance.SavedFile();
		return true;
	}

	public static string NameTransform(string name)
	{
		return name;
	}

	/// <summary>
	/// Amounts of a pending daily medal gift.
	/// </summary>
	public class Daily
	{
		public int mGold;

		public int mMeat;

		public int mCrystal;

		public int mMedal;
	}
}
