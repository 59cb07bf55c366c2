/// <summary>
/// Null tests that honour Unity's destroyed-object null and pooled entities' despawned state.
/// </summary>
public static class ExtensionsObject
{
    /// <summary>
    /// A destroyed Unity object counts as null, as with Unity's own == null.
    /// </summary>
    public static bool NotNull<T>(this T o) where T : class
    {
        UnityEngine.Object u = o as UnityEngine.Object;
        if ((object)u != null)
        {
            return u;
        }
        return o != null;
    }

    public static bool IsNull<T>(this T o) where T : class
    {
        return !o.NotNull();
    }

    /// <summary>
    /// A despawned entity keeps its pooled object, so it is not null but counts as gone.
    /// </summary>
    public static bool NotNullOrDespawned(this EntityBase e)
    {
        return e != null && e.IsSpawned;
    }

    public static bool IsNullOrDespawned(this EntityBase e)
    {
        return !e.NotNullOrDespawned();
    }
}
