/*
 * Holds the tuning values a Gib reads when it is reset and sent, plus a runtime spawn counter.
 */
using System;
using UnityEngine;

public class GibTemplate : EntityTemplateBase
{
    public Sprite m_sprite;
    public MoveType m_moveType;
    [SerializeField]
    public RangeNormaliser m_distanceToScale;
    [SerializeField]
    public RandomRange m_spread;
    public float m_velocityInherit;
    /// <summary>
    /// Not serialized; counts spawns across all gibs from this template to alternate their
    /// colliders.
    /// </summary>
    [NonSerialized]
    public int m_spawnNum;

    public Color m_color = Color.white;
    public float m_lifeTime = 3f;
    public float m_scaleVariation = 0.4f;
    [SerializeField]
    public float m_randomRotation = 1f;
    public float m_mass = 1f;

    public enum MoveType
    {
        PHYSICS,
        PHYSICS_STICKY,
        SPLAT
    }
}
