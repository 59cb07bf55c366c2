/*
 * Identifiers for offers: coin rewards for watching ads or completing challenges, reviving for
 * coins, special coin purchases, lucky-sling timing and going online.
 */
using UnityEngine;

public class OfferDefines  {
  public const string COIN_DOUBLE_FOR_AD = "coinDoubleForAd";
  public const string COIN_TRIPLE_FOR_AD = "coinTripleForAd";
  public const string COINS_FOR_AD = "coinsForAd";
  public const string MORE_COINS_FOR_AD ="moreCoinsForAd";
  public const string COINS_FOR_CHALLENGE ="coinsForChallenge";
  public const string REVIVE_FOR_COINS = "reviveForCoins";
  public const string COIN_PURCHASE_SPECIAL_0 = "purchaseCoins0Special";
  public const string COIN_PURCHASE_SPECIAL_1 = "purchaseCoins1Special";
  public const string NEXT_LUCKY_SLING = "luckySlingTime";
  public const string GO_ONLINE = "goOnline";
}
