// Stand-in for the game's character movement (RoR2): CharacterMotor, CharacterDirection, InputBankTest, VehicleSeat.
using KinematicCharacterController;
using UnityEngine;

namespace RoR2;

/// <summary>Moves by rootMotion + velocity × dt toward moveDirection × move speed, with gravity, ground and walls.</summary>
public partial class CharacterMotor : MonoBehaviour
{
    public Vector3 velocity, rootMotion, moveDirection;
    public float mass = 100f, acceleration = 80f, airControl = 0.25f, radius = 0.5f;
    public bool useGravity = true, disableAirControlUntilCollision;
    public bool isGrounded { get; private set; }

    public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();

    /// <summary>
    /// Movement in this stub is its own raycast sweep against the world layer and writes
    /// transform.position directly, whereas the game's CharacterMotor drives a
    /// KinematicCharacterMotor to do the moving and collision.
    /// </summary>
    private void FixedUpdate()
    {
        var body = GetComponent<CharacterBody>();
        if (body.currentVehicle)
        {
            velocity = rootMotion = Vector3.zero;
            return;
        }
        float dt = Time.fixedDeltaTime;
        var motor = Motor;
        bool ungrounding = motor.ungroundTime > 0f;
        motor.ungroundTime -= dt;

        float control = isGrounded ? 1f : disableAirControlUntilCollision ? 0f : airControl;
        Vector3 flatV = new Vector3(velocity.x, 0f, velocity.z);
        Vector3 toTarget = new Vector3(moveDirection.x, 0f, moveDirection.z) * body.moveSpeed - flatV;
        float step = acceleration * control * dt;
        flatV += toTarget.magnitude <= step ? toTarget : toTarget.normalized * step;
        velocity = new Vector3(flatV.x, velocity.y, flatV.z);
        if (useGravity && (!isGrounded || ungrounding)) velocity += Physics.gravity * dt;

        Vector3 move = rootMotion + velocity * dt;
        rootMotion = Vector3.zero;
        Vector3 pos = transform.position;
        int world = LayerIndex.world.mask;

        Vector3 flat = new Vector3(move.x, 0f, move.z);
        if (flat.sqrMagnitude > 1e-10f && Physics.Raycast(pos + Vector3.up * 0.5f, flat.normalized, out RaycastHit wall, flat.magnitude + radius, world))
        {
            flat = flat.normalized * Mathf.Max(0f, wall.distance - radius);
            velocity = new Vector3(0f, velocity.y, 0f);
            disableAirControlUntilCollision = false;
        }
        pos += flat;

        float from = Mathf.Max(pos.y, pos.y + move.y) + 0.5f, newY = pos.y + move.y;
        bool wasGrounded = isGrounded;
        isGrounded = false;
        if (!ungrounding && velocity.y <= 0f
            && Physics.Raycast(new Vector3(pos.x, from, pos.z), Vector3.down, out RaycastHit ground, from - newY + (wasGrounded ? 0.3f : 0.05f), world))
        {
            newY = ground.point.y;
            velocity.y = 0f;
            isGrounded = true;
            disableAirControlUntilCollision = false;
        }
        transform.position = new Vector3(pos.x, newY, pos.z);
    }
}

/// <summary>Turns targetTransform (or the body) about the vertical axis.</summary>
public partial class CharacterDirection : MonoBehaviour
{
    public Transform targetTransform;
    public Vector3 moveVector;
    internal float aimUntil;

    private Transform Target => targetTransform ? targetTransform : transform;

    public Vector3 forward
    {
        get => Target.forward;
        set
        {
            var f = new Vector3(value.x, 0f, value.z);
            if (f.sqrMagnitude > 1e-8f) Target.rotation = Quaternion.LookRotation(f.normalized);
        }
    }

    private void FixedUpdate()
    {
        if (Time.fixedTime < aimUntil) forward = GetComponent<InputBankTest>().aimDirection;
        else if (moveVector.sqrMagnitude > 1e-4f) forward = moveVector;
    }
}

/// <summary>The controller's aim and movement.</summary>
public partial class InputBankTest : MonoBehaviour
{
    private Vector3 aim = Vector3.forward;
    public Vector3 moveVector;

    public Vector3 aimDirection
    {
        get => aim;
        set => aim = value.normalized;
    }
    public Vector3 aimOrigin => transform.position + Vector3.up * 1.5f;
    public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);

    private void Awake() => aim = transform.forward;
}

/// <summary>A seat (the survivor pod): the passenger rides it until ejected.</summary>
public partial class VehicleSeat : MonoBehaviour
{
    public Transform seatPosition, exitPosition;
    private CharacterBody currentPassengerBody;

    public void AssignPassenger(GameObject bodyObject)
    {
        currentPassengerBody = bodyObject.GetComponent<CharacterBody>();
        currentPassengerBody.currentVehicle = this;
        Follow();
    }

    public void EjectPassenger(GameObject bodyObject)
    {
        var body = currentPassengerBody;
        if (!body || body.gameObject != bodyObject) return;
        currentPassengerBody = null;
        body.currentVehicle = null;
        body.transform.position = exitPosition.position;
        body.characterMotor.velocity = Vector3.zero;
    }

    private void Follow()
    {
        if (currentPassengerBody) currentPassengerBody.transform.position = seatPosition.position;
    }

    private void FixedUpdate() => Follow();
}
