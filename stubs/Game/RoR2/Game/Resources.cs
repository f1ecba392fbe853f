// Stand-in for the game's resources (RoR2.LegacyResourcesAPI) and its own content: the built-in bodies, masters, display, pod, crosshair and buff, built once each from a table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace RoR2
{
    public static partial class LegacyResourcesAPI
    {
        /// <summary>The game's asset at this path, or null when there is none of that type.</summary>
        public static T Load<T>(string path) where T : Object => StandIn.Resources.Load(path) as T;
    }
}

namespace StandIn
{
    /// <summary>The game's resources by path: each built once, as a prefab, on first load; effects and projectiles come from CombatPrefabs.</summary>
    public static partial class Resources
    {
        private const string Bodies = "Prefabs/CharacterBodies/", Masters = "Prefabs/CharacterMasters/";
        private static readonly Dictionary<string, Object> built = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Func<Object>> table = new Dictionary<string, Func<Object>>
        {
            [Bodies + "CommandoBody"] = () => Body("CommandoBody", "COMMANDO_BODY_NAME", 110f, 12f, 0f, new Color(0.9f, 0.6f, 0.2f), null, true),
            [Bodies + "MercBody"] = () => Body("MercBody", "MERC_BODY_NAME", 110f, 12f, 20f, new Color(0.3f, 0.6f, 0.9f), "Sword", true),
            [Bodies + "LemurianBody"] = () => Body("LemurianBody", "LEMURIAN_BODY_NAME", 80f, 11f, 0f, new Color(0.8f, 0.3f, 0.6f), null, false),
            ["Prefabs/CharacterDisplays/MercDisplay"] = () => Display("MercDisplay", new Color(0.3f, 0.6f, 0.9f)),
            [Masters + "MercMonsterMaster"] = () => Master("MercMonsterMaster", "MercBody"),
            [Masters + "LemurianMaster"] = () => Master("LemurianMaster", "LemurianBody"),
            ["Prefabs/NetworkedObjects/SurvivorPod"] = Pod,
            ["Prefabs/Crosshair/StandardCrosshair"] = () => new GameObject("StandardCrosshair"),
            ["BuffDefs/ArmorBoost"] = ArmorBoost,
            ["NetworkSoundEventDefs/nseMercSwordImpact"] = () => NetSound("nseMercSwordImpact", "Play_merc_sword_impact"),
            ["Shaders/Deferred/HGStandard"] = () => Shader.Find("Hopoo Games/Deferred/Standard"),
        };

        /// <summary>The asset at this path (built on first use), or null for an unknown path.</summary>
        public static Object Load(string path)
        {
            if (built.TryGetValue(path, out var o)) return o;
            using (Engine.BuildingPrefabs())
                o = table.TryGetValue(path, out var make) ? make() : CombatPrefabs.Build(path);
            if (o) built[path] = o;
            return o;
        }

        internal static T Load<T>(string path) where T : Object => (T)Load(path);

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A character model 2 m tall: a skinned renderer on the game's shader, the Merc's animator layers,
        /// the children the skills look up, a main hurtbox (when a body's health is given) and optionally a hitbox group.</summary>
        private static GameObject Model(string name, Color color, HealthComponent health, string hitBoxGroup)
        {
            var model = new GameObject("mdl" + name);
            var animator = model.AddComponent<Animator>();
            string swings = string.Join(" ", Enumerable.Range(1, 3).Select(i => $"GroundLight{i}:0.6:GroundLight.playbackRate"));
            foreach (var (layer, states) in new[]
            {
                ("Base Layer", "Idle Run Sprint Jump AscendDescend"), ("Gesture, Additive", "BufferEmpty " + swings),
                ("Gesture, Override", "BufferEmpty " + swings), ("FullBody, Override", $"BufferEmpty {swings} AssaulterLoop EvisLoopExit:0.4"),
            })
                animator.layers.Add(new AnimatorLayer { name = layer, states = states.Split(' ').ToList() });
            animator.parameters.AddRange(new[] { "isMoving:bool", "isGrounded:bool=true", "isSprinting:bool", "GroundLight.playbackRate=1", "walkSpeed" });

            var mesh = Child(model, name + "Mesh", new Vector3(0f, 1f, 0f));
            mesh.transform.localScale = new Vector3(0.8f, 2f, 0.5f);
            var tex = new Texture2D(8, 8) { name = "tex" + name };
            for (int i = 0; i < 64; i++) tex.SetPixel(i % 8, i / 8, color);
            var material = new Material(Shader.Find("Hopoo Games/Deferred/Standard")) { name = "mat" + name };
            material.SetTexture("_MainTex", tex);
            var renderer = mesh.AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMaterial = material;

            var pairs = new List<ChildLocator.NameTransformPair>();
            void Pair(string n, Vector3 p) => pairs.Add(new ChildLocator.NameTransformPair { name = n, transform = Child(model, n, p).transform });
            Pair("Head", new Vector3(0f, 1.8f, 0f));
            Pair("Chest", new Vector3(0f, 1.4f, 0f));
            Pair("Pelvis", new Vector3(0f, 0.9f, 0f));
            Pair("HandL", new Vector3(-0.5f, 1f, 0.2f));
            Pair("HandR", new Vector3(0.5f, 1f, 0.2f));
            for (int i = 1; i <= 3; i++) Pair("GroundLight" + i, new Vector3(0f, 1.1f, 1f));
            model.AddComponent<ChildLocator>().transformPairs = pairs.ToArray();

            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = health ? health.GetComponent<CharacterBody>() : null;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = material, defaultShadowCastingMode = ShadowCastingMode.On } };
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = skin.nameToken = name.ToUpperInvariant() + "_DEFAULT_SKIN_NAME";
            skin.rendererInfos = characterModel.baseRendererInfos;
            skin.rootObject = model;
            model.AddComponent<ModelSkinController>().skins = new[] { skin };

