using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class UIOffer : MonoBehaviour
{	
	#region Inspector Setup Vars
	[SerializeField]
	private GameObject m_buttonHolder;
	
	[SerializeField]
	private UIButton m_button;
	
	[SerializeField]
	private Image m_sticker;
	
	[SerializeField]
	private Sprite m_doubleSticker;
	
	[SerializeField]
	private Sprite m_challengeSticker;
	
	[SerializeField]
	private Sprite m_reviveSticker;

	//child game objects for coin offers
	[SerializeField]
	private GameObject m_coinInfo;

	[SerializeField]
	private Text m_coinOfferText;

	[SerializeField]
	private GameObject m_multiplySign;

	[SerializeField]
	private GameObject m_plusSign;
	
	//child game objects for revive offer
	[SerializeField]
	private GameObject m_reviveInfo;

	[SerializeField]
	private Text m_reviveCost;
	
	//child game objects for challenge info - friend is Top friend you beat
	[SerializeField]
	private GameObject m_challengeInfo;

	[SerializeField]
	private Text m_friendName;
	
	[SerializeField]
	private Text m_challengeCoinAmount;

	//child game objects for midgame info or online
	[SerializeField]
	private GameObject m_textOfferBacking;

	[SerializeField]
	private Text m_textOfferText;

	//Timer text for luckySlingTime
	[SerializeField]
	private UITimerText m_timerText;
	
	//purchase offers
	[SerializeField]
	private GameObject m_purchaseContainer;

	[SerializeField]
	private Text m_purchasePrice;
	
	[SerializeField]
	private Text m_purchaseCoins;

	[SerializeField]
	private Text m_purchaseCoinsOriginal;
	
	#endregion Inspector Setup Vars

	#region Setup button
	public void SetupButton(OfferManager.Offer currentOffer)
	{
		//turn all extras off
		gameObject.SetActive(currentOffer.NotNull());
		m_coinInfo.SetActive(false);
		m_challengeInfo.SetActive(false);
		m_reviveInfo.SetActive(false);
		m_purchaseContainer.SetActive(false);
		m_timerText.gameObject.SetActive(false);

		if(currentOffer.NotNull())
		{
			// Purchase offers go through the price panel and skip the id switch completely.
			if(currentOffer.Cost == OfferManager.OfferCostType.PURCHASE)
			{
				ShowOfferButton();

				m_purchaseContainer.SetActive(true);
				m_purchaseCoins.text = currentOffer.m_rewardAmount.ToString();

				int nonSpecialEquivAmount = Game.Offers.GetNonSpecialEquivalent(currentOffer);

				// The non-special amount is shown only when positive, as the full-price figure
				// beside the offer amount.
				m_purchaseCoinsOriginal.text = (nonSpecialEquivAmount > 0) ? nonSpecialEquivAmount.ToString() : string.Empty;
				m_purchasePrice.text = currentOffer.DisplayedPurchaseCost;
			}
			else
			{
				// Offer ids are matched as literal strings; any other id falls through to the
				// coin-multiply default.
				switch(currentOffer.Id)
				{
					case "coinsForChallenge"://offers coins just for challenging a friend
					ShowOfferButton();

					//enable challenge info
					m_challengeInfo.SetActive(true);
					
					//top friend name
					m_friendName.text = Game.Scoreboard.TopFriendBeatenDisplay;
					
					//coin amount
					m_challengeCoinAmount.text = currentOffer.m_rewardAmount.ToString();
					
					//sticker
					m_sticker.sprite = m_challengeSticker;
					break;
					
					case "reviveForCoins"://offers a revive using coins
					ShowOfferButton();

					//enable revive stuff
					m_reviveInfo.SetActive(true);
					
					//cost of revive
					m_reviveCost.text = currentOffer.m_costAmount.ToString();
					
					//sticker
					m_sticker.sprite = m_reviveSticker;
					break;
					
					case "luckySlingTime"://offers sling time weapons
					// Passing false shows the text backing in place of the button holder, so this
					// offer cannot be pressed.
					ShowOfferButton(false);

					//text for offer
					m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);

					//timer
					m_timerText.gameObject.SetActive(true);
					break;
					
					case "goOnline":
					//text for offer
					ShowOfferButton(false);
					
					m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);

					
					break;
					
					// Uses the default coin layout with the challenge sticker, not the double
					// sticker.
					case "moreCoinsForAd":
					SetupDefaultValues(currentOffer);
					
					//sticker
					m_sticker.sprite = m_challengeSticker;

					break;
					
					default:
					//default offers to multiply for coins
					SetupDefaultValues(currentOffer);
					
					//sticker
					m_sticker.sprite = m_doubleSticker;

					break;
				}
			}
		}
	}


	private void SetupDefaultValues(OfferManager.Offer currentOffer)
	{
		ShowOfferButton();
		
		//enable coin info
		m_coinInfo.SetActive(true);
		
		//amount of coins on offer
		m_coinOfferText.text = (currentOffer.m_rewardAmount).ToString();
		
		// The plus sign shows for GET_COINS and the multiply sign for MULTIPLY_COINS; with any
		// other reward type neither shows.
		m_plusSign.SetActive(currentOffer.Reward == OfferManager.OfferRewardType.GET_COINS);
		
		m_multiplySign.SetActive(currentOffer.Reward == OfferManager.OfferRewardType.MULTIPLY_COINS);
	}

	private void ShowOfferButton(bool isButton = true)
	{
		//enable/disable child containers
		m_textOfferBacking.SetActive(!isButton);
		m_buttonHolder.SetActive(isButton);
	}

	public void EnableButton(bool enable = true)
	{
		m_button.ButtonEnabled = enable;
	}		
	#endregion Setup button
}
