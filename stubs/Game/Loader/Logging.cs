// Stand-in for BepInEx's logging (BepInEx.Logging): a named log source writing to the console and to BepInEx/LogOutput.log.
using System.IO;

namespace BepInEx.Logging
{
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32 }

    public partial class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        /// <summary>Writes "[Level  : Source] text" to the engine's output and appends it to LogOutput.log.</summary>
        public void Log(LogLevel level, object data)
        {
            string line = $"[{level,-7}: {SourceName}] {data}";
            StandIn.Engine.output(line);
            if (Paths.BepInExRootPath != null) File.AppendAllText(Paths.LogPath, line + "\n");
        }

        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }
}
