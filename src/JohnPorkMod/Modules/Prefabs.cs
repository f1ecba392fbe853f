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
    /// <summary>Builds the body, its character model, master and entity state machines.</summary>
    public static class Prefabs
    {
        /// <summary>Clones a game body, swaps its model for the given one and sets it up from bodyInfo.</summary>
        public static GameObject CreateBodyPrefab(GameObject model, BodyInfo bodyInfo)
        {
            GameObject clone = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyInfo.bodyNameToClone + "Body"), bodyInfo.bodyName, true);

            // troca o modelo do corpo clonado pelo nosso
            ModelLocator modelLocator = clone.GetComponent<ModelLocator>();
            UnityEngine.Object.DestroyImmediate(modelLocator.modelTransform.gameObject);
            Transform modelBase = clone.transform.Find("ModelBase") ?? clone.transform;
            model.transform.SetParent(modelBase, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            modelLocator.modelTransform = model.transform;
            modelLocator.modelBaseTransform = modelBase;

            CharacterBody body = clone.GetComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body._defaultCrosshairPrefab = bodyInfo.crosshair;
            body.preferredPodPrefab = bodyInfo.podPrefab;

            // cópia dos parâmetros de câmera, para não mexer nos do corpo original
            CameraTargetParams cameraTargetParams = clone.GetComponent<CameraTargetParams>();
            cameraTargetParams.cameraParams = UnityEngine.Object.Instantiate(cameraTargetParams.cameraParams);
            cameraTargetParams.cameraParams.data.idealLocalCameraPos = new Vector3(0f, 0f, bodyInfo.cameraParamsDepth);

            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            HealthComponent healthComponent = clone.GetComponent<HealthComponent>();
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            HurtBox mainHurtBox = AddHurtBox(childLocator.FindChild("MainHurtbox"), healthComponent, hurtBoxGroup, 0);
            mainHurtBox.isBullseye = true;
            HurtBox headHurtBox = AddHurtBox(childLocator.FindChild("HeadHurtbox"), healthComponent, hurtBoxGroup, 1);
            headHurtBox.isSniperTarget = true;
            hurtBoxGroup.hurtBoxes = new[] { mainHurtBox, headHurtBox };
            hurtBoxGroup.mainHurtBox = mainHurtBox;

            Content.AddCharacterBodyPrefab(clone);
            return clone;
        }

        private static HurtBox AddHurtBox(Transform transform, HealthComponent healthComponent, HurtBoxGroup hurtBoxGroup, short index)
        {
            if (!transform.GetComponent<Collider>())
            {
                transform.gameObject.AddComponent<CapsuleCollider>();
            }
            // camada que os ataques do jogo acertam
            transform.gameObject.layer = LayerIndex.entityPrecise.intVal;
            HurtBox hurtBox = transform.gameObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBox.indexInGroup = index;
            return hurtBox;
        }

        /// <summary>Adds (or reuses) the CharacterModel on the body's model, with the given renderers.</summary>
        public static CharacterModel SetupCharacterModel(GameObject bodyPrefab, CustomRendererInfo[] customInfos)
        {
            Transform model = bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            CharacterModel characterModel = model.GetComponent<CharacterModel>() ?? model.gameObject.AddComponent<CharacterModel>();
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();

            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            characterModel.baseRendererInfos = customInfos.Select(info =>
            {
                Renderer renderer = childLocator.FindChild(info.childName).GetComponent<Renderer>();
                Material material = info.material ?? renderer.sharedMaterial;
                if (!info.dontHotpoo)
                {
                    material = Materials.ConvertDefaultShaderToHopoo(material);
                }
                return new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = info.ignoreOverlays,
                };
            }).ToArray();
            characterModel.autoPopulateLightInfos = true;
            return characterModel;
        }

        /// <summary>Clones a game monster master as the AI master for the body.</summary>
        public static void CloneDopplegangerMaster(GameObject bodyPrefab, string masterName, string masterToCopy)
        {
            GameObject master = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + masterToCopy + "MonsterMaster"), masterName, true);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            Content.AddMasterPrefab(master);
        }

        /// <summary>Removes every entity state machine of the body and the references to them.</summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine esm in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                UnityEngine.Object.DestroyImmediate(esm);
            }
            foreach (NetworkStateMachine nsm in bodyPrefab.GetComponents<NetworkStateMachine>())
            {
                UnityEngine.Object.DestroyImmediate(nsm);
            }
            bodyPrefab.GetComponent<CharacterDeathBehavior>().idleStateMachine = new EntityStateMachine[0];
            bodyPrefab.GetComponent<SetStateOnHurt>().idleStateMachine = new EntityStateMachine[0];
        }

        /// <summary>Adds the body's main state machine, the one that death and hurt states run on.</summary>
        public static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initalStateType)
        {
            EntityStateMachine esm = AddStateMachine(bodyPrefab, machineName, mainStateType, initalStateType);
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathStateMachine = esm;
            bodyPrefab.GetComponent<SetStateOnHurt>().targetStateMachine = esm;
        }

        /// <summary>Adds a state machine; null types mean Idle. It is idled on hurt and death when asked.</summary>
        public static void AddEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initalStateType, bool addToHurt, bool addToDeath)
        {
            EntityStateMachine esm = AddStateMachine(bodyPrefab, machineName, mainStateType, initalStateType);
            if (addToHurt)
            {
                SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
                setStateOnHurt.idleStateMachine = Append(setStateOnHurt.idleStateMachine, esm);
            }
            if (addToDeath)
            {
                CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
                deathBehavior.idleStateMachine = Append(deathBehavior.idleStateMachine, esm);
            }
        }

        private static EntityStateMachine AddStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initalStateType)
        {
            EntityStateMachine esm = bodyPrefab.AddComponent<EntityStateMachine>();
            esm.customName = machineName;
            esm.mainStateType = new SerializableEntityStateType(mainStateType ?? typeof(Idle));
            esm.initialStateType = new SerializableEntityStateType(initalStateType ?? typeof(Idle));

            // a sincronização em rede foi removida junto com as máquinas antigas
            NetworkStateMachine nsm = bodyPrefab.GetComponent<NetworkStateMachine>() ?? bodyPrefab.AddComponent<NetworkStateMachine>();
            nsm.stateMachines = Append(nsm.stateMachines, esm);
            return esm;
        }

        private static T[] Append<T>(T[] array, T item) => (array ?? new T[0]).Concat(new[] { item }).ToArray();
    }
}
