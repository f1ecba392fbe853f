namespace JohnPorkMod.Survivors.JohnPork
{
    using UnityEngine;

    /// <summary>
    /// Drives the weight of the Animator override layers: a layer sitting in its empty ("BufferEmpty") state has
    /// weight 0, any other state has weight 1, and during a transition into or out of the empty state the weight
    /// follows the transition's progress, so the layer fades instead of cutting out hard.
    /// </summary>
    public class AnimLayerFader : MonoBehaviour
    {
        private static readonly int emptyHash = Animator.StringToHash("BufferEmpty");
        private static readonly string[] layerNames = new string[] { "Gesture, Override", "FullBody, Override" };

        private Animator animator;
        private int[] layers;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            if (!animator)
            {
                // Disabling the component stops Update from running, so Update never needs a null
                // check on animator.
                enabled = false;
                return;
            }

            layers = new int[layerNames.Length];
            for (int i = 0; i < layerNames.Length; i++)
                layers[i] = animator.GetLayerIndex(layerNames[i]);
        }

        private void Update()
        {
            // While the animator is inactive or disabled, the layer weights stay at their last
            // values.
            if (!animator.isActiveAndEnabled)
                return;

            foreach (int layer in layers)
            {
                // GetLayerIndex returns -1 when this controller has no layer by that name, so that
                // layer is skipped.
                if (layer >= 0)
                    animator.SetLayerWeight(layer, Weight(layer));
            }
        }

        private float Weight(int layer)
        {
            bool currentStateIsEmpty = animator.GetCurrentAnimatorStateInfo(layer).shortNameHash == emptyHash;

            if (!animator.IsInTransition(layer))
                return currentStateIsEmpty ? 0f : 1f;

            bool nextStateIsEmpty = animator.GetNextAnimatorStateInfo(layer).shortNameHash == emptyHash;
            // The clamp keeps the weight within 0 to 1. For example, a transition out of
            // BufferEmpty at 0.3 gives a weight of 0.3, and one into BufferEmpty at 0.3 gives 0.7.
            float blend = Mathf.Clamp01(animator.GetAnimatorTransitionInfo(layer).normalizedTime);

            if (currentStateIsEmpty && !nextStateIsEmpty)
                return blend; // fading in
            if (!currentStateIsEmpty && nextStateIsEmpty)
                return 1f - blend; // fading out
            // During a transition between two non-empty states, the layer stays at full weight
            // instead of dipping.
            return currentStateIsEmpty ? 0f : 1f;
        }
    }
}
