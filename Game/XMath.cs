using UnityEngine;

public class XMath
{
    /// <summary>
    /// How far apart two floats may be and still count as equal.
    /// </summary>
    private const float Epsilon = 0.0001f;

    public static bool RealEqual(float a, float b)
    {
        return Mathf.Abs(a - b) < Epsilon;
    }

    /// <summary>
    /// A random point in the box spanned by a and b, each axis drawn on its own.
    /// </summary>
    public static Vector3 RandomRange(Vector3 a, Vector3 b)
    {
        return new Vector3(Random.Range(a.x, b.x), Random.Range(a.y, b.y), Random.Range(a.z, b.z));
    }
}
