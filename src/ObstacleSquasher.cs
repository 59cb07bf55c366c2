/*
 * Slides a squasher body out and back along a curve that repeats every template period. Each time
 * the period wraps, it shakes the camera while a session is playing, plays particles, and plays a
 * sound scaled by distance falloff. A homing template, one with a positive homing speed, may
 * switch to HOMING at 60% of the period if it is still within the follow distance of its start
 * height. It then moves its spawn height toward a point above the player and returns to NORMAL on
 * arrival. The "squasherHoming" template marks a boss as in play from init until despawn.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ObstacleSquasher : EntityTemplated<ObstacleSquasherTemplate>
{
    public enum State
    {
        NORMAL = 0,
        HOMING
    }

    private const string TEMPLATE_HOMING = "squasherHoming";
    private const float HOMING_SPEED = 10.0f;
    /// <summary>
    /// The fraction of the period at which the homing check runs.
    /// </summary>
    private const float HOMING_SWITCH_POSITION = 0.6f;

    [SerializeField]
    private Transform m_body = null;

    [SerializeField]
    private ParticleSystem m_particles;

    /// <summary>
    /// The homing target lies 3 units above the player, plus a varying offset from 0 up to 6.
    /// </summary>
    private float m_targetOffset = 3.0f;
    private float m_targetVariation = 6.0f;
    private float m_ticker;
    private State m_state;
    /// <summary>
    /// The start height recorded at init. Homing and the follow flag apply only within
    /// m_homingFollowDist of it.
    /// </summary>
    private float m_homingStartHeight;
    private float m_randomOffset;

    [SerializeField, SoundGroup]
    private string m_soundDeath = "gameNodeBeep";

    public override bool InitTemplate()
    {
        m_ticker = 0.0f;
        if (SpawnRot > 90.0f && SpawnRot < 270.0f)
        {
            m_transform.SetLocalScaleY(-1);
        }

        m_body.GetComponent<SpriteRenderer>().sprite = Template.m_sprite;

        m_homingStartHeight = m_spawnPos.y;
        m_state = State.NORMAL;

        if (Template.Id == TEMPLATE_HOMING)
        {
            Game.Level.SetBossInPlay(true);
        }
        return (true);
    }

    public override void OnDespawn()
    {
        base.OnDespawn();
        if (Template.Id == TEMPLATE_HOMING)
        {
            Game.Level.SetBossInPlay(false);
        }
    }

    public override void SetMirrored(bool mirror)
    {
        base.SetMirrored(mirror);

        float angle = SpawnRot;
        if (mirror)
        {
            Vector2 direction = angle.DegreesToVector();
            direction.x *= -1.0f;
            angle = direction.ToDegrees();
        }
        m_transform.SetLocalRotZ(angle);

        // Wrapped to the 0 to 360 bounds before the left-facing test.
        angle = angle.Wrap(0.0f, 360.0f);
        if (angle > 90 && angle < 270)
        {
            m_transform.SetLocalScaleY(-1.0f);
        }
        else
        {
            m_transform.SetLocalScaleY(1.0f);
        }
    }

    protected override void SetSync(float syncOffset)
    {
        base.SetSync(syncOffset);
        // The sync offset seeds the ticker, shifting the phase of the squash cycle.
        m_ticker = syncOffset;
    }

    public void Update()
    {
        if (m_state == State.NORMAL)
        {
            // Comparing the previous ticker with the new one catches the switch point only on the
            // frame that crosses it.
            float lastTicker = m_ticker;
            m_ticker += Time.deltaTime;

            if (m_ticker > Template.m_period)
            {
                m_ticker -= Template.m_period;
                if (Game.Session.Playing)
                {
                    Game.Camera.Shake.StartShake(0.06f, 0.04f, 0.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
                }

                m_particles.Play();

                float volume = Game.Instance.GetVolumeFalloff(Position.y);
                if (volume > 0.1f)
                {
                    Sound.Play(Template.m_soundSquash, volume);
                }
            }

            // A period of 2 puts the switch point at 1.2 seconds.
            float switchTime = HOMING_SWITCH_POSITION * Template.m_period;

            if (Template.IsHoming && m_ticker > switchTime && lastTicker <= switchTime)
            {
                if ((m_spawnPos.y - m_homingStartHeight).Abs() < Template.m_homingFollowDist)
                {
                    // Derived from level time: at 10.3 seconds, 51.5 mod 6 gives an offset of 3.5.
                    m_randomOffset = (Time.timeSinceLevelLoad * 5.0f) % m_targetVariation;
                    m_state = State.HOMING;
                }
            }
        }

        // The ticker advances only in NORMAL, so during HOMING the body holds its curve position.
        float anim = Template.m_anim.Evaluate(m_ticker / Template.m_period);
        if (m_body)
        {
            m_body.SetLocalPosX(-Template.m_offset * anim);
        }

        if (Template.IsHoming && m_state == State.HOMING)
        {
            if (Game.Player.NotNull())
            {
                // With the player at 20, a random offset of 2 and a spawn height of 15, the target
                // gap is 20 + 2 + 3 - 15 = 10.
                float distToPlayer = Game.Player.Position.y + m_randomOffset + m_targetOffset - m_spawnPos.y;
                float delta = Template.m_homingSpeed * distToPlayer.Sign();
                delta *= Time.deltaTime;

                // Moves m_homingSpeed units per second. A step that would overshoot snaps onto the
                // target and ends homing.
                if (delta.Abs() < distToPlayer.Abs())
                {
                    m_spawnPos.y += delta;
                }
                else
                {
                    m_spawnPos.y += distToPlayer;
                    m_state = State.NORMAL;
                }

                m_transform.SetAbsolutePos2D(m_spawnPos);
            }
            else
            {
                // Homing is abandoned when no player exists.
                m_state = State.NORMAL;
            }
        }
        else
        {
            // The follow flag is true only for homing squashers still within m_homingFollowDist of
            // their start height.
            UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, Template.IsHoming && (m_spawnPos.y - m_homingStartHeight).Abs() < Template.m_homingFollowDist);
        }
    }

    internal void OnPlayerKill()
    {
        Sound.Play(m_soundDeath);
    }

    public override void OnRevive()
    {
        Despawn();
    }
}
