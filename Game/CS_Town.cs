using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Town save data sent to and received from the server. It holds no logic: every member is stored
/// and returned as given, with no checks.
/// </summary>
public class CS_Town
{
	/// <summary>
	/// The list fields are readonly and have no setters, so callers change their contents in place
	/// and the list objects are never replaced.
	/// </summary>
	readonly List<FacilityInformation> _Facilities = new List<FacilityInformation>();
	int _CastleLevel;
	string _NickName = string.Empty;
	/// <summary>
	/// Currency-like counts use SecureInt and start at an explicit zero cast to SecureInt. The
	/// other ints start at the language default of 0, and the strings start as null, except
	/// _NickName, which starts empty.
	/// </summary>
	SecureInt _CrystalNumber = (SecureInt)0;
	int _Experience;
	int _Level;
	string _PveInfoes;
	string _AchievementInfo;
	SecureInt _HeartNumber = (SecureInt)0;
	/// <summary>
	/// The *StartTime fields are plain ints. Barracks sets ProduceStartTime from
	/// GameApp.GameSystemTime, so that field is on the same clock.
	/// </summary>
	int _HeartStartTime;
	SecureInt _Medal = (SecureInt)0;
	int _PlayerId;
	readonly List<MonsterInformation> _Monsters = new List<MonsterInformation>();
	string _GraveStone;
	int _ProtectStartTime;
	int _ProtectTime;
	string _DailyQuest;
	string _PrivateInfo;
	SecureInt _Blood1 = (SecureInt)0;
	SecureInt _Blood2 = (SecureInt)0;
	SecureInt _Blood3 = (SecureInt)0;
	SecureInt _Blood4 = (SecureInt)0;
	SecureInt _Spirit = (SecureInt)0;
	string _CastleStyle;
	string _TaskInfo;
	readonly List<HeroInformation> _Heroes = new List<HeroInformation>();
	
	
	
	/// <summary>
	/// Gets the facilities.
	/// </summary>
	/// <value>
	/// The facilities.
	/// </value>
	public List<FacilityInformation> Facilities {
		get {
			return _Facilities;
		}
	}

	/// <summary>
	/// Gets or sets the castle.
	/// </summary>
	/// <value>The castle.</value>
	public int CastleLevel {
		get {
			return this._CastleLevel;
		}
		set {
			this._CastleLevel = value;
		}
	}

	/// <summary>
	/// Gets or sets the name of the nick.
	/// </summary>
	/// <value>The name of the nick.</value>
	public string NickName {
		get {
			return this._NickName;
		}
		set {
			this._NickName = value;
		}
	}

	/// <summary>
	/// Gets or sets the crystal number.
	/// </summary>
	/// <value>The crystal number.</value>
	public SecureInt CrystalNumber {
		get {
			return this._CrystalNumber;
		}
		set {
			this._CrystalNumber = value;
		}
	}

	/// <summary>
	/// Gets or sets the experience.
	/// </summary>
	/// <value>
	/// The experience.
	/// </value>
	public int Experience {
		get {
			return this._Experience;
		}
		set {
			this._Experience = value;
		}
	}

	/// <summary>
	/// Gets or sets the level.
	/// </summary>
	/// <value>
	/// The level.
	/// </value>
	public int Level {
		get {
			return this._Level;
		}
		set {
			this._Level = value;
		}
	}

	/// <summary>
	/// Gets or sets the pve info.
	/// </summary>
	/// <value>
	/// The pve info.
	/// </value>
	public string PveInfoes {
		get {
			return this._PveInfoes;
		}
		set {
			this._PveInfoes = value;
		}
	}

	/// <summary>
	/// Gets or sets the achievement info.
	/// </summary>
	/// <value>
	/// The achievement info.
	/// </value>
	public string AchievementInfo {
		get {
			return this._AchievementInfo;
		}
		set {
			this._AchievementInfo = value;
		}
	}

	/// <summary>
	/// Gets or sets the heart number.
	/// </summary>
	/// <value>
	/// The heart number.
	/// </value>
	public SecureInt HeartNumber {
		get {
			return this._HeartNumber;
		}
		set {
			this._HeartNumber = value;
		}
	}

