// Stand-in for R2API (the modding API library for the game): prefab clones, language tokens, modded damage types, sound banks and stat hooks.
using System;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static partial class PrefabAPI
    {
        /// <summary>
        /// registerNetwork is ignored here. R2API registers the clone for networking when the flag
        /// is true.
        /// </summary>
        public static GameObject InstantiateClone(this GameObject g, string nameToGive, bool registerNetwork = true)
        {
            var copy = StandIn.Engine.CopyPrefab(g);
            copy.name = nameToGive;
            return copy;
        }
    }

    public static partial class LanguageAPI
    {
        /// <summary>
        /// This stub stores the token for "en" only. R2API's two-argument Add stores a
        /// language-neutral value that serves every language.
        /// </summary>
        public static void Add(string key, string value) => Language.SetString("en", key, value);
        public static void Add(string key, string value, string language) => Language.SetString(language, key, value);
    }

    public static partial class DamageAPI
    {
        public enum ModdedDamageType { }

        private static int reserved;

        /// <summary>A new modded damage type: its bit in moddedDamageTypes.</summary>
        public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)reserved++;

        /// <summary>
        /// This stub allows at most 64 modded types. C# takes only the low six bits of a ulong
        /// shift count, so type 64 gets the same bit as type 0. R2API has no such limit.
        /// </summary>
        private static ulong Bit(ModdedDamageType t) => 1UL << (int)t;
        public static void AddModdedDamageType(ref DamageTypeCombo combo, ModdedDamageType t) => combo.moddedDamageTypes |= Bit(t);
        public static void AddModdedDamageType(this OverlapAttack attack, ModdedDamageType t) => attack.damageType.moddedDamageTypes |= Bit(t);
        public static void AddModdedDamageType(this BlastAttack attack, ModdedDamageType t) => attack.damageType.moddedDamageTypes |= Bit(t);
        public static bool HasModdedDamageType(this DamageInfo info, ModdedDamageType t) => (info.damageType.moddedDamageTypes & Bit(t)) != 0;
    }

    public static partial class SoundAPI
    {
        public static partial class SoundBanks
        {
            public static uint Add(string path) => StandIn.Sound.LoadBank(path);
        }
    }

    public static partial class RecalculateStatsAPI
    {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        public partial class StatHookEventArgs
        {
            public float armorAdd, baseHealthAdd, baseMoveSpeedAdd, moveSpeedMultAdd, baseDamageAdd, damageMultAdd, attackSpeedMultAdd;
        }

        /// <summary>Stand-in entry for RecalculateStats: what the hooks add.</summary>
        public static StatHookEventArgs Collect(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }
    public enum VersionStrictness { EveryoneNeedSameModVersion }

    public partial class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }
}
