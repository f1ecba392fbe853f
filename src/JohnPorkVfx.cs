/*
 * Builds green-tinted copies of built-in game effects at load and defines the orb that carries an
 * answered call to its target. Init first picks a color ramp, because the cloned materials receive
 * it; it then clones and recolors each effect and clears the copied sound names. Any prefab that
 * fails to load leaves its field null, and CallOrb checks for that before spawning visuals.
 * CallOrb times its flight by distance, spawns the travel effect, and on arrival deals damage,
 * fires the hit events and reports whether the target died.
 */
using System;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Rendering;

namespace JohnPorkMod.Survivors.JohnPork
{
    public static class JohnPorkVfx
    {
        public static GameObject callOrb;
        public static GameObject callHit;
        public static GameObject callWave;
        public static GameObject phoneBlast;
        public static GameObject slamWave;
        public static GameObject slapHit;
        public static GameObject trackIndicator;

        private static Texture2D ramp;
        /// <summary>
        /// Target hue for all recoloring. Materials scale it by each color's brightest channel, and
        /// particle colors use a slightly paler blend of it.
        /// </summary>
        public static readonly Color green = new Color(0.35f, 1f, 0.45f);

        public static void Init()
        {
            // Must come before the Clone calls: RecolorMaterial assigns this ramp to every
            // _RemapTex it meets. The code tries the remap textures of two built-in orb effects
            // first and generates a ramp only if both fail.
            ramp = FindVanillaRamp("Prefabs/Effects/OrbEffects/HealthOrbEffect")
                ?? FindVanillaRamp("Prefabs/Effects/OrbEffects/TreePoisonDartOrbEffect")
                ?? MakeRamp();
            Log.Info("rampa dos efeitos: " + ramp.name);

            callHit = Clone("Prefabs/Effects/ImpactEffects/MercExposeConsumeEffect", "JohnPorkCallHit");
            callWave = Clone("Prefabs/Effects/ImpactEffects/BootShockwave", "JohnPorkCallWave");
            phoneBlast = Clone("Prefabs/Effects/ImpactEffects/ImpactStunGrenade", "JohnPorkPhoneBlast");
            slamWave = Clone("Prefabs/Effects/ImpactEffects/BootShockwave", "JohnPorkSlamWave");
            slapHit = Clone("Prefabs/Effects/ImpactEffects/Hitspark1", "JohnPorkSlapHit");

            // The indicator is cloned directly rather than through Clone, so it is recolored but
            // gets no EffectComponent and no effect definition. If the prefab is missing, the
            // field stays null.
            var indicatorPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/HuntressTrackingIndicator");
            if (indicatorPrefab)
            {
                trackIndicator = R2API.PrefabAPI.InstantiateClone(indicatorPrefab, "JohnPorkTrackingIndicator", false);
                Recolor(trackIndicator);
                // Sprite tints are set separately because Recolor changes renderer materials, not
                // SpriteRenderer.color.
                foreach (var sprite in trackIndicator.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    sprite.color = green;
                }
            }

            callOrb = Clone("Prefabs/Effects/OrbEffects/LightningOrbEffect", "JohnPorkCallOrb");
            if (callOrb)
            {
                // Clearing endEffect stops the orb visual from spawning its own impact on arrival;
                // CallOrb.OnArrival spawns callHit itself.
                var orb = callOrb.GetComponent<OrbEffect>();
                if (orb) { orb.endEffect = null; }
            }

            foreach (var fx in new[] { callHit, callWave, phoneBlast, slamWave, slapHit, callOrb })
            {
                var fxComponent = fx ? fx.GetComponent<EffectComponent>() : null;
                if (fxComponent)
                {
                    fxComponent.soundName = "";
                }
            }
        }

