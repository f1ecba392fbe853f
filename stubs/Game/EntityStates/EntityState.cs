// Stand-in for the game's entity states (EntityStates): EntityState, BaseState, BaseSkillState and the plain states.
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace EntityStates;

public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

[Serializable]
public partial struct SerializableEntityStateType
{
    [SerializeField] private Type type;

    public SerializableEntityStateType(Type stateType) => type = stateType;
    public Type stateType { get => type; set => type = value; }

    public EntityState Instantiate() => type != null ? (EntityState)Activator.CreateInstance(type) : null;
}

public interface ISkillState
{
    GenericSkill activatorSkillSlot { get; set; }
}

/// <summary>A state on an EntityStateMachine; the body's parts are found on the machine's object.</summary>
public partial class EntityState
{
    public EntityStateMachine outer;
    public float fixedAge { get; protected set; }
    public float age { get; protected set; }

    protected GameObject gameObject => outer.gameObject;
    protected Transform transform => outer.transform;
    protected bool isAuthority => true;
    protected CharacterBody characterBody => GetComponent<CharacterBody>();
    protected HealthComponent healthComponent => GetComponent<HealthComponent>();
    protected SkillLocator skillLocator => GetComponent<SkillLocator>();
    protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
    protected InputBankTest inputBank => GetComponent<InputBankTest>();
    protected ModelLocator modelLocator => GetComponent<ModelLocator>();
    protected TeamComponent teamComponent => GetComponent<TeamComponent>();

    public virtual void OnEnter() { }
    public virtual void OnExit() { }
    public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
    public virtual void Update() => age += Time.deltaTime;
    public virtual void OnSerialize(NetworkWriter writer) { }
    public virtual void OnDeserialize(NetworkReader reader) { }
    public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

    protected T GetComponent<T>() where T : Component => outer.GetComponent<T>();
    protected static void Destroy(Object obj) => Object.Destroy(obj);
    protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

    protected Animator GetModelAnimator()
    {
        var model = GetModelTransform();
        return model ? model.GetComponent<Animator>() : null;
    }

    protected Transform FindModelChild(string childName)
    {
        var model = GetModelTransform();
        var locator = model ? model.GetComponent<ChildLocator>() : null;
        return locator ? locator.FindChild(childName) : null;
    }

    protected void PlayAnimation(string layerName, string stateName) => Play(layerName, stateName, null, 0f, -1f);
    protected void PlayAnimation(string layerName, string stateName, string playbackRateParam, float duration) =>
        Play(layerName, stateName, playbackRateParam, duration, -1f);
    protected void PlayCrossfade(string layerName, string stateName, float crossfadeDuration) => Play(layerName, stateName, null, 0f, crossfadeDuration);
    protected void PlayCrossfade(string layerName, string stateName, string playbackRateParam, float duration, float crossfadeDuration) =>
        Play(layerName, stateName, playbackRateParam, duration, crossfadeDuration);

    /// <summary>Plays (cross-fades when crossfade ≥ 0) the state on the model's layer; the rate parameter is set so it lasts duration.</summary>
    private void Play(string layerName, string stateName, string rateParam, float duration, float crossfade)
    {
        var animator = GetModelAnimator();
        int layer = animator ? animator.GetLayerIndex(layerName) : -1;
        if (layer < 0) return;
        if (rateParam != null) animator.SetFloat(rateParam, 1f);
        if (crossfade >= 0f) animator.CrossFadeInFixedTime(stateName, crossfade, layer);
        else animator.PlayInFixedTime(stateName, layer, 0f);
        if (rateParam == null || duration <= 0f) return;
        var info = animator.IsInTransition(layer) ? animator.GetNextAnimatorStateInfo(layer) : animator.GetCurrentAnimatorStateInfo(layer);
        animator.SetFloat(rateParam, (info.length > 0f ? info.length : 1f) / duration);
    }
}

/// <summary>A state with the body's stats as it starts.</summary>
public partial class BaseState : EntityState
{
    private static readonly System.Random critRandom = new System.Random(1);
    protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;

    public override void OnEnter()
    {
        base.OnEnter();
        var body = characterBody;
        if (!body) return;
        attackSpeedStat = body.attackSpeed;
        damageStat = body.damage;
        critStat = body.crit;
        moveSpeedStat = body.moveSpeed;
    }

    protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
    protected TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

    /// <summary>critStat percent chance, from a seeded random.</summary>
    protected bool RollCrit() => critStat > 0f && critRandom.NextDouble() * 100.0 < critStat;

    protected float GetDeltaTime() => Time.deltaTime;

    /// <summary>The body faces its aim for duration seconds (at once when snap).</summary>
    protected void StartAimMode(float duration = 2f, bool snap = false)
    {
        var direction = characterDirection;
        if (!direction) return;
        direction.aimUntil = Time.fixedTime + duration;
        if (snap && inputBank) direction.forward = inputBank.aimDirection;
    }

    protected HitBoxGroup FindHitBoxGroup(string groupName)
    {
        var model = GetModelTransform();
        return model ? model.GetComponents<HitBoxGroup>().FirstOrDefault(g => g.groupName == groupName) : null;
    }
}

public partial class BaseSkillState : BaseState, ISkillState
{
    public GenericSkill activatorSkillSlot { get; set; }
}

public partial class Uninitialized : EntityState
{
}

public partial class Idle : EntityState
{
}

/// <summary>The body's main state: moves and turns along the move input.</summary>
public partial class GenericCharacterMain : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Steer(inputBank ? inputBank.moveVector : Vector3.zero);
    }

    public override void OnExit()
    {
        Steer(Vector3.zero);
        base.OnExit();
    }

    private void Steer(Vector3 move)
    {
        if (characterMotor) characterMotor.moveDirection = move;
        if (characterDirection) characterDirection.moveVector = move;
    }
}

public partial class SpawnTeleporterState : BaseState
{
    public static float duration = 0.5f;

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= duration) outer.SetNextStateToMain();
    }
}

/// <summary>Stunned: stands still and can't act for stunDuration.</summary>
public partial class StunState : BaseState
{
    public float stunDuration = 0.35f;
    public float duration => stunDuration;

    public void ExtendStun(float seconds) => stunDuration = Mathf.Max(stunDuration, fixedAge + seconds);

    public override void OnEnter()
    {
        base.OnEnter();
        if (characterMotor) characterMotor.moveDirection = Vector3.zero;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= stunDuration) outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
}

/// <summary>Dead: stops and plays the death sound.</summary>
public partial class GenericCharacterDeath : BaseState
{
    public override void OnEnter()
    {
        base.OnEnter();
        if (characterMotor) characterMotor.moveDirection = Vector3.zero;
        var sfx = GetComponent<SfxLocator>();
        if (sfx && !string.IsNullOrEmpty(sfx.deathSound)) Util.PlaySound(sfx.deathSound, gameObject);
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
