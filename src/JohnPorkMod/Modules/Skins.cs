/*
 * Builds a SkinDef whose asset name and name token are both skinName. The renderer infos are
 * cloned, so replacing entries in the caller's array later does not change the skin. Unlike the
 * helpers in Content, this does not add the skin to the content pack.
 */
using RoR2;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Creates skin defs.</summary>
    public static class Skins
    {
        public static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root, UnlockableDef unlockableDef = null)
        {
            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skinName;
            skinDef.nameToken = skinName;
            skinDef.icon = skinIcon;
            skinDef.rendererInfos = (CharacterModel.RendererInfo[])rendererInfos.Clone();
            skinDef.rootObject = root;
            skinDef.unlockableDef = unlockableDef;
            return skinDef;
        }
    }
}