	/// <summary>
	/// Gets or sets the heart start time.
	/// </summary>
	/// <value>
	/// The heart start time.
	/// </value>
	public int HeartStartTime {
		get {
			return this._HeartStartTime;
		}
		set {
			this._HeartStartTime = value;
		}
	}

	/// <summary>
	/// Gets or sets the medal.
	/// </summary>
	/// <value>
	/// The medal.
	/// </value>
	public SecureInt Medal {
		get {
			return this._Medal;
		}
		set {
			this._Medal = value;
		}
	}

	/// <summary>
	/// Gets or sets the player id.
	/// </summary>
	/// <value>
	/// The player id.
	/// </value>
	public int PlayerId {
		get {
			return this._PlayerId;
		}
		set {
			this._PlayerId = value;
		}
	}

	/// <summary>
	/// Gets the monsters.
	/// </summary>
	/// <value>
	/// The monsters.
	/// </value>
	public List<MonsterInformation> Monsters {
		get {
			return _Monsters;
		}
	}

	/// <summary>
	/// Gets or sets the grave stone.
	/// </summary>
	/// <value>
	/// The grave stone.
	/// </value>
	public string GraveStone {
		get {
			return this._GraveStone;
		}
		set {
			this._GraveStone = value;
		}
	}

	/// <summary>
	/// Gets or sets the protect start time.
	/// </summary>
	/// <value>
	/// The protect start time.
	/// </value>
	public int ProtectStartTime {
		get {
			return this._ProtectStartTime;
		}
		set {
			this._ProtectStartTime = value;
		}
	}

	/// <summary>
	/// Gets or sets the protect time.
	/// </summary>
	/// <value>
	/// The protect time.
	/// </value>
	public int ProtectTime {
		get {
			return this._ProtectTime;
		}
		set {
			this._ProtectTime = value;
		}
	}

	/// <summary>
	/// Gets or sets the daily quest.
	/// </summary>
	/// <value>
	/// The daily quest.
	/// </value>
	public string DailyQuest {
		get {
			return this._DailyQuest;
		}
		set {
			this._DailyQuest = value;
		}
	}

	/// <summary>
	/// Gets or sets the private info.
	/// </summary>
	/// <value>
	/// The private info.
	/// </value>
	public string PrivateInfo {
		get {
			return this._PrivateInfo;
		}
		set {
			this._PrivateInfo = value;
		}
	}

	public SecureInt Blood1 {
		get {
			return this._Blood1;
		}
		set {
			this._Blood1 = value;
		}
	}

	public SecureInt Blood2 {
		get {
			return this._Blood2;
		}
		set {
			this._Blood2 = value;
		}
	}

	public SecureInt Blood3 {
		get {
			return this._Blood3;
		}
		set {
			this._Blood3 = value;
		}
	}

	public SecureInt Blood4 {
		get {
			return this._Blood4;
		}
		set {
			this._Blood4 = value;
		}
	}

	public SecureInt Spirit {
		get {
			return this._Spirit;
		}
		set {
			this._Spirit = value;
		}
	}

	public string CastleStyle {
		get {
			return this._CastleStyle;
		}
		set {
			this._CastleStyle = value;
		}
	}

	public string TaskInfo {
		get {
			return this._TaskInfo;
		}
		set {
			this._TaskInfo = value;
		}
	}

	/// <summary>
	/// Gets the heroes.
	/// </summary>
	/// <value>
	/// The heroes.
	/// </value>
	public List<HeroInformation> Heroes {
		get {
			return _Heroes;
		}
	}

	/// <summary>
	/// One monster type and a count of that type. It is used both for monsters the town owns and
	/// for the barracks training queue.
	/// </summary>
	public class MonsterInformation
	{
		private int _MonsterType;

		/// <summary>
		/// Gets or sets the type of the monster.
		/// </summary>
		/// <value>
		/// The type of the monster.
		/// </value>
		public int MonsterType {
			get {
				return this._MonsterType;
			}
			set {
				this._MonsterType = value;
			}
		}

