// Stand-in for the game's visual effects and orbs (RoR2, RoR2.Orbs): EffectManager, effect components and defs,
// camera shake emitters, and orbs that travel to a target and arrive after their duration.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum EffectIndex { Invalid = -1 }

    public partial class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f, genericFloat;
        public Color color = Color.white;
        public HurtBox hurtBoxReference;
        public GameObject networkedObjectReference;

        public void SetHurtBoxReference(HurtBox hurtBox) => hurtBoxReference = hurtBox;
        public void SetNetworkedObjectReference(GameObject go) => networkedObjectReference = go;
        public EffectData Clone() => (EffectData)MemberwiseClone();
    }

    public partial class EffectComponent : MonoBehaviour
    {
        public string soundName;
        public EffectData effectData;
    }

    public partial class EffectDef
    {
        public GameObject prefab;
        public string prefabName;
        public EffectIndex index = EffectIndex.Invalid;

        public EffectDef(GameObject prefab) => (this.prefab, prefabName) = (prefab, prefab ? prefab.name : null);
    }

    public partial class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Medium, Always }
        public enum VFXIntensity { Low, Medium, High }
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
        /// <summary>Seconds an effect lives before it is destroyed.</summary>
        public const float lifetime = 2f;

        /// <summary>A live copy at data.origin, scaled by data.scale, playing its sound.</summary>
        public static void SpawnEffect(GameObject prefab, EffectData data, bool transmit)
        {
            if (!prefab) return;
            var fx = Object.Instantiate(prefab, data.origin, data.rotation);
            fx.transform.localScale = prefab.transform.localScale * data.scale;
            var component = fx.GetComponent<EffectComponent>();
            if (component)
            {
                component.effectData = data.Clone();
                if (!string.IsNullOrEmpty(component.soundName)) Util.PlaySound(component.soundName, fx);
            }
            Object.Destroy(fx, lifetime);
        }

        public static void SimpleEffect(GameObject prefab, Vector3 position, Quaternion rotation, bool transmit) =>
            SpawnEffect(prefab, new EffectData { origin = position, rotation = rotation }, transmit);
    }

    public partial struct Wave
    {
        public float amplitude, frequency, cycleOffset;
    }

    /// <summary>A camera shake source in the scene; it destroys itself after its duration.</summary>
    public partial class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration, radius;
        public bool scaleShakeRadiusWithLocalScale;

        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool scaleShakeRadiusWithLocalScale)
        {
            var go = new GameObject("ShakeEmitter");
            go.transform.position = position;
            var shake = go.AddComponent<ShakeEmitter>();
            (shake.wave, shake.duration, shake.radius, shake.scaleShakeRadiusWithLocalScale) = (wave, duration, radius, scaleShakeRadiusWithLocalScale);
            Destroy(go, duration);
            return shake;
        }
    }
}

namespace RoR2.Orbs
{
    /// <summary>Something that travels from origin to target for duration seconds, then arrives.</summary>
    public partial class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        internal float arrivalTime;

        public float distanceToTarget => target ? Vector3.Distance(origin, target.transform.position) : 0f;
        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    /// <summary>Runs orbs: Begin when added, OnArrival once their duration has passed (in fixed steps).</summary>
    public partial class OrbManager : MonoBehaviour
    {
        private static OrbManager live;
        private readonly List<Orb> orbs = new List<Orb>();

        public static OrbManager instance => live ? live : live = new GameObject("OrbManager").AddComponent<OrbManager>();

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orb.arrivalTime = Time.fixedTime + orb.duration;
            orbs.Add(orb);
        }

        private void FixedUpdate()
        {
            foreach (var orb in orbs.FindAll(o => o.arrivalTime <= Time.fixedTime))
            {
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }

    /// <summary>An orb's visual: flies to the hurtbox over genericFloat seconds, then spawns endEffect.</summary>
    public partial class OrbEffect : MonoBehaviour
    {
        public GameObject endEffect;
        private float age;

        private void Update()
        {
            var data = GetComponent<EffectComponent>()?.effectData;
            if (data == null || !enabled) return;
            float t = (age += Time.deltaTime) / Mathf.Max(data.genericFloat, 1e-3f);
            if (data.hurtBoxReference) transform.position = Vector3.Lerp(data.origin, data.hurtBoxReference.transform.position, t);
            if (t < 1f) return;
            if (endEffect) EffectManager.SimpleEffect(endEffect, transform.position, Quaternion.identity, false);
            enabled = false;
            Destroy(gameObject);
        }
    }
}
