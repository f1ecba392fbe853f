using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Creates the plug-in's content and collects it for <see cref="ContentPacks"/>.</summary>
    public static class Content
    {
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>();
        public static readonly List<GameObject> masterPrefabs = new List<GameObject>();
        public static readonly List<GameObject> projectilePrefabs = new List<GameObject>();
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static readonly List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<Type> entityStates = new List<Type>();
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();
        public static readonly List<EffectDef> effectDefs = new List<EffectDef>();
        public static readonly List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        /// <summary>Creates a survivor for the body and display, with tokens from the prefix.</summary>
        public static void CreateSurvivor(GameObject bodyPrefab, GameObject displayPrefab, Color colour, string tokenPrefix, UnlockableDef unlockableDef, float sortPosition)
        {
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = colour;
            survivorDef.cachedName = bodyPrefab.name;
            survivorDef.displayNameToken = tokenPrefix + "NAME";
            survivorDef.descriptionToken = tokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = tokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = tokenPrefix + "OUTRO_FAILURE";
            survivorDef.desiredSortPosition = sortPosition;
            survivorDef.unlockableDef = unlockableDef;
            survivorDefs.Add(survivorDef);
        }

        /// <summary>Adds a character body prefab.</summary>
        public static void AddCharacterBodyPrefab(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);

        /// <summary>Adds a character master prefab.</summary>
        public static void AddMasterPrefab(GameObject masterPrefab) => masterPrefabs.Add(masterPrefab);

        /// <summary>Adds a projectile prefab.</summary>
        public static void AddProjectilePrefab(GameObject projectilePrefab) => projectilePrefabs.Add(projectilePrefab);

        /// <summary>Adds a skill def.</summary>
        public static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);

        /// <summary>Adds a skill family.</summary>
        public static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);

        /// <summary>Adds an entity state type.</summary>
        public static void AddEntityState(Type entityState) => entityStates.Add(entityState);

        /// <summary>Creates and adds a buff.</summary>
        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDefs.Add(buffDef);
            return buffDef;
        }

        /// <summary>Creates and adds an effect def for the prefab.</summary>
        public static void CreateAndAddEffectDef(GameObject effectPrefab) => effectDefs.Add(new EffectDef(effectPrefab));

        /// <summary>Creates and adds a networked sound event for the Wwise event name.</summary>
        public static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef soundDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            soundDef.eventName = eventName;
            networkSoundEventDefs.Add(soundDef);
            return soundDef;
        }

        /// <summary>Creates and adds an unlockable.</summary>
        public static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;
            unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }
    }
}
