using UnityEngine;

/// <summary>
/// Where a flying object is, measured from its start, after a time of flight.
/// </summary>
public class XAbsoluteFly
{
    /// <summary>
    /// Decelerated flight along direction: the speed starts at initialSpeed and drops by the size of
    /// acceleration each second until the object stops, so the way flown is
    /// initialSpeed * t - |acceleration| * t * t / 2 up to that stop. For example, speed 10 and
    /// acceleration -2 give 16 after 2 s and stop at 25 after 5 s. Zero acceleration keeps the speed.
    /// </summary>
    public static Vector3 AccelerateDown(Vector3 direction, float timeSinceStart, float acceleration, float initialSpeed)
    {
        float deceleration = Mathf.Abs(acceleration);
        float time = Mathf.Max(timeSinceStart, 0f);
        if (deceleration > 0f)
        {
            time = Mathf.Min(time, initialSpeed / deceleration);
        }
        return direction * (initialSpeed * time - deceleration * time * time * 0.5f);
    }
}
