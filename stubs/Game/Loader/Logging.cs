// Stand-in for BepInEx's logging (BepInEx.Logging): a named log source writing to the console and to BepInEx/LogOutput.log.
using System.IO;

namespace BepInEx.Logging
{
    public partial class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        /// <summary>Writes "[Level  : Source] text" to the output and LogOutput.log.</summary>
        private void Log(string level, object data)
        {
            string line = $"[{level,-7}: {sourceName}] {data}";
            StandIn.Engine.output(line);
            if (Paths.BepInExRootPath != null) File.AppendAllText(Paths.LogPath, line + "\n");
        }

        public void LogError(object data) => Log("Error", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogDebug(object data) => Log("Debug", data);
    }
}
