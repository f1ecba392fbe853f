/*
 * Binds this mod's settings into the plugin's BepInEx config file and reads keyboard shortcuts.
 * The enable toggle and slider helpers all lead to one overload, which fills in a missing
 * description, adds a restart note when asked, and binds the entry through MyConfig. MyConfig is
 * taken from JohnPorkPlugin.instance, so that instance must already be set when Config is first
 * used.
 */
using BepInEx;
using BepInEx.Configuration;
using JohnPorkMod.Survivors.JohnPork;
using System.Runtime.CompilerServices;
using UnityEngine;
namespace JohnPorkMod.Modules
{
	public static class Config
	{
		public static ConfigEntry<bool> CharacterEnableConfig(string section, string characterName, string description = "", bool enabledByDefault = true)
		{
			// A missing description is replaced with the generic disable text.
			if (string.IsNullOrEmpty(description))
			{
				description = "Set to false to disable this character and as much of its code and content as possible";
			}

			// The key is built from the name, so "Pork" becomes "Enable Pork", and the description
			// always gets the restart note.
			return BindAndOptions<bool>(section, "Enable " + characterName, enabledByDefault, description, true);
		}

		public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description = "", bool restartRequired = false)
		{
			return BindAndOptions<T>(section, name, defaultValue, 0, 20, description, restartRequired);
		}

		public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, float min, float max, string description = "", bool restartRequired = false)
		{
			// With no description, the entry's own name is used as its description.
			if (string.IsNullOrEmpty(description))
			{
				description = name;
			}
			if (restartRequired)
			{
				description += " (restart required)";
			}

			return MyConfig.Bind<T>(section, name, defaultValue, description);
		}

		public static ConfigEntry<float> BindAndOptionsSlider(string section, string name, float defaultValue, string description, float min = 0f, float max = 20f, bool restartRequired = false)
		{
			return BindAndOptions<float>(section, name, defaultValue, min, max, description, restartRequired);
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		private static void TryRegisterOption<T>(ConfigEntry<T> entry, float min, float max, bool restartRequired)
		{
		}

		/// <summary>
		/// Every modifier has to be held down, and the main key counts only on the frame it goes
		/// down. With no modifiers, only the main key is checked.
		/// </summary>
		public static bool GetKeyPressed(KeyboardShortcut entry)
		{
			foreach (var item in entry.Modifiers)
			{
				if (!Input.GetKey(item))
				{
					return false;
				}
			}
			return Input.GetKeyDown(entry.MainKey);
		}

		public static ConfigFile MyConfig = JohnPorkPlugin.instance.Config;
	}
}
