/// <summary>
/// 游戏中的固定配置信息
/// </summary>
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Holds the game's fixed settings: constant file, prefab, layer, timing and server values, plus
/// static fields for battle, camera and control values that other code can overwrite at runtime. A
/// few helpers build asset bundle paths and file URIs and parse numeric strings from config files.
/// Each config table is loaded through GameApp.LoadConfigTable on the first read of its property
/// and cached in a private static field. Later reads return that same cached object.
/// </summary>
public class CommonSettings
{
    #region 点击点路径
    public const string ConfigLua = "Config.dat";
    //lua提示表
    public const string GameTipsLuaTable = "GameTips";
    //语言字符文件路径
    public const string LanguageLua = "Language.dat";
    /// <summary>
    /// 账号文件路劲
    /// </summary>
    public const string AccountFile = "Account/AccountInfo.data";
    public const string GAFile = "Account/GA.data";
    /// <summary>
    /// 每 5 帧发送一次自己的坐标信息
    /// </summary>
    public const int SendPlayerInfoToServerFrame = 5;
    //NGUI图集路径
    public const string NGUIAtlasPath = "Gui/Atlases/";
    public const float RayDistance = 1000f;
    public const float PopDepth = -450F;
    public const float CameraPositionX = 30;
    public const float CameraPositionY = 10;
    /// <summary>
    /// Unlike the constants around it, this is a mutable static, so any code can switch it at
    /// runtime.
    /// </summary>
    public static bool IsStartDamageCount = true;

    #endregion
    #region 场景
    #region 场景资源
    //背景速度系数
    public const float BackGround2XTrance = 0.2f;
    public const float BackGround2ZTrance = 0.2f;
    public const float BackGround3XTrance = 0.3f;
    public const float BackGround3ZTrance = 0.3f;
    public const float SkyXTrance = 0.5f;
    public const float SkyZTrance = 0.5f;
    //合并颜色Shader
    public const string SharderColorMix = "Castle/ColorMix";
    //服务器IP地址 域名
    public const string IP = "203.0.113.10";
    public const string DomainName = "server.example";
    public const int Port = 9320;
    public const string ProtoName = "ProtoName";
    public const int TimeOutTime = 60;//超时检测，检测多少秒无任何数据
    public const int TimeOutCount = 4;//超时检测，超时检测次数
    public const string GameConfig = "GameConfig/";//游戏配置信息路径
    public const string DataSheetExtention = ".datasheet";//数据表文件后缀
    public const int TimeoutPeriod = 300;//超时检测时间  5分钟无数据断开服务器
    //一天的总秒数
    public const int SecondByOneDay = 3600 * 24;
    //一小时的总秒数
    public const int SecondByOneHour = 3600;
    //一分钟的总秒数
    public const int SecondByOneMinute = 60;
    //预制对象路径
    public const string PrefabStair = "Facilities/Castle/Prefabs/Staircase1";
    public const string PrefabStairTop = "Facilities/Castle/Prefabs/Staircase2";
    public const string PrefabTown = "Facilities/Castle/Prefabs/Castle";
    public const string PrefabBackground = "Facilities/Background/Prefabs/Background";
    public const string PrefabStar = "Facilities/Background/Prefabs/Star1";
    public const string PrefabDoor = "Facilities/Castle/Prefabs/Bigdoor1";
    public const string PrefabFog = "Facilities/Background/Prefabs/Fog2";
    public const string PrefabCloud = "Facilities/Background/Prefabs/Cloud3";
    public const string PrefabSand = "Facilities/Background/Prefabs/Sand3";
    //额外围墙的层数，正中间的一层右边和下边要有额外的墙，铺满一个标准样板房的空间
    public const int ExteriorWallRows = 3;
    //预制体长宽高
    public const int PrefabWallHight = 10;
    public const int PrefabFloorHight = 4;
    public const int PerfabExteriorWallHight = 4;
    //Unity layer
    public const int LayerFacility = 8;
    public const int LayerWall = 9;
    public const string PalaceRoofName = "Roof";
    //房间之间的间隙
    public const float RoomMargin = 0.5f;
    public const string AssetbundleSceneFileExtention = ".unity3d";
    public const string AssetbundleFileExtention = ".assetbundle";
    #endregion 场景资源
    #region 游戏逻辑
    //游戏世界显示时间
    public const int GameWorldPresentTime = 3;//3秒
    //怪物再路线上的位置 z
    public static float MonsterPosz { get { MosterPosz++; if (MosterPosz >= 250.0f) { MosterPosz = 50.0f; } return MosterPosz; } set { MosterPosz = value; } }
    /// <summary>
    /// Backing field for MonsterPosz. Every read of MonsterPosz adds 1 to it before returning, so
    /// reading has a side effect. Starting from 50, reads return 51, 52, … 249. The next read
    /// reaches 250, which resets it to 50, so the cycle repeats. The setter stores any value
    /// without a range check. After setting 300, the next read gives 301, which is at least 250, so
    /// it returns 50.
    /// </summary>
    private static float MosterPosz = 50.0f;

