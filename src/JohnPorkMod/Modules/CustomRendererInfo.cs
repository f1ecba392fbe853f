using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>A renderer of the model, found by its ChildLocator name, for Prefabs.SetupCharacterModel.</summary>
    public class CustomRendererInfo
    {
        public string childName;
        // null: usa o material que o renderer já tem
        public Material material;
        public bool dontHotpoo;
        public bool ignoreOverlays;
    }
}
