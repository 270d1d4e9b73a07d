using UnityEngine;

/// <summary>
/// How far a flying object moves in one step. Each step covers a slice of the flight's time, so the
/// steps added up from the start give exactly the motion law: an object flown for the whole total
/// time by these steps ends at its target.
/// </summary>
public class XOffsetFly
{
    /// <summary>
    /// Accelerated flight along direction: the speed starts at initialSpeed and grows by the size of
    /// acceleration each second. The step covers the elapse that ends at timeSinceStart.
    /// </summary>
    public static Vector3 AccelerateUp(Vector3 direction, float timeSinceStart, float acceleration, float elapse, float initialSpeed)
    {
        float end = Mathf.Max(timeSinceStart, 0f);
        float begin = Mathf.Max(timeSinceStart - elapse, 0f);
        float speedUp = Mathf.Abs(acceleration);
        return direction * (initialSpeed * (end - begin) + speedUp * (end * end - begin * begin) * 0.5f);
    }

    /// <summary>
    /// Decelerated flight along direction (see XAbsoluteFly.AccelerateDown); the step covers the
    /// elapse that ends at timeSinceStart.
    /// </summary>
    public static Vector3 AccelerateDown(Vector3 direction, float timeSinceStart, float acceleration, float elapse, float initialSpeed)
    {
        return XAbsoluteFly.AccelerateDown(direction, timeSinceStart, acceleration, initialSpeed)
            - XAbsoluteFly.AccelerateDown(direction, timeSinceStart - elapse, acceleration, initialSpeed);
    }

    /// <summary>
    /// Falling from rest: distance is covered in totalTime at an even acceleration, so the way done
    /// after t is distance * (t / totalTime)^2. Returns the part covered from elapsed to
    /// elapsed + deltaTime.
    /// </summary>
    public static float AccelerateUp(float distance, float totalTime, float elapsed, float deltaTime)
    {
        return Falling(distance, totalTime, elapsed + deltaTime) - Falling(distance, totalTime, elapsed);
    }

    /// <summary>
    /// Rising to rest: distance is covered in totalTime while the speed drops evenly to zero, so the
    /// way done after t is distance * (1 - (1 - t / totalTime)^2). Returns the part covered from
    /// elapsed to elapsed + deltaTime.
    /// </summary>
    public static float AccelerateDown(float distance, float totalTime, float elapsed, float deltaTime)
    {
        return Rising(distance, totalTime, elapsed + deltaTime) - Rising(distance, totalTime, elapsed);
    }

    /// <summary>
    /// Even motion from from to to in totalTime: the part covered from elapsed to elapsed + deltaTime.
    /// </summary>
    public static Vector3 ConstantVelocity(Vector3 from, Vector3 to, float totalTime, float elapsed, float deltaTime)
    {
        float part = (Mathf.Clamp(elapsed + deltaTime, 0f, totalTime) - Mathf.Clamp(elapsed, 0f, totalTime)) / totalTime;
        return (to - from) * part;
    }

    private static float Falling(float distance, float totalTime, float time)
    {
        float part = Mathf.Clamp(time, 0f, totalTime) / totalTime;
        return distance * part * part;
    }

    private static float Rising(float distance, float totalTime, float time)
    {
        float rest = 1f - Mathf.Clamp(time, 0f, totalTime) / totalTime;
        return distance * (1f - rest * rest);
    }
}
