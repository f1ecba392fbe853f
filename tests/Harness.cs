// Test harness: installs the plug-in into a game folder as a user would, boots the game stand-in in this
// process (once) or as its own start program, and drives DevBridge through cmd.txt and out.txt.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JohnPorkMod.Tests
{
    public static class Harness
    {
        public static readonly string Bin = AppContext.BaseDirectory;
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Bin, "../../../.."));
        private static string game;

        /// <summary>Makes a game folder with the plug-in (and, if asked, the scepter mod) installed and the bridge on.</summary>
        public static string Install(bool bundle = true, bool scepter = false, string extraConfig = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "jp-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string plugin = Path.Combine(dir, "BepInEx/plugins/JohnPork");
            Directory.CreateDirectory(plugin);
            File.Copy(Path.Combine(Bin, "JohnPorkMod.dll"), Path.Combine(plugin, "JohnPorkMod.dll"));
            foreach (var d in new[] { "Assets", "AssetBundles", "SoundBanks" })
                foreach (var f in Directory.GetFiles(Path.Combine(Bin, d), "*", SearchOption.AllDirectories))
                {
                    string to = Path.Combine(plugin, Path.GetRelativePath(Bin, f));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(f, to);
                }
            if (!bundle) File.Delete(Path.Combine(plugin, "AssetBundles/johnporkbundle"));
            if (scepter)
            {
                Directory.CreateDirectory(Path.Combine(dir, "BepInEx/plugins/AncientScepter"));
                File.Copy(Built("stubs/Scepter", "netstandard2.1", "AncientScepter.dll"), Path.Combine(dir, "BepInEx/plugins/AncientScepter/AncientScepter.dll"));
            }
            Directory.CreateDirectory(Path.Combine(dir, "BepInEx/config"));
            File.WriteAllText(Path.Combine(dir, "BepInEx/config/com.jallerel.JohnPork.cfg"),
                "[9. Dev]\nPonte de testes = true\nPasta da ponte = " + Path.Combine(dir, "bridge") + "\n" + extraConfig);
            return dir;
        }

        private static string Built(string project, string tfm, string file)
        {
            string config = Path.GetFileName(Path.GetDirectoryName(Bin.TrimEnd('/')));
            return Path.Combine(Repo, project, "bin", config, tfm, file);
        }

        /// <summary>The game of this test process: booted once, with the plug-in, its bundle and the scepter mod installed.</summary>
        public static string Game
        {
            get
            {
                if (game == null)
                {
                    game = Install(scepter: true);
                    StandIn.Game.Boot(game);
                    Bridge("waitready");
                }
                return game;
            }
        }

        public static RoR2.CharacterBody Player => RoR2.NetworkUser.readOnlyLocalPlayersList[0].master.GetBody();

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) StandIn.Game.Frame(1f / 60f);
        }

        public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60f));

        /// <summary>Runs bridge commands in the in-process game, stepping frames until each has answered.</summary>
        public static string[] Bridge(params string[] commands)
        {
            string dir = Path.Combine(game ?? Game, "bridge");
            return Drive(dir, commands, () => Frames(5));
        }

        /// <summary>Starts the game's own start program on a game folder, runs bridge commands (none: waits for the
        /// loader to finish), and stops it.</summary>
        public static string[] Start(string dir, params string[] commands)
        {
            var p = Process.Start(new ProcessStartInfo("dotnet", $"\"{Built("stubs/Start", "net10.0", "Start.dll")}\" \"{dir}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            try
            {
                if (commands.Length > 0) return Drive(Path.Combine(dir, "bridge"), commands.Prepend("waitready").ToArray(), () => Thread.Sleep(100));
                string log = Path.Combine(dir, "BepInEx/LogOutput.log");
                while (!File.Exists(log) || !File.ReadAllText(log).Contains("Chainloader startup complete")) Thread.Sleep(100);
                return new string[0];
            }
            finally
            {
                p.Kill(true);
                p.WaitForExit();
            }
        }

        /// <summary>Writes cmd.txt and waits for out.txt to hold the answer of a closing token command.</summary>
        private static string[] Drive(string dir, string[] commands, Action wait)
        {
            string outPath = Path.Combine(dir, "out.txt");
            int seen = File.Exists(outPath) ? File.ReadAllLines(outPath).Length : 0;
            string marker = "token END" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "cmd.txt"), commands.Append(marker));
            var until = DateTime.Now.AddSeconds(240);
            while (DateTime.Now < until)
            {
                wait();
                var lines = File.Exists(outPath) ? File.ReadAllLines(outPath) : new string[0];
                if (lines.Any(l => l.Contains(marker.Substring(6) + " = ")))
                    return lines.Skip(seen).Select(l => l.Substring(l.IndexOf(']') + 2)).Where(l => !l.Contains(marker.Substring(6))).ToArray();
            }
            throw new TimeoutException("a ponte não respondeu: " + string.Join(" | ", commands));
        }

        /// <summary>Each state answer: the player's line, then one line per living enemy.</summary>
        public static string[][] States(string[] lines)
        {
            var all = lines.Select((l, i) => (l, i)).Where(x => x.l.StartsWith("player ")).Select(x => x.i).ToArray();
            return all.Select(i => lines.Skip(i).TakeWhile((l, j) => j == 0 || l.StartsWith("  ")).ToArray()).ToArray();
        }

        /// <summary>The first answer line that starts with prefix.</summary>
        public static string Line(string[] lines, string prefix) => lines.First(l => l.StartsWith(prefix));
    }
}
