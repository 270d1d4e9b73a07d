using UnityEngine;

/// <summary>
/// What a fighter (a monster or a building) is to the battle code: its type, group and side, its
/// template and species ids, the cell it stands in, whether it is frozen or protected, and the named
/// points of its model (AttackPoint, HeadPoint, StandPoint and the LeftTopPoint and RightBottomPoint
/// corners of its area), found among the model's children when the unit is made.
/// </summary>
public class BattleUnit : MonoBehaviour
{
    public BattleUnitType Type;
    public BattleUnitGroup Group;
    public BattleUnitSide Side;
    public int TemplateId;
    public int SpeciesId;

    public GameObject AttackPoint;
    public GameObject HeadPoint;
    public GameObject StandPoint;
    public GameObject LeftTopPoint;
    public GameObject RightBottomPoint;

    public bool isFreezing;
    public bool isProtected;

    private AttackTarget mAttackTarget;
    private MovementAgent mMovementAgent;

    void Awake()
    {
        AttackPoint = XUtility.FindGameObjectInChildrenRecursively(gameObject, "AttackPoint");
        HeadPoint = XUtility.FindGameObjectInChildrenRecursively(gameObject, "HeadPoint");
        StandPoint = XUtility.FindGameObjectInChildrenRecursively(gameObject, "StandPoint");
        LeftTopPoint = XUtility.FindGameObjectInChildrenRecursively(gameObject, "LeftTopPoint");
        RightBottomPoint = XUtility.FindGameObjectInChildrenRecursively(gameObject, "RightBottomPoint");
    }

    public AttackTarget HostAttackTarget
    {
        get
        {
            if (mAttackTarget == null)
            {
                mAttackTarget = GetComponent<AttackTarget>();
            }
            return mAttackTarget;
        }
    }

    /// <summary>
    /// The facility of the current town that this unit is the model of; null for a monster.
    /// </summary>
    public Facility HostFacility
    {
        get { return GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(gameObject); }
    }

    /// <summary>
    /// A building stands at its facility's place (its leftmost cell); a monster where its movement
    /// agent is.
    /// </summary>
    public VectorInt2 Pos
    {
        get
        {
            if (Type == BattleUnitType.Building)
            {
                Facility facility = HostFacility;
                return new VectorInt2(facility.LocationRows, facility.LocationColumns);
            }
            if (mMovementAgent == null)
            {
                mMovementAgent = GetComponent<MovementAgent>();
            }
            return mMovementAgent.Pos;
        }
    }

    public int PosR
    {
        get { return Pos.Row; }
    }

    public int PosC
    {
        get { return Pos.Column; }
    }

    /// <summary>
    /// A random point of the unit's area, between its two corner points, at the unit's depth. A
    /// model without corner points is a point itself, as AIAgent.DistanceFrom takes it.
    /// </summary>
    public Vector3 RandomPointInArea
    {
        get
        {
            if (LeftTopPoint == null || RightBottomPoint == null)
            {
                return transform.position;
            }
            Vector3 leftTop = LeftTopPoint.transform.position;
            Vector3 rightBottom = RightBottomPoint.transform.position;
            return new Vector3(Random.Range(leftTop.x, rightBottom.x), Random.Range(rightBottom.y, leftTop.y), transform.position.z);
        }
    }
}
