/*
 * Runs one scripted session through the in-game bridge and checks its text answers: character
 * select, run start, leaving the pod, a spawned Lemurian, damage, a hop, a bad and an unknown
 * command, a screenshot, a localized token and the mastery achievement lookup.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class BridgeTests
    {
        [Fact]
        public void BridgeAnswersEachCommandFromTheRunningGame()
        {
            // Three state commands give three player lines, indexed below: before the spawn, after
            // it, and after the hurt, the hop and the short sleep.
            var o = Harness.Bridge("select", "console run_begin 3", "state", "exitpod", "console spawn_enemy LemurianMaster 0 0 7.5", "look",
                "state", "hurt 10", "hop 8", "sleep 0.2", "state", "frobnicate", "aim 1", "aim 15 -10", "shot first", "sleep 0.1",
                "token JALLEREL_JOHNPORK_NAME", "ach JallerelJohnPorkMastery");
            Assert.Contains("select ok: JohnPorkBody", o);
            Assert.Contains("saiu da cápsula", o);
            Assert.Equal("look Lemurian a 6.0m", Harness.Line(o, "look "));
            var states = o.Where(l => l.StartsWith("player John Pork")).ToArray();
            Assert.Contains("hp 140/140", states[1]);
            Assert.Contains("hurt 10: hp 130", o);
            Assert.Contains("grounded False", states[2]);
            Assert.Contains(o, l => l.StartsWith("  Lemurian hp 80/80 tocando 0 dist 6.0"));
            Assert.Contains("comando desconhecido", o);
            // Single requires exactly one ERRO line in the whole session: aim with one argument
            // must fail with IndexOutOfRangeException, while aim with two passes and frobnicate
            // only gets the unknown-command reply.
            Assert.StartsWith("ERRO IndexOutOfRangeException", o.Single(l => l.StartsWith("ERRO")));
            Assert.Contains("aim giro 15 inclinação -10", o);
            Assert.True(new FileInfo(Path.Combine(Harness.Game, "bridge/shots/first.png")).Length > 0);
            Assert.Contains("token JALLEREL_JOHNPORK_NAME = John Pork", o);
            Assert.StartsWith("ach JallerelJohnPorkMastery: def True unlockable Skins.JallerelJohnPork.Alt tem ", Harness.Line(o, "ach "));
        }
    }
}