    public const int MineShowCollectPanelFrame = 100;
    public const int MineShowCollectPanelMin = 100;

    //地面的高度
    public const float RoomGroundPointHight = 3.8f;
    public const float RoomGroundPointHightMax = 3.8f;
    public const float RoomGroundPointZDeepMin = 1f;
    public const float RoomGroundPointZDeepMax = 10f;

    public const float CancelUpGradePersent = 0.5f;
    //一晶水资源等于的金币
    public const int OneCrystalResouce = 100;
    public const int RefreshHeroRecruitTime = 60;
    public const int RefreshHeroInnateSkill = 60;

    public const int RefreshResetTechnology = 60;

    public const int MailMaxNumber = 40;
    public const int DailyQuestLevel = 3;
    #endregion 游戏逻辑
    #endregion 场景
    #region 战斗
    //更新时间
    public const float UpdateTime = 0.5f;
    public const int HeartMax = 5;
    public const float HeartTime = 1200f;
    public const int FindMachCost = 50;
    public const float ZDepthBullet = -350f;
    public const float ZDepthBulletHit = -360f;
    public const float AttackForceScale = 1f;

    /// <summary>
    /// These trap and building damage values are mutable statics that start at 0, so any read
    /// before they are assigned returns 0.
    /// </summary>
    public static int CanonDamage = 0;//加农炮
    public static int RollingStoneDamage = 0;//滚石机
    public static int SpikeTrapDamage = 0;//尖刺陷阱
    public static int SwingingMaceDamage = 0;//摆锤陷阱

    public static int CircularSawDamage = 0;//圆锯陷阱
    public static int GuillotineDamage = 0;//断头机

    public static int SentryRoomDamage = 0;//哨塔
    public static int AutoballistaDamage = 0;//自动弩车
    public static int BoomBarrelDamage = 0;//轰天桶

    public static int MagicDamage = 0;//魔眼
    //溅射范围
    public static int SplashRange = 0;
    public static float SplashDamagePercent = 0.0f;
    /// <summary>
    /// 是否摧毁所有的建筑
    /// </summary>
    public static bool DestoryAllBuildings = false;

    public static bool Pause = false;

    public static int ReplayAttackSprite = 1;
    public static int ReplayDefenceSprite = 1;
    #endregion
    #region 主控
    //资源config路径
    public static string AssetConfigRoot { get { return ""; } }
    //lua文件目录
    public static string AssetLuafilRoot { get { return ""; } }

