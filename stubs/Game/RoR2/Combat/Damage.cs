// Stand-in for the game's damage model (RoR2): damage types, DamageInfo, DamageReport, HealthComponent, GlobalEventManager.
using System;
using UnityEngine;

namespace RoR2;

[Flags]
public enum DamageType : uint { Generic = 0, NonLethal = 1, BypassArmor = 2, Stun1s = 32 }

[Flags]
public enum DamageTypeExtended : uint { Generic = 0 }

[Flags]
public enum DamageSource : uint { NoneSpecified = 0, Primary = 1, Secondary = 2, Utility = 4, Special = 8 }

public enum DamageColorIndex { Default, Item }

/// <summary>Damage type bits, source and R2API's modded types (bit i = type i).</summary>
public partial struct DamageTypeCombo
{
    public DamageType damageType;
    public DamageTypeExtended damageTypeExtended;
    public DamageSource damageSource;
    public ulong moddedDamageTypes;

    public DamageTypeCombo(DamageType type, DamageTypeExtended extended, DamageSource source) =>
        (damageType, damageTypeExtended, damageSource) = (type, extended, source);

    public static implicit operator DamageTypeCombo(DamageType t) => new DamageTypeCombo(t, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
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
    public bool crit;
    public Vector3 position, force;
    public DamageTypeCombo damageType;
    public DamageColorIndex damageColorIndex;
    public ProcChainMask procChainMask;
}

public partial class DamageReport
{
    public DamageInfo damageInfo;
    public CharacterBody victimBody;
}

/// <summary>A body's health: armor, crits, stun, knockback, healing, regen, death.</summary>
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
        if (!alive) return;
        // A crit always doubles damage in this stub, while the game multiplies crit damage by the
        // attacker's crit multiplier. There is also no shield or barrier here to take damage
        // before health, as the game's health component has.
        float damage = info.damage * (info.crit ? 2f : 1f);
        if (!info.damageType.Has(DamageType.BypassArmor))
        {
            float armor = body.armor;
            damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
        }
        float before = health;
        health = Mathf.Max(0f, health - damage);
        if (info.damageType.Has(DamageType.NonLethal)) health = Mathf.Max(health, Mathf.Min(before, 1f));
        GlobalEventManager.onServerDamageDealt?.Invoke(new DamageReport { damageInfo = info, victimBody = body });
        var stun = GetComponent<SetStateOnHurt>();
        if (alive && stun && info.damageType.Has(DamageType.Stun1s)) stun.SetStun(1f);
        body.characterMotor.velocity += info.force / body.characterMotor.mass;
        if (!alive) Destroy(gameObject, 2f);
    }

    private void Heal(float amount)
    {
        if (alive) health = Mathf.Min(fullHealth, health + amount);
    }

    public void HealFraction(float fraction, ProcChainMask procChainMask) => Heal(fraction * fullHealth);

    private void FixedUpdate() => Heal(body.regen * Time.fixedDeltaTime);
}

public partial class GlobalEventManager
{
    public static readonly GlobalEventManager instance = new GlobalEventManager();
    public static Action<DamageReport> onServerDamageDealt;

    /// <summary>On-hit item procs: there are no items here.</summary>
    public void OnHitEnemy(DamageInfo damageInfo, GameObject victim)
    {
    }

    public void OnHitAll(DamageInfo damageInfo, GameObject hitObject)
    {
    }
}
