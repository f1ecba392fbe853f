/*
 * Checks the primary combo, Hog Rush and the Ringing debuff. Bridge tests read enemy health,
 * stacks and distance from state answers through Enemies; the Ringing tests skip the bridge and
 * feed hand-built hits to HealthComponent.TakeDamage, with modded damage types asking for one or
 * two stacks.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JohnPorkMod.Survivors.JohnPork;
using R2API;
using RoR2;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class SkillTests
    {
        /// <summary>Health, stacks and distance of each enemy line of a state answer.</summary>
        public static (float hp, int stacks, float dist)[] Enemies(string[] lines, int state) =>
            Harness.States(lines)[state].Skip(1).Select(l => Regex.Match(l, @"hp (\d+)/\d+ tocando (\d+) dist ([\d.]+)").Groups)
                .Select(g => (float.Parse(g[1].Value), int.Parse(g[2].Value), float.Parse(g[3].Value, CultureInfo.InvariantCulture))).ToArray();

        [Fact]
        public void HoofSlapHitsThreeStepsAndStartsOverAfterAPause()
        {
            // Two Golems 3.5 m ahead, one on each side; three slaps, a 1 s pause, then a fresh
            // pair gets one more slap, with states 0 to 4 taken after each step.
            var o = Harness.Bridge("select", "console loadout_set_skill_variant utility 0", "console run_begin 1", "exitpod",
                "console spawn_enemy GolemMaster -1 0 3.5", "console spawn_enemy GolemMaster 1 0 3.5", "state",
                "skill primary", "sleep 0.9", "state", "skill primary", "sleep 0.9", "state", "skill primary", "sleep 0.9", "state",
                "sleep 1", "console spawn_enemy GolemMaster -1 0 3.5", "console spawn_enemy GolemMaster 1 0 3.5", "skill primary", "sleep 0.9", "state");
            var e = Enumerable.Range(0, 5).Select(i => Enemies(o, i)).ToArray();
            // Slaps do 2.2 × 12 = 26.4 and the third step 3.2 × 12 = 38.4; health prints as a
            // whole number, so the 0.6 tolerance lets 453.6 pass as 454.
            float slap = 2.2f * 12f, finisher = 3.2f * 12f;
            foreach (int k in new[] { 0, 1 })
            {
                Assert.Equal(480f, e[0][k].hp);
                Assert.Equal(480f - slap, e[1][k].hp, 0.6f);
                Assert.Equal(480f - 2 * slap, e[2][k].hp, 0.6f);
                Assert.Equal(480f - 2 * slap - finisher, e[3][k].hp, 0.6f);
                // The slap after the pause hits the new pair (entries k + 2) as a plain first
                // step, not a finisher.
                Assert.Equal(480f - slap, e[4][k + 2].hp, 0.6f);
                // The last two enemy lines of each state are the first pair in states 0 to 3 and
                // the new pair in state 4: one stack per hit.
                Assert.Equal(new[] { 0, 1, 2, 3, 1 }, e.Select(s => s[s.Length - 2 + k].stacks));
                Assert.True(e[3][k].dist > e[2][k].dist + 1f);
            }
        }

        [Fact]
        public void HoofSlapStepTravelsThroughSerialization()
        {
            var writer = new UnityEngine.Networking.NetworkWriter();
            new Survivors.JohnPork.SkillStates.HoofSlap { step = 2 }.OnSerialize(writer);
            var copy = new Survivors.JohnPork.SkillStates.HoofSlap();
            copy.OnDeserialize(new UnityEngine.Networking.NetworkReader(writer));
            // step must survive OnSerialize and OnDeserialize so a networked copy of the state
            // plays the same combo step.
            Assert.Equal(2, copy.step);
        }

        [Fact]
        public void HogRushDashesThroughAndArmorsOnlyWhileRushing()
        {
            var o = Harness.Bridge("select", "console loadout_set_skill_variant utility 1", "console run_begin 1", "exitpod",
                "console spawn_enemy GolemMaster 0 0 8", "state", "skill utility", "state", "sleep 0.6", "state");
            var s = Harness.States(o);
            // Armor goes from 20 to 120 with the chargeArmor buff while rushing and is back to 20,
            // buff gone, 0.6 s later.
            Assert.Contains("armor 20 ", s[0][0]);
            Assert.Contains("armor 120 ", s[1][0]);
            Assert.Contains("chargeArmor True", s[1][0]);
            Assert.Contains("armor 20 ", s[2][0]);
            Assert.Contains("chargeArmor False", s[2][0]);
            // The dash covers 15 m and, passing through the Golem at 8 m, hits it for 3.5 × 12 =
            // 42 with one stack.
            Assert.Equal(15f, Z(s[2][0]) - Z(s[0][0]), 0.5f);
            Assert.Equal((480f - 3.5f * 12f, 1), (Enemies(o, 2)[0].hp, Enemies(o, 2)[0].stacks));

            // com o dobro da velocidade de movimento, a investida vai o dobro mais longe
            RecalculateStatsAPI.StatHookEventHandler faster = (body, args) => args.moveSpeedMultAdd += 1f;
            // Adding 1 to moveSpeedMultAdd doubles move speed, shown as 14.0, and the dash grows
            // to 30 m; the handler is removed right after the run.
            RecalculateStatsAPI.GetStatCoefficients += faster;
            Harness.Player.RecalculateStats();
            o = Harness.Bridge("sleep 6", "state", "skill utility", "sleep 0.6", "state");
            RecalculateStatsAPI.GetStatCoefficients -= faster;
            Assert.Contains("speed 14.0", Harness.States(o)[0][0]);
            Assert.Equal(30f, Z(Harness.States(o)[1][0]) - Z(Harness.States(o)[0][0]), 1f);
        }

        /// <summary>
        /// Reads the z of the pos triple in a state line, with invariant culture for the decimal
        /// point.
        /// </summary>
        private static float Z(string state) => float.Parse(Regex.Match(state, @"pos \([-\d.]+, [-\d.]+, ([-\d.]+)\)").Groups[1].Value, CultureInfo.InvariantCulture);

        private static CharacterBody Enemy()
        {
            Harness.Bridge("console run_begin 1", "console spawn_enemy GolemMaster 0 0 10");
            return CharacterBody.readOnlyInstancesList.Single(b => b.name.StartsWith("Golem"));
        }

        private static void Hit(CharacterBody victim, float proc = 1f, uint chain = 0, DamageColorIndex color = DamageColorIndex.Default, params DamageAPI.ModdedDamageType[] types)
        {
            var combo = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Primary);
            foreach (var t in types) DamageAPI.AddModdedDamageType(ref combo, t);
            // Each hit deals 1 damage from a primary source; only proc coefficient, proc chain
            // mask, damage colour and the added modded types vary.
            victim.healthComponent.TakeDamage(new DamageInfo { damage = 1f, procCoefficient = proc, procChainMask = new ProcChainMask { mask = chain }, damageColorIndex = color, damageType = combo, position = victim.corePosition });
        }

        [Fact]
        public void RingingStacksFollowTheDamageTypesAndSkipProcItemAndZeroProcHits()
        {
            var victim = Enemy();
            Hit(victim, types: Ringing.applyOne);
            Assert.Equal(1, victim.GetBuffCount(Ringing.buff));
            // Both types on one hit add their stacks together, taking the count from 1 to 4.
            Hit(victim, types: new[] { Ringing.applyOne, Ringing.applyTwo });
            Assert.Equal(4, victim.GetBuffCount(Ringing.buff));
            // None of these four adds stacks: a non-empty proc chain, the Item damage colour, zero
            // proc coefficient, or no Ringing type.
            Hit(victim, chain: 1, types: Ringing.applyTwo);
            Hit(victim, color: DamageColorIndex.Item, types: Ringing.applyTwo);
            Hit(victim, proc: 0f, types: Ringing.applyTwo);
            Hit(victim);
            Assert.Equal(4, victim.GetBuffCount(Ringing.buff));
            Hit(victim, types: Ringing.applyTwo);
            Assert.Equal(5, victim.GetBuffCount(Ringing.buff));
            // Consume returns the count it removes, and 0 once nothing is left.
            Assert.Equal(5, Ringing.Consume(victim));
            Assert.Equal(0, victim.GetBuffCount(Ringing.buff));
            Assert.Equal(0, Ringing.Consume(victim));
        }

        [Fact]
        public void RingingExpiresAfterTheLastHitAndItsIndicatorShowsOnePipPerStack()
        {
            var victim = Enemy();
            Hit(victim, types: Ringing.applyTwo);
            Harness.Frames(2);
            var indicator = UnityEngine.Object.FindObjectsOfType<RingingIndicator>().Single();
            // The indicator shows one enabled Pip sprite per stack and sits above the victim's
            // core.
            Assert.Equal(2, indicator.GetComponentsInChildren<UnityEngine.SpriteRenderer>().Count(r => r.name.StartsWith("Pip") && r.enabled));
            Assert.True(indicator.transform.position.y > victim.corePosition.y);
            Harness.Seconds(4f);
            // A new hit lands 4 s after the first; at 8 s all three stacks remain, so the new hit
            // keeps the earlier stacks alive.
            Hit(victim, types: Ringing.applyOne);
            Harness.Seconds(4f);
            Assert.Equal(3, victim.GetBuffCount(Ringing.buff));
            Assert.Equal(3, indicator.GetComponentsInChildren<UnityEngine.SpriteRenderer>().Count(r => r.name.StartsWith("Pip") && r.enabled));
            Harness.Seconds(2.1f);
            // 6.1 s after the last hit every stack is gone, and within two frames the indicator
            // object is destroyed.
            Assert.Equal(0, victim.GetBuffCount(Ringing.buff));
            Harness.Frames(2);
            Assert.False(indicator);
        }
    }
}