		/// <summary>
		/// In ProducingMonsters this is the number still queued for that type;
		/// Barracks.LoadBuildingInfo skips entries of 0 or below.
		/// </summary>
		private int _Number;

		/// <summary>
		/// Gets or sets the number.
		/// </summary>
		/// <value>
		/// The number.
		/// </value>
		public int Number {
			get {
				return this._Number;
			}
			set {
				this._Number = value;
			}
		}
	}

	/// <summary>
	/// A resource type together with an amount. The type is a raw int, and nothing here maps it to
	/// an enum.
	/// </summary>
	public class ResourceInformation
	{
		private int _ResourceType;

		/// <summary>
		/// Gets or sets the type of the resource.
		/// </summary>
		/// <value>
		/// The type of the resource.
		/// </value>
		public int ResourceType {
			get {
				return this._ResourceType;
			}
			set {
				this._ResourceType = value;
			}
		}

		private int _Number;

		/// <summary>
		/// Gets or sets the number.
		/// </summary>
		/// <value>
		/// The number.
		/// </value>
		public int Number {
			get {
				return this._Number;
			}
			set {
				this._Number = value;
			}
		}
	}

	/// <summary>
	/// A research entry made of three ints. No rule on how they relate is kept here.
	/// </summary>
	public class ResearchInformation
	{
		private int _TypeId;

		public int TypeId {
			get {
				return this._TypeId;
			}
			set {
				this._TypeId = value;
			}
		}

		private int _Level;

		public int Level {
			get {
				return this._Level;
			}
			set {
				this._Level = value;
			}
		}

		private int _TypeResearch;

		public int TypeResearch {
			get {
				return this._TypeResearch;
			}
			set {
				this._TypeResearch = value;
			}
		}
	}

	/// <summary>
	/// Per-hero save state. It carries several start times that are kept as raw ints.
	/// </summary>
	public class HeroInformation
	{
	
		private int _MonsterId;

		public int MonsterId {
			get {
				return this._MonsterId;
			}
			set {
				this._MonsterId = value;
			}
		}

		private int _Experience;

		public int Experience {
			get {
				return this._Experience;
			}
			set {
				this._Experience = value;
			}
		}

		private string _PassiveSkill;

		public string PassiveSkill {
			get {
				return this._PassiveSkill;
			}
			set {
				this._PassiveSkill = value;
			}
		}
	
		private int _HpLife;

		public int HpLife {
			get {
				return this._HpLife;
			}
			set {
				this._HpLife = value;
			}
		}
	
		private int _TPassiveSkill;

		public int TPassiveSkill {
			get {
				return this._TPassiveSkill;
			}
			set {
				this._TPassiveSkill = value;
			}
		}
		
		
		private int _StarNumber;

		public int StarNumber {
			get {
				return this._StarNumber;
			}
			set {
				this._StarNumber = value;
			}
		}
	
		private int _EvolutionStartTime;

		public int EvolutionStartTime {
			get {
				return this._EvolutionStartTime;
			}
			set {
				this._EvolutionStartTime = value;
			}
		}

		private int _State;

		public int State {
			get {
				return this._State;
			}
			set {
				this._State = value;
			}
		}

		private int _SpiritStartTime;

		public int SpiritStartTime {
			get {
				return this._SpiritStartTime;
			}
			set {
				this._SpiritStartTime = value;
			}
		}
	
		private int _HpRecoverStartTime;

		public int HpRecoverStartTime {
			get {
				return this._HpRecoverStartTime;
			}
			set {
				this._HpRecoverStartTime = value;
			}
		}
	}

	/// <summary>
	/// Save state for one placed facility. It covers its grid position and the queues that belong
	/// to some facility kinds, such as training or research.
	/// </summary>
	public class FacilityInformation
	{
		private int _InstanceId;

		/// <summary>
		/// Gets or sets the instance id.
		/// </summary>
		/// <value>
		/// The instance id.
		/// </value>
		public int InstanceId {
			get {
				return this._InstanceId;
			}
			set {
				this._InstanceId = value;
			}
		}

