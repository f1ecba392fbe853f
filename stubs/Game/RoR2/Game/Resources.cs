// Stand-in for the game's resources (RoR2.LegacyResourcesAPI) and its own content: built-in bodies, masters, display, pod, crosshair, buff and sound.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public static partial class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : Object => StandIn.Resources.Load(path) as T;
    }
}

namespace StandIn
{
    /// <summary>The game's assets by path, each built once as a prefab; other paths go to CombatPrefabs.</summary>
    public static partial class Resources
    {
        private const string Bodies = "Prefabs/CharacterBodies/", Masters = "Prefabs/CharacterMasters/";
        private static readonly Color merc = new Color(0.3f, 0.6f, 0.9f);
        private static readonly Dictionary<string, Object> built = new Dictionary<string, Object>();
        /// <summary>
        /// Only these paths hold assets of the game's own here, each a simple built object rather
        /// than the game's real prefab.
        /// </summary>
        private static readonly Dictionary<string, Func<Object>> table = new Dictionary<string, Func<Object>>
        {
            [Bodies + "CommandoBody"] = () => Body("Commando", 110f, 12f, 0f, new Color(0.9f, 0.6f, 0.2f), null, true),
            [Bodies + "MercBody"] = () => Body("Merc", 110f, 12f, 20f, merc, "Sword", true),
            [Bodies + "LemurianBody"] = () => Body("Lemurian", 80f, 11f, 0f, new Color(0.8f, 0.3f, 0.6f), null, false),
            ["Prefabs/CharacterDisplays/MercDisplay"] = () => Model("MercDisplay", merc, null, null),
            [Masters + "MercMonsterMaster"] = () => Master("MercMonsterMaster", "MercBody"),
            [Masters + "LemurianMaster"] = () => Master("LemurianMaster", "LemurianBody"),
            [Bodies + "GolemBody"] = () => Body("Golem", 480f, 15f, 0f, new Color(0.5f, 0.5f, 0.4f), null, false),
            [Masters + "GolemMaster"] = () => Master("GolemMaster", "GolemBody"),
            ["Prefabs/NetworkedObjects/SurvivorPod"] = Pod,
            ["Prefabs/Crosshair/StandardCrosshair"] = () => new GameObject("StandardCrosshair"),
            ["BuffDefs/ArmorBoost"] = ArmorBoost,
            ["NetworkSoundEventDefs/nseMercSwordImpact"] = () => Def<NetworkSoundEventDef>("nseMercSwordImpact", d => d.eventName = "Play_merc_sword_impact"),
            ["Shaders/Deferred/HGStandard"] = () => Shader.Find("Hopoo Games/Deferred/Standard"),
        };

        public static Object Load(string path)
        {
            if (built.TryGetValue(path, out var o)) return o;
            using (Engine.BuildingPrefabs())
                o = table.TryGetValue(path, out var make) ? make() : CombatPrefabs.Build(path);
            return o ? built[path] = o : null;
        }

        internal static T Load<T>(string path) where T : Object => (T)Load(path);

        private static T Def<T>(string name, Action<T> set) where T : ScriptableObject
        {
            var def = ScriptableObject.CreateInstance<T>();
            def.name = name;
            set(def);
            return def;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A 2 m model with the Merc's animator layers, and a hurtbox for a body.</summary>
        private static GameObject Model(string name, Color color, HealthComponent health, string hitBoxGroup)
        {
            var model = new GameObject(health ? "mdl" + name : name);
            var animator = model.AddComponent<Animator>();
            string swings = " GroundLight1:0.6:GroundLight.playbackRate GroundLight2:0.6:GroundLight.playbackRate GroundLight3:0.6:GroundLight.playbackRate";
            foreach (var (layer, states) in new[] { ("Base Layer", "Idle Run Sprint Jump AscendDescend"), ("Gesture, Additive", "BufferEmpty" + swings),
                ("Gesture, Override", "BufferEmpty" + swings), ("FullBody, Override", "BufferEmpty" + swings + " AssaulterLoop EvisLoopExit:0.4") })
                animator.layers.Add(new AnimatorLayer { name = layer, states = states.Split(' ').ToList() });
            animator.parameters.AddRange(new[] { "isMoving:bool", "isGrounded:bool=true", "GroundLight.playbackRate=1" });

            // The mesh object is a renderer with no mesh asset, scaled to a 0.8 by 2 by 0.5 m box
            // and given a one-colour 8 by 8 texture, where the game's models carry real meshes and
            // textures.
            var mesh = Child(model, name + "Mesh", Vector3.up, typeof(SkinnedMeshRenderer));
            mesh.transform.localScale = new Vector3(0.8f, 2f, 0.5f);
            var tex = new Texture2D(8, 8) { name = "tex" + name };
            for (int i = 0; i < 64; i++) tex.SetPixel(i % 8, i / 8, color);
            var renderer = mesh.GetComponent<SkinnedMeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Hopoo Games/Deferred/Standard")) { name = "mat" + name, mainTexture = tex };

            var pairs = new[] { ("Head", 1.8f, 0f), ("Chest", 1.4f, 0f), ("Pelvis", 0.9f, 0f), ("HandL", 1f, -0.5f), ("HandR", 1f, 0.5f),
                ("GroundLight1", 1.1f, 0f), ("GroundLight2", 1.1f, 0f), ("GroundLight3", 1.1f, 0f) };
            model.AddComponent<ChildLocator>().transformPairs = pairs.Select(p => new ChildLocator.NameTransformPair
            {
                name = p.Item1, transform = Child(model, p.Item1, new Vector3(p.Item3, p.Item2, p.Item1.StartsWith("G") ? 1f : 0.2f)).transform,
            }).ToArray();

            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = health ? health.GetComponent<CharacterBody>() : null;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.sharedMaterial } };
            model.AddComponent<ModelSkinController>().skins = new[] { Def<SkinDef>(name + "Default", s =>
            {
                s.nameToken = "DEFAULT_SKIN";
                s.rendererInfos = characterModel.baseRendererInfos;
                s.rootObject = model;
            }) };

