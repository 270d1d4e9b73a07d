/*
 * Per-unit battle AI base: Unity lifecycle calls are forwarded to the virtual DoAwake, DoStart,
 * DoUpdate and DoDestroy hooks, and every agent is kept in the shared static Instances list from
 * Awake until OnDestroy. Targeting works in stages. SelectAttackTargets builds a fresh candidate
 * list from AttackTarget.Instances, filtered by TargetGroup and the aversion tiers, then sorted by
 * favor tier and by distance. ReplenishAttackTargets copies candidates into the held
 * mAttackTargets list up to TargetCount, and the attack methods cast through the AttackCaster
 * found in Start. The SelectSplashTargets overloads narrow the same sorted list by area, row or
 * cell. A cooldown accumulator (CumulateSpeedTime, TestSpeedTime, ClearSpeedTime) paces the
 * attacks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One entry in the favor and aversion tiers; a unit matches only when both Type and SpeciesId are
/// equal.
/// </summary>
[System.Serializable]
public class AttackFavorItem
{
    public BattleUnitType Type;
    public int SpeciesId;
}

public class AIAgent : MonoBehaviour
{
    public float CheckUpdateTime;
    /// <summary>
    /// ProcessAttackTimes treats a value of zero or below as exhausted and shuts the agent down.
    /// </summary>
    public int AttackTimes;
    /// <summary>
    /// Used as the inner loop count in AttackByDefault, so 2 targets with a value of 3 give 6
    /// CastDefaultAttack calls.
    /// </summary>
    public int AttackCount; // 加载至一次Attack的攻击次数
    /// <summary>
    /// Cast to AttackTargetGroup in SelectAttackTargets; a value matching no case yields an empty
    /// candidate list.
    /// </summary>
    public int TargetGroup;
    /// <summary>
    /// Upper bound on mAttackTargets, enforced by ReplenishAttackTargets and InsertDoorTarget.
    /// </summary>
    public int TargetCount;
    public float AlertRange;
    public float AttackRange;
    public float CloseRange;
    /// <summary>
    /// Cooldown threshold in seconds, compared against mAttackCumulant.
    /// </summary>
    public float AttackSpeed;
    // 攻击动作从手部伸出到收回的动画时间（动画加载与攻击效果的生成时间的时间差）
    public float ActionTimeofAttack;
    /// <summary>
    /// When set, each attack method except AttackByDefaultIgnoreTargets makes the object and its
    /// children visible before casting.
    /// </summary>
    public bool HiddenInBattle; // 是否战斗中可以隐藏
    /// <summary>
    /// In ProcessAttackTimes, selects destroying the GameObject instead of playing the death
    /// animation.
    /// </summary>
    public bool NeedBeDestroyed;
    public bool IsSendHero;

    // 客户端优先攻击单位
    public List<List<AttackFavorItem>> AttackFavor;
    // 客户端不攻击不出战使用默认攻击的单位
    public List<List<AttackFavorItem>> AttackAvers;
    
    /// <summary>
    /// Registry shared by all agents: added in Awake and removed in OnDestroy.
    /// </summary>
    public static List<AIAgent> Instances = new List<AIAgent>();
    public AttackCaster AttackCaster
    {
        get
        {
            return this.mAttackCaster;
        }
    }

    public List<AttackTarget> AttackTargets
    {
        get
        {
            return this.mAttackTargets;
        }
    }

    /// <summary>
    /// Assigned only in Start, so attacks requested before Start cast nothing because of the null
    /// checks.
    /// </summary>
    private AttackCaster mAttackCaster;
    /// <summary>
    /// Created in Awake before DoAwake runs, so subclass hooks can use it; it holds references,
    /// which ReplenishAttackTargets, ReduceAttackTargets and InsertDoorTarget add to or remove.
    /// </summary>
    private List<AttackTarget> mAttackTargets;
    /// <summary>
    /// Seconds accumulated toward the next attack; Start seeds it with AttackSpeed so the first
    /// TestSpeedTime passes at once.
    /// </summary>
    public float mAttackCumulant;
    /// <summary>
    /// Pending move request recorded by StartMoveDeferred; row and column start at -1, so the first
    /// request is never treated as a repeat.
    /// </summary>
    bool mMoveAction;
    int mMoveR = -1;
    int mMoveC = -1;
    float mMoveDelay;
    /// <summary>
    /// Stamped with Time.time by AttackByDefault and AttackForRoomAttack.
    /// </summary>
    protected float mLastAttackTime;
    public float mTimeToUpdate;

    /// <summary>
    /// Called from Awake after registration and after the target list exists.
    /// </summary>
    public virtual void DoAwake()
    {
    }

    void Awake()
    {
        Instances.Add(this);
        this.mAttackTargets = new List<AttackTarget>();
        this.DoAwake();
    }

    public virtual void DoStart()
    {
    }

    /// <summary>
    /// The caster is fetched here and not in Awake, so subclass DoStart code already sees
    /// mAttackCaster.
    /// </summary>
    void Start()
    {
        this.mAttackCaster = base.GetComponent<AttackCaster>();
        this.mAttackCumulant = this.AttackSpeed;
        this.DoStart();
    }

    public virtual void DoUpdate(float elapse)
    {
    }

    /// <summary>
    /// Frame time is passed on so subclasses never read Time.deltaTime themselves for their tick.
    /// </summary>
    void Update()
    {
        this.DoUpdate(Time.deltaTime);
    }

    public virtual void DoDestroy()
    {
    }

    /// <summary>
    /// DoDestroy runs before removal, so a subclass still finds this agent in Instances during its
    /// cleanup.
    /// </summary>
    void OnDestroy()
    {
        this.DoDestroy();
        Instances.Remove(this);
    }

    /// <summary>
    /// Returns true and disables this behaviour once AttackTimes is zero or less. With a caster
    /// present, death or destruction happens only when its AliveAttack is also zero or less. For
    /// example, AttackTimes 0 and AliveAttack 2 just disables the behaviour and returns true,
    /// leaving the object in place. Without a caster, the object is destroyed or the death clip
    /// plays right away. base.animation is the legacy Animation component.
    /// </summary>
    public bool ProcessAttackTimes(string deathAnim = "Death1")
    {
        if (this.AttackTimes <= 0)
        {
            AttackCaster caster = base.GetComponent<AttackCaster>();
            if (null != caster)
            {
                if (caster.AliveAttack <= 0)
                {
                    if (this.NeedBeDestroyed)
                    {
                        Destroy(base.gameObject);
                    }
                    else if (null != base.animation)
                    {
                        base.animation.Play(deathAnim);
                    }
                }
            }
            else if (this.NeedBeDestroyed)
            {
                Destroy(base.gameObject);
            }
            else if (null != base.animation)
            {
                base.animation.Play(deathAnim);
            }

            base.enabled = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds frame time and clamps to the range 0 to AttackSpeed + 1. With AttackSpeed 2, a long
    /// idle stops at 3, so waiting never stores up more than one attack.
    /// </summary>
    public void CumulateSpeedTime()
    {
        this.mAttackCumulant += Time.deltaTime;
        this.mAttackCumulant = Mathf.Clamp(this.mAttackCumulant, 0f, this.AttackSpeed + 1f);
    }

    /// <summary>
    /// Typical cycle is CumulateSpeedTime each frame, then this test, then attack and
    /// ClearSpeedTime.
    /// </summary>
    public bool TestSpeedTime()
    {
        return this.mAttackCumulant >= this.AttackSpeed;
    }

    public void ClearSpeedTime()
    {
        this.mAttackCumulant = 0f;
    }

    /// <summary>
    /// Casts AttackCount default attacks at every held target. The time stamp and visibility change
    /// still happen when there is no caster or the list is empty.
    /// </summary>
    public void AttackByDefault(XTable attr = null)
    {
        mLastAttackTime = Time.time;
        if (this.HiddenInBattle)
        {
            XUtility.SetVisibleRecursively(this.gameObject, true);
        }
        if (null != this.mAttackCaster)
        {
            for (int i = 0; i < this.mAttackTargets.Count; i++ )
            {
                for (int j = 0; j < this.AttackCount; j++ )
                {
                    this.mAttackCaster.CastDefaultAttack(this.mAttackTargets[i], attr);
                }
            }
        }
    }
    //攻击屋
    public void AttackForRoomAttack(XTable attr = null)
    {
        // Unlike AttackByDefault, only the first held target is hit, and only once, whatever
        // AttackCount is.
        mLastAttackTime = Time.time;
        if (this.HiddenInBattle)
        {
            XUtility.SetVisibleRecursively(this.gameObject, true);
        }
        if (null != this.mAttackCaster && mAttackTargets.Count > 0)
        {
            this.mAttackCaster.CastDefaultAttack(this.mAttackTargets[0], attr);
        }
    }
    // 战斗过程中（主角退场后），对怪进行攻击且忽略最近攻击目标类型的攻击
    public void AttackByDefaultIgnoreTargets()
    {
        // Casts with no target and no attribute table, and leaves mLastAttackTime and visibility
        // unchanged.
        if (null != this.mAttackCaster)
        {
            this.mAttackCaster.CastDefaultAttack(null, null);
        }
    }

    /// <summary>
    /// A repeat request for the same pending cell is ignored, so the first random delay is kept.
    /// Otherwise the cell is recorded with a new delay drawn from Random.Range, which includes both
    /// ends for floats.
    /// </summary>
    public void StartMoveDeferred(int r, int c, float delayMin, float delayMax)
    {
        if (this.mMoveAction && this.mMoveR == r && this.mMoveC == c)
        {
            return;
        }
        this.mMoveR = r;
        this.mMoveC = c;
        this.mMoveDelay = UnityEngine.Random.Range(delayMin, delayMax);
        this.mMoveAction = true;
    }

    public void StartMoveImmediate(int r, int c)
    {
        // Zero for both bounds makes Random.Range return 0.
        this.StartMoveDeferred(r, c, 0, 0);
    }

    /// <summary>
    /// Acts only when a MovementAgent exists and is moving; it does not clear the pending request
    /// recorded by StartMoveDeferred.
    /// </summary>
    public void StopMove()
    {
        MovementAgent move = base.GetComponent<MovementAgent>();
        if (null != move && move.IsMoving)
        {
            move.StopMove();
        }
    }

    /// <summary>
    /// Reports false when there is no MovementAgent component.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            MovementAgent move = base.GetComponent<MovementAgent>();
            return null != move ? move.IsMoving : false;
        }
    }

    /// <summary>
    /// Returns how many held targets were removed.
    /// </summary>
    public int ReduceAttackTargets(System.Predicate<AttackTarget> predicate)
    {
        return this.mAttackTargets.RemoveAll(predicate);
    }

    /// <summary>
    /// Returns the number added; it is 0 at once when the list is already full. Candidates come in
    /// SelectAttackTargets order and are added while they pass the predicate, until TargetCount is
    /// reached. Targets already held are not skipped here, so the predicate must exclude them
    /// (IsMyTarget fits). Example: TargetCount 3, one held, five passing candidates gives two
    /// added.
    /// </summary>
    public int ReplenishAttackTargets(System.Predicate<AttackTarget> predicate)
    {
        if (this.mAttackTargets.Count >= this.TargetCount)
        {
            return 0;
        }
        int added = 0;
        List<AttackTarget> targets = this.SelectAttackTargets();
        for (int i = 0; i < targets.Count; i++)
        {
            if (this.mAttackTargets.Count >= this.TargetCount)
            {
                break;
            }
            if (predicate(targets[i]))
            {
                this.mAttackTargets.Add(targets[i]);
                added++;
            }
        }

        return added;
    }

    /// <summary>
    /// Builds a new list on every call. The All group excludes only this object. Enemy groups keep
    /// units whose BattleUnit Side differs, which leaves out this unit itself. Own groups exclude
    /// this object explicitly, and the Land and Air variants also check Group. Units in any
    /// aversion tier are then removed before sorting.
    /// </summary>
    public List<AttackTarget> SelectAttackTargets()
    {
        List<AttackTarget> targets = new List<AttackTarget>();
        BattleUnit me = base.GetComponent<BattleUnit>();
        AttackTargetGroup att = (AttackTargetGroup)this.TargetGroup;
        switch (att)
        {
            case AttackTargetGroup.All:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    if (AttackTarget.Instances[i].gameObject != this.gameObject)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.EnemyAll:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.Side != me.Side)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.EnemyLand:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.Side != me.Side && BattleUnitGroup.Land == unit.Group)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.EnemyAir:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.Side != me.Side && BattleUnitGroup.Air == unit.Group)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.OwnAll:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.gameObject!=this.gameObject && unit.Side == me.Side)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.OwnLand:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.gameObject != this.gameObject && unit.Side == me.Side && BattleUnitGroup.Land == unit.Group)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
            case AttackTargetGroup.OwnAir:
                for (int i = 0; i < AttackTarget.Instances.Count; i++)
                {
                    BattleUnit unit = AttackTarget.Instances[i].GetComponent<BattleUnit>();
                    if (unit.gameObject != this.gameObject && unit.Side == me.Side && BattleUnitGroup.Air == unit.Group)
                    {
                        targets.Add(AttackTarget.Instances[i]);
                    }
                }
                break;
        }
        // 去除客户端不攻击不出战的单位
        targets.RemoveAll(target => GetAttackAersExists(target.GetComponent<BattleUnit>().Type, target.GetComponent<BattleUnit>().SpeciesId));

        // Order: units lacking BattleUnit go last, then the lower favor tier goes first. An
        // airborne attacker then compares grid distance from CalculateDis. Others compare row
        // difference, then room count via GetRoomsDistanceCount from the CheckSide column, with a
        // Palace building's count lowered by 1 so it wins an equal-distance tie.
        targets.Sort((AttackTarget a, AttackTarget b) =>
        {
            if (a == b)
            {
                return 0;
            }
            BattleUnit a1 = a.GetComponent<BattleUnit>();
            BattleUnit b1 = b.GetComponent<BattleUnit>();
            if (null == a1)
            {
                return 1;
            }
            if (null == b1)
            {
                return -1;
            }
            // 优先攻击单位
            int aPriority = this.GetAttackFavorPriority(a1.Type, a1.SpeciesId);
            int bPriority = this.GetAttackFavorPriority(b1.Type, b1.SpeciesId);
            if (aPriority != bPriority)
            {
                return aPriority.CompareTo(bPriority);
            }

            // Reads this unit's own BattleUnit again; it is the same component as me.
            if (GetComponent<BattleUnit>().Group == BattleUnitGroup.Air)
            {
                float dis1 = CalculateDis(a1, me);
                float dis2 = CalculateDis(b1, me);
                return (dis1.CompareTo(dis2));
            }
            // Example: attacker on row 1, a on row 1 and b on row 2 gives 0 against 1, so a sorts
            // first without a room count.
            int rowD = Mathf.Abs(a1.PosR - me.PosR);
            int rowD2 = Mathf.Abs(b1.PosR - me.PosR);

            if (rowD != rowD2)
            {
                return rowD.CompareTo(rowD2);
            }

            int a1Dis = GameApp.GameWorld.CurrentTown.GetRoomsDistanceCount(a1.PosR, CheckSide(a1,me), me.PosR, me.PosC);
            int b1Dis = GameApp.GameWorld.CurrentTown.GetRoomsDistanceCount(b1.PosR, CheckSide(b1,me), me.PosR, me.PosC);
            // A Palace 3 rooms away becomes 2 and ties with an ordinary target at 2; the tie
            // returns 0, and List.Sort keeps no fixed order for ties.
            if (a1.Type == BattleUnitType.Building && GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(a1.gameObject).FacilityTemplate.BuildType == EBuildingType.Palace)
            {                                         
                a1Dis = a1Dis - 1;
            }
            if (b1.Type == BattleUnitType.Building && GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(b1.gameObject).FacilityTemplate.BuildType == EBuildingType.Palace)
            {
                b1Dis = b1Dis - 1;
            }
            return (a1Dis.CompareTo(b1Dis));
        });
        return targets;
    }
    /// <summary>
    /// Euclidean distance in (row, column) grid units. For a building wider than one tile, its
    /// start column is used when it starts at or right of this unit, otherwise its last column PosC
    /// + tile - 1. Example: me at (0,5) and a 3-tile building at (0,1) measures to column 3, giving
    /// 2.
    /// </summary>
    public float CalculateDis(BattleUnit A,BattleUnit me)
    {
               Vector2 vme = new Vector2(me.PosR, me.PosC);
                if (A.Type == BattleUnitType.Building)
                {
                    int tile = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(A.gameObject).FacilityTemplate.Tile;
                    if (tile > 1)
                    {
                        if (A.PosC >= me.PosC)
                        {
                            Vector2 vA = new Vector2(A.PosR, A.PosC);
                            return Vector2.Distance(vme, vA);
                        }else
                        {
                            Vector2 vC = new Vector2(A.PosR, A.PosC + tile-1);
                            return Vector2.Distance(vme, vC);
                        }                               
                    }else
                    {
                        Vector2 vA = new Vector2(A.PosR, A.PosC);
                        return Vector2.Distance(vme, vA);
                    }
                }else
                {
                    Vector2 vA = new Vector2(A.PosR, A.PosC);
                    return Vector2.Distance(vme, vA);
                }                              
    }
    /// <summary>
    /// Picks the column of building u that room distance is counted from. On this unit's row, a
    /// multi-tile building left of it gives its last column, PosC + tile - 1. On other rows, the
    /// choice depends on where the building lies against the Stairs LocationColumns of the relevant
    /// row. Units that are not buildings, single tiles and unmatched cases give PosC.
    /// </summary>
    public int CheckSide(BattleUnit u,BattleUnit me)
    {
        
        if(u.PosR == me.PosR&&u.Type == BattleUnitType.Building)
        { 
            int tile = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile;
            if (tile > 1 && u.PosC < me.PosC)
            {
                return tile + u.PosC-1;
            }
            return u.PosC;
            
        }
        if(u.PosR != me.PosR && u.Type == BattleUnitType.Building)
        { 
            int tile = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(u.gameObject).FacilityTemplate.Tile;
            if(tile>1)
            {
                // Row 0: a building starting left of the row 0 stairs column gives its last
                // column.
                if (u.PosR == 0 && u.PosC < GameApp.GameWorld.CurrentTown.Stairs[0].LocationColumns)
                {                 
                    return tile + u.PosC - 1;
                }
                else if (u.PosR == GameApp.GameWorld.CurrentTown.RowsNumber)
                {
                      // Row RowsNumber uses Stairs[RowsNumber - 2]. Example with stairs column 4
                      // and a 3-tile building at column 3: it spans 3 to 5, so 4 is returned.
                      int RowsNumberStairs = GameApp.GameWorld.CurrentTown.Stairs[GameApp.GameWorld.CurrentTown.RowsNumber - 2].LocationColumns;                    
                      if (u.PosC > RowsNumberStairs)                  
                        return u.PosC;
                      if (u.PosC <= RowsNumberStairs && u.PosC + tile - 1 >= RowsNumberStairs)
                        return RowsNumberStairs;
                      if (u.PosC + tile - 1 < RowsNumberStairs)                 
                        return u.PosC + tile - 1;                                      
                }
                else if(u.PosR > 0 && u.PosR < GameApp.GameWorld.CurrentTown.RowsNumber)
                {
                    // Middle rows: a building on a higher row index than this unit tests
                    // Stairs[u.PosR - 1], with the same start, span and end rule as above.
                    int uPosRStairs = GameApp.GameWorld.CurrentTown.Stairs[u.PosR].LocationColumns;
                    int uPosRStairsBefore = GameApp.GameWorld.CurrentTown.Stairs[u.PosR - 1].LocationColumns;
                    if (u.PosR > me.PosR)
                    {
                        if (u.PosC > uPosRStairsBefore)                        
                            return u.PosC;
                        if (u.PosC <= uPosRStairsBefore && u.PosC + tile - 1 >= uPosRStairsBefore)                           
                            return uPosRStairsBefore;                        
                        if (u.PosC + tile - 1 < uPosRStairsBefore)                        
                            return u.PosC + tile - 1;                                            
                    }
                    // On a lower row index, Stairs[u.PosR] decides; a start exactly on that column
                    // matches neither test and falls to PosC.
                    if(u.PosR < me.PosR)
                    {
                            if (uPosRStairs < u.PosC )
                                return u.PosC;
                            if (uPosRStairs > u.PosC )
                                return u.PosC+tile-1;                                     
                    }                   
                 }                                     
            }

        }
        return u.PosC;
    }
    /// <summary>
    /// Keeps targets whose distance in the XY plane from the line through p1 and p2 is at most
    /// range, and that lie within range of at least one endpoint. Every overload first drops
    /// FlyBoom monsters. Example with p1 (0,0), p2 (10,0) and range 2: (1,1) is kept, but (5,1) is
    /// dropped because both ends are about 5.1 away.
    /// </summary>
    public List<AttackTarget> SelectSplashTargets(Vector3 p1,Vector3 p2,float range)
    {
        List<AttackTarget> targets = SelectAttackTargets();
        targets.RemoveAll(target =>
        {
            if(target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && target.GetComponent<Monster>().Template.MonsterType == EMonsterType.FlyBoom)
            {
                return true;
            }
            Vector3 target_pos = target.transform.position;
            Vector3 v = p1 - p2;
            Vector3 v1 = target_pos - p1;
            Vector3 v2 = target_pos - p2;
            target_pos.z = 0;
            v.z = 0;
            v1.z = 0;
            v2.z = 0;
            // Rotating the direction 90 degrees about Z gives the normal; projecting onto it
            // measures perpendicular distance, and z plays no part since n has no z.
            Vector3 n = Quaternion.AngleAxis(90f, Vector3.forward) * v;
            return (Vector3.Project(target_pos - p1, n.normalized).magnitude >range || (v1.magnitude > range && v2.magnitude >range));
        });
        return targets;
    }
    /// <summary>
    /// Circle test on world x and y; a target exactly at range is kept.
    /// </summary>
    public List<AttackTarget> SelectSplashTargets(Vector2 p, float range)
    {
        List<AttackTarget> targets = SelectAttackTargets();
        targets.RemoveAll(target =>
        {
            if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && target.GetComponent<Monster>().Template.MonsterType == EMonsterType.FlyBoom)
            {
                return true;
            }
            Vector2 target_pos = target.transform.position;
            return Vector2.Distance(target_pos, p) > range;
        });
        return targets;
    }
    /// <summary>
    /// Keeps targets on row R whose world x lies strictly within range of p, so a target at exactly
    /// range is dropped.
    /// </summary>
    public List<AttackTarget> SelectSplashTargets(float p, float range,int R)
    {
        List<AttackTarget> targets = SelectAttackTargets();
        targets.RemoveAll(target =>
        {
            if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && target.GetComponent<Monster>().Template.MonsterType == EMonsterType.FlyBoom)
            {
                return true;
            }
            Vector2 target_pos = target.transform.position;
            int t_R = target.GetComponent<BattleUnit>().PosR;

            if(t_R == R && Mathf.Abs(target_pos.x - p) < range)
            {
                return false;
            }

            return true;
        });
        return targets;
    }
    /// <summary>
    /// A negative row or col acts as a wildcard: row 2 with col -1 keeps every candidate on row 2,
    /// and -1, -1 keeps all except FlyBoom monsters.
    /// </summary>
    public List<AttackTarget> SelectSplashTargets(int row,int col)
    {
        List<AttackTarget> targets = SelectAttackTargets();
        targets.RemoveAll(target =>
        {
            if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && target.GetComponent<Monster>().Template.MonsterType == EMonsterType.FlyBoom)
            {
                return true;
            }
            BattleUnit unit = target.GetComponent<BattleUnit>();
            if (null != unit && (row < 0 || unit.PosR == row) && (col < 0 || unit.PosC == col))
            {
                return false;
            }
            return true;
        });
        return targets;
    }

    /// <summary>
    /// Combines the cell filter of the previous overload with the inclusive circle test.
    /// </summary>
    public List<AttackTarget> SelectSplashTargets(Vector2 p,float range,int row, int col)
    {
        List<AttackTarget> targets = SelectAttackTargets();
        targets.RemoveAll(target =>
        {
            if (target.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && target.GetComponent<Monster>().Template.MonsterType == EMonsterType.FlyBoom)
            {
                return true;
            }
            BattleUnit unit = target.GetComponent<BattleUnit>();
            Vector2 target_pos = target.transform.position;
            if (null != unit && (row < 0 || unit.PosR == row) && (col < 0 || unit.PosC == col) &&Vector2.Distance(target_pos,p)<=range)
            {
                return false;
            }            
            return true;
        });
        return targets;
    }

    /// <summary>
    /// Reference comparison with a linear scan of the held list.
    /// </summary>
    public bool IsMyTarget(AttackTarget target)
    {
        for (int i = 0; i < this.mAttackTargets.Count; i++)
        {
            if (this.mAttackTargets[i] == target)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// False when either side lacks a BattleUnit.
    /// </summary>
    public bool IsOnTheSameFloor(AttackTarget target)
    {
        BattleUnit my = this.GetComponent<BattleUnit>();
        BattleUnit her = target.GetComponent<BattleUnit>();
        if (null != my && null != her)
        {
            return my.PosR == her.PosR;
        }
        return false;
    }

    public bool IsInTheSameRoom(AttackTarget target)
    {
        BattleUnit my = this.GetComponent<BattleUnit>();
        BattleUnit her = target.GetComponent<BattleUnit>();
        if (null != my && null != her)
        {
            return my.PosR == her.PosR && my.PosC == her.PosC;
        }
        return false;
    }

    /// <summary>
    /// Distance in world XY. When the target has both corner points, half its diagonal is
    /// subtracted to approximate the distance to its edge. Example: a centre 5 away with a diagonal
    /// of 4 gives 3. A centre 1 away with the same diagonal gives 1, because of the absolute value.
    /// </summary>
    public float DistanceFrom(AttackTarget target)
    {
        Vector2 my = this.transform.position;
        Vector2 her = target.transform.position;

        BattleUnit targetUnit = target.GetComponent<BattleUnit>();
        if (targetUnit == null || targetUnit.LeftTopPoint == null || targetUnit.RightBottomPoint == null)
        {
            float dis = (my - her).magnitude;
            return Mathf.Abs(dis);
        }
        else
        {
            Vector2 a = targetUnit.LeftTopPoint.transform.position;
            Vector2 b = targetUnit.RightBottomPoint.transform.position;
            float dis = (my - her).magnitude - (a - b).magnitude * 0.5f;
            return Mathf.Abs(dis);
        }
    }

    public int TargetPosR(AttackTarget target)
    {
        BattleUnit her = target.GetComponent<BattleUnit>();
        return her.PosR;
    }

    public int TargetPosC(AttackTarget target)
    {
        BattleUnit her = target.GetComponent<BattleUnit>();
        return her.PosC;
    }

    /// <summary>
    /// Only for a target on the same row in another column. Columns are walked from this unit's own
    /// column toward the target, leaving out the target's column, and the first alive door found is
    /// returned. Example: columns 2 to 5 check 2, 3 and 4. Any other layout gives null.
    /// </summary>
    public GameObject NearestAliveDoor(AttackTarget target)
    {
        BattleUnit my = this.GetComponent<BattleUnit>();
        BattleUnit her = target.GetComponent<BattleUnit>();
        int myr = my.PosR;
        int myc = my.PosC;
        int her_r = her.PosR;
        int her_c = her.PosC;
        if (myr == her_r && myc != her_c)
        {
            int sign = myc < her_c ? 1 : -1;
            int r = myr;
            for (int c = myc; c != her_c; c += sign)
            {
                GameObject door = GameApp.BattleSystem.GetAliveDoor(r, c);
                if (null == door)
                {
                    continue;
                }
                return door;
            }
        }
        return null;
    }

    /// <summary>
    /// Accepts only a door carrying both BattleUnit and AttackTarget on the opposing side, placed
    /// first in the held list. If the list then exceeds TargetCount, the last entry is dropped: [A,
    /// B] with TargetCount 2 becomes [door, A]. A door already in the list is not checked for.
    /// </summary>
    public bool InsertDoorTarget(GameObject door)
    {
        BattleUnit doorUnit = null != door ? door.GetComponent<BattleUnit>() : null;
        AttackTarget doorTarget = null != door ? door.GetComponent<AttackTarget>() : null;
        if (null != doorUnit && null != doorTarget && doorUnit.Side != base.GetComponent<BattleUnit>().Side)
        {
            this.AttackTargets.Insert(0, doorTarget);
            if (this.AttackTargets.Count > this.TargetCount)
            {
                int endIndex = this.AttackTargets.Count - 1;
                this.AttackTargets.RemoveAt(endIndex);
            }
            return true;
        }
        return false;
    }
    #region [攻击优先列表判断]
    /// <summary>
    /// Returns the index of the first tier containing a match. An unlisted unit gets
    /// AttackFavor.Count and sorts after all listed ones: with two tiers, a match in the second
    /// gives 1 and no match gives 2. A null or empty list gives 0 to everyone, leaving the order to
    /// distance.
    /// </summary>
    private int GetAttackFavorPriority(BattleUnitType type, int speciesId)
    {
        int priority = 0;
        if (null != AttackFavor && AttackFavor.Count > 0)
        {
            for (int rank = 0; rank < AttackFavor.Count; ++rank)
            {
                for (int i = 0; i < AttackFavor[rank].Count; ++i)
                {
                    if (AttackFavor[rank][i].Type == type && AttackFavor[rank][i].SpeciesId == speciesId)
                    {
                        return priority;
                    }
                }

                priority++;
            }
        }
        return priority;
    }

    /// <summary>
    /// True when any tier holds a match; here tier order has no effect.
    /// </summary>
    private bool GetAttackAersExists(BattleUnitType type, int speciesId)
    {
        if (null != AttackAvers && AttackAvers.Count > 0)
        {
            for (int rank = 0; rank < AttackAvers.Count; ++rank)
            {
                for (int i = 0; i < AttackAvers[rank].Count; ++i)
                {
                    if (AttackAvers[rank][i].Type == type && AttackAvers[rank][i].SpeciesId == speciesId)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    #endregion
}
