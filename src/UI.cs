/*
 * Central UI controller holding references to every screen and shared UI asset and exposing them
 * through read-only properties. Init points the canvases at the game camera, shows the title,
 * spawns the prize render and fades in from white. Each frame, Update hides or shows the title
 * based on the player's height and quits on the back button, while LateUpdate recomputes whether
 * any game-blocking UI is active. Screen changes go through SwitchScreen, which flashes the fader
 * and swaps screens at the flash peak; follow-up actions are delayed by the same m_flashTime so
 * they happen behind the white.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class UI : MonoBehaviour 
{
	//// CONSTS ////
	private const string SOUND_UI_FADER = "uiMenuFader";
	
	//// SERIALIZED FIELDS ////
	
	[SerializeField] private Canvas 	m_backgroundCanvas;
	[SerializeField] private Canvas 	m_screenSpaceCanvas;
	[SerializeField] private UITitle 	m_title;
	[SerializeField] private UIInGame 	m_inGame;
	[SerializeField] private UIResults 	m_results;
	[SerializeField] private UIPachinko m_pachinko;
	[SerializeField] private UIOptions	m_options;
	[SerializeField] private UIPrizeWheel	m_prizeWheel;
	[SerializeField] private UICredits	m_credits;
	[SerializeField] private UILanguageSelect m_languageSelect;
	[SerializeField] private RawImage 	m_levelBlur;
	[SerializeField] private GameObject[] m_particlesToHide;
	[SerializeField] private UIPurchases m_purchases;
	[SerializeField] private UIDialog		m_dialog;
	[SerializeField] private UIScoreboard	m_scoreboard;
	[SerializeField] private UIPhotoDialog	m_photoDialog;
	[SerializeField] private RectTransform 		m_fader;
	[SerializeField] private CoinTallyProps 	m_coinTallyTiming;
	[SerializeField] private CoinTallyProps 	m_coinSpendTiming;
	[SerializeField] private CoinTallyProps 	m_coinPurchaseTiming;
	[SerializeField] private UIScroller			m_characterSelect;
	[SerializeField] private PrizeRender		m_prizeRenderPrefab;
	private PrizeRender m_prizeRender;
	[SerializeField] private List<GameObject> 	m_gameBlockingUI;// preventing the game from doing certain things, like collecting prize cards!
	[SerializeField] private GameObject			m_waitingForStore;
	[SerializeField] private UINameEntry 		m_nameEntry;
	[SerializeField] private Sprite 			m_disabledSticker;
	[SerializeField] private AnimationCurvePrefab m_bounceUp;
	[SerializeField] private AnimationCurvePrefab m_bounceDown;

	//// BLOCKING ////
	
	private bool m_isBlocking;
	private bool m_inOptions;
	
	//// PUBLIC FIELDS ////
	
	public string m_menuWhooshSound = "menuWhoosh";
	
	public string m_menuWhooshOutSound = "menuWhooshOut";
	
	public string m_menuBounceSound = "menuBounce";

	//// PROPERTIES ////

	public UITitle Title						{ get { return m_title; }}
	public UIOptions Options					{ get { return m_options; }}
	public UICredits Credits					{ get { return m_credits; }}
	public UILanguageSelect LanguageSelect		{ get { return m_languageSelect; }}
	public RawImage LevelBlur					{ get { return m_levelBlur; } }
	public UIPrizeWheel PrizeWheel				{ get { return m_prizeWheel; } }
	public UIScoreboard Scoreboard				{ get { return m_scoreboard; } }
	public UIDialog Dialog						{ get { return m_dialog; } }
	public UIPhotoDialog PhotoDialog			{ get { return m_photoDialog; } }
	public CoinTallyProps CoinPurchaseTiming 	{ get { return m_coinPurchaseTiming; } }
	public PrizeRender PrizeRender				{ get { return m_prizeRender; } }
	public UIScroller CharacterSelect			{ get { return m_characterSelect; } }
	public CoinTallyProps CoinSpendProps		{ get { return m_coinSpendTiming; }}
	public Sprite DisabledSticker				{ get { return m_disabledSticker; } }
	public UIPachinko Pachinko					{ get { return m_pachinko; }}
	public CoinTallyProps CoinTallyProps		{ get { return m_coinTallyTiming; } }
	public RectTransform WhiteFlash				{ get { return m_fader; } }
	public AnimationCurvePrefab BounceUp		{ get { return m_bounceUp; }}
	public AnimationCurvePrefab BounceDown		{ get { return m_bounceDown; }}
	
	
	//// BLOCKING ////
	
	public bool IsBlockingGame{
		get{ 
			// The game is blocked while any blocking UI is active and also while the title has not
			// settled.
			return m_isBlocking || IsTitlePreventingGrab();
		}
	}
	
	//// CONSTS ////
	
	private float m_titleHideThreshold	= 25f;
	/// <summary>
	/// Half the length of the fader's ping-pong flash; screen swaps and delayed calls fire at this
	/// point, when the fader is at its peak.
	/// </summary>
	private float m_flashTime = 0.2f;
	

	//// PUBLIC METHODS ////
	
	public void Init()
	{
		m_dialog.Init();
		m_backgroundCanvas.worldCamera = Game.Camera.Camera;
		
		m_title.Show();
		m_title.OnHeadingToTitle();
		
		// The tutorial is shown only until the "mainTutorial" event has been registered.
		if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial"))
		{
			m_title.ShowTutorial(false);
		}
		else
		{
			m_title.ShowTutorial(true);
		}
		
		m_scoreboard.Init(Game.Scoreboard);
		m_inGame.Init();
		
		m_isBlocking = false;
		
		ProtoNet proto = Game.GameServices as ProtoNet;
		if(proto != null)
		{
			// Name entry is shown only when the services are ProtoNet and the player is not logged
			// in; other service types leave it as authored.
			m_nameEntry.gameObject.SetActive(!proto.IsLoggedIn());
		}
		
		m_prizeRender = Instantiate<PrizeRender>(m_prizeRenderPrefab);
		m_prizeRender.Hide();
		
		m_screenSpaceCanvas.worldCamera = Game.Camera.Camera;
		
		ShowFader();
		// Starts fully white, then fades to clear over 1 s after a 0.1 s delay and deactivates the
		// fader.
		m_fader.GetComponent<CanvasGroup>().alpha = 1f;
		LeanTween.alpha(m_fader, 0f, 1f).setDelay(0.1f).setEase(LeanTweenType.easeInOutQuart).setOnComplete(HideFader);
		
		//Should do this for us already, but just in case.
		Title.DisableButtons(false);
	}
	
	void Update()
	{
		m_waitingForStore.SetActive(Game.StoreManager.IsWaitingForStore);
		
		// hide title after drop, show it again after pickup is detected
		if(Game.Session.NormalMode && Game.Player != null && !InOptions)
		{
			if(Game.Player.transform.position.y > m_titleHideThreshold){
				if(m_title.gameObject.activeSelf){
					m_title.Hide();
					// The prize rack hides along with the title but is not shown again by the
					// reappearing branch below.
					Game.Level.PrizeRack.Hide();
				}
			}
			else if(Game.Player.transform.position.y < m_titleHideThreshold - 5){
				if(!m_title.gameObject.activeSelf){
					m_title.Show();
				}
			}
		}
		
		// quit on back button, but not when dialog is showing
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(Game.Session.NormalMode || Game.Session.PrizeWheelMode)
			{
				// Quits only when the title is settled and showing, the session is READY, no
				// dialog is up and the purchases screen is closed.
				if(m_title.IsTitleSettled() && m_title.IsShowing() && Game.Session.State == Session.SessionState.READY && !Dialog.IsShowingDialog() && !m_purchases.gameObject.activeSelf)
				{
					Debug.Log("Back Button Quit");
					Application.Quit();
				}
			}
		}
	}
	
	public void ShowParticles(bool visible = true)
	{
		if(m_particlesToHide != null){
			for(int i=0; i<m_particlesToHide.Length; i++){
				m_particlesToHide[i].SetActive(visible);
			}
		}
	}
	
	void LateUpdate()
	{
		// Reset and recomputed every frame; doing it in LateUpdate counts screens toggled during
		// this frame's Update calls.
		m_isBlocking = false;
		
		for(int i=0; i<m_gameBlockingUI.Count; i++){
			if(m_gameBlockingUI[i].activeSelf){
				m_isBlocking = true;
				break;
			}
		}
	}
	
	public void ToTitle(bool justUI = false)
	{
		// For example, if "firstPrizeWheel" is unregistered and the persistent "sessions" stat is
		// 2 or more, the wheel tutorial is due.
		bool prizeWheelTutorialDue = 
			!Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel") &&
			Game.Stats.GetStatPersistent("sessions") >= 2;
		
		bool goingToPrizeWheel = prizeWheelTutorialDue || Game.Offers.IsPrizeWheelTime();
		
		m_title.SetPrizeWheelMode(goingToPrizeWheel);
		m_prizeWheel.gameObject.SetActive(goingToPrizeWheel);
		// The arrows appear only when the wheel comes from an offer, not for the tutorial.
		if(goingToPrizeWheel && !prizeWheelTutorialDue){
			Title.PrizeWheelArrows.Show();
		}else{
			Title.PrizeWheelArrows.Hide();
		}
		
		// With justUI set, only the UI is refreshed and no new normal session starts.
		if(!justUI){
			Game.Session.InitSessionNormal(goingToPrizeWheel);
		}
		
		m_title.Show();
		m_title.OnHeadingToTitle();
		if(Title.CharacterSelectArrows.gameObject.activeSelf){
			Title.CharacterSelectArrows.FadeOut();
		}
	}
	
	public void ResultsRetry()
	{
		m_results.TransitionOut(0);
		// Like ResultsRevive this restores the background canvas, but it also returns to the title
		// with a fresh session.
		m_backgroundCanvas.gameObject.SetActive(true);
		ToTitle();
		Title.DisableButtons(false);
	}
	
	public void ResultsRevive()
	{
		m_results.TransitionOut(0);
		m_backgroundCanvas.gameObject.SetActive(true);
	}
	
	public void ShowResults()
	{
		m_inGame.Hide();
		m_results.Show();
	}
	
	public void ShowPachinkoResults()
	{
		m_pachinko.ShowResults();
	}
	
	public void ShowInGame()
	{
		m_inGame.InitSession();
		m_scoreboard.InitSession();
		m_inGame.Show();
	}
	
	public bool IsTitlePreventingGrab()
	{
		return !m_title.IsTitleSettled();
	}
	
	public void ActivateButtons()
	{
		m_title.EnableButtons();
	}
	
	public void FadeOutTitle()
	{
		if(m_title.IsShowing())
		{
			m_title.DisableButtons(true);
		}
	}
	
	public bool InOptions{
		get{ return m_inOptions;}
	}
	
	public void TitleOptions()
	{
		m_inOptions = true;
		
		SwitchScreen(m_title, m_options);
		// The player and level hide at the flash peak so the change happens behind the white
		// fader.
		LeanTween.delayedCall(m_flashTime, Game.Player.Hide);
		LeanTween.delayedCall(m_flashTime, Game.Level.Hide);
	}
	
	public void OptionsBack()
	{
		m_inOptions = false;
		
		SwitchScreen(m_options, m_title);
		LeanTween.delayedCall(m_flashTime, Game.Player.Show);
		LeanTween.delayedCall(m_flashTime, Game.Level.Show);
	}
	
	public void ToCharacterSelect()
	{
		// Does nothing unless the player is attached.
		if(Game.Player.IsAttached)
		{
			Game.Player.ForceDetach(false);
			m_title.DisableButtons(true);
			Game.Session.InitSessionCharSelect();
			m_characterSelect.Show();
			Title.CharacterSelectArrows.Show();
			Title.CharacterSelectArrows.StartFlashing(2, true);
			Title.CharacterName.gameObject.SetActive(false);
		}
	}
	
	public void CharactersBack()
	{
	}
	
	public void ToPachinko()
	{
		SwitchScreen(m_title, m_pachinko);
		// The pachinko session starts at the flash peak, together with the screen swap.
		LeanTween.delayedCall(m_flashTime, this.ToPachinkoChangeover);
	}
	
	void ToPachinkoChangeover()
	{
		m_inGame.Hide();
		Game.Session.InitSessionPachinko();
		m_prizeWheel.gameObject.SetActive(false);
		Game.MusicManager.PlayMusic("songPachinko");
		m_scoreboard.Hide();
	}
	
	public void PachinkoBack()
	{
		SwitchScreen(m_pachinko, m_title);
		LeanTween.delayedCall(m_flashTime, this.PachinkoBackChangeover);
	}
	
	void PachinkoBackChangeover()
	{
		// ToTitle starts a new normal session before the ambient music resumes.
		ToTitle();
		Game.MusicManager.PlayMusic("songAmbient");
	}
	
	public void ShowPlayer()
	{
		Game.Player.Show();
	}
	
	public void HidePlayer()
	{
		Game.Player.Hide();
	}
	
	
	void ShowFader()
	{
		m_fader.gameObject.SetActive(true);
	}
	
	void HideFader()
	{
		m_fader.gameObject.SetActive(false);
	}
	
	public void ShowPurchases()
	{
		// Nothing is hidden, so purchases appear over whatever screen is showing.
		SwitchScreen(null, m_purchases);
	}
	
	public void PlayWhooshSound()
	{
		Sound.Play(Game.UI.m_menuWhooshSound);
	}
	
	public void PlayWhooshOutSound()
	{
		Sound.Play(Game.UI.m_menuWhooshOutSound);
	}
	
	public void PlayBounceSound()
	{
		Sound.Play(Game.UI.m_menuBounceSound);
	}
	
	public void DoPhotoFlash()
	{
		ShowFader();
		// Drops from full white to clear in 0.1 s; the revive flash below takes 0.4 s.
		LeanTween.alpha(m_fader, 0f, 0.1f).setFrom(1f).setOnComplete(HideFader);
	}
	
	public void DoReviveFlash()
	{
		ShowFader();
		LeanTween.alpha(m_fader, 0f, 0.4f).setFrom(1f).setOnComplete(HideFader);
	}
	
	public void SwitchScreen(UIScreen fromScreen, UIScreen toScreen)
	{
		ShowFader();
		// Alpha rises 0 to 1.3 over m_flashTime (0.2 s) and then comes back down, 0.4 s in all;
		// with easeInQuad it passes 1 at about 0.175 s, so the fader looks fully opaque around the
		// 0.2 s swap.
		LeanTween.alpha(m_fader, 1.3f, m_flashTime).setFrom(0f).setLoopCount(2).setLoopPingPong().setEase(LeanTweenType.easeInQuad).setOnComplete(HideFader);
		if(fromScreen != null){
			// Screens are swapped at m_flashTime, when the fader covers them.
			LeanTween.delayedCall(m_flashTime, fromScreen.Hide);
		}
		if(toScreen != null){
			LeanTween.delayedCall(m_flashTime, toScreen.Show);
		}
		
		Sound.Play(SOUND_UI_FADER);
	}
}
