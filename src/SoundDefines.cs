/*
 * Sound group names for the UI, pachinko, death and lucky-sling events. SECRET uses the same group
 * as CharacterPrizeRack's default appear sound.
 */
using UnityEngine;

public class SoundDefines  {
  public const string DEATH_FALL = "deathFall";
  public const string UI_BUTTON_CLICK = "uiButtonClick";
  public const string UI_BUTTON_DOWN = "uiButtonDown";
  public const string UI_BUTTON_UP = "uiButtonUp";
  public const string PACHINKO_LAUNCH = "pachinkoLaunch";
  public const string PACHINKO_ROLLUP = "pachinkoRollUp";
  public const string PACHINKO_DRUMROLL = "pachinkoRoll";
  public const string PACHINKO_NOPRIZE = "uiPachinkoNoPrize";
  public const string LUCKY_SLING_WIN = "luckySlingWin";
  public const string MENU_FADER = "uiMenuFader";
  public const string SECRET = "characterRollover";


}
