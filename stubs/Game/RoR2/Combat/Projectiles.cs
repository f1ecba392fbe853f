// Stand-in for the game's projectiles (RoR2.Projectile): firing, flight, steering, contact, explosions, sticking, ghosts.
using UnityEngine;

namespace RoR2.Projectile;

public partial struct FireProjectileInfo
{
    public GameObject projectilePrefab, owner, target;
    public Vector3 position;
    public Quaternion rotation;
    public float damage, force, speedOverride;
    public bool crit;
}

public partial class ProjectileManager
{
    public static readonly ProjectileManager instance = new ProjectileManager();

    /// <summary>
    /// In this stub the projectile is only instantiated locally and never spawned over the network,
    /// unlike the game's manager.
    /// </summary>
    public void FireProjectile(FireProjectileInfo info)
    {
        var go = Object.Instantiate(info.projectilePrefab, info.position, info.rotation).transform;
        var controller = go.GetComponent<ProjectileController>();
        (controller.owner, controller.teamIndex) = (info.owner, TeamComponent.GetObjectTeam(info.owner));
        var damage = go.GetComponent<ProjectileDamage>();
        (damage.damage, damage.crit, damage.force) = (info.damage, info.crit, info.force);
        if (info.speedOverride > 0f) go.GetComponent<ProjectileSimple>().desiredForwardSpeed = info.speedOverride;
        if (go.TryGetComponent(out ProjectileTargetComponent target) && info.target) target.target = info.target.transform;
    }
}

public partial struct ProjectileImpactInfo
{
    public Collider collider;
    public Vector3 estimatedPointOfImpact, estimatedImpactNormal;
}

/// <summary>Told when the projectile touches the world or an enemy.</summary>
public interface IProjectileImpactBehavior
{
    void OnProjectileImpact(ProjectileImpactInfo impactInfo);
}

