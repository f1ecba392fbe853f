/*
 * Dashes a set distance, faster with higher move speed, along the steering direction or else the
 * aim. Each authority tick moves the body by root motion and fires an overlap attack from the
 * charge hitbox. The server adds an armor buff on entry and removes it on exit. Nothing short of
 * death interrupts the dash, and on leaving the body keeps half its move speed forward.
 */
using EntityStates;
using JohnPorkMod.Survivors.JohnPork;
using R2API;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace JohnPorkMod.Survivors.JohnPork.SkillStates
{
    // Dashes a fixed distance along the steering direction, hitting everything in the charge hitbox on the way.
    public class PorkCharge : BaseSkillState
    {
        private float duration;
        private float speed;
        private Vector3 dashDirection;
        private OverlapAttack attack;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = JohnPorkConfig.chargeDuration.Value;

            // Base speed covers the configured distance; move speed bonuses scale it up
            float baseSpeed = JohnPorkConfig.chargeDistance.Value / duration;
            // For example, a distance of 10 over 0.5 s gives 20 units/s. A move speed of 9.1
            // against a base of 7 raises this to 26.
            speed = baseSpeed * (moveSpeedStat / characterBody.baseMoveSpeed);

            Vector3 aim = inputBank.aimDirection;
            Vector3 move = inputBank.moveVector;
            // A squared length above 0.01 means the stick is pushed more than 0.1.
            dashDirection = move.sqrMagnitude > 0.01f ? move : aim; // go where you're steering
            dashDirection.y = 0f;
            // Once the vertical part is removed, a straight-up aim with no steering can leave
            // almost nothing, so the current facing is used instead.
            if (dashDirection.sqrMagnitude < 0.01f)
                dashDirection = characterDirection.forward;
            dashDirection.Normalize();

            characterDirection.forward = dashDirection;
            characterMotor.velocity = Vector3.zero;

            if (!characterMotor.isGrounded)
                characterMotor.velocity.y = 0f;

            if (JohnPorkSurvivor.customModel)
            {
                PlayCrossfade("FullBody, Override", "Charge", 0.08f);
                Util.PlaySound("Play_JohnPork_ChargeStart", gameObject);
            }
            else
            {
                PlayCrossfade("FullBody, Override", "AssaulterLoop", 0.1f);
                Util.PlaySound("Play_merc_shift_start", gameObject);
            }

            // Armor buff for the length of the charge, added on the server
            if (NetworkServer.active)
                characterBody.AddBuff(JohnPorkSurvivor.chargeArmorBuff);

            if (isAuthority)
            {
                // Built only on the authority, so attack stays null elsewhere and FixedUpdate
                // never fires it there.
                attack = new OverlapAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    damage = JohnPorkConfig.chargeDamage.Value * damageStat,
                    procCoefficient = JohnPorkConfig.chargeProc.Value,
                    isCrit = RollCrit(),
                    hitBoxGroup = FindHitBoxGroup(JohnPorkSurvivor.HITBOX_CHARGE),
                    hitEffectPrefab = JohnPorkVfx.slapHit ? JohnPorkVfx.slapHit : LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/ImpactCrowbar"),
                    damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Utility),
                    forceVector = dashDirection * JohnPorkConfig.chargeForce.Value + Vector3.up * 600f,
                    pushAwayForce = 500f,
                    impactSound = JohnPorkSurvivor.customModel && JohnPorkAssets.chargeHitSound
                        ? JohnPorkAssets.chargeHitSound.index
                        : NetworkSoundEventIndex.Invalid
                };
                DamageAPI.AddModdedDamageType(attack, Ringing.applyOne);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority)
                return;

            // Root motion moves the body by speed times the tick time on each tick, so over the
            // full duration it covers about the configured distance.
            characterMotor.rootMotion += dashDirection * speed * GetDeltaTime();
            characterMotor.velocity.y = Mathf.Max(characterMotor.velocity.y, 0f); // no falling during the charge
            characterDirection.forward = dashDirection;
            characterBody.isSprinting = true;

            // Fired on every tick for the whole dash, and only when the hitbox group was found.
            if (attack != null && attack.hitBoxGroup)
                attack.Fire();

            if (fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            if (NetworkServer.active)
                characterBody.RemoveBuff(JohnPorkSurvivor.chargeArmorBuff);
            if (JohnPorkSurvivor.customModel)
            {
                // Blend out of the charge clip
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }
            else
            {
                PlayAnimation("FullBody, Override", "EvisLoopExit");
            }

            if (isAuthority)
                characterMotor.velocity = dashDirection * moveSpeedStat * 0.5f;

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Death is the only thing that can interrupt the charge.
            return InterruptPriority.Death;
        }
    }
}
