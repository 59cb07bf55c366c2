/*
 * Shows a character set's background by copying its background sprite into one image, and its
 * detail sprite and tint into another. Either image is skipped if it isn't assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectBacking : MonoBehaviour
{
    [SerializeField]
    private Image m_tex = null;
    
    [SerializeField]
    private Image m_detail = null;

    private RectTransform m_trans;
    /// <summary>
    /// Set in Awake, so it is null before the object has woken.
    /// </summary>
    public RectTransform Transform { get { return m_trans; } }

    private CharacterSet m_currentSet;

    void Awake()
    {
        m_trans = GetComponent<RectTransform>();
    }

    public void SetBacking(CharacterSet charSet)
    {
        // The sprites are applied only when charSet is not the same reference as m_currentSet.
        if (charSet != m_currentSet)
        {
            if (m_tex.NotNull())
            {
                m_tex.sprite = charSet.BgTex;
            }

            if (m_detail.NotNull())
            {
                m_detail.sprite = charSet.BgDetail;
                m_detail.color = charSet.Color;
            }
        }
    }
}
