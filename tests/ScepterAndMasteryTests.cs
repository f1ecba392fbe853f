/*
 * Covers the optional parts: the scepter's upgraded special with its kill spread and doubled
 * radius, the conditions of the mastery achievement, and an install with neither the asset bundle
 * nor the scepter mod, which must fall back to a Merc-based body and still play.
 */
using System.IO;
using System.Linq;
using JohnPorkMod.Survivors.JohnPork;
using RoR2;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class ScepterAndMasteryTests
    {
        [Fact]
        public void ScepterUpgradesTheSpecialAndAKillSpreadsRinging()
        {
            _ = Harness.Game;
            // The mod logs whether its special was registered with the scepter; True means the
            // upgrade call was accepted.
            Assert.Contains("Ancient Scepter: especial melhorado registrado = True", File.ReadAllText(Path.Combine(Harness.Game, "BepInEx/LogOutput.log")));
            try
            {
                var bodies = ProjectileTests.Ringers((0f, 10f, 2), (3f, 10f, 1), (30f, 10f, 0));
                // The 2-stack Golem is left at 10 health so the scepter special kills it.
                bodies[0].healthComponent.health = 10f;
                var o = Harness.Bridge("state", "console give_item AncientScepter", "sleep 0.1", "state", "skill special", "sleep 1", "state");
                var s = Harness.States(o);
                Assert.Contains(" r JohnPorkAnswer ", s[0][0]);
                Assert.Contains(" r JohnPorkAnswerScepter ", s[1][0]);
                Assert.False(bodies[0].healthComponent.alive);
                // The Golem 3 m from the kill ends with 3 stacks, the one 30 m away still with
                // none.
                Assert.Equal(new[] { 3, 0 }, bodies.Skip(1).Select(b => b.GetBuffCount(Ringing.buff)));

                // sem alcance global, o cetro dobra o raio: 40 m ainda é atendido
                JohnPorkConfig.answerGlobal.Value = false;
                // The Golem spawned at z 41.5 must be answered, the one at 60 must not.
                bodies = ProjectileTests.Ringers((0f, 41.5f, 2), (0f, 60f, 2));
                Harness.Bridge("console give_item AncientScepter", "sleep 0.1", "skill special", "sleep 1");
                Assert.Equal(new[] { 0, 2 }, bodies.Select(b => b.GetBuffCount(Ringing.buff)));
            }
            finally
            {
                JohnPorkConfig.answerGlobal.Value = true;
                // Taking the item back with -1 lets later tests start with the plain special.
                Harness.Bridge("console give_item AncientScepter -1", "sleep 0.1");
            }
        }

        [Fact]
        public void MasteryIsGrantedOnlyForAWinOrObliterationAtMonsoonAsJohnPork()
        {
            _ = Harness.Game;
            var user = NetworkUser.readOnlyLocalPlayersList[0];
            string Ach() => Harness.Line(Harness.Bridge("ach JallerelJohnPorkMastery"), "ach ");
            // Three runs that must not grant it: John Pork winning at difficulty 2, John Pork
            // losing at 3, and, after switching to Commando, a win at 3.
            Harness.Bridge("select", "console run_begin 2", "console run_end win", "select", "console run_begin 3", "console run_end lose");
            user.CallCmdSetBodyPreference(BodyCatalog.FindBodyIndex("CommandoBody"));
            Harness.Bridge("console run_begin 3", "console run_end win");
            Assert.EndsWith("tem False conquista feita False", Ach());
            Harness.Bridge("select", "console run_begin 3", "console run_end win");
            // Only the John Pork win at difficulty 3 turns both flags True.
            Assert.EndsWith("tem True conquista feita True", Ach());
        }

        [Fact]
        public void WithoutBundleOrScepterTheFallbackBodyLoadsAndFights()
        {
            string dir = Harness.Install(bundle: false);
            var o = Harness.Start(dir, "select", "console run_begin 3", "exitpod", "console spawn_enemy GolemMaster 0 0 3.5", "skin 1", "skin 0",
                "skill primary", "sleep 1", "state", "matdump JohnPorkBody", "console run_end obliterate", "ach JallerelJohnPorkMastery");
            string log = File.ReadAllText(Path.Combine(dir, "BepInEx/LogOutput.log"));
            Assert.Contains("AssetBundle do John Pork não encontrado; usando o corpo do Merc como reserva", log);
            // This install has no scepter mod, so the registration line is never logged.
            Assert.DoesNotContain("Ancient Scepter", log);
            Assert.Contains("skin 0 de 1: JALLEREL_JOHNPORK_DEFAULT_SKIN_NAME", o);
            Assert.Contains(" r JohnPorkAnswer ", Harness.Line(o, "player John Pork hp 140/140"));
            // The first slap takes 2.2 × 12 = 26.4 off 480, shown as 454, and adds one stack.
            Assert.Contains("hp 454/480 tocando 1", Harness.States(o)[0][1]);
            Assert.Contains("shader Hopoo Games/Deferred/Standard", Harness.Line(o, "matdump JohnPorkBody[0]"));
            Assert.StartsWith("ERRO", o.Single(l => l.StartsWith("ERRO")));
            Assert.EndsWith("tem False conquista feita True", Harness.Line(o, "ach "));
        }
    }
}
