// Stand-in for the engine's rendering (UnityEngine): shaders with their property lists, materials, renderers,
// particle systems with their colour modules, gradients, lights and cameras.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum ShaderPropertyType { Color, Float, Range, Texture }
}

namespace UnityEngine
{
    public partial class Shader : Object
    {
        // Properties as name:type (c, f, r, t as in ShaderPropertyType).
        private static readonly Dictionary<string, string> known = new Dictionary<string, string>
        {
            ["Standard"] = "_Color:c _MainTex:t _BumpMap:t _EmissionColor:c _EmissionMap:t _Glossiness:r",
            ["Hopoo Games/Deferred/Standard"] = "_Color:c _MainTex:t _NormalTex:t _EmColor:c _EmTex:t _EmPower:r _Smoothness:r",
            ["Hopoo Games/FX/Cloud Remap"] = "_TintColor:c _MainTex:t _RemapTex:t _Cloud1Tex:t _InvFade:r",
            ["Hopoo Games/FX/Cloud Intersection Remap"] = "_TintColor:c _RemapTex:t _MainTex:t",
            ["Sprites/Default"] = "_Color:c _MainTex:t",
        };
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        private (string name, ShaderPropertyType type)[] properties;

        public bool isSupported { get; private set; }

        // An unknown name gives an unsupported shader without properties.
        public static Shader Find(string name)
        {
            if (found.TryGetValue(name, out var s)) return s;
            known.TryGetValue(name, out var spec);
            var props = (spec ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(':'));
            // Unity's Shader.Find returns null for a name it cannot find, whereas this stub caches
            // and returns an unsupported shader for it.
            return found[name] = new Shader { name = name, isSupported = spec != null, properties = props.Select(p => (p[0], (ShaderPropertyType)"cfrt".IndexOf(p[1]))).ToArray() };
        }

        public int GetPropertyCount() => properties.Length;
        public string GetPropertyName(int i) => properties[i].name;
        public ShaderPropertyType GetPropertyType(int i) => properties[i].type;
        public int FindPropertyIndex(string n) => Array.FindIndex(properties, p => p.name == n);
    }

    // The value table is replaced on every change, so copies never share changes.
    public partial class Material : Object
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            values = source.values;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public bool HasProperty(string n) => shader && shader.FindPropertyIndex(n) >= 0;

        // Never set: white, or black for emission colours.
        public Color GetColor(string n) => values.TryGetValue(n, out var v) && v is Color c ? c : n.Contains("Em") ? Color.black : Color.white;
        public float GetFloat(string n) => values.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(string n) => values.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetColor(string n, Color c) => Set(n, c);
        public void SetFloat(string n, float f) => Set(n, f);
        public void SetTexture(string n, Texture t) => Set(n, t);
        private void Set(string n, object v) => values = new Dictionary<string, object>(values) { [n] = v };

        // Nothing turns a keyword on.
        public string[] shaderKeywords => new string[0];
    }

    public partial class Renderer : Behaviour
    {
        [SerializeField] private Material[] mats = new Material[0];
        public int sortingOrder;

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set
            {
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
            }
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        // World bounds of a unit cube on this transform.
        public Bounds bounds => Physics.BoxBounds(transform.position, transform.rotation, transform.lossyScale * 0.5f);
    }

    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class ParticleSystemRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        private static Material spritesDefault;
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteRenderer() { sharedMaterial = spritesDefault ?? (spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }); }
    }

    public partial class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public partial class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public partial class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public partial class Camera : Behaviour
    {
        // The live enabled camera tagged MainCamera first.
        public static Camera main => StandIn.Engine.LiveObjects().OfType<Camera>().Where(c => c.enabled).OrderBy(c => c.gameObject.tag == "MainCamera" ? 0 : 1).FirstOrDefault();
    }

    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum GradientMode { Blend }

    // Only colour data and the trail switch, in fields so copies keep them.
    public partial class ParticleSystem : Component
    {
        public MinMaxGradient mainStartColor = new MinMaxGradient(Color.white);
        public bool colorOverLifetimeEnabled;
        public MinMaxGradient colorOverLifetimeColor = new MinMaxGradient(new Gradient());
        public bool trailsEnabled;

        public MainModule main => new MainModule { ps = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { ps = this };
        public TrailModule trails => new TrailModule { ps = this };
        /// <summary>
        /// Does nothing, so this stub never emits or simulates particles, unlike Unity's Play.
        /// </summary>
        public void Play() { }

        public partial struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient startColor { get => ps.mainStartColor; set => ps.mainStartColor = value; }
        }

        public partial struct ColorOverLifetimeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.colorOverLifetimeEnabled; set => ps.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => ps.colorOverLifetimeColor; set => ps.colorOverLifetimeColor = value; }
        }

        public partial struct TrailModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.trailsEnabled; set => ps.trailsEnabled = value; }
        }

        // color and gradient are colorMax's and gradientMax's slots.
        [Serializable]
        public partial struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMin, gradientMax;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }

            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
        }
    }

    [Serializable]
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public partial class Gradient
    {
        [SerializeField] private GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])colors.Clone(); set => colors = (GradientColorKey[])value.Clone(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])alphas.Clone(); set => alphas = (GradientAlphaKey[])value.Clone(); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
