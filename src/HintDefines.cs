/*
 * String keys that name one-time tutorial hints and flags for screens seen or feedback given.
 */
using UnityEngine;

public class HintDefines  {
  public const string FIRST_STARTUP = "firstStartup";
  public const string MAIN_TUTORIAL = "mainTutorial";
  public const string FIRST_PRIZE_WHEEL = "firstPrizeWheel";
  public const string SEEN_PACHINKO = "seenPachinko";
  public const string SEEN_OPTIONS = "seenOptions";
  public const string SEEN_CHARACTER_SELECT = "seenCharacterSelect";
  public const string GAVE_FEEDBACK = "gaveFeedback";
}