    //assetBundle资源路径
    public static string AssetBundleRoot { get { return "AssetBundles/Android/"; } }
    /// <summary>
    /// From here on, the values are plain static fields rather than constants, so they can be tuned
    /// at runtime.
    /// </summary>
    public static float FpsOptimizationValue = 18;//帧率优化值
    public static float DeathFadeTime = 5f;//怪物死亡渐隐时间
    public static float MoveSpeedRandomMin = 1.0f;//行走速度最小值
    public static float MoveSpeedRandomMax = 1.0f;//行走速度最大值
    public static int BattleTimeReady = 30;//战斗准备时间
    /// <summary>
    /// 3 * 60 evaluates to 180.
    /// </summary>
    public static int BattleTimeFight = 3 * 60;//战斗进行时间

    //房间起始高度
    public static float RoomHeight = 14f;
    //地基高度
    public static float FloorBaseHeight = 3f;
    #endregion 主控

    #region 摄像机
    /// <summary>
    /// Camera bounds; with these defaults, Left is below Right and Down is below Up.
    /// </summary>
    public static float CameraRange_Left = -51f;
    public static float CameraRange_Right = 71f;
    public static float CameraRange_Up = 40f;
    public static float CameraRange_Down = -125f;
    #endregion


#region 方法
    /// <summary>
    /// Joins the Android bundle root, the given name and the .assetbundle extension, so "hero"
    /// becomes "AssetBundles/Android/hero.assetbundle". The scene extension .unity3d is not used
    /// here.
    /// </summary>
    public static string GetAssetBundleFilePath(string filePathName)
    {
        return AssetBundleRoot + filePathName + AssetbundleFileExtention;
    }
    /// <summary>
    /// 获取URI路劲
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string GetURIPath(string path)
    {
         return "file://" + path; 
    }
     /// <summary>
    /// lua文件转换为浮点类型 格式 -+,2,3,4,55.000
    /// </summary>
    /// <param name="floatStr">转换的字符串</param>
    /// <returns>转换后的浮点值</returns>
    public static float ToFloat(string floatStr)
    {
        // Walks the characters once. Digits before any separator build the integer part; digits
        // after a separator are added as fractions. A null string throws at floatStr.Length, and
        // an empty string returns 0.
        float f = 0;
        // floatSeat holds the index of the most recent '.' or ',', and -1 means none has been seen
        // yet.
        bool isPositive = true; int floatSeat = -1;
        for (int i = 0; i < floatStr.Length; i++)
        {
            // Each '.' or ',' moves floatSeat, so every later digit is scaled by its distance from
            // the latest separator. A '-' anywhere makes the result negative, and '+' or any other
            // non-digit is skipped.
            if (floatStr[i] == '.' || floatStr[i] == ',') { floatSeat = i; continue;}
            else if (floatStr[i] == '-') { isPositive = false; continue; }
            else if (floatStr[i] < '0' || floatStr[i] > '9') {  continue; }
            // Subtracting 48, the code of '0', turns the character into its digit value.
            int value = floatStr[i] - 48;
            // Example "-12.5": '-' clears isPositive; '1' and '2' give f = 12; '.' sets floatSeat
            // = 3; '5' at index 4 adds 5 / 10^1 = 0.5, making 12.5; the result is -12.5.
            if (floatSeat == -1) { f *= 10; f += value; }
            else { f += (float)(value * 1 / Math.Pow(10, i - floatSeat)); }
        }
        if (!isPositive) { return -f; } return f;     
    }

    public static string ClientVer = "0.150125.001";//客户端版本_开发日期.开发序列

#endregion

#region 表
    /// <summary>
    /// Filled by reflection in LoadBoosPrice, so the table keys must match these public field
    /// names.
    /// </summary>
    public class BoostPrice
    {
        public BosstProperty DoubleExp;
    }
    /// <summary>
    /// Caches for the lazily loaded tables; each stays null until its property is first read.
    /// </summary>
    private static BoostPrice msBoostPrice;
    private static Dictionary<int, RecuitRequirement> msRecuitRequirement;
    private static Dictionary<int, TechlonogyPoint> msTechlonogyPoint;
    private static Dictionary<int, HeroEvolution> msHeroEvolutions;
    private static Dictionary<int, HeroPassiveSkill> msHeroPassiveSkill;

