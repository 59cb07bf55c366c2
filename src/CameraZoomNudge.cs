using UnityEngine;

/// <summary>
/// A quick zoom toward a world point that eases back out. CamSizeMult scales the camera size
/// (1 is no zoom) and the camera is pulled toward Target as it falls below 1.
/// </summary>
public class CameraZoomNudge
{
    const float ZOOM = 0.15f;
    const float IN_TIME = 0.08f;
    const float OUT_TIME = 0.6f;

    float m_timer = IN_TIME + OUT_TIME;
    float m_camSizeMult = 1.0f;
    Vector2 m_target;

    public float CamSizeMult
    {
        get { return m_camSizeMult; }
    }

    public Vector2 Target
    {
        get { return m_target; }
    }

    public void StartNudge(Vector2 worldTarget)
    {
        m_target = worldTarget;
        m_timer = 0.0f;
    }

    public void UpdateNudge()
    {
        m_timer = (m_timer + Time.deltaTime).ClampToCeiling(IN_TIME + OUT_TIME);
        float zoom;
        if (m_timer < IN_TIME)
        {
            zoom = m_timer / IN_TIME;
        }
        else
        {
            float t = 1.0f - (m_timer - IN_TIME) / OUT_TIME;
            zoom = t * t;
        }
        m_camSizeMult = 1.0f - ZOOM * zoom;
    }
}
