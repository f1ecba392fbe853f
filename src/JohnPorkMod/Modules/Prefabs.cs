/*
 * Makes a playable body from an imported model: it clones an existing game body and master, grafts
 * the model in, and wires up hurtboxes, renderers, the camera and entity state machines.
 * CreateBodyPrefab must run first, since the other methods read the model transform, the
 * ChildLocator and the components it leaves on the clone. State machine setup has two steps:
 * ClearEntityStateMachines empties the lists on NetworkStateMachine, CharacterDeathBehavior and
 * SetStateOnHurt, and then each added machine is appended to those lists. Bodies and masters go
 * into the shared content pack as they are made.
 */
using System;
using System.Linq;
using EntityStates;
using JohnPorkMod.Modules.Characters;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace JohnPorkMod.Modules
{
    /// <summary>Builds the body, its model, master and state machines.</summary>
    public static class Prefabs
    {
        /// <summary>Clones a game body and puts the model in place of its own.</summary>
        public static GameObject CreateBodyPrefab(GameObject model, BodyInfo bodyInfo)
        {
            // The path is the game body name plus "Body". For example, bodyNameToClone Commando
            // loads Prefabs/CharacterBodies/CommandoBody. The clone gets bodyInfo.bodyName and is
            // registered for networking.
            GameObject clone = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyInfo.bodyNameToClone + "Body"), bodyInfo.bodyName, true);

            // troca o modelo do corpo clonado pelo nosso
            ModelLocator modelLocator = clone.GetComponent<ModelLocator>();
            // The clone's original model is removed at once, so it does not remain under the model
            // base beside the new one.
            UnityEngine.Object.DestroyImmediate(modelLocator.modelTransform.gameObject);
            // Passing false keeps the model's local values instead of its world pose, and the next
            // two lines zero them so the model sits exactly on the model base.
            model.transform.SetParent(modelLocator.modelBaseTransform, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            // The new model must be published here, because SetupCharacterModel finds the model
            // through modelTransform.
            modelLocator.modelTransform = model.transform;
            CharacterBody body = clone.GetComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body._defaultCrosshairPrefab = bodyInfo.crosshair;
            body.preferredPodPrefab = bodyInfo.podPrefab;
            // cópia, para não mexer nos parâmetros do corpo original
            CameraTargetParams cameraTargetParams = clone.GetComponent<CameraTargetParams>();
            cameraTargetParams.cameraParams = UnityEngine.Object.Instantiate(cameraTargetParams.cameraParams);
            // x and y are zeroed, so the camera stays centred on the body and only its distance
            // along z comes from bodyInfo.
            cameraTargetParams.cameraParams.data.idealLocalCameraPos = new Vector3(0f, 0f, bodyInfo.cameraParamsDepth);
            // The model needs ChildLocator children named MainHurtbox and HeadHurtbox. Otherwise
            // FindChild gives AddHurtBox no transform to work on.
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            HealthComponent healthComponent = clone.GetComponent<HealthComponent>();
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            HurtBox mainHurtBox = AddHurtBox(childLocator.FindChild("MainHurtbox"), healthComponent, hurtBoxGroup, 0);
            mainHurtBox.isBullseye = true;
            HurtBox headHurtBox = AddHurtBox(childLocator.FindChild("HeadHurtbox"), healthComponent, hurtBoxGroup, 1);
            headHurtBox.isSniperTarget = true;
            // The array order must match the indexInGroup values passed above: the main hurtbox at
            // 0, the head at 1.
            hurtBoxGroup.hurtBoxes = new[] { mainHurtBox, headHurtBox };
            hurtBoxGroup.mainHurtBox = mainHurtBox;
            Content.AddCharacterBodyPrefab(clone);
            return clone;
        }

        /// <summary>
        /// Turns the given child into a hurtbox bound to the body's health and to the group. The
        /// index must equal its place in the group's hurtBoxes array.
        /// </summary>
        private static HurtBox AddHurtBox(Transform transform, HealthComponent healthComponent, HurtBoxGroup hurtBoxGroup, short index)
        {
            // camada que os ataques do jogo acertam
            transform.gameObject.layer = LayerIndex.entityPrecise.intVal;
            HurtBox hurtBox = transform.gameObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBox.indexInGroup = index;
            return hurtBox;
        }

        /// <summary>Adds (or reuses) the CharacterModel; renderers get the game's shader.</summary>
        public static CharacterModel SetupCharacterModel(GameObject bodyPrefab, CustomRendererInfo[] customInfos)
        {
            Transform model = bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            // A CharacterModel already on the model is reused, so a second call does not add a
            // duplicate.
            CharacterModel characterModel = model.GetComponent<CharacterModel>() ?? model.gameObject.AddComponent<CharacterModel>();
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            // Each entry names a ChildLocator child that carries a Renderer. Its shared material
            // is converted for the default material, and the resulting array keeps the order of
            // customInfos.
            characterModel.baseRendererInfos = customInfos.Select(info =>
            {
                Renderer renderer = childLocator.FindChild(info.childName).GetComponent<Renderer>();
                return new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = Materials.ConvertDefaultShaderToHopoo(renderer.sharedMaterial),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                };
            }).ToArray();
            // Light infos are filled automatically from the model, so none are listed here.
            characterModel.autoPopulateLightInfos = true;
            return characterModel;
        }

        public static void CloneDoppelgangerMaster(GameObject bodyPrefab, string masterName, string masterToCopy)
        {
            // The path is masterToCopy plus "MonsterMaster". For example, Merc loads
            // Prefabs/CharacterMasters/MercMonsterMaster. The clone keeps that master's setup but
            // spawns the new body.
            GameObject master = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + masterToCopy + "MonsterMaster"), masterName, true);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            Content.AddMasterPrefab(master);
        }

        /// <summary>
        /// Call this before adding machines. The three lists get new empty arrays rather than
        /// edits, so later appends start from nothing, and all three components must be on the
        /// prefab.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine esm in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                // Destroying the machines alone would leave the lists below holding destroyed
                // components, which is why they are reset.
                UnityEngine.Object.DestroyImmediate(esm);
            }
            bodyPrefab.GetComponent<NetworkStateMachine>().stateMachines = new EntityStateMachine[0];
            bodyPrefab.GetComponent<CharacterDeathBehavior>().idleStateMachine = new EntityStateMachine[0];
            bodyPrefab.GetComponent<SetStateOnHurt>().idleStateMachine = new EntityStateMachine[0];
        }

        /// <summary>The machine that death and hurt states run on.</summary>
        public static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine esm = AddStateMachine(bodyPrefab, machineName, mainStateType, initialStateType);
            // A second call makes its machine the only death and hurt target, while both machines
            // stay in the network list.
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathStateMachine = esm;
            bodyPrefab.GetComponent<SetStateOnHurt>().targetStateMachine = esm;
        }

        /// <summary>Null types mean Idle; idled on hurt and death when asked.</summary>
        public static void AddEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType, bool addToHurt, bool addToDeath)
        {
            EntityStateMachine esm = AddStateMachine(bodyPrefab, machineName, mainStateType, initialStateType);
            if (addToHurt)
            {
                SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
                // Append builds a new array each time; for example, an idle list of one machine
                // becomes two. The list must not be null, which ClearEntityStateMachines ensures
                // by setting empty arrays.
                setStateOnHurt.idleStateMachine = setStateOnHurt.idleStateMachine.Append(esm).ToArray();
            }
            if (addToDeath)
            {
                CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
                deathBehavior.idleStateMachine = deathBehavior.idleStateMachine.Append(esm).ToArray();
            }
        }

        private static EntityStateMachine AddStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine esm = bodyPrefab.AddComponent<EntityStateMachine>();
            esm.customName = machineName;
            esm.mainStateType = new SerializableEntityStateType(mainStateType ?? typeof(Idle));
            esm.initialStateType = new SerializableEntityStateType(initialStateType ?? typeof(Idle));
            NetworkStateMachine nsm = bodyPrefab.GetComponent<NetworkStateMachine>();
            // Every machine joins the NetworkStateMachine list, so stateMachines must already be
            // an array.
            nsm.stateMachines = nsm.stateMachines.Append(esm).ToArray();
            return esm;
        }
    }
}