        /// <summary>
        /// Returns a recolored, unnetworked copy of a built-in prefab under a new name, or logs a
        /// warning and returns null when the path isn't found. The copy always ends up with an
        /// EffectComponent, which EffectManager needs to spawn it. It gets a VFXAttributes at
        /// Always priority only if it had none, and it is then registered as an effect definition.
        /// </summary>
        private static GameObject Clone(string path, string name)
        {
            var original = LegacyResourcesAPI.Load<GameObject>(path);
            if (!original)
            {
                Log.Warning("efeito não encontrado: " + path);
                return null;
            }

            var fx = R2API.PrefabAPI.InstantiateClone(original, name, false);
            Recolor(fx);
            if (!fx.GetComponent<EffectComponent>()) { fx.AddComponent<EffectComponent>(); }
            if (!fx.GetComponent<VFXAttributes>())
            {
                var attrs = fx.AddComponent<VFXAttributes>();
                attrs.vfxPriority = VFXAttributes.VFXPriority.Always;
                attrs.vfxIntensity = VFXAttributes.VFXIntensity.Medium;
            }
            Modules.Content.CreateAndAddEffectDef(fx);
            return fx;
        }

        /// <summary>
        /// Tints a whole prefab hierarchy, inactive children included: renderer materials, line and
        /// trail colors, particle start and lifetime colors, OmniEffect override materials and
        /// lights.
        /// </summary>
        private static void Recolor(GameObject fx)
        {
            foreach (var renderer in fx.GetComponentsInChildren<Renderer>(true))
            {
                // sharedMaterials hands back a copy of the array, so edits take effect only once
                // the array is assigned back below. Null slots are left as they are.
                var mats = renderer.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i])
                    {
                        mats[i] = RecolorMaterial(mats[i]);
                    }
                }
                renderer.sharedMaterials = mats;

