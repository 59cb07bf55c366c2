using System;
using UnityEngine;

/// <summary>
/// The game's bridge to the phone. The phone's side of each call is a stand-in that logs the
/// request; when to ask for a rating is decided here. NEXT_RATE_US_PROMPT holds the played-session
/// count at which the rating prompt is next due.
/// </summary>
public static class NativeUtils
{
    /// <summary>
    /// The RATE_US_STATUS value that lets the title ask for a rating.
    /// </summary>
    private const int RATE_US_REMINDING = 3;

    public static void Init()
    {
        ToPhone("init");
    }

    public static void ShowMessage(string title, string msg)
    {
        ToPhone("message \"" + title + "\": \"" + msg + "\"");
    }

    /// <summary>
    /// The phone opens the fallback only when nothing can open the first URL, e.g. an app link
    /// with the app missing. The fallback may be null.
    /// </summary>
    public static void OpenUrl(string url, string fallbackUrl)
    {
        ToPhone("open " + url + (fallbackUrl.NotNullOrEmpty() ? " else " + fallbackUrl : ""));
    }

    public static void FollowTwitter(string user)
    {
        OpenUrl("twitter://user?screen_name=" + user, "https://twitter.com/" + user);
    }

    public static void FollowFacebook(string pageId)
    {
        OpenUrl("fb://profile/" + pageId, "https://www.facebook.com/" + pageId);
    }

    public static void ShareScreenie(string text, Texture2D img)
    {
        ToPhone("share \"" + text + "\" with a " + img.width + "x" + img.height + " image");
    }

    /// <summary>
    /// The prompt becomes due again after another RateMeSettings.requestInterval played sessions.
    /// </summary>
    public static void SetRateUsReminder()
    {
        Game.Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, RATE_US_REMINDING);
        Game.Save.SetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT, SessionsPlayed() + Game.Instance.RateUsStrings.requestInterval);
    }

    public static bool IsTimeForRateUs()
    {
        return SessionsPlayed() >= Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT);
    }

    /// <summary>
    /// The phone's answer does not come back here, so each prompt counts as "not now" and the
    /// next one waits a full interval.
    /// </summary>
    public static void ShowRateAppDialog(RateMeSettings settings)
    {
        ToPhone("rate dialog \"" + settings.title.Localise() + "\": \"" + settings.message.Localise() + "\" [" + settings.buttonOk.Localise() + "|"
            + settings.buttonLater.Localise() + "|" + settings.buttonNo.Localise() + "] rating at " + settings.androidRateUrl);
        SetRateUsReminder();
    }

    public static void NotificationSet(int id, string msg, string title, string sound, string icon, int badge, DateTime when)
    {
        ToPhone("notification " + id + " at " + when.ToString("u") + " \"" + title + "\": \"" + msg + "\" (sound " + sound + ", icon " + icon + ", badge " + badge + ")");
    }

    public static void NotificationClearCurrent()
    {
        ToPhone("clear shown notifications");
    }

    public static void NotificationClearPending()
    {
        ToPhone("clear pending notifications");
    }

    private static int SessionsPlayed()
    {
        return (int)Game.Stats.GetStatPersistent(StatDefines.SESSIONS_PLAYED);
    }

    private static void ToPhone(string request)
    {
        Debug.Log("Phone: " + request);
    }
}
