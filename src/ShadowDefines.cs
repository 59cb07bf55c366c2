/*
 * Shared shadow offset, which shifts shadows right and down by (0.2, -0.3).
 */
using UnityEngine;

public class ShadowDefines  {
  public static readonly Vector2 SHADOW_OFFSET = new Vector2(0.2f, -0.3f);
}
