/*
 * Defines the provider-independent side of online leaderboards, score submission and login
 * tracking. GameServicesLeaderboard reads rows from a subclass and can overlay a floating row for
 * the local player's newest score, shifting later rows down by one.
 * GameServicesLeaderboardInternal adds load-state control and, in BaseSetLoaded, takes that score
 * from the parent GameServices. GameServices keeps per-board recent scores and request times keyed
 * by a hash of the board id, holds one pending score while logged out, and polls login and network
 * state from UpdateService; subclasses supply the provider calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public abstract class GameServicesLeaderboard
{
    /// <summary>
    /// A value type, so ShiftRank changes only the caller's copy; GetRow relies on this to raise a
    /// rank without touching the subclass's data.
    /// </summary>
    public struct GameServicesLeaderboardRow
    {
        private int m_rank;
        private string m_playerName;
        private string m_playerId;
        private long m_score;
        private Texture2D m_avatar;

        public GameServicesLeaderboardRow(int rank, string playerId, string playerName, long score, Texture2D avatar)
        {
            this.m_rank = rank;
            this.m_playerName = playerName;
            this.m_playerId = playerId;
            this.m_score = score;
            this.m_avatar = avatar;
        }

        public int Rank
        {
            get
            {
                return this.m_rank;
            }
        }

        public string PlayerName
        {
            get
            {
                return this.m_playerName;
            }
        }

        public string PlayerId
        {
            get
            {
                return this.m_playerId;
            }
        }

        public long Score
        {
            get
            {
                return this.m_score;
            }
        }

        public Texture2D Avatar
        {
            get
            {
                return this.m_avatar;
            }
        }

        internal void ShiftRank(int shift)
        {
            this.m_rank += shift;
        }
    }

    public delegate void LoadEvent();
    public enum LoadState
    {
        NONE,
        LOADING,
        LOADED,
        FAILED,
        EMPTY,
        OFFLINE,
        UNAUTHORISED
    }

    /// <summary>
    /// Init resets it to NONE without raising OnLoadstateChanged; SetLoadState in the subclass is
    /// the path that raises the event.
    /// </summary>
    protected GameServicesLeaderboard.LoadState m_loadstate;
    protected GameServices m_parentService;
    private string m_currentId;
    protected UserScope m_collectionType;
    protected TimeScope m_collectionTimeSpan = TimeScope.AllTime;
    private GameServicesLeaderboard.GameServicesLeaderboardRow m_floatingPlayerRow;
    /// <summary>
    /// floatingShiftStart is the view index where the floating row appears, with -1 meaning no
    /// floating row; floatingShiftStop is the last view index whose row is taken from one position
    /// earlier.
    /// </summary>
    private int floatingShiftStart = -1;
    private int floatingShiftStop = -1;

    public GameServicesLeaderboard(GameServices parentService)
    {
        m_parentService = parentService;
    }

    public event GameServicesLeaderboard.LoadEvent OnLoadstateChanged;
    /// <summary>
    /// Raised only through DoRefresh, which login changes and provider callbacks call.
    /// </summary>
    public event GameServicesLeaderboard.LoadEvent OnRefreshRequired;
    public GameServicesLeaderboard.LoadState Loadstate
    {
        get
        {
            return this.m_loadstate;
        }
    }

    public bool IsWaitingForScores
    {
        get
        {
            return this.m_loadstate == GameServicesLeaderboard.LoadState.LOADING;
        }
    }

    protected void LoadStateChanged()
    {
        if (this.OnLoadstateChanged != null)
        {
            this.OnLoadstateChanged();
        }
    }
    public void DoRefresh()
    {
        if (this.OnRefreshRequired != null)
        {
            this.OnRefreshRequired();
        }
    }
    /// <summary>
    /// Leaves the floating-row indices alone; BaseSetLoaded resets them on each load.
    /// </summary>
    public void Init(string id, UserScope col, TimeScope timeSpan)
    {
        this.m_loadstate = GameServicesLeaderboard.LoadState.NONE;
        this.m_currentId = id;
        this.m_collectionType = col;
        this.m_collectionTimeSpan = timeSpan;
    }

    public TimeScope TimeSpan
    {
        get
        {
            return this.m_collectionTimeSpan;
        }
    }

    public UserScope CollectionType
    {
        get
        {
            return this.m_collectionType;
        }
    }

    public string LeaderboardId
    {
        get
        {
            return this.m_currentId;
        }
    }

    public void ResetFloatingPlayerScore()
    {
        this.floatingShiftStop = this.floatingShiftStart = -1;
    }

    /// <summary>
    /// Scans upward from the player's row for the first row scoring more. If the player is listed
    /// and the new score is higher, the row moves up: with scores 100, 80, 50, 30 and the player at
    /// index 3, a new 70 stops at 80, giving start 2 and stop 3, so the view shows 100, 80, player
    /// 70, 50 and the old 30 row drops out. A score not above the listed one leaves the indices as
    /// they were, which BaseSetLoaded has just reset to -1, so no floating row shows.
    /// </summary>
    public void SetFloatingPlayerScore(int score, string playerId, string playerName, Texture2D avatar)
    {
        int index = this.GetPlayerIndexInternal();
        if (index >= 0)
        {
            GameServicesLeaderboard.GameServicesLeaderboardRow glr = this.GetRowInternal(index);
            if (score > glr.Score)
            {
                this.floatingShiftStop = index;
                if (index > 0)
                {
                    int i = index - 1;
                    this.floatingShiftStart = 0;
                    while (i >= 0)
                    {
                        GameServicesLeaderboard.GameServicesLeaderboardRow row2 = this.GetRowInternal(i);
                        if (row2.Score > score)
                        {
                            this.floatingShiftStart = i + 1;
                            break;
                        }
                        i--;
                    }
                }
                else
                {
                    // Already at the top: the floating row just replaces row 0 and nothing shifts.
                    this.floatingShiftStart = 0;
                    this.floatingShiftStop = 0;
                }
            }
        }
        else
        {
            // Not listed: the row is inserted, so stop equals the internal count and GetNumRows
            // grows by one. With scores 100, 80, 50 and a new 60, start becomes 2 and the view
            // reads 100, 80, player 60, 50.
            this.floatingShiftStop = this.GetNumRowsInternal();
            this.floatingShiftStart = 0;
            for (int i = this.floatingShiftStop - 1; i >= 0; i--)
            {
                if (this.GetRowInternal(i).Score > score)
                {
                    this.floatingShiftStart = i + 1;
                    break;
                }
            }
        }
        // Its rank is the view position, start + 1, not a rank from the provider.
        this.m_floatingPlayerRow = new GameServicesLeaderboard.GameServicesLeaderboardRow(this.floatingShiftStart + 1, playerId, playerName, score, avatar);
    }

    /// <summary>
    /// Past the floating row up to stop, rows come from one index earlier with rank raised by one;
    /// beyond stop the internal index lines up again, because the player's old row at stop is
    /// dropped or, for an inserted row, stop is the new last index.
    /// </summary>
    public GameServicesLeaderboard.GameServicesLeaderboardRow GetRow(int index)
    {
        if (this.HasFloatingPlayer())
        {
            if (index == this.floatingShiftStart)
            {
                return this.m_floatingPlayerRow;
            }
            if ((index > this.floatingShiftStart) && (index <= this.floatingShiftStop))
            {
                GameServicesLeaderboard.GameServicesLeaderboardRow row = this.GetRowInternal(index - 1);
                row.ShiftRank(1);
                return row;
            }
            return this.GetRowInternal(index);
        }
        return this.GetRowInternal(index);
    }

    private bool HasFloatingPlayer()
    {
        return (this.floatingShiftStart != -1);
    }

    /// <summary>
    /// The view grows by one only when the floating row was inserted rather than moved, which
    /// SetFloatingPlayerScore marks by setting stop to the internal count.
    /// </summary>
    public int GetNumRows()
    {
        if ((this.HasFloatingPlayer() && (this.floatingShiftStop == this.GetNumRowsInternal())))
        {
            return (this.floatingShiftStop + 1);
        }
        return this.GetNumRowsInternal();
    }

    /// <summary>
    /// Returns the floating row's index when one is shown, otherwise the subclass's index, where -1
    /// means the player is not listed.
    /// </summary>
    public int GetPlayerIndex()
    {
        if (this.HasFloatingPlayer())
        {
            return this.floatingShiftStart;
        }
        return this.GetPlayerIndexInternal();
    }

    protected abstract GameServicesLeaderboardRow GetRowInternal(int index);
    protected abstract int GetNumRowsInternal();
    protected abstract int GetPlayerIndexInternal();
}

public abstract class GameServicesLeaderboardInternal : GameServicesLeaderboard
{
    public GameServicesLeaderboardInternal(GameServices parent) : base(parent)
    {
    }

    /// <summary>
    /// Raises OnLoadstateChanged only on an actual change and when silent is false; setting the
    /// same state twice raises nothing.
    /// </summary>
    public void SetLoadState(GameServicesLeaderboard.LoadState s, bool silent = false)
    {
        if (this.m_loadstate != s)
        {
            this.m_loadstate = s;
            if (!silent)
            {
                this.LoadStateChanged();
            }
        }
    }

    /// <summary>
    /// Subclasses call this after replacing their rows. A recent score of 0 still counts, since
    /// GetRecentScore uses -1 for none. The LOADED or EMPTY test uses GetNumRows, so an empty board
    /// with a recent score shows one floating row and is LOADED.
    /// </summary>
    protected void BaseSetLoaded()
    {
        this.ResetFloatingPlayerScore();
        int recentScore = this.m_parentService.GetRecentScore(this.LeaderboardId);
        if (recentScore >= 0)
        {
            this.SetFloatingPlayerScore(recentScore, this.m_parentService.PlayerId, this.m_parentService.PlayerDisplayName, this.m_parentService.GetCurrentPlayerAvatar());
        }
        if (this.GetNumRows() > 0)
        {
            this.SetLoadState(GameServicesLeaderboard.LoadState.LOADED, false);
        }
        else
        {
            this.SetLoadState(GameServicesLeaderboard.LoadState.EMPTY, false);
        }
    }
}

public abstract class GameServices
{
    public enum GameServicesProvider
    {
        NORVATRO,
        GAME_CENTER,
        GOOGLE_PLAY,
        GAME_CIRCLE
    }

    /// <summary>
    /// Static and set by subclass constructors (GameServicesGPGS sets GOOGLE_PLAY), so it reports
    /// the most recently constructed provider.
    /// </summary>
    public static GameServicesProvider Provider
    {
        get
        {
            return s_type;
        }
    }

    /// <summary>
    /// Their product, 6, sizes RequestRecord's array.
    /// </summary>
    public const int TimeScopeTotal = 3;
    public const int UserScopeTotal = 2;

    public delegate void LoginEvent();
    public event LoginEvent OnLoginChanged;

    public delegate void ReconcileAchievementEvent();
    public event ReconcileAchievementEvent OnReconcileAchievements;

    /// <summary>
    /// Snapshot of the last polled login, network and player id state that UpdateService compares
    /// against; it starts logged out, offline and with a null id, so the first poll reports a
    /// change whenever PlayerId is not null.
    /// </summary>
    private bool m_loggedIn;
    private bool m_isOnline;
    /// <summary>
    /// One pending score kept while logged out; a later passed score for any board overwrites it.
    /// </summary>
    private string m_lastScoreSubmitId;
    private int m_lastScoreSubmitScore;
    private string m_lastLoginId;
    private float m_loginStatusTimer;
    /// <summary>
    /// Both dictionaries are keyed by Utils.StringToHash of the leaderboard id.
    /// </summary>
    private Dictionary<int, RequestRecord> m_requestRegister = new Dictionary<int, RequestRecord>();
    private Dictionary<int, int> m_recentScores = new Dictionary<int, int>();
    protected bool m_debug = true;
    public void ClearLastSubmittedScore()
    {
        this.m_lastScoreSubmitId = null;
        this.m_lastScoreSubmitScore = 0;
    }

    private float LOGIN_STATUS_INTERVAL = 5f;
    protected static GameServicesProvider s_type = GameServicesProvider.NORVATRO;

    protected GameServices()
    {
    }

    protected void ReconcileAchievements()
    {
        if (this.OnReconcileAchievements != null)
        {
            this.OnReconcileAchievements();
        }
    }

    private bool IsOnline()
    {
        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

    /// <summary>
    /// True when the board was never requested or its current scope and time span were last
    /// requested over 60 seconds ago. A slot never set in an existing record reads 0, so elapsed is
    /// the whole time since startup.
    /// </summary>
    protected bool HasRequestIntervalPassed(GameServicesLeaderboard lb)
    {
        float elapsed;
        int key = Utils.StringToHash(lb.LeaderboardId);
        RequestRecord record;
        if (this.m_requestRegister.TryGetValue(key, out record))
        {
            elapsed = Time.realtimeSinceStartup - record.GetLastReqTime(lb.CollectionType, lb.TimeSpan);
            return (elapsed > 60f);
        }
        return true;
    }

    public int GetRecentScore(string leaderboardId)
    {
        int score;
        if (this.m_recentScores.TryGetValue(Utils.StringToHash(leaderboardId), out score))
        {
            return score;
        }
        return -1;
    }

    public void ClearRecentScores()
    {
        this.m_recentScores.Clear();
    }

    /// <summary>
    /// Keeps the highest score per board: with 50 stored, 40 is ignored and 70 replaces it.
    /// </summary>
    public void SubmitRecentScore(string leaderboardId, int score)
    {
        int hashedId = Utils.StringToHash(leaderboardId);
        int currentScore = 0;
        if (this.m_recentScores.TryGetValue(hashedId, out currentScore))
        {
            if (score > currentScore)
            {
                this.m_recentScores[hashedId] = score;
            }
        }
        else
        {
            this.m_recentScores[hashedId] = score;
        }
    }

    /// <summary>
    /// Stamps only the slot for the board's current scope and time span; other slots of the same
    /// board keep their times.
    /// </summary>
    protected void RegisterRequest(GameServicesLeaderboard lb)
    {
        int key = Utils.StringToHash(lb.LeaderboardId);
        RequestRecord record;
        if (this.m_requestRegister.TryGetValue(key, out record))
        {
            record.SetLastReqTime(lb.CollectionType, lb.TimeSpan);
        }
        else
        {
            record = new RequestRecord();
            record.SetLastReqTime(lb.CollectionType, lb.TimeSpan);
            this.m_requestRegister[key] = record;
        }
    }

    /// <summary>
    /// Network is checked before login, so a device that is both offline and logged out reports
    /// OFFLINE.
    /// </summary>
    protected bool TestFailures(GameServicesLeaderboardInternal leaderboard)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            leaderboard.SetLoadState(GameServicesLeaderboard.LoadState.OFFLINE, false);
            return false;
        }
        if (!this.IsLoggedIn())
        {
            leaderboard.SetLoadState(GameServicesLeaderboard.LoadState.UNAUTHORISED, false);
            return false;
        }
        return true;
    }

    public virtual bool SupportsLeaderboardChallenges()
    {
        return false;
    }

    public virtual void IssueLeaderboardChallenge(string leaderboardId, string message, string friendId)
    {
        Debug.Log("IssueLeaderboardChallenge not supported");
    }

    /// <summary>
    /// Only scores with passed set update the recent score or the pending score; while logged in
    /// the provider call still receives unpassed scores and decides what to do with them.
    /// </summary>
    public bool SubmitScore(int score, string boardId, bool passed)
    {
        if (this.IsLoggedIn())
        {
            if (passed)
            {
                this.SubmitRecentScore(boardId, score);
            }
            return this.SubmitScoreInternal(score, boardId, passed);
        }
        if (passed)
        {
            this.m_lastScoreSubmitId = boardId;
            this.m_lastScoreSubmitScore = score;
        }
        return false;
    }

    /// <summary>
    /// The timer keeps counting during play, so the first frame after inGame turns false checks at
    /// once if more than 5 seconds have built up.
    /// </summary>
    public virtual void UpdateService(bool inGame)
    {
        this.m_loginStatusTimer += Time.deltaTime;
        if ((!inGame && (this.m_loginStatusTimer > this.LOGIN_STATUS_INTERVAL)))
        {
            this.m_loginStatusTimer = 0f;
            if (((this.IsLoggedIn() != this.m_loggedIn) || (this.IsOnline() != this.m_isOnline)) || (this.m_lastLoginId != this.PlayerId))
            {
                this.LoginStatusChanged();
                this.m_lastLoginId = this.PlayerId;
                this.m_loggedIn = this.IsLoggedIn();
                this.m_isOnline = this.IsOnline();
            }
        }
    }

    /// <summary>
    /// After the resubmission it refreshes the current board and raises OnLoginChanged; the pending
    /// score stays set, so it is sent again on each later login change until
    /// ClearLastSubmittedScore runs.
    /// </summary>
    private void LoginStatusChanged()
    {
        // Recent scores are cleared before the resubmission below, so on a login change the pending
        // score's recent entry is kept for the refresh.
        this.ClearRecentScores();
        if ((this.IsLoggedIn() && (this.m_lastScoreSubmitId != null)))
        {
            this.SubmitScore(this.m_lastScoreSubmitScore, this.m_lastScoreSubmitId, true);
        }
        if (this.GetCurrentLeaderboard() != null)
        {
            this.GetCurrentLeaderboard().DoRefresh();
        }
        if (this.OnLoginChanged != null)
        {
            this.OnLoginChanged();
        }
    }

    public virtual void ShowNativeLeaderboardUI(string boardId)
    {
        Debug.Log("ShowNativeLeaderboardUI Not Implemented");
    }

    public virtual void ShowNativeLeaderboardUI()
    {
        Debug.Log("ShowNativeLeaderboardUI Not Implemented");
    }

    public virtual void ReportAchievement(string achievementId)
    {
    }

    public abstract Texture2D GetCurrentPlayerAvatar();

    public abstract void Init();
    public abstract void LogIn();
    protected abstract bool SubmitScoreInternal(int score, string boardId, bool passed);
    protected abstract GameServicesLeaderboardInternal GetCurrentLeaderboard();
    public abstract GameServicesLeaderboard GetLeaderboard();
    public abstract bool LoadLeaderboard(GameServicesLeaderboard leaderboard);
    public abstract bool IsLoggedIn();
    public abstract string Username { get; }
    public abstract string PlayerDisplayName { get; }
    public abstract string PlayerId { get; }

    /// <summary>
    /// Holds one request time per scope pair at index collection * 3 + span; with Unity's values
    /// Global 0, FriendsOnly 1 and Today 0, Week 1, AllTime 2, FriendsOnly with AllTime uses index
    /// 5.
    /// </summary>
    protected class RequestRecord
    {
        public float[] m_lastRequestTime = new float[6];

        public float GetLastReqTime(UserScope collection, TimeScope span)
        {
            int index = (((int)collection) * TimeScopeTotal) + (int)span;
            return this.m_lastRequestTime[index];
        }

        public void SetLastReqTime(UserScope collection, TimeScope span)
        {
            int index = (((int)collection) * TimeScopeTotal) + (int)span;
            // Uses Time.realtimeSinceStartup, as HasRequestIntervalPassed does, so time scale does
            // not stretch the 60-second interval.
            this.m_lastRequestTime[index] = Time.realtimeSinceStartup;
        }
    }
}
