/*
 * Abstract base for placeholder components that stand in a level chunk and spawn real entities
 * during generation. Subclasses report a value range and implement Spawn. The base class supplies
 * random placement inside an m_range box around the placeholder's local position, and
 * SpawnLevelEnt, which mirrors the position, parents the entity to the level container and links
 * it back to this placeholder. SpawnLevelEnt can also add a track decoration that matches the
 * first wave of the movement parameters.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class LevelPlaceholder : MonoBehaviour
{
    /// <summary>
    /// Full width and height of the placement box; GetPosInRange offsets by at most half of each
    /// axis either way, and the gizmo draws the same box.
    /// </summary>
    [SerializeField] protected Vector2 m_range  = Vector2.zero;
    /// <summary>
    /// Only the coin subclass reads this: it spawns when a random draw falls below it.
    /// </summary>
    [SerializeField] protected float m_chanceOfSpawn = 1.0f;

    [SerializeField] private PeriodicMovement m_moveParams;
    [SerializeField] private float m_syncOffset = 0.0f;
    /// <summary>
    /// When true, SpawnLevelEnt spawns the entity without a circular or linear track decoration.
    /// </summary>
    [SerializeField] private bool m_dontMakeTracks = false;
    protected SpriteRenderer m_spriteRen;

    //-------------------------------------------------------------------------
    public float SyncOffset { get { return m_syncOffset; } }
    /// <summary>
    /// Only wave 0 of these parameters is read when SpawnLevelEnt picks a track type.
    /// </summary>
    public PeriodicMovement MoveParams { get { return m_moveParams; } }

    //---------------------------------------------------------------------
    public abstract float GetValueMin();
    public abstract float GetValueMax();

    /// <summary>
    /// Spawns its object, returns the 'value' of what it has spawned.
    /// </summary>
    public abstract float Spawn(Vector2 chunkPos, bool mirrored, float maxPoints, MTRandom randomGenny);

    public abstract void Init();

    //-------------------------------------------------------------------------
    private void Start()
    {
        m_spriteRen = GetComponent<SpriteRenderer>();
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
    }

    //-------------------------------------------------------------------------
    public virtual void OnDrawGizmos()
    {
        Gizmos.color = new Color32(200, 255, 255, 255);
		// The cube is drawn at the world position with m_range as its full size, so it shows the
		// whole area GetPosInRange can pick from.
		Gizmos.DrawWireCube(this.transform.position, m_range.ToVector3());
        Gizmos.DrawWireSphere(this.transform.position, 0.2f);

        Gizmos.color = new Color32(200, 255, 150, 255);
        // This line points along transform.right, showing the facing; spawned entities take this
        // placeholder's local rotation.
        Gizmos.DrawLine(this.transform.position, this.transform.position + this.transform.right * 2.0f);
    }

    //-------------------------------------------------------------------------
    protected Vector2 GetPosInRange(MTRandom randomGenny)
    {
        // X is drawn before Y, so with a seeded generator the call order fixes the result.
        // Example: range (4,2) with draws 0.75 then 0.25 gives an offset of (1,-0.5) from the
        // local position. Callers add chunkPos to the result.
        return transform.localPosition.ToVector2() + new Vector2((randomGenny.value() - 0.5f) * m_range.x, (randomGenny.value() - 0.5f) * m_range.y);
    }

    //-------------------------------------------------------------------------
    protected LevelEntity SpawnLevelEnt(string entityId, string template, Vector3 pos, bool mirrored)
    {
        // Mirroring negates x of the final position, chunk offset included: (3,1) becomes (-3,1).
        // The rotation is passed through unchanged.
        pos.x *= mirrored ? -1.0f : 1.0f;
        // The cast yields null when the spawned object is not a LevelEntity; then no parenting or
        // track happens and null is returned.
        LevelEntity e = Game.Entities.Spawn(entityId, template, pos, transform.localRotation) as LevelEntity;
        if (e)
		{
			e.Transform.parent = Game.Level.LevelEntityContainer;
			e.SetMirrored(mirrored);
			e.SetSpawnPlaceholder(this);

            string trackEntity = null;
            string trackTemplate = null;
            PeriodicMovement.Wave movement = MoveParams.GetMovement(0);

            // Tracks are skipped when disabled on this placeholder or when wave 0 is absent.
            if (!m_dontMakeTracks && movement.NotNull())
            {
                if (movement.IsCircularMoving())
                {
                    trackEntity = "trackCircular";
                    trackTemplate = null;

                    // The circular track spawns at the already mirrored position with no template
                    // and no rotation, and is then linked to the entity.
                    LevelDecorationCircle track = Game.Entities.Spawn(trackEntity, trackTemplate, pos) as LevelDecorationCircle;
                    if (track)
                    {
                        track.Transform.parent = Game.Level.LevelEntityContainer;
                        track.LinkToLevelEnt(e);
                    }
                }
                else if (movement.IsLinearMoving())
                {
                    trackEntity = "trackLinear";
                    // Grab nodes get a different linear track template from other entities.
                    trackTemplate = e is GrabNode ? "trackLinearNode" : "trackLinearTrack";
                    Vector2 offset = movement.Offset;
                    // Flipping the offset's x by the entity's mirroring keeps the track angle in
                    // line with the mirrored motion; the track's length is the offset's magnitude.
                    offset.x *= e.Mirroring;
                    LevelDecorationTrack track = Game.Entities.Spawn(trackEntity, trackTemplate, pos, Quaternion.Euler(new Vector3(0.0f, 0.0f, offset.ToDegrees()))) as LevelDecorationTrack;
                    if (track)
                    {
                        track.Transform.parent = Game.Level.LevelEntityContainer;
                        track.SetUp(offset.magnitude, movement.Centered);
                    }
                }
            }
		}

        // Returns the spawned entity or null; any track decoration is not returned.
        return e;
    }
}
