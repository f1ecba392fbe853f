using System.IO;
using RoR2;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Loads assets; converts renderers to the game's shader.</summary>
    public static class Asset
    {
        /// <summary>From the plug-in's AssetBundles folder; null on failure (the engine logs why).</summary>
        public static AssetBundle LoadAssetBundle(string bundleName) => AssetBundle.LoadFromFile(Path.Combine(JohnPorkPlugin.PluginDir, "AssetBundles", bundleName));

        /// <summary>Inactive renderers included.</summary>
        public static void ConvertAllRenderersToHopooShader(GameObject obj)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    Materials.ConvertDefaultShaderToHopoo(material);
                }
            }
        }

        public static GameObject LoadCrosshair(string crosshairName) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
    }
}