            if (health)
            {
                var hurtBox = Child(model, "MainHurtbox", Vector3.up, typeof(CapsuleCollider), typeof(HurtBox)).GetComponent<HurtBox>();
                hurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
                var group = model.AddComponent<HurtBoxGroup>();
                (hurtBox.healthComponent, hurtBox.hurtBoxGroup, hurtBox.indexInGroup, hurtBox.isBullseye) = (health, group, 0, true);
                group.hurtBoxes = new[] { group.mainHurtBox = hurtBox };
            }
            if (hitBoxGroup != null)
            {
                var hitBox = Child(model, hitBoxGroup + "Hitbox", new Vector3(0f, 1f, 1.5f), typeof(HitBox));
                hitBox.transform.localScale = new Vector3(3f, 2.5f, 3f);
                var group = model.AddComponent<HitBoxGroup>();
                group.groupName = hitBoxGroup;
                group.hitBoxes = new[] { hitBox.GetComponent<HitBox>() };
            }
            return model;
        }

        /// <summary>A body with four one-variant skills (the Merc's primary swings) and its model.</summary>
        private static GameObject Body(string name, float health, float damage, float armor, Color color, string hitBoxGroup, bool survivor)
        {
            var go = new GameObject(name + "Body", typeof(CharacterBody), typeof(HealthComponent), typeof(TeamComponent), typeof(CapsuleCollider), typeof(Rigidbody), typeof(SkillLocator));
            var body = go.GetComponent<CharacterBody>();
            body.baseNameToken = name.ToUpperInvariant() + "_BODY_NAME";
            (body.baseMaxHealth, body.baseDamage, body.baseArmor, body.bodyColor, body.autoCalculateLevelStats, body.bestFitRadius) = (health, damage, armor, color, true, 0.5f);
            // Plain enemies do not regenerate, so damage taken reads whole.
            body.baseRegen = survivor ? 1f : 0f;
            if (survivor)
            {
                body.preferredPodPrefab = Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod");
                body._defaultCrosshairPrefab = Load<GameObject>("Prefabs/Crosshair/StandardCrosshair");
            }
            go.GetComponent<CapsuleCollider>().center = Vector3.up;
            go.GetComponent<Rigidbody>().isKinematic = true;

            var slots = Game.slotNames.Select((slot, i) =>
            {
                // Each slot gets a single variant whose skill enters Idle, except the primary of a
                // body with a hit box group, which enters GroundLight2; the game's bodies run
                // their own skill states.
                var def = Def<SkillDef>(name + char.ToUpper(slot[0]) + slot.Substring(1), d => d.skillName = d.name);
                def.activationState = new SerializableEntityStateType(i == 0 && hitBoxGroup != null ? typeof(EntityStates.Merc.Weapon.GroundLight2) : typeof(Idle));
                var skill = go.AddComponent<GenericSkill>();
                skill.skillName = slot;
                skill._skillFamily = Def<SkillFamily>(name + slot + "Family", f => f.variants = new[] { new SkillFamily.Variant { skillDef = def } });
                return skill;
            }).ToArray();
            var locator = go.GetComponent<SkillLocator>();
            (locator.primary, locator.secondary, locator.utility, locator.special) = (slots[0], slots[1], slots[2], slots[3]);

            var main = go.AddComponent<EntityStateMachine>();
            (main.customName, main.mainStateType) = ("Body", new SerializableEntityStateType(typeof(GenericCharacterMain)));
            main.initialStateType = new SerializableEntityStateType(survivor ? typeof(SpawnTeleporterState) : typeof(GenericCharacterMain));
            var weapon = go.AddComponent<EntityStateMachine>();
            weapon.customName = "Weapon";
            weapon.mainStateType = weapon.initialStateType = new SerializableEntityStateType(typeof(Idle));
            go.AddComponent<NetworkStateMachine>().stateMachines = new[] { main, weapon };
            var death = go.AddComponent<CharacterDeathBehavior>();
            (death.deathStateMachine, death.idleStateMachine) = (main, new[] { weapon });
            var hurt = go.AddComponent<SetStateOnHurt>();
            (hurt.targetStateMachine, hurt.idleStateMachine) = (main, new[] { weapon });

            go.AddComponent<CharacterMotor>();
            go.AddComponent<KinematicCharacterMotor>();
            var direction = go.AddComponent<CharacterDirection>();
            go.AddComponent<InputBankTest>();
            go.AddComponent<CameraTargetParams>().cameraParams = Def<CharacterCameraParams>("ccpStandard", c => c.data.idealLocalCameraPos = new Vector3(0f, 0f, -10f));
            go.AddComponent<SfxLocator>();

            var modelBase = Child(go, "ModelBase", Vector3.zero);
            var model = Model(name, color, body.GetComponent<HealthComponent>(), hitBoxGroup);
            model.transform.SetParent(modelBase.transform, false);
            var modelLocator = go.AddComponent<ModelLocator>();
            (modelLocator.modelTransform, modelLocator.modelBaseTransform, direction.targetTransform) = (model.transform, modelBase.transform, modelBase.transform);
            return go;
        }

