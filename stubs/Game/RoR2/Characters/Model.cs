// Stand-in for the game's character models (RoR2): locators, CharacterModel, skins, hurtboxes, hitboxes, ragdoll.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2;

public partial class ModelLocator : MonoBehaviour
{
    public Transform modelTransform, modelBaseTransform;
}

public partial class ChildLocator : MonoBehaviour
{
    [Serializable]
    public partial struct NameTransformPair
    {
        public string name;
        public Transform transform;
    }

    public NameTransformPair[] transformPairs = new NameTransformPair[0];

    public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
}

/// <summary>The body's model: its renderers with their materials.</summary>
public partial class CharacterModel : MonoBehaviour
{
    [Serializable]
    public partial struct RendererInfo
    {
        public Renderer renderer;
        public Material defaultMaterial;
        public ShadowCastingMode defaultShadowCastingMode;
    }

    public CharacterBody body;
    public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    public bool autoPopulateLightInfos;

    private void Awake() => ApplyMaterials(baseRendererInfos);

    /// <summary>Puts each renderer's default material on it.</summary>
    internal static void ApplyMaterials(RendererInfo[] infos)
    {
        foreach (var info in infos)
            if (info.renderer && info.defaultMaterial) info.renderer.sharedMaterial = info.defaultMaterial;
    }
}

public partial class ModelSkinController : MonoBehaviour
{
    public SkinDef[] skins = new SkinDef[0];

    public void ApplySkin(int skinIndex)
    {
        if (skinIndex >= 0 && skinIndex < skins.Length) skins[skinIndex].Apply(gameObject);
    }
}

/// <summary>A skin: materials for the renderers, matched by name to the model's.</summary>
public partial class SkinDef : ScriptableObject
{
    public string nameToken;
    public Sprite icon;
    public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
    public GameObject rootObject;
    public UnlockableDef unlockableDef;

    public void Apply(GameObject modelObject)
    {
        var renderers = modelObject.GetComponentsInChildren<Renderer>(true);
        var infos = rendererInfos.Select(i =>
        {
            var r = i.renderer;
            // This stub matches renderers by reference, then by the first with the same name, and
            // sets only materials. The game's skins find renderers by their path under rootObject
            // and also swap meshes and toggle objects.
            i.renderer = renderers.FirstOrDefault(x => x == r) ?? (r ? renderers.FirstOrDefault(x => x.name == r.name) : null);
            return i;
        }).Where(i => i.renderer).ToArray();
        var model = modelObject.GetComponent<CharacterModel>();
        if (model) model.baseRendererInfos = infos;
        CharacterModel.ApplyMaterials(infos);
    }
}

public partial class HurtBox : MonoBehaviour
{
    public HealthComponent healthComponent;
    public HurtBoxGroup hurtBoxGroup;
    public short indexInGroup = -1;
    public bool isBullseye, isSniperTarget;

    public TeamIndex teamIndex => TeamComponent.GetObjectTeam(healthComponent.gameObject);
    public Collider collider => GetComponent<Collider>();
}

public partial class HurtBoxGroup : MonoBehaviour
{
    public HurtBox[] hurtBoxes = new HurtBox[0];
    public HurtBox mainHurtBox;
}

/// <summary>A box volume (its transform) that melee attacks hit through.</summary>
public partial class HitBox : MonoBehaviour
{
}

public partial class HitBoxGroup : MonoBehaviour
{
    public string groupName;
    public HitBox[] hitBoxes = new HitBox[0];
}

public partial class RagdollController : MonoBehaviour
{
    public Transform[] bones = new Transform[0];
    public MonoBehaviour[] componentsToDisableOnRagdoll = new MonoBehaviour[0];
}
