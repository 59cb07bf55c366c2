/*
 * Runs the title screen: the coin counter, prize and character buttons, logos, hints and news
 * badge. OnHeadingToTitle prepares the coin values and the prize label, then marks the title
 * unsettled. Update then waits until the camera is within 1.4 of its start height and more than
 * 1.2 s have passed since level load, and calls OnTitleSettled. That call shows or locks buttons
 * by unlock state, starts glows and the coin tally, may spawn the player, and may open a rating or
 * notification prompt. Offer events subscribed in Awake refresh the coins after a successful offer
 * and the prize button when new prizes arrive.
 */
using HeavyDutyInspector;
using UnityEngine;
using UnityEngine.UI;


public class UITitle : UIScreen
{
    #region Data Members
    private const int FEEDBACK_INTERVAL = 50;
    /// <summary>
    /// Largest gap between the camera's height and its start position for the title to count as
    /// settled.
    /// </summary>
    private const float TITLE_SETTLE_THRESHOLD = 1.4f;
    //Serialized
    [SerializeField] private UIButton m_options;
    [SerializeField] private UIButton m_prizes;
    [SerializeField] private UIButton m_characters;
    [SerializeField] private UIButton m_purchases;    
    [SerializeField] private UITallyText m_coins;
    [SerializeField] private UIButtonFlash m_prizeGlow;    
    [SerializeField] private UIButtonFlash m_characterGlow;    
    [SerializeField] private Text m_version;
    [SerializeField] private Text m_levelNumber;
    [SerializeField] private GameObject m_buttons;
    [SerializeField] private Text m_newPrizes;
    [SerializeField] private GameObject m_newPrizesTimer;
    [SerializeField] private GameObject m_tutorial; // replaces the buttons.
    [SerializeField] private GameObject m_charactersDisabled;
    [SerializeField] private GameObject m_prizesDisabled;
    [SerializeField] private GameObject m_logoMain;
    [SerializeField] private GameObject m_logoPrizeWheel;
    [SerializeField] private GameObject m_newsNotification;

    [SerializeField]
    private UIArrows m_characterSelectArrows;
    [SerializeField]
    private UIArrows m_prizeWheelArrows;

    public UIArrows CharacterSelectArrows { get { return m_characterSelectArrows; } }
    public UIArrows PrizeWheelArrows { get { return m_prizeWheelArrows; } }

    [SerializeField]
    private GameObject m_pachinkoHint;

    public GameObject PachinkoHint
    {
        get { return m_pachinkoHint; }
    }

    [SerializeField]
    private Text m_characterName;

    public Text CharacterName
    {
        get { return m_characterName; }
    }

    [SerializeField]
    private string m_newPrizeEffect = "newPrizeEffect";
    [SerializeField]
    private string m_appearSound = "characterRollover";
    /// <summary>
    /// These previous-state flags make the prize glow start fresh only when it first becomes
    /// eligible, and loop on later refreshes.
    /// </summary>
    private bool m_hadFreePachinkoPrev = false;
    private bool m_canAffordPachinkoPrev = false;
    /// <summary>
    /// Starts true, so EnableButtons does nothing until DisableButtons has retracted the buttons
    /// once.
    /// </summary>
    private bool m_buttonsActivated = true;
    /// <summary>
    /// False from OnHeadingToTitle until OnTitleSettled; while false, Update keeps checking the
    /// camera.
    /// </summary>
    private bool m_titleSettled;
    private float m_newsCheckTimer = 1.0f;
    /// <summary>
    /// Set by SetCountUpCoins, used by the next SetTotalCoins and cleared in OnTitleSettled.
    /// </summary>
    private bool m_countUpCoins;

    #endregion

    #region Setup and Update
    void Awake()
    {
        Game.Offers.OnNewPrizes += OnNewPrizes;
        if (m_version.NotNull())
        {
            m_version.text = "v" + Application.version + " " + Game.Instance.Version;
        }
        // Seeded with the current state, so a player who can already afford it gets the looping
        // glow rather than the start glow.
        m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
        Game.Offers.OnOfferCompleted += OnOfferComplete;
        m_pachinkoHint.SetActive(false);
    }

