using UnityEngine;

/// <summary>
/// The look of one sprite in a template: its SpriteRenderer's sprite, colour and sorting order and
/// its local transform, captured once and applied to an entity's sprite on every spawn.
/// </summary>
public class SpriteTemplate
{
    bool m_valid;
    bool m_hasRenderer;
    Sprite m_sprite;
    Color m_color;
    int m_sortingOrder;
    Vector3 m_localPosition;
    Quaternion m_localRotation;
    Vector3 m_localScale;

    public Vector2 Position
    {
        get { return m_localPosition; }
    }

    /// <summary>
    /// A null source leaves the template empty, and ApplyTo then does nothing.
    /// </summary>
    public void Init(Transform src)
    {
        m_valid = src != null;
        if (!m_valid)
        {
            return;
        }

        SpriteRenderer ren = src.GetComponent<SpriteRenderer>();
        m_hasRenderer = ren != null;
        if (m_hasRenderer)
        {
            m_sprite = ren.sprite;
            m_color = ren.color;
            m_sortingOrder = ren.sortingOrder;
        }
        m_localPosition = src.localPosition;
        m_localRotation = src.localRotation;
        m_localScale = src.localScale;
    }

    /// <summary>
    /// Applies the look and the local scale; applyPosRot also applies the local position and
    /// rotation.
    /// </summary>
    public void ApplyTo(Transform dst, bool applyPosRot = true)
    {
        if (!m_valid || dst == null)
        {
            return;
        }

        SpriteRenderer ren = dst.GetComponent<SpriteRenderer>();
        if (m_hasRenderer && ren != null)
        {
            ren.sprite = m_sprite;
            ren.color = m_color;
            ren.sortingOrder = m_sortingOrder;
        }
        dst.localScale = m_localScale;
        if (applyPosRot)
        {
            dst.localPosition = m_localPosition;
            dst.localRotation = m_localRotation;
        }
    }
}
