/*
 * Inspector data for one twitch. It holds random ranges for force direction, strength and
 * duration, torque and its duration, and overall play time, plus flags for alternating signs.
 * CharacterTwitchControl.StartTwitch samples these values each time a twitch starts.
 */
using UnityEngine;

/// <summary>
/// holds info on force/torque for character twitches
/// </summary>
public class CharacterTwitch : MonoBehaviour {

	[SerializeField]
  public RandomRange m_forceDirection;

  [SerializeField]
  public bool m_flipAlternateTwitches;

  [SerializeField]
  public RandomRange m_forceStrength;

  [SerializeField]
  public RandomRange m_forcePeriod;

  [SerializeField]
  public RandomRange m_torque;

  [SerializeField]
  public bool m_flipAlternateTorque;

  [SerializeField]
  [HeavyDutyInspector.Comment("use the same timing for torque")]
  public bool m_syncTorque;

  /// <summary>
  /// Ignored when m_syncTorque is set, because torque then uses the sampled force period.
  /// </summary>
  [SerializeField]
  public RandomRange m_torquePeriod;

  [SerializeField]
  public RandomRange m_playTime;

  [SerializeField]
  public RegrowthSelectionParams m_chance;

  public bool m_triggerRandom = false;
}
