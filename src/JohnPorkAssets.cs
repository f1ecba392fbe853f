/*
 * Builds the survivor's two phone projectile prefabs, picks its call and teleport effects,
 * registers its network sound events and loads PNG sprites from the plugin folder into a static
 * cache. Init runs the builders once, so JohnPorkConfig.Init must already have run. Each builder
 * copies config values into component fields at build time, so later config edits do not reach
 * prefabs already made. Both projectiles are clones of the same grenade prefab, reshaped by
 * removing, adding and retuning components before Content.AddProjectilePrefab registers them.
 * Visual pieces such as JohnPorkVfx effects and the bundle ghost fall back to vanilla assets or
 * the grenade's own look when absent.
 */
using JohnPorkMod.Modules;
using R2API;
using RoR2;
using RoR2.Projectile;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static RoR2.DamageTypeCombo;

namespace JohnPorkMod.Survivors.JohnPork
{
    public static class JohnPorkAssets
    {
        public static GameObject phoneProjectile;
        public static GameObject callEffect;
        public static GameObject stickyPhoneProjectile;
        public static GameObject forwardDepartEffect;
        public static GameObject forwardArriveEffect;

        /// <summary>
        /// These three stay null when the sound bank file is missing, because LoadSounds returns
        /// before creating them.
        /// </summary>
        public static NetworkSoundEventDef slapSound;
        public static NetworkSoundEventDef slapHeavySound;
        public static NetworkSoundEventDef chargeHitSound;

        /// <summary>
        /// Keyed by the exact relativePath string, so two spellings of the same file, such as
        /// different slashes, load and cache two separate sprites; failed loads are never stored
        /// here.
        /// </summary>
        private static readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

        // carrega uma skill icon (ou qualquer sprite) de Assets/, direto do PNG
        public static Sprite LoadSprite(string relativePath, float pixelsPerUnit = 256f, bool optional = false)
        {
            // A cache hit returns the same Sprite instance every time, so every caller shares one
            // texture, and destroying it would affect all of them.
            if (spriteCache.TryGetValue(relativePath, out Sprite cached))
            {
                return cached;
            }

            string path = Path.Combine(JohnPorkPlugin.PluginDir, "Assets", relativePath);
            // A missing file returns null without caching, so each later call checks the disk
            // again; optional only silences the error log.
            if (!File.Exists(path))
            {
                if (!optional)
                {
                    Log.Error("PNG não encontrado: " + path);
                }

                return null;
            }

            // The 2x2 size is a placeholder: LoadImage replaces it with the PNG's own dimensions
            // and pixels, and the false argument means no mipmaps.
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            ImageConversion.LoadImage(texture, File.ReadAllBytes(path));
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            // The sprite spans the whole texture with a centred pivot; at the default 256
            // pixelsPerUnit a 512x512 PNG comes out 2x2 world units.
            Sprite sprite = Sprite.Create(
                texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                pixelsPerUnit
            );
            // For example, "Skills/phone.png" gives the name "phone".
            sprite.name = Path.GetFileNameWithoutExtension(relativePath);

            spriteCache[relativePath] = sprite;
            return sprite;
        }

        // textura pura (para o RawImage do Aviso de Chamada)
        public static Texture LoadTexture(string relativePath)
        {
            // Goes through LoadSprite, so the texture is the cached sprite's own, and a missing
            // file logs an error and yields null.
            return LoadSprite(relativePath)?.texture;
        }

        public static void Init()
        {
            LoadSounds();
            CreatePhoneProjectile();
            CreateStickyPhoneProjectile();

            callEffect = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/MercExposeConsumeEffect");

            // Unity's object truth test treats a missing or destroyed JohnPorkVfx asset as false,
            // so each effect falls back to callEffect or a vanilla explosion.
            forwardDepartEffect = JohnPorkVfx.callHit ? JohnPorkVfx.callHit : callEffect;
            forwardArriveEffect = JohnPorkVfx.phoneBlast ? JohnPorkVfx.phoneBlast : LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick");
        }

        private static void LoadSounds()
        {
            // Without the bank file no bank is added and no sound event defs are created, so code
            // playing these sounds must accept null fields.
            string bankPath = Path.Combine(JohnPorkPlugin.PluginDir, "SoundBanks", "JohnPorkBank.bnk");
            if (!File.Exists(bankPath))
            {
                Log.Warning("banco de som não encontrado: " + bankPath);
                return;
            }

            uint bankId = SoundAPI.SoundBanks.Add(bankPath);
            Log.Info("banco de som carregado, id " + bankId);

            slapSound = Content.CreateAndAddNetworkSoundEventDef("Play_JohnPork_Slap");
            slapHeavySound = Content.CreateAndAddNetworkSoundEventDef("Play_JohnPork_SlapHeavy");
            chargeHitSound = Content.CreateAndAddNetworkSoundEventDef("Play_JohnPork_ChargeHit");
        }

