/*
 * These static wrappers forward messages at four levels to the source set by Init. Init must run
 * first, because before it the source is null.
 */
using BepInEx.Logging;

namespace JohnPorkMod
{
    /// <summary>Writes to the plug-in's BepInEx log.</summary>
    public static class Log
    {
        private static ManualLogSource logSource;

        public static void Init(ManualLogSource source) => logSource = source;
        public static void Info(object data) => logSource.LogInfo(data);
        public static void Warning(object data) => logSource.LogWarning(data);
        public static void Error(object data) => logSource.LogError(data);
        public static void Debug(object data) => logSource.LogDebug(data);
    }
}
