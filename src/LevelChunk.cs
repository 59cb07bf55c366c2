/*
 * An authored block of level content whose children carry the placeholders it spawns. Init adds up
 * the value range of the placeholders, IsValidSelection checks a chunk against height, point and
 * boss limits, and Spawn walks the placeholders in a shuffled order with a shrinking point budget
 * and returns the total value produced. Init has to run once before Spawn, or Spawn logs an error
 * and returns 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelChunk : MonoBehaviour
{
    [SerializeField] float m_baseValue = 1.0f;
    [SerializeField] float m_height = 5.0f;

    [SerializeField] public RegrowthSelectionParams m_chance = null;
    [SerializeField] bool m_ignoreMinValue = false;

    [SerializeField] float m_selectHeightMin = -1.0f; //Ignored if this is negative
    [SerializeField] float m_selectHeightMax = -1.0f; //Ignored if this is negative

    [SerializeField] bool m_allowMirroring = true;
    [SerializeField] bool m_preventSpawnIfBoss = false;

    /// <summary>
    /// Both are -1 until Init sets them.
    /// </summary>
    float m_valueMin = -1f;
    float m_valueMax = -1f;
    int m_nodeCount = 0;

    [System.NonSerialized] List<LevelPlaceholder> m_placeholders = new List<LevelPlaceholder>();

    Transform m_transform;
    int[] m_spawnOrder;

    public bool IgnoreMinValue
    {
        get { return m_ignoreMinValue; }
    }
    public float Height
    {
        get { return m_height; }
    }
    public float ValueMin
    {
        get { return m_valueMin; }
    }
    public float ValueMax
    {
        get { return m_valueMax; }
    }
    public int NodeCount
    {
        get { return m_nodeCount; }
    }

    public void Init()
    {
        // A filled placeholder list means Init has already run on this chunk.
        if(m_placeholders.Count != 0)
        {
            Debug.LogError("LevelChunk " + name + " Inited twice. May be in the list twice.");
        }

        m_transform = transform;

        // Both ends start at the base value and each placeholder adds its own range. For example,
        // a base of 1 with placeholders ranging 0 to 2 and 1 to 3 gives a minimum of 2 and a
        // maximum of 6.
        m_valueMax = m_valueMin = m_baseValue;
        m_placeholders.Capacity = m_transform.childCount.ClampToFloor(2);
        foreach (Transform child in transform)
        {
            LevelPlaceholder placeholder = child.GetComponent<LevelPlaceholder>();
            // Counted before the null check; a child without a placeholder is skipped.
            if(placeholder as LevelPlaceholderNode)
            {
                ++m_nodeCount;
            }

            if (placeholder.NotNull())
            {
                placeholder.Init();
                m_valueMin += placeholder.GetValueMin();
                m_valueMax += placeholder.GetValueMax();
                m_placeholders.Add(placeholder);
            }
        }
        // Sets the minimum to zero, so the ValueMin check in IsValidSelection passes whenever
        // maxPoints is positive.
        if (m_ignoreMinValue)
        {
            m_valueMin = 0.0f;
        }

        // Starts as the identity order 0 to count minus 1; Spawn shuffles it in place each time it
        // runs.
        m_spawnOrder = new int[m_placeholders.Count];
        for (int i = 0; i < m_spawnOrder.Length; ++i)
        {
            m_spawnOrder[i] = i;
        }
    }

    /// <summary>
    /// Negative height limits switch that check off, the lower height bound is inclusive and the
    /// upper one exclusive. For example, with limits 10 and 20, a height of 20 fails. ValueMax has
    /// to exceed minPoints unless the minimum is ignored, and ValueMin has to be below maxPoints.
    /// </summary>
    public bool IsValidSelection(float levelHeight, float minPoints, float maxPoints, bool bossInPlay)
    {
        return (m_selectHeightMin < 0.0f || levelHeight >= m_selectHeightMin)
            && (m_selectHeightMax < 0.0f || levelHeight < m_selectHeightMax)
            && (IgnoreMinValue || ValueMax > minPoints)
            && (ValueMin < maxPoints)
            && (!m_preventSpawnIfBoss || !bossInPlay);
    }

    public float Spawn(float min, float max, float basePos, MTRandom randomGenny)
    {
        if (m_placeholders.Count == 0)
        {
            Debug.LogError("Chunk " + name + " has no spawners linked. May not have been Inited");
            return 0.0f;
        }

        float amountSpawned = m_baseValue;
        // Budget left for the placeholders after the base value. Each placeholder receives what is
        // left and its result is subtracted, so later ones in the shuffled order get less.
        float spawnRemainder = max - m_baseValue;

        // The order is shuffled, and the loop below walks the placeholders in that order.
        Utils.ShuffleArray(ref m_spawnOrder);

        bool mirror = false;
        if (m_allowMirroring && randomGenny.value(false) < 0.5f)
        {
            mirror = true;
        }

        // A debug override forces mirrored or unmirrored spawning, but only for chunks that allow
        // mirroring.
        if (Game.Debug.NotNull() && Game.Debug.m_mirroringOverride != DebugOptions.MirrorOverride.DEFAULT && m_allowMirroring)
        {
            mirror = Game.Debug.m_mirroringOverride == DebugOptions.MirrorOverride.MIRRORED;
        }

        for (int i = 0; i < m_placeholders.Count; ++i)
        {
            // Each placeholder is given the chunk's base height at x 0, the mirroring choice and
            // the remaining budget.
            float itemSpawned = m_placeholders[m_spawnOrder[i]].Spawn(new Vector2(0, basePos), mirror, spawnRemainder, randomGenny);
            spawnRemainder -= itemSpawned;
            amountSpawned += itemSpawned;
        }

        return amountSpawned;
    }

    /// <summary>
    /// Outlines the chunk in the editor as a box from -LEVEL_WIDTH to +LEVEL_WIDTH wide and
    /// m_height tall above the chunk's position.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = new Color32(200, 200, 255, 255);

        Gizmos.DrawLine(transform.position + new Vector3(-LevelDefines.LEVEL_WIDTH, 0, 0), transform.position + new Vector3(-LevelDefines.LEVEL_WIDTH, m_height, 0));
        Gizmos.DrawLine(transform.position + new Vector3(LevelDefines.LEVEL_WIDTH, 0, 0), transform.position + new Vector3(LevelDefines.LEVEL_WIDTH, m_height, 0));

        Gizmos.DrawLine(transform.position + new Vector3(-LevelDefines.LEVEL_WIDTH, 0, 0), transform.position + new Vector3(LevelDefines.LEVEL_WIDTH, 0, 0));
        Gizmos.DrawLine(transform.position + new Vector3(-LevelDefines.LEVEL_WIDTH, m_height, 0), transform.position + new Vector3(LevelDefines.LEVEL_WIDTH, m_height, 0));
    }
}
