using UnityEngine;

/// <summary>
/// A camera offset that eases back to rest.
/// </summary>
public class CameraNudge
{
    const float RETURN_RATE = 8.0f;

    Vector2 m_offset;

    public Vector2 Offset
    {
        get { return m_offset; }
    }

    public void UpdateNudge()
    {
        m_offset = Vector2.Lerp(m_offset, Vector2.zero, RETURN_RATE * Time.deltaTime);
    }

    public void Clear()
    {
        m_offset = Vector2.zero;
    }
}
