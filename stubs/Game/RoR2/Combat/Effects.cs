// Stand-in for the game's visual effects (RoR2): EffectManager, effect components and defs, camera shake emitters.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2;

public enum EffectIndex { Invalid = -1 }

public partial class EffectData
{
    public Vector3 origin;
    public Quaternion rotation = Quaternion.identity;
    public float scale = 1f, genericFloat;
    public HurtBox hurtBoxReference;

    public void SetHurtBoxReference(HurtBox hurtBox) => hurtBoxReference = hurtBox;
}

public partial class EffectComponent : MonoBehaviour
{
    public string soundName;
    public EffectData effectData;
}

public partial class EffectDef
{
    public GameObject prefab;
    public EffectIndex index = EffectIndex.Invalid;

    public EffectDef(GameObject prefab) => this.prefab = prefab;
}

public partial class VFXAttributes : MonoBehaviour
{
    /// <summary>
    /// The game's enums have more values (VFXPriority also Low and Medium, VFXIntensity also Low
    /// and High); this stub keeps one value for each.
    /// </summary>
    public enum VFXPriority { Always }
    public enum VFXIntensity { Medium }
    public VFXPriority vfxPriority;
    public VFXIntensity vfxIntensity;
}

/// <summary>An effect's particle systems with their override materials.</summary>
public partial class OmniEffect : MonoBehaviour
{
    [Serializable]
    public partial class OmniEffectElement
    {
        public ParticleSystem particleSystem;
        public Material particleSystemOverrideMaterial;
    }

    [Serializable]
    public partial class OmniEffectGroup
    {
        public OmniEffectElement[] omniEffectElements;
    }

    public OmniEffectGroup[] omniEffectGroups;
}

public static partial class EffectManager
{
    /// <summary>A live copy at data.origin, scaled, playing its sound; gone after 2 s.</summary>
    public static void SpawnEffect(GameObject prefab, EffectData data, bool transmit)
    {
        // The transmit flag is ignored in this stub, unlike the game, where true also sends the
        // effect to clients over the network.
        var fx = Object.Instantiate(prefab, data.origin, data.rotation);
        fx.transform.localScale = prefab.transform.localScale * data.scale;
        var component = fx.GetComponent<EffectComponent>();
        component.effectData = data;
        Util.PlaySound(component.soundName, fx);
        Object.Destroy(fx, 2f);
    }

    public static void SimpleEffect(GameObject prefab, Vector3 position, Quaternion rotation, bool transmit) =>
        SpawnEffect(prefab, new EffectData { origin = position, rotation = rotation }, transmit);
}

public partial struct Wave
{
    public float amplitude, frequency, cycleOffset;
}

/// <summary>A camera shake source, gone after its duration.</summary>
public partial class ShakeEmitter : MonoBehaviour
{
    public Wave wave;
    public float duration, radius;

    public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool scaleShakeRadiusWithLocalScale)
    {
        var go = new GameObject("ShakeEmitter");
        go.transform.position = position;
        var shake = go.AddComponent<ShakeEmitter>();
        (shake.wave, shake.duration, shake.radius) = (wave, duration, radius);
        Destroy(go, duration);
        return shake;
    }
}
