using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// General helpers.
/// </summary>
public static class Utils
{
    /// <summary>
    /// FNV-1a over the string's chars: the same string gives the same hash on every run.
    /// </summary>
    public static int StringToHash(string s)
    {
        uint hash = 2166136261U;
        for (int i = 0; i < s.Length; ++i)
        {
            hash = (hash ^ s[i]) * 16777619U;
        }
        return (int)hash;
    }

    /// <summary>
    /// Keeps only the digits and the decimal and group separators of a display price
    /// ("£1.99" gives "1.99", "1,99 €" gives "1,99").
    /// </summary>
    public static string StripCurrency(string price)
    {
        StringBuilder sb = new StringBuilder(price.Length);
        for (int i = 0; i < price.Length; ++i)
        {
            char c = price[i];
            if (char.IsDigit(c) || c == '.' || c == ',')
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static void ShuffleArray<T>(ref T[] array)
    {
        for (int i = array.Length - 1; i > 0; --i)
        {
            int j = Random.Range(0, i + 1);
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    /// <summary>
    /// Fills the first count slots of dest with distinct random picks from pool (which is
    /// reordered but keeps its items). Slots beyond the pool's size get default(T).
    /// </summary>
    public static void SelectRandomNoRepeat<T>(int count, T[] dest, List<T> pool)
    {
        count = Mathf.Min(count, dest.Length);
        for (int i = 0; i < count; ++i)
        {
            if (i >= pool.Count)
            {
                dest[i] = default(T);
                continue;
            }
            int j = Random.Range(i, pool.Count);
            T pick = pool[j];
            pool[j] = pool[i];
            pool[i] = pick;
            dest[i] = pick;
        }
    }
}
