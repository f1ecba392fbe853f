/*
 * Uses the phone skills on spawned Golems and checks damage, Ringing stacks, stuns, charges and
 * reach for the homing secondary, Call Forwarding's stick-and-teleport utility with its emerge
 * pop, and the special that answers ringing enemies and heals. Expected health is 480 minus a
 * coefficient times 12, the Golem health and damage unit the asserts use.
 */
using System.Linq;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using Xunit;
using static JohnPorkMod.Tests.SkillTests;

namespace JohnPorkMod.Tests
{
    public class ProjectileTests
    {
        [Fact]
        public void IncomingCallHomesExplodesStunsAndRingsWithTwoCharges()
        {
            var o = Harness.Bridge("select", "console loadout_set_skill_variant utility 0", "console run_begin 1", "exitpod",
                "console spawn_enemy GolemMaster 0 0 21.5", "look", "skill secondary", "sleep 0.7", "state", "skill secondary", "state", "skill secondary", "state");
            var s = Harness.States(o);
            // The first throw alone: 500% of 12 takes 60, leaving 420, and adds two stacks.
            Assert.Equal((480f - 5f * 12f, 2), (Enemies(o, 0)[0].hp, Enemies(o, 0)[0].stacks));
            Assert.EndsWith("stun StunState", s[0][1]);
            // The secondary's charge count shows just before the utility entry: 1 after the first
            // throw, 0 after the second, still 0 when a third is tried.
            Assert.Contains("(1) u", s[0][0]);
            Assert.Contains("(0) u", s[1][0]);
            Assert.Contains("(0) u", s[2][0]);

            // um inimigo 8 m acima e de lado também é alcançado
            o = Harness.Bridge("console spawn_enemy GolemMaster 5 8 14", "look", "sleep 5", "skill secondary", "sleep 1", "state");
            Assert.Contains(Enemies(o, 0), e => e.hp == 420f && e.dist > 13f && e.dist < 16f);
        }

        [Fact]
        public void CallForwardingTeleportsToTheStuckPhoneAndTheSlotComesBack()
        {
            var o = Harness.Bridge("select", "console loadout_set_skill_variant utility 0", "console run_begin 1", "exitpod",
                "console spawn_enemy GolemMaster 0 0 24", "console spawn_enemy GolemMaster 0 0 45", "skill utility", "sleep 1", "state",
                "skill utility", "sleep 0.3", "state", "sleep 7", "skill utility", "sleep 1", "state", "sleep 6", "state");
            var s = Harness.States(o);
            // Once the phone sticks, the utility slot holds the teleport skill; using it swaps the
            // slot back to Call Forwarding with a 6.5 to 7.0 s cooldown and no stock.
            Assert.Contains("u JohnPorkCallForwardTeleport", s[0][0]);
            Assert.Matches(@"u JohnPorkCallForward (6\.[5-9]|7\.0)\(0\)", s[1][0]);
            // Only the nearer Golem, at 24 m, took 3.5 × 12 = 42 and one stack, and the player
            // ended within 8 m of it.
            Assert.Equal((480f - 3.5f * 12f, 1), (Enemies(o, 1)[0].hp, Enemies(o, 1)[0].stacks));
            Assert.Equal((480f, 0), (Enemies(o, 1)[1].hp, Enemies(o, 1)[1].stacks));
            Assert.True(Enemies(o, 1)[0].dist < 8f);
            // o pop passa do tamanho do modelo e volta a ele
            var pop = Harness.Player.modelLocator.modelTransform.GetComponent<EmergePop>();
            float size = pop.transform.localScale.x, peak = 0f;
            pop.Play();
            for (int i = 0; i < 20; i++)
            {
                Harness.Frames(1);
                peak = System.Math.Max(peak, pop.transform.localScale.x);
            }
            Assert.True(peak > size * 1.05f, $"{peak} / {size}");
            Assert.Equal(size, pop.transform.localScale.x);
            // A second stuck phone offers the teleport again, and left unused for 6 s the slot
            // reverts without teleporting.
            Assert.Contains("u JohnPorkCallForwardTeleport", s[2][0]);
            Assert.Contains("u JohnPorkCallForward ", s[3][0]);
        }

