// Stand-in for the game's characters (RoR2): CharacterBody with stats and buffs, CharacterMaster, teams, SfxLocator.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2;

public enum TeamIndex { None = -1, Neutral, Player, Monster }

public static partial class TeamManager
{
    public static bool IsTeamEnemy(TeamIndex a, TeamIndex b) => a != b;
}

public partial class TeamComponent : MonoBehaviour
{
    public TeamIndex teamIndex = TeamIndex.None;

    public static TeamIndex GetObjectTeam(GameObject go)
    {
        var t = go.GetComponent<TeamComponent>();
        return t ? t.teamIndex : TeamIndex.None;
    }
}

public partial class SfxLocator : MonoBehaviour
{
    public string deathSound;
}

/// <summary>A character in the scene: stats, buffs and parts.</summary>
public partial class CharacterBody : MonoBehaviour
{
    private static readonly List<CharacterBody> instances = new List<CharacterBody>();
    public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instances.AsReadOnly();

    public string baseNameToken, subtitleNameToken;
    public Texture portraitIcon;
    public Color bodyColor = Color.white;
    public BodyIndex bodyIndex = BodyIndex.None;
    public GameObject preferredPodPrefab, _defaultCrosshairPrefab;

    public float baseMaxHealth = 100f, levelMaxHealth = 30f, baseRegen = 1f, levelRegen = 0.2f, baseArmor, levelArmor;
    public float baseDamage = 12f, levelDamage = 2.4f, baseCrit;
    public float baseMoveSpeed = 7f;
    public int baseJumpCount = 1;
    public bool autoCalculateLevelStats;
    public float level = 1f;
    public float bestFitRadius = 1f;

    /// <summary>The stats, set by RecalculateStats.</summary>
    public float maxHealth, regen, armor, damage, attackSpeed, crit, moveSpeed;

    public CharacterMaster master;
    public VehicleSeat currentVehicle;
    public bool isSprinting;
    /// <summary>
    /// Always true in this stub. The game derives this from network authority.
    /// </summary>
    public bool hasEffectiveAuthority => true;

    private readonly Dictionary<BuffIndex, int> buffs = new Dictionary<BuffIndex, int>();
    private HealthComponent cachedHealth;

    // Kept after destruction, as in the engine.
    public HealthComponent healthComponent => (object)cachedHealth != null ? cachedHealth : cachedHealth = GetComponent<HealthComponent>();
    public TeamComponent teamComponent => GetComponent<TeamComponent>();
    public SkillLocator skillLocator => GetComponent<SkillLocator>();
    public ModelLocator modelLocator => GetComponent<ModelLocator>();
    public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
    public InputBankTest inputBank => GetComponent<InputBankTest>();

    public HurtBoxGroup hurtBoxGroup => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<HurtBoxGroup>() : null;
    public HurtBox mainHurtBox => hurtBoxGroup ? hurtBoxGroup.mainHurtBox : null;
    public Vector3 footPosition => transform.position;
    public Vector3 corePosition => transform.position + Vector3.up;

    public string GetDisplayName() => Language.GetString(baseNameToken);

    private void Awake()
    {
        if (autoCalculateLevelStats)
        {
            levelMaxHealth = Mathf.RoundToInt(baseMaxHealth * 0.3f);
            levelRegen = baseRegen * 0.2f;
            levelDamage = baseDamage * 0.2f;
        }
        RecalculateStats();
    }

    private void OnEnable()
    {
        if (!instances.Contains(this)) instances.Add(this);
    }

    private void OnDisable() => instances.Remove(this);

    // OnDisable has taken it off the list already.
    private void OnDestroy()
    {
        if (master && master.body == this) master.body = null;
    }

    /// <summary>Base + level stats, plus RecalculateStatsAPI's hooks.</summary>
    public void RecalculateStats()
    {
        float lv = Mathf.Max(0f, level - 1f);
        // Apart from the level, only RecalculateStatsAPI's hooks change the stats here. Items and
        // buffs add nothing, unlike in the game's RecalculateStats.
        var a = R2API.RecalculateStatsAPI.Collect(this);
        maxHealth = baseMaxHealth + levelMaxHealth * lv + a.baseHealthAdd;
        regen = baseRegen + levelRegen * lv;
        armor = baseArmor + levelArmor * lv + a.armorAdd;
        damage = (baseDamage + levelDamage * lv + a.baseDamageAdd) * (1f + a.damageMultAdd);
        // This stub always starts attack speed at 1. The game starts from the body's base attack
        // speed, and items and buffs add to it.
        attackSpeed = 1f + a.attackSpeedMultAdd;
        crit = baseCrit;
        moveSpeed = (baseMoveSpeed + a.baseMoveSpeedAdd) * (1f + a.moveSpeedMultAdd);
        healthComponent.fullHealth = maxHealth;
    }

    public int GetBuffCount(BuffDef def) => buffs.GetValueOrDefault(def.buffIndex);
    public bool HasBuff(BuffDef def) => GetBuffCount(def) > 0;
    public void AddBuff(BuffDef def) => SetBuffCount(def.buffIndex, GetBuffCount(def) + 1);
    public void RemoveBuff(BuffDef def) => SetBuffCount(def.buffIndex, GetBuffCount(def) - 1);

    /// <summary>Sets a buff's stacks (at most 1 unless it stacks).</summary>
    public void SetBuffCount(BuffIndex i, int count)
    {
        if (i < 0) return;
        var def = BuffCatalog.GetBuffDef(i);
        count = Mathf.Clamp(count, 0, def && !def.canStack ? 1 : int.MaxValue);
        if (buffs.GetValueOrDefault(i) == count) return;
        buffs[i] = count;
        RecalculateStats();
    }
}

/// <summary>The character's controller: spawns its body; holds its team and items.</summary>
public partial class CharacterMaster : MonoBehaviour
{
    public GameObject bodyPrefab;
    public TeamIndex teamIndex = TeamIndex.Neutral;
    internal CharacterBody body;

    public Inventory inventory => GetComponent<Inventory>();
    public CharacterBody GetBody() => body;

    /// <summary>A live copy of bodyPrefab, linked to this master, in its team.</summary>
    public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
    {
        if (body) return null;
        var b = Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
        b.master = this;
        body = b;
        b.teamComponent.teamIndex = teamIndex;
        b.inputBank.aimDirection = b.characterDirection.forward = rotation * Vector3.forward;
        b.RecalculateStats();
        return b;
    }
}
