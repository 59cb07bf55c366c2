/*
 * Runs the pachinko screen around a round that is played elsewhere. The play button buys a round,
 * or, when no prizes are available but some are still unwon, buys a "hurry" that restocks the
 * prizes. Starting a round retracts the buttons, fades the dark overlay to clear, animates the
 * coin spend and then starts the session. ShowResults, StartDrumroll, StopDrumroll and
 * PlayLoseSounds are public entry points for presenting the outcome. OnContinue and
 * OnEquipCharacter move the session coins into the total, report analytics and apply the coins.
 * Continuing then resets the session, brings back the controls and overlay, and rebuilds the play
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DarkTonic.MasterAudio;

public class UIPachinko : UIScreen
{
	#region Properties
	[SerializeField] private UIButton m_backButton;
	[SerializeField] private UIButton m_playButton;
	[SerializeField] private GameObject m_playButtonContainer;
	[SerializeField] private GameObject m_playHint;
	[SerializeField] private Text m_playButtonText;
	
	[SerializeField] private GameObject m_pachinkoForeground;
	
	[SerializeField] private UITallyText m_coinsSession;
	[SerializeField] private UITallyText m_totalCoins;
	[SerializeField] private GameObject m_equipButton;

	[SerializeField] private Text m_pachinkoCost;
	[SerializeField] private Text m_noPrizesLeft;
	
	[SerializeField] private RectTransform m_controls;
	[SerializeField] private RectTransform m_continue;
	
	[SerializeField] private GameObject m_prizeWindow;
	[SerializeField] private GameObject m_shareButton;
	/// <summary>
	/// Captured in Awake, before any tween moves the panel. Used as the slide start point and as
	/// the reset position.
	/// </summary>
	private Vector2 m_resultsPanelInitialPos;
	private Vector2 m_controlsInitialPos;
	/// <summary>
	/// Holds the fade back to white started by PachinkoResultsFinish, so that starting a new round
	/// can cancel it before fading to clear.
	/// </summary>
	private LTDescr m_darknessFade;
	[SerializeField] private RectTransform m_darkness;
	
	[SoundGroup]
	public string m_soundInsufficientFunds = "uiGank";
	[SoundGroup]
	[SerializeField] private string m_soundStart = "uiPachinkoStart";
	[SerializeField, SoundGroup] private string m_soundHurryPachinko = "pachinkoWin";
	[SerializeField, SoundGroup] private string m_soundWin = "pachinkoWin";
	/// <summary>
	/// The handle of the drum-roll sound, kept so StopDrumroll can stop the variation that is
	/// playing.
	/// </summary>
	private PlaySoundResult m_drumroll;
	
	[SerializeField] private GameObject m_newPrizes;
	[SerializeField] private GameObject m_finalPrizes;
	[SerializeField] private RectTransform m_resultsPanel;
	[SerializeField] private Text m_resultText;
	[SerializeField] private Text m_resultCharacterText;
	[SerializeField] private GameObject m_sessionCoinsHolder;
	
    [SerializeField] private RectTransform m_characterRender;
    [SerializeField] private RectTransform m_characterShines;
    [SerializeField] private GameObject m_retakeIcon;

	/// <summary>
	/// Y positions for the continue button: lower when a prize was won (to make room for the prize
	/// window) and higher on a loss.
	/// </summary>
	private float m_continueWinPos = -512f;
	private float m_continueLosePos = -110f;
    /// <summary>
    /// Set by SetUpPlayButton and read by OnClickPlay to choose between buying a hurry and buying a
    /// round.
    /// </summary>
    private bool m_playButtonIsHurry;
	#endregion
	
	#region Button Protruding
	/// <summary>
	/// The positions must be recorded before any tween moves these transforms, because later code
	/// moves them back to these values.
	/// </summary>
	private void Awake()
	{
		m_controlsInitialPos = m_controls.anchoredPosition;
		m_resultsPanelInitialPos = m_resultsPanel.anchoredPosition;
		
		Game.Offers.OnNewPrizes += OnNewPrizes;
        Game.Offers.OnOfferCompleted += OnOfferComplete;
	}

    /// <summary>
    /// Reacts only to successful offers while the screen is active. It retargets the total-coins
    /// counter and animates it only when NeedsToTally says a change is pending.
    /// </summary>
    private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        if (gameObject.activeInHierarchy && success)
        {
            m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);
            if (m_totalCoins.NeedsToTally())
            {
                m_totalCoins.StartTally(Game.UI.CoinTallyProps);
            }
        }
    }

    /// <summary>
    /// Refreshes the prize banners only if the new-prizes banner is showing. The play button is
    /// always rebuilt, because its mode depends on prize availability.
    /// </summary>
    private void OnNewPrizes()
    {
        if(gameObject.activeInHierarchy)
		{
            if (m_newPrizes.activeInHierarchy)
            {
                ShowPrizeTimer();
            }
			SetUpPlayButton();
		}
    }

    public override void Hide()
    {
        // Also hides the shared prize render, which ShowResults may have shown.
        base.Hide();
        Game.UI.PrizeRender.Hide();
    }

    public override void Show()
    {
        base.Show();
    }
	
	public void OnEnable()
	{
        // Resets the overlay to white, since a round fades it to clear.
        m_darkness.GetComponent<Image>().color = Color.white;
        m_pachinkoForeground.SetActive(true);
		m_controls.gameObject.SetActive(true);
		m_controls.anchoredPosition = m_controlsInitialPos;
		// Passes the total as both values, so the counter starts at the current total instead of
		// animating from an old value.
		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
		SetPachinkoCost();
		
		m_backButton.ProtrudeButton();
		m_playButton.ProtrudeButton();
		SetHeadingVisible(false);
		m_characterShines.gameObject.SetActive(false);
		this.HideResultsPanel();
		this.m_sessionCoinsHolder.SetActive(false);
		
		SetUpPlayButton();
        ShowPrizeTimer();
        ShowRetakeIcon(false);
		
		// The play hint appears until the first press of play registers the "seenPachinko" event.
		if(!Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"))
        {
			m_playHint.SetActive(true);
			Game.UI.Title.PachinkoHint.SetActive(false);
		}
	}
	
	/// <summary>
	/// Chooses one of three states. If prizes are available, the button shows PLAY with the normal
	/// cost. If every prize has been won, only the "no prizes left" label shows and the button
	/// container stays hidden. Otherwise the button shows HURRY_PRIZES with the hurry cost.
	/// Interactable is reset here because a hurry purchase disables the button.
	/// </summary>
	private void SetUpPlayButton()
	{
        m_playButton.GetComponent<UIButton>().interactable = true;
		
		m_noPrizesLeft.gameObject.SetActive(false);
		m_playButtonContainer.SetActive(false);

        if (Game.Offers.IsPrizesAvailable)
        {
            m_playButtonText.SetLocalisionTerm("GAME/PLAY");
            // This overwrites the cost that SetPachinkoCost wrote earlier in OnEnable. In hurry
            // mode, the hurry cost set below is the one that stays.
            m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString();
            m_playButtonIsHurry = false;
            m_playButtonContainer.SetActive(true);
        }
        else if (Game.Inventory.AllPrizesWon())
        {
            m_noPrizesLeft.gameObject.SetActive(true);
        }
        else
        {
            m_playButtonText.SetLocalisionTerm("GAME/HURRY_PRIZES");
            m_pachinkoCost.text = Game.Offers.PachinkoHurryCost.ToString();
            m_playButtonIsHurry = true;
            m_playButtonContainer.SetActive(true);
        }
	}
	
	/// <summary>
	/// Showing the heading hides both prize banners. Hiding it also hides the character name and
	/// lets ShowPrizeTimer choose the banner again.
	/// </summary>
	private void SetHeadingVisible(bool showHeading = true)
	{
		m_resultText.gameObject.SetActive(showHeading);
		
		if(showHeading)
		{
			m_newPrizes.SetActive(false);
			m_finalPrizes.SetActive(false);
		}
		else
		{
			if(m_resultCharacterText.NotNull())
			{
				m_resultCharacterText.gameObject.SetActive(false);
			}
			
			ShowPrizeTimer();
		}
	}
	
	/// <summary>
	/// When prizes are not final, the new-prizes banner shows. When they are final, the final
	/// banner shows only while some prize is still unwon, so if all are won both banners are
	/// hidden.
	/// </summary>
	private void ShowPrizeTimer()
	{
		bool isfinal = Game.Offers.IsFinalPrizes();
		
		m_finalPrizes.SetActive(isfinal && !Game.Inventory.AllPrizesWon());
		m_newPrizes.SetActive(!isfinal);
	}
	
	private void SetPachinkoCost()
	{
		m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString();
	}
	
	public void OnDisable()
	{
        m_pachinkoForeground.SetActive(false);
	}

    public void OnClickPlay()
    {
        // Registered on any press, including presses that fail for lack of funds.
        Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenPachinko");
        m_playHint.SetActive(false);

        if (m_playButtonIsHurry)
        {
            // Pay for card replenish
            if (Game.Offers.CanAffordPachinkoHurry())
            {
                Game.Offers.BuyHurryNewPrizes();
                // Animates the total down from the coins held before the purchase to the new
                // balance.
                m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);

                if (m_totalCoins.NeedsToTally())
                {
                    m_totalCoins.StartTally(Game.UI.CoinSpendProps);
                }

                // Blocks repeat presses until SetUpPlayButton runs 0.1 seconds later. That call
                // enables the button again and may switch it back to play mode once prizes are
                // restocked.
                m_playButton.GetComponent<UIButton>().interactable = false;
                Sound.Play(m_soundHurryPachinko);

                LeanTween.delayedCall(0.1f, SetUpPlayButton);
            }
            else
            {
                Game.UI.ShowPurchases();
                Sound.Play(m_soundInsufficientFunds);
            }
        }
        else
        {
            if(Game.Offers.CanAffordPachinko())
            {
                // Start Pachinko
                m_backButton.RetractButton();
                m_playButton.RetractButton();

                Game.Offers.BuyPachinko();

                // Cancels any fade back to white still pending from PachinkoResultsFinish, so it
                // cannot override the fade to clear.
                if (m_darknessFade != null)
                {
                    m_darknessFade.cancel();
                }

                LeanTween.color(m_darkness, Color.clear, 0.25f);

                m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);

                if (m_totalCoins.NeedsToTally())
                {
                    // The session starts as the completion callback of the spend animation. When
                    // no animation is needed, it starts immediately.
                    m_totalCoins.StartTally(Game.UI.CoinSpendProps, Game.Session.StartSessionPachinko);
                }
                else
                {
                    Game.Session.StartSessionPachinko();
                }

                // The controls stay visible for 2 seconds while the buttons retract, then they are
                // deactivated.
                LeanTween.delayedCall(2f, HideControls);

                Game.MusicManager.StopMusic();
                Sound.Play(m_soundStart);
            }
            else
            {
                Game.UI.ShowPurchases();
                Sound.Play(m_soundInsufficientFunds);
            }
        }
    }
	
	private void HideControls()
	{
		m_controls.gameObject.SetActive(false);
	}
	
	private void OnEquipCharacterComplete()
	{
        Game.UI.PachinkoBack();
	}
	#endregion
	
	#region Prize Show
	/// <summary>
	/// Builds the results panel. The total counter is aimed at total plus session coins, starting
	/// from the current total. The session counter starts at the session coins and is aimed at 0.
	/// For example, with 500 held and 120 won, the display goes 500→620 and 120→0 once TallyCoins
	/// starts the animations.
	/// </summary>
	internal void ShowResults()
	{
		SetHeadingVisible(true);
		
		m_resultsPanel.gameObject.SetActive(true);
        m_resultsPanel.anchoredPosition = m_resultsPanelInitialPos;

		m_sessionCoinsHolder.SetActive(true);
		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins + Game.Inventory.SessionCoins, Game.Inventory.TotalCoins);
		m_coinsSession.SetTargetValue(0, Game.Inventory.SessionCoins);
		
		if(m_resultCharacterText.NotNull())
		{
			m_resultCharacterText.gameObject.SetActive(false);
		}
		
		if (m_equipButton)
		{
			m_equipButton.SetActive(Game.Offers.RecentPrizeUnlock != null);
		}
		
		// On a win, the prize character drops in after 1 second and its shine effect appears after
		// 1.25 seconds. The continue button moves to the lower win position. On a loss, the
		// character, shines, prize window, share and equip buttons are all hidden.
		if (Game.Offers.RecentPrizeUnlock != null)
		{
            Game.UI.PrizeRender.Show();
            LeanTween.delayedCall(1f, DropCharacter);
			
			if (m_resultText.NotNull())
			{
                m_resultText.SetLocalisionTerm("GAME/YOU_WON");
                m_resultText.alignment = TextAnchor.MiddleCenter;
			}
			
			if (m_resultCharacterText.NotNull())
			{
				CharacterTemplate character = Game.Entities.GetTemplate<CharacterTemplate>("character", Game.Offers.RecentPrizeUnlock);
				
				if (character.NotNull())
				{
                    m_resultCharacterText.SetLocalisionTerm(character.DisplayName);
				}
			}
			
			if (m_characterRender.NotNull())
			{
				m_characterRender.gameObject.SetActive(true);
			}
			
			if (m_characterShines.NotNull())
			{
				m_characterShines.gameObject.SetActive(false);
				LeanTween.delayedCall(1.25f, ShowCharacterEffects);
			}
			
			Sound.Play("pachinkoRollUp");
			
			m_continue.anchoredPosition = new Vector2(m_continue.anchoredPosition.x, m_continueWinPos);
			
			m_prizeWindow.SetActive(true);
			m_shareButton.SetActive(true);
			m_equipButton.SetActive(true);
		}
		else
		{
			if (m_resultText.NotNull())
			{
                m_resultText.SetLocalisionTerm("GAME/BAD_LUCK");
                m_resultText.alignment = TextAnchor.MiddleCenter;
			}
			
			if (m_characterRender.NotNull())
			{
				m_characterRender.gameObject.SetActive(false);
			}
			
			if (m_characterShines.NotNull())
			{
				m_characterShines.gameObject.SetActive(false);
			}
			
			m_continue.anchoredPosition = new Vector2(m_continue.anchoredPosition.x, m_continueLosePos);
			
			m_prizeWindow.SetActive(false);
			m_shareButton.SetActive(false);
			m_equipButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Scales the shines from 0 to full size with an elastic ease over 0.8 seconds. It restarts the
	/// music 2 seconds later, because starting a round stopped it.
	/// </summary>
	private void ShowCharacterEffects()
	{
		Sound.Play(m_soundWin);
		m_characterShines.gameObject.SetActive(true);
		m_characterShines.transform.SetLocalScale(0);
        LeanTween.scale(m_characterShines.gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic);
		LeanTween.delayedCall(2, RestartMusic);
	}

    private void RestartMusic()
    {
        Game.MusicManager.PlayMusic("songPachinko");
    }
	
	/// <summary>
	/// Equips the unlocked character (if any), then animates the coins and returns from the
	/// pachinko screen when the animation finishes.
	/// </summary>
	public void OnEquipCharacter()
	{
        Game.UI.PhotoDialog.Hide();

        if (Game.Offers.RecentPrizeUnlock != null)
        {
            Game.Instance.SetSelectedCharacter(Game.Offers.RecentPrizeUnlock);
        }

        TallyCoins(OnEquipCharacterComplete);
	}
	
	/// <summary>
	/// Aims the total at total plus session coins. When an animation is needed, both counters
	/// animate, and the callback is attached only to the total counter's animation. When none is
	/// needed, the callback runs at once, before the analytics call and ApplySessionCoins below.
	/// The target is read before ApplySessionCoins adds the session coins into the inventory.
	/// </summary>
	private void TallyCoins(System.Action onComplete)
	{
        m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins + Game.Inventory.SessionCoins, Game.Inventory.TotalCoins);

        if (m_totalCoins.NeedsToTally())
        {
            m_coinsSession.StartTally(Game.UI.CoinTallyProps);
            m_totalCoins.StartTally(Game.UI.CoinTallyProps, onComplete);
        }
        else
        {
            onComplete();
        }

        ProtoAnalytics.FinishedPachinko(Game.Inventory.SessionCoins, (int)Game.Session.SessionTime, Game.Offers.RecentPrizeUnlock != null, Game.Offers.NumPrizesAvailable);
        Game.Inventory.ApplySessionCoins();
	}
	
	public void OnContinue()
	{
        Game.UI.PhotoDialog.Hide();
        ShowRetakeIcon(false);

        // Slides the results panel 700 units down over 0.5 seconds and deactivates it when the
        // slide ends.
        LeanTween.move(m_resultsPanel, new Vector2(m_resultsPanelInitialPos.x, m_resultsPanelInitialPos.y - 700f), 0.5f)
            .setEase(LeanTweenType.easeInQuint)
            .setOnComplete(HideResultsPanel);

        m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);

        TallyCoins(PackinkoResultsFinish);

        Game.UI.PlayWhooshOutSound();
	}

    public void ShowRetakeIcon(bool visible = true)
    {
        m_retakeIcon.SetActive(visible);
    }
	
	/// <summary>
	/// Resets the session and restores the heading and buttons. The controls bounce back after 0.35
	/// seconds. The overlay fades back to white after a 0.5-second delay, and that tween is kept in
	/// m_darknessFade so the next round can cancel it.
	/// </summary>
	private void PackinkoResultsFinish()
	{
        Game.Session.InitSessionPachinko();
		SetPachinkoCost();
		SetHeadingVisible(false);
		m_backButton.ProtrudeButton();
		m_playButton.ProtrudeButton();

        LeanTween.delayedCall(0.35f, ShowControls);
        m_darknessFade = LeanTween.color(m_darkness, Color.white, 0.5f).setDelay(0.5f);
		SetUpPlayButton();
	}

    private void ShowControls()
    {
        m_controls.gameObject.SetActive(true);
        // Starts the controls 300 units below their resting place, then bounces them up to it.
        m_controls.anchoredPosition = new Vector2(m_controlsInitialPos.x, m_controlsInitialPos.y - 300f);

        LeanTween.move(m_controls, m_controlsInitialPos, 0.5f)
            .setEase(LeanTweenType.easeOutBounce);

        LeanTween.delayedCall(0.1f, Game.UI.PlayBounceSound);
    }
	
	private void HideResultsPanel()
	{
		m_resultsPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the character name and aligns the heading to the right, next to it, then drops the
	/// unlocked character into the prize render.
	/// </summary>
	public void DropCharacter()
	{
		if(m_resultCharacterText.NotNull())
		{
			m_resultCharacterText.gameObject.SetActive(true);
			m_resultText.alignment = TextAnchor.MiddleRight;
		}

        Game.UI.PrizeRender.Drop(Game.Offers.RecentPrizeUnlock);
	}
	
	public void StartDrumroll()
	{
		m_drumroll = Sound.Play("pachinkoRoll");
	}

    public void PlayLoseSounds()
    {
        Sound.Play("uiPachinkoNoPrize");
        LeanTween.delayedCall(1, RestartMusic);
    }
	
	public void StopDrumroll()
	{
		// Does nothing if no drum roll was started. The handle is not cleared afterwards.
		if(m_drumroll != null)
		{
			m_drumroll.ActingVariation.Stop();
		}
	}

    public void OnClickedShareButton()
    {
        Game.UI.DoPhotoFlash();
        Game.UI.PrizeRender.OnTakePhoto();

        StringBuilder textToShare = new StringBuilder(128);
        string formatText = StringTable.Localise("GAME/SHARE_CHARACTER_MSG");

        // The share message is filled only when the localised format string is non-empty and the
        // render holds a character. Otherwise an empty string is shared.
        if (formatText.NotNullOrEmpty() && Game.UI.PrizeRender.Character.NotNull())
        {
            textToShare.AppendFormat(formatText, StringTable.Localise(Game.UI.PrizeRender.Character.Template.DisplayName).ToTitleCase());
        }

        Game.UI.PhotoDialog.Show(Game.UI.PrizeRender.TakeScreenie(), textToShare.ToString());

        ShowRetakeIcon();
    }
	#endregion
}
