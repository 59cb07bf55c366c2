/*
 * Tuning data for ObstacleSquasher: motion curve, body sprite, slide distance, period, homing
 * settings and squash sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ObstacleSquasherTemplate : EntityTemplateBase
{
    [SerializeField]
    public AnimationCurvePrefab m_anim;

    [SerializeField]
    public Sprite m_sprite;

    [SerializeField]
    public float m_homingSpeed;

    [SerializeField]
    public float m_period = 2.0f;

    [SerializeField]
    public float m_offset = 4.0f;

    [SerializeField]
    public float m_homingFollowDist = 50;

    [SoundGroup]
    public string m_soundSquash = "gameSquasher";

    /// <summary>
    /// Only a positive homing speed enables homing.
    /// </summary>
    public bool IsHoming { get { return (m_homingSpeed > 0.0f); } }
}
