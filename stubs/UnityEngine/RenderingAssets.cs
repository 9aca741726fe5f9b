// Stand-in for the engine's drawing assets: Texture, Texture2D (real pixels, bottom row first), RenderTexture (a
// pixel buffer), Sprite (a rectangle of a texture), Material (named shader properties) and Shader.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    /// <summary>Pixels live here and are read back as set; Apply (the upload to the graphics card) has nothing to do.</summary>
    public sealed class Texture2D : Texture
    {
        readonly int m_Width, m_Height;
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width; m_Height = height;
            m_Pixels = new Color[width * height];
        }
        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        /// <summary>Coordinates out of range wrap round (the default wrap mode, Repeat).</summary>
        public Color GetPixel(int x, int y) { return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]; }
        static int Wrap(int v, int n) { return (v % n + n) % n; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }
        public void Apply() { }

        /// <summary>Copies the source rectangle of RenderTexture.active to (destX, destY); parts outside either are skipped.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) { Debug.LogError("ReadPixels: no active RenderTexture"); return; }
            int sx0 = (int)source.x, sy0 = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = sx0 + x, sy = sy0 + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height) SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
                }
        }
    }

    public sealed class RenderTexture : Texture
    {
        readonly int m_Width, m_Height;
        internal readonly Color[] pixels;

        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width; m_Height = height;
            pixels = new Color[width * height];
        }
        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }
    }

    /// <summary>A rectangle of a texture; pivot is in pixels from the rectangle's bottom left.</summary>
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        Sprite() { }

        /// <summary>pivot is normalised (0..1 across the rectangle).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        /// <summary>The local box in world units, the pivot at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                var size = m_Rect.size / m_PixelsPerUnit;
                return new Bounds((Vector3)(size / 2 - m_Pivot / m_PixelsPerUnit), size);
            }
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>Any name is found (the stand-in has no shader list).</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>Shader properties by name: colours, floats and textures. mainTexture is "_MainTex".</summary>
    public sealed class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        [NonSerialized] internal Renderer owner;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        T Get<T>(string n) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { SetTexture("_MainTex", value); } }
    }
}
