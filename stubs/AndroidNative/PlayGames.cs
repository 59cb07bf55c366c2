// Stands in for the Android Native plug-in's Google Play Games services: no service; connecting signs
// in one local player, and submitted scores and unlocked achievements are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public enum GPCollectionType
{
    GLOBAL,
    FRIENDS,
    TOTAL
}

public enum GPBoardTimeSpan
{
    ALL_TIME,
    WEEK,
    TODAY,
    TOTAL
}

public class GooglePlayConnection
{
    private const float CONNECT_TIME = 0.5f;

    public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
    public static Action<GPConnectionState> ActionConnectionStateChanged;

    private static readonly GooglePlayConnection s_instance = new GooglePlayConnection();

    static GooglePlayConnection()
    {
        Host.Resetting += () =>
        {
            state = GPConnectionState.STATE_DISCONNECTED;
            ActionConnectionStateChanged = null;
        };
    }

    public static GooglePlayConnection instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// Always ends connected after CONNECT_TIME, with the same fixed local player signed in through
    /// SignIn. The plug-in signs in through Play Games, which can fail or be cancelled; neither can
    /// happen here.
    /// </summary>
    public void connect()
    {
        if (state != GPConnectionState.STATE_DISCONNECTED)
        {
            return;
        }
        SetState(GPConnectionState.STATE_CONNECTING);
        LeanTween.delayedCall(CONNECT_TIME, () =>
        {
            GooglePlayManager.instance.SignIn();
            SetState(GPConnectionState.STATE_CONNECTED);
        });
    }

    private static void SetState(GPConnectionState newState)
    {
        state = newState;
        if (ActionConnectionStateChanged != null)
        {
            ActionConnectionStateChanged(newState);
        }
    }
}

public class GooglePlayManager
{
    private const float REQUEST_TIME = 0.1f;

    public static Action<GooglePlayResult> ActionScoreRequestReceived;
    public static Action<GooglePlayResult> ActionPlayerScoreUpdated;
    public static Action<GooglePlayResult> ActionFriendsListLoaded;
    public static Action<GP_GamesResult> ActionScoreSubmited;

    private static GooglePlayManager s_instance = new GooglePlayManager();

    static GooglePlayManager()
    {
        Host.Resetting += () =>
        {
            s_instance = new GooglePlayManager();
            ActionScoreRequestReceived = null;
            ActionPlayerScoreUpdated = null;
            ActionFriendsListLoaded = null;
            ActionScoreSubmited = null;
        };
    }

    private GooglePlayerTemplate m_player;
    private readonly Dictionary<string, GooglePlayerTemplate> m_players = new Dictionary<string, GooglePlayerTemplate>();
    private readonly Dictionary<string, GPLeaderBoard> m_boards = new Dictionary<string, GPLeaderBoard>();
    private readonly HashSet<string> m_achievements = new HashSet<string>();

    public static GooglePlayManager instance
    {
        get { return s_instance; }
    }

