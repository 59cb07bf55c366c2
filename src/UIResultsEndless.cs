/*
 * Endless-mode results: shows the run's distance and the previous best. After the coin tally, if
 * the run set a new best, it plays a new-best sequence that adds a coin bonus before the offer and
 * retry panels appear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;

public class UIResultsEndless : UIResults
{	
	[SerializeField] private RectTransform m_newBest;
	
	[SerializeField] private Text m_newBestTitle;	
	[SerializeField] protected Text m_newBestAmount;
	[SerializeField] private Text m_newBestIncrease;
	
	[SerializeField] private Text m_score;
	
	[SerializeField] private string m_newBestParticle;
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		m_newBestTitle.SetLocalisionTerm("UI/BEST");
		
		m_score.text = Game.Session.Score.Distance.ToString();
		m_newBestAmount.text = Game.Scoreboard.GetMyBestPrevious().ToString();
		
		m_newBestIncrease.gameObject.SetActive(false);
	}
	
	protected override void OnCoinsTallied()
	{
		// Without a new-best widget or a new best, the flow goes straight to the offer and retry
		// panels.
		if(m_newBest != null && Game.Scoreboard.IsNewBest())
		{
			LeanTween.delayedCall(0.3f, DoNewBest);
		}
		else
		{
			ShowOfferAndRetry();
		}
	}
	
	private void DoNewBest()
	{
		Sound.Play(m_soundNewBest);
		
		m_newBestTitle.SetLocalisionTerm("UI/NEW_BEST");		
		m_newBestAmount.text = Game.Scoreboard.GetMyBest().ToString();
		
		Game.Entities.SpawnParticle(m_newBestParticle, m_newBest.transform.position);
		
		// Scales the widget from 1.5 down to 1; when it lands, DelayTally waits 0.3 seconds before
		// adding the bonus.
		LeanTween.scale(m_newBest.gameObject, (Vector2.one), 0.5f).setFrom( new Vector2(1.5f, 1.5f)).setEase(LeanTweenType.easeOutBounce).onComplete += DelayTally;
		
		m_newBestIncrease.gameObject.SetActive(true);
		m_newBestIncrease.text = "+" + Game.Scoreboard.GetNewBestBonus().ToString();
		
		float duration = 2.0f;
		
		m_newBestIncrease.gameObject.transform.SetLocalScale(1);
		LeanTween.moveLocalY(m_newBestIncrease.gameObject, 200, duration).setFrom(0);
		// The bonus label rises 200 units over 2 seconds and shrinks to nothing over the last 0.2,
		// starting at 1.8 seconds.
		LeanTween.scale(m_newBestIncrease.gameObject, Vector3.zero ,0.2f).setDelay(duration - 0.2f).setFrom(Vector3.one);
	}
	
	private void DelayTally()
	{
		LeanTween.delayedCall(0.3f, TallyNewBest);
	}
	
	private void TallyNewBest()
	{
		// The bonus goes into session coins, so it is banked with the rest on retry.
		Game.Inventory.AddSessionCoins(Game.Scoreboard.GetNewBestBonus());
		
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, OnNewBestTallied);
	}
	
	private void OnNewBestTallied()
	{
		ShowOfferAndRetry();
	}
}
