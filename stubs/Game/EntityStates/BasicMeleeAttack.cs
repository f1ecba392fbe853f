// Stand-in for the game's melee attack state (EntityStates): BasicMeleeAttack.
using System.Collections.Generic;
using RoR2;
using RoR2.Audio;
using UnityEngine;

namespace EntityStates;

/// <summary>A swing that lasts baseDuration / attack speed and hits through a hitbox group while the hitbox is active:
/// the mecanim parameter when one is set, else the middle of the swing.</summary>
public partial class BasicMeleeAttack : BaseState
{
    public float baseDuration = 1f, damageCoefficient = 1f, procCoefficient = 1f, pushAwayForce, hitPauseDuration, shorthopVelocityFromHit;
    public string hitBoxGroupName, swingEffectMuzzleString, mecanimHitboxActiveParameter, beginStateSoundString, beginSwingSoundString;
    public GameObject hitEffectPrefab, swingEffectPrefab;
    public Vector3 forceVector;
    public NetworkSoundEventDef impactSound;
    public bool forceForwardVelocity, scaleHitPauseDurationAndVelocityWithAttackSpeed;
    public DamageTypeCombo damageType = DamageType.Generic;

    protected float duration;
    protected Animator animator;
    protected HitBoxGroup hitBoxGroup;
    protected RoR2.OverlapAttack OverlapAttack;
    protected readonly List<HurtBox> hitResults = new List<HurtBox>();
    private bool swung;
    private float hitPauseTimer;

    public override void OnEnter()
    {
        base.OnEnter();
        duration = Mathf.Max(baseDuration / attackSpeedStat, Time.fixedDeltaTime);
        animator = GetModelAnimator();
        if (!string.IsNullOrEmpty(beginStateSoundString)) Util.PlaySound(beginStateSoundString, gameObject);
        PlayAnimation();
        hitBoxGroup = FindHitBoxGroup(hitBoxGroupName);
        if (!hitBoxGroup) return;
        OverlapAttack = new RoR2.OverlapAttack
        {
            attacker = gameObject,
            inflictor = gameObject,
            teamIndex = GetTeam(),
            damage = damageCoefficient * damageStat,
            procCoefficient = procCoefficient,
            hitBoxGroup = hitBoxGroup,
            isCrit = RollCrit(),
            hitEffectPrefab = hitEffectPrefab,
            forceVector = forceVector,
            pushAwayForce = pushAwayForce,
            damageType = damageType,
            impactSound = impactSound ? impactSound.index : NetworkSoundEventIndex.Invalid,
        };
        AuthorityModifyOverlapAttack(OverlapAttack);
    }

    public virtual void PlayAnimation() { }
    public virtual void AuthorityModifyOverlapAttack(RoR2.OverlapAttack overlapAttack) { }

    /// <summary>A landed hit: the swing pauses for hitPauseDuration, and a body in the air hops.</summary>
    public virtual void OnMeleeHitAuthority()
    {
        float scale = scaleHitPauseDurationAndVelocityWithAttackSpeed ? attackSpeedStat : 1f;
        hitPauseTimer = hitPauseDuration / scale;
        var motor = characterMotor;
        if (motor && !motor.isGrounded && shorthopVelocityFromHit > 0f)
            motor.velocity.y = Mathf.Max(motor.velocity.y, shorthopVelocityFromHit / Mathf.Sqrt(scale));
    }

    /// <summary>The swing's sound and effect, once, as the hitbox first becomes active.</summary>
    public virtual void BeginMeleeAttackEffect()
    {
        if (!string.IsNullOrEmpty(beginSwingSoundString)) Util.PlaySound(beginSwingSoundString, gameObject);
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
            hitResults.Clear();
            if (OverlapAttack != null && OverlapAttack.Fire(hitResults)) OnMeleeHitAuthority();
        }
        if (fixedAge >= duration) outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
}
