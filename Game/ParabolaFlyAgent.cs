/*
 * Moves an object along a two-leg arc from its current position to a target, one step per DoFly
 * call, with each step sized by Time.deltaTime. Horizontal motion comes from
 * XOffsetFly.ConstantVelocity across the full x offset over the total time. Vertical motion comes
 * from XOffsetFly.AccelerateDown while climbing and AccelerateUp while falling. When the target is
 * higher, the climb covers the full height and the fall only the bulge; when it is level or lower,
 * the order flips. Each step also tilts the object to follow its motion, and once the time runs
 * out the object snaps to TargetPoint and ReachTarget is set.
 */
using UnityEngine;


/// <summary>
/// Parabola fly agent.<br/>
/// 重力弹道飞行者.<br/>
/// 实现往返平稳地精确到达终点.
/// </summary>
class ParabolaFlyAgent
{
    //抛出高度
    private float mBulge;
	
	// mBulge + abs(mStartToTarget.y)
    private float mTotalHight;
	
	//到达总高度所用的时长
    private float mTotalHightFlyTime;
	
	//总耗时.
    private float mTotalFlyTime;
    //当前已耗时间
    private float mTimeFlyElapse;

   //抛物线将经过之终点
    public Vector3 TargetPoint;
    //起点到终点的偏移
    private Vector3 mStartToTarget;
    
	private int mToken;
	
    /// <summary>
    /// Moved in place; if it has been destroyed (Unity's == null), DoFly stops before moving
    /// anything.
    /// </summary>
    private GameObject mFlyingObject;
    /// <summary>
    /// Polled by ParabolaAttack after each step; once true, DoFly returns at once.
    /// </summary>
    public bool ReachTarget;

    /// <summary>
    /// Takes the height and climb time already solved by the caller; mTimeFlyElapse starts at 0, so
    /// the flight clock begins on the first DoFly.
    /// </summary>
    public ParabolaFlyAgent(float bulge, float totalHight, float totalHightFlyTime, float totalFlyTime, Vector3 startToTarget, Vector3 targetPoint, GameObject flyingObject)
    {
        mBulge = bulge;
        mTotalHight = totalHight;
        mTimeFlyElapse = 0.0f;
        mTotalHightFlyTime = totalHightFlyTime;
        mTotalFlyTime = totalFlyTime;
        mStartToTarget = startToTarget;
        TargetPoint = targetPoint;
        ReachTarget = false;
        mFlyingObject = flyingObject;
    }

    //参数补全模式
    /// <summary>
    /// Initializes a new instance of the <see cref="ParabolaFlyAgent"/> class.
    /// </summary>
    /// <param name="bulge">Bulge.</param>
    /// <param name="totalFlyTime">Total fly time.</param>
    /// <param name="startToTarget">Start to target.</param>
    /// <param name="targetPoint">Target point.</param>
    /// <param name="flyingObject">Flying object.</param>
    public ParabolaFlyAgent(float bulge, float totalFlyTime, Vector3 startToTarget, Vector3 targetPoint, GameObject flyingObject)
    {
        // Solves the same k and climb time as ParabolaAttack does, so callers need only the bulge
        // and the total time.
        float targetHight = Mathf.Abs(startToTarget.y) + bulge;
        float k = (2.0f * bulge + 2.0f * targetHight + 4.0f * Mathf.Sqrt(bulge * targetHight)) / (totalFlyTime * totalFlyTime);
        float totalHightFlyTime = Mathf.Sqrt(2.0f * targetHight / k);

        mBulge = bulge;
        // Uses abs(dy), so total height matches the height the fly time was computed from.
        mTotalHight = targetHight;
        mTimeFlyElapse = 0.0f;
        mTotalHightFlyTime = totalHightFlyTime;
        mTotalFlyTime = totalFlyTime;
        mStartToTarget = startToTarget;
        TargetPoint = targetPoint;
        ReachTarget = false;
        mFlyingObject = flyingObject;
    }

