/*
 * Moves a game object between the rooms of the current town's grid, either walking floor by floor
 * over stairs (Landing) or going straight to the target (Flying). StandAt places the object at
 * once and disables the component. Each StartMove overload sets a final destination, a delay and a
 * room-step budget, enables the component and calls findTransferStation to pick the next waypoint.
 * While enabled, Update advances toward that waypoint each frame and asks for a new one on arrival
 * until the waypoint equals the destination. Along the way it tracks the current room, raises
 * OnRoomChange and OnDoor, and reports starts and stops to the battle recorder in some battle
 * types.
 */
using UnityEngine;
using System;

/// <summary>
/// 质点移动行动体
/// </summary>
public class MovementAgent : MonoBehaviour
{
    //回调
    public delegate void Handler(int r, int c, GameObject o);

    //所在房间改变的回调
    public delegate void HandlerRoomChange(Room oldRoom, Room newRoom, GameObject o);

    /// <summary>
    /// 移动模式
    /// 默认的着陆模式下只能往上下相邻的房间走，通过转折点（楼梯中间）过渡
    /// 飞行模式下则直接飞往房间指定的位置
    /// </summary>
    public enum MoveMode
    {
        Landing,
        Flying
    }

    public enum Orientation
    {
        Left = 0,
        Right = 1,
    }

    public Handler OnStart;
    public Handler OnStop;
    /// <summary>
    /// Invoked from CheckDoor with the entered room's row and column and the door object found
    /// there.
    /// </summary>
    public Handler OnDoor;
    /// <summary>
    /// Receives the room before and after a step; either can be null when the object crosses
    /// outside every room.
    /// </summary>
    public HandlerRoomChange OnRoomChange;

    /// <summary>
    /// Remaining room-to-room steps allowed for this move; int.MaxValue means no limit and skips
    /// the step accounting in findTransferStation.
    /// </summary>
    private int mStepCount;
    /// <summary>
    /// Final target position; movement stops only when transform.position equals it exactly, which
    /// StopMove forces by copying the current position here.
    /// </summary>
    private Vector3 mDestination;
    /// <summary>
    /// Intermediate waypoint that Update steps toward; in Landing mode it is a stair column or the
    /// floor across a stair, in Flying mode it is the destination itself.
    /// </summary>
    private Vector3 mTransferStation;
    /// <summary>
    /// Seconds to wait before recording the start of movement; Update sets it to -1 once recorded
    /// so the record happens once per StartMove.
    /// </summary>
    private float mDelayMove;
    private float mMoveInitTime;
    /// <summary>
    /// Local vertical offset of the "StandPoint" child, with x and z cleared in Awake; subtracting
    /// it lowers the pivot so that point rests on the floor.
    /// </summary>
    private Vector3 mStand;
    /// <summary>
    /// Random speed multiplier chosen on every waypoint search; it scales both the step length and
    /// the Run animation speed.
    /// </summary>
    private float mSpeedCoefficient;
    private bool mOnStair;
    /// <summary>
    /// Room the object is in, refreshed every moving frame; null means outside all rooms.
    /// </summary>
    private Room mRoomPos;

    private float mSpeed = 10f;
    /// <summary>
    /// 移动速度
    /// </summary>
    public float BaseSpeed { get { return mSpeed; } set { mSpeed = value; } }

    /// <summary>
    /// Zero exactly at the destination, otherwise base speed plus the modifier bonus, so IsMoving
    /// follows ReachDestination.
    /// </summary>
    public float Speed
    {
        get
        {
            if (this.transform.position == mDestination)
                return 0;
            else
                return mSpeed + ModiferMgr.SpeedAlter;
        }
    }

    /// <summary>
    /// 移动模式
    /// </summary>
    public MoveMode Mode;

    /// <summary>
    /// 当前站位
    /// </summary>
    public VectorInt2 Pos
    {
        get
        {
            // Outside every room the position reads as row 0, column -1, so row comparisons treat
            // it as the ground floor.
            if (this.mRoomPos == null)
                return new VectorInt2(0, -1);
            return new VectorInt2(this.mRoomPos.Rows, this.mRoomPos.Columns);
        }

    }

