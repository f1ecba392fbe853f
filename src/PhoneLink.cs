/*
 * Keeps track of each character's current thrown phone and swaps the utility skill while that
 * phone exists. PhoneAnchor, on the phone projectile, finds its owner's PhoneLink at Start and
 * registers itself. On the authority side, registering sets teleportSkillDef as a contextual
 * utility override. The anchor unregisters on destroy, and PhoneLink's FixedUpdate removes the
 * override once no phone remains.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JohnPorkMod.Survivors.JohnPork
{
    public class PhoneLink : MonoBehaviour
    {
        public static SkillDef teleportSkillDef;

        private CharacterBody body;
        private bool overrideSet;

        public PhoneAnchor phone { get; private set; }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        public void Register(PhoneAnchor anchor)
        {
            phone = anchor;
            // The override is added only once; a later phone just replaces the reference.
            if (body && body.hasEffectiveAuthority && body.skillLocator && body.skillLocator.utility && !overrideSet)
            {
                body.skillLocator.utility.SetSkillOverride(this, teleportSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                overrideSet = true;
            }
        }

        public void Unregister(PhoneAnchor anchor)
        {
            // Only the current phone clears the reference, so an older anchor destroyed late
            // doesn't drop a newer one.
            if (phone == anchor) { phone = null; }
        }

        private void FixedUpdate()
        {
            // Unity's null check also catches an anchor that was destroyed without unregistering.
            if (overrideSet && !phone) { ClearOverride(); }
        }

        public void ClearOverride()
        {
            if (!overrideSet) { return; }
            overrideSet = false;
            if (body && body.skillLocator && body.skillLocator.utility)
            {
                body.skillLocator.utility.UnsetSkillOverride(this, teleportSkillDef, GenericSkill.SkillOverridePriority.Contextual);
            }
        }
    }

    public class PhoneAnchor : MonoBehaviour
    {
        private PhoneLink link;
        private RoR2.Projectile.ProjectileStickOnImpact stick;

        public bool Stuck => stick && stick.stuck;

        public Vector3 ExitPosition
        {
            get
            {
                if (!Stuck) { return transform.position; }
                Vector3 normal = transform.forward;
                // The exit point sits along the phone's forward axis, 1.5 out when stuck to a body
                // and 0.6 on other surfaces. An unstuck phone uses its own position.
                float standOff = stick.stuckBody ? 1.5f : 0.6f;
                return transform.position + normal * standOff;
            }
        }

        private void Awake()
        {
            stick = GetComponent<RoR2.Projectile.ProjectileStickOnImpact>();
        }

        private void Start()
        {
            var owner = GetComponent<RoR2.Projectile.ProjectileController>()?.owner;
            link = owner ? owner.GetComponent<PhoneLink>() : null;
            if (link) { link.Register(this); }
        }

        private void OnDestroy()
        {
            if (link) { link.Unregister(this); }
        }
    }
}