        private static void CreatePhoneProjectile()
        {
            // The final true registers the clone for networking so the projectile spawned on the
            // server also exists on clients.
            phoneProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/CommandoGrenadeProjectile"), "JohnPorkPhoneProjectile", true);

            ProjectileImpactExplosion impact = phoneProjectile.GetComponent<ProjectileImpactExplosion>();
            impact.blastRadius = JohnPorkConfig.phoneRadius.Value;
            // A coefficient of 1 with no falloff means every target inside phoneRadius takes the
            // projectile's full damage, with no reduction toward the edge.
            impact.blastDamageCoefficient = 1f;
            impact.blastProcCoefficient = JohnPorkConfig.phoneProc.Value;
            impact.falloffModel = BlastAttack.FalloffModel.None;
            impact.impactOnWorld = true;
            // quando acerta inimigo: detona na hora e some
            impact.destroyOnEnemy = true;
            impact.detonateOnEnemy = true;
            impact.destroyOnWorld = true;
            // With timerAfterImpact false, contact detonates at once; if nothing is hit, the 4 s
            // lifetime still ends in an explosion, about 240 m of flight at the default speed of
            // 60.
            impact.timerAfterImpact = false;
            impact.lifetime = 4f;
            impact.explodeOnLifeTimeExpiration = true;

            // sem gravidade e sem girar o corpo: o celular voa reto
            Rigidbody phoneRB = phoneProjectile.GetComponent<Rigidbody>();
            phoneRB.useGravity = false;
            phoneRB.freezeRotation = true;

            // a granada base também trazia AntiGravityForce e ApplyTorqueOnStart: remove os dois
            foreach (AntiGravityForce c in phoneProjectile.GetComponents<AntiGravityForce>()) Object.DestroyImmediate(c);
            foreach (ApplyTorqueOnStart c in phoneProjectile.GetComponents<ApplyTorqueOnStart>()) Object.DestroyImmediate(c);

            // anda em linha reta na velocidade configurada
            ProjectileSimple simple = phoneProjectile.GetComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = JohnPorkConfig.phoneSpeed.Value;
            // updateAfterFiring keeps reapplying desiredForwardSpeed along the current facing,
            // which lets the steering rotation bend the flight path.
            simple.updateAfterFiring = true;

            // inimigo mirado em diretriz: trava no mais alinhado com a mira, dentro de um cone
            if (!phoneProjectile.GetComponent<ProjectileTargetComponent>())
            {
                phoneProjectile.AddComponent<ProjectileTargetComponent>();
            }
            ProjectileSteerTowardTarget steer = phoneProjectile.GetComponent<ProjectileSteerTowardTarget>()
                                               ?? phoneProjectile.AddComponent<ProjectileSteerTowardTarget>();
            // rotationSpeed is in degrees per second, and yAxisOnly false lets the phone pitch up
            // and down toward a target as well as turn sideways.
            steer.rotationSpeed = JohnPorkConfig.phoneTurnRate.Value;
            steer.yAxisOnly = false;

            ProjectileDamage damage = phoneProjectile.GetComponent<ProjectileDamage>();
            // Every blast hit stuns for 1 s, counts as secondary-skill damage and carries
            // Ringing.applyTwo, which is added to the combo by reference before assignment.
            DamageTypeCombo phoneDamageType = new DamageTypeCombo(DamageType.Stun1s, DamageTypeExtended.Generic, DamageSource.Secondary);
            DamageAPI.AddModdedDamageType(ref phoneDamageType, Ringing.applyTwo);
            damage.damageType = phoneDamageType;

            // impact.explosionSoundString já toca o som de explosão no impacto
            impact.explosionSoundString = "Play_JohnPork_PhoneExplode";

            if (JohnPorkVfx.phoneBlast)
            {
                impact.explosionEffect = JohnPorkVfx.phoneBlast;
                // o explosionEffect já aciona no impacto: manter o efeito também em impactEffect duplicava
                impact.impactEffect = null;
            }

            // visual: modelo do celular + spin
            GameObject ghostPrefab = JohnPorkSurvivor.bundle ? JohnPorkSurvivor.bundle.LoadAsset<GameObject>("PhoneGhost") : null;
            if (ghostPrefab)
            {
                // false leaves the ghost out of network registration; only the projectile itself
                // is networked.
                GameObject phoneGhost = PrefabAPI.InstantiateClone(ghostPrefab, "JohnPorkPhoneGhost", false);
                if (!phoneGhost.GetComponent<ProjectileGhostController>())
                {
                    phoneGhost.AddComponent<ProjectileGhostController>();
                }

                phoneGhost.AddComponent<PhoneSpin>();
                Asset.ConvertAllRenderersToHopooShader(phoneGhost);
                phoneProjectile.GetComponent<ProjectileController>().ghostPrefab = phoneGhost;
            }

            Content.AddProjectilePrefab(phoneProjectile);
        }

