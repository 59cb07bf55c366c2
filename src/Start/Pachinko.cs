using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEditor.Events;

/// <summary>
/// The pachinko board: its chunk (start node, pegs, hidden coins, the floors that end a drop), the
/// peg and floor entities, the pachinko screen's layout and the prize timers.
/// </summary>
internal static class Pachinko
{
    internal const string PEG = "pachinkoPeg";
    internal const string DEATH = "pachinkoDeath";
    internal const string CULL = "pachinkoCull";

    // The prize rack's slots run across the board below the start node.
    internal const float RACK_Y = -4f;
    const float START_Y = 2f;

    /// <summary>
    /// The character is flung up from the start node, passes the pegs and the hidden coins above it
    /// and drops back past the start to the prize slots; below them the floor ends the drop.
    /// </summary>
    internal static LevelChunk Chunk()
    {
        GameObject go = Build.Prefab("chunkPachinko");
        Place<LevelPlaceholderNode>(go, 0f, START_Y, "m_forceType", GrabNode.Templates.START);
        for (int row = 0; row < 2; row++)
        {
            for (int i = 0; i < 4 - row; i++)
            {
                Place<LevelPlaceholderGeneric>(go, -3f + row + i * 2f, START_Y + 2.5f + row * 1.5f, "m_entityType", PEG);
            }
        }
        foreach (float x in new[] { -2f, 0f, 2f })
        {
            Place<LevelPlaceholderCoin>(go, x, START_Y + 1.5f, "m_pachinkoSpawn", true);
        }
        Place<LevelPlaceholderGeneric>(go, 0f, RACK_Y - 3.5f, "m_entityType", DEATH);
        Place<LevelPlaceholderGeneric>(go, 0f, RACK_Y - 6f, "m_entityType", CULL);
        return go.Add<LevelChunk>("m_height", LevelPrefab.CHUNK_HEIGHT, "m_allowMirroring", false);
    }

    /// <summary>
    /// The order the characters first come up as prizes, five a day: every one but the starting
    /// character.
    /// </summary>
    internal static object[] FirstPrizes()
    {
        return Array.ConvertAll(Entities.Characters[1..], id => (object)id);
    }

    static void Place<T>(GameObject chunk, float x, float y, params object[] fields) where T : LevelPlaceholder
    {
        Build.Child(chunk, typeof(T).Name, x, y).Add<T>(fields);
    }

    /// <summary>
    /// A peg: hidden, and without a collider, until the character has been above it.
    /// </summary>
    internal static EntityManager.EntityType Peg()
    {
        GameObject go = Build.Prefab(PEG);
        go.Add<CircleCollider2D>("radius", 0.25f);
        ObstaclePachinkoPeg peg = go.Add<ObstaclePachinkoPeg>("m_front", Build.Child(go, "front").Add<SpriteRenderer>("sprite", Build.Art("peg")));
        return Build.Data<EntityManager.EntityType>("m_type", PEG, "m_prefab", peg, "m_templates", new object[0]);
    }

    /// <summary>
    /// A wide trigger with the tag the character reacts to: the death floor under the slots, and the
    /// cull floor under everything.
    /// </summary>
    internal static EntityManager.EntityType Floor(string type, string tag, float width)
    {
        GameObject go = Build.Prefab(type);
        go.tag = tag;
        go.Add<BoxCollider2D>("size", new Vector2(width, 1f), "isTrigger", true);
        return Build.Data<EntityManager.EntityType>("m_type", type, "m_prefab", go.Add<LevelEntity>(), "m_templates", new object[0]);
    }

    /// <summary>
    /// Puts the pachinko screen's parts in the panels that the screen shows and hides, makes its
    /// results buttons, and adds the timers to the new-prizes labels.
    /// </summary>
    internal static void Screen(UIPachinko pachinko, UITitle title)
    {
        GameObject controls = Part(pachinko, "m_controls");
        GameObject container = Part(pachinko, "m_playButtonContainer");
        GameObject results = Part(pachinko, "m_resultsPanel");
        Move(pachinko, controls, "m_backButton", "m_playButtonContainer", "m_noPrizesLeft", "m_playHint");
        Move(pachinko, container, "m_playButton", "m_pachinkoCost");
        Move(pachinko, Part(pachinko, "m_playButton"), "m_playButtonText");
        Move(pachinko, results, "m_resultText", "m_resultCharacterText", "m_sessionCoinsHolder", "m_prizeWindow",
            "m_continue", "m_equipButton", "m_shareButton", "m_retakeIcon");
        Move(pachinko, Part(pachinko, "m_sessionCoinsHolder"), "m_coinsSession");
        Move(pachinko, Part(pachinko, "m_prizeWindow"), "m_characterRender", "m_characterShines");

        Button(Part(pachinko, "m_continue"), "continueButton", pachinko.OnContinue);
        Button(Part(pachinko, "m_equipButton"), "equipButton", pachinko.OnEquipCharacter);
        Button(Part(pachinko, "m_shareButton"), "shareButton", pachinko.OnClickedShareButton);

        Label(Part(pachinko, "m_finalPrizes"), TermDefines.FINAL_PRIZES);
        Timer<UITimeTillNewPrizes>(Build.UIChild(Label(Part(pachinko, "m_newPrizes"), TermDefines.NEW_PRIZES_IN), "timer"));

        // Only the holder shows and hides: the prizes button waits for the first prize wheel.
        GameObject holder = Build.UIChild(title.gameObject, "prizesHolder");
        Move(title, holder, "m_prizes");
        GameObject timer = Part(title, "m_newPrizesTimer");
        timer.transform.SetParent(Part(title, "m_newPrizes").transform, false);
        Timer<UITimeTillNewPrizes>(timer);
    }

    /// <summary>
    /// The time till the next lucky sling, counting down on the offer that announces it.
    /// </summary>
    internal static UITimerText PrizeWheelTimer(GameObject go)
    {
        return Timer<UITimeTillPrizeWheel>(go);
    }

    static T Timer<T>(GameObject go) where T : UITimerText
    {
        go.Add<Text>();
        return go.Add<T>("m_componentMax", ExtensionsStringBuilder.TimerComponent.HOURS, "m_componentMin", ExtensionsStringBuilder.TimerComponent.SECS);
    }

    static GameObject Label(GameObject go, string term)
    {
        go.Add<Text>().SetLocalisionTerm(term);
        return go;
    }

    static GameObject Part(Component screen, string field)
    {
        object part = screen.Get(field);
        return part as GameObject ?? ((Component)part).gameObject;
    }

    static void Move(Component screen, GameObject parent, params string[] fields)
    {
        foreach (string field in fields)
        {
            Part(screen, field).transform.SetParent(parent.transform, false);
        }
    }

    static void Button(GameObject go, string name, UnityAction handler)
    {
        go.name = name;
        Build.UIChild(go, "label").Add<Text>("m_Text", name);
        UnityEventTools.AddVoidPersistentListener(go.Add<UIButton>().Fill().onClick, handler);
    }
}
