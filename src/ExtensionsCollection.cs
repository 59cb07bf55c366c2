using System.Collections.Generic;

/// <summary>
/// Index helpers for lists and arrays.
/// </summary>
public static class ExtensionsCollection
{
    public static bool InRange<T>(this IList<T> list, int i)
    {
        return i >= 0 && i < list.Count;
    }

    /// <summary>
    /// Clamps an index into 0..Count-1.
    /// </summary>
    public static int ClampRange<T>(this IList<T> list, int i)
    {
        if (i >= list.Count)
        {
            i = list.Count - 1;
        }
        return i < 0 ? 0 : i;
    }

    public static bool NotNullOrEmpty<T>(this T[] array)
    {
        return array != null && array.Length > 0;
    }
}
