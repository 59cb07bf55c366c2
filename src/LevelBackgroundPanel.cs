/*
 * One panel of a scrolling background: Init caches its transform and its half height from the
 * sprite's bounds, and Top, Center and Bottom are derived from its world Y. Init has to run before
 * these properties or Shift are used.
 */
using UnityEngine;

public class LevelBackgroundPanel : MonoBehaviour
{
    [SerializeField] public SpriteRenderer m_bgRenderer;
    public Transform m_transform;
    float m_halfHeight;
    public float HalfHeight
    {
        get { return m_halfHeight; }
    }
    public float Top
    {
        get { return m_transform.position.y + m_halfHeight; }
    }
    public float Center
    {
        get { return m_transform.position.y; }
    }
    public float Bottom
    {
        get { return m_transform.position.y - m_halfHeight; }
    }
    public void Init()
    {
        m_transform = transform;
        // Taken from the renderer's world bounds, so it reflects the panel's scale at the time
        // Init runs.
        m_halfHeight = m_bgRenderer.bounds.extents.y;
    }

    internal void Shift(float shift)
    {
        m_transform.SetAbsolutePosY(m_transform.position.y + shift);
    }
}
