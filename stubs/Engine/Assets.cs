// Stand-in for Unity's assets and plain built-in components (Sprite, Texture2D, TextAsset, AudioClip, AudioSource,
// Animator, Canvas, CanvasGroup, Renderer, Material): they hold their values; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] data;
        internal Texture2D() { }
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        public TextureFormat format { get; } = TextureFormat.RGBA32;
    }

    public static class ImageConversion
    {
        // Keeps the encoded bytes; the size comes from the PNG header.
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        /// <summary>
        /// This stub only reads the size from a PNG header and keeps a copy of the bytes, ignores
        /// markNonReadable, and returns false for JPG data, unlike Unity, which decodes PNG or JPG
        /// into pixels.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data is null || !ReadSize(data, out int w, out int h))
            {
                return false;
            }
            tex.data = (byte[])data.Clone();
            tex.m_width = w;
            tex.m_height = h;
            return true;
        }
        /// <summary>
        /// Gives back the loaded bytes, or an empty array, where Unity encodes the texture's
        /// pixels.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.data is null ? Array.Empty<byte>() : (byte[])tex.data.Clone();

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public sealed class TextAsset : Object
    {
        internal byte[] m_bytes = Array.Empty<byte>();
        public string text => new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF');
    }

    public sealed class AudioClip : Object { }

    public sealed class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material[] m_materials;
        public Material[] materials { get => m_materials ??= new[] { new Material { name = "Default-Material" } }; set => m_materials = value; }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing;
        /// <summary>
        /// isPlaying stays true until Stop, because nothing ever finishes here; in Unity it turns
        /// false when a non-looping clip ends.
        /// </summary>
        public void Play() => playing = clip is not null;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly List<string> triggers = new List<string>();
        // Not Unity API: the triggers set so far, oldest first.
        public IReadOnlyList<string> Triggers => triggers;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
