/*
 * Registers the plugin with BepInEx, with a hard dependency on R2API, a soft one on
 * AncientScepter, and a network rule that every player runs the same mod version; Awake then sets
 * up logging, language, the survivor and content packs in that order.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.Skills;
using R2API;
using R2API.Utils;
using AncientScepter;
using JohnPorkMod.Survivors.JohnPork;
using JohnPorkMod.Modules;

namespace JohnPorkMod
{
    [BepInDependency("com.bepis.r2api")]
    [BepInDependency("com.DestroyedClone.AncientScepter", BepInDependency.DependencyFlags.SoftDependency)]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class JohnPorkPlugin : BaseUnityPlugin
    {
        

        public const string MODUID = "com.jallerel.JohnPork";
        public const string MODNAME = "JohnPork";
        public const string MODVERSION = "1.0.0";
        public const string DEVELOPER_PREFIX = "JALLEREL";

        public static JohnPorkPlugin instance;


        public static string PluginDir
        {
            get
            {
                // Resolves to the folder holding the plugin's own assembly; reading it before
                // Awake sets instance throws a NullReferenceException.
                return System.IO.Path.GetDirectoryName(instance.Info.Location);
            }
        }

        private void Awake()
        {
           

            // Assigned before the initializers run so that PluginDir and instance can already be
            // used from them.
            instance = this;

            Log.Init(Logger);
            Modules.Language.Init();
            new JohnPorkSurvivor().Initialize();
            new ContentPacks().Initialize();
        }
    }
}