    /// <summary>
    /// 目标站位
    /// </summary>
    public VectorInt2 TargetRoom
    {
        get
        {
            Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(mDestination);
            // Derived from the destination point each call, so it follows whatever
            // findTransferStation last wrote into mDestination.
            if (r == null)
                return new VectorInt2(-1, -1);
            return new VectorInt2(r.Rows, r.Columns);

        }
    }
    /// <summary>
    /// 到达站位
    /// </summary>
    public bool ReachDestination
    {
        get
        {
            return this.mDestination == this.transform.position;
        }
    }

    /// <summary>
    /// 当前节点
    /// </summary>
    public Vector3 TransferStation
    {
        get
        {
            return this.mTransferStation;
        }
        set { mTransferStation = value; }
    }

    /// <summary>
    /// 所在楼梯
    /// </summary>
    public bool IsOnStair { get { return this.mOnStair; } }

    /// <summary>
    /// 是否在城堡内
    /// </summary>
    public bool InCastle
    {
        get { return this.mRoomPos != null; }
    }

    public bool IsMoving
    {
        get { return this.Speed != 0; }
    }

    public System.Object AttriObj { get; set; }
    public AttributeModiferMgr ModiferMgr = new AttributeModiferMgr();

    public Orientation orientation
    {
        get
        {
            // Facing is encoded in the sign of localScale.x; zero counts as Right.
            return transform.localScale.x >= 0 ? Orientation.Right : Orientation.Left;
        }
        set
        {
            Vector3 localScale = transform.localScale;
            // Only the sign changes; e.g. x = -2 set to Right becomes 2, and setting the current
            // facing leaves it unchanged.
            localScale.x = value == Orientation.Right ? Mathf.Abs(localScale.x) : -Mathf.Abs(localScale.x);
            transform.localScale = localScale;
        }

    }

    //站位
    public void SetTransferStationPos(Vector3 pos)
    {
        this.mTransferStation = pos;
    }

    // 判断当前单位是否可以与目标建筑的链接处直接连接（参数为目标建筑）
    public int CheckSide(BattleUnit u)
    {
        // 判断两建筑是否在同一层
        if (u.PosR == this.Pos.Row && u.Type == BattleUnitType.Building)
        {
            // 在同一层
            // 判断两个建筑是否为一个建筑的左部和右半部
            if (GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile > 1)
            {
                //这个建筑有左右部分
                if (u.PosC < this.Pos.Column)
                {
                    // Same floor: a multi-tile building left of this object answers with its
                    // rightmost column, e.g. PosC 2 with Tile 3 gives 4; otherwise the code falls
                    // to the left column PosC.
                    return GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile + u.PosC - 1;

                }
            }
        }
        else if (u.PosR != this.Pos.Row && u.Type == BattleUnitType.Building)
        {
            //不在同一层，且需要判断目标建筑左右部分与层间楼梯的关系
            if (GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile > 1)
            {
                //建筑在第一层或者第二层地面之间
                if (u.PosR == 0 && u.PosC < GameApp.GameWorld.CurrentTown.Stairs[0].LocationColumns)
                {
                    //在第一层的时候
                    return GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile + u.PosC - 1;
                }
                else if (u.PosR == GameApp.GameWorld.CurrentTown.RowsNumber - 1)
                {
                    //在最上层的时候
                    int stairCol = GameApp.GameWorld.CurrentTown.Stairs[GameApp.GameWorld.CurrentTown.RowsNumber - 2].LocationColumns;
                    // Top floor is reached by the last stair, Stairs[RowsNumber - 2]; the answer
                    // is the building column nearest that stair's column.
                    int Columns = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile;//总共占的格子

                    //左侧可以占满
                    if (u.PosC > stairCol)
                    {

                        // Building starts right of the stair: its left column is nearest.
                        return u.PosC;

                    }
                    else if (u.PosC <= stairCol && u.PosC + Columns - 1 >= stairCol)
                    {

                        // Building spans the stair column, e.g. PosC 3, Tile 3, stair 4: returns
                        // 4.
                        return stairCol;

                    }
                    else if (u.PosC + Columns - 1 < stairCol)
                    {

                        // Building ends left of the stair: its right column is nearest.
                        return u.PosC + Columns - 1;

                    }
                }
                else if (u.PosR > 0 && u.PosR < GameApp.GameWorld.CurrentTown.RowsNumber) // 在第二层到第n-1层
                {
                    // Stairs[i] joins row i and row i+1, so stairCol leads up from the building's
                    // row and stairCol2 arrives from the row below.
                    int stairCol = GameApp.GameWorld.CurrentTown.Stairs[u.PosR].LocationColumns;
                    int stairCol2 = GameApp.GameWorld.CurrentTown.Stairs[u.PosR - 1].LocationColumns;
                    int Columns = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile;//总共占的格子

                    // Building above the object: it is reached via the lower stair, so the
                    // nearest-column rule uses stairCol2.
                    if (u.PosR > this.Pos.Row) //上层
                    {
                        //左侧可以占满
                        if (u.PosC > stairCol2)
                        {

                            return u.PosC;

                        }
                        else if (u.PosC <= stairCol2 && u.PosC + Columns - 1 >= stairCol2)
                        {
                            return stairCol2;

                        }
                        else if (u.PosC + Columns - 1 < stairCol2)
                        {
                            return u.PosC + Columns - 1;

                        }

                    }
                    else if (u.PosR < this.Pos.Row) //下层
                    {
                        // Building below the object: it is reached via the upper stair; a stair
                        // exactly at PosC falls through to the final return PosC.
                        if (stairCol < u.PosC)
                        {

                            return u.PosC;

                        }
                        else
                        {
                            if (stairCol > u.PosC)
                            {
                                return u.PosC + Columns - 1;
                            }
                        }

                    }

                }
            }
        }
        // Default answer is the building's left column, including single-tile buildings and
        // ground-floor buildings at or right of the first stair.
        return u.PosC;
    }

