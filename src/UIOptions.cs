/*
 * Drives the options screen. Each time the screen is enabled it loads the current music,
 * sound-effect and notification settings into sliders that act as on/off toggles, sets up the
 * platform icon and fills in the news text. Its public handlers write the user's changes back to
 * the music manager, the sound system and the save data, or they open links, leaderboards and
 * other screens. While OnEnable runs, m_enabling is true, so slider values set from code are not
 * treated as user choices by OnChangeNotifications.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class UIOptions : UIScreen
{
	#region Properties
	[SerializeField] private Slider m_musicToggle;
	[SerializeField] private Slider m_sfxToggle;
	[SerializeField] private Slider m_notificationsToggle;
    [SerializeField] private GameObject m_notificationsButtonContainer;
    [SerializeField] private Text m_newsText;
    [SerializeField] private GameObject m_newsButtonContainer;
    [SerializeField] private GameObject m_platformButton;
    [SerializeField] private Image m_platformIcon;
    [SerializeField] private Sprite m_gameCenterIcon;
    [SerializeField] private Sprite m_googlePlayIcon;
    /// <summary>
    /// True only for the length of OnEnable. Setting a Slider's value from code raises its change
    /// event, and this flag lets OnChangeNotifications ignore those calls.
    /// </summary>
    private bool m_enabling;
    #endregion
	
	#region Button Handling

    public void OnEnable()
    {
        m_enabling = true;

        bool musicEnabled = Game.MusicManager.MusicEnabled;
        bool sfxEnabled = Sound.IsSFXEnabled();
        // A slider value of 1 means on and 0 means off. The change handlers read it back with a
        // "greater than zero" test.
        m_musicToggle.value = (musicEnabled) ? 1 : 0;
        m_sfxToggle.value = (sfxEnabled) ? 1 : 0;
        
		// The notifications row is shown only when the offers system supports notifications and
		// the saved state is not UNSUPPORTED. Otherwise it is hidden.
		if (Game.Offers.SupportsNotifications())
		{
            if (Game.Save.GetNotificationState() == GameSave.NotificationState.UNSUPPORTED)
            {
                m_notificationsButtonContainer.gameObject.SetActive(false);
            }
            else
            {
                m_notificationsButtonContainer.gameObject.SetActive(true);
    			// Only the ACCEPTED state shows as on. Every other saved state shows the toggle as
    			// off.
    			bool notificationsEnabled = (Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED);
    			m_notificationsToggle.value = (notificationsEnabled) ? 1 : 0;
            }
		}
		else
		{
			m_notificationsButtonContainer.gameObject.SetActive(false);
		}

        SetUpPlatformButton();
        SetUpNews();

        m_enabling = false;
    }

    /// <summary>
    /// The news text is replaced only when there is non-empty news, so empty news leaves the
    /// previous text in place. The link button appears only when a URL exists. Acknowledge is
    /// called every time the screen opens, whether or not anything was shown.
    /// </summary>
    private void SetUpNews()
    {
        NewsClient news = Game.Instance.News;

        if (m_newsText.NotNull() && news.GetNews().NotNullOrEmpty())
        {
            m_newsText.text = news.GetNews();
        }

        if (m_newsButtonContainer.NotNull())
        {
            m_newsButtonContainer.SetActive(news.GetUrl().NotNullOrEmpty());
        }

        news.Acknowledge();
    }

    private void SetUpPlatformButton()
    {
        // On Android and iPhone the icon is swapped and the button is left as it is. On any other
        // platform the button is hidden and the icon is not touched.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                m_platformIcon.sprite = m_googlePlayIcon;
                break;
            case RuntimePlatform.IPhonePlayer:
                m_platformIcon.sprite = m_gameCenterIcon;
                break;
            default:
                m_platformButton.SetActive(false);
                break;
        }
    }
	
	public void OnClickedNews()
    {
        NewsClient news = Game.Instance.News;

        // Does nothing when the news has no URL. Otherwise it passes the fallback URL along with
        // the main one.
        if (news.GetUrl().NotNullOrEmpty())
        {
            NativeUtils.OpenUrl(news.GetUrl(), news.GetUrlFallback());
        }
    }
	
	public void ShowLeaderboards()
    {
        // When not logged in, the first press only starts login. The leaderboard UI opens on a
        // later press, once logged in.
        if (!Game.GameServices.IsLoggedIn())
        {
            Game.GameServices.LogIn();
        }
        else
        {
            Game.GameServices.ShowNativeLeaderboardUI();    
        }
    }
	
	public void LeaveFeedback()
    {
        Game.OpenFeedbackPage();
    }
	
	public void OnChangeMusic()
	{
		// The cast truncates the float. A fractional value such as 0.7 becomes 0 and turns music
		// off, while OnChangeNotifications compares the raw float with zero.
		int val = (int) m_musicToggle.value;
		Game.MusicManager.MusicEnabled = (val > 0);
		Sound.Play("uiButtonDown");
	}
	
	public void OnChangeSFX()
	{
		int val = (int) m_sfxToggle.value;
		Sound.SetSFXEnabled(val > 0);
		Sound.Play("uiButtonDown");
	}
	
	public void OnChangeNotifications()
	{
        // Skips the change events raised while OnEnable sets the slider.
        if(!m_enabling)
		{
            bool enable = m_notificationsToggle.value > 0;
            GameSave.NotificationState currentState = Game.Save.GetNotificationState();

            // Turning on from any state other than ACCEPTED saves ACCEPTED first. If the OS
            // permission is still missing, a state of DECLINED_NEVER_REQUESTED triggers a
            // registration request, and any other earlier state shows a how-to dialog instead.
            if(enable && currentState != GameSave.NotificationState.ACCEPTED)
            {
                Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);

                if (!Game.Offers.NotificationPermissionsGranted())
                {
                    if (currentState == GameSave.NotificationState.DECLINED_NEVER_REQUESTED)
                    {
                        Game.Offers.RegisterForNotifications();
                    }
                    else
                    {
                        Game.UI.Dialog.ShowDialogOk(
                            "UI/HOW_TO_NOTIFICATIONS_TITLE",
                            "UI/HOW_TO_NOTIFICATIONS_MSG_ANDROID",
                            null, UIDialog.LocaliseFlags.ALL);
                    }
                }

                Sound.Play("uiButtonDown", 1);
            }
            else if(!enable && currentState == GameSave.NotificationState.ACCEPTED)
            {
                Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_NEVER_REQUESTED);
                Sound.Play("uiButtonDown", 1);
            }
        }
	}
	
	public void OnClickPrivacy()
	{
        // Opens the fixed privacy page with no fallback URL.
        NativeUtils.OpenUrl("http://studio.example/legal/privacy.html", null);
	}
	
	public void OnClickCredits()
	{
        Game.UI.SwitchScreen(this, Game.UI.Credits);
	}
	
	public void OnClickLanguageSelect()
	{
        Game.UI.SwitchScreen(this, Game.UI.LanguageSelect);
	}
	#endregion
}