		private int _Id;

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		public int Id {
			get {
				return this._Id;
			}
			set {
				this._Id = value;
			}
		}

		private int _TemplateId;

		/// <summary>
		/// Gets or sets the template id.
		/// </summary>
		/// <value>
		/// The template id.
		/// </value>
		public int TemplateId {
			get {
				return this._TemplateId;
			}
			set {
				this._TemplateId = value;
			}
		}

		private int _RowPosition;

		/// <summary>
		/// Gets or sets the row position.
		/// </summary>
		/// <value>
		/// The row position.
		/// </value>
		public int RowPosition {
			get {
				return this._RowPosition;
			}
			set {
				this._RowPosition = value;
			}
		}

		private int _ColumnPosition;

		/// <summary>
		/// Gets or sets the column position.
		/// </summary>
		/// <value>
		/// The column position.
		/// </value>
		public int ColumnPosition {
			get {
				return this._ColumnPosition;
			}
			set {
				this._ColumnPosition = value;
			}
		}

		private int _UpgradeStartTime;

		/// <summary>
		/// Gets or sets the upgrade start time.
		/// </summary>
		/// <value>
		/// The upgrade start time.
		/// </value>
		public int UpgradeStartTime {
			get {
				return this._UpgradeStartTime;
			}
			set {
				this._UpgradeStartTime = value;
			}
		}

		private readonly List<ResourceInformation> _Resources = new List<ResourceInformation>();

		/// <summary>
		/// Gets the resources.
		/// </summary>
		/// <value>
		/// The resources.
		/// </value>
		public List<ResourceInformation> Resources {
			get {
				return _Resources;
			}
		}

		private readonly List<MonsterInformation> _Monsters = new List<MonsterInformation>();

		/// <summary>
		/// Gets the monsters.
		/// </summary>
		/// <value>
		/// The monsters.
		/// </value>
		public List<MonsterInformation> Monsters {
			get {
				return _Monsters;
			}
		}

		private int _State;

		/// <summary>
		/// Gets or sets the state.
		/// </summary>
		/// <value>
		/// The state.
		/// </value>
		public int State {
			get {
				return this._State;
			}
			set {
				this._State = value;
			}
		}

		private int _HeroId;

		public int HeroId {
			get {
				return this._HeroId;
			}
			set {
				this._HeroId = value;
			}
		}

		/// <summary>
		/// The training queue in queue order, one entry per monster type; Barracks writes it back
		/// in ProductingList order.
		/// </summary>
		private readonly List<MonsterInformation> _ProducingMonsters = new List<MonsterInformation>();

		public List<MonsterInformation> ProducingMonsters {
			get {
				return _ProducingMonsters;
			}
		}

		private readonly List<ResearchInformation> _Researchs = new List<ResearchInformation>();

		public List<ResearchInformation> Researchs {
			get {
				return _Researchs;
			}
		}

		private int _PointNumber;

		public int PointNumber {
			get {
				return this._PointNumber;
			}
			set {
				this._PointNumber = value;
			}
		}

		private int _PointStartTime;

		public int PointStartTime {
			get {
				return this._PointStartTime;
			}
			set {
				this._PointStartTime = value;
			}
		}

		/// <summary>
		/// When the head of the training queue began, on the GameApp.GameSystemTime clock. With a
		/// queue head of EnlistTime 30 and 10 seconds left, Barracks stores the current time minus
		/// 20.
		/// </summary>
		private int _ProduceStartTime;

		public int ProduceStartTime {
			get {
				return this._ProduceStartTime;
			}
			set {
				this._ProduceStartTime = value;
			}
		}

		private int _AccelerateStartTime;

		public int AccelerateStartTime {
			get {
				return this._AccelerateStartTime;
			}
			set {
				this._AccelerateStartTime = value;
			}
		}
	
		/// <summary>
		/// Starts as an empty ResearchInformation rather than null, so readers do not need a null
		/// check unless a setter call puts one in.
		/// </summary>
		private ResearchInformation _Researching = new ResearchInformation ();

		public ResearchInformation Researching {
			get {
				return this._Researching;
			}
			set {
				this._Researching = value;
			}
		}

	}
}
