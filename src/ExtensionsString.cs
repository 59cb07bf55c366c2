using System.Globalization;

/// <summary>
/// String helpers.
/// </summary>
public static class ExtensionsString
{
    public static bool NotNullOrEmpty(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// Capitalises the first letter of each word ("lucky sling" gives "Lucky Sling").
    /// </summary>
    public static string ToTitleCase(this string s)
    {
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(s);
    }
}
