/*
 * Drives a physics projectile from a template: it is fired along its spawn rotation, can home on
 * the player in FixedUpdate, and reacts to impacts by dying, shrinking away or carrying on.
 * ProjectileState records whether a SCALE_OUT impact has happened and times the shrink.
 */
using UnityEngine;

public class ProjectileState : StateTimed
{
    public StateType State { get { return (StateType)m_state; } set { SetState((int)value); } }

    public enum StateType { NORMAL,HAS_COLLIDED };
}

public class LevelProjectile : EntityTemplated<LevelProjectileTemplate>
{
    /// <summary>
    /// Seconds over which a SCALE_OUT projectile shrinks after impact.
    /// </summary>
    private const float FADE_OUT_TIME = 0.4f;
    /// <summary>
    /// Maximum homing turn rate in degrees per second.
    /// </summary>
    private const float HOMING_TURN_SPEED = 60.0f;
    [SerializeField] private Transform m_spriteTrans;

    private Rigidbody2D m_body;
    private Collider2D m_collider;

    private EntityParticle m_particleAttached;

    private float m_lifeTime;
    /// <summary>
    /// Heading in degrees; homing steers it, and it sets velocity only in the homing branch of
    /// Move.
    /// </summary>
    private float m_angle;

    private ProjectileState m_state = new ProjectileState();

    //-------------------------------------------------------------------------
    private void Awake()
    {
        m_body = GetComponent<Rigidbody2D>();
        m_collider = GetComponent<Collider2D>();
    }

    //-------------------------------------------------------------------------
    public override bool InitTemplate()
    {
        // Restores the full scale and an enabled collider, both of which a SCALE_OUT impact
        // changes.
        Transform.SetLocalScale(1.0f);
        m_collider.enabled = true;

        m_angle = Transform.rotation.eulerAngles.z;
        m_lifeTime = 0.0f;
        Vector3 localVec =  new Vector3(Template.m_speed, 0.0f, 0.0f);
        // Fires along the local x axis of the spawn rotation; gravity is zero, so the path stays
        // straight unless homing changes it.
        m_body.velocity = Transform.rotation * localVec;
        m_body.mass = Template.m_mass;
        m_body.gravityScale = 0.0f;
        // Lethal projectiles carry the "Death" tag; the rest are untagged.
        tag = Template.m_lethal ? "Death" : "Untagged";
        Template.SpriteTemplate.ApplyTo(m_spriteTrans);
        Sound.Play(Template.m_soundFire);

        m_state.State = ProjectileState.StateType.NORMAL;

        if (Template.m_particleAttached.NotNullOrEmpty())
        {
            m_particleAttached = Game.Entities.SpawnParticle(Template.m_particleAttached, Position);
            if (m_particleAttached != null)
            {
                // Parenting makes the trail particle follow the projectile.
                m_particleAttached.gameObject.transform.SetParent(Transform);
            }
        }

        return true;
    }

    //-------------------------------------------------------------------------
    public override void OnDespawn()
    {
        // Removes the attached particle along with the projectile.
        if (m_particleAttached.NotNullOrDespawned())
        {
            m_particleAttached.Despawn();
        }
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
        m_state.Update();

        m_lifeTime += Time.deltaTime;
        // A lifespan of 0 or less means no limit. Expiry plays the death particle through Die,
        // while leaving the padded camera bounds despawns without one.
        if (Template.m_lifespan > 0.0f && m_lifeTime > Template.m_lifespan)
        {
            Die();
        }
        else if (!Game.Camera.InBoundsPadded2D(m_body.position, 2.0f))
        {
            Despawn();
        }
        else
        {
            if (m_state.State == ProjectileState.StateType.HAS_COLLIDED)
            {
                if (Template.m_onImpact == LevelProjectileTemplate.OnImpactType.SCALE_OUT)
                {
                    // The scale counts down from 1 with the state's timed progress over
                    // FADE_OUT_TIME; at 0.01 or below the projectile is zeroed and despawned.
                    if (Transform.localScale.x > 0.01f)
                    {
                        Transform.SetLocalScale(1.0f - m_state.GetTimeScaled(FADE_OUT_TIME));
                    }
                    else
                    {
                        Transform.SetLocalScale(0.0f);
                        Despawn();
                        // Returning here skips UpdateLevelEntity on a despawned object.
                        return;
                    }
                }
            }

            UpdateLevelEntity(LevelEntity.MoveOption.NONE);
        }
    }

    //-------------------------------------------------------------------------
    private void FixedUpdate()
    {
        // Steering runs in the physics step along with the Rigidbody2D.
        Move();
    }

    //-------------------------------------------------------------------------
    private void Move()
    {
        // Straight projectiles keep whatever velocity the physics gives them.
        if (Template.m_movement == LevelProjectileTemplate.MovementType.HOMING && Game.Player.NotNull())
        {
            Vector2 toPlayer = Game.Player.Position - Position;
            // Turns by at most 60 degrees per second toward the player.
            m_angle = m_angle.DegreesTurnToward(toPlayer.ToDegrees(), HOMING_TURN_SPEED * Time.deltaTime);

            m_body.rotation = m_angle;
            // Velocity is rebuilt each step, so a homing projectile keeps the template speed.
            m_body.velocity = m_angle.DegreesToVector() * Template.m_speed;
        }
    }

    //-------------------------------------------------------------------------
    public void OnCollisionEnter2D(Collision2D coll)
    {
        // The impact sound plays on every collision, and the death sound is added only when a
        // lethal projectile hits a collider tagged "Player".
        Sound.Play(Template.m_soundImpact);
        if (Template.m_lethal && coll.collider.CompareTag("Player"))
        {
            Sound.Play(Template.m_soundDeath);
        }

        switch (Template.m_onImpact)
        {
            case LevelProjectileTemplate.OnImpactType.DIE:
                {
                    Die();
                }
                break;
            case LevelProjectileTemplate.OnImpactType.SCALE_OUT:
                {
                    m_state.State = ProjectileState.StateType.HAS_COLLIDED;
                    // With the collider off it drops under strong gravity and cannot collide again
                    // while it shrinks.
                    m_body.gravityScale = 10.0f;
                    m_collider.enabled = false;
                }
                break;
            case LevelProjectileTemplate.OnImpactType.PERSIST:
                {
                    // Even a persistent projectile dies when it is lethal and hits the player.
                    if (coll.collider.CompareTag("Player") && Template.m_lethal)
                    {
                        Die();
                    }
                    else
                    {
                        // Points the heading along the first contact's normal.
                        m_angle = coll.contacts[0].normal.ToDegrees();
                    }           
                }
                break;
        }
    }

    //-------------------------------------------------------------------------
    private void Die()
    {
        Game.Entities.SpawnParticle(Template.m_particleDeath, Position);
        Despawn();
    }
}
