/*
 * Drives the booted game through clicks, slides, drags and advances of simulated time, then checks
 * the shown screen text, the saved values and the logged platform calls. Each test gets its own
 * save file from Play.NewSave and boots it with Play.Boot. Some tests quit and boot the same file
 * again to prove a value persisted. Dispose turns test purchases back to failing and deletes the
 * save, so a test that made purchases succeed cannot affect the next one. Click asserts that the
 * named button is active before advancing time, so a missing button fails at the click rather than
 * at a later assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The options screen with credits, codes and languages; the coin store; and the end-of-run
/// offers, driven through the start's scene as the program runs it.
/// </summary>
public class OptionsStoreOffersTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own save file.
    /// </summary>
    readonly string m_save = Play.NewSave();

    public void Dispose()
    {
        // The purchase flag is held on a shared instance, so it must be reset here; otherwise a
        // test that set it true would make later unpaid-purchase tests succeed.
        AndroidInAppPurchaseManager.instance.TestPurchasesSucceed = false;
        File.Delete(m_save);
    }

    /// <summary>
    /// wait is the simulated time advanced after the click, so the screen has changed before the
    /// caller reads Host.Show; tests pass 0.2 when only a short settle is needed and 2 to 5 for
    /// credits, the title and end-of-run screens.
    /// </summary>
    static void Click(string button, float wait = 1f)
    {
        Assert.True(Host.Click(button), "no active button " + button);
        Host.Advance(wait);
    }

    // ---- Options ----

    [Fact]
    public void Options_SaveTheMusicAndSoundToggles_AndBackReturnsToTheTitle()
    {
        Play.Boot(m_save);
        Click("options");
        // The news text is checked on the options screen before any toggle changes.
        Assert.Contains("newsText: \"New characters are waiting in the prize machine!\"", Host.Show());

        // Sliding to 0 turns each toggle off; the assertion fails the test if Slide reports it
        // could not act.
        Assert.True(Host.Slide("musicToggle", 0f));
        Assert.True(Host.Slide("sfxToggle", 0f));
        Click("backButton");

        // Both values are read from the save after leaving, which proves the toggles were stored,
        // and the music manager follows the music toggle.
        Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC));
        Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX));
        Assert.False(Game.MusicManager.MusicEnabled);
        Assert.False(Game.UI.InOptions);
        Assert.StartsWith("screen title", Host.Show());
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Notifications pass through three save states: the first turn-on marks ACCEPTED and opens a
    /// dialog explaining how to allow them, turning off sets DECLINED_NEVER_REQUESTED, and a second
    /// turn-on registers with the platform and shows no dialog.
    /// </summary>
    [Fact]
    public void Notifications_OnFirstShowHowToAllowThem_OffForgetsTheChoice_OnAgainRegisters()
    {
        Play.Boot(m_save);
        Click("options");

        Host.Slide("notificationsToggle", 1f);
        Host.Advance(1f);
        Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
        Assert.Contains("title: \"Notifications are off\"", Host.Show());
        // button0 closes the dialog, so the next slide acts on the options screen again.
        Click("button0");

        Host.Slide("notificationsToggle", 0f);
        Assert.Equal(GameSave.NotificationState.DECLINED_NEVER_REQUESTED, Game.Save.GetNotificationState());

        // Play.Logged captures only what is logged while the action runs, so the registration call
        // is checked apart from earlier output.
        string log = Play.Logged(() => Host.Slide("notificationsToggle", 1f));
        Assert.Contains("RegisterForNotifications", log);
        Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
        Host.Advance(1f);
        // The second turn-on registers at once, so no dialog is left on screen after time passes.
        Assert.DoesNotContain("screen dialog", Host.Show());
    }

    /// <summary>
    /// NEWS_SEQ is 0 on a fresh save and reads 1 only after a restart, so showing the options
    /// screen stores the news as seen in the save file.
    /// </summary>
    [Fact]
    public void TheNewsPrivacyAndFeedbackButtons_OpenTheirPages_AndTheNewsIsNewUntilOptionsShowIt()
    {
        Play.Boot(m_save);
        Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
        Click("options");

        string log = Play.Logged(() =>
        {
            // Host.Click is used without Click's assertion and wait, so all three pages open
            // inside the one logged action.
            Host.Click("newsButton");
            Host.Click("privacyButton");
            Host.Click("feedbackButton");
        });

        Assert.Contains("open http://studio.example/news.html", log);
        Assert.Contains("open http://studio.example/legal/privacy.html", log);
        Assert.Contains("Application.OpenURL https://docs.google.com/forms/", log);
        // Giving feedback is also stored as a first-time event in the save.
        Assert.True(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("gaveFeedback"));
        // Quitting and booting the same save proves NEWS_SEQ was written, not only held in memory.
        Host.Quit();
        Play.Boot(m_save);
        Assert.Equal(1, Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
    }

    [Fact]
    public void Leaderboards_TheFirstTapSignsIn_TheNextShowsThem()
    {
        Play.Boot(m_save);
        Click("options", 0.2f);
        Assert.False(Game.GameServices.IsLoggedIn());

        // The first tap only signs in and logs no show call; the second tap, already logged in,
        // shows the boards.
        Assert.DoesNotContain("ShowLeaderBoardsUI", Play.Logged(() => Click("leaderboardsButton")));
        Assert.True(Game.GameServices.IsLoggedIn());

        // The show call is logged during the click itself, so no wait is needed.
        Assert.Contains("ShowLeaderBoardsUI", Play.Logged(() => Host.Click("leaderboardsButton")));
    }

    [Fact]
    public void LanguageSelect_FrenchSetsTheNextTexts_IsKeptThroughARestart_AndEnglishTurnsThemBack()
    {
        Play.Boot(m_save);
        Assert.Contains("characterName: \"Monkey\"", Host.Show());
        Click("options");
        Click("languageButton");
        // No button named de appears on the language list.
        Assert.DoesNotContain("button de", Host.Show());

        Click("fr");
        Click("backButton");
        // The notifications dialog serves as a sample of text in the chosen language.
        Host.Slide("notificationsToggle", 1f);
        Host.Advance(1f);
        Assert.Contains("title: \"Notifications désactivées\"", Host.Show());
        Host.Quit();

        // After the restart the title's character name reads in French, so the language choice was
        // stored.
        Play.Boot(m_save);
        Assert.Contains("characterName: \"Singe\"", Host.Show());
        Click("options");
        Click("languageButton");
        Click("en");
        Click("backButton");
        // The second back leaves options for the title; the longer wait lets the title settle
        // before the run.
        Click("backButton", 2f);
        // A fling and a fall end a run, and continue rebuilds the title, so its character name
        // shows whether English took effect.
        Play.FlingTo(Play.NodeAbove().Position);
        Play.FallOff();
        Click("continueButton", 4f);
        Assert.Contains("characterName: \"Monkey\"", Host.Show());
    }

    /// <summary>
    /// GetActiveEntities hands back an enumerator through an out parameter, and the loop keeps only
    /// characters whose game objects are active in the hierarchy.
    /// </summary>
    static List<Character> Characters()
    {
        List<Character> found = new List<Character>();
        List<EntityBase>.Enumerator it;
        Game.Entities.GetActiveEntities(EntityDefines.CHARACTER, out it);
        while (it.MoveNext())
        {
            if (it.Current.gameObject.activeInHierarchy)
            {
                found.Add((Character)it.Current);
            }
        }
        return found;
    }

    /// <summary>
    /// Find returns null when no shown character has that id, which the credits tests use to check
    /// the characters were removed.
    /// </summary>
    static Character Credited(string id)
    {
        return Characters().Find(c => c.Template.Id == id);
    }

    [Fact]
    public void Credits_DropTheirTwoCharactersOntoTheirNodes_AndLeavingClearsThem()
    {
        Play.Boot(m_save);
        Click("options");

        // The 2 second wait gives both characters time to drop onto their credits nodes before
        // they are checked.
        Click("creditsButton", 2f);
        Assert.StartsWith("screen credits", Host.Show());
        foreach (string id in new[] { CharacterDefines.MATT, CharacterDefines.DEAN })
        {
            Assert.True(Credited(id).IsAttached);
            Assert.Equal(GrabNode.Templates.CREDITS, Credited(id).Node.Template.Id);
        }

        Click("backButton");
        // After leaving, neither character is among the active ones, so Credited returns null.
        Assert.Null(Credited(CharacterDefines.MATT));
        Assert.Null(Credited(CharacterDefines.DEAN));
        Assert.StartsWith("screen options", Host.Show());
    }

    /// <summary>
    /// Presses a credits character and pulls it three units down: it flings up and lands back.
    /// </summary>
    static void PullDown(Character c)
    {
        // The end point is measured from the node, not from the character, so every pull has the
        // same length wherever the character hangs.
        Play.Drag(c.Position, c.Node.Position - new Vector2(0f, 3f));
        // Two seconds lets the fling rise and land back before the next pull.
        Host.Advance(2f);
    }

    /// <summary>
    /// This credits character's code is two pulls: after one the player is unchanged, and after the
    /// second the player becomes that character.
    /// </summary>
    [Fact]
    public void TheEasterEggCode_PulledOnACreditsCharacter_TurnsThePlayerIntoIt()
    {
        Play.Boot(m_save);
        Click("options");
        Click("creditsButton", 2f);
        Character matt = Credited(CharacterDefines.MATT);

        PullDown(matt);
        // The pulled character lands back on its node, so it can be pulled again.
        Assert.True(matt.IsAttached);
        Assert.Equal(CharacterDefines.STARTING_CHARACTER, Game.Player.Template.Id);
        PullDown(matt);

        Assert.Equal(CharacterDefines.MATT, Game.Player.Template.Id);
        Click("backButton");
        // Two backs leave credits and then options; the new character stays the player and stands
        // on the start node.
        Click("backButton");
        Assert.Equal(CharacterDefines.MATT, Game.Player.Template.Id);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
    }

    /// <summary>
    /// The other credits character needs three pulls, not two, so each character has its own code.
    /// </summary>
    [Fact]
    public void EachCreditsCharacter_HasItsOwnCode()
    {
        Play.Boot(m_save);
        Click("options");
        Click("creditsButton", 2f);
        Character dean = Credited(CharacterDefines.DEAN);

        PullDown(dean);
        PullDown(dean);
        Assert.Equal(CharacterDefines.STARTING_CHARACTER, Game.Player.Template.Id);
        PullDown(dean);

        Assert.Equal(CharacterDefines.DEAN, Game.Player.Template.Id);
    }

    // ---- Coin store ----

    [Fact]
    public void CoinStore_ShowsThePricesFromTheStore_AndAnUnpaidPurchaseShowsTheStoresFailure()
    {
        Play.Boot(m_save);
        Click("purchases");
        // The first pack shows 500 coins at the price read from the store; the larger pack shows a
        // grouped 5,000.
        string screen = Host.Show();
        Assert.Contains("screen purchases\n  text coins: \"500\"\n  text price: \"$0.99\"", screen);
        Assert.Contains("text coins: \"5,000\"", screen);

        List<string> failed = new List<string>();
        // Subscribing before the buy captures the failure callback, which passes false and the
        // product id.
        Game.StoreManager.OnProductPurchased += (result, productId) => { if (!result) failed.Add(productId); };

        // This test never sets TestPurchasesSucceed, so the purchase goes unpaid and the store's
        // failure message is logged.
        string log = Play.Logged(() => Click("buyButton0"));

        Assert.Contains("\"Purchase failed\": \"The purchase could not be made. Please try again later.\"", log);
        // Listeners are told which product failed.
        Assert.Equal(new List<string> { "coins_0" }, failed);
        // Coins stay at the fresh save's 200, the store stops waiting, and the purchases screen
        // stays open for another try.
        Assert.Equal(200, Game.Inventory.TotalCoins);
        Assert.False(Game.StoreManager.IsWaitingForStore);
        Assert.Contains("screen purchases", Host.Show());
        Click("closeButton");
        Assert.DoesNotContain("screen purchases", Host.Show());
    }

    [Fact]
    public void APaidPurchase_AddsTheCoins_SavesThem_AndClosesTheStore()
    {
        Play.Boot(m_save);
        Click("purchases");
        // The flag is set after the store opens, so the next buy succeeds; Dispose resets it.
        AndroidInAppPurchaseManager.instance.TestPurchasesSucceed = true;

        Click("buyButton0");

        // buyButton0 is the 500-coin pack, so the total and the saved COINS both read 200 + 500 =
        // 700, and the store closes on success.
        Assert.Equal(200 + 500, Game.Inventory.TotalCoins);
        Assert.Equal(200 + 500, Game.Save.GetIntValue(GameSave.KeyInt.COINS));
        Assert.DoesNotContain("screen purchases", Host.Show());
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// A purchase that arrives while options is open is held back, with no coins and no dialog,
    /// until back returns to the title, where a completion dialog grants it.
    /// </summary>
    [Fact]
    public void APurchaseMatchingNoOffer_IsDeferred_AndGrantedOnTheTitleOnceOptionsClose()
    {
        Play.Boot(m_save);
        Click("options");
        AndroidInAppPurchaseManager.instance.TestPurchasesSucceed = true;

        // The store answers a purchase that no offer on screen asked for.
        Game.StoreManager.BuyItem("coins_1");
        // After a second the store has answered, yet coins stay at 200 because the grant is held
        // back.
        Host.Advance(1f);
        Assert.Equal(200, Game.Inventory.TotalCoins);
        Assert.DoesNotContain("screen dialog", Host.Show());

        Click("backButton");
        Assert.Contains("title: \"Purchase complete\"", Host.Show());
        // Dismissing the completion dialog adds the coins_1 pack: 200 + 1500 = 1700.
        Click("button0");

        Assert.Equal(200 + 1500, Game.Inventory.TotalCoins);
        Assert.DoesNotContain("screen dialog", Host.Show());
    }

    [Fact]
    public void ADeferredPurchase_IsKeptThroughARestart()
    {
        Play.Boot(m_save);
        Click("options");
        AndroidInAppPurchaseManager.instance.TestPurchasesSucceed = true;
        Game.StoreManager.BuyItem("coins_2");
        Host.Advance(1f);
        // The game is paused and quit before any completion dialog is shown, so the purchase is
        // still pending when the game closes.
        Host.Pause();
        Host.Quit();

        Play.Boot(m_save);
        Host.Advance(1f);
        // On the next boot the completion dialog shows on the title, and its button grants
        // coins_2: 200 + 5000 = 5200.
        Click("button0");

        Assert.Equal(200 + 5000, Game.Inventory.TotalCoins);
    }

    // ---- End-of-run offers ----

    static OfferManager.OfferBase Offer
    {
        // The offer is read again on every access because it changes between falls.
        get { return Game.Offers.GetCurrentOffer(); }
    }

    /// <summary>
    /// A player past the first sessions and the first prize wheel climbs past 40 and falls: with
    /// no ad ready yet and no purchase offer due, only the revive is offered.
    /// </summary>
    static void ClimbAndFall()
    {
        Play.ClimbPastFortyAndFall();
        Assert.Equal(OfferDefines.REVIVE_FOR_COINS, Offer.Id);
    }

    /// <summary>
    /// Takes the revive and falls again: the revive is not offered twice.
    /// </summary>
    static void ReviveAndFall()
    {
        // button accepts the current offer; five seconds lets the revive complete before the
        // second fall.
        Click("button", 5f);
        Assert.True(Game.Session.HasRevived);
        Play.FallOff(6f);
    }

    [Fact]
    public void AWatchAnAdOffer_ShowsTheAdThroughHeyzap_AndPaysTheCoinsWhenItCompletes()
    {
        Play.Boot(m_save);
        ClimbAndFall();
        // The interval between ads passes while the results show.
        Host.Advance(120f);
        ReviveAndFall();
        // After the revive, with the ad interval passed, the next offer costs an ad view.
        Assert.Equal(OfferManager.OfferCostType.WATCH_AD, Offer.Cost);
        OfferManager.OfferBase offer = Offer;
        // Session coins are taken before the ad as the base for the reward check.
        int coins = Game.Inventory.SessionCoins;

        string log = Play.Logged(() => Click("button", 0.5f));
        Assert.Contains("HeyZap Show", log);
        Assert.True(Game.AdManager.IsShowingInterstitial());
        // Half a second after the click the ad is still showing and continue is disabled, so the
        // player cannot leave during the ad.
        Assert.Contains("button continueButton (disabled)", Host.Show());
        Host.Advance(1f);

        Assert.False(Game.AdManager.IsShowingInterstitial());
        // The expected coins depend on the reward type: GET_COINS adds m_rewardAmount and any
        // other type multiplies by it, so 40 session coins with an amount of 2 become 42 or 80.
        Assert.Equal(offer.Reward == OfferManager.OfferRewardType.GET_COINS ? coins + offer.m_rewardAmount : coins * offer.m_rewardAmount,
            Game.Inventory.SessionCoins);
        Assert.True(Game.Offers.IsCurrentOfferCompleted);
        Assert.DoesNotContain("continueButton (disabled)", Host.Show());
    }

    [Fact]
    public void ADeclinedAdOffer_ShowsNoAd_AndBanksOnlyTheRunsCoins()
    {
        Play.Boot(m_save);
        ClimbAndFall();
        Host.Advance(120f);
        ReviveAndFall();
        Assert.Equal(OfferManager.OfferCostType.WATCH_AD, Offer.Cost);
        // Declining banks the session's coins into the total and nothing more, so the expected
        // total is the sum taken now.
        int coins = Game.Inventory.TotalCoins + Game.Inventory.SessionCoins;

        Click("continueButton", 4f);

        Assert.False(Game.Offers.IsCurrentOfferCompleted);
        Assert.Equal(coins, Game.Inventory.TotalCoins);
        // Continue also rebuilds the title with the player back on the start node.
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
    }

    [Fact]
    public void APurchaseOffer_AnswersUnpaidWithTheStoresFailure_AndPaidAddsItsCoins()
    {
        Play.Boot(m_save);
        ClimbAndFall();
        // Five runs have passed since the last purchase offer.
        Game.Stats.SetStat("sessionsSincePurchaseOffer", 5, true);
        ReviveAndFall();
        // With five sessions since the last purchase offer, the fall after the revive brings the
        // special coin purchase instead of an ad.
        Assert.Equal(OfferDefines.COIN_PURCHASE_SPECIAL_0, Offer.Id);
        Assert.Contains("purchasePrice: \"$0.99\"", Host.Show());
        Assert.Contains("purchaseCoins: \"2000\"", Host.Show());
        // Beside it, what the same price buys in the coin store.
        Assert.Contains("purchaseCoinsOriginal: \"500\"", Host.Show());
        int coins = Game.Inventory.TotalCoins;

        // The unpaid try logs the store's failure and leaves the total unchanged, and the offer
        // stays on screen for the paid retry.
        Assert.Contains("The purchase could not be made.", Play.Logged(() => Click("button")));
        Assert.Equal(coins, Game.Inventory.TotalCoins);

        AndroidInAppPurchaseManager.instance.TestPurchasesSucceed = true;
        Click("button");

        Assert.Equal(coins + 2000, Game.Inventory.TotalCoins);
        // A paid offer sets the counter of sessions since the last purchase offer back to 0.
        Assert.Equal(0f, Game.Stats.GetStatPersistent("sessionsSincePurchaseOffer"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ACoinOfferThePlayerCannotAfford_OpensTheCoinStore()
    {
        Play.Boot(m_save);
        // Spending every coin leaves nothing to pay for the revive, so accepting it opens the coin
        // store instead of reviving.
        Game.Inventory.SpendCoins(Game.Inventory.TotalCoins);
        ClimbAndFall();

        Click("button");

        Assert.Contains("screen purchases", Host.Show());
        Assert.False(Game.Session.HasRevived);
    }
}
