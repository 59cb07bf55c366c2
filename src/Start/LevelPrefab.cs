/*
 * Builds the Level prefab. Its parts are a progression child, a spawner holding the starting,
 * regular, reward, pachinko and prize wheel chunks, a prize rack with its own camera, two
 * backgrounds, camera target points and the character pages. Chunks are standalone prefabs whose
 * children are placeholders named by kind and placed in chunk-local coordinates. Chunk turns each
 * (kind, x, y, template) tuple into one such child and gives every chunk the same height.
 */
using UnityEngine;

/// <summary>
/// The Level prefab, its spawner and the chunk prefabs the spawner picks from.
/// </summary>
internal static class LevelPrefab
{
    /// <summary>
    /// Every chunk reports this height; placeholder y values from 2 to 7 fit inside it, while the
    /// prize wheel chunk places its wheel at 14.
    /// </summary>
    internal const float CHUNK_HEIGHT = 8f;

    internal static Level Prefab()
    {
        GameObject go = Build.Prefab("level");

        LevelProgressiveSettings progress = Build.Child(go, "progression").Add<LevelProgressiveSettings>(
            "m_levelToDistanceMin", Build.Range(0f, 20f, 40f, 200f),
            "m_levelToDistanceMax", Build.Range(0f, 20f, 50f, 250f),
            "m_levelToStartingPoints", Build.Range(0f, 20f, 2f, 10f),
            "m_levelToPointsPerChunk", Build.Range(0f, 20f, 5f, 15f));

        // Only the three regular chunks allow mirroring; the start, reward and prize wheel chunks
        // are placed as built. The hazard chunk's "tplSpikes" must match the obstacle template
        // name in Entities.
        LevelSpawner spawner = Build.Child(go, "spawner").Add<LevelSpawner>(
            "m_chunkStarting", Chunk("chunkStart", false, ("node", 0f, 2f, GrabNode.Templates.START), ("node", 0f, 7f, GrabNode.Templates.REGULAR), ("coin", 0f, 5f, null)),
            "m_chunks", new object[] {
                Chunk("chunkPair", true, ("node", -1.5f, 2f, null), ("node", 1.5f, 6f, null), ("coin", 1.5f, 4f, null), ("coin", -1.5f, 4f, null)),
                Chunk("chunkZigzag", true, ("node", 1f, 2f, null), ("node", -1f, 6f, null), ("coin", 0f, 4f, null)),
                Chunk("chunkHazard", true, ("node", 0f, 3f, null), ("node", 0f, 7f, null), (EntityDefines.OBSTACLE, 2.5f, 5f, "tplSpikes")) },
            "m_rewardChunks", new object[] { Chunk("chunkLevelComplete", false, ("node", 0f, 3f, GrabNode.Templates.LEVEL_COMPLETE)) },
            "m_chunkPachinko", Pachinko.Chunk(),
            "m_chunkPrizeWheel", Chunk("chunkPrizeWheel", false, ("node", 0f, 2f, GrabNode.Templates.START), ("node", 0f, 8f, GrabNode.Templates.PRIZE_WHEEL_LAUNCH),
                (PrizeWheel.TYPE, 0f, 14f, PrizeWheel.TEMPLATE)),
            "m_progSettings", progress,
            "POINTS_NODE_EASY", 1f);

        // The rack sits at Pachinko.RACK_Y, and its render camera is a child of it.
        GameObject prizeRack = Build.Child(go, "prizeRack", 0f, Pachinko.RACK_Y);
        CharacterPrizeRack rack = prizeRack.Add<CharacterPrizeRack>("m_renderCam", Build.Child(prizeRack, "renderCam").Add<Camera>());

        GameObject fader = Build.Child(go, "initialFader");

        // The win and lose camera targets share y -20.
        return go.Add<Level>(
            "m_spawnerPrefab", spawner,
            "m_backgroundNormal", Background(go, "backgroundNormal"),
            "m_backgroundPachinko", Background(go, "backgroundPachinko"),
            "m_camTargetPachinkoStart", Build.Child(go, "camTargetPachinkoStart", 0f, 4f).transform,
            "m_camTargetPachinkoWin", Build.Child(go, "camTargetPachinkoWin", 0f, -20f).transform,
            "m_camTargetPachinkoLose", Build.Child(go, "camTargetPachinkoLose", 0f, -20f).transform,
            "m_camTargetPachinkoWait", Build.Child(go, "camTargetPachinkoWait", 0f, 0f).transform,
            "m_camTargetCharSelect", Build.Child(go, "camTargetCharSelect", 0f, -6f).transform,
            "m_initialFader", fader.Add<SpriteRenderer>("sprite", Build.Blank),
            "m_carousel", Services.Screenie(Build.Child(go, "characterPages", 0f, -5f).Add<CharacterPages>().Fill()),
            "m_prizeRack", rack);
    }

    static LevelBackground Background(GameObject level, string name)
    {
        GameObject go = Build.Child(level, name);
        // Three panels, each scaled to 10 by 20 with z left at 1.
        object[] panels = new object[3];
        for (int i = 0; i < panels.Length; i++)
        {
            GameObject panel = Build.Child(go, "panel" + i);
            panel.transform.localScale = new Vector3(10f, 20f, 1f);
            panels[i] = panel.Add<LevelBackgroundPanel>("m_bgRenderer", panel.Add<SpriteRenderer>("sprite", Build.Blank));
        }
        return go.Add<LevelBackground>("m_startingBg", Build.Blank, "m_backgrounds", new object[] { Build.Blank }, "m_panels", panels);
    }

    /// <summary>
    /// A chunk prefab holding placeholders: ("node", x, y, forced template or null), ("coin", x, y, null)
    /// or (entity type, x, y, template).
    /// </summary>
    static LevelChunk Chunk(string name, bool mirror, params (string kind, float x, float y, string template)[] items)
    {
        GameObject go = Build.Prefab(name);
        foreach (var item in items)
        {
            GameObject p = Build.Child(go, item.kind, item.x, item.y);
            // Only "node" and "coin" are special; any other kind, a misspelling included, becomes
            // a generic placeholder with that kind as its entity type. The kind also names the
            // child: ("node", -1.5f, 2f, null) gives a child "node" at (-1.5, 2).
            if (item.kind == "node")
            {
                // A null template becomes "" for nodes, while the generic branch below passes its
                // template as given, null included.
                p.Add<LevelPlaceholderNode>("m_forceType", item.template ?? "");
            }
            else if (item.kind == "coin")
            {
                p.Add<LevelPlaceholderCoin>();
            }
            else
            {
                p.Add<LevelPlaceholderGeneric>("m_entityType", item.kind, "m_entityTemplate", item.template);
            }
        }
        return go.Add<LevelChunk>("m_height", CHUNK_HEIGHT, "m_allowMirroring", mirror, "m_chance", new RegrowthSelectionParams());
    }
}
