// Stand-in for the BepInEx loader (BepInEx, BepInEx.Bootstrap): plugin attributes, paths, and the chainloader that finds plugins in dlls and starts them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public partial class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public partial class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        public string Location { get; internal set; }
        public override string ToString() => $"{Metadata.Name} {Metadata.Version}";
    }

    public static partial class Paths
    {
        public static string BepInExRootPath { get; private set; }
        public static string PluginPath { get; private set; }
        public static string ConfigPath { get; private set; }
        internal static string LogPath => Path.Combine(BepInExRootPath, "LogOutput.log");

        /// <summary>Stand-in entry: sets the game's folder.</summary>
        public static void SetGameRoot(string dir)
        {
            BepInExRootPath = Path.Combine(Path.GetFullPath(dir), "BepInEx");
            PluginPath = Path.Combine(BepInExRootPath, "plugins");
            ConfigPath = Path.Combine(BepInExRootPath, "config");
        }
    }

    public partial class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var meta = GetType().GetCustomAttribute<BepInPlugin>();
            Info = Bootstrap.Chainloader.PluginInfos[meta.GUID];
            Logger = new ManualLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), meta);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static partial class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
        private static readonly ManualLogSource log = new ManualLogSource("BepInEx");
        private static readonly List<Assembly> pluginAssemblies = new List<Assembly>();

        /// <summary>Loads the plugins in the dlls under PluginPath, dependencies first, on one live object.</summary>
        public static void Start()
        {
            Directory.CreateDirectory(Paths.PluginPath);
            File.WriteAllText(Paths.LogPath, "");
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => pluginAssemblies.FirstOrDefault(a => a.GetName().Name == new AssemblyName(e.Name).Name);
            // This marks R2API as loaded with no plugin behind it, so hard dependencies on its
            // GUID always pass. BepInEx's chainloader lists only the plugins it actually found.
            PluginInfos["com.bepis.r2api"] = new PluginInfo { Metadata = new BepInPlugin("com.bepis.r2api", "R2API", "5.0.0"), Location = typeof(Chainloader).Assembly.Location };

            var found = new Dictionary<string, (Type type, PluginInfo info, BepInDependency[] dependencies)>();
            foreach (var dll in Directory.GetFiles(Paths.PluginPath, "*.dll", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var asm = LoadAssembly(dll);
                foreach (var t in asm.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var meta = t.GetCustomAttribute<BepInPlugin>();
                    // On a duplicate GUID this stub keeps the first type in ordinal path order and
                    // says nothing. BepInEx keeps the newest version and logs that it skipped the
                    // others.
                    if (meta == null || found.ContainsKey(meta.GUID)) continue;
                    found[meta.GUID] = (t, new PluginInfo { Metadata = meta, Location = dll }, t.GetCustomAttributes<BepInDependency>().ToArray());
                }
            }
            log.LogInfo($"{found.Count} plugins to load");

            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            var visited = new HashSet<string>();
            void Visit(string guid)
            {
                if (!visited.Add(guid)) return;
                var (type, info, dependencies) = found[guid];
                foreach (var d in dependencies.Where(d => found.ContainsKey(d.DependencyGUID))) Visit(d.DependencyGUID);
                var missing = dependencies.Where(d => d.Flags == BepInDependency.DependencyFlags.HardDependency && !PluginInfos.ContainsKey(d.DependencyGUID)).ToList();
                if (missing.Count > 0)
                {
                    log.LogError($"Could not load [{info}] because it has missing dependencies: {string.Join(", ", missing.Select(d => d.DependencyGUID))}");
                    return;
                }
                log.LogInfo($"Loading [{info}]");
                PluginInfos[guid] = info;
                info.Instance = (BaseUnityPlugin)manager.AddComponent(type);
            }
            foreach (var guid in found.Keys.OrderBy(g => g, StringComparer.Ordinal).ToList()) Visit(guid);
            log.LogInfo("Chainloader startup complete");
        }

        /// <summary>One of that name already loaded (or loadable by name) is reused.</summary>
        private static Assembly LoadAssembly(string dll)
        {
            var name = AssemblyName.GetAssemblyName(dll);
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
            try
            {
                asm = asm ?? Assembly.Load(name);
            }
            catch (FileNotFoundException)
            {
                asm = Assembly.LoadFrom(dll);
            }
            pluginAssemblies.Add(asm);
            return asm;
        }
    }
}
