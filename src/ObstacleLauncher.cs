/*
 * Runs a turret obstacle through IDLE, WARMUP, FIRING and COOLDOWN on FixedUpdate, but only while
 * it is vertically on screen and any sync delay has run out. During FIRING it spawns projectiles
 * from m_firePosition at a fixed interval. Update drives the warmup scale tween and keeps the base
 * level. FixedUpdate may turn the turret toward the player whenever the template's tracking speed
 * is positive. Mirroring reflects the spawn angle horizontally and flips the turret and base for
 * left-facing angles.
 */
using UnityEngine;

public class ObstacleLauncher : EntityTemplated<ObstacleLauncherTemplate>
{
    /// <summary>
    /// Exposes StateTimed's integer state as the State enum, with every write going through
    /// SetState.
    /// </summary>
    public class LauncherState : StateTimed
    {
        public State State
        {
            get { return (State)m_state; }
            set { SetState((int)value); }
        }
    }

    public enum State
    {
        IDLE = 0,
        WARMUP,
        FIRING,
        COOLDOWN
    }

    private const float SCALE_UP_TARGET = 1.2f;
    private const float LOCK_ANGLE = 5.0f;
    private const float FIRE_ANIM_TIME = 0.6f;

    [SerializeField]
    private Transform m_turret = null;

    [SerializeField]
    private Transform m_base = null;

    [SerializeField]
    private Transform m_firePosition = null;

    [SerializeField]
    private ParticleSystem m_idleParticle = null;
    /// <summary>
    /// Captured in Awake so that ToFiring can undo the shift applied to the particle during warmup.
    /// </summary>
    private float m_idleParticleOriginalPosX;

    private LauncherState m_state = new LauncherState();
    /// <summary>
    /// Current turret angle in degrees. It starts from SpawnRot, may be reflected by SetMirrored
    /// and is changed by TrackPlayer.
    /// </summary>
    private float m_angle;

    /// <summary>
    /// Time accumulated toward the next shot while in FIRING.
    /// </summary>
    private float m_subStateTimer;

    /// <summary>
    /// Counts down in FixedUpdate, and the state machine starts only once it is below zero, so even
    /// a zero offset waits one step.
    /// </summary>
    private float m_syncDelay;

    private void Awake()
    {
        m_idleParticleOriginalPosX = m_idleParticle.transform.localPosition.x;
    }

    public override bool InitTemplate()
    {
        m_angle = SpawnRot;
        ToIdle();
        return (true);
    }

    protected override void SetSync(float syncOffset)
    {
        base.SetSync(syncOffset);
        m_syncDelay = syncOffset;
    }

    public override void SetMirrored(bool mirror)
    {
        m_mirroring = (mirror ? -1 : 1);
        m_angle = SpawnRot;
        if (mirror)
        {
            // Mirroring negates the x of the direction vector, so 30 degrees, or (0.866, 0.5),
            // becomes (-0.866, 0.5), which is 150 degrees.
            Vector2 direction = m_angle.DegreesToVector();
            direction.x *= -1.0f;
            m_angle = direction.ToDegrees();
        }

        m_transform.SetLocalRotZ(m_angle);

        m_base.SetAbsoluteRotZ(0.0f);
        // Angles strictly between 90 and 270 face left. The turret is flipped on Y so it is not
        // drawn upside down, and the base is flipped on X.
        if (m_angle > 90 && m_angle < 270)
        {
            m_turret.SetLocalScaleY(-1.0f);
            m_base.SetLocalScaleX(-1.0f);
        }
        else
        {
            m_turret.SetLocalScaleY(1.0f);
            m_base.SetLocalScaleX(1.0f);
        }
    }

