/*
 * Connects the Heyzap incentivized-video SDK to the base lifecycle. Init registers two listeners
 * and starts the SDK, and fetch and show both use the "default" tag. Display events are translated
 * into the base callbacks and drive readiness, showing state and the reward via m_manager. Network
 * callbacks only feed ProtoAnalytics.
 */
using UnityEngine;

public class AdProviderHeyZap : AdProviderBase
{
    const string m_zoneId = "defaultVideoAndPictureZone";
    const string m_providerName = "HeyZap";
    public override string ProviderName { get { return m_providerName; } }

    public AdProviderHeyZap() : base()
    {
    }
    const string AD_EVENT_FAIL = "failed";

    /// <summary>
    /// Reports support on every platform without checking anything.
    /// </summary>
    public static bool IsSupported()
    {
        return true;
    }

    public override void ShowDebug()
    {
        HeyzapAds.showMediationTestSuite();
    }

    public override void Init(ProtostarAdManager man)
    {
        base.Init(man);

        // Debug logging is forced on here regardless of the base default, so every event below is
        // logged.
        m_debug = true;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + " Start Init");
        }

        // Both listeners are in place before start is called, so any callback raised from startup
        // reaches this object.
        HZIncentivizedAd.setDisplayListener(OnAdEvent);
        HeyzapAds.setNetworkCallbackListener(OnSetNetwork);
        HeyzapAds.start("HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    private void OnSetNetwork(string network, string callback)
    {
        Debug.Log("Heyzap OnSetNetwork " + network + " " + callback);
        // Only completed incentivized results and clicks are counted; every other network callback
        // is logged and dropped.
        if(callback == HeyzapAds.NetworkCallback.INCENTIVIZED_RESULT_COMPLETE)
        {
            ProtoAnalytics.AdCompleted(network);
        }
        else if(callback == HeyzapAds.NetworkCallback.CLICK)
        {
            ProtoAnalytics.AdClicked(network);
        }
    }

    private void OnAdEvent(string adState, string tag)
    {
        if (m_debug == true)
        {
            Debug.Log("Heyzap Ad event " + adState + " " + tag);
        }
        // SHOW and HIDE map to the base open and complete callbacks; HIDE also restarts the 0.1 s
        // refetch timer.
        if (adState == HeyzapAds.NetworkCallback.SHOW)
        {
            OnInterstisialsOpen();
        }
        else if (adState == HeyzapAds.NetworkCallback.HIDE)
        {
            OnInterstialComplete();
        }
        else if (adState == HeyzapAds.NetworkCallback.CLICK)
        {
        }
        else if(adState == HeyzapAds.NetworkCallback.AVAILABLE)
        {
            // AVAILABLE sets readiness directly instead of going through the base load callback.
            m_interstitialReady = true;
        }
        else if(adState == AD_EVENT_FAIL || adState == HeyzapAds.NetworkCallback.INCENTIVIZED_RESULT_INCOMPLETE)
        {
            // A failed or unfinished show ends the display just like HIDE, but grants no reward.
            OnInterstialComplete();
        }
        else if (adState == HeyzapAds.NetworkCallback.FETCH_FAILED)
        {
            // A failed fetch schedules the next prepare after the 20 s retry period.
            OnInterstisialsLoadFailed();
        }
        else if (adState == HeyzapAds.NetworkCallback.INCENTIVIZED_RESULT_COMPLETE)
        {
            // Only this event grants the reward, and it is handled independently of HIDE.
            m_manager.TriggerRewardedAdComplete();
        }
    }

    public override void UpdateService()
    {
        base.UpdateService();
    }

    public override void PlatformPrepareInterstitial()
    {
        HZIncentivizedAd.fetch("default");
    }

    protected override void PlatformShowInterstitial()
    {
        HZIncentivizedAd.show("default");
    }

    public override void DisableAds()
    {
        // Not necessary
    }
}
