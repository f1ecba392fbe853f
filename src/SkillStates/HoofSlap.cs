/*
 * Runs one step of a three-step melee combo on top of BasicMeleeAttack. OnEnter sets every attack
 * field from the step, the config values and the Mercenary template before the base class runs.
 * While the state lasts, it drives the model's hitbox parameter, adds camera shake on the first
 * hit and gives the finisher its launch. The step is written to and read from the network, so
 * every machine plays the same swing.
 */
using EntityStates;
using JohnPorkMod.Survivors.JohnPork;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace JohnPorkMod.Survivors.JohnPork.SkillStates
{
    // Three-step hoof slap combo; step 2 is the finisher with the larger hitbox and launch.
    // Mercenary's ground swing supplies the default effects and sounds.
    public class HoofSlap : BasicMeleeAttack, SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// Zero-based and set through IStepSetter before OnEnter. Only the value 2 counts as the
        /// finisher.
        /// </summary>
        public int step;

        private bool IsFinisher => step == 2;

        // Source of the Mercenary swing effects, hit effects and sounds.
        private static EntityStates.Merc.Weapon.GroundLight2 mercTemplate;

        // Animator parameter that marks the active part of the swing on the custom model,
        // as a fraction of the swing duration.
        private const string HitParam = "Slap.hitBoxActive";
        /// <summary>
        /// For example, with a 0.5 s swing the hitbox is active from 0.18 s to 0.31 s.
        /// </summary>
        private const float HitStart = 0.36f;
        private const float HitEnd = 0.62f;

        private string animationStateName;
        /// <summary>
        /// Limits the shake and slam wave to a single time per swing, however many targets are hit.
        /// </summary>
        private bool juiced;

        void SteppedSkillDef.IStepSetter.SetStep(int i)
        {
            step = i;
        }

        public override void OnEnter()
        {
            // A single shared instance, created the first time and then reused only to read its
            // effect prefabs, sound and shorthop value.
            if (mercTemplate == null)
                mercTemplate = new EntityStates.Merc.Weapon.GroundLight2();

            // All of these fields must be set before base.OnEnter, which reads them to build the
            // attack and work out the swing duration.
            hitBoxGroupName = IsFinisher ? JohnPorkSurvivor.HITBOX_SLASH_LARGE : JohnPorkSurvivor.HITBOX_SLASH;
            damageCoefficient = IsFinisher ? JohnPorkConfig.slashFinisherDamage.Value : JohnPorkConfig.slashDamage.Value;
            baseDuration = JohnPorkConfig.slashDuration.Value;
            procCoefficient = JohnPorkConfig.slashProc.Value;
            hitPauseDuration = IsFinisher ? 0.16f : 0.08f;
            // The finisher uses no push-away force, because AuthorityModifyOverlapAttack gives it
            // a directed launch instead.
            pushAwayForce = IsFinisher ? 0f : 300f;
            forceVector = Vector3.zero;
            swingEffectPrefab = IsFinisher ? EntityStates.Merc.Weapon.GroundLight2.comboFinisherSwingEffectPrefab : mercTemplate.swingEffectPrefab;
            // Falls back to the Mercenary hit effect when the custom slap effect is not loaded.
            hitEffectPrefab = JohnPorkVfx.slapHit ? JohnPorkVfx.slapHit : mercTemplate.hitEffectPrefab;
            impactSound = JohnPorkSurvivor.customModel
                ? (IsFinisher ? JohnPorkAssets.slapHeavySound : JohnPorkAssets.slapSound)
                : mercTemplate.impactSound;
            // A null parameter leaves hitbox timing to the base class on the vanilla model.
            mecanimHitboxActiveParameter = JohnPorkSurvivor.customModel ? HitParam : null;
            scaleHitPauseDurationAndVelocityWithAttackSpeed = true;
            shorthopVelocityFromHit = mercTemplate.shorthopVelocityFromHit;
            damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Primary);

            base.OnEnter();
            characterDirection.forward = GetAimRay().direction;

            // Checked for null because the overlap attack may not exist on this machine. When it
            // does, every hit also applies the Ringing damage type.
            if (overlapAttack != null)
                DamageAPI.AddModdedDamageType(overlapAttack, Ringing.applyOne);
        }

        // Drives the hitbox parameter from the normalized swing time.
        public override void FixedUpdate()
        {
            if (JohnPorkSurvivor.customModel && animator)
            {
                // The Max keeps a zero duration from dividing by zero. For example, fixedAge 0.2
                // with duration 0.5 gives 0.4, which is inside the window, so the parameter is 1.
                float norm = fixedAge / Mathf.Max(duration, 0.01f);
                animator.SetFloat(HitParam, norm >= HitStart && norm <= HitEnd ? 1f : 0f);
            }
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            // Clears the parameter so the next state does not start with the hitbox still on.
            if (JohnPorkSurvivor.customModel && animator)
                animator.SetFloat(HitParam, 0f);
            base.OnExit();
        }

        // One camera shake on the first landed hit; the finisher also spawns a slam wave.
        public override void OnMeleeHitAuthority()
        {
            base.OnMeleeHitAuthority();
            if (juiced) return;
            juiced = true;
            Transform center = FindModelChild("SwingCenter");
            // If the model has no SwingCenter marker, the point 1.5 units in front of the body's
            // core is used.
            Vector3 point = center ? center.position : characterBody.corePosition + characterDirection.forward * 1.5f;
            JohnPorkVfx.Shake(point, IsFinisher ? 1.3f : 0.5f, IsFinisher ? 0.3f : 0.15f, 20f);
            if (IsFinisher && JohnPorkVfx.slamWave)
                EffectManager.SpawnEffect(JohnPorkVfx.slamWave, new EffectData { origin = point, scale = 2.5f }, transmit: true);
        }

        public override void AuthorityModifyOverlapAttack(OverlapAttack overlapAttack)
        {
            base.AuthorityModifyOverlapAttack(overlapAttack);
            if (IsFinisher)
            {
                Vector3 fwd = characterDirection.forward;
                // Flattening the facing keeps the aim pitch from tilting the launch. A finisher
                // force of 2000 sends the target 2000 forward and 300 up.
                fwd.y = 0f;
                overlapAttack.forceVector = fwd.normalized * JohnPorkConfig.slashFinisherForce.Value + Vector3.up * 300f;
            }
        }

        public override void PlayAnimation()
        {
            if (JohnPorkSurvivor.customModel)
            {
                // Slap1/2/3 on the Gesture override layer
                animationStateName = "Slap" + (step + 1);
                PlayCrossfade("Gesture, Override", animationStateName, "Slap.playbackRate", duration, 0.05f);
                Util.PlaySound(IsFinisher ? EntityStates.Merc.Weapon.GroundLight2.slash3Sound : EntityStates.Merc.Weapon.GroundLight2.slash1Sound, gameObject);
                if (IsFinisher)
                    Util.PlaySound("Play_JohnPork_Grunt", gameObject);
                return;
            }

            switch (step)
            {
                case 0: animationStateName = "GroundLight1"; break;
                case 1: animationStateName = "GroundLight2"; break;
                default: animationStateName = "GroundLight3"; break;
            }

            // Standing on the ground plays full body; otherwise the gesture layers so movement blends underneath
            bool moving = animator.GetBool("isMoving");
            bool grounded = animator.GetBool("isGrounded");
            if (!moving && grounded)
            {
                PlayCrossfade("FullBody, Override", animationStateName, "GroundLight.playbackRate", duration, 0.05f);
            }
            else
            {
                PlayCrossfade("Gesture, Additive", animationStateName, "GroundLight.playbackRate", duration, 0.05f);
                PlayCrossfade("Gesture, Override", animationStateName, "GroundLight.playbackRate", duration, 0.05f);
            }

            Util.PlaySound(IsFinisher ? EntityStates.Merc.Weapon.GroundLight2.slash3Sound : EntityStates.Merc.Weapon.GroundLight2.slash1Sound, gameObject);
        }

        public override void BeginMeleeAttackEffect()
        {
            // The custom model swings from its center marker, the vanilla model from the state-named muzzle
            swingEffectMuzzleString = JohnPorkSurvivor.customModel ? "SwingCenter" : animationStateName;
            base.BeginMeleeAttackEffect();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Sent as a byte, so the step must fit in 0–255.
            writer.Write((byte)step);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            step = reader.ReadByte();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // For example, with a 0.5 s swing only PrioritySkill or higher can interrupt before
            // 0.3 s. After that, a Skill-level state such as the next combo step can take over.
            return fixedAge < duration * 0.6f ? InterruptPriority.PrioritySkill : InterruptPriority.Skill; // combo window opens near the end
        }
    }
}
