/*
 * Connects the abstract game services to a Google Play plugin through GooglePlayManager and
 * GooglePlayConnection. Init subscribes to plugin callbacks and schedules a login three seconds
 * later; once connected, the current leaderboard refreshes and achievements are reconciled.
 * LoadLeaderboard either reuses the plugin's cached board or starts a player-centred request, and
 * OnScoreListLoaded later feeds the result to the board held in m_currentLeaderBoard. Player name,
 * id and avatar come from the plugin while connected and are empty or null otherwise.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameServicesGPGS : GameServices
{
    /// <summary>
    /// Setting the shared static here means constructing this object switches Provider to
    /// GOOGLE_PLAY.
    /// </summary>
    public GameServicesGPGS()
    {
        GameServices.s_type = GameServices.GameServicesProvider.GOOGLE_PLAY;
    }
    private const int SCORES_TO_LOAD = 25;
    /// <summary>
    /// The only board that receives async score results; LoadLeaderboard sets it when it starts a
    /// request, not when it reuses cached data.
    /// </summary>
    private GameServicesGPGSLeaderboard m_currentLeaderBoard;

    protected override GameServicesLeaderboardInternal GetCurrentLeaderboard()
    {
        return this.m_currentLeaderBoard;
    }

    public override bool IsLoggedIn()
    {
        return (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED);
    }

    public override string Username
    {
        get
        {
            if (this.IsLoggedIn())
            {
                return GooglePlayManager.instance.player.name;
            }
            return string.Empty;
        }
    }

    public override string PlayerDisplayName
    {
        get
        {
            return this.Username;
        }
    }

    public override Texture2D GetCurrentPlayerAvatar()
    {
        if (this.IsLoggedIn())
        {
            return GooglePlayManager.instance.player.icon;
        }
        return null;
    }

    public override string PlayerId
    {
        get
        {
            if (this.IsLoggedIn())
            {
                return GooglePlayManager.instance.player.playerId;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Each call adds the handlers again, so after two calls every callback runs twice.
    /// </summary>
    public override void Init()
    {
        GooglePlayManager.ActionScoreRequestReceived += OnScoreListLoaded;
        GooglePlayManager.ActionPlayerScoreUpdated += OnScoreUpdated;
        GooglePlayManager.ActionFriendsListLoaded += OnFriendsLoaded;
        GooglePlayManager.ActionScoreSubmited += OnScoreSubmitted;
        GooglePlayConnection.ActionConnectionStateChanged += OnConnectionChanged;
        LeanTween.delayedCall(3f, DelayedLogin);
    }

    private void DelayedLogin()
    {
        this.LogIn();
    }

    private void OnScoreSubmitted(GP_GamesResult result)
    {
    }

    private void OnConnectionChanged(GPConnectionState state)
    {
        if (state == GPConnectionState.STATE_CONNECTED)
        {
            if (this.m_currentLeaderBoard != null)
            {
                this.m_currentLeaderBoard.DoRefresh();
            }

            this.ReconcileAchievements();
        }
    }

    public override void LogIn()
    {
        // Skips connecting while a connection is already up or in progress.
        if (!this.IsLoggedIn() && (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTING))
        {
            GooglePlayConnection.instance.connect();
        }
    }

    public override GameServicesLeaderboard GetLeaderboard()
    {
        return new GameServicesGPGSLeaderboard(this);
    }

    /// <summary>
    /// A scope other than the two known ones logs an error and returns TOTAL; TranslateTimeSpan
    /// does the same for time spans.
    /// </summary>
    public static GPCollectionType TranslateCollectionType(UserScope colType)
    {
        switch (colType)
        {
            case UserScope.Global:
                return GPCollectionType.GLOBAL;

            case UserScope.FriendsOnly:
                return GPCollectionType.FRIENDS;
        }
        Debug.LogError("Unrecognised enum " + colType);
        return GPCollectionType.TOTAL;
    }

    public static GPBoardTimeSpan TranslateTimeSpan(TimeScope span)
    {
        switch (span)
        {
            case TimeScope.AllTime:
                return GPBoardTimeSpan.ALL_TIME;

            case TimeScope.Week:
                return GPBoardTimeSpan.WEEK;

            case TimeScope.Today:
                return GPBoardTimeSpan.TODAY;
        }
        Debug.LogError("Unrecognised enum " + span);
        return GPBoardTimeSpan.TOTAL;
    }

    /// <summary>
    /// Returns false only when offline or not logged in, in which case the board is marked OFFLINE
    /// or UNAUTHORISED. Within the 60-second interval, cached provider data is used if there is
    /// any. Otherwise a player-centered load of SCORES_TO_LOAD rows starts.
    /// </summary>
    public override bool LoadLeaderboard(GameServicesLeaderboard leaderboard)
    {
        // TestFailures marks the board OFFLINE or UNAUTHORISED on failure; the as-casts here
        // expect a board created by GetLeaderboard.
        if (this.TestFailures(leaderboard as GameServicesLeaderboardInternal))
        {
            GameServicesGPGSLeaderboard gpgsLeaderboard = leaderboard as GameServicesGPGSLeaderboard;
            GPLeaderBoard leaderBoard = GooglePlayManager.instance.GetLeaderBoard(leaderboard.LeaderboardId);
            // Resetting to NONE first means the LOADED or EMPTY state set through SetData is
            // always a change and raises OnLoadstateChanged.
            gpgsLeaderboard.SetLoadState(GameServicesLeaderboard.LoadState.NONE, false);
            // Within the interval but with no cached rows for this scope, control falls through to
            // a fresh request.
            if (!this.HasRequestIntervalPassed(leaderboard) && (leaderBoard != null))
            {
                int numScores = leaderBoard.GetNumScores(TranslateTimeSpan(leaderboard.TimeSpan), TranslateCollectionType(leaderboard.CollectionType));
                if (numScores > 0)
                {
                    gpgsLeaderboard.SetData(leaderBoard);
                    return true;
                }
            }
            this.m_currentLeaderBoard = gpgsLeaderboard;
            this.m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.LOADING, false);
            // The plugin answers through OnScoreListLoaded.
            GooglePlayManager.instance.LoadPlayerCenteredScores(this.m_currentLeaderBoard.LeaderboardId, TranslateTimeSpan(this.m_currentLeaderBoard.TimeSpan), TranslateCollectionType(this.m_currentLeaderBoard.CollectionType), SCORES_TO_LOAD);
            // Stamped when the request starts, so a second load within 60 seconds reuses whatever
            // the plugin has cached.
            this.RegisterRequest(this.m_currentLeaderBoard);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unpassed scores are not sent, yet the result is true either way.
    /// </summary>
    protected override bool SubmitScoreInternal(int score, string boardId, bool passed)
    {
        if (passed)
        {
            GooglePlayManager.instance.SubmitScoreById(boardId, score);
        }
        return true;
    }

    private void OnScoreUpdated(GooglePlayResult result)
    {
    }

    /// <summary>
    /// Results go to whichever board is current when the callback arrives; a failure marks it
    /// FAILED, and a success with no current board is dropped.
    /// </summary>
    private void OnScoreListLoaded(GooglePlayResult result)
    {
        if (result.isSuccess)
        {
            if (this.m_currentLeaderBoard != null)
            {
                this.m_currentLeaderBoard.SetData(GooglePlayManager.instance.GetLeaderBoard(this.m_currentLeaderBoard.LeaderboardId));
                return;
            }
            else
            {
                return;
            }
        }
        if (this.m_currentLeaderBoard != null)
        {
            this.m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.FAILED, false);
        }
    }

    /// <summary>
    /// A loaded friends list makes the current board raise OnRefreshRequired.
    /// </summary>
    private void OnFriendsLoaded(GooglePlayResult result)
    {
        if (result.isSuccess)
        {
            if (this.m_currentLeaderBoard != null)
            {
                this.m_currentLeaderBoard.DoRefresh();
            }
        }
    }

    /// <summary>
    /// A null id shows the current board if one was loaded, otherwise the list of all boards.
    /// </summary>
    public override void ShowNativeLeaderboardUI(string boardId)
    {
        if (boardId == null)
        {
            if (this.m_currentLeaderBoard != null)
            {
                GooglePlayManager.instance.ShowLeaderBoardById(this.m_currentLeaderBoard.LeaderboardId);
            }
            else
            {
                GooglePlayManager.instance.ShowLeaderBoardsUI();
            }
        }
        else
        {
            GooglePlayManager.instance.ShowLeaderBoardById(boardId);
        }
    }

    public override void ShowNativeLeaderboardUI()
    {
        GooglePlayManager.instance.ShowLeaderBoardsUI();
    }

    public override void ReportAchievement(string achievementId)
    {
        GooglePlayManager.instance.UnlockAchievementById(achievementId);
    }
}
