// Stand-in for the game's attacks and combat helpers (RoR2): OverlapAttack, BlastAttack, layers, team filter,
// HuntressTracker, TeleportHelper, AntiGravityForce and ApplyTorqueOnStart.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public partial struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;

        public static readonly LayerIndex defaultLayer = new LayerIndex { intVal = 0 };
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 14 };
    }

    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }

    public partial class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    /// <summary>Shared bits of the attacks: the hurtboxes an attack may hit, and dealing a hit.</summary>
    internal static class Combat
    {
        /// <summary>The live hurtboxes of these colliders that this attacker and team may hit.</summary>
        public static IEnumerable<HurtBox> Victims(Collider[] colliders, GameObject attacker, TeamIndex team, AttackerFiltering filtering = AttackerFiltering.Default) =>
            colliders.Select(c => c.GetComponent<HurtBox>()).Where(h => h && h.healthComponent && h.healthComponent.alive && (h.healthComponent.gameObject == attacker
                ? filtering == AttackerFiltering.AlwaysHit || filtering == AttackerFiltering.AlwaysHitSelf
                : filtering == AttackerFiltering.AlwaysHit || TeamManager.IsTeamEnemy(team, h.teamIndex)));

        public static void Deal(DamageInfo info, HealthComponent victim)
        {
            victim.TakeDamage(info);
            GlobalEventManager.instance.OnHitEnemy(info, victim.gameObject);
            GlobalEventManager.instance.OnHitAll(info, victim.gameObject);
        }
    }

    /// <summary>A melee hit through the box volumes of a HitBoxGroup; each body is hit once per attack.</summary>
    public partial class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex;
        public float damage = 1f, procCoefficient = 1f, pushAwayForce;
        public bool isCrit;
        public HitBoxGroup hitBoxGroup;
        public Vector3 forceVector;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public Audio.NetworkSoundEventIndex impactSound = Audio.NetworkSoundEventIndex.Invalid;
        private readonly HashSet<HealthComponent> ignored = new HashSet<HealthComponent>();

        public bool Fire(List<HurtBox> hitResults = null)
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
                    hitResults?.Add(hurtBox);
                    Vector3 at = hurtBox.transform.position;
                    Vector3 away = attacker ? (at - attacker.transform.position).normalized : Vector3.zero;
                    Combat.Deal(new DamageInfo
                    {
                        attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, position = at,
                        force = forceVector + away * pushAwayForce, procCoefficient = procCoefficient,
                        damageType = damageType, damageColorIndex = damageColorIndex, procChainMask = procChainMask,
                    }, victim);
                    if (hitEffectPrefab) EffectManager.SimpleEffect(hitEffectPrefab, at, Quaternion.identity, true);
                    string sound = Audio.NetworkSoundEventCatalog.GetEventNameFromNetworkSoundEventIndex(impactSound);
                    if (!string.IsNullOrEmpty(sound)) Util.PlaySound(sound, victim.gameObject);
                }
            }
            return hitAny;
        }
    }

    /// <summary>An explosion: every enemy with a hurtbox within radius is hit once, with falloff and force.</summary>
    public partial class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }

        public partial struct Result
        {
            public int hitCount;
        }

        public GameObject attacker, inflictor;
        public TeamIndex teamIndex;
        public float baseDamage, baseForce, radius, procCoefficient = 1f;
        public Vector3 position, bonusForce;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public bool crit;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public AttackerFiltering attackerFiltering;
        public ProcChainMask procChainMask;

        public Result Fire()
        {
            var nearest = new Dictionary<HealthComponent, (HurtBox box, float distance)>();
            var found = Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
            foreach (var hurtBox in Combat.Victims(found, attacker, teamIndex, attackerFiltering))
            {
                float d = Vector3.Distance(hurtBox.collider.ClosestPoint(position), position);
                if (!nearest.TryGetValue(hurtBox.healthComponent, out var n) || d < n.distance) nearest[hurtBox.healthComponent] = (hurtBox, d);
            }
            foreach (var pair in nearest)
            {
                float d = Mathf.Min(pair.Value.distance, radius);
                float falloff = falloffModel == FalloffModel.Linear ? 1f - d / radius
                    : falloffModel == FalloffModel.SweetSpot ? (d > radius * 0.5f ? 0.25f : 1f) : 1f;
                Vector3 at = pair.Value.box.transform.position;
                Combat.Deal(new DamageInfo
                {
                    attacker = attacker, inflictor = inflictor, damage = baseDamage * falloff, crit = crit, position = at,
                    force = (at - position).normalized * (baseForce * falloff) + bonusForce, procCoefficient = procCoefficient,
                    damageType = damageType, damageColorIndex = damageColorIndex, procChainMask = procChainMask,
                }, pair.Key);
            }
            return new Result { hitCount = nearest.Count };
        }
    }

    /// <summary>Picks the enemy nearest the aim within range and angle; marks it with trackingPrefab.</summary>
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
            var input = GetComponent<InputBankTest>();
            Ray aim = input ? input.GetAimRay() : new Ray(transform.position, transform.forward);
            var boxes = CharacterBody.readOnlyInstancesList.Where(b => b && b.mainHurtBox).Select(b => b.mainHurtBox.collider).Where(c => c).ToArray();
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
        /// <summary>Moves the body so that its foot position is at footPosition.</summary>
        public static void TeleportBody(CharacterBody body, Vector3 footPosition) =>
            body.transform.position = footPosition + (body.transform.position - body.footPosition);
    }

    /// <summary>Accelerates the rigidbody by −gravity × coefficient (negative: extra weight).</summary>
    public partial class AntiGravityForce : MonoBehaviour
    {
        public Rigidbody rb;
        public float antiGravityCoefficient;

        private void FixedUpdate()
        {
            if (rb && !rb.isKinematic) rb.velocity += -Physics.gravity * (antiGravityCoefficient * Time.fixedDeltaTime);
        }
    }

    /// <summary>Spins the rigidbody once at start (randomize: each axis within ±its value).</summary>
    public partial class ApplyTorqueOnStart : MonoBehaviour
    {
        public Vector3 localTorque;
        public bool randomize;

        private void Start()
        {
            var rb = GetComponent<Rigidbody>();
            if (!rb) return;
            Vector3 t = localTorque;
            if (randomize) t = new Vector3(Random.Range(-t.x, t.x), Random.Range(-t.y, t.y), Random.Range(-t.z, t.z));
            rb.AddRelativeTorque(t);
        }
    }
}
