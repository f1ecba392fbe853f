/*
 * Builds and registers the "John Pork" playable survivor for Risk of Rain 2 when Initialize is
 * called. The body comes from the bundle model "mdlJohnPork" when the asset bundle file is
 * present, and from a clone of the Merc body otherwise. The static fields bodyPrefab,
 * displayPrefab, customModel and bundle are filled early and then read by the later steps, so the
 * steps run in a fixed order: body, hitboxes, state machines, skills, skins, display, then master
 * and survivor registration. A stat hook adds armor while the charge buff is active.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using RoR2;
using RoR2.Skills;
using R2API;
using JohnPorkMod.Modules;
using JohnPorkMod.Modules.Characters;
using JohnPorkMod.Survivors.JohnPork.SkillStates;
using EntityStates;

namespace JohnPorkMod.Survivors.JohnPork
{
    /// <summary>Constrói o sobrevivente "John Pork".</summary>
    public class JohnPorkSurvivor
    {
        /// <summary>
        /// Prefix of the language tokens; the name and subtitle tokens set on the body below are
        /// this prefix plus NAME and SUBTITLE.
        /// </summary>
        public const string TOKEN_PREFIX = "JALLEREL_JOHNPORK_";

        public const string BODY_NAME = "JohnPorkBody";
        public const string MASTER_NAME = "JohnPorkMonsterMaster";

        /// <summary>
        /// Group names that the attack states look up; each one becomes its own HitBoxGroup in
        /// CreateHitboxes.
        /// </summary>
        public const string HITBOX_SLASH = "JohnPorkSlash";
        public const string HITBOX_SLASH_LARGE = "JohnPorkSlashLarge";
        public const string HITBOX_CHARGE = "JohnPorkCharge";

        public static GameObject bodyPrefab;
        public static GameObject displayPrefab;

        /// <summary>
        /// Created in Initialize before the stat hook is subscribed; OnGetStatCoefficients tests
        /// bodies for this buff.
        /// </summary>
        public static BuffDef chargeArmorBuff;
        public static SkillDef specialSkillDef;
        /// <summary>
        /// Built in CreateSkills but not added to any skill family; it is kept here for the scepter
        /// setup that runs after CreateSkills.
        /// </summary>
        public static SkillDef scepterSkillDef;

        private static readonly Color bodyColor = new Color(0.95f, 0.62f, 0.66f);

        public const string BUNDLE_NAME = "johnporkbundle";
        /// <summary>
        /// True only when the bundle loaded and held "mdlJohnPork"; CreateSkin and CreateDisplay
        /// branch on it.
        /// </summary>
        public static bool customModel;
        public static AssetBundle bundle;

        public static UnlockableDef altUnlockable;

        public void Initialize()
        {
            // Config comes first because CreateBody and CreateSkills read its values for stats,
            // cooldowns and tracking range.
            JohnPorkConfig.Init();
            // The bundle has to be resolved before CreateBody, which picks the custom model or the
            // Merc fallback from it.
            LoadBundle();
            Ringing.Init();
            JohnPorkVfx.Init();
            JohnPorkAssets.Init();

            // Uses the icon of the game's ArmorBoost buff; the ?. leaves the icon null if that
            // buff cannot be loaded.
            chargeArmorBuff = Content.CreateAndAddBuff("bdJohnPorkChargeArmor",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/ArmorBoost")?.iconSprite, bodyColor, false, false);

            // Each step after CreateBody reads bodyPrefab, so CreateBody must run first.
            CreateBody();
            CreateHitboxes();
            CreateStateMachines();
            CreateSkills();
            CreateSkin();
            CreateDisplay();

            // The AI master is cloned only after the body has its skills, so it is built from the
            // finished body.
            Prefabs.CloneDoppelgangerMaster(bodyPrefab, MASTER_NAME, "Merc");

            // Registration needs displayPrefab, which CreateDisplay sets in the fallback case, so
            // it follows CreateDisplay.
            Content.CreateSurvivor(bodyPrefab, displayPrefab, bodyColor, TOKEN_PREFIX, null, 100f);

            RegisterStates();
            JohnPorkTokens.Init();

            // Subscribed once per Initialize call; the handler is static and reads the static
            // chargeArmorBuff.
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            // Runs after CreateSkills so that scepterSkillDef is already set.
            JohnPorkScepter.TryInit();
            DevBridge.Init();
        }

        private static void LoadBundle()
        {
            // Looks for the bundle in an "AssetBundles" folder under the plugin directory.
            string path = Path.Combine(JohnPorkPlugin.PluginDir, "AssetBundles", BUNDLE_NAME);
            // The load is attempted only when the file exists; otherwise bundle stays null and
            // CreateBody falls back to Merc.
            bundle = File.Exists(path) ? Asset.LoadAssetBundle(BUNDLE_NAME) : null;
        }

        /// <summary>Cria o corpo a partir do modelo do bundle; sem ele, a partir do Merc como reserva.</summary>
        private void CreateBody()
        {
            // The Unity truthiness test on bundle means a missing bundle yields a null model, and
            // customModel becomes false.
            GameObject model = bundle ? bundle.LoadAsset<GameObject>("mdlJohnPork") : null;
            customModel = model != null;

            if (customModel) CreateBodyFromModel(model);
            else
            {
                Log.Warning("AssetBundle do John Pork não encontrado; usando o corpo do Merc como reserva");
                // Fallback body: the Merc body is cloned under BODY_NAME and registered, keeping
                // Merc's model and components.
                bodyPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/MercBody"),
                    BODY_NAME, true);
                Content.AddCharacterBodyPrefab(bodyPrefab);
            }

            // Both branches end with bodyPrefab set, so the stat and token settings below apply to
            // either body.
            var body = bodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = "JALLEREL_JOHNPORK_NAME";
            body.subtitleNameToken = "JALLEREL_JOHNPORK_SUBTITLE";
            body.portraitIcon = JohnPorkAssets.LoadTexture("Icons/texPortrait.png");

            body.bodyColor = bodyColor;

            body.baseMaxHealth = JohnPorkConfig.maxHealth.Value;
            body.levelMaxHealth = JohnPorkConfig.healthGrowth.Value;
            body.baseRegen = JohnPorkConfig.regen.Value;
            body.levelRegen = JohnPorkConfig.regenGrowth.Value;
            body.baseArmor = JohnPorkConfig.armor.Value;
            // Armor does not grow with level; only the base value from config applies.
            body.levelArmor = 0f;
            body.baseDamage = JohnPorkConfig.damage.Value;
            body.levelDamage = JohnPorkConfig.damageGrowth.Value;
            body.baseMoveSpeed = JohnPorkConfig.moveSpeed.Value;
            body.baseJumpCount = 1;
            // With auto-calculation off, the level growth values set above are used as given
            // instead of being derived from the base stats.
            body.autoCalculateLevelStats = false;

            var sfx = bodyPrefab.GetComponent<SfxLocator>();
            // The death sound is set only when the body carries an SfxLocator.
            if (sfx)
            {
                sfx.deathSound = "Play_JohnPork_Death";
            }

            // Logs the names of every component on the body prefab, which helps when checking
            // which components each path produced.
            Log.Info($"{BODY_NAME} componentes: " +
                string.Join(", ", bodyPrefab.GetComponents<Component>().Select(c => c.GetType().Name)));
        }

        /// <summary>
        /// Returns the first transform, inactive ones included, whose name ends with the suffix, or
        /// null. For example ":Head" matches a bone named "rig:Head", and the colon keeps it from
        /// matching names like "HeadHurtbox".
        /// </summary>
        private static Transform FindBone(GameObject root, string suffix) =>
            root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name.EndsWith(suffix));

        private void CreateBodyFromModel(GameObject model)
        {
            float modelScale = JohnPorkConfig.modelScale.Value;
            // The model's own scale comes from config. AddHitbox and the SwingCenter placement
            // later read lossyScale to undo it.
            model.transform.localScale = Vector3.one * modelScale;

            // The fader is added only when the model does not already have one.
            if (!model.GetComponent<AnimLayerFader>())
            {
                model.AddComponent<AnimLayerFader>();
            }

            var phone = FindBone(model, "PhoneProp");
            if (phone)
            {
                // Only the phone prop's renderers are converted here; the rest of the model is
                // handled by the character model setup.
                Asset.ConvertAllRenderersToHopooShader(phone.gameObject);
                foreach (var glow in phone.GetComponentsInChildren<Renderer>(true))
                {
                    // Emission goes only to renderers whose names contain "Screen" or "Glow".
                    // sharedMaterial is edited, so every user of that material turns green and
                    // emissive.
                    if (!glow.name.Contains("Screen") && !glow.name.Contains("Glow")) continue;
                    var m = glow.sharedMaterial;
                    m.SetTexture("_EmTex", Texture2D.whiteTexture);
                    m.SetColor("_EmColor", new Color(0.3f, 1f, 0.45f));
                    m.SetFloat("_EmPower", 1.5f);
                }
            }

            // Display clonado antes do ChildLocator.

            displayPrefab = PrefabAPI.InstantiateClone(model, "JohnPorkDisplay", false);

            // The display clone taken just above does not receive this ChildLocator or the
            // SwingCenter added below.
            var childLocator = model.GetComponent<ChildLocator>() ?? model.AddComponent<ChildLocator>();

            var swingCenter = new GameObject("SwingCenter").transform;
            swingCenter.SetParent(model.transform, false);
            var scale = model.transform.lossyScale;
            // The desired offset is scaled by modelScale and divided by the lossy scale to get a
            // local position. With modelScale 2 and no parent scale, lossyScale.y is 2, so local y
            // = 1.15·2/2 = 1.15, which puts SwingCenter 2.3 units up in world space.
            swingCenter.localPosition = new Vector3(0f, 1.15f * modelScale / scale.y, 0.8f * modelScale / scale.z);

            // Attack and effect code finds these transforms by the names on the left. A missing
            // bone is logged by Pair but still stored as a null entry.
            childLocator.transformPairs = new ChildLocator.NameTransformPair[]
            {
                Pair("Model", FindBone(model, "JohnPorkMesh")),
                Pair("MainHurtbox", FindBone(model, "MainHurtbox")),
                Pair("HeadHurtbox", FindBone(model, "HeadHurtbox")),
                Pair("Head", FindBone(model, ":Head")),
                Pair("Chest", FindBone(model, ":Spine2")),
                Pair("Pelvis", FindBone(model, ":Hips")),
                Pair("HandL", FindBone(model, ":LeftHand")),
                Pair("HandR", FindBone(model, ":RightHand")),
                Pair("SwingCenter", swingCenter),
                Pair("PhoneProp", FindBone(model, "PhoneProp")),
            };

            var ragdoll = model.AddComponent<RagdollController>();
            // Every child that has a Rigidbody becomes a ragdoll bone, so the count depends on how
            // many rigid bodies the model was built with.
            ragdoll.bones = model.GetComponentsInChildren<Rigidbody>(true).Select(r => r.transform).ToArray();
            ragdoll.componentsToDisableOnRagdoll = Array.Empty<MonoBehaviour>();

            var bodyInfo = new BodyInfo
            {
                bodyName = BODY_NAME,
                bodyNameToken = "JALLEREL_JOHNPORK_NAME",
                subtitleNameToken = "JALLEREL_JOHNPORK_SUBTITLE",
                bodyColor = bodyColor,
                characterPortrait = JohnPorkAssets.LoadTexture("Icons/texPortrait.png"),
                crosshair = Asset.LoadCrosshair("Standard"),
                podPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),
                bodyNameToClone = "Commando",
                cameraParamsDepth = -11f
            };
            // The body is built around the model, with "Commando" named as the body to clone from.
            // From here on bodyPrefab refers to the custom body.
            bodyPrefab = Prefabs.CreateBodyPrefab(model, bodyInfo);

            // Only the renderer under the "Model" child entry is registered, so the skins in
            // CreateSkin cover just that renderer.
            var characterModel = Prefabs.SetupCharacterModel(bodyPrefab, new CustomRendererInfo[]
            {
                new CustomRendererInfo { childName = "Model" },
            });
            // Must run after SetupCharacterModel, because the display copies the renderer infos
            // built there.
            SetupDisplay(characterModel);

            Log.Info($"modelo próprio carregado: ossos do ragdoll {ragdoll.bones.Length}, " +
                $"hurtboxes {bodyPrefab.GetComponentsInChildren<HurtBox>(true).Length}");
        }

        private static ChildLocator.NameTransformPair Pair(string name, Transform t)
        {
            // A missing transform only produces a log error; the pair is still returned with a
            // null transform.
            if (!t) Log.Error($"ChildLocator: transform não encontrado para {name}");
            return new ChildLocator.NameTransformPair { name = name, transform = t };
        }

        /// <summary>Aparência sem componentes de ragdoll do modelo, com ligação às SkinnedMeshRenderers do modelo.</summary>
        private void SetupDisplay(CharacterModel bodyModel)
        {
            // Joints are removed before rigid bodies because a CharacterJoint depends on a
            // Rigidbody, and Unity refuses to destroy a Rigidbody that a joint still needs.
            foreach (var joint in displayPrefab.GetComponentsInChildren<CharacterJoint>(true))
            {
                UnityEngine.Object.DestroyImmediate(joint);
            }
            foreach (var rb in displayPrefab.GetComponentsInChildren<Rigidbody>(true))
            {
                UnityEngine.Object.DestroyImmediate(rb);
            }
            foreach (var col in displayPrefab.GetComponentsInChildren<Collider>(true))
            {
                UnityEngine.Object.DestroyImmediate(col);
            }

            var cm = displayPrefab.AddComponent<CharacterModel>();
            // Each body renderer info is matched to a display renderer by object name. First
            // throws if the display has no SkinnedMeshRenderer with that name. The matched
            // renderer is also given the default material directly.
            cm.baseRendererInfos = bodyModel.baseRendererInfos.Select(info =>
            {
                var renderer = displayPrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true).First(r => r.name == info.renderer.name);
                renderer.sharedMaterial = info.defaultMaterial;
                return new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = info.defaultMaterial,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                };
            }).ToArray();
            cm.autoPopulateLightInfos = true;
        }

        /// <summary>
        /// Valid only once CreateBody has set bodyPrefab and its ModelLocator has a model
        /// transform.
        /// </summary>
        private static Transform Model => bodyPrefab.GetComponent<ModelLocator>().modelTransform;

        /// <summary>Hitboxes dos ataques. As posições são em espaço de mundo; são convertidas para o
        /// espaço local do modelo, que o rig pode escalar (lossyScale).</summary>
        private void CreateHitboxes()
        {
            Transform mt = Model;
            // Values are world-space offsets and sizes in front of the model; the large slash
            // reaches farther forward and is wider than the normal slash.
            AddHitbox(mt, HITBOX_SLASH, new Vector3(0f, 1.1f, 1.5f), new Vector3(3.4f, 3f, 3.4f));
            AddHitbox(mt, HITBOX_SLASH_LARGE, new Vector3(0f, 1.1f, 2.0f), new Vector3(4.6f, 3.6f, 4.4f));
            AddHitbox(mt, HITBOX_CHARGE, new Vector3(0f, 1.1f, 0.9f), new Vector3(4f, 3f, 4f));
        }

        private static void AddHitbox(Transform model, string groupName, Vector3 worldOffset, Vector3 worldSize)
        {
            // Dividing by lossyScale turns the world values into local ones. With a lossy scale of
            // 2 on every axis, the slash offset z 1.5 becomes local 0.75 and the size 3.4 becomes
            // 1.7, which come back to 1.5 and 3.4 in world space.
            Vector3 scale = model.lossyScale;
            var obj = new GameObject(groupName + "Box");
            obj.transform.SetParent(model, false);
            obj.transform.localPosition = new Vector3(worldOffset.x / scale.x, worldOffset.y / scale.y, worldOffset.z / scale.z);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(worldSize.x / scale.x, worldSize.y / scale.y, worldSize.z / scale.z);

            var hitBox = obj.AddComponent<HitBox>();
            // Each call adds a separate HitBoxGroup to the model object, so the three groups exist
            // side by side, each with one box.
            var groupComp = model.gameObject.AddComponent<HitBoxGroup>();
            groupComp.groupName = groupName;
            groupComp.hitBoxes = new[] { hitBox };
        }

        private void CreateStateMachines()
        {
            // Existing state machines are cleared first so that the Merc clone's machines do not
            // remain alongside the new ones.
            Prefabs.ClearEntityStateMachines(bodyPrefab);
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(GenericCharacterMain), typeof(SpawnTeleporterState));
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon", null, null, true, true);
            // A second weapon machine lets the phone throw run on "Weapon2" while "Weapon" skills
            // such as the slap combo are active.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2", null, null, true, true);
        }

        private void CreateSkills()
        {
            // Clears the skill slots inherited from the cloned body before new families are
            // created for each slot.
            Skills.ClearGenericSkills(bodyPrefab);

            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = "JALLEREL_JOHNPORK_PASSIVE_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_PASSIVE_DESCRIPTION",
                keywordToken = "JALLEREL_JOHNPORK_KEYWORD_RINGING",
                icon = JohnPorkAssets.LoadSprite("Icons/texPassive.png", 256)
            };

            string[] ringingKeyword = { "JALLEREL_JOHNPORK_KEYWORD_RINGING" };

            // ---- Primário: combo de 3 golpes ----
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);
            var hoofSlapDef = Skills.CreateSkillDef<SteppedSkillDef>(new SkillDefInfo(
                "JohnPorkHoofSlap",
                "JALLEREL_JOHNPORK_PRIMARY_SLAP_NAME",
                "JALLEREL_JOHNPORK_PRIMARY_SLAP_DESCRIPTION",
                JohnPorkAssets.LoadSprite("Icons/texPrimary.png", 256),
                new SerializableEntityStateType(typeof(HoofSlap)),
                "Weapon",
                false));
            // Three combo steps; if the next press comes more than 0.6 s after a step ends, the
            // combo restarts from the first step.
            hoofSlapDef.stepCount = 3;
            hoofSlapDef.stepGraceDuration = 0.6f;
            hoofSlapDef.keywordTokens = ringingKeyword;
            Skills.AddPrimarySkills(bodyPrefab, hoofSlapDef);

            // The tracker picks the target used for phone aiming, within the configured range and
            // angle. It is added only when the body does not already have one.
            var tracker = bodyPrefab.GetComponent<HuntressTracker>() ?? bodyPrefab.AddComponent<HuntressTracker>();
            tracker.maxTrackingDistance = JohnPorkConfig.phoneTrackRange.Value;
            tracker.maxTrackingAngle = JohnPorkConfig.phoneTrackAngle.Value;
            // The target is re-evaluated ten times per second.
            tracker.trackerUpdateFrequency = 10f;
            if (JohnPorkVfx.trackIndicator) tracker.trackingPrefab = JohnPorkVfx.trackIndicator;

            // ---- Secundário: arremessa o celular ----
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);
            // The throw runs on "Weapon2", does not stop sprinting and is not cancelled by
            // sprinting, and its stock count comes from config.
            Skills.AddSecondarySkills(bodyPrefab, Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkThrowPhone",
                skillNameToken = "JALLEREL_JOHNPORK_SECONDARY_PHONE_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_SECONDARY_PHONE_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_STUNNING", "KEYWORD_AGILE", "JALLEREL_JOHNPORK_KEYWORD_RINGING" },
                skillIcon = JohnPorkAssets.LoadSprite("Icons/texSecondary.png", 256),
                activationState = new SerializableEntityStateType(typeof(ThrowPhone)),
                activationStateMachineName = "Weapon2",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = JohnPorkConfig.phoneCooldown.Value,
                baseMaxStock = JohnPorkConfig.phoneCharges.Value,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
                canceledFromSprinting = false
            }));

            // ---- Utilitário: chamada para frente ou investida ----
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);
            // PhoneLink is added to the body, and the teleport skill below is stored on PhoneLink
            // instead of being placed in a skill family.
            bodyPrefab.AddComponent<PhoneLink>();
            // The third argument lets the forward icon load give null, in which case the secondary
            // icon is used.
            Sprite forwardIcon = JohnPorkAssets.LoadSprite("Icons/texUtilityForward.png", 256, true)
                ?? JohnPorkAssets.LoadSprite("Icons/texSecondary.png", 256);
            // With fullRestockOnAssign false, switching to this skill does not refill its charge.
            var forwardCallDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkCallForward",
                skillNameToken = "JALLEREL_JOHNPORK_UTILITY_FORWARD_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_UTILITY_FORWARD_DESCRIPTION",
                keywordTokens = ringingKeyword,
                skillIcon = forwardIcon,
                activationState = new SerializableEntityStateType(typeof(ThrowForwardPhone)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = JohnPorkConfig.forwardCooldown.Value,
                fullRestockOnAssign = false,
                isCombatSkill = false,
                cancelSprintingOnActivation = false,
                mustKeyPress = true
            });

            // segunda fase da chamada para frente: o teleporte
            PhoneLink.teleportSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkCallForwardTeleport",
                skillNameToken = "JALLEREL_JOHNPORK_UTILITY_FORWARD_TELEPORT_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_UTILITY_FORWARD_TELEPORT_DESCRIPTION",
                keywordTokens = ringingKeyword,
                skillIcon = JohnPorkAssets.LoadSprite("Icons/texUtilityForwardTeleport.png", 256, true)
                    ?? forwardIcon,
                activationState = new SerializableEntityStateType(typeof(ForwardCallTeleport)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 0f,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
                mustKeyPress = true
            });

            // Forward call and Hog Rush both go into the utility family, so the player picks one
            // of the two.
            Skills.AddUtilitySkills(bodyPrefab, forwardCallDef, Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkHogRush",
                skillNameToken = "JALLEREL_JOHNPORK_UTILITY_CHARGE_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_UTILITY_CHARGE_DESCRIPTION",
                keywordTokens = ringingKeyword,
                skillIcon = JohnPorkAssets.LoadSprite("Icons/texUtility.png", 256),
                activationState = new SerializableEntityStateType(typeof(PorkCharge)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = JohnPorkConfig.chargeCooldown.Value,
                isCombatSkill = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true,
                mustKeyPress = false
            }));

            // ---- Especial: atender a ligação ----
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);
            // Kept in a static field so that scepter handling can compare against or swap with it.
            specialSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkAnswer",
                skillNameToken = "JALLEREL_JOHNPORK_SPECIAL_ANSWER_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_SPECIAL_ANSWER_DESCRIPTION",
                keywordTokens = ringingKeyword,
                skillIcon = JohnPorkAssets.LoadSprite("Icons/texSpecial.png", 256),
                activationState = new SerializableEntityStateType(typeof(AnswerCall)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = JohnPorkConfig.answerCooldown.Value,
                isCombatSkill = true,
                mustKeyPress = true
            });
            Skills.AddSpecialSkills(bodyPrefab, specialSkillDef);

            // Uses the same cooldown as the normal special; it is never added to the family here.
            scepterSkillDef = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "JohnPorkAnswerScepter",
                skillNameToken = "JALLEREL_JOHNPORK_SPECIAL_ANSWER_SCEPTER_NAME",
                skillDescriptionToken = "JALLEREL_JOHNPORK_SPECIAL_ANSWER_SCEPTER_DESCRIPTION",
                keywordTokens = ringingKeyword,
                skillIcon = JohnPorkAssets.LoadSprite("Icons/texSpecialScepter.png", 256),
                activationState = new SerializableEntityStateType(typeof(AnswerCallScepter)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = JohnPorkConfig.answerCooldown.Value,
                isCombatSkill = true,
                mustKeyPress = true
            });
        }

        private void CreateSkin()
        {
            Transform model = Model;
            // Skins start from the renderer infos that the character model on the body already
            // has.
            var defaultRendererInfos = model.GetComponent<CharacterModel>().baseRendererInfos;

            var modelSkinController = model.GetComponent<ModelSkinController>();
            // The controller is added only if the model lacks one.
            if (!modelSkinController) modelSkinController = model.gameObject.AddComponent<ModelSkinController>();

            var skins = new List<SkinDef>();

            SkinDef defaultSkin = Skins.CreateSkinDef("JALLEREL_JOHNPORK_DEFAULT_SKIN_NAME",
                JohnPorkAssets.LoadSprite("Icons/texSkinDefault.png", 256),
                defaultRendererInfos, model.gameObject);
            skins.Add(defaultSkin);

            // segunda skin: material alternativo do bundle, com desbloqueio
            Material altMaterial = customModel && bundle ? bundle.LoadAsset<Material>("matJohnPorkAlt") : null;
            if (altMaterial)
            {
                altMaterial = Materials.ConvertDefaultShaderToHopoo(altMaterial);
                Sprite altIcon = JohnPorkAssets.LoadSprite("Icons/texSkinAlt.png", 256);
                // The unlockable uses the mastery achievement's identifier and name token, so the
                // alternate skin is locked until that achievement unlocks it.
                altUnlockable = Content.CreateAndAddUnlockableDef(
                    JohnPorkMasteryAchievement.UNLOCKABLE_IDENTIFIER,
                    Tokens.GetAchievementNameToken(JohnPorkMasteryAchievement.IDENTIFIER),
                    altIcon);

                // RendererInfo is a struct, so the cloned array holds copies, and changing their
                // materials leaves the default skin's infos untouched.
                CharacterModel.RendererInfo[] altRendererInfos = (CharacterModel.RendererInfo[])defaultRendererInfos.Clone();
                for (int i = 0; i < altRendererInfos.Length; i++)
                {
                    altRendererInfos[i].defaultMaterial = altMaterial;
                }

                skins.Add(Skins.CreateSkinDef("JALLEREL_JOHNPORK_ALT_SKIN_NAME", altIcon, altRendererInfos, model.gameObject, altUnlockable));
            }
            else if (customModel)
            {
                // The warning appears only with a custom model; the Merc fallback skips the
                // alternate skin without logging.
                Log.Warning("matJohnPorkAlt não está no AssetBundle; skin alternativa desativada");
            }

            // Default skin first, then the alternate skin when it exists.
            modelSkinController.skins = skins.ToArray();

            // O display recebe as mesmas skins do corpo.
            if (customModel && displayPrefab)
            {
                var displayCtrl = displayPrefab.GetComponent<ModelSkinController>()
                    ?? displayPrefab.AddComponent<ModelSkinController>();
                displayCtrl.skins = modelSkinController.skins;
            }
        }

        /// <summary>Sem modelo próprio: display clonado do Merc.</summary>
        private void CreateDisplay()
        {
            // With the custom model, displayPrefab was already cloned from the model in
            // CreateBodyFromModel.
            if (customModel) return;
            displayPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterDisplays/MercDisplay"),
                "JohnPorkDisplay", false);
        }

        private void RegisterStates()
        {
            // Every state type referenced by the skill definitions above is registered here.
            Content.AddEntityState(typeof(HoofSlap));
            Content.AddEntityState(typeof(ThrowPhone));
            Content.AddEntityState(typeof(PorkCharge));
            Content.AddEntityState(typeof(ThrowForwardPhone));
            Content.AddEntityState(typeof(ForwardCallTeleport));
            Content.AddEntityState(typeof(AnswerCall));
            Content.AddEntityState(typeof(AnswerCallScepter));
        }

        // armadura extra enquanto a carga está ativa
        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Called by RecalculateStatsAPI for every body whose stats are recalculated; only
            // bodies holding the charge buff get the configured flat armor added.
            if (sender.HasBuff(chargeArmorBuff))
            {
                args.armorAdd += JohnPorkConfig.chargeArmor.Value;
            }
        }
    }
}
