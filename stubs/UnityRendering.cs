// Stand-in for Unity's rendering (UnityEngine): materials, textures, renderers, particles and lights hold their data; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        /// <summary>
        /// Knows only properties that were set here or copied from a source; in Unity the
        /// material's shader decides which properties exist.
        /// </summary>
        public bool HasProperty(string property) => colors.ContainsKey(property) || floats.ContainsKey(property) || textures.ContainsKey(property);
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : default;
        public void SetColor(string property, Color value) => colors[property] = value;
        public Texture GetTexture(string property) => textures.TryGetValue(property, out Texture t) ? t : null;
        public void SetTexture(string property, Texture value) => textures[property] = value;
        public void SetFloat(string property, float value) => floats[property] = value;
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        internal Color[] pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The format and mip chain arguments are ignored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Empty here; in Unity it uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>
        /// Ignores the rectangle and both offsets and copies pixels by index from the active render
        /// texture; Unity copies just the given rectangle to the given position.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color[] from = RenderTexture.active.pixels;
            for (int i = 0; i < pixels.Length && i < from.Length; i++) pixels[i] = from[i];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture { width = width, height = height, pixels = new Color[width * height] };

        public static void ReleaseTemporary(RenderTexture temp) => temp.destroyed = true;
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies the source's pixel array whole, so the destination takes the source's pixel count
        /// whatever its own size; Unity scales the source to fill the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => dest.pixels = (Color[])source.pixels.Clone();
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        internal Material[] materials = new Material[0];

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set => materials = (Material[])value.Clone();
        }
    }

    public enum GradientMode { Blend, Fixed }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    public class Gradient
    {
        GradientColorKey[] colors = new GradientColorKey[0];
        GradientAlphaKey[] alphas = new GradientAlphaKey[0];

        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys => (GradientColorKey[])colors.Clone();
        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])alphas.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            colors = (GradientColorKey[])colorKeys.Clone();
            alphas = (GradientAlphaKey[])alphaKeys.Clone();
        }
    }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient { get; set; }
    }

    public class LineRenderer : Renderer
    {
        public Gradient colorGradient { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; }
    }

    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public class ParticleSystem : Component
    {
        internal MinMaxGradient startColor;
        internal bool colorOverLifetimeEnabled;
        internal MinMaxGradient colorOverLifetimeColor;
        internal bool trailsEnabled;
        internal MinMaxGradient trailColor;

        public MainModule main => new MainModule { system = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };
        public TrailModule trails => new TrailModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            /// <summary>
            /// Read-only here; Unity also lets this be set.
            /// </summary>
            public bool enabled => system.colorOverLifetimeEnabled;
            public MinMaxGradient color { get => system.colorOverLifetimeColor; set => system.colorOverLifetimeColor = value; }
        }

        public struct TrailModule
        {
            internal ParticleSystem system;
            public bool enabled => system.trailsEnabled;
            public MinMaxGradient colorOverLifetime { get => system.trailColor; set => system.trailColor = value; }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                this.color = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                this.gradient = gradient;
            }

            public MinMaxGradient(Gradient min, Gradient max) : this()
            {
                mode = ParticleSystemGradientMode.TwoGradients;
                gradientMin = min;
                gradientMax = max;
            }
        }
    }
}
