using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The run-distance board: the player's best, kept in the save's BEST_SCORE, and the friends'
/// all-time scores loaded through the game services, read lowest first by GetNextScore.
/// </summary>
[Serializable]
public class Scoreboard
{
    private const string LEADERBOARD_ID_SCORE = "YOUR_LEADERBOARD_ID_DISTANCE";
    private const string LEADERBOARD_ID_CHARACTERS = "YOUR_LEADERBOARD_ID_CHARACTERS";

    [SerializeField] private int m_newBestBonus = 50;

    public event Action OnScoresUpdated;

    private GameServicesLeaderboard m_leaderboard;
    private int m_nextRow = -1;
    private int m_lastScore = 0;
    private int m_myBestPrevious = 0;
    private string m_topFriendBeatenId = null;
    private string m_topFriendBeatenDisplay = null;

    public static string GetLeaderboardIdScore()
    {
        return LEADERBOARD_ID_SCORE;
    }

    public static string GetLeaderboardIdCharacters()
    {
        return LEADERBOARD_ID_CHARACTERS;
    }

    /// <summary>
    /// Null when no friend was passed this run.
    /// </summary>
    public string TopFriendBeatenId
    {
        get { return m_topFriendBeatenId; }
    }

    public string TopFriendBeatenDisplay
    {
        get { return m_topFriendBeatenDisplay; }
    }

    /// <summary>
    /// Needs the game services. The board reloads on every login change.
    /// </summary>
    public void Init()
    {
        m_myBestPrevious = GetMyBest();

        m_leaderboard = Game.GameServices.GetLeaderboard();
        m_leaderboard.Init(LEADERBOARD_ID_SCORE, UserScope.FriendsOnly, TimeScope.AllTime);
        m_leaderboard.OnLoadstateChanged += OnLoadstateChanged;
        m_leaderboard.OnRefreshRequired += RefreshScores;
        Game.GameServices.OnLoginChanged += RefreshScores;

        RefreshScores();
    }

    /// <summary>
    /// Starts GetNextScore again from the lowest loaded score.
    /// </summary>
    public void InitSession()
    {
        m_nextRow = (m_leaderboard.Loadstate == GameServicesLeaderboard.LoadState.LOADED) ? m_leaderboard.GetNumRows() - 1 : -1;
    }

    public void RefreshScores()
    {
        Game.GameServices.LoadLeaderboard(m_leaderboard);
    }

    /// <summary>
    /// Rows come in rising score order, skipping the player's own row.
    /// </summary>
    public bool GetNextScore(ref GameServicesLeaderboard.GameServicesLeaderboardRow row)
    {
        while (m_nextRow >= 0)
        {
            int index = m_nextRow--;
            if (index != m_leaderboard.GetPlayerIndex())
            {
                row = m_leaderboard.GetRow(index);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Zero means there is no best yet.
    /// </summary>
    public int GetMyBest()
    {
        return Game.Save.GetIntValue(GameSave.KeyInt.BEST_SCORE);
    }

    /// <summary>
    /// The best as it stood before the last submitted run.
    /// </summary>
    public int GetMyBestPrevious()
    {
        return m_myBestPrevious;
    }

    public bool IsNewBest()
    {
        return m_lastScore > m_myBestPrevious;
    }

    public int GetNewBestBonus()
    {
        return IsNewBest() ? m_newBestBonus : 0;
    }

    /// <summary>
    /// Friends are passed in rising score order, so the last one passed is the highest.
    /// </summary>
    public void OnPassedFriend(string playerId, string displayName)
    {
        m_topFriendBeatenId = playerId;
        m_topFriendBeatenDisplay = displayName;
    }

    internal void ClearFriendBeaten()
    {
        m_topFriendBeatenId = null;
        m_topFriendBeatenDisplay = null;
    }

    /// <summary>
    /// Records a finished run: a higher distance becomes the best, and every run goes to the
    /// leaderboard, which keeps the highest.
    /// </summary>
    public void SubmitScore(int score)
    {
        m_myBestPrevious = GetMyBest();
        m_lastScore = score;
        if (score > m_myBestPrevious)
        {
            Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, score);
        }
        Game.GameServices.SubmitScore(score, LEADERBOARD_ID_SCORE, true);
    }

    private void OnLoadstateChanged()
    {
        GameServicesLeaderboard.LoadState state = m_leaderboard.Loadstate;
        if ((state == GameServicesLeaderboard.LoadState.LOADED || state == GameServicesLeaderboard.LoadState.EMPTY) && OnScoresUpdated != null)
        {
            OnScoresUpdated();
        }
    }
}
