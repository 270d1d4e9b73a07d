/*
 * Holds the runtime state of one castle: player currencies and counters, a grid of rooms with one
 * stair per floor, facilities keyed by FacilityId, and monster and hero stocks. LoadTownInfo fills
 * this state from a CS_Town record, which GetSCTownByXTable parses out of a message table. Init
 * then builds the scene objects and the derived totals, Update advances timers every frame, and
 * Quit tears the scene down again. Each tracked property raises its own change flag when its value
 * changes, so GetTownXTable(false) includes only flagged fields and changed facilities until
 * ClearChangeMark resets the flags. Gold and meat are kept as totals that AllotGold and AllotMeat
 * spread over the palace and storages, while StartForBattle snapshots the army and EndForBattle
 * writes the outcome back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

/// <summary>
/// One class serves both the local player's town and other loaded towns; player-only data is gated
/// by the isMe argument when loading and by a GameApp.GameWorld.PlayerTown == this check when
/// serializing.
/// </summary>
public class Town
{
    #region 业务数据
    /// <summary>
    /// NickName and PlayerId have no change flag, so GetTownXTable writes them only into full
    /// tables.
    /// </summary>
    public string NickName { get; set; }
    public int PlayerId { get; set; }
    private SecureInt mCrystalNumber;
    /// <summary>
    /// Raised by the CrystalNumber setter when a different value is stored, read by
    /// GetTownXTable(false) to decide whether CrystalNumber goes into a partial table, and reset by
    /// ClearChangeMark.
    /// </summary>
    private bool mIsCrystalNumberChange;

    /// <summary>
    /// Writing the same value leaves the flag as it was, so repeated writes of an unchanged balance
    /// do not mark it dirty; once raised, the flag stays true even if the value later returns to
    /// the one last sent.
    /// </summary>
    public SecureInt CrystalNumber
    {
        get { return mCrystalNumber; }
        set
        {
            if (mCrystalNumber != value)
            {
                mIsCrystalNumberChange = true;
            }
            mCrystalNumber = value;
        }
    }

    private SecureInt mExpNumber;
    private bool mIsExpNumberChange;

    /// <summary>
    /// Same change tracking as CrystalNumber; AddExprince writes through this setter, so every
    /// experience gain marks Experience for the next partial table.
    /// </summary>
    public SecureInt ExpNumber
    {
        get { return mExpNumber; }
        set
        {
            if (mExpNumber != value)
            {
                mIsExpNumberChange = true;
            }
            mExpNumber = value;
        }
    }


    private int mPlayerLevel;
    private bool mIsPlayerLevelChange;

    /// <summary>
    /// Change-tracked like CrystalNumber; AddExprince increments it once per level-up.
    /// </summary>
    public int PlayerLevel
    {
        get { return mPlayerLevel; }
        set
        {
            if (mPlayerLevel != value)
            {
                mIsPlayerLevelChange = true;
            }
            mPlayerLevel = value;
        }
    }


    private int mPalaceLevel;
    private bool mIsPalaceLevelChange;

    /// <summary>
    /// Besides being sent as CastleLevel, PalaceLevel picks the castle prefab in
    /// CreateTownGameObject, gates RateEject and indexes build-news maxima; ReloadRoomAndStairs
    /// sets it from the new palace template.
    /// </summary>
    public int PalaceLevel
    {
        get { return mPalaceLevel; }
        set
        {
            if (mPalaceLevel != value)
            {
                mIsPalaceLevelChange = true;
            }
            mPalaceLevel = value;
        }
    }


    private SecureInt mHeartNumber;
    private bool mIsHeartNumberChange;

    /// <summary>
    /// When this flag is raised, a partial table also carries HeartStartTime, which has no flag of
    /// its own.
    /// </summary>
    public SecureInt HeartNumber
    {
        get { return mHeartNumber; }
        set
        {
            if (mHeartNumber != value)
            {
                mIsHeartNumberChange = true;
            }
            mHeartNumber = value;
        }
    }

    /// <summary>
    /// Game-clock time from which the current heart interval is measured; LoadHeart and Update move
    /// it forward.
    /// </summary>
    public int HeartStartTime { get; set; }

    /// <summary>
    /// True only between the end of Init and the start of Quit; while it is false, Update just
    /// banks elapsed time into mExpeditionsTimeLeft and returns before heart and protection timers.
    /// </summary>
    public bool mIsInitOver;

    private SecureInt mMedal;
    private bool mIsMedalChange;

    /// <summary>
    /// Change-tracked; EndForBattle adds the attack medal result to it, and IsCanUnlockHero
    /// compares it with a hero's UnlockPVE threshold.
    /// </summary>
    public SecureInt Medal
    {
        get { return mMedal; }
        set
        {
            if (mMedal != value)
            {
                mIsMedalChange = true;
            }
            mMedal = value;
        }
    }

    private SecureInt mBlood1;
    private bool mIsBlood1Change;

    /// <summary>
    /// Blood1 to Blood4 and Spirit are separate change-tracked currencies; ReductResources and
    /// AddResources route to them by ECurrencyType, and each one's flag gates its own key in a
    /// partial table.
    /// </summary>
    public SecureInt Blood1
    {
        get { return mBlood1; }
        set
        {
            if (mBlood1 != value)
            {
                mIsBlood1Change = true;
            }
            mBlood1 = value;
        }
    }

    private SecureInt mBlood2;
    private bool mIsBlood2Change;

    public SecureInt Blood2
    {
        get { return mBlood2; }
        set
        {
            if (mBlood2 != value)
            {
                mIsBlood2Change = true;
            }
            mBlood2 = value;
        }
    }

    private SecureInt mBlood3;
    private bool mIsBlood3Change;

    public SecureInt Blood3
    {
        get { return mBlood3; }
        set
        {
            if (mBlood3 != value)
            {
                mIsBlood3Change = true;
            }
            mBlood3 = value;
        }
    }

    private SecureInt mBlood4;
    private bool mIsBlood4Change;

    public SecureInt Blood4
    {
        get { return mBlood4; }
        set
        {
            if (mBlood4 != value)
            {
                mIsBlood4Change = true;
            }
            mBlood4 = value;
        }
    }

    private SecureInt mSpirit;
    private bool mIsSpiritChange;

    /// <summary>
    /// Serialized under the key SpiritNum, not Spirit, both in GetTownXTable and in
    /// GetSCTownByXTable.
    /// </summary>
    public SecureInt Spirit
    {
        get { return mSpirit; }
        set
        {
            if (mSpirit != value)
            {
                mIsSpiritChange = true;
            }
            mSpirit = value;
        }
    }

    /// <summary>
    /// Zero means no protection; otherwise it is the game-clock start. Update counts
    /// mProtectTimeLeft down only while this is nonzero, and the value travels with ProtectTime in
    /// partial tables.
    /// </summary>
    public int ProtectStartTime = 0;

    private int mProtectTime = 0;
    private bool mIsProtectTimeChange;

    /// <summary>
    /// Total protection length in the units of GameApp.GameSystemTime; LoadProtect compares it with
    /// the time since ProtectStartTime, and AddProtect extends it by the shop template's Value.
    /// </summary>
    public int ProtectTime
    {
        get { return mProtectTime; }
        set
        {
            if (mProtectTime != value)
            {
                mIsProtectTimeChange = true;
            }
            mProtectTime = value;
        }
    }

    #endregion

    #region 外观数据

    //0哥特1光明2炼狱3诅咒
    private int mCastleWallStyle = 0;

    /// <summary>
    /// Read-only outside the class; only LoadTownInfo sets the backing field, from the first number
    /// in the castle style string, and CreateTownGameObject appends it to the castle prefab path.
    /// </summary>
    public int CastleWallStyle
    {
        get { return mCastleWallStyle; }
    }


    //0晚霞1黎明2魔幻3末日
    private int mBackGroundStyle = 0;

    /// <summary>
    /// Taken from the second number in the castle style string; CreateBackGroundGameObject and
    /// MoveBackGround add extra layers only for styles 0, 2 and 3.
    /// </summary>
    public int BackGroundStyle
    {
        get { return mBackGroundStyle; }
    }
    #endregion

    #region 城堡信息
    /// <summary>
    /// Size of the mRooms grid, taken from the CastleTemplate for the palace level;
    /// GetRoomByLocation uses these values as its bounds.
    /// </summary>
    public int RowsNumber { get; set; }
    public int ColumnsNumber { get; set; }
    #endregion

    #region 各类属性
    #region 资源总量
    /// <summary>
    /// Running gold and meat totals. CountGoldAndMeatStock rebuilds them from the buildings, while
    /// ReductGold, AddResources and CollectGold change the total first and then call AllotGold or
    /// AllotMeat to spread the new total back over the buildings.
    /// </summary>
    private SecureInt mGoldStockTotal;
    private SecureInt mMeatStockTotal;
    /// <summary>
    /// Summed capacities of built (level above 0) palaces and storages, filled by
    /// CountGoldAndMeatMax; AddResources and CollectGold clamp the totals to these values.
    /// </summary>
    private SecureInt mGoldMax;
    private SecureInt mMeatMax;

    public SecureInt GoldStockTotal
    {
        get { return mGoldStockTotal; }
    }

    public SecureInt MeatStockTotal
    {
        get { return mMeatStockTotal; }
    }

    public SecureInt GoldMax
    {
        get { return mGoldMax; }
    }

    public SecureInt MeatMax
    {
        get { return mMeatMax; }
    }
    #endregion

    #region 人力资源
    /// <summary>
    /// Count of idle worker huts (BuildingId 0) and of all worker huts, recomputed by CountWorker
    /// after any hut is assigned or freed.
    /// </summary>
    private SecureInt mWorkerNumber;
    private SecureInt mWorkerMaxNumber;

    public SecureInt WorkerNumber
    {
        get { return mWorkerNumber; }
    }

    public SecureInt WorkerMaxNumber
    {
        get { return mWorkerMaxNumber; }
    }
    #endregion

    #region 每小时产量
    /// <summary>
    /// Hourly gold and meat output summed over all mines by CountProductHour.
    /// </summary>
    private int mProductGoldHour;
    private int mProductMeatHour;

    public int ProductGoldHour
    {
        get { return mProductGoldHour; }
    }

    public int ProductMeatHour
    {
        get { return mProductMeatHour; }
    }
    #endregion

    #endregion

    #region 获取设施

    /// <summary>
    /// Builds a new list on every read by scanning Facilities, so the caller owns the result; each
    /// read costs a full pass over the facilities.
    /// </summary>
    public List<Building> Buildings
    {
        get
        {
            List<Building> buildings = new List<Building>();
            foreach (Facility facility in Facilities.Values)
            {
                if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
                {
                    buildings.Add((Building)facility);
                }
            }
            return buildings;
        }
    }

    /// <summary>
    /// Returns the stair array itself, indexed by row. The distance methods treat
    /// Stairs[r].LocationColumns as the column where row r links to row r + 1.
    /// </summary>
    public Stair[] Stairs
    {
        get { return mStairs; }
    }

    /// <summary>
    /// Cached after the first lookup that finds a palace; if several facilities match, the last one
    /// enumerated wins. While none is found, the field stays null and every read scans again.
    /// </summary>
    public Palace Palace
    {
        get
        {
            if (mPlace == null)
            {
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.Palace)
                    {
                        mPlace = (Palace)facility;
                    }
                }
            }
            return mPlace;
        }
    }
    /// <summary>
    /// Cached barracks list, rebuilt on first use and whenever CheckChangeBuilding raises
    /// mIsBarracksChange.
    /// </summary>
    private List<Barracks> mBarracks;
    private bool mIsBarracksChange = false;
    /// <summary>
    /// A rebuild also recomputes MaxCapacityPopulation as the sum of CapacityPopulation over all
    /// barracks, so that value is only current after this getter has run since the last barracks
    /// change. The same list instance is cleared and refilled, so a list a caller obtained earlier
    /// changes with it.
    /// </summary>
    public List<Barracks> Barracks
    {
        get
        {
            if (mIsBarracksChange || mBarracks == null)
            {
                if (mBarracks == null)
                {
                    mBarracks = new List<Barracks>();
                }
                else
                {
                    mBarracks.Clear();
                }
                mIsBarracksChange = false;
                int max = 0;
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.Barracks)
                    {
                        Barracks barracks = (Barracks)facility;
                        mBarracks.Add(barracks);
                        max += barracks.FacilityTemplate.CapacityPopulation;
                    }
                }
                // Example: two barracks with CapacityPopulation 20 and 30 give
                // MaxCapacityPopulation 50, which IsFullMonsters and ResetMonstersObject then
                // compare against.
                MaxCapacityPopulation = max;
            }
            return mBarracks;
        }
    }
    /// <summary>
    /// Highest template level among the barracks, or 0 when there are none; it reads through the
    /// Barracks getter, so it may trigger a rebuild.
    /// </summary>
    public int BarracksMaxLevel
    {
        get
        {
            int max = 0;
            foreach (Barracks barracks in Barracks)
            {
                if (barracks.FacilityTemplate.Level > max)
                {
                    max = barracks.FacilityTemplate.Level;
                }
            }
            return max;
        }
    }
    /// <summary>
    /// Only a laboratory whose template level is above 0 is returned; the result is cached the same
    /// way as Palace.
    /// </summary>
    public Laboratory Laboratory
    {
        get
        {
            if (mLaboratory == null)
            {
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.Laboratory
                        && facility.FacilityTemplate.Level>0)
                    {
                        mLaboratory = (Laboratory)facility;
                    }
                }
            }
            return mLaboratory;
        }
    }

    /// <summary>
    /// Cached throne list, rebuilt on first use or after CheckChangeBuilding raises
    /// mIsHeroThronesChange; the same instance is reused across rebuilds.
    /// </summary>
    private List<HeroThrone> mHeroThrones;
    private bool mIsHeroThronesChange= false;
    public List<HeroThrone> HeroThrones
    {
        get
        {
            if (mIsHeroThronesChange || mHeroThrones == null)
            {
                if (mHeroThrones == null)
                {
                    mHeroThrones = new List<HeroThrone>();
                }
                else
                {
                    mHeroThrones.Clear();
                }
                mIsHeroThronesChange = false;
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.HeroThrone)
                    {
                        mHeroThrones.Add((HeroThrone)facility);
                    }
                }
            }
            return mHeroThrones;
        }
    }

    /// <summary>
    /// Unlike Palace and Laboratory, this cache is dropped once its FacilityId is no longer a key
    /// in Facilities; that read returns null, and the next read scans again.
    /// </summary>
    public MagicRoom MagicRoom
    {
        get
        {
            if (mMagicRoom == null)
            {
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.MagicRoom)
                    {
                        mMagicRoom = (MagicRoom)facility;
                    }
                }
            }
            else if(!Facilities.ContainsKey(mMagicRoom.FacilityId))
            {
                mMagicRoom = null;
            }
            return mMagicRoom;
        }
    }
    private List<SentryRoom> mSentryRooms;
    private bool mIsSentryRoomsChange = false;
    /// <summary>
    /// Same rebuild-on-flag scheme as Barracks.
    /// </summary>
    public List<SentryRoom> SentryRooms
    {
        get
        {
            if (mIsSentryRoomsChange || mSentryRooms == null)
            {
                if (mSentryRooms == null)
                {
                    mSentryRooms = new List<SentryRoom>();
                }
                else
                {
                    mSentryRooms.Clear();
                }
                mIsSentryRoomsChange = false;
                foreach (Facility facility in Facilities.Values)
                {
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                        && facility.FacilityTemplate.BuildType == EBuildingType.SentryRoom)
                    {
                        mSentryRooms.Add((SentryRoom)facility);
                    }
                }
            }
            return mSentryRooms;
        }
    }
    /// <summary>
    /// Reused list: every read of Doors clears and refills this same instance, so a list obtained
    /// earlier is overwritten by the next read.
    /// </summary>
    private List<Building> mDoors = new List<Building>();
    public List<Building> Doors
    {
        get
        {
            mDoors.Clear();
            foreach (Facility facility in Facilities.Values)
            {
                if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                    && facility.FacilityTemplate.BuildType == EBuildingType.Door)
                {
                    mDoors.Add((Building)facility);
                }
            }
            return mDoors;
        }
    }

    /// <summary>
    /// Also a reused list, refilled on each read of WorkerHuts; reading WorkerHuts again while
    /// iterating a list obtained from it would modify that list mid-enumeration.
    /// </summary>
    private List<WorkerHut> mWorkerHut = new List<WorkerHut>();
    public List<WorkerHut> WorkerHuts
    {
        get
        {
            mWorkerHut.Clear();
            foreach (Facility facility in Facilities.Values)
            {
                if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                    && facility.FacilityTemplate.BuildType == EBuildingType.Worker)
                {
                    mWorkerHut.Add((WorkerHut)facility);
                }
            }
            return mWorkerHut;
        }
    }
    #endregion

    /// <summary>
    /// Scene objects made by CreateTownGameObject and CreateBackGroundGameObject; mPrefabStar,
    /// mCloud, mSand and mFog are only created for the background style that uses them.
    /// </summary>
    public GameObject mTownDoor;
    /// <summary>
    /// Sum of all pending build-news counts, recomputed by CountNews.
    /// </summary>
    public int NewValue { get; set; }
    public GameObject mPrefabStar;
    public GameObject mCloud;
    public GameObject mSand;
    public GameObject mFog;

    /// <summary>
    /// Reads the magic room's own counter and yields 0 when there is no magic room; in that case
    /// ReductPoint also fails.
    /// </summary>
    public SecureInt PointNumber
    {
        get
        {
            if (MagicRoom != null)
            {
                return MagicRoom.PointNumber;
            }
            return 0;
        }
    }

    /// <summary>
    /// Stores whether this town ticks facilities and heroes itself; when the flag is false, Update
    /// banks the time instead of ticking.
    /// </summary>
    public void Init(bool isControlAnimation)
    {
        mIsControlAnimation = isControlAnimation;
        Init();
    }

    /// <summary>
    /// Builds the scene in a fixed order (camera, background, room objects, castle, facility
    /// objects), then assigns workers and recounts stock and capacity before each facility's Init
    /// runs. Once mIsInitOver is set, UpdateActive hands all time banked in mExpeditionsTimeLeft to
    /// facilities and heroes in one step.
    /// </summary>
    public void Init()
    {
        GameGui.SetDefaultCameraPosition();
        CreateBackGroundGameObject();
        CreateRoomsGameObject();
        CreateTownGameObject();
        CreateFaciliesGameObject();
        InitWorker();
        CountGoldAndMeatStock();
        CountGoldAndMeatMax();
        foreach (Facility facility in Facilities.Values)
        {
            facility.Init();
        }
        mIsInitOver = true;
        // Clearing the expedition flag lets Update resume normal ticking.
        IsExpeditions = false;
        UpdateActive(mExpeditionsTimeLeft);
    }

    /// <summary>
    /// Called each frame with the elapsed time. Time is banked into mExpeditionsTimeLeft while the
    /// town is not initialized, is on an expedition, or does not control its animation; otherwise
    /// facilities and heroes are ticked in batches. Heart and protection timers run whenever the
    /// town is initialized, even during an expedition.
    /// </summary>
    public void Update(float elapsed)
    {
        if (!mIsInitOver || IsExpeditions || !mIsControlAnimation)
        {
            mExpeditionsTimeLeft += elapsed;
        }
        if (!mIsInitOver)
        {
            return;
        }
        if (!IsExpeditions && mIsControlAnimation)
        {
            mUpdateTimeLeft += elapsed;
            // Batching example: frames of 0.2 reach 0.6 on the third frame, so every facility and
            // hero gets Update(0.6) once and the accumulator restarts at 0.
            if (mUpdateTimeLeft >= 0.5f)
            {
                // A copy, as in UpdateActive: a palace that finishes its upgrade here adds stairs.
                foreach (Facility facility in new List<Facility>(this.Facilities.Values))
                {
                    facility.Update(mUpdateTimeLeft);
                }
                foreach (Hero hero in Heroes.Values)
                {
                    hero.Update(mUpdateTimeLeft);
                }
                mUpdateTimeLeft = 0;
            }
        }


        // While below HeartMax, the timer counts down; on expiry one heart is added and the
        // overshoot carries into the next interval (with HeartTime 100, a timer at -0.3 restarts
        // at 99.7). At most one heart is added per call, however large elapsed is. At or above the
        // cap, the timer is held full and the start time follows the clock.
        if (HeartNumber < CommonSettings.HeartMax)
        {
            mHeartTimeLeft -= elapsed;
            if (mHeartTimeLeft <= 0)
            {
                HeartNumber++;
                mHeartTimeLeft = CommonSettings.HeartTime + mHeartTimeLeft;
                HeartStartTime = GameApp.GameSystemTime;
            }
        }
        else
        {
            mHeartTimeLeft = CommonSettings.HeartTime;
            HeartStartTime = GameApp.GameSystemTime;
        }


        // Protection ends when the countdown reaches zero; clearing ProtectTime goes through its
        // setter, which flags the change for the next partial table.
        if (ProtectStartTime > 0)
        {
            mProtectTimeLeft -= elapsed;
            if (mProtectTimeLeft <= 0)
            {
                ProtectStartTime = 0;
                ProtectTime = 0;
            }
        }
    }

    /// <summary>
    /// Copies the facilities first so that a facility Update which adds to or removes from
    /// Facilities does not invalidate the dictionary enumeration; heroes are enumerated directly.
    /// </summary>
    public void UpdateActive(float elapsed)
    {
        List<Facility> updatelist = new List<Facility>();
        foreach (Facility facility in this.Facilities.Values)
        {
            updatelist.Add(facility);
        }
        foreach (Facility facility in updatelist)
        {
            facility.Update(elapsed);
        }
        foreach (Hero hero in Heroes.Values)
        {
            hero.Update(elapsed);
        }
        updatelist.Clear();
        // Resets the banked time so the same interval is not replayed twice.
        this.mExpeditionsTimeLeft = 0.0f;
    }

    /// <summary>
    /// Marks the town uninitialized first so Update stops ticking. It then saves any pending
    /// facility move, clears the town node, and drops each facility's GameObject reference before
    /// destroying monsters, gravestones, workers and the background.
    /// </summary>
    public void Quit()
    {
        mIsInitOver = false;
        GameApp.GameGui.OnSaveFacilityNewLocation(); 
        GameApp.GameWorld.ClearNode(EGameWorldNode.Town);
        foreach (Facility facility in Facilities.Values)
        {
            facility.GameObject = null;
        }
        DestroyMonster();
        DestroyStones();
        DestroyWorker();
        GameObject.Destroy(mBackGround);
    }

    /// <summary>
    /// Prefab and child names are built from mBackGroundStyle; for example, style 3 loads
    /// Background3 and looks up Background1_S3, Background2_S3, Background3_S3 and Sky1_S3 under
    /// it.
    /// </summary>
    private void CreateBackGroundGameObject()
    {
        mBackGround = GameApp.InstantiatePrefab("Facilities/Background/Prefabs/Background" + mBackGroundStyle);
        mBackGround1 = mBackGround.transform.FindChild("Background1_S" + mBackGroundStyle);
        mBackGround2 = mBackGround.transform.FindChild("Background2_S" + mBackGroundStyle);
        mBackGround3 = mBackGround.transform.FindChild("Background3_S" + mBackGroundStyle);
        mPrefabSky = mBackGround.transform.FindChild("Sky1_S" + mBackGroundStyle);
        // Style 0 adds a star layer with its Standst animation queued, style 2 adds fog, and style
        // 3 adds cloud and sand layers whose animations are set to loop.
        if (mBackGroundStyle == 0)
        {
            mPrefabStar = GameApp.InstantiatePrefab("Facilities/Background/Prefabs/Star1");
            mPrefabStar.GetComponentInChildren<Animation>().PlayQueued("Standst");
            GameApp.GameWorld.SetNode(mBackGround, EGameWorldNode.Town);
            GameApp.GameWorld.SetNode(mPrefabStar, EGameWorldNode.Town);
        }
        if (mBackGroundStyle == 2)
        {
            mFog = GameApp.InstantiatePrefab("Facilities/Background/Prefabs/Fog2");
            GameApp.GameWorld.SetNode(mBackGround, EGameWorldNode.Town);
            GameApp.GameWorld.SetNode(mFog, EGameWorldNode.Town);
        }
        if (mBackGroundStyle == 3)
        {
            mCloud = GameApp.InstantiatePrefab("Facilities/Background/Prefabs/Cloud3");
            mCloud.GetComponentInChildren<Animation>().PlayQueued("Cloud");
            mCloud.GetComponentInChildren<Animation>().wrapMode = WrapMode.Loop;
            mSand = GameApp.InstantiatePrefab("Facilities/Background/Prefabs/Sand3");
            mSand.GetComponentInChildren<Animation>().PlayQueued("Sand");
            mSand.GetComponentInChildren<Animation>().wrapMode = WrapMode.Loop;
            GameApp.GameWorld.SetNode(mBackGround, EGameWorldNode.Town);
            GameApp.GameWorld.SetNode(mCloud, EGameWorldNode.Town);
            GameApp.GameWorld.SetNode(mSand, EGameWorldNode.Town);
        }
    }

    /// <summary>
    /// Requires mRooms to be filled by LoadRooms, with every cell holding a Room.
    /// </summary>
    private void CreateRoomsGameObject()
    {
        int i, j;
        Room room;
        Room[,] rooms = mRooms;
        for (i = 0; i < rooms.GetLength(0); i++)
        {
            for (j = 0; j < rooms.GetLength(1); j++)
            {
                room = rooms[i, j];
                room.CreateGameObject();
            }
        }
    }

    /// <summary>
    /// Destroys any previous castle object first, so ReloadRoomAndStairs can call it again after a
    /// palace upgrade. The prefab path combines PalaceLevel and wall style, e.g. level 4 with wall
    /// style 1 gives Castle4_S1; the big door is instantiated anew on each call.
    /// </summary>
    private void CreateTownGameObject()
    {
        if (mTownGameObject != null)
        {
            UnityEngine.Object.Destroy(mTownGameObject);
        }
        mTownGameObject = GameApp.InstantiatePrefab("Facilities/Castle/Prefabs/Castle" + PalaceLevel + "_S" + mCastleWallStyle);
        mTownGameObject.transform.position = new Vector3(0, 0, 0);
        GameApp.GameWorld.SetNode(mTownGameObject, EGameWorldNode.Town);
        mTownDoor = GameApp.InstantiatePrefab("Facilities/Castle/Prefabs/Bigdoor1");
        mTownDoor.transform.position = new Vector3(0, 0, 0);
        GameApp.GameWorld.SetNode(mTownDoor, EGameWorldNode.Town);
    }

    /// <summary>
    /// Every facility gets its scene object; buildings that are mid-upgrade also get their upgrade
    /// object. Only buildings are reported to a Playback callback, which receives the building's
    /// InstanceId and its new GameObject.
    /// </summary>
    private void CreateFaciliesGameObject()
    {
        foreach (Facility facility in this.Facilities.Values)
        {
            facility.CreateGameObject();
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                Building building = (Building)facility;
                if (building.BuildingState == EBuildingState.Upgrade)
                {
                    building.CreateUpgradeObject();
                }
                if (this.Playback != null)
                {
                    Playback(facility.InstanceId, facility.GameObject);
                }

            }
        }
    }




    #region 配置表数据

    /// <summary>
    /// Loads the record as a town that is not the player's own.
    /// </summary>
    public void LoadTownInfo(CS_Town town)
    {
        LoadTownInfo(town, false);
    }

    /// <summary>
    /// Copies currencies, player info, heroes, rooms, stairs, facilities and monsters from the
    /// record. Player-only data (name check, PvE progress, tasks, protection, achievements, hearts,
    /// private info) is loaded only when isMe is true. Setters raise change flags during loading,
    /// and for the player's town ClearChangeMark resets them at the end, so the loaded state counts
    /// as already in sync.
    /// </summary>
    public void LoadTownInfo(CS_Town town, bool isMe)
    {
        Blood1 = town.Blood1;
        Blood2 = town.Blood2;
        Blood3 = town.Blood3;
        Blood4 = town.Blood4;
        Spirit = town.Spirit;
        CrystalNumber = town.CrystalNumber;
        NickName = GameWorld.NameTransform(town.NickName);
        PalaceLevel = town.CastleLevel;
        ExpNumber = town.Experience;
        PlayerLevel = town.Level;
        if (isMe)
        {
            GameApp.AccountSystem.CheckChangeName(town.NickName);
            InitNpcInfo(town.PveInfoes);
            GameApp.TaskSystem.InitInfo(town.TaskInfo);
            LoadProtect(town.ProtectStartTime, town.ProtectTime);
            GameApp.AchievementSystem.InitData(town.AchievementInfo);
            LoadHeart(town.HeartNumber, town.HeartStartTime);
            LoadPrivateInfo(town.PrivateInfo);
        }
        Medal = town.Medal;
        PlayerId = town.PlayerId;

        //外观0哥特1光明2炼狱3诅咒，0晚霞1黎明2魔幻3末日
        string castleStyle = town.CastleStyle;
        // The style string holds 'wall,background', e.g. '2,3' gives wall style 2 and background
        // style 3; null or empty falls back to 0 and 0. Both parts go through int.Parse, so the
        // string needs a comma and two integers.
        if (castleStyle == null || castleStyle.Length == 0)
        {
            mCastleWallStyle = 0;
            mBackGroundStyle = 0;
        }
        else
        {
            string[] temp = castleStyle.Split(',');
            mCastleWallStyle = int.Parse(temp[0]);
            mBackGroundStyle = int.Parse(temp[1]);
        }

        // Heroes are keyed by hero type; when the record holds two heroes of one type, the later
        // one replaces the earlier.
        Heroes.Clear();
        foreach (CS_Town.HeroInformation heroInformation in town.Heroes)
        {
            Hero hero = new Hero(heroInformation);
            if (!Heroes.ContainsKey(hero.mMonsterTemplate.HeroType))
            {
                Heroes.Add(hero.mMonsterTemplate.HeroType, hero);
            }
            else
            {
                Heroes[hero.mMonsterTemplate.HeroType] = hero;
            }
        }
        // The grid size comes from the castle template for the loaded castle level, and one stair
        // slot is reserved per floor.
        CastleTemplate castleTemplate = CastleTemplate.GetTemplateByLevel(town.CastleLevel);
        RowsNumber = castleTemplate.FloorsQuantity;
        ColumnsNumber = castleTemplate.RoomQuantity;
        LoadRooms(RowsNumber, ColumnsNumber);
        mStairs = new Stair[RowsNumber];
        foreach (CS_Town.FacilityInformation facilityInformation in town.Facilities)
        {
            FacilityTemplate facilityTemplate;
            Facility facility = null;
            facilityTemplate = FacilityTemplate.GetTemplate(facilityInformation.TemplateId);
            // A building is created as the subclass named by the template Type, then loads its own
            // data and upgrade timer; chests, decorations and stairs get bare objects. A stair is
            // also stored in mStairs at its row.
            switch (facilityTemplate.FacilityCase)
            {
                case EFacilityCase.Building:
                    Building building = Building.NewChildClass((EBuildingType)Enum.Parse(typeof(EBuildingType), facilityTemplate.Type + string.Empty));
                    building.mTown = this;
                    building.LoadBuildingInfo(facilityInformation);
                    building.InitBuildingState(facilityInformation.State, facilityInformation.UpgradeStartTime, facilityTemplate.UpgradeTime);
                    facility = building;
                    break;
                case EFacilityCase.Chest:
                    facility = new Chest();
                    break;
                case EFacilityCase.Decorate:
                    facility = new Decorate();
                    break;
                case EFacilityCase.Stair:
                    facility = new Stair();
                    mStairs[facilityInformation.RowPosition] = (Stair)facility;
                    break;
            }
            facility.mTown = this;
            facility.InstanceId = facilityInformation.InstanceId;
            facility.FacilityId = facilityInformation.Id; //建造完成后会有唯一ID的。
            // Each loaded id is written to Facility.FaclityMaxId; CheckStair, AddStair and
            // StartBuilding read that property back to give new facilities their ids.
            Facility.FaclityMaxId = facility.FacilityId;
            facility.FacilityTemplate = FacilityTemplate.GetTemplate(facilityInformation.TemplateId);
            facility.LocationRows = facilityInformation.RowPosition;
            facility.LocationColumns = facilityInformation.ColumnPosition;
            // Row and column are set first because SaveRoomId uses them to register the facility
            // with the room grid.
            facility.SaveRoomId(this);
            // Dictionary.Add throws on a duplicate key, so FacilityIds in the record must be
            // unique.
            Facilities.Add(facility.FacilityId, facility);

        }
        // Runs after all facilities are placed, so empty columns are judged against the full
        // layout.
        CheckStair();
        // Monsters is not cleared here, and Dictionary.Add throws on a type that is already
        // present, so the record must list each type once and Monsters must start out empty.
        foreach (CS_Town.MonsterInformation monsterInformation in town.Monsters)
        {
            Monsters.Add((EMonsterType)monsterInformation.MonsterType, monsterInformation.Number);
        }
        // Population and hourly output are derived from the monsters and mines just loaded.
        CountMonsterPopula();
        CountProductHour();

        if (isMe)
        {
            ClearChangeMark();
        }
    }

    /// <summary>
    /// Replaces the grid with fresh Room objects that carry their own row and column, and empties
    /// RoomGameObjects; scene objects for the rooms are created later by CreateRoomsGameObject.
    /// </summary>
    private void LoadRooms(int rows, int columns)
    {
        RoomGameObjects.Clear();
        mRooms = new Room[rows, columns];
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                Room room = new Room();
                room.Rows = row;
                room.Columns = column;
                mRooms[row, column] = room;
            }
        }
    }
    /// <summary>
    /// Makes the given template's Level the new PalaceLevel, grows rooms and stairs to that level's
    /// castle size while keeping the existing ones, and then rebuilds the castle object.
    /// </summary>
    public void ReloadRoomAndStairs(FacilityTemplate facilityTemplate)
    {
        PalaceLevel = facilityTemplate.Level;
        int rowsNumber = 0;
        int columnsNumber = 0;
        int oldRowsNumber = RowsNumber;
        int oldColumnsNumber = ColumnsNumber;
        CastleTemplate castleTemplate;
        castleTemplate = CastleTemplate.GetTemplateByLevel(PalaceLevel);
        rowsNumber = castleTemplate.FloorsQuantity;
        columnsNumber = castleTemplate.RoomQuantity;
        RowsNumber = rowsNumber;
        ColumnsNumber = columnsNumber;
        mRooms = AddRoom(rowsNumber, columnsNumber, oldRowsNumber, oldColumnsNumber);
        mStairs = AddStair(rowsNumber, columnsNumber, oldRowsNumber, oldColumnsNumber);

        CreateTownGameObject();
    }

    /// <summary>
    /// New rows are first filled only across the old columns, then new columns are filled over all
    /// the new rows, so the new corner is covered exactly once. Example: growing 3x4 to 4x5 copies
    /// 12 rooms, adds row 3 at columns 0 to 3 (4 rooms), then column 4 at rows 0 to 3 (4 rooms), 20
    /// in all. Unlike LoadRooms, the new rooms get their scene objects here.
    /// </summary>
    private Room[,] AddRoom(int newRowsNumber, int newColumnsNumber, int oldRowsNumber, int oldColumnsNumber)
    {

        Room[,] newRooms = new Room[newRowsNumber, newColumnsNumber];
        for (int row = 0; row < oldRowsNumber; row++)
        {
            for (int column = 0; column < oldColumnsNumber; column++)
            {
                newRooms[row, column] = mRooms[row, column];
            }
        }
        if (newRowsNumber > oldRowsNumber)
        {
            for (int i = 0; i < newRowsNumber - oldRowsNumber; i++)
            {
                for (int column = 0; column < oldColumnsNumber; column++)
                {
                    Room room = new Room();
                    room.Rows = oldRowsNumber + i;
                    room.Columns = column;
                    room.CreateGameObject();
                    newRooms[oldRowsNumber + i, column] = room;
                }
            }
        }
        if (newColumnsNumber > oldColumnsNumber)
        {
            for (int i = 0; i < newColumnsNumber - oldColumnsNumber; i++)
            {
                for (int row = 0; row < newRowsNumber; row++)
                {
                    Room room = new Room();
                    room.Rows = row;
                    room.Columns = oldColumnsNumber + i;
                    room.CreateGameObject();
                    newRooms[row, oldColumnsNumber + i] = room;
                }
            }
        }
        return newRooms;
    }

    /// <summary>
    /// For each floor without a stair, creates one with the template of the stair in row 0 and puts
    /// it in the first column whose room passes IsCanMoveWithOneRoom; if no column passes,
    /// LocationColumns is not set. Row 0 must hold a stair from the record, because its template is
    /// copied.
    /// </summary>
    private void CheckStair()
    {
        for (int i = 0; i < mStairs.Length; i++)
        {
            Stair stair = mStairs[i];
            if (stair == null)
            {
                stair = new Stair();
                mStairs[i] = stair;
                stair.mTown = this;
                stair.FacilityId = Facility.FaclityMaxId;
                stair.FacilityTemplate = mStairs[0].FacilityTemplate;
                stair.LocationRows = i;
                for (int j = 0; j < ColumnsNumber; j++)
                {
                    Room room = GetRoomByLocation(i, j);
                    if (IsCanMoveWithOneRoom(room, stair.FacilityTemplate))
                    {
                        stair.LocationColumns = j;
                        break;
                    }
                }
                stair.SaveRoomId(this);
                Facilities.Add(stair.FacilityId, stair);

            }
        }
    }

    /// <summary>
    /// Copies the existing stairs and, when floors were added, creates one stair per new row at
    /// column 0 with stair 0's template, builds its object and registers it for object lookup.
    /// Example: growing from 3 to 4 floors keeps stairs 0 to 2, adds stair 3, then calls
    /// SetGameobjectNormal on stair 2, the former top row's stair.
    /// </summary>
    private Stair[] AddStair(int newRowsNumber, int newColumnsNumber, int oldRowsNumber, int oldColumnsNumber)
    {
        Stair[] newstairs = new Stair[newRowsNumber];
        for (int i = 0; i < mStairs.Length; i++)
        {
            newstairs[i] = mStairs[i];
        }
        if (newRowsNumber > oldRowsNumber)
        {
            for (int i = 0; i < newRowsNumber - oldRowsNumber; i++)
            {
                Stair stair = new Stair();
                newstairs[mStairs.Length + i] = stair;
                stair.mTown = this;
                stair.FacilityId = Facility.FaclityMaxId;
                stair.FacilityTemplate = newstairs[0].FacilityTemplate;
                stair.LocationRows = mStairs.Length + i;
                stair.LocationColumns = 0;
                stair.SaveRoomId(this);
                stair.CreateGameObject();
                AddFacilityGameObjects(stair);
                Facilities.Add(stair.FacilityId, stair);
            }
            newstairs[oldRowsNumber - 1].SetGameobjectNormal();
        }
        return newstairs;
    }

    private void LoadHeart(int heartNumber, int heartStartTime)
    {
        HeartNumber = heartNumber;
        HeartStartTime = heartStartTime;
        // A start time of 0 leaves the timer at 0, so Update grants a heart on its first tick if
        // the count is below the maximum.
        if (HeartStartTime == 0)
        {
            mHeartTimeLeft = 0;
        }
        else if (HeartNumber < CommonSettings.HeartMax)
        {
            // Catches up on hearts earned while away. Example: dt 2500 gives addheart 2, a timer
            // of 1200 * 3 - 2500 = 1100, a start moved forward by 2400, and two hearts added
            // through the capped path. A dt of exactly 1200 takes the else branch and leaves the
            // timer at 0.
            int currentTime = GameApp.GameSystemTime;
            int dt = currentTime - HeartStartTime;
            if (dt > 1200)//20分钟
            {
                int addheart = dt / 1200;
                mHeartTimeLeft = 1200 * (addheart + 1) - dt;
                HeartStartTime = HeartStartTime + 1200 * addheart;
                AddHeart(addheart, false);
            }
            else
            {
                mHeartTimeLeft = 1200 - dt;
            }
        }
        else
        {
            HeartStartTime = GameApp.GameSystemTime;
        }
    }

    /// <summary>
    /// With canOverMax false the result is capped, e.g. 4 hearts plus 3 with a maximum of 5 gives
    /// 5; AddNpcResource passes true, so reward hearts may exceed the cap.
    /// </summary>
    public void AddHeart(int number, bool canOverMax)
    {
        if (canOverMax)
        {
            HeartNumber += number;
        }
        else
        {
            if (HeartNumber + number > CommonSettings.HeartMax)
            {
                HeartNumber = CommonSettings.HeartMax;
            }
            else
            {
                HeartNumber += number;
            }
        }
    }

    /// <summary>
    /// A start of 0 means no protection and leaves every field untouched. Otherwise the remaining
    /// time is ProtectTime minus the time since the start: start 1000, length 600 and clock 1400
    /// leave 200. If more than ProtectTime has passed, protection is cleared.
    /// </summary>
    private void LoadProtect(int protectStartTime, int protectTime)
    {
        if (protectStartTime == 0)
        {
            return;
        }
        ProtectStartTime = protectStartTime;
        ProtectTime = protectTime;
        if (GameApp.GameSystemTime - ProtectStartTime > ProtectTime)
        {
            ProtectStartTime = 0;
            ProtectTime = 0;
            mProtectTimeLeft = 0;
        }
        else
        {
            mProtectTimeLeft = ProtectTime - (GameApp.GameSystemTime - ProtectStartTime);
        }
    }

    /// <summary>
    /// The shop price is charged in crystals first, and nothing changes if that fails. Buying while
    /// unprotected starts a new window of template.Value; buying while protected extends both the
    /// total and the remaining time without moving the start. The analytics id pads the template id
    /// to two digits, e.g. 7 becomes 07.
    /// </summary>
    public void AddProtect(ShopTemplate template)
    {
        if (ReductResources(ECurrencyType.Crystal, template.Price, "buy_shield" + template.TemplateID.ToString("00"), 1))
        {
            GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
            GA.API.Design.NewEvent("use_crystal:buy_shield:" + string.Format("{0:00}", template.TemplateID), template.Price);
            GameApp.GameWorld.AddRecordAction(ERecordAction.BuyProtect, new object[]{template.TemplateID});
            if (ProtectStartTime == 0)
            {
                ProtectStartTime = GameApp.GameSystemTime;
                ProtectTime = template.Value;
                mProtectTimeLeft = ProtectTime;
            }
            else
            {
                ProtectTime += template.Value;
                mProtectTimeLeft += template.Value;
            }
        }
    }

    /// <summary>
    /// Setting ProtectTime to 0 goes through its setter, which flags the change whenever the value
    /// was nonzero.
    /// </summary>
    public void ClearProtect()
    {
        ProtectStartTime = 0;
        ProtectTime = 0;
        mProtectTimeLeft = 0;
    }

    /// <summary>
    /// Id 0 is the empty value in room slots and hut assignments, so it returns null without a
    /// lookup; unknown ids also give null.
    /// </summary>
    public Facility GetFacilityByID(int facilityId)
    {
        if (facilityId == 0)
        {
            return null;
        }
        if (Facilities.ContainsKey(facilityId))
        {
            return Facilities[facilityId];
        }
        return null;
    }

    /// <summary>
    /// Linear scan that returns the first match in dictionary order. StartForBattle zeroes every
    /// InstanceId for NPC and NG defense battles, and then id 0 matches whichever facility comes
    /// first.
    /// </summary>
    public Facility GetFacilityByInstanceID(int instanceID)
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.InstanceId == instanceID)
            {
                return facility;
            }
        }
        return null;
    }

    /// <summary>
    /// An out-of-range row or column returns null instead of throwing, and callers such as
    /// IsCanMoveWithOneRoom treat null as not placeable.
    /// </summary>
    public Room GetRoomByLocation(int row, int columns)
    {
        if (row < 0 || row >= RowsNumber || columns < 0 || columns >= ColumnsNumber)
        {
            return null;
        }
        return mRooms[row, columns];
    }
    #endregion

    /// <summary>
    /// Reverse lookup from a scene object to its facility, filled by AddFacilityGameObjects and
    /// trimmed by RemoveFacilityGameObjects and RemoveFacility.
    /// </summary>
    private Dictionary<GameObject, Facility> FacilityGameObjects = new Dictionary<GameObject, Facility>();
    /// <summary>
    /// Reverse lookup from a scene object to its room; LoadRooms clears it whenever the grid is
    /// rebuilt.
    /// </summary>
    public Dictionary<GameObject, Room> RoomGameObjects = new Dictionary<GameObject, Room>();
    /// <summary>
    /// Main store of every facility, keyed by FacilityId; most getters and totals in this class
    /// scan its values.
    /// </summary>
    public Dictionary<int, Facility> Facilities = new Dictionary<int, Facility>();
    /// <summary>
    /// Buildings that are currently upgrading, kept free of duplicates by AddUpGradeBuilding;
    /// FinishUpGradeBuilding only completes buildings found here.
    /// </summary>
    public List<Building> UpGradeBuildings = new List<Building>();

    public Facility GetFacilityByGameObject(GameObject gameObject)
    {
        if (FacilityGameObjects.ContainsKey(gameObject))
        {
            return FacilityGameObjects[gameObject];
        }
        return null;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unknown object, whereas
    /// GetFacilityByGameObject returns null.
    /// </summary>
    public Room GetRoomByGameObject(GameObject gameObject)
    {
        return RoomGameObjects[gameObject];
    }

    /// <summary>
    /// A hut with BuildingId 0 is idle; returns the first idle hut in Facilities order, or null
    /// when every hut is busy.
    /// </summary>
    public WorkerHut GetFreeWorkerHut()
    {
        List<WorkerHut> workerHuts = WorkerHuts;
        foreach (WorkerHut workerHut in workerHuts)
        {
            if (workerHut.BuildingId == 0)
            {
                return workerHut;
            }
        }
        return null;
    }

    /// <summary>
    /// Keyed by the facility's current GameObject, so registration needs an existing object, and
    /// removal must happen before the reference changes.
    /// </summary>
    public void AddFacilityGameObjects(Facility facility)
    {
        if (!FacilityGameObjects.ContainsKey(facility.GameObject))
        {
            FacilityGameObjects.Add(facility.GameObject, facility);
        }
    }

    public void RemoveFacilityGameObjects(Facility facility)
    {
        if (FacilityGameObjects.ContainsKey(facility.GameObject))
        {
            FacilityGameObjects.Remove(facility.GameObject);
        }
    }

    /// <summary>
    /// Counts only buildings whose BuildType matches the template's; for a template that is not a
    /// building, the result is always 0.
    /// </summary>
    public int GetFaiclityNumber(FacilityTemplate facilityTemplate)
    {
        int number = 0;
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == facilityTemplate.FacilityCase
                && facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                if (facility.FacilityTemplate.BuildType == facilityTemplate.BuildType)
                {
                    number++;
                }
            }
        }
        return number;
    }

    /// <summary>
    /// Parallax: each layer moves by the camera delta times its own factor from CommonSettings,
    /// with the camera's y mapped to the layer's z axis. The style 0 star layer uses a fixed factor
    /// of 0.5, and layer 1 does not move.
    /// </summary>
    public void MoveBackGround(Vector3 cameraTrance)
    {
        mBackGround2.Translate(new Vector3(cameraTrance.x * CommonSettings.BackGround2XTrance, 0, cameraTrance.y * CommonSettings.BackGround2ZTrance));
        mBackGround3.Translate(new Vector3(cameraTrance.x * CommonSettings.BackGround3XTrance, 0, cameraTrance.y * CommonSettings.BackGround3ZTrance));
        mPrefabSky.Translate(new Vector3(cameraTrance.x * CommonSettings.SkyXTrance, 0, cameraTrance.y * CommonSettings.SkyZTrance));
        if (mBackGroundStyle == 0)
        {
            mPrefabStar.transform.Translate(new Vector3(cameraTrance.x * 0.5f, 0, cameraTrance.y * 0.5f));
        }
    }
    #region 背景管理
    /// <summary>
    /// Background root and layer transforms found by name in CreateBackGroundGameObject; Quit
    /// destroys the root.
    /// </summary>
    private GameObject mBackGround;
    private Transform mBackGround1;
    private Transform mBackGround2;
    private Transform mBackGround3;
    private Transform mPrefabSky;
    #endregion

    #region 怪物管理
    /// <summary>
    /// Written by the Barracks getter whenever it rebuilds; compared with MonsterPopula by
    /// IsFullMonsters and ResetMonstersObject.
    /// </summary>
    public int MaxCapacityPopulation = 0;
    /// <summary>
    /// Example: with capacity 50 and 45 already housed, adding 6 makes the barracks full and adding
    /// 5 does not.
    /// </summary>
    public bool IsFullMonsters(int newPopula)
    {
        if (MonsterPopula + newPopula > MaxCapacityPopulation)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Rooms span 10 world units across and 14 up, with row 0 at y 0; Math.Floor keeps negatives
    /// negative. Example: (25, 30) gives row 2, column 2, and x = -3 gives column -1, which returns
    /// null.
    /// </summary>
    public Room GetRoomByWorldPosition(Vector3 worldPosition)
    {
        int rows = (int)Math.Floor(worldPosition.y / 14d);
        int columns = (int)Math.Floor(worldPosition.x / 10d);
        return GetRoomByLocation(rows, columns);
    }
    public List<Room> GetRoomsDistance(Room from, Room to)
    {
        return GetRoomsDistance(from.Rows, from.Columns, to.Rows, to.Columns);
    }

    /// <summary>
    /// Lists the rooms walked from one room to another: along the floor to the stair column, floor
    /// by floor through the stairs, then along the target floor, each segment including both ends.
    /// Example with Stairs[1] at column 2 and Stairs[0] at column 1, from (2,0) to (0,3):
    /// (2,0),(2,1),(2,2), then (1,2),(1,1), then (0,1),(0,2),(0,3). The start floor is skipped when
    /// the start is already at its stair, and equal rooms on one floor give an empty list.
    /// </summary>
    public List<Room> GetRoomsDistance(int fromRows, int fromColumns, int toRows, int toColumns)
    {
        List<Room> rooms = new List<Room>();
        if (fromRows > toRows)
        {
            for (int row = fromRows; row >= toRows; row--)
            {
                if (row == toRows)
                {
                    GetFloorRooms(row, Stairs[row].LocationColumns, toColumns, rooms);
                }
                else if (row == fromRows)
                {
                    if (Stairs[fromRows - 1].LocationColumns != fromColumns)
                    {
                        GetFloorRooms(row, fromColumns, Stairs[fromRows - 1].LocationColumns, rooms);
                    }
                }
                else
                {
                    GetFloorRooms(row, Stairs[row].LocationColumns, Stairs[row - 1].LocationColumns, rooms);
                }
            }
        }
        else if (fromRows < toRows)
        {
            for (int row = fromRows; row <= toRows; row++)
            {
                if (row == toRows)
                {
                    GetFloorRooms(row, Stairs[row - 1].LocationColumns, toColumns, rooms);
                }
                else if (row == fromRows)
                {
                    if (Stairs[row].LocationColumns != fromColumns)
                    {
                        GetFloorRooms(row, fromColumns, Stairs[row].LocationColumns, rooms);
                    }
                }
                else
                {
                    GetFloorRooms(row, Stairs[row].LocationColumns, Stairs[row - 1].LocationColumns, rooms);
                }
            }
        }
        else
        {
            if (fromColumns != toColumns)
            {
                GetFloorRooms(fromRows, fromColumns, toColumns, rooms);
            }
        }
        return rooms;
    }

    /// <summary>
    /// Adds the rooms from fromColumns to toColumns inclusive, in walking order in either
    /// direction; equal columns add one room.
    /// </summary>
    private void GetFloorRooms(int rows, int fromColumns, int toColumns, List<Room> rooms)
    {
        if (fromColumns > toColumns)
        {
            for (int i = fromColumns; i >= toColumns; i--)
            {
                rooms.Add(GetRoomByLocation(rows, i));
            }
        }
        else if (fromColumns < toColumns)
        {
            for (int i = fromColumns; i <= toColumns; i++)
            {
                rooms.Add(GetRoomByLocation(rows, i));
            }
        }
        else
        {
            rooms.Add(GetRoomByLocation(rows, toColumns));
        }
    }

    public int GetRoomsDistanceCount(Room from, Room to)
    {
        return GetRoomsDistanceCount(from.Rows, from.Columns, to.Rows, to.Columns);
    }

    /// <summary>
    /// Counts the rooms entered after the starting one along the same route as GetRoomsDistance.
    /// For the example there, the count is |0-2| + (|2-1|+1) + (|1-3|+1) = 2 + 2 + 3 = 7, one less
    /// than the 8 rooms listed.
    /// </summary>
    public int GetRoomsDistanceCount(int fromRows, int fromColumns, int toRows, int toColumns)
    {
        int count = 0;
        if (fromRows > toRows)
        {
            for (int row = fromRows; row >= toRows; row--)
            {
                if (row == toRows)
                {
                    count += Math.Abs(Stairs[row].LocationColumns - toColumns) + 1;
                }
                else if (row == fromRows)
                {
                    count += Math.Abs(fromColumns - Stairs[fromRows - 1].LocationColumns);
                }
                else
                {
                    count += Math.Abs(Stairs[row].LocationColumns - Stairs[row - 1].LocationColumns) + 1;
                }
            }
        }
        else if (fromRows < toRows)
        {
            for (int row = fromRows; row <= toRows; row++)
            {
                if (row == toRows)
                {
                    count += Math.Abs(Stairs[row - 1].LocationColumns - toColumns) + 1;
                }
                else if (row == fromRows)
                {
                    count += Math.Abs(fromColumns - Stairs[row].LocationColumns);
                }
                else
                {
                    count += Math.Abs(Stairs[row].LocationColumns - Stairs[row - 1].LocationColumns) + 1;
                }
            }
        }
        else
        {
            count += Math.Abs(fromColumns - toColumns);
        }
        return count;
    }

    /// <summary>
    /// Resets every change flag, including those held by facilities, the NPC manager and the
    /// achievement and task systems, so the next partial table carries only later changes;
    /// mNpcManager must be set.
    /// </summary>
    public void ClearChangeMark()
    {
        foreach (Facility facility in Facilities.Values)
        {
            facility.mIsChanged = false;
        }
        mNpcManager.mIsChanged = false;
        GameApp.AchievementSystem.mIsChanged = false;
        mIsMonsterChanged = false;
        mIsCrystalNumberChange = false;
        mIsExpNumberChange = false;
        mIsHeartNumberChange = false;
        mIsMedalChange = false;
        mIsPalaceLevelChange = false;
        mIsPlayerLevelChange = false;
        mIsProtectTimeChange = false;
        mIsBlood1Change = false;
        mIsBlood2Change = false;
        mIsBlood3Change = false;
        mIsBlood4Change = false;
        mIsSpiritChange = false;
        mIsHeroesChanged = false;
        GameApp.TaskSystem.mIsChange = false;
    }

    /// <summary>
    /// Sums per-type population times count, e.g. 10 of a type with Population 2 plus 3 with
    /// Population 5 gives 35.
    /// </summary>
    public void CountMonsterPopula()
    {
        int count = 0;
        foreach (EMonsterType monsterType in Monsters.Keys)
        {
            count += GameWorld.GetMonsterTemplateByType(monsterType, this).Population * Monsters[monsterType];
        }
        MonsterPopula = count;
    }
    #endregion

    /// <summary>
    /// Removes monster objects globally and from each barracks, and hero models from each throne;
    /// reads the Barracks and HeroThrones getters, which may rebuild them.
    /// </summary>
    private void DestroyMonster()
    {
        Monster.DestroyAll();
        foreach (Barracks barrack in this.Barracks)
        {
            barrack.MonsterDestroy();
        }
        foreach (HeroThrone heroThrone in HeroThrones)
        {
            heroThrone.DestroyHero();
        }
    }

    /// <summary>
    /// Splits the town-wide monster counts across barracks for display. It does nothing while a
    /// battle player is running or when there are no barracks. Units are dealt in dictionary order,
    /// about total / barracks each, with everything beyond the earlier shares going to the last
    /// barracks, and barracks left over are shown empty. It then pauses or resumes each barracks'
    /// production and refreshes heroes and evolution tips.
    /// </summary>
    public void ResetMonstersObject()
    {
        if (GameApp.BattleSystem.Player != null && GameApp.BattleSystem.Player.IsRunning)
        {
            return;
        }
        if (Barracks.Count == 0)
        {
            return;
        }
        int total = 0;
        foreach (int number in Monsters.Values)
        {
            total += number;
        }
        if (total == 0)
        {
            foreach (Barracks barracks in  Barracks)
            {
                PutMonsterObjectToBarracks(null, barracks);
            }
           
        }
        // Example: 7 monsters over 3 barracks gives average round(2.33) = 2, so units 1 and 2 go
        // to barracks 0, units 3 and 4 to barracks 1, and units 5 to 7 to barracks 2. Math.Round
        // rounds halves to even, so 5 over 2 barracks gives average 2, split 2 and 3.
        int average = (int)System.Math.Round(((float)total)/ ((float)Barracks.Count),0);
        int count = 1;
        int barrackIndex = 0;
        Dictionary<EMonsterType, int> barrackMonsters = new Dictionary<EMonsterType, int>();
        foreach (EMonsterType type in Monsters.Keys)
        {
            barrackMonsters.Add(type, 0);
            for (int i = 0; i < Monsters[type]; i++)
            {
                if (count <= average * (barrackIndex + 1))
                {
                    barrackMonsters[type]++;
                }
                else
                {
                    if (barrackIndex == Barracks.Count - 1)
                    {
                        barrackMonsters[type]++;
                    }
                    else
                    {
                        PutMonsterObjectToBarracks(barrackMonsters, Barracks[barrackIndex]);
                        barrackMonsters.Clear();
                        barrackIndex++;
                        barrackMonsters.Add(type, 0);
                        barrackMonsters[type]++;
                    }
                }
                if (count == total)
                {
                    PutMonsterObjectToBarracks(barrackMonsters, Barracks[barrackIndex]);
                    barrackMonsters.Clear();
                    barrackIndex++;
                }
                count++;
            }
        }
        if (barrackIndex < Barracks.Count)
        {
            for (int i = barrackIndex; i < Barracks.Count; i++)
            {
                PutMonsterObjectToBarracks(null, Barracks[i]);
            }
        }
        foreach (Barracks item in Barracks)
        {
            // Production pauses when the first queued unit's population would push MonsterPopula
            // past MaxCapacityPopulation, and resumes otherwise.
            if (item.ProductingList != null && item.ProductingList.Count > 0)
            {
                int population = GameWorld.GetMonsterTemplateByType(item.ProductingList[0]).Population;
                if (MonsterPopula + population > MaxCapacityPopulation)
                    item.IsPauseProducting = true;
                else
                    item.IsPauseProducting = false;
            }
        }
        List<HeroThrone> heroThrones = HeroThrones;
        foreach (HeroThrone heroThrone in heroThrones)
        {
            heroThrone.ShowHero();
        }
        UpdateEvolutionTips();
    }

    /// <summary>
    /// Replaces a barracks' displayed monsters with the given counts (null shows it empty), then
    /// has it redraw through ShowMonster.
    /// </summary>
    private void PutMonsterObjectToBarracks(Dictionary<EMonsterType, int> list, Barracks barrack)
    {
        barrack.Monsters.Clear();
        if (list == null)
        {
            barrack.Monsters.Clear();
        }
        else
        {
            foreach (EMonsterType type in list.Keys)
            {
                if (!barrack.Monsters.ContainsKey(type))
                {
                    barrack.Monsters.Add(type, 0);
                }
                barrack.Monsters[type] += list[type];
            }
        }
        barrack.ShowMonster();
    }

    /// <summary>
    /// Encodes every type in every sentry room as 'facilityId,type,count;', e.g. room 12 holding 3
    /// of type 4 gives '12,4,3;'. The trailing semicolon is kept, and the result is empty when no
    /// sentry room holds monsters.
    /// </summary>
    public string GetRemainingSoldiers()
    {
        string str = string.Empty;
        foreach (SentryRoom sentryRoom in SentryRooms)
        {
            foreach (EMonsterType type in sentryRoom.mMonsters.Keys)
            {
                str += sentryRoom.FacilityId + "," + (int)type + "," + sentryRoom.mMonsters[type] + ";";
            }
        }
        return str;
    }
    #region 矿工管理

    /// <summary>
    /// This method, WorkerRun and WorkerHappy each send one call to every worker hut found in
    /// Facilities.
    /// </summary>
    private void DestroyWorker()
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                workerHut.CloseWorker();
            }
        }
    }

    public void WorkerRun()
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                workerHut.WorkerRun();
            }
        }
    }

    public void WorkerHappy()
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                workerHut.Happy();
            }
        }
    }
    #endregion

    /// <summary>
    /// An owned hero always counts as unlockable. Otherwise, the entry under key 1 in HeroDic must
    /// be satisfied on palace level and medals, and if it names a PvE level, the furthest progress
    /// must reach it: a higher big level, or the same big level with a small level at least as
    /// high. Example: a requirement of 3-5 is met by 4-1 or 3-5 but not by 3-4.
    /// </summary>
    public bool IsCanUnlockHero(EHeroType type)
    {
        if (Heroes.ContainsKey(type))
        {
            return true;
        }
        MonsterTemplate firstHeroTemplate = MonsterTemplate.HeroDic[type][1];
        if (PalaceLevel >= firstHeroTemplate.UnlockPalaceLevel)
        {
            if ((int)Medal >= firstHeroTemplate.UnlockPVE)
            {
                if (firstHeroTemplate.UnlockPVELevel == 0)
                {
                    return true;
                }
                LevelTemplate unlockLevel = LevelTemplate.GetTemplate(firstHeroTemplate.UnlockPVELevel);
                if (mNpcManager.mBigLevelMax >unlockLevel.Levels[0])
                {
                    return true;
                }
                else if (mNpcManager.mBigLevelMax ==unlockLevel.Levels[0] && mNpcManager.mSmallLevelMax >= unlockLevel.Levels[1])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null if the hero is already owned or the cost cannot be paid. On success it charges
    /// the cost, adds a fresh hero, raises mIsHeroesChanged on the player town, and reports the new
    /// hero count to the task system.
    /// </summary>
    public Hero RecruitHero(EHeroType type)
    {
        if (Heroes.ContainsKey(type))
        {
            return null;
        }

        MonsterTemplate firstHeroTemplate = MonsterTemplate.HeroDic[type][1];
        if (IsEnoughCurrency(firstHeroTemplate.RecruitCurrencyType, firstHeroTemplate.RecruitCosts))
        {
            GameApp.GameWorld.AddRecordAction(ERecordAction.BEHAVIOUR_UNLOCKHERO, new object[] { firstHeroTemplate.TemplateID, firstHeroTemplate.RecruitCosts });
            ReductResources(firstHeroTemplate.RecruitCurrencyType, firstHeroTemplate.RecruitCosts, "buy_hero_" + type.ToString(), 1);
            Hero hero = new Hero(type);
            GameApp.GameWorld.PlayerTown.mIsHeroesChanged = true;
            Heroes.Add(type, hero);
            GameApp.TaskSystem.AddPoint(ETaskType.HasHero, 0, Heroes.Count);
            GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
            GA.API.Design.NewEvent("use_crystal:buy_hero:" + ((int)type).ToString("00"), firstHeroTemplate.RecruitCosts);
            return hero;
        }
        return null;
    }

    /// <summary>
    /// Compares by reference; returns null when the hero stands on no throne.
    /// </summary>
    public HeroThrone GetHeroSationThrone(Hero hero)
    {
        foreach (HeroThrone heroThrone in HeroThrones)
        {
            if (heroThrone.mStationHero == hero)
            {
                return heroThrone;
            }
        }
        return null;
    }

    /// <summary>
    /// One entry per EHeroType except Teddy, in enum order: owned heroes as stored, others as new
    /// Hero objects that are not added to Heroes.
    /// </summary>
    public List<Hero> GetAllHero()
    {
        List<Hero> heros = new List<Hero>();
        foreach (int i in Enum.GetValues(typeof(EHeroType)))
        {
            EHeroType type = (EHeroType)i;
            if (type == EHeroType.Teddy)
            {
                continue;
            }
            if (Heroes.ContainsKey(type))
            {
                heros.Add(Heroes[type]);
            }
            else
            {
                heros.Add(new Hero(type));
            }
        }
        return heros;
    }

    /// <summary>
    /// The refund amount comes from ForgetSkillGetBlood via GameApp.InvokeFunction with the skill
    /// level, and the result must be a double for the cast. The currency follows the level: 1 gives
    /// Blood2, 2 Blood3, 3 Blood4, 4 Spirit. Id 0 returns Blood2 and 0 with nothing added; any
    /// other level adds nothing but still reports the computed number.
    /// </summary>
    public void HandleHeroForgetPassiveSkill(int passiveSkillId,out ECurrencyType type,out int number)
    {
        type = ECurrencyType.Blood2;
        number = 0;
        if (passiveSkillId == 0)
        {
            return;
        }
        PassiveSkillTemplate template = PassiveSkillTemplate.GetTemplate(passiveSkillId);
        double result = (double)GameApp.InvokeFunction(ELuaFucntionName.ForgetSkillGetBlood.ToString(),new object[]{template.Level});
        int value = (int)result;
        number = value;
        switch (template.Level)
        {
            case 1:
                AddResources(ECurrencyType.Blood2, value, "forget_skill");
                type = ECurrencyType.Blood2;
                break;
            case 2:
                AddResources(ECurrencyType.Blood3, value, "forget_skill");
                type = ECurrencyType.Blood3;
                break;
            case 3:
                AddResources(ECurrencyType.Blood4, value, "forget_skill");
                type = ECurrencyType.Blood4;
                break;
            case 4:
                AddResources(ECurrencyType.Spirit, value, "forget_skill");
                type = ECurrencyType.Spirit;
                break;
        }
    }

    /// <summary>
    /// Heroes on thrones with mState 0, the same filter that GetHeroArmyTotal uses.
    /// </summary>
    public List<Hero> GetBattleHero()
    {

        List<Hero> heroes = new List<Hero>();
        foreach (HeroThrone heroThrone in HeroThrones)
        {
            if (heroThrone.mStationHero != null && heroThrone.mStationHero.mState == 0)
            {
                heroes.Add(heroThrone.mStationHero);
            }
        }
        return heroes;
    }

    public void UpdateEvolutionTips()
    {
        foreach (HeroThrone heroThrone in HeroThrones)
        {
            heroThrone.UpdateEvolutionTips();
        }
    }

    #region 战斗结算
    /// <summary>
    /// Only types whose numeric value lies between 1 and the number of EMonsterType names are
    /// included, in ascending order, and only types present in Monsters; each unit starts with
    /// BeforeCount equal to Count.
    /// </summary>
    private List<CombatUnit> GetMonsterArmyTotal()
    {
        List<CombatUnit> army = new List<CombatUnit>();
        int typeCount = Enum.GetNames(typeof(EMonsterType)).GetLength(0);
        for (int i = 1; i <= typeCount; i++)
        {
            EMonsterType type = (EMonsterType)i;
            if (Monsters.ContainsKey(type))
            {
                CombatUnit unit = new CombatUnit();
                unit.CombatUnitType = ECombatUnitType.Monster;
                unit.MonsterTemplate = GameWorld.GetMonsterTemplateByType(type);
                unit.BeforeCount = Monsters[type];
                unit.Count = Monsters[type];
                army.Add(unit);
            }
        }
        return army;
    }

    /// <summary>
    /// Each hero unit carries the hero's current life and a mana of 1f; IsSpiriteUsed is true when
    /// a spirit start time is recorded.
    /// </summary>
    private List<CombatUnit> GetHeroArmyTotal()
    {
        List<CombatUnit> army = new List<CombatUnit>();
        foreach (HeroThrone heroThrone in HeroThrones)
        {
            Hero hero = heroThrone.mStationHero;
            if (hero != null && hero.mState == 0)
            {
                CombatUnit unit = new CombatUnit();
                unit.CombatUnitType = ECombatUnitType.Hero;
                unit.MonsterTemplate = hero.mMonsterTemplate;
                unit.BeforeCount = 1;
                unit.Count = 1;
                unit.HeroHealthPoint = hero.mHpLife;
                unit.HeroManaPoint = 1f;
                unit.IsSpiriteUsed = hero.SpiritStartTime != 0;
                army.Add(unit);
            }
        }
        return army;
    }

    /// <summary>
    /// A one-hero army built from a Hero made with a fixed template id, independent of the player's
    /// heroes.
    /// </summary>
    private List<CombatUnit> GetHeroNGArmyTotal()
    {
        List<CombatUnit> army = new List<CombatUnit>();
        Hero hero = new Hero(423);
        CombatUnit unit = new CombatUnit();
        unit.CombatUnitType = ECombatUnitType.Hero;
        unit.MonsterTemplate = hero.mMonsterTemplate;
        unit.BeforeCount = 1;
        unit.Count = 1;
        unit.HeroHealthPoint = hero.mHpLife;
        unit.HeroManaPoint = 1f;
        army.Add(unit);
        return army;
    }

    private void AddExpeditionsArmy(List<CombatUnit> army)
    {
        foreach (CombatUnit unit in army)
        {
            ExpeditionsArmy.Add(unit);
        }
    }

    /// <summary>
    /// Sets IsExpeditions, which makes Update bank time, and keeps the screen awake. Attack-type
    /// battles field the whole monster stock plus either the stationed heroes or, for NGAttack, the
    /// fixed hero, grouped by unit type; a Test battle uses the player's heroes and is then
    /// reported as NGAttack. NPC and NG defense take the settlement army from
    /// mNpcManager.CombatsUnit, zero every facility InstanceId and set DefenseArmy to the stationed
    /// heroes.
    /// </summary>
    public BattleSettlement StartForBattle(EBattleType battleType)
    {
        IsExpeditions = true;
        ExpeditionsArmy.Clear();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        BattleSettlement = new BattleSettlement();
        if (battleType == EBattleType.Online
            || battleType == EBattleType.NGAttack
            || battleType == EBattleType.Test
            || battleType == EBattleType.NpcAttack
            || battleType == EBattleType.CastleIntrude)
        {
            AddExpeditionsArmy(GetMonsterArmyTotal());
            if (battleType == EBattleType.NGAttack)
            {
                AddExpeditionsArmy(GetHeroNGArmyTotal());
            }
            else
            {
                AddExpeditionsArmy(GetHeroArmyTotal());
                if (battleType == EBattleType.Test)
                {
                    battleType = EBattleType.NGAttack;
                }
            }
            Dictionary<ECombatUnitType, List<CombatUnit>> army = new Dictionary<ECombatUnitType, List<CombatUnit>>();
            foreach (CombatUnit unit in ExpeditionsArmy)
            {
                if (!army.ContainsKey(unit.CombatUnitType))
                {
                    army.Add(unit.CombatUnitType, new List<CombatUnit>());
                }
                army[unit.CombatUnitType].Add(unit);
            }
            BattleSettlement.ExpeditionsArmy = army;
        }
        else if (battleType == EBattleType.NpcDefense || battleType == EBattleType.NGDefense)
        {
            BattleSettlement.ExpeditionsArmy = mNpcManager.CombatsUnit;
            mNpcManager.mReward.SetFree();
            foreach (Facility facility in Facilities.Values)
            {
                facility.InstanceId = 0;
            }
            DefenseArmy = GetHeroArmyTotal();
        }
        BattleSettlement.BattleType = battleType;
        return BattleSettlement;
    }

    /// <summary>
    /// Restores the sleep setting, closes the settlement and queues its replay, then applies
    /// results per battle type. Online, NpcAttack and CastleIntrude write the surviving counts back
    /// into Monsters and apply hero experience and damage, and Online also pays loot, medals, tasks
    /// and achievements. IsExpeditions is cleared at the end, so Update resumes.
    /// </summary>
    public void EndForBattle()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        BattleSettlement.BattleEndCount();
        Replay replay = GameApp.GameWorld.PlayerTown.BattleSettlement.LoadReplay();
        GameApp.ReplaySystem.mCurrentReplay = replay;
        GameApp.ReplaySystem.SendWaitReplay();
        GameApp.GameGui.HiddenRange();
        // Emptied before the Online branch refills it; Dictionary.Add there would throw on a hero
        // type already present.
        GameApp.GameWorld.PlayerTown.BattleSettlement.AttackHeroExpDic.Clear();
        if (BattleSettlement.BattleType == EBattleType.Online)
        {
            mIsMonsterChanged = true;
            foreach (CombatUnit unit in ExpeditionsArmy)
            {
                switch (unit.CombatUnitType)
                {
                    case ECombatUnitType.Monster:
                        if (Monsters.ContainsKey(unit.MonsterTemplate.MonsterType))
                        {
                            // Only types already in Monsters are updated; a surviving count of 0
                            // or less removes the type.
                            Monsters[unit.MonsterTemplate.MonsterType] = (int)unit.Count;
                            if (Monsters[unit.MonsterTemplate.MonsterType] <= 0)
                            {
                                Monsters.Remove(unit.MonsterTemplate.MonsterType);
                            }
                        }
                        break;
                    case ECombatUnitType.Hero:
                        if (Heroes.ContainsKey(unit.MonsterTemplate.HeroType))
                        {
                            Hero hero = Heroes[unit.MonsterTemplate.HeroType];
                            // Example: AttackHeroExp 100 with a 0.2 buff gives (int)(100 * 1.2f) =
                            // 120 experience.
                            int exp = (int)((int)BattleSettlement.AttackHeroExp * (1f + BufferManager.GetInstance().GetHeroExpUpPercent()));
                            BattleSettlement.AttackHeroExpDic.Add(unit.MonsterTemplate.HeroType, hero.AddExp(exp));
                            hero.DeductHp(unit.HeroHealthPoint);
                        }
                        break;
                }
            }
            CountMonsterPopula();
            ExpeditionsArmy.Clear();
            GameApp.ReplaySystem.SendBattleResult(replay);
            // Blood loot is added only when nonzero, while gold and meat always go through
            // AddResources, which clamps them to capacity.
            if ((int)BattleSettlement.AttackBlood1 != 0)
            {
                AddResources(ECurrencyType.Blood1, (int)BattleSettlement.AttackBlood1, "pvp_loot");
            }
            if ((int)BattleSettlement.AttackBlood2 != 0)
            {
                AddResources(ECurrencyType.Blood2, (int)BattleSettlement.AttackBlood2, "pvp_loot");
            }
            if ((int)BattleSettlement.AttackBlood3 != 0)
            {
                AddResources(ECurrencyType.Blood3, (int)BattleSettlement.AttackBlood3, "pvp_loot");
            }
            if ((int)BattleSettlement.AttackBlood4 != 0)
            {
                AddResources(ECurrencyType.Blood4, (int)BattleSettlement.AttackBlood4, "pvp_loot");
            }
            // Goes through the Medal setter, so the change is flagged; the new total feeds the
            // StorageResources task and the MedalCollector achievement.
            Medal += (int)BattleSettlement.AttackMedal;
            GameApp.TaskSystem.AddPoint(ETaskType.StorageResources, (int)ECurrencyType.Medal, (int)Medal);
            AddResources(ECurrencyType.Gold, (int)BattleSettlement.AcquireGold, "pvp_loot");
            AddResources(ECurrencyType.Meat, (int)BattleSettlement.AcquireMeat, "pvp_loot");
            GameApp.GameWorld.AddRecordAction(ERecordAction.PVPBattle, new object[] { BattleSettlement.AcquireGold, BattleSettlement.AcquireMeat });
            GameApp.AchievementSystem.AddPoint(EAchievementType.GoldRusher, (int)BattleSettlement.AcquireGold);
            GameApp.AchievementSystem.AddPoint(EAchievementType.Carnivore, (int)BattleSettlement.AcquireMeat);
            // Any stars count toward AttackMaster, and three or more also count toward Breaker.
            if (BattleSettlement.StarGrade > 0)
            {
                GameApp.AchievementSystem.AddPoint(EAchievementType.AttackMaster, 1);
                if (BattleSettlement.StarGrade >= 3)
                {
                    GameApp.AchievementSystem.AddPoint(EAchievementType.Breaker, 1);
                }
            }
            GameApp.TaskSystem.AddPoint(ETaskType.GetStarByPVP, BattleSettlement.StarGrade, 1);
            GameApp.AchievementSystem.AddPoint(EAchievementType.MedalCollector, (int)Medal);
            if (GameApp.GameWorld.mEnemyTown != null)
            {
                GameApp.MailSystem.ClearRevengeId(GameApp.GameWorld.mEnemyTown.mRevengeId);
            }
        }
        else if (BattleSettlement.BattleType == EBattleType.NpcAttack)
        {
            // A quit PvE attack neither advances progress nor pays rewards, but the losses below
            // are still written back.
            if (!BattleSettlement.IsQuit)
            {
                mNpcManager.UpdateProcess(BattleSettlement.StarGrade);
                if (BattleSettlement.StarGrade > 0)
                {
                    AddNpcResource(mNpcManager.mReward);
                }
                GameApp.TaskSystem.AddPoint(ETaskType.GetStarByPVE, BattleSettlement.StarGrade, 1);
                GameApp.GameWorld.AddRecordAction(ERecordAction.PVEBattle, new object[] { mNpcManager.mCurrentLevel.TemplateID, BattleSettlement.StarGrade });
            }
            mIsMonsterChanged = true;
            foreach (CombatUnit unit in ExpeditionsArmy)
            {
                switch (unit.CombatUnitType)
                {
                    case ECombatUnitType.Monster:
                        if (Monsters.ContainsKey(unit.MonsterTemplate.MonsterType))
                        {
                            Monsters[unit.MonsterTemplate.MonsterType] = (int)unit.Count;
                            if (Monsters[unit.MonsterTemplate.MonsterType] <= 0)
                            {
                                Monsters.Remove(unit.MonsterTemplate.MonsterType);
                            }
                        }
                        break;
                    case ECombatUnitType.Hero:
                        if (Heroes.ContainsKey(unit.MonsterTemplate.HeroType))
                        {
                            Hero hero = Heroes[unit.MonsterTemplate.HeroType];
                            if (mNpcManager.mReward.mHeroExp > 0)
                            {
                                hero.AddExp(mNpcManager.mReward.mHeroExp);
                            }
                            hero.DeductHp(unit.HeroHealthPoint);
                        }
                        break;
                }
            }
            CountMonsterPopula();
            ExpeditionsArmy.Clear();
        }
        else if (BattleSettlement.BattleType == EBattleType.NpcDefense)
        {
            // Rewards are paid only when the battle was not quit; here only the defending heroes
            // gain experience and take damage, and monsters are untouched.
            if (!BattleSettlement.IsQuit)
            {
                mNpcManager.UpdateProcess(BattleSettlement.StarGrade);
                AddNpcResource(mNpcManager.mReward);
            }
            foreach (CombatUnit unit in DefenseArmy)
            {
                if (unit.CombatUnitType == ECombatUnitType.Hero && Heroes.ContainsKey(unit.MonsterTemplate.HeroType))
                {
                    Hero hero = Heroes[unit.MonsterTemplate.HeroType];
                    if (mNpcManager.mReward.mHeroExp > 0)
                    {
                        hero.AddExp(mNpcManager.mReward.mHeroExp);
                    }
                    hero.DeductHp(unit.HeroHealthPoint);
                }
            }
            GameApp.TaskSystem.AddPoint(ETaskType.GetStarByPVE, BattleSettlement.StarGrade, 1);
            GameApp.GameWorld.AddRecordAction(ERecordAction.PVEBattle, new object[] { mNpcManager.mCurrentLevel.TemplateID, BattleSettlement.StarGrade });
        }
        else if (BattleSettlement.BattleType == EBattleType.NGDefense)
        {
            // NG battles just signal the NGController on the app object; no town data changes in
            // these branches.
            GameApp.msInstance.gameObject.GetComponent<NGController>().mIsBattleDefenseEnd = true;
        }
        else if (BattleSettlement.BattleType == EBattleType.NGAttack)
        {
            GameApp.msInstance.gameObject.GetComponent<NGController>().mIsBattleAttackEnd = true;
        }
        else if (BattleSettlement.BattleType == EBattleType.CastleIntrude)
        {
            mIsMonsterChanged = true;
            foreach (CombatUnit unit in ExpeditionsArmy)
            {
                switch (unit.CombatUnitType)
                {
                    case ECombatUnitType.Monster:
                        if (Monsters.ContainsKey(unit.MonsterTemplate.MonsterType))
                        {
                            Monsters[unit.MonsterTemplate.MonsterType] = (int)unit.Count;
                            if (Monsters[unit.MonsterTemplate.MonsterType] <= 0)
                            {
                                Monsters.Remove(unit.MonsterTemplate.MonsterType);
                            }
                        }
                        break;
                    case ECombatUnitType.Hero:
                        if (Heroes.ContainsKey(unit.MonsterTemplate.HeroType))
                        {
                            Hero hero = Heroes[unit.MonsterTemplate.HeroType];
                            if (mNpcManager.mReward.mHeroExp > 0)
                            {
                                hero.AddExp(mNpcManager.mReward.mHeroExp);
                            }
                            hero.DeductHp(unit.HeroHealthPoint);
                        }
                        break;
                }
            }
            CountMonsterPopula();
            ExpeditionsArmy.Clear();
            GameApp.ActivitiesSystem.CastleIntrude.UpdateLevel(BattleSettlement.StarGrade);
        }
        IsExpeditions = false;
        GameApp.GameWorld.mEnemyTown = null;
    }

    /// <summary>
    /// Collects free rooms that have a free neighbor on their left in the same row, together with
    /// that neighbor, each once. Example: a row of free, free, building, free yields columns 0 and
    /// 1 only.
    /// </summary>
    public List<Room> CanBornRooms
    {
        get
        {
            List<Room> rooms = new List<Room>();
            for (int row = 0; row < RowsNumber; row++)
            {
                bool freeing = false;
                Room rightFreeRoom = null;
                for (int column = 0; column < ColumnsNumber; column++)
                {
                    Room room = mRooms[row, column];
                    if (IsFreeBuilding(room))
                    {
                        if (freeing)
                        {
                            if (rightFreeRoom == null)
                            {
                                rooms.Add(rightFreeRoom);
                            }
                            else if (!rooms.Contains(rightFreeRoom))
                            {
                                rooms.Add(rightFreeRoom);
                            }
                            rooms.Add(room);
                        }
                        freeing = true;
                    }
                    else
                    {
                        freeing = false;
                    }
                    rightFreeRoom = room;
                }
            }
            return rooms;
        }
    }

    /// <summary>
    /// Every free room, in row-major order.
    /// </summary>
    public List<Room> FreeRooms
    {
        get
        {
            List<Room> freeRooms = new List<Room>();
            for (int row = 0; row < RowsNumber; row++)
            {
                for (int column = 0; column < ColumnsNumber; column++)
                {
                    Room room = mRooms[row, column];
                    if (IsFreeBuilding(room))
                    {
                        freeRooms.Add(room);
                    }
                }
            }
            return freeRooms;
        }
    }

    /// <summary>
    /// A room is free when none of its ceiling, wall and floor slots holds a visible building or
    /// stair; chests, decorations and templates with CanBeSeen false do not block it.
    /// </summary>
    private bool IsFreeBuilding(Room room)
    {
        Facility ceiling = GetFacilityByID(room.Ceiling);
        Facility wall = GetFacilityByID(room.Wall);
        Facility floor = GetFacilityByID(room.Floor);
        if (IsBuidling(ceiling) || IsBuidling(wall) || IsBuidling(floor))
        {
            return false;
        }
        return true;
    }

    private bool IsBuidling(Facility facility)
    {
        if (facility != null)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                || facility.FacilityTemplate.FacilityCase == EFacilityCase.Stair)
            {
                if (facility.FacilityTemplate.CanBeSeen)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region 墓碑
    /// <summary>
    /// Always places one of the Tombstone1 to Tombstone6 prefabs, since Next(1, 7) returns 1 to 6,
    /// but counts at most three per 'row,column' key; it returns false once that room already has
    /// three.
    /// </summary>
    public bool AddGraveStone(int row, int columns, Vector3 position)
    {
        System.Random random = new System.Random();
        int i = random.Next(1, 7);
        GameObject graveStone = GameApp.InstantiatePrefab("Effect/Prefabs/Tombstone" + i);
        graveStone.transform.position = position;
        mStones.Add(graveStone);
        string key = row + "," + columns;
        if (!mGraveStone.ContainsKey(key))
        {
            mGraveStone.Add(key, 0);
        }
        if (mGraveStone[key] < 3)
        {
            mGraveStone[key]++;
            return true;
        }
        return false;
    }

    private void DestroyStones()
    {
        foreach (GameObject gameObject in mStones)
        {
            GameObject.Destroy(gameObject);
        }
        mStones.Clear();
    }

    /// <summary>
    /// Joins 'row,column,count' entries with ';', e.g. '2,3,1;0,1,3'; the last separator is
    /// trimmed.
    /// </summary>
    private string StonesToString()
    {
        string str = string.Empty;
        foreach (string key in mGraveStone.Keys)
        {
            str += key + "," + mGraveStone[key] + ";";
        }
        if (str.Length > 0)
        {
            str = str.Substring(0, str.Length - 1);
        }
        return str;
    }
    #endregion

    #region 放置设施
    /// <summary>
    /// A room whose ceiling, wall and floor all hold the moving facility's id counts as available;
    /// if only some slots hold it, those slots are treated like any other occupant.
    /// </summary>
    private bool IsCanMoveWithOneRoom(Room room, FacilityTemplate facilityTemplate, int moveId)
    {
        if (room == null)
        {
            return false;
        }
        if (room.Ceiling == moveId && room.Wall == moveId && room.Floor == moveId)
        {
            return true;
        }
        return IsCanMoveWithOneRoom(room, facilityTemplate);
    }

    /// <summary>
    /// Checks only the slots the template uses, so a wall-only facility fits a room whose ceiling
    /// and floor are taken; a null (off-grid) room never fits.
    /// </summary>
    private bool IsCanMoveWithOneRoom(Room room, FacilityTemplate facilityTemplate)
    {
        if (room == null)
        {
            return false;
        }
        if (facilityTemplate.PlacementCeiling && room.Ceiling != 0)
        {
            return false;
        }
        if (facilityTemplate.PlacementWall && room.Wall != 0)
        {
            return false;
        }
        if (facilityTemplate.PlacementFloor && room.Floor != 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Staying in place is always allowed, and a stair may only move within its own row; otherwise
    /// every room across the facility's Tile width from the target must fit.
    /// </summary>
    public bool IsCanMoveToNewLocation(Facility facility, FacilityLocation newLocation)
    {
        Room room = GetRoomByLocation(newLocation.Rows, newLocation.Columns);
        if (room == null)
        {
            return false;
        }
        if (facility.LocationRows == newLocation.Rows &&
            facility.LocationColumns == newLocation.Columns)
        {
            return true;
        }
        if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Stair &&
            facility.LocationRows != room.Rows)
        {
            return false;
        }
        if (IsCanMoveToNewLocation(room, facility.FacilityTemplate, facility.FacilityId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: Tile 3 starting at column 4 tests columns 4, 5 and 6, and any column off the grid
    /// fails.
    /// </summary>
    private bool IsCanMoveToNewLocation(Room startRoom, FacilityTemplate facilityTemplate, int facilityId)
    {
        if (startRoom == null)
        {
            return false;
        }
        for (int i = 0; i < facilityTemplate.Tile; i++)
        {
            if (!IsCanMoveWithOneRoom(GetRoomByLocation(startRoom.Rows, startRoom.Columns + i), facilityTemplate, facilityId))
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region 矿工管理
    /// <summary>
    /// Skipped while a battle player is running. Each upgrading building that no hut already serves
    /// gets the first idle hut, if there is one; counts are then refreshed and every hut shows its
    /// worker.
    /// </summary>
    private void InitWorker()
    {
        if (GameApp.BattleSystem.Player != null && GameApp.BattleSystem.Player.IsRunning)
        {
            return;
        }
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                Building building = (Building)facility;
                if (building.BuildingState == EBuildingState.Upgrade)
                {
                    bool isHave = false;
                    List<WorkerHut> workerHuts = WorkerHuts;
                    foreach (WorkerHut workerHut in workerHuts)
                    {
                        if (workerHut.BuildingId == building.FacilityId)
                        {
                            isHave = true;
                            break;
                        }
                    }
                    if (!isHave)
                    {
                        WorkerHut workerHut = GetFreeWorkerHut();
                        if (workerHut != null)
                        {
                            workerHut.BuildingId = building.FacilityId;
                        }
                    }
                }
            }
        }
        CountWorker();
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                workerHut.ShowWorker();
            }
        }
    }

    /// <summary>
    /// Matches huts by Type rather than BuildType. Example: 3 huts with one busy give WorkerNumber
    /// 2 and WorkerMaxNumber 3.
    /// </summary>
    private void CountWorker()
    {
        int workerNumber = 0;
        int workerMaxNumber = 0;
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.Type == (int)EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                if (workerHut.BuildingId == 0)
                {
                    workerNumber++;
                }
                workerMaxNumber++;
            }
        }
        mWorkerNumber = workerNumber;
        mWorkerMaxNumber = workerMaxNumber;
    }

    /// <summary>
    /// Releases every hut assigned to the given id; callers run CountWorker afterwards.
    /// </summary>
    private void FreeWorker(int FacilityId)
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.Type == (int)EBuildingType.Worker)
            {
                WorkerHut workerHut = (WorkerHut)facility;
                if (workerHut.BuildingId == FacilityId)
                {
                    workerHut.BuildingId = 0;
                }
            }
        }
    }
    #endregion

    #region 资源管理
    /// <summary>
    /// Sums the stock each building actually holds (the palace for both gold and meat, storages for
    /// their own resource), with no level filter, unlike CountGoldAndMeatMax.
    /// </summary>
    private void CountGoldAndMeatStock()
    {
        int gold = 0;
        int meat = 0;
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                switch (facility.FacilityTemplate.Type)
                {
                    case (int)EBuildingType.Palace:
                        Palace palace = (Palace)facility;
                        gold += (int)palace.GoldStock;
                        meat += (int)palace.MeatStock;
                        break;
                    case (int)EBuildingType.GoldStorage:
                        Storage goldStock = (Storage)facility;
                        gold += (int)goldStock.GoldStock;
                        break;
                    case (int)EBuildingType.MeatStorage:
                        Storage meatStock = (Storage)facility;
                        meat += (int)meatStock.MeatStock;
                        break;
                    default:
                        break;
                }
            }
        }
        mGoldStockTotal = gold;
        mMeatStockTotal = meat;
    }

    /// <summary>
    /// Only buildings with a level above 0 count. Example: a palace with gold capacity 1000 and two
    /// gold storages of 5000 give GoldMax 11000.
    /// </summary>
    public void CountGoldAndMeatMax()
    {
        int gold = 0;
        int meat = 0;
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building && facility.FacilityTemplate.Level > 0)
            {
                switch (facility.FacilityTemplate.Type)
                {
                    case (int)EBuildingType.Palace:
                        gold += facility.FacilityTemplate.CapacityGold;
                        meat += facility.FacilityTemplate.CapacityMeat;
                        break;
                    case (int)EBuildingType.GoldStorage:
                        gold += facility.FacilityTemplate.CapacityGold;
                        break;
                    case (int)EBuildingType.MeatStorage:
                        meat += facility.FacilityTemplate.CapacityMeat;
                        break;
                    default:
                        break;
                }
            }
        }
        mGoldMax = gold;
        mMeatMax = meat;
    }

    /// <summary>
    /// Spends a currency only if the amount is not negative and the balance covers it; otherwise it
    /// returns false and changes nothing, and currency types not listed also fail. Crystal spends
    /// are also reported to TDGAItem.OnPurchase, and every success logs a reduct_resource event.
    /// </summary>
    public bool ReductResources(ECurrencyType currencyType, int number, string reason = "unknow", int reason_number = 1)
    {
        bool isScucess = false;
        switch (currencyType)
        {
            case ECurrencyType.Crystal:
                isScucess = ReductCrystal(number, reason, reason_number);
                break;
            case ECurrencyType.Gold:
                isScucess = ReductGold(number);
                break;
            case ECurrencyType.Meat:
                isScucess = ReductMeat(number);
                break;
            case ECurrencyType.Point:
                isScucess = ReductPoint(number);
                break;
            case ECurrencyType.Blood1:
                isScucess = ReductBlood1(number);
                break;
            case ECurrencyType.Blood2:
                isScucess = ReductBlood2(number);
                break;
            case ECurrencyType.Blood3:
                isScucess = ReductBlood3(number);
                break;
            case ECurrencyType.Blood4:
                isScucess = ReductBlood4(number);
                break;
            case ECurrencyType.Spirit:
                isScucess = ReductSpirit(number);
                break;
        }
        if (isScucess)
        {
            if (currencyType == ECurrencyType.Crystal)
            {
                TDGAItem.OnPurchase(reason, reason_number, number);
            }
            GA.API.Design.NewEvent("reduct_resource:" + currencyType.ToString() + ":" + reason, number);
        }
        return isScucess;
    }

    /// <summary>
    /// Each Reduct helper rejects negative amounts and amounts above the balance; spending 0
    /// succeeds.
    /// </summary>
    private bool ReductBlood1(int reductBlood1Number)
    {
        if (Blood1 < reductBlood1Number || reductBlood1Number < 0)
        {
            return false;
        }
        Blood1 -= reductBlood1Number;
        return true;
    }

    private bool ReductBlood2(int reductBlood2Number)
    {
        if (Blood2 < reductBlood2Number || reductBlood2Number < 0)
        {
            return false;
        }
        Blood2 -= reductBlood2Number;
        return true;
    }

    private bool ReductBlood3(int reductBlood3Number)
    {
        if (Blood3 < reductBlood3Number || reductBlood3Number < 0)
        {
            return false;
        }
        Blood3 -= reductBlood3Number;
        return true;
    }

    private bool ReductBlood4(int reductBlood4Number)
    {
        if (Blood4 < reductBlood4Number || reductBlood4Number < 0)
        {
            return false;
        }
        Blood4 -= reductBlood4Number;
        return true;
    }

    private bool ReductSpirit(int reductSpiritNumber)
    {
        if (Spirit < reductSpiritNumber || reductSpiritNumber < 0)
        {
            return false;
        }
        Spirit -= reductSpiritNumber;
        return true;
    }

    /// <summary>
    /// Writes to the magic room's own counter, which PointNumber reads back.
    /// </summary>
    private bool ReductPoint(int reductPointNumber)
    {
        if (MagicRoom == null)
        {
            return false;
        }
        if (PointNumber < reductPointNumber || reductPointNumber < 0)
        {
            return false;
        }
        MagicRoom.PointNumber -= reductPointNumber;
        return true;
    }

    private bool ReductCrystal(int reductCrystalNumber, string reason = "unknow", int reason_number = 1)
    {
        if (CrystalNumber < reductCrystalNumber || reductCrystalNumber < 0)
        {
            return false;
        }
        CrystalNumber -= reductCrystalNumber;
        return true;
    }

    /// <summary>
    /// Lowers the total first, then AllotGold spreads the new total over the buildings, so the
    /// per-building stocks follow the total.
    /// </summary>
    private bool ReductGold(int reductGoldNumber)
    {
        if (mGoldStockTotal < reductGoldNumber || reductGoldNumber < 0)
        {
            return false;
        }
        mGoldStockTotal -= reductGoldNumber;
        AllotGold(mGoldStockTotal);
        return true;
    }

    private bool ReductMeat(int reductMeatNumber)
    {
        if (mMeatStockTotal < reductMeatNumber || reductMeatNumber < 0)
        {
            return false;
        }
        mMeatStockTotal -= reductMeatNumber;
        AllotMeat(mMeatStockTotal);
        return true;
    }

    /// <summary>
    /// Shortfall is the required amount minus the amount held, e.g. needing 500 with 320 gives 180.
    /// It is negative when enough is held and 0 for other currencies.
    /// </summary>
    public int ResourcesDvalue(ECurrencyType currencyType, int number)
    {
        switch (currencyType)
        {
            case ECurrencyType.Crystal:
                return number - (int)CrystalNumber;
            case ECurrencyType.Gold:
                return number - mGoldStockTotal;
            case ECurrencyType.Meat:
                return number - mMeatStockTotal;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Logs an add_resource event first, even for currencies it does not handle. Gold and meat are
    /// clamped to capacity, which discards any excess, and then redistributed; crystal rewards
    /// whose reason is not IAP are also reported to TDGAVirtualCurrency. Amounts are not checked
    /// for sign.
    /// </summary>
    public void AddResources(ECurrencyType currencyType, int number, string reason = "unknow")
    {
        GA.API.Design.NewEvent("add_resource:" + currencyType.ToString() + ":" + reason, number);
        switch (currencyType)
        {
            case ECurrencyType.Crystal:
                {
                    UnityEngine.Debug.Log("Add Crystal: " + number);
                    CrystalNumber += number;
                    if (reason != "IAP")
                    {
                        TDGAVirtualCurrency.OnReward(number, reason);
                    }
                    break;
                }
            case ECurrencyType.Gold:
                mGoldStockTotal += number;
                if (mGoldStockTotal > GoldMax)
                {
                    mGoldStockTotal = GoldMax;
                }
                GameApp.TaskSystem.AddPoint(ETaskType.StorageResources, (int)ECurrencyType.Gold, mGoldStockTotal);
                AllotGold(mGoldStockTotal);
                break;
            case ECurrencyType.Meat:
                mMeatStockTotal += number;
                if (mMeatStockTotal > MeatMax)
                {
                    mMeatStockTotal = MeatMax;
                }
                GameApp.TaskSystem.AddPoint(ETaskType.StorageResources, (int)ECurrencyType.Meat, mMeatStockTotal);
                AllotMeat(mMeatStockTotal);
                break;
            case ECurrencyType.Blood1:
                Blood1 += number;
                break;
            case ECurrencyType.Blood2:
                Blood2 += number;
                break;
            case ECurrencyType.Blood3:
                Blood3 += number;
                break;
            case ECurrencyType.Blood4:
                Blood4 += number;
                break;
            case ECurrencyType.Spirit:
                Spirit += number;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Targets built palaces and gold storages, and returns whatever could not be placed; see the
    /// two-argument overload.
    /// </summary>
    private int AllotGold(int totalGoldNumber)
    {
        List<Facility> goldStocks = new List<Facility>();
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.Level > 0)
            {
                switch (facility.FacilityTemplate.Type)
                {
                    case (int)EBuildingType.Palace:
                        goldStocks.Add(facility);
                        break;
                    case (int)EBuildingType.GoldStorage:
                        goldStocks.Add(facility);
                        break;
                    default:
                        break;
                }
            }
        }
        return AllotGold(totalGoldNumber, goldStocks);
    }

    /// <summary>
    /// Shares the total evenly under capacity caps. Buildings whose share exceeds their capacity
    /// are filled to capacity and dropped, and the rest is shared again; when none overflows, each
    /// remaining building gets total / count and 0 is returned. Example: 9000 over a palace capped
    /// at 2000 and two storages capped at 5000 gives a share of 3000, so the palace gets 2000 and
    /// the storages 3500 each. At 15000 everything fills and 3000 is returned.
    /// </summary>
    private int AllotGold(int totalGoldNumber, List<Facility> goldStocks)
    {
        if (goldStocks.Count <= 0)
        {
            return totalGoldNumber;
        }
        int average = totalGoldNumber / goldStocks.Count;
        bool isOver = false;
        List<Facility> hadAllot = new List<Facility>();
        foreach (Facility facility in goldStocks)
        {
            switch (facility.FacilityTemplate.Type)
            {
                case (int)EBuildingType.Palace:
                    if (average > facility.FacilityTemplate.CapacityGold)
                    {
                        Palace palace = (Palace)facility;
                        palace.GoldStock = facility.FacilityTemplate.CapacityGold;
                        totalGoldNumber -= palace.GoldStock;
                        hadAllot.Add(facility);
                        isOver = true;
                    }
                    break;
                case (int)EBuildingType.GoldStorage:
                    if (average > facility.FacilityTemplate.CapacityGold)
                    {
                        Storage goldStock = (Storage)facility;
                        goldStock.GoldStock = facility.FacilityTemplate.CapacityGold;
                        totalGoldNumber -= goldStock.GoldStock;
                        hadAllot.Add(facility);
                        isOver = true;
                    }
                    break;
                default:
                    break;

            }
        }
        foreach (Facility item in hadAllot)
        {
            goldStocks.Remove(item);
        }
        if (isOver)
        {
            return AllotGold(totalGoldNumber, goldStocks);
        }
        else
        {
            // Integer division drops the remainder, e.g. 7001 over two storages sets 3500 in each.
            if (goldStocks.Count > 0)
            {
                average = totalGoldNumber / goldStocks.Count;
                foreach (Facility facility in goldStocks)
                {
                    switch (facility.FacilityTemplate.Type)
                    {
                        case (int)EBuildingType.Palace:
                            Palace palace = (Palace)facility;
                            palace.GoldStock = average;
                            break;
                        case (int)EBuildingType.GoldStorage:
                            Storage goldStock = (Storage)facility;
                            goldStock.GoldStock = average;
                            break;
                        default:
                            break;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Meat counterpart of AllotGold, using palaces, meat storages and CapacityMeat.
    /// </summary>
    private int AllotMeat(int totalMeatNumber)
    {
        List<Facility> meatStocks = new List<Facility>();
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building
                && facility.FacilityTemplate.Level > 0)
            {
                switch (facility.FacilityTemplate.Type)
                {
                    case (int)EBuildingType.Palace:
                        meatStocks.Add(facility);
                        break;
                    case (int)EBuildingType.MeatStorage:
                        meatStocks.Add(facility);
                        break;
                    default:
                        break;
                }
            }
        }
        return AllotMeat(totalMeatNumber, meatStocks);
    }

    /// <summary>
    /// Same capped, recursive even split as the gold overload, returning the meat that no building
    /// could hold.
    /// </summary>
    private int AllotMeat(int totalMeatNumber, List<Facility> meatStocks)
    {
        if (meatStocks.Count <= 0)
        {
            return totalMeatNumber;
        }
        int average = totalMeatNumber / meatStocks.Count;
        bool isOver = false;
        List<Facility> hadAllot = new List<Facility>();
        foreach (Facility facility in meatStocks)
        {
            switch (facility.FacilityTemplate.Type)
            {
                case (int)EBuildingType.Palace:
                    if (average > facility.FacilityTemplate.CapacityMeat)
                    {
                        Palace palace = (Palace)facility;
                        palace.MeatStock = facility.FacilityTemplate.CapacityMeat;
                        totalMeatNumber -= palace.MeatStock;
                        hadAllot.Add(facility);
                        isOver = true;
                    }
                    break;
                case (int)EBuildingType.MeatStorage:
                    if (average > facility.FacilityTemplate.CapacityMeat)
                    {
                        Storage meatStock = (Storage)facility;
                        meatStock.MeatStock = facility.FacilityTemplate.CapacityMeat;
                        totalMeatNumber -= meatStock.MeatStock;
                        hadAllot.Add(facility);
                        isOver = true;
                    }
                    break;
                default:
                    break;

            }
        }
        foreach (Facility item in hadAllot)
        {
            meatStocks.Remove(item);
        }
        if (isOver)
        {
            return AllotMeat(totalMeatNumber, meatStocks);
        }
        else
        {
            if (meatStocks.Count > 0)
            {
                average = totalMeatNumber / meatStocks.Count;
                foreach (Facility facility in meatStocks)
                {
                    switch (facility.FacilityTemplate.Type)
                    {
                        case (int)EBuildingType.Palace:
                            Palace palace = (Palace)facility;
                            palace.MeatStock = average;
                            break;
                        case (int)EBuildingType.MeatStorage:
                            Storage meatStock = (Storage)facility;
                            meatStock.MeatStock = average;
                            break;
                        default:
                            break;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Adds collected gold and redistributes it. If some could not be stored, the total is set to
    /// GoldMax and the overflow is returned: with 500 free space, collecting 800 returns 300.
    /// Non-positive amounts return 0 and change nothing.
    /// </summary>
    public int CollectGold(int collectGold)
    {
        if (collectGold <= 0)
        {
            return 0;
        }
        mGoldStockTotal += collectGold;
        int redundant = AllotGold(mGoldStockTotal);
        if (redundant > 0)
        {
            mGoldStockTotal = mGoldMax;
        }
        return redundant;
    }

    /// <summary>
    /// Meat counterpart of CollectGold: the overflow is returned and the total is pinned to
    /// MeatMax.
    /// </summary>
    public int CollectMeat(int collectMeat)
    {
        if (collectMeat <= 0)
        {
            return 0;
        }
        mMeatStockTotal += collectMeat;
        int redundant = AllotMeat(mMeatStockTotal);
        if (redundant > 0)
        {
            mMeatStockTotal = mMeatMax;
        }
        return redundant;
    }

    /// <summary>
    /// Each mine's hourly output times its efficiency is truncated to an int before summing; only
    /// gold and meat mines are counted.
    /// </summary>
    public void CountProductHour()
    {
        int goldHour = 0;
        int meatHour = 0;
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                if (facility.FacilityTemplate.BuildType == EBuildingType.GoldMine ||
                facility.FacilityTemplate.BuildType == EBuildingType.MeatMine)
                {
                    Mine mine = (Mine)facility;
                    switch (mine.FacilityTemplate.ProductCurrencyType)
                    {
                        case ECurrencyType.Gold:
                            goldHour += (int)(mine.CountProductHour() * mine.GetMineEfficiency());
                            break;
                        case ECurrencyType.Meat:
                            meatHour += (int)(mine.CountProductHour() * mine.GetMineEfficiency());
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        mProductGoldHour = goldHour;
        mProductMeatHour = meatHour;
    }
    #endregion


    /// <summary>
    /// Surplus over the current level's threshold rolls into the next level, repeated by the
    /// recursive call with 0. Example: with thresholds 100, 150 and 200, level 1 at 90 experience
    /// plus 200 ends at level 3 with 40.
    /// </summary>
    public void AddExprince(int exp)
    {
        ExpNumber += exp;
        if (ExpNumber >= GameWorld.GetExpMaxByLevelUp(PlayerLevel))
        {
            ExpNumber -= GameWorld.GetExpMaxByLevelUp(PlayerLevel);
            PlayerLevel++;
            AddExprince(0);
        }
    }

    /// <summary>
    /// Negative amounts are rejected. Currency types not listed have a balance of 0, so only an
    /// amount of 0 passes for them.
    /// </summary>
    public bool IsEnoughCurrency(ECurrencyType currencyType, int value)
    {
        if (value < 0)
        {
            return false;
        }
        int balance = 0;
        switch (currencyType)
        {
            case ECurrencyType.Crystal:
                balance = CrystalNumber;
                break;
            case ECurrencyType.Gold:
                balance = GoldStockTotal;
                break;
            case ECurrencyType.Meat:
                balance = MeatStockTotal;
                break;
            case ECurrencyType.Point:
                balance = PointNumber;
                break;
            case ECurrencyType.Blood1:
                balance = Blood1;
                break;
            case ECurrencyType.Blood2:
                balance = Blood2;
                break;
            case ECurrencyType.Blood3:
                balance = Blood3;
                break;
            case ECurrencyType.Blood4:
                balance = Blood4;
                break;
            case ECurrencyType.Spirit:
                balance = Spirit;
                break;
            default:
                break;
        }
        if (balance >= value)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false and leaves the count unchanged when fewer than number hearts remain.
    /// </summary>
    public bool ReductHeart(int number)
    {
        if (HeartNumber >= number)
        {
            HeartNumber -= number;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only gold and meat have capacities; every other currency reports not full.
    /// </summary>
    public bool IsFullCurrency(ECurrencyType type)
    {
        switch (type)
        {
            case ECurrencyType.Gold:
                if (mGoldStockTotal >= mGoldMax)
                {
                    return true;
                }
                break;
            case ECurrencyType.Meat:
                if (mMeatStockTotal >= mMeatMax)
                {
                    return true;
                }
                break;
            default:
                break;
        }
        return false;
    }

    #region NPC/PVE
    /// <summary>
    /// Pays each positive reward field through the usual paths, so gold and meat are capped; player
    /// experience goes through AddExprince and hearts may pass the cap.
    /// </summary>
    public void AddNpcResource(NpcReward reward)
    {
        if (reward.mGold > 0)
        {
            AddResources(ECurrencyType.Gold, reward.mGold, "pve_loot");
        }
        if (reward.mMeat > 0)
        {
            AddResources(ECurrencyType.Meat, reward.mMeat, "pve_loot");
        }
        if (reward.mCrystal > 0)
        {
            AddResources(ECurrencyType.Crystal, reward.mCrystal, "pve_loot");
        }
        if (reward.mPlayerExp > 0)
        {
            AddExprince(reward.mPlayerExp);
        }
        if (reward.mBoold_1 > 0)
        {
            AddResources(ECurrencyType.Blood1, reward.mBoold_1, "pve_loot");
        }
        if (reward.mBoold_2 > 0)
        {
            AddResources(ECurrencyType.Blood2, reward.mBoold_2, "pve_loot");
        }
        if (reward.mBoold_3 > 0)
        {
            AddResources(ECurrencyType.Blood3, reward.mBoold_3, "pve_loot");
        }
        if (reward.mBoold_4 > 0)
        {
            AddResources(ECurrencyType.Blood4, reward.mBoold_4, "pve_loot");
        }
        if (reward.mSpirit > 0)
        {
            AddResources(ECurrencyType.Spirit, reward.mSpirit, "pve_loot");
        }
        if (reward.mHeart > 0)
        {
            AddHeart(reward.mHeart, true);
        }
    }
    #endregion

    #region 建造/拆除/升级管理
    public void AddUpGradeBuilding(Building building)
    {
        if (!UpGradeBuildings.Contains(building))
        {
            UpGradeBuildings.Add(building);
        }
    }

    /// <summary>
    /// Ignored unless the building is in UpGradeBuildings, so it acts once per upgrade. It grants
    /// experience, closes the build panels if this building is selected, completes the upgrade,
    /// releases its worker, invalidates the cached building lists and updates level achievements.
    /// </summary>
    public void FinishUpGradeBuilding(Building building)
    {
        if (UpGradeBuildings.Contains(building))
        {
            UpGradeBuildings.Remove(building);
            AddExprince(building.FacilityTemplate.ExperienceValue);
            if (GameApp.GameGui.ChoisedFacility == building)
            {
                GameApp.GameGui.OnSaveFacilityNewLocation(); //先完成数据修改再取消
                if (GameApp.GameGui.OnMoveCamera != null)
                {
                    GameApp.GameGui.OnMoveCamera(false);
                }
                GameApp.GameGui.CloseUI(EUiPanel.Arrows);
                GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
            }
            building.FinishUpGrade(true);//因为设施序号可能相同，所以要等控件关闭后在完成修改。
            FreeWorker(building.FacilityId);
            CountWorker();
            CheckChangeBuilding(building);
            CheckAchievement(building);
        }
    }

    /// <summary>
    /// Pays crystalNumber to finish an upgrade at once and recounts gold and meat stock afterwards;
    /// if the payment fails, the crystal window opens instead.
    /// </summary>
    public void FinishWorkeNow(int crystalNumber, Building building)
    {
        if (building != null && building.BuildingState == EBuildingState.Upgrade)
        {
            if (ReductResources(ECurrencyType.Crystal, crystalNumber,"finish_build_" + building.FacilityTemplate.BuildType.ToString(), 1))
            {
                GameApp.GameWorld.AddRecordAction(ERecordAction.FinishTaining, new object[] { building.GetFinishUpgradeLeftTime(), 1, building.FacilityTemplate.TemplateID });
                FinishUpGradeBuilding(building);
                CountGoldAndMeatStock();
            }
            else
            {
                GameApp.GameGui.OpenUI(EUiPanel.WindowGetCrystal);
            }
        }
    }

    /// <summary>
    /// Needs an idle worker unless the building is a worker hut. A hut's cost comes from
    /// WorkerHurtCrystal, given the current hut count and the base cost. When the funds are short,
    /// crystals open the buy window and other currencies open a top-up offer that calls SureUpGrade
    /// on confirmation; otherwise SureUpGrade runs at once.
    /// </summary>
    public void StartUpGradeBuilding(Building building)
    {
        if (WorkerNumber <= 0 && building.FacilityTemplate.BuildType != EBuildingType.Worker)
        {
            GameApp.GameGui.OpenUI(EUiPanel.Builder);
        }
        else
        {
            ECurrencyType currencyType = building.FacilityTemplate.UpGradeCurrencyType;
            int value = building.FacilityTemplate.UpgradeCosts;
            if (building.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                int startNumber = (int)WorkerMaxNumber;

                double result = (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), new object[] { startNumber, value });
                value = (int)result;
            }
            if (!IsEnoughCurrency(currencyType, value))
            {
                if (currencyType == ECurrencyType.Crystal)
                {
                    GameApp.GameGui.OpenUI(EUiPanel.WindowGetCrystal);
                }
                else
                {
                    XTable table = new XTable();
                    table["Type"] = (int)BuyCrystalType.StockNotEnough;
                    table["CurrencyType"] = (int)currencyType;
                    table["Name"] = building.FacilityTemplate.Names[1];
                    table["Number"] = ResourcesDvalue(currencyType, value);
                    table["Action"] = 4;
                    table["TemplateId"] = building.FacilityTemplate.TemplateID;
                    GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, table, SureUpGrade);
                }
            }
            else
            {
                SureUpGrade();
            }
        }
    }

    /// <summary>
    /// Acts on the GUI's chosen facility rather than a parameter, so that selection must still be
    /// the building being upgraded. It recomputes the cost, charges it, starts the upgrade and
    /// binds the first idle hut, which must exist because the hut is used without a null check.
    /// </summary>
    private void SureUpGrade()
    {
        Building building = (Building)GameApp.GameGui.ChoisedFacility;
        int value = building.FacilityTemplate.UpgradeCosts;
        if (building.FacilityTemplate.BuildType == EBuildingType.Worker)
        {
            int startNumber = (int)WorkerMaxNumber;

            double result = (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), new object[] { startNumber, value });
            value = (int)result;
        }
        if (ReductResources(building.FacilityTemplate.UpGradeCurrencyType, value, "buy_worker", 1))
        {
            GameApp.GameWorld.AddRecordAction(ERecordAction.UpgradeBuilding, new object[] { building.FacilityTemplate.TemplateID });
            building.StartUpGrade();
            AddUpGradeBuilding(building);
            WorkerHut workerHut = GetFreeWorkerHut();
            workerHut.BuildingId = building.FacilityId;
            CountWorker();
            GameApp.GameGui.ReduceLocationChoiseFacilitys();      
            if (GameApp.GameGui.OnMoveCamera != null)
            {
                GameApp.GameGui.OnMoveCamera(false);
            }
            GameApp.GameGui.CloseUI(EUiPanel.Arrows);
            GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
            GameApp.GameGui.CloseUI(EUiPanel.BuildingInfo);
            if (building.FacilityTemplate.BuildType == EBuildingType.Worker)
            {
                GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
                GA.API.Design.NewEvent("use_crystal:buy_worker", value);
            }
        }
    }

    /// <summary>
    /// Template level 0 routes to SureCancelBuild, which also removes the building; other levels
    /// route to SureCancelUpgrade. Both wait for confirmation in a two-button window.
    /// </summary>
    public void CancelGradeBuilding(Building building)
    {
        if (building.FacilityTemplate.Level == 0)
        {
            XTable table = new XTable();
            table["Type"] = 4;
            GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, table, SureCancelBuild);
        }
        else
        {
            XTable table = new XTable();
            table["Type"] = 3;
            GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, table, SureCancelUpgrade);
        }
    }

    /// <summary>
    /// Refunds UpgradeCosts times CancelUpGradePersent, truncated (1000 at 0.5 refunds 500); gold
    /// and meat refunds are still clamped by AddResources.
    /// </summary>
    private void SureCancelUpgrade()
    {
        Building building = (Building)GameApp.GameGui.ChoisedFacility;
        if (building == null)
        {
            return;
        }
        AddResources(building.FacilityTemplate.UpGradeCurrencyType, (int)(building.FacilityTemplate.UpgradeCosts * CommonSettings.CancelUpGradePersent), "cancel_upgrade_building");
        GameApp.GameWorld.AddRecordAction(ERecordAction.CancelUpgrade, new object[] { building.FacilityTemplate.TemplateID });
        if (UpGradeBuildings.Contains(building))
        {
            UpGradeBuildings.Remove(building);
        }
        building.FinishUpGrade(false);
        GameApp.GameGui.CancelVirtualBuilding();
        FreeWorker(building.FacilityId);
        CountWorker();
        GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
        if (GameApp.GameGui.OnMoveCamera != null)
        {
            GameApp.GameGui.OnMoveCamera(false);
        }
    }

    /// <summary>
    /// Same refund as a cancelled upgrade, then a level-0 building is removed from Facilities and
    /// the scene, and CancelBuild clears the GUI selection and room ids.
    /// </summary>
    private void SureCancelBuild()
    {
        Building building = (Building)GameApp.GameGui.ChoisedFacility;
        if (building == null)
        {
            return;
        }
        AddResources(building.FacilityTemplate.UpGradeCurrencyType, (int)(building.FacilityTemplate.UpgradeCosts * CommonSettings.CancelUpGradePersent), "cancel_build_building");
        GameApp.GameWorld.AddRecordAction(ERecordAction.CancelBuild, new object[] { building.FacilityTemplate.TemplateID,building.FacilityId });
        if (UpGradeBuildings.Contains(building))
        {
            UpGradeBuildings.Remove(building);
        }
        building.FinishUpGrade(false);
        if (building.FacilityTemplate.Level == 0)
        {
            RemoveFacility(building);
        }
        CancelBuild();
        FreeWorker(building.FacilityId);
        CountWorker();
        GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
        if (GameApp.GameGui.OnMoveCamera != null)
        {
            GameApp.GameGui.OnMoveCamera(false);
        }
    }

    /// <summary>
    /// A pre-check only, so nothing is spent; currency types other than crystal, gold and meat
    /// always pass.
    /// </summary>
    public EPrepareBuildResult PrepareCreateNewBuilding(BuildTemplate buildTemplate)
    {
        switch (buildTemplate.CurrencyType)
        {
            case ECurrencyType.Crystal:
                if (CrystalNumber < buildTemplate.Price)
                {
                    return EPrepareBuildResult.NoMoreCrystal;
                }
                break;
            case ECurrencyType.Gold:
                if (mGoldStockTotal < buildTemplate.Price)
                {
                    return EPrepareBuildResult.NoMoreGold;
                }
                break;
            case ECurrencyType.Meat:
                if (mMeatStockTotal < buildTemplate.Price)
                {
                    return EPrepareBuildResult.NoMoreMeat;
                }
                break;
            default:
                break;
        }
        return EPrepareBuildResult.Scucess;
    }

    /// <summary>
    /// The preview building is not added to Facilities. It is placed at the first free spot and
    /// handed to the GUI as the selection, with its Stand animation looping; non-building templates
    /// are ignored, and when no spot is free a no-space tip is shown.
    /// </summary>
    public void CreateVirtualBuilding(BuildTemplate buildTemplate)
    {
        FacilityTemplate facilityTemplate = FacilityTemplate.GetTemplate(buildTemplate.Building);
        if (facilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            FacilityLocation facilityLocation = GetVirtualBuildingBirthLocation(facilityTemplate);
            if (facilityLocation != null)
            {
                Building building = Building.NewChildClass((EBuildingType)Enum.Parse(typeof(EBuildingType), facilityTemplate.Type + string.Empty));
                building.mTown = this;
                building.FacilityTemplate = facilityTemplate;
                building.LocationRows = facilityLocation.Rows;
                building.LocationColumns = facilityLocation.Columns;
                building.InitGameObject();
                Room room = GetRoomByLocation(building.LocationRows, building.LocationColumns);
                building.SetPosition(room.Position);
                GameApp.GameGui.SetVirtualBuildingToChoiseFacility(building);
                building.GameObject.animation.Play("Stand");
                building.GameObject.animation.wrapMode = WrapMode.Loop;
            }
            else
            {
                GameApp.GameGui.AddTips(ETipsType.NoSpace);
            }

        }
    }

    /// <summary>
    /// Row-major search for the first run of Tile adjacent rooms that all fit; on a 5-column grid,
    /// a Tile 2 template tries start columns 0 to 3 on each row.
    /// </summary>
    private FacilityLocation GetVirtualBuildingBirthLocation(FacilityTemplate facilityTemplate)
    {
        int tile = facilityTemplate.Tile;
        for (int rows = 0; rows < RowsNumber; rows++)
        {
            for (int columns = 0; columns <= ColumnsNumber - tile; columns++)
            {
                bool isSutable = true;
                for (int columnsNumber = columns; columnsNumber < columns + tile; columnsNumber++)
                {
                    Room room = GetRoomByLocation(rows, columnsNumber);
                    if (!IsCanMoveWithOneRoom(room, facilityTemplate))
                    {
                        isSutable = false;
                        break;
                    }
                }
                if (isSutable)
                {
                    return new FacilityLocation(rows, columns);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Discards the GUI's chosen facility: destroys its object, clears the selection and
    /// force-clears its room ids.
    /// </summary>
    public void CancelBuild()
    {
        Facility facility = GameApp.GameGui.ChoisedFacility;
        GameObject.Destroy(facility.GameObject);
        GameApp.GameGui.CancelVirtualBuilding();
        facility.ClearRoomIdForce();
        if (GameApp.GameGui.OnMoveCamera != null)
        {
            GameApp.GameGui.OnMoveCamera(false);
        }
    }

    /// <summary>
    /// Commits the preview. With no matching BuildTemplate the preview is cancelled; with no idle
    /// worker (unless it is a hut) the builder panel opens and the preview stays. Funds are checked
    /// with GameWorld.IsEnoughResouce, with the same shortfall offer as upgrades.
    /// </summary>
    public void ConfirmBuild()
    {
        Facility facility = GameApp.GameGui.ChoisedFacility;
        BuildTemplate buildTemplate = GetBuildTemplateByFacilityTemplateId(facility.FacilityTemplate.TemplateID);
        if (buildTemplate == null)
        {
            CancelBuild();
            return;
        }

        if (WorkerNumber <= 0 && facility.FacilityTemplate.BuildType != EBuildingType.Worker)
        {
            GameApp.GameGui.OpenUI(EUiPanel.Builder);
            return;
        }

        ECurrencyType currencyType = buildTemplate.CurrencyType;
        int value = buildTemplate.Price;
        FacilityTemplate template = FacilityTemplate.GetTemplate(buildTemplate.Building);
        if (template.BuildType == EBuildingType.Worker)
        {
            int startNumber = (int)WorkerMaxNumber;

            double result = (double)GameApp.InvokeFunction(ELuaFucntionName.WorkerHurtCrystal.ToString(), new object[] { startNumber, buildTemplate.Price });
            value = (int)result;
        }
        if (!GameWorld.IsEnoughResouce(currencyType, value))
        {
            if (currencyType == ECurrencyType.Crystal)
            {
                GameApp.GameGui.OpenUI(EUiPanel.WindowGetCrystal);
            }
            else
            {
                XTable table = new XTable();
                table["Type"] = (int)BuyCrystalType.StockNotEnough;
                table["CurrencyType"] = (int)buildTemplate.CurrencyType;
                table["Name"] = facility.FacilityTemplate.Names[1];
                table["Number"] = ResourcesDvalue(currencyType, value);
                table["Action"] = 4;
                table["TemplateId"] = facility.FacilityTemplate.TemplateID;
                GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, table, SureConfirmBuild);
            }
        }
        else
        {
            SureConfirmBuild();
        }
    }

    private void SureConfirmBuild()
    {
        Facility facility = GameApp.GameGui.ChoisedFacility;
        StartBuilding(facility);
        GameApp.GameGui.OnSaveFacilityNewLocation();
    }

    /// <summary>
    /// Gives the building a new id from Facility.FaclityMaxId, saves the chosen location, and
    /// registers it in Facilities and the object lookup; StartUpGradeBuilding then runs the worker
    /// and payment flow for its first level.
    /// </summary>
    public void StartBuilding(Facility facility)
    {
        Building building = (Building)facility;
        building.FacilityId = Facility.FaclityMaxId;
        building.SaveLocation(GameApp.GameGui.ChoisedLocation);
        Facilities.Add(building.FacilityId, building);
        CheckChangeBuilding(building);
        AddFacilityGameObjects(building);
        StartUpGradeBuilding(building);
        GameApp.GameGui.CancelVirtualBuilding();
    }

    /// <summary>
    /// Only buildings are removed; the scene object is destroyed only when it was registered in
    /// FacilityGameObjects.
    /// </summary>
    public void RemoveFacility(Facility facility)
    {
        if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            Building building = (Building)facility;
            Facilities.Remove(building.FacilityId);
            CheckChangeBuilding(building);
            if (FacilityGameObjects.ContainsKey(facility.GameObject))
            {
                UnityEngine.Object.Destroy(facility.GameObject);
                FacilityGameObjects.Remove(facility.GameObject);
            }
        }
    }

    private BuildTemplate GetBuildTemplateByFacilityTemplateId(int facilityTemplateID)
    {
        foreach (BuildTemplate buildTemplate in BuildTemplate.msTemplates.Values)
        {
            if (buildTemplate.Building == facilityTemplateID)
            {
                return buildTemplate;
            }
        }
        return null;
    }

    /// <summary>
    /// Marks the cached barracks, sentry room and throne lists for rebuild when a building of that
    /// kind is added, removed or finishes upgrading.
    /// </summary>
    private void CheckChangeBuilding(Building building)
    {
        EBuildingType buildingType = building.FacilityTemplate.BuildType;
        if (buildingType == EBuildingType.Barracks)
        {
            mIsBarracksChange = true;
        }
        if (buildingType == EBuildingType.SentryRoom)
        {
            mIsSentryRoomsChange = true;
        }
        if (buildingType == EBuildingType.HeroThrone)
        {
            mIsHeroThronesChange = true;
        }
    }
    #endregion

    #region 城堡数据
    /// <summary>
    /// Lazy caches behind the Palace and Laboratory getters.
    /// </summary>
    private Palace mPlace;
    private Laboratory mLaboratory;

    /// <summary>
    /// Room grid indexed [row, column]; mStairs holds one stair per row.
    /// </summary>
    private Room[,] mRooms;
    private Stair[] mStairs;
    private GameObject mTownGameObject;


    private MagicRoom mMagicRoom;
    #endregion

    #region NPC数据
    public NpcManager mNpcManager;

    /// <summary>
    /// Created only once; later loads keep the existing manager and do not apply npcInfo.
    /// </summary>
    private void InitNpcInfo(string npcInfo)
    {
        if (mNpcManager == null)
        {
            mNpcManager = new NpcManager();
            mNpcManager.InitNpcProcess(npcInfo);
        }
    }
    #endregion

    #region 出生点属性
    public Room BornCurrentRoom;
    public Vector3 BornDefaultPosition = new Vector3(-30f, 0f, 0f);
    #endregion

    #region 消息转换XTable
    /// <summary>
    /// Level, NickName and CastleLevel are read unconditionally; every other key is optional and
    /// left unset when absent, which lets partial tables be parsed as well.
    /// </summary>
    public static CS_Town GetSCTownByXTable(XTable message)
    {
        CS_Town town = new CS_Town();
        town.Level = message.Int("Level");
        
        town.NickName = message.String("NickName");
        town.CastleLevel = message.Int("CastleLevel");
        if (message.Contains("Experience"))
        {
            town.Experience = message.Int("Experience");
        }
        if (message.Contains("CrystalNumber"))
        {
            town.CrystalNumber = (SecureInt)message.Int("CrystalNumber");
        }
        if (message.Contains("PveInfoes"))
        {
            town.PveInfoes = message.String("PveInfoes");
        }
        if (message.Contains("AchievementInfo"))
        {
            town.AchievementInfo = message.String("AchievementInfo");
        }
        if (message.Contains("HeartNumber"))
        {
            town.HeartNumber = (SecureInt)message.Int("HeartNumber");
        }
        if (message.Contains("HeartStartTime"))
        {
            town.HeartStartTime = message.Int("HeartStartTime");
        }
        if (message.Contains("Medal"))
        {
            town.Medal = (SecureInt)message.Int("Medal");
        }
        if (message.Contains("PlayerId"))
        {
            town.PlayerId = message.Int("PlayerId");
        }
        if (message.Contains("GraveStone"))
        {
            town.GraveStone = message.String("GraveStone");
        }
        if (message.Contains("ProtectStartTime"))
        {
            town.ProtectStartTime = message.Int("ProtectStartTime");
        }
        if (message.Contains("ProtectTime"))
        {
            town.ProtectTime = message.Int("ProtectTime");
        }
        if (message.Contains("DailyQuest"))
        {
            town.DailyQuest = message.String("DailyQuest");
        }
        if (message.Contains("PrivateInfo"))
        {
            town.PrivateInfo = message.String("PrivateInfo");
        }
        if (message.Contains("Blood1"))
        {
            town.Blood1 = (SecureInt)message.Int("Blood1");
        }
        if (message.Contains("Blood2"))
        {
            town.Blood2 = (SecureInt)message.Int("Blood2");
        }
        if (message.Contains("Blood3"))
        {
            town.Blood3 = (SecureInt)message.Int("Blood3");
        }
        if (message.Contains("Blood4"))
        {
            town.Blood4 = (SecureInt)message.Int("Blood4");
        }
        if (message.Contains("SpiritNum"))
        {
            town.Spirit = (SecureInt)message.Int("SpiritNum");
        }
        if (message.Contains("CastleStyle"))
        {
            town.CastleStyle = message.String("CastleStyle");
        }
        if (message.Contains("Monsters"))
        {
            MonsterStringToList(message.String("Monsters"), town.Monsters);
        }
        if (message.Contains("Heroes"))
        {
            HeroStringToList(message.String("Heroes"), town.Heroes);
        }
        if (message.Contains("Facilities"))
        {
            FacilityStringToList(message.String("Facilities"), town.Facilities);
        }
        if (message.Contains("TaskInfo"))
        {
            town.TaskInfo = message.String("TaskInfo");
        }
        return town;
    }

    /// <summary>
    /// Entries look like 'type/count' joined by '*', e.g. '3/10*5/2'; an empty string gives an
    /// empty list.
    /// </summary>
    private static void MonsterStringToList(string stringMonster, List<CS_Town.MonsterInformation> list)
    {
        list.Clear();
        if (stringMonster.Length <= 0)
        {
            return;
        }
        string[] stringMonsters = stringMonster.Split('*');
        for (int i = 0; i < stringMonsters.Length; i++)
        {
            CS_Town.MonsterInformation monsterInformation = new CS_Town.MonsterInformation();
            string[] stringMonsrter = stringMonsters[i].Split('/');
            monsterInformation.MonsterType = int.Parse(stringMonsrter[0]);
            monsterInformation.Number = int.Parse(stringMonsrter[1]);
            list.Add(monsterInformation);
        }

    }

    /// <summary>
    /// Facilities are joined by '+' and fields by '~' in a fixed order of 17: instance id, id,
    /// template, row, column, upgrade start, resources, monsters, state, hero id, producing
    /// monsters, researches, point number, point start, produce start, accelerate start,
    /// researching. Nested lists use '*' between entries and '/' inside them; bad numbers throw
    /// from int.Parse.
    /// </summary>
    private static bool FacilityStringToList(string stringFacilities, List<CS_Town.FacilityInformation> listFailities)
    {
        listFailities.Clear();
        if (stringFacilities.Length <= 0)
        {
            return true;
        }
        string[] facility = stringFacilities.Split('+');
        for (int i = 0; i < facility.Length; i++)
        {
            string[] facilityInformation = facility[i].Split('~');
            CS_Town.FacilityInformation information = new CS_Town.FacilityInformation();
            information.InstanceId = int.Parse(facilityInformation[0]);
            information.Id = int.Parse(facilityInformation[1]);
            information.TemplateId = int.Parse(facilityInformation[2]);
            information.RowPosition = int.Parse(facilityInformation[3]);
            information.ColumnPosition = int.Parse(facilityInformation[4]);
            information.UpgradeStartTime = int.Parse(facilityInformation[5]);
            if (facilityInformation[6].Length > 0)
            {
                string[] Resources = facilityInformation[6].Split('*');//资源
                for (int j = 0; j < Resources.Length; j++)
                {
                    string[] Resource = Resources[j].Split('/');
                    CS_Town.ResourceInformation resourceInformation = new CS_Town.ResourceInformation();
                    resourceInformation.ResourceType = int.Parse(Resource[0]);
                    resourceInformation.Number = int.Parse(Resource[1]);
                    information.Resources.Add(resourceInformation);
                }
            }
            if (facilityInformation[7].Length > 0)
            {
                string[] Monsters = facilityInformation[7].Split('*');//怪物
                for (int j = 0; j < Monsters.Length; j++)
                {
                    string[] Monster = Monsters[j].Split('/');
                    CS_Town.MonsterInformation monsterInformation = new CS_Town.MonsterInformation();
                    monsterInformation.MonsterType = int.Parse(Monster[0]);
                    monsterInformation.Number = int.Parse(Monster[1]);
                    information.Monsters.Add(monsterInformation);
                }
            }
            information.State = int.Parse(facilityInformation[8]);
            information.HeroId = int.Parse(facilityInformation[9]);
            if (facilityInformation[10].Length > 0)
            {
                string[] producingMonsters = facilityInformation[10].Split('*');//生产的怪物
                for (int j = 0; j < producingMonsters.Length; j++)
                {
                    string[] producingMonster = producingMonsters[j].Split('/');
                    CS_Town.MonsterInformation monsterInformation = new CS_Town.MonsterInformation();
                    monsterInformation.MonsterType = int.Parse(producingMonster[0]);
                    monsterInformation.Number = int.Parse(producingMonster[1]);
                    information.ProducingMonsters.Add(monsterInformation);
                }
            }
            if (facilityInformation[11].Length > 0)
            {
                string[] researchs = facilityInformation[11].Split('*');//研究
                for (int j = 0; j < researchs.Length; j++)
                {
                    string[] research = researchs[j].Split('/');
                    CS_Town.ResearchInformation researchInformation = new CS_Town.ResearchInformation();
                    researchInformation.TypeId = int.Parse(research[0]);
                    researchInformation.Level = int.Parse(research[1]);
                    researchInformation.TypeResearch = int.Parse(research[2]);
                    information.Researchs.Add(researchInformation);
                }
            }
            information.PointNumber = int.Parse(facilityInformation[12]);
            information.PointStartTime = int.Parse(facilityInformation[13]);
            information.ProduceStartTime = int.Parse(facilityInformation[14]);
            information.AccelerateStartTime = int.Parse(facilityInformation[15]);
            // The research in progress is written as 'type*level*kind'; a single part, such as an
            // empty field, leaves Researching unset.
            string[] researchingString = facilityInformation[16].Split('*');//正在研究

            if (researchingString.Length > 1)
            {
                CS_Town.ResearchInformation researching = new CS_Town.ResearchInformation();
                researching.TypeId = int.Parse(researchingString[0]);
                researching.Level = int.Parse(researchingString[1]);
                researching.TypeResearch = int.Parse(researchingString[2]);
                information.Researching = researching;

            }
            listFailities.Add(information);
        }
        return true;
    }

    /// <summary>
    /// Each hero has ten '/' fields and heroes are joined by '*'; the passive skill field stays a
    /// string of ids joined by '~'.
    /// </summary>
    private static void HeroStringToList(string stringHeroes, List<CS_Town.HeroInformation> listHeroes)
    {
        listHeroes.Clear();
        if (stringHeroes.Length <= 0)
        {
            return;
        }
        string[] stringHero = stringHeroes.Split('*');
        for (int i = 0; i < stringHero.Length; i++)
        {
            CS_Town.HeroInformation heroInformation = new CS_Town.HeroInformation();
            string[] strHero = stringHero[i].Split('/');
            heroInformation.MonsterId = int.Parse(strHero[0]);
            heroInformation.Experience = int.Parse(strHero[1]);
            heroInformation.PassiveSkill = strHero[2];
            heroInformation.HpLife = int.Parse(strHero[3]);
            heroInformation.TPassiveSkill = int.Parse(strHero[4]);
            heroInformation.StarNumber = int.Parse(strHero[5]);
            heroInformation.EvolutionStartTime = int.Parse(strHero[6]);
            heroInformation.State = int.Parse(strHero[7]);
            heroInformation.SpiritStartTime = int.Parse(strHero[8]);
            heroInformation.HpRecoverStartTime = int.Parse(strHero[9]);
            listHeroes.Add(heroInformation);
        }
    }

    public XTable GetTownXTable()
    {
        return GetTownXTable(true);
    }

    /// <summary>
    /// A full table carries every field, a partial one only fields whose flag is raised. Facilities
    /// are added whenever the serialized string is non-empty, since TransFormTown already kept only
    /// changed facilities for partial tables; heart and protection values are sent in pairs.
    /// </summary>
    public XTable GetTownXTable(bool isFull)
    {
        CS_Town town = TransFormTown(isFull);
        XTable table = new XTable();
        table["ProtoName"] = "CS_TOWN";
        if (isFull || !isFull && mIsPlayerLevelChange)
        {
            table["Level"] = town.Level;
        }
        if (isFull || !isFull && mIsExpNumberChange)
        {
            table["Experience"] = town.Experience;
        }
        if (isFull || !isFull && mIsPalaceLevelChange)
        {
            table["CastleLevel"] = town.CastleLevel;
        }
        if (isFull || !isFull && mIsCrystalNumberChange)
        {
            table["CrystalNumber"] = town.CrystalNumber;
        }
        if (isFull || !isFull && mIsHeartNumberChange)
        {
            table["HeartNumber"] = town.HeartNumber;
            table["HeartStartTime"] = town.HeartStartTime;
        }
        if (isFull || !isFull && mIsMedalChange)
        {
            table["Medal"] = town.Medal;
        }
        if (isFull || !isFull && mIsProtectTimeChange)
        {
            table["ProtectStartTime"] = town.ProtectStartTime;
            table["ProtectTime"] = town.ProtectTime;
        }
        // Identity plus the gravestone, daily quest and private strings go only into full tables.
        if (isFull)
        {
            table["PlayerId"] = town.PlayerId;
            table["NickName"] = town.NickName;
            table["GraveStone"] = town.GraveStone;
            table["DailyQuest"] = town.DailyQuest;
            table["PrivateInfo"] = town.PrivateInfo;
        }
        // A partial table reads mNpcManager.mIsChanged, so the manager must exist; InitNpcInfo
        // creates it only when the player's own town is loaded.
        if (isFull || !isFull && mNpcManager.mIsChanged)
        {
            table["PveInfoes"] = town.PveInfoes;
        }
        if (isFull || !isFull && GameApp.AchievementSystem.mIsChanged)
        {
            table["AchievementInfo"] = town.AchievementInfo;
        }
        if (isFull || !isFull && mIsMonsterChanged)
        {
            table["Monsters"] = MonsterListToString(town.Monsters);
        }

        if (isFull || !isFull && mIsBlood1Change)
        {
            table["Blood1"] = town.Blood1;
        }
        if (isFull || !isFull && mIsBlood2Change)
        {
            table["Blood2"] = town.Blood2;
        }
        if (isFull || !isFull && mIsBlood3Change)
        {
            table["Blood3"] = town.Blood3;
        }
        if (isFull || !isFull && mIsBlood4Change)
        {
            table["Blood4"] = town.Blood4;
        }
        if (isFull || !isFull && mIsSpiritChange)
        {
            table["SpiritNum"] = town.Spirit;
        }
        if (isFull || !isFull && mIsHeroesChanged)
        {
            table["Heroes"] = HeroListToString(town.Heroes);
        }
        if (isFull || !isFull && GameApp.TaskSystem.mIsChange)
        {
            table["TaskInfo"] = town.TaskInfo;
        }

        string destStringFacilities = string.Empty;
        FacilityListToString(town.Facilities, ref destStringFacilities);
        if (destStringFacilities.Length > 0)
        {
            table["Facilities"] = destStringFacilities;
        }
        return table;
    }

    /// <summary>
    /// For GameApp.GameWorld.PlayerTown it adds PvE, achievement, task, heart, monster and hero
    /// data; other towns get empty strings for the three string fields. Full snapshots take each
    /// facility's InstanceId from its GameObject's GetInstanceID, partial ones from the stored
    /// InstanceId.
    /// </summary>
    public CS_Town TransFormTown(bool isFull)
    {
        CS_Town town = new CS_Town();

        #region 城主,墓碑
        town.CrystalNumber = CrystalNumber;
        town.CastleLevel = PalaceLevel;
        town.Experience = ExpNumber;
        town.Level = PlayerLevel;
        town.Medal = Medal;
        town.PlayerId = PlayerId;

        town.ProtectStartTime = ProtectStartTime;
        town.ProtectTime = ProtectTime;
        town.NickName = NickName;
        town.GraveStone = GraveStone;
        town.DailyQuest = string.Empty;
        town.PrivateInfo = string.Empty;
        town.Blood1 = Blood1;
        town.Blood2 = Blood2;
        town.Blood3 = Blood3;
        town.Blood4 = Blood4;
        town.Spirit = Spirit;
        town.CastleStyle = CastleStyle;
        #endregion
        if (GameApp.GameWorld.PlayerTown == this)
        {
            town.PveInfoes = mNpcManager.GetProcessString();
            town.AchievementInfo = GameApp.AchievementSystem.GetDataString();
            town.TaskInfo = GameApp.TaskSystem.GetMessageString();

            town.HeartNumber = HeartNumber;
            town.HeartStartTime = HeartStartTime;

            #region 军队
            foreach (EMonsterType type in Monsters.Keys)
            {
                CS_Town.MonsterInformation information = new CS_Town.MonsterInformation();
                information.MonsterType = (int)type;
                information.Number = Monsters[type];
                town.Monsters.Add(information);
            }
            #endregion
            #region 英雄
            foreach (Hero hero in Heroes.Values)
            {
                CS_Town.HeroInformation information = new CS_Town.HeroInformation();
                information.MonsterId = hero.mMonsterTemplate.TemplateID;
                information.Experience = hero.mExperience;
                string passiveSKill = string.Empty;
                foreach (int passiveSkillId in hero.mPassiveSkillLists)
                {
                    passiveSKill += passiveSkillId + "~";
                }
                if (passiveSKill.Length > 0)
                {
                    passiveSKill = passiveSKill.Substring(0, passiveSKill.Length - 1);
                }
                information.PassiveSkill = passiveSKill;
                // Life is stored as an integer percentage, e.g. 0.756 becomes 75.
                information.HpLife = (int)(hero.mHpLife * 100);
                information.TPassiveSkill = hero.mTPassiveSkill;
                information.StarNumber = hero.mStar;
                information.EvolutionStartTime = hero.EvolutionStartTime;
                information.State = hero.mState;
                information.SpiritStartTime = hero.SpiritStartTime;
                information.HpRecoverStartTime = hero.HpRecoverStartTime;
                town.Heroes.Add(information);
            }
            #endregion
        }
        else
        {
            town.PveInfoes = string.Empty;
            town.AchievementInfo = string.Empty;
            town.TaskInfo = string.Empty;
        }


        #region 设施信息        
        foreach (Facility facility in Facilities.Values)
        {
            if (isFull || !isFull && facility.mIsChanged)
            {
                CS_Town.FacilityInformation information = new CS_Town.FacilityInformation();
                // A full snapshot therefore needs every facility to have a GameObject.
                information.InstanceId = isFull ? facility.GameObject.GetInstanceID() : facility.InstanceId;       //使用GameObject的属性，该控件数据存入Facility
                information.Id = facility.FacilityId;
                information.RowPosition = facility.LocationRows;
                information.ColumnPosition = facility.LocationColumns;
                information.TemplateId = facility.FacilityTemplate.TemplateID;
                if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
                {
                    Building building = (Building)facility;
                    information.UpgradeStartTime = building.UpgradeStartTime;
                    information.State = (int)building.BuildingState;
                    building.ConstructBuildingInfo(information);
                }
                town.Facilities.Add(information);
            }
        }
        #endregion
        return town;
    }

    /// <summary>
    /// Inverse of MonsterStringToList: 'type/count' entries joined by '*'.
    /// </summary>
    private string MonsterListToString(List<CS_Town.MonsterInformation> list)
    {
        string destString = string.Empty;
        foreach (CS_Town.MonsterInformation information in list)
        {
            destString += information.MonsterType + "/";
            destString += information.Number;
            destString += "*";
        }
        if (destString.Length > 0)
        {
            destString = destString.Substring(0, destString.Length - 1);
        }
        return destString;
    }

    /// <summary>
    /// Inverse of HeroStringToList, so the field order must stay the same as the parser's.
    /// </summary>
    private string HeroListToString(List<CS_Town.HeroInformation> list)
    {
        string destString = string.Empty;
        foreach (CS_Town.HeroInformation information in list)
        {
            destString += information.MonsterId + "/";
            destString += information.Experience + "/";
            destString += information.PassiveSkill + "/";
            destString += information.HpLife + "/";
            destString += information.TPassiveSkill + "/";
            destString += information.StarNumber + "/";
            destString += information.EvolutionStartTime + "/";
            destString += information.State + "/";
            destString += information.SpiritStartTime + "/";
            destString += information.HpRecoverStartTime + "*";
        }
        if (destString.Length > 0)
        {
            destString = destString.Substring(0, destString.Length - 1);
        }
        return destString;
    }

    /// <summary>
    /// Inverse of FacilityStringToList, so the 17 fields and their separators must stay in the same
    /// order on both sides; the research in progress is always written as three '*'-joined values.
    /// </summary>
    private void FacilityListToString(List<CS_Town.FacilityInformation> srcListFailities, ref string destStringFacilities)
    {
        destStringFacilities = string.Empty;
        for (int i = 0; i < srcListFailities.Count; i++)
        {
            CS_Town.FacilityInformation facilityInformation = srcListFailities[i];
            destStringFacilities += facilityInformation.InstanceId;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.Id;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.TemplateId;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.RowPosition;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.ColumnPosition;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.UpgradeStartTime;
            destStringFacilities += "~";
            for (int j = 0; j < facilityInformation.Resources.Count; j++)
            {
                CS_Town.ResourceInformation resource = facilityInformation.Resources[j];
                destStringFacilities += resource.ResourceType; //资源
                destStringFacilities += "/";
                destStringFacilities += resource.Number;
                if (j != facilityInformation.Resources.Count - 1)
                {
                    destStringFacilities += "*";
                }
            }
            destStringFacilities += "~";
            for (int j = 0; j < facilityInformation.Monsters.Count; j++)
            {
                CS_Town.MonsterInformation monsterInformation = facilityInformation.Monsters[j];
                destStringFacilities += monsterInformation.MonsterType; //怪物
                destStringFacilities += "/";
                destStringFacilities += monsterInformation.Number;
                if (j != facilityInformation.Monsters.Count - 1)
                {
                    destStringFacilities += "*";
                }
            }
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.State;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.HeroId;
            destStringFacilities += "~";
            for (int j = 0; j < facilityInformation.ProducingMonsters.Count; j++)
            {
                CS_Town.MonsterInformation monsterInformation = facilityInformation.ProducingMonsters[j];
                destStringFacilities += monsterInformation.MonsterType; //生产的怪物
                destStringFacilities += "/";
                destStringFacilities += monsterInformation.Number;
                if (j != facilityInformation.ProducingMonsters.Count - 1)
                {
                    destStringFacilities += "*";
                }
            }
            destStringFacilities += "~";
            for (int j = 0; j < facilityInformation.Researchs.Count; j++)
            {
                CS_Town.ResearchInformation researchInformation = facilityInformation.Researchs[j];
                destStringFacilities += researchInformation.TypeId; //研究
                destStringFacilities += "/";
                destStringFacilities += researchInformation.Level;
                destStringFacilities += "/";
                destStringFacilities += researchInformation.TypeResearch;
                if (j != facilityInformation.Researchs.Count - 1)
                {
                    destStringFacilities += "*";
                }
            }
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.PointNumber;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.PointStartTime;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.ProduceStartTime;
            destStringFacilities += "~";
            destStringFacilities += facilityInformation.AccelerateStartTime;
            destStringFacilities += "~";
            CS_Town.ResearchInformation researching = facilityInformation.Researching;

            destStringFacilities += researching.TypeId;
            destStringFacilities += "*";
            destStringFacilities += researching.Level;
            destStringFacilities += "*";
            destStringFacilities += researching.TypeResearch;

            if (i != srcListFailities.Count - 1)
            {
                destStringFacilities += "+";
            }
        }
    }

    private static void GraveStoneStringToList(string str, Dictionary<string, int> stones)
    {
    }
    #endregion

    #region 公告栏
    /// <summary>
    /// Passed through CS_Town as-is; mGraveStone holds tombstone counts per room key, and mStones
    /// holds the placed objects that DestroyStones removes.
    /// </summary>
    public string GraveStone = string.Empty;
    private Dictionary<string, int> mGraveStone = new Dictionary<string, int>();
    private List<GameObject> mStones = new List<GameObject>();
    #endregion

    #region 成就系统
    /// <summary>
    /// Reports every building's level to the level achievements, then the current medal total.
    /// </summary>
    public void CheckAchievement()
    {
        foreach (Facility facility in Facilities.Values)
        {
            if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building)
            {
                CheckAchievement((Building)facility);
            }
        }
        GameApp.AchievementSystem.AddPoint(EAchievementType.MedalCollector, (int)Medal);
    }

    private void CheckAchievement(Building building)
    {
        if (building.FacilityTemplate.BuildType == EBuildingType.GoldStorage)
        {
            GameApp.AchievementSystem.AddPoint(EAchievementType.GoldHidden, building.FacilityTemplate.Level);
        }
        if (building.FacilityTemplate.BuildType == EBuildingType.Palace)
        {
            GameApp.AchievementSystem.AddPoint(EAchievementType.BetterBetter, building.FacilityTemplate.Level);
        }
        if (building.FacilityTemplate.BuildType == EBuildingType.Barracks)
        {
            GameApp.AchievementSystem.AddPoint(EAchievementType.FindPartner, building.FacilityTemplate.Level);
        }
    }
    #endregion

    #region 控制参数
    /// <summary>
    /// Set by Init(bool); when false, Update banks time instead of ticking facilities and heroes.
    /// </summary>
    private bool mIsControlAnimation;
    /// <summary>
    /// True from StartForBattle until EndForBattle or the next Init.
    /// </summary>
    public bool IsExpeditions;

    /// <summary>
    /// Time banked while ticking is paused, handed over in one step by UpdateActive.
    /// </summary>
    private float mExpeditionsTimeLeft = 0;

    /// <summary>
    /// Accumulator for the half-unit batches in Update.
    /// </summary>
    private float mUpdateTimeLeft = 0;
    /// <summary>
    /// Time left until the next heart, set by LoadHeart and counted down by Update.
    /// </summary>
    public float mHeartTimeLeft = 0;

    /// <summary>
    /// Time left on protection, set by LoadProtect and AddProtect and counted down by Update.
    /// </summary>
    public float mProtectTimeLeft = 0;

    /// <summary>
    /// When set, CreateFaciliesGameObject calls it for each building with its InstanceId and new
    /// object.
    /// </summary>
    public BattlePlayer.Playback_CreateBuilding_Func Playback = null;
    #endregion

    #region 排行榜相关
    public bool mIsLike = false;
    public bool mIsRate = false;
    private int mRateCount = 0;

    /// <summary>
    /// The ';' fields are: [0] like flag and [1] rate flag (1 means true), [3] share count clamped
    /// at 0, [4] and [5] payment data; [2] is not read. Fields from [3] on are optional, but at
    /// least two are needed.
    /// </summary>
    private void LoadPrivateInfo(string info)
    {
        if (info == null || info.Length == 0)
        {
            return;
        }
        string[] infos = info.Split(';');
        mIsLike = int.Parse(infos[0]) == 1;
        mIsRate = int.Parse(infos[1]) == 1;
        if (infos.Length >= 4 && infos[3].Length > 0)
        {
            GameApp.ActivitiesSystem.SharePVPBattle = int.Parse(infos[3]);
            if (GameApp.ActivitiesSystem.SharePVPBattle < 0)
            {
                GameApp.ActivitiesSystem.SharePVPBattle = 0;
            }
        }
        if (infos.Length >= 5 && infos[4].Length > 0)
        {
            GameApp.ActivitiesSystem.PayManager.InitFirstPayed(infos[4]);
        }
        if (infos.Length >= 6 && infos[5].Length > 0)
        {
            GameApp.ActivitiesSystem.PayManager.InitPurchasePayed(infos[5]);
        }
    }

    /// <summary>
    /// From palace level 3 on, while the game is not rated, it opens the rating window on the first
    /// call and then on every fourth call, counting 3 down in between.
    /// </summary>
    public void RateEject()
    {
        if (PalaceLevel >= 3 && !mIsRate)
        {
            if (mRateCount == 0)
            {
                GameApp.GameGui.OpenUI(EUiPanel.WindowRate);
                mRateCount = 3;
            }
            else
            {
                mRateCount--;
            }
        }
    }
    #endregion

    #region 军队控制
    /// <summary>
    /// Town-wide monster stock by type; barracks only hold the display split made by
    /// ResetMonstersObject.
    /// </summary>
    public Dictionary<EMonsterType, int> Monsters = new Dictionary<EMonsterType, int>();
    /// <summary>
    /// One hero per type, filled by LoadTownInfo and RecruitHero.
    /// </summary>
    public Dictionary<EHeroType, Hero> Heroes = new Dictionary<EHeroType, Hero>();
    /// <summary>
    /// The attacking units of the current battle; EndForBattle reads their surviving Count and
    /// clears the list for most types.
    /// </summary>
    public List<CombatUnit> ExpeditionsArmy = new List<CombatUnit>();
    public BattleSettlement BattleSettlement;
    public string mRevengeId = string.Empty;
    #endregion

    #region 挑战游戏参数
    /// <summary>
    /// Stationed heroes captured by StartForBattle for NPC and NG defense, read back by the
    /// NpcDefense branch of EndForBattle.
    /// </summary>
    public List<CombatUnit> DefenseArmy;
    #endregion

    /// <summary>
    /// Raised by EndForBattle and cleared by ClearChangeMark; gates Monsters in partial tables.
    /// </summary>
    public bool mIsMonsterChanged = false;
    /// <summary>
    /// Total population of all monsters, recomputed by CountMonsterPopula.
    /// </summary>
    public int MonsterPopula = 0;
    public bool mIsHeroesChanged = false;

    #region 外观数据
    /// <summary>
    /// TransFormTown copies this field, while LoadTownInfo parses the record's style string
    /// straight into mCastleWallStyle and mBackGroundStyle.
    /// </summary>
    public string CastleStyle;
    #endregion

    #region 新建设施
    /// <summary>
    /// Per build template, the count of new buildings allowed by palace levels, persisted through
    /// LocalSaved.
    /// </summary>
    public Dictionary<BuildTemplate, int> mBuildNews;
    #endregion


    /// <summary>
    /// Restores the saved counts, then adds news for the current level when the palace is above the
    /// saved level.
    /// </summary>
    public void LoginPlayerTown()
    {
        mBuildNews = StringToBuildNewsObject(LocalSaved.Instance.BuildNews);
        if (PalaceLevel > LocalSaved.Instance.PalaceLevel)
        {
            AddBuildNews(PalaceLevel);
        }
    }

    /// <summary>
    /// Adds, for each template, the rise in its allowed count from the previous level to this one;
    /// NumberMaxs is indexed by level minus one. Example: maxima of 2 at level 3 and 4 at level 4
    /// add 2 on reaching level 4, and a drop adds nothing. The result is saved at once.
    /// </summary>
    public void AddBuildNews(int palaceLevel)
    {
        foreach (BuildTemplate template in BuildTemplate.msTemplates.Values)
        {
            int max = template.NumberMaxs[palaceLevel - 1];
            int startMax = 0;
            if (palaceLevel > 1)
            {
                startMax = template.NumberMaxs[palaceLevel - 2];
            }
            int value = max - startMax < 0 ? 0 : max - startMax;
            if (value > 0)
            {
                if (!mBuildNews.ContainsKey(template))
                {
                    mBuildNews.Add(template, 0);
                }
                mBuildNews[template] += value;
            }
        }
        CountNews();
        LocalSaved.Instance.PalaceLevel = PalaceLevel;
        LocalSaved.Instance.BuildNews = BuildNewsToString();
        LocalSaved.Instance.SavedFile();
    }

    public void DeleteBuildNews(BuildTemplate template)
    {
        if (mBuildNews.ContainsKey(template))
        {
            mBuildNews.Remove(template);
            CountNews();
            LocalSaved.Instance.PalaceLevel = PalaceLevel;
            LocalSaved.Instance.BuildNews = BuildNewsToString();
            LocalSaved.Instance.SavedFile();
        }
    }

    private void CountNews()
    {
        int number = 0;
        foreach (int value in mBuildNews.Values)
        {
            number += value;
        }
        NewValue = number;
    }

    /// <summary>
    /// 'templateId,count' pairs joined by ';', the format StringToBuildNewsObject reads.
    /// </summary>
    private string BuildNewsToString()
    {
        string news = string.Empty;
        foreach (BuildTemplate template in mBuildNews.Keys)
        {
            news += template.TemplateID + "," + mBuildNews[template] + ";";
        }
        if (news.Length > 0)
        {
            news = news.Substring(0, news.Length - 1);
        }
        return news;
    }

    /// <summary>
    /// An empty string gives an empty dictionary; each pair is parsed with int.Parse and keyed by
    /// BuildTemplate.GetTemplate.
    /// </summary>
    private Dictionary<BuildTemplate, int> StringToBuildNewsObject(string news)
    {
        Dictionary<BuildTemplate, int> dictionnary = new Dictionary<BuildTemplate, int>();
        if (news.Length > 0)
        {
            string[] splits = news.Split(";".ToCharArray());
            for (int i = 0; i < splits.Length; i++)
            {
                string[] values = splits[i].Split(",".ToCharArray());
                int templateId = int.Parse(values[0]);
                int value = int.Parse(values[1]);
                dictionnary.Add(BuildTemplate.GetTemplate(templateId), value);
            }
        }
        return dictionnary;
    }
}
