/*
 * Localization term keys in category/name form, grouped by topic: store purchase and restore
 * results, notification prompts, pachinko outcomes, prize timers, sharing, best scores, notes and
 * an extra-percent label. The values are term keys rather than display text, so renaming one must
 * match the term it points to.
 */
using UnityEngine;

public class TermDefines
{
    /// <summary>
    /// Most store outcomes pair a TITLE key with a MSG key, so a dialog takes one of each;
    /// STORE_NOT_CONNECTED stands alone.
    /// </summary>
    public const string DEFERRED_PURCHASE_TITLE = "UI/DEFERRED_BUY_TITLE";
    public const string DEFERRED_PURCHASE_MSG = "UI/DEFERRED_BUY_MSG";
    public const string DEFERRED_COMPLETE_TITLE = "UI/DEFERRED_COMPLETE_TITLE";
    public const string DEFERRED_COMPLETE_MSG = "UI/DEFERRED_COMPLETE_MSG";
    public const string BUY_FAIL_TITLE = "UI/BUY_FAIL_TITLE";
    public const string BUY_FAIL_MSG = "UI/BUY_FAIL_MSG";
    public const string RESTORE_COMPLETE_TITLE = "UI/RESTORE_OK_TITLE";
    public const string RESTORE_COMPLETE_MSG = "UI/RESTORE_OK_MSG";
    public const string RESTORE_FAIL_TITLE = "UI/RESTORE_FAIL_TITLE";
    public const string RESTORE_FAIL_MSG = "UI/RESTORE_FAIL_MSG";
    public const string STORE_NOT_CONNECTED = "UI/STORE_NOT_CONNECTED";

    public const string HOW_TO_NOTIFICATIONS_TITLE = "UI/HOW_TO_NOTIFICATIONS_TITLE";
    /// <summary>
    /// The message key points at the Android-specific term, matching the fixed Android SKU that
    /// Game reports.
    /// </summary>
    public const string HOW_TO_NOTIFICATIONS_MSG = "UI/HOW_TO_NOTIFICATIONS_MSG_ANDROID";

    /// <summary>
    /// The notification request has a title, a message and two button labels.
    /// </summary>
    public const string NOTIFICATION_REQ_TITLE = "GAME/NOTIFICATION_REQ_TITLE";
    public const string NOTIFICATION_REQ_MSG = "GAME/NOTIFICATION_REQ_MSG";
    public const string NOTIFICATION_REQ_OK = "GAME/NOTIFICATION_REQ_OK";
    public const string NOTIFICATION_REQ_NO = "GAME/NOTIFICATION_REQ_NO";
    
    public const string PACHINKO_YOU_WON = "GAME/YOU_WON";
    public const string PACHINKO_BAD_LUCK = "GAME/BAD_LUCK";
    public const string PACHINKO_PLAY = "GAME/PLAY";
    public const string PACHINKO_HURRY = "GAME/HURRY_PRIZES"; 

    public const string NEW_PRIZES_IN = "GAME/NEW_PRIZE_IN";
    public const string FINAL_PRIZES = "GAME/FINAL_PRIZES";

    public const string SHARE_CHARACTER_MSG = "GAME/SHARE_CHARACTER_MSG";
    public const string SHARE_CHARACTERSET_MSG = "GAME/SHARE_CHARACTERSET_MSG";

    public const string BEST = "UI/BEST";
    public const string NEW_BEST = "UI/NEW_BEST";

    public const string NOTE_LUCKY_SLING_TITLE = "GAME/NOTE_LUCKY_SLING_TITLE";
    public const string NOTE_LUCKY_SLING_MSG = "GAME/NOTE_LUCKY_SLING_MSG";
    public const string NOTE_PRIZES_TITLE = "GAME/NOTE_PRIZES_TITLE";
    public const string NOTE_PRIZES_MSG = "GAME/NOTE_PRIZES_MSG";

    public const string PERCENT_EXTRA = "UI/PERCENT_EXTRA";   

    /// <summary>
    /// ME has no category prefix, unlike every other key here.
    /// </summary>
    public const string ME = "ME";
}
