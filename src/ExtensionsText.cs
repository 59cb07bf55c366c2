using UnityEngine.UI;

/// <summary>
/// Sets UI texts from localisation terms or from plain strings.
/// </summary>
public static class ExtensionsText
{
    /// <summary>
    /// Shows the term's translation (the term itself when it has none); a null term clears the
    /// text.
    /// </summary>
    public static void SetLocalisionTerm(this Text text, string term)
    {
        text.text = term.NotNullOrEmpty() ? StringTable.GetString(term) : string.Empty;
    }

    public static void SetTextNonLocalised(this Text text, string value)
    {
        text.text = value ?? string.Empty;
    }
}
