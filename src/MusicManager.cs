/*
 * Plays music as chunks of clips scheduled back to back on two alternating AudioSources.
 * MusicManager owns the source pair, finds songs by GameObject name and fades a shared volume
 * every frame. While a song is current, its UpdateSong sets the volume of the current source and,
 * once DSP time comes within PRELOAD_TIME of the current chunk's end, schedules the next chunk on
 * the other source. SwitchLevel changes which TrackLevel the next chunk comes from. MusicSchedule
 * is a separate scheduler that loads numbered clips by path and spaces them by bpm.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Text;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// One source plays while the next chunk is scheduled on the other; Switch toggles flip between
    /// 0 and 1.
    /// </summary>
    public class SourceSwitched
    {
        AudioSource[] m_sources = new AudioSource[2];
        int flip = 0;

        public void Init(GameObject parent)
        {
            for (int i = 0; i < 2; i++)
            {
                m_sources[i] = parent.AddComponent<AudioSource>();
                // Sources start silent until UpdateSong assigns the faded volume.
                m_sources[i].volume = 0;
            }
        }

        public AudioSource GetCurrent()
        {
            return m_sources[flip];
        }

        public void Switch()
        {
            flip = 1 - flip;
        }

        internal void StopCurrent()
        {
            GetCurrent().Stop();
        }

        internal void SetVolume(float volume)
        {
            m_sources[0].volume = volume;
            m_sources[1].volume = volume;
        }
    }

    [System.NonSerialized]
    private MusicManagerSong m_currentSong = null;

    private SourceSwitched m_source = new SourceSwitched();

    /// <summary>
    /// Fade target; m_volumeCurrent starts at zero, so a song fades in from silence.
    /// </summary>
    private float m_volumeNormal = 0.8f;
    private float m_volumeCurrent;
    private bool m_enabled = false;
    private bool m_muted = false;
    public float Volume
    {
        get { return m_volumeCurrent; }
    }

    public bool Mute
    {
        get { return m_muted; }
        set { m_muted = value; }
    }

    /// <summary>
    /// The setter writes the option to the save each time, including the call made from Init.
    /// </summary>
    public bool MusicEnabled
    {
        get { return m_enabled;  }
        set
        {
            m_enabled = value;
            Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, m_enabled ? 1 : 0);
        }
    }

    void Awake()
    {
        Init();
    }

    void Init()
    {
        m_source.Init(gameObject);
        foreach(MusicManagerSong song in m_songs)
        {
            song.Init(this);
        }

        MusicEnabled = Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC) > 0;
    }

    public int GetCurrentLevel()
    {
        if (m_currentSong != null)
            return m_currentSong.CurrentLevel;
        return 0;
    }

    /// <summary>
    /// Stops the current source, switches and stops the other, so both are silent; flip is left
    /// toggled.
    /// </summary>
    public void StopMusic()
    {
        m_source.StopCurrent();
        m_source.Switch();
        m_source.StopCurrent();
        m_currentSong = null;
    }

    /// <summary>
    /// Asking for the song already playing does nothing, so it is not restarted; an unknown name
    /// leaves no song current.
    /// </summary>
    public void PlayMusic(string song)
    {
        if (m_currentSong != null)
        {
            if(song != m_currentSong.name)
            {
                StopMusic();
            }
        }

        // The search does not stop at a match, so with duplicate names each match is played and
        // the last one stays current.
        if (m_currentSong == null)
        {
            for (int i = 0; i < m_songs.Count; i++)
            {
                if (m_songs[i].name == song)
                {                    
                    m_currentSong = m_songs[i];
                    m_currentSong.Play();
                }
            }
        }
        else
        {
            return;
        }
    }

    void Update()
    {
        if (m_currentSong != null)
        {
            m_currentSong.UpdateSong();
            bool cant_play = !m_enabled || m_muted;

            // Fading out multiplies the volume by 0.9 per frame and snaps to 0 below 0.01: 0.8
            // becomes 0.72, then 0.648.
            if (cant_play && m_volumeCurrent > 0f)
            {
                m_volumeCurrent *= 0.9f;
                if(m_volumeCurrent < 0.01f)
                {
                    m_volumeCurrent = 0f;
                }
            }
            else if(!cant_play && m_volumeCurrent < m_volumeNormal)
            {
                // Fading in closes 10% of the gap each frame: from 0 to 0.08, then 0.152; it snaps
                // to the target within 0.01. Both fades are per frame, so their speed depends on
                // frame rate.
                m_volumeCurrent += (m_volumeNormal - m_volumeCurrent) * 0.1f;
                if(m_volumeCurrent > m_volumeNormal - 0.01f)
                {
                    m_volumeCurrent = m_volumeNormal;
                }
            }
        }
    }

    public void SwitchLevel(int level)
    {
        if (m_currentSong != null)
        {
            if (level != m_currentSong.CurrentLevel)
                m_currentSong.SwitchLevel(level);
        }
    }

    [SerializeField] List<MusicManagerSong> m_songs = null;

    internal SourceSwitched GetSource()
    {
        return m_source;
    }
}

/// <summary>
/// Holds one level of a song: m_chunks lists clip names, m_clips keeps each distinct loaded clip
/// once and m_ordering maps playback positions to clip indices. Names [a, b, a] give clips [a, b]
/// and ordering [0, 1, 0].
/// </summary>
[System.Serializable]
public class TrackLevel
{
    [SerializeField] string m_name;
    [SerializeField] List<string> m_chunks = null;

    int m_chunkPosition;
    [System.NonSerialized]
    List<AudioClip> m_clips = new List<AudioClip>();
    [System.NonSerialized]
    List<int> m_ordering = new List<int>();

    public int ChunkPosition { get { return m_chunkPosition; } }

    /// <summary>
    /// A given starting chunk replaces the position; otherwise it advances by one. Returns null
    /// when no clip loaded.
    /// </summary>
    public AudioClip PickChunk(int? startingChunk)
    {
        if (m_ordering.Count > 0)
        {
            if (startingChunk.HasValue)
                m_chunkPosition = startingChunk.Value;
            else
                m_chunkPosition++;

            // The position is passed through ExtensionsInt.Wrap with bounds 0 and the ordering
            // count before it is used as an index.
            m_chunkPosition = ExtensionsInt.Wrap(m_chunkPosition, 0, m_ordering.Count);

            return m_clips[m_ordering[m_chunkPosition]];
        }
        return null;
    }

    /// <summary>
    /// The StringBuilder comes from the song and is reused for every path, each built as basePath
    /// followed by the chunk name.
    /// </summary>
    public void Init( StringBuilder pathBuild , string basePath)
    {
        if(m_clips.Count != 0)
        {
            Debug.LogError("Initing track level twice!");
        }
        
        // A repeated name reuses the clip index already loaded instead of loading it again.
        for (int i = 0; i < m_chunks.Count; i++)
        {
            bool notLoaded = true;
            int j = 0;
            for (; j < m_clips.Count; j++)
            {
                if (m_chunks[i] == m_clips[j].name)
                {
                    notLoaded = false;
                    break;
                }
            }
            if (notLoaded)
            {
                // Setting Length to 0 clears the builder before the next path is built.
                pathBuild.Length = 0;
                pathBuild.Append(basePath);
                pathBuild.Append(m_chunks[i]);

                AudioClip ac = Resources.Load(pathBuild.ToString()) as AudioClip;
                if (ac != null)
                {
                    m_clips.Add(ac);
                    // A missing clip is logged and skipped, so ordering only refers to loaded
                    // clips.
                    m_ordering.Add(m_clips.Count - 1);
                }
                else
                {
                    Debug.LogError("Song Init: missing chunk " + pathBuild.ToString() );
                }
            }
            else
            {
                m_ordering.Add(j);
            }
        }

        m_chunkPosition = 0;

        if (m_ordering.Count == 0)
        {
            Debug.LogError("Song Init: level " + m_name + " has no valid chunks. Unplayable");
        }
    }
}

public class MusicManagerSong : MonoBehaviour
{
    /// <summary>
    /// Delay before the first chunk when a song starts.
    /// </summary>
    const double IMMEDIATE_SWITCH_PERIOD = .1;
    /// <summary>
    /// How far ahead of a chunk's end the next chunk is scheduled.
    /// </summary>
    const float PRELOAD_TIME = .75f;

    [SerializeField, HeavyDutyInspector.ReorderableList(true)]
    List<TrackLevel> m_trackLevels = null;
    [SerializeField] string m_basePath = null;

    private int m_currentLevel;
    /// <summary>
    /// One-shot position used by the next NextChunk call, then cleared.
    /// </summary>
    private int? m_forceChunkPosition = null;
    /// <summary>
    /// Kept across Play calls, so a replayed song resumes at its last chunk position.
    /// </summary>
    private int m_lastPlayedPosition;
    [SerializeField] public float bpm = 120;
    /// <summary>
    /// DSP time at which the current chunk ends and the next one should start.
    /// </summary>
    private double m_nextChunkTime;
    private MusicManager m_manager;
    [SerializeField]
    float m_baseVolume = 1f;


    internal void Init(MusicManager manager)
    {
        m_manager = manager;
        StringBuilder pathBuild = new StringBuilder(64);

        for(int i=0; i< m_trackLevels.Count; i++)
        {
            m_trackLevels[i].Init(pathBuild, m_basePath);
        }

        m_lastPlayedPosition = 0;
    }

    internal void NextChunk(double scheduledTime)
    {
        MusicManager.SourceSwitched sources = m_manager.GetSource();
        // Switching first puts the new clip on the idle source while the other finishes its chunk.
        sources.Switch();
        TrackLevel track = m_trackLevels[m_currentLevel];
        AudioClip chunk = track.PickChunk(m_forceChunkPosition);
        m_forceChunkPosition = null;
        
        sources.GetCurrent().clip = chunk;
        sources.GetCurrent().PlayScheduled(scheduledTime);

        // The end time grows by the clip's length: 88200 samples at 44100 Hz adds 2 seconds.
        m_nextChunkTime += ((double) chunk.samples) / ((double) chunk.frequency);
        m_lastPlayedPosition = track.ChunkPosition;
    }

    /// <summary>
    /// Levels above the last are clamped to it; a pending forced position is dropped even when the
    /// level does not change.
    /// </summary>
    internal void SwitchLevel(int level)
    {
        if (level > m_trackLevels.Count - 1)
        {
            level = m_trackLevels.Count - 1;
        }

        m_forceChunkPosition = null;

        if (m_currentLevel != level)
        {
            // The new level continues one past the old level's position, so position 2 on the old
            // level starts the new one at 3.
            m_forceChunkPosition = m_trackLevels[m_currentLevel].ChunkPosition + 1;
            m_currentLevel = level;
        }
    }

    public int CurrentLevel{
        get
        {
            return m_currentLevel;
        }
    }

    internal void UpdateSong()
    {
        double curTime = AudioSettings.dspTime;

        MusicManager.SourceSwitched sources = m_manager.GetSource();
        
        // Only the current source gets the new volume; the other keeps the value it was last
        // given.
        sources.GetCurrent().volume = m_baseVolume * m_manager.Volume;

        if (curTime + PRELOAD_TIME > m_nextChunkTime)
        {
            NextChunk(m_nextChunkTime);
        }
    }

    /// <summary>
    /// Starts from level 0, schedules the first chunk 0.1 seconds ahead and resumes at the last
    /// played position.
    /// </summary>
    internal void Play()
    {
        m_currentLevel = 0;
        m_nextChunkTime = (AudioSettings.dspTime + (float)IMMEDIATE_SWITCH_PERIOD);
        m_forceChunkPosition = m_lastPlayedPosition;
        NextChunk(m_nextChunkTime);
    }
}

/// <summary>
/// Plays clips loaded by number on two child sources it creates, spacing them by bpm and beats
/// rather than by clip length.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicSchedule : MonoBehaviour
{
    public float bpm = 120; //The speed of our song
    public int beatsPerChunk = 8; //This is the number of beats in each loop
    public AudioClip[] clips = new AudioClip[2];
    private double nextEventTime;

    private int flip = 0;
    AudioSource[] chunkSource = new AudioSource[2];
    bool running = false;

    private int track = 0;
    private int chunk = 0;

    void Start()
    {
        for (int i = 0; i < 2; i++)
        {
            GameObject child = new GameObject("Player"); //Make a game object
            child.transform.parent = gameObject.transform; //Parent it to our sound controller object
            chunkSource[i] = child.AddComponent<AudioSource>(); //Add an audiosource to this object as a child
        }

        chunkSource[0].clip = Resources.Load("Game/Music/Resources/Main/chunk00") as AudioClip;
        chunkSource[1].clip = Resources.Load("Game/Music/Resources/Main/chunk01") as AudioClip;

        
    }

    public void PlayMusic()
    {
        if (!running)
        {
            // Calls made while running are ignored.
            nextEventTime = AudioSettings.dspTime + 1d; //Schedule the first sound to be 1 seconds in the future
            running = true;
        }
        else
        {
            return;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!running)
        {
            return;
        }
        double time = AudioSettings.dspTime;
        // A chunk is scheduled once the next start time is less than a second away.
        if (time + 1d > nextEventTime) //If the next scheduled point in time is closer than a second...
        {
            // The path ends in the track number followed by the chunk number.
            chunkSource[flip].clip = Resources.Load("Game/Music/Resources/Main/chunk" + track + "" + chunk) as AudioClip;
            chunkSource[flip].PlayScheduled(nextEventTime); //Schedule the sound to play at the next scheduled point in time
            Debug.Log("Scheduled chunk" + track + chunk + " to start at time " + nextEventTime);
            // At 120 bpm and 8 beats per chunk, starts fall (60 / 120) * 8 = 4 seconds apart.
            nextEventTime += (60f / bpm) * beatsPerChunk; //Bump the next scheduled point in time by one measure

            flip = 1 - flip;

            // Chunk numbers cycle through 0 to 5.
            chunk++;
            if(chunk > 5)
            {
                chunk = 0;
            }
        }
    }

    /// <summary>
    /// Values below 4 are taken and apply from the next chunk loaded; 4 or more is logged and
    /// ignored.
    /// </summary>
    public void SwitchTrack(int t)
    {
        if(t < 4)
        {
            track = t;
        }
        else
        {
            Debug.Log("Invalid track selection! Please select a value between 0 and 3");
            return;
        }
        
    }
}
