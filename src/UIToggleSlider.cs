/*
 * A slider used as a switch: a press and release inside it that leaves the value on the same side
 * of 0 flips it between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIToggleSlider : Slider
{
    private float m_valueOnDown;
    private bool m_hasExited = false;//exited the area so we should not toggle

    public override void OnPointerDown(PointerEventData eventData)
    {
        m_valueOnDown = value;
        m_hasExited = false;
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        m_hasExited = true;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // A drag across 0, or leaving the control, keeps the dragged value.
        if (!m_hasExited && ((m_valueOnDown > 0) == (value > 0)))
        {
            value = value > 0 ? 0 : 1;
        }
    }
}