    /// <summary>
    /// Teleports to a room without animation travel and disables the component, so Update will not
    /// move it until a StartMove.
    /// </summary>
    public Vector3 StandAt(int row, int col, float posZ)
    {
        Room r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(row, col);

        if (r != null)
        {
            if (Mode == MoveMode.Landing)
            {
                // Landing: horizontal middle of the room floor, pivot lowered by the stand offset
                // and raised by the floor base height; posZ pulls the object toward the camera
                // side.
                Vector3 pos = r.PointLB + (r.PointRB - r.PointLB) * 0.5F - mStand;
                pos.y += CommonSettings.FloorBaseHeight;
                pos.z -= posZ;
                this.transform.position = pos;
            }
            else
            {
                // Flying: the centre of the room's rectangle, with no stand offset.
                Vector3 pos = r.PointLB + (r.PointRT - r.PointLB) * 0.5F;
                pos.z -= posZ;
                this.transform.position = pos;
            }
            // mRoomPos is set only when the room exists; the fallback branch leaves the previous
            // room unchanged.
            this.mRoomPos = r;
        }
        else
        {
            if (Mode == MoveMode.Landing)
            {
                // No such room: spawn at the town's default birth point, using the same floor or
                // mid-height rule as the room case.
                Vector3 pos = GameApp.GameWorld.CurrentTown.BornDefaultPosition - mStand;
                pos.y += CommonSettings.FloorBaseHeight;
                pos.z -= posZ;
                this.transform.position = pos;
            }
            else
            {
                Vector3 pos = GameApp.GameWorld.CurrentTown.BornDefaultPosition;
                pos.y += CommonSettings.RoomHeight * 0.5F;
                pos.z -= posZ;
                this.transform.position = pos;
            }

        }
        animation.CrossFade("Stand");
        // Disabling stops Update; any previous destination is left as it was.
        this.enabled = false;

        return this.transform.position;
    }

    /// <summary>
    /// Grid overload: targets the centre of the given room; an unknown room sends a Hag monster to
    /// the palace room, and any other monster keeps its previous destination.
    /// </summary>
    public void StartMove(int row, int col, int steps = int.MaxValue, float delay = 0f, UnityEngine.Object o = null)
    {
        this.enabled = true;
        this.mDelayMove = delay;
        this.mMoveInitTime = Time.time;
        this.mStepCount = steps;
        this.mOnStair = false;
        Room r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(row, col);
        this.AttriObj = o;
        if (r != null)
        {
            // Destination height is the room position lowered by the stand offset plus the floor
            // base height, matching StandAt's Landing rule.
            this.mDestination = r.Position - new Vector3(0f, this.mStand.y, 0f);
            this.mDestination.y += CommonSettings.FloorBaseHeight;
            // z is kept at the current depth so movement stays in the object's own layer.
            this.mDestination.z = this.transform.position.z;

            this.findTransferStation();
        }
        else if (this.gameObject.GetComponent<Monster>().Template.MonsterType == EMonsterType.Hag)
        {
            //目标房间不存在时前往宫殿
            Facility palace = GameApp.GameWorld.CurrentTown.Palace;
            this.mDestination = GameApp.GameWorld.CurrentTown.GetRoomByLocation(palace.LocationRows, palace.LocationColumns).Position - new Vector3(0f, this.mStand.y, 0f);
            this.mDestination.y += CommonSettings.FloorBaseHeight;
            this.mDestination.z = this.transform.position.z;

            this.findTransferStation();
        }
    }

