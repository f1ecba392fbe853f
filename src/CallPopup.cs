namespace JohnPorkMod.Survivors.JohnPork
{
    using RoR2;
    using UnityEngine;

    /// <summary>
    /// A small billboard popup over the caster's head. It pops in, shakes until it is answered, then bounces and
    /// flashes green, and shrinks away at the end of its lifetime.
    /// </summary>
    public class CallPopup : MonoBehaviour
    {
        #region Fields

        private const float Lifetime = 1.6f;
        private const float WorldHeight = 1.5f;

        private static Sprite sprite;

        private CharacterBody body;
        private SpriteRenderer sr;
        private float age;
        /// <summary>
        /// A negative value means the popup has not been answered yet. age is never negative, so
        /// the checks below use &gt;= 0.
        /// </summary>
        private float answeredAt = -1f;
        private Transform head;

        #endregion

        #region Creation

        /// <summary>
        /// Spawn a popup for the given body (the caster); destroyed automatically after its lifetime or if the body
        /// goes away.
        /// </summary>
        public static CallPopup Spawn(CharacterBody body)
        {
            if (!body)
                return null;

            // The sprite is cached and shared by all popups. If loading fails, nothing is cached
            // and the next Spawn tries again.
            if (!sprite)
            {
                sprite = JohnPorkAssets.LoadSprite("Icons/texCallPopup.png", 376f, false);
                if (!sprite)
                    return null;
            }

            GameObject go = new GameObject("JohnPorkCallPopup");
            CallPopup popup = go.AddComponent<CallPopup>();
            popup.body = body;
            popup.sr = go.AddComponent<SpriteRenderer>();
            popup.sr.sprite = sprite;
            popup.sr.sortingOrder = 200;
            // The popup is placed before its first frame, and its scale starts at zero so that the
            // pop-in begins from nothing.
            popup.Place();
            go.transform.localScale = Vector3.zero;
            return popup;
        }

        #endregion

        /// <summary>Flash the popup green — the cast was answered.</summary>
        public void Answer()
        {
            // Calling this again restarts both the bounce and the green flash.
            answeredAt = age;
        }

        #region Placement

        private void Place()
        {
            if (!body)
                return;

            transform.position = HeadTop() + Vector3.up * 0.85f;
            Camera cam = Camera.main;
            if (cam)
                transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position, cam.transform.up);
        }

        private Vector3 HeadTop()
        {
            // Prefer the model's own "Head" child, offset by the model's scale, so the popup follows the head.
            if (!head && body.modelLocator && body.modelLocator.modelTransform)
            {
                ChildLocator cl = body.modelLocator.modelTransform.GetComponent<ChildLocator>();
                // Without a Head child, head stays null and the lookup is repeated every frame.
                head = cl ? cl.FindChild("Head") : null;
            }

            if (head)
                return head.position + Vector3.up * 0.5f * body.modelLocator.modelTransform.lossyScale.y;

            return body.corePosition + Vector3.up * 1.4f;
        }

        #endregion

        #region Animation

        private void LateUpdate()
        {
            age += Time.deltaTime;
            if (!body || age >= Lifetime)
            {
                Destroy(gameObject);
                return;
            }

            // Place resets the rotation each frame, so the shake roll below never builds up.
            Place();

            // Pop in, overshoot, settle.
            float pop;
            // At age 0.09 the scale is SmoothStep(0, 1.15, 0.5) = 0.575. It peaks at 1.15 at 0.18s
            // and settles to 1 by 0.3s.
            if (age < 0.18f)
                pop = Mathf.SmoothStep(0f, 1.15f, age / 0.18f);
            else if (age < 0.3f)
                pop = Mathf.Lerp(1.15f, 1f, (age - 0.18f) / 0.12f);
            else
                pop = 1f;

            // On answer: a short bounce.
            if (answeredAt >= 0f)
            {
                float postAnswer = age - answeredAt;
                if (postAnswer < 0.25f)
                    pop *= 1f + 0.18f * Mathf.Sin(postAnswer / 0.25f * Mathf.PI);
            }

            // Fade out over the last bit.
            float remaining = Lifetime - age;
            // Over the final 0.2s the scale shrinks to 0, reaching it at 1.6s.
            if (remaining < 0.2f)
                pop *= Mathf.SmoothStep(0f, 1f, remaining / 0.2f);
            transform.localScale = Vector3.one * pop;

            // Shake — only until answered.
            float shake = 0f;
            // The shake is on for 0.32s of every 0.5s, rolling up to ±7 degrees.
            if (answeredAt < 0f && (age % 0.5f) < 0.32f)
                shake = Mathf.Sin(age * 70f) * 7f;
            transform.rotation *= Quaternion.Euler(0f, 0f, shake);

            // Flash green on answer, fading back to white.
            Color col = Color.white;
            if (answeredAt >= 0f)
            {
                // The green fades back to white over 0.35s.
                float t = Mathf.Clamp01((age - answeredAt) / 0.35f);
                col = Color.Lerp(new Color(0.55f, 1f, 0.6f), Color.white, t);
            }
            sr.color = col;
        }

        #endregion
    }
}
