using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own online services. Its server is not part of this build, so all state is local:
/// the player counts as logged in once they have a username (the save's USERNAME), and each board
/// holds only the player's own best submitted score.
/// </summary>
public class ProtoNet : GameServices
{
    private ProtoNetSettings m_settings;
    private Dictionary<string, int> m_bestScores = new Dictionary<string, int>();
    private Board m_currentLeaderboard;

    public ProtoNet()
    {
        GameServices.s_type = GameServices.GameServicesProvider.NORVATRO;
    }

    public void Init(ProtoNetSettings settings)
    {
        m_settings = settings;
        Init();
    }

    public override void Init()
    {
        LogIn();
    }

    /// <summary>
    /// Without a username there is nothing to log in with; the name entry asks for one.
    /// </summary>
    public override void LogIn()
    {
        if (IsLoggedIn())
        {
            Debug.Log("ProtoNet logged in as " + Username);
        }
    }

    public override bool IsLoggedIn()
    {
        return Username.NotNullOrEmpty();
    }

    /// <summary>
    /// Blank names are ignored. The login change is picked up by UpdateService.
    /// </summary>
    public void UISetUsername(string name)
    {
        name = name.Trim();
        if (name.Length > m_settings.m_maxUsernameLength)
        {
            name = name.Substring(0, m_settings.m_maxUsernameLength);
        }
        if (name.NotNullOrEmpty())
        {
            Game.Save.SetStringValue(GameSave.KeyString.USERNAME, name);
            LogIn();
        }
    }

    public override string Username
    {
        get { return Game.Save.GetStringValue(GameSave.KeyString.USERNAME); }
    }

    public override string PlayerDisplayName
    {
        get { return Username; }
    }

    public override string PlayerId
    {
        get { return Username; }
    }

    public override Texture2D GetCurrentPlayerAvatar()
    {
        return null;
    }

    protected override bool SubmitScoreInternal(int score, string boardId, bool passed)
    {
        int best;
        if (passed && (!m_bestScores.TryGetValue(boardId, out best) || score > best))
        {
            m_bestScores[boardId] = score;
        }
        return true;
    }

    protected override GameServicesLeaderboardInternal GetCurrentLeaderboard()
    {
        return m_currentLeaderboard;
    }

    public override GameServicesLeaderboard GetLeaderboard()
    {
        return new Board(this);
    }

    public override bool LoadLeaderboard(GameServicesLeaderboard leaderboard)
    {
        Board board = leaderboard as Board;
        if (!TestFailures(board))
        {
            return false;
        }
        m_currentLeaderboard = board;
        int best;
        board.SetScore(m_bestScores.TryGetValue(board.LeaderboardId, out best) ? best : -1);
        return true;
    }

    /// <summary>
    /// A board of at most one row, the player's; a score of -1 means none.
    /// </summary>
    private class Board : GameServicesLeaderboardInternal
    {
        private int m_score = -1;

        public Board(GameServices parent) : base(parent)
        {
        }

        internal void SetScore(int score)
        {
            m_score = score;
            BaseSetLoaded();
        }

        protected override GameServicesLeaderboard.GameServicesLeaderboardRow GetRowInternal(int index)
        {
            return new GameServicesLeaderboard.GameServicesLeaderboardRow(1, m_parentService.PlayerId, m_parentService.PlayerDisplayName, m_score, null);
        }

        protected override int GetNumRowsInternal()
        {
            return (m_score >= 0) ? 1 : 0;
        }

        protected override int GetPlayerIndexInternal()
        {
            return (m_score >= 0) ? 0 : -1;
        }
    }
}
