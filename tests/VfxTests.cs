/*
 * Compares the green effect copies with the game's own effect prefabs. StandIn.CombatPrefabs.Build
 * gives an untouched reference for each path. The loaded original must still equal that reference,
 * and each copy must equal it after the recolour rules in Tint. Check walks renderers, materials,
 * line and trail colours, particle colours, lights and OmniEffect materials, pairing the two
 * hierarchies by child order. A second test drives the game through Harness.Bridge and checks that
 * JohnPork effects appear and that the final output line is the expected end marker.
 */
using System;
using System.Linq;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class VfxTests
    {
        private const string Fx = "Prefabs/Effects/";
        /// <summary>
        /// Expected colours follow whatever JohnPorkVfx.green holds, so changing it needs no edit
        /// here.
        /// </summary>
        private static readonly Color green = JohnPorkVfx.green;

        /// <summary>Tinted by the brightest channel, alpha kept; particles move red and blue 15% toward 1.</summary>
        private static Color Tint(Color c, bool particle)
        {
            // Only the brightest channel survives as a brightness scale. With green.r = 0, a
            // particle colour whose brightest channel is 0.8 gets red 0.15 × 0.8 = 0.12.
            float i = Math.Max(c.r, Math.Max(c.g, c.b)), lift = particle ? 0.15f : 0f;
            return new Color(Mathf.Lerp(green.r, 1f, lift) * i, green.g * i, Mathf.Lerp(green.b, 1f, lift) * i, c.a);
        }

        /// <summary>
        /// Sums the absolute differences of all four channels and passes under 1e-4, which
        /// tolerates float drift; the message prints both colours.
        /// </summary>
        internal static void Same(Color a, Color b) => Assert.True(Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) + Math.Abs(a.a - b.a) < 1e-4f, $"{a} != {b}");

        private static void SameGradient(Gradient a, Gradient b, bool tinted)
        {
            Assert.Equal(a.mode, b.mode);
            Assert.Equal(a.alphaKeys.Select(k => k.alpha), b.alphaKeys.Select(k => k.alpha));
            // Gradient colour keys always use the particle tint, while alpha keys must match
            // exactly.
            foreach (var (ka, kb) in a.colorKeys.Zip(b.colorKeys)) Same(tinted ? Tint(ka.color, true) : ka.color, kb.color);
        }

        private static void SameParticles(ParticleSystem.MinMaxGradient a, ParticleSystem.MinMaxGradient b, bool tinted)
        {
            Assert.Equal(a.mode, b.mode);
            switch (a.mode)
            {
                case ParticleSystemGradientMode.Color: Same(tinted ? Tint(a.color, true) : a.color, b.color); break;
                case ParticleSystemGradientMode.TwoColors: Same(tinted ? Tint(a.colorMax, true) : a.colorMax, b.colorMax); Same(tinted ? Tint(a.colorMin, true) : a.colorMin, b.colorMin); break;
                case ParticleSystemGradientMode.TwoGradients: SameGradient(a.gradientMax, b.gradientMax, tinted); SameGradient(a.gradientMin, b.gradientMin, tinted); break;
                // Any mode not listed above is compared through its single gradient.
                default: SameGradient(a.gradient, b.gradient, tinted); break;
            }
        }

        /// <summary>Checks b against the untouched build a: equal when not tinted, else recoloured by the rules.</summary>
        private static void Check(GameObject a, GameObject b, GameObject original, Texture ramp)
        {
            // A null ramp means b must equal a. A ramp means b must be recoloured and its remap
            // texture replaced by the ramp.
            bool tinted = ramp != null;
            var ra = a.GetComponentsInChildren<Renderer>(true);
            var rb = b.GetComponentsInChildren<Renderer>(true);
            // The original's renderers are indexed by the same r, so all three hierarchies must
            // list renderers in the same order.
            var ro = original.GetComponentsInChildren<Renderer>(true);
            Assert.Equal(ra.Length, rb.Length);
            for (int r = 0; r < ra.Length; r++)
            {
                var (ma, mb) = (ra[r].sharedMaterials, rb[r].sharedMaterials);
                for (int i = 0; i < ma.Length; i++)
                {
                    // A tinted copy must hold its own material instance, so recolouring it cannot
                    // have changed the original.
                    if (tinted) Assert.NotSame(ro[r].sharedMaterials[i], mb[i]);
                    foreach (var p in new[] { "_TintColor", "_Color", "_EmColor" }.Where(ma[i].HasProperty))
                        Same(tinted ? Tint(ma[i].GetColor(p), false) : ma[i].GetColor(p), mb[i].GetColor(p));
                    if (ma[i].HasProperty("_RemapTex")) Assert.Equal(tinted ? ramp.name : ma[i].GetTexture("_RemapTex").name, mb[i].GetTexture("_RemapTex").name);
                }
                // Line end and trail start colours become exactly green, keeping only the
                // untouched alpha.
                if (ra[r] is LineRenderer la) Same(tinted ? new Color(green.r, green.g, green.b, la.endColor.a) : la.endColor, ((LineRenderer)rb[r]).endColor);
                if (ra[r] is TrailRenderer ta) Same(tinted ? new Color(green.r, green.g, green.b, ta.startColor.a) : ta.startColor, ((TrailRenderer)rb[r]).startColor);
            }
            foreach (var (pa, pb) in a.GetComponentsInChildren<ParticleSystem>(true).Zip(b.GetComponentsInChildren<ParticleSystem>(true)))
            {
                SameParticles(pa.main.startColor, pb.main.startColor, tinted);
                // Lifetime colours are expected tinted only when that module is enabled on the
                // untouched build.
                SameParticles(pa.colorOverLifetime.color, pb.colorOverLifetime.color, tinted && pa.colorOverLifetime.enabled);
            }
            foreach (var (la, lb) in a.GetComponentsInChildren<Light>(true).Zip(b.GetComponentsInChildren<Light>(true)))
                Same(tinted ? green : la.color, lb.color);
            foreach (var (oa, ob) in a.GetComponentsInChildren<OmniEffect>(true).Zip(b.GetComponentsInChildren<OmniEffect>(true)))
            {
                // Only the first element of the first group is compared.
                var (ea, eb) = (oa.omniEffectGroups[0].omniEffectElements[0], ob.omniEffectGroups[0].omniEffectElements[0]);
                Same(tinted ? Tint(ea.particleSystemOverrideMaterial.GetColor("_TintColor"), false) : ea.particleSystemOverrideMaterial.GetColor("_TintColor"), eb.particleSystemOverrideMaterial.GetColor("_TintColor"));
            }
        }

        [Fact]
        public void GreenCopiesFollowTheRecolourRulesAndTheOriginalsStayAsTheyWere()
        {
            _ = Harness.Game;
            // The health orb's remap texture is the ramp every green copy must use.
            var ramp = LegacyResourcesAPI.Load<GameObject>(Fx + "OrbEffects/HealthOrbEffect").GetComponentInChildren<Renderer>(true).sharedMaterial.GetTexture("_RemapTex");
            // callWave and slamWave are both checked against the same BootShockwave source.
            foreach (var (path, copy) in new[] { ("ImpactEffects/MercExposeConsumeEffect", JohnPorkVfx.callHit), ("ImpactEffects/BootShockwave", JohnPorkVfx.callWave),
                ("ImpactEffects/ImpactStunGrenade", JohnPorkVfx.phoneBlast), ("ImpactEffects/BootShockwave", JohnPorkVfx.slamWave),
                ("ImpactEffects/Hitspark1", JohnPorkVfx.slapHit), ("OrbEffects/LightningOrbEffect", JohnPorkVfx.callOrb) })
            {
                var original = LegacyResourcesAPI.Load<GameObject>(Fx + path);
                var untouched = StandIn.CombatPrefabs.Build(Fx + path);
                // First pass: the loaded original must still equal a fresh build.
                Check(untouched, original, original, null);
                Check(untouched, copy, original, ramp);
                Assert.Equal("", copy.GetComponent<EffectComponent>().soundName);
                Assert.Equal(untouched.GetComponent<EffectComponent>()?.soundName ?? "", original.GetComponent<EffectComponent>()?.soundName ?? "");
                // Each copy must be registered in the effect catalog.
                Assert.NotEqual(EffectIndex.Invalid, EffectCatalog.FindEffectIndexFromPrefab(copy));
            }
            // The orb copy has no end effect, but the game's lightning orb keeps its own.
            Assert.Null(JohnPorkVfx.callOrb.GetComponent<OrbEffect>().endEffect);
            Assert.NotNull(LegacyResourcesAPI.Load<GameObject>(Fx + "OrbEffects/LightningOrbEffect").GetComponent<OrbEffect>().endEffect);
            Assert.All(JohnPorkVfx.trackIndicator.GetComponentsInChildren<SpriteRenderer>(true), s => Same(green, s.color));
            Assert.Same(JohnPorkVfx.trackIndicator, JohnPorkSurvivor.bodyPrefab.GetComponent<HuntressTracker>().trackingPrefab);
        }

        [Fact]
        public void SkillsSpawnTheirEffectsWithNoBadShader()
        {
            // Bridge commands run in order. The sleeps after each skill let its effects spawn
            // before the badshaders check runs.
            var o = Harness.Bridge("select", "console loadout_set_skill_variant utility 0", "console run_begin 1", "exitpod",
                "console spawn_enemy GolemMaster 0 0 3.5", "look", "skill primary", "sleep 0.3", "skill secondary", "sleep 0.4", "badshaders");
            // At least one live effect object must be named with the JohnPork prefix.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<EffectComponent>(), e => e.name.StartsWith("JohnPork"));
            Assert.Equal("badshaders fim", o.Last());
        }
    }
}