    /// <summary>
    /// SetTargetValue with no start counts from the value shown. If auto tally already finished a
    /// small change, NeedsToTally is false and no purchase tally starts.
    /// </summary>
    private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        if (gameObject.activeInHierarchy && success)
        {
            m_coins.SetTargetValue(Game.Inventory.TotalCoins);
            if (m_coins.NeedsToTally())
            {
                m_coins.StartTally(Game.UI.CoinPurchaseTiming);
            }
        }
    }

    public bool IsTitleSettled()
    {
        return m_titleSettled;
    }

    public void SetCountUpCoins()
    {
        m_countUpCoins = true;
    }

    /// <summary>
    /// Must run on each return to the title so the settle work in Update runs again.
    /// </summary>
    public void OnHeadingToTitle()
    {
        SetTotalCoins();
        if (m_levelNumber.NotNull())
        {
            m_levelNumber.text = Game.Level.LevelProgress.ToString();
        }
        SetUpPrizesButtonPreSettle();
        if (m_newsNotification.NotNull())
        {
            m_newsNotification.SetActive(Game.Instance.News.IsNewNews());
        }
        m_titleSettled = false;
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Runs once per settle. The character button needs more than one unlocked character, and the
    /// locked placeholder shows only with exactly one; with none, both are hidden.
    /// </summary>
    void OnTitleSettled()
    {
        //Set up all the various 'when were all back on the title screen' stuff.. like images and stuffs;
        SetUpPrizesButton();
        m_characters.transform.parent.gameObject.SetActive(Game.Inventory.UnlockedCharacters.Count > 1);
        m_charactersDisabled.SetActive(Game.Inventory.UnlockedCharacters.Count == 1);
        bool prizesUnlocked = Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel");
        m_prizes.transform.parent.gameObject.SetActive(prizesUnlocked);
        m_prizesDisabled.SetActive(!prizesUnlocked);


        // The notification request is only considered when the pachinko hint is not showing, so
        // the two never appear together.
        if (prizesUnlocked && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"))
        {
            m_pachinkoHint.SetActive(true); // Only hide this when the tutorial is complete (currently done in  SyncToPrizeWheel())
        }
        else
        {
            m_pachinkoHint.SetActive(false);
            if (NeedsNotificationsRequest())
            {
                ShowNotificationsRequest();
            }
        }
      
        // The character glow hint is checked after a 0.2 s delay.
        LeanTween.delayedCall(0.2f, m_characterGlow.CheckHint);

        // The tally prepared by SetTotalCoins only starts once the title has settled.
        if (m_coins.NeedsToTally())
        {
            m_coins.StartTally(Game.UI.CoinTallyProps);
        }
        if (Game.Player.IsNullOrDespawned())
        {
            Game.Session.SpawnPlayerForStartGame();
        }
        // The rating prompt needs no open dialog and a player who is attached and not grabbed,
        // besides the saved status and the time check.
        if (Game.UI.Dialog.IsShowingDialog() == false && Game.Player.NotNull() && Game.Player.IsAttached && !Game.Player.IsGrabbed)
        {
            // be careful about increasing this because the user might not be forced to close any dialog
            if (Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS) == 3 && NativeUtils.IsTimeForRateUs()) //we've been persuaded to rate us on the ios store
            {
                NativeUtils.ShowRateAppDialog(Game.Instance.RateUsStrings);
            }
        }

        // The scoreboard appears only once at least one session has been recorded.
        if (Game.Stats.GetStatPersistent("sessions") > 0)
        {
            Game.UI.Scoreboard.Show();
        }

        //if for any reason we are showing title, we should not show Prizewheel
        //this is because the Close Dialog closes everything. (including prizewheel)
        if (IsShowing() && !Game.Session.PrizeWheelMode && Game.UI.PrizeWheel.gameObject.activeSelf)
        {
            Game.UI.PrizeWheel.gameObject.SetActive(false);
        }

        SetCharacterName(); //might as well
        m_countUpCoins = false;
        m_titleSettled = true;
        // m_titleSettled was set just above because EnableButtons checks it. Buttons come out only
        // when no player is being grabbed.
        if (Game.Player.IsNull() || !Game.Player.IsGrabbed)
        {
            EnableButtons();
        }
    }

    void OnPressedFeedback(UIDialog.ButtonPressed button)
    {
        if (button == UIDialog.ButtonPressed.BUTTON_0)
        {
            Game.OpenFeedbackPage();
        }
    }

   
    void Update()
    { 
        if (!m_titleSettled)
        {
            // For example, a camera 1.0 above its start after 2 s settles the title; one 2.0 above
            // keeps waiting.
            if (Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < TITLE_SETTLE_THRESHOLD && Time.timeSinceLevelLoad > 1.2f)
            {
                OnTitleSettled();
            }
        }

        m_newsCheckTimer -= Time.deltaTime;
        // The news badge is checked about once per second, not every frame.
        if (m_newsCheckTimer < 0.0f && m_newsNotification.NotNull())
        {
            m_newsCheckTimer = 1.0f;
            m_newsNotification.SetActive(Game.Instance.News.IsNewNews());
        }
    }

    #endregion

    #region Private Functions
    void SetCharacterName()
    {
        if(Game.Player != null)
        {
            m_characterName.gameObject.SetActive(true);
            m_characterName.SetLocalisionTerm(Game.Player.Template.DisplayName);
        }
    }

    /// <summary>
    /// Counting up goes from the previous total to the current one. Otherwise start and target are
    /// equal, so the total is shown directly and NeedsToTally stays false.
    /// </summary>
    void SetTotalCoins()
    {
        if (m_countUpCoins)
        {
            m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
        }
        else
        {
            m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
        }
    }

    /// <summary>
    /// Buttons come out only after settling, after the main tutorial is registered, and only if
    /// they are currently retracted.
    /// </summary>
    public void EnableButtons()
    {
        if (m_titleSettled) //otherwise we will activate them on OnTitleSettle
        {
            if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial") && !m_buttonsActivated)
            {
                //activate buttons
                m_options.ProtrudeButton();
                m_prizes.ProtrudeButton();
                m_characters.ProtrudeButton();
                m_purchases.ProtrudeButton();
                Sound.Play("uiButtonClick");
                m_buttonsActivated = true;
            }
        }
    }

    /// <summary>
    /// Unlike EnableButtons, this does not need the title to be settled.
    /// </summary>
    public void DisableButtons(bool withSound = true)
    {
        if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial") && m_buttonsActivated)
        {
            m_options.RetractButton();
            m_prizes.RetractButton();
            m_characters.RetractButton();
            m_purchases.RetractButton();
            if (withSound)
            {
                Sound.Play("uiButtonDown");
            }
            m_buttonsActivated = false;
        }
    }

    /// <summary>
    /// Runs only while the screen is active; the particle is placed 0.42 below the prize button.
    /// </summary>
    void OnNewPrizes()
    {
        if (gameObject.activeInHierarchy)
        {
            //get ya'self a new prize.
            SetUpPrizesButtonPreSettle();
            SetUpPrizesButton();
            Game.Entities.SpawnParticle(m_newPrizeEffect, new Vector3(m_prizes.transform.position.x, m_prizes.transform.position.y - 0.42f, 0.0f));
            Sound.Play(m_appearSound);
        }
    }

    /// <summary>
    /// The "new prize in" label shows only when no prizes are available and not all prizes have
    /// been won.
    /// </summary>
    void SetUpPrizesButtonPreSettle()
    {
        bool prizesAvailable = Game.Offers.NumPrizesAvailable > 0;
        if (prizesAvailable)
        {
            m_newPrizes.gameObject.SetActive(false);
        }
        else
        {
            if (!Game.Inventory.AllPrizesWon())
            {
                m_newPrizes.SetLocalisionTerm("GAME/NEW_PRIZE_IN");
                m_newPrizes.gameObject.SetActive(true);
            }
            else
            {
                m_newPrizes.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An inactive screen returns early and leaves the previous-state flags unchanged. A free
    /// pachinko takes priority over an affordable one.
    /// </summary>
    void SetUpPrizesButton()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (Game.Offers.HasFreePachinko)
        {
            ShowAttractGlow();
            {
                if (!m_hadFreePachinkoPrev)
                {
                    m_prizeGlow.StartGlow();
                }
                else
                {
                    m_prizeGlow.LoopGlow();
                }
            }
        }
        else if (Game.Offers.CanAffordPachinko() && Game.Offers.NumPrizesAvailable > 0)
        {
            ShowAttractGlow();
            {
                if (!m_canAffordPachinkoPrev)
                {
                    m_prizeGlow.StartGlow();
                }
                else 
                {
                    m_prizeGlow.LoopGlow();
                }
                // Refreshed on this branch and cleared once the glow hides, so eligibility that
                // returns restarts the glow.
                m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
            }
        }
        else
        {
            HideAttractGlow();
            m_canAffordPachinkoPrev = false;
        }

        // Stored on every pass so the next call can tell whether a free pachinko just appeared.
        m_hadFreePachinkoPrev = Game.Offers.HasFreePachinko;
    }

    public void ShowTutorial(bool show = true)
    {
        m_tutorial.SetActive(show);
        m_buttons.SetActive(!show);
    }

    private void ShowAttractGlow()
    {
        if (m_prizeGlow != null)
        {
            m_prizeGlow.gameObject.SetActive(true);
        }
    }

    private void HideAttractGlow()
    {
        if (m_prizeGlow != null)
        {
            m_prizeGlow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The prize wheel arrows fade only when leaving prize wheel mode.
    /// </summary>
    internal void SetPrizeWheelMode(bool prizeWheel)
    {
        m_logoMain.SetActive(!prizeWheel);
        m_logoPrizeWheel.SetActive(prizeWheel);
        if(!prizeWheel)
        {
            m_prizeWheelArrows.FadeOut();
        }
    }

    /// <summary>
    /// Asks only if the player has never been asked and has at least 2 lucky sessions.
    /// </summary>
    private bool NeedsNotificationsRequest()
    {
        return Game.Save.GetNotificationState() == GameSave.NotificationState.UNREQUESTED
          && Game.Stats.GetStatPersistent("luckySessions") >= 2;
    }

    private void ShowNotificationsRequest()
    {
        Game.UI.Dialog.ShowDialog(
          "GAME/NOTIFICATION_REQ_TITLE", "GAME/NOTIFICATION_REQ_MSG"
          , OnNotificationRequestDialogContinue
          , "GAME/NOTIFICATION_REQ_OK", "GAME/NOTIFICATION_REQ_NO"
          , null
          , UIDialog.LocaliseFlags.ALL
          );
    }

    private void OnNotificationRequestDialogContinue(UIDialog.ButtonPressed button)
    {
        SetNotificationPrefs(button);
    }

    /// <summary>
    /// BUTTON_0 accepts. Any other button sets a declined state, and since
    /// NeedsNotificationsRequest needs UNREQUESTED, the prompt never appears again.
    /// </summary>
    private static void SetNotificationPrefs(UIDialog.ButtonPressed button)
    {
        if (button == UIDialog.ButtonPressed.BUTTON_0)
        {
            Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
            Game.Offers.RegisterForNotifications();
            ProtoAnalytics.NotificationPromptResult(true);
        }
        else
        {
            Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_NEVER_REQUESTED);
            ProtoAnalytics.NotificationPromptResult(false);
        }
    }
    #endregion
}
