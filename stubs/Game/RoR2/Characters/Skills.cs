// Stand-in for the game's skill slots (RoR2): SkillLocator and GenericSkill with stock, recharge and overrides.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Skills;
using UnityEngine;

namespace RoR2;

public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

public partial class SkillLocator : MonoBehaviour
{
    [Serializable]
    public partial struct PassiveSkill
    {
        public bool enabled;
        public string skillNameToken, skillDescriptionToken, keywordToken;
        public Sprite icon;
    }

    public GenericSkill primary, secondary, utility, special;
    public PassiveSkill passiveSkill;

    public GenericSkill GetSkill(SkillSlot slot) => slot == SkillSlot.None ? null : new[] { primary, secondary, utility, special }[(int)slot];
}

/// <summary>A skill slot: its skill def (the base skill unless an override wins), stock and recharge.</summary>
public partial class GenericSkill : MonoBehaviour
{
    public enum SkillOverridePriority { Default, Upgrade, Contextual }

    public string skillName;
    public SkillFamily _skillFamily;

    private readonly List<(object source, SkillDef def, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
    private readonly Dictionary<SkillDef, int> keptStock = new Dictionary<SkillDef, int>();

    public SkillFamily skillFamily => _skillFamily;
    public SkillDef baseSkill { get; private set; }
    public SkillDef skillDef { get; private set; }
    public object skillInstanceData { get; private set; }
    public int stock { get; set; }
    private float rechargeStopwatch;
    /// <summary>
    /// This stub uses only the def's base stock, whereas the game's slot also adds bonus stock from
    /// the body.
    /// </summary>
    public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
    /// <summary>
    /// This stub uses only the def's base interval, whereas the game's slot also applies the body's
    /// cooldown scale and flat cooldown reduction.
    /// </summary>
    public float finalRechargeInterval => skillDef ? skillDef.baseRechargeInterval : 0f;
    public float cooldownRemaining => stock >= maxStock ? 0f : Mathf.Max(0f, finalRechargeInterval - rechargeStopwatch);

    private void Awake()
    {
        if (!baseSkill && skillFamily) SetBaseSkill(skillFamily.defaultSkillDef);
    }

    /// <summary>Stand-in for the loadout: the variant this slot uses.</summary>
    public void SetBaseSkill(SkillDef def)
    {
        baseSkill = def;
        PickCurrent();
    }

    public void SetSkillOverride(object source, SkillDef def, SkillOverridePriority priority)
    {
        if (overrides.Contains((source, def, priority))) return;
        overrides.Add((source, def, priority));
        PickCurrent();
    }

    public void UnsetSkillOverride(object source, SkillDef def, SkillOverridePriority priority)
    {
        if (overrides.Remove((source, def, priority))) PickCurrent();
    }

    public bool ExecuteIfReady()
    {
        if (!skillDef || !skillDef.CanExecute(this)) return false;
        skillDef.OnExecute(this);
        return true;
    }

    /// <summary>The highest-priority override (the latest among equals), else the base skill.</summary>
    private void PickCurrent()
    {
        var top = overrides.Count > 0 ? overrides.OrderBy(o => o.priority).Last().def : baseSkill;
        if (top == skillDef) return;
        if (skillDef) keptStock[skillDef] = stock;
        skillDef = top;
        skillInstanceData = top ? top.OnAssigned(this) : null;
        rechargeStopwatch = 0f;
        // Without full restock, a def gets back the stock it had when it was replaced.
        stock = top && !top.fullRestockOnAssign && keptStock.TryGetValue(top, out int kept) ? kept : maxStock;
    }

    private void FixedUpdate()
    {
        if (!skillDef) return;
        if (stock < maxStock)
        {
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch >= finalRechargeInterval)
            {
                rechargeStopwatch -= finalRechargeInterval;
                stock++;
            }
        }
        skillDef.OnFixedUpdate(this);
    }
}
