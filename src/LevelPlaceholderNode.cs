/*
 * Spawns a grab node whose template is chosen either by a forced type or by how many points
 * remain. Its value range runs from the spawner's easy node cost to its hard node cost.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[ExecuteInEditMode]
public class LevelPlaceholderNode : LevelPlaceholder
{
    /// <summary>
    /// When non-empty, this template is used whatever maxPoints is, and the easy cost is still
    /// reported.
    /// </summary>
    [SerializeField] private string m_forceType;

    //-------------------------------------------------------------------------
    public override float GetValueMin() { return Game.Level.Spawner.POINTS_NODE_EASY; }
    public override float GetValueMax() { return Game.Level.Spawner.POINTS_NODE_HARD; }

    //-------------------------------------------------------------------------
    public override void Init() { }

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

        string type = "tplRegular";
        float spawnValue = Game.Level.Spawner.POINTS_NODE_EASY;

        // A forced type takes priority over the points check. Example with a hard cost of 3:
        // maxPoints 3 picks tplFast at cost 3, while 2.9 keeps tplRegular at the easy cost.
        if (m_forceType.NotNullOrEmpty())
        {
            type = m_forceType;
        }
        else if (maxPoints >= Game.Level.Spawner.POINTS_NODE_HARD)
        {
            type = "tplFast";
            spawnValue = Game.Level.Spawner.POINTS_NODE_HARD;
        }
        SpawnLevelEnt("grabNode", type, pos, mirrored);

        // The chosen cost is returned whatever SpawnLevelEnt produced.
        return spawnValue;
    }
}