        // Transferência de Chamada: celular que gruda numa superfície ou inimigo, sem explosão própria
        private static void CreateStickyPhoneProjectile()
        {
            stickyPhoneProjectile = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/CommandoGrenadeProjectile"), "JohnPorkStickyPhoneProjectile", true);

            // Removing both explosion components leaves this phone with no detonation of its own,
            // on impact or on expiry.
            foreach (ProjectileImpactExplosion c in stickyPhoneProjectile.GetComponents<ProjectileImpactExplosion>()) Object.DestroyImmediate(c);
            foreach (ProjectileExplosion c in stickyPhoneProjectile.GetComponents<ProjectileExplosion>()) Object.DestroyImmediate(c);

            // sincroniza a posição do celular pela rede
            if (!stickyPhoneProjectile.GetComponent<ProjectileNetworkTransform>())
            {
                stickyPhoneProjectile.AddComponent<ProjectileNetworkTransform>();
            }

            ProjectileStickOnImpact stick = stickyPhoneProjectile.GetComponent<ProjectileStickOnImpact>()
                                           ?? stickyPhoneProjectile.AddComponent<ProjectileStickOnImpact>();
            // Both ignore flags false make it stick to characters and world geometry alike;
            // alignNormals turns it to match the surface it lands on.
            stick.ignoreCharacters = false;
            stick.ignoreWorld = false;
            stick.alignNormals = true;
            stick.stickSoundString = "Play_JohnPork_Vibrate"; // loop de vibração enquanto gruda
            stick.stickParticleSystem = new ParticleSystem[0]; // sem partículas herdadas da granada

            // duração e velocidade do arremesso vêm da config
            ProjectileSimple simple = stickyPhoneProjectile.GetComponent<ProjectileSimple>();
            // Unlike the phone builder, this one checks the component exists before setting
            // lifetime and speed.
            if (simple)
            {
                simple.lifetime = JohnPorkConfig.forwardPhoneDuration.Value;
                simple.desiredForwardSpeed = JohnPorkConfig.forwardThrowSpeed.Value;
            }

            // peso extra: AntiGravityForce com coeficiente negativo soma gravidade
            Rigidbody stickRB = stickyPhoneProjectile.GetComponent<Rigidbody>();
            AntiGravityForce antiGravity = stickyPhoneProjectile.GetComponent<AntiGravityForce>()
                                            ?? stickyPhoneProjectile.AddComponent<AntiGravityForce>();
            antiGravity.rb = stickRB;
            // The default 0.33 becomes a coefficient of -0.33; the rb is assigned explicitly
            // because an added component starts without one.
            antiGravity.antiGravityCoefficient = -JohnPorkConfig.forwardExtraWeight.Value;

            stickyPhoneProjectile.AddComponent<PhoneAnchor>();

            GameObject ghostPrefab = JohnPorkSurvivor.bundle ? JohnPorkSurvivor.bundle.LoadAsset<GameObject>("PhoneGhost") : null;
            if (ghostPrefab)
            {
                GameObject phoneGhost = PrefabAPI.InstantiateClone(ghostPrefab, "JohnPorkStickyPhoneGhost", false);
                if (!phoneGhost.GetComponent<ProjectileGhostController>())
                {
                    phoneGhost.AddComponent<ProjectileGhostController>();
                }

                // encapsula os filhos do celular em "Pivot", que o StickyPhoneVisual usa para alinhar o visual
                Transform pivot = new GameObject("Pivot").transform;
                // worldPositionStays false on a fresh object puts the pivot at the ghost's origin
                // with no rotation, so moved children keep their offsets.
                pivot.SetParent(phoneGhost.transform, false);

                // Children are collected first because reparenting while enumerating the transform
                // would change the collection being walked; the pivot is skipped since it is
                // already a child.
                List<Transform> moved = new List<Transform>();
                foreach (Transform t in phoneGhost.transform)
                {
                    if (t != pivot) moved.Add(t);
                }

                foreach (Transform t in moved)
                {
                    t.SetParent(pivot, true);
                }

                phoneGhost.AddComponent<StickyPhoneVisual>().pivot = pivot;
                Asset.ConvertAllRenderersToHopooShader(phoneGhost);
                stickyPhoneProjectile.GetComponent<ProjectileController>().ghostPrefab = phoneGhost;
            }

            // Logs the type name of each component left on the finished prefab, showing the result
            // of the removals and additions above.
            Log.Info("celular grudento: " + string.Join(", ", stickyPhoneProjectile.GetComponents<Component>().Select(c => c.GetType().Name)));
            Content.AddProjectilePrefab(stickyPhoneProjectile);
        }
    }

    // spin do celular voando, misturando os eixos X e Y
    public class PhoneSpin : MonoBehaviour
    {
        private void Update()
        {
            // Rotates 420 degrees per second about local X and 160 about local Y, scaled by
            // deltaTime so speed does not depend on frame rate; at 60 fps that is 7 and about 2.7
            // degrees per frame.
            transform.Rotate(new Vector3(420f, 160f, 0f) * Time.deltaTime, Space.Self);
        }
    }
}
