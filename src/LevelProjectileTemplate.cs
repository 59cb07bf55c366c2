/*
 * Per-type data for LevelProjectile: speed, mass, lifespan, movement and impact modes, lethality,
 * particle and sound names, and a sprite template.
 */
using UnityEngine;

public class LevelProjectileTemplate : EntityTemplateBase
{
    /// <summary>
    /// Set up in Init from this template's transform; LevelProjectile applies it to its sprite
    /// transform.
    /// </summary>
    private SpriteTemplate m_sprite = new SpriteTemplate();
    public enum MovementType { STRAIGHT, HOMING }
    public enum OnImpactType { DIE, SCALE_OUT, PERSIST}

    /// <summary>
    /// Seconds before the projectile dies; 0 or less disables the limit.
    /// </summary>
    public float m_lifespan;
    public float m_speed = 5.0f;
    public float m_mass = 1.0f;
    public MovementType m_movement;
    /// <summary>
    /// Sets the "Death" tag, the death sound on hitting the player, and death on a player hit in
    /// PERSIST mode.
    /// </summary>
    public bool m_lethal;
    public OnImpactType m_onImpact;
    /// <summary>
    /// Particle names: one spawned on death, one spawned and parented for the projectile's
    /// lifetime.
    /// </summary>
    public string m_particleDeath;
    public string m_particleAttached;

    [DarkTonic.MasterAudio.SoundGroupAttribute]
    public string m_soundFire = string.Empty;

    [DarkTonic.MasterAudio.SoundGroupAttribute]
    public string m_soundImpact = string.Empty;

    [DarkTonic.MasterAudio.SoundGroupAttribute]
    public string m_soundDeath = "gameNodeBeep";

    public SpriteTemplate SpriteTemplate { get { return m_sprite; } }

    //-------------------------------------------------------------------------
    public override void Init()
    {
        m_sprite.Init(transform);
    }
}
