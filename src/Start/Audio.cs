/*
 * Builds the audio prefabs: MasterAudio on its own, and a music manager with three songs. Each
 * song sits on a child named by its song id, with the same two track levels of two chunks each,
 * and a base path of "Music/" plus the id plus a slash.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The sound and music prefabs. The music's clips load through Resources as blank placeholders.
/// </summary>
internal static class Audio
{
    internal static MasterAudio MasterAudioPrefab()
    {
        return Build.Prefab("masterAudio").Add<MasterAudio>();
    }

    internal static MusicManager MusicManagerPrefab()
    {
        GameObject go = Build.Prefab("musicManager");
        object[] songs = new object[] { Song(go, SongDefines.AMBIENT), Song(go, SongDefines.MAIN), Song(go, SongDefines.PACHINKO) };
        return go.Add<MusicManager>("m_songs", songs);
    }

    static MusicManagerSong Song(GameObject parent, string id)
    {
        object[] levels = new object[] {
            Build.Data<TrackLevel>("m_name", "base", "m_chunks", new object[] { "chunk00", "chunk01" }),
            Build.Data<TrackLevel>("m_name", "high", "m_chunks", new object[] { "chunk10", "chunk11" }) };
        return Build.Child(parent, id).Add<MusicManagerSong>("m_trackLevels", levels, "m_basePath", "Music/" + id + "/");
    }
}