    /// <summary>
    /// Raw-position overload: uses the point as given except for z.
    /// </summary>
    public void StartMove(Vector3 pos, int steps = int.MaxValue, float delay = 0f, UnityEngine.Object o = null)
    {

        this.enabled = true;
        this.mDelayMove = delay;
        this.mMoveInitTime = Time.time;
        this.mStepCount = steps;
        this.mOnStair = false;
        this.AttriObj = o;
        this.mDestination = pos;
        this.mDestination.z = this.transform.position.z;
        this.findTransferStation();
    }

    /// <summary>
    /// Facility overload: picks a random floor point across every tile of the facility.
    /// </summary>
    public void StartMove(Facility facility, int steps = int.MaxValue, float delay = 0f, UnityEngine.Object o = null)
    {
        this.enabled = true;

        // The component is already enabled here, so a null facility leaves it enabled with the old
        // destination.
        if (facility == null)
            return;

        this.AttriObj = o;

        Room r1 = GameApp.GameWorld.CurrentTown.GetRoomByLocation(facility.LocationRows, facility.LocationColumns);
        // Last tile room: a facility at column 3 with Tile 2 spans rooms 3 and 4, so p1 is room
        // 3's left-bottom and p2 room 4's right-bottom.
        Room r2 = GameApp.GameWorld.CurrentTown.GetRoomByLocation(facility.LocationRows, facility.LocationColumns + facility.FacilityTemplate.Tile - 1);
        Vector3 p1 = r1.PointLB, p2 = r2.PointRB;

        this.mDelayMove = delay;
        this.mMoveInitTime = Time.time;
        this.mStepCount = steps;
        this.mOnStair = false;

        this.mDestination = XMath.RandomRange(p1, p2) - new Vector3(0f, this.mStand.y, 0f);
        this.mDestination.y += CommonSettings.FloorBaseHeight;
        this.mDestination.z = this.transform.position.z;

        this.findTransferStation();
    }

    public void StopMove()
    {
        // Equal destination and position make Speed zero and ReachDestination true.
        this.mDestination = this.transform.position;
        {
            // Stops are recorded only in an unfinished Online, NpcDefense or NpcAttack battle,
            // the same rule Update uses for recording starts.
            if (GameApp.BattleSystem.Context.Settlement != null && !GameApp.BattleSystem.Context.VoluntarilyQuit && !GameApp.BattleSystem.Context.Settlement.IsQuit)
            {
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                {
                    GameApp.BattleSystem.Recorder.Record_StopMove(this);
                }
            }
        }
        this.enabled = false;
    }

    void Start()
    {

    }

    void Awake()
    {
        // Recursive child search; without a stand point the pivot itself is treated as the feet.
        GameObject stand = XUtility.FindGameObjectInChildrenRecursively(this.gameObject, "StandPoint");
        if (stand != null)
            this.mStand = this.transform.InverseTransformPoint(stand.transform.position);
        else
            this.mStand = Vector3.zero;
        // Only the vertical part of the offset is kept, so horizontal targets are not shifted.
        this.mStand.x = 0;
        this.mStand.z = 0;
    }

