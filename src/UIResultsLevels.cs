/*
 * Level-mode results: shows the level number and a completed or try-again message. After the coin
 * tally, on a successful level, it reveals a prize spinner whose coin winnings are added to the
 * session before the offer and retry panels appear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;

public class UIResultsLevels : UIResults
{
	[SerializeField] private Text m_levelNumber;	
	[SerializeField] private Text m_resultText;
	
	[SerializeField] private UIPrizeSpinner m_prizeSpinner;
	
	private void Start()
	{
	}
	
    public override void OnEnable()
	{
		base.OnEnable();
		
		if(m_prizeSpinner != null)
		{
			m_prizeSpinner.gameObject.SetActive(false);
			// Hidden at scale 0 so DoLevelCompleteReward can scale it up to full size.
			m_prizeSpinner.transform.SetLocalScale(0);
		}
		
		if(m_levelNumber.NotNull())
		{
			m_levelNumber.text = Game.Level.LevelProgressLastPlayed.ToString();
		}
		
		if(m_resultText.NotNull())
		{
			m_resultText.text = Game.Session.CurrentLevelResult == LevelResult.SUCCESS ? "COMPLETED!" : "TRY AGAIN?";
		}
	}
	
	protected override void OnCoinsTallied()
	{
		if(m_prizeSpinner != null && Game.Session.CurrentLevelResult == LevelResult.SUCCESS)
		{
			DoLevelCompleteReward();
		}
		else
		{
			ShowOfferAndRetry();
		}
	}
	
	private void DoLevelCompleteReward()
	{
		m_prizeSpinner.gameObject.SetActive(true);
		
		// A won prize of NONE skips the spin and continues to the offer and retry panels.
		if(Game.Level.PrizeSpinner.GetWonPrize() != LevelPrizeSpinner.SpinnerPrizeTypes.NONE)
		{	
			m_prizeSpinner.Spin(OnLevelCompleteRewardComplete);
			LeanTween.scale(m_prizeSpinner.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBounce).onComplete += OnLevelCompleteRewardIn;
		}
		else
		{
			ShowOfferAndRetry();
		}
	}
	
	/// <summary>
	/// Callback from Spin: the won coins join the session coins, and the session counter tallies up
	/// to the new total while the offer and retry panels come in.
	/// </summary>
	private void OnLevelCompleteRewardComplete(int coins)
	{
		Game.Inventory.AddSessionCoins(coins);

		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
		m_coinsSession.StartTally(Game.UI.CoinTallyProps);
		
		ShowOfferAndRetry();
	}
	
	private void OnLevelCompleteRewardIn()
	{
		
	}
}
