using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEditor.Events;

/// <summary>
/// The options, credits, language select and coin store screens, the credits scene and the
/// easter-egg codes flung on its characters.
/// </summary>
internal static class Menus
{
    /// <summary>
    /// The options screen but its back button: the notifications toggle and the news button sit in
    /// the containers the screen hides, and the leaderboards button is the platform button.
    /// </summary>
    internal static void Options(UIOptions options)
    {
        Text newsText = Build.UIChild(options.gameObject, "newsText").Add<Text>();
        GameObject news = Build.UIChild(options.gameObject, "newsButtonContainer");
        Screens.Wire(Screens.Button(news.transform, "newsButton"), options.OnClickedNews);
        UIButton leaderboards = Screens.Button(options, "leaderboardsButton");
        Screens.Wire(leaderboards, options.ShowLeaderboards);
        Screens.Wire(Screens.Button(options, "feedbackButton"), options.LeaveFeedback);
        Screens.Wire(Screens.Button(options, "privacyButton"), options.OnClickPrivacy);
        Screens.Wire(Screens.Button(options, "creditsButton"), options.OnClickCredits);
        Screens.Wire(Screens.Button(options, "languageButton"), options.OnClickLanguageSelect);
        GameObject notifications = Build.UIChild(options.gameObject, "notificationsButtonContainer");
        options.Set(
            "m_musicToggle", Toggle(options.gameObject, "musicToggle", options.OnChangeMusic),
            "m_sfxToggle", Toggle(options.gameObject, "sfxToggle", options.OnChangeSFX),
            "m_notificationsToggle", Toggle(notifications, "notificationsToggle", options.OnChangeNotifications),
            "m_notificationsButtonContainer", notifications,
            "m_newsText", newsText,
            "m_newsButtonContainer", news,
            "m_platformButton", leaderboards.gameObject,
            "m_platformIcon", Build.UIChild(leaderboards.gameObject, "icon").Add<Image>());
    }

    static UIToggleSlider Toggle(GameObject parent, string name, UnityAction handler)
    {
        UIToggleSlider toggle = Build.UIChild(parent, name).Add<UIToggleSlider>();
        UnityEventTools.AddVoidPersistentListener(toggle.onValueChanged, handler);
        return toggle;
    }

    internal static void Wire(UI ui, UIOptions options, UICredits credits, UILanguageSelect languages, UIPurchases purchases)
    {
        Screens.Wire(Screens.Button(options, "backButton"), ui.OptionsBack);

        credits.Set("m_characterRenderPrefab", CreditsRenderPrefab());
        Screens.Wire(Screens.Button(credits, "followDeanButton"), credits.FollowDean);
        Screens.Wire(Screens.Button(credits, "followMattButton"), credits.FollowMatt);
        Screens.Wire(Screens.Button(credits, "followZanderButton"), credits.FollowZander);
        Screens.Wire(Screens.Button(credits, "facebookButton"), credits.FacebookPage);
        Screens.Wire(Screens.Button(credits, "backButton"), credits.OnClickedBack);

        foreach (string language in new[] { "en", "fr" })
        {
            UnityEventTools.AddStringPersistentListener(Screens.Button(languages, language).onClick, languages.SetLanguage, language);
        }
        Screens.Wire(Screens.Button(languages, "backButton"), languages.OnClickedBack);

        for (int i = 0; i < 3; i++)
        {
            UICoinBuy buy = Build.UIChild(purchases.gameObject, "coins" + i).Add<UICoinBuy>("m_offerId", "coins" + i);
            foreach (string label in new[] { "coins", "extra", "price" })
            {
                Build.UIChild(buy.gameObject, label).Add<Text>();
            }
            Screens.Wire(Screens.Button(buy, "buyButton" + i), buy.Buy);
        }
        UnityEventTools.AddBoolPersistentListener(Screens.Button(purchases, "closeButton").onClick, purchases.Dismiss, false);
    }

    /// <summary>
    /// The credits scene, in view of the title camera while the level is hidden: a node on each
    /// side, each character dropped onto its node from above.
    /// </summary>
    static CreditsRender CreditsRenderPrefab()
    {
        GameObject go = Build.Prefab("creditsRender");
        return go.Add<CreditsRender>(
            "m_nodePos", Build.Child(go, "nodePos", -2f, 7f).transform,
            "m_charPos", Build.Child(go, "charPos", -2f, 10f).transform,
            "m_nodePos2", Build.Child(go, "nodePos2", 2f, 7f).transform,
            "m_charPos2", Build.Child(go, "charPos2", 2f, 10f).transform);
    }

    /// <summary>
    /// The codes pulled on the credits characters (the pull's direction; a pull down flings up):
    /// two pulls down on the first, three on the second.
    /// </summary>
    internal static void EasterEggCodes(Game game)
    {
        game.Set(
            "m_codeMatt", Build.Data<EasterEggCode>("m_conditions", new object[] { MapDirection.Id.SOUTH, MapDirection.Id.SOUTH }),
            "m_codeDean", Build.Data<EasterEggCode>("m_conditions", new object[] { MapDirection.Id.SOUTH, MapDirection.Id.SOUTH, MapDirection.Id.SOUTH }));
    }
}
