/*
 * Sound group names the prize spinner plays when it spawns, when drumroll mode begins, when a node
 * is grabbed and when the prize is paid.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LevelPrizeSpinnerTemplate : EntityTemplateBase
{
    [SoundGroup]
    [SerializeField]
    public string m_soundGivePrize = "uiPachinko10coin";

    [SoundGroup]
    [SerializeField]
    public string m_soundHitNode = "uiNewBest";
    [SoundGroup]
    [SerializeField]
    public string m_soundSpawn = "prizeWheelStart";
    /// <summary>
    /// Has the same default group as the spawn sound.
    /// </summary>
    [SoundGroup]
    [SerializeField]
    public string m_soundBeginMode = "prizeWheelStart";
}
