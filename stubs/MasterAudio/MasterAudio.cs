// Stands in for the Master Audio plug-in (DarkTonic.MasterAudio): no audio device; it keeps sound groups
// (made on first use, by name) with their playing variations, bus volumes and the mute state.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        private static MasterAudio s_instance;

        private readonly Dictionary<string, Transform> m_groups = new Dictionary<string, Transform>();
        private readonly Dictionary<string, float> m_busVolumes = new Dictionary<string, float>();
        private bool m_muted;

        private void Awake()
        {
            s_instance = this;
        }

        // The variation name, chaining and single-subscriber options are accepted and not used: a
        // group here has no configured variations or chains.
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            if (s_instance == null)
            {
                Debug.LogWarning("MasterAudio: no MasterAudio in the scene to play " + sType);
                return null;
            }
            SoundGroupVariation variation = s_instance.FreeVariation(sType);
            variation.Play(volumePercentage, pitch ?? 1f, delaySoundTime);
            return new PlaySoundResult(variation);
        }

        public static void MuteEverything()
        {
            SetMuted(true);
        }

        public static void UnmuteEverything()
        {
            SetMuted(false);
        }

        public static void SetBusVolumeByName(string busName, float newVolume)
        {
            if (s_instance != null)
            {
                s_instance.m_busVolumes[busName] = newVolume;
            }
        }

        internal static bool IsMuted
        {
            get { return s_instance != null && s_instance.m_muted; }
        }

        private static void SetMuted(bool muted)
        {
            if (s_instance == null)
            {
                return;
            }
            s_instance.m_muted = muted;
            foreach (Transform group in s_instance.m_groups.Values)
            {
                foreach (Transform child in group)
                {
                    child.GetComponent<SoundGroupVariation>().ApplyVolume();
                }
            }
        }

        // A variation of the group that is not playing, or a new one when all are busy.
        private SoundGroupVariation FreeVariation(string sType)
        {
            Transform group;
            if (!m_groups.TryGetValue(sType, out group) || group == null)
            {
                group = new GameObject(sType).transform;
                group.SetParent(transform);
                m_groups[sType] = group;
            }
            foreach (Transform child in group)
            {
                SoundGroupVariation variation = child.GetComponent<SoundGroupVariation>();
                if (!variation.IsBusy)
                {
                    return variation;
                }
            }
            GameObject go = new GameObject(sType + group.childCount);
            go.transform.SetParent(group);
            SoundGroupVariation added = go.AddComponent<SoundGroupVariation>();
            added.Init();
            return added;
        }
    }

    public class PlaySoundResult
    {
        private readonly SoundGroupVariation m_variation;

        internal PlaySoundResult(SoundGroupVariation variation)
        {
            m_variation = variation;
        }

        public SoundGroupVariation ActingVariation
        {
            get { return m_variation; }
        }
    }

    // One voice of a sound group: an AudioSource with a blank clip.
    public class SoundGroupVariation : MonoBehaviour
    {
        private AudioSource m_audio;
        private float m_volume = 1f;
        private double m_start;

        public AudioSource VarAudio
        {
            get { return m_audio; }
        }

        // Playing, or scheduled to start after a delay.
        internal bool IsBusy
        {
            get { return m_audio.isPlaying || AudioSettings.dspTime < m_start; }
        }

        internal void Init()
        {
            m_audio = gameObject.AddComponent<AudioSource>();
            m_audio.clip = new AudioClip();
            m_audio.clip.name = name;
        }

        public void Stop()
        {
            m_start = 0;
            m_audio.Stop();
        }

        public void AdjustVolume(float volumePercentage)
        {
            m_volume = volumePercentage;
            ApplyVolume();
        }

        internal void Play(float volumePercentage, float pitch, float delay)
        {
            m_volume = volumePercentage;
            ApplyVolume();
            m_audio.pitch = pitch;
            m_start = AudioSettings.dspTime + delay;
            m_audio.PlayScheduled(m_start);
        }

        internal void ApplyVolume()
        {
            m_audio.volume = MasterAudio.IsMuted ? 0f : m_volume;
        }
    }

    // Picks a sound group in the inspector; inert here.
    public class SoundGroupAttribute : PropertyAttribute
    {
    }
}
