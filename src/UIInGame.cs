/*
 * The in-game HUD, refreshed every frame. In endless mode it shows the distance travelled;
 * otherwise it shows the distance left in the level. It also passes the session coin total to a
 * tally text. InitSession shows the player's best score and sets the coin tally to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInGame : UIScreen
{
    [SerializeField]
    private UIScore m_score = null;

    [SerializeField]
    private UIScore m_scoreBest = null;

    [SerializeField]
    private UITallyText m_coins = null;

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    void Update()
    {
        if (Game.Instance.ProgressMode == Game.LevelProgressMode.ENDLESS)
        {
            m_score.SetScore((int)Game.Session.Score.Distance);
        }
        else
        {
            // Example: a 500 level with 520 travelled shows 0 rather than −20. The int cast drops
            // the fraction.
            int distanceRemaining = (int)((Game.Level.LevelTotalDistance - Game.Session.Score.Distance).ClampToFloor(0));
            m_score.SetScore(distanceRemaining);
        }
        
        
        m_coins.SetTargetValue(Game.Inventory.SessionCoins);
    }

    public void Init()
    {
        m_score.Init();
        m_scoreBest.Init();
        
        // Init ends hidden, so the HUD appears only when the screen is later shown.
        Hide();
    }

    public void InitSession()
    {
        m_scoreBest.SetScore(Game.Scoreboard.GetMyBest());
        m_coins.SetTargetValue(0, 0);
    }

    #region Input functions
    #endregion
}
