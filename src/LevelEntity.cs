/*
 * Base class for spawned level objects. Init records the spawn pose and resets per-spawn state,
 * and SetSpawnPlaceholder then links the placeholder whose movement parameters drive the entity.
 * UpdateLevelEntity, called by subclasses each frame, reports any persistent sound to the Level,
 * moves the entity from its spawn pose using a timer and the mirroring factor, and despawns it
 * once it falls below the camera's cull line during play.
 */
using UnityEngine;

public class LevelEntity : EntityBase
{
    /// <summary>
    /// NONE skips placeholder movement, NORMAL advances the movement timer and RESET runs it back
    /// toward zero.
    /// </summary>
    public enum MoveOption
    {
        NONE,
        NORMAL,
        RESET
    }

    public LevelPlaceholder SpawnPlaceholder
    {
        get { return m_spawnPlaceholder; }
    }
    public float MoveTimer
    {
        get { return m_moveTimer; }
    }
    public float SpawnRot
    {
        get { return m_spawnRot; }
    }
    public float SpawnTime
    {
        get { return m_spawnTime; }
    }
    public void SetExtraCullHeight(float height)
    {
        // Negative heights become zero, so the cull point is never lowered.
        m_extraCullHeight = height.ClampToFloor(0.0f);
    }

    protected LevelPlaceholder m_spawnPlaceholder = null;
    protected UnityEngine.Vector2 m_spawnPos = UnityEngine.Vector2.zero;
    protected float m_mirroring = 1.0f; //multiplied by x position and rotation

    float m_moveTimer = 0;
    float m_spawnRot = 0;
    float m_spawnTime = 0.0f;

    float m_extraCullHeight = 0.0f;

    [DarkTonic.MasterAudio.SoundGroup]
    [SerializeField] string m_soundPersistent = string.Empty;

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        m_spawnPos = pos;
        m_spawnRot = rot.eulerAngles.z;
        m_moveTimer = 0;
        m_spawnPlaceholder = null;
        m_extraCullHeight = 0.0f;
        m_spawnTime = Time.time;

        return base.Init(template, pos, rot);
    }

    internal void SetSpawnPlaceholder(LevelPlaceholder levelPlaceholder)
    {
        m_spawnPlaceholder = levelPlaceholder;
        // The timer starts at the placeholder's sync offset, so entities with different offsets
        // play the same movement out of phase.
        SetSync(levelPlaceholder.SyncOffset);
        OnSetSpawnPlaceholder();
    }

    protected virtual void OnSetSpawnPlaceholder()
    {

    }

    protected virtual void SetSync(float syncOffset)
    {
        m_moveTimer = syncOffset;
    }

    public virtual void SetMirrored(bool mirror)
    {
        m_mirroring = mirror ? -1 : 1;
    }

    public float Mirroring
    {
        get { return m_mirroring; }
    }

    public virtual void OnRevive()
    {
        //override for enemies and environment that should start going at this time instead
    }

    protected void UpdateLevelEntity(MoveOption moveOption = MoveOption.NORMAL, bool dontCull = false)
    {
        if (m_soundPersistent.NotNullOrEmpty())
        {
            Game.Level.ReportPersistentSound(m_soundPersistent, m_transform.position.y);
        }

        if (moveOption == MoveOption.NORMAL || moveOption == MoveOption.RESET)
        {
            if (m_spawnPlaceholder != null && m_spawnPlaceholder.MoveParams.HasMovement())
            {
                if (moveOption != MoveOption.RESET)
                {
                    m_moveTimer += Time.deltaTime;
                }
                else
                {
                    // Running the timer backwards and stopping at zero replays the movement in
                    // reverse to the spawn pose. For example, a timer of 0.05 with a 0.1 step
                    // becomes 0.
                    m_moveTimer = (m_moveTimer - Time.deltaTime).ClampToFloor(0.0f);
                }
                float rotOff = 0.0f;
                Vector2 posOff = m_spawnPlaceholder.MoveParams.GetOffset(m_moveTimer, ref rotOff);
                // Only the x offset is flipped. Below, the whole rotation, spawn angle plus
                // offset, is negated.
                posOff.x *= m_mirroring;

                m_transform.SetAbsolutePos2D(m_spawnPos + posOff);
                m_transform.SetLocalRotZ((m_spawnRot + rotOff) * m_mirroring);
            }
        }

        if (!dontCull)
        {
            // Extra cull height raises the point that is compared, so a long or rotated entity
            // stays alive while its upper part may still be visible.
            float compareHeight = m_transform.position.y + m_extraCullHeight;
            float cullHeight = Game.Camera.BoundSouth - LevelDefines.UNSPAWN_THRESHOLD;

            // Culling happens only while a session is playing.
            if (compareHeight <= cullHeight && Game.Session.Playing)
            {
                Despawn();
            }
        }
    }

    internal float GetLevelPolarMove()
    {
        if (m_spawnPlaceholder != null && m_spawnPlaceholder.MoveParams.HasMovement())
        {
            // Uses only the first movement of the placeholder and applies the mirroring factor.
            return m_spawnPlaceholder.MoveParams.GetMovement(0).GetPolarRot(m_moveTimer) * m_mirroring;
        }

        return 0.0f;
    }

    public bool IsOnScreenVertical()
    {
        // Allows a margin of 2 units beyond the top and bottom edges of the camera.
        return (m_transform.position.y > Game.Camera.BoundSouth - 2.0f && m_transform.position.y < Game.Camera.BoundNorth + 2.0f);
    }
}
