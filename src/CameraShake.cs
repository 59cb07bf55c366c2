using UnityEngine;

/// <summary>
/// A random camera offset that picks a new direction every step and dies out over its duration.
/// </summary>
public class CameraShake
{
    public enum ShakeFade
    {
        LINEAR
    }

    public enum ShakeMovement
    {
        STEPPED
    }

    float m_magnitude;
    float m_stepTime;
    float m_duration;
    float m_timer;
    float m_stepTimer;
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
        m_timer = 0.0f;
        m_stepTimer = 0.0f;
        m_to = RandomOffset();
    }

    /// <summary>
    /// Jumps to each new offset, LINEAR fading its size over the duration.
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
            m_to = RandomOffset();
        }

        m_offset = m_to;
    }

    public void Clear()
    {
        m_timer = m_duration;
        m_offset = Vector2.zero;
    }

    Vector2 RandomOffset()
    {
        float size = m_magnitude * (1.0f - m_timer / m_duration).ClampToFloor(0.0f);
        return Random.Range(0.0f, 360.0f).DegreesToVector() * size;
    }
}