/// <summary>Owner, team and ghost; reports the first contact on the path of each fixed step.</summary>
public partial class ProjectileController : MonoBehaviour
{
    public GameObject owner, ghostPrefab;
    public TeamIndex teamIndex = TeamIndex.None;
    private Rigidbody rb;
    private float radius;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        radius = GetComponent<SphereCollider>().radius * transform.lossyScale.x;
    }

    private void Start()
    {
        if (ghostPrefab) Instantiate(ghostPrefab, transform.position, transform.rotation).GetComponent<ProjectileGhostController>().authorityTransform = transform;
    }

    /// <summary>
    /// This stub finds contacts itself. A linecast against the world and sphere overlaps along each
    /// fixed step stand in for the game's collision callbacks.
    /// </summary>
    private void FixedUpdate()
    {
        if (rb.isKinematic) return;
        Vector3 from = transform.position, step = rb.velocity * Time.fixedDeltaTime * 1.1f;
        float length = step.magnitude + radius;
        if (length <= radius) return;
        Vector3 dir = step.normalized;
        var info = new ProjectileImpactInfo();
        if (Physics.Linecast(from, from + dir * length, out RaycastHit hit, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
        {
            length = hit.distance;
            info = new ProjectileImpactInfo { collider = hit.collider, estimatedPointOfImpact = hit.point, estimatedImpactNormal = hit.normal };
        }
        for (float d = 0f; d <= length + 1e-4f; d += Mathf.Max(radius, 0.05f))
        {
            Vector3 p = from + dir * d;
            foreach (var box in Combat.Victims(Physics.OverlapSphere(p, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide), owner, teamIndex))
            {
                Impact(new ProjectileImpactInfo { collider = box.collider, estimatedPointOfImpact = p, estimatedImpactNormal = (p - box.transform.position).normalized });
                return;
            }
        }
        if (info.collider) Impact(info);
    }

    /// <summary>Moves to the point of contact, then tells the impact behaviours.</summary>
    private void Impact(ProjectileImpactInfo info)
    {
        transform.position = info.estimatedPointOfImpact;
        foreach (var behavior in GetComponents<IProjectileImpactBehavior>()) behavior.OnProjectileImpact(info);
    }
}

/// <summary>The visible copy of a projectile: follows it, and goes with it.</summary>
public partial class ProjectileGhostController : MonoBehaviour
{
    public Transform authorityTransform;

    private void Update()
    {
        if (!authorityTransform) Destroy(gameObject);
        else transform.SetPositionAndRotation(authorityTransform.position, authorityTransform.rotation);
    }
}

public partial class ProjectileDamage : MonoBehaviour
{
    public float damage, force;
    public bool crit;
    public DamageTypeCombo damageType;
}

/// <summary>Flies forward at desiredForwardSpeed for lifetime seconds.</summary>
public partial class ProjectileSimple : MonoBehaviour
{
    public float desiredForwardSpeed = 40f, lifetime = 5f;
    public bool updateAfterFiring;
    private float age;

    private void Start() => SetVelocity();

    private void FixedUpdate()
    {
        if (updateAfterFiring) SetVelocity();
        age += Time.fixedDeltaTime;
        if (age >= lifetime) Destroy(gameObject);
    }

    private void SetVelocity()
    {
        var rb = GetComponent<Rigidbody>();
        if (!rb.isKinematic) rb.velocity = transform.forward * desiredForwardSpeed;
    }
}

public partial class ProjectileTargetComponent : MonoBehaviour
{
    public Transform target;
}

/// <summary>Turns toward the target at rotationSpeed degrees a second.</summary>
public partial class ProjectileSteerTowardTarget : MonoBehaviour
{
    public float rotationSpeed = 90f;
    public bool yAxisOnly;

    private void FixedUpdate()
    {
        var target = GetComponent<ProjectileTargetComponent>()?.target;
        if (!target) return;
        Vector3 to = target.position - transform.position;
        if (yAxisOnly) to.y = 0f;
        if (to.sqrMagnitude < 1e-6f) return;
        transform.forward = Vector3.RotateTowards(transform.forward, to, rotationSpeed * Mathf.Deg2Rad * Time.fixedDeltaTime, 0f);
    }
}

public partial class ProjectileNetworkTransform : MonoBehaviour { }

/// <summary>Detonates as a BlastAttack with the projectile's damage, then is gone.</summary>
public partial class ProjectileExplosion : MonoBehaviour
{
    public float blastRadius, blastDamageCoefficient = 1f, blastProcCoefficient = 1f;
    public BlastAttack.FalloffModel falloffModel = BlastAttack.FalloffModel.Linear;
    public GameObject explosionEffect;
    public string explosionSoundString;
    private bool detonated;

    public void Detonate()
    {
        if (detonated) return;
        detonated = true;
        var controller = GetComponent<ProjectileController>();
        var damage = GetComponent<ProjectileDamage>();
        new BlastAttack
        {
            attacker = controller.owner, inflictor = gameObject, teamIndex = controller.teamIndex, baseDamage = damage.damage * blastDamageCoefficient,
            baseForce = damage.force, position = transform.position, radius = blastRadius, falloffModel = falloffModel,
            procCoefficient = blastProcCoefficient, crit = damage.crit, damageType = damage.damageType,
        }.Fire();
        if (explosionEffect) EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
        Util.PlaySound(explosionSoundString, gameObject);
        Destroy(gameObject);
    }
}

/// <summary>Explodes on contact (by its flags), after a timer or at the end of its lifetime.</summary>
public partial class ProjectileImpactExplosion : ProjectileExplosion, IProjectileImpactBehavior
{
    public bool impactOnWorld = true, destroyOnEnemy = true, detonateOnEnemy, destroyOnWorld, timerAfterImpact, explodeOnLifeTimeExpiration;
    public float lifetime = 5f, lifetimeAfterImpact;
    public GameObject impactEffect;
    private float age, impactAge = -1f;

    public void OnProjectileImpact(ProjectileImpactInfo info)
    {
        bool enemy = info.collider.GetComponent<HurtBox>();
        if (impactEffect) EffectManager.SimpleEffect(impactEffect, info.estimatedPointOfImpact, Quaternion.identity, true);
        if (enemy && detonateOnEnemy) Detonate();
        else if (enemy && destroyOnEnemy || !enemy && !impactOnWorld && destroyOnWorld) Destroy(gameObject);
        else if (!enemy && impactOnWorld && impactAge < 0f)
        {
            if (timerAfterImpact) impactAge = 0f;
            else Detonate();
        }
    }

    private void FixedUpdate()
    {
        age += Time.fixedDeltaTime;
        if (impactAge >= 0f && (impactAge += Time.fixedDeltaTime) >= lifetimeAfterImpact || age >= lifetime && explodeOnLifeTimeExpiration) Detonate();
        else if (age >= lifetime) Destroy(gameObject);
    }
}

/// <summary>Sticks to what it touches (following a body), facing along the normal.</summary>
public partial class ProjectileStickOnImpact : MonoBehaviour, IProjectileImpactBehavior
{
    public bool ignoreCharacters, ignoreWorld, alignNormals = true;
    public string stickSoundString;
    public ParticleSystem[] stickParticleSystem;
    public bool stuck;
    public CharacterBody stuckBody;
    private Transform stuckTransform;
    private Vector3 localPosition;
    private Quaternion localRotation;

    public void OnProjectileImpact(ProjectileImpactInfo info)
    {
        var box = info.collider.GetComponent<HurtBox>();
        if (stuck || (box ? ignoreCharacters : ignoreWorld)) return;
        var rb = GetComponent<Rigidbody>();
        (rb.velocity, rb.isKinematic, rb.useGravity) = (Vector3.zero, true, false);
        if (alignNormals && info.estimatedImpactNormal != Vector3.zero) transform.rotation = Quaternion.LookRotation(info.estimatedImpactNormal);
        (stuck, stuckBody, stuckTransform) = (true, box ? box.healthComponent.body : null, info.collider.transform);
        localPosition = stuckTransform.InverseTransformPoint(transform.position);
        localRotation = Quaternion.Inverse(stuckTransform.rotation) * transform.rotation;
        Util.PlaySound(stickSoundString, gameObject);
        foreach (var ps in stickParticleSystem) ps.Play();
    }

    private void FixedUpdate()
    {
        if (stuck && stuckTransform)
            transform.SetPositionAndRotation(stuckTransform.TransformPoint(localPosition), stuckTransform.rotation * localRotation);
    }
}
