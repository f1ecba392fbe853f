using BepInEx.Logging;

namespace JohnPorkMod
{
    /// <summary>Writes to the plug-in's BepInEx log.</summary>
    public static class Log
    {
        private static ManualLogSource logSource;

        /// <summary>Sets the log source that the other methods write to.</summary>
        public static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        /// <summary>Writes an info line.</summary>
        public static void Info(object data) => logSource.LogInfo(data);

        /// <summary>Writes a warning line.</summary>
        public static void Warning(object data) => logSource.LogWarning(data);

        /// <summary>Writes an error line.</summary>
        public static void Error(object data) => logSource.LogError(data);

        /// <summary>Writes a debug line.</summary>
        public static void Debug(object data) => logSource.LogDebug(data);
    }
}
