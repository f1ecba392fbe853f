// Stand-in for the game's entity states (EntityStates): EntityState, BaseState, BaseSkillState, the plain states.
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates;

public enum InterruptPriority { Any, Skill, PrioritySkill, Stun, Frozen, Death }

[Serializable]
public partial struct SerializableEntityStateType
{
    public Type stateType;

    public SerializableEntityStateType(Type stateType) => this.stateType = stateType;

    public EntityState Instantiate() => stateType != null ? (EntityState)Activator.CreateInstance(stateType) : null;
}

/// <summary>A state on an EntityStateMachine, whose object holds the body's parts.</summary>
public partial class EntityState
{
    public EntityStateMachine outer;
    public float fixedAge { get; protected set; }

    protected GameObject gameObject => outer.gameObject;
    protected Transform transform => outer.transform;
    /// <summary>
    /// Always true in this stub. In the game it depends on whether this side has network authority
    /// over the object.
    /// </summary>
    protected bool isAuthority => true;
    protected CharacterBody characterBody => GetComponent<CharacterBody>();
    protected HealthComponent healthComponent => GetComponent<HealthComponent>();
    protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
    protected InputBankTest inputBank => GetComponent<InputBankTest>();
    protected ModelLocator modelLocator => GetComponent<ModelLocator>();

    public virtual void OnEnter() { }
    public virtual void OnExit() { }
    public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
    public virtual void OnSerialize(NetworkWriter writer) { }
    public virtual void OnDeserialize(NetworkReader reader) { }
    public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

    protected T GetComponent<T>() where T : Component => outer.GetComponent<T>();
    /// <summary>
    /// This throws when the body has no ModelLocator. The game's GetModelTransform returns null in
    /// that case, and GetModelAnimator does the same.
    /// </summary>
    protected Transform GetModelTransform() => modelLocator.modelTransform;
    protected Animator GetModelAnimator() => GetModelTransform().GetComponent<Animator>();

    protected Transform FindModelChild(string childName)
    {
        var locator = GetModelTransform().GetComponent<ChildLocator>();
        return locator ? locator.FindChild(childName) : null;
    }

    protected void PlayAnimation(string layerName, string stateName) => Play(layerName, stateName, null, 0f, -1f);
    protected void PlayCrossfade(string layerName, string stateName, float crossfadeDuration) => Play(layerName, stateName, null, 0f, crossfadeDuration);
    protected void PlayCrossfade(string layerName, string stateName, string playbackRateParam, float duration, float crossfadeDuration) =>
        Play(layerName, stateName, playbackRateParam, duration, crossfadeDuration);

    /// <summary>Plays (cross-fades when crossfade ≥ 0) the state; the rate parameter makes it last duration.</summary>
    private void Play(string layerName, string stateName, string rateParam, float duration, float crossfade)
    {
        var animator = GetModelAnimator();
        int layer = animator.GetLayerIndex(layerName);
        if (layer < 0) return;
        if (rateParam != null) animator.SetFloat(rateParam, 1f);
        if (crossfade >= 0f) animator.CrossFadeInFixedTime(stateName, crossfade, layer);
        else animator.PlayInFixedTime(stateName, layer, 0f);
        if (rateParam == null || duration <= 0f) return;
        var info = animator.IsInTransition(layer) ? animator.GetNextAnimatorStateInfo(layer) : animator.GetCurrentAnimatorStateInfo(layer);
        animator.SetFloat(rateParam, (info.length > 0f ? info.length : 1f) / duration);
    }
}

/// <summary>A state with the body's stats at its start.</summary>
public partial class BaseState : EntityState
{
    protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;

    public override void OnEnter()
    {
        base.OnEnter();
        // This throws on an object without a CharacterBody. The game's BaseState skips reading the
        // stats in that case.
        var body = characterBody;
        (attackSpeedStat, damageStat, critStat, moveSpeedStat) = (body.attackSpeed, body.damage, body.crit, body.moveSpeed);
    }

    protected Ray GetAimRay() => inputBank.GetAimRay();
    protected TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

    protected bool RollCrit() => critStat > 0f && UnityEngine.Random.value * 100f < critStat;

    protected float GetDeltaTime() => Time.deltaTime;

    /// <summary>The body faces its aim for duration seconds (snap unused).</summary>
    protected void StartAimMode(float duration = 2f, bool snap = false) => characterDirection.aimUntil = Time.fixedTime + duration;

    protected HitBoxGroup FindHitBoxGroup(string groupName) =>
        GetModelTransform().GetComponents<HitBoxGroup>().FirstOrDefault(g => g.groupName == groupName);
}

public partial class BaseSkillState : BaseState
{
}

public partial class Idle : EntityState
{
}

/// <summary>The body's main state: moves along the move input.</summary>
public partial class GenericCharacterMain : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // This only steers. The game's main state also handles jumping, sprinting and aiming.
        Steer(inputBank.moveVector);
    }

    public override void OnExit()
    {
        Steer(Vector3.zero);
        base.OnExit();
    }

    private void Steer(Vector3 move)
    {
        characterMotor.moveDirection = move;
        characterDirection.moveVector = move;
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

/// <summary>Stunned for stunDuration (the main state stopped the body as it left).</summary>
public partial class StunState : BaseState
{
    public float stunDuration = 0.35f;

    public void ExtendStun(float seconds) => stunDuration = Mathf.Max(stunDuration, fixedAge + seconds);

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= stunDuration) outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
}

/// <summary>Dead: plays the death sound.</summary>
public partial class GenericCharacterDeath : BaseState
{
    public override void OnEnter()
    {
        base.OnEnter();
        var sfx = GetComponent<SfxLocator>();
        // Here the death state only plays the sound. The game's death state also handles the model
        // and removes the body.
        if (sfx) Util.PlaySound(sfx.deathSound, gameObject);
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
