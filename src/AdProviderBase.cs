/*
 * Runs the shared lifecycle of one interstitial or rewarded ad source. Subclasses supply the
 * platform calls and report back through the protected On... callbacks, which set the ready and
 * showing flags. While no ad is ready, UpdateService counts a retry timer down each frame and
 * calls PrepareInterstitial once it drops below zero. So a failed load is retried after
 * INTERSTITIAL_RETRY_TIME_PERIOD seconds, and a finished ad is refetched after 0.1 s. Init stores
 * the manager that subclasses use to grant rewards, so it must run before their callbacks fire.
 */
using UnityEngine;

public abstract class AdProviderBase
{
    public abstract string ProviderName { get; }
    protected const float INTERSTITIAL_RETRY_TIME_PERIOD    = 20.0f;

    /// <summary>
    /// Starts at 1 s, so a provider with no ready ad prepares its first interstitial about one
    /// second after updates begin.
    /// </summary>
    protected float m_interstitialRetryTime                 = 1.0f;
    protected float m_interstitialRetryTimeCurrent          = 10.0f;

    protected bool m_interstitialReady                      = false;
    protected bool m_isShowingInterstitial                  = false;

    protected bool m_debug                                  = false;
    protected ProtostarAdManager m_manager                 = null;
    
    protected abstract void PlatformShowInterstitial();
    public abstract void DisableAds();

    protected AdProviderBase()
    {
    }

    /// <summary>
    /// Subclasses may override this; by default, audio is suppressed exactly while an interstitial
    /// is showing.
    /// </summary>
    public virtual bool ShouldSuppressAudio()
    {
        return m_isShowingInterstitial;
    }

    public bool IsShowingInterstitial
    {
        get { return m_isShowingInterstitial; }
    }

    public bool IsReadyToShowInterstitial()
    {
        return m_interstitialReady;
    }

    protected void RegisterPrepareFail()
    {
        m_interstitialRetryTime = INTERSTITIAL_RETRY_TIME_PERIOD;
    }

    public virtual void UpdateService()
    {
        if (!m_interstitialReady)
        {
            // A negative timer means no prepare is pending. Without this check,
            // PrepareInterstitial would be called every frame once the timer ran out. The
            // countdown resumes only when RegisterPrepareFail or OnInterstialComplete sets the
            // timer again.
            if (m_interstitialRetryTime >= 0.0f)
            {
                m_interstitialRetryTime -= Time.deltaTime;
                if (m_interstitialRetryTime < 0.0f)
                {
                    PrepareInterstitial();
                }
            }
        }
    }

    public virtual void Init(ProtostarAdManager man)
    {
        m_manager = man;
    }

    public virtual void PlatformPrepareInterstitial()
    {
    }

    public virtual void PrepareInterstitial()
    {
        PlatformPrepareInterstitial();

        // Preparing always resets readiness. It becomes true again only through
        // OnInterstisialsLoaded or a subclass setting the flag.
        m_interstitialReady = false;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + " Prepare");
        }
    }

    public void ShowInterstitial()
    {
        if (IsReadyToShowInterstitial() == true)
        {
            // Both flags flip before the platform call, so a second ShowInterstitial in the same
            // frame finds the ad not ready and does nothing.
            m_isShowingInterstitial = true;
            m_interstitialReady     = false;

            PlatformShowInterstitial();

            if (m_debug == true)
            {
                Debug.Log(ProviderName + " Show");
            }
        }
    }

    protected void OnInterstisialsLoaded()
    {
        m_interstitialReady = true;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + " Loaded");
        }
    }

    protected void OnInterstisialUnloaded()
    {
        m_isShowingInterstitial = false;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + " UnLoaded");
        }
    }


    protected void OnInterstisialsLoadFailed()
    {
        RegisterPrepareFail();

        m_interstitialReady     = false;
        m_isShowingInterstitial = false;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + " Load Fail");
        }
    }

    protected void OnInterstisialsOpen()
    {
        m_interstitialReady     = false;
        m_isShowingInterstitial = true;

        if (m_debug == true)
        {
            Debug.Log(ProviderName + "Open");
        }
    }

    protected void OnInterstialComplete()
    {
        m_isShowingInterstitial = false;

        // Restarts the countdown, so UpdateService prepares the next ad about 0.1 s after this one
        // ends, unless one is already ready by then.
        m_interstitialRetryTime = 0.1f;

        if(m_debug == true)
        {
            Debug.Log(ProviderName + " Interstitial Complete");
        }
    }

    public virtual void ShowDebug()
    {
    }
}
