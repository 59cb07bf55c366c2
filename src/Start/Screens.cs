/*
 * Builds the UI prefab in the editor. A root holds a background canvas and a screen-space canvas,
 * and every screen is a full-size child; the UI component is then filled with them and the buttons
 * are wired with persistent listeners. Screen adds each screen and the parts its type needs before
 * Fill runs. Wire runs afterwards, reading buttons from fields those Fills set. UnityEventTools
 * comes from the UnityEditor namespace, so this code builds only in the editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEditor.Events;

/// <summary>
/// The UI prefab: two canvases holding the screens, with the buttons wired to the handlers the
/// scene wires in the inspector.
/// </summary>
internal static class Screens
{
    internal static UI Prefab(bool endless)
    {
        GameObject go = Build.Prefab("ui");
        // Adding RectTransform replaces the root's plain Transform, giving it rect layout like its
        // UI children.
        go.AddComponent<RectTransform>();
        // 640 by 1136 is the size used for both canvases, for every screen and for the fader.
        GameObject background = Build.UIChild(go, "backgroundCanvas", 640f, 1136f);
        background.Add<Canvas>();
        GameObject canvas = Build.UIChild(go, "screenSpaceCanvas", 640f, 1136f);
        canvas.Add<Canvas>();

        UI ui = go.Add<UI>();

        // The title and the scoreboard start active; every other screen starts inactive.
        UITitle title = Screen<UITitle>(canvas, "title", true);
        // These fields must already hold components when they are read here, as set by the title's
        // Fill inside Screen; the cast throws if either holds something else.
        foreach (string arrows in new[] { "m_characterSelectArrows", "m_prizeWheelArrows" })
        {
            ((Component)title.Get(arrows)).gameObject.Add<CanvasGroup>();
        }
        UIInGame inGame = Screen<UIInGame>(canvas, "inGame", false);
        // Only the results type depends on endless; the rest of the UI is the same in both modes.
        UIResults results = endless ? Screen<UIResultsEndless>(canvas, "results", false) : Screen<UIResultsLevels>(canvas, "results", false);
        UIPachinko pachinko = Screen<UIPachinko>(canvas, "pachinko", false);
        UIOptions options = Screen<UIOptions>(canvas, "options", false);
        UICredits credits = Screen<UICredits>(canvas, "credits", false);
        UILanguageSelect languages = Screen<UILanguageSelect>(canvas, "languageSelect", false);
        UIPurchases purchases = Screen<UIPurchases>(canvas, "purchases", false);
        UIDialog dialog = Screen<UIDialog>(canvas, "dialog", false);
        UIPhotoDialog photo = Screen<UIPhotoDialog>(canvas, "photoDialog", false);
        UIScroller scroller = Screen<UIScroller>(canvas, "characterSelect", false);
        CharacterSelect.Screen(scroller, title);
        UIPrizeWheel prizeWheel = Screen<UIPrizeWheel>(canvas, "prizeWheel", false);
        UIScoreboard scoreboard = Screen<UIScoreboard>(background, "scoreboard", true);
        GameObject waiting = Build.UIChild(canvas, "waitingForStore").Inactive();
        waiting.Add<UIWaitingForStore>().Fill();

        GameObject fader = Build.UIChild(canvas, "fader", 640f, 1136f);
        fader.Add<Image>();
        fader.Add<CanvasGroup>();

        // m_gameBlockingUI lists the dialog, purchases and photo dialog objects.
        ui.Set(
            "m_backgroundCanvas", background.GetComponent<Canvas>(),
            "m_screenSpaceCanvas", canvas.GetComponent<Canvas>(),
            "m_title", title, "m_inGame", inGame, "m_results", results, "m_pachinko", pachinko,
            "m_options", options, "m_prizeWheel", prizeWheel, "m_credits", credits,
            "m_languageSelect", languages, "m_purchases", purchases, "m_dialog", dialog,
            "m_scoreboard", scoreboard, "m_photoDialog", photo, "m_characterSelect", scroller,
            "m_levelBlur", Build.UIChild(background, "levelBlur").Inactive().Add<RawImage>(),
            "m_fader", fader.transform,
            "m_waitingForStore", waiting,
            "m_gameBlockingUI", new object[] { dialog.gameObject, purchases.gameObject, photo.gameObject },
            "m_prizeRenderPrefab", PrizeRenderPrefab(),
            "m_coinTallyTiming", Tally(), "m_coinSpendTiming", Tally(), "m_coinPurchaseTiming", Tally(),
            "m_bounceUp", Build.Curve(go, "bounceUp", new Keyframe(0f, 1f), new Keyframe(0.5f, 1.1f), new Keyframe(1f, 1f)),
            "m_bounceDown", Build.Curve(go, "bounceDown", new Keyframe(0f, 1f), new Keyframe(0.5f, 0.9f), new Keyframe(1f, 1f)));
        ui.Fill();

        // Wiring waits until the screens are filled, because it reads the buttons from their
        // fields.
        Wire(title.Get("m_options"), ui.TitleOptions);
        Wire(title.Get("m_prizes"), ui.ToPachinko);
        Wire(title.Get("m_characters"), ui.ToCharacterSelect);
        Wire(title.Get("m_purchases"), ui.ShowPurchases);

        Wire(results.Get("m_continueButton"), results.OnClickedRetry);
        // The offer button is nested: results holds the UIOffer, and the UIOffer holds the button.
        Wire(results.Get("m_offerButton").Get("m_button"), results.OnClickedOffer);

        Wire(pachinko.Get("m_playButton"), pachinko.OnClickPlay);
        Wire(pachinko.Get("m_backButton"), ui.PachinkoBack);
        Pachinko.Screen(pachinko, title);

        Menus.Wire(ui, options, credits, languages, purchases);

        Services.Wire(ui);
        Wire(scroller.m_photoButton, scroller.TakeScreenie);
        return ui;
    }

    static T Screen<T>(GameObject canvas, string name, bool active) where T : Component
    {
        GameObject go = Build.UIChild(canvas, name, 640f, 1136f);
        if (!active)
        {
            // The screen is deactivated before its components are added, so they get no Awake
            // until it is shown.
            go.SetActive(false);
        }
        go.Add<Image>();
        T screen = go.Add<T>();
        if (screen is UIInGame)
        {
            // Scores write to a Text on their own object.
            foreach (string field in new[] { "m_score", "m_scoreBest" })
            {
                // Substring(2) drops "m_", so "m_scoreBest" gives a child named "scoreBest".
                GameObject score = Build.UIChild(go, field.Substring(2));
                score.Add<Text>();
                screen.Set(field, score.Add<UIScore>());
            }
        }
        else if (screen is UIDialog)
        {
            // Each button sits in a holder that the dialog hides when the button has no label.
            GameObject box = Build.UIChild(go, "dialogBox", 500f, 400f);
            box.Add<Image>();
            screen.Set("m_dialogBox", box.transform);
            for (int i = 0; i < 3; i++)
            {
                // Three buttons, "button0" to "button2", each placed in the matching holder,
                // "holder0" to "holder2".
                screen.Set("m_button" + i, Button(Build.UIChild(box, "holder" + i).transform, "button" + i));
            }
        }
        else if (screen is UIResults)
        {
            // The offer's parts sit in the containers that it shows for each kind of offer.
            UIOffer offer = Build.UIChild(go, "offer").Add<UIOffer>();
            offer.Set(
                "m_buttonHolder", offer.FillIn(Build.UIChild(offer.gameObject, "buttonHolder"), "m_button", "m_sticker"),
                "m_coinInfo", offer.FillIn(Build.UIChild(offer.gameObject, "coinInfo"), "m_coinOfferText", "m_multiplySign", "m_plusSign"),
                "m_reviveInfo", offer.FillIn(Build.UIChild(offer.gameObject, "reviveInfo"), "m_reviveCost"),
                "m_challengeInfo", offer.FillIn(Build.UIChild(offer.gameObject, "challengeInfo"), "m_friendName", "m_challengeCoinAmount"),
                "m_textOfferBacking", offer.FillIn(Build.UIChild(offer.gameObject, "textOfferBacking"), "m_textOfferText"),
                "m_purchaseContainer", offer.FillIn(Build.UIChild(offer.gameObject, "purchaseContainer"), "m_purchasePrice", "m_purchaseCoins", "m_purchaseCoinsOriginal"));
            GameObject timer = Build.UIChild(offer.gameObject, "timerText");
            timer.Add<Text>();
            offer.Set("m_timerText", Pachinko.PrizeWheelTimer(timer));
            screen.Set("m_offerButton", offer.Fill());
            GameObject retryPanel = Build.UIChild(go, "retryPanel");
            retryPanel.Add<Image>();
            screen.Set("m_retryPanel", screen.FillIn(retryPanel, "m_continueButton").transform);
        }
        else if (screen is UIOptions)
        {
            Menus.Options(screen as UIOptions);
        }
        // A finished level shows no prize spinner: its closing chunk holds no wheel.
        return screen.Fill("m_prizeSpinner");
    }

    internal static UIButton Button(Component screen, string name)
    {
        GameObject go = Build.UIChild(screen.gameObject, name);
        // The label shows the button's own name, e.g. "button0".
        Build.UIChild(go, "label").Add<Text>("m_Text", name);
        return go.Add<UIButton>().Fill();
    }

    internal static void Wire(object button, UnityAction handler)
    {
        // The cast throws InvalidCastException for anything that isn't a Button. The listener is
        // persistent and saved with the button's onClick, so the handler must be a method on a
        // Unity object; every caller here passes one.
        UnityEventTools.AddVoidPersistentListener(((Button)button).onClick, handler);
    }

    /// <summary>
    /// Counting takes from half a second to two, by the size of the change, then rests briefly.
    /// </summary>
    static CoinTallyProps Tally()
    {
        // Each call makes a separate instance; the three coin timings share these values.
        return Build.Data<CoinTallyProps>("m_coinTallyTiming", Build.Range(0f, 500f, 0.5f, 2f), "m_endingDelay", 0.5f,
            "m_soundComplete", "uiCoinTallyComplete", "m_soundTick", "uiCoinTick");
    }

    static PrizeRender PrizeRenderPrefab()
    {
        // Away from the level, the character dropping onto its node.
        GameObject go = Build.Prefab("prizeRender");
        // charPos sits 3 units above nodePos.
        go.transform.position = new Vector3(100f, -100f, 0f);
        return go.Add<PrizeRender>("m_nodePos", Build.Child(go, "nodePos").transform, "m_charPos", Build.Child(go, "charPos", 0f, 3f).transform).Fill();
    }
}
