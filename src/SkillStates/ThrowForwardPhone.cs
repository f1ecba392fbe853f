/*
 * ThrowForwardPhone throws a sticky phone projectile halfway through a fixed 0.4-second state, and
 * throws it on exit if that point was never reached. ForwardCallTeleport reads the body's
 * PhoneLink. If a phone is linked, it moves the body to that phone's exit position and fires a
 * blast there tagged to add one ringing stack. It then destroys the phone, clears the link
 * override and plays the emerge pop on the model. If no phone is linked, it only clears the
 * override.
 */
using EntityStates;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JohnPorkMod.Survivors.JohnPork.SkillStates
{
    public class ThrowForwardPhone : BaseSkillState
    {
        public static float baseDuration = 0.4f;
        public static float throwFraction = 0.5f;

        private float duration;
        private bool hasThrown;

        public override void OnEnter()
        {
            base.OnEnter();
            // The duration does not scale with attack speed. With the custom model, the animation
            // is stretched to 1.4 times this length.
            duration = baseDuration;
            // Aim mode lasts 0.5 seconds beyond the end of the state.
            StartAimMode(duration + 0.5f, false);
            if (JohnPorkSurvivor.customModel)
                PlayCrossfade("Gesture, Override", "Throw", "Throw.playbackRate", duration * 1.4f, 0.05f);
            else
                PlayCrossfade("Gesture, Override", "GroundLight2", "GroundLight.playbackRate", duration, 0.05f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Throws at 0.2 seconds into the state.
            if (!hasThrown && fixedAge >= duration * throwFraction) Throw();
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        private void Throw()
        {
            hasThrown = true;
            Util.PlaySound(JohnPorkSurvivor.customModel ? "Play_JohnPork_PhoneThrow" : "Play_commando_M2_grenade_throw", gameObject);
            // The sound plays on every instance, but only the authority fires the projectile.
            if (!isAuthority) return;

            Ray aim = GetAimRay();
            // The projectile itself is given zero damage, zero force and no crit.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = JohnPorkAssets.stickyPhoneProjectile,
                position = aim.origin,
                rotation = Util.QuaternionSafeLookRotation(aim.direction),
                owner = gameObject,
                damage = 0f,
                force = 0f,
                crit = false,
                speedOverride = JohnPorkConfig.forwardThrowSpeed.Value
            });
        }

        public override void OnExit()
        {
            // soltou antes da hora e o aparelho não saiu, joga na mão mesmo assim
            if (!hasThrown) Throw();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    public class ForwardCallTeleport : BaseSkillState
    {
        public static float duration = 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();

            PhoneLink link = GetComponent<PhoneLink>();
            // Either the link component or its phone may be missing.
            PhoneAnchor phone = link ? link.phone : null;
            if (!phone)
            {
                // aparelho não existe mais, só limpa a ligação
                if (link) link.ClearOverride();
                return;
            }

            Vector3 departPos = characterBody.corePosition;
            Vector3 arrivePos = phone.ExitPosition;

            if (JohnPorkAssets.forwardDepartEffect) EffectManager.SimpleEffect(JohnPorkAssets.forwardDepartEffect, departPos, Quaternion.identity, false);

            // The teleport and the blast run only on the authority. Zeroing the velocity stops the
            // body carrying its old momentum to the exit point.
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, arrivePos);
                characterMotor.velocity = Vector3.zero;
                characterMotor.disableAirControlUntilCollision = false;

                // na saída: explosão que causa o ringing nos inimigos
                BlastAttack attack = new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    baseDamage = JohnPorkConfig.forwardDamage.Value * damageStat,
                    baseForce = 800f,
                    bonusForce = Vector3.up * 300f,
                    position = arrivePos + Vector3.up * 0.9f,
                    radius = JohnPorkConfig.forwardRadius.Value,
                    falloffModel = BlastAttack.FalloffModel.None,
                    procCoefficient = JohnPorkConfig.forwardProc.Value,
                    crit = RollCrit(),
                    damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Utility),
                    attackerFiltering = AttackerFiltering.NeverHitSelf
                };
                // Through OnServerDamageDealt, each enemy hit gains one ringing stack, provided
                // the forward proc coefficient is above zero.
                R2API.DamageAPI.AddModdedDamageType(attack, Ringing.applyOne);
                attack.Fire();
            }

            // The networked phone is destroyed only on the server, while ClearOverride runs on
            // every instance.
            if (NetworkServer.active) NetworkServer.Destroy(phone.gameObject);
            link.ClearOverride();

            if (JohnPorkAssets.forwardArriveEffect)
                EffectManager.SpawnEffect(JohnPorkAssets.forwardArriveEffect,
                    new EffectData { origin = arrivePos, scale = JohnPorkConfig.forwardRadius.Value }, false);
            // o estouro lá no ponto de chegada, do tamanho do raio
            if (JohnPorkVfx.slamWave)
                EffectManager.SpawnEffect(JohnPorkVfx.slamWave,
                    new EffectData { origin = arrivePos, scale = JohnPorkConfig.forwardRadius.Value * 0.5f }, false);
            JohnPorkVfx.Shake(arrivePos, 1.5f, 0.35f, 25f);
            Util.PlaySound(JohnPorkSurvivor.customModel ? "Play_JohnPork_Answer" : "Play_huntress_shift_mini_blink", gameObject);
            Util.PlaySound(JohnPorkSurvivor.customModel ? "Play_JohnPork_PhoneExplode" : "Play_commando_M2_grenade_explo", gameObject);

            // pop na volta
            Transform model = GetModelTransform();
            if (model)
            {
                // Reuses the model's EmergePop if it has one, or adds it on first use.
                EmergePop pop = model.GetComponent<EmergePop>() ?? model.gameObject.AddComponent<EmergePop>();
                // Shrinks the model and grows it back.
                pop.Play();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The state lasts only 0.15 seconds.
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        /// <summary>
        /// Only death can interrupt the state.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
