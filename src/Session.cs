/*
 * Runs one play session as a state machine (SessionState) inside one of four modes: normal climb,
 * pachinko, character select or prize wheel. Each InitSession* method records the mode being left
 * in m_modePrev, then resets the shared per-run data through InitSessionCommon before building its
 * own level and camera setup. Grab and release events come in through OnNodeAttach and
 * OnNodeDetach; these start runs, pick characters and award prizes. OnPlayerDie ends a run by
 * mode, and RewardSecondChance later revives at m_reviveNode using delayed calls. UpdateSession
 * adds Time.deltaTime, so it is meant to run every frame; it also watches mode-specific
 * conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Session
{
    /// <summary>
    /// Sound group played by NormalModeSucceed when a level is completed.
    /// </summary>
    private const string SOUND_SUCCESS = "uiNewBest";

    /// <summary>
    /// Seconds spent in PLAYING only; InitSessionCommon and StartSession set it back to zero.
    /// </summary>
    private float m_sessionTime = 0.0f;
    /// <summary>
    /// Pachinko only: time the player has stayed attached while PLAYING. UpdatePachinko forces a
    /// detach once it passes 0.4 s. Every pachinko grab and InitSessionCommon reset it.
    /// </summary>
    private float m_sessionEndTimer = 0.0f;
    private SessionState m_state = SessionState.READY;
    /// <summary>
    /// Chosen by GetReviveNode where the player died in normal mode; RewardSecondChance,
    /// ReviveLevel and RevivePlayer all depend on it. InitSessionCommon clears it.
    /// </summary>
    private GrabNode m_reviveNode = null;
    private bool m_hasRevived = false;
    /// <summary>
    /// Rises on each normal-mode death; only ResetDeathsSinceReward clears it, and neither Init nor
    /// InitSessionCommon touches it.
    /// </summary>
    private int m_deathsSinceReward = 0;
    /// <summary>
    /// Counts finished normal runs, both successes and deaths; only Init resets it.
    /// </summary>
    private int m_numPlays = 0;
    /// <summary>
    /// Counts every attach in every mode. Only the very first one calls OnSelected, and nothing in
    /// the class resets it.
    /// </summary>
    private int m_numGrabs = 0;
    private bool m_droppingInToCharSelect = false;
    /// <summary>
    /// Which starting-node layout the level currently holds, normal or prize wheel. Character
    /// select uses it to swap to the prize-wheel layout only once.
    /// </summary>
    private SpecialMode m_lastSpawnedStartingNodes;
    private SpecialMode m_specialMode;
    /// <summary>
    /// The mode active before the latest InitSession* call. It decides camera resets, player
    /// despawns and whether InitSessionNormal rebuilds the level.
    /// </summary>
    private SpecialMode m_modePrev;

    /// <summary>
    /// Stays true until the first InitSessionNormal finishes. While true, InitForGame spawns no
    /// player; SpawnPlayerForStartGame does that instead.
    /// </summary>
    private bool m_firstEntry = true;
    /// <summary>
    /// In pachinko it is set when a slot yields a non-empty prize id; in the prize wheel it is set
    /// when tplGamePrize is grabbed. Every mode entry except character select clears it.
    /// </summary>
    private bool m_hasWonPrize = false;
    private Scoring m_score = new Scoring();

    public bool FirstEntry { get { return m_firstEntry; } }
    public int NumPlays { get { return m_numPlays; } }
    public bool HasRevived { get { return m_hasRevived; } }
    public bool PachinkoMode { get { return m_specialMode == SpecialMode.PACHINKO; }}
    public bool CharSelectMode { get { return m_specialMode == SpecialMode.CHAR_SELECT; }}
    public bool PrizeWheelMode { get { return m_specialMode == SpecialMode.PRIZE_WHEEL; }}
    public bool NormalMode { get { return m_specialMode == SpecialMode.NORMAL; }}

    public SessionState State { get { return m_state; } }
    public float SessionTime { get { return m_sessionTime; } }
    public bool Playing { get { return m_state == SessionState.PLAYING; } }
    public bool Ready { get { return m_state == SessionState.READY; } }
    public bool Dead { get { return m_state == SessionState.DEAD; } }
    public Scoring Score { get { return m_score; } }
    public enum SessionState
    {
        MENUS,
        READY,
        PLAYING,
        DEAD,
        SUCCESS,
        TRANSITION
    }

    private enum SpecialMode
    {
        NORMAL,
        PACHINKO,
        CHAR_SELECT,
        PRIZE_WHEEL
    }

    /// <summary>
    /// Whole-game reset of the play count and all scoring. Per-run values are reset separately by
    /// InitSessionCommon.
    /// </summary>
    public void Init()
    {
        m_numPlays = 0;
        m_score.Init();
    }

    /// <summary>
    /// Reset shared by every mode entry: timers, READY state, the revive node, and the session
    /// parts of stats, score and inventory. It leaves m_specialMode alone, so each caller sets the
    /// mode afterwards.
    /// </summary>
    private void InitSessionCommon()
    {
        m_sessionEndTimer = 0.0f;
        m_sessionTime = 0.0f;
        m_state = SessionState.READY;
        m_reviveNode = null;

        Game.Stats.InitSession();
        m_score.InitSession();
        Game.Inventory.InitSession();
        Game.Camera.EnableWalls(true);
    }

    /// <summary>
    /// Full rebuild for normal or prize-wheel play: clears the level, re-inits the camera, builds
    /// the matching start layout and points the camera at the start node.
    /// </summary>
    private void InitForGame(bool prizeMode)
    {
        InitSessionCommon();
        m_specialMode = prizeMode ? SpecialMode.PRIZE_WHEEL : SpecialMode.NORMAL;
        m_hasRevived = false;

        if (Game.Instance.ProgressMode == Game.LevelProgressMode.LEVELS)
        {
            Game.Instance.ResetGamePositions();
        }

        Game.Level.ClearLevel();

        Game.Camera.Init();
        if (prizeMode)
        {
            Game.Level.InitSessionPrizeWheel();
        }
        else
        {
            Game.Level.InitSession();
        }

        // Records the layout just built, so the character-select branch of UpdateSession can tell
        // whether the prize-wheel nodes still need spawning.
        m_lastSpawnedStartingNodes = m_specialMode;

        // Only a player left over from normal mode is despawned here. A live player from another
        // mode is kept, and the check below spawns one only when none is live.
        if (m_modePrev == SpecialMode.NORMAL)
        {
            if (Game.Player.NotNullOrDespawned())
            {
                Game.Player.DespawnPlayer();
            }
        }

        // On first entry no player is spawned yet; SpawnPlayerForStartGame places one once the
        // menus allow.
        if (!m_firstEntry)
        {
            if (Game.Player.IsNullOrDespawned())
            {
                this.SpawnPlayerForSession(Game.Level.GetStartNode(), false);
            }
        }

        Game.Camera.SetTarget(Game.Level.GetStartNode().Transform, false);
        m_state = SessionState.READY;
    }

    //Called when the user is far enough into the menu, 
    //or grabbed the start button before going into the menus
    public void SpawnPlayerForStartGame()
    {
        this.SpawnPlayerForSession(Game.Level.GetStartNode(), true);
    }

    //Used when the player transitions from the Char select menu to the game
    //for example
    private void ShiftCameraUp()
    {
        Game.Camera.SetTarget(Game.Player.Transform, false);
    }
    
    /// <summary>
    /// Enters normal or prize-wheel mode. Coming from character select, the level and the player
    /// already chosen there are kept and only common state is reset. From the menu or after game
    /// over, InitForGame rebuilds everything.
    /// </summary>
    public void InitSessionNormal(bool prizeMode)
    {
        m_modePrev = m_specialMode;

        m_state = SessionState.READY;
        Game.MusicManager.PlayMusic("songAmbient");
        // Leaving pachinko moves the camera back to its reset position.
        if (m_modePrev == SpecialMode.PACHINKO)
        {
            Game.Camera.ResetPosition();
        }

        // This branch repeats InitForGame's mode and revive setup without clearing or rebuilding
        // the level.
        if (m_modePrev == SpecialMode.CHAR_SELECT)
        {
            InitSessionCommon();
            m_specialMode = prizeMode ? SpecialMode.PRIZE_WHEEL : SpecialMode.NORMAL;
            m_hasRevived = false;

            m_state = SessionState.READY;
        }
        else//from menu OR from gameover
        {
            InitForGame(prizeMode);
        }

        Game.Save.FirstTimeEvents.RegisterTutorialEvent("mainTutorial");
        m_hasWonPrize = false;


        // The prize rack is initialized only when it isn't already active, so returning from
        // another mode keeps its current contents.
        if (!Game.Level.PrizeRack.IsActive())
        {
            Game.Level.PrizeRack.InitSession();
        }
        Game.Level.PrizeRack.EnableRenderMode(true, false);

        Game.Camera.ResetMinHeight();
        // From now on InitForGame spawns the player itself.
        m_firstEntry = false;
    }

    //Can be called when the player has been dropped in by custom logic
    private Character SpawnPlayerForSession(GrabNode node, bool jumpUp)
    {
        string chara = Game.Instance.GetSelectedCharacter();

        if (Game.Debug.NotNull() && Game.Debug.m_overrideCharacter.NotNullOrEmpty())
        {
            chara = Game.Debug.m_overrideCharacter;
        }

        Vector2 pos = node.Transform.position;

        Character plr = Game.Entities.Spawn("character", chara, pos) as Character;
        if (plr == null)
        {
            Debug.LogError("Couldnt spawn character " + Game.Instance.GetSelectedCharacter() + " trying default");
            plr = Game.Entities.Spawn("character", "monkey", node.Transform.position) as Character;
        }

        
        Game.Instance.SetPlayer(plr);
		Game.Player.InitSessionPlayer(node, jumpUp);

        Game.Level.CommenceLevelFill();
        return plr;
    }

    /// <summary>
    /// Pachinko entry: despawns the player and every entity, builds the pachinko level, and waits
    /// in MENUS until StartSessionPachinko. The camera's second argument is true only when arriving
    /// from a different mode.
    /// </summary>
    internal void InitSessionPachinko()
    {
        m_modePrev = m_specialMode;
        InitSessionCommon();
        m_specialMode = SpecialMode.PACHINKO;
        if (Game.Player.NotNullOrDespawned())
        {
            Game.Player.DespawnPlayer();
        }
        
        Game.Offers.ClearRecentPrize();

        m_state = SessionState.MENUS;
        Game.UI.PrizeRender.Hide();
        Game.Entities.DespawnAll();
        Game.Level.InitSessionPachinko();
        Game.Offers.ClearRecentPrize();
        m_hasWonPrize = false;
        
        Game.Camera.SetTarget(Game.Level.CamTargetPachinkoStart, m_modePrev != SpecialMode.PACHINKO);
    }

    /// <summary>
    /// Character-select entry: hides the prize rack, sets up the character pages and parks in
    /// MENUS. The player is chosen later, when a character grabs tplStart in OnNodeAttach.
    /// </summary>
    internal void InitSessionCharSelect()
    {
        m_modePrev = m_specialMode;

        this.InitSessionCommon();
        CharacterPages cs = Game.Level.CharSelect;

        Game.Level.PrizeRack.Hide();
        
        cs.InitSession();
        Game.Camera.SetTarget(Game.Level.CamTargetCharSelect, false);

        m_state = SessionState.MENUS;
        m_specialMode = SpecialMode.CHAR_SELECT;
        m_droppingInToCharSelect = true;
    }

    /// <summary>
    /// True when the player hangs attached at the start of a normal-mode session, not yet playing
    /// and with options closed. UpdateSession uses it to jump to the title once the prize wheel is
    /// due.
    /// </summary>
    public bool IsSettledOnTitleScreen()
    {
        return 
            this.Ready &&
            this.NormalMode &&
            !Game.UI.InOptions &&
            Game.Player.NotNull() && Game.Player.IsAttached;
    }

    /// <summary>
    /// Same conditions as IsSettledOnTitleScreen, but the prize-wheel mode also qualifies.
    /// </summary>
    public bool CanReceiveDeferredPurchase()
    {
        return
            (this.NormalMode || this.m_specialMode == SpecialMode.PRIZE_WHEEL) &&
            Ready &&
            !Game.UI.InOptions &&
            Game.Player.NotNull() && Game.Player.IsAttached;
    }

    /// <summary>
    /// Spawns the player at the start node minus (0,-1), which is one unit above it; a node at
    /// (3,10) gives (3,11). The state stays READY until the player lets go, when OnNodeDetach
    /// starts the session.
    /// </summary>
    internal void StartSessionPachinko()
    {
        GrabNode node = Game.Level.GetStartNode();

        Game.Instance.SetPlayer(Game.Entities.Spawn("character", Game.Instance.GetSelectedCharacter(), node.Transform.position.ToVector2() - new Vector2(0, -1)) as Character);
        Game.Level.PrizeRack.OnStartPachinko();

        Game.Player.InitSessionPlayer(node, false);

        Game.Level.StartSessionPachinko();
        Game.UI.Pachinko.StartDrumroll();
        m_state = SessionState.READY;
    }

    public void UpdateSession()
    {
        if (Playing)
        {
            m_sessionTime += Time.deltaTime;
        }

        switch (m_specialMode)
        {
            case SpecialMode.NORMAL:
                // While the player sits at the title in normal mode and the prize wheel is due,
                // switch to the title and skip the rest of the update.
                if (IsSettledOnTitleScreen() && Game.Offers.IsPrizeWheelTime())
                {
                    Game.UI.ToTitle(false);
                    return;
                }

                if (m_state == SessionState.PLAYING)
                {
                    // Music level is distance integer-divided by 75: a distance of 74 gives 0, and
                    // 160 gives 2.
                    int i = this.Score.Distance/75;
                    Game.MusicManager.SwitchLevel(i);
                }

                break;
            case SpecialMode.PACHINKO:
                UpdatePachinko();
                break;
            case SpecialMode.CHAR_SELECT:
                // During character select, replace the normal start nodes with the prize-wheel
                // layout once. Updating m_lastSpawnedStartingNodes stops it repeating.
                if (Game.Offers.IsPrizeWheelTime() && m_lastSpawnedStartingNodes == SpecialMode.NORMAL)
                {
                    Game.Level.ClearLevel();
                    Game.Level.InitSessionPrizeWheel();
                    m_lastSpawnedStartingNodes = SpecialMode.PRIZE_WHEEL;
                }
                break;
            case SpecialMode.PRIZE_WHEEL:
                if (m_hasWonPrize)
                {
                    // After a prize-wheel win, wait until the camera is within 0.2 of StartPos
                    // vertically, then begin a normal session. That session clears m_hasWonPrize,
                    // so this runs once per win.
                    if (Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 0.2f)
                    {
                        Game.Session.InitSessionNormal(false);
                    }
                }
                break;
        }
    }
     
    /// <summary>
    /// Forces the player off their node when they stay attached for more than 0.4 s of PLAYING
    /// time. The timer is not cleared here, so the detach is requested every frame after that until
    /// the next grab resets it.
    /// </summary>
    private void UpdatePachinko() {
        if (Game.Player.NotNull() && Game.Player.IsAttached && m_state == SessionState.PLAYING)
        {
            m_sessionEndTimer += Time.deltaTime;
            if (m_sessionEndTimer > 0.4f)
            {
                Game.Player.ForceDetach(true);
            }
        }
    }

    /// <summary>
    /// Starts the run on the first real grab in normal mode, or on the first release in pachinko
    /// and prize wheel. The in-game UI is shown only in normal mode, and the Level bus goes back to
    /// full after OnPlayerDie lowered it to 0.05.
    /// </summary>
    private void StartSession()
    {
        m_sessionTime = 0.0f;
        m_state = SessionState.PLAYING;

        if (Game.Session.NormalMode)
        {
            Game.UI.ShowInGame();
        }

        Game.Camera.ResetMinHeight();

        Sound.SetBusVolume("Level", 1f);
    }

    public LevelResult CurrentLevelResult {
        get
        {
            // DEAD maps to FAIL and SUCCESS to SUCCESS; every other state reports TOTAL.
            switch (m_state)
            {
                case SessionState.DEAD:
                    return LevelResult.FAIL;
                case SessionState.SUCCESS:
                    return LevelResult.SUCCESS;
            }

            return LevelResult.TOTAL;
        }
    }

    // These are split out by game mode for no other reason that it's
    // cleaner in a pinch. Can be subsumed by the methods below.
    private void NormalModeSucceed(Character chara)
    {
        // Marks the run as SUCCESS, advances level progress and shows the results. Like a death,
        // it counts one play and bumps the three session stats.
        chara.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_COMPLETED_LEVEL, -1.0f);

        m_state = SessionState.SUCCESS;
        Game.Level.IncrementLevelProgress();
        Game.UI.ShowResults();
        Sound.Play(SOUND_SUCCESS);

        m_numPlays++;
        Game.Stats.AdjustStat("sessions", 1);
        Game.Stats.AdjustStat("sessionsContiguous", 1);
        Game.Stats.AdjustStat("sessionsSincePurchaseOffer", 1);
    }
    private void NormalModeFail(Character c, bool delayResults)
    {
        m_state = SessionState.DEAD;
        // The revive point is chosen from the position where the character died.
        m_reviveNode = Game.Level.GetReviveNode(c.Position);

        // Scores and distance achievements apply only in endless progress mode.
        if (Game.Instance.ProgressMode == Game.LevelProgressMode.ENDLESS)
        {
            Score.Submit();
            // The single-run achievement needs a distance above 300; the total-distance one checks
            // the persistent sum after this run's distance is added, so 19,800 plus a 250 run
            // passes 20000.
            if (Score.Distance > 300) {
                Game.GameServices.ReportAchievement(GooglePlayAchievementIds.PASS_300);
            }

            Game.Stats.AdjustStat("totalDist", Score.Distance);
            if (Game.Stats.GetStatPersistent("totalDist") > 20000) {
                Game.GameServices.ReportAchievement(GooglePlayAchievementIds.TOTAL_DISTANCE_20K);
            }
        }

        Game.Scoreboard.RefreshScores();
        Game.Save.FirstTimeEvents.RegisterTutorialEvent("mainTutorial");

        Game.UI.Title.ShowTutorial(false);

        Game.Camera.SetTarget(null, false);

        // With delayResults, the results screen appears 1.2 s later so a death animation can play
        // first.
        if (delayResults)
        {
            LeanTween.delayedCall(1.2f, DelayedShowResults);
        }
        else
        {
            DelayedShowResults();
        }

        m_deathsSinceReward++;
        m_numPlays++;
        Game.Stats.AdjustStat("sessions", 1);
        Game.Stats.AdjustStat("sessionsContiguous", 1);
        Game.Stats.AdjustStat("sessionsSincePurchaseOffer", 1);

        Game.MusicManager.PlayMusic("songAmbient");
    }
    private void DelayedShowResults()
    {
        Game.UI.ShowResults();
    }

    // Handle an NPC death. `delayResults` is used mostly by levels that pause
    // on NPC explosion to do some showy animation.
    public void OnPlayerDie(Character chara, bool delayResults = false) {
        // Normal mode fails the run and lowers the Level bus to 0.05. Character select respawns a
        // character of the same template. Pachinko ends only when the one who died is the player.
        if (this.NormalMode) {

            NormalModeFail(chara, delayResults);
            Sound.SetBusVolume("Level", 0.05f);

        } else if (this.CharSelectMode) {

            Game.Level.CharSelect.RespawnOnEmpty(chara.Template);

        } else if (this.PachinkoMode) {

            if (chara.IsPlayer) {
                PachinkoComplete();
            }

        }
    }

    public bool CanChangePrizes()
    {
        // Prizes are locked only in pachinko while READY, PLAYING or SUCCESS; in MENUS, and in
        // every other mode, they may change.
        if (this.PachinkoMode)
        {
            if (this.Playing || this.Ready || m_state == SessionState.SUCCESS)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Shows the pachinko results and aims the camera at the win or lose target, depending on
    /// whether Offers holds a recent prize unlock. Only a loss stops the drumroll, plays the lose
    /// sounds and reports NO_PRIZE. The SUCCESS state that follows keeps CanChangePrizes false.
    /// </summary>
    private void PachinkoComplete()
    {
        Game.UI.ShowPachinkoResults();

        if (Game.Offers.RecentPrizeUnlock != null)
        {
            Game.Camera.SetTarget(Game.Level.CamTargetPachinkoWin, false);
        }
        else
        {
            Game.Camera.SetTarget(Game.Level.CamTargetPachinkoLose, false);
            Game.UI.Pachinko.StopDrumroll();
            Game.UI.Pachinko.PlayLoseSounds();
            Game.GameServices.ReportAchievement(GooglePlayAchievementIds.NO_PRIZE);
        }

        Game.Stats.AdjustStat("pachinkoSessions", 1);
        m_state = SessionState.SUCCESS;
    }

    private void EndPrizeWheel()
    {
        Game.UI.ResultsRetry();
    }

    public void ToMenus()
    {
        // ToMenus and FromMenus hide and show the player and level. FromMenus always returns to
        // READY, whatever state was active before.
        m_state = SessionState.MENUS;
        Game.Player.Hide();
        Game.Level.Hide();
    }

    public void FromMenus()
    {
        m_state = SessionState.READY;
        Game.Player.Show();
        Game.Level.Show();
    }

    #region node functions
    /// <summary>
    /// Returns whether the attach stands. It returns false for an already-grabbed node in character
    /// select, and for every node in prize-wheel mode after the prize is won. Pachinko returns
    /// early and skips the start-node tail at the end.
    /// </summary>
    internal bool OnNodeAttach(Character grabber, GrabNode node)
    {
        Character prevgrabber = node.Grabber;

        if (m_numGrabs == 0)
        {
            grabber.OnSelected();
        }

        ++m_numGrabs;

        if (NormalMode)
        {
            // Grabbing the start node turns on the buttons. The first grab of any node other than
            // credits while READY starts the run with the main music. Grabbing the level-complete
            // node while playing succeeds the level.
            if (node.Template.Id == "tplStart")
            {
                Game.UI.ActivateButtons();
            }
            else if (m_state == SessionState.READY && node.Template.Id != "tplCredits")
            {
                Game.MusicManager.PlayMusic("songMain");
                StartSession();
            }
            else if (Playing && node.Template.Id == GrabNode.Templates.LEVEL_COMPLETE)
            {
                NormalModeSucceed(grabber);
            }

            if (grabber.IsPlayer)
            {
                Game.Camera.SetTarget(node.transform, false);
            }

            // Runs on every normal-mode grab, whatever the node.
            Game.Level.ClearLevelAboveStart();
        }
        else if (PachinkoMode)
        {
            // After a prize is won, later grabs only light the tplPrizeWon node and cheer.
            if (m_hasWonPrize)
            {
                if (node.Template.Id == "tplPrizeWon")
                {
                    grabber.OnWonInPachinko();
                    node.TurnOnLight();
                }

                return true;
            }

            // The first slot grab resolves to a prize id. An empty id leaves m_hasWonPrize false,
            // so later grabs try slots again. Whoever held the node before is pushed off, and the
            // end timer restarts.
            Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.PRIZE);
            string prizeId = Game.Level.PrizeRack.WinPrizeSlot(node);
            m_hasWonPrize = prizeId.NotNullOrEmpty();

            Game.Offers.WinPrize(prizeId);
            if (prevgrabber.NotNull())
            {
                prevgrabber.ForceDetach(false);
            }

            
            Game.Camera.SetTarget(null, false);
            m_sessionEndTimer = 0.0f;
        }
        else if (CharSelectMode)
        {
            // Grabbing tplStart picks that character: it becomes the player and the saved
            // selection. Every unattached non-player character is then killed.
            if (node.Template.Id == "tplStart")
            {
                Game.Instance.SetPlayer(grabber);
                Game.Instance.SetSelectedCharacter(grabber.Template.Id);

                Game.Level.CharSelect.ReleaseScreenShot();
                Game.UI.PhotoDialog.Hide();

                grabber.OnSelected();
                
                List<Character> killMe = new List<Character>();
                List<EntityBase>.Enumerator entities;
                if (Game.Entities.GetActiveEntities("character", out entities))
                {
                    while (entities.MoveNext())
                    {
                        Character c = entities.Current as Character;
                        if (!c.IsAttached)
                        {
							if (!c.IsPlayer) {
								killMe.Add(c);
							}
                        }
                    }
                }

                // Killing happens after the loop, so the active-entity enumeration is finished
                // first.
                foreach(Character c in killMe)
                {
                    c.ForceKill(true);
                }

                Game.Camera.SetTarget(node.transform, false);
                Game.UI.ToTitle(false);
            }
            else if (node.IsGrabbed)
            {
                return false; // For preventing the character from sticking to some environmental object. Compare with ClickNode.  
            }
        }
        else if (PrizeWheelMode)
        {
            if (!m_hasWonPrize)
            {
                // The launch node works only while the spinner is idle. It starts the drumroll,
                // stops the music, spins 0.6 s later and flashes the arrows for 1 s.
                if (node.Template.Id == "tplLuckySlingLaunch" && Game.Level.PrizeSpinner.IsIdle) 
                {
                    Game.Level.PrizeSpinner.StartDrumroll();
                    Game.MusicManager.StopMusic();
                    LeanTween.delayedCall(0.6f, Game.Level.PrizeSpinner.StartSpin);
                    Game.UI.Title.PrizeWheelArrows.StartFlashing(1.0f, false);
                    node.AllowGrab();

                    Game.Camera.SetTarget(node.Transform, false);
                }
                else if (node.Template.Id == "tplGamePrize")
                {
                    // The win is recorded at once, but the payout in OnPrizeWheelComplete waits 3
                    // s.
                    m_hasWonPrize = true;
                    LeanTween.delayedCall(3.0f, OnPrizeWheelComplete);
                }
            }
            else
            {
                // After the win every grab is refused; grabbing the start node also returns to the
                // title.
                if (node.Template.Id == "tplStart")
                {
                    Game.UI.ToTitle(false);
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }
        
        
        // Common tail for normal mode, a character-select start and a prize wheel before its win:
        // the start node begins the level fill and enables the buttons.
        if (node.Template.Id == "tplStart")
        {
            Game.Level.CommenceLevelFill();

            Game.UI.ActivateButtons();
        }
        return true;
    }

    internal void OnNodeDetach(Character player)
    {
        // In normal mode only the camera changes: it follows the falling player while playing.
        if (NormalMode)
        {
            if (m_state == SessionState.READY)
            {

            }
            else if (Game.Session.Playing)
            {
                Game.Camera.SetTarget(player.Transform, false);
            }
        }
        else if (PachinkoMode)
        {
            // The first release while READY starts the pachinko run and tells Offers. The camera
            // follows the player on every release.
            if (m_state == SessionState.READY)
            {
                StartSession();
                if (PachinkoMode) 
                {
                    Game.Offers.OnPachinkoStart();
                }
            }

            Game.Camera.SetTarget(player.Transform, false);
        }
        else if (PrizeWheelMode)
        {
            if (m_state == SessionState.READY)
            {
                StartSession();
            }
        }
    }
    #endregion

    /// <summary>
    /// Needs m_reviveNode from a normal-mode death. The state goes back to PLAYING at once, the
    /// level is restored after 1 s and the player reappears after 2 s. InitForGame clears
    /// m_hasRevived again.
    /// </summary>
    internal void RewardSecondChance()
    {
        m_state = SessionState.PLAYING;
        Game.UI.ShowInGame();
        Game.Camera.SetTarget(m_reviveNode.Transform, false);
        LeanTween.delayedCall(1.0f, ReviveLevel);
        LeanTween.delayedCall(2.0f, RevivePlayer);

        m_hasRevived = true;
    }

    private void ReviveLevel()
    {
        Game.Level.OnPlayerRevivedStart(m_reviveNode);
        if (m_reviveNode.NotNull())
        {
        }
        else
        {
            Debug.LogError("ReviveLevel m_reviveNode is null");
        }
    }

    /// <summary>
    /// Respawns the player on the revive node without a jump, then brings back the full Level bus
    /// volume and the main music.
    /// </summary>
    private void RevivePlayer()
    {
        Game.Entities.SpawnParticle("revive", m_reviveNode.Transform.position);
        SpawnPlayerForSession(m_reviveNode, false);
        Game.Camera.SetTarget(m_reviveNode.Transform, false);

        Game.UI.DoReviveFlash();

        Game.Level.OnPlayerRevivedAppear();
        Sound.SetBusVolume("Level", 1f);

        Game.MusicManager.PlayMusic("songMain");
    }

    /// <summary>
    /// Runs 3 s after tplGamePrize is grabbed. It pays out the prize and coins, records the play,
    /// extends the start node and drops the player 1 s later, so 4 s after the grab.
    /// </summary>
    private void OnPrizeWheelComplete()
    {
        LeanTween.delayedCall(1f, PrizeWheelDropPlayer);
        Game.Level.PrizeSpinner.GivePrize();
        Game.Inventory.ApplySessionCoins();
        Game.Offers.RegisterPrizeWheelPlayed();
        Game.UI.Title.SetCountUpCoins();
        Game.Level.GetStartNode().ExtendNode(true);
        Game.Stats.AdjustStat("luckySessions", 1);
        Game.UI.Title.SetPrizeWheelMode(false);
    }

    /// <summary>
    /// Detaches the player toward the start node and aims the camera there; UpdateSession's 0.2
    /// check waits on this camera move.
    /// </summary>
    private void PrizeWheelDropPlayer()
    {
        Game.Camera.SetTarget(Game.Level.GetStartNode().Transform, false);
        Game.Player.ForceDetach(true);
        Game.Player.SetFallTarget(Game.Level.GetStartNode().Position);
        Game.Player.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER, -1.0f);
    }

    internal int GetDeathsSinceReward()
    {
        return m_deathsSinceReward;
    }

    internal void ResetDeathsSinceReward()
    {
        m_deathsSinceReward = 0;
    }

    /// <summary>
    /// False when no revive node was recorded or it has been despawned.
    /// </summary>
    internal bool HasReviveNode()
    {
        return m_reviveNode.NotNullOrDespawned();
    }
}
