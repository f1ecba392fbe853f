// Stand-in for the game's state machines (RoR2): EntityStateMachine, NetworkStateMachine, CharacterDeathBehavior, SetStateOnHurt.
using System.Linq;
using EntityStates;
using UnityEngine;

namespace RoR2;

/// <summary>Runs one state at a time; setting one runs the old OnExit, then the new OnEnter.</summary>
public partial class EntityStateMachine : MonoBehaviour
{
    public string customName;
    public SerializableEntityStateType initialStateType, mainStateType;
    public EntityState state { get; private set; }

    public static EntityStateMachine FindByCustomName(GameObject go, string name) =>
        go.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == name);

    private void Start()
    {
        if (state == null) SetNextState(initialStateType.Instantiate() ?? mainStateType.Instantiate() ?? new Idle());
    }

    /// <summary>
    /// This stub switches at once, running OnExit and OnEnter inside this call, whereas the game's
    /// EntityStateMachine only queues the state here and switches on its next update.
    /// </summary>
    public void SetNextState(EntityState newState)
    {
        newState.outer = this;
        state?.OnExit();
        state = newState;
        newState.OnEnter();
    }

    public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate() ?? new Idle());

    public bool CanInterruptState(InterruptPriority priority) => state == null || state.GetMinimumInterruptPriority() <= priority;

    public bool SetInterruptState(EntityState newState, InterruptPriority priority)
    {
        if (!CanInterruptState(priority)) return false;
        SetNextState(newState);
        return true;
    }

    private void FixedUpdate() => state?.FixedUpdate();
}

public partial class NetworkStateMachine : MonoBehaviour
{
    public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
}

/// <summary>At death: the death state on deathStateMachine, Idle on the others.</summary>
public partial class CharacterDeathBehavior : MonoBehaviour
{
    public EntityStateMachine deathStateMachine;
    public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
    private bool dead;

    private void FixedUpdate()
    {
        var hc = GetComponent<HealthComponent>();
        if (dead || hc.fullHealth <= 0f || hc.alive) return;
        dead = true;
        deathStateMachine.SetNextState(new GenericCharacterDeath());
        foreach (var m in idleStateMachine) m.SetNextState(new Idle());
    }
}

/// <summary>Stuns: StunState on targetStateMachine (if its state allows), Idle on the others.</summary>
public partial class SetStateOnHurt : MonoBehaviour
{
    public EntityStateMachine targetStateMachine;
    public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];

    public void SetStun(float duration)
    {
        if (targetStateMachine.state is StunState stun) stun.ExtendStun(duration);
        else if (!targetStateMachine.SetInterruptState(new StunState { stunDuration = duration }, InterruptPriority.Stun)) return;
        foreach (var m in idleStateMachine) m.SetNextState(new Idle());
    }
}
