using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Moves materials made with the engine's default shader to the game's shader.</summary>
    public static class Materials
    {
        private static Shader hgStandard;

        /// <summary>Swaps a "Standard" material to HGStandard, keeping its textures and colours; returns the same material.</summary>
        public static Material ConvertDefaultShaderToHopoo(Material material)
        {
            if (material.shader.name != "Standard")
            {
                return material;
            }
            if (!hgStandard)
            {
                hgStandard = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
            }

            // lê os valores antes da troca, com os nomes que o HGStandard usa
            var textures = new Dictionary<string, Texture>();
            var colors = new Dictionary<string, Color>();
            if (material.HasProperty("_MainTex")) textures["_MainTex"] = material.GetTexture("_MainTex");
            if (material.HasProperty("_BumpMap")) textures["_NormalTex"] = material.GetTexture("_BumpMap");
            if (material.HasProperty("_EmissionMap")) textures["_EmTex"] = material.GetTexture("_EmissionMap");
            if (material.HasProperty("_Color")) colors["_Color"] = material.GetColor("_Color");
            if (material.HasProperty("_EmissionColor")) colors["_EmColor"] = material.GetColor("_EmissionColor");

            material.shader = hgStandard;
            foreach (var texture in textures)
            {
                material.SetTexture(texture.Key, texture.Value);
            }
            foreach (var color in colors)
            {
                material.SetColor(color.Key, color.Value);
            }
            return material;
        }
    }
}
