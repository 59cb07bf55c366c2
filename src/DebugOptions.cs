/*
 * Holds debug settings whose defaults mean no override: -1, an empty string, NONE or DEFAULT,
 * false or 0. The static helpers do nothing. IsPanelUp is always false, Init always returns null
 * and ShowBugReporter has an empty body. Callers of Init therefore get no instance.
 */
using UnityEngine;
using HeavyDutyInspector;

public class DebugOptions : MonoBehaviour {
  public enum CharacterUnlockOverride {
    NONE,
    LOCK,
    UNLOCK
  }

  [Comment("Copy debug_default to debug_local for your very own version.")]
  public CharacterUnlockOverride m_charUnlockOverride = CharacterUnlockOverride.NONE;

  public string m_overrideCharacter = string.Empty;
  public int m_forceOfferChoice = -1;

  public int m_overrideLevelProgress = -1;

  public bool m_useTestChunks = false;

  public bool m_disableSmartChunkSelection = false;

  public enum MirrorOverride {
    DEFAULT,
    MIRRORED,
    UNMIRRORED
  }

  public MirrorOverride m_mirroringOverride;

  public bool m_debugTestDailyRollover = false;

  public bool m_fly = false;

  public bool m_forceShortLevels = false;

  public bool m_freeStuff = false;

  public bool m_disableAnalytics = false;

  public bool m_forceDebugStore = false;

  public bool m_forceProtoNet = false;

  public bool m_reduceAdInterval = false;

  public float m_gameSpeedOverride = 0f;

  public static bool IsPanelUp() {
    return false;
  }

  /// <summary>
  /// Always null, so callers must handle the absence of debug options.
  /// </summary>
  internal static DebugOptions Init() {
    return null;
  }

  public static void ShowBugReporter() {
  }
}