    public void DoFly(float elapse)
    {
        //到达目标
        if (ReachTarget)
        {
            return;
        }

        // This is the horizontal step along dx only; its sign sets the direction, which is why the
        // x > 0 and x <= 0 branches below compute identical values.
        Vector3 horizonBias = XOffsetFly.ConstantVelocity(Vector3.zero, new Vector3(mStartToTarget.x, 0.0f, 0.0f), mTotalFlyTime, mTimeFlyElapse, Time.deltaTime);

        float currentHeightBias = 0.0f;
        float rotationAngle = 0.0f;

        // Checked after the horizontal step is computed but before anything is moved or the clock
        // advances.
        if (null == mFlyingObject)
        {
            return;
        }

        // A higher target (dy > 0) climbs mTotalHight in mTotalHightFlyTime, then drops mBulge in
        // the remaining time.
        if (mStartToTarget.y > 0.0f)
        {
            if (mStartToTarget.x > 0.0f)
            {
                //上升
                if (mTimeFlyElapse + Time.deltaTime <= mTotalHightFlyTime)
                {
                    // A phase is used only if the whole step still fits inside it: with a 1 s
                    // climb, a 1.5 s total and 0.1 s steps, steps ending by 1.0 climb, steps
                    // ending by 1.5 fall, and the next step snaps to the target.
                    currentHeightBias = XOffsetFly.AccelerateDown(mTotalHight, mTotalHightFlyTime, mTimeFlyElapse, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, currentHeightBias, 0.0f);
                    // The rising tilt is measured from vertical: equal horizontal and vertical
                    // steps give 45, which is applied below as -45 about z.
                    rotationAngle = Mathf.Atan(horizonBias.x / currentHeightBias) * Mathf.Rad2Deg;
                }
                //下落
                else if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime)
                {
                    // The descent clock restarts at the peak: its local time is the elapsed time
                    // minus the climb time.
                    currentHeightBias = XOffsetFly.AccelerateUp(mBulge, mTotalFlyTime - mTotalHightFlyTime, mTimeFlyElapse - mTotalHightFlyTime, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, -currentHeightBias, 0.0f);
                    // The falling tilt adds 90 toward the travel side: steps of 1 across and 1
                    // down give 90 + 45 = 135.
                    rotationAngle = 90.0f * Mathf.Sign(horizonBias.x) + Mathf.Atan(currentHeightBias / horizonBias.x) * Mathf.Rad2Deg;
                }
                else
                {
                    // Arrival snaps the object to TargetPoint and returns before the rotation and
                    // clock update at the end.
                    mFlyingObject.transform.position = TargetPoint;
                    rotationAngle = 180.0f;
                    ReachTarget = true;
                    return;
                }
            }
            else
            {
                //上升
                if (mTimeFlyElapse + Time.deltaTime <= mTotalHightFlyTime)
                {
                    currentHeightBias = XOffsetFly.AccelerateDown(mTotalHight, mTotalHightFlyTime, mTimeFlyElapse, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, currentHeightBias, 0.0f);
                    rotationAngle = Mathf.Atan(horizonBias.x / currentHeightBias) * Mathf.Rad2Deg;
                }
                //下落
                else if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime)
                {
                    currentHeightBias = XOffsetFly.AccelerateUp(mBulge, mTotalFlyTime - mTotalHightFlyTime, mTimeFlyElapse - mTotalHightFlyTime, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, -currentHeightBias, 0.0f);
                    rotationAngle = 90.0f * Mathf.Sign(horizonBias.x) + Mathf.Atan(currentHeightBias / horizonBias.x) * Mathf.Rad2Deg;
                }
                else
                {
                    mFlyingObject.transform.position = TargetPoint;
                    rotationAngle = 180.0f;
                    ReachTarget = true;
                    return;
                }
            }
        }
        else
        {
            // A level or lower target first climbs only mBulge, over the total time minus the
            // climb time, and then drops mTotalHight in mTotalHightFlyTime.
            if (mStartToTarget.x > 0.0f)
            {
                //上升
                if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime - mTotalHightFlyTime)
                {
                    currentHeightBias = XOffsetFly.AccelerateDown(mBulge, mTotalFlyTime - mTotalHightFlyTime, mTimeFlyElapse, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, currentHeightBias, 0.0f);
                    rotationAngle = Mathf.Atan(horizonBias.x / currentHeightBias) * Mathf.Rad2Deg;

                }
                //下落
                else if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime)
                {
                    // The descent's local time is the elapsed time minus the bulge-leg length
                    // (total minus climb time): with a 1.5 total and a 1 climb, the descent starts
                    // at 0.5.
                    currentHeightBias = XOffsetFly.AccelerateUp(mTotalHight, mTotalHightFlyTime, mTimeFlyElapse - mTotalFlyTime + mTotalHightFlyTime, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, -currentHeightBias, 0.0f);
                    rotationAngle = 90.0f * Mathf.Sign(horizonBias.x) + Mathf.Atan (currentHeightBias / horizonBias.x) * Mathf.Rad2Deg;

                }
                else
                {
                    mFlyingObject.transform.position = TargetPoint;
                    rotationAngle = 180.0f;
                    ReachTarget = true;
                    return;
                }
            }
            else
            {
                //上升
                if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime - mTotalHightFlyTime)
                {
                    currentHeightBias = XOffsetFly.AccelerateDown(mBulge, mTotalFlyTime - mTotalHightFlyTime, mTimeFlyElapse, Time.deltaTime);

                    mFlyingObject.transform.position += new Vector3(horizonBias.x, currentHeightBias, 0.0f);
                    rotationAngle = Mathf.Atan(horizonBias.x / currentHeightBias) * Mathf.Rad2Deg;
                    rotationAngle = Mathf.Atan(horizonBias.x / currentHeightBias) * Mathf.Rad2Deg;
                }
                //下落
                else if (mTimeFlyElapse + Time.deltaTime <= mTotalFlyTime)
                {
                    currentHeightBias = XOffsetFly.AccelerateUp(mTotalHight, mTotalHightFlyTime, mTimeFlyElapse - mTotalFlyTime + mTotalHightFlyTime, Time.deltaTime);


                    mFlyingObject.transform.position += new Vector3(horizonBias.x, -currentHeightBias, 0.0f);
                    rotationAngle = 90.0f * Mathf.Sign(horizonBias.x) + Mathf.Atan (currentHeightBias / horizonBias.x) * Mathf.Rad2Deg;
                }
                else
                {
                    mFlyingObject.transform.position = TargetPoint;
                    rotationAngle = 180.0f;
                    ReachTarget = true;
                    return;
                }
            }
        }

        // The angle is negated so that a positive angle leans the object's up axis toward +x.
        mFlyingObject.transform.rotation = Quaternion.AngleAxis(-rotationAngle, new Vector3(0.0f, 0.0f, 1.0f));
        // The clock advances only on non-final steps, by the same Time.deltaTime used in the phase
        // tests.
        mTimeFlyElapse += Time.deltaTime;
    }
}
