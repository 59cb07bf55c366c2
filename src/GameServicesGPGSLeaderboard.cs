/*
 * Adapts a Google Play plugin leaderboard to the base class's rows. SetData copies the plugin's
 * score dictionary and player rank for the board's scope and time span, then BaseSetLoaded adds
 * any floating row and sets the load state.
 */
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class GameServicesGPGSLeaderboard : GameServicesLeaderboardInternal
{
    private const string STRING_ERROR = "Error";
    private const string STRING_LOADING = "";
    /// <summary>
    /// Looked up by view index + 1, so keys are 1-based positions.
    /// </summary>
    private Dictionary<int, GPScore> m_scores;
    private int m_playerIndex = -1;

    public GameServicesGPGSLeaderboard(GameServices parent) : base(parent)
    {
    }

    /// <summary>
    /// Uses the plugin's player record for name and avatar when it knows the player, otherwise the
    /// score's own id with an empty name; a missing key gives a rank-0 placeholder row.
    /// </summary>
    protected override GameServicesLeaderboard.GameServicesLeaderboardRow GetRowInternal(int index)
    {
        if (this.m_scores != null)
        {
            GPScore score;
            int key = index + 1;
            if (this.m_scores.TryGetValue(key, out score) && (score != null))
            {
                GooglePlayerTemplate playerById = GooglePlayManager.instance.GetPlayerById(score.playerId);
                if (playerById != null)
                {
                    return new GameServicesLeaderboard.GameServicesLeaderboardRow(score.rank, playerById.playerId, playerById.name, score.score, playerById.icon);
                }
                return new GameServicesLeaderboard.GameServicesLeaderboardRow(score.rank, score.playerId, string.Empty, score.score, null);
            }
        }
        return new GameServicesLeaderboard.GameServicesLeaderboardRow(0, "Error", "Error", 0L, null);
    }

    protected override int GetNumRowsInternal()
    {
        if (this.m_scores != null)
        {
            return this.m_scores.Count;
        }
        return 0;
    }

    protected override int GetPlayerIndexInternal()
    {
        return this.m_playerIndex;
    }

    internal void SetData(GPLeaderBoard leaderBoard)
    {
        if (leaderBoard != null)
        {
            this.m_scores = leaderBoard.GetScoreList(GameServicesGPGS.TranslateCollectionType(this.m_collectionType), GameServicesGPGS.TranslateTimeSpan(this.m_collectionTimeSpan));
            this.m_playerIndex = leaderBoard.GetCurrentPlayerRank(GameServicesGPGS.TranslateTimeSpan(this.m_collectionTimeSpan), GameServicesGPGS.TranslateCollectionType(this.m_collectionType));
            // Converts the 1-based rank to the 0-based index the base class expects; a rank of 0
            // becomes -1, read as not listed.
            this.m_playerIndex--;
            base.BaseSetLoaded();
        }
        else
        {
            // A null board clears the rows but leaves the load state unchanged.
            this.m_scores = null;
        }
    }
}
