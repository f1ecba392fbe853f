/*
 * Checks the John Pork model at run time and as a prefab: scale, animator layers, the alternate
 * skin and its unlock, shaders, the phone prop and answer popup shown by the special, the stripped
 * select-screen display, the popup's colour and lifetime, and the layer fader. The tests share one
 * running game, so state left by one command sequence is seen by the next.
 */
using System.Linq;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using UnityEngine;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class ModelTests
    {
        [Fact]
        public void OwnModelShowsItsScaleLayersHunterSkinAndAnswerPopup()
        {
            // The first anim runs before the special; the next two come in the second bridge call,
            // right after it and a second later, which gives the three gesture lines read below.
            var o = Harness.Bridge("select", "console run_begin 1", "exitpod", "size", "anim", "skin 1", "matdump JohnPorkBody", "badshaders", "skill special");
            var model = Harness.Player.modelLocator.modelTransform;
            var phone = model.GetComponent<ChildLocator>().FindChild("PhoneProp");
            Assert.True(phone.gameObject.activeSelf);
            Assert.Single(Object.FindObjectsOfType<CallPopup>());
            o = o.Concat(Harness.Bridge("anim", "sleep 1", "anim")).ToArray();
            Assert.EndsWith("escala modelo (1.30, 1.30, 1.30)", Harness.Line(o, "size JohnPorkBody"));
            Assert.Contains("skin 1 de 2: JALLEREL_JOHNPORK_ALT_SKIN_NAME", o);
            Assert.Contains("mat matJohnPorkAlt shader Hopoo Games/Deferred/Standard", Harness.Line(o, "matdump JohnPorkBody[0]"));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Harness.Game, "bridge/ref/JohnPorkBody_0_MainTex.png")));
            // The line right after the echoed command must be the end marker, so no material was
            // reported with a bad shader.
            Assert.Equal("badshaders fim", o[o.ToList().IndexOf("> badshaders") + 1]);
            var gesture = o.Where(l => l.StartsWith("anim [1] Gesture, Override")).ToArray();
            Assert.StartsWith("anim [1] Gesture, Override peso 0.00 estado BufferEmpty", gesture[0]);
            // Weight from 0.10 to 1.00 in the Answer state, so the layer is visibly fading in or
            // fully on.
            Assert.Matches(@"peso (0\.[1-9]\d|1\.00) estado Answer", gesture[1]);
            Assert.Contains("peso 0.00 estado BufferEmpty", gesture[2]);
            Assert.False(phone.gameObject.activeSelf);
            Assert.All(model.GetComponentsInChildren<SkinnedMeshRenderer>(true), r => Assert.Equal("matJohnPorkAlt", r.sharedMaterial.name));
            Assert.Equal(JohnPorkMasteryAchievement.UNLOCKABLE_IDENTIFIER, model.GetComponent<ModelSkinController>().skins[1].unlockableDef.cachedName);
            // Puts the default skin back, since later tests in the same running game read the
            // model's materials.
            Harness.Bridge("skin 0");
        }

        [Fact]
        public void DisplayIsStrippedAndSharesTheBodysRenderersAndSkins()
        {
            _ = Harness.Game;
            var display = JohnPorkSurvivor.displayPrefab;
            var model = JohnPorkSurvivor.bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            // The display must carry no physics parts while the body's model keeps its ragdoll
            // joints, yet share the body's material object and skins array, not copies.
            Assert.Empty(display.GetComponentsInChildren<CharacterJoint>(true));
            Assert.Empty(display.GetComponentsInChildren<Rigidbody>(true));
            Assert.Empty(display.GetComponentsInChildren<Collider>(true));
            Assert.NotEmpty(model.GetComponentsInChildren<CharacterJoint>(true));
            var info = display.GetComponent<CharacterModel>().baseRendererInfos.Single();
            Assert.Same(display.transform, info.renderer.transform.root);
            Assert.Same(model.GetComponent<CharacterModel>().baseRendererInfos[0].defaultMaterial, info.defaultMaterial);
            Assert.Same(model.GetComponent<ModelSkinController>().skins, display.GetComponent<ModelSkinController>().skins);
        }

        [Fact]
        public void PopupShakesFlashesGreenWhenAnsweredAndGoesAfterItsLifetime()
        {
            Harness.Bridge("select", "console run_begin 1", "exitpod");
            var popup = CallPopup.Spawn(Harness.Player);
            var sprite = popup.GetComponent<SpriteRenderer>();
            Harness.Seconds(0.5f);
            VfxTests.Same(Color.white, sprite.color);
            popup.Answer();
            Harness.Frames(1);
            // One frame after Answer the tint is clearly green: green exceeds red by more than
            // 0.3.
            Assert.True(sprite.color.g > sprite.color.r + 0.3f);
            Harness.Seconds(0.5f);
            VfxTests.Same(Color.white, sprite.color);
            Harness.Seconds(0.5f);
            // Unity's bool conversion tells whether the popup still exists: alive about 1.5 s
            // after spawning, destroyed by 1.65 s.
            Assert.True(popup);
            Harness.Seconds(0.15f);
            Assert.False(popup);
        }

        [Fact]
        public void FaderWeightFollowsTheTransitionIntoAndOutOfTheEmptyState()
        {
            Harness.Bridge("select", "console run_begin 1", "exitpod");
            var animator = Harness.Player.modelLocator.modelTransform.GetComponent<Animator>();
            int layer = animator.GetLayerIndex("FullBody, Override");
            animator.CrossFadeInFixedTime("Charge", 0.5f, layer);
            Harness.Frames(16);
            // Partway through a 0.5 s crossfade into a non-empty state the layer weight is about
            // half, and it reaches 1 once the crossfade ends.
            Assert.InRange(animator.GetLayerWeight(layer), 0.4f, 0.6f);
            Harness.Frames(30);
            Assert.Equal(1f, animator.GetLayerWeight(layer));
            animator.CrossFadeInFixedTime("Slap1", 0.2f, layer);
            Harness.Frames(6);
            Assert.True(animator.IsInTransition(layer));
            // A crossfade between two non-empty states keeps the weight at 1 even mid-transition;
            // only moves into or out of BufferEmpty change it.
            Assert.Equal(1f, animator.GetLayerWeight(layer));
            Harness.Frames(12);
            animator.CrossFadeInFixedTime("BufferEmpty", 0.5f, layer);
            Harness.Frames(16);
            Assert.InRange(animator.GetLayerWeight(layer), 0.4f, 0.6f);
            Harness.Frames(30);
            Assert.Equal(0f, animator.GetLayerWeight(layer));
        }
    }
}
