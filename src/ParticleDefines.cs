/*
 * Names of particle effects. LEVEL_BUMP_BIG and LEVEL_BUMP_SMALL are the default impact particles
 * in CharacterTemplate.
 */
using UnityEngine;

public class ParticleDefines  {
  public const string PACHINKO_FLASH = "pachinkoFlash";
  public const string BUMPER_FLASH = "bumperFlash";
  public const string BUMPER_WIN = "bumperWin";
  public const string BUMPER_BIG_WIN = "bumperBigWin";
  public const string NODE_DUST = "nodeDust";

  public const string LEVEL_BUMP_BIG = "levelBumpBig";
  public const string LEVEL_BUMP_SMALL = "levelBumpSmall";

  public const string LUCKY_SLING_COINS = "luckySlingCoins";
  public const string REVIVE = "revive";
}