                if (renderer is LineRenderer line)
                {
                    // Only RGB is replaced; each end keeps its original alpha, so fades still
                    // work.
                    line.startColor = new Color(green.r, green.g, green.b, line.startColor.a);
                    line.endColor = new Color(green.r, green.g, green.b, line.endColor.a);
                }
                if (renderer is TrailRenderer trail)
                {
                    trail.startColor = new Color(green.r, green.g, green.b, trail.startColor.a);
                    trail.endColor = new Color(green.r, green.g, green.b, trail.endColor.a);
                }
            }

            foreach (var ps in fx.GetComponentsInChildren<ParticleSystem>(true))
            {
                // main and colorOverLifetime are module handles, so setting their properties
                // writes straight into the particle system. The lifetime color is rewritten only
                // when that module is enabled.
                var main = ps.main;
                main.startColor = RecolorGradient(main.startColor);
                var col = ps.colorOverLifetime;
                if (col.enabled) { col.color = RecolorGradient(col.color); }
            }

            foreach (var omni in fx.GetComponentsInChildren<OmniEffect>(true))
            {
                if (omni.omniEffectGroups == null) { continue; }
                foreach (var group in omni.omniEffectGroups)
                {
                    if (group?.omniEffectElements == null) { continue; }
                    foreach (var element in group.omniEffectElements)
                    {
                        if (element != null && element.particleSystemOverrideMaterial)
                        {
                            element.particleSystemOverrideMaterial = RecolorMaterial(element.particleSystemOverrideMaterial);
                        }
                    }
                }
            }

            foreach (var light in fx.GetComponentsInChildren<Light>(true))
            {
                light.color = green;
            }
        }

        /// <summary>
        /// Returns the first Texture2D found in a _RemapTex slot of any material on the prefab. It
        /// returns null when the prefab is missing or nothing qualifies, which lets Init fall
        /// through to the next option.
        /// </summary>
        private static Texture2D FindVanillaRamp(string path)
        {
            var original = LegacyResourcesAPI.Load<GameObject>(path);
            if (!original) { return null; }
            foreach (var renderer in original.GetComponentsInChildren<Renderer>(true))
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    if (mat && mat.HasProperty("_RemapTex") && mat.GetTexture("_RemapTex") is Texture2D tex)
                    {
                        return tex;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works on a new Material copied from src, so the built-in prefab's material is left
        /// unaltered. Tints keep their brightness through the brightest channel: (0.5, 0.2, 0.1,
        /// 0.8) has intensity 0.5 and becomes (0.175, 0.5, 0.225, 0.8).
        /// </summary>
        private static Material RecolorMaterial(Material src)
        {
            var mat = new Material(src);
            if (mat.HasProperty("_RemapTex"))
            {
                mat.SetTexture("_RemapTex", ramp);
            }
            foreach (var prop in new[] { "_TintColor", "_Color", "_EmColor" })
            {
                if (mat.HasProperty(prop))
                {
                    var c = mat.GetColor(prop);
                    float intensity = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
                    mat.SetColor(prop, new Color(green.r * intensity, green.g * intensity, green.b * intensity, c.a));
                }
            }
            return mat;
        }

        /// <summary>
        /// Particle variant: red and blue are first lifted 15% toward 1, so a full-brightness color
        /// becomes about (0.45, 1, 0.53) with its alpha kept.
        /// </summary>
        private static Color Greenify(Color c)
        {
            float intensity = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
            return new Color(Mathf.Lerp(green.r, 1f, 0.15f) * intensity, green.g * intensity, Mathf.Lerp(green.b, 1f, 0.15f) * intensity, c.a);
        }

        private static Gradient Greenify(Gradient g)
        {
            if (g == null) { return null; }
            // colorKeys returns a copy, so the recolored keys are applied to a new Gradient with
            // the same mode and the original alpha keys.
            var keys = g.colorKeys;
            for (int i = 0; i < keys.Length; i++) { keys[i].color = Greenify(keys[i].color); }
            var ng = new Gradient { mode = g.mode };
            ng.SetKeys(keys, g.alphaKeys);
            return ng;
        }

        /// <summary>
        /// Rebuilds the particle color in whichever mode it uses. Modes not listed are returned
        /// unchanged.
        /// </summary>
        private static ParticleSystem.MinMaxGradient RecolorGradient(ParticleSystem.MinMaxGradient m)
        {
            switch (m.mode)
            {
                case ParticleSystemGradientMode.Color:
                    return new ParticleSystem.MinMaxGradient(Greenify(m.color));
                case ParticleSystemGradientMode.TwoColors:
                    return new ParticleSystem.MinMaxGradient(Greenify(m.colorMin), Greenify(m.colorMax));
                case ParticleSystemGradientMode.Gradient:
                    return new ParticleSystem.MinMaxGradient(Greenify(m.gradient));
                case ParticleSystemGradientMode.TwoGradients:
                    return new ParticleSystem.MinMaxGradient(Greenify(m.gradientMin), Greenify(m.gradientMax));
                case ParticleSystemGradientMode.RandomColor:
                    // The single-gradient constructor sets Gradient mode, so RandomColor has to be
                    // set again afterward.
                    return new ParticleSystem.MinMaxGradient(Greenify(m.gradient)) { mode = ParticleSystemGradientMode.RandomColor };
            }
            return m;
        }

        /// <summary>
        /// Fallback 256×16 ramp that runs along x from transparent black through dark and bright
        /// green to near white; every row is identical. Clamp wrap keeps samples at the ends from
        /// wrapping around.
        /// </summary>
        private static Texture2D MakeRamp()
        {
            var tex = new Texture2D(256, 16, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.name = "texRampJohnPorkCall";
            var stops = new (float, Color)[]
            {
                (0f, new Color(0f, 0f, 0f, 0f)),
                (0.25f, new Color(0.02f, 0.25f, 0.08f, 0.6f)),
                (0.55f, new Color(0.15f, 0.85f, 0.3f, 1f)),
                (0.8f, new Color(0.55f, 1f, 0.6f, 1f)),
                (1f, new Color(0.95f, 1f, 0.95f, 1f)),
            };
            for (int x = 0; x < 256; x++)
            {
                float t = x / 255f;
                int i = 0;
                // Finds the segment that holds t; i stops at stops.Length - 2, so i + 1 stays in
                // range. For x = 128, t ≈ 0.502 passes 0.25 but not 0.55, so i = 1 and lt ≈ 0.84.
                while (i < stops.Length - 2 && t > stops[i + 1].Item1) { i++; }
                float lt = Mathf.InverseLerp(stops[i].Item1, stops[i + 1].Item1, t);
                var c = Color.Lerp(stops[i].Item2, stops[i + 1].Item2, lt);
                for (int y = 0; y < 16; y++) { tex.SetPixel(x, y, c); }
            }
            tex.Apply();
            return tex;
        }

        public static void Shake(Vector3 pos, float amplitude, float duration, float radius)
        {
            ShakeEmitter.CreateSimpleShakeEmitter(pos, new Wave { amplitude = amplitude, frequency = 30f, cycleOffset = 0f }, duration, radius, true);
        }
    }

    /// <summary>
    /// Carries one answered call. The caller fills in the attacker, absolute damage, crit, proc
    /// coefficient, stack count and an optional onArrived callback; stacks only scale the visuals
    /// here.
    /// </summary>
    public class CallOrb : Orb
    {
        public GameObject attacker;
        public float damage;
        public bool crit;
        public float procCoefficient;
        public int stacks;
        public Action<CallOrb, bool> onArrived;

        public override void Begin()
        {
            // Flight time is distance divided by 70, clamped to between 0.12s and 0.45s: a
            // distance of 14 gives 0.2s, 3 is raised to 0.12s and 70 is capped at 0.45s. It is set
            // before the prefab check, so the orb still lands when the visual is missing.
            duration = Mathf.Clamp(distanceToTarget / 70f, 0.12f, 0.45f);
            if (!JohnPorkVfx.callOrb) { return; }
            // genericFloat passes the flight time to the visual so it travels with the orb. The
            // scale grows by 0.25 per stack, so 4 stacks give 2.
            var fx = new EffectData
            {
                origin = origin,
                genericFloat = duration,
                scale = 1f + 0.25f * stacks
            };
            fx.SetHurtBoxReference(target);
            EffectManager.SpawnEffect(JohnPorkVfx.callOrb, fx, true);
        }

        public override void OnArrival()
        {
            // A target that is gone or already dead takes no damage and gets no hit effect, and
            // onArrived is not called.
            if (!target || !target.healthComponent || !target.healthComponent.alive) { return; }
            var hc = target.healthComponent;
            var damageInfo = new DamageInfo
            {
                attacker = attacker,
                inflictor = attacker,
                damage = damage,
                crit = crit,
                position = target.transform.position,
                procCoefficient = procCoefficient,
                damageColorIndex = DamageColorIndex.Default,
                damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Special),
            };
            hc.TakeDamage(damageInfo);
            // After the damage, the global hit events run so that on-hit item effects proc from
            // this orb with its proc coefficient.
            GlobalEventManager.instance.OnHitEnemy(damageInfo, hc.gameObject);
            GlobalEventManager.instance.OnHitAll(damageInfo, hc.gameObject);
            if (JohnPorkVfx.callHit)
            {
                // The impact size is the body's best-fit radius (1 without a body) times 0.8 plus
                // 0.3 per stack: a radius of 2 with 3 stacks gives 3.4.
                EffectManager.SpawnEffect(JohnPorkVfx.callHit, new EffectData
                {
                    origin = target.transform.position,
                    scale = (hc.body ? hc.body.bestFitRadius : 1f) * (0.8f + 0.3f * stacks)
                }, true);
            }
            // True when the target is no longer alive after this hit.
            onArrived?.Invoke(this, !hc.alive);
        }
    }
}
