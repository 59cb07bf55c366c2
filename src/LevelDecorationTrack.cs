/*
 * Builds a straight track from a left cap, a centre sprite stretched to the requested length and a
 * right cap. SetUp either centres the track on its origin or starts it at the origin, and it
 * raises the cull height by how far the far end reaches upward, so the track is not culled while
 * that end is still on screen.
 */
using UnityEngine;

public class LevelDecorationTrack : EntityTemplated<LevelDecorationTrackTemplate>
{
    public const string TEMPLATE_NODE = "trackLinearNode";
    public const string TEMPLATE_TRACK = "trackLinearTrack";

    [SerializeField] SpriteRenderer m_left;
    [SerializeField] SpriteRenderer m_center;
    [SerializeField] SpriteRenderer m_right;

    float m_baseWidth = 1.0f;

    private void Awake()
    {
        // Captured once in Awake, so SetUp scales relative to the prefab's own width.
        m_baseWidth = m_center.transform.localScale.x;
    }

    public void SetUp(float length, bool center)
    {
        m_center.transform.SetLocalScaleX(length * m_baseWidth);

        // For a length of 4, centred gives left -2, centre 0 and right 2; otherwise left 0, centre
        // 2 and right 4.
        if (center)
        {
            m_left.transform.SetLocalPosX(-length * 0.5f);
            m_center.transform.SetLocalPosX(0.0f);
            m_right.transform.SetLocalPosX(length * 0.5f);
        }
        else
        {
            m_center.transform.SetLocalPosX(length * 0.5f);
            m_left.transform.SetLocalPosX(0.0f);
            m_right.transform.SetLocalPosX(length);
        }
        
        // The far end is rotated into world space and its Y is kept. Rotated by 90 degrees, a
        // centred track of length 4 reaches up 2; a downward result is clamped to zero by
        // SetExtraCullHeight.
        SetExtraCullHeight((m_transform.rotation * new Vector2(center ? length * 0.5f : length, 0.0f)).y);
    }

    public void Update()
    {
        UpdateLevelEntity();
    }

    public override bool InitTemplate()
    {
        m_left.sprite = Template.m_left;
        m_right.sprite = Template.m_right;
        m_center.sprite = Template.m_center;
        return true;
    }
}