    public GooglePlayerTemplate player
    {
        get { return m_player; }
    }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        GPLeaderBoard board;
        m_boards.TryGetValue(leaderboardId, out board);
        return board;
    }

    public GooglePlayerTemplate GetPlayerById(string playerId)
    {
        GooglePlayerTemplate found;
        m_players.TryGetValue(playerId, out found);
        return found;
    }

    public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        LeanTween.delayedCall(REQUEST_TIME, () =>
        {
            if (m_player != null)
            {
                Board(leaderboardId).LoadAround(m_player.playerId, maxResults);
            }
            Raise(ActionScoreRequestReceived, new GooglePlayResult(m_player != null));
        });
    }

    public void SubmitScoreById(string leaderboardId, long score)
    {
        LeanTween.delayedCall(REQUEST_TIME, () =>
        {
            if (m_player != null)
            {
                Board(leaderboardId).Submit(m_player.playerId, score);
            }
            Raise(ActionScoreSubmited, new GP_GamesResult(m_player != null));
        });
    }

    /// <summary>
    /// Only logs the id, and no leaderboard screen opens. The plug-in shows Play Games' own
    /// leaderboard UI for that board.
    /// </summary>
    public void ShowLeaderBoardById(string leaderboardId)
    {
        Debug.Log("GooglePlayManager.ShowLeaderBoardById " + leaderboardId);
    }

    /// <summary>
    /// Only logs, and no screen opens. The plug-in shows Play Games' list of all leaderboards.
    /// </summary>
    public void ShowLeaderBoardsUI()
    {
        Debug.Log("GooglePlayManager.ShowLeaderBoardsUI");
    }

    /// <summary>
    /// An unlock is kept only in this manager's set and is logged once per id while a player is
    /// signed in. Nothing is sent to Play Games, as the plug-in would do.
    /// </summary>
    public void UnlockAchievementById(string achievementId)
    {
        if (m_player != null && m_achievements.Add(achievementId))
        {
            Debug.Log("GooglePlayManager.UnlockAchievementById " + achievementId);
        }
    }

    // For a test's own setup: another player's score on a board.
    public void AddTestScore(string leaderboardId, string playerId, string name, long score)
    {
        m_players[playerId] = new GooglePlayerTemplate(playerId, name, null);
        Board(leaderboardId).Submit(playerId, score);
    }

    internal void SignIn()
    {
        if (m_player == null)
        {
            m_player = new GooglePlayerTemplate("local_player", "Player", new Texture2D(1, 1));
            m_players[m_player.playerId] = m_player;
        }
    }

    private GPLeaderBoard Board(string leaderboardId)
    {
        GPLeaderBoard board = GetLeaderBoard(leaderboardId);
        if (board == null)
        {
            board = new GPLeaderBoard();
            m_boards[leaderboardId] = board;
        }
        return board;
    }

    private static void Raise<T>(Action<T> action, T result)
    {
        if (action != null)
        {
            action(result);
        }
    }
}

public class GooglePlayResult
{
    public bool isSuccess;

    internal GooglePlayResult(bool success)
    {
        isSuccess = success;
    }
}

public class GP_GamesResult : GooglePlayResult
{
    internal GP_GamesResult(bool success) : base(success)
    {
    }
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
    public Texture2D icon;

    internal GooglePlayerTemplate(string playerId, string name, Texture2D icon)
    {
        this.playerId = playerId;
        this.name = name;
        this.icon = icon;
    }
}

public class GPScore
{
    public int rank;
    public string playerId;
    public long score;
}

// One board: each player's best score, and the ranks loaded by the last player-centred request.
// Time spans and collections all read the same scores.
public class GPLeaderBoard
{
    private readonly List<string> m_order = new List<string>();
    private readonly Dictionary<string, long> m_best = new Dictionary<string, long>();
    private Dictionary<int, GPScore> m_loaded = new Dictionary<int, GPScore>();
    private int m_playerRank;

    public Dictionary<int, GPScore> GetScoreList(GPCollectionType collection, GPBoardTimeSpan span)
    {
        return m_loaded;
    }

    public int GetCurrentPlayerRank(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return m_playerRank;
    }

    public int GetNumScores(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return m_loaded.Count;
    }

    internal void Submit(string playerId, long score)
    {
        long best;
        if (!m_best.TryGetValue(playerId, out best))
        {
            m_order.Add(playerId);
            m_best[playerId] = score;
        }
        else if (score > best)
        {
            m_best[playerId] = score;
        }
    }

    // Loads up to maxResults ranks around the player (from the top when the player has no score).
    internal void LoadAround(string playerId, int maxResults)
    {
        List<string> ranked = new List<string>(m_order);
        // Highest first; equal scores keep the order they were first submitted in.
        ranked.Sort((a, b) => m_best[a] != m_best[b] ? m_best[b].CompareTo(m_best[a]) : m_order.IndexOf(a).CompareTo(m_order.IndexOf(b)));
        int own = ranked.IndexOf(playerId);
        int first = Mathf.Max(0, Mathf.Min(own - maxResults / 2, ranked.Count - maxResults));
        m_loaded = new Dictionary<int, GPScore>();
        for (int i = first; i < ranked.Count && i < first + maxResults; i++)
        {
            GPScore s = new GPScore();
            s.rank = i + 1;
            s.playerId = ranked[i];
            s.score = m_best[ranked[i]];
            m_loaded[s.rank] = s;
        }
        m_playerRank = own + 1;
    }
}
