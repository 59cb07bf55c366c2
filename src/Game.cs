/*
 * Acts as the scene's singleton root. Awake stores the instance; then Init loads the save and
 * stats, applies first-run and version-change defaults, and creates or initializes entities,
 * store, inventory, offers, camera, game services, scoreboard, level, UI, sound, analytics and ads
 * in a fixed order. The static properties reach these subsystems through Instance, so they work
 * only after Awake has run. Update drives per-frame work for time scale, session, offers, store,
 * services, ads, news and music muting. Pause and quit copy stats and first-time events into the
 * save.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Game : MonoBehaviour
{
    public enum LevelProgressMode
    {
        ENDLESS,
        LEVELS,
    }

    /// <summary>
    /// Coin balance written into the save by OnFirstPlay only.
    /// </summary>
    const int STARTING_COINS = 200;

    private Session m_session = new Session();
    private GameSave m_save = new GameSave();
    private Stats m_stats = new Stats();
    /// <summary>
    /// Set in Awake; every static accessor dereferences it, so using one before the Game object
    /// wakes throws a NullReferenceException.
    /// </summary>
    protected static Game s_instance;

    [SerializeField] private MasterAudio m_soundPrefab;

    [SerializeField] private EntityManager m_entitiesPrefab;
    private EntityManager m_entities;

    [SerializeField] private UI m_uiPrefab;
    private UI m_ui;

    [SerializeField] private GameCamera m_cameraPrefab;
    private GameCamera m_camera;

    private Character m_player;

    [SerializeField] private Level m_levelPrefab;
    private Level m_level;

    [SerializeField] private LevelProgressMode m_levelProgressMode = LevelProgressMode.LEVELS;

    [SerializeField] private SlowMoControl m_slowMo;

    private DebugOptions m_debug;

    [SerializeField] private Inventory m_inventory;

    [SerializeField] private OfferManager m_offers;

    [SerializeField] private int m_version;

    [SerializeField] private Material m_spriteMaterial;
    [SerializeField] private string m_analyticsProjectId = "YOUR_ANALYTICS_PROJECT_ID";
    
    /// <summary>
    /// Value of Time.timeSinceLevelLoad on the last frame the primary mouse button was held;
    /// TimeSinceLastTouch subtracts it from the current time.
    /// </summary>
    private float m_timeOfLastTouch;

    [SerializeField] private StoreSettings m_storeSettings;
    private StoreManager m_storeManager;

    [SerializeField] private EasterEggCode m_codeMatt, m_codeDean;

    [SerializeField] private Material m_spriteMaterialSilouette;

    [SerializeField] private ProtoNetSettings m_protonetSettings;
    [SerializeField] private RateMeSettings m_rateUsStrings;
    [SerializeField] private NewsClient m_news;
    [SerializeField] private Scoreboard m_scoreboard;
    [SerializeField] private ProtostarAdManager m_adManager;

    [SerializeField] private MusicManager m_musicManagerPrefab;
    private MusicManager m_musicManager;

    private GameServices m_gameServices;

    [SerializeField] private RangeNormaliser m_soundFalloffMapping;

    public static Game Instance { get { return s_instance; } }

    public float TimeSinceLastTouch
    {
        get
        {
            return Time.timeSinceLevelLoad - m_timeOfLastTouch;
        }
    }
    /// <summary>
    /// Reports the Google Android SKU whatever platform the build runs on.
    /// </summary>
    public string SKU
    {
        get
        {
            return SKUDefines.ANDROID_GOOGLE;
        }
    }

    internal NewsClient News
    {
        get
        {
            return m_news;
        }
    }

    public RateMeSettings RateUsStrings
    {
        get { return m_rateUsStrings; }
    }

    // Returns true when a code is fully entered. Advance refers to whether you've advanced in a code entry
    public bool TestCode(Character c, MapDirection.Id cond, out bool advance)
    {
        EasterEggCode eggCode = null;
        advance = false;

        // Only these two character templates have codes; for any other, eggCode stays null and the
        // method returns false with advance false.
        if (c.Template.Id == CharacterDefines.MATT) { eggCode = m_codeMatt; }
        else if (c.Template.Id == CharacterDefines.DEAN) { eggCode = m_codeDean; }

        if (eggCode.NotNull())
        {
            advance = eggCode.Test(cond);
            // Completion also needs a current player; without one, the code stays complete until
            // its own Test resets it on the next input.
            if (advance && eggCode.IsComplete() && Player.NotNull())
            {
                // Resetting lets the same code be entered again from its first step.
                eggCode.Reset();
                Player.EasterEggTransform(c.Template);
                c.ForceDetach(true);
                Sound.Play("characterRollover");

                return true;
            }
        }
        return false;
    }

    public bool TestCodeComplete(string tpl)
    {
        // Any other template id reports false.
        if (tpl == CharacterDefines.MATT) { return m_codeMatt.IsComplete(); }
        else if (tpl == CharacterDefines.DEAN) { return m_codeDean.IsComplete(); }        
        return false;
    }

    public static StoreManager StoreManager { get { return Game.Instance.m_storeManager; } }

    public static Stats Stats { get { return Game.Instance.m_stats; } }

    public Material SpriteMaterial 
    {
        get { return m_spriteMaterial; }
    }

    public Material SpriteMaterialSilouette
    {
        get { return m_spriteMaterialSilouette; }
    }

    public LevelProgressMode ProgressMode
    {
        get { return m_levelProgressMode; }
    }

    public string AnalyticsProjectId
    {
        get { return m_analyticsProjectId; }
    }

    public static MusicManager MusicManager { get { return Game.Instance.m_musicManager; } }

    public static ProtostarAdManager AdManager { get { return Game.Instance.m_adManager; } }

    public static Scoreboard Scoreboard { get { return Game.Instance.m_scoreboard; } }

    public static GameServices GameServices { get { return Game.Instance.m_gameServices; } }

    public int Version { get { return m_version; } }

    public SlowMoControl SlowMoEffect { get { return m_slowMo; } }

    public static DebugOptions Debug { get { return Instance.m_debug; } }

    public static Inventory Inventory { get { return Instance.m_inventory; } }

    public static OfferManager Offers { get { return Instance.m_offers; } }

    public static Character Player { get { return Instance.m_player; } }

    public static GameSave Save { get { return Instance.m_save; } }

    public static Level Level { get { return Instance.m_level; } }

    public static GameCamera Camera { get { return Instance.m_camera; } }

    public static Session Session { get { return Instance.m_session; } }
    
    public static EntityManager Entities { get { return Instance.m_entities; } }

    public static UI UI { get { return Instance.m_ui; } }

    void Awake()
    {
        // The instance must be stored before Init, because Init's own steps go through static
        // accessors such as Stats, Debug, UI and Level.
        Game.s_instance = this;

        name = "game";

        InitGameSettings();
        Init();
    }

    void InitGameSettings()
    {
        // Caps rendering at 60 frames per second and turns off multi-touch, so only one touch is
        // read.
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
    }

    private void Init()
    {
        m_save.Init();
        // Stats are restored from the same key that SaveData writes.
        m_stats.Init(m_save.GetStringValue(GameSave.KeyString.STATS));

        // The firstStartup marker makes OnFirstPlay's defaults apply once per save.
        if (m_save.FirstTimeEvents.IsTutorialEventRegistered("firstStartup") == false)
        {
            OnFirstPlay();
            m_save.FirstTimeEvents.RegisterTutorialEvent("firstStartup");
        }

        // Runs OnVersionUpdate whenever the stored version differs from the running
        // Application.version, then stores the running one so this happens once per version.
        if (m_save.GetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION) != Application.version)
        {
            OnVersionUpdate();
            m_save.SetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION, Application.version);
        }
        
        // m_debug must be assigned before InitGameServices reads Debug to pick a service.
        m_debug = DebugOptions.Init();

        // The contiguous session count is zeroed at every launch, and OnApplicationFocus zeroes it
        // again each time focus returns.
        Stats.SetStat(StatDefines.SESSIONS_CONTIGUOUS, 0, true);

        m_news.Init();

        LeanTween.init();

        m_slowMo.Init();

        m_session.Init();

        NativeUtils.Init();

        // Entities are parented under this object; the camera, level and UI instances are not.
        m_entities = GameObject.Instantiate(m_entitiesPrefab);
        m_entities.name = m_entitiesPrefab.name;
        m_entities.transform.parent = this.transform;
        m_entities.Init();

        InitStore();

        m_inventory.Init();

        m_offers.Init();

        m_camera = GameObject.Instantiate(m_cameraPrefab);
        m_camera.name = m_cameraPrefab.name;
        m_camera.Init();

        InitGameServices();

        m_scoreboard.Init();

        m_level = GameObject.Instantiate(m_levelPrefab);
        m_level.name = m_levelPrefab.name;
        m_level.Init();

        m_ui = GameObject.Instantiate(m_uiPrefab);
        m_ui.Init();

        I2.Loc.LocalizationManager.LocalizeAll();

        InitSound();

        // The title screen is shown after localization and sound setup, and before analytics, ads
        // and Level.PostInit.
        UI.ToTitle(false);

        // Init analytics in Init so they're all set to default variables
        ProtoAnalytics.Init();

        Crashes.Init();

        InitAds();

        Level.PostInit();        

        DebugOptions.Init();

        // Music starts one second later through a LeanTween delayed call, which relies on the
        // LeanTween.init above.
        LeanTween.delayedCall(1f, StartMusic);
    }

    private void InitStore()
    {
        // StoreMaker supplies the concrete store manager, which is then configured with the
        // serialized settings.
        m_storeManager = StoreMaker.CreateStoreManager();
        m_storeManager.Init(m_storeSettings);
    }

    private void InitSound()
    {
        MasterAudio a = GameObject.Instantiate(m_soundPrefab);
        
        a.name = m_soundPrefab.name;

        // Reapplies the stored SFX preference once the audio instance exists.
        Sound.SetSFXEnabled(Sound.IsSFXEnabled());

        m_musicManager = GameObject.Instantiate(m_musicManagerPrefab);
    }

    private void StartMusic()
    {
        MusicManager.PlayMusic(SongDefines.AMBIENT);
    }

    private void InitAds()
    {
        m_adManager.RegisterAdProvider(new AdProviderHeyZap());

        m_adManager.Init();
    }

    private void InitGameServices()
    {
        // ProtoNet is used only when debug options exist and force it; otherwise a
        // GameServicesGPGS instance is created, and its Init takes no settings.
        if (Debug.NotNull() && Debug.m_forceProtoNet == true)
        {
            ProtoNet pn = new ProtoNet();
            pn.Init(m_protonetSettings);

            m_gameServices = pn;
        }
        else
        {
            m_gameServices = new GameServicesGPGS();
            m_gameServices.Init();
        }
    }

    void Start()
    {        
    }

    void Update()
    {
        // TestingArea.RunTests is called on every frame while its m_hasRunTests flag is false.
        if (TestingArea.m_hasRunTests == false)
        {
            TestingArea.RunTests();
        }

        // Every frame with the primary button held refreshes the touch time, so TimeSinceLastTouch
        // measures idle time since the last such frame.
        if (Input.GetMouseButton(0))
        {
            m_timeOfLastTouch = Time.timeSinceLevelLoad;
        }

        m_slowMo.UpdateTimeScale();

        // Session updates pause while the options screen is open.
        if (UI.InOptions == false)
        {
            m_session.UpdateSession();
        }

        m_offers.UpdateOffers();

        m_storeManager.UpdateStore();

        // Game services and ads are both told each frame whether a session is in play.
        m_gameServices.UpdateService(Session.Playing);

        m_adManager.UpdateAds(m_session.Playing);
        
        m_news.Update();

        UpdateSound();
    }

    void UpdateSound()
    {
        // The music mute follows the ad manager's suppression request, rechecked every frame.
        m_musicManager.Mute = Game.AdManager.ShouldSuppressAudio();
    }

    internal void SetPlayer(Character player)
    {
        m_player = player;
    }

    internal string GetSelectedCharacter()
    {
        // Falls back to "monkey" when the saved id is not unlocked, or when it is null or empty;
        // the unlock check runs first, on the raw saved value.
        string charId = Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR);
        if (Inventory.IsCharacterUnlocked(charId) == false)
        {
            charId = "monkey";
        }

        if (!charId.NotNullOrEmpty())
        {
            charId = "monkey";
        }

        return charId;
    }

    public void SetSelectedCharacter(string charId)
    {
        Save.SetStringValue(GameSave.KeyString.SELECTED_CHAR, charId);
    }

    public void ResetGamePositions()
    {
        // Nothing moves when no player is set.
        if (Player != null)
        {
            // Example: with the camera at y 35, this gives -35, then -45 after the extra 10, so
            // the camera and background panels shift by -45 and the camera ends at y -10.
            float camTargetYPos = -Camera.Position.y;

            camTargetYPos -= 10f;

            Camera.ShiftPosition(camTargetYPos);
            Level.ShiftBackgroundPanels(camTargetYPos);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Only a pause, not a resume, notifies offers and saves data.
            Offers.OnApplicationPaused();

            SaveData();
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Stats.SetStat(StatDefines.SESSIONS_CONTIGUOUS, 0, true);
        }
        else
        {
            Offers.OnApplicationUnFocus();
        }
    }

    public void OnApplicationQuit()
    {
        // Offer notifications are refreshed before the final save.
        Offers.UpdateNotifications();
        SaveData();
    }

    public void SaveData(bool forceWrite = false)
    {
        // Stats and first-time events are copied into the save on every call; only forceWrite also
        // calls ForceWrite.
        m_save.SetStringValue(GameSave.KeyString.STATS, m_stats.GetSaveString());

        m_save.SaveFirstTimeEvents();

        if (forceWrite)
        {
            m_save.ForceWrite();
        }
    }

    public static void OpenFeedbackPage()
    {
        // The player's display name is escaped so it can sit in the query string; opening the page
        // also registers the gaveFeedback event.
        string uri = string.Format(
            "https://docs.google.com/forms/d/YOUR_FORM_ID/viewform?entry.YOUR_ENTRY_ID={0}",
            System.Uri.EscapeDataString(Game.GameServices.PlayerDisplayName)
        );

        Application.OpenURL(uri);
        Game.Save.FirstTimeEvents.RegisterTutorialEvent("gaveFeedback");
    }

    public void OnFirstPlay()
    {
        // Sets starting coins and a rate-us reminder, and turns music and SFX on for a fresh save.
        Save.SetIntValue(GameSave.KeyInt.COINS, STARTING_COINS);

        NativeUtils.SetRateUsReminder();

        Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, 1);
        Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, 1);
    }

    public void OnVersionUpdate()
    {
        // Stores the raw rate-us status 3 and schedules the next prompt using the configured
        // requestInterval.
        Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, 3); 
        Save.SetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT, RateUsStrings.requestInterval);
    }

    internal float GetVolumeFalloff(float worldYPos)
    {
        // Falloff depends only on vertical distance from the camera; for example, a sound at y 20
        // with the camera at y 12 feeds distance 8 into the serialized RangeNormaliser.
        return m_soundFalloffMapping.GetOutput(Mathf.Abs(worldYPos - Camera.Position.y));
    }
}
