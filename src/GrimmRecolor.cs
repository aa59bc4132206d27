/*
 * Recolors an object tree at runtime by setting the hue of every color it finds while keeping each
 * color's saturation, value and alpha. Apply walks renderers, particle systems, trails, line
 * renderers and lights under the root, including inactive ones, and sends each color, gradient or
 * texture through one of the Hue overloads or HueTexture. Materials and gradients are replaced
 * with recolored copies instead of being edited in place, and generated textures go into a static
 * cache shared by all calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    // Runtime recolor: shifts the hue of every renderer, particle system, trail, line and light under a root.
    public static class GrimmRecolor
    {
        // Material property names holding a color to hue-shift, and ones holding a texture whose pixels are shifted.
        private static readonly string[] ColorProps = { "_TintColor", "_Color", "_EmColor", "_EmissionColor" };
        private static readonly string[] TextureProps = { "_RemapTex", "_MainTex" };
        /// <summary>
        /// Keyed by source texture and exact hue float, so a hue that differs even in the last bit
        /// builds a new texture; entries are never removed.
        /// </summary>
        private static readonly Dictionary<(Texture, float), Texture2D> textureCache = new Dictionary<(Texture, float), Texture2D>();

        public static void Apply(GameObject root, float hue)
        {
            // Material properties.
            foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
            {
                // The getter hands back a copy of the array, so the edits only take effect once
                // the array is written back below.
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (!materials[i]) continue;
                    // A copy, so other renderers sharing the source material keep their colors.
                    Material material = new Material(materials[i]);
                    foreach (string p in ColorProps)
                        if (material.HasProperty(p)) material.SetColor(p, Hue(material.GetColor(p), hue));
                    foreach (string p in TextureProps)
                        if (material.HasProperty(p) && material.GetTexture(p)) material.SetTexture(p, HueTexture(material.GetTexture(p), hue));
                    materials[i] = material;
                }
                renderer.sharedMaterials = materials;
            }

            // Particles have per-system material properties but gradients in module data.
            foreach (ParticleSystem particle in root.GetComponentsInChildren<ParticleSystem>(true))
            {
                // Module structs write straight through to the particle system, so no assignment
                // back is needed.
                ParticleSystem.MainModule main = particle.main;
                main.startColor = Hue(main.startColor, hue);

                ParticleSystem.ColorOverLifetimeModule overLifetime = particle.colorOverLifetime;
                if (overLifetime.enabled) overLifetime.color = Hue(overLifetime.color, hue);

                ParticleSystem.TrailModule trail = particle.trails;
                if (trail.enabled) trail.colorOverLifetime = Hue(trail.colorOverLifetime, hue);
            }

            // Trails and line renderers.
            foreach (TrailRenderer trail in root.GetComponentsInChildren<TrailRenderer>(true))
                trail.colorGradient = Hue(trail.colorGradient, hue);

            foreach (LineRenderer line in root.GetComponentsInChildren<LineRenderer>(true))
                line.colorGradient = Hue(line.colorGradient, hue);

            // Lights
            foreach (Light light in root.GetComponentsInChildren<Light>(true))
                light.color = Hue(light.color, hue);
        }

        // HSV hue shift that keeps the alpha, so recolored transparent things stay transparent.
        public static Color Hue(Color c, float hue)
        {
            // The hue is set, not offset: the source hue is discarded, so greys (saturation 0)
            // stay grey, and red (1,0,0,0.5) with hue 2/3 becomes blue (0,0,1,0.5).
            Color.RGBToHSV(c, out _, out float s, out float v);
            Color recolored = Color.HSVToRGB(hue, s, v);
            recolored.a = c.a;
            return recolored;
        }

        private static Gradient Hue(Gradient g, float hue)
        {
            if (g == null) return null;
            // colorKeys returns a copy and a new Gradient is built from it, so the source gradient
            // stays untouched; alpha keys and blend mode carry over.
            GradientColorKey[] keys = g.colorKeys;
            for (int i = 0; i < keys.Length; i++) keys[i].color = Hue(keys[i].color, hue);
            Gradient recolored = new Gradient { mode = g.mode };
            recolored.SetKeys(keys, g.alphaKeys);
            return recolored;
        }

        private static ParticleSystem.MinMaxGradient Hue(ParticleSystem.MinMaxGradient g, float hue)
        {
            switch (g.mode)
            {
                case ParticleSystemGradientMode.Color: return new ParticleSystem.MinMaxGradient(Hue(g.color, hue));
                case ParticleSystemGradientMode.TwoColors: return new ParticleSystem.MinMaxGradient(Hue(g.colorMin, hue), Hue(g.colorMax, hue));
                case ParticleSystemGradientMode.Gradient: return new ParticleSystem.MinMaxGradient(Hue(g.gradient, hue));
                case ParticleSystemGradientMode.TwoGradients: return new ParticleSystem.MinMaxGradient(Hue(g.gradientMin, hue), Hue(g.gradientMax, hue));
                // The gradient constructor sets the mode to Gradient, so RandomColor has to be
                // restored after building.
                case ParticleSystemGradientMode.RandomColor: return new ParticleSystem.MinMaxGradient(Hue(g.gradient, hue)) { mode = ParticleSystemGradientMode.RandomColor };
                default: return g;
            }
        }

        // GPU copy of a texture into a readable, mip-less ARGB32 Texture2D, hue-shifted and cached per (texture, hue).
        private static Texture HueTexture(Texture src, float hue)
        {
            if (textureCache.TryGetValue((src, hue), out Texture2D existing)) return existing;

            // The source may not be readable on the CPU, so it is drawn on the GPU into a
            // temporary sRGB render target and read back from there.
            RenderTexture rt = RenderTexture.GetTemporary(src.width, src.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            RenderTexture previous = RenderTexture.active;
            Graphics.Blit(src, rt);
            // ReadPixels reads from the active render texture, so rt is made active for the read
            // and the previous target is restored right after.
            RenderTexture.active = rt;
            Texture2D tex = new Texture2D(src.width, src.height, TextureFormat.ARGB32, false) { wrapMode = src.wrapMode, filterMode = src.filterMode };
            tex.ReadPixels(new Rect(0, 0, src.width, src.height), 0, 0);
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(rt);

            Color[] colors = tex.GetPixels();
            for (int i = 0; i < colors.Length; i++) colors[i] = Hue(colors[i], hue);
            tex.SetPixels(colors);
            // The second argument also drops the CPU copy of the pixels, so the cached texture
            // cannot be read with GetPixels again.
            tex.Apply(false, true); // no mips
            textureCache[(src, hue)] = tex;
            return tex;
        }
    }
}
