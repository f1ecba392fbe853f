// Stand-in for the game's language tables (RoR2.Language) and helpers (RoR2.Util).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    /// <summary>Token → text tables per language; "en" is the default and the fallback.</summary>
    public partial class Language
    {
        private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>
        {
            ["en"] = new Dictionary<string, string>(),
        };
        private static string currentLanguageName = "en";

        /// <summary>Stand-in entry: sets a token's text in a language.</summary>
        public static void SetString(string languageName, string token, string text)
        {
            if (!tables.TryGetValue(languageName, out var table)) tables[languageName] = table = new Dictionary<string, string>();
            table[token] = text;
        }

        public static void SetCurrentLanguage(string languageName)
        {
            if (!tables.ContainsKey(languageName)) throw new ArgumentException("unknown language " + languageName);
            currentLanguageName = languageName;
        }

        public static string GetString(string token) => GetString(token, currentLanguageName);

        /// <summary>The text in that language, else in English, else the token.</summary>
        public static string GetString(string token, string languageName)
        {
            if (tables.TryGetValue(languageName, out var t) && t.TryGetValue(token, out var s)) return s;
            return tables["en"].TryGetValue(token, out s) ? s : token;
        }
    }

    public static partial class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => StandIn.Sound.Play(soundString, gameObject);

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(forward) : Quaternion.identity;
    }
}
