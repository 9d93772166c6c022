// Stand-in for the engine's Material, Shader, Texture, Texture2D and Sprite (UnityEngine): plain data
// (named colours, floats, textures with offset/scale; image bytes and size). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// In this stub any name gives a shader, made once and then kept for that name; Unity's
        /// Shader.Find returns null for a shader it does not have.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        Shader materialShader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        Material() { }

        public Material(Shader shader)
        {
            materialShader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException("source");
            name = source.name;
            materialShader = source.materialShader;
            colors = new Dictionary<string, Color>(source.Colors);
            floats = new Dictionary<string, float>(source.Floats);
            textures = new Dictionary<string, Texture>(source.Textures);
            offsets = new Dictionary<string, Vector2>(source.Offsets);
        }

        // Fields may be missing on an object made without running constructors.
        Dictionary<string, Color> Colors { get { return colors ?? (colors = new Dictionary<string, Color>()); } }
        Dictionary<string, float> Floats { get { return floats ?? (floats = new Dictionary<string, float>()); } }
        Dictionary<string, Texture> Textures { get { return textures ?? (textures = new Dictionary<string, Texture>()); } }
        Dictionary<string, Vector2> Offsets { get { return offsets ?? (offsets = new Dictionary<string, Vector2>()); } }

        public Shader shader { get { return materialShader; } set { materialShader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetColor(string propertyName, Color value) { Colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetFloat(string propertyName, float value) { Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return Floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetTexture(string propertyName, Texture value) { Textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; return Textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTextureOffset(string propertyName, Vector2 value) { Offsets[propertyName] = value; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return Offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
    }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        protected int texWidth;
        protected int texHeight;
        TextureWrapMode texWrapMode = TextureWrapMode.Repeat;

        protected Texture() { }

        /// <summary>
        /// In this stub, setting width or height only stores the number; Unity does not let these
        /// setters change a texture's size.
        /// </summary>
        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
        public TextureWrapMode wrapMode { get { return texWrapMode; } set { texWrapMode = value; } }
    }

    public class Texture2D : Texture
    {
        TextureFormat textureFormat = TextureFormat.RGBA32;
        bool hasMipmaps = true;
        byte[] imageBytes;

        Texture2D() { }

        public Texture2D(int width, int height) { texWidth = width; texHeight = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            texWidth = width; texHeight = height; textureFormat = format; hasMipmaps = mipmap;
        }

        public TextureFormat format { get { return textureFormat; } }

        // Keeps the bytes; the size comes from a PNG or JPEG header. Other data is refused (false),
        // as the engine only reads PNG and JPEG.
        public bool LoadImage(byte[] data)
        {
            // The bytes are kept even when the data is refused, and no pixels are decoded, so only
            // the size changes. Unity decodes the image, and when loading fails it leaves a small
            // error image in the texture.
            imageBytes = data;
            int w, h;
            if (data == null || !ReadImageSize(data, out w, out h)) return false;
            texWidth = w; texHeight = h;
            return true;
        }

        static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: 8-byte signature, then the IHDR chunk (length, "IHDR", width, height; big-endian).
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
                && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF except C4, C8, CC).
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        Texture2D spriteTexture;
        Rect spriteRect;
        Vector2 normalizedPivot;
        float spritePixelsPerUnit = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.spriteTexture = texture;
            s.spriteRect = rect;
            s.normalizedPivot = pivot;
            s.spritePixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return s;
        }

        public Texture2D texture { get { return spriteTexture; } }
        public Rect rect { get { return spriteRect; } }
        public Vector2 pivot { get { return new Vector2(normalizedPivot.x * spriteRect.width, normalizedPivot.y * spriteRect.height); } }
        public float pixelsPerUnit { get { return spritePixelsPerUnit; } }
    }
}