    void Update()
    {
        //世界停止的时候
        if (CommonSettings.Pause)
            return;
        // Nothing to do once the destination is reached; this also covers the state after
        // StopMove.
        if (ReachDestination)
            return;
        //延时到达后记录开始移动
        if ((Time.time - this.mMoveInitTime > this.mDelayMove && this.mDelayMove > 0)
            || this.mDelayMove == 0)
        {
            // This block only records the start and marks it done; the movement code below runs
            // regardless of the delay, and a negative delay never records.
            this.mDelayMove = -1;


            if (GameApp.BattleSystem.Context.Settlement != null && !GameApp.BattleSystem.Context.VoluntarilyQuit && !GameApp.BattleSystem.Context.Settlement.IsQuit)
            {
                if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                {
                    GameApp.BattleSystem.Recorder.Record_StartMove(this);
                }
            }
        }
        if (!ReachDestination)
        {
            // In Landing mode, standing exactly on the waypoint means a leg is finished, so the
            // next waypoint is computed before stepping.
            if (this.Mode == MoveMode.Landing)
            {
                //可能遇到一些死亡而没有处理的情况
                if (this.mTransferStation == this.transform.position)
                    this.findTransferStation();
            }

            //更新当前Room
            this.mRoomPos = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(this.transform.position);

            //移动向量
            Vector3 direction = (this.mTransferStation - this.transform.position);

            // 计算移动距离步长，以速度计算
            float step = this.Speed * this.mSpeedCoefficient * Time.deltaTime;

            // 单位向量*步长
            this.transform.position += direction.normalized * step;

            // Snap when the remaining distance is shorter than this frame's step, e.g. 0.3 left
            // with a step of 0.5, so the object never overshoots and equality checks can succeed.
            if (direction.magnitude < step)
            {
                //指定落脚点
                this.transform.position = this.mTransferStation;
            }

            // mRoomPos was refreshed before the step, so this comparison detects only a room
            // change caused by this frame's movement.
            Room currRoom = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(this.transform.position);


            if (this.mRoomPos != currRoom)
            {
                if (this.OnRoomChange != null)
                    this.OnRoomChange(this.mRoomPos, currRoom, this.gameObject);
                this.mRoomPos = currRoom;
                // Doors are looked up only when a real room is entered.
                if (this.mRoomPos != null)
                    this.CheckDoor(this.mRoomPos.Rows, this.mRoomPos.Columns);
            }

            if (!this.animation.IsPlaying("Run"))
                this.animation.CrossFade("Run");
            UnityEngine.AnimationState state = this.animation["Run"];
            if (state != null)
            {
                state.wrapMode = WrapMode.Loop;
                // Run animation speed follows the random multiplier so the gait matches the travel
                // speed.
                state.speed = this.mSpeedCoefficient;
            }
        }
    }

    /// <summary>
    ///  检查当前位置是否有门，若找到，触发OnDoor回调
    /// </summary>
    /// <param name="r"></param>
    /// <param name="c"></param>
    private void CheckDoor(int r, int c)
    {
        if (this.OnDoor != null)
        {
            // Only a door still alive in that cell triggers the callback.
            GameObject door = GameApp.BattleSystem.GetAliveDoor(r, c);
            if (door != null)
            {
                this.OnDoor(r, c, door);
            }
        }
    }

    /// <summary>
    /// Faces toward the waypoint by comparing x coordinates.
    /// </summary>
    private void AdjustOriental()
    {
        // 注意判断是否面左，用x坐标判断
        if (this.mTransferStation.x > this.transform.position.x)
        {
            orientation = Orientation.Right;
        }
        else if (this.mTransferStation.x < this.transform.position.x)
        {
            orientation = Orientation.Left;
        }
        else
        {
            // Equal x toggles the current facing instead of keeping it.
            orientation = orientation == Orientation.Left ? Orientation.Right : Orientation.Left;
        }
    }

