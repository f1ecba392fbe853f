using System.IO;
using RoR2;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Loads asset bundles and game assets, and converts renderers to the game's shader.</summary>
    public static class Asset
    {
        /// <summary>Loads a bundle from the plug-in's AssetBundles folder; null when it fails.</summary>
        public static AssetBundle LoadAssetBundle(string bundleName)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(JohnPorkPlugin.PluginDir, "AssetBundles", bundleName));
            if (!bundle)
            {
                Log.Error("falha ao carregar o AssetBundle " + bundleName);
            }
            return bundle;
        }

        /// <summary>Converts every material of every renderer under obj, inactive ones included.</summary>
        public static void ConvertAllRenderersToHopooShader(GameObject obj)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    // espaço de material vazio no renderer
                    if (material)
                    {
                        Materials.ConvertDefaultShaderToHopoo(material);
                    }
                }
            }
        }

        /// <summary>Loads one of the game's crosshairs by name.</summary>
        public static GameObject LoadCrosshair(string crosshairName) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
    }
}
