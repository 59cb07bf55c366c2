/*
 * A slightly warm off-white colour with alpha left at 1.
 */
using UnityEngine;

public class UIDefines  {
  public static readonly Color DARKENED = new Color(0.96f, 0.95f, 0.93f);
}
