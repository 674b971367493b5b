// Stand-in for UnityEngine's rendering and text types: renderers, materials, shaders, textures, sprites and fonts as plain holders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        /// <summary>
        /// The format and mip flag are ignored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must match the texture size");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        /// <summary>
        /// Does nothing, where Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        internal void Resize(int w, int h)
        {
            width = Math.Max(0, w);
            height = Math.Max(0, h);
            pixels = new Color[width * height];
        }
    }

    public static class ImageConversion
    {
        // Reads the size from the PNG header; the pixels stay clear.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Only PNG data is recognised, whereas Unity's LoadImage also reads JPG.
            if (tex == null || data == null || data.Length < 24) return false;
            for (int i = 0; i < signature.Length; i++)
                if (data[i] != signature[i]) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            int h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            if (w <= 0 || h <= 0) return false;
            tex.Resize(w, h);
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public sealed class Font : Object
    {
        public Material material { get; set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font { name = fontname, material = new Material(Shader.Find("GUI/Text Shader")) };
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// A plain property; Unity's Renderer.material getter hands back a per-renderer copy of the
        /// material.
        /// </summary>
        public Material material { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count > Math.Max(0, value)) positions.RemoveAt(positions.Count - 1);
                while (positions.Count < value) positions.Add(Vector3.zero);
            }
        }

        public int numCapVertices { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public sealed class TextMesh : Component
    {
        // As in the engine, a TextMesh brings the MeshRenderer that draws it.
        internal override void OnAttached() { if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>(); }

        public string text { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
