// Stand-in for the game's orbs (RoR2.Orbs): Orb, OrbManager, OrbEffect.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.Orbs;

/// <summary>Travels from origin to target for duration seconds, then arrives.</summary>
public partial class Orb
{
    public Vector3 origin;
    public HurtBox target;
    public float duration;
    internal float arrivalTime;

    public float distanceToTarget => Vector3.Distance(origin, target.transform.position);
    public virtual void Begin() { }
    public virtual void OnArrival() { }
}

/// <summary>Runs orbs: Begin when added, OnArrival after their duration.</summary>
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

/// <summary>Flies to the hurtbox over genericFloat seconds, then spawns endEffect.</summary>
public partial class OrbEffect : MonoBehaviour
{
    public GameObject endEffect;
    private float age;

    private void Update()
    {
        var data = GetComponent<EffectComponent>().effectData;
        float t = (age += Time.deltaTime) / Mathf.Max(data.genericFloat, 1e-3f);
        if (data.hurtBoxReference) transform.position = Vector3.Lerp(data.origin, data.hurtBoxReference.transform.position, t);
        if (t < 1f) return;
        if (endEffect) EffectManager.SimpleEffect(endEffect, transform.position, Quaternion.identity, false);
        Destroy(gameObject);
    }
}
