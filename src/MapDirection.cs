using UnityEngine;

/// <summary>
/// Compass directions on the screen: north is up (+y), east is right (+x).
/// </summary>
public static class MapDirection
{
    public enum Id
    {
        NORTH,
        EAST,
        SOUTH,
        WEST
    }

    [System.Flags]
    public enum Bits
    {
        NONE = 0,
        NORTH = 1,
        EAST = 2,
        SOUTH = 4,
        WEST = 8
    }

    /// <summary>
    /// The direction of the vector's larger axis; a tie goes to north or south.
    /// </summary>
    public static Id ToDirection(Vector2 v)
    {
        if (Mathf.Abs(v.x) > Mathf.Abs(v.y))
        {
            return v.x > 0.0f ? Id.EAST : Id.WEST;
        }
        return v.y >= 0.0f ? Id.NORTH : Id.SOUTH;
    }
}
