// Stands in for Unity's engine: renderers, audio sources and particle systems as state; Gizmos do nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;

        // Centred on the transform; one unit square (a SpriteRenderer's sprite size) times the lossy scale.
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one;
                SpriteRenderer sr = this as SpriteRenderer;
                if (sr != null && sr.sprite != null)
                {
                    size = sr.sprite.bounds.size;
                }
                Vector2 scale = transform.lossyScale;
                // Rotation is ignored and depth is always 0, whereas Unity's renderer bounds
                // enclose the rotated renderer in world space.
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0f));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;

        [NonSerialized] bool m_playing;
        [NonSerialized] double m_startDsp;

        public bool isPlaying
        {
            get
            {
                if (!m_playing || clip == null)
                {
                    return false;
                }
                double now = AudioSettings.dspTime;
                return now >= m_startDsp && (loop || now < m_startDsp + clip.length / Math.Max(Math.Abs(pitch), 0.01f));
            }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            m_playing = true;
            m_startDsp = time;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }

    public sealed class AudioSettings
    {
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }

    public sealed class ParticleSystem : Component
    {
        public bool loop = true;
        public float duration = 1f;

        [NonSerialized] bool m_playing;
        [NonSerialized] float m_startTime;

        public bool isPlaying { get { return m_playing && (loop || Time.time - m_startTime < duration); } }

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
        }

        /// <summary>
        /// This turns false as soon as Stop is called; Unity keeps it true while emitted particles
        /// are still alive.
        /// </summary>
        public bool IsAlive()
        {
            return isPlaying;
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
