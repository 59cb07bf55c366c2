using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's parts behind the back key, photos and the in-world scoreboard: back buttons, the
/// photo dialog's polaroid, the character select screenie's captions and the scoreboard records.
/// </summary>
internal static class Services
{
    internal static void Wire(UI ui)
    {
        // The back key presses each screen's back or close button.
        foreach (string screen in new[] { "m_options", "m_credits", "m_languageSelect", "m_pachinko", "m_purchases" })
        {
            Transform t = ((Component)ui.Get(screen)).transform;
            Transform back = t.FindChildRecursive("backButton") ?? t.FindChildRecursive("closeButton");
            back.GetComponent<UIButton>().Set("m_isBackButton", true);
        }
        PhotoDialog((UIPhotoDialog)ui.Get("m_photoDialog"));
        Scoreboard((UIScoreboard)ui.Get("m_scoreboard"));
    }

    /// <summary>
    /// The polaroid slides in as a whole; the photo sits in it at a hand-placed offset, under the
    /// fade that develops it. The back key closes it.
    /// </summary>
    static void PhotoDialog(UIPhotoDialog photo)
    {
        RectTransform container = (RectTransform)photo.Get("m_dialogContainer");
        container.sizeDelta = new Vector2(500f, 640f);
        Transform offset = (Transform)photo.Get("m_photoOffset");
        offset.SetParent(container, false);
        ((Component)photo.Get("m_displayImage")).transform.SetParent(offset, false);
        ((Transform)photo.Get("m_developFade")).SetParent(offset, false);
        Screens.Wire(Screens.Button(container, "sharePhotoButton"), photo.Share);
        Screens.Wire(Screens.Button(container, "closePhotoButton").Set("m_isBackButton", true), photo.Hide);
    }

    /// <summary>
    /// Each record has its own backing, coloured by whether it is beaten, and a label named for it.
    /// </summary>
    static void Scoreboard(UIScoreboard scoreboard)
    {
        foreach (string field in new[] { "m_myScore", "m_friendScore", "m_distanceMarker" })
        {
            UIScoreboardRecord record = (UIScoreboardRecord)scoreboard.Get(field);
            record.Set("m_backing", record.gameObject.Add<Image>());
            ((Text)record.Get("m_text")).name = field.Substring(2);
        }
    }

    /// <summary>
    /// The screenie's set name and count are outlined in the set's colours.
    /// </summary>
    internal static CharacterPages Screenie(CharacterPages pages)
    {
        foreach (string field in new[] { "m_screenieTextName", "m_screenieTextInfo" })
        {
            ((Component)pages.Get(field)).gameObject.Add<Outline>();
        }
        return pages;
    }
}
