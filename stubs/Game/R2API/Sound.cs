// Stand-in for the game's sound engine (Wwise): banks are text files listing their events; playing an event answers a playing id.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static partial class Sound
    {
        /// <summary>Loaded events, first the game's own bank.</summary>
        private static readonly HashSet<string> events = new HashSet<string>
        {
            "Play_merc_R_end", "Play_merc_shift_start", "Play_merc_sword_swing", "Play_merc_m1_hard_swing", "Play_merc_sword_impact",
            "Play_commando_M2_grenade_throw", "Play_commando_M2_grenade_explo", "Play_huntress_shift_mini_blink",
        };
        private static uint nextPlayingId;

        /// <summary>Loads a bank file (one event a line, '#' comments); its id is its name's hash.</summary>
        public static uint LoadBank(string path)
        {
            events.UnionWith(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")));
            return Hash(Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>A new playing id, or 0 when no loaded bank has the event.</summary>
        public static uint Play(string eventName, GameObject go) => eventName != null && events.Contains(eventName) ? ++nextPlayingId : 0;

        /// <summary>32-bit FNV-1 of the lower-case name, as the engine's.</summary>
        private static uint Hash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name.ToLowerInvariant())
                h = (h * 16777619) ^ (byte)c;
            return h;
        }
    }
}
