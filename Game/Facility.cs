/*
 * Base type for everything placed on the town grid: it holds the template, the grid row and
 * column, the scene object and a dirty flag, and records which room slots it occupies. Placement
 * goes through SaveLocation, which clears the old room slots, updates the location, moves the
 * object with SetPosition and claims the new slots. SetPosition depends on the lazily resolved
 * Position transform to learn the offset between the object's pivot and its root point. Update,
 * GetFacilityShowPanels and Init branch on the template's FacilityCase and cast this to the
 * matching subclass, so that case must agree with the runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facility
{
    /// <summary>
    /// Every read increments the counter and returns the new value, so reading it twice uses up two
    /// ids. The setter can only raise the counter: with the counter at 8, setting 5 is ignored and
    /// the next read returns 9.
    /// </summary>
    public static int FaclityMaxId
    {
        get
        {
            return ++mFacilityMaxId;
        }
        set
        {
            if (value > mFacilityMaxId)
            {
                mFacilityMaxId = value;
            }
        }
    }
    public int InstanceId { get; set; }
    public int FacilityId { get; set; }

    public FacilityTemplate FacilityTemplate { get; set; }

    /// <summary>
    /// Shared by all facilities and starts at 0, so the first id handed out is 1.
    /// </summary>
    static int mFacilityMaxId = 0;
    Transform mPosition;
    GameObject mGameObject;
    /// <summary>
    /// Offset from the root point to the object's pivot, with z dropped. It is filled when Position
    /// is first resolved and is added to every target in SetPosition.
    /// </summary>
    Vector3 mGap;
    public GameObject GameObject
    {
        get
        {
            return mGameObject;
        }
        set
        {
            mGameObject = value;
        }
    }

    public Town mTown;

    public int mLocationRows;
    public int LocationRows
    {
        get
        {
            return mLocationRows;
        }
        set
        {
            // Marks the facility dirty only when the row actually changes; LocationColumns follows
            // the same rule.
            if (mLocationRows != value) mIsChanged = true;
            mLocationRows = value;
        }
    }

    public int mLocationColumns;
    public int LocationColumns
    {
        get
        {
            return mLocationColumns;
        }
        set
        {
            if (mLocationColumns != value) mIsChanged = true;
            mLocationColumns = value;
        }
    }

    public Transform Position
    {
        get
        {
            // Resolved once. It looks for a child named RootPoint anywhere below the object and
            // falls back to the object's own transform. It then records the gap, so a root point 5
            // units left of the pivot gives mGap (5, 0, 0).
            if (mPosition == null && GameObject != null)
            {
                try
                {
                    GameObject transObject = XUtility.FindGameObjectInChildrenRecursively(GameObject, "RootPoint");
                    mPosition = transObject == null ? GameObject.transform : transObject.transform;
                    Vector3 gap = GameObject.transform.position - mPosition.position;
                    mGap = new Vector3(gap.x, gap.y, 0);
                }
                catch (Exception ex)
                {
                    // On failure mPosition stays null, so the lookup is tried again on the next
                    // read.
                    Debug.Log(ex.Message);
                    return null;
                }
            }
            return mPosition;
        }
        set
        {
            // Assigning the transform directly does not recompute mGap.
            mPosition = value;
        }
    }
    private Transform mRootPoint;

    /// <summary>
    /// Raised by setters in this class and its subclasses when a stored value changes.
    /// </summary>
    public bool mIsChanged = false;

    public virtual void Init()
    {
        // Setting mLevel to -1 on storages and mines marks their level as unknown. For Storage
        // this forces UpdateLevel to find the Stock child again and refresh it.
        if (FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            if (FacilityTemplate.BuildType == EBuildingType.GoldStorage || FacilityTemplate.BuildType == EBuildingType.MeatStorage)
            {
                var storage = (Storage)this;
                storage.mLevel = -1;
            }

            if (FacilityTemplate.BuildType == EBuildingType.GoldMine || FacilityTemplate.BuildType == EBuildingType.MeatMine)
            {
                var mine = (Mine)this;
                mine.mLevel = -1;
            }

        }
    }

    public void Update(float elapsed)
    {
        // Only buildings get per-frame work here; every other case does nothing.
        switch (FacilityTemplate.FacilityCase)
        {
            case EFacilityCase.Building:
                var building = (Building)this;
                building.BuildingUpdate(elapsed);
                break;
            case EFacilityCase.Chest:
                break;
            case EFacilityCase.Decorate:
                break;
            case EFacilityCase.Stair:
                break;
            default:
                break;
        }
    }



    public List<EUIPanelBuildFunction> GetFacilityShowPanels()
    {
        // Stairs and unknown cases return null, and Chest and Decorate also return null through
        // their own methods, so callers must handle a null list.
        switch (FacilityTemplate.FacilityCase)
        {
            case EFacilityCase.Building:
                var building = (Building)this;
                return building.GetShowPanels();
            case EFacilityCase.Chest:
                var chest = (Chest)this;
                return chest.GetChestShowPanels();
            case EFacilityCase.Decorate:
                var decorate = (Decorate)this;
                return decorate.GetDecorateShowPanels();
            case EFacilityCase.Stair:
                return null;
            default:
                return null;
        }
    }

    public void InitGameObject()
    {
        // Compares the template's BuidingCase as an int against the Building case. Buildings
        // create their own model through Building.CreateGameobjctWithNewModel; everything else is
        // instantiated in this method.
        if (FacilityTemplate.BuidingCase == (int)EFacilityCase.Building)
        {
            var building = (Building)this;
            building.CreateGameobjctWithNewModel(true);
        }
        else
        {
            if (FacilityTemplate.FacilityCase == EFacilityCase.Stair)
            {
                // A stair on the last row (RowsNumber - 1) uses Staircase2 and any lower row uses
                // Staircase1. With 4 rows, only row 3 gets Staircase2.
                if (LocationRows == mTown.RowsNumber - 1)
                {
                    GameObject = GameApp.InstantiatePrefab("Facilities/Castle/Prefabs/Staircase2");
                }
                else
                {
                    GameObject = GameApp.InstantiatePrefab("Facilities/Castle/Prefabs/Staircase1");
                }
            }
            else
            {
                GameObject = GameApp.InstantiatePrefab(FacilityTemplate.Model);
            }
            // Puts the object on the facility layer, places it under the town node of the game
            // world and appends the row number to its name.
            GameObject.layer = CommonSettings.LayerFacility;

            GameApp.GameWorld.SetNode(GameObject, EGameWorldNode.Town);
            GameObject.name += LocationRows;
        }

        // A facility without a saved id takes Unity's instance id of its new object.
        if (InstanceId == 0)
        {
            InstanceId = GameObject.GetInstanceID();
        }
    }

    public void CreateGameObject()
    {
        // After the object is built and registered with the current town, it is snapped to the
        // room at its row and column and scaled by 10.
        InitGameObject();
        GameApp.GameWorld.CurrentTown.AddFacilityGameObjects(this);
        Vector3 roomVector3 = GameApp.GameWorld.CurrentTown.GetRoomByLocation(LocationRows, LocationColumns).Position;
        // SetPosition replaces the z given here with -20.
        SetPosition(new Vector3(roomVector3.x, roomVector3.y, Position.position.z));
        GameObject.transform.localScale = new Vector3(10, 10, 10);
    }

    /// <summary>
    /// Moves the object back to the room at its stored location and claims the slots there, without
    /// clearing any slots first.
    /// </summary>
    public void ReduceLocation()
    {
        var room = GameApp.GameWorld.CurrentTown.GetRoomByLocation(LocationRows, LocationColumns);
        SetPosition(room.Position);
        SaveRoomId();
    }

    public void SaveLocation(FacilityLocation location)
    {
        SaveLocation(location.Rows, location.Columns);

        // Moving a gold or meat mine makes the town recount its hourly production.
        if (FacilityTemplate.FacilityCase == EFacilityCase.Building)
        {
            if (FacilityTemplate.BuildType == EBuildingType.GoldMine || FacilityTemplate.BuildType == EBuildingType.MeatMine)
            {
                GameApp.GameWorld.CurrentTown.CountProductHour();
            }
        }
    }

    /// <summary>
    /// The order matters. ClearRoomId reads LocationRows and LocationColumns, so it must run before
    /// they change, and SaveRoomId must run after.
    /// </summary>
    private void SaveLocation(int locationRows, int locationColumns)
    {
        //先清空原来的
        ClearRoomId();

        //更新
        LocationRows = locationRows;
        LocationColumns = locationColumns;

        var room = GameApp.GameWorld.CurrentTown.GetRoomByLocation(LocationRows, LocationColumns);
        SetPosition(room.Position);

        //保存新位置
        SaveRoomId();
    }

    public void SaveRoomId()
    {
        SaveRoomId(GameApp.GameWorld.CurrentTown);
    }

    public void SaveRoomId(Town town)
    {
        // Claims Tile consecutive columns starting at LocationColumns, so Tile 2 at column 3 marks
        // columns 3 and 4. A slot takes FacilityId only if it is 0 and the template may be placed
        // there, so a slot already held by another facility keeps its owner.
        for (int i = 0; i < FacilityTemplate.Tile; i++)
        {
            var roomTemp = town.GetRoomByLocation(LocationRows, LocationColumns + i);
            roomTemp.Ceiling = (roomTemp.Ceiling == 0 && FacilityTemplate.PlacementCeiling) ? this.FacilityId : roomTemp.Ceiling;
            roomTemp.Wall = (roomTemp.Wall == 0 && FacilityTemplate.PlacementWall) ? this.FacilityId : roomTemp.Wall;
            roomTemp.Floor = (roomTemp.Floor == 0 && FacilityTemplate.PlacementFloor) ? this.FacilityId : roomTemp.Floor;
        }
    }

    public void ClearRoomId()
    {
        // Does nothing while the GUI is in build mode. Otherwise it releases only the slots that
        // hold this FacilityId and that the template can occupy.
        if (!GameApp.GameGui.IsBuild)
        {
            //先清空原来的
            for (int i = 0; i < FacilityTemplate.Tile; i++)
            {
                var roomTemp = GameApp.GameWorld.CurrentTown.GetRoomByLocation(LocationRows, LocationColumns + i);
                roomTemp.Ceiling = (roomTemp.Ceiling == FacilityId) && FacilityTemplate.PlacementCeiling ? 0 : roomTemp.Ceiling;
                roomTemp.Wall = roomTemp.Wall == FacilityId && FacilityTemplate.PlacementWall ? 0 : roomTemp.Wall;
                roomTemp.Floor = roomTemp.Floor == FacilityId && FacilityTemplate.PlacementFloor ? 0 : roomTemp.Floor;
            }
        }
    }

    /// <summary>
    /// Zeroes ceiling, wall and floor on every covered column, whoever holds them and whatever the
    /// placement flags say.
    /// </summary>
    public void ClearRoomIdForce()
    {
        //先清空原来的
        for (int i = 0; i < FacilityTemplate.Tile; i++)
        {
            var roomTemp = GameApp.GameWorld.CurrentTown.GetRoomByLocation(LocationRows, LocationColumns + i);
            roomTemp.Ceiling = 0;
            roomTemp.Wall = 0;
            roomTemp.Floor = 0;
        }
    }

    public void SetPosition(Vector3 position)
    {
        // Reading Position runs the lazy root-point lookup, which fills mGap before it is used
        // below.
        if (mGap == Vector3.zero)
        {
            var pos = Position;
        }
        // Example: a room at (100, 50) with mGap (5, 0, 0) puts the object at (105, 50, -20), so
        // its root point lands on the room. The z is always -20.
        var trans = position + mGap;
        GameObject.transform.position = new Vector3(trans.x, trans.y, -20f);
    }

    public void ChoiseFacilityIsCanMoveShow(bool isCanMove)
    {
        // Tints every material on every child renderer green when the facility can move and red
        // otherwise, using the same _Explosure value. Renderer.materials hands this renderer its
        // own material instances, so other objects are not tinted.
        if (isCanMove)
        {
            Renderer[] rs = GameObject.transform.GetComponentsInChildren<Renderer>();
            for (int t = 0; t < rs.Length; t++)
            {
                Material[] ms = rs[t].materials;
                for (int k = 0; k < ms.Length; k++)
                {
                    ms[k].SetFloat("_Explosure", 0.5f);
                    ms[k].color = Color.green;
                }
            }
        }
        else
        {
            Renderer[] rs = GameObject.transform.GetComponentsInChildren<Renderer>();
            for (int t = 0; t < rs.Length; t++)
            {
                Material[] ms = rs[t].materials;
                for (int k = 0; k < ms.Length; k++)
                {
                    ms[k].SetFloat("_Explosure", 0.5f);
                    ms[k].color = Color.red;
                }
            }
        }
    }
    public Vector3 GetFacilityCenterPostion()
    {
        // Adds half the footprint width at 10 units per tile, computed in integers: Tile 3 gives
        // 30 / 2 = 15 to the right of the root point, plus 7 units up.
        float x = Position.position.x + FacilityTemplate.Tile * 10 / 2;
        float y = Position.position.y + 7;
        return new Vector3(x, y, GameObject.transform.position.z);
    }

    /// <summary>
    /// Loaded from Resources on first use and shared by all facilities.
    /// </summary>
    static AnimationClip mClickClip;
    static AnimationClip ClickClip
    {
        get
        {
            if (mClickClip == null)
            {
                mClickClip = Resources.Load<AnimationClip>("Gui/Animations/FacilitiesAnimations/FacilitiesClick");
            }
            return mClickClip;
        }
    }

    public void PlayClickAnimation()
    {
        // Adds an Animation component and the click clip on first use, so later calls reuse them.
        if (GameObject.animation == null)
        {
            GameObject.AddComponent<Animation>();
        }
        if (GameObject.animation["FacilitiesClick"] == null)
        {
            GameObject.animation.AddClip(ClickClip, "FacilitiesClick");
        }
        var animationController = GameObject.GetComponent<AnimationController>();
        // When an AnimationController is present, the clip plays once through its animation and
        // stops everything else immediately. Otherwise the clip plays directly on the object's
        // Animation.
        if (animationController != null)
        {
            animationController.animation.wrapMode = WrapMode.Once;
            animationController.animation.PlayQueued("FacilitiesClick", QueueMode.PlayNow, PlayMode.StopAll);
        }
        else
        {
            GameObject.animation.Play("FacilitiesClick");
        }
    }

    public void PlayClickSound()
    {
        GameApp.PlaySound(FacilityTemplate.SFX);
    }

}
