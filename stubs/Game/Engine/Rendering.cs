// Stand-in for the engine's rendering (UnityEngine): shaders with their property lists, materials, renderers,
// particle systems with their colour modules, gradients, lights and cameras.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ShaderPropertyType { Color, Vector, Float, Range, Texture }
}

namespace UnityEngine
{
    public partial class Shader : Object
    {
        /// <summary>The shaders the game and the engine have, each property as name:type (c, v, f, r, t as in ShaderPropertyType).</summary>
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

        /// <summary>The shader of that name; an unknown name gives an unsupported shader without properties.</summary>
        public static Shader Find(string name)
        {
            if (found.TryGetValue(name, out var s)) return s;
            known.TryGetValue(name, out var spec);
            var props = (spec ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(':'));
            return found[name] = new Shader { name = name, isSupported = spec != null, properties = props.Select(p => (p[0], (ShaderPropertyType)"cvfrt".IndexOf(p[1]))).ToArray() };
        }

        public int GetPropertyCount() => properties.Length;
        public string GetPropertyName(int i) => properties[i].name;
        public ShaderPropertyType GetPropertyType(int i) => properties[i].type;
        public int FindPropertyIndex(string n) => Array.FindIndex(properties, p => p.name == n);
    }

    /// <summary>A material: a shader and property values. The value table and keyword list are replaced on every
    /// change, never changed in place, so copies (including Object.Instantiate's) never share changes.</summary>
    public partial class Material : Object
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private string[] keywords = new string[0];

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            values = source.values;
            keywords = source.keywords;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public bool HasProperty(string n) => shader && shader.FindPropertyIndex(n) >= 0;

        /// <summary>A colour never set is white, or black for emission colours.</summary>
        public Color GetColor(string n) => values.TryGetValue(n, out var v) && v is Color c ? c : n.Contains("Em") ? Color.black : Color.white;
        public float GetFloat(string n) => values.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(string n) => values.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetColor(string n, Color c) => Set(n, c);
        public void SetFloat(string n, float f) => Set(n, f);
        public void SetInt(string n, int i) => Set(n, (float)i);
        public void SetTexture(string n, Texture t) => Set(n, t);
        private void Set(string n, object v) => values = new Dictionary<string, object>(values) { [n] = v };

        public string[] shaderKeywords { get => (string[])keywords.Clone(); set => keywords = (string[])value.Clone(); }
        public void EnableKeyword(string k) => keywords = keywords.Where(x => x != k).Append(k).ToArray();
        public void DisableKeyword(string k) => keywords = keywords.Where(x => x != k).ToArray();
    }

    public partial class Renderer : Behaviour
    {
        [SerializeField] private Material[] mats = new Material[0];
        private bool instanced;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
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
        /// <summary>A copy of the material slots; setting stores a copy.</summary>
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material material { get { Own(); return sharedMaterial; } set => sharedMaterial = value; }
        public Material[] materials { get { Own(); return sharedMaterials; } set => sharedMaterials = value; }

        private void Own()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < mats.Length; i++)
                if (mats[i]) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }

        /// <summary>World bounds of a unit cube on this transform.</summary>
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
        public float range = 10f, intensity = 1f;
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>The first live enabled camera tagged MainCamera, else any live enabled camera.</summary>
        public static Camera main => StandIn.Engine.LiveObjects().OfType<Camera>().Where(c => c.enabled).OrderBy(c => c.CompareTag("MainCamera") ? 0 : 1).FirstOrDefault();
    }

    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum GradientMode { Blend, Fixed }

    /// <summary>A particle system: only its colour data and trail switch, kept in fields so copies keep them.</summary>
    public partial class ParticleSystem : Component
    {
        public MinMaxGradient mainStartColor = new MinMaxGradient(Color.white);
        public bool colorOverLifetimeEnabled;
        public MinMaxGradient colorOverLifetimeColor = new MinMaxGradient(new Gradient());
        public bool trailsEnabled;

        public MainModule main => new MainModule { ps = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { ps = this };
        public TrailModule trails => new TrailModule { ps = this };
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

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

        /// <summary>A colour in one of five modes; color and gradient are the same slots as colorMax and gradientMax.</summary>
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
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient(g);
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

    /// <summary>Colour and alpha keys over 0..1, white and opaque by default.</summary>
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

        public Color Evaluate(float t)
        {
            Color c = Pick(colors.Select(k => (k.time, k.color)), t);
            c.a = Pick(alphas.Select(k => (k.time, new Color(k.alpha, 0f, 0f))), t).r;
            return c;
        }

        private Color Pick(IEnumerable<(float time, Color c)> keys, float t)
        {
            var s = keys.OrderBy(k => k.time).ToArray();
            for (int i = 0; i < s.Length; i++)
                if (t <= s[i].time)
                    return i == 0 || mode == GradientMode.Fixed ? s[i].c : Color.Lerp(s[i - 1].c, s[i].c, Mathf.InverseLerp(s[i - 1].time, s[i].time, t));
            return s.Length > 0 ? s[s.Length - 1].c : Color.white;
        }
    }
}
