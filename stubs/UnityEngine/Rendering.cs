// Stand-in for the Unity engine (Renderer, LineRenderer, ParticleSystem, Material, Shader, Texture, Texture2D,
// RenderTexture, Graphics, Gizmos): headless; nothing is drawn, what would be drawn is only state.
// Texture2D keeps its pixels and really reads and writes PNG (Png.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        bool instanced;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; instanced = false; }
        }

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material();
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }

        internal override Component CloneComponent()
        {
            Renderer r = (Renderer)base.CloneComponent();
            r.instanced = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3>();

        public float startWidth, endWidth;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount { get { return positions.Count; } }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetVertexCount(int count)
        {
            while (positions.Count > count) positions.RemoveAt(positions.Count - 1);
            while (positions.Count < count) positions.Add(Vector3.zero);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) throw new UnityException("LineRenderer.SetPosition index out of bounds!");
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }

        internal override Component CloneComponent()
        {
            LineRenderer r = (LineRenderer)base.CloneComponent();
            r.positions = new List<Vector3>(positions);
            return r;
        }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public Color startColor = Color.white;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;

        public Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

        // A colour never set reads as white, the shaders' default.
        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class RenderTexture : Texture { }

    // Pixels from the bottom row up, as Unity keeps them.
    public class Texture2D : Texture
    {
        Color32[] pixels;

        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[width * height];
            isReadable = true;
        }

        public void SetPixels32(Color32[] colors)
        {
            // Unity throws when the texture is not readable; this stub writes the pixels whatever
            // isReadable says, and only a length mismatch throws.
            if (colors.Length != pixels.Length) throw new UnityException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data in the Texture");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            return (Color32[])pixels.Clone();
        }

        public void Apply() { }

        // makeNoLongerReadable drops the copy the scripts could read back.
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (makeNoLongerReadable) isReadable = false;
        }

        // Reads the frame into the texture; there is no renderer, so the frame is blank.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 0);
        }

        public byte[] EncodeToPNG()
        {
            CheckReadable();
            return Png.Encode(width, height, pixels);
        }

        // Takes the image's size; false when the data is not a PNG.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            // Only PNG is decoded. JPG data, which Unity's LoadImage also reads, gives false here
            // and leaves the texture as it was.
            Color32[] decoded = Png.Decode(data, out w, out h);
            if (decoded == null) return false;
            width = w;
            height = h;
            pixels = decoded;
            format = TextureFormat.ARGB32;
            isReadable = true;
            return true;
        }

        void CheckReadable()
        {
            if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable.");
        }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
