/*
 * Moves a flying object along a circular arc from a start point to a target point. GetCenter
 * computes the arc's center for a given radius. Each DoFly call derives the distance travelled
 * from the time since the start, projects that point onto the circle and may rotate the object,
 * and it sets ReachTarget once the travelled distance covers the whole chord.
 */
using UnityEngine;

/// <summary>
/// 曲线飞行代理
/// </summary>
public class CurveFlyAgent
{
    /// <summary>
    /// 飞行物开始飞行时间
    /// </summary>
    float mBulletFlyStartTime;
    /// <summary>
    /// 飞行物起点
    /// </summary>
    Vector3 mBulletStartPoint;
    /// <summary>
    /// 初始速度
    /// </summary>
    float mInitialSpeed;
    /// <summary>
    /// 加速度
    /// </summary>
    float mAcceleration;
    /// <summary>
    /// 半径
    /// </summary>
    float mRadius;
    /// <summary>
    /// 曲线飞行中心
    /// </summary>
    Vector3 mCenter;
    /// <summary>
    /// 飞行物目的坐标
    /// </summary>
    public Vector3 TargetPoint;
    /// <summary>
    /// 飞行物起始点到targetPoint矢量
    /// </summary>
    private Vector3 mBulletStartPointToTarget;
    /// <summary>
    /// 飞行物
    /// </summary>
    GameObject mFlyingObject;
    /// <summary>
    /// 飞行物是否到达了目的地
    /// </summary>
    public bool ReachTarget;
    public CurveFlyAgent(float bulletFlyStartTime, Vector3 bulletTargetPoint, Vector3 bulletStartPoint, float initialSpeed, float acceleration, float radius, Vector3 center, GameObject flyingObject)
    {
        mBulletFlyStartTime = bulletFlyStartTime;
        TargetPoint = bulletTargetPoint;
        mBulletStartPoint = bulletStartPoint;
        mInitialSpeed = initialSpeed;
        mAcceleration = acceleration;
        mRadius = radius;
        mCenter = center;
        mFlyingObject = flyingObject;
        mBulletStartPointToTarget = TargetPoint - mBulletStartPoint;
    }

    /// <summary>
    /// 飞行过程中的处理
    /// </summary>
    /// <param name="elapse">时间</param>
    /// <param name="rotate">是否进行子弹旋转</param>
    public void DoFly(float elapse, bool rotate)
    {
        if (ReachTarget) { return; }
        if (mFlyingObject != null)
        {
            // Displacement along the start-to-target direction for the time since
            // mBulletFlyStartTime, taken from XAbsoluteFly.AccelerateDown with the initial speed
            // and acceleration.
            Vector3 p = XAbsoluteFly.AccelerateDown(mBulletStartPointToTarget.normalized, Time.time - mBulletFlyStartTime, mAcceleration, mInitialSpeed);
            Vector3 startToTarget = TargetPoint - mBulletStartPoint;
            //当飞行矢量的大小小于飞行目的矢量的大小的时候，则继续飞行
            if (p.magnitude < startToTarget.magnitude)
            {
                Vector3 offset = p + mBulletStartPoint;
                // The straight-line point is pushed out onto the circle of mRadius around mCenter,
                // which bends the path into an arc.
                mFlyingObject.transform.position = (offset - mCenter).normalized * mRadius + mCenter;
                if (rotate)
                {
                    //子弹朝向箭头方向
                    float arc = 0f;
                    // Rightward shots tilt by asin(travelled/radius); leftward ones are mirrored
                    // in x and tilt the other way. The clamp keeps Asin inside its domain.
                    if (mBulletStartPointToTarget.x > 0)
                    {
                        arc = Mathf.Asin(Mathf.Clamp(p.magnitude / mRadius, -1f, 1f));
                    }
                    else
                    {
                        Vector3 locScale = mFlyingObject.transform.localScale;
                        locScale.x = -Mathf.Abs(locScale.x);
                        mFlyingObject.transform.localScale = locScale;
                        arc = -Mathf.Asin(Mathf.Clamp(p.magnitude / mRadius, -1f, 1f));
                    }
                    mFlyingObject.transform.rotation = Quaternion.AngleAxis(-arc * Mathf.Rad2Deg, new Vector3(0, 0, 1));
                }
            }
            else
            {
                // Once the travelled distance reaches the chord length, the object snaps exactly
                // to TargetPoint.
                mFlyingObject.transform.position = TargetPoint;
                ReachTarget = true;
            }
        }
        else
        {
            // With no flying object, the agent counts as arrived immediately.
            ReachTarget = true;
        }
    }

    public static Vector3 GetCenter(Vector3 bulletStart, Vector3 bulletEnd, float radius)
    {
        bulletEnd.z = CommonSettings.ZDepthBullet;
        bulletStart.z = CommonSettings.ZDepthBullet;
        Vector3 chord = bulletEnd - bulletStart;
        float halfBulletLength = chord.magnitude;
        halfBulletLength = halfBulletLength / 2;
        // Distance from the chord midpoint to the center. Radius must be at least half the chord,
        // or Mathf.Sqrt gets a negative value and returns NaN.
        float  maxHeight = Mathf.Sqrt(radius * radius - halfBulletLength * halfBulletLength);
        Vector3 center = bulletStart + halfBulletLength * chord.normalized;
        // Rotating the chord direction by -sign(chord.x)*90 degrees about z puts the center below
        // a horizontal chord. For example, start (0,0), end (6,0) and radius 5 give half length 3,
        // height 4 and center (3,-4), so the arc bulges upward.
        center += Quaternion.AngleAxis(-Mathf.Sign(chord.x) * 90.0f, new Vector3(0, 0, 1)) * chord.normalized * maxHeight;
        center.z = CommonSettings.ZDepthBullet;
        return center;
    }
}
