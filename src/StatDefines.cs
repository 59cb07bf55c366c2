/*
 * Maps stat names to the short string keys they are stored under; Game zeroes SESSIONS_CONTIGUOUS
 * at launch and each time application focus returns.
 */
using UnityEngine;

public class StatDefines
{
    public const string SESSIONS_PLAYED = "sessions";
    public const string SESSIONS_CONTIGUOUS = "sessionsContiguous";
    public const string PACHINKOS_PLAYED = "pachinkoSessions";
    public const string LUCKY_SLINGS_PLAYED = "luckySessions";
    public const string PRIZE_REFRESH_COUNT = "prizeRefreshCount";
    public const string SESSIONS_SINCE_PURCHASE_OFFER = "sessionsSincePurchaseOffer";
    public const string HIGHEST_PURCHASED_TIER = "highestPurchasedTier";
    public const string TOTAL_DISTANCE = "totalDist";
}
