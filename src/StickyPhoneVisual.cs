/*
 * Spins the phone model's pivot while the phone moves, and wobbles it in place once it stops.
 * Speed is estimated from the distance moved since the last frame.
 */
using UnityEngine;

namespace JohnPorkMod.Survivors.JohnPork
{
    /// <summary>Gira o aparelho no ar e para direitinho nas paredes.</summary>
    public class StickyPhoneVisual : MonoBehaviour
    {
        public Transform pivot;
        private Vector3 lastPos;
        private float stillTime;

        private void Start() => lastPos = transform.position;

        private void LateUpdate()
        {
            if (!pivot) return;

            float speed = Time.deltaTime > 0f ? (transform.position - lastPos).magnitude / Time.deltaTime : 0f;
            lastPos = transform.position;

            // stillTime grows while the speed stays under 0.5 units per second. After 0.05 seconds
            // still, the spin stops, and any movement resets stillTime to zero.
            stillTime = speed < 0.5f ? stillTime + Time.deltaTime : 0f;
            if (stillTime < 0.05f)
            {
                pivot.Rotate(new Vector3(420f, 160f, 0f) * Time.deltaTime, Space.Self);
            }
            else
            {
                // deitado na parede toca direitinho, sem girar, balançando leve
                float wobble = (Time.time % 0.8f) < 0.45f ? Mathf.Sin(Time.time * 90f) : 0f;
                pivot.localRotation = Quaternion.Euler(0f, 0f, wobble * 10f);
                pivot.localPosition = new Vector3(wobble * 0.03f, 0f, 0f);
            }
        }
    }
}
