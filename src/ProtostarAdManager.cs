using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fronts the registered ad providers. An interstitial is offered only once m_interstitialInterval
/// seconds have passed since the last one; that time is kept in the save's AD_INTERVAL, so
/// restarting the app does not bring the next ad forward.
/// </summary>
[Serializable]
public class ProtostarAdManager
{
    [SerializeField] private float m_interstitialInterval = 120f;

    public event Action OnRewardedVideoComplete;

    private List<AdProviderBase> m_providers = new List<AdProviderBase>();
    private float m_timeSinceLastInterstitial = 0f;

    public void RegisterAdProvider(AdProviderBase provider)
    {
        m_providers.Add(provider);
        provider.Init(this);
    }

    public void Init()
    {
        m_timeSinceLastInterstitial = Game.Save.GetFloatValue(GameSave.KeyFloat.AD_INTERVAL);
    }

    /// <summary>
    /// Providers are serviced only outside play, so no fetch starts during a run. The interval
    /// runs in real time, except while an ad is showing.
    /// </summary>
    public void UpdateAds(bool inGame)
    {
        if (!inGame)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].UpdateService();
            }
        }

        if (!IsShowingInterstitial())
        {
            m_timeSinceLastInterstitial += Time.unscaledDeltaTime;
            Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL, m_timeSinceLastInterstitial);
        }
    }

    public bool IsReadyToShowInterstitial()
    {
        return m_timeSinceLastInterstitial >= m_interstitialInterval && GetReadyProvider() != null;
    }

    public bool IsShowingInterstitial()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsShowingInterstitial)
            {
                return true;
            }
        }
        return false;
    }

    public void ShowInterstitial()
    {
        if (IsReadyToShowInterstitial())
        {
            m_timeSinceLastInterstitial = 0f;
            GetReadyProvider().ShowInterstitial();
        }
    }

    public float GetTimeSinceLastInterstitial()
    {
        return m_timeSinceLastInterstitial;
    }

    public bool ShouldSuppressAudio()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].ShouldSuppressAudio())
            {
                return true;
            }
        }
        return false;
    }

    public void TriggerRewardedAdComplete()
    {
        if (OnRewardedVideoComplete != null)
        {
            OnRewardedVideoComplete();
        }
    }

    private AdProviderBase GetReadyProvider()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsReadyToShowInterstitial())
            {
                return m_providers[i];
            }
        }
        return null;
    }
}
