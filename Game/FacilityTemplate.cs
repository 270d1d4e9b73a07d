/*
 * Loads facility rows from a sheet string into the static msTemplates table, keyed by template id,
 * and serves them through GetTemplate and getter-only properties. LoadDataSheet empties the table,
 * reads each row by fixed column position and builds one instance per row with the long private
 * constructor, which is the only place the fields are assigned. Building rows are also grouped by
 * type and level in the static BuildingDic, which is built lazily on first access;
 * LevelMaxTemplate and LevelNextTemplate walk an upgrade chain through it, so the sheet has to be
 * loaded before anything touches BuildingDic. The FavoriteTarget and Aversive strings stay raw
 * until first read, then MonsterTemplate.ParseAttackFavor parses them and the result is cached on
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One facility row with 64 columns; buildings are also indexed by type and level through
/// BuildingDic.
/// </summary>
public class FacilityTemplate : IConfigTemplate
{
    /// <summary>
    /// The private parameterless constructor gives an empty instance whose only job is to let the
    /// instance overrides LoadDataSheet and Clear be called; the rows they produce live in the
    /// static msTemplates, not in this object.
    /// </summary>
    public static IConfigTemplate msInstance = new FacilityTemplate();
    /// <summary>
    /// Shared by every instance and filled only by LoadDataSheet; keys are the parsed column 0 ids,
    /// so each id maps to exactly one template.
    /// </summary>
    public static Dictionary<int, FacilityTemplate> msTemplates = new Dictionary<int, FacilityTemplate>();
    private int mTemplateID;

    public int TemplateID
    {
        get { return mTemplateID; }
    }
    /// <summary>
    /// Casts the raw BuidingCase column; InitBuildingDic only indexes rows whose case is Building.
    /// </summary>
    public EFacilityCase FacilityCase
    {
        get { return (EFacilityCase) mBuidingCase; }
    }
    private List<string> mName = new List<string>();

    /// <summary>
    /// Returns the internal list itself, not a copy, so adding or changing entries through it
    /// alters the template stored in msTemplates for every later reader.
    /// </summary>
    public List<string> Names
    {
        get { return mName; }
    }
   private  int mBuidingCase;

    public int BuidingCase
    {
        get { return mBuidingCase; }
    }
   private  int mUpdateTo;

    public int UpdateTo
    {
        get { return mUpdateTo; }
    }
   private  int mLevel;

    public int Level
    {
        get { return mLevel; }
    }
   private  int mUpgradeTime;

    public int UpgradeTime
    {
        get { return mUpgradeTime; }
    }
   private  int mUpgradeCurrency;

    public int UpgradeCurrency
    {
        get { return mUpgradeCurrency; }
    }
    
    /// <summary>
    /// The cast is not range-checked: a column value with no matching ECurrencyType member comes
    /// through as that raw number, not as an error.
    /// </summary>
    public ECurrencyType UpGradeCurrencyType
    {
        get { return (ECurrencyType) mUpgradeCurrency; }
    }

   private  int mUpgradeCosts;

    public int UpgradeCosts
    {
        get { return mUpgradeCosts; }
    }
   private  int mUpgradeConditions;

    public int UpgradeConditions
    {
        get { return mUpgradeConditions; }
    }
   private  int mLevelCondition;

    public int LevelCondition
    {
        get { return mLevelCondition; }
    }
   private  int mTile;

    public int Tile
    {
        get { return mTile; }
    }
   private  bool mPlacementCeiling;

    public bool PlacementCeiling
    {
        get { return mPlacementCeiling; }
    }
   private  bool mPlacementWall;

    public bool PlacementWall
    {
        get { return mPlacementWall; }
    }
   private  bool mPlacementFloor;

    public bool PlacementFloor
    {
        get { return mPlacementFloor; }
    }
   private  bool mDismantle;

    public bool Dismantle
    {
        get { return mDismantle; }
    }
   private  int mRemoveCurrency;

    public int RemoveCurrency
    {
        get { return mRemoveCurrency; }
    }
   private  int mRemoveCosts;

    public int RemoveCosts
    {
        get { return mRemoveCosts; }
    }
   private  int mRemoveCrystalMax;

    public int RemoveCrystalMax
    {
        get { return mRemoveCrystalMax; }
    }
   private  int mRemoveCrystalMin;

    public int RemoveCrystalMin
    {
        get { return mRemoveCrystalMin; }
    }
   private  float mRemoveProfitProbability;

    public float RemoveProfitProbability
    {
        get { return mRemoveProfitProbability; }
    }
   private  int mResetTime;

    public int ResetTime
    {
        get { return mResetTime; }
    }
   private  int mType;

    public int Type
    {
        get { return mType; }
    }
    /// <summary>
    /// Same unchecked cast as UpGradeCurrencyType; this value is the outer key that InitBuildingDic
    /// groups Building rows by.
    /// </summary>
    public EBuildingType BuildType
    {
        get { return (EBuildingType) mType; }
    }

   private  int mSubType;

    public int SubType
    {
        get { return mSubType; }
    }
   private  int mHealth;

    public int Health
    {
        get { return mHealth; }
    }
   private  int mSkill;

    public int Skill
    {
        get { return mSkill; }
    }
   private  int mDefaultAttackId;

    public int DefaultAttackId
    {
        get { return mDefaultAttackId; }
    }

    /// <summary>
    /// An id of 0 means no default attack and gives null without a lookup; a nonzero id that is not
    /// loaded also gives null.
    /// </summary>
    public AttackTemplate AttackTemplate
    {
        get
        {
            if (mDefaultAttackId != 0)
                return AttackTemplate.GetTemplate(mDefaultAttackId);
            return null;
        }
    }

   private  int mNumberOfAttacks;

    public int NumberOfAttacks
    {
        get { return mNumberOfAttacks; }
    }
   private  int mRange;

    public int Range
    {
        get { return mRange; }
    }
   private  int mCloseRange;

    public int CloseRange
    {
        get { return mCloseRange; }
    }
   private  int mNumberOfBullet;

    public int NumberOfBullet
    {
        get { return mNumberOfBullet; }
    }
   private  int mNumberOfTarget;

    public int NumberOfTarget
    {
        get { return mNumberOfTarget; }
    }
   private  string mFavoriteTarget;

    public string FavoriteTarget
    {
        get { return mFavoriteTarget; }
    }
   private  string mAversive;

    public string Aversive
    {
        get { return mAversive; }
    }
   private  int mTargetType;

    public int TargetType
    {
        get { return mTargetType; }
    }
    /// <summary>
    /// Maps TargetType 0 to 6 to a key string; any other value gives an empty string.
    /// </summary>
    public string TargetTypeKey
    {
        get
        {
            string key = string.Empty;
            switch (mTargetType)
            {
                case 0:
                    key = "All";
                    break;
                case 1:
                    key = "GroundNAir";
                    break;
                case 2:
                    key = "Ground";
                    break;
                case 3:
                    key = "Air";
                    break;
                case 4:
                    key = "FriendlyAll";
                    break;
                case 5:
                    key = "FriendlyGround";
                    break;
                case 6:
                    key = "FriendlyAir";
                    break;
                // Any value outside 0 to 6, negative ones included, lands here and leaves the key
                // empty instead of throwing.
                default:
                    break;
            }
            return key;
        }
    }
   private  int mWarningArea;

    public int WarningArea
    {
        get { return mWarningArea; }
    }
   private  int mDamage;

    public int Damage
    {
        get { return mDamage; }
    }
   private  int mMagicDamage;

    public int MagicDamage
    {
        get { return mMagicDamage; }
    }
   private  int mPhysicalDefense;

    public int PhysicalDefense
    {
        get { return mPhysicalDefense; }
    }
   private  int mMagicDefense;

    public int MagicDefense
    {
        get { return mMagicDefense; }
    }
   private  float mReload;

    public float Reload
    {
        get { return mReload; }
    }
   private  int mFill;

    public int Fill
    {
        get { return mFill; }
    }
   private  int mExperienceValue;

    public int ExperienceValue
    {
        get { return mExperienceValue; }
    }
   private  int mCapacityGold;

    public int CapacityGold
    {
        get { return mCapacityGold; }
    }
   private  int mCapacityMeat;

    public int CapacityMeat
    {
        get { return mCapacityMeat; }
    }
   private  int mCapacityPopulation;

    public int CapacityPopulation
    {
        get { return mCapacityPopulation; }
    }
   private  int mPopulation;

    public int Population
    {
        get { return mPopulation; }
    }
   private  int mTraining;

    public int Training
    {
        get { return mTraining; }
    }
   private  int mProduct;

    public int Product
    {
        get { return mProduct; }
    }
    /// <summary>
    /// Unchecked cast like UpGradeCurrencyType: a Product value with no ECurrencyType member passes
    /// through as its number.
    /// </summary>
    public ECurrencyType ProductCurrencyType
    {
        get { return (ECurrencyType)mProduct; }
    }

   private  float mProductionRate;

    public float ProductionRate
    {
        get { return mProductionRate; }
    }
   private  int mProductionTime;

    public int ProductionTime
    {
        get { return mProductionTime; }
    }
   private  string mAI;

    public string AI
    {
        get { return mAI; }
    }
   private  bool mCanBeAttacked;

    public bool CanBeAttacked
    {
        get { return mCanBeAttacked; }
    }
   private  bool mCanBeSeen;

    public bool CanBeSeen
    {
        get { return mCanBeSeen; }
    }
   private  bool mCanBeKeep;

    public bool CanBeKeep
    {
        get { return mCanBeKeep; }
    }

    private List<string> mInformation = new List<string>();

    public List<string> Informations
    {
        get { return mInformation; }
    }
   private  string mModel;

    public string Model
    {
        get { return mModel; }
    }
   private  string mFace;

    public string Face
    {
        get { return mFace; }
    }
   private  bool mCutOutWall;

    public bool CutOutWall
    {
        get { return mCutOutWall; }
    }
   private  string mModelDamage;

    public string ModelDamage
    {
        get { return mModelDamage; }
    }
   private  string mSFX;

    public string SFX
    {
        get { return mSFX; }
    }
   private  int mShakeID;

    public int ShakeID
    {
        get { return mShakeID; }
    }
   private  int mDestroyWeight;

    public int DestroyWeight
    {
        get { return mDestroyWeight; }
    }

    /// <summary>
    /// Null until the first successful parse. AttackFavorList and GetAttackFavor both read and
    /// write this field. If ParseAttackFavor returns null, the field stays null and the next call
    /// parses again.
    /// </summary>
    private List<List<AttackFavorItem>> mFavorList;
    /// <summary>
    /// Used only by AttackAversList; it follows the same null-until-parsed rule as mFavorList.
    /// </summary>
    private List<List<AttackFavorItem>> mAversiveList;
    /// <summary>
    /// Parsed once on first use and cached; an empty FavoriteTarget always gives null and never
    /// caches.
    /// </summary>
    public List<List<AttackFavorItem>> AttackFavorList
    {
        get
        {
            if (string.IsNullOrEmpty(mFavoriteTarget))
            {
                // Null rather than an empty list, so callers have to check for null before they
                // enumerate.
                return null;
            }
            if (mFavorList == null)
            {
                // This empty list is replaced at once by the parse result, so the cached value is
                // whatever ParseAttackFavor returns.
                mFavorList = new List<List<AttackFavorItem>>();
                // If ParseAttackFavor throws here, the empty list from the line above stays in
                // mFavorList, and later calls return that empty list without parsing again.
                mFavorList = MonsterTemplate.ParseAttackFavor(mFavoriteTarget);
            }
            return mFavorList;
        }
    }

    /// <summary>
    /// Same lazy parse as AttackFavorList, for the Aversive column.
    /// </summary>
    public List<List<AttackFavorItem>> AttackAversList
    {
        get
        {
            if (string.IsNullOrEmpty(mAversive))
            {
                return null;
            }
            if (mAversiveList == null)
            {
                mAversiveList = new List<List<AttackFavorItem>>();
                // The same holds here: if the parse throws, mAversiveList keeps the empty list and
                // is never parsed again.
                mAversiveList = MonsterTemplate.ParseAttackFavor(mAversive);
            }
            return mAversiveList;
        }
    }
    /// <summary>
    /// Shares the mFavorList cache with AttackFavorList, so whichever is called first parses and
    /// both return the same list.
    /// </summary>
    public List<List<AttackFavorItem>> GetAttackFavor()
    {
        if (string.IsNullOrEmpty(mFavoriteTarget))
        {
            return null;
        }
        if (mFavorList == null)
        {
            mFavorList = new List<List<AttackFavorItem>>();
        }
        else
        {
            // The cached list instance is returned as is, so a caller that modifies it changes
            // what AttackFavorList and later GetAttackFavor calls return.
            return mFavorList;
        }
        mFavorList = MonsterTemplate.ParseAttackFavor(mFavoriteTarget);
        return mFavorList;
    }
    /// <summary>
    /// Reached only through msInstance; the lists stay empty and every other field keeps its
    /// default.
    /// </summary>
    private FacilityTemplate()
    {
    }

    /// <summary>
    /// Name1, Name2 and Information1, Information2 are stored as two-entry lists in that order.
    /// </summary>
    private FacilityTemplate(int TemplateID, string Name1, string Name2, int BuidingCase, int UpdateTo, int Level, int UpgradeTime, int UpgradeCurrency, int UpgradeCosts, int UpgradeConditions, int LevelCondition, int Tile, bool PlacementCeiling, bool PlacementWall, bool PlacementFloor, bool Dismantle, int RemoveCurrency, int RemoveCosts, int RemoveCrystalMax, int RemoveCrystalMin, float RemoveProfitProbability, int ResetTime, int Type, int SubType, int Health, int Skill, int DefaultAttackId, int NumberOfAttacks, int Range, int CloseRange, int NumberOfBullet, int NumberOfTarget, string FavoriteTarget, string Aversive, int TargetType, int WarningArea, int Damage, int MagicDamage, int PhysicalDefense, int MagicDefense, float Reload, int Fill, int ExperienceValue, int CapacityGold, int CapacityMeat, int CapacityPopulation, int Population, int Training, int Product, float ProductionRate, int ProductionTime, string AI, bool CanBeAttacked, bool CanBeSeen, bool CanBeKeep, string Information1, string Information2, string Model, string Face, bool CutOutWall, string ModelDamage, string SFX, int ShakeID, int DestroyWeight)
    {
        // No value is checked or clamped here. Each argument is stored exactly as LoadDataSheet
        // parsed it, so, for example, a RemoveCrystalMin above RemoveCrystalMax is kept as given.
        mTemplateID = TemplateID;
        mName.Add(Name1);
        mName.Add(Name2);
        mBuidingCase = BuidingCase;
        mUpdateTo = UpdateTo;
        mLevel = Level;
        mUpgradeTime = UpgradeTime;
        mUpgradeCurrency = UpgradeCurrency;
        mUpgradeCosts = UpgradeCosts;
        mUpgradeConditions = UpgradeConditions;
        mLevelCondition = LevelCondition;
        mTile = Tile;
        mPlacementCeiling = PlacementCeiling;
        mPlacementWall = PlacementWall;
        mPlacementFloor = PlacementFloor;
        mDismantle = Dismantle;
        mRemoveCurrency = RemoveCurrency;
        mRemoveCosts = RemoveCosts;
        mRemoveCrystalMax = RemoveCrystalMax;
        mRemoveCrystalMin = RemoveCrystalMin;
        mRemoveProfitProbability = RemoveProfitProbability;
        mResetTime = ResetTime;
        mType = Type;
        mSubType = SubType;
        mHealth = Health;
        mSkill = Skill;
        mDefaultAttackId = DefaultAttackId;
        mNumberOfAttacks = NumberOfAttacks;
        mRange = Range;
        mCloseRange = CloseRange;
        mNumberOfBullet = NumberOfBullet;
        mNumberOfTarget = NumberOfTarget;
        mFavoriteTarget = FavoriteTarget;
        mAversive = Aversive;
        mTargetType = TargetType;
        mWarningArea = WarningArea;
        mDamage = Damage;
        mMagicDamage = MagicDamage;
        mPhysicalDefense = PhysicalDefense;
        mMagicDefense = MagicDefense;
        mReload = Reload;
        mFill = Fill;
        mExperienceValue = ExperienceValue;
        mCapacityGold = CapacityGold;
        mCapacityMeat = CapacityMeat;
        mCapacityPopulation = CapacityPopulation;
        mPopulation = Population;
        mTraining = Training;
        mProduct = Product;
        mProductionRate = ProductionRate;
        mProductionTime = ProductionTime;
        mAI = AI;
        mCanBeAttacked = CanBeAttacked;
        mCanBeSeen = CanBeSeen;
        mCanBeKeep = CanBeKeep;
        mInformation.Add(Information1);
        mInformation.Add(Information2);
        mModel = Model;
        mFace = Face;
        mCutOutWall = CutOutWall;
        mModelDamage = ModelDamage;
        mSFX = SFX;
        mShakeID = ShakeID;
        mDestroyWeight = DestroyWeight;
    }

    /// <summary>
    /// TryGetValue sets tem to null on a miss, so an id that is not loaded gives null rather than
    /// an exception.
    /// </summary>
    public static FacilityTemplate GetTemplate(int TemplateID)
    {
        FacilityTemplate tem = null;
        FacilityTemplate.msTemplates.TryGetValue(TemplateID, out tem);
        return tem;
    }

    public override void LoadDataSheet(string configData)
    {

        // Clear empties msTemplates but not mBuildingDic, so after a reload BuildingDic still
        // holds templates from the first load it was built from.
        this.Clear();

        // A null configData throws NullReferenceException on Trim. Whitespace-only input returns
        // with the table already emptied by Clear.
        if (string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }

        XSheet sheet = XSheet.ParseString(configData);

        // Columns are read by fixed position 0 to 63; a new sheet column shifts every later field.
        foreach (XSheetRow row in sheet.Rows)
        {
            // int.Parse throws FormatException on a blank or non-numeric cell. Rows before the
            // failing one stay in msTemplates and the rows after it are never read, so a bad cell
            // leaves a partly filled table.
            int pTemplateID = int.Parse(row[0]);
            string pName1 = row[1];
            string pName2 = row[2];
            int pBuidingCase = int.Parse(row[3]);
            int pUpdateTo = int.Parse(row[4]);
            int pLevel = int.Parse(row[5]);
            int pUpgradeTime = int.Parse(row[6]);
            int pUpgradeCurrency = int.Parse(row[7]);
            int pUpgradeCosts = int.Parse(row[8]);
            int pUpgradeConditions = int.Parse(row[9]);
            int pLevelCondition = int.Parse(row[10]);
            int pTile = int.Parse(row[11]);
            // Booleans are true only for the exact text "True"; "true", "1" or a blank cell all
            // read as false.
            bool pPlacementCeiling = ("True" == row[12]);
            bool pPlacementWall = ("True" == row[13]);
            bool pPlacementFloor = ("True" == row[14]);
            bool pDismantle = ("True" == row[15]);
            int pRemoveCurrency = int.Parse(row[16]);
            int pRemoveCosts = int.Parse(row[17]);
            int pRemoveCrystalMax = int.Parse(row[18]);
            int pRemoveCrystalMin = int.Parse(row[19]);
            // Float columns go through IConfigTemplate.ToFloat rather than float.Parse.
            float pRemoveProfitProbability = IConfigTemplate.ToFloat(row[20]);
            int pResetTime = int.Parse(row[21]);
            int pType = int.Parse(row[22]);
            int pSubType = int.Parse(row[23]);
            int pHealth = int.Parse(row[24]);
            int pSkill = int.Parse(row[25]);
            int pDefaultAttackId = int.Parse(row[26]);
            int pNumberOfAttacks = int.Parse(row[27]);
            int pRange = int.Parse(row[28]);
            int pCloseRange = int.Parse(row[29]);
            int pNumberOfBullet = int.Parse(row[30]);
            int pNumberOfTarget = int.Parse(row[31]);
            // Both strings are kept raw. A malformed value only shows up when AttackFavorList,
            // AttackAversList or GetAttackFavor first parses it, not here at load time.
            string pFavoriteTarget = row[32];
            string pAversive = row[33];
            int pTargetType = int.Parse(row[34]);
            int pWarningArea = int.Parse(row[35]);
            int pDamage = int.Parse(row[36]);
            int pMagicDamage = int.Parse(row[37]);
            int pPhysicalDefense = int.Parse(row[38]);
            int pMagicDefense = int.Parse(row[39]);
            float pReload = IConfigTemplate.ToFloat(row[40]);
            int pFill = int.Parse(row[41]);
            int pExperienceValue = int.Parse(row[42]);
            int pCapacityGold = int.Parse(row[43]);
            int pCapacityMeat = int.Parse(row[44]);
            int pCapacityPopulation = int.Parse(row[45]);
            int pPopulation = int.Parse(row[46]);
            int pTraining = int.Parse(row[47]);
            int pProduct = int.Parse(row[48]);
            float pProductionRate = IConfigTemplate.ToFloat(row[49]);
            int pProductionTime = int.Parse(row[50]);
            string pAI = row[51];
            bool pCanBeAttacked = ("True" == row[52]);
            bool pCanBeSeen = ("True" == row[53]);
            bool pCanBeKeep = ("True" == row[54]);
            string pInformation1 = row[55];
            string pInformation2 = row[56];
            string pModel = row[57];
            string pFace = row[58];
            bool pCutOutWall = ("True" == row[59]);
            string pModelDamage = row[60];
            string pSFX = row[61];
            int pShakeID = int.Parse(row[62]);
            int pDestroyWeight = int.Parse(row[63]);


            // The arguments are positional against a 64-parameter signature. Swapping two
            // arguments of the same type still compiles but stores each value in the other field,
            // so the order here must mirror the constructor exactly.
            FacilityTemplate template = new FacilityTemplate(pTemplateID, pName1, pName2, pBuidingCase, pUpdateTo, pLevel, pUpgradeTime, pUpgradeCurrency, pUpgradeCosts, pUpgradeConditions, pLevelCondition, pTile, pPlacementCeiling, pPlacementWall, pPlacementFloor, pDismantle, pRemoveCurrency, pRemoveCosts, pRemoveCrystalMax, pRemoveCrystalMin, pRemoveProfitProbability, pResetTime, pType, pSubType, pHealth, pSkill, pDefaultAttackId, pNumberOfAttacks, pRange, pCloseRange, pNumberOfBullet, pNumberOfTarget, pFavoriteTarget, pAversive, pTargetType, pWarningArea, pDamage, pMagicDamage, pPhysicalDefense, pMagicDefense, pReload, pFill, pExperienceValue, pCapacityGold, pCapacityMeat, pCapacityPopulation, pPopulation, pTraining, pProduct, pProductionRate, pProductionTime, pAI, pCanBeAttacked, pCanBeSeen, pCanBeKeep, pInformation1, pInformation2, pModel, pFace, pCutOutWall, pModelDamage, pSFX, pShakeID, pDestroyWeight);
            // A duplicate id throws from Add and aborts the rest of the sheet.
            FacilityTemplate.msTemplates.Add(pTemplateID, template);
        }
    }


    public override void Clear()
    {
        // msTemplates is set at its declaration, so this check only matters if something assigns
        // null to the public field.
        if (msTemplates != null)
        {
            FacilityTemplate.msTemplates.Clear();
        }
    }

    /// <summary>
    /// Built lazily from msTemplates on first access to BuildingDic, so it reflects only the rows
    /// loaded by then.
    /// </summary>
    private static Dictionary<EBuildingType, Dictionary<int, FacilityTemplate>> mBuildingDic;

    /// <summary>
    /// Nothing in this class sets mBuildingDic back to null, so InitBuildingDic runs at most once.
    /// A template loaded after that first access is missing from the index.
    /// </summary>
    public static Dictionary<EBuildingType, Dictionary<int, FacilityTemplate>> BuildingDic
    {
        get
        {
            if (mBuildingDic == null)
                InitBuildingDic();
            return mBuildingDic;
        }
    }

    /// <summary>
    /// Groups Building rows by BuildType, then by Level. When two rows share a type and level, the
    /// first one enumerated wins and the rest are dropped silently.
    /// </summary>
    private static void InitBuildingDic()
    {
        // The outer key is the Type column cast to EBuildingType and the inner key is the Level
        // column, so a type's levels map straight to their rows.
        mBuildingDic = new Dictionary<EBuildingType, Dictionary<int, FacilityTemplate>>();
        foreach (FacilityTemplate data in msTemplates.Values)
        {
            // Rows whose BuidingCase is not EFacilityCase.Building never enter the index, so a
            // BuildType used only by such rows has no key in BuildingDic.
            if (data.FacilityCase == EFacilityCase.Building)
            {
                if (!mBuildingDic.ContainsKey(data.BuildType))
                {
                    mBuildingDic.Add(data.BuildType, new Dictionary<int, FacilityTemplate>());
                }
                // Dictionary.Values has no guaranteed order, so when two Building rows share a
                // type and level, the sheet order does not decide which one is kept.
                if (!mBuildingDic[data.BuildType].ContainsKey(data.Level))
                {
                    mBuildingDic[data.BuildType].Add(data.Level, data);
                }
            }
        }
    }

    /// <summary>
    /// The building row with the highest level of the type, e.g. level 5 for levels 1 to 5.
    /// </summary>
    public FacilityTemplate LevelMaxTemplate
    {
        get
        {
            // A non-Building row gives null. A Building row loaded after BuildingDic was built can
            // have no entry for its type and would throw KeyNotFoundException.
            if (FacilityCase == EFacilityCase.Building)
            {
                // The inner dictionary is never empty, because it is created only when its first
                // row is added right after. Max picks the highest key even across gaps: levels 1,
                // 2 and 5 give the level 5 row.
                return BuildingDic[BuildType][BuildingDic[BuildType].Keys.Max()];
            }
            return null;
        }
    }
    /// <summary>
    /// Null at the top level. For a non-Building row, BuildingDic[BuildType] throws when that type
    /// has no Building entries.
    /// </summary>
    public FacilityTemplate LevelNextTemplate
    {
        get
        {
            // Only the exact next level counts. With levels 1, 2 and 4 loaded, the level 2 row
            // gives null even though a level 4 row exists.
            if (BuildingDic[BuildType].ContainsKey(Level + 1))
            {
                return BuildingDic[BuildType][Level + 1];
            }
            return null;
        }
    }
}
