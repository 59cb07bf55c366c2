/*
 * The three sprites that LevelDecorationTrack.InitTemplate copies onto its left, centre and right
 * renderers.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class LevelDecorationTrackTemplate : EntityTemplateBase
{
    [SerializeField] public Sprite m_left;
    [SerializeField] public Sprite m_center;
    [SerializeField] public Sprite m_right;
}