            if (health)
            {
                var box = Child(model, "MainHurtbox", new Vector3(0f, 1f, 0f));
                box.layer = LayerIndex.entityPrecise.intVal;
                box.AddComponent<CapsuleCollider>();
                var group = model.AddComponent<HurtBoxGroup>();
                var hurtBox = box.AddComponent<HurtBox>();
                hurtBox.healthComponent = health;
                hurtBox.hurtBoxGroup = group;
                hurtBox.indexInGroup = 0;
                hurtBox.isBullseye = true;
                group.hurtBoxes = new[] { hurtBox };
                group.mainHurtBox = hurtBox;
            }
            if (hitBoxGroup != null)
            {
                var hitBox = Child(model, hitBoxGroup + "Hitbox", new Vector3(0f, 1f, 1.5f));
                hitBox.transform.localScale = new Vector3(3f, 2.5f, 3f);
                var group = model.AddComponent<HitBoxGroup>();
                group.groupName = hitBoxGroup;
                group.hitBoxes = new[] { hitBox.AddComponent<HitBox>() };
            }
            return model;
        }

        /// <summary>A character body: stats, team, health, four skill slots (one variant each), the "Body" and "Weapon"
        /// state machines, motor, direction, input, camera, and the model under "ModelBase"; survivors come in a pod.</summary>
        private static GameObject Body(string name, string token, float health, float damage, float armor, Color color, string hitBoxGroup, bool survivor)
        {
            var go = new GameObject(name);
            var body = go.AddComponent<CharacterBody>();
            body.baseNameToken = token;
            body.baseMaxHealth = health;
            body.baseDamage = damage;
            body.baseArmor = armor;
            body.autoCalculateLevelStats = true;
            body.bestFitRadius = 0.5f;
            body.bodyColor = color;
            if (survivor)
            {
                body.preferredPodPrefab = Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod");
                body._defaultCrosshairPrefab = Load<GameObject>("Prefabs/Crosshair/StandardCrosshair");
            }
            var hc = go.AddComponent<HealthComponent>();
            go.AddComponent<TeamComponent>();
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1f, 0f);
            go.AddComponent<Rigidbody>().isKinematic = true;

            var locator = go.AddComponent<SkillLocator>();
            var slots = new GenericSkill[4];
            for (int i = 0; i < 4; i++)
            {
                string slotName = Game.slotNames[i];
                var def = ScriptableObject.CreateInstance<SkillDef>();
                def.name = def.skillName = name.Replace("Body", "") + char.ToUpper(slotName[0]) + slotName.Substring(1);
                def.activationState = new SerializableEntityStateType(i == 0 && hitBoxGroup != null ? typeof(EntityStates.Merc.Weapon.GroundLight2) : typeof(Idle));
                def.baseRechargeInterval = i == 0 ? 0f : 4f;
                var family = ScriptableObject.CreateInstance<SkillFamily>();
                family.name = name + slotName + "Family";
                family.variants = new[] { new SkillFamily.Variant { skillDef = def, viewableNode = new ViewablesCatalog.Node(def.skillName, false) } };
                slots[i] = go.AddComponent<GenericSkill>();
                slots[i].skillName = slotName;
                slots[i]._skillFamily = family;
            }
            (locator.primary, locator.secondary, locator.utility, locator.special) = (slots[0], slots[1], slots[2], slots[3]);

            var main = go.AddComponent<EntityStateMachine>();
            main.customName = "Body";
            main.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            main.initialStateType = new SerializableEntityStateType(survivor ? typeof(SpawnTeleporterState) : typeof(GenericCharacterMain));
            var weapon = go.AddComponent<EntityStateMachine>();
            weapon.customName = "Weapon";
            weapon.mainStateType = weapon.initialStateType = new SerializableEntityStateType(typeof(Idle));
            go.AddComponent<NetworkStateMachine>().stateMachines = new[] { main, weapon };
            var death = go.AddComponent<CharacterDeathBehavior>();
            death.deathStateMachine = main;
            death.idleStateMachine = new[] { weapon };
            var hurt = go.AddComponent<SetStateOnHurt>();
            hurt.targetStateMachine = main;
            hurt.idleStateMachine = new[] { weapon };

            go.AddComponent<CharacterMotor>();
            go.AddComponent<KinematicCharacterMotor>();
            var direction = go.AddComponent<CharacterDirection>();
            go.AddComponent<InputBankTest>();
            var camParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            camParams.name = "ccpStandard";
            camParams.data.idealLocalCameraPos = new Vector3(0f, 0f, -10f);
            go.AddComponent<CameraTargetParams>().cameraParams = camParams;
            go.AddComponent<SfxLocator>();

            var modelBase = Child(go, "ModelBase", Vector3.zero);
            var model = Model(name.Replace("Body", ""), color, hc, hitBoxGroup);
            model.transform.SetParent(modelBase.transform, false);
            var modelLocator = go.AddComponent<ModelLocator>();
            modelLocator.modelTransform = model.transform;
            modelLocator.modelBaseTransform = modelBase.transform;
            direction.targetTransform = modelBase.transform;
            return go;
        }

        private static GameObject Display(string name, Color color)
        {
            var display = new GameObject(name);
            Model(name.Replace("Display", ""), color, null, null).transform.SetParent(display.transform, false);
            return display;
        }

        private static GameObject Master(string name, string bodyName)
        {
            var go = new GameObject(name, typeof(Inventory), typeof(CharacterMaster));
            var master = go.GetComponent<CharacterMaster>();
            master.bodyPrefab = Load<GameObject>(Bodies + bodyName);
            master.teamIndex = TeamIndex.Monster;
            return go;
        }

        /// <summary>The survivor pod: a seat that holds its passenger until ejected beside it.</summary>
        private static Object Pod()
        {
            var pod = new GameObject("SurvivorPod");
            var seat = pod.AddComponent<VehicleSeat>();
            seat.seatPosition = Child(pod, "SeatPosition", new Vector3(0f, 0.5f, 0f)).transform;
            seat.exitPosition = Child(pod, "ExitPosition", new Vector3(0f, 0f, 1.5f)).transform;
            return pod;
        }

        private static Object ArmorBoost()
        {
            var buff = ScriptableObject.CreateInstance<BuffDef>();
            buff.name = "bdArmorBoost";
            var icon = new Texture2D(32, 32) { name = "texBuffGenericShield" };
            buff.iconSprite = Sprite.Create(icon, new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f));
            buff.buffColor = new Color(0.8f, 0.7f, 0.3f);
            return buff;
        }

        private static Object NetSound(string name, string eventName)
        {
            var def = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            def.name = name;
            def.eventName = eventName;
            return def;
        }
    }

    /// <summary>The game's own content pack: the built-in bodies, masters, survivors, skills, states, buff and sound.</summary>
    internal sealed class GameContent : IContentPackProvider
    {
        public string identifier => "RoR2.BaseContent";
        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            var p = args.output;
            var bodies = new[] { "CommandoBody", "MercBody", "LemurianBody" }.Select(n => Resources.Load<GameObject>("Prefabs/CharacterBodies/" + n)).ToArray();
            p.bodyPrefabs.Add(bodies);
            p.masterPrefabs.Add(new[] { "MercMonsterMaster", "LemurianMaster" }.Select(n => Resources.Load<GameObject>("Prefabs/CharacterMasters/" + n)).ToArray());
            p.survivorDefs.Add(new[] { ("Commando", 10f), ("Merc", 70f) }.Select(s => Survivor(s.Item1, s.Item2)).ToArray());
            var skills = bodies.SelectMany(b => b.GetComponents<GenericSkill>()).ToArray();
            p.skillFamilies.Add(skills.Select(s => s.skillFamily).ToArray());
            p.skillDefs.Add(skills.Select(s => s.skillFamily.variants[0].skillDef).ToArray());
            p.entityStateTypes.Add(new[] { typeof(Idle), typeof(GenericCharacterMain), typeof(SpawnTeleporterState), typeof(StunState), typeof(GenericCharacterDeath), typeof(EntityStates.Merc.Weapon.GroundLight2) });
            p.buffDefs.Add(new[] { Resources.Load<BuffDef>("BuffDefs/ArmorBoost") });
            p.networkSoundEventDefs.Add(new[] { Resources.Load<NetworkSoundEventDef>("NetworkSoundEventDefs/nseMercSwordImpact") });
            Language.SetString("en", "COMMANDO_BODY_NAME", "Commando");
            Language.SetString("en", "MERC_BODY_NAME", "Mercenary");
            Language.SetString("en", "LEMURIAN_BODY_NAME", "Lemurian");
            Language.SetString("pt-BR", "COMMANDO_BODY_NAME", "Comando");
            Language.SetString("pt-BR", "MERC_BODY_NAME", "Mercenário");
            Language.SetString("pt-BR", "LEMURIAN_BODY_NAME", "Lemuriano");
            yield break;
        }

        private static SurvivorDef Survivor(string name, float sort)
        {
            var def = ScriptableObject.CreateInstance<SurvivorDef>();
            def.name = def.cachedName = name;
            def.bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/" + name + "Body");
            def.displayPrefab = name == "Merc" ? Resources.Load<GameObject>("Prefabs/CharacterDisplays/MercDisplay") : null;
            def.displayNameToken = name.ToUpperInvariant() + "_BODY_NAME";
            def.desiredSortPosition = sort;
            return def;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            yield break;
        }
    }
}
