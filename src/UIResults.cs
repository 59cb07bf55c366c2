/*
 * Base results screen shown after a run: on enable it fills the session and bank coin counters,
 * slides the score panel in and tallies the session coins. The subclass's OnCoinsTallied decides
 * what plays next before it calls ShowOfferAndRetry, which brings in the offer panel when there is
 * an offer, and then the retry panel. Retry banks the session coins, counts them over into the
 * bank and hands control to Game.UI.ResultsRetry. Offer-completion events from Game.Offers
 * re-tally the counters; for a second-chance reward they count the cost out of the bank and
 * revive. Update keeps the continue button disabled while an interstitial ad shows, up to a
 * timeout.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;

public abstract class UIResults : UIScreen
{
	/// <summary>
	/// Seconds after an offer click starts an interstitial before Update re-enables the continue
	/// button, whether or not the ad is still showing.
	/// </summary>
	private const float CONTINUE_BUTTON_REENABLE_TIMEOUT = 10.0f;

	[SerializeField] protected UITallyText m_coinsSession;
	[SerializeField] protected UITallyText m_coinsBank;
	
	[SerializeField] private RectTransform m_fader;
	[SerializeField] private RectTransform m_retryPanel;
	[SerializeField] private RectTransform m_scorePanel;
	[SerializeField] private RectTransform m_offerPanel;
	
	[SerializeField] private UIOffer m_offerButton;
	[SerializeField] private UIButton m_continueButton;
	
	[SerializeField][SoundGroup] protected string m_soundNewBest = "uiPachinkoPrize";
	[SoundGroup][SerializeField] protected string m_soundRevive = "uiRevive";
	
	/// <summary>
	/// Rest positions captured in Awake; every slide tween is an offset from these, so repeated
	/// showings return panels to the same place.
	/// </summary>
	private Vector2 m_scorePanelInitialPos;
	private Vector2 m_retryPanelInitialPos;
	private Vector2 m_offerPanelInitialPos;
	private float m_transitionTime = 0.5f;	
	
	protected StringBuilder m_newBestBuilder = new StringBuilder(8);
	
	/// <summary>
	/// Set on the first retry click so further clicks while the tallies run are ignored; reset on
	/// each enable.
	/// </summary>
	private bool m_clickedRetry = false;

	/// <summary>
	/// Negative means Update leaves the continue button alone; zero or more counts the seconds
	/// since an interstitial began, compared against CONTINUE_BUTTON_REENABLE_TIMEOUT.
	/// </summary>
	private float m_continueButtonShowAdReEnableOverride = 0.0f;
	
	/// <summary>
	/// Holds the retry panel's slide-in tween while it runs, so a retry click can cancel it before
	/// sliding the panel out; cleared when the tween completes.
	/// </summary>
	private LTDescr m_retryPanelTransIn = null;
    
	private void Awake()
    {
		m_scorePanelInitialPos = m_scorePanel.anchoredPosition;
		m_retryPanelInitialPos = m_retryPanel.anchoredPosition;
		m_offerPanelInitialPos = m_offerPanel.anchoredPosition;
		
		m_offerPanel.gameObject.SetActive(false);

		// Subscribed once here rather than per enable, so OnOfferComplete checks activeInHierarchy
		// itself.
		Game.Offers.OnOfferCompleted += OnOfferComplete;
    }
    
	public virtual void OnEnable()
	{
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, 0);
		// The bank counter's target is banked plus session coins, with the banked total as the
		// second value; e.g. 500 banked and 40 earned targets 540.
		m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins + Game.Inventory.SessionCoins, Game.Inventory.TotalCoins);

		m_continueButton.ButtonEnabled = true;
		// -1 stops Update from driving the button until an offer click starts an interstitial.
		m_continueButtonShowAdReEnableOverride = -1.0f;
		
		m_clickedRetry = false;
		
		TransitionIn();
	}

	private void TransitionIn()
	{
		LeanTween.alpha(m_fader, 0.4f, 0.1f).setFrom(0.0f);
		
		// Subtracting (0, -900) places the panel 900 units above its rest position, from which it
		// drops in with an elastic ease.
		m_scorePanel.anchoredPosition = m_scorePanelInitialPos - new Vector2(0, -900f);
		LeanTween.move(m_scorePanel, m_scorePanelInitialPos, 0.75f).setEase(LeanTweenType.easeOutElastic);		
		Game.UI.PlayWhooshSound();
		
		m_retryPanelTransIn = null;
		// The retry panel waits 250 units below its rest position until ShowRetryPanel slides it
		// up.
		m_retryPanel.anchoredPosition = m_retryPanelInitialPos - new Vector2(0, 250f);
		
		OnScoreIn();
	}
	
	public void TransitionOut(float delay = 0.0f)
	{	
		LeanTween.alpha(m_fader, 0.0f, 0.5f).setDelay(delay);
		
		// Hide runs only when the score panel's slide-out finishes, after the optional delay.
		LeanTween.move(m_scorePanel, m_scorePanelInitialPos - new Vector2(0, -900f), 0.5f).setEase(LeanTweenType.easeInExpo).setDelay(delay).setOnComplete(Hide);
		LeanTween.move(m_offerPanel, m_offerPanelInitialPos - new Vector2(0, -900f), 0.5f).setEase(LeanTweenType.easeInExpo).setDelay(delay);
		
		LeanTween.delayedCall(0.2f, Game.UI.PlayWhooshOutSound);
	}
	
	private void OnScoreIn()
	{
		// With nothing to count, the code skips straight to the subclass step; otherwise the tally
		// starts after 0.2 seconds.
		if(m_coinsSession.NeedsToTally())
		{
			LeanTween.delayedCall(0.2f, TallyCoins);
		}
		else
		{
			OnCoinsTallied();
		}
	}
	
	protected abstract void OnCoinsTallied();
	
	private void TallyCoins()
	{
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, OnCoinsTallied);
	}
	
	protected void ShowOfferAndRetry()
	{
		// The offer is selected first, so the setup and null check below see the end-of-session
		// choice.
		Game.Offers.SelectOfferEndSession();
		
		m_offerButton.EnableButton(true);
		
		var currentOffer = Game.Offers.GetCurrentOffer();
		m_offerButton.SetupButton(currentOffer as OfferManager.Offer);
		
		if (Game.Offers.GetCurrentOffer() != null)
		{
			m_offerPanel.gameObject.SetActive(true);
			
			m_offerPanel.anchoredPosition = m_offerPanelInitialPos - new Vector2(0.0f, 900f);
			LeanTween.move(m_offerPanel, m_offerPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutBounce);
			LeanTween.delayedCall(0.1f, Game.UI.PlayBounceSound);
			Game.UI.PlayWhooshSound();
			
			// With an offer, the retry panel follows 0.6 seconds later, after the 0.5-second
			// bounce; without one it appears at once.
			LeanTween.delayedCall(0.6f, ShowRetryPanel);
		}
		else
		{
			ShowRetryPanel();
			m_offerPanel.gameObject.SetActive(false);
		}
	}
	
	private void ShowRetryPanel()
	{
		m_retryPanelTransIn = LeanTween.move(m_retryPanel, m_retryPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutElastic).setOnComplete(NullRetryPanelAnimation);
		Game.UI.PlayWhooshSound();
	}

	private void OnBankCounted()
	{
		Game.UI.ResultsRetry();
	}
	
	public void OnClickedOffer()
	{
		if(Game.Offers.HasCurrentOffer() && !Game.Offers.IsCurrentOfferCompleted)
		{
			Game.Offers.AcceptCurrentOffer();

			// While an interstitial plays, both buttons are disabled and the re-enable timer
			// starts at zero for Update to count.
			if(Game.AdManager.IsShowingInterstitial())
			{
				m_offerButton.EnableButton(false);

				m_continueButtonShowAdReEnableOverride = 0.0f;
				m_continueButton.ButtonEnabled = false;
			}

			// For the revive-for-coins offer, continue stays disabled and the timer is set to -1
			// so Update cannot re-enable it.
			if (Game.Offers.GetCurrentOfferAccepted() != null && Game.Offers.GetCurrentOfferAccepted().Id == "reviveForCoins")
			{
				m_continueButton.ButtonEnabled = false;
				m_continueButtonShowAdReEnableOverride = -1.0f;
			}
		}
	}
	
	public void OnClickedRetry()
	{
		if(!m_clickedRetry)
		{
			ProtoAnalytics.FinishedSession(Game.Session.Score.Distance, Game.Inventory.SessionCoins, (int)Game.Session.SessionTime, Game.Instance.GetSelectedCharacter());

			m_clickedRetry = true;
			
			// The session coins are banked before TotalCoins is read, so the bank target includes
			// them. The session counter then counts down to 0 while the bank counts up, and
			// OnBankCounted fires when the bank finishes.
			Game.Inventory.ApplySessionCoins();
			
			m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);
			
			Game.Offers.DeclineCurrentOffer();
			
			if (Game.Offers.HasCurrentOffer())
			{
				m_offerButton.EnableButton(false);
			}
			
			if (m_coinsBank.NeedsToTally())
			{
				m_coinsSession.SetTargetValue(0);
				m_coinsSession.StartTally(Game.UI.CoinTallyProps);
				
				m_coinsBank.StartTally(Game.UI.CoinTallyProps, OnBankCounted);
			}
			else
			{
				OnBankCounted();
			}
			
			// Cancels any running slide-in so it cannot fight the slide-out below.
			if(m_retryPanelTransIn.NotNull())
			{
				m_retryPanelTransIn.cancel();
				NullRetryPanelAnimation();
			}
			
			LeanTween.move(m_retryPanel, m_retryPanelInitialPos - new Vector2(0.0f, 300f), 0.3f).setEase(LeanTweenType.easeInQuint);
			
			Game.UI.PlayWhooshOutSound();
		}
	}
	
	private void NullRetryPanelAnimation()
	{
		m_retryPanelTransIn = null;
	}
	
	private void OnOfferComplete(bool success, OfferManager.OfferBase currentOffer)
	{
		// The handler stays subscribed while the screen is hidden, so it acts only when the screen
		// is visible and the offer succeeded.
		if(gameObject.activeInHierarchy && success)
		{			
			m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
			if(m_coinsSession.NeedsToTally())
			{
				m_coinsSession.StartTally(Game.UI.CoinTallyProps);
			}
			
			m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);
			if(m_coinsBank.NeedsToTally())
			{
				m_coinsBank.StartTally(Game.UI.CoinPurchaseTiming);
			}
			
			if(Game.Offers.HasPriorOffer())
			{
				m_offerButton.EnableButton(true);
			}
			else
			{
				m_offerButton.EnableButton(false);
				
				// With no further offer, a second-chance reward counts its cost out of the bank,
				// slides the retry panel away, and then revives in OnReviveCostTallied.
				if(currentOffer != null && currentOffer.Reward == OfferManager.OfferRewardType.SECOND_CHANCE)
				{
					m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);
					m_coinsBank.StartTally(Game.UI.CoinSpendProps, OnReviveCostTallied);
					
					LeanTween.move(m_retryPanel, m_retryPanelInitialPos - new Vector2(0.0f, 300f), 0.3f).setEase(LeanTweenType.easeInQuint);
				}
			}
		}
	}
	
	private void OnReviveCostTallied()
	{
		Game.Session.RewardSecondChance();
		
		Game.UI.ResultsRevive();
		
		Sound.Play(m_soundRevive);
	}

	public void Update()
	{
		// E.g. an interstitial starts: the timer is set to 0 and the button disabled; the button
		// re-enables once the ad ends or after more than 10 seconds.
		if(m_continueButtonShowAdReEnableOverride >= 0.0f)
		{
			m_continueButtonShowAdReEnableOverride += Time.deltaTime;
		}

		if(m_continueButton.NotNull() && m_continueButton.gameObject.activeInHierarchy && m_continueButtonShowAdReEnableOverride >= 0.0f)
		{
			bool shouldEnableContinueButton = !Game.AdManager.IsShowingInterstitial() || m_continueButtonShowAdReEnableOverride > CONTINUE_BUTTON_REENABLE_TIMEOUT;

			m_continueButton.ButtonEnabled = shouldEnableContinueButton;
		}
	}
}
