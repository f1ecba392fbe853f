/*
 * Checks the mod's BepInEx settings: that the written cfg file holds every JohnPorkConfig entry
 * with its description, type and default, the description rules of the Config helpers, the
 * key-shortcut check, and that edits to the file reach stats and localized texts at the next
 * start. The last two tests install their own copy with Harness.Install, so their file changes
 * stay out of the shared game.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using UnityEngine;
using Xunit;
using Config = JohnPorkMod.Modules.Config;

namespace JohnPorkMod.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void CfgHoldsEverySettingWithDefaultAndDescription()
        {
            string cfg = File.ReadAllText(Path.Combine(Harness.Game, "BepInEx/config/com.jallerel.JohnPork.cfg"));
            // Every public static field of JohnPorkConfig is taken as a config entry; a field of
            // any other type would make the cast throw, and adding or removing a setting changes
            // the count of 52 below.
            var entries = typeof(JohnPorkConfig).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (ConfigEntryBase)f.GetValue(null)).ToList();
            Assert.Equal(52, entries.Count);
            foreach (var e in entries)
            {
                // The block mirrors what BepInEx writes for one entry up to the key, so
                // description, type name, default and key must sit on consecutive lines.
                string block = $"## {e.Description.Description}\n# Setting type: {e.SettingType.Name}\n# Default value: {ConfigValue(e.DefaultValue)}\n{e.Definition.Key} = ";
                Assert.Contains($"[{e.Definition.Section}]", cfg);
                Assert.Contains(block, cfg);
            }
            Assert.Contains("## Multiplicador de dano: 5 = 500%\n# Setting type: Single\n# Default value: 5\nDano = 5", cfg);
        }

        /// <summary>
        /// BepInEx writes booleans in lower case while bool.ToString gives True, and numbers are
        /// formatted invariantly so a default of 1.5 stays 1.5 under a culture with a decimal
        /// comma.
        /// </summary>
        private static string ConfigValue(object v) => v is bool b ? (b ? "true" : "false") : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", v);

        [Fact]
        public void ModuleConfigRules()
        {
            _ = Harness.Game;
            // An empty description falls back to the key, and the restart flag appends " (restart
            // required)" to whatever text results.
            Assert.Equal("Sem descrição", Config.BindAndOptions("Testes", "Sem descrição", 1f).Description.Description);
            Assert.Equal("Sem descrição 2 (restart required)", Config.BindAndOptions("Testes", "Sem descrição 2", 1, "", true).Description.Description);
            Assert.Equal("Texto (restart required)", Config.BindAndOptionsSlider("Testes", "Deslizante", 2f, "Texto", 0f, 5f, true).Description.Description);
            var enable = Config.CharacterEnableConfig("Testes", "John Pork");
            Assert.Equal("Enable John Pork", enable.Definition.Key);
            Assert.Equal("Set to false to disable this character and as much of its code and content as possible (restart required)", enable.Description.Description);
            Assert.True(enable.Value);
            Assert.Equal("Meu texto (restart required)", Config.CharacterEnableConfig("Testes", "Outro", "Meu texto", false).Description.Description);
        }

        [Fact]
        public void GetKeyPressedNeedsEveryModifierHeldAndTheMainKeyDown()
        {
            var plain = new KeyboardShortcut(KeyCode.F2);
            var combo = new KeyboardShortcut(KeyCode.F2, KeyCode.LeftShift, KeyCode.LeftControl);
            // Input.held and Input.down are static sets shared by every test, so the finally block
            // empties them even when an assert fails.
            try
            {
                Assert.False(Config.GetKeyPressed(plain));
                Input.held.Add(KeyCode.F2);
                Assert.False(Config.GetKeyPressed(plain));
                Input.down.Add(KeyCode.F2);
                Assert.True(Config.GetKeyPressed(plain));
                Input.held.Add(KeyCode.LeftShift);
                Assert.False(Config.GetKeyPressed(combo));
                Input.held.Add(KeyCode.LeftControl);
                Assert.True(Config.GetKeyPressed(combo));
                // With both modifiers still held, losing the down state of F2 turns the result off
                // again.
                Input.down.Clear();
                Assert.False(Config.GetKeyPressed(combo));
            }
            finally
            {
                Input.held.Clear();
                Input.down.Clear();
            }
        }

        [Fact]
        public void ValueChangedInTheFileIsUsedAtTheNextLoadAndInTheTexts()
        {
            // The extra lines raise base health to 200 and set the secondary's damage to 4, that
            // is 400%.
            string dir = Harness.Install(extraConfig: "[1. Status]\nVida base = 200\n[4. Secundária - Ligação Recebida]\nDano = 4\n");
            var o = Harness.Start(dir, "select", "console run_begin 1", "state", "token JALLEREL_JOHNPORK_SECONDARY_PHONE_DESCRIPTION",
                "console language pt-BR", "token JALLEREL_JOHNPORK_SECONDARY_PHONE_DESCRIPTION", "token JALLEREL_JOHNPORK_OUTRO_FLAVOR");
            Assert.Contains("hp 200/200", Harness.Line(o, "player"));
            var texts = o.Where(l => l.StartsWith("token ")).ToArray();
            // The same token is read before and after switching to pt-BR, so the edited damage
            // must appear in both languages.
            Assert.Contains("exploding for <style=cIsDamage>400% damage</style> in a 6m radius", texts[0]);
            Assert.Contains("causando <style=cIsDamage>400% de dano</style> num raio de 6m", texts[1]);
            Assert.Contains("a ligação finalmente atendida", texts[2]);
            Assert.Contains("Dano = 4", File.ReadAllText(Path.Combine(dir, "BepInEx/config/com.jallerel.JohnPork.cfg")));
        }
    
        [Fact]
        public void BridgeTurnedOffCreatesNothing()
        {
            string dir = Harness.Install(extraConfig: "");
            // The file is replaced by one holding only the bridge folder, so the bridge switch is
            // absent and must take its default.
            File.WriteAllText(Path.Combine(dir, "BepInEx/config/com.jallerel.JohnPork.cfg"), "[9. Dev]\nPasta da ponte = " + Path.Combine(dir, "bridge") + "\n");
            Harness.Start(dir);
            Assert.False(Directory.Exists(Path.Combine(dir, "bridge")));
            // The default false was written back into the file, and no bridge folder was made.
            Assert.Contains("Ponte de testes = false", File.ReadAllText(Path.Combine(dir, "BepInEx/config/com.jallerel.JohnPork.cfg")));
        }
    }
}
