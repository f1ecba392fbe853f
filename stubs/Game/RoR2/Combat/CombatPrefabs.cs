// Stand-in for the game's built-in effect and projectile prefabs (its resources), built from a table.
using System.Linq;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;

namespace StandIn;

/// <summary>Builds the game's effect and projectile prefabs by path.</summary>
public static partial class CombatPrefabs
{
    private const string Fx = "Prefabs/Effects/", Grenade = "Prefabs/Projectiles/CommandoGrenadeProjectile";
    private const string Remap = "Hopoo Games/FX/Cloud Remap", Standard = "Hopoo Games/Deferred/Standard";

    /// <summary>Path, colour, sound (null: not an effect), parts (a child each; orb on the root).</summary>
    private static readonly (string path, Color color, string sound, string parts)[] table =
    {
        (Fx + "ImpactEffects/MercExposeConsumeEffect", new Color(0.3f, 0.7f, 1f), "Play_merc_R_end", "remap color gradient light"),
        (Fx + "ImpactEffects/BootShockwave", new Color(1f, 1f, 1f, 0.8f), "", "remap twocolors line"),
        (Fx + "ImpactEffects/ImpactStunGrenade", new Color(1f, 0.85f, 0.3f), "Play_commando_M2_grenade_explo", "twogradients random offcol light omni"),
        (Fx + "ImpactEffects/Hitspark1", new Color(1f, 0.6f, 0.2f), "", "standard color trail"),
        (Fx + "ImpactEffects/ImpactCrowbar", new Color(0.9f, 0.9f, 0.9f), "", "color light"),
        (Fx + "OrbEffects/LightningOrbEffect", new Color(0.4f, 0.8f, 1f), "", "orb remap trail light"),
        (Fx + "OrbEffects/HealthOrbEffect", new Color(1f, 0.3f, 0.3f), "", "orb remap gradient"),
        (Fx + "OrbEffects/TreePoisonDartOrbEffect", new Color(0.6f, 0.9f, 0.2f), "", "orb remap trail"),
        (Fx + "OmniEffect/OmniExplosionVFXQuick", new Color(1f, 0.55f, 0.15f), "", "omni gradient light"),
        (Fx + "MercSwordSlash", new Color(0.4f, 0.8f, 1f), "", "remap trail"),
        (Fx + "MercSwordFinisherSlash", new Color(0.4f, 0.8f, 1f), "", "remap trail light"),
        (Fx + "ImpactEffects/OmniImpactVFXSlashMerc", new Color(0.4f, 0.8f, 1f), "Play_merc_sword_impact", "omni color"),
        ("Prefabs/HuntressTrackingIndicator", new Color(1f, 0.3f, 0.3f), null, "sprite remap"),
    };

    /// <summary>A new prefab for the path, or null.</summary>
    public static GameObject Build(string path)
    {
        var spec = table.FirstOrDefault(e => e.path == path);
        if (spec.path == null && path != Grenade) return null;
        using (Engine.BuildingPrefabs())
        {
            if (path == Grenade) return BuildGrenade();
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            if (spec.sound != null) root.AddComponent<EffectComponent>().soundName = spec.sound;
            var remap = Mat(Remap, spec.color, Ramp(root.name, spec.color), root.name);
            foreach (var part in spec.parts.Split(' ')) AddPart(root, part, spec.color, remap);
            return root;
        }
    }

    /// <summary>A child holding the part; its renderer gets the effect's remap material.</summary>
    private static void AddPart(GameObject root, string part, Color c, Material remap)
    {
        if (part == "orb")
        {
            root.AddComponent<OrbEffect>().endEffect = LegacyResourcesAPI.Load<GameObject>(Fx + "ImpactEffects/Hitspark1");
            return;
        }
        var go = new GameObject(part);
        go.transform.SetParent(root.transform, false);
        var faded = new Color(c.r, c.g, c.b, 0f);
        switch (part)
        {
            case "remap": go.AddComponent<MeshRenderer>().sharedMaterial = remap; break;
            case "standard": go.AddComponent<MeshRenderer>().sharedMaterial = Mat(Standard, c, null, root.name); break;
            case "light": go.AddComponent<Light>().color = c; break;
            case "sprite": go.AddComponent<SpriteRenderer>().color = c; break;
            case "line":
                var line = go.AddComponent<LineRenderer>();
                (line.sharedMaterial, line.startColor, line.endColor) = (remap, c, faded);
                break;
            case "trail":
                var trail = go.AddComponent<TrailRenderer>();
                (trail.sharedMaterial, trail.startColor, trail.endColor) = (remap, c, faded);
                break;
            case "omni":
                var element = new OmniEffect.OmniEffectElement { particleSystem = go.AddComponent<ParticleSystem>(), particleSystemOverrideMaterial = remap };
                go.AddComponent<OmniEffect>().omniEffectGroups = new[] { new OmniEffect.OmniEffectGroup { omniEffectElements = new[] { element } } };
                break;
            default:
                // Particles coloured in the named mode ("offcol": colour over lifetime off).
                var ps = go.AddComponent<ParticleSystem>();
                var main = ps.main;
                var col = ps.colorOverLifetime;
                (main.startColor, col.color, col.enabled) = (Colors(part, c), Colors(part, Color.white), part != "offcol");
                break;
        }
    }

