// Stand-in for the game's attacks (RoR2): OverlapAttack, BlastAttack, layers, HuntressTracker, TeleportHelper, AntiGravityForce.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2;

public partial struct LayerIndex
{
    public int intVal;
    public LayerMask mask => 1 << intVal;

    public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
    public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
    public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 14 };
}

/// <summary>
/// The game's enum also has AlwaysHit and AlwaysHitSelf, which this stub leaves out.
/// </summary>
public enum AttackerFiltering { Default, NeverHitSelf }

internal static class Combat
{
    /// <summary>The live hurtboxes among these on enemies of the team, not the attacker's.</summary>
    public static IEnumerable<HurtBox> Victims(IEnumerable<HurtBox> hurtBoxes, GameObject attacker, TeamIndex team) =>
        hurtBoxes.Where(h => h && h.healthComponent && h.healthComponent.alive
            && h.healthComponent.gameObject != attacker && TeamManager.IsTeamEnemy(team, h.teamIndex));

    public static IEnumerable<HurtBox> Victims(Collider[] colliders, GameObject attacker, TeamIndex team) =>
        Victims(colliders.Select(c => c.GetComponent<HurtBox>()), attacker, team);
}

/// <summary>What OverlapAttack and BlastAttack share: the attacker's side, and dealing a hit.</summary>
public abstract partial class Attack
{
    public GameObject attacker, inflictor;
    public TeamIndex teamIndex;
    public float procCoefficient = 1f;
    public DamageTypeCombo damageType;

    protected void Deal(HealthComponent victim, float damage, bool crit, Vector3 position, Vector3 force)
    {
        var info = new DamageInfo
        {
            attacker = attacker, inflictor = inflictor, damage = damage, crit = crit, position = position,
            force = force, procCoefficient = procCoefficient, damageType = damageType,
        };
        victim.TakeDamage(info);
        GlobalEventManager.instance.OnHitEnemy(info, victim.gameObject);
        GlobalEventManager.instance.OnHitAll(info, victim.gameObject);
    }
}

/// <summary>Hits through the boxes of a HitBoxGroup, each body once per attack.</summary>
public partial class OverlapAttack : Attack
{
    public GameObject hitEffectPrefab;
    public float damage = 1f, pushAwayForce;
    public bool isCrit;
    public HitBoxGroup hitBoxGroup;
    public Vector3 forceVector;
    public Audio.NetworkSoundEventIndex impactSound = Audio.NetworkSoundEventIndex.Invalid;
    private readonly HashSet<HealthComponent> ignored = new HashSet<HealthComponent>();

    /// <summary>
    /// Takes no argument here, unlike the game's Fire, which accepts an optional list that it fills
    /// with the hurtboxes it hit.
    /// </summary>
    public bool Fire()
    {
        bool hitAny = false;
        foreach (var box in hitBoxGroup.hitBoxes)
        {
            if (!box || !box.gameObject.activeInHierarchy) continue;
            var t = box.transform;
            var found = Physics.OverlapBox(t.position, t.lossyScale * 0.5f, t.rotation, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
            foreach (var hurtBox in Combat.Victims(found, attacker, teamIndex))
            {
                var victim = hurtBox.healthComponent;
                if (!ignored.Add(victim)) continue;
                hitAny = true;
                Vector3 at = hurtBox.transform.position;
                Vector3 away = (at - attacker.transform.position).normalized;
                Deal(victim, damage, isCrit, at, forceVector + away * pushAwayForce);
                if (hitEffectPrefab) EffectManager.SimpleEffect(hitEffectPrefab, at, Quaternion.identity, true);
                Util.PlaySound(Audio.NetworkSoundEventCatalog.GetEventNameFromNetworkSoundEventIndex(impactSound), victim.gameObject);
            }
        }
        return hitAny;
    }
}

/// <summary>Hits each enemy within radius once, with falloff.</summary>
public partial class BlastAttack : Attack
{
    /// <summary>
    /// The game also has a SweetSpot falloff model, which this stub lacks.
    /// </summary>
    public enum FalloffModel { None, Linear }

    public float baseDamage, baseForce, radius;
    public Vector3 position, bonusForce;
    public FalloffModel falloffModel = FalloffModel.Linear;
    public bool crit;
    public AttackerFiltering attackerFiltering; // both values keep the attacker out

    /// <summary>
    /// Returns nothing in this stub, unlike the game, whose Fire returns a result holding the hit
    /// count and the hit points.
    /// </summary>
    public void Fire()
    {
        var nearest = new Dictionary<HealthComponent, (HurtBox box, float distance)>();
        var found = Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
        foreach (var hurtBox in Combat.Victims(found, attacker, teamIndex))
        {
            float d = Vector3.Distance(hurtBox.collider.ClosestPoint(position), position);
            if (!nearest.TryGetValue(hurtBox.healthComponent, out var n) || d < n.distance) nearest[hurtBox.healthComponent] = (hurtBox, d);
        }
        foreach (var pair in nearest)
        {
            float falloff = falloffModel == FalloffModel.Linear ? 1f - Mathf.Min(pair.Value.distance, radius) / radius : 1f;
            Vector3 at = pair.Value.box.transform.position;
            Deal(pair.Key, baseDamage * falloff, crit, at, (at - position).normalized * (baseForce * falloff) + bonusForce);
        }
    }
}

/// <summary>Picks the enemy nearest the aim within range and angle, marked with trackingPrefab.</summary>
public partial class HuntressTracker : MonoBehaviour
{
    public float maxTrackingDistance = 20f, maxTrackingAngle = 20f, trackerUpdateFrequency = 10f;
    public GameObject trackingPrefab;
    private HurtBox target;
    private GameObject indicator;
    private float stopwatch;

    public HurtBox GetTrackingTarget() => target;

    private void FixedUpdate()
    {
        stopwatch += Time.fixedDeltaTime;
        if (stopwatch < 1f / trackerUpdateFrequency) return;
        stopwatch = 0f;
        Ray aim = GetComponent<InputBankTest>().GetAimRay();
        var boxes = CharacterBody.readOnlyInstancesList.Select(b => b.mainHurtBox);
        float best = maxTrackingAngle;
        target = null;
        foreach (var box in Combat.Victims(boxes, gameObject, TeamComponent.GetObjectTeam(gameObject)))
        {
            Vector3 to = box.transform.position - aim.origin;
            float angle = Vector3.Angle(aim.direction, to);
            if (to.magnitude > maxTrackingDistance || angle > best) continue;
            best = angle;
            target = box;
        }
    }

    private void Update()
    {
        if (target && trackingPrefab)
        {
            if (!indicator) indicator = Instantiate(trackingPrefab);
            indicator.transform.position = target.transform.position;
        }
        else if (indicator) Destroy(indicator);
    }

    private void OnDestroy()
    {
        if (indicator) Destroy(indicator);
    }
}

public static partial class TeleportHelper
{
    /// <summary>Puts the body's feet (its position) at footPosition.</summary>
    public static void TeleportBody(CharacterBody body, Vector3 footPosition) => body.transform.position = footPosition;
}

/// <summary>Adds −gravity × coefficient to the rigidbody (negative: extra weight).</summary>
public partial class AntiGravityForce : MonoBehaviour
{
    public Rigidbody rb;
    public float antiGravityCoefficient;

    private void FixedUpdate()
    {
        if (!rb.isKinematic) rb.velocity += -Physics.gravity * (antiGravityCoefficient * Time.fixedDeltaTime);
    }
}

/// <summary>A projectile's spin; nothing uses it here.</summary>
public partial class ApplyTorqueOnStart : MonoBehaviour
{
}
