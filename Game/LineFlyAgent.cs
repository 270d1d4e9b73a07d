/*
 * Moves one object from a start point toward a target point along the straight line between them,
 * one step per DoFly call. Each step's offset comes from XOffsetFly, using the direction to the
 * target, the time since launch and the frame elapse. A step that would reach or pass the target
 * snaps the object onto it and sets ReachTarget, after which DoFly does nothing. Each step also
 * orients the object by the chosen rotation mode and reshows bullets that LineAttack hid for
 * monster (other than Hag) and building casters.
 */
using UnityEngine;

/// <summary>
/// Line fly agent.<br/>
/// 直线飞行器.
/// </summary>
public class LineFlyAgent
{
    protected float mInitialSpeed;
    protected float mAcceleration;

    /// <summary>
    /// Recomputed on every step from the two end points; its length is the distance that ends the
    /// flight.
    /// </summary>
    private Vector3 mStartToTarget;

    private GameObject mFlyingObject;
    private ERotationType mRotationType;
	
	//飞行物的起点和终点
    public Vector3 mStartPoint;
    public Vector3 TargetPoint;

    /// <summary>
    /// Set once the object is placed on TargetPoint; LineAttack reads it to apply damage.
    /// </summary>
    public bool ReachTarget;
    /// <summary>
    /// Time.time at launch; subtracted from the current Time.time to give the elapsed flight time.
    /// </summary>
    public float mBulletFlyStartTime;
	
	/// <summary>
	/// Used only to decide whether to reshow a hidden bullet, and may be null.
	/// </summary>
	private GameObject Caster;
	
	public delegate void MoveEvent(Vector3 flyPosition, Vector3 offset);
	/// <summary>
	/// Optional hook, called before each non-final step with the pre-step position and that step's
	/// offset; it is not called on the arriving step.
	/// </summary>
	public LineFlyAgent.MoveEvent Move = null;

    public LineFlyAgent(float bulletFlyStartTime, Vector3 bulletStartPoint, Vector3 bulletTargetPoint, 
                        float initialSpeed, float acceleration, GameObject flyingObject, 
                        ERotationType rotationType, GameObject caster)
    {
        this.mBulletFlyStartTime = bulletFlyStartTime;
        this.mStartPoint = bulletStartPoint;
        this.TargetPoint = bulletTargetPoint;
        this.mInitialSpeed = initialSpeed;
        this.mAcceleration = acceleration;
        this.mFlyingObject = flyingObject;
        this.mRotationType = rotationType;
		this.Caster = caster;
    }
	
	//飞行
    public void DoFly(float elapse)
    {
		// Once the object has arrived or has been destroyed (Unity's == null), further calls leave
		// everything unchanged.
		if (ReachTarget || mFlyingObject == null)
		{
			return;
		}

        this.mStartToTarget = this.TargetPoint - this.mStartPoint;
		
		Vector3 startFlyPos = mFlyingObject.transform.position - mStartPoint;
		// startFlyPos is the distance already covered, measured in the XY plane.
		startFlyPos.z = 0.0f;
		
		//本次飞行的位移量.
        Vector3 offset = Vector3.zero;

        // Positive acceleration uses AccelerateUp; zero or negative acceleration uses
        // AccelerateDown.
        if (this.mAcceleration > 0.0f)
        {
            //加速飞行
            offset = XOffsetFly.AccelerateUp(this.mStartToTarget.normalized, Time.time - this.mBulletFlyStartTime, this.mAcceleration, elapse, this.mInitialSpeed);
        }
        else
        {
			//减速飞行
            offset = XOffsetFly.AccelerateDown(this.mStartToTarget.normalized, Time.time - this.mBulletFlyStartTime, this.mAcceleration, elapse, this.mInitialSpeed);
        }

        // The arrival test compares the distance covered plus this step against the full
        // start-to-target length: with start (0,0) and target (10,0), at x = 7 a step of 2 gives 9
        // < 10 and the object moves on, while a step of 4 gives 11 and the object snaps to (10,0).
        if ((startFlyPos + offset).magnitude < this.mStartToTarget.magnitude)
        {
            //如果下一此的位置偏移量小于到达目标所需要的偏移量. 则仍需要更新弹道的位置.
			if(Move != null) {
				Move(mFlyingObject.transform.position, offset);
			}
            this.mFlyingObject.transform.position += offset;
        }
        else
        {
            //到达目标, 置ReachTarget为真
            this.mFlyingObject.transform.position = this.TargetPoint;
            this.ReachTarget = true;
        }

        //旋转弹道
        RotateFlyingObject(this.mRotationType, offset, this.mFlyingObject);

        //飞行开始后恢复怪物(巫妖除外)和建筑弹道的显示.
		if(Caster != null) {
	        if (Caster.GetComponent<BattleUnit>().Type == BattleUnitType.Monster && Caster.GetComponent<Monster>().Template.MonsterType != EMonsterType.Hag)
	        {
	            this.mFlyingObject.SetActive(true);
	        }
			if(Caster.gameObject.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
			{
				this.mFlyingObject.SetActive(true);
			}
		}
    }
    /// <summary>
    /// Rotates the flying object. （设置该飞行物的偏转角度）
    /// </summary>
    /// <param name="rotationType">Rotation type.</param>
    /// <param name="posOffset">Position offset.</param>
    /// <param name="go">Go.</param>
    private void RotateFlyingObject(ERotationType rotationType, Vector3 posOffset, GameObject go)
    {
        float cornerAngle = 0.0f;
        switch (rotationType)
        {
            case ERotationType.Mirror:
                // Mirror faces the object along x by setting the sign of its x scale; a step with
                // zero x keeps the previous facing.
                if (posOffset.x > 0.0f)
                {
                    // Flips only the sign of the local x scale, so the visible size stays the same.
                    go.transform.localScale = new Vector3(Mathf.Abs(go.transform.localScale.x), go.transform.localScale.y, go.transform.localScale.z);
                }
                else if (posOffset.x < 0.0f)
                {
                    go.transform.localScale = new Vector3(-Mathf.Abs(go.transform.localScale.x), go.transform.localScale.y, go.transform.localScale.z);
                }

                break;
            case ERotationType.None:

                break;
            case ERotationType.TimeWise:
                // A step with almost no x gives angle 0, which avoids dividing by zero.
                if (Mathf.Abs(posOffset.x) < 0.0001f)
                {
                    cornerAngle = 0.0f;
                }
                else
                {
                    cornerAngle = Mathf.Atan(posOffset.y / posOffset.x) * Mathf.Rad2Deg;
                    if (posOffset.x < 0.0f)
                    {
                        // Atan only spans -90 to 90 degrees, so leftward steps add 180: offset
                        // (-1,1) gives -45 + 180 = 135.
                        cornerAngle += 180.0f;
                    }
                }

                // The angle is set about z as an absolute rotation, replacing any earlier one.
                go.transform.rotation = Quaternion.AngleAxis(cornerAngle, new Vector3(0.0f, 0.0f, 1.0f));
                break;
        }

    }
}
