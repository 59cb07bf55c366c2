/*
 * Builds a climbing level out of LevelChunk prefabs, keeping the spawned height at least
 * m_fillDistance above a given height. Init builds weighted selectors from the chunk lists and
 * must run before any session starts. InitSession resets the state, spawns the starting chunk and
 * fills upward from zero; UpdateSpawner continues the fill from the player's height. Each chunk
 * adds to a shared points budget and the spawned chunk spends from it. A finite level ends with a
 * reward chunk once the spawn height passes its distance; an endless run inserts reward chunks at
 * rising heights.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections.Generic;

public class LevelSpawner : MonoBehaviour
{
    /// <summary>
    /// Chunks keep spawning until the spawn height reaches the given height plus this amount.
    /// </summary>
    [SerializeField] private float m_fillDistance = 10f;
    [SerializeField] private float m_startingSpawnPoints = 2f;
    [SerializeField] private float m_startingSpawnPointsPerSection = 5f;
    /// <summary>
    /// In endless runs, the points added per chunk grow by this much per 100 units of height; with
    /// the defaults, a chunk at height 200 adds 5 + 2 * 5 = 15.
    /// </summary>
    [SerializeField] private float m_spawnPointsMultPer100m = 5f;
    /// <summary>
    /// The minimum a chunk should spend is this fraction of the current budget, passed through
    /// ClampToCeiling with m_minPointsCap; a budget of 50 gives 10 before that step.
    /// </summary>
    [SerializeField] private float m_minPointsFraction = 0.2f;
    [SerializeField] private float m_minPointsCap = 24f;

    [SerializeField] public float POINTS_NODE_EASY;
    [SerializeField] public float POINTS_NODE_HARD = 6f;

    [SerializeField] private LevelChunk m_chunkStarting = null;
    [SerializeField, HeavyDutyInspector.ReorderableList(false)] private List<LevelChunk> m_chunks = null;
    [SerializeField, HeavyDutyInspector.ReorderableList(false)] private List<LevelChunk> m_rewardChunks = null;
    [SerializeField] private LevelChunk m_chunkPachinko = null;
    [SerializeField] private LevelChunk m_chunkPrizeWheel = null;
    /// <summary>
    /// The first endless reward sits at this height minus deaths since the last reward times
    /// m_rewardDropPerFail; three deaths give 300 - 150 = 150.
    /// </summary>
    [SerializeField] private float m_rewardHeightBase = 300f;
    [SerializeField] private float m_rewardDropPerFail = 50f;

    /// <summary>
    /// Seeded per finite level and shared by the progression settings, the normal selector and
    /// every chunk's Spawn call.
    /// </summary>
    private MTRandom m_randomGenny = new MTRandom();
    /// <summary>
    /// Lets SelectChunkNormal refuse two chunks in a row that both have NodeCount zero.
    /// </summary>
    private LevelChunk m_prevChunk = null;

    private Level m_level = null;
    private const string CHUNK_COINS = "basicCoins";

    [SerializeField] private LevelProgressiveSettings m_progSettings = null;
    /// <summary>
    /// Spawn height a finite level must pass before its closing reward chunk; set to 0 for endless
    /// runs.
    /// </summary>
    private float m_levelProgDistance = 100f;
    private float m_levelProgPointsPerChunk = 5f;

    public float ChunkSpawnHeight {
        get { return m_chunkSpawnHeight; }
    }

    public float LevelTotalDistance
    {
        get { return m_levelProgDistance; }
    }

    /// <summary>
    /// Running points budget: raised before each chunk is chosen, lowered by that chunk's cost and
    /// floored at zero.
    /// </summary>
    private float m_spawnPoints;
    private RegrowthSelector<LevelChunk> m_chunkSelector;
    private RegrowthSelector<LevelChunk> m_rewardSelector = null;
    /// <summary>
    /// Bottom of the next chunk; grows by each spawned chunk's Height.
    /// </summary>
    private float m_chunkSpawnHeight = 0f;
    /// <summary>
    /// Negative means an endless run (see IsFiniteLevel); it stays -1 until InitSession sets it.
    /// </summary>
    private int m_levelProg = -1;

    /// <summary>
    /// Endless-run height beyond which the next reward chunk is forced; zero turns rewards off.
    /// </summary>
    private float m_rewardHeight = 0f;

    /// <summary>
    /// While set, FillOutLevel does nothing, though InitSession still places the starting chunk;
    /// CommenceLevelFill clears it.
    /// </summary>
    private bool m_preventLevelFill = false;
    /// <summary>
    /// Set when a finite level's closing reward chunk is chosen, which stops every later fill loop.
    /// </summary>
    private bool m_hasFinishedSpawning = false;

    /// <summary>
    /// Does nothing when no player exists.
    /// </summary>
    public void UpdateSpawner()
    {
        if(Game.Player.NotNull())
        {
            FillOutLevel(Game.Player.transform.position.y);
        }
    }

    /// <summary>
    /// Each chunk is initialised and then added with its m_chance weight in list order, so selector
    /// indices match m_chunks indices, which SelectChunkNormal relies on.
    /// </summary>
    internal void Init(Level l)
    {
        m_level = l;

        m_chunkSelector = new RegrowthSelector<LevelChunk>();
        foreach (LevelChunk chunk in m_chunks)
        {
            chunk.Init();
            m_chunkSelector.AddSelection(chunk, chunk.m_chance);
        }

        m_rewardSelector = new RegrowthSelector<LevelChunk>();
        foreach (LevelChunk chunk in m_rewardChunks)
        {
            chunk.Init();
            m_rewardSelector.AddSelection(chunk, chunk.m_chance);
        }

        // The normal selector draws from the shared generator, so its picks follow the level seed.
        m_chunkSelector.SetGenny(m_randomGenny);

        m_chunkPachinko.Init();
        m_chunkStarting.Init();
        m_chunkPrizeWheel.Init();
    }

    /// <summary>
    /// A levelProgress of zero or more makes a finite level seeded by that progress, so the same
    /// progress draws the same distance (chunks spawn their placeholders in a shuffled order, so
    /// the course may differ); a negative value makes an endless run.
    /// </summary>
    internal void InitSession(int levelProgress, bool delayLevelFill = false)
    {
        m_preventLevelFill = delayLevelFill;
        m_hasFinishedSpawning = false;

        m_levelProg = levelProgress;

        if (levelProgress >= 0)
        {
            m_randomGenny.SetSeed(m_levelProg);

            // The distance is drawn right after seeding, so a given progress value yields the same
            // distance.
            m_levelProgDistance = m_progSettings.GetDistance(levelProgress, m_randomGenny);
            if (Game.Debug.NotNull() && Game.Debug.m_forceShortLevels)
            {
                m_levelProgDistance = 20f;
            }
            m_spawnPoints = m_progSettings.GetStartingPoints(levelProgress);
            m_levelProgPointsPerChunk = m_progSettings.GetPointsPerChunk(levelProgress);

            m_chunkSelector.Init();
        }
        else
        {
            // Endless runs have no distance limit and start from the fixed m_startingSpawnPoints
            // budget.
            m_levelProgDistance = 0f;
            m_spawnPoints = m_startingSpawnPoints;

            // A non-positive base leaves m_rewardHeight at zero, which fails the reward check in
            // SpawnChunk.
            if (m_rewardHeightBase > 0f)
            {
                m_rewardHeight = m_rewardHeightBase - Game.Session.GetDeathsSinceReward() * m_rewardDropPerFail;
                m_rewardHeight = m_rewardHeight.ClampToFloor(100f);
            }
            else
            {
                m_rewardHeight = 0f;
            }
        }

        // With the defaults, FillOutLevel(0f) then spawns chunks until the height reaches 10.
        m_chunkSpawnHeight = 0f;
        SpawnChunk(m_chunkStarting);

        FillOutLevel(0f);
    }

    internal void InitSessionPachinko()
    {
        // Single-chunk sessions: the height is reset and one fixed chunk is spawned with no fill.
        m_chunkSpawnHeight = 0f;
        SpawnChunk(m_chunkPachinko);
    }

    internal void InitSessionPrizeWheel()
    {
        m_chunkSpawnHeight = 0f;
        SpawnChunk(m_chunkPrizeWheel);
    }

    public void CommenceLevelFill()
    {
        m_preventLevelFill = false;
    }

    /// <summary>
    /// Each pass through the loop is expected to raise m_chunkSpawnHeight or set
    /// m_hasFinishedSpawning.
    /// </summary>
    private void FillOutLevel(float startingHeight)
    {
        if (!m_preventLevelFill)
        {
            while (m_chunkSpawnHeight < startingHeight + m_fillDistance)
            {
                if(m_hasFinishedSpawning)
                {
                    break;
                }
                SpawnChunk();
            }
        }
    }

    public bool IsFiniteLevel
    {
        get { return m_levelProg >= 0; }
    }
    /// <summary>
    /// A chunk passed in, such as the starting chunk, skips selection unless the finite level's
    /// distance has been passed.
    /// </summary>
    private void SpawnChunk(LevelChunk chunk = null)
    {
        // The comparison is strict: with a distance of 100, a chunk at exactly 100 is still a
        // normal one.
        if (IsFiniteLevel && m_chunkSpawnHeight > m_levelProgDistance)
        {
            chunk = m_rewardSelector.SelectObject();
            m_hasFinishedSpawning = true;
        }

        float pointsToSpawn = 0f;
        if (IsFiniteLevel)
        {
            pointsToSpawn = m_levelProgPointsPerChunk;
        }
        else
        {
            pointsToSpawn = m_startingSpawnPointsPerSection + (m_chunkSpawnHeight / 100f) * m_spawnPointsMultPer100m;
        }
        // Points are added before selection, so the chosen chunk can spend what this step added.
        m_spawnPoints += pointsToSpawn;
        float minPoints = (m_spawnPoints * m_minPointsFraction).ClampToCeiling(m_minPointsCap);

        // Only used when nothing is chosen yet; adding the base moves the next reward one base
        // higher, for example from 150 to 450.
        if(chunk == null && !IsFiniteLevel && m_rewardHeight > 0 && m_chunkSpawnHeight > m_rewardHeight)
        {
            chunk = m_rewardSelector.SelectObject();
            m_rewardHeight += m_rewardHeightBase;
        }

        if (chunk == null)
        {
            chunk = SelectChunkNormal(minPoints, m_spawnPoints);
        }

        // The cost is paid and the height advanced only when a chunk was chosen.
        if (chunk.NotNull())
        {
            // The chunk is given the min and max points and returns what it used; a result below
            // zero empties the budget to 0.
            float pointsCost = chunk.Spawn(minPoints, m_spawnPoints, m_chunkSpawnHeight, m_randomGenny);
            m_spawnPoints -= pointsCost;

            if (m_spawnPoints < 0f)
            {
                m_spawnPoints = 0f;
            }

            m_chunkSpawnHeight += chunk.Height;
            m_prevChunk = chunk;
        }
    }

    /// <summary>
    /// Rebuilds every index's mask on each call, so masks never carry over from the previous
    /// choice.
    /// </summary>
    private LevelChunk SelectChunkNormal(float minPoints, float maxPoints)
    {
        for (int i = 0; i < m_chunks.Count; i++)
        {
            bool masked = false;
            // The debug flag turns off both masking rules and leaves every chunk selectable.
            if (Game.Debug.IsNull() || !Game.Debug.m_disableSmartChunkSelection)
            {
                // IsValidSelection is checked against the spawn height, the points range and
                // whether a boss is in play.
                if (!m_chunks[i].IsValidSelection(m_chunkSpawnHeight, minPoints, maxPoints, m_level.IsBossInPlay))
                {
                    masked = true;
                }

                if(m_prevChunk.NotNull() && m_prevChunk.NodeCount == 0 && m_chunks[i].NodeCount == 0)
                {
                    masked = true;
                }
            }
            m_chunkSelector.SetMaskedByIndex(i, masked);
        }
        m_chunkSelector.Update();
        // The empty case is only logged; SelectObject is still called.
        if (m_chunkSelector.GetNumValidSelections() == 0)
        {
            Debug.Log("SelectChunk No valid Chunk Selections!!");
        }
        return m_chunkSelector.SelectObject();
    }
}
