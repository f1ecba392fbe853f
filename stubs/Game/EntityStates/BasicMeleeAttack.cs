// Stand-in for the game's melee attack state (EntityStates): BasicMeleeAttack.
using RoR2;
using RoR2.Audio;
using UnityEngine;

namespace EntityStates;

/// <summary>A swing of baseDuration / attack speed, hitting while the hitbox is active (by the mecanim parameter when set).</summary>
public partial class BasicMeleeAttack : BaseState
{
    public float baseDuration = 1f, damageCoefficient = 1f, procCoefficient = 1f, pushAwayForce, hitPauseDuration, shorthopVelocityFromHit;
    public string hitBoxGroupName, swingEffectMuzzleString, mecanimHitboxActiveParameter;
    public GameObject hitEffectPrefab, swingEffectPrefab;
    public Vector3 forceVector;
    public NetworkSoundEventDef impactSound;
    public bool scaleHitPauseDurationAndVelocityWithAttackSpeed;
    public DamageTypeCombo damageType = DamageType.Generic;

    protected float duration;
    protected Animator animator;
    protected OverlapAttack overlapAttack;
    private bool swung;
    private float hitPauseTimer;

    public override void OnEnter()
    {
        base.OnEnter();
        duration = Mathf.Max(baseDuration / attackSpeedStat, Time.fixedDeltaTime);
        animator = GetModelAnimator();
        PlayAnimation();
        var hitBoxGroup = FindHitBoxGroup(hitBoxGroupName);
        if (!hitBoxGroup) return;
        overlapAttack = new OverlapAttack
        {
            attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(), damage = damageCoefficient * damageStat,
            procCoefficient = procCoefficient, hitBoxGroup = hitBoxGroup, isCrit = RollCrit(), hitEffectPrefab = hitEffectPrefab,
            forceVector = forceVector, pushAwayForce = pushAwayForce, damageType = damageType,
            impactSound = impactSound ? impactSound.index : NetworkSoundEventIndex.Invalid,
        };
        AuthorityModifyOverlapAttack(overlapAttack);
    }

    public virtual void PlayAnimation() { }
    public virtual void AuthorityModifyOverlapAttack(OverlapAttack overlapAttack) { }

    /// <summary>A landed hit: the swing pauses, and a body in the air hops.</summary>
    public virtual void OnMeleeHitAuthority()
    {
        float scale = scaleHitPauseDurationAndVelocityWithAttackSpeed ? attackSpeedStat : 1f;
        hitPauseTimer = hitPauseDuration / scale;
        // This throws on a body without a CharacterMotor. The game's BasicMeleeAttack checks for
        // the motor first.
        var motor = characterMotor;
        if (!motor.isGrounded && shorthopVelocityFromHit > 0f) motor.velocity.y = Mathf.Max(motor.velocity.y, shorthopVelocityFromHit / Mathf.Sqrt(scale));
    }

    /// <summary>The swing's effect, as the hitbox first becomes active.</summary>
    public virtual void BeginMeleeAttackEffect()
    {
        if (!swingEffectPrefab) return;
        var muzzle = FindModelChild(swingEffectMuzzleString);
        if (!muzzle) muzzle = transform;
        EffectManager.SpawnEffect(swingEffectPrefab, new EffectData { origin = muzzle.position, rotation = muzzle.rotation }, false);
    }

    private bool HitboxActive() => !string.IsNullOrEmpty(mecanimHitboxActiveParameter) && animator
        ? animator.GetFloat(mecanimHitboxActiveParameter) > 0.5f
        : fixedAge >= duration * 0.3f && fixedAge <= duration * 0.7f;

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (hitPauseTimer > 0f)
        {
            // The swing's clock waits out the hit pause.
            hitPauseTimer -= GetDeltaTime();
            fixedAge -= GetDeltaTime();
        }
        else if (HitboxActive())
        {
            if (!swung)
            {
                swung = true;
                BeginMeleeAttackEffect();
            }
            if (overlapAttack != null && overlapAttack.Fire()) OnMeleeHitAuthority();
        }
        if (fixedAge >= duration) outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
}