    public class BosstProperty
    {
        /// <summary>
        /// 价格
        /// </summary>
        public int price;
        public int time;
    }

    public class RecuitRequirement
    {
        public int level;
        public int capacity;
        public int number;
    }

    public class TechlonogyPoint
    {
        public int level;
        public int point;
    }

    public static BoostPrice mBoostPrice { get { if (msBoostPrice == null) { msBoostPrice = LoadBoosPrice(); } return msBoostPrice; } }
    /// <summary>
    /// For each key in the BoostPrice table, looks up a public field of that name on BoostPrice.
    /// The value's string form is parsed again as an XTable and mapped to BosstProperty. A key with
    /// no matching field makes GetField return null, and the SetValue call then fails.
    /// </summary>
    private static BoostPrice LoadBoosPrice()
    {
        XTable re = GameApp.LoadConfigTable(ELuaTableName.BoostPrice.ToString());
        BoostPrice Table = new BoostPrice();
        foreach (KeyValuePair<object, object> kvp in re.Nodes)
        {
            FieldInfo fieldInfo = Table.GetType().GetField(kvp.Key.ToString());
            object obj = kvp.Value;
            BosstProperty property = XTable.ParseString(obj.ToString()).ToObject<BosstProperty>();
            fieldInfo.SetValue(Table, property);
        }
        return Table;
    }
    /// <summary>
    /// datasheet worker
    /// </summary>
    public static Dictionary<int, RecuitRequirement> RecuitRequirements
    {
        get
        {
            if (msRecuitRequirement == null) LoadRecuitRequirement();
            return msRecuitRequirement;
        }
    }
    /// <summary>
    /// Assigns the cache before filling it. If a row fails to convert, the partly filled dictionary
    /// stays cached and later reads do not reload it. Rows are keyed by level, so a repeated level
    /// makes Dictionary.Add throw.
    /// </summary>
    private static void LoadRecuitRequirement()
    {
        msRecuitRequirement = new Dictionary<int, RecuitRequirement>();
        XTable re = GameApp.LoadConfigTable(ELuaTableName.RecuitRequirement.ToString());
        // Each value of the loaded table must itself be an XTable; otherwise the foreach cast
        // throws.
        foreach (XTable xTable in re.Values)
        {
            RecuitRequirement requirement = xTable.ToObject<RecuitRequirement>();
            msRecuitRequirement.Add(requirement.level, requirement);
        }
    }
    public static Dictionary<int, TechlonogyPoint> mTechlonogyPoint
    {
        get
        {
            if (msTechlonogyPoint == null) LoadTechlonogyPoint();
            return msTechlonogyPoint;
        }
    }
    /// <summary>
    /// Same pattern as LoadRecuitRequirement: rows are keyed by level, and duplicates make Add
    /// throw.
    /// </summary>
    private static void LoadTechlonogyPoint()
    {
        msTechlonogyPoint = new Dictionary<int, TechlonogyPoint>();
        XTable re = GameApp.LoadConfigTable(ELuaTableName.TechlonogyPoint.ToString());
        foreach (XTable xTable in re.Values)
        {
            TechlonogyPoint requirement = xTable.ToObject<TechlonogyPoint>();
            msTechlonogyPoint.Add(requirement.level, requirement);
        }
    }
    public static Dictionary<int, HeroEvolution> HeroEvolutions
    {
        get
        {
            if (msHeroEvolutions == null) LoadHeroEvolution();
            return msHeroEvolutions;
        }
    }
    /// <summary>
    /// Runs in two passes: first every row is keyed by Star, then entries are marked. The second
    /// pass needs the full dictionary, because the table's row order is not relied on.
    /// </summary>
    private static void LoadHeroEvolution()
    {
        msHeroEvolutions = new Dictionary<int, HeroEvolution>();
        XTable re = GameApp.LoadConfigTable(ELuaTableName.HeroEvolution.ToString());
        foreach (XTable xTable in re.Values)
        {
            HeroEvolution requirement = xTable.ToObject<HeroEvolution>();
            msHeroEvolutions.Add(requirement.Star, requirement);
        }

        foreach (HeroEvolution item in msHeroEvolutions.Values)
        {
            // An entry is marked as able to evolve only if the next star exists. With stars 1, 2
            // and 3, stars 1 and 2 are set to true, and star 3 is left unchanged.
            if (msHeroEvolutions.ContainsKey(item.Star + 1))
            {
                item.IsCanEvolution = true;
            }
        }
    }