    private static ParticleSystem.MinMaxGradient Colors(string mode, Color c)
    {
        var dim = new Color(c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, c.a);
        return mode == "twocolors" ? new ParticleSystem.MinMaxGradient(c, dim)
            : mode == "gradient" ? new ParticleSystem.MinMaxGradient(Fade(c))
            : mode == "twogradients" ? new ParticleSystem.MinMaxGradient(Fade(c), Fade(dim))
            : mode == "random" ? new ParticleSystem.MinMaxGradient(Fade(c)) { mode = ParticleSystemGradientMode.RandomColor }
            : new ParticleSystem.MinMaxGradient(c);
    }

    /// <summary>From the colour, opaque, to its half, transparent.</summary>
    private static Gradient Fade(Color c)
    {
        var g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(c, 0f), new GradientColorKey(c * 0.5f, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        return g;
    }

    /// <summary>A material on the shader with its colours c and _RemapTex ramp.</summary>
    private static Material Mat(string shader, Color c, Texture2D ramp, string name)
    {
        var m = new Material(Shader.Find(shader)) { name = "mat" + name };
        foreach (var p in new[] { "_TintColor", "_Color", "_EmColor" })
            if (m.HasProperty(p)) m.SetColor(p, c);
        if (m.HasProperty("_RemapTex")) m.SetTexture("_RemapTex", ramp);
        return m;
    }

    /// <summary>A remap ramp: transparent black, to the colour, to white.</summary>
    private static Texture2D Ramp(string name, Color c)
    {
        var tex = new Texture2D(256, 8, TextureFormat.RGBA32, false) { name = "texRamp" + name, wrapMode = TextureWrapMode.Clamp };
        for (int x = 0; x < 256; x++)
        {
            float t = x / 255f;
            var pixel = t < 0.5f ? Color.Lerp(Color.clear, c, t * 2f) : Color.Lerp(c, Color.white, t * 2f - 1f);
            for (int y = 0; y < 8; y++) tex.SetPixel(x, y, pixel);
        }
        tex.Apply();
        return tex;
    }

    /// <summary>Commando's grenade, with a small ghost.</summary>
    private static GameObject BuildGrenade()
    {
        var ghost = new GameObject("CommandoGrenadeGhost", typeof(ProjectileGhostController), typeof(MeshRenderer));
        ghost.GetComponent<MeshRenderer>().sharedMaterial = Mat(Standard, new Color(0.5f, 0.5f, 0.45f), null, ghost.name);
        var go = new GameObject("CommandoGrenadeProjectile", typeof(Rigidbody), typeof(ProjectileNetworkTransform), typeof(ProjectileDamage), typeof(ProjectileSimple));
        go.layer = LayerIndex.projectile.intVal;
        go.AddComponent<SphereCollider>().radius = 0.3f;
        go.AddComponent<ProjectileController>().ghostPrefab = ghost;
        var impact = go.AddComponent<ProjectileImpactExplosion>();
        (impact.blastRadius, impact.lifetime, impact.timerAfterImpact, impact.lifetimeAfterImpact) = (11f, 4f, true, 0.5f);
        (impact.detonateOnEnemy, impact.explodeOnLifeTimeExpiration, impact.explosionSoundString) = (true, true, "Play_commando_M2_grenade_explo");
        impact.explosionEffect = LegacyResourcesAPI.Load<GameObject>(Fx + "OmniEffect/OmniExplosionVFXQuick");
        var antiGravity = go.AddComponent<AntiGravityForce>();
        (antiGravity.rb, antiGravity.antiGravityCoefficient) = (go.GetComponent<Rigidbody>(), 0.2f);
        return go;
    }
}
