using UnityEngine;

/// <summary>
/// One run's score: the distance is the greatest height reached while playing in normal mode,
/// counted from the start chunk at height zero.
/// </summary>
public class Scoring
{
    private int m_distance = 0;

    public int Distance
    {
        get { return m_distance; }
    }

    public void Init()
    {
        m_distance = 0;
    }

    /// <summary>
    /// A new run also forgets the friends passed in the last one.
    /// </summary>
    public void InitSession()
    {
        m_distance = 0;
        Game.Scoreboard.ClearFriendBeaten();
    }

    /// <summary>
    /// Every character reports its height each frame; only heights reached during normal play
    /// count.
    /// </summary>
    public void SetHeight(float y)
    {
        if (Game.Session.Playing && Game.Session.NormalMode && y > m_distance)
        {
            m_distance = (int)y;
        }
    }

    public void Submit()
    {
        Game.Scoreboard.SubmitScore(m_distance);
    }
}
