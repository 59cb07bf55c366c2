/*
 * Runtime state for one running twitch. StartTwitch samples force, torque and timings from a
 * CharacterTwitch and resets the timer. ApplyTwitch, called each frame, advances the timer and
 * pushes a Rigidbody2D while the timer is under each period. IsComplete and Cancel both work
 * against the sampled play time.
 */
using UnityEngine;

/// <summary>
/// used for the on/off behaviour of an instance of a twitch
/// </summary>
public class CharacterTwitchControl  {

  Vector2 m_force;
  float m_forcePeriod;

  float m_torque;
  float m_torquePeriod;

  float m_timer;

  float m_playTime;

  /// <summary>
  /// Carried between calls so that alternating flips work across successive twitches.
  /// </summary>
  bool m_lastWasFlipped = false;

  bool m_lastTorqueFlipped = false;

  public bool StartTwitch(CharacterTwitch twitch) {

    if (twitch.NotNull()) {

      m_force = twitch.m_forceDirection.GetValue().DegreesToVector()*twitch.m_forceStrength.GetValue();


      // The first flipping twitch mirrors the force's x component and the next does not, so calls
      // 1, 3 and 5 are flipped.
      if (twitch.m_flipAlternateTwitches) {

        if (!m_lastWasFlipped) {
          m_force.x *= -1;
          m_lastWasFlipped = true;
        } else {
          m_lastWasFlipped = false;
        }
      }


      m_forcePeriod = twitch.m_forcePeriod.GetValue();

      m_torque = twitch.m_torque.GetValue();

      if (twitch.m_flipAlternateTorque) {
        if (!m_lastTorqueFlipped) {
          m_torque *= -1;
          m_lastTorqueFlipped = true;
        } else {
          m_lastTorqueFlipped = false;
        }
      } else {
        // Without alternation, the torque's sign is random on each twitch.
        m_torque *= (Random.Range(0f, 1f) < 0.5f ? 1f : -1f);
      }

      if (twitch.m_syncTorque) {
        m_torquePeriod = m_forcePeriod;
      } else {
        m_torquePeriod = twitch.m_torquePeriod.GetValue();
      }


      m_playTime = twitch.m_playTime.GetValue();
      m_timer = 0;
      return true;
    } else {
      return false;
    }
  }


  public void ApplyTwitch(Rigidbody2D body) {
    if (IsComplete() == false) {

      m_timer += Time.deltaTime;

      // The periods are separate from play time. For example, with a force period of 0.2 and a
      // play time of 1, force is pushed for the first 0.2 seconds and the twitch completes at 1
      // second.
      if (m_timer < m_forcePeriod) {

        body.AddForce(m_force);
      }

      if (m_timer < m_torquePeriod) {
        body.AddTorque(m_torque);
      }
    }
  }

  /// <summary>
  /// Before any StartTwitch, both values are 0, so a new control reports complete.
  /// </summary>
  public bool IsComplete() {
    return m_timer >= m_playTime;
  }

  public void Cancel() {
    m_timer = m_playTime;
  }
}
