/*
 * Plays a short throw animation and releases the phone projectile at a set fraction of it. The
 * state ends on the authority once the scaled duration is over. The throw runs on every machine so
 * the sound is heard, but only the authority spawns the projectile, aimed at a tracked enemy if
 * there is one. The hasThrown flag makes sure exactly one throw happens, even if the state is
 * interrupted.
 */
using EntityStates;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace JohnPorkMod.Survivors.JohnPork.SkillStates
{
    // Throws the phone projectile partway through the animation, aimed at the tracked enemy if there is one.
    public class ThrowPhone : BaseSkillState
    {
        public static float baseDuration = 0.55f;
        public static float throwFraction = 0.5f;
        public static float throwForce = 0f;

        private float duration;
        private bool hasThrown;

        public override void OnEnter()
        {
            base.OnEnter();
            // For example, 0.55 s at 1.5 attack speed gives about 0.367 s, and the phone leaves at
            // about 0.183 s.
            duration = baseDuration / attackSpeedStat;
            // Aim mode lasts one second past the animation, so the character keeps facing the aim
            // briefly afterward.
            StartAimMode(duration + 1f, false);

            // The custom model has its own throw clip; the vanilla model reuses a ground swing
            if (JohnPorkSurvivor.customModel)
            {
                PlayCrossfade("Gesture, Override", "Throw", "Throw.playbackRate", duration, 0.05f);
            }
            else
            {
                PlayCrossfade("Gesture, Additive", "GroundLight2", "GroundLight.playbackRate", duration, 0.05f);
                PlayCrossfade("Gesture, Override", "GroundLight2", "GroundLight.playbackRate", duration, 0.05f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Runs on every machine, which is why Throw itself checks for authority before
            // spawning anything.
            if (!hasThrown && fixedAge >= duration * throwFraction)
                Throw();

            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        private void Throw()
        {
            // Set first, so neither a later tick nor OnExit can throw a second time.
            hasThrown = true;
            Util.PlaySound(JohnPorkSurvivor.customModel ? "Play_JohnPork_PhoneThrow" : "Play_commando_M2_grenade_throw", gameObject);

            if (!isAuthority)
                return;

            Ray aimRay = GetAimRay();

            // If there is no tracker or no tracked enemy, the target is null and the projectile
            // flies straight along the aim ray.
            var tracker = GetComponent<HuntressTracker>();
            HurtBox target = tracker ? tracker.GetTrackingTarget() : null;

            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                target = target ? target.gameObject : null,
                projectilePrefab = JohnPorkAssets.phoneProjectile,
                position = aimRay.origin,
                rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                owner = gameObject,
                damage = JohnPorkConfig.phoneDamage.Value * damageStat,
                force = throwForce,
                crit = RollCrit()
            });
        }

        public override void OnExit()
        {
            if (!hasThrown) // interrupted early - still throw so the phone isn't lost
                Throw();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
