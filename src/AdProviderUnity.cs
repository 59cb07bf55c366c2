/*
 * Connects Unity Ads to the base lifecycle by polling instead of listening for display events.
 * Each UpdateService compares Advertisement.isShowing with the showing flag and raises open or
 * complete when it changes. Once per second it copies Advertisement.IsReady into the ready flag.
 * Init picks a game id by platform, and the reward comes only from the show result callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdProviderUnity : AdProviderBase
{
    const string m_zoneId = "defaultVideoAndPictureZone";
    const string m_providerName = "Unity";
    public override string ProviderName { get { return m_providerName; } }

    /// <summary>
    /// Seconds until the next readiness poll; reset to 1 after each poll.
    /// </summary>
    float m_interstitialCheckInterval = 1.0f;

    public AdProviderUnity() : base()
    {
    }

    public static bool IsSupported()
    {
        return Advertisement.isSupported;
    }

    public override void Init(ProtostarAdManager man)
    {
        base.Init(man);

        if (m_debug == true)
        {
            Debug.Log("AdProviderUnity Start Init");
        }

        // The editor is tested first, so it takes the iOS id whatever platform it runs on.
        if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Advertisement.Initialize("UNITY_ADS_GAME_ID_IOS", false);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Advertisement.Initialize("UNITY_ADS_GAME_ID_ANDROID", false);
        }
        else
        {
            Debug.LogError("UnityAds Unsupported");
        }

        if (Application.isEditor)
        {
            Advertisement.UnityDeveloperInternalTestMode = true;
        }
    }

    public override void UpdateService()
    {
        bool isShowingAd = Advertisement.isShowing;
        if(isShowingAd != m_isShowingInterstitial)
        {
            if(m_debug == true)
            {
                Debug.Log("m_interstitialShowing = " + isShowingAd);
            }

            // A change to not showing counts as completion, which also schedules a refetch in 0.1
            // s through the base.
            if(isShowingAd == false)
            {
                OnInterstialComplete();
            }
            else
            {
                OnInterstisialsOpen();
            }
            // Assigned after the callbacks as well, so the flag matches the SDK state whichever
            // branch ran.
            m_isShowingInterstitial = isShowingAd;
        }

        m_interstitialCheckInterval -= Time.deltaTime;
        if (m_interstitialCheckInterval < 0.0f)
        {
            m_interstitialCheckInterval = 1.0f;
            // Polling once per second keeps this query off most frames. As a result, a newly ready
            // ad may wait up to about a second before ShowInterstitial accepts it.
            bool isReady = Advertisement.IsReady();
            if(isReady != m_interstitialReady)
            {
                if(m_debug == true)
                {
                    Debug.Log("m_interstitialReady = " + isReady);
                }
                m_interstitialReady     = isReady;
            }
        }

        base.UpdateService();
	}

    protected override void PlatformShowInterstitial()
    {
        Advertisement.Show(null, new ShowOptions { resultCallback = OnShowResult });
    }

    /// <summary>
    /// Only a video watched to the end grants the reward.
    /// </summary>
    void OnShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            m_manager.TriggerRewardedAdComplete();
        }
    }

    public override void DisableAds()
    {
        // Not necessary
    }
}
