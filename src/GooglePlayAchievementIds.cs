/*
 * Groups the Google Play achievement id strings under readable names, so that calls which unlock
 * or report achievements share one definition of each id.
 */
using UnityEngine;

public class GooglePlayAchievementIds
{
    public const string JACKPOT = "YOUR_ACHIEVEMENT_ID_JACKPOT";
    public const string NO_PRIZE = "YOUR_ACHIEVEMENT_ID_NO_PRIZE";
    public const string PASS_300 = "YOUR_ACHIEVEMENT_ID_PASS_300";
    public const string TOTAL_DISTANCE_20K = "YOUR_ACHIEVEMENT_ID_TOTAL_DISTANCE_20K";
    public const string COLLECT_COMPLETE_SET = "YOUR_ACHIEVEMENT_ID_COLLECT_COMPLETE_SET";
}