    public void Update()
    {
        UpdateAnims();
        UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, false);
        // Re-levelled after the entity update so the base keeps a world rotation of zero whatever
        // its parent does.
        m_base.SetAbsoluteRotZ(0.0f);
    }

    private void UpdateAnims()
    {
        if (m_state.State == State.WARMUP)
        {
            // Scale eases from 1 to 1.2 across m_warmupTime. The particle moves left by twice the
            // growth, ending 0.4 units left at full scale.
            float value = LeanTween.EvaluateTween(LeanTweenType.easeInOutSine, 1.0f, SCALE_UP_TARGET, m_state.GetTimeScaled(Template.m_warmupTime));
            m_turret.SetLocalScale(value);
            m_idleParticle.transform.SetLocalPosX(m_idleParticleOriginalPosX - (value - 1.0f) * 2.0f);
        }
    }

    private void FixedUpdate()
    {
        // While off screen nothing advances, not even the sync countdown.
        if (IsOnScreenVertical())
        {
            if (m_syncDelay < 0)
            {
                m_state.Update();
                // Tracking runs in every state, not only while firing.
                if (Game.Player.NotNull() && Template.m_trackingSpeed > 0.0f)
                {
                    TrackPlayer();
                }

                switch (m_state.State)
                {
                    case State.WARMUP:
                    {
                        if (m_state.IsFinished(Template.m_warmupTime))
                        {
                            ToFiring();
                        }
                    }
                    break;

                    case State.FIRING:
                    {
                        // ToFiring has already fired once, so a firing time of zero gives exactly
                        // one shot per cycle.
                        if (Template.m_firingTime == 0.0f || m_state.IsFinished(Template.m_firingTime))
                        {
                            m_state.State = State.COOLDOWN;
                        }
                        else
                        {
                            Firing();
                        }
                    }
                    break;

                    case State.COOLDOWN:
                    {
                        if (m_state.IsFinished(Template.m_cooldownTime))
                        {
                            ToIdle();
                        }
                    }
                    break;

                    case State.IDLE:
                    {
                        if (IsOnScreenVertical())
                        {
                            m_state.State = State.WARMUP;
                        }
                    }
                    break;
                }
            }
            else
            {
                // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
                m_syncDelay -= Time.deltaTime;
            }
        }
    }

    private void TrackPlayer()
    {
        Vector2 direction = Game.Player.Position - Position;
        float degrees = direction.ToDegrees();
        // The turn per step is capped at m_trackingSpeed times delta time, so a speed of 90 at a
        // 0.02 step allows 1.8 degrees.
        m_angle = m_angle.DegreesTurnToward(degrees, Template.m_trackingSpeed * Time.deltaTime);
        m_turret.SetAbsoluteRotZ(m_angle);
    }

    private void ToIdle()
    {
        m_state.State = State.IDLE;
    }

    private void ToFiring()
    {
        m_state.State = State.FIRING;
        // Preloading the timer with a full interval makes the Firing call below shoot at once.
        m_subStateTimer = Template.m_firingInterval;

        // Elastically shrinks the turret back to scale 1 over 0.6 seconds, undoing the warmup
        // growth.
        LeanTween.scale(m_turret.gameObject, Vector3.one, FIRE_ANIM_TIME).setEase(LeanTweenType.easeOutElastic);
        if (m_idleParticle)
        {
            m_idleParticle.transform.SetLocalPosX(m_idleParticleOriginalPosX);
        }

        Firing();
    }

    private void Firing()
    {
        m_subStateTimer += Time.deltaTime;
        if (m_subStateTimer >= Template.m_firingInterval)
        {
            // Subtracting rather than zeroing keeps the leftover time, so shots stay evenly
            // spaced: an interval of 2 reached at 2.01 carries 0.01 forward.
            m_subStateTimer -= Template.m_firingInterval;
            EntityBase projectile = Game.Entities.Spawn("projectile", Template.m_projectile.Id, m_firePosition.position, m_firePosition.rotation);
            if (projectile)
            {
                // Parents the projectile under the level's entity container.
                projectile.Transform.SetParent(Game.Level.LevelEntityContainer);
            }
        }
    }

    public override void OnRevive()
    {
        Despawn();
    }
}
