// Stand-in for the game's skill definitions (RoR2.Skills): SkillDef, SteppedSkillDef and SkillFamily.
using System;
using EntityStates;
using UnityEngine;

namespace RoR2.Skills;

/// <summary>A skill: the state it puts on its machine, its stock and recharge.</summary>
public partial class SkillDef : ScriptableObject
{
    public string skillName, skillNameToken, skillDescriptionToken;
    public string[] keywordTokens = new string[0];
    public Sprite icon;
    public SerializableEntityStateType activationState;
    public string activationStateMachineName = "Weapon";
    public InterruptPriority interruptPriority = InterruptPriority.Any;
    public float baseRechargeInterval = 1f;
    public int baseMaxStock = 1;
    public bool fullRestockOnAssign = true, mustKeyPress, isCombatSkill = true, canceledFromSprinting, cancelSprintingOnActivation = true, forceSprintDuringState;

    public virtual object OnAssigned(GenericSkill skillSlot) => null;
    public virtual void OnFixedUpdate(GenericSkill skillSlot) { }

    public bool CanExecute(GenericSkill skillSlot)
    {
        var m = EntityStateMachine.FindByCustomName(skillSlot.gameObject, activationStateMachineName);
        return skillSlot.stock > 0 && m && m.CanInterruptState(interruptPriority);
    }

    public virtual EntityState InstantiateNextState(GenericSkill skillSlot) => activationState.Instantiate();

    /// <summary>Takes a stock; puts the state on the machine at the skill's priority.</summary>
    public virtual void OnExecute(GenericSkill skillSlot)
    {
        skillSlot.stock--;
        if (cancelSprintingOnActivation) skillSlot.GetComponent<CharacterBody>().isSprinting = false;
        EntityStateMachine.FindByCustomName(skillSlot.gameObject, activationStateMachineName).SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
    }
}

/// <summary>A combo: each use hands its step to the state; a pause past the grace time starts again at step 0.</summary>
public partial class SteppedSkillDef : SkillDef
{
    public interface IStepSetter
    {
        void SetStep(int i);
    }

    public class InstanceData
    {
        public int step;
        public float idleTime;
    }

    public int stepCount = 2;
    public float stepGraceDuration = 0.1f;

    public override object OnAssigned(GenericSkill skillSlot) => new InstanceData();

    public override EntityState InstantiateNextState(GenericSkill skillSlot)
    {
        var state = base.InstantiateNextState(skillSlot);
        if (state is IStepSetter s) s.SetStep(((InstanceData)skillSlot.skillInstanceData).step);
        return state;
    }

    public override void OnExecute(GenericSkill skillSlot)
    {
        var d = (InstanceData)skillSlot.skillInstanceData;
        base.OnExecute(skillSlot);
        d.step = (d.step + 1) % stepCount;
        d.idleTime = 0f;
    }

    public override void OnFixedUpdate(GenericSkill skillSlot)
    {
        var d = (InstanceData)skillSlot.skillInstanceData;
        var m = EntityStateMachine.FindByCustomName(skillSlot.gameObject, activationStateMachineName);
        if (m.state?.GetType() == activationState.stateType) d.idleTime = 0f;
        else d.idleTime += Time.fixedDeltaTime;
        if (d.idleTime > stepGraceDuration) d.step = 0;
    }
}

public partial class SkillFamily : ScriptableObject
{
    [Serializable]
    public partial struct Variant
    {
        public SkillDef skillDef;
        public UnlockableDef unlockableDef;
        public ViewablesCatalog.Node viewableNode;
    }

    public Variant[] variants = new Variant[0];

    /// <summary>
    /// This stub always takes the first variant, whereas the game's SkillFamily takes
    /// variants[defaultVariantIndex].
    /// </summary>
    public SkillDef defaultSkillDef => variants[0].skillDef;
}
