/*
 * Holds the state of the running level and routes work to its spawner, backgrounds, character
 * select carousel, prize rack and the container that parents every spawned level entity. Init must
 * run before Update, LateUpdate or any session call, because it creates the entity container and
 * picks the spawner and starting background. Each session begins with one of three InitSession
 * variants; they share a reset of the boss flag and start node, then set up the spawner and switch
 * to the background that session type uses. Level progress is read from the save at Init and
 * written back each time it is incremented. Persistent sounds are gathered in two steps: entities
 * report a volume during their Update, and LateUpdate starts, stops or adjusts each sound and then
 * clears the report.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField] LevelSpawner m_spawnerPrefab;
    [SerializeField] LevelSpawner m_spawnerTestPrefab;
    /// <summary>
    /// Assigned in Init to one of the two serialized spawners and null until then, so
    /// LevelTotalDistance, CommenceLevelFill and Update all need Init to have run.
    /// </summary>
    LevelSpawner m_spawner;

    [SerializeField] LevelBackground m_backgroundNormal;
    [SerializeField] LevelBackground m_backgroundPachinko;

    [SerializeField] Transform m_camTargetPachinkoStart;

    public Transform CamTargetPachinkoWin
    {
        get { return m_camTargetPachinkoWin; }
    }
    public Transform CamTargetPachinkoLose
    {
        get { return m_camTargetPachinkoLose; }
    }

    [SerializeField] Transform m_camTargetPachinkoWin;
    [SerializeField] Transform m_camTargetPachinkoLose;
    [SerializeField] Transform m_camTargetPachinkoWait;

    [System.NonSerialized] int m_levelProgress = 0; // This is the level number.  You can use this to determine what level the player is on and increase difficulty by level.  The value starts at zero.
    /// <summary>
    /// Set from the save in Init and from the LevelProgress property in InitSession, so after a
    /// session starts it can hold -1 or a debug override value.
    /// </summary>
    [System.NonSerialized] int m_levelProgressLastPlayed = 0; // Used to work out what is the current level when checking to setup debug menu

    public Transform CamTargetPachinkoWait
    {
        get { return m_camTargetPachinkoWait; }
    }

    [SerializeField] SpriteRenderer m_initialFader;
    bool m_bossInPlay = false;
    public bool IsBossInPlay { get { return m_bossInPlay; } }

    public float LevelTotalDistance
    {
        get
        {
            return m_spawner.LevelTotalDistance;
        }
    }

    /// <summary>
    /// Returns -1 in ENDLESS progress mode, and a debug override takes priority when it is zero or
    /// more.
    /// </summary>
    public int LevelProgress
    {// This is the level number.  You can use this to determine what level the player is on and increase difficulty by level.  The value starts at zero.
        get
        {
            // ENDLESS is checked first, so a debug override has no effect in that mode.
            if (Game.Instance.ProgressMode == Game.LevelProgressMode.ENDLESS)
            {
                return -1;
            }
            if (Game.Debug.NotNull() && Game.Debug.m_overrideLevelProgress >= 0)
            {
                return Game.Debug.m_overrideLevelProgress;
            }
            return m_levelProgress;
        }
    }

    public int LevelProgressLastPlayed
    {// Used to work out what is the current level when checking to setup debug menu
        get
        {
            return m_levelProgressLastPlayed;
        }
    }

    public void CommenceLevelFill()
    {
        m_spawner.CommenceLevelFill();
    }

    public Transform CamTargetPachinkoStart
    {
        get { return m_camTargetPachinkoStart; }
    }
    public Transform CamTargetCharSelect
    {
        get { return m_camTargetCharSelect; }
    }

    /// <summary>
    /// Every active grab node is extended with false; only the node the player is revived on is
    /// also switched to easy.
    /// </summary>
    internal void OnPlayerRevivedStart(GrabNode reviveNode)
    {
        List<EntityBase>.Enumerator gnodes;
        Game.Entities.GetActiveEntities("grabNode", out gnodes);
        while (gnodes.MoveNext())
        {
            GrabNode node = gnodes.Current as GrabNode;
            // The entity list can still contain nodes that were despawned, so each one is checked
            // before use.
            if (node.NotNullOrDespawned())
            {
                if (node == reviveNode)
                {
                    node.ChangeToEasy();
                }
                node.ExtendNode(false);
            }
        }
    }

    /// <summary>
    /// Makes three passes over the children of the entity container. Counting down from the last
    /// child means a child removed during a pass does not shift the indices still to be visited.
    /// </summary>
    internal void OnPlayerRevivedAppear()
    {
        //go through any items below the top of the screen and tell them that the drama is over
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity levelEnt = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (levelEnt.NotNullOrDespawned())
            {
                // Only entities below the top edge of the camera are told about the revive; those
                // above it are left alone.
                if (levelEnt.Transform.position.y < Game.Camera.BoundNorth)
                {
                    levelEnt.OnRevive();
                }
            }
        }
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {//decoration circles
            LevelDecorationCircle ent = m_entities.GetChild(i).GetComponent<LevelDecorationCircle>();
            if (ent.NotNullOrDespawned())
            {
                // A circle whose linked entity is gone is unlinked, so its Update stops reading
                // movement from that entity.
                if (ent.Transform.position.y < Game.Camera.BoundNorth && ent.GetLinkedEnt().IsNullOrDespawned())
                {//if it's supposed to represent a node's movement need to look at if the node's been destroyed
                    ent.LinkToLevelEnt(null);
                }
            }
        }
        // and projectiles are annoying
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            // Every live projectile in the container is despawned, whatever its height.
            LevelProjectile proj = m_entities.GetChild(i).GetComponent<LevelProjectile>();
            if (proj.NotNullOrDespawned())
            {
                proj.Despawn();
            }
        }
    }

    public LevelPrizeSpinner PrizeSpinner
    {
        get
        {
            return m_prizeSpinner;
        }
    }

    public void OnPrizeSpinnerSpawn(LevelPrizeSpinner spinner)
    {
        m_prizeSpinner = spinner;
    }
    /// <summary>
    /// Clears the field only when the despawning spinner is the current one, so an older spinner
    /// despawning late does not drop a newer one.
    /// </summary>
    public void OnPrizeSpinnerDespawn(LevelPrizeSpinner spinner)
    {
        if (spinner == m_prizeSpinner)
        {
            m_prizeSpinner = null;
        }
    }

    /// <summary>
    /// Compares each entity's world Y with the spawner's chunk spawn height. An entity exactly at
    /// that height is kept.
    /// </summary>
    public void ClearLevelAboveStart()
    {
        //Despawns everything above the spawn height
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity levelEnt = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (levelEnt.NotNullOrDespawned())
            {
                if (levelEnt.Transform.position.y > m_spawner.ChunkSpawnHeight)
                {
                    levelEnt.Despawn();
                }
            }
        }
    }
    public void ClearLevel()
    {
        //Despawns everything in the level
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity levelEnt = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (levelEnt.NotNullOrDespawned())
            {
                levelEnt.Despawn();
            }
        }
    }

    [SerializeField] Transform m_camTargetCharSelect;

    LevelBackground m_background;

    [SerializeField] CharacterPages m_carousel;
    [SerializeField] CharacterPrizeRack m_prizeRack;

    public CharacterPrizeRack PrizeRack
    {
        get { return m_prizeRack; }
    }
    public CharacterPages CharSelect
    {
        get { return m_carousel; }
    }
    /// <summary>
    /// Returns the origin and logs an error when no start node has been registered since the last
    /// session reset.
    /// </summary>
    public Vector2 GetStartPos()
    {
        if (m_startNode.NotNull())
        {
            return m_startNode.Transform.position;
        }

        Debug.LogError("Didnt find a start node");
        return Vector2.zero;
    }
    public GrabNode GetStartNode()
    {
        return m_startNode;
    }

    /// <summary>
    /// Only the entity container and the prize rack are hidden; the backgrounds and the carousel
    /// stay active.
    /// </summary>
    public void Hide()
    {
        m_entities.gameObject.SetActive(false);
        m_prizeRack.gameObject.SetActive(false);
    }

    public void Show()
    {
        m_entities.gameObject.SetActive(true);
        m_prizeRack.gameObject.SetActive(true);
    }

    public LevelSpawner Spawner
    {
        get { return m_spawner; }
    }



    GrabNode m_startNode = null;

    int m_pointsOfInterestMask;
    Transform m_transform;
    Transform m_entities;
    LevelPrizeSpinner m_prizeSpinner;
    public Transform Transform
    {
        get { return m_transform; }
    }

    /// <summary>
    /// Builds the layer mask used by GetPointsOfInterest from four named layers.
    /// </summary>
    void Awake()
    {
        m_transform = transform;

        string[] pointsOfInterestLayers = new string[]
                {"Death","GrabNode","Player","Collectible"};
        m_pointsOfInterestMask = LayerMask.GetMask(pointsOfInterestLayers);
    }

    /// <summary>
    /// The spawner advances only while a session is playing in normal mode, so pachinko and prize
    /// wheel sessions add no chunks here.
    /// </summary>
    private void Update()
    {
        if(Game.Session.Playing && Game.Session.NormalMode)
        {
            m_spawner.UpdateSpawner();
        }
    }

    public Transform LevelEntityContainer
    {
        get { return m_entities; }
    }

    /// <summary>
    /// Unity runs LateUpdate after every Update of the frame, so the sound volumes reported during
    /// entity Updates are complete when they are processed here.
    /// </summary>
    private void LateUpdate()
    {
        m_background.UpdateBackground();
        UpdatePersistentSounds();
    }

    public void Init()
    {
        m_entities = new GameObject("levelEntities").transform;
        m_entities.SetParent(Transform);

        // Both fields start from the same saved value.
        m_levelProgress = m_levelProgressLastPlayed = Game.Save.GetIntValue(GameSave.KeyInt.LEVEL_PROGRESS);

        m_spawner = m_spawnerPrefab;
        if (Game.Debug.NotNull() && Game.Debug.m_useTestChunks)
        {
            m_spawner = m_spawnerTestPrefab;
        }

        m_spawner.Init(this);

        m_backgroundNormal.Init();
        m_backgroundPachinko.Init();

        // The normal background is the active one after Init; InitSessionPachinko is what switches
        // it.
        m_background = m_backgroundNormal;
        m_background.InitSession();

        m_carousel.Init();

        // The fader starts as opaque white and fades to zero alpha over one second after a 0.1
        // second delay, then HideInitialFader deactivates it.
        m_initialFader.gameObject.SetActive(true);
        m_initialFader.color = Color.white;
        LeanTween.alpha(m_initialFader.gameObject, 0f, 1f)
            .setDelay(0.1f)
            .setEase(LeanTweenType.easeInOutQuart)
            .setOnComplete(HideInitialFader);
    }

    void HideInitialFader()
    {
        m_initialFader.gameObject.SetActive(false);
    }

    public void PostInit()
    {
        m_carousel.PostInit();
    }

    /// <summary>
    /// The new value is saved at once. LevelProgress still reports -1 in ENDLESS mode or the debug
    /// override when one is set.
    /// </summary>
    public void IncrementLevelProgress()
    {
        ++m_levelProgress;
        Game.Save.SetIntValue(GameSave.KeyInt.LEVEL_PROGRESS, m_levelProgress);
    }

    /// <summary>
    /// Each InitSession variant calls this first, so a start node left from the previous session is
    /// cleared before a new one is registered.
    /// </summary>
    void InitSessionCommon()
    {
        m_bossInPlay = false;
        m_startNode = null;
    }

    public void InitSession()
    {
        InitSessionCommon();
        // Taken through the property, so the debug override and ENDLESS mode (-1) reach the spawner
        // too.
        m_levelProgressLastPlayed = LevelProgress;
        m_spawner.InitSession(LevelProgress, true);

        // Coming back from a pachinko session, the pachinko background is turned off and the
        // normal one is restored and re-initialised.
        if (m_background == m_backgroundPachinko)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundNormal;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }

    internal void InitSessionPachinko()
    {
        InitSessionCommon();

        m_spawner.InitSessionPachinko();

        m_prizeRack.InitSession();
        m_prizeRack.EnableRenderMode(false, false);

        // The switch happens only when the normal background is active, so a second pachinko
        // session in a row keeps its current panels.
        if (m_background == m_backgroundNormal)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundPachinko;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }

    internal void StartSessionPachinko()
    {
        m_prizeRack.StartSession();
    }

    internal void InitSessionPrizeWheel()
    {
        InitSessionCommon();
        m_spawner.InitSessionPrizeWheel();

        if (m_background == m_backgroundPachinko)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundNormal;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }

    /// <summary>
    /// A second registration logs an error but still replaces the earlier node.
    /// </summary>
    public void RegisterStartNode(GrabNode node)
    {
        if(m_startNode.NotNull())
        {
            Debug.LogError("RegisterStartNode Multiple start Points");
        }
        m_startNode = node;
    }

    /// <summary>
    /// Returns how many colliders were found. The array handed out is one shared cache of 10
    /// entries, overwritten by the next call; only the first count entries are valid, and any
    /// overlaps beyond 10 are not reported.
    /// </summary>
    public int GetPointsOfInterest(Vector2 pos, float radius, out Collider2D[] points)
    {
        points = m_pointsOfInterestCache;
        return Physics2D.OverlapCircleNonAlloc(pos, radius, m_pointsOfInterestCache, m_pointsOfInterestMask);
    }

    readonly Collider2D[] m_pointsOfInterestCache = new Collider2D[10];

    /// <summary>
    /// Only the normal background is shifted; the pachinko panels stay where they are.
    /// </summary>
    internal void ShiftBackgroundPanels(float shift)
    {
        m_backgroundNormal.Shift(shift);
    }
    /// <summary>
    /// Setting the flag to the value it already has logs a message but still assigns it.
    /// </summary>
    internal void SetBossInPlay(bool inPlay)
    {
        if (m_bossInPlay == inPlay)
        {
            Debug.Log("SetBossInPlay Error " + (m_bossInPlay ? "Already a boss" : "No Boss"));
        }
        m_bossInPlay = inPlay;
    }

    /// <summary>
    /// Holds the loudest volume reported for one sound during the current frame and the cue that is
    /// playing it, if any.
    /// </summary>
    private class SoundRecord
    {
        public float volume = 0f;
        public DarkTonic.MasterAudio.PlaySoundResult m_cue = null;
    }

    Dictionary<string, SoundRecord> m_persistentSoundRecords = new Dictionary<string, SoundRecord>();
    /// <summary>
    /// For each sound, a cue starts only when the frame's volume is above 0.05 and nothing is
    /// playing, and it stops only when no report arrived, leaving the volume at zero. A volume
    /// between zero and 0.05 keeps an existing cue playing at that level but never starts one. The
    /// volume is cleared at the end, so a sound that gets no report in the next frame is stopped.
    /// For example, a report of 0.03 with no cue starts nothing, while the same report with a cue
    /// playing sets it to 0.03.
    /// </summary>
    private void UpdatePersistentSounds()
    {
        Dictionary<string, SoundRecord>.Enumerator recordEnum = m_persistentSoundRecords.GetEnumerator();
        while (recordEnum.MoveNext())
        {
            SoundRecord record = recordEnum.Current.Value;
            bool haveCue = record.m_cue.NotNull() && record.m_cue.ActingVariation.NotNull();
            if (record.volume > 0.05f && !haveCue)
            {
                record.m_cue = Sound.Play(recordEnum.Current.Key);
            }
            else if (record.volume <= 0f && haveCue)
            {
                record.m_cue.ActingVariation.Stop();
                record.m_cue = null;
            }
            if (record.m_cue.NotNull() && record.m_cue.ActingVariation.NotNull())
            {
                record.m_cue.ActingVariation.AdjustVolume(record.volume);
            }
            record.volume = 0f;
        }
    }

    /// <summary>
    /// Keeps the highest value reported this frame, so many entities using the same sound do not
    /// stack. For example, reports giving 0.4 and then 0.7 leave 0.7. Records are never removed, so
    /// one made for a sound is reused in every later frame.
    /// </summary>
    internal void ReportPersistentSound(string sound, float height, float volume = 1)
    {
        SoundRecord record;
        if(!m_persistentSoundRecords.TryGetValue(sound, out record))
        {
            record = new SoundRecord();
            m_persistentSoundRecords[sound] = record;
        }
        float falloff = Game.Instance.GetVolumeFalloff(height) * volume;
        if (falloff > record.volume)
        {
            record.volume = falloff;
        }
    }

    /// <summary>
    /// Picks the nearest live grab node above the bottom edge of the camera and returns null if
    /// there is none. Comparing squared distances gives the same order as real distances without a
    /// square root.
    /// </summary>
    internal GrabNode GetReviveNode(Vector2 pos)
    {
        GrabNode closest = null;
        float closestDist = float.MaxValue;

        float southShouldRespawnAbove = Game.Camera.BoundSouth;
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            GrabNode node = m_entities.GetChild(i).GetComponent<GrabNode>();
            if (node.NotNullOrDespawned())
            {
                if (node.Position.y > southShouldRespawnAbove)
                {
                    float sqrDist = (node.Position - pos).sqrMagnitude;
                    if (sqrDist < closestDist)
                    {
                        closestDist = sqrDist;
                        closest = node;
                    }
                }
            }
        }

        return closest;
    }
}
