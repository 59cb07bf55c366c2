// Stands in for the Heyzap ads SDK (9.x API): no ad network; a fetched ad becomes available and a
// shown ad reports shown, completed and hidden on later frames, through the SDK's listeners.
using System.Collections.Generic;
using UnityEngine;

public class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;

    public delegate void NetworkCallbackListener(string network, string callback);

    public class NetworkCallback
    {
        public const string SHOW = "show";
        public const string HIDE = "hide";
        public const string CLICK = "click";
        public const string AVAILABLE = "available";
        public const string FETCH_FAILED = "fetch_failed";
        public const string INCENTIVIZED_RESULT_COMPLETE = "incentivized_result_complete";
        public const string INCENTIVIZED_RESULT_INCOMPLETE = "incentivized_result_incomplete";
    }

    internal const string NETWORK = "heyzap";

    internal static bool s_started;
    private static NetworkCallbackListener s_networkListener;

    /// <summary>
    /// Only marks the SDK as started and logs the arguments. The publisher id and options flags
    /// change nothing here, while the real SDK starts its ad networks with them.
    /// </summary>
    public static void start(string publisher_id, int options)
    {
        Debug.Log("HeyzapAds.start " + publisher_id + " " + options);
        s_started = true;
    }

    /// <summary>
    /// Only logs, while the SDK opens its mediation test suite screen.
    /// </summary>
    public static void showMediationTestSuite()
    {
        Debug.Log("HeyzapAds.showMediationTestSuite");
    }

    public static void setNetworkCallbackListener(NetworkCallbackListener listener)
    {
        s_networkListener = listener;
    }

    internal static void Report(string network, string callback)
    {
        if (s_networkListener != null)
        {
            s_networkListener(network, callback);
        }
    }
}

public class HZIncentivizedAd
{
    public delegate void AdDisplayListener(string state, string tag);

    private const string FAILED = "failed";
    private const float FETCH_TIME = 0.5f;
    private const float SHOW_TIME = 0.1f;
    private const float WATCH_TIME = 1f;

    private static AdDisplayListener s_displayListener;
    private static readonly HashSet<string> s_available = new HashSet<string>();

    public static void setDisplayListener(AdDisplayListener listener)
    {
        s_displayListener = listener;
    }

    public static void fetch(string tag)
    {
        LeanTween.delayedCall(FETCH_TIME, () =>
        {
            if (!HeyzapAds.s_started)
            {
                Report(HeyzapAds.NetworkCallback.FETCH_FAILED, tag);
                return;
            }
            s_available.Add(tag);
            Report(HeyzapAds.NetworkCallback.AVAILABLE, tag);
        });
    }

    public static void show(string tag)
    {
        if (!s_available.Remove(tag))
        {
            LeanTween.delayedCall(SHOW_TIME, () => Report(FAILED, tag));
            return;
        }
        LeanTween.delayedCall(SHOW_TIME, () => Report(HeyzapAds.NetworkCallback.SHOW, tag));
        LeanTween.delayedCall(SHOW_TIME + WATCH_TIME, () => Report(HeyzapAds.NetworkCallback.INCENTIVIZED_RESULT_COMPLETE, tag));
        LeanTween.delayedCall(SHOW_TIME + WATCH_TIME + SHOW_TIME, () => Report(HeyzapAds.NetworkCallback.HIDE, tag));
    }

    private static void Report(string state, string tag)
    {
        if (s_displayListener != null)
        {
            s_displayListener(state, tag);
        }
        if (state != FAILED)
        {
            HeyzapAds.Report(HeyzapAds.NETWORK, state);
        }
    }
}
