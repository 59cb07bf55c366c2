using UnityEngine;

/// <summary>
/// A random camera offset that picks a new direction every step and dies out over its duration.
/// </summary>
public class CameraShake
{
    public enum ShakeFade
    {
        NONE,
        LINEAR
    }

    public enum ShakeMovement
    {
        SMOOTH,
        STEPPED
    }

    float m_magnitude;
    float m_stepTime;
    float m_duration;
    float m_timer;
    float m_stepTimer;
    ShakeFade m_fade;
    ShakeMovement m_move;
    Vector2 m_from;
    Vector2 m_to;
    Vector2 m_offset;

    public Vector2 Offset
    {
        get { return m_offset; }
    }

    public void StartShake(float magnitude, float stepTime, float duration, ShakeFade fade, ShakeMovement move)
    {
        m_magnitude = magnitude;
        m_stepTime = stepTime;
        m_duration = duration;
        m_fade = fade;
        m_move = move;
        m_timer = 0.0f;
        m_stepTimer = 0.0f;
        m_from = m_offset;
        m_to = RandomOffset();
    }

    /// <summary>
    /// STEPPED jumps to each new offset; SMOOTH slides there over the step.
    /// </summary>
    public void UpdateShake()
    {
        if (m_timer >= m_duration)
        {
            m_offset = Vector2.zero;
            return;
        }

        m_timer += Time.deltaTime;
        m_stepTimer += Time.deltaTime;
        if (m_stepTimer >= m_stepTime)
        {
            m_stepTimer = 0.0f;
            m_from = m_to;
            m_to = RandomOffset();
        }

        m_offset = m_move == ShakeMovement.STEPPED ? m_to : Vector2.Lerp(m_from, m_to, m_stepTimer / m_stepTime);
    }

    public void Clear()
    {
        m_timer = m_duration;
        m_offset = Vector2.zero;
    }

    Vector2 RandomOffset()
    {
        float size = m_magnitude;
        if (m_fade == ShakeFade.LINEAR)
        {
            size *= (1.0f - m_timer / m_duration).ClampToFloor(0.0f);
        }
        return Random.Range(0.0f, 360.0f).DegreesToVector() * size;
    }
}
