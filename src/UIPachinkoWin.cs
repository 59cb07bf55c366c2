/*
 * Fills in two optional labels, the session coin count and the recent prize unlock value, whenever
 * the screen is enabled. ShowResults has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPachinkoWin : UIScreen
{
    #region Properties
    [SerializeField] private Text m_coinsWon;
    [SerializeField] private Text m_characterWon;
    #endregion
    
    #region Button Handling
    public void OnEnable()
    {
        if(m_coinsWon.NotNull())
        {
            m_coinsWon.text = Game.Inventory.SessionCoins.ToString();
        }

        if(m_characterWon.NotNull())
        {
            m_characterWon.text = Game.Offers.RecentPrizeUnlock;
        }
    }

    internal void ShowResults()
    {
    }
    #endregion
}
