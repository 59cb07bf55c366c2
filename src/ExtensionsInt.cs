/// <summary>
/// Int helpers.
/// </summary>
public static class ExtensionsInt
{
    /// <summary>
    /// Wraps into [min, max); an empty range gives min.
    /// </summary>
    public static int Wrap(this int i, int min, int max)
    {
        int range = max - min;
        if (range <= 0)
        {
            return min;
        }
        int r = (i - min) % range;
        return (r < 0 ? r + range : r) + min;
    }

    public static int ClampToFloor(this int i, int min)
    {
        return i < min ? min : i;
    }

    public static float ClampToFloor(this int i, float min)
    {
        return i < min ? min : i;
    }

    public static int Abs(this int i)
    {
        return i < 0 ? -i : i;
    }

    public static bool IsOdd(this int i)
    {
        return (i & 1) != 0;
    }
}
