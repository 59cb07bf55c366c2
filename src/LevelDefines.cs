/*
 * Level-wide numbers. NUM_PRIZE_SLOTS, which is 5, sizes the prize rack's slot arrays.
 */
using UnityEngine;

public class LevelDefines  {
  public const float LEVEL_WIDTH = 4.425f;

  public const float UNSPAWN_THRESHOLD = 10f;

  public const int NUM_PRIZE_SLOTS = 5;
}
