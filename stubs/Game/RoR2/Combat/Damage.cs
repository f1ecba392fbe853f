// Stand-in for the game's damage model (RoR2): damage types, DamageInfo and DamageReport, HealthComponent, GlobalEventManager.
using System;
using UnityEngine;

namespace RoR2
{
    [Flags]
    public enum DamageType : uint { Generic = 0, NonLethal = 1, BypassArmor = 2, Stun1s = 32 }

    [Flags]
    public enum DamageTypeExtended : uint { Generic = 0 }

    [Flags]
    public enum DamageSource : uint { NoneSpecified = 0, Primary = 1, Secondary = 2, Utility = 4, Special = 8 }

    public enum DamageColorIndex { Default, Bleed, Heal, Item }

    /// <summary>Damage type bits, source slot and R2API's modded types (bit i = type i).</summary>
    public partial struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageTypeExtended damageTypeExtended;
        public DamageSource damageSource;
        public ulong moddedDamageTypes;

        public DamageTypeCombo(DamageType type, DamageTypeExtended extended, DamageSource source) =>
            (damageType, damageTypeExtended, damageSource, moddedDamageTypes) = (type, extended, source, 0);

        public static implicit operator DamageTypeCombo(DamageType t) => new DamageTypeCombo(t, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
        public static DamageTypeCombo operator |(DamageTypeCombo c, DamageType t)
        {
            c.damageType |= t;
            return c;
        }
        public bool Has(DamageType t) => (damageType & t) != 0;
    }

    /// <summary>Which procs a hit was born from (0 = none).</summary>
    public partial struct ProcChainMask
    {
        public uint mask;
    }

    public partial class DamageInfo
    {
        public GameObject attacker, inflictor;
        public float damage, procCoefficient = 1f;
        public bool crit, rejected;
        public Vector3 position, force;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    /// <summary>What a hit did: who dealt it to whom, and how much it took.</summary>
    public partial class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody, attackerBody;
        public GameObject attacker;
        public float damageDealt, combinedHealthBeforeDamage;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            (this.damageInfo, this.victim, victimBody, attacker) = (damageInfo, victim, victim.body, damageInfo.attacker);
            (attackerBody, this.damageDealt, this.combinedHealthBeforeDamage) = (attacker ? attacker.GetComponent<CharacterBody>() : null, damageDealt, combinedHealthBeforeDamage);
        }
    }

    /// <summary>A body's health: armor, crits, stun, knockback, healing, regen and death.</summary>
    public partial class HealthComponent : MonoBehaviour
    {
        public float health;
        private float full;
        private CharacterBody cachedBody;

        public CharacterBody body => cachedBody ? cachedBody : cachedBody = GetComponent<CharacterBody>();
        public bool alive => health > 0f;

        /// <summary>Max health (set by RecalculateStats); a rise heals by the gain.</summary>
        public float fullHealth
        {
            get => full;
            set
            {
                health = Mathf.Clamp(health + Mathf.Max(0f, value - full), 0f, value);
                full = value;
            }
        }

        public void TakeDamage(DamageInfo info)
        {
            if (!alive || info.rejected) return;
            float damage = info.damage * (info.crit ? 2f : 1f);
            if (!info.damageType.Has(DamageType.BypassArmor) && body)
            {
                float armor = body.armor;
                damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            float before = health;
            health = Mathf.Max(0f, health - damage);
            if (info.damageType.Has(DamageType.NonLethal)) health = Mathf.Max(health, Mathf.Min(before, 1f));
            var report = new DamageReport(info, this, damage, before);
            GlobalEventManager.ServerDamageDealt(report);
            if (alive && info.damageType.Has(DamageType.Stun1s))
            {
                var stun = GetComponent<SetStateOnHurt>();
                if (stun) stun.SetStun(1f);
            }
            if (info.force != Vector3.zero) Push(info.force);
            if (!alive)
            {
                GlobalEventManager.RaiseDeath(report);
                Destroy(gameObject, 2f);
            }
        }

        private void Push(Vector3 force)
        {
            var motor = body ? body.characterMotor : null;
            if (motor) motor.velocity += force / Mathf.Max(motor.mass, 1f);
            else if (TryGetComponent(out Rigidbody rb) && !rb.isKinematic) rb.velocity += force / Mathf.Max(rb.mass, 0.01f);
        }

        /// <summary>Heals up to full health; returns the amount healed.</summary>
        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive || amount <= 0f) return 0f;
            float before = health;
            health = Mathf.Min(fullHealth, health + amount);
            return health - before;
        }

        public float HealFraction(float fraction, ProcChainMask procChainMask) => Heal(fraction * fullHealth, procChainMask);

        private void FixedUpdate()
        {
            if (body && body.regen > 0f) Heal(body.regen * Time.fixedDeltaTime, default, false);
        }
    }

    /// <summary>The game's global combat events.</summary>
    public partial class GlobalEventManager
    {
        public static readonly GlobalEventManager instance = new GlobalEventManager();
        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathGlobal;
        public static event Action<DamageInfo, GameObject> onHitEnemy, onHitAll;

        public static void ServerDamageDealt(DamageReport report) => onServerDamageDealt?.Invoke(report);
        internal static void RaiseDeath(DamageReport report) => onCharacterDeathGlobal?.Invoke(report);

        /// <summary>On-hit procs (items would proc here; the stand-in has none).</summary>
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) => onHitEnemy?.Invoke(damageInfo, victim);
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) => onHitAll?.Invoke(damageInfo, hitObject);
    }
}
