// Stand-in for the game's language tables (RoR2.Language) and helpers (RoR2.Util).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    /// <summary>Token → text tables per language; "en" is current by default and the fallback.</summary>
    public partial class Language
    {
        private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>
        {
            ["en"] = new Dictionary<string, string>(),
            ["pt-BR"] = new Dictionary<string, string>(),
        };

        public static string currentLanguageName { get; private set; } = "en";

        /// <summary>Stand-in entry: sets a token's text in a language (made when new).</summary>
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

        /// <summary>The token's text in that language, else in English, else the token itself.</summary>
        public static string GetString(string token, string languageName)
        {
            if (token == null) return "";
            if (tables.TryGetValue(languageName, out var t) && t.TryGetValue(token, out var s)) return s;
            return tables["en"].TryGetValue(token, out s) ? s : token;
        }

        public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
    }

    public static partial class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => StandIn.Sound.Play(soundString, gameObject);

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => QuaternionSafeLookRotation(forward, Vector3.up);
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards) =>
            forward.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(forward, upwards) : Quaternion.identity;
    }
}
