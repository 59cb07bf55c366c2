/*
 * Sends gameplay, offer, ad and purchase events to Unity Analytics. Each public method first
 * returns early if Game.Debug exists and has analytics disabled. It then fills one of the reusable
 * static parameter dictionaries and sends it. Dictionaries persist between calls, so an event
 * carries every key its dictionary has ever held. AdCompleted and AdClicked share one dictionary.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public static class ProtoAnalytics
{
    const string PARAM_COINS            = "coins";
    const string PARAM_COIN_SPEND       = "coinsSpent";
    const string PARAM_TIME             = "time";
    const string PARAM_SCORE            = "score";
    const string PARAM_WON              = "won";
    const string PARAM_NUM_PRIZES       = "prizesRemaining";
    const string PARAM_OFFER            = "offer";
    const string PARAM_CHARACTER        = "character";
    const string PARAM_OFFER_ACCEPTED   = "offerAccepted";
    const string PARAM_MUSIC            = "music";
    const string PARAM_SOUND            = "sound";

    const string EVENT_SESSION          = "session";
    const string EVENT_SESSION_PACHINKO = "sessionPackinko";
    const string EVENT_ACCEPTED_OFFER   = "tookOffer";
    
    const string EVENT_NOTIFICATION_PROMPT = "notificationPrompt";
    const string EVENT_AD_COMPLETED     = "adCompleted";
    const string EVENT_AD_CLICKED       = "adClicked";
    const string PARAM_NETWORK = "network";

    const string EVENT_PACHINKO_SLOT    = "pachinkoSlot";
    const string PARAM_SLOT             = "slot";

    /// <summary>
    /// Label table where index 0 is NUM_1; only five labels exist.
    /// </summary>
    static string[] NUMBERS             = new string[] { "NUM_1", "NUM_2", "NUM_3", "NUM_4", "NUM_5" };

    /// <summary>
    /// Static dictionaries are reused across calls instead of being allocated per event. Each
    /// method overwrites all of its keys on every send, so values never carry over between calls of
    /// the same method.
    /// </summary>
    [System.NonSerialized]
    static Dictionary<string, object> m_sessionParams   = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_pachinkoParams  = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_offerParams     = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_offerResultParams = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_paramsBool      = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_paramsAdNetwork = new Dictionary<string, object>();
    [System.NonSerialized]
    static Dictionary<string, object> m_slotParams      = new Dictionary<string, object>();

    /// <summary>
    /// Does nothing, so calling it has no effect on later events.
    /// </summary>
    public static void Init()
    {
    }

    public static void FinishedSession(int score, int coins, int time, string character)
    {
        // The NotNull check lets analytics run when no debug object exists; sending is suppressed
        // only when one exists and its flag is set.
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_sessionParams[PARAM_SCORE]        = score;
        m_sessionParams[PARAM_COINS]        = coins;
        m_sessionParams[PARAM_TIME]         = time;
        m_sessionParams[PARAM_CHARACTER]    = character;
        // Audio settings are read from the live game state at send time rather than passed in.
        m_sessionParams[PARAM_MUSIC]        = Game.MusicManager.MusicEnabled;
        m_sessionParams[PARAM_SOUND]        = Sound.IsSFXEnabled();

        
        Analytics.CustomEvent(EVENT_SESSION, m_sessionParams);
    }

    public static void FinishedPachinko(int coinsWon, int time, bool won, int numPrizes)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_pachinkoParams[PARAM_COINS]       = coinsWon;
        m_pachinkoParams[PARAM_TIME]        = time;
        m_pachinkoParams[PARAM_WON]         = won;
        // The prize count is sent as a NUMBERS label, not as a number: one prize is NUM_1, and a
        // count outside the labels takes the nearest one.
        m_pachinkoParams[PARAM_NUM_PRIZES]  = NUMBERS[NUMBERS.ClampRange(numPrizes - 1)];

        Analytics.CustomEvent(EVENT_SESSION_PACHINKO, m_pachinkoParams);
    }

    public static void AcceptedOffer(string offerId, int coinsGained)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_offerParams[PARAM_OFFER]          = offerId;
        m_offerParams[PARAM_COINS]          = coinsGained;
        // Sent under a fixed event name, unlike OfferResult, which uses the offer id as the name.
        Analytics.CustomEvent(EVENT_ACCEPTED_OFFER, m_offerParams);
    }

    public static void NotificationPromptResult(bool accepted)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_paramsBool[PARAM_OFFER_ACCEPTED]  = accepted;
        Analytics.CustomEvent(EVENT_NOTIFICATION_PROMPT, m_paramsBool);
    }

    public static void AdCompleted(string network)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        // Shares m_paramsAdNetwork with AdClicked, whose single key is overwritten each time.
        m_paramsAdNetwork[PARAM_NETWORK]  = network;
        Analytics.CustomEvent(EVENT_AD_COMPLETED, m_paramsAdNetwork);
    }

    public static void AdClicked(string network)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_paramsAdNetwork[PARAM_NETWORK] = network;
        Analytics.CustomEvent(EVENT_AD_CLICKED, m_paramsAdNetwork);
    }

    public static void OfferResult(string offerId, bool accepted)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        m_offerResultParams[PARAM_OFFER_ACCEPTED] = accepted;
        // The offer id itself is the event name, so each offer becomes its own event type. Only
        // here is a non-Ok result logged.
        AnalyticsResult aRes                = Analytics.CustomEvent(offerId, m_offerResultParams);

        if(aRes != AnalyticsResult.Ok)
        {
            Debug.Log("Analytics + " + aRes.ToString());
        }
    }

    public static void ReportPurchase(string productId, string amount, string currencyCode, string reciept, string sig)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;

        // Utils.StripCurrency removes currency text first. If the remainder fails
        // decimal.TryParse, which follows the current culture, no transaction is reported at all.
        string amountStripped = Utils.StripCurrency(amount);
        decimal amountDecimal;
        if (decimal.TryParse(amountStripped, out amountDecimal) == true)
        {
            // Receipt and signature are passed through unchanged.
            Analytics.Transaction(productId, amountDecimal, currencyCode, reciept, sig);
        }
    }

    public static void ReportPachinkoSlot(int slotHit)
    {
        if (ExtensionsObject.NotNull(Game.Debug) && Game.Debug.m_disableAnalytics)
            return;
        
        // Only a slot that InRange accepts is sent; any other slot produces no event. Slot 0 sends
        // the label NUM_1.
        if (NUMBERS.InRange(slotHit))
        {
            m_slotParams[PARAM_SLOT] = NUMBERS[slotHit];
            Analytics.CustomEvent(EVENT_PACHINKO_SLOT, m_slotParams);
        }
    }
}