    public static Dictionary<int, HeroPassiveSkill> HeroPassiveSkills
    {
        get
        {
            if (msHeroPassiveSkill == null) LoadHeroPassiveSkill();
            return msHeroPassiveSkill;
        }
    }
    /// <summary>
    /// Rows are keyed by Level, and a duplicate Level makes Add throw.
    /// </summary>
    private static void LoadHeroPassiveSkill()
    {
        msHeroPassiveSkill = new Dictionary<int, HeroPassiveSkill>();
        XTable re = GameApp.LoadConfigTable(ELuaTableName.HeroPassiveSkill.ToString());
        foreach (XTable xTable in re.Values)
        {
            HeroPassiveSkill requirement = xTable.ToObject<HeroPassiveSkill>();
            msHeroPassiveSkill.Add(requirement.Level, requirement);
        }
    }

    /// <summary>
    /// Stores percentages as whole numbers; the f_ properties turn them into fractions.
    /// </summary>
    public class SpiritEffect
    {
        public int Time;
        public int ActiveSkill;
        public int PassiveSkill;
        public int Hp;
        public int Damage;

        /// <summary>
        /// Divides by 100.0f so the result is a float, for example 25 becomes 0.25. Plain integer
        /// division would give 0.
        /// </summary>
        public float f_ActiveSkill { get { return ActiveSkill / 100.0f; } }
        public float f_PassiveSkill { get { return PassiveSkill / 100.0f; } }
        public float f_Hp { get { return Hp / 100.0f; } }
        public float f_Damage { get { return Damage / 100.0f; } }
    }
    private static SpiritEffect msSpiritEffect;
    public static SpiritEffect SpiritEffects
    {
        // The whole SpiriteEffect table maps to one object rather than a dictionary of rows.
        get { if (msSpiritEffect == null) msSpiritEffect = GameApp.LoadConfigTable(ELuaTableName.SpiriteEffect.ToString()).ToObject<SpiritEffect>(); return msSpiritEffect; }
    }

    public class MineEfficiency
    {
        public int Floor;
        public int Efficiency;
        /// <summary>
        /// Not read from the table as such: LoadMineEfficiency sets it from Efficiency after
        /// conversion, overwriting any value the table held.
        /// </summary>
        public float EfficiencyFloat;
    }
    private static Dictionary<int, MineEfficiency> mMineEfficiency;
    public static Dictionary<int, MineEfficiency> MineEfficiencys
    {
        get
        {
            if (mMineEfficiency == null) { LoadMineEfficiency(); }
            return mMineEfficiency;
        }
    }
    private static void LoadMineEfficiency()
    {
        mMineEfficiency = new Dictionary<int, MineEfficiency>();
        XTable re = GameApp.LoadConfigTable(ELuaTableName.MineEfficiency.ToString());
        foreach (XTable item in re.Values)
        {
            MineEfficiency table = item.ToObject<MineEfficiency>();
            // Converts the percentage to a factor, for example 150 becomes 1.5.
            table.EfficiencyFloat = table.Efficiency / 100.0f;
            // Rows are keyed by Floor, and a repeated Floor makes Add throw.
            mMineEfficiency.Add(table.Floor, table);
        }

    }

#endregion
}
