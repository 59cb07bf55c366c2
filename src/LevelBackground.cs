/*
 * Keeps a fixed ring of background panels stacked vertically around the camera. When the lowest
 * panel falls more than half the stack's height below the camera it is moved to the top, and the
 * reverse happens going down. Init measures the stack and marks it unusable if any background
 * sprite is missing, and then UpdateBackground does nothing. InitSession lays out the whole stack
 * from the starting offset; m_topPanel and m_bottomPanel are indices into the ring.
 */
using UnityEngine;

public class LevelBackground : MonoBehaviour
{
    [SerializeField] Sprite m_startingBg;
    [SerializeField] Sprite[] m_backgrounds;
    [SerializeField] LevelBackgroundPanel[] m_panels;

    int m_topPanel;
    int m_bottomPanel;

    /// <summary>
    /// Sum of the full heights of all panels, measured once in Init.
    /// </summary>
    float m_backgroundsHeight;

    bool m_initialisedOk;

    [SerializeField] float m_startingOffset = -10.0f;

    public void Init()
    {
        m_initialisedOk = true;
        m_backgroundsHeight = 0.0f;
        foreach (LevelBackgroundPanel panel in m_panels)
        {
            panel.Init();
            m_backgroundsHeight += panel.HalfHeight * 2.0f;
        }
        foreach(Sprite bgSpr in m_backgrounds)
        {
            if(bgSpr == null)
            {
                m_initialisedOk = false;
            }
        }
    }

    /// <summary>
    /// With three panels, panel 2 is placed at the starting offset, then panel 0 is stacked above
    /// it and then panel 1, leaving the order 2, 0, 1 from bottom to top with bottom index 2 and
    /// top index 1.
    /// </summary>
    public void InitSession()
    {
        m_bottomPanel = 0;
        m_topPanel = m_panels.Length - 1;
        if (!Game.Session.PachinkoMode)
        {
            m_panels[m_topPanel].m_bgRenderer.sprite = m_startingBg;
        }
        m_panels[m_topPanel].m_transform.SetAbsolutePos2D(new Vector2(0.0f, m_startingOffset));

        for (int i = 0; i < m_panels.Length - 1; ++i)
        {
            SetupNextPanel(1.0f);
        }
    }

    void SetupNextPanel(float direction)
    {
        LevelBackgroundPanel panelFrom = direction > 0.0f ? m_panels[m_topPanel] : m_panels[m_bottomPanel];
        LevelBackgroundPanel panelTo = direction > 0.0f ? m_panels[m_bottomPanel] : m_panels[m_topPanel];

        // In pachinko mode the panels keep whatever sprite they already show.
        if (!Game.Session.PachinkoMode)
        {
            panelTo.m_bgRenderer.sprite = m_backgrounds[Random.Range(0, m_backgrounds.Length)];
        }
        // Offsetting the centres by the sum of the two half heights makes the edges of the panels
        // meet.
        panelTo.m_transform.SetAbsolutePosY(panelFrom.m_transform.position.y + (panelFrom.HalfHeight + panelTo.HalfHeight) * direction);

        if (direction > 0.0f)
        {
            m_topPanel = m_bottomPanel;
            m_bottomPanel = (m_bottomPanel + 1) % m_panels.Length;
        }
        else
        {
            m_bottomPanel = m_topPanel;
            m_topPanel = ExtensionsInt.Wrap(m_topPanel - 1, 0, m_panels.Length);
        }
    }

    public void UpdateBackground()
    {
        if (m_initialisedOk)
        {
            // For example, with a total height of 30 and the camera at y 100, a bottom panel
            // centred below 85 is moved to the top, and a top panel centred above 115 is moved to
            // the bottom.
            float southShouldRespawnAbove = Game.Camera.Position.y - m_backgroundsHeight * 0.5f;
            float northShouldRespawnAbove = Game.Camera.Position.y + m_backgroundsHeight * 0.5f;

            while (m_panels[m_bottomPanel].Center < southShouldRespawnAbove)
            {
                SetupNextPanel(1.0f);
            }
            while (m_panels[m_topPanel].Center > northShouldRespawnAbove)
            {
                SetupNextPanel(-1.0f);
            }
        }
    }

    internal void Shift(float shift)
    {
        for(int i = 0; i < m_panels.Length; ++i)
        {
            m_panels[i].Shift(shift);
        }
    }
}
