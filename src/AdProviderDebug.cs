/*
 * Fake ad provider driven only by timers. An ad reports loaded 5 s after preparing. A shown ad
 * completes after 15 s and grants the reward through the manager.
 */
using UnityEngine;

public class AdProviderDebug : AdProviderBase
{
    const string m_providerName = "Debug";
    public override string ProviderName { get { return m_providerName; } }

    protected float m_interstitialShowTimer = 0.0f;
    /// <summary>
    /// Starts at 5, but the base prepare at about 1 s resets it to 5, so the first load is reported
    /// about 6 s after updates begin.
    /// </summary>
    protected float m_interstitialLoadTimer = 5.0f;

    public AdProviderDebug() : base()
    {
    }

    public override void UpdateService()
    {
        if (m_interstitialLoadTimer > 0.0f)
        {
            m_interstitialLoadTimer -= Time.deltaTime;
            if (m_interstitialLoadTimer <= 0.0f)
            {
                OnInterstisialsLoaded();
            }
        }

        if (m_interstitialShowTimer > 0.0f)
        {
            m_interstitialShowTimer -= Time.deltaTime;

            if (m_interstitialShowTimer <= 0.0f)
            {
                OnInterstialComplete();
                // Every debug ad that runs its full 15 s counts as watched, since there is no skip
                // path here.
                m_manager.TriggerRewardedAdComplete();
            }
        }

        base.UpdateService();
    }

    public override void Init(ProtostarAdManager man)
    {
        base.Init(man);
    }

    public override void PlatformPrepareInterstitial()
    {
        m_interstitialLoadTimer = 5.0f;
    }

    protected override void PlatformShowInterstitial()
    {
        m_interstitialShowTimer = 15.0f;
    }

    public override void DisableAds()
    {
    }
}
