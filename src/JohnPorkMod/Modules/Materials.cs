using RoR2;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    public static class Materials
    {
        /// <summary>Swaps a "Standard" material to HGStandard in place, keeping its values.</summary>
        public static Material ConvertDefaultShaderToHopoo(Material material)
        {
            if (material.shader.name != "Standard")
            {
                return material;
            }
            // a cor e a textura principal têm o mesmo nome nos dois shaders; estes três mudam de nome
            Texture normalTexture = material.GetTexture("_BumpMap");
            Texture emissionTexture = material.GetTexture("_EmissionMap");
            Color emissionColor = material.GetColor("_EmissionColor");
            material.shader = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
            material.SetTexture("_NormalTex", normalTexture);
            material.SetTexture("_EmTex", emissionTexture);
            material.SetColor("_EmColor", emissionColor);
            return material;
        }
    }
}
