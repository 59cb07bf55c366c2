/*
 * Wraps MasterAudio in one static helper for the game: it plays sound groups by name, stores the
 * SFX on/off option in the save and applies it by muting or unmuting everything, and sets bus
 * volumes by name.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public static class Sound
{
    public static PlaySoundResult Play(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
    {
        // A null or empty group name returns null without calling MasterAudio.
        if (sType.NotNullOrEmpty())
        {
            return MasterAudio.PlaySound(sType, volumePercentage, pitch, delaySoundTime, variationName, isChaining, isSingleSubscribedPlay);
        }

        return null;
    }

    internal static bool IsSFXEnabled()
    {
        // Any stored value above zero counts as enabled.
        return (Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX) > 0);
    }

    internal static void SetSFXEnabled(bool enabled)
    {
        // The choice is saved as 1 or 0 before the mute state changes.
        Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, enabled ? 1 : 0);
        if (enabled)
        {
            MasterAudio.UnmuteEverything();
        }
        else
        {
            MasterAudio.MuteEverything();
        }
    }

    internal static void SetBusVolume(string busName, float volume)
    {
        MasterAudio.SetBusVolumeByName(busName, volume);
    }
}
