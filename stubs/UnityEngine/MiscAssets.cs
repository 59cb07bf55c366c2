// Stands in for Unity's engine: assets as plain state (sprites, materials, textures, audio clips) and Resources.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Rect m_rect = new Rect(0f, 0f, 100f, 100f);
        float m_pixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The texture and pivot are ignored, so the bounds are always centred on the origin;
            // Unity places a sprite's bounds relative to its pivot.
            return new Sprite { m_rect = rect, m_pixelsPerUnit = pixelsPerUnit };
        }

        public Rect rect { get { return m_rect; } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, m_rect.size / m_pixelsPerUnit); } }
    }

    public class Material : Object
    {
    }

    public sealed class Shader : Object
    {
    }

    public sealed class PhysicsMaterial2D : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        // No pixels are kept: nothing is drawn.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip() : this(44100, 44100 * 3)
        {
        }

        public AudioClip(int frequency, int samples)
        {
            this.frequency = frequency;
            this.samples = samples;
        }

        public int frequency { get; private set; }
        public int samples { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
    }

    public sealed class Resources
    {
        // Every caller loads music chunks: the answer is a blank clip of a few seconds, named as the asset file.
        public static Object Load(string path)
        {
            // This never returns null, even for a path with no asset; Unity returns null then.
            return new AudioClip { name = path.Substring(path.LastIndexOf('/') + 1) };
        }
    }
}
