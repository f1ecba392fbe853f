/*
 * Builds game definitions as ScriptableObjects and adds them, together with the prefabs, skill
 * defs, skill families and state types passed in, to one shared static ContentPack. Nothing here
 * registers anything with the game. ContentPacks copies this pack while the game loads content, so
 * every add must happen before that copy, and anything added afterwards is not seen. Each item is
 * wrapped in a one-element array because the pack's collections are added to by array.
 */
using System;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Creates the plug-in's content and collects it for <see cref="ContentPacks"/>.</summary>
    public static class Content
    {
        /// <summary>
        /// This is readonly, so the pack itself is never replaced, only filled. Every helper below
        /// writes into this same instance.
        /// </summary>
        public static readonly ContentPack contentPack = new ContentPack();

        public static void CreateSurvivor(GameObject bodyPrefab, GameObject displayPrefab, Color colour, string tokenPrefix, UnlockableDef unlockableDef, float sortPosition)
        {
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = colour;
            // The survivor is cached under the body prefab's name, so that name must already be
            // final when this runs.
            survivorDef.cachedName = bodyPrefab.name;
            // The language keys are the prefix plus a fixed suffix. For example, prefix X_ gives
            // X_NAME, X_DESCRIPTION, X_OUTRO_FLAVOR and X_OUTRO_FAILURE, so the language strings
            // must use exactly these keys.
            survivorDef.displayNameToken = tokenPrefix + "NAME";
            survivorDef.descriptionToken = tokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = tokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = tokenPrefix + "OUTRO_FAILURE";
            survivorDef.desiredSortPosition = sortPosition;
            survivorDef.unlockableDef = unlockableDef;
            contentPack.survivorDefs.Add(new[] { survivorDef });
        }

        public static void AddCharacterBodyPrefab(GameObject bodyPrefab) => contentPack.bodyPrefabs.Add(new[] { bodyPrefab });
        public static void AddMasterPrefab(GameObject masterPrefab) => contentPack.masterPrefabs.Add(new[] { masterPrefab });
        public static void AddProjectilePrefab(GameObject projectilePrefab) => contentPack.projectilePrefabs.Add(new[] { projectilePrefab });
        public static void AddSkillDef(SkillDef skillDef) => contentPack.skillDefs.Add(new[] { skillDef });
        public static void AddSkillFamily(SkillFamily skillFamily) => contentPack.skillFamilies.Add(new[] { skillFamily });
        public static void AddEntityState(Type entityState) => contentPack.entityStateTypes.Add(new[] { entityState });

        /// <summary>
        /// The def is returned after it is already in the pack, so callers can keep it and apply
        /// the buff later.
        /// </summary>
        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            contentPack.buffDefs.Add(new[] { buffDef });
            return buffDef;
        }

        /// <summary>
        /// Nothing is returned, so callers refer to the effect only through its prefab.
        /// </summary>
        public static void CreateAndAddEffectDef(GameObject effectPrefab) => contentPack.effectDefs.Add(new[] { new EffectDef(effectPrefab) });

        /// <summary>
        /// The event name is stored unchecked. The def is returned so callers can play that event
        /// through it.
        /// </summary>
        public static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef soundDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            soundDef.eventName = eventName;
            contentPack.networkSoundEventDefs.Add(new[] { soundDef });
            return soundDef;
        }

        /// <summary>
        /// The identifier becomes the cachedName. The def is returned so that a survivor or skin
        /// can be tied to it.
        /// </summary>
        public static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;
            contentPack.unlockableDefs.Add(new[] { unlockableDef });
            return unlockableDef;
        }
    }
}