    /// <summary>
    /// 查找当前位置的转折点
    /// 通过该点实现当前位置向远距离移动
    /// </summary>
    private void findTransferStation()
    {

        // Pos comes from mRoomPos, the last room seen, so planning is based on grid cells rather
        // than the exact point.
        VectorInt2 pos = this.Pos;
        Room r = null;
        Stair stair = null;
        Room destination = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(this.mDestination);

        // A fresh multiplier per leg varies pace between legs and between units.
        mSpeedCoefficient = UnityEngine.Random.Range(CommonSettings.MoveSpeedRandomMin, CommonSettings.MoveSpeedRandomMax);

        // Flying skips stairs and floor rules entirely; the single leg ends at the destination.
        if (this.Mode == MoveMode.Flying)
        {
            this.mTransferStation = this.mDestination;
            this.AdjustOriental();
            return;
        }


        this.mOnStair = false;

        //与目标房间在同一层,直接用目标点
        if (pos.Row == destination.Rows)
        {
            // Same floor: go straight to the destination; r is used below for step counting.
            this.mTransferStation = this.mDestination;
            r = destination;
        }
        else
        {
            //目标在上层
            if (pos.Row < destination.Rows)
            {
                // Going up uses the stair leaving the current row; going down uses the stair
                // arriving from the row below.
                stair = GameApp.GameWorld.CurrentTown.Stairs[pos.Row];
            }
            else//目标在下层
            {
                stair = GameApp.GameWorld.CurrentTown.Stairs[pos.Row - 1];
            }

            //在楼梯上就去楼梯另一层取一个点作为过渡点
            if (stair.LocationColumns == pos.Column)
            {
                // Already in the stair column: the next leg climbs or descends to the same column
                // on the stair's other row.
                r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(stair.LocationRows == pos.Row ? pos.Row + 1 : pos.Row - 1, pos.Column);

                mOnStair = true;
                if (GameApp.BattleSystem.Context.Settlement != null && GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
                {
                    // In Online battles each stair crossing adds one CrossBuilding task point for
                    // the stair facility's type.
                    GameApp.TaskSystem.AddPoint(ETaskType.CrossBuilding, GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(stair.GameObject).FacilityTemplate.Type, 1);
                }

            }
            else//不在楼梯上就先走到楼梯所在列
            {
                // Otherwise first walk along the current floor to the stair column.
                r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(pos.Row, stair.LocationColumns);

            }

            // Random floor point inset 3.5 units from each room edge, lowered by the stand offset.
            this.mTransferStation = XMath.RandomRange(r.PointLB + new Vector3(3.5f, 0f, 0f), r.PointRB - new Vector3(3.5f, 0f, 0f)) - this.mStand;

            //在不同层的高度是相当的
            if (Mode != MoveMode.Flying)
                this.mTransferStation.y += CommonSettings.FloorBaseHeight - UnityEngine.Random.Range(-0.2f, 1.5f);
            else
                this.mTransferStation.y += CommonSettings.FloorBaseHeight;
        }
        this.mTransferStation.z = this.transform.position.z;

        //移动步数计算
        this.AdjustOriental();
        // Step accounting: legs are measured in grid cells and charged against the budget.
        if (this.mStepCount != int.MaxValue)
        {
            // Truncated grid distance to the leg's room, e.g. column 2 to stair column 5 costs 3,
            // and one stair crossing costs 1.
            int steps = (int)(new Vector2(pos.Row, pos.Column) - new Vector2(r.Rows, r.Columns)).magnitude;
            // Budget exactly spent: this waypoint becomes the final destination.
            if (this.mStepCount - steps == 0)
            {
                //已将步数用尽，直接到终点
                this.mDestination = this.mTransferStation;
            }
            else if (this.mStepCount - steps < 0)
            {
                //按照剩余步数计算中继点
                if (r.Columns > pos.Column)
                {
                    // Budget too small: stop mStepCount cells toward r on the current floor, e.g.
                    // at column 2 with budget 2 heading to column 5 ends in column 4.
                    r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(pos.Row, pos.Column + this.mStepCount);
                }
                else
                {
                    r = GameApp.GameWorld.CurrentTown.GetRoomByLocation(pos.Row, pos.Column - this.mStepCount);
                }
                //由于到达地点弱化为该楼层，所以具体的落脚点归于该楼层的随机位置

                this.mTransferStation = XMath.RandomRange(r.PointLB + new Vector3(3.5f, 0f, 0f), r.PointRB - new Vector3(3.5f, 0f, 0f)) - this.mStand;

                if (Mode != MoveMode.Flying)
                    this.mTransferStation.y += CommonSettings.FloorBaseHeight - UnityEngine.Random.Range(-0.2f, 1.5f);
                else
                    this.mTransferStation.y += CommonSettings.FloorBaseHeight;
                this.mTransferStation.z = this.transform.position.z;
                this.mDestination = this.mTransferStation;
                // Budget used up; the shortened waypoint is now the destination, so no further
                // legs are planned.
                this.mStepCount = 0;
            }
            else
            {
                // Enough budget: charge this leg and keep the remainder for the next waypoint
                // search.
                this.mStepCount -= steps;
            }
        }
        // The waypoint keeps the current depth so only x and y change while moving.
        this.mTransferStation.z = this.transform.position.z;
    }
}
