/*
 * Groups the inspector settings for one coin tally: a timing range, tick and completion sound
 * groups, and an ending delay.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class CoinTallyProps
{
	[SerializeField] public RangeNormaliser m_coinTallyTiming;
	[SerializeField, SoundGroup] public string m_soundComplete;
    [SoundGroup, SerializeField] public string m_soundTick;
	[SerializeField] public float m_endingDelay = 5;
}
