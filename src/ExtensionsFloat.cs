using UnityEngine;

/// <summary>
/// Float helpers; angles are in degrees, 0 along +x, counter-clockwise.
/// </summary>
public static class ExtensionsFloat
{
    public static float ClampToCeiling(this float f, float max)
    {
        return f > max ? max : f;
    }

    public static float ClampToFloor(this float f, float min)
    {
        return f < min ? min : f;
    }

    public static float Clamp(this float f, float min, float max)
    {
        return f < min ? min : (f > max ? max : f);
    }

    public static float Abs(this float f)
    {
        return f < 0.0f ? -f : f;
    }

    /// <summary>
    /// 1 for zero and above, -1 below, as Mathf.Sign.
    /// </summary>
    public static float Sign(this float f)
    {
        return f >= 0.0f ? 1.0f : -1.0f;
    }

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static float Lerp(this float a, float b, float t)
    {
        return a + (b - a) * t.Clamp(0.0f, 1.0f);
    }

    /// <summary>
    /// Wraps into [min, max).
    /// </summary>
    public static float Wrap(this float f, float min, float max)
    {
        float range = max - min;
        return f - range * Mathf.Floor((f - min) / range);
    }

    public static int RoundToClosestInt(this float f)
    {
        return Mathf.RoundToInt(f);
    }

    /// <summary>
    /// Rounds, so a value stored as 2.9999 still reads as 3.
    /// </summary>
    public static int ToIntIgnoreError(this float f)
    {
        return Mathf.RoundToInt(f);
    }

    public static Vector2 DegreesToVector(this float deg)
    {
        float rad = deg * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    /// <summary>
    /// The signed turn from one angle to another, in -180..180.
    /// </summary>
    public static float DegreesShortestArcTo(this float from, float to)
    {
        float d = (to - from) % 360.0f;
        if (d > 180.0f)
        {
            d -= 360.0f;
        }
        else if (d <= -180.0f)
        {
            d += 360.0f;
        }
        return d;
    }

    /// <summary>
    /// Turns by at most maxDelta along the shorter arc, stopping on the target.
    /// </summary>
    public static float DegreesTurnToward(this float current, float target, float maxDelta)
    {
        float arc = current.DegreesShortestArcTo(target);
        if (arc.Abs() <= maxDelta)
        {
            return current + arc;
        }
        return current + arc.Sign() * maxDelta;
    }

    public static float DegreesLerpToward(this float from, float to, float t)
    {
        return from + from.DegreesShortestArcTo(to) * t.Clamp(0.0f, 1.0f);
    }
}
