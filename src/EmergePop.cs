/*
 * Shrinks an object to a tenth of its scale and grows it back over 0.3 seconds with an overshoot
 * past full size. Play starts the animation, and Update drives it until it settles.
 */
using UnityEngine;

namespace JohnPorkMod.Survivors.JohnPork
{
    /// <summary>Pop do JohnPork: sai do aparelho com um overshoot.</summary>
    public class EmergePop : MonoBehaviour
    {
        private Vector3 baseScale;
        private float t = -1f;
        private const float duration = 0.3f;

        private void Awake() => baseScale = transform.localScale;

        public void Play()
        {
            t = 0f;
            transform.localScale = baseScale * 0.1f;
        }

        private void Update()
        {
            if (t < 0f) return;
            t += Time.deltaTime;
            float time = Mathf.Clamp01(t / duration);
            float overshoot = 1.7f;
            // At time 0 this gives 1 - 2.7 + 1.7 = 0, so the scale is 0.1. At time 1 it gives 1.
            // In between it rises above 1 before settling.
            float eased = 1f + (overshoot + 1f) * Mathf.Pow(time - 1f, 3f) + overshoot * Mathf.Pow(time - 1f, 2f);
            transform.localScale = baseScale * Mathf.LerpUnclamped(0.1f, 1f, eased);
            if (time >= 1f)
            {
                transform.localScale = baseScale;
                t = -1f;
            }
        }
    }
}
