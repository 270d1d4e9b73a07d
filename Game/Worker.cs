/*
 * Animates a worker tied to a WorkerHut. It idles around the hut's room, walks to the facility
 * whose id the hut holds in BuildingId and plays attack animations there, runs home on StartRun,
 * or celebrates on Happy. InitWorker must run first, because it seeds the worker's random
 * generator and sets the hut that Update checks. mState selects the behaviour. mMState tracks
 * whether UpdateMove is walking the path of key points built by GetKeyPoints, straight toward each
 * point in turn at mSpeed, passing through stair rooms when the target is on another row.
 */
using UnityEngine;
using System.Collections.Generic;

public class Worker : MonoBehaviour
{
    /// <summary>
    /// Update does nothing while this is null, so InitWorker must be called first.
    /// </summary>
    public WorkerHut mHut;
    enum WorkerState
    {
        Free,
        Work,
        Run,
        Happy,
    }

    private WorkerState mState;

    /// <summary>
    /// Seeded from RandomSeed, so workers created one after another get different sequences.
    /// </summary>
    private System.Random mRandom;

    private static int mRandomSeed;
    public static float ZIndex = -200f;
    /// <summary>
    /// Hands out seeds 0, 1, 2 up to 10000. After returning 10000 the counter is 10001, so the next
    /// call resets it and returns 0.
    /// </summary>
    static int RandomSeed
    {
        get
        {
            if (mRandomSeed > 10000)
            {
                mRandomSeed = 0;
            }

            return mRandomSeed++;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (mHut == null)
        {
            return;
        }

        // Mathf.Min with a single argument returns that argument, so elapsed equals
        // Time.deltaTime.
        float elapsed = Mathf.Min(Time.deltaTime);

        // There is no case for Happy, so a happy worker only plays its Victory clip until another
        // method changes the state.
        switch (mState)
        {
            case WorkerState.Free:
                UpdateFree(elapsed);
                break;
            case WorkerState.Work:
                UpdateWork(elapsed);
                break;
            case WorkerState.Run:
                UpdateRun();
                break;
        }

        // Movement runs after the behaviour step, so a MoveTo issued above starts moving in the
        // same frame.
        switch (mMState)
        {
            case MovementState.Move:
                UpdateMove(elapsed);
                break;
        }
    }
    /// <summary>
    /// Raised by UpdateRun when the run home finishes, just before the worker is deactivated; it
    /// may be null.
    /// </summary>
    public BackHome BackHome;
    public void InitWorker(WorkerHut hut)
    {
        mRandom = new System.Random(RandomSeed);

        mHut = hut;
        // A hut without a building starts the worker in the hut's room; otherwise the worker
        // starts in the room of the facility it works on.
        if (mHut.BuildingId == 0)
        {
            mBeforeRows = mHut.LocationRows;
            mBeforeColumns = mHut.LocationColumns;
        }
        else
        {
            Facility facility = mHut.mTown.GetFacilityByID(mHut.BuildingId);
            mBeforeRows = facility.LocationRows;
            mBeforeColumns = facility.LocationColumns;
        }
        transform.position = GetRandomRoonPosition(mBeforeRows , mBeforeColumns);
    }

    private Vector3 GetRandomRoonPosition()
    {
        return GetRandomRoonPosition(mHut.LocationRows, mHut.LocationColumns);
    }

    private Vector3 GetRandomRoonPosition(int rows , int columns)
    {
        Room room = mHut.mTown.GetRoomByLocation(rows, columns);
        // x is uniform between the room's left and right world x. y is the room's right point y
        // plus 0.8 to 3.3, because Next(8, 34) gives 8 to 33 and that is divided by 10. z is the
        // shared ZIndex.
        float x = (float)((room.RoomRightWorldPoint.x - room.RoomLeftWorldPoint.x) * mRandom.NextDouble() + room.RoomLeftWorldPoint.x);
        return new Vector3(x, room.RoomRightWorldPoint.y + mRandom.Next(8, 34) / 10.0f, Worker.ZIndex);
    }

    enum AnimationName
    {
        Run1,
        Run2,
        Stand,
        Attack,
        Victory,
    }

    private MovementState mMState;

    /// <summary>
    /// Velocity toward the first key point, with length mSpeed.
    /// </summary>
    private Vector3 mMoveVector;

    /// <summary>
    /// Remaining path points; UpdateMove removes the first one once it is passed.
    /// </summary>
    private List<Vector3> mMovePoints;

    /// <summary>
    /// Row and column the worker was last known to be in; GetKeyPoints refreshes them from the
    /// world position.
    /// </summary>
    private int mBeforeRows;
    private int mBeforeColumns;
    private float mSpeed = 15f;

    private int mTargetRows;
    private int mTargetColumns;

    enum MovementState
    {
        Free,
        Move,
    }

    private void MoveTo(int rows, int columns)
    {
        mMState = MovementState.Move;
        mTargetRows = rows;
        mTargetColumns = columns;

        // mTargetRows and mTargetColumns always take the arguments, but a hut with no building
        // routes to the hut's own room regardless of them.
        if (mHut.BuildingId == 0)
        {
            mMovePoints = GetKeyPoints(mHut.LocationRows, mHut.LocationColumns);
        }
        else
        {
            mMovePoints = GetKeyPoints(rows, columns);
        }
        

        // GetKeyPoints always adds the target room, so mMovePoints has at least one entry here.
        InitMoveNewTartgetPosition();
    }

    /// <summary>
    /// Arrival is judged on x only: a point counts as reached once the worker passes its x in the
    /// direction of travel. The next point then gets its own velocity.
    /// </summary>
    private void UpdateMove(float elapsed)
    {
        bool change = false;
        if (mMovePoints.Count > 0)
        {
            Vector3 target = mMovePoints[0];
            transform.Translate(mMoveVector * elapsed);

            if (mMoveVector.x > 0)
            {
                if (transform.position.x > target.x)
                {
                    change = true;
                }
            }
            else
            {
                if (transform.position.x < target.x)
                {
                    change = true;
                }
            }

            if (change)
            {
                mMovePoints.Remove(target);
                if (mMovePoints.Count > 0)
                {
                    InitMoveNewTartgetPosition();
                }
            }
        }
        else
        {
            // When the path is finished, the target becomes the current location. The worker then
            // stands or, while working, faces the facility and attacks.
            mBeforeRows = mTargetRows;
            mBeforeColumns = mTargetColumns;

            mMState = MovementState.Free;
            switch (mState)
            {
                case WorkerState.Free:
                    Play(AnimationName.Stand);
                    break;
                case WorkerState.Work:
                    Facility facility = mHut.mTown.GetFacilityByID(mHut.BuildingId);
                    // The worker faces left when it is to the right of the facility origin plus
                    // Tile * 5 world units; Tile 2 puts that split 10 units right of the origin.
                    if (transform.position.x > facility.Position.position.x + facility.FacilityTemplate.Tile * 5)
                    {
                        transform.localScale = new Vector3(-1, 1, 1);
                    }
                    else
                    {
                        transform.localScale = new Vector3(1, 1, 1);
                    }
                    Play(AnimationName.Attack);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the path. If the worker stands in the current row's stair room, a point in that room
    /// comes first. Going up, each row adds a point in its stair room and one in the room above.
    /// Going down adds the same pair in reverse, using Stairs[i - 1]. A random point in the target
    /// room comes last. From row 0 to row 2 that gives two points each for Stairs[0] and Stairs[1]
    /// plus the target, five in all.
    /// </summary>
    private List<Vector3> GetKeyPoints(int rows , int columns)
    {
        List<Vector3> keypoints = new List<Vector3>();

        // Refreshes the start row and column from the actual position when it lies in a room;
        // otherwise the stored values are used.
        Room room = mHut.mTown.GetRoomByWorldPosition(transform.position);
        if (room != null)
        {
            mBeforeRows = room.Rows;
            mBeforeColumns = room.Columns;
        }

        if (mHut.mTown.Stairs[mBeforeRows].LocationColumns == mBeforeColumns)
        {
            keypoints.Add(GetRandomRoonPosition(mBeforeRows, mBeforeColumns));
        }

        if (rows > mBeforeRows)
        {
            for (int i = mBeforeRows; i <= rows; ++i)
            {
                if (i == rows)
                {
                    keypoints.Add(GetRandomRoonPosition(rows, columns));
                }
                else
                {
                    Stair stair = mHut.mTown.Stairs[i];
                    keypoints.Add(GetRandomRoonPosition(stair.LocationRows, stair.LocationColumns));
                    keypoints.Add(GetRandomRoonPosition(stair.LocationRows + 1, stair.LocationColumns));
                }
            }
        }
        else if (rows < mBeforeRows)
        {
            for (int i = mBeforeRows; i >= rows; --i)
            {
                if (i == rows)
                {
                    keypoints.Add(GetRandomRoonPosition(rows, columns));
                }
                else
                {
                    Stair stair = mHut.mTown.Stairs[i - 1];
                    keypoints.Add(GetRandomRoonPosition(stair.LocationRows + 1, stair.LocationColumns));
                    keypoints.Add(GetRandomRoonPosition(stair.LocationRows, stair.LocationColumns));
                }
            }
        }
        else
        {
            keypoints.Add(GetRandomRoonPosition(rows, columns));
        }
        return keypoints;
    }

    private void InitMoveNewTartgetPosition()
    {
        Vector3 target = mMovePoints[0];
        Vector3 distans = target - transform.position;

        // Dividing by magnitude / mSpeed scales the offset to length mSpeed: an offset (30, 40) of
        // length 50 with mSpeed 15 gives (9, 12).
        mMoveVector = distans / (distans.magnitude / mSpeed);
        // Flips the sprite horizontally to face the direction of travel.
        transform.localScale = new Vector3(mMoveVector.x > 0 ? 1 : -1, 1, 1);
    }

    private void Play(AnimationName name)
    {
        string animName = name.ToString();
        // Stand picks Stand1 80% of the time and Stand2 otherwise. Attack picks Attack1 to
        // Attack3, because Next excludes its upper bound. Other names play as written.
        if (name == AnimationName.Stand)
        {
            animName += mRandom.NextDouble() < 0.8f ? "1" : "2";
        }
        else if (name == AnimationName.Attack)
        {
            animName += mRandom.Next(1, 4);
        }
     

        animation.CrossFadeQueued(animName, 0.2f, QueueMode.PlayNow);
    }

    /// <summary>
    /// Next(1, mFreeTime) gives idle pauses of 1 to 4 whole seconds.
    /// </summary>
    private int mFreeTime = 5;
    private float mFreeTimeLeft;
    private void UpdateFree(float elapsed)
    {
        // Gaining a building switches the worker to work at once.
        if (mHut.BuildingId != 0)
        {
            mMState = MovementState.Free;
            StartWork();
        }
        if (mMState == MovementState.Free)
        {
            mFreeTimeLeft -= elapsed;
            // mFreeTimeLeft starts at 0, so the first idle update already sends the worker walking
            // within the hut's room.
            if (mFreeTimeLeft < 0)
            {
                MoveTo(mHut.LocationRows, mHut.LocationColumns);
                Play(AnimationName.Run1);
                mFreeTimeLeft = mRandom.Next(1, mFreeTime);
            }
        }
    }

    private void StartWork()
    {
        mState = WorkerState.Work;
        Facility facility = mHut.mTown.GetFacilityByID(mHut.BuildingId);
        MoveTo(facility.LocationRows, facility.LocationColumns);
        Play(AnimationName.Run1);
    }

    private void UpdateWork(float elapsed)
    {
        // Losing the building sends the worker back to idle at the hut.
        if (mHut.BuildingId == 0)
        {
            mMState = MovementState.Free;
            mState = WorkerState.Free;
            MoveTo(mHut.LocationRows, mHut.LocationColumns);
            Play(AnimationName.Run1);
        }
        if (mMState == MovementState.Free)
        {
            mFreeTimeLeft -= elapsed;
            if (mFreeTimeLeft < 0)
            {
                Facility facility = mHut.mTown.GetFacilityByID(mHut.BuildingId);
                // Each pause ends with a move to a random column covered by the facility, from its
                // first column up to Tile - 1 columns further.
                MoveTo(facility.LocationRows, facility.LocationColumns + mRandom.Next(0 , facility.FacilityTemplate.Tile));
                Play(AnimationName.Run1);
                mFreeTimeLeft = mRandom.Next(1, mFreeTime);
            }
        }
    }
    public void StartRun()
    {
        mState = WorkerState.Run;
        mMState = MovementState.Free;
        MoveTo(mHut.LocationRows, mHut.LocationColumns);
        Play(AnimationName.Run2);
        // mSpeed is raised after MoveTo, so the new speed applies from the next leg set up by
        // InitMoveNewTartgetPosition; the first leg keeps the previous speed.
        mSpeed = 20f;
    }

    private void UpdateRun()
    {
        // Once the run home ends, BackHome is raised and the worker deactivates itself.
        if (mMState == MovementState.Free)
        {
            if (this.BackHome != null)
            {
                this.BackHome();
            }
            gameObject.SetActive(false);
        }
    }

    public void Happy()
    {
        // Reactivates a worker hidden by UpdateRun and drops any movement, so it stays in place
        // playing Victory.
        gameObject.SetActive(true);
        mMState = MovementState.Free;
        mState = WorkerState.Happy;
        Play(AnimationName.Victory);
    }
}
