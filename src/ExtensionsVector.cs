/*
 * Converts between 2D and 3D vectors, reads a vector's angle in degrees, and caps or blends 2D
 * vectors, with each helper standing alone.
 */
using UnityEngine;

/// <summary>
/// 2D vector helpers; angles in degrees, 0 along +x.
/// </summary>
public static class ExtensionsVector
{
    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0.0f);
    }

    public static float ToDegrees(this Vector2 v)
    {
        // Atan2 takes y first, so (0,1) gives 90 and (-1,0) gives 180.
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    public static float ToDegrees2D(this Vector3 v)
    {
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Limits the length to maxLength, keeping the direction.
    /// </summary>
    public static Vector2 Clamp(this Vector2 v, float maxLength)
    {
        // Comparing squared lengths avoids a square root: (3,4) with maxLength 2 gives 25 > 4 and
        // returns (1.2,1.6).
        if (v.sqrMagnitude > maxLength * maxLength)
        {
            return v.normalized * maxLength;
        }
        return v;
    }

    public static float Dot(this Vector2 a, Vector2 b)
    {
        return a.x * b.x + a.y * b.y;
    }

    public static Vector2 Lerp(this Vector2 a, Vector2 b, float t)
    {
        // Vector2.Lerp clamps t to 0..1.
        return Vector2.Lerp(a, b, t);
    }
}
