// Stand-in for the character controller library's motor (KinematicCharacterController): ForceUnground.
using UnityEngine;

namespace KinematicCharacterController;

public partial class KinematicCharacterMotor : MonoBehaviour
{
    internal float ungroundTime;

    /// <summary>Keeps the character off the ground for the given time.</summary>
    public void ForceUnground(float time = 0.1f) => ungroundTime = time;
}
