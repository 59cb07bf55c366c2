/*
 * Spawns one configurable entity type and template at a random point in the range, with no chance
 * check and no use of maxPoints. The same fixed m_spawnValue serves as minimum, maximum and
 * returned value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderGeneric : LevelPlaceholder
{
    /// <summary>
    /// Both strings are passed straight to SpawnLevelEnt as the entity id and template.
    /// </summary>
    [SerializeField] private string m_entityType;
    [SerializeField] private string m_entityTemplate;

    /// <summary>
    /// Cost reported to the caller; it is returned only when the spawn succeeds.
    /// </summary>
    [SerializeField] private float m_spawnValue = 1.0f;

    //-------------------------------------------------------------------------
    public override float GetValueMin() { return m_spawnValue; }
    public override float GetValueMax() { return m_spawnValue; }

    //-------------------------------------------------------------------------
    public override void Init() {  }

    //-------------------------------------------------------------------------
    private void Update()
    {

    }

    //-------------------------------------------------------------------------
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    //-------------------------------------------------------------------------
    public override float Spawn(Vector2 chunkPos, bool mirrored, float maxPoints, MTRandom randomGenny)
    {
        Vector2 pos = chunkPos + GetPosInRange(randomGenny);
        LevelEntity ent =  SpawnLevelEnt(m_entityType, m_entityTemplate, pos, mirrored);

        // A failed spawn returns 0, so it costs nothing from the caller's budget.
        if(ent)
            return m_spawnValue;

        return 0.0f;
    }
}
