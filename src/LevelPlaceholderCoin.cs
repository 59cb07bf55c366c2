/*
 * Places a coin collectible at a random point in the range, gated by m_chanceOfSpawn. It reports 0
 * as its minimum, maximum and spawned value, so coins never count against a points budget, and
 * maxPoints is ignored.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderCoin : LevelPlaceholder
{
    /// <summary>
    /// Handed to the collectible's SetSpawnStyle after a successful spawn.
    /// </summary>
    [SerializeField] private bool m_pachinkoSpawn = false;

    public override float GetValueMin() { return 0.0f; }
    public override float GetValueMax() { return 0.0f; }

    //-------------------------------------------------------------------------
    public override void Init(){ }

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
        // The chance draw is taken on every call, spawn or not, so it shifts later values from the
        // same seeded generator.
        if (randomGenny.value() < m_chanceOfSpawn)
        {
            Vector2 pos = chunkPos + GetPosInRange(randomGenny);
            Collectible c = SpawnLevelEnt("collectible", "tplCoin", pos, mirrored) as Collectible;

            // Null when the spawn failed or the entity is not a Collectible; the spawn style is
            // then not set.
            if (c.NotNull())
            {
                c.SetSpawnStyle(m_pachinkoSpawn);
            }
        }

        return 0.0f;
    }
}
