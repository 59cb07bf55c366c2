/*
 * Fills a coin-pack panel each time it is enabled. It looks up a coin screen offer by the
 * inspector id, finds child objects by name and writes the coin amount, an extra-percent label and
 * the store price into their Text components. Buy sends the same id to the offer manager's
 * purchase call.
 */
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

public class UICoinBuy : MonoBehaviour
{
	#region Inspector setup vars

	[SerializeField, Comment("Should reference an coin screen offer in offermanager")]
	private string m_offerId = string.Empty;

	#endregion Inspector setup vars
	
	#region Non-inspector vars
	private const string COINS_TEXT = "coins";
	private const string PRICE_TEXT = "price";
	private const string EXTRA_TEXT = "extra";
	/// <summary>
	/// N0 adds group separators and no decimals in the current culture. For example, 25000 shows as
	/// "25,000" where the separator is a comma.
	/// </summary>
	private const string THOUSANDS_FORMATTING = "N0";
	#endregion Non-inspector vars

	#region monobehaviour functions

	public void OnEnable()
	{
		OfferManager.CoinScreenOffer offer = Game.Offers.GetCoinScreenOffer(m_offerId);

		// Nothing is changed when no offer matches the id. Each named child and its Text component
		// is also optional.
		if(offer.NotNull())
		{
			Transform coinsObj = transform.FindChildRecursive(COINS_TEXT);
			
			if(coinsObj.NotNull())
			{
				Text txt = coinsObj.GetComponent<Text>();

				if(txt.NotNull())
				{
					txt.text = offer.m_rewardAmount.ToString(THOUSANDS_FORMATTING);
				}
			}

			Transform extra = transform.FindChildRecursive(EXTRA_TEXT);
			
			if(extra.NotNull())
			{
				Text txt = extra.GetComponent<Text>();
				
				// The extra label is hidden when the percent is zero or below, or when the child
				// has no Text.
				if(txt.NotNull() && offer.m_percentExtra > 0)
				{
					extra.gameObject.SetActive(true);
					txt.text = offer.m_percentExtra.ToString() + StringTable.Localise("UI/PERCENT_EXTRA");
				}
				else
				{
					extra.gameObject.SetActive(false);
				}
			}

			Transform price = transform.FindChildRecursive(PRICE_TEXT);

			if(price.NotNull())
			{
				Text txt = price.GetComponent<Text>();
				
				if(txt.NotNull())
				{
					string productPrice = Game.StoreManager.GetProductPriceById(offer.ProductId);

					// When the store returns no price for the product, a not-connected message is
					// shown instead.
					if(productPrice.NotNullOrEmpty())
					{
						txt.text = productPrice;
					}
					else
					{
						txt.text = StringTable.GetString("UI/STORE_NOT_CONNECTED");
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets called by x button OnClick function
	/// </summary>
	public void Buy()
	{
		Game.Offers.CoinScreenOfferPurchase(m_offerId);
	}
	#endregion monobehaviour functions
}