        private static GameObject Master(string name, string bodyName)
        {
            var master = new GameObject(name, typeof(Inventory), typeof(CharacterMaster)).GetComponent<CharacterMaster>();
            (master.bodyPrefab, master.teamIndex) = (Load<GameObject>(Bodies + bodyName), TeamIndex.Monster);
            return master.gameObject;
        }

        private static Object Pod()
        {
            var pod = new GameObject("SurvivorPod", typeof(VehicleSeat));
            var seat = pod.GetComponent<VehicleSeat>();
            seat.seatPosition = Child(pod, "SeatPosition", new Vector3(0f, 0.5f, 0f)).transform;
            seat.exitPosition = Child(pod, "ExitPosition", new Vector3(0f, 0f, 1.5f)).transform;
            return pod;
        }

        private static Object ArmorBoost() => Def<BuffDef>("bdArmorBoost", b =>
        {
            b.iconSprite = Sprite.Create(new Texture2D(32, 32) { name = "texBuffGenericShield" }, new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f));
            b.buffColor = new Color(0.8f, 0.7f, 0.3f);
        });

        /// <summary>The game's own content pack.</summary>
        internal static ContentPack GameContent()
        {
            var p = new ContentPack();
            var bodies = new[] { "Commando", "Merc", "Lemurian", "Golem" }.Select(n => Load<GameObject>(Bodies + n + "Body")).ToArray();
            p.bodyPrefabs.Add(bodies);
            p.masterPrefabs.Add(new[] { "MercMonsterMaster", "LemurianMaster", "GolemMaster" }.Select(n => Load<GameObject>(Masters + n)).ToArray());
            p.survivorDefs.Add(bodies.Take(2).Select((b, i) => Def<SurvivorDef>(b.name.Replace("Body", ""), d =>
            {
                d.cachedName = d.name;
                (d.bodyPrefab, d.displayPrefab) = (b, i == 1 ? Load<GameObject>("Prefabs/CharacterDisplays/MercDisplay") : null);
            })).ToArray());
            p.buffDefs.Add(new[] { Load<BuffDef>("BuffDefs/ArmorBoost") });
            p.networkSoundEventDefs.Add(new[] { Load<NetworkSoundEventDef>("NetworkSoundEventDefs/nseMercSwordImpact") });
            // Body names are set only for English and pt-BR, through SetString, in place of the
            // game's language files.
            foreach (var (token, en, pt) in new[] { ("COMMANDO", "Commando", "Comando"), ("MERC", "Mercenary", "Mercenário"), ("LEMURIAN", "Lemurian", "Lemuriano"), ("GOLEM", "Stone Golem", "Golem de Pedra") })
            {
                Language.SetString("en", token + "_BODY_NAME", en);
                Language.SetString("pt-BR", token + "_BODY_NAME", pt);
            }
            return p;
        }
    }
}