        internal static CharacterBody[] Ringers(params (float x, float z, int stacks)[] enemies)
        {
            Harness.Bridge(new[] { "console run_begin 1", "exitpod" }.Concat(enemies.Select(e => $"console spawn_enemy GolemMaster {e.x} 0 {e.z}")).ToArray());
            // bodies[i] is paired with enemies[i] by list position, so this counts on the Golems
            // being listed in spawn order.
            var bodies = CharacterBody.readOnlyInstancesList.Where(b => b.name.StartsWith("Golem")).ToArray();
            for (int i = 0; i < bodies.Length; i++) Ringing.AddStacks(bodies[i], enemies[i].stacks);
            // Regeneration is zeroed so any health gain checked afterwards comes from the skill.
            Harness.Player.baseRegen = 0f;
            Harness.Player.levelRegen = 0f;
            Harness.Player.RecalculateStats();
            return bodies;
        }

        [Fact]
        public void PickUpAnswersEveryRingingEnemyAndHealsByTheCappedAmount()
        {
            var bodies = Ringers((0f, 10f, 1), (10f, 5f, 3), (0f, 70f, 5));
            var o = Harness.Bridge("hurt 50", "skill special", "sleep 1", "state");
            // Each answered Golem takes 12 × (3 + 1.5 × stacks): 1 stack gives 54, 3 give 90, 5
            // give 126, including the one 70 m away.
            Assert.Equal(new[] { 480f - 12f * 4.5f, 480f - 12f * 7.5f, 480f - 12f * 10.5f }, bodies.Select(b => b.healthComponent.health), new Tolerance());
            Assert.All(bodies, b => Assert.Equal(0, b.GetBuffCount(Ringing.buff)));
            // Hurt to 90 with no regeneration, the player is healed 19 to 109.
            Assert.Contains("hp 109/140", Harness.Line(o, "player"));
        }

        [Fact]
        public void PickUpKeepsToItsRadiusWithoutGlobalAndToSightWhenAsked()
        {
            try
            {
                JohnPorkConfig.answerGlobal.Value = false;
                var bodies = Ringers((0f, 10f, 1), (0f, 40f, 2));
                Harness.Bridge("skill special", "sleep 1");
                // Without global reach the Golem at 10 m is answered, while the one at 40 m keeps
                // its stacks and full health.
                Assert.Equal(new[] { 0, 2 }, bodies.Select(b => b.GetBuffCount(Ringing.buff)));
                Assert.Equal(480f, bodies[1].healthComponent.health);

                JohnPorkConfig.answerGlobal.Value = true;
                JohnPorkConfig.answerRequiresLineOfSight.Value = true;
                bodies = Ringers((0f, 10f, 1), (8f, 6f, 2));
                Harness.Bridge("console spawn_wall 0 1 6 3 4 0.5", "skill special", "sleep 1");
                // With line of sight required, the Golem straight ahead at 10 m keeps its stack
                // after the wall is spawned, while the one at (8, 6) is answered.
                Assert.Equal(new[] { 1, 0 }, bodies.Select(b => b.GetBuffCount(Ringing.buff)));
            }
            finally
            {
                // The config entries are static and outlive this test, so both are set back even
                // when an assert fails.
                JohnPorkConfig.answerGlobal.Value = true;
                JohnPorkConfig.answerRequiresLineOfSight.Value = false;
            }
        }

        private sealed class Tolerance : System.Collections.Generic.IEqualityComparer<float>
        {
            /// <summary>
            /// GetHashCode returns one value for all floats, which keeps it consistent with an
            /// Equals that treats values within 0.01 as equal.
            /// </summary>
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 0.01f;
            public int GetHashCode(float f) => 0;
        }
    }
}
