/*
 * Returns arrays of offer, coin-pack and store product data built with Build.Data. Offer fills the
 * shared fields, uses the id as display text, gives a default chance, and turns each (condition,
 * value) tuple into an OfferCondition; a few entries then set extra fields with Set. Product ids
 * tie the lists together: each m_costProductId, from coins_0 to coins_2 and coins_special_0, has a
 * matching StoreItem in Products.
 */
using UnityEngine;

/// <summary>
/// The offer and store data that the Game prefab's OfferManager and StoreSettings would hold.
/// </summary>
internal static class Offers
{
    internal static object[] EndSession()
    {
        // The first entry costs 50 coins for one second chance and qualifies only under
        // NOT_REVIVED with value 0. The coin doubler multiplies by 2 once COINS_MIN 10 holds.
        return new object[] {
            Offer(OfferDefines.REVIVE_FOR_COINS, OfferManager.OfferCostType.COINS, 50, OfferManager.OfferRewardType.SECOND_CHANCE, 1,
                (OfferManager.OfferConditionType.NOT_REVIVED, 0)),
            Offer(OfferDefines.MORE_COINS_FOR_AD, OfferManager.OfferCostType.WATCH_AD, 0, OfferManager.OfferRewardType.GET_COINS, 25),
            Offer(OfferDefines.COIN_DOUBLE_FOR_AD, OfferManager.OfferCostType.WATCH_AD, 0, OfferManager.OfferRewardType.MULTIPLY_COINS, 2,
                (OfferManager.OfferConditionType.COINS_MIN, 10)),
            Offer(OfferDefines.COIN_PURCHASE_SPECIAL_0, OfferManager.OfferCostType.PURCHASE, 0, OfferManager.OfferRewardType.GET_COINS, 2000,
                (OfferManager.OfferConditionType.MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL, 5)).Set("m_costProductId", "coins_special_0", "m_purchasePriceTier", 1, "m_particleAwarded", ParticleDefines.LUCKY_SLING_COINS),
            // Shown on the first lucky session only, never drawn.
            Offer(OfferDefines.NEXT_LUCKY_SLING, OfferManager.OfferCostType.NONE, 0, OfferManager.OfferRewardType.NONE, 0)
                .Set("m_chance", Build.Data<RegrowthSelectionParams>("m_maxChance", 0f)),
        };
    }

    static OfferManager.Offer Offer(string id, OfferManager.OfferCostType cost, int costAmount, OfferManager.OfferRewardType reward, int rewardAmount,
        params (OfferManager.OfferConditionType type, int value)[] conditions)
    {
        // With no conditions the array is empty, not null.
        object[] conds = new object[conditions.Length];
        for (int i = 0; i < conditions.Length; i++)
        {
            conds[i] = Build.Data<OfferManager.OfferCondition>("m_type", conditions[i].type, "m_value", conditions[i].value);
        }
        return Build.Data<OfferManager.Offer>("m_id", id, "m_displayText", id, "m_cost", cost, "m_costAmount", costAmount,
            "m_reward", reward, "m_rewardAmount", rewardAmount, "m_chance", new RegrowthSelectionParams(), "m_conditions", conds);
    }

    internal static object[] PurchaseScreen()
    {
        // Higher tiers give more coins: tiers 1, 2 and 3 give 500, 1500 and 5000.
        return new object[] {
            Build.Data<OfferManager.CoinScreenOffer>("m_id", "coins0", "m_displayText", "coins0", "m_costProductId", "coins_0", "m_rewardAmount", 500, "m_purchasePriceTier", 1, "m_particleAwarded", ParticleDefines.LUCKY_SLING_COINS),
            Build.Data<OfferManager.CoinScreenOffer>("m_id", "coins1", "m_displayText", "coins1", "m_costProductId", "coins_1", "m_rewardAmount", 1500, "m_purchasePriceTier", 2, "m_particleAwarded", ParticleDefines.LUCKY_SLING_COINS),
            Build.Data<OfferManager.CoinScreenOffer>("m_id", "coins2", "m_displayText", "coins2", "m_costProductId", "coins_2", "m_rewardAmount", 5000, "m_purchasePriceTier", 3, "m_particleAwarded", ParticleDefines.LUCKY_SLING_COINS),
        };
    }

    internal static object[] Products()
    {
        return new object[] { Product("coins_0"), Product("coins_1"), Product("coins_2"), Product("coins_special_0") };
    }

    static StoreSettings.StoreItem Product(string id)
    {
        // Every product is consumable; m_productId repeats the id, and the Google id is left
        // empty.
        return Build.Data<StoreSettings.StoreItem>("m_id", id, "m_productId", id, "m_productIdGoogle", "", "m_consumable", true);
    }
}
