/*
 * Sprite sorting layer names. PLAYER_EVEN maps to "Player" and PLAYER_ODD to "PlayerOdd", giving
 * alternating neighbours separate layers.
 */
using UnityEngine;

public class SortingDefines {
  public const string BACKGROUND = "Background";

  public const string PLAYER_BACK = "PlayerBack";

  public const string PLAYER_SHADOW = "PlayerShadow";

  public const string PLAYER_EVEN = "Player";

  public const string PLAYER_ODD = "PlayerOdd";

  public const string PLAYER_PRIMARY = "PlayerPrimary";

  public const string PLAYER_FRONT = "PlayerFront";

  public const string DEFAULT = "Default";
}
